/*
 * Exposes the given SCPI object in the Python engine's scope as the variable SCPI, then calls
 * Initialize(scpi) on the scope dynamically. A null engine is skipped, and errors are only logged.
 */
using IXVOTRA.Scripts.Python;
using Obdalio.Log;
using Obdalio.Protocols.Scpi;

namespace IXVOTRA.Remote.Commands
{
    internal static class SCPIPythonEnvironment
    {
        public static void Initialize(PythonEngine pyEngine, SCPI scpi)
        {
            if (pyEngine != null)
            {
                try
                {
                    pyEngine.Scope?.SetVariable("SCPI", scpi);
                    (pyEngine.Scope as dynamic)?.Initialize(scpi);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }

            }
        }
    }
}
