/*
 * Splits text like "12.5 kg" into a number and a unit: leading digits, spaces, signs and dots form
 * the number and the rest is the unit, so "1e3m" yields 1 and "e3m". Returns whether the number
 * parsed; value stays NaN otherwise.
 */
namespace Obdalio.DotNetEx;

public static class XString
{
	public static bool ParseValueWithUnitText(this string valueUnitText, out double value, out string unitText)
	{
		value = double.NaN;
		unitText = string.Empty;

		if (string.IsNullOrEmpty(valueUnitText))
			return false;

		bool isDecimalParsed = false;
		string updatedText = valueUnitText.Trim();
		int unitTextIndex = 0;
		foreach (char c in updatedText)
		{
			if (c is (' ' or '.' or '-' or '+') or (>= '0' and <= '9'))
			{
				unitTextIndex++;
				continue;
			}
			else
			{
				break;
			}
		}

		string valueText = updatedText[..unitTextIndex];
		if (!string.IsNullOrEmpty(valueText))
		{
			valueText = valueText.Trim();
			isDecimalParsed = double.TryParse(valueText, out value);
		}

		unitText = updatedText[unitTextIndex..];
		return isDecimalParsed;
	}
}
