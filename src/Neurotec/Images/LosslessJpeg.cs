using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Neurotec.Images
{
	public static class LosslessJpeg
	{
		#region Unmanaged methods

		[DllImport("NImages", CharSet = CharSet.Unicode)]
		private static extern int LosslessJpegSaveImageToFile(IntPtr hImage, [In]byte[] fileName);

		[DllImport("NImages")]
		private static extern int LosslessJpegSaveImageToMemory(IntPtr hImage, out IntPtr buffer, out UIntPtr bufferLength);

		[DllImport("NImages")]
		private static extern int LosslessJpegSaveImageToStream(IntPtr hImage, IntPtr hStream);

		#endregion

		#region Public methods

		/// <summary>
		/// Saves the image.
		/// </summary>
		/// <param name="image">    The image. </param>
		/// <param name="fileName"> Name of the file. </param>
		/// <exception cref="ArgumentNullException">Raised when a value null value is passed to a non-nullable argument. </exception>
		public static void SaveImage(NImage image, string fileName)
		{
			if (image == null) throw new ArgumentNullException("image");
			NResult.Check(LosslessJpeg.LosslessJpegSaveImageToFile(image.Handle, NCore.GetNativeStringBytes(fileName)));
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
			if (image == null) throw new ArgumentNullException("image");
			IntPtr buffer;
			UIntPtr bufferLength;
			NResult.Check(LosslessJpeg.LosslessJpegSaveImageToMemory(image.Handle, out buffer, out bufferLength));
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
			if (image == null) throw new ArgumentNullException("image");
			using (NStream wrapper = NStream.FromStream(stream, false))
			{
				NResult.Check(LosslessJpeg.LosslessJpegSaveImageToStream(image.Handle, wrapper.Handle));
				GC.KeepAlive(image);
			}
		}

		#endregion
	}
}
