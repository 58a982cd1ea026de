/*
 * Provides tolerance-based floating-point comparison, number-text checks, integer digit counts,
 * decimal-precision rounding and bit setting. Every Compare overload goes through AlmostEqual,
 * which accepts an exact match, uses an absolute tolerance when either side is zero or the gap is
 * tiny, and otherwise uses a tolerance relative to the larger magnitude. The IsEqual and IsLess
 * family reads Compare's -1, 0 or 1. IsValueInRange rounds each finite limit to its display
 * decimals via XConvert.ToString and parses it back before comparing. Ceiling and Floor snap
 * near-whole scaled values before stepping.
 */
using System;
using System.Text.RegularExpressions;

namespace Obdalio.DotNetEx
{
	public static class XMath
	{
		/// <summary>
		/// 计算machine epsilon 计算机浮点数的精确度的量度。为辨别1和大于1的最小浮点数之间的差异的可表示的浮点数的值。
		/// </summary>
		public const float FLT_EPSILON = (float)1.192092896E-07;
		public const double DBL_EPSILON = 2.2204460492503131E-16;
		/// <summary>
		/// These are the absolute tolerances for the two-argument Compare overloads. A gap at or
		/// below them counts as equal, and when either side is exactly zero they are the only test
		/// applied.
		/// </summary>
		public const float ABSOLUTE_FEPSILON = 1.1116208e-13f;
		public const double ABSOLUTE_DEPSILON = 2.117582368135751e-22;

		/// <summary>
		/// 最大range范围子类标准展示小数位
		/// </summary>
		public const int MAX_Range_Float_Decimals = 5;
		/// <summary>
		/// 最大range范围子类标准展示小数位
		/// </summary>
		public const int MAX_Range_Double_Decimals = 15;
		
		#region 基本特性
		/// <summary>
		/// 判断是否为数字
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsNumber(this String value)
		{
			value = value.Trim();
			if (String.IsNullOrEmpty(value))
				return false;
			// The first pattern rejects any character other than digits, '.' and '-', and also
			// strings made only of a '-' or '.' followed by dots. The next two reject a second '.'
			// or a second '-'. The last requires a leading '-', '.' or digit, followed by digits,
			// dots and digits in that order. So "-1.5", ".5" and "1." pass, while "+1", "1e5" and
			// "5-" fail.
			return !Regex.IsMatch(value, "[^0-9.-]|(^([-]|[.])[.]*$)", RegexOptions.Compiled)
				&& !Regex.IsMatch(value, "[0-9]*[.][0-9]*[.][0-9]*", RegexOptions.Compiled)
				&& !Regex.IsMatch(value, "[0-9]*[-][0-9]*[-][0-9]*", RegexOptions.Compiled)
				&& Regex.IsMatch(value, "(^([-]|[.]|[-.]|[0-9])[0-9]*[.]*[0-9]*$)|(^([-]|[0-9])[0-9]*$)", RegexOptions.Compiled);
		}

		/// <summary>
		/// 判断是否为科学计算数字
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsScienticNumber(String value)
		{
			value = value.Trim();
			if (String.IsNullOrEmpty(value))
				return false;

			// Needs a digit first after an optional sign and allows only an uppercase E, so
			// "1.5E-3" and "1E" pass but ".5" and "1e3" fail.
			return Regex.IsMatch(value, @"^[-+]?[0-9]+\.?[0-9]*(E(\d*|[+-]?\d+))?$", RegexOptions.Compiled);
		}

		public static bool IsInteger(String value)
		{
			if (!String.IsNullOrEmpty(value))
			{
				String pattern = @"^[\-]?\d*$";
				// No trimming here, so " 12" fails where IsNumber would trim it first.
				return Regex.IsMatch(value, pattern);
			}

			return false;
		}

		/// <summary>
		/// 计算变量数值整数位数
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static int Integerbits(long value)
		{
			if (value == 0)
				return 1;
			// Counts the digits of the integer's magnitude. 999 gives Log10 2.9996, truncated to
			// 2, plus 1 = 3; 1000 gives 4; -45 gives 2. Zero takes the early return of 1 because
			// Log10(0) is negative infinity.
			return (int)(Math.Log10(Math.Abs(Convert.ToDouble(value)))) + 1;
		}

		/// <summary>
		/// 计算变量数值整数位数
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static int Integerbits(double value)
		{
			//-1~1保留1位
			if (Math.Abs(value) <= 1)
				return 1;
			// Magnitudes up to 1 count as one digit; 12.5 gives 2, and exactly 10.0 also gives 2.
			return (int)(Math.Log10(Math.Abs(value))) + 1;
		}

		#endregion 基本特性

		#region 比较相关
		/// <summary>
		/// 判定里程值
		/// </summary>
		/// <param name="fValue1">第1个浮点数</param>
		/// <param name="fValue2">第2个浮点数</param>
		/// <returns>小于返回-1，等于返回0，大于返回1</returns>
		public static int Compare(float fValue1, float fValue2)
		{
			return Compare(fValue1, fValue2, ABSOLUTE_FEPSILON, FLT_EPSILON);
		}

		/// <summary>
		/// 比较两个浮点数的大小，超过精度范围认为相等
		/// </summary>
		/// <param name="value1">第一个值</param>
		/// <param name="value2">第二个值</param>
		/// <param name="absEpsilon">绝对精度误差</param>
		/// <param name="relativeEpsilon">相对精度误差，相对于底数/分母(需要大于0）的精度误差</param>
		/// <returns>value1 小于、大于、等于value2分别返回负数、正数、0</returns>
		public static int Compare(float value1, float value2, float absEpsilon, float relativeEpsilon)
		{
			// Returns only -1, 0 or 1, which the IsLess, IsGreater and related helpers rely on
			// when they test for -1 and 1.
			if (AlmostEqual(value1, value2,absEpsilon,relativeEpsilon))
				return 0;

			if (value1 > value2)
				return 1;
			else
				return -1;
		}


		/// <summary>
		/// 判定里程值
		/// </summary>
		/// <param name="value1">第1个浮点数</param>
		/// <param name="value2">第2个浮点数</param>
		/// <returns>小于返回-1，等于返回0，大于返回1</returns>
		public static int Compare(this double value1, double value2)
		{
			return Compare(value1, value2, ABSOLUTE_DEPSILON, DBL_EPSILON);
		}


		/// <summary>
		/// 比较两个浮点数的大小，超过精度范围认为相等
		/// </summary>
		/// <param name="value1">第一个值</param>
		/// <param name="value2">第二个值</param>
		/// <param name="absEpsilon">绝对精度误差</param>
		/// <param name="relativeEpsilon">相对精度误差，相对于底数/分母(需要大于0）的精度误差</param>
		/// <returns>value1 小于、大于、等于value2分别返回负数、正数、0</returns>
		public static int Compare(double value1, double value2, double absEpsilon, double relativeEpsilon)
		{

			if (AlmostEqual(value1, value2, absEpsilon, relativeEpsilon))
				return 0;

			if (value1 > value2)
				return 1;
			else
				return -1;
		}

		public static bool IsEqual(this float a, float b)
		{
			return Compare(a, b) == 0;
		}

		public static bool IsEqual(this double a, double b)
		{
			return Compare(a, b) == 0;
		}

		public static bool IsLess(this float a, float b)
		{
			return Compare(a, b) == -1;
		}

		public static bool IsLess(this double a, double b)
		{
			return Compare(a, b) == -1;
		}

		public static bool IsGreater(this float a, float b)
		{
			return Compare(a, b) == 1;
		}

		public static bool IsGreater(this double a, double b)
		{
			return Compare(a, b) == 1;
		}

		public static bool IsLessEqual(this float a, float b)
		{
			return Compare(a, b) != 1;
		}

		public static bool IsLessEqual(this double a, double b)
		{
			return Compare(a, b) != 1;
		}

		public static bool IsGreaterEqual(this float a, float b)
		{
			return Compare(a, b) != -1;
		}

		public static bool IsGreaterEqual(this double a, double b)
		{
			return Compare(a, b) != -1;
		}

		/// <summary>
		/// 判断浮点数是否几乎相等
		/// </summary>
		/// <param name="value1"></param>
		/// <param name="value2"></param>
		/// <param name="absEpsilon">绝对精度误差</param>
		/// <param name="relativeEpsilon">相对精度误差，相对于底数/分母(需要大于0）的精度误差</param>
		/// <returns>true-近似相等false-不相等</returns>
		private static bool AlmostEqual(float value1, float value2, float absEpsilon, float relativeEpsilon)
		{
			//先判断是否真的相等
			if (value1 == value2)
			{
				return true;
			}

			//求出两个值的绝对值
			var absValue1 = Math.Abs(value1);
			// Once either side is zero, or the gap is within absEpsilon, only the absolute test
			// decides. Otherwise the gap must be below the larger magnitude times relativeEpsilon.
			// Example: 1000f and the next float up differ by about 6.1e-5, which is under 1000 ×
			// 1.19e-7 ≈ 1.19e-4, so they count as equal.
			var absValue2 = Math.Abs(value2);

			//求出误差
			var diff = Math.Abs(value1 - value2);

			if (value1 == 0.0f || value2 == 0.0f || diff <= absEpsilon)
			{
				//相差非常接近，满足要求
				return diff <= absEpsilon;
			}//若相差较大，则根据相对误差值进行比较
			else if (diff < (absValue1 < absValue2 ? absValue2 : absValue1) * relativeEpsilon)
				return true;
			else 
				return false;


		}


		/// <summary>
		/// 判断浮点数是否几乎相等
		/// </summary>
		/// <param name="value1"></param>
		/// <param name="value2"></param>
		/// <returns></returns>
		private static bool AlmostEqual(float value1, float value2)
		{
			return XMath.AlmostEqual(value1, value2, ABSOLUTE_FEPSILON, FLT_EPSILON);
		}

		/// <summary>
		/// 判断浮点数是否几乎相等
		/// </summary>
		/// <param name="dValue1"></param>
		/// <param name="dValue2"></param>
		/// <returns></returns>
		private static bool AlmostEqual(double dValue1, double dValue2)
		{
			return XMath.AlmostEqual(dValue1, dValue2, ABSOLUTE_DEPSILON, DBL_EPSILON);
		}

		/// <summary>
		/// 判断浮点数是否几乎相等
		/// </summary>
		/// <param name="value1"></param>
		/// <param name="value2"></param>
		/// <param name="absEpsilon">绝对精度误差</param>
		/// <param name="relativeEpsilon">相对精度误差，相对于底数/分母(需要大于0）的精度误差</param>
		/// <returns>true-近似相等false-不相等</returns>
		private static bool AlmostEqual(double value1, double value2, double absEpsilon, double relativeEpsilon)
		{
			//先判断是否真的相等
			if (value1 == value2)
			{
				return true;
			}

			//求出两个值的绝对值
			var absValue1 = Math.Abs(value1);
			var absValue2 = Math.Abs(value2);

			//求出误差
			var diff = Math.Abs(value1 - value2);

			// Double example: 0.1 + 0.2 and 0.3 differ by about 5.55e-17, which is above the
			// absolute tolerance but below 0.30000000000000004 × 2.22e-16 ≈ 6.66e-17, so Compare
			// reports them equal.
			if (value1 == 0.0f || value2 == 0.0f || diff <= absEpsilon)
			{
				//相差非常接近，满足要求
				return diff <= absEpsilon;
			}//若相差较大，则根据相对误差值进行比较
			else if (diff < (absValue1 < absValue2 ? absValue2 : absValue1) * relativeEpsilon)
				return true;
			else
				return false;

		}

		/// <summary>
		/// 在指定的量程范围内
		/// </summary>
		/// <param name="inputValue"></param>
		/// <param name="lowLimit"></param>
		/// <param name="highLimit"></param>
		/// <returns></returns>
		/// <remarks>都需要按照相同的小数位数进行格式化，内部只会使用与界面对应的小数位进行测试</remarks>
		public static bool IsValueInRange(double inputValue, double lowLimit, double highLimit, int decimals)
		{
			return IsValueInRange(inputValue, lowLimit, highLimit, decimals, decimals);
		}

		/// <summary>
		/// 在指定的量程范围内
		/// </summary>
		/// <param name="inputValue"></param>
		/// <param name="lowLimit"></param>
		/// <param name="highLimit"></param>
		/// <param name="lowLimitDecimals"></param>
		/// <param name="highLimitDecimals"></param>
		/// <returns></returns>
		/// <remarks></remarks>
		public static bool IsValueInRange(double inputValue, double lowLimit, double highLimit, int lowLimitDecimals, int highLimitDecimals)
		{
			// A NaN in either limit leaves the result false. With both limits infinite, the strict
			// comparisons accept any finite input.
			bool isValueInRange = false;
			if (!double.IsNaN(lowLimit) && !double.IsNaN(highLimit))
			{
				bool isLowInfinity = double.IsInfinity(lowLimit);
				bool isHighInfinity = double.IsInfinity(highLimit);
				if (isLowInfinity && isHighInfinity)
				{
					//都不限制
					isValueInRange = inputValue < highLimit && inputValue > lowLimit;
				}
				else
				{
					double lowDouble;
					double highDouble;

					// A finite limit is first rounded to its display decimals and parsed back. A
					// high limit of 10.004 at 2 decimals becomes the text "10" and the value 10,
					// so 10.003 is outside and 10.0 inside, within Compare's tolerance. If that
					// text fails to parse, this one-sided check stays false.
					if (isLowInfinity)
					{
						//只限制上限(量程下限无限制)
						if (inputValue > lowLimit)
						{
							//当数值小于量程上限
							if (double.TryParse(XConvert.ToString(highLimit, highLimitDecimals, false), out highDouble))
							{
								int result2 = Compare(inputValue, highDouble);
								if (result2 <= 0)
								{
									isValueInRange = true;
								}
							}
						}
					}
					else if (isHighInfinity)
					{
						//只限制下限(量程上限无限制)
						if (inputValue < highLimit)
						{
							//当数值大于量程下限
							if (double.TryParse(XConvert.ToString(lowLimit, lowLimitDecimals, false), out lowDouble))
							{
								int result1 = Compare(inputValue, lowDouble);
								if (result1 >= 0)
								{
									isValueInRange = true;
								}
							}
						}
					}
					else
					{
						//上下限都限制
						if (!double.TryParse(XConvert.ToString(lowLimit, lowLimitDecimals, false), out lowDouble))
						{
							// With both limits finite, a limit whose text does not parse back is
							// compared as given rather than failing the check.
							lowDouble = lowLimit;
						}

						if (!double.TryParse(XConvert.ToString(highLimit, highLimitDecimals, false), out highDouble))
						{
							highDouble = highLimit;
						}

						int result1 = Compare(inputValue, lowDouble);
						int result2 = Compare(inputValue, highDouble);
						//当数值在量程上下限范围内
						if (result2 <= 0 && result1 >= 0)
						{
							isValueInRange = true;
						}
					}
				}
			}

			return isValueInRange;
		}
		#endregion 比较相关

		#region 其他计算
		/// <summary>
		/// 四舍五入，保留规定的小数位数
		/// </summary>
		/// <param name="value">值</param>
		/// <param name="decimals">小数位数</param>
		/// <returns></returns>
		public static float RoundRangeValue(float value, int decimals)
		{
			//特殊情况处理
			if (float.IsNaN(value) || float.IsInfinity(value))
				return value;
			// Values that round to zero at 7 decimals return 0, so the loop below, which starts at
			// 5 digits or fewer, stops by 7. Example: 0.00003f at 2 decimals climbs to 5 and
			// returns 0.00003.
			if (Math.Round((Double)value, 7) == 0)
				return 0;

			int dits;
			if (decimals > MAX_Range_Float_Decimals)
				dits = MAX_Range_Float_Decimals;
			else
				dits = decimals;


			//重新寻找合适的dits
			while (Math.Round((Double)value, dits) == 0 && dits <= 7)
			{
				dits++;
			}

			return (float)Math.Round((Double)value, dits);
		}

		/// <summary>
		/// 四舍五入，保留规定的小数位数
		/// </summary>
		/// <param name="value">值</param>
		/// <param name="decimals">默认小数位数</param>
		/// <returns></returns>
		public static double RoundRangeValue(double value, int decimals)
		{
			//特殊情况处理
			if (double.IsNaN(value) || double.IsInfinity(value))
				return value;

			// The same zero test at 15 decimals means the loop below halts by 15 digits, so
			// Math.Round never receives more than its 15-digit limit.
			double myResult = Math.Round(value, MAX_Range_Double_Decimals);

			if (myResult == 0.0d)
				return 0.0d;

			int ditits;
			if (decimals > MAX_Range_Double_Decimals)
				ditits = MAX_Range_Double_Decimals;
			else
				ditits = decimals;

			//重新寻找合适的dits
			while (Math.Round(value, ditits) == 0 && ditits <= MAX_Range_Double_Decimals)
			{
				ditits++;
			}

			value = Math.Round(value, ditits);

			return value;
		}

		#endregion 其他计算

		#region Bits Utils

		public static void SetBit(ref int value, byte bits)
		{
			// Sets the bit at index bits. C# masks int shift counts to their low 5 bits, so index
			// 32 acts as 0. Example: 0b0100 with bits 0 gives 0b0101.
			value = value | (1 << bits);
		}

		public static void ClearBit(ref int value, byte bits)
		{
			// Clears the bit at index bits in the same way: 0b0101 with bits 2 gives 0b0001.
			value = value & ~(1 << bits);
		}

		#endregion //Bits Utils

		#region 以指定位数的小数精度大舍入小舍入处理
		/// <summary>
		/// 根据精度大舍入小数
		/// </summary>
		/// <param name="value">待舍入的值</param>
		/// <param name="decimals">精度</param>
		/// <returns></returns>
		public static float Ceiling(float value, int decimals)
		{
			if (!float.IsNaN(value) && !float.IsInfinity(value) &&
				decimals >= 0 && decimals <= MAX_Range_Double_Decimals)
			{
				// Rounding the widened float to 7 decimals first removes its binary tail, so 1.23f
				// is scaled as 1.23 rather than 1.2300000190734863. Then 1.231 at 2 decimals
				// scales to 123.1, ceils to 124 and returns 1.24, while a scaled value almost
				// equal to a whole number keeps that number.
				Double tmpValue = Math.Round((Double)value, 7);
				tmpValue *= Math.Pow(10, decimals);
				tmpValue = AlmostEqual(tmpValue, Math.Round(tmpValue)) ? Math.Round(tmpValue) : Math.Ceiling(tmpValue);
				// Multiplying by 0.1^decimals can leave binary noise, which the final Math.Round
				// removes.
				tmpValue *= Math.Pow(0.1, decimals);

				return (float)Math.Round(tmpValue, decimals);
			}

			return value;
		}

		/// <summary>
		///根据精度大舍入小数
		/// </summary>
		/// <param name="value">待舍入的值</param>
		/// <param name="decimals">精度</param>
		/// <returns></returns>
		public static double Ceiling(double value, int decimals)
		{
			if (!double.IsNaN(value) && !double.IsInfinity(value) &&
				decimals >= 0 && decimals <= MAX_Range_Double_Decimals)
			{
				value *= Math.Pow(10, decimals);
				value = AlmostEqual(value, Math.Round(value)) ? Math.Round(value) : Math.Ceiling(value);
				// A scaled value almost equal to a whole step is taken as that step, so a value
				// stored just above a step, like 1.1 at 1 decimal times 10, does not ceil one step higher.
				value *= Math.Pow(0.1, decimals);
				return Math.Round(value, decimals);
			}
			return value;
		}

		/// <summary>
		///根据精度小舍入小数
		/// </summary>
		/// <param name="value">待舍入的值</param>
		/// <param name="decimals">精度</param>
		/// <returns></returns>
		public static float Floor(float value, int decimals)
		{
			if (!float.IsNaN(value) && !float.IsInfinity(value) &&
				decimals >= 0 && decimals <= MAX_Range_Double_Decimals)
			{
				Double tmpValue = Math.Round((Double)value, 7);
				tmpValue *= Math.Pow(10, decimals);
				// Floor steps toward negative infinity: 1.239 at 2 decimals gives 123.9, then 123
				// and 1.23, while -1.231 gives -123.1, then -124 and -1.24.
				tmpValue = AlmostEqual(tmpValue, Math.Round(tmpValue)) ? Math.Round(tmpValue) : Math.Floor(tmpValue);
				tmpValue *= Math.Pow(0.1, decimals);
				return (float)Math.Round(tmpValue, decimals);
			}
			return value;
		}

		/// <summary>
		///根据精度小舍入小数
		/// </summary>
		/// <param name="value">待舍入的值</param>
		/// <param name="decimals">精度</param>
		/// <returns></returns>
		public static double Floor(double value, int decimals)
		{
			// The double form skips the 7-decimal pre-round. Decimals outside 0 to 15, NaN or
			// infinity return the value unchanged.
			if (!double.IsNaN(value) && !double.IsInfinity(value) &&
				decimals >= 0 && decimals <= MAX_Range_Double_Decimals)
			{
				value *= Math.Pow(10, decimals);
				value = AlmostEqual(value, Math.Round(value)) ? Math.Round(value) : Math.Floor(value);
				value *= Math.Pow(0.1, decimals);
				return Math.Round(value, decimals);
			}

			return value;
		}
		#endregion 以指定位数的小数精度大舍入小舍入处理
	}
}
