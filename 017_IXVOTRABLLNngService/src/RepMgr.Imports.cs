using IXVOTRA.BLL.AuthoriaztionManager;
using IXVOTRA.BLL.Controller;
using IXVOTRA.BLL.Electrical;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Electrical;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.NngComm.BusinessModel.SysData;
using Obdalio.Business;
using Obdalio.Business.Pressure;
using Obdalio.Diagnosis;
using Obdalio.DotNetEx;
using Obdalio.Log;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Protocols;

namespace IXVOTRA.BLL.NngService;

internal partial class RepMgr
{
}
