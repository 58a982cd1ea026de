/*
 * Converts numbers to and from byte arrays in a byte order the caller chooses. Every method wraps
 * System.BitConverter, which works in the host's own byte order, and goes through ByteReverse
 * whenever isLittleEndian is false, so on a little-endian host the flag gives the order it names.
 * The writers reverse the finished array. The readers reverse only the slice they read and then
 * decode it from index 0.
 */
using System;
using System.Text;

namespace Obdalio.DotNetEx
{
	public static class XBitConverter
    {
		#region Bytes Convert
		/// <summary>
		/// Copies size bytes starting at startIndex into a new array in reverse order and leaves
		/// the source untouched: value {1,2,3,4,5} with startIndex 1 and size 3 gives {4,3,2}. An
		/// index past the end of value throws.
		/// </summary>
		public static byte[] ByteReverse(byte[] value, int startIndex, int size)
		{
			byte[] data = new byte[size];
			int index = 0;
			for (int i = startIndex + size - 1; i >= startIndex; i--)
			{
				data[index] = value[i];
				index++;
			}
			return data;
		}
		#region GetBytes
		/// <summary>
		/// With isLittleEndian false the whole BitConverter output is reversed across the type's
		/// width, 8 bytes here, so on a little-endian host 1.0 becomes 3F F0 00 00 00 00 00 00.
		/// Each overload below passes its own width: 2, 4 or 8.
		/// </summary>
		public static byte[] GetBytes(double value, bool isLittleEndian)
		{
			var bytes = BitConverter.GetBytes(value);
			return isLittleEndian == true ? bytes : ByteReverse(bytes, 0, 8);
		}
		public static byte[] GetBytes(float value, bool isLittleEndian)
		{
			var bytes = BitConverter.GetBytes(value);
			return isLittleEndian == true ? bytes : ByteReverse(bytes, 0, 4);
		}
		public static byte[] GetBytes(int value, bool isLittleEndian)
		{
			var bytes = BitConverter.GetBytes(value);
			return isLittleEndian == true ? bytes : ByteReverse(bytes, 0, 4);
		}
		public static byte[] GetBytes(long value, bool isLittleEndian)
		{
			var bytes = BitConverter.GetBytes(value);
			return isLittleEndian == true ? bytes : ByteReverse(bytes, 0, 8);
		}
		public static byte[] GetBytes(short value, bool isLittleEndian)
		{
			var bytes = BitConverter.GetBytes(value);
			return isLittleEndian == true ? bytes : ByteReverse(bytes, 0, 2);
		}
		public static byte[] GetBytes(uint value, bool isLittleEndian)
		{
			var bytes = BitConverter.GetBytes(value);
			return isLittleEndian == true ? bytes : ByteReverse(bytes, 0, 4);
		}
		public static byte[] GetBytes(ulong value, bool isLittleEndian)
		{
			var bytes = BitConverter.GetBytes(value);
			return isLittleEndian == true ? bytes : ByteReverse(bytes, 0, 8);
		}
		public static byte[] GetBytes(ushort value, bool isLittleEndian)
		{
			var bytes = BitConverter.GetBytes(value);
			return isLittleEndian == true ? bytes : ByteReverse(bytes, 0, 2);
		}
		#endregion
		#region ToXXX
		/// <summary>
		/// The big-endian path reverses only the width's bytes at startIndex into a fresh array, so
		/// startIndex plus the width must stay inside value.
		/// </summary>
		public static float ToSingle(byte[] value, int startIndex, bool isLittleEndian)
		{
			return isLittleEndian == true ? System.BitConverter.ToSingle(value, startIndex) : BitConverter.ToSingle(ByteReverse(value, startIndex, 4), 0);
		}
		public static double ToDouble(byte[] value, int startIndex, bool isLittleEndian)
		{
			return isLittleEndian == true ? System.BitConverter.ToDouble(value, startIndex) : BitConverter.ToDouble(ByteReverse(value, startIndex, 8), 0);
		}
		public static Int16 ToInt16(byte[] value, int startIndex, bool isLittleEndian)
		{
			return isLittleEndian == true ? System.BitConverter.ToInt16(value, startIndex) : BitConverter.ToInt16(ByteReverse(value, startIndex, 2), 0);
		}
		public static Int32 ToInt32(byte[] value, int startIndex, bool isLittleEndian)
		{
			return isLittleEndian == true ? System.BitConverter.ToInt32(value, startIndex) : BitConverter.ToInt32(ByteReverse(value, startIndex, 4), 0);
		}
		public static Int64 ToInt64(byte[] value, int startIndex, bool isLittleEndian)
		{
			return isLittleEndian == true ? System.BitConverter.ToInt64(value, startIndex) : BitConverter.ToInt64(ByteReverse(value, startIndex, 8), 0);
		}
		/// <summary>
		/// ToUInt16 and ToUInt32 are extension methods on byte[]. ToUInt16({0x12, 0x34}, 0, false)
		/// reverses the bytes to {0x34, 0x12}, which a little-endian host reads as 0x1234.
		/// </summary>
		public static UInt16 ToUInt16(this byte[] value, int startIndex, bool isLittleEndian)
		{
			return isLittleEndian == true ? System.BitConverter.ToUInt16(value, startIndex) : BitConverter.ToUInt16(ByteReverse(value, startIndex, 2), 0);
		}
		public static UInt32 ToUInt32(this byte[] value, int startIndex, bool isLittleEndian)
		{
			return isLittleEndian == true ? System.BitConverter.ToUInt32(value, startIndex) : BitConverter.ToUInt32(ByteReverse(value, startIndex, 4), 0);
		}
		public static UInt64 ToUInt64(byte[] value, int startIndex, bool isLittleEndian)
		{
			return isLittleEndian == true ? System.BitConverter.ToUInt64(value, startIndex) : BitConverter.ToUInt64(ByteReverse(value, startIndex, 8), 0);
		}
		#endregion
		#endregion Bytes Convert
	}
}
