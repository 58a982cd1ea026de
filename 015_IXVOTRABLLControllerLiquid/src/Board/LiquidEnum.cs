/*
 * Enumerations for the states reported by the liquid controller board's parts: supply level, fault
 * states of the common unit, booster, ruler and valves, zero-point stability, and the results of
 * AC test commands. No member sets an explicit value, so numbers run from 0 in declaration order.
 * Reordering members changes any stored or cast value.
 */
namespace IXVOTRA.BLL.Controller.Liquid.Board
{
  public enum SupplyStatus
  {
    Normal,
    TooHigh,
    TooLow,
    Abnormal,
  }


  public enum CommonAbnormalState
  {
    Normal,
    CommunicationAbnormal,
    Overpressure,
    NotConnected,
    Abnormal,
  }

	public enum BoosterAbnormalState
	{
		Normal,
		SpeedAbnormal,
		SetGetAbnormal,
		Abnormal,
	}

	public enum RulerAbnormalState
	{
		Normal,
		CommunicationAbnormal,
		ReachMaxPosition,
		PositionAbnormal,
		Abnormal,
	}

	public enum ValveAbnormalState
	{
		Normal,
		OpenTimeout,
		OpenNoCurrent,
		CloseTimeout,
		CloseNoCurrent,
		OpenCircuit,
		ShortCircuit,
		Abnormal,
	}


	public enum ZeroPointState
	{
		/// <summary>
		/// Unstabled is 0, so an uninitialized ZeroPointState reads as Unstabled.
		/// </summary>
		Unstabled,
		Stabled
	}


	/// <summary>
	/// Unknown is 0, so default(ACTestResultType) is Unknown rather than Success.
	/// </summary>
	public enum ACTestResultType
	{
		/// <summary>
		/// 未知
		/// </summary>
		Unknown,

		/// <summary>
		/// 成功返回
		/// </summary>
		Success,

		/// <summary>
		/// 控制中出现问题
		/// </summary>
		Fail,

		/// <summary>
		/// 命令超时
		/// </summary>
		OutTime,

		/// <summary>
		/// 命令取消
		/// </summary>
		Cancel,

		/// <summary>
		/// 当前控压压力过低
		/// </summary>
		PressureLow,
	}

}
