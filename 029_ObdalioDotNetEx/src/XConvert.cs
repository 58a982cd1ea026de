/*
 * Formats and parses numbers for display: hex text to and from bytes, float/double conversion
 * through text, fixed-width and fixed-decimal number text, and "(low ~ high)" range labels. Most
 * formatters follow one pattern. NaN or infinity gives a marker. Otherwise the value is nudged a
 * tiny step away from zero before Math.Round, so that halves and values stored just under a half
 * round outward, and the result is printed with an F format. The range helpers take integer digit
 * counts and decimal caps from XMath.
 */
using System;
using System.Linq;
using System.Text;

namespace Obdalio.DotNetEx
{
	public static class XConvert
	{
		/// <summary>
		/// Printed instead of digits for NaN or infinity by the two-argument ToString overloads and
		/// by FormatRangeValue.
		/// </summary>
		public const string INVALID_VALUE_STRING = "------";

		/// <summary>
		/// 16进制字符串转换为byte[]
		/// </summary>
		/// <param name="hexString"></param>
		/// <returns></returns>
		#region HexString & Bytes静态转换
		public static byte[] HexStr2Bytes(String hexString)
		{
			if (String.IsNullOrEmpty(hexString))
				return new byte[0];

			hexString = hexString.Replace(" ", "");
			// An odd-length string gets a zero inserted before its last digit, so the lone final
			// digit is parsed as one byte.
			if (hexString.Length % 2 != 0)
				hexString = hexString.Insert(hexString.Length - 1, "0");

			// Example: "A B C" loses its spaces to become "ABC", then "AB0C", and yields {0xAB,
			// 0x0C}. A pair that is not hex makes Convert.ToByte throw.
			byte[] returnBytes = new byte[hexString.Length / 2];
			for (int i = 0; i < returnBytes.Length; i++)
				returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
			return returnBytes;
		}


		/// <summary>
		/// 16进制字符串转换为byte[]
		/// </summary>
		/// <param name="hexString"></param>
		/// <param name="seperator"></param>
		/// <returns></returns>
		public static byte[] HexStr2Bytes(String hexString, char[] seperator)
		{
			if (String.IsNullOrEmpty(hexString))
				return new byte[0];

			// Each token between separators becomes one byte, so "1A-FF-7" split on '-' gives
			// {0x1A, 0xFF, 0x07}. Empty tokens from doubled separators are dropped, and a token
			// above FF throws.
			string[] subString = hexString.Split(seperator, StringSplitOptions.RemoveEmptyEntries);

			if (subString == null)
			{
				return new byte[0];
			}

			byte[] data = new byte[subString.Length];

			for (int i = 0; i < data.Length; i++)
			{
				data[i] = Convert.ToByte(subString[i], 16);
			}

			return data;
		}

		/// <summary>
		/// byte[]转换为16进制string
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public static String Bytes2HexStr(byte[] bytes)
		{
			System.Text.StringBuilder strBld = new System.Text.StringBuilder();
			if (bytes != null)
			{
				for (int i = 0; i < bytes.Length; i++)
				{
					// X2 writes two uppercase digits per byte with no separator, so {0x0A, 0xFF}
					// gives "0AFF". Null or empty input yields "".
					strBld.AppendFormat("{0:X2}", bytes[i]);
				}
			}
			return strBld.ToString();
		}

		#endregion HexString & Bytes静态转换

		#region Double&String
		public static float ToFloat(this double value)
		{
			if (value == 0)
			{
				return (float)Math.Round(value, 9);
			}

			//如果绝对值不小于1，小数点左边会有数字，否则可以认为需要的更高位是0
			int fixSingleBits = 9;
			if (Math.Abs(value) < 1)
			{

			}
			else
			{
				// The offset exponent starts at 9 minus the number of integer digits and is never
				// allowed below 2: for 123.456 it becomes 9 - 3 = 6.
				fixSingleBits -= (int)Math.Log10(Math.Abs(value)) + 1;
			}

			if (fixSingleBits < 2)
			{
				fixSingleBits = 2;
			}

			//找到开始变为正常的小数位数
			while (Math.Pow(10, -1 * fixSingleBits) / value > 1e-8)
			{
				fixSingleBits++;
			}

			// For a positive value the loop above raises the exponent until 10^-exponent is at
			// most 1e-8 of the value, so 1e-5 climbs from 9 to 13. For 123.456 no step is needed,
			// and 123.456001 is cast to float.
			double tmpDoubleValue = value > 0 ? value + Math.Pow(10, -1 * fixSingleBits) : value - Math.Pow(10, -1 * fixSingleBits);

			return (float)tmpDoubleValue;
		}

		public static double ConvertToDouble(this float fValue)
		{
			if (float.IsNaN(fValue))
			{
				return double.NaN;
			}
			else if (float.IsNegativeInfinity(fValue))
			{
				return double.NegativeInfinity;
			}
			else if (float.IsPositiveInfinity(fValue))
			{
				return double.PositiveInfinity;
			}
			else
			{
				// Going through the float's text gives the short decimal it prints as rather than
				// its exact binary value, so 0.1f becomes 0.1 instead of 0.100000001490116.
				// ToString and Parse both use the current culture.
				return double.Parse(fValue.ToString());
			}
		}

		public static float ConvertToFloat(this double dValue)
		{
			if (double.IsNaN(dValue))
			{
				return float.NaN;
			}
			else if (double.IsNegativeInfinity(dValue))
			{
				return float.NegativeInfinity;
			}
			else if (double.IsPositiveInfinity(dValue))
			{
				return float.PositiveInfinity;
			}
			else
			{
				//Double.MaxValue/Double.MinValue会越界
				return float.Parse(dValue.ToString());
			}
		}

		/// <summary>
		/// 把Double值转为String，保持指定的全部比特位数，显示指定的小数位数，保持定点格式
		/// </summary>
		/// <param name="value">值-1>=value>0; -1 <= value lt 0 ;+999E33>= value>0;value lt 0 </param>
		/// <param name="databits">字符串所占的总位数</param>
		/// <param name="decimals">小数点后保留位数，[0,db]</param>
		/// <param name="maxDatabits">最大小数位数，double最大位数为7，float最大位数为5，对于无效数使用----</param>
		/// <returns></returns>
		public static string ToString(this double value, int databits, int decimals, int maxDatabits = 7)
		{
			// Uses '-' as the fill, so NaN with databits 6 prints "------".
			return ToString(value, databits, decimals, maxDatabits, '-');
		}

		/// <summary>
		/// 把Double值转为String，保持指定的全部比特位数，显示指定的小数位数，保持定点格式
		/// </summary>
		/// <param name="value">值-1>=value>0; -1 <= value lt 0 ;+999E33>= value>0;value lt 0 </param>
		/// <param name="databits">字符串所占的总位数</param>
		/// <param name="decimals">小数点后保留位数，[0,db]</param>
		/// <param name="maxDatabits">最大小数位数，double最大位数为7，float最大位数为5，对于无效数使用----</param>
		/// <param name="replaceChar">替换值，对于无效数使用</param>
		/// <returns></returns>
		public static string ToString(double value, int databits, int decimals, int maxDatabits, char replaceChar)
		{
			int integerbits = XMath.Integerbits((long)value);
			if (double.IsNaN(value) || double.IsInfinity(value))
			{
				//返回正确数值的位数，数据无效的情况定为----
				return new string(replaceChar, databits);
			}
			// A value with more integer digits than maxDatabits, such as 12345678 against the
			// default 7, prints "+OL" or "-OL" instead of digits.
			if (integerbits > maxDatabits)
			{//数值超范围
				return string.Format("{0}OL", value >= 0 ? "+" : "-");
			}

			// Decimals outside 0 to MAX_Range_Double_Decimals fall back to 0. Exactly 15 passes
			// this test but fails the next one and returns six fill characters.
			if (decimals < 0 || decimals > XMath.MAX_Range_Double_Decimals)
			{
				decimals = 0;
			}

			if (decimals >= 0 && decimals < XMath.MAX_Range_Double_Decimals)
			{
				// Adding 10^-(decimals+2) away from zero lifts exact halves past Math.Round's
				// round-half-to-even rule: 2.5 at 0 decimals becomes 2.51 and rounds to 3, not 2.
				double tmpValue = value >= 0 ? value + Math.Pow(10, -1 * (2 + decimals)) : value - Math.Pow(10, -1 * (2 + decimals));
				tmpValue = Math.Round(tmpValue, decimals);

				// Decimals are then cut to what databits leaves after the integer digits. Example:
				// 123.456 with databits 5 and decimals 3 has 3 integer digits and rounds to
				// 123.456. Decimals drop to 2 and the result prints " 123.46", where the leading
				// space stands in for a minus sign.
				decimals = Math.Min(decimals, databits - integerbits);
				decimals = decimals >= 0 ? decimals : 0;

				string tmpString = string.Format("{0:F" + decimals.ToString() + "}", Math.Abs(tmpValue));
				tmpString = string.Format("{0}{1}", tmpValue >= 0 ? " " : "-", tmpString);
				return tmpString;
			}
			return new string(replaceChar, 6);
		}

		/// <summary>
		/// 把Double值转为String转，保持小数点后指定位数
		/// </summary>
		/// <param name="value"></param>
		/// <param name="decimals">小数点后保留位数，[0,11]</param>
		/// <returns></returns>
		public static string ToString(this double value, int decimals, bool isDecimalsTextFixed = true)
		{
			// Decimals outside 0 to 14 keep the plain ToString text; NaN and infinity give the
			// marker.
			string stringValue = value.ToString();
			if (decimals >= 0 && decimals < XMath.MAX_Range_Double_Decimals)
			{
				if (double.IsNaN(value) || double.IsInfinity(value))
					stringValue = INVALID_VALUE_STRING;
				else
				{
					double tmpValue = value >= 0 ? value + Math.Pow(10, -1 * (2 + decimals)) : value - Math.Pow(10, -1 * (2 + decimals));
					tmpValue = Math.Round(tmpValue, decimals);

					// Math.Abs clears the sign of a negative zero, so -0.001 at 2 decimals prints
					// "0.00" with no minus sign.
					if (tmpValue == 0)
						tmpValue = Math.Abs(tmpValue);
					stringValue = tmpValue.ToString(string.Format("F{0}", decimals));
					// When not fixed, trailing zeros and then a bare dot are trimmed: 1.50 becomes
					// "1.5" and 2.00 becomes "2".
					if (!isDecimalsTextFixed)
					{
						if (stringValue.Contains("."))
							stringValue = tmpValue.ToString(string.Format("F{0}", decimals)).TrimEnd('0').TrimEnd('.');
					}
				}
			}
			return stringValue;
		}

		/// <summary>
		/// 把Single值转为String转，保持小数点后指定位数
		/// </summary>
		/// <param name="value"></param>
		/// <param name="decimals"></param>
		/// <returns></returns>
		public static string ToString(float value, int decimals, bool isDecimalsTextFixed = true)
		{
			string stringValue = value.ToString();
			if (decimals >= 0 && decimals < XMath.MAX_Range_Double_Decimals)
			{
				if (Single.IsNaN(value) || Single.IsInfinity(value))
					stringValue = INVALID_VALUE_STRING;
				else
				{
					// There is no nudge here. The float is widened and rounded, and its absolute
					// value is printed with '-' prepended only when the rounded value is below
					// zero, so -0.001 at 2 decimals prints "0.00". The trimmed form below is
					// formatted again from the unrounded value, with its own sign.
					float tmpValue = (float)Math.Round((Double)value, decimals);
					stringValue = string.Format("{0:F" + decimals.ToString() + "}", Math.Abs(tmpValue));
					if (tmpValue < 0)
						stringValue = string.Format("{0}{1}", "-", stringValue);

					if (!isDecimalsTextFixed)
					{
						if (stringValue.Contains('.'))
							stringValue = value.ToString(string.Format("F{0}", decimals)).TrimEnd('0').TrimEnd('.');
					}
				}
			}

			return stringValue;
		}


		/// <summary>
		/// 转为带有范围的"xx~yy"文本形式
		/// </summary>
		/// <param name="lrv"></param>
		/// <param name="urv"></param>
		/// <param name="databits">上下限需要展示的全部位数</param>
		/// <returns></returns>
		public static string ToRangeString(float lrv, float urv, int databits)
		{
			int lrvIBits = XMath.Integerbits((long)lrv);
			int urvIBits = XMath.Integerbits((long)urv);
			int iBits = Math.Max(lrvIBits, urvIBits);
			// Decimals fill what the wider bound's integer digits leave of databits. lrv 0, urv
			// 100 and databits 5 give 3 integer digits and 2 decimals, and trimming prints "(0 ~
			// 100)".
			int decimals = iBits < databits ? databits - iBits : 0;
			return string.Format("({0} ~ {1})", FormatRangeValue(lrv, decimals), FormatRangeValue(urv, decimals));
		}

		/// <summary>
		/// 格式化量程上下限范围的值，采用对应类型中的合法的最大小数位数进行格式化，para1、4位后为0时，返回0
		/// </summary>
		/// <param name="value">值</param>
		/// <param name="decimals">默认小数位数</param>
		/// <returns>格式化后的字符串</returns>
		public static String FormatRangeValue(float value, int decimals)
		{
			//特殊情况处理
			if (float.IsNaN(value) || float.IsInfinity(value))
				return INVALID_VALUE_STRING;
			if (Math.Round((Double)value, 7) == 0)
				return "0";
			String result = value.ToString();
			int ditits = decimals;

			// Decimals are capped at 5, then raised while the value still rounds to zero. Because
			// zero at 7 was handled above, the loop stops by 7. Example: 0.0004 at 2 decimals
			// tries 2 and 3, stops at 4 and prints "0.0004".
			if (decimals > XMath.MAX_Range_Float_Decimals)
			{
				ditits = XMath.MAX_Range_Float_Decimals;
			}

			//重新寻找合适的dits
			while (Math.Round((Double)value, ditits) == 0 && ditits <= 7)
			{
				ditits++;
			}

			value = (float)Math.Round((Double)value, ditits);
			result = value.ToString(string.Format("F{0}", ditits));
			//去掉末尾为0的小数位
			if (result.Contains("."))
				result = result.TrimEnd('0').TrimEnd('.');

			return result;
		}


		#endregion Double&String

		/// <summary>Double text cut to databits significant digits and decimals; Enhanced drops the sign padding.</summary>
		public static string ToString(this double value, int databits, int decimals, TruncateSignificantDigitsMethod method)
		{
			// Resolves to the overload with the default maxDatabits of 7.
			string text = ToString(value, databits, decimals);
			return method == TruncateSignificantDigitsMethod.Enhanced ? text.Trim() : text;
		}

		/// <summary>Float text; a float keeps at most 5 significant decimals (see the double form).</summary>
		public static string ToString(this float value, int databits, int decimals, int maxDatabits = 5)
		{
			// Widening exposes the float's binary tail, for example 0.1f as 0.100000001490116,
			// which the nudge and rounding then cut back to the requested decimals.
			return ToString((double)value, databits, decimals, maxDatabits, '-');
		}

		public static string ToRangeString(double lrv, double urv, int databits)
		{
			// Narrowing to float drops digits beyond float precision before the range text is
			// built.
			return ToRangeString((float)lrv, (float)urv, databits);
		}
	}

	/// <summary>How XConvert.ToString cuts a value to its significant digits.</summary>
	public enum TruncateSignificantDigitsMethod
	{
		Standard,
		Enhanced,
	}
}
