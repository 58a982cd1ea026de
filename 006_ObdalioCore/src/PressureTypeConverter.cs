/*
 * Maps a code string to a PressureType through a fixed table, accepting either an entry's letter
 * Name or its digit Value, such as "D" or "2".
 */
namespace Obdalio.Core
{
	public class PressureTypeConverter
	{
		static PressureTypeDict[] dicts = new PressureTypeDict[]
		{
			new PressureTypeDict(PressureType.G,"G","0"),
			new PressureTypeDict(PressureType.A,"A","1"),
			new PressureTypeDict(PressureType.D,"D","2"),
			new PressureTypeDict(PressureType.S,"S","3"),
		};
		public static PressureType Convert(string value)
		{
			// Input that matches no entry, including an empty string, falls back to G; the match
			// is exact and case-sensitive.
			PressureType type = PressureType.G;
			for(int i = 0;i<dicts.Length;i++)
			{
				if(value.Equals(dicts[i].Name)
					|| value.Equals(dicts[i].Value))
				{
					type = dicts[i].Type;
					break;
				}
			}
			return type;
		}
	}
}
