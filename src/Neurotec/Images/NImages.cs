/*
 * Static helpers for the native NImages library: library info, file dialog filter strings built
 * from every registered NImageFormat, and a grayscale color wrapper around an existing image. The
 * filter methods walk NImageFormat.Formats in order and keep those whose CanRead or CanWrite is
 * set.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;


namespace Neurotec.Images
{
	public static class NImages
	{
		public const string DllName = "NImages";

		[DllImport(NImages.DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		private static extern int NImagesGetInfo(IntPtr value);

		public static NLibraryInfo GetInfo()
		{
			return NLibraryInfo.Retrieve(NImagesGetInfo);
		}

		#region Windows Forms Support

		/// <summary>
		/// Joins the FileFilter patterns of readable formats with semicolons, so "*.bmp" and
		/// "*.png" give "*.bmp;*.png"; the result is empty if no format can read.
		/// </summary>
		public static string GetOpenFileFilter()
		{
			StringBuilder result = new StringBuilder();
			foreach (NImageFormat format in NImageFormat.Formats)
			{
				if (format.CanRead)
				{
					if (result.Length != 0)
					{
						result.Append(';');
					}
					result.Append(format.FileFilter);
				}
			}
			return result.ToString();
		}

		public static string GetSaveFileFilter()
		{
			StringBuilder result = new StringBuilder();
			foreach (NImageFormat format in NImageFormat.Formats)
			{
				if (format.CanWrite)
				{
					if (result.Length != 0)
					{
						result.Append(';');
					}
					result.Append(format.FileFilter);
				}
			}
			return result.ToString();
		}

		public static string GetOpenFileFilterString(bool addAllImage, bool addAllFiles)
		{
			StringBuilder result = new StringBuilder();
			if (addAllImage)
			{
				// Adds one entry whose pattern covers every readable format, e.g. "All Image Files
				// (*.bmp;*.png)|*.bmp;*.png".
				result.AppendFormat("All Image Files ({0})|{0}", GetOpenFileFilter());
			}
			foreach (NImageFormat format in NImageFormat.Formats)
			{
				if (format.CanRead)
				{
					if (result.Length != 0)
					{
						result.Append('|');
					}
					// Each entry is a description and a pattern separated by a bar, and entries
					// are bar-separated too, the layout Windows Forms file dialogs expect; a
					// format named PNG with filter *.png gives "PNG Files (*.png)|*.png".
					result.AppendFormat("{0} Files ({1})|{1}", format.Name, format.FileFilter);
				}
			}
			if (addAllFiles)
			{
				result.Append("|All Files (*.*)|*.*");
			}
			return result.ToString();
		}

		public static string GetSaveFileFilterString()
		{
			StringBuilder result = new StringBuilder();
			foreach (NImageFormat format in NImageFormat.Formats)
			{
				if (format.CanWrite)
				{
					if (result.Length != 0)
					{
						result.Append('|');
					}
					result.AppendFormat("{0} Files ({1})|{1}", format.Name, format.FileFilter);
				}
			}
			return result.ToString();
		}

		#endregion

		#region Utilities

		[DllImport(NImages.DllName, CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
		private static extern int NImagesGetGrayscaleColorWrapperEx(IntPtr hImage, [In] ref NRgb minColor, [In] ref NRgb maxColor, out IntPtr hDstImage);

		public static NImage GetGrayscaleColorWrapper(NImage image, NRgb minColor, NRgb maxColor)
		{
			if (image == null) throw new ArgumentNullException("image");
			IntPtr handle;
			NResult.Check(NImagesGetGrayscaleColorWrapperEx(image.Handle, ref minColor, ref maxColor, out handle));
			// Keeps the source image alive until the native call has used its handle; the source
			// is then passed to FromHandle with the new handle, and if wrapping fails the native
			// handle is freed before rethrowing.
			GC.KeepAlive(image);
			try
			{
				return NImage.FromHandle(handle, image, null);
			}
			catch
			{
				NObject.Free(handle);
				throw;
			}
		}

		#endregion
	}
}
