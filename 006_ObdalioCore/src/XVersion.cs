using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Obdalio.Core
{
	/// <summary>
	/// A version text such as "IXVOTRA-HPL V1.2.3" (Category "IXVOTRA-HPL") or "1.2.3" (no category).
	/// The numbers are the last "V1.2.3" in the text, else its last "1.2.3"; the category is the text before them.
	/// </summary>
	public class XVersion : IComparable<XVersion>
	{
		private static readonly Regex _VNumbers = new Regex(@"[Vv](\d+(?:\.\d+)*)", RegexOptions.RightToLeft);
		private static readonly Regex _Numbers = new Regex(@"\d+(?:\.\d+)*", RegexOptions.RightToLeft);

		private string _Text = string.Empty;
		private int[] _Parts = new int[0];

		public XVersion() { }

		public XVersion(string text)
		{
			Text = text;
		}

		/// <summary>A new empty (not valid) version each time, as callers set Text on it.</summary>
		public static XVersion Default => new XVersion();

		public string Category { get; private set; } = string.Empty;
		public int Major => _Parts.Length > 0 ? _Parts[0] : 0;
		public int Minor => _Parts.Length > 1 ? _Parts[1] : 0;

		public string Text
		{
			get => _Text;
			set
			{
				_Text = (value ?? string.Empty).Trim(' ', '\t', '\r', '\n', '\0');
				Match m = _VNumbers.Match(_Text);
				Group numbers = m.Success ? m.Groups[1] : _Numbers.Match(_Text);
				if (!numbers.Success)
				{
					Category = string.Empty;
					_Parts = new int[0];
					return;
				}
				Category = _Text.Substring(0, m.Success ? m.Index : numbers.Index).Trim(' ', '-', '_', '.', ':');
				_Parts = numbers.Value.Split('.').Select(o => int.TryParse(o, out int n) ? n : int.MaxValue).ToArray();
			}
		}

		public static bool IsValid(XVersion version) => version != null && version._Parts.Length > 0;

		/// <summary>Compares the numbers part by part, a missing part counting as 0; the category is not compared.</summary>
		public int CompareTo(XVersion other)
		{
			if (other is null)
				return 1;
			for (int i = 0; i < Math.Max(_Parts.Length, other._Parts.Length); i++)
			{
				int c = (i < _Parts.Length ? _Parts[i] : 0).CompareTo(i < other._Parts.Length ? other._Parts[i] : 0);
				if (c != 0)
					return c;
			}
			return 0;
		}

		public override bool Equals(object obj) => obj is XVersion v && v.Category == Category && CompareTo(v) == 0;
		public override int GetHashCode() => Category.GetHashCode() ^ Major ^ (Minor << 8);
		public static bool operator ==(XVersion a, XVersion b) => a is null ? b is null : a.Equals(b);
		public static bool operator !=(XVersion a, XVersion b) => !(a == b);

		public override string ToString() => Text;
	}

	public class XHardwareVersion : XVersion
	{
		public XHardwareVersion() { }
		public XHardwareVersion(string text) : base(text) { }

		public static new XHardwareVersion Default => new XHardwareVersion();
	}
}
