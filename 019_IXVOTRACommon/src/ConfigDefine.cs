using IXVOTRA.Common.Enum;
using System;
using System.Collections.Generic;
using System.IO;

namespace IXVOTRA.Common
{
    /// <summary>
    /// 数据库定义
    /// </summary>
    public class ConfigDefine
    {

        /// <summary>
        /// 是否在非IPC环境下启动服务，IPC环境下不启动服务
        /// </summary>
        public const bool IsStartServiceWhenItIsNotIPC = true;

        #region 通讯URI
        private const bool IsLocalService = true;
        /// <summary>
        /// Loopback host, so subscribers and requesters reach services on this machine only.
        /// </summary>
        private const string LocalServiceAddress = "127.0.0.1";
        private const string RemoteServiceAddress = "192.168.40.75";
        private static readonly string ServiceAddress = LocalServiceAddress;

        /// <summary>
        /// 模块发布库内通讯URI
        /// </summary>
        public static string ModulePubInprocURI = "inproc://ModulePubInprocURI";

        /// <summary>
        /// 模块发布IPCURI
        /// </summary>
        public static string ModulePubIpcURI = "ipc://./pipe/ModulePubIpcURI";

        /// <summary>
        /// 模块发布TCPURI
        /// </summary>
        public static string ModulePubTcpURI = "tcp://*:6001";

        /// <summary>
        /// 系统报告发布库内通讯URI
        /// </summary>
        public static string SystemPubInprocURI = "inproc://SystemPubInprocURI";

        /// <summary>
        /// 系统报告发布IPCURI
        /// </summary>
        public static string SystemPubIpcURI = "ipc://./pipe/SystemPubIpcURI";

        /// <summary>
        /// 系统报告发布TCPURI
        /// </summary>
        public static string SystemPubTcpURI = "tcp://*:6002";

        /// <summary>
        /// 系统服务回应端IPCURI。
        /// </summary>
        public static string RepIpcURI = "ipc://./pipe/RepIpcURI";

        /// <summary>
        /// 系统服务回应端TCPURI。
        /// </summary>
        public static string RepTcpURI = "tcp://*:6061";
        /// <summary>
        /// 系统服务SC发布模块命令的URi
        /// </summary>
        public static string ScPubIpcURI = "ipc://./pipe/ScPubIpcURI";

        /// <summary>
        /// Publisher and reply sides use a wildcard host with fixed ports. Each port must match its
        /// connecting counterpart below: 6001 module, 6002 system report, 6061 request and reply,
        /// 6063 SC.
        /// </summary>
        public static string ScPubTcpURI = "tcp://*:6063";

        /// <summary>
        /// 模块订阅库内通讯URI   
        /// </summary>
        public static string ModuleSubInprocURI = "inproc://ModulePubInprocURI";

        /// <summary>
        /// 模块订阅IPCURI
        /// </summary>
        public static string ModuleSubIpcURI = "ipc://./pipe/ModulePubIpcURI";

        /// <summary>
        /// 模块订阅TCPURI
        /// </summary>
        public static string ModuleSubTcpURI = "tcp://" + ServiceAddress + ":6001";

        /// <summary>
        /// 系统报告订阅库内通讯URI   
        /// </summary>
        public static string SystemSubInprocURI = "inproc://SystemPubInprocURI";

        /// <summary>
        /// 系统报告订阅IPCURI
        /// </summary>
        public static string SystemSubIpcURI = "ipc://./pipe/SystemPubIpcURI";

        /// <summary>
        /// 系统报告订阅TCPURI
        /// </summary>
        public static string SystemSubTcpURI = "tcp://" + ServiceAddress + ":6002";

        /// <summary>
        /// 请求方连接系统服务IPCURI。
        /// </summary>
        public static string ReqIpcURI = "ipc://./pipe/RepIpcURI";

        /// <summary>
        /// 请求方连接系统服务TCPURI。
        /// </summary>
        public static string ReqTcpURI = "tcp://" + ServiceAddress + ":6061";

        /// <summary>
        /// 系统服务订阅SC发布过来的
        /// </summary>
        public static string ScSubIpcURI = "ipc://./pipe/ScPubIpcURI";

        /// <summary>
        /// This is the connecting side of ScPubTcpURI. The module and system subscribers reuse the
        /// publisher pipe and inproc names, because both ends must name the same endpoint. These
        /// URI fields are public and not readonly, so assigning one changes it for every later
        /// reader, while values already read keep the old text.
        /// </summary>
        public static string ScSubTcpURI = "tcp://" + ServiceAddress + ":6063";
        #endregion

        #region 配置数据库

        /// <summary>
        /// 测量数据集
        /// </summary>
        public static string PressurePath = "Config\\PressurePath.json";

        /// <summary>
        /// 当前根目录
        /// </summary>
        public static string CurrentPath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// 相对路径指MPC可执行程序
        /// </summary>
        public const string IXVOTRAPath = "../IXVOTRA.exe";
        /// <summary>
        /// 配置文件后缀名
        /// </summary>
        public const string ConfigFileSuffix = ".config";

        /// <summary>
        /// 配置备份文件后缀名
        /// </summary>
        public const string ConfigBackupSuffix = ".IXVOTRAConfig";

        /// <summary>
        /// 配置备份文件最大数量
        /// </summary>
        public const int ConfigBackupMaxNumber = 20;

        /// <summary>
        /// 配置数据目录
        /// </summary>
        public static string ResourcesPath = Path.Combine(CurrentPath, "../../../resources");


        /// <summary>
        /// 配置数据目录
        /// </summary>
        public static string ConfigPath = Path.Combine(CurrentPath, "../../../config");

        /// <summary>
        /// 工具目录
        /// </summary>
        public static string ToolsPath = Path.Combine(CurrentPath, "../../../tools");

        /// <summary>
        /// 当前配置目录
        /// </summary>
        public static string ConfigPath_Current = Path.Combine(ConfigPath, "Current");

        /// <summary>
        /// 备份配置目录
        /// </summary>
        public static string ConfigPath_Backup = Path.Combine(ConfigPath, "Backup");

        /// <summary>
        /// 上次配置目录
        /// </summary>
        public static string ConfigPath_Last = Path.Combine(ConfigPath, "Last");

        /// <summary>
        /// 配置子目录-出厂设置子目录
        /// </summary>
        public const string Config_Directory_Mfr = "Mfr";

        /// <summary>
        /// 配置子目录-用户设置子目录
        /// </summary>
        public const string Config_Directory_User = "User";

        /// <summary>
        /// 配置子目录-默认配置子目录
        /// </summary>
        public static string Config_Directory_User_Default = Path.Combine(Config_Directory_User, "Default");

        /// <summary>
        /// 配置子目录-自定义配置子目录
        /// </summary>
        public static string Config_Directory_User_Custom = Path.Combine(Config_Directory_User, "Custom");

        /// <summary>
        /// 配置文件夹相对路径-备份模块-用户模式
        /// </summary>
        public static string ConfigPath_Current_Mfr = Path.Combine(ConfigPath_Current, Config_Directory_Mfr);

        /// <summary>
        /// 配置文件夹相对路径-备份模块-默认配置模式
        /// </summary>
        public static string ConfigPath_Current_User_Default = Path.Combine(ConfigPath_Current, Config_Directory_User_Default);

        /// <summary>
        /// 配置文件夹相对路径-备份模块-自定义配置模式
        /// </summary>
        public static string ConfigPath_Current_User_Custom = Path.Combine(ConfigPath_Current, Config_Directory_User_Custom);

        /// <summary>
        /// 配置子目录-系统服务子目录
        /// </summary>
        public const string Config_Directory_SystemService = "SystemService";

        /// <summary>
        /// 配置子目录-模块子目录
        /// </summary>
        public const string Config_Directory_Module = "Module";

        /// <summary>
        /// 配置子目录-控制器子目录
        /// </summary>
        public const string Config_Directory_Controller = "Controller";

        /// <summary>
        /// 配置子目录-APP应用子目录
        /// </summary>
        public const string Config_directory_APP = "APP";

        /// <summary>
        /// 配置子目录-单板功能子目录
        /// </summary>
        public const string Config_Directory_BoardFeature = "BoardFeature";

        /// <summary>
        /// 配置子目录-扩展接口子目录
        /// </summary>
        public const string Config_Directory_ExtensionInterface = "ExtensionInterface";

        /// <summary>
        /// 配置子目录-个性化子目录
        /// </summary>
        public const string Config_Directory_Personalization = "Personalization";

        /// <summary>
        /// 配置子目录-通讯服务目录
        /// </summary>
        public const string Config_Directory_Communication = "Communication";


        /// <summary>
        /// 配置子目录-设备电参数子目录
        /// </summary>
        public const string Config_Directory_Electrical = "Electrical";

        /// <summary>
        /// 配置子目录-通讯子目录
        /// </summary>
        public const string Config_Directory_Protocol = "Protocol";

        /// <summary>
        /// 配置子目录-临时配置子目录
        /// </summary>
        public const string Config_Directory_Temp = "Temp";


        /// <summary>
        /// 文件配置对象
        /// </summary>
        public static object LockObj = new();

        /// <summary>
        /// 配置分类与配置文件相对地址映射图
        /// </summary>
        public static Dictionary<ConfigFileName, string> ConfigFileName_RelativePath = new Dictionary<ConfigFileName, string>()
        {
            { ConfigFileName.ProductInfo,Path.Combine("ProductInfo")},
            { ConfigFileName.Instruction,Path.Combine("Instruction")},
            { ConfigFileName.Electrical,Path.Combine(Config_Directory_Electrical, Config_Directory_Electrical)},

            { ConfigFileName.Personalization,Path.Combine(Config_Directory_Personalization,Config_Directory_Personalization)},
            { ConfigFileName.CustomPressureUnit,Path.Combine(Config_Directory_Personalization,"CustomPressureUnit")},

            { ConfigFileName.LAN,Path.Combine(Config_Directory_Communication,"LAN")},
            { ConfigFileName.WLAN,Path.Combine(Config_Directory_Communication, "WLAN")},
            { ConfigFileName.RS232,Path.Combine(Config_Directory_Communication,"RS232")},
            { ConfigFileName.Protocol,Path.Combine(Config_Directory_Communication,Config_Directory_Protocol)},
            { ConfigFileName.GPIB,Path.Combine(Config_Directory_Communication,"GPIB")},
            { ConfigFileName.CloudService,Path.Combine(Config_Directory_Communication, "CloudService")},

            { ConfigFileName.RemoteProtocol_PACE5000,Path.Combine(Config_Directory_Protocol,"RemoteProtocol_PACE5000")},
            { ConfigFileName.RemoteProtocol_PACE6000,Path.Combine(Config_Directory_Protocol,"RemoteProtocol_PACE6000")},
            { ConfigFileName.RemoteProtocol_DPI520,Path.Combine(Config_Directory_Protocol,"RemoteProtocol_DPI520")},
            { ConfigFileName.RemoteProtocol_CPC,Path.Combine(Config_Directory_Protocol,"RemoteProtocol_CPC")},

            { ConfigFileName.SystemService,Path.Combine(Config_Directory_SystemService, Config_Directory_SystemService)},
                { ConfigFileName.ModuleCalibrationRemind,Path.Combine(Config_Directory_SystemService, "ModuleCalibrationRemind")},

            { ConfigFileName.Controller,Path.Combine(Config_Directory_Controller, Config_Directory_Controller)},
                {ConfigFileName.RangeSelection,Path.Combine(Config_Directory_Controller,"RangeSelection")},

            { ConfigFileName.AutoStep,Path.Combine(Config_directory_APP,"AutoStep")},

                { ConfigFileName.CommonBoardFeature,Path.Combine(Config_Directory_BoardFeature,"CommonBoardFeature")},
                { ConfigFileName.Default_BoardFeatureConfig,Path.Combine(Config_Directory_BoardFeature,"Default_BoardFeatureConfig")},
                { ConfigFileName.HHP_BoardFeatureConfig,Path.Combine(Config_Directory_BoardFeature,"HHP_BoardFeatureConfig")},
                { ConfigFileName.HP_BoardFeatureConfig,Path.Combine(Config_Directory_BoardFeature,"HP_BoardFeatureConfig")},
                { ConfigFileName.MP_BoardFeatureConfig,Path.Combine(Config_Directory_BoardFeature,"MP_BoardFeatureConfig")},
                { ConfigFileName.DP_BoardFeatureConfig,Path.Combine(Config_Directory_BoardFeature,"DP_BoardFeatureConfig")},
                { ConfigFileName.IDP_BoardFeatureConfig,Path.Combine(Config_Directory_BoardFeature,"IDP_BoardFeatureConfig")},
                { ConfigFileName.LP_BoardFeatureConfig,Path.Combine(Config_Directory_BoardFeature,"LP_BoardFeatureConfig")},
                { ConfigFileName.HPL_BoardFeatureConfig,Path.Combine(Config_Directory_BoardFeature,"HPL_BoardFeatureConfig")},
                { ConfigFileName.BP_BoardFeatureConfig,Path.Combine(Config_Directory_BoardFeature,"BP_BoardFeatureConfig")},

                { ConfigFileName.CPS,Path.Combine(Config_Directory_ExtensionInterface, "CPS")},
                { ConfigFileName.DRV1,Path.Combine(Config_Directory_ExtensionInterface, "DRV1")},
                { ConfigFileName.DRV2,Path.Combine(Config_Directory_ExtensionInterface, "DRV2")},
                { ConfigFileName.DO1,Path.Combine(Config_Directory_ExtensionInterface, "DO1")},
                { ConfigFileName.DO2,Path.Combine(Config_Directory_ExtensionInterface, "DO2")},
                { ConfigFileName.DO3,Path.Combine(Config_Directory_ExtensionInterface, "DO3")},
                { ConfigFileName.Switch,Path.Combine(Config_Directory_ExtensionInterface, "Switch")},

            { ConfigFileName.AuthorizationExpirationConfig,"AuthorizationExpirationConfig"},
            { ConfigFileName.ModuleCalibrationRecord,Path.Combine(Config_Directory_SystemService, "ModuleCalibrationRecord")},
            { ConfigFileName.ScreenState,Path.Combine(Config_Directory_SystemService, "ScreenState")},
            { ConfigFileName.SystemBoard,Path.Combine(Config_Directory_SystemService, "SystemBoard")},
            { ConfigFileName.RemoteProtocol_6270A,Path.Combine(Config_Directory_Protocol,"RemoteProtocol_6270A")},
            { ConfigFileName.RemoteProtocol_ConST820_822,Path.Combine(Config_Directory_Protocol,"RemoteProtocol_ConST820_822")},
            { ConfigFileName.RemoteProtocol_Telveria780,Path.Combine(Config_Directory_Protocol,"RemoteProtocol_Telveria780")},
            { ConfigFileName.RemoteProtocol_7250,Path.Combine(Config_Directory_Protocol,"RemoteProtocol_7250")},
            { ConfigFileName.RemoteProtocol_8270,Path.Combine(Config_Directory_Protocol,"RemoteProtocol_8270")},
            { ConfigFileName.RemoteProtocol_Ruska6000,Path.Combine(Config_Directory_Protocol,"RemoteProtocol_Ruska6000")},
            { ConfigFileName.RemoteProtocol_PPC3,Path.Combine(Config_Directory_Protocol,"RemoteProtocol_PPC3")},
            { ConfigFileName.RemoteProtocol_WIKA_SCPI,Path.Combine(Config_Directory_Protocol,"RemoteProtocol_WIKA_SCPI")},
        };
        #endregion 配置数据库

        #region 数据数据库

        /// <summary>
        /// 数据文件后缀名
        /// </summary>
        public static readonly string DataFileSuffix = ".data";

        /// <summary>
        /// 数据文件子目录-出厂设置子目录
        /// </summary>
        public static readonly string DataDirectory_Mfr = Config_Directory_Mfr;

        /// <summary>
        /// 数据文件子目录-用户设置子目录
        /// </summary>
        public static readonly string DataDirectory_User = Config_Directory_User;


        /// <summary>
        /// 数据文件子目录-校准记录子目录
        /// </summary>
        public static readonly string DataDirectory_CalibrationRecord = "CalibrationRecord";

        /// <summary>
        /// 数据文件子目录-校准记录-模块校准目录
        /// </summary>
        public static readonly string DataDirectory_CalibrationRecordModule = Config_Directory_Module;


        /// <summary>
        /// 数据文件子目录-校准记录-压力源校准目录
        /// </summary>
        public static readonly string DataDirectory_CalibrationRecordPressureSource = "PressureSource";

        /// <summary>
        /// 数据文件子目录-校准记录-自校准目录
        /// </summary>
        public static readonly string DataDirectory_CalibrationRecordSelf = "Self";

        /// <summary>
        /// 数据当前根目录
        /// </summary>
        public static readonly string CurrentDataPath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// 数据配置目录
        /// </summary>
        public static readonly string DataRootPath = Path.Combine(CurrentDataPath, "../../../Data");

        /// <summary>
        /// 数据.-系统状态子目录
        /// </summary>
        public static readonly string DataPath_SystemStatus = Path.Combine(DataRootPath, "SystemStatus");
        /// <summary>
        /// 数据.-校准记录子目录
        /// </summary>
        public static readonly string DataPath_CalibrationRecord = Path.Combine(DataRootPath, "CalibrationRecord");

        /// <summary>
        /// 数据.-自动化测试步骤数据
        /// </summary>
        public static readonly string DataPath_DB = Path.Combine(DataRootPath, "DB");

        /// <summary>
        /// .data文件名称集合
        /// 配置文件相对路径映射集合
        ///
        /// </summary>
        public static Dictionary<DataFileName, string> DataFilePath_Map = new Dictionary<DataFileName, string>()
        {
            {DataFileName.Accumulator,Path.Combine(DataPath_SystemStatus)},
            //主要是为了方便其他项目通过枚举得到文件存放相对路径
        };

        #endregion

        #region 诊断配置变量
        /// <summary>
        /// 诊断小助手测试标志
        /// </summary>
        public static bool DiagnosisTest = false;

        /// <summary>
        /// One shared six-element array that starts all zero. Every caller gets the same instance,
        /// so writes through it are seen everywhere, and the field itself can also be replaced.
        /// </summary>
        public static byte[] DiagnosisTestExceptionBytes = new byte[6];

        /// <summary>
        /// 诊断小助手文件根目录
        /// </summary>
        public const string DiagnosisRootPath = @"..\\..\\..\\Logs\\DiagnosisLogs\\";

        /// <summary>
        /// 客户诊断数据文件目录
        /// </summary>
        public const string UserDiagnosisPath = @"..\\..\\..\\Logs\\DiagnosisLogs\\\users";

        /// <summary>
        /// 工厂日志诊断数据文件目录
        /// </summary>
        public const string FactoryDiagnosisPath = @"..\\..\\..\\Logs\\DiagnosisLogs\\\factorys";

        /// <summary>
        /// 截图核查工具
        /// </summary>
        public static string ScreenCheckPath = ToolsPath + @"\ScreenCheck";

        /// <summary>
        /// 转发工具
        /// </summary>
        public static string ForwardToolPath = ToolsPath + @"\ForwardTool";
        #endregion 诊断配置变量

        #region 状态栏
        /// <summary>
        /// 状态栏图片
        /// </summary>
        public static string LogoFileSuffix = ".jpg";

        public static string BackgroundDirectory_V1 = @"C:\\Windows\\System32\\oobe\\info\\backgrounds";

        public static string BackgroundDirectory_V2 = @"C:\Windows\System32";

        public static string BackgroundFileName_V1 = "backgroundDefault";

        public static string BackgroundFileName_V2 = "logo";
        #endregion

        /// <summary>
        /// 系统资源目录
        /// </summary>
        public const string SystemResourcePath = @"..\..\..\resources";

        /// <summary>
        /// 系统语言目录
        /// </summary>
        public const string SystemLanguagePath = @"resources\languages";

        /// <summary>
        /// 系统字体目录
        /// </summary>
        public const string SystemFontPath = @"resources\fonts";

        /// <summary>
        /// 系统输入法目录
        /// </summary>
        public const string SystemInputtingMethodPath = @"..\..\..\resources\ime";

        /// <summary>
        /// 系统配置目录
        /// </summary>
        public const string SystemConfigPath = @"..\..\..\resources\ui";

        /// <summary>
        /// 用户日志目录
        /// </summary>
        public const string UserLogPath = @"..\..\..\";

        /// <summary>
        /// 自定义配置目录
        /// </summary>
        public const string UserConfigPath = @"..\..\..\config\ui";
        /// <summary>
        /// 自定义语言目录
        /// </summary>
        public static string CustomLanguagePath = Path.Combine(DataRootPath, @"languages");
        /// <summary>
        /// 自定义字体目录
        /// </summary>
        public static string CustomFontPath = Path.Combine(DataRootPath, @"fonts");

        /// <summary>
        /// 远程固件
        /// </summary>
        public const string RustDeskPath = @"C:\Program Files\RustDesk";
        /// <summary>
        /// 升级包
        /// </summary>
        public static readonly string UserUpgradePackage;

        /// <summary>
        /// 升级程序
        /// </summary>
        public const string UpdateProgramPath = @"\IXVOTRA.Updater\IXVOTRA.Updater.exe";

        /// <summary>
        /// 指令与服务日志目录
        /// </summary>
        public static string InstructLogPath = @"D:\IXVOTRA\logs\remote";

        //新增通用变量配置
        public static readonly string Path_IXVOTRA_Home;
        /// <summary>
        /// These IXVOTRA_Home-based paths are set only in the static constructor, so they stay fixed
        /// for the life of the process. A later change to the variable needs a restart.
        /// </summary>
        public static readonly string Path_resources;
        public static readonly string Path_resources_ime;
        public static readonly string Path_resources_logo;
        public static readonly string Path_resources_ui;
        public static readonly string Path_resources_lib;
        public static readonly string Path_Data;
        public static readonly string Path_Data_Screenshots;
        public static readonly string Path_logs;

        /// <summary>
        /// Runs once, after all static field initializers, so ConfigPath, DataRootPath and the
        /// other base-directory paths are already computed and do not depend on IXVOTRA_Home.
        /// </summary>
        static ConfigDefine()
        {
            // Reads the per-user variable from the current user's stored environment, not from
            // this process's environment block. A value set only for the process or the machine
            // scope is ignored, and a service account sees its own profile's value.
            string path = Environment.GetEnvironmentVariable("IXVOTRA_Home", EnvironmentVariableTarget.User);

            // Null and empty both fall back to an IXVOTRA folder at the root of the drive holding the
            // program.
            if (string.IsNullOrEmpty(path))
            {
                // For example, the base directory D:\App\bin\ gives the root D:\ and the home
                // D:\IXVOTRA.
                string DriverNameStr = Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory);
                path = Path.Combine(DriverNameStr, "IXVOTRA");
            }
            // Every Path_* value and UserUpgradePackage derives from this home. For example,
            // D:\IXVOTRA gives D:\IXVOTRA\resources\ime, D:\IXVOTRA\Data\Screenshots and D:\IXVOTRA\logs.
            Path_IXVOTRA_Home = path;
            // Only strings are built here; no folder is checked or created, so consumers must
            // handle a missing directory.
            Path_resources = Path.Combine(path, "resources");
            Path_resources_ime = Path.Combine(Path_resources, "ime");
            Path_resources_logo = Path.Combine(Path_resources, "logo");
            Path_resources_ui = Path.Combine(Path_resources, "ui");
            Path_resources_lib = Path.Combine(Path_resources, "lib");

            // This Data folder sits under the home and is separate from DataRootPath, which is
            // relative to the base directory. The two name different folders unless both resolve
            // to the same place.
            Path_Data = Path.Combine(path, "Data");
            Path_Data_Screenshots = Path.Combine(Path_Data, "Screenshots");

            // InstructLogPath is a fixed path and does not follow IXVOTRA_Home the way this folder
            // does.
            Path_logs = Path.Combine(path, "logs");
            // Assigned here rather than inline because it depends on Path_IXVOTRA_Home, which is known
            // only once the home folder has been resolved above.
            UserUpgradePackage = Path.Combine(Path_IXVOTRA_Home, @"update\\Tem\\UpgradePackage");
        }
    }
}
