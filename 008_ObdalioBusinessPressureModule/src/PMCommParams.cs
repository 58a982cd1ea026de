/*
 * Bundles a dispatcher with a module address and a proxied flag. Empty is a shared placeholder
 * built on an XEmptyClient with address 0, and IsNullOrEmpty treats null and that placeholder
 * alike.
 */
using Obdalio.Comm.Client;
using Obdalio.Comm.Dispatcher;
using Obdalio.Protocols.Ascii;

namespace Obdalio.Business.PressureModule
{
    public class PMCommParams : BaseModuleCommParams
    {
        public byte Address { get; private set; }
        public bool IsProxied { get; private set; }
        public PMCommParams(IDispatcher dispatcher, byte address, bool isPorxied) : base(dispatcher)
        {
            this.Address = address;
            this.IsProxied = isPorxied;
        }

        public static bool IsNullOrEmpty(PMCommParams? commParams)
        {
            return commParams == null || commParams == Empty ? true : false;
        }

        public static readonly PMCommParams Empty
            = new(new AsciiDispatcher(new XEmptyClient()), 0, false);
    }



}
