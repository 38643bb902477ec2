/*
 * Loads and saves PNG images through the native NImages library. Each load overload hands a file
 * name, memory block or stream to a native loader, wraps the returned handle with
 * NImage.FromHandle, and frees the handle if wrapping throws so the native object is not left
 * behind. Saves take a compression level, 6 when none is given, and write to a file, a new native
 * buffer or a .NET stream.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Neurotec.Images
{
	public static class Png
	{
		public const int DefaultCompressionLevel = 6;

		[DllImport(NImages.DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
		private static extern int PngLoadImageFromFile([In] byte[] fileName, out IntPtr hImage);

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        private static extern int PngLoadImageFromMemory(IntPtr buffer, UIntPtr bufferLength, out IntPtr hImage);

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
		private static extern int PngLoadImageFromStream(IntPtr hStream, out IntPtr hImage);

		[DllImport(NImages.DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
		private static extern int PngSaveImageToFile(IntPtr hImage, Int32 compressionLevel, [In] byte[] fileName);

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        private static extern int PngSaveImageToMemory(IntPtr hImage, Int32 compressionLevel, out IntPtr buffer, out UIntPtr bufferLength);

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        private static extern int PngSaveImageToStream(IntPtr hImage, Int32 compressionLevel, IntPtr hStream);

		public static NImage LoadImage(string fileName)
		{
			IntPtr handle;
			NResult.Check(PngLoadImageFromFile(NCore.GetNativeStringBytes(fileName), out handle));
			try
			{
				return NImage.FromHandle(handle);
			}
			catch
			{
				NObject.Free(handle);
				throw;
			}
		}

		public static NImage LoadImage(IntPtr buffer, int bufferLength)
		{
			// A negative length is rejected here because the cast to uint below would turn it into
			// a huge size, e.g. -1 into 4294967295.
			if (bufferLength < 0) throw new ArgumentOutOfRangeException("bufferLength", "bufferLength is less than zero");
			IntPtr handle;
            NResult.Check(PngLoadImageFromMemory(buffer, new UIntPtr((uint)bufferLength), out handle));
            try
            {
                return NImage.FromHandle(handle);
            }
            catch
            {
                NObject.Free(handle);
                throw;
            }
		}

		public static NImage LoadImage(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			// Pins the array so the garbage collector cannot move it while native code reads from
			// its address; the pin is released in finally whether loading succeeds or throws.
			GCHandle gcHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return LoadImage(gcHandle.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				gcHandle.Free();
			}
		}

		public static NImage LoadImage(Stream stream)
		{
			// Wraps the .NET stream in an NStream for the native loader and disposes the wrapper
			// once loading has finished.
			using (NStream nStream = NStream.FromStream(stream, false))
			{
				IntPtr handle;
				NResult.Check(PngLoadImageFromStream(nStream.Handle, out handle));
				try
				{
					return NImage.FromHandle(handle);
				}
				catch
				{
					NObject.Free(handle);
					throw;
				}
			}
		}

		public static void SaveImage(NImage image, string fileName)
		{
			SaveImage(image, DefaultCompressionLevel, fileName);
		}

		public static void SaveImage(NImage image, Int32 compressionLevel, string fileName)
		{
			if (image == null) throw new ArgumentNullException("image");
			NResult.Check(PngSaveImageToFile(image.Handle, compressionLevel, NCore.GetNativeStringBytes(fileName)));
			// Keeps the image from being collected until the native save has finished with its
			// handle.
			GC.KeepAlive(image);
		}

		public static NBuffer SaveImage(NImage image)
		{
			return SaveImage(image, DefaultCompressionLevel);
		}

		public static NBuffer SaveImage(NImage image, Int32 compressionLevel)
		{
			if (image == null) throw new ArgumentNullException("image");
			IntPtr buffer;
            UIntPtr bufferLength;
            NResult.Check(PngSaveImageToMemory(image.Handle, compressionLevel, out buffer, out bufferLength));
			GC.KeepAlive(image);
            // The native call allocates the output and reports its address and length, which
            // NBuffer.Wrap turns into the returned buffer.
            return NBuffer.Wrap(buffer, bufferLength);
		}

		public static void SaveImage(NImage image, Stream stream)
		{
			SaveImage(image, DefaultCompressionLevel, stream);
		}

		public static void SaveImage(NImage image, Int32 compressionLevel, Stream stream)
		{
			if (image == null) throw new ArgumentNullException("image");
			using (NStream nStream = NStream.FromStream(stream, false))
			{
				NResult.Check(PngSaveImageToStream(image.Handle, compressionLevel, nStream.Handle));
				GC.KeepAlive(image);
			}
		}
	}
}
