/*
 * Loads and saves WSQ images through the native NImages library. Loads accept a file name, memory
 * block, byte array or .NET stream and wrap the native handle with NImage.FromHandle, freeing it
 * if wrapping fails. Saves take a bit rate, 0.75 by default, and write to a file, a newly
 * allocated native buffer or a stream; the byte-array load pins the array and delegates to the
 * pointer overload.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Neurotec.Images
{
	public static class Wsq
	{
		public const float DefaultBitRate = 0.75F;

		[DllImport(NImages.DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
		private static extern int WsqLoadImageFromFile([In] byte[] fileName, out IntPtr hImage);

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        private static extern int WsqLoadImageFromMemory(IntPtr buffer, UIntPtr bufferLength, out IntPtr hImage);

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
		private static extern int WsqLoadImageFromStream(IntPtr hStream, out IntPtr hImage);

		[DllImport(NImages.DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
		private static extern int WsqSaveImageToFile(IntPtr hImage, float bitRate, [In] byte[] fileName);

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        private static extern int WsqSaveImageToMemory(IntPtr hImage, float bitRate, out IntPtr buffer, out UIntPtr bufferLength);

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        private static extern int WsqSaveImageToStream(IntPtr hImage, float bitRate, IntPtr hStream);

		public static NImage LoadImage(string fileName)
		{
			IntPtr handle;
			NResult.Check(WsqLoadImageFromFile(NCore.GetNativeStringBytes(fileName), out handle));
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
			// Rejects negative lengths before the cast to uint, which would turn -1 into
			// 4294967295.
			if (bufferLength < 0) throw new ArgumentOutOfRangeException("bufferLength", "bufferLength is less than zero");
			IntPtr handle;
			NResult.Check(WsqLoadImageFromMemory(buffer, new UIntPtr((uint)bufferLength), out handle));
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
			// Pinning keeps the array fixed in memory while native code reads it through the
			// pointer, and finally unpins it on success or failure.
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
			// NStream adapts the .NET stream for native use and is disposed as soon as the load
			// returns or throws.
			using (NStream nStream = NStream.FromStream(stream, false))
			{
				IntPtr handle;
				NResult.Check(WsqLoadImageFromStream(nStream.Handle, out handle));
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
			// Each convenience overload supplies DefaultBitRate and forwards to the overload
			// taking an explicit bit rate.
			SaveImage(image, DefaultBitRate, fileName);
		}

		public static void SaveImage(NImage image, float bitRate, string fileName)
		{
			if (image == null) throw new ArgumentNullException("image");
			NResult.Check(WsqSaveImageToFile(image.Handle, bitRate, NCore.GetNativeStringBytes(fileName)));
			// GC.KeepAlive keeps the image, and so its handle, from being collected before the
			// native save returns.
			GC.KeepAlive(image);
		}

		public static NBuffer SaveImage(NImage image)
		{
			return SaveImage(image, DefaultBitRate);
		}

		public static NBuffer SaveImage(NImage image, float bitRate)
		{
			if (image == null) throw new ArgumentNullException("image");
			IntPtr buffer;
            UIntPtr bufferLength;
            NResult.Check(WsqSaveImageToMemory(image.Handle, bitRate, out buffer, out bufferLength));
			GC.KeepAlive(image);
            // Wraps the native-allocated output, whose address and length the save call returned,
            // as an NBuffer.
            return NBuffer.Wrap(buffer, bufferLength);
		}

		public static void SaveImage(NImage image, Stream stream)
		{
			SaveImage(image, DefaultBitRate, stream);
		}

		public static void SaveImage(NImage image, float bitRate, Stream stream)
		{
			if (image == null) throw new ArgumentNullException("image");
			using (NStream nStream = NStream.FromStream(stream, false))
			{
				NResult.Check(WsqSaveImageToStream(image.Handle, bitRate, nStream.Handle));
				// The image is kept alive across the native stream write, and the NStream wrapper
				// is disposed afterwards.
				GC.KeepAlive(image);
			}
		}
	}
}
