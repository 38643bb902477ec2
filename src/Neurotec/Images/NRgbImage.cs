/*
 * Native-backed image with per-pixel NRgb access, each read or write making one native call on the
 * image handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Images
{
	public sealed class NRgbImage : NImage
	{
		public static readonly NNativeType NativeType = new NNativeType(NRgbImageTypeOf());

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
		private static extern IntPtr NRgbImageTypeOf();

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
		private static extern int NRgbImageGetPixel(IntPtr handle, UInt32 x, UInt32 y, out NRgb value);

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
		private static extern int NRgbImageSetPixel(IntPtr handle, UInt32 x, UInt32 y, [In]ref NRgb value);

		internal NRgbImage(IntPtr handle, bool claimHandle, NImage wrappedImage, object wrappedPixels)
			: base (handle, NativeType, claimHandle, wrappedImage, wrappedPixels)
		{

		}

		public NRgb this[UInt32 x, UInt32 y]
		{
			get
			{
				NRgb result;
				NResult.Check(NRgbImageGetPixel(Handle, x, y, out result));
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// The value goes by reference, marked [In] so the marshaler only copies it toward
				// native code; NResult.Check is applied to the result code and GC.KeepAlive keeps
				// this image alive through the call.
				NResult.Check(NRgbImageSetPixel(Handle, x, y, ref value));
				GC.KeepAlive(this);
			}
		}
	}
}
