/*
 * Adapts a System.Drawing ImageFormat to the NImageFormat interface, with no native handle behind
 * it. All OpenFile overloads end in OpenFile(Stream, bool), which builds an NDotNetImageFile, and
 * the LoadImage overloads open such a file on a stream and read one image from it. Saving goes the
 * other way: the NImage is turned into a GDI+ Bitmap and written with Bitmap.Save in the stored
 * format. Only one image per save is supported, and the name, extension, filter and read/write
 * flags are fixed at construction.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;


namespace Neurotec.Images
{
	internal sealed class NDotNetImageFormat : NImageFormat
	{
		ImageFormat imageFormat;
		string name;
		string defaultFileExtension;
		string fileFilter;
		bool canRead;
		bool canWrite;

		/// <summary>
		/// Passes IntPtr.Zero to the base, so there is no native format handle; the strings and
		/// flags given here are returned unchanged by the format properties.
		/// </summary>
		internal NDotNetImageFormat(ImageFormat imageFormat, string name, string defaultFileExtension, string fileFilter, bool canRead, bool canWrite)
			: base(IntPtr.Zero)
		{
			Owner = this;

			this.imageFormat = imageFormat;
			this.name = name;
			this.defaultFileExtension = defaultFileExtension;
			this.fileFilter = fileFilter;
			this.canRead = canRead;
			this.canWrite = canWrite;
		}

		internal ImageFormat ImageFormat
		{
			get
			{
				return imageFormat;
			}
		}

		public override NImageFile OpenFile(string fileName)
		{
			// The stream is created here and no caller keeps a reference to it, so ownsStream is
			// true.
			return OpenFile(new FileStream(fileName, FileMode.Open, FileAccess.Read), true);
		}

		public override NImageFile OpenFile(System.IntPtr buffer, int bufferLength)
		{
			return OpenFile(NCore.PtrToArray(buffer, bufferLength));
		}

		public override NImageFile OpenFile(byte[] buffer)
		{
			return OpenFile(new MemoryStream(buffer), true);
		}

		public override NImageFile OpenFile(Stream stream, bool ownsStream)
		{
			return new NDotNetImageFile(this, stream, ownsStream);
		}

		public override NImage LoadImage(string fileName)
		{
			using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				return LoadImage(fs);
			}
		}

		public override NImage LoadImage(System.IntPtr buffer, int bufferLength)
		{
			return LoadImage(NCore.PtrToArray(buffer, bufferLength));
		}

		public override NImage LoadImage(byte[] buffer)
		{
			using (MemoryStream ms = new MemoryStream(buffer))
			{
				return LoadImage(ms);
			}
		}

		public override NImage LoadImage(Stream stream)
		{
			// Passes ownsStream false because the stream belongs to the caller or to an enclosing
			// using block in the overloads above.
			using (NDotNetImageFile imageFile = (NDotNetImageFile)OpenFile(stream, false))
			{
				return imageFile.ReadImage();
			}
		}

		public override void SaveImage(NImage image, string fileName)
		{
			if (image == null) throw new ArgumentNullException("image");
			using (Bitmap bitmap = image.ToBitmap())
			{
				bitmap.Save(fileName, imageFormat);
			}
		}

		public override NBuffer SaveImage(NImage image)
		{
			using (NMemoryStream stream = new NMemoryStream())
			{
				SaveImage(image, stream);
				// DetachBuffer hands the written bytes out as an NBuffer before the using block
				// disposes the stream.
				return stream.DetachBuffer();
			}
		}

		public override void SaveImage(NImage image, Stream stream)
		{
			if (image == null) throw new ArgumentNullException("image");
			using (Bitmap bitmap = image.ToBitmap())
			{
				bitmap.Save(stream, imageFormat);
			}
		}

		public override void SaveImages(NImage[] images, string fileName)
		{
			if (images == null) throw new ArgumentNullException("images");
			// Exactly one image is accepted; an empty array or several images throw
			// NotSupportedException, in line with CanWriteMultiple returning false.
			if (images.Length == 1)
			{
				SaveImage(images[0], fileName);
			}
			else
			{
				throw new NotSupportedException();
			}
		}

		public override NBuffer SaveImages(NImage[] images)
		{
			if (images == null) throw new ArgumentNullException("images");
			if (images.Length == 1)
			{
				return SaveImage(images[0]);
			}
			else
			{
				throw new NotSupportedException();
			}
		}

		public override void SaveImages(NImage[] images, Stream stream)
		{
			if (images == null) throw new ArgumentNullException("images");
			if (images.Length == 1)
			{
				SaveImage(images[0], stream);
			}
			else
			{
				throw new NotSupportedException();
			}
		}

		#region Format Properties

		public override string Name
		{
			get
			{
				return name;
			}
		}

		public override string DefaultFileExtension
		{
			get
			{
				return defaultFileExtension;
			}
		}

		public override string FileFilter
		{
			get
			{
				return fileFilter;
			}
		}

		public override bool CanRead
		{
			get
			{
				return canRead;
			}
		}

		public override bool CanWrite
		{
			get
			{
				return canWrite;
			}
		}

		public override bool CanWriteMultiple
		{
			get
			{
				return false;
			}
		}

		#endregion
	}
}
