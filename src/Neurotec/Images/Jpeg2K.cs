/*
 * Reads and writes JPEG 2000 images by forwarding to the native NImages library through P/Invoke.
 * Each load overload passes a file name, raw memory, a pinned byte array or a wrapped Stream to a
 * native loader, runs the returned status through NResult.Check, and then wraps the resulting
 * handle in an NImage. Each save overload encodes with either a float ratio or a Jpeg2KProfile and
 * writes to a file, a stream, or a native buffer that is returned as an NBuffer. Overloads that
 * take neither a ratio nor a profile fall back to DefaultRatio.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec;
using System.IO;
using Neurotec.Images;

namespace Neurotec.Images
{
	public static class Jpeg2K
	{
		/// <summary>
		/// Ratio used by every save overload that is given neither a ratio nor a profile.
		/// </summary>
		public const float DefaultRatio = 10.0F;

		/// <summary>
		/// File names are passed as the byte array produced by NCore.GetNativeStringBytes rather
		/// than as a marshalled string.
		/// </summary>
		[DllImport("NImages", EntryPoint = "Jpeg2KLoadImageFromFile", CharSet = CharSet.Unicode)]
		private static extern int Jpeg2KLoadImageFromFile([In] byte[] fileName, out IntPtr hImage);

		[DllImport("NImages", EntryPoint = "Jpeg2KLoadImageFromMemory")]
		private static extern int Jpeg2KLoadImageFromMemory(IntPtr buffer, UIntPtr bufferLength, out IntPtr hImage);

		[DllImport("NImages", EntryPoint = "Jpeg2KLoadImageFromStream")]
		private static extern int Jpeg2KLoadImageFromStream(IntPtr hStream, out IntPtr hImage);

		[DllImport("NImages", EntryPoint = "Jpeg2KSaveImageToFile", CharSet = CharSet.Unicode)]
		private static extern int Jpeg2KSaveImageToFile(IntPtr hImage, float ratio, [In] byte[] fileName);

		[DllImport("NImages", EntryPoint = "Jpeg2KSaveImageToMemory")]
		private static extern int Jpeg2KSaveImageToMemory(IntPtr hImage, float ratio, out IntPtr buffer, out UIntPtr bufferLength);

		[DllImport("NImages", EntryPoint = "Jpeg2KSaveImageToStream")]
		private static extern int Jpeg2KSaveImageToStream(IntPtr hImage, float ratio, IntPtr hStream);

		[DllImport("NImages", EntryPoint = "Jpeg2KSaveImageToFileWithProfile", CharSet = CharSet.Unicode)]
		private static extern int Jpeg2KSaveImageToFileWithProfile(IntPtr hImage, Jpeg2KProfile profile, [In] byte[] fileName);

		[DllImport("NImages", EntryPoint = "Jpeg2KSaveImageToMemoryWithProfile")]
		private static extern int Jpeg2KSaveImageToMemoryWithProfile(IntPtr hImage, Jpeg2KProfile profile, out IntPtr buffer, out UIntPtr bufferLength);

		[DllImport("NImages", EntryPoint = "Jpeg2KSaveImageToStreamWithProfile")]
		private static extern int Jpeg2KSaveImageToStreamWithProfile(IntPtr hImage, Jpeg2KProfile profile, IntPtr hStream);

		#region Load

		public static NImage LoadImage(string fileName)
		{
			IntPtr hImage;
			NResult.Check(Jpeg2KLoadImageFromFile(NCore.GetNativeStringBytes(fileName), out hImage));
			try
			{
				return NImage.FromHandle(hImage);
			}
			catch
			{
				// If wrapping fails, no NImage owns the native handle, so it is freed here before
				// the exception is rethrown; on success the returned NImage holds it.
				NObject.Free(hImage);
				throw;
			}
		}

		public static NImage LoadImage(IntPtr buffer, int bufferLength)
		{
			// The length is cast to uint below, so a negative value would wrap, turning -1 into
			// 4294967295, and is rejected first.
			if (bufferLength < 0) throw new ArgumentOutOfRangeException("bufferLength", "bufferLength is less than zero");
			IntPtr hImage;
			NResult.Check(Jpeg2KLoadImageFromMemory(buffer, new UIntPtr((uint)bufferLength), out hImage));
			try
			{
				return NImage.FromHandle(hImage);
			}
			catch
			{
				NObject.Free(hImage);
				throw;
			}
		}

		public static NImage LoadImage(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			// Pinning keeps the array at a fixed address while native code reads it through the
			// raw pointer, and the finally block releases the pin even when loading throws.
			GCHandle pinnedBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return LoadImage(pinnedBuffer.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				pinnedBuffer.Free();
			}
		}

		public static NImage LoadImage(Stream stream)
		{
			// The Stream is adapted into an NStream for the native call, and the using block
			// disposes the adapter once the image has been read.
			using (NStream nStream = NStream.FromStream(stream, false))
			{
				IntPtr hImage;
				NResult.Check(Jpeg2KLoadImageFromStream(nStream.Handle, out hImage));
				try
				{
					return NImage.FromHandle(hImage);
				}
				catch
				{
					NObject.Free(hImage);
					throw;
				}
			}
		}

		#endregion

		#region Save

		public static void SaveImage(NImage image, string fileName)
		{
			SaveImage(image, DefaultRatio, fileName);
		}

		public static void SaveImage(NImage image, float ratio, string fileName)
		{
			if (image == null) throw new ArgumentNullException("image");

			NResult.Check(Jpeg2KSaveImageToFile(image.Handle, ratio, NCore.GetNativeStringBytes(fileName)));
			// Only the raw handle reaches native code, so without this call the NImage could be
			// collected while the native save is still using its handle.
			GC.KeepAlive(image);
		}

		public static void SaveImage(NImage image, Jpeg2KProfile profile, string fileName)
		{
			if (image == null) throw new ArgumentNullException("image");
			NResult.Check(Jpeg2KSaveImageToFileWithProfile(image.Handle, profile, NCore.GetNativeStringBytes(fileName)));
			GC.KeepAlive(image);
		}

		public static NBuffer SaveImage(NImage image)
		{
			return SaveImage(image, DefaultRatio);
		}

		public static NBuffer SaveImage(NImage image, float ratio)
		{
			if (image == null) throw new ArgumentNullException("image");
			IntPtr buffer = IntPtr.Zero;
			UIntPtr bufferLength;
			NResult.Check(Jpeg2KSaveImageToMemory(image.Handle, ratio, out buffer, out bufferLength));
			GC.KeepAlive(image);
			// The native call supplies both the pointer and the length of the encoded data, and
			// NBuffer.Wrap presents them to the caller as one object.
			return NBuffer.Wrap(buffer, bufferLength);
		}

		public static NBuffer SaveImage(NImage image, Jpeg2KProfile profile)
		{
			if (image == null) throw new ArgumentNullException("image");
			IntPtr buffer = IntPtr.Zero;
			UIntPtr bufferLength;
			NResult.Check(Jpeg2KSaveImageToMemoryWithProfile(image.Handle, profile, out buffer, out bufferLength));
			GC.KeepAlive(image);
			return NBuffer.Wrap(buffer, bufferLength);
		}

		public static void SaveImage(NImage image, Stream stream)
		{
			SaveImage(image, DefaultRatio, stream);
		}

		public static void SaveImage(NImage image, float ratio, Stream stream)
		{
			if (image == null) throw new ArgumentNullException("image");
			// The Stream is adapted the same way as in LoadImage(Stream), and the adapter is
			// disposed after the write.
			using (NStream nStream = NStream.FromStream(stream, false))
			{
				NResult.Check(Jpeg2KSaveImageToStream(image.Handle, ratio, nStream.Handle));
				GC.KeepAlive(image);
			}
		}

		public static void SaveImage(NImage image, Jpeg2KProfile profile, Stream stream)
		{
			if (image == null) throw new ArgumentNullException("image");
			using (NStream nStream = NStream.FromStream(stream, false))
			{
				NResult.Check(Jpeg2KSaveImageToStreamWithProfile(image.Handle, profile, nStream.Handle));
				GC.KeepAlive(image);
			}
		}

		#endregion
	}
}
