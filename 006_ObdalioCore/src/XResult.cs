/*
 * Operation outcome codes; IsSuccess is true only for Success.
 */
namespace Obdalio.Core
{
	public enum XResult
	{
		Success = 0,
		Abort = 1,
		Failed_By_Execute = 2,
		Failed_By_ControlModuleChange_Vent = 3,
	}
}
