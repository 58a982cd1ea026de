using Obdalio.Protocols.Scpi;
using Obdalio.Protocols.Scpi.Command;

namespace IXVOTRA.Remote.Commands
{
    internal static partial class SCPICommonCommand
    {
        /// <summary>
        /// Binds the commands to scpi: the pressure commands first (as the class comment in SCPICommonCommand.PressureCommon.cs asks),
        /// then the other groups, then the handlers whose header their doc comment gives.
        /// Handlers with no header in the code stay unregistered (README lists them).
        /// </summary>
        public static void Initialize(SCPI scpi, string name)
        {
            s_SCPIEntity = scpi;
            Initialize_PressureCommon();
            Initialize_PressureMeasure();
            Initialize_PressureOutput();
            Initialize_System();
            InitializeElectric();
            InitializeTest();
            InitializeUpdates();
            s_SCPIEntity?.Commands.AddCommands(
                new SCPICommand("SYSTem:DIAGnostic:ITEM:OPERATion? <Item>,<Cmd>", ProcessDiagnosticItem),
                new SCPICommand("MEMory:DELete:DIRectory <Path>", MemoryDeleteDirectory),
                new SCPICommand("MEMory:DELete:FILE <Path>", MemoryDeleteFile),
                new SCPICommand("MEMory:READ:DATA <Path>", MemoryReadData),
                new SCPICommand("MEMory:WRITE:DATA <FilePath>,<Data>,<Option>", MemoryWriteData),
                new SCPICommand("MEMory:DIRectory:EXIST?", MemoryIsDirectoryExist),
                new SCPICommand("MEMory:FILE:EXIST?", MemoryIsFileExist),
                // The doc comment spells the first node "MEMoory", a slip for the MEMory of its neighbours.
                new SCPICommand("MEMory:READ:DISKL", MemoryReadDiskList));
        }
    }
}
