namespace IXVOTRA.BLL.Controller.Liquid
{
	/// <summary>
	/// ATM参考基准类型
	/// </summary>
	public enum ATMReferenceType
	{
		/// <summary> 无 </summary>
		None = 0,

		/// <summary> 内部BPM </summary>
		InternalBMP = 1,

		/// <summary>内部高精度参数单元 </summary>
		InternalHighPrecision = 2,

		/// <summary>
		/// 外部设备1 使用BPU
		/// </summary>
		ExtA = 3,

		/// <summary>
		/// 外部设备1 使用BPM
		/// </summary>
		ExtB = 4,
	}
}
