/*
 * Provides a fixed set of whole-hour UTC offsets from -12 to +12, where each name, such as
 * "UTC+08:00", serves as both Id and DisplayName. The constructors are private, so callers only
 * ever get the shared list entries. ParseId turns text or an integer hour into one of those
 * entries, or null when it cannot. Equality compares Ids without regard to case, and the ==
 * operator goes through that comparison after its reference and null checks.
 */
using System;
using System.Collections.Generic;

namespace Obdalio.Core
{
	/// <summary>
	/// 对.NET的TimeZoneInfo进行简约版本
	/// </summary>
	public class iTimeZoneInfo
	{
		/// <summary>
		/// 对TimeZoneInfo.Id进行映射
		/// </summary>
		public string Id { get; private set; }

		/// <summary>
		/// 对TimeZoneInfo.DisplayName进行映射
		/// </summary>
		public string DisplayName { get; private set; }

		/// <summary>
		/// 对TimeZoneInfo.BaseUtcOffset进行映射
		/// </summary>
		public TimeSpan UTCOffset { get; private set; }

		/// <summary>
		/// Kept in its own field so that ZeroTimeZone and the list entry are the same object; it
		/// must be declared above the list because static initializers run in textual order, and
		/// the list would otherwise hold null.
		/// </summary>
		private static readonly iTimeZoneInfo _ZeroTimeZone = new iTimeZoneInfo("UTC+00:00", new TimeSpan(0, 0, 0));
		private static List<iTimeZoneInfo> _GeneralTimeZoneInfoList = new List<iTimeZoneInfo>
		{
			new iTimeZoneInfo("UTC-12:00",new TimeSpan(-12,0,0)),
			new iTimeZoneInfo("UTC-11:00",new TimeSpan(-11,0,0)),
			new iTimeZoneInfo("UTC-10:00",new TimeSpan(-10,0,0)),
			new iTimeZoneInfo("UTC-09:00",new TimeSpan(-9,0,0)),
			new iTimeZoneInfo("UTC-08:00",new TimeSpan(-8,0,0)),
			new iTimeZoneInfo("UTC-07:00",new TimeSpan(-7,0,0)),
			new iTimeZoneInfo("UTC-06:00",new TimeSpan(-6,0,0)),
			new iTimeZoneInfo("UTC-05:00",new TimeSpan(-5,0,0)),
			new iTimeZoneInfo("UTC-04:00",new TimeSpan(-4,0,0)),
			new iTimeZoneInfo("UTC-03:00",new TimeSpan(-3,0,0)),
			new iTimeZoneInfo("UTC-02:00",new TimeSpan(-2,0,0)),
			new iTimeZoneInfo("UTC-01:00",new TimeSpan(-1,0,0)),
			_ZeroTimeZone,
			new iTimeZoneInfo("UTC+01:00",new TimeSpan(1,0,0)),
			new iTimeZoneInfo("UTC+02:00",new TimeSpan(2,0,0)),
			new iTimeZoneInfo("UTC+03:00",new TimeSpan(3,0,0)),
			new iTimeZoneInfo("UTC+04:00",new TimeSpan(4,0,0)),
			new iTimeZoneInfo("UTC+05:00",new TimeSpan(5,0,0)),
			new iTimeZoneInfo("UTC+06:00",new TimeSpan(6,0,0)),
			new iTimeZoneInfo("UTC+07:00",new TimeSpan(7,0,0)),
			new iTimeZoneInfo("UTC+08:00",new TimeSpan(8,0,0)),
			new iTimeZoneInfo("UTC+09:00",new TimeSpan(9,0,0)),
			new iTimeZoneInfo("UTC+10:00",new TimeSpan(10,0,0)),
			new iTimeZoneInfo("UTC+11:00",new TimeSpan(11,0,0)),
			new iTimeZoneInfo("UTC+12:00",new TimeSpan(12,0,0)),
		};

		private iTimeZoneInfo(string name, TimeSpan utcOffset) : this(name, name, utcOffset) { }

		private iTimeZoneInfo(string id, string displayName, TimeSpan utcOffset )
		{
			this.Id = id;
			this.DisplayName = displayName;
			this.UTCOffset = utcOffset;
		}

		public override string ToString()
		{
			return DisplayName;
		}
		/// <summary>
		/// 判断两时区是否相同
		/// </summary>
		public bool Equals(iTimeZoneInfo other)
		{
			// Ordinal comparison that ignores case, so "utc+08:00" equals "UTC+08:00".
			return other != null && string.Compare(Id, other.Id, StringComparison.OrdinalIgnoreCase) == 0;
		}
		public override bool Equals(object obj)
		{
			iTimeZoneInfo tzInfo = obj as iTimeZoneInfo;
			if(tzInfo==null)
			{
				return false;		
			}
			return Equals(tzInfo);
		}

		public static bool operator==(iTimeZoneInfo a,iTimeZoneInfo b) {
			// The casts to object force a reference comparison and keep this operator from calling
			// itself; two nulls count as equal.
			if ((object)a == (object)b)
			{
				return true;
			}
			if ((object)a == null || (object)b == null)
			{
				return false;
			}
			return a.Equals(b);
		}
		public static bool operator!=(iTimeZoneInfo a,iTimeZoneInfo b) {
			return !(a == b);
		}
		/// <summary>
		/// 0标准时区
		/// </summary>
		public static iTimeZoneInfo ZeroTimeZone
		{
			get
			{
				return _ZeroTimeZone;
			}
		}
		/// <summary>
		/// Callers get the shared list itself, not a copy, and ParseId searches this same list.
		/// </summary>
		public static List<iTimeZoneInfo> TimeZoneInfoList
		{
			get
			{
				return _GeneralTimeZoneInfoList;
			}
		}

		/// <summary>
		/// 支持：UTC+00:00、UTC-08:00、UTC+00、UTC-08、8、-8、0
		/// </summary>
		public static iTimeZoneInfo ParseId(string id)
		{
			if (!string.IsNullOrEmpty(id))
			{
				id = id.Trim();
				int hourOffset;
				foreach (var item in TimeZoneInfoList)
				{
					if (string.Equals(item.Id, id,StringComparison.InvariantCultureIgnoreCase))
						return item;
				}
				//尝试解析
				if (id.StartsWith("UTC"))
				{
					// For example, "UTC-08:00" becomes "-08:00" here, is cut at the colon to
					// "-08", parses to -8 and resolves through the integer overload; "UTC" alone
					// leaves an empty string and maps to zero.
					string _utcOffset = id.Remove(0, 3);
					int colonIndex = _utcOffset.IndexOf(':', 0);
					if (colonIndex != -1)
						_utcOffset = _utcOffset.Substring(0, colonIndex);
					if (string.IsNullOrEmpty(_utcOffset))
					{
						return ZeroTimeZone;//UTC0
					}
					// Minutes after the colon are dropped, so "UTC+05:30" yields the +05:00 entry.
					if (int.TryParse(_utcOffset, out hourOffset))
					{
						return ParseId(hourOffset);
					}
				}
				else
				{
					// Bare numbers such as "8", "-8" or "+8" are read as hours.
					if (int.TryParse(id, out hourOffset))
						return ParseId(hourOffset);
				}
			}
			return null;
		}
		public static iTimeZoneInfo ParseId(int utcHourOffset)
		{
			// Hours outside -12..12 return null without searching.
			if (utcHourOffset < -12 || utcHourOffset > 12)
				return null;
			foreach (var item in TimeZoneInfoList)
			{
				// Only the Hours component is compared; every entry is a whole hour, so each input
				// from -12 to 12 matches exactly one entry.
				if (item.UTCOffset.Hours == utcHourOffset)
					return item;
			}
			return null;
		}
	}
}
