using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Neurotec.Images
{
	/// <summary>
	/// Static wrappers over the native IHead load and save functions. Every native result goes
	/// through NResult.Check before any returned handle is used.
	/// </summary>
	public static class IHead
	{
		#region Private unamanged methods

		[DllImport("NImages", CharSet = CharSet.Unicode)]
		private static extern int IHeadLoadImageFromFile([In]byte[] fileName, out IntPtr hImage);

		[DllImport("NImages")]
		private static extern int IHeadLoadImageFromMemory(IntPtr buffer, UIntPtr bufferLength, out IntPtr hImage);

		[DllImport("NImages")]
		private static extern int IHeadLoadImageFromStream(IntPtr hStream, out IntPtr hImage);

		[DllImport("NImages", CharSet = CharSet.Unicode)]
		private static extern int IHeadSaveImageToFile(IntPtr hImage, [In]byte[] fileName);

		[DllImport("NImages")]
		private static extern int IHeadSaveImageToMemory(IntPtr hImage, out IntPtr buffer, out UIntPtr bufferLength);

		[DllImport("NImages")]
		private static extern int IHeadSaveImageToStream(IntPtr hImage, IntPtr hStream);

		#endregion

		#region Public methods

		/// <summary>
		/// Loads image from file.
		/// </summary>
		/// <param name="fileName">Name of image file.</param>
		/// <returns>Image loaded from file.</returns>
		public static NImage LoadImage(string fileName)
		{
			IntPtr handle;
			NResult.Check(IHead.IHeadLoadImageFromFile(NCore.GetNativeStringBytes(fileName), out handle));
			try
			{
				return NImage.FromHandle(handle);
			}
			catch
			{
				// If wrapping fails, no managed object owns the native image yet, so it is freed
				// here to avoid a leak before the exception is rethrown.
				NObject.Free(handle);
				throw;
			}
		}

		/// <summary>
		/// Loads image from memory buffer.
		/// </summary>
		/// <param name="buffer">Memory buffer containing image.</param>
		/// <param name="bufferLength">Length of buffer.</param>
		/// <returns>Image loaded from memory buffer.</returns>
		public static NImage LoadImage(IntPtr buffer, int bufferLength)
		{
			if (bufferLength < 0)
			{
				throw new ArgumentOutOfRangeException("bufferLength", "bufferLength is less than zero");
			}
			IntPtr handle;
			// The cast to uint is only reached for non-negative lengths, so the value is kept as
			// is. A zero length is still passed on to the native call.
			NResult.Check(IHead.IHeadLoadImageFromMemory(buffer, new UIntPtr((uint)bufferLength), out handle));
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

		/// <summary>
		/// Loads image from memory buffer.
		/// </summary>
		/// <param name="buffer">Memory buffer containing image.</param>
		/// <returns>Image loaded from memory buffer.</returns>
		public static NImage LoadImage(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			// Pinning stops the garbage collector from moving the array while native code reads
			// from its address. The pin is released in the finally block even when loading throws.
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return LoadImage(bufferHandle.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		/// <summary>
		/// Loads image from stream.
		/// </summary>
		/// <param name="stream">Stream containing image.</param>
		/// <returns>Image loaded from stream.</returns>
		public static NImage LoadImage(Stream stream)
		{
			// The wrapper is disposed when the block exits, whether the load succeeds or throws.
			using (NStream wrapper = NStream.FromStream(stream, false))
			{
				IntPtr handle;
				NResult.Check(IHead.IHeadLoadImageFromStream(wrapper.Handle, out handle));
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

		/// <summary>
		/// Saves image to file.
		/// </summary>
		/// <param name="image">Image to save.</param>
		/// <param name="fileName">Name of file.</param>
		public static void SaveImage(NImage image, string fileName)
		{
			if (image == null) throw new ArgumentNullException("image");
			NResult.Check(IHead.IHeadSaveImageToFile(image.Handle, NCore.GetNativeStringBytes(fileName)));
			// GC.KeepAlive keeps the image reachable until the native call has returned, so a
			// finalizer cannot release its handle while the native code is still using it.
			GC.KeepAlive(image);
		}

		/// <summary>
		/// Saves image to memory buffer.
		/// </summary>
		/// <param name="image">Image to save.</param>
		/// <returns>Memory buffer with image saved in IHead format.</returns>
		public static NBuffer SaveImage(NImage image)
		{
			if (image == null) throw new ArgumentNullException("image");
			IntPtr buffer;
			UIntPtr bufferLength;
			NResult.Check(IHead.IHeadSaveImageToMemory(image.Handle, out buffer, out bufferLength));
			GC.KeepAlive(image);
			return NBuffer.Wrap(buffer, bufferLength);
		}

		/// <summary>
		/// Saves image to stream.
		/// </summary>
		/// <param name="image">Image to save.</param>
		/// <param name="stream">Stream where image data is saved.</param>
		public static void SaveImage(NImage image, Stream stream)
		{
			if (image == null) throw new ArgumentNullException("image");
			using (NStream wrapper = NStream.FromStream(stream, false))
			{
				NResult.Check(IHead.IHeadSaveImageToStream(image.Handle, wrapper.Handle));
				GC.KeepAlive(image);
			}
		}

		#endregion
	}
}
