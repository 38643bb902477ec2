using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Neurotec.Images
{
	public static class Jpeg
	{
		/// <summary>
		/// The default quality. 
		/// </summary>
		public const int DefaultQuality = 75;

		#region Unmanaged methods

		[DllImport("NImages", CharSet = CharSet.Unicode)]
		private static extern int JpegLoadImageFromFile([In]byte[] fileName, out IntPtr hImage);

		[DllImport("NImages")]
		private static extern int JpegLoadImageFromMemory(IntPtr buffer, UIntPtr bufferLength, out IntPtr hImage);

		[DllImport("NImages")]
		private static extern int JpegLoadImageFromStream(IntPtr hStream, out IntPtr hImage);

		[DllImport("NImages", CharSet = CharSet.Unicode)]
		private static extern int JpegSaveImageToFile(IntPtr hImage, int quality, [In]byte[] fileName);

		[DllImport("NImages")]
		private static extern int JpegSaveImageToMemory(IntPtr hImage, int quality, out IntPtr buffer, out UIntPtr bufferLength);

		[DllImport("NImages")]
		private static extern int JpegSaveImageToStream(IntPtr hImage, int quality, IntPtr hStream);

		#endregion

		#region Public methods

		/// <summary>
		/// Loads the image.
		/// </summary>
		/// <param name="fileName"> Name of the file. </param>
		/// <returns> Image </returns>
		public static NImage LoadImage(string fileName)
		{
			IntPtr handle;
			NResult.Check(Jpeg.JpegLoadImageFromFile(NCore.GetNativeStringBytes(fileName), out handle));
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
		/// Loads the image.
		/// </summary>
		/// <param name="buffer">     The buffer. </param>
		/// <param name="bufferLength"> Length of the buffer. </param>
		/// <returns> Image </returns>
		/// <exception cref="ArgumentOutOfRangeException">Raised when argument out of range exception condition occurs. </exception>
		public static NImage LoadImage(IntPtr buffer, int bufferLength)
		{
			if (bufferLength < 0)
			{
				throw new ArgumentOutOfRangeException("bufferLength", "bufferLength is less than zero");
			}
			IntPtr handle;
			NResult.Check(Jpeg.JpegLoadImageFromMemory(buffer, new UIntPtr((uint)bufferLength), out handle));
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
		/// Loads an image.
		/// </summary>
		/// <param name="buffer"> The buffer. </param>
		/// <returns> Image </returns>
		/// <exception cref="ArgumentNullException">Raised when a value null value is passed to a non-nullable argument. </exception>
		public static NImage LoadImage(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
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
		/// Loads the image.
		/// </summary>
		/// <param name="stream"> The stream. </param>
		/// <returns> Image </returns>
		public static NImage LoadImage(Stream stream)
		{
			using (NStream wrapper = NStream.FromStream(stream, false))
			{
				IntPtr handle;
				NResult.Check(Jpeg.JpegLoadImageFromStream(wrapper.Handle, out handle));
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
		/// Saves the image.
		/// </summary>
		/// <param name="image">    The image. </param>
		/// <param name="fileName"> Name of the file. </param>
		/// <exception cref="ArgumentNullException">Raised when a value null value is passed to a non-nullable argument. </exception>
		public static void SaveImage(NImage image, string fileName)
		{
			SaveImage(image, DefaultQuality, fileName);
		}

		/// <summary>
		/// Saves the image.
		/// </summary>
		/// <param name="image">    The image. </param>
		/// <param name="quality"> The quality. </param>
		/// <param name="fileName"> Name of the file. </param>
		/// <exception cref="ArgumentNullException">Raised when a value null value is passed to a non-nullable argument. </exception>
		public static void SaveImage(NImage image, int quality, string fileName)
		{
			if (image == null) throw new ArgumentNullException("image");
			NResult.Check(Jpeg.JpegSaveImageToFile(image.Handle, quality, NCore.GetNativeStringBytes(fileName)));
			GC.KeepAlive(image);
		}

		/// <summary>
		/// Saves the image.
		/// </summary>
		/// <param name="image"> The image. </param>
		/// <returns> Buffer </returns>
		/// <exception cref="ArgumentNullException">Raised when a value null value is passed to a non-nullable argument. </exception>
		public static NBuffer SaveImage(NImage image)
		{
			return SaveImage(image, DefaultQuality);
		}

		/// <summary>
		/// Saves the image.
		/// </summary>
		/// <param name="image">   The image. </param>
		/// <param name="quality"> The quality. </param>
		/// <returns> Buffer </returns>
		/// <exception cref="ArgumentNullException">Raised when a value null value is passed to a non-nullable argument. </exception>
		public static NBuffer SaveImage(NImage image, int quality)
		{
			if (image == null) throw new ArgumentNullException("image");
			IntPtr buffer;
			UIntPtr bufferLength;
			NResult.Check(Jpeg.JpegSaveImageToMemory(image.Handle, quality, out buffer, out bufferLength));
			GC.KeepAlive(image);
			return NBuffer.Wrap(buffer, bufferLength);
		}

		/// <summary>
		/// Saves the image.
		/// </summary>
		/// <param name="image">  The image. </param>
		/// <param name="stream"> The stream. </param>
		/// <exception cref="ArgumentNullException">Raised when a value null value is passed to a non-nullable argument. </exception>
		public static void SaveImage(NImage image, Stream stream)
		{
			SaveImage(image, DefaultQuality, stream);
		}

		/// <summary>
		/// Saves the image.
		/// </summary>
		/// <param name="image">   The image. </param>
		/// <param name="quality"> The quality. </param>
		/// <param name="stream">  The stream. </param>
		/// <exception cref="ArgumentNullException">Raised when a value null value is passed to a non-nullable argument. </exception>
		public static void SaveImage(NImage image, int quality, Stream stream)
		{
			if (image == null) throw new ArgumentNullException("image");
			using (NStream wrapper = NStream.FromStream(stream, false))
			{
				NResult.Check(Jpeg.JpegSaveImageToStream(image.Handle, quality, wrapper.Handle));
				GC.KeepAlive(image);
			}
		}

		#endregion
	}
}
