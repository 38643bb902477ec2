/*
 * Three-byte color with red, green and blue stored in that order by sequential layout, so it can
 * be handed to native calls by reference, as NRgbImage and NImages do.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Images
{
	[Serializable]
    [StructLayout(LayoutKind.Sequential)]
	public struct NRgb
	{
		private byte red;
		private byte green;
		private byte blue;

		public NRgb(byte red, byte green, byte blue)
		{
			this.red = red;
			this.green = green;
			this.blue = blue;
		}

		public override string ToString()
		{
			return string.Format("{{Red={0}, Green={1}, Blue={2}}}", this.red, this.green, this.blue);
		}

		public byte Red
		{
			get
			{
				return this.red;
			}
			set
			{
				this.red = value;
			}
		}

		public byte Green
		{
			get
			{
				return this.green;
			}
			set
			{
				this.green = value;
			}
		}

		public byte Blue
		{
			get
			{
				return this.blue;
			}
			set
			{
				this.blue = value;
			}
		}
	}
}
