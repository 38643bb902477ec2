using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Neurotec.Images
{
	#region Public class NGrayscaleImage

	public sealed class NGrayscaleImage : NImage
	{
		#region Public fields

		public static readonly NNativeType NativeType = new NNativeType(NGrayscaleImageTypeOf());

		#endregion

		#region Private delegates and constructors

		#region CLR exports

		#region From "NImages"

		[DllImport("NImages", EntryPoint = "NGrayscaleImageTypeOf")]
		static extern IntPtr NGrayscaleImageTypeOf();

		[DllImport("NImages", EntryPoint = "NGrayscaleImageGetPixel")]
		static extern int NGrayscaleImageGetPixel(IntPtr handle, uint x, uint y, out byte value);

		[DllImport("NImages", EntryPoint = "NGrayscaleImageSetPixel")]
		static extern int NGrayscaleImageSetPixel(IntPtr handle, uint x, uint y, byte value);

		#endregion

		#endregion

		#endregion

		#region Internal constructors

		internal NGrayscaleImage(IntPtr handle, bool claimHandle, NImage wrappedImage, object wrappedPixels)
			: base(handle, NativeType, claimHandle, wrappedImage, wrappedPixels)
		{
		}

		#endregion

		#region Public properties

		public byte this[uint x, uint y]
		{
			get
			{
				byte value;
				NResult.Check(NGrayscaleImageGetPixel(Handle, x, y, out value));
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				NResult.Check(NGrayscaleImageSetPixel(this.Handle, x, y, value));
				GC.KeepAlive(this);
			}
		}

		#endregion
	}

	#endregion

	#region Public class NImageFile

	/// <summary>
	/// Represents an image file.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This class implements <see href="http://msdn2.microsoft.com/en-us/library/b1yfkh5e.aspx">System.IDisposable</see> interface.
	/// When you are finished using the <b>NImageFile</b>, you should dispose of it either by calling method Dispose directly or by using
	/// <see href="http://msdn2.microsoft.com/en-us/library/yh598w02.aspx">using</see> statement.
	/// </para>
	/// <para>
	/// To create an instance of this class use method <see cref="NImageFormat.OpenFile(System.String)">OpenFile</see> or
	/// <see cref="FromFile(System.String)">FromFile</see>.
	/// </para>
	/// <para>
	/// Native type : HNImageFile
	/// </para>
	/// </remarks>
	/// <seealso cref="NImageFormat.OpenFile(System.String)"/>
	/// <seealso cref="FromFile(System.String)"/>
	/// <seealso cref="NImage"/>
	/// <seealso cref="NImageFormat"/>
	/// <seealso cref="ReadImage"/>
	/// <seealso cref="Format"/>
	/// <seealso cref="Close"/>
	/// <seealso cref="NObject.Dispose()"/>
	/// <seealso cref="NObject.Disposed"/>
	/// <seealso cref="NImageFormat.Select(System.String, System.IO.FileAccess)"/>
	/// <seealso cref="NImageFormat.Formats"/>
	/// <seealso href="http://msdn2.microsoft.com/en-us/library/system.drawing.image(VS.80).aspx">System.Drawing.Image class</seealso>
	public class NImageFile : NObject
	{
		#region Public fields

		/// <summary>
		/// Native type
		/// </summary>
		public static readonly NNativeType NativeType = new NNativeType(NImageFileTypeOf());

		#endregion

		#region Private delegates and constructors

		#region CLR exports

		#region From "NImages"

		[DllImport("NImages", EntryPoint = "NImageFileTypeOf")]
		static extern IntPtr NImageFileTypeOf();

		[DllImport("NImages", EntryPoint = "NImageFileCreate", CharSet = CharSet.Unicode)]
		static extern int NImageFileCreate([In] byte[] fileName, IntPtr hImageFormat, out IntPtr hImageFile);

		[DllImport("NImages", EntryPoint = "NImageFileReadImage")]
		static extern int NImageFileReadImage(IntPtr hImageFile, out IntPtr hImage);

		[DllImport("NImages", EntryPoint = "NImageFileGetFormat")]
		static extern int NImageFileGetFormat(IntPtr hImageFile, out IntPtr value);

		#endregion

		#endregion

		#endregion

		#region Private fields

		private NImageFormat format;

		private NStream stream;
		private object buffer;

		#endregion

		#region Internal constructors

		internal static NImageFile FromHandle(IntPtr handle, NStream stream, object buffer)
		{
			return FromHandle(handle, true, stream, buffer);
		}

		internal static NImageFile FromHandle(IntPtr handle, bool ownsHandle, NStream stream, object buffer)
		{
			if (handle == IntPtr.Zero)
			{
				throw new ArgumentException("handle is IntPtr.Zero", "handle");
			}
			IntPtr formatHandle;
			NResult.Check(NImageFileGetFormat(handle, out formatHandle));
			NImageFormat format = NImageFormat.FromHandle(formatHandle);

			NImageFile result = new NImageFile(handle, false, format, stream, buffer);
			if (ownsHandle)
			{
				result.ClaimHandle();
			}
			return result;
		}

		#endregion

		#region Public methods

		#region Static methods

		/// <summary>
		/// Constructs and returns instance of <see cref="NImageFile"/> from existing object handle.
		/// </summary>
		/// <param name="handle">Object handle for constructing new instance of <b>NImageFile</b>.</param>
		/// <returns>Instance of <b>NImageFile</b></returns>
		/// <remarks>
		/// <para>
		/// This method constructs and returns instance of <b>NImageFile</b> from specified object handle.
		/// Handle will be owned by created instance of <b>NImageFile</b> and will be freed when 
		/// <see cref="M:Neurotec.NObject.Free(IntPtr)">NObject.Free(IntPtr)</see> method is called. Handle should be created manually by
		/// calling native code. 
		/// </para>
		/// <para>
		/// <see cref="ArgumentException">System.ArgumentException</see> will be thrown if <b>handle</b> is
		/// <see cref="F:System.IntPtr.Zero">Zero</see>.
		/// </para>
		/// </remarks>
		/// <seealso cref="FromHandle(System.IntPtr, System.Boolean)"/>
		public static NImageFile FromHandle(IntPtr handle)
		{
			return FromHandle(handle, true);
		}

		/// <summary>
		/// Constructs and returns instance of <see cref="NImageFile"/> from existing object handle.
		/// </summary>
		/// <param name="handle">Object handle for constructing new instance of <b>NImageFile</b>.</param>
		/// <param name="ownsHandle">Flag that idicates if instance owns handle.</param>
		/// <returns>Instance of <b>NImageFile</b></returns>
		/// <remarks>
		/// <para>
		/// This method constructs and returns instance of <b>NImageFile</b> from specified object handle.
		/// Handle is owned by created instance of <b>NImageFile</b> only if <b>ownsHandle</b> is 
		/// <see cref="System.Boolean.True">true</see>. If handle is owned by created instance of
		/// <b>NImageFile</b> it will be freed when <see cref="M:Neurotec.NObject.Free(IntPtr)">NObject.Free(IntPtr)</see> method is
		/// called. Handle should be created manually by calling native code.
		/// </para>
		/// <para>
		/// <see cref="ArgumentException">System.ArgumentException</see> will be thrown if <b>handle</b> is
		/// <see cref="F:System.IntPtr.Zero">Zero</see>.
		/// </para>
		/// </remarks>
		/// <seealso cref="FromHandle(System.IntPtr)"/>
		public static NImageFile FromHandle(IntPtr handle, bool ownsHandle)
		{
			return FromHandle(handle, ownsHandle, null, null);
		}
		
		/// <summary>
		/// Constructs and returns instance of <see cref="NImageFile"/>.
		/// </summary>
		/// <param name="fileName">The name of file to open.</param>
		/// <returns>Instance of <b>NImageFile</b></returns>
		/// <remarks>
		/// <para>
		/// This method creates image file with image format resolved from file with
		/// <see cref="NImageFormat.Select(System.String, System.IO.FileAccess)">NImageFormat.Select</see>. Full description of selection mechanism
		/// is given in <b>NImageFormat.Select</b>.
		/// </para>
		/// <para>
		/// If method succeeded, returns new instance of <see cref="NImageFile"/>.
		/// Method <b>Format</b> returns image format of created instance.
		/// </para>
		/// <para>
		/// <see cref="ArgumentException">System.ArgumentException</see> will be thrown if <b>fileName</b> is
		/// <see cref="F:System.String.Empty">empty</see>.
		/// </para>
		/// <para>
		/// <see cref="ArgumentNullException">System.ArgumentNullException</see> will be thrown if <b>fileName</b> is null.
		/// </para>
		/// </remarks>
		/// <seealso cref="NImageFormat.Select(System.String, System.IO.FileAccess)"/>
		/// <seealso cref="Format"/>
		public static NImageFile FromFile(string fileName)
		{
			return FromFile(fileName, null);
		}

		/// <summary>
		/// Constructs and returns instance of <see cref="NImageFile"/>.
		/// </summary>
		/// <param name="fileName">The name of file to open.</param>
		/// <param name="imageFormat">Image format to use.</param>
		/// <returns>Instance of <b>NImageFile</b></returns>
		/// <remarks>
		/// <para>
		/// This method creates image file with specified <b>imageFormat</b>.
		/// </para>
		/// <para>
		/// If method succeeded, returns new instance of <see cref="NImageFile"/>. There is no need to call <b>ClaimHandle</b> method on
		/// returned instance, since it automatically claims the handle.
		/// </para>
		/// <para>
		/// <see cref="ArgumentException">System.ArgumentException</see> will be thrown if <b>fileName</b> is 
		/// <see cref="F:System.String.Empty">empty</see>.
		/// </para>
		/// <para>
		/// <see cref="ArgumentNullException">System.ArgumentNullException</see> will be thrown if <b>fileName</b> is null.
		/// </para>
		/// <para>
		/// <see cref="T:System.IO.IOException">System.IO.IOException</see> may be thrown in case of an I/O error.
		/// </para>
		/// </remarks>
		/// <seealso cref="FromFile(System.String)"/>
		/// <seealso cref="Format"/>
		public static NImageFile FromFile(string fileName, NImageFormat imageFormat)
		{
			NImageFormat format = imageFormat ?? NImageFormat.Select(fileName, FileAccess.Read);
			if (format != null && format is NDotNetImageFormat)
			{
				return format.OpenFile(fileName);
			}
			IntPtr handle;
			NResult.Check(NImageFileCreate(NCore.GetNativeStringBytes(fileName), imageFormat == null ? IntPtr.Zero : imageFormat.Handle, out handle));
			try
			{
				return FromHandle(handle, null, null);
			}
			catch
			{
				Free(handle);
				throw;
			}
		}

		#endregion

		#endregion

		#region Internal constructors

		internal NImageFile(IntPtr handle, bool claimHandle, NImageFormat format, NStream stream, object buffer)
			: base(handle, NativeType, claimHandle)
		{
			this.format = format;
			this.stream = stream;
			this.buffer = buffer;
		}

		#endregion

		#region Protected methods

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.stream != null)
			{
				this.stream.Close();
			}
			this.stream = null;
			if (this.buffer != null)
			{
				((GCHandle)this.buffer).Free();
				this.buffer = null;
			}
			this.format = null;
			base.Dispose(disposing);
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Closes the current <see cref="NImageFile"/> instance and releases any resources associated with the current instance.
		/// </summary>
		/// <remarks>
		/// This method calls <see cref="NObject.Dispose()">NObject.Dispose</see> method. All streams and readers are released including
		/// the streams responsible for opening files used to construct current <see cref="NImageFile"/>.
		/// </remarks>
		public virtual void Close()
		{
			base.Dispose();
		}

		/// <summary>
		/// Reads image stored in image file.
		/// </summary>
		/// <returns>Instance of <see cref="NImage"/> or null.</returns>
		/// <remarks>
		/// This method reads image stored in image file and returns new instance of <see cref="NImage"/>. If no more image is stored
		/// in current file, null is returned. There is no need to call <b>ClaimHandle</b> on returned instance of <see cref="NImage"/>,
		/// since it automatically claims the handle.
		/// </remarks>
		public virtual NImage ReadImage()
		{
			IntPtr handle;
			NResult.Check(NImageFileReadImage(Handle, out handle));
			GC.KeepAlive(this);
			try
			{
				return handle == IntPtr.Zero ? null : NImage.FromHandle(handle);
			}
			catch
			{
				Free(handle);
				throw;
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets image format of current <see cref="NImageFile"/>.
		/// </summary>
		/// <remarks>
		/// This method returns <see cref="NImageFormat"/> used to open current file.
		/// </remarks>
		public virtual NImageFormat Format
		{
			get
			{
				Check();
				return this.format;
			}
		}

		#endregion
	}

	internal sealed class NDotNetImageFile : NImageFile
	{
		private NDotNetImageFormat format;
		private Stream stream;
		private bool imageRead;
		private bool ownsStream;

		internal NDotNetImageFile(NDotNetImageFormat format, Stream stream, bool ownsStream)
			: base(IntPtr.Zero, false, format, null, null)
		{
			this.format = format;
			this.stream = stream;
			this.ownsStream = ownsStream;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && ownsStream)
			{
				this.stream.Close();
			}
			this.stream = null;
			this.format = null;
			base.Dispose(disposing);
		}

		public override NImage ReadImage()
		{
			Check();
			if (this.imageRead)
			{
				return null;
			}
			this.imageRead = true;
			using (Bitmap image = new Bitmap(this.stream))
			{
				if (image.RawFormat.Guid != this.format.ImageFormat.Guid)
				{
					throw new FormatException("Invalid image format");
				}
				return NImage.FromBitmap(image);
			}
		}
	}

	#endregion

	#region Public class NImageFormat

	/// <summary>
	/// Represents an image format.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The NImageFormat can be created in two ways: by referencing one of standard image formats (<see cref="Bmp"/>, <see cref="Jpeg"/>,
	/// <see cref="Png"/>, <see cref="Tiff"/>, <see cref="Gif"/>, <see cref="Wsq"/>, <see cref="IHead"/>, <see cref="Jpeg2K"/>) or by
	/// selecting a proper image format using <see cref="Select(System.String, System.IO.FileAccess)">NImageFormat.Select</see> method.
	/// </para>
	/// <para>
	/// NImageFormat class contains static collection of supported image formats - <see cref="Formats"/>. Each image format in the
	/// <b>Formats</b> collection provides methods for loading/saving images and access to properties.
	/// </para>
	/// </remarks>
	/// <seealso cref="NImage"/>
	/// <seealso cref="NImageFile"/>
	/// <seealso cref="Name"/>
	/// <seealso cref="DefaultFileExtension"/>
	/// <seealso cref="FileFilter"/>
	/// <seealso cref="Formats"/>
	/// <seealso href="http://msdn2.microsoft.com/en-us/library/system.drawing.image(VS.80).aspx">System.Drawing.Image class</seealso>
	/// <seealso cref="Select(System.String, System.IO.FileAccess)"/>
	/// <seealso href="http://msdn2.microsoft.com/en-us/library/b1yfkh5e.aspx">System.IDisposable</seealso>
	/// <seealso cref="NObject.Dispose()"/>
	/// <seealso cref="NObject.Disposed"/>
	public class NImageFormat : NObject
	{
		#region Public fields

		/// <summary>
		/// Image format for reading and writing images in bitmap format.
		/// </summary>
		public static readonly NImageFormat Bmp;

		/// <summary>
		/// Image format for reading and writing images in tagged image file format.
		/// </summary>
		public static readonly NImageFormat Tiff;

		/// <summary>
		/// Image format for reading and writing images in JPEG format.
		/// </summary>
		public static readonly NImageFormat Jpeg;

		/// <summary>
		/// Image format for reading and writing images in GIF format.
		/// </summary>
		public static readonly NImageFormat Gif;

		/// <summary>
		/// Image format for reading and writing images in PNG format.
		/// </summary>
		public static readonly NImageFormat Png;

		/// <summary>
		/// Image format for reading and writing images in WSQ format.
		/// </summary>
		public static readonly NImageFormat Wsq;

		/// <summary>
		/// Image format for reading and writing images in ISO/IEC 19794-5 format.
		/// </summary>
		public static readonly NImageFormat IHead;

		/// <summary>
		/// Image format for reading and writing images in JPEG 2000 format.
		/// </summary>
		public static readonly NImageFormat Jpeg2K;

		/// <summary>
		/// Collection of available image formats.
		/// </summary>
		public static readonly ImageFormatCollection Formats;

		#endregion

		#region Private fields

		private static IntPtr hBmp;
		private static IntPtr hTiff;
		private static IntPtr hJpeg;
		private static IntPtr hGif;
		private static IntPtr hPng;
		private static IntPtr hWsq;
		private static IntPtr hIHead;
		private static IntPtr hJpeg2K;

		#endregion

		#region Private delegates and constructors

		#region CLR exports

		#region From "NImages"

		[DllImport("NImages", EntryPoint = "NImageFormatSelect", CharSet = CharSet.Unicode)]
		static extern int NImageFormatSelect([In] byte[] fileName, FileAccess fileAccess, out IntPtr hImageFormat);

		[DllImport("NImages", EntryPoint = "NImageFormatGetBmp")]
		private static extern int NImageFormatGetBmp(out IntPtr value);

		[DllImport("NImages", EntryPoint = "NImageFormatGetTiff")]
		private static extern int NImageFormatGetTiff(out IntPtr value);

		[DllImport("NImages", EntryPoint = "NImageFormatGetJpeg")]
		private static extern int NImageFormatGetJpeg(out IntPtr value);

		[DllImport("NImages", EntryPoint = "NImageFormatGetPng")]
		private static extern int NImageFormatGetPng(out IntPtr value);

		[DllImport("NImages", EntryPoint = "NImageFormatGetWsq")]
		private static extern int NImageFormatGetWsq(out IntPtr value);

		[DllImport("NImages", EntryPoint = "NImageFormatGetIHead")]
		private static extern int NImageFormatGetIHead(out IntPtr value);

		[DllImport("NImages", EntryPoint = "NImageFormatGetJpeg2K")]
		private static extern int NImageFormatGetJpeg2K(out IntPtr value);

		[DllImport("NImages", EntryPoint = "NImageFormatOpenFile", CharSet = CharSet.Unicode)]
		private static extern int NImageFormatOpenFile(IntPtr hImageFormat, [In] byte[] fileName, out IntPtr hImageFile);

		[DllImport("NImages", EntryPoint = "NImageFormatOpenFileFromMemory")]
		private static extern int NImageFormatOpenFileFromMemory(IntPtr hImageFormat, IntPtr buffer, UIntPtr bufferLength, out IntPtr hImageFile);

		[DllImport("NImages", EntryPoint = "NImageFormatOpenFileFromStream")]
		private static extern int NImageFormatOpenFileFromStream(IntPtr hImageFormat, IntPtr hStream, bool ownsStream, out IntPtr hImageFile);

		[DllImport("NImages", EntryPoint = "NImageFormatLoadImageFromFile", CharSet = CharSet.Unicode)]
		private static extern int NImageFormatLoadImageFromFile(IntPtr hImageFormat, [In] byte[] fileName, out IntPtr hImage);

		[DllImport("NImages", EntryPoint = "NImageFormatLoadImageFromMemory")]
		private static extern int NImageFormatLoadImageFromMemory(IntPtr hImageFormat, IntPtr buffer, UIntPtr bufferLength, out IntPtr hImage);

		[DllImport("NImages", EntryPoint = "NImageFormatLoadImageFromStream")]
		private static extern int NImageFormatLoadImageFromStream(IntPtr hImageFormat, IntPtr hStream, out IntPtr hImage);

		[DllImport("NImages", EntryPoint = "NImageFormatSaveImageToFile", CharSet = CharSet.Unicode)]
		private static extern int NImageFormatSaveImageToFile(IntPtr hImageFormat, IntPtr hImage, [In] byte[] fileName);

		[DllImport("NImages", EntryPoint = "NImageFormatSaveImageToMemory")]
		private static extern int NImageFormatSaveImageToMemory(IntPtr hImageFormat, IntPtr hImage, out IntPtr buffer, out UIntPtr bufferLength);

		[DllImport("NImages", EntryPoint = "NImageFormatSaveImageToStream")]
		private static extern int NImageFormatSaveImageToStream(IntPtr hImageFormat, IntPtr hImage, IntPtr hStream);

		[DllImport("NImages", EntryPoint = "NImageFormatSaveImagesToFile", CharSet = CharSet.Unicode)]
		private static extern int NImageFormatSaveImagesToFile(IntPtr hImageFormat, int imageCount, [In] IntPtr[] images, [In] byte[] fileName);

		[DllImport("NImages", EntryPoint = "NImageFormatSaveImagesToMemory")]
		private static extern int NImageFormatSaveImagesToMemory(IntPtr hImageFormat, int imageCount, [In] IntPtr[] images, out IntPtr buffer, out UIntPtr bufferLength);

		[DllImport("NImages", EntryPoint = "NImageFormatSaveImagesToStream")]
		private static extern int NImageFormatSaveImagesToStream(IntPtr hImageFormat, int imageCount, [In] IntPtr[] images, IntPtr hStream);

		[DllImport("NImages", EntryPoint = "NImageFormatGetName", CharSet = CharSet.Unicode)]
		private static extern int NImageFormatGetName(IntPtr hImageFormat, [Out] byte[] value);

		[DllImport("NImages", EntryPoint = "NImageFormatGetDefaultFileExtension", CharSet = CharSet.Unicode)]
		private static extern int NImageFormatGetDefaultFileExtension(IntPtr hImageFormat, [Out] byte[] value);

		[DllImport("NImages", EntryPoint = "NImageFormatGetFileFilter", CharSet = CharSet.Unicode)]
		private static extern int NImageFormatGetFileFilter(IntPtr hImageFormat, [Out] byte[] value);

		[DllImport("NImages", EntryPoint = "NImageFormatCanRead")]
		private static extern int NImageFormatCanRead(IntPtr hImageFormat, out bool value);

		[DllImport("NImages", EntryPoint = "NImageFormatCanWrite")]
		private static extern int NImageFormatCanWrite(IntPtr hImageFormat, out bool value);

		[DllImport("NImages", EntryPoint = "NImageFormatCanWriteMultiple")]
		private static extern int NImageFormatCanWriteMultiple(IntPtr hImageFormat, out bool value);

		#endregion

		#endregion

		#endregion

		#region Static constructors

		static NImageFormat()
		{
			NResult.Check(NImageFormatGetBmp(out hBmp));
			Bmp = (hBmp != IntPtr.Zero) ? new NImageFormat(hBmp) : new NDotNetImageFormat(ImageFormat.Bmp, "BMP", "bmp", "*.bmp;*.dib", true, true);

			NResult.Check(NImageFormatGetTiff(out hTiff));
			Tiff = (hTiff != IntPtr.Zero) ? (NImageFormat)new NDotNetSaveImageFormat(ImageFormat.Tiff, hTiff) : new NDotNetImageFormat(ImageFormat.Tiff, "TIFF", "tif", "*.tif;*.tiff", true, true);

			NResult.Check(NImageFormatGetJpeg(out hJpeg));
			Jpeg = (hJpeg != IntPtr.Zero) ? new NImageFormat(hJpeg) : new NDotNetImageFormat(ImageFormat.Jpeg, "JPEG", "jpg", "*.jpg;*.jpeg;*.jpe;*.jfif", true, true);

			hGif = IntPtr.Zero;
			Gif = (hGif != IntPtr.Zero) ? new NImageFormat(hGif) : new NDotNetImageFormat(ImageFormat.Gif, "GIF", "gif", "*.gif", true, true);

			NResult.Check(NImageFormatGetPng(out hPng));
			Png = (hPng != IntPtr.Zero) ? new NImageFormat(hPng) : new NDotNetImageFormat(ImageFormat.Png, "PNG", "png", "*.png", true, true);

			NResult.Check(NImageFormatGetWsq(out hWsq));
			Wsq = (hWsq != IntPtr.Zero) ? new NImageFormat(hWsq) : null;				

			NResult.Check(NImageFormatGetIHead(out hIHead));
			IHead = (hIHead != IntPtr.Zero) ? new NImageFormat(hIHead) : null;		

			NResult.Check(NImageFormatGetJpeg2K(out hJpeg2K));
			Jpeg2K = (hJpeg2K != IntPtr.Zero) ? new NImageFormat(hJpeg2K) : null;

			Formats = new ImageFormatCollection();
			int index = 0;
			if (hBmp == IntPtr.Zero)
			{
				Formats.Insert(index++, Bmp);
			}
			if (hTiff == IntPtr.Zero)
			{
				Formats.Insert(index++, Tiff);
			}
			if (hJpeg == IntPtr.Zero)
			{
				Formats.Insert(index++, Jpeg);
			}
			if (hGif == IntPtr.Zero)
			{
				Formats.Insert(index++, Gif);
			}
			if (hPng == IntPtr.Zero)
			{
				Formats.Insert(index++, Png);
			}
		}

		#endregion

		#region Static methods

		private static bool FilterFileName(string fileName, string fileFilter)
		{
			int fileNameLen = fileName.Length;
			string[] filters = fileFilter.Split(';');
			foreach (string filter in filters)
			{
				int filterLen = filter.Length;
				if (filterLen >= 1 && filter[0] == '*')
				{
					if (filter.IndexOfAny(new char[] { '*', '?' }, 1) == -1 && filterLen - 1 <= fileNameLen)
					{
						if (string.Compare(fileName, fileNameLen - (filterLen - 1), filter, 1, filterLen, true) == 0)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		#endregion


		#region Public methods

		#region Static methods

		/// <summary>
		/// Constructs and returns instance of <see cref="NImageFormat"/> from existing object handle.
		/// </summary>
		/// <param name="handle">Object handle for constructing new instance of <b>NImageFormat</b>. Can't be <b>IntPtr.Zero</b></param>
		/// <returns>Instance of <b>NImageFormat</b></returns>
		/// <remarks>
		/// <para>
		/// This method constructs and returns instance of <b>NImageFormat</b> from specified object handle. Since <b>NImageFormat</b> 
		/// type is not disposable, no condition is imposed from where handle is received. <b>NImageFormat</b> static members can be
		/// used to retrieve this handle, but in that case <b>FromHandle</b> may not be used because handle ownership has to be given or
		/// taken.
		/// </para>
		/// <para>
		/// <see cref="ArgumentException">System.ArgumentException</see> will be thrown if <b>handle</b> is
		/// <see cref="F:System.IntPtr.Zero">Zero</see>.
		/// </para>
		/// </remarks>
		public static NImageFormat FromHandle(IntPtr handle)
		{
			if (handle == IntPtr.Zero)
			{
				throw new ArgumentNullException("handle");
			}
			else if (handle == hBmp)
			{
				return Bmp;
			}
			else if (handle == hTiff)
			{
				return Tiff;
			}
			else if (handle == hJpeg)
			{
				return Jpeg;
			}
			else if (handle == hGif)
			{
				return Gif;
			}
			else if (handle == hPng)
			{
				return Png;
			}
			else if (handle == hWsq)
			{
				return Wsq;
			}
			else if (handle == hIHead)
			{
				return IHead;
			}
			else if (handle == hJpeg2K)
			{
				return Jpeg2K;
			}
			throw new ArgumentException("Unknown NImageFormat handle");
		}

		/// <summary>
		/// Selects image format appropriate for a file.
		/// </summary>
		/// <param name="fileName">The name of file to load image format for.</param>
		/// <param name="fileAccess">File access that is required from returned image format.</param>
		/// <returns>Instance of <see cref="NImageFormat"/> or null.</returns>
		/// <remarks>
		/// <para>
		/// This method selects proper image format for reading, writing or both for a file by iterating through 
		/// <see cref="Formats"/> collection.
		/// </para>
		/// <para>
		/// If method succeeded returns new instance of <see cref="NImageFormat"/> or null if appropriate is not supported.
		/// </para>
		/// <para>
		/// <see cref="ArgumentException">System.ArgumentException</see> will be thrown if <b>fileAccess</b> is incorrectly specified.
		/// <b>'fileAccess'</b> can be any combination of <see cref="System.IO.FileAccess">System.IO.FileAccess</see> enumeration constants that contains 
		/// <see cref="System.IO.FileAccess.ReadWrite">System.IO.FileAccess.ReadWrite</see>
		/// </para>
		/// <para>
		/// <see cref="ArgumentNullException">System.ArgumentNullException</see> will be thrown if <b>fileName</b> is null.
		/// </para>
		/// </remarks>
		public static NImageFormat Select(string fileName, FileAccess fileAccess)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}

			if ((fileAccess & ~(FileAccess.Read | FileAccess.Write)) != 0 || ((fileAccess & FileAccess.ReadWrite) == 0))
			{
				throw new ArgumentException("Invalid fileAccess value", "fileAccess");
			}

			bool canRead = (fileAccess & FileAccess.Read) != 0;
			bool canWrite = (fileAccess & FileAccess.Write) != 0;
			foreach (NImageFormat format in Formats)
			{
				if (format is NDotNetImageFormat)
				{
					if ((canRead && !format.CanRead) || (canWrite && !format.CanWrite))
					{
						continue;
					}
					if (!FilterFileName(fileName, format.FileFilter))
					{
						continue;
					}
					return format;
				}
				else if (format is NDotNetSaveImageFormat)
				{
					if (canRead || !FilterFileName(fileName, format.FileFilter))
					{
						continue;
					}
					return format;
				}
			}
			IntPtr handle;
			NResult.Check(NImageFormatSelect(NCore.GetNativeStringBytes(fileName), fileAccess, out handle));
			return (handle == IntPtr.Zero) ? null : FromHandle(handle);
		}

		#endregion

		#endregion

		#region Internal constructors

		internal NImageFormat(IntPtr handle)
			: base(handle, (handle == IntPtr.Zero) ? NNativeType.Empty : NObject.NativeType, false)
		{
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Opens image file and reads header for a specified bitmap file.
		/// </summary>
		/// <param name="fileName">The name of file to open.</param>
		/// <returns>Instance of <see cref="NImageFile"/></returns>
		/// <remarks>
		/// <para>
		/// This method opens specified file and reads header for a specified bitmap file. The method returns
		/// <see cref="NImageFile"/> reference that can be used to retrieve images using <b>ReadImage</b> method.
		/// </para>
		/// <para>
		/// If method succeeded, returns new instance of <see cref="NImageFile"/>. There is no need to call <b>ClaimHandle</b> method on
		/// returned instance, since it automatically claims the handle.
		/// </para>
		/// <para>
		/// <see cref="ArgumentException">System.ArgumentException</see> will be thrown if <b>fileName</b> is 
		/// <see cref="F:System.String.Empty">empty</see>.
		/// </para>
		/// <para>
		/// <see cref="ArgumentNullException">System.ArgumentNullException</see> will be thrown if <b>fileName</b> is null.
		/// </para>
		/// <para>
		/// <see cref="T:System.IO.IOException">System.IO.IOException</see> may be thrown in case of an I/O error.
		/// </para>
		/// </remarks>
		/// <seealso cref="FromFile(System.String)"/>
		/// <seealso cref="NImageFile"/>
		public virtual NImageFile OpenFile(string fileName)
		{
			IntPtr handle;
			NResult.Check(NImageFormatOpenFile(Handle, NCore.GetNativeStringBytes(fileName), out handle));
			try
			{
				return NImageFile.FromHandle(handle, null, null);
			}
			catch
			{
				Free(handle);
				throw;
			}
		}

		/// <summary>
		/// Opens image file from memory and reads header for a specified bitmap file.
		/// </summary>
		/// <param name="buffer">Pointer that contains encoded file.</param>
		/// <param name="bufferLength">File size or count of available bytes in <b>'buffer'</b>.</param>
		/// <returns>Instance of <see cref="NImageFile"/> or null.</returns>
		/// <remarks>
		/// <para>
		/// This method opens image file from memory and reads header for a specified bitmap file.
		/// </para>
		/// <para>
		/// If method succeeds, returns new instance of <see cref="NImageFile"/>. There is no need to call <b>ClaimHandle</b> method on
		/// returned instance, since it automatically claims the handle.
		/// </para>
		/// <para>
		/// <see cref="ArgumentOutOfRangeException">System.ArgumentOutOfRangeException</see> will be thrown if <b>bufferLength</b> is
		/// negative.
		/// </para>
		/// </remarks>
		/// <seealso cref="NImageFile"/>
		/// <seealso cref="FromFile(System.String)"/>
		public virtual NImageFile OpenFile(IntPtr buffer, int bufferLength)
		{
			if (bufferLength < 0)
			{
				throw new ArgumentOutOfRangeException("bufferLength", bufferLength, "bufferLength is less than zero");
			}

			IntPtr handle;
			NResult.Check(NImageFormatOpenFileFromMemory(Handle, buffer, new UIntPtr((uint)bufferLength), out handle));
			try
			{
				return NImageFile.FromHandle(handle, null, null);
			}
			catch
			{
				Free(handle);
				throw;
			}
		}

		/// <summary>
		/// Opens image file from memory and reads header for a specified bitmap file.
		/// </summary>
		/// <param name="buffer">Array of bytes that contains encoded file. Pinned buffer is used.</param>
		/// <returns>Instance of <see cref="NImageFile"/> or null.</returns>
		/// <remarks>
		/// <para>
		/// This method opens image file from memory and reads header for a specified bitmap file. Data in the passed memory buffer is
		/// pinned and buffer is used directly. The pinned buffer is released when this file is disposed.
		/// </para>
		/// <para>
		/// If method succeeds, returns new instance of <see cref="NImageFile"/>. There is no need to call <b>ClaimHandle</b> method on
		/// returned instance, since it automatically claims the handle.
		/// </para>
		/// <para>
		/// <see cref="ArgumentNullException">System.ArgumentNullException</see> will be thrown if <b>buffer</b> is null.
		/// </para>
		/// </remarks>
		/// <seealso cref="NImageFile"/>
		/// <seealso cref="FromFile(System.String)"/>
		public virtual NImageFile OpenFile(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle pinnedBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				IntPtr handle;
				NResult.Check(NImageFormatOpenFileFromMemory(Handle, pinnedBuffer.AddrOfPinnedObject(), new UIntPtr((uint)buffer.Length), out handle));
				try
				{
					return NImageFile.FromHandle(handle, null, pinnedBuffer);
				}
				catch
				{
					Free(handle);
					throw;
				}
			}
			catch
			{
				pinnedBuffer.Free();
				throw;
			}
		}

		/// <summary>
		/// Opens image file from stream and reads header for a specified image file.
		/// </summary>
		/// <param name="stream"><see cref="T:System.IO.Stream">System.IO.Stream</see> to read image file from. Stream should be readable</param>
		/// <param name="ownsStream">Flag that idicates if image file object owns stream or not</param>
		/// <returns>Instance of <see cref="NImageFile"/> or null.</returns>
		/// <remarks>
		/// <para>
		/// This method opens image file from stream and reads header for a specified image file.
		/// </para>
		/// <para>
		/// If method succeeds, returns new instance of <see cref="NImageFile"/>. There is no need to call <b>ClaimHandle</b> method on
		/// returned instance, since it automatically claims the handle.
		/// </para>
		/// <para>
		/// <see cref="ArgumentNullException">System.ArgumentNullException</see> will be thrown if <b>stream</b> is null.
		/// </para>
		/// <para>
		/// <see cref="T:System.IO.IOException">System.IO.IOException</see> may be thrown in case of an I/O error.
		/// </para>
		/// </remarks>
		/// <seealso cref="NImageFile"/>
		/// <seealso cref="FromFile(System.String)"/>
		public virtual NImageFile OpenFile(Stream stream, bool ownsStream)
		{
			NStream tmpStream = NStream.FromStream(stream, ownsStream);
			IntPtr handle;
			try
			{
				NResult.Check(NImageFormatOpenFileFromStream(Handle, tmpStream.Handle, false, out handle));
				try
				{
					return NImageFile.FromHandle(handle, tmpStream, null);
				}
				catch
				{
					Free(handle);
					throw;
				}
			}
			catch
			{
				tmpStream.Close();
				throw;
			}
		}

		/// <summary>
		/// Loads complete image to memory from a file.
		/// </summary>
		/// <param name="fileName">The name of file to open.</param>
		/// <returns>Instance of <see cref="NImage"/>.</returns>
		/// <remarks>
		/// <para>
		/// This method loads complete image from specified file. The method returns an <see cref="NImage"/> object. There is no need to call
		/// <b>ClaimHandle</b> method on returned instance, since it automatically claims the handle.
		/// </para>
		/// <para>
		/// If method succeeded, returns new instance of <see cref="NImage"/>.
		/// </para>
		/// <para>
		/// <see cref="ArgumentException">System.ArgumentException</see> will be thrown if <b>fileName</b> is
		/// <see cref="F:System.String.Empty">empty</see>.
		/// </para>
		/// <para>
		/// <see cref="ArgumentNullException">System.ArgumentNullException</see> will be thrown if <b>fileName</b> is null.
		/// </para>
		/// <para>
		/// <see cref="T:System.IO.IOException">System.IO.IOException</see> may be thrown in case of an I/O error.
		/// </para>
		/// </remarks>
		/// <seealso cref="NImage"/>
		/// <seealso cref="LoadImage(System.IO.Stream)"/>
		/// <seealso cref="LoadImage(System.IntPtr, System.Int32)"/>
		/// <seealso cref="LoadImage(System.Byte[])"/>
		public virtual NImage LoadImage(string fileName)
		{
			IntPtr handle;
			NResult.Check(NImageFormatLoadImageFromFile(Handle, NCore.GetNativeStringBytes(fileName), out handle));
			try
			{
				return NImage.FromHandle(handle);
			}
			catch
			{
				Free(handle);
				throw;
			}
		}

		/// <summary>
		/// Loads complete image to memory from a memory buffer.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This method loads complete image from memory buffer. The method returns an <see cref="NImage"/> object. There is no need to
		/// call <b>ClaimHandle</b> on returned method, since it automatically claims the handle. This method is used when neccessary to
		/// load image by its format.
		/// </para>
		/// <para>
		/// If method succeeds, returns new instance of <see cref="NImage"/>.
		/// </para>
		/// <para>
		/// <see cref="ArgumentOutOfRangeException">System.ArgumentOutOfRangeException</see> will be thrown if <b>bufferLength</b> is
		/// less than 0.
		/// </para>
		/// </remarks>
		/// <seealso cref="NImage"/>
		/// <seealso cref="LoadImage(System.IO.Stream)"/>
		/// <seealso cref="LoadImage(System.String)"/>
		/// <seealso cref="LoadImage(System.Byte[])"/>
		public virtual NImage LoadImage(IntPtr buffer, int bufferLength)
		{
			if (bufferLength < 0)
			{
				throw new ArgumentOutOfRangeException("bufferLength", "bufferLength is less than zero");
			}

			IntPtr handle;
			NResult.Check(NImageFormatLoadImageFromMemory(Handle, buffer, new UIntPtr((uint)bufferLength), out handle));
			try
			{
				return NImage.FromHandle(handle);
			}
			catch
			{
				Free(handle);
				throw;
			}
		}

		/// <summary>
		/// Loads complete image to memory from an array of bytes.
		/// </summary>
		/// <remarks>
		/// This method loads complete image from byte array. The method returns an <see cref="NImage"/> object. This method is similar to
		/// <see cref="LoadImage(System.IntPtr, System.Int32)"/> except that input buffer is pinned instead of being in IntPtr.
		/// </remarks>
		/// <seealso cref="NImage"/>
		/// <seealso cref="LoadImage(System.IntPtr, System.Int32)"/>
		/// <seealso cref="LoadImage(System.IO.Stream)"/>
		/// <seealso cref="LoadImage(System.String)"/>
		public virtual NImage LoadImage(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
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

		/// <summary>
		/// Loads complete image to memory from a stream.
		/// </summary>
		/// <param name="stream"><see cref="T:System.IO.Stream">System.IO.Stream</see> to read image from. Stream should be readable</param>
		/// <returns>Instance of <see cref="NImage"/>.</returns>
		/// <remarks>
		/// <para>
		/// This method loads complete image from specified <see cref="T:System.IO.Stream">System.IO.Stream</see>. The method returns an
		/// <see cref="NImage"/> object. There is no need to call <b>ClaimHandle</b> method on returned instance, since it automatically
		/// claims the handle.
		/// </para>
		/// <para>
		/// If method succeeded, returns new instance of <see cref="NImage"/>.
		/// </para>
		/// <para>
		/// <see cref="ArgumentNullException">System.ArgumentNullException</see> will be thrown if <b>stream</b> is null.
		/// </para>
		/// <para>
		/// <see cref="T:System.IO.IOException">System.IO.IOException</see> may be thrown in case of an I/O error.
		/// </para>
		/// </remarks>
		/// <seealso cref="NImage"/>
		/// <seealso cref="LoadImage(System.String)"/>
		/// <seealso cref="LoadImage(System.IntPtr, System.Int32)"/>
		/// <seealso cref="LoadImage(System.Byte[])"/>
		public virtual NImage LoadImage(Stream stream)
		{
			using (NStream tmpStream = NStream.FromStream(stream, false))
			{
				IntPtr handle;
				NResult.Check(NImageFormatLoadImageFromStream(Handle, tmpStream.Handle, out handle));
				try
				{
					return NImage.FromHandle(handle);
				}
				catch
				{
					Free(handle);
					throw;
				}
			}
		}

		/// <summary>
		/// Saves image to a file.
		/// </summary>
		/// <param name="image">Image to save. Can't be null</param>
		/// <param name="fileName">The name of file to open</param>
		/// <remarks>
		/// <para>
		/// This method saves specified image to a file specified by <b>'fileName'</b>.
		/// </para>
		/// <para>
		/// <see cref="ArgumentException">System.ArgumentException</see> will be thrown if <b>fileName</b> is
		/// <see cref="F:System.String.Empty">empty</see>.
		/// </para>
		/// <para>
		/// <see cref="ArgumentNullException">System.ArgumentNullException</see> will be thrown if <b>fileName</b> is null or
		/// <b>image</b> is null.
		/// </para>
		/// <para>
		/// <see cref="T:System.IO.IOException">System.IO.IOException</see> may be thrown in case of an I/O error.
		/// </para>
		/// </remarks>
		/// <seealso cref="NImage"/>
		/// <seealso cref="SaveImage(Neurotec.Images.NImage)"/>
		/// <seealso cref="SaveImage(Neurotec.Images.NImage, System.IO.Stream)"/>
		public virtual void SaveImage(NImage image, string fileName)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}
			NResult.Check(NImageFormatSaveImageToFile(Handle, image.Handle, NCore.GetNativeStringBytes(fileName)));
			GC.KeepAlive(image);
		}

		/// <summary>
		/// Saves image to a buffer.
		/// </summary>
		/// <param name="image">Image to save. Can't be <b>null</b></param>
		/// <returns>Instance of <see cref="NBuffer"/></returns>
		/// <remarks>
		/// This method saves specified image to a created instance of <see cref="NBuffer"/>.
		/// </remarks>
		/// <seealso cref="NImage"/>
		/// <seealso cref="SaveImage(Neurotec.Images.NImage, System.String)"/>
		/// <seealso cref="SaveImage(Neurotec.Images.NImage, System.IO.Stream)"/>
		public virtual NBuffer SaveImage(NImage image)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}
			IntPtr buffer;
			UIntPtr bufferLength;
			NResult.Check(NImageFormatSaveImageToMemory(Handle, image.Handle, out buffer, out bufferLength));
			GC.KeepAlive(image);
			return NBuffer.Wrap(buffer, bufferLength);
		}

		/// <summary>
		/// Saves image to a stream.
		/// </summary>
		/// <param name="image">Image to save. Can't be null.</param>
		/// <param name="stream"><see cref="T:System.IO.Stream">System.IO.Stream</see> to write image to. Stream should be writable.</param>
		/// <remarks>
		/// <para>
		/// This method writes specified image to stream specified by <b>'stream'</b> argument.
		/// </para>
		/// <para>
		/// <see cref="ArgumentNullException">System.ArgumentNullException</see> will be thrown if <b>stream</b> is null or
		/// <b>image</b> is null.
		/// </para>
		/// <para>
		/// <see cref="T:System.IO.IOException">System.IO.IOException</see> may be thrown in case of an I/O error.
		/// </para>
		/// </remarks>
		/// <seealso cref="NImage"/>
		/// <seealso cref="SaveImage(Neurotec.Images.NImage)"/>
		/// <seealso cref="SaveImage(Neurotec.Images.NImage, System.String)"/>
		public virtual void SaveImage(NImage image, System.IO.Stream stream)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}
			using (NStream tmpStream = NStream.FromStream(stream, false))
			{
				NResult.Check(NImageFormatSaveImageToStream(Handle, image.Handle, tmpStream.Handle));
				GC.KeepAlive(image);
			}
		}

		/// <summary>
		/// Saves image to a file.
		/// </summary>
		/// <param name="images">Array of images to save. Can't be null.</param>
		/// <param name="fileName">The name of file to open.</param>
		/// <remarks>
		/// This method saves specified multiple images to a file specified by <b>'fileName'</b>.
		/// </remarks>
		public virtual void SaveImages(NImage[] images, string fileName)
		{
			if (images == null)
			{
				throw new ArgumentNullException("images");
			}
			int imageCount = images.Length;
			IntPtr[] nativeImages = new IntPtr[imageCount];
			for (int i = 0; i != imageCount; i++)
			{
				if (images[i] == null)
				{
					throw new ArgumentException();
				}
				nativeImages[i] = images[i].Handle;
			}
			NResult.Check(NImageFormatSaveImagesToFile(Handle, imageCount, nativeImages, NCore.GetNativeStringBytes(fileName)));
			for (int i = 0; i != imageCount; i++)
			{
				GC.KeepAlive(images[i]);
			}
		}

		/// <summary>
		/// Saves images to a buffer.
		/// </summary>
		/// <param name="images">Array of images to save. Can't be null</param>
		/// <returns>Instance of <see cref="NBuffer"/></returns>
		/// <remarks>
		/// <para>
		/// This method saves specified multiple images to a created instance of <see cref="NBuffer"/>.
		/// </para>
		/// <para>
		/// <see cref="ArgumentNullException">System.ArgumentNullException</see> will be thrown if <b>images</b> is null.
		/// </para>
		/// </remarks>
		public virtual NBuffer SaveImages(NImage[] images)
		{
			if (images == null)
			{
				throw new ArgumentNullException("images");
			}
			int imageCount = images.Length;
			IntPtr[] nativeImages = new IntPtr[imageCount];
			for (int i = 0; i != imageCount; i++)
			{
				if (images[i] == null)
				{
					throw new ArgumentException();
				}
				nativeImages[i] = images[i].Handle;
			}
			IntPtr buffer;
			UIntPtr bufferLength;
			NResult.Check(NImageFormatSaveImagesToMemory(Handle, imageCount, nativeImages, out buffer, out bufferLength));
			for (int i = 0; i != imageCount; i++)
			{
				GC.KeepAlive(images[i]);
			}
			return NBuffer.Wrap(buffer, bufferLength);
		}

		/// <summary>
		/// Saves image to a stream.
		/// </summary>
		/// <param name="images">Array of images to save. Can't be null.</param>
		/// <param name="stream"><see cref="T:System.IO.Stream">System.IO.Stream</see> to write image to. Stream should be writable.</param>
		public virtual void SaveImages(NImage[] images, System.IO.Stream stream)
		{
			if (images == null)
			{
				throw new ArgumentNullException("images");
			}
			using (NStream tmpStream = NStream.FromStream(stream, false))
			{
				int imageCount = images.Length;
				IntPtr[] nativeImages = new IntPtr[imageCount];
				for (int i = 0; i != imageCount; i++)
				{
					if (images[i] == null)
					{
						throw new ArgumentException();
					}
					nativeImages[i] = images[i].Handle;
				}
				NResult.Check(NImageFormatSaveImagesToStream(Handle, imageCount, nativeImages, tmpStream.Handle));
				for (int i = 0; i != imageCount; i++)
				{
					GC.KeepAlive(images[i]);
				}
			}
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Gets image format name.
		/// </summary>
		/// <remarks>
		/// This method returns name of the image format.
		/// If method succeeded, returns string containing image format name.
		/// </remarks>
		public virtual string Name
		{
			get
			{
				return NCore.GetNativeString(NImageFormatGetName, this);
			}
		}

		/// <summary>
		/// Gets image format default file extension.
		/// </summary>
		/// <remarks>
		/// This method returns default file extension of the image format.
		/// If method succeeded, returns string containing image format default file extension.
		/// </remarks>
		public virtual string DefaultFileExtension
		{
			get
			{
				return NCore.GetNativeString(NImageFormatGetDefaultFileExtension, this);
			}
		}

		/// <summary>
		/// Gets image format file filter.
		/// </summary>
		/// <remarks>
		/// This method returns file filter of the image format.
		/// If method succeeded, returns string containing image format default file filter.
		/// </remarks>
		public virtual string FileFilter
		{
			get
			{
				return NCore.GetNativeString(NImageFormatGetFileFilter, this);
			}
		}

		/// <summary>
		/// Indicates whether readable.
		/// </summary>
		/// <remarks>
		/// This method returns <b>true</b> if image format support reading, otherwise - <b>false</b>.
		/// </remarks>
		public virtual bool CanRead
		{
			get
			{
				bool value;
				NResult.Check(NImageFormatCanRead(Handle, out value));
				return value;
			}
		}

		/// <summary>
		/// Indicates whether writable.
		/// </summary>
		/// <remarks>
		/// This method returns <b>true</b> if image format support writing, otherwise - <b>false</b>.
		/// </remarks>
		public virtual bool CanWrite
		{
			get
			{
				bool value;
				NResult.Check(NImageFormatCanWrite(Handle, out value));
				return value;
			}
		}

		/// <summary>
		/// Indicates whether multiple images can be written.
		/// </summary>
		/// <remarks>
		/// This method returns <b>true</b> if image format support writing of file containing multiple images, otherwise - <b>false</b>.
		/// </remarks>
		public virtual bool CanWriteMultiple
		{
			get
			{
				bool value;
				NResult.Check(NImageFormatCanWriteMultiple(Handle, out value));
				return value;
			}
		}

		#endregion

		#region Public collection types

		/// <summary>
		/// Collection of available image formats.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This collection contains all available image formats. It can contain both native and .Net implemented image format objects.
		/// </para>
		/// </remarks>
		public sealed class ImageFormatCollection : NObjectStaticReadOnlyCollection<NImageFormat>
		{
			#region Private delegates and constructors

			#region CLR exports

			#region From "NImages"

			[DllImport("NImages", EntryPoint = "NImageFormatGetFormatCount")]
			private static extern int NImageFormatGetFormatCount([Out] out int value);

			[DllImport("NImages", EntryPoint = "NImageFormatGetFormat")]
			private static extern int NImageFormatGetFormat(int index, out IntPtr value);

			#endregion

			#endregion

			#endregion

			#region Internal constructors

			internal ImageFormatCollection()
				: base(NImageFormatGetFormatCount, NImageFormatGetFormat, NImageFormat.FromHandle)
			{
			}

			#endregion

			#region Public methods

			#region Hide ReadOnly collection methods

			internal new void Insert(int index, NImageFormat value)
			{
				base.InsertItem(index, value);
			}

			#endregion

			#endregion
		}
		#endregion
	}

	internal sealed class NDotNetSaveImageFormat : NImageFormat
	{
		ImageFormat imageFormat;

		internal NDotNetSaveImageFormat(ImageFormat imageFormat, IntPtr nativeImageFormat)
			: base(nativeImageFormat)
		{
			this.imageFormat = imageFormat;
		}

		internal ImageFormat ImageFormat
		{
			get { return this.imageFormat; }
		}

		public override void SaveImage(NImage image, string fileName)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}
			using (Bitmap bitmap = image.ToBitmap())
			{
				bitmap.Save(fileName, this.imageFormat);
			}
		}

		public override NBuffer SaveImage(NImage image)
		{
			using (NMemoryStream stream = new NMemoryStream())
			{
				SaveImage(image, stream);
				return stream.DetachBuffer();
			}
		}

		public override void SaveImage(NImage image, Stream stream)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}
			using (Bitmap bitmap = image.ToBitmap())
			{
				bitmap.Save(stream, this.imageFormat);
			}
		}

		public override void SaveImages(NImage[] images, string fileName)
		{
			if (images == null)
			{
				throw new ArgumentNullException("images");
			}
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
			if (images == null)
			{
				throw new ArgumentNullException("images");
			}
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
			if (images == null)
			{
				throw new ArgumentNullException("images");
			}
			if (images.Length == 1)
			{
				SaveImage(images[0], stream);
			}
			else
			{
				throw new NotSupportedException();
			}
		}

		public override bool CanWrite
		{
			get { return true; }
		}

		public override bool CanWriteMultiple
		{
			get { return false; }
		}
	}

	#endregion
}
