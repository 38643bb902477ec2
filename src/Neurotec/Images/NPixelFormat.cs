/*
 * Wraps a 32-bit pixel format code as a value type that compares, hashes and converts by that raw
 * code. Bits per pixel and validity come from the native library, while row byte sizes are
 * computed here from bits per pixel, pixel count and byte alignment. The named formats are built
 * once in the static constructor, and ToString maps a code back to a field name by reflection.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Images
{
	[Serializable]
	public struct NPixelFormat
	{
		private static readonly System.Reflection.FieldInfo[] declaredValueInfos;

		public static readonly NPixelFormat Monochrome;
		public static readonly NPixelFormat Grayscale;
		internal static readonly NPixelFormat GrayscaleW;

		public static readonly NPixelFormat Rgb;
		internal static readonly NPixelFormat RgbA;
		internal static readonly NPixelFormat RgbPA;

		internal static readonly NPixelFormat Indexed1;
		internal static readonly NPixelFormat Indexed4;
		internal static readonly NPixelFormat Indexed8;

		private UInt32 value;

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
		private static extern UInt32 NPixelFormatGetBitsPerPixelFunc(NPixelFormat pixelFormat);

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
		private static extern bool NPixelFormatIsValid(NPixelFormat value);

		static NPixelFormat()
		{
			Monochrome = new NPixelFormat(0x00001001);
			Grayscale = new NPixelFormat(0x00301001);
			GrayscaleW = new NPixelFormat(0x00401001);

			Rgb = new NPixelFormat(0x00303003);
			RgbA = new NPixelFormat(0x00303103);
			RgbPA = new NPixelFormat(0x00303203);

			Indexed1 = new NPixelFormat(0x01303003);
			Indexed4 = new NPixelFormat(0x03303003);
			Indexed8 = new NPixelFormat(0x04303003);

			// Public|Static only finds public fields, so ToString can name Monochrome, Grayscale
			// and Rgb; internal formats such as GrayscaleW and codes not declared here print as
			// "Unknown".
			declaredValueInfos = typeof(NPixelFormat).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.GetField);
		}

		public static UInt32 CalcRowSize(UInt32 bitCount, UInt32 length, UInt32 alignment)
		{
			// Rounds the bit count up to whole multiples of alignment bytes: 10 pixels at 1 bit
			// with alignment 4 give (10 + 31) / 32 * 4 = 4 bytes, and with alignment 1 give (10 +
			// 7) / 8 = 2 bytes; an alignment of zero divides by zero.
			return (bitCount * length + (alignment << 3) - 1) / (alignment << 3) * alignment;
		}

		public static UInt64 CalcRowLongSize(UInt32 bitCount, UInt32 length, UInt32 alignment)
		{
			// Same rounding, but the multiplication is done in 64 bits, so bit counts times
			// lengths beyond the UInt32 range still produce a size.
			return ((UInt64)bitCount * length + (alignment << 3) - 1) / (alignment << 3) * alignment;
		}

		public static UInt32 CalcRowSize(UInt32 bitCount, UInt32 length)
		{
			return CalcRowSize(bitCount, length, 1);
		}

		public static UInt64 CalcRowLongSize(UInt32 bitCount, UInt32 length)
		{
			return CalcRowLongSize(bitCount, length, 1);
		}

		public static bool IsValid(NPixelFormat value)
		{
			return NPixelFormatIsValid(value);
		}

		private NPixelFormat(UInt32 value)
		{
			this.value = value;
		}

		private UInt32 BitsPerIndexRaw
		{
			get
			{
				// Extracts the four bits starting at bit 24; they are nonzero for Indexed1,
				// Indexed4 and Indexed8, e.g. 0x04303003 gives 4, and zero for the other named
				// formats.
				return (this.value >> 24) & 0xF;
			}
		}

		public override bool Equals(object obj)
		{
			if (obj is NPixelFormat)
			{
				NPixelFormat pixelFormat = (NPixelFormat)obj;
				return this.value == pixelFormat.value;
			}

			return false;
		}

		public override int GetHashCode()
		{
			return (int)this.value;
		}

		public override string ToString()
		{
			foreach (System.Reflection.FieldInfo info in declaredValueInfos)
			{
				if (((NPixelFormat)info.GetValue(null)).value == this.value)
				{
					return info.Name;
				}
			}
			return "Unknown";
		}

		public UInt32 GetRowSize(UInt32 length, UInt32 alignment)
		{
			return CalcRowSize(BitsPerPixel, length, alignment);
		}

		public UInt64 GetRowLongSize(UInt32 length, UInt32 alignment)
		{
			return CalcRowLongSize(BitsPerPixel, length, alignment);
		}

		public UInt32 GetRowSize(UInt32 length)
		{
			return GetRowSize(length, 1);
		}

		public UInt64 GetRowLongSize(UInt32 length)
		{
			return GetRowLongSize(length, 1);
		}

		public UInt32 BitsPerPixel
		{
			get
			{
				// Queries the native library on every read; the struct, whose only field is the
				// code, is passed by value.
				return NPixelFormatGetBitsPerPixelFunc(this);
			}
		}

		internal bool IsIndexed
		{
			get
			{
				return BitsPerIndexRaw != 0;
			}
		}

		public static explicit operator UInt32(NPixelFormat pixelFormat)
		{
			return pixelFormat.value;
		}

		public static explicit operator NPixelFormat(UInt32 value)
		{
			return new NPixelFormat(value);
		}

		public static bool operator ==(NPixelFormat pixelFormat1, NPixelFormat pixelFormat2)
		{
			return pixelFormat1.value == pixelFormat2.value;
		}

		public static bool operator !=(NPixelFormat pixelFormat1, NPixelFormat pixelFormat2)
		{
			return pixelFormat1.value != pixelFormat2.value;
		}
	}
}
