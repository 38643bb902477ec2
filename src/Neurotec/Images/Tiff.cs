/*
 * Loads TIFF images through the native NImages library from a file name, a memory block, a byte
 * array or a .NET stream; there are no save methods. Each overload wraps the native handle with
 * NImage.FromHandle and frees it if that throws.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Neurotec.Images
{
	public static class Tiff
	{
		[DllImport(NImages.DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
		private static extern int TiffLoadImageFromFile([In] byte[] fileName, out IntPtr hImage);

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        private static extern int TiffLoadImageFromMemory(IntPtr buffer, UIntPtr bufferLength, out IntPtr hImage);

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
		private static extern int TiffLoadImageFromStream(IntPtr hStream, out IntPtr hImage);

		public static NImage LoadImage(string fileName)
		{
			IntPtr handle;
			NResult.Check(TiffLoadImageFromFile(NCore.GetNativeStringBytes(fileName), out handle));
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
			// Checked before the uint cast, where a negative length such as -1 would become
			// 4294967295.
			if (bufferLength < 0) throw new ArgumentOutOfRangeException("bufferLength", "bufferLength is less than zero");
			IntPtr handle;
			NResult.Check(TiffLoadImageFromMemory(buffer, new UIntPtr((uint)bufferLength), out handle));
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
			// Pinned so the array stays at one address for the native read; unpinned in finally.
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
			// The NStream wrapper lives only for the native load call.
			using (NStream nStream = NStream.FromStream(stream, false))
			{
				IntPtr handle;
				NResult.Check(TiffLoadImageFromStream(nStream.Handle, out handle));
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
	}
}
