/*
 * Native-backed image whose pixels are read and written as bool values, one call to the native
 * library per pixel.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Images
{
	public sealed class NMonochromeImage : NImage
	{
		public static readonly NNativeType NativeType = new NNativeType(NMonochromeImageTypeOf());

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
		private static extern IntPtr NMonochromeImageTypeOf();

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
		private static extern int NMonochromeImageGetPixel(IntPtr handle, UInt32 x, UInt32 y, out bool value);

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
		private static extern int NMonochromeImageSetPixel(IntPtr handle, UInt32 x, UInt32 y, bool value);

		internal NMonochromeImage(IntPtr handle, bool claimHandle, NImage wrappedImage, object wrappedPixels)
			: base(handle, NativeType, claimHandle, wrappedImage, wrappedPixels)
		{

		}

		/// <summary>
		/// Each access calls the native getter or setter with the image handle and passes the
		/// result code to NResult.Check; GC.KeepAlive(this) stops the object from being collected
		/// while the native call still uses Handle.
		/// </summary>
		public bool this[UInt32 x, UInt32 y]
		{
			get
			{
				bool result;
				NResult.Check(NMonochromeImageGetPixel(Handle, x, y, out result));
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				NResult.Check(NMonochromeImageSetPixel(Handle, x, y, value));
				GC.KeepAlive(this);
			}
		}
	}
}
