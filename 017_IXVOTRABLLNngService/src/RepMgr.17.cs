using IXVOTRA.BLL.AuthoriaztionManager;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Electrical;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Configure;
using IXVOTRA.NngComm.BusinessModel.Electrical;
using IXVOTRA.NngComm.BusinessModel.Log;
using IXVOTRA.NngComm.BusinessModel.Maintain;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.NngComm.BusinessModel.NngStatic;
using IXVOTRA.NngComm.BusinessModel.SysData;
using Obdalio.Business;
using Obdalio.Business.Pressure;
using Obdalio.Diagnosis;
using Obdalio.DotNetEx;
using Obdalio.Log;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Protocols;
using Obdalio.OS.Os.Windows;

namespace IXVOTRA.BLL.NngService;

internal partial class RepMgr
{
}
