/*
 * Internal four-byte color laid out as red, green, blue and alpha, in the same sequential way as
 * NRgb with alpha appended.
 */
using System.Runtime.InteropServices;

namespace Neurotec.Images
{
    [StructLayout(LayoutKind.Sequential)]
	internal struct NRgbA
	{
		private byte red;
		private byte green;
		private byte blue;
		private byte alpha;

		/// <summary>
		/// Without an alpha argument alpha is set to 255, the byte maximum.
		/// </summary>
		public NRgbA(byte red, byte green, byte blue)
			: this(red, green, blue, 255)
		{
		}

		public NRgbA(byte red, byte green, byte blue, byte alpha)
		{
			this.red = red;
			this.green = green;
			this.blue = blue;
			this.alpha = alpha;
		}

		/// <summary>
		/// Copies the three channels of an NRgb and adds the given alpha.
		/// </summary>
		public NRgbA(NRgb baseColor, byte alpha)
			: this(baseColor.Red, baseColor.Green, baseColor.Blue, alpha)
		{
		}

		public override string ToString()
		{
			return string.Format("{{Red={0}, Green={1}, Blue={2}, Alpha={3}}}", this.red, this.green, this.blue, this.alpha);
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

		public byte Alpha
		{
			get
			{
				return this.alpha;
			}
			set
			{
				this.alpha = value;
			}
		}
	}
}
