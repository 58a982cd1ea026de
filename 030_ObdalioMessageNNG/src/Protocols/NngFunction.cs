/*
 * Passes an NNG result code on to the library's NNGCheck helper.
 */
using Obdalio.NNG;

namespace Obdalio.Message.NNG.Protocols
{
    public class NngFunction
    {
        public static void Check(int result)
        {
            global::Obdalio.NNG.NNG.NNGCheck(result);
        }
    }
}
