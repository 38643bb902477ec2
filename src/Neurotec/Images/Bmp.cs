/*
 * Wraps the native BMP routines that load and save NImage objects through files, memory, streams,
 * Win32 HBITMAP handles and System.Drawing bitmaps. Each load gets a native handle, checks the
 * status with NResult.Check, then wraps it with NImage.FromHandle, freeing the handle itself if
 * wrapping throws. Each save passes image.Handle to native code and calls GC.KeepAlive afterwards.
 * The Bitmap conversions map GDI+ pixel formats to bit depths and channel masks, lock the pixels,
 * and pass the scan origin, absolute stride and row order to native code. Palette entries are then
 * copied across separately.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Neurotec.Images
{
	public static class Bmp
	{
		#region Private unamanged methods

		/// <summary>
		/// Every native entry point returns an int status code that callers hand to NResult.Check,
		/// and hands back created objects through out parameters.
		/// </summary>
		[DllImport("NImages", CharSet = CharSet.Unicode)]
		private static extern int BmpLoadImageFromFile([In]byte[] fileName, out IntPtr hImage);

		[DllImport("NImages")]
		private static extern int BmpLoadImageFromMemory(IntPtr buffer, UIntPtr bufferLength, out IntPtr hImage);

		[DllImport("NImages")]
		private static extern int BmpLoadImageFromStream(IntPtr hStream, out IntPtr hImage);

		[DllImport("NImages")]
		private static extern int BmpLoadImageFromHBitmap(IntPtr handle, out IntPtr hImage);

		[DllImport("NImages")]
		private static extern int BmpLoadImageFromData(int bitsPerPixel, bool paletteHasAlphaChannel, uint paletteLength, uint alphaMask,
			uint redMask, uint greenMask, uint blueMask, bool alphaIsPremultiplied, BmpRecording recording,
			uint width, uint height, UIntPtr stride, IntPtr pixels, float horzResolution, float vertResolution, out IntPtr hImage);

		[DllImport("NImages")]
		private static extern int BmpGetDefaultDataSaveMode(IntPtr hImage, out BmpSaveMode value);

		[DllImport("NImages", CharSet = CharSet.Unicode)]
		private static extern int BmpSaveImageToFile(IntPtr hImage, [In]byte[] fileName);

		[DllImport("NImages")]
		private static extern int BmpSaveImageToMemory(IntPtr hImage, out IntPtr buffer, out UIntPtr bufferLength);

		[DllImport("NImages")]
		private static extern int BmpSaveImageToStream(IntPtr hImage, IntPtr hStream);

		[DllImport("NImages")]
		private static extern int BmpSaveImageToHBitmap(IntPtr hImage, out IntPtr handle);

		/// <summary>
		/// Writes pixels into a caller-supplied buffer and returns a palette pointer that
		/// SaveImageToBitmap releases with NCore.Free in its finally block.
		/// </summary>
		[DllImport("NImages")]
		private static extern int BmpSaveImageToData(IntPtr hImage, BmpSaveMode saveMode, IntPtr pixels, UIntPtr pixelsStride,
			BmpRecording recording, out IntPtr palette, out uint paletteLength, out bool paletteHasAlphaChannel);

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
			// The try begins only after the status check, so a failed load throws without freeing
			// anything. Once a handle exists, a failure inside NImage.FromHandle frees it before
			// rethrowing.
			NResult.Check(Bmp.BmpLoadImageFromFile(NCore.GetNativeStringBytes(fileName), out handle));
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
		/// <param name="bufferLength">Length of buffer.</param>
		/// <returns>Image loaded from memory buffer.</returns>
		public static NImage LoadImage(IntPtr buffer, int bufferLength)
		{
			// Rejecting negatives matters because the uint cast below would wrap them, for example
			// -1 into 4294967295.
			if (bufferLength < 0)
			{
				throw new ArgumentOutOfRangeException("bufferLength", "bufferLength is less than zero");
			}
			IntPtr handle;
			NResult.Check(Bmp.BmpLoadImageFromMemory(buffer, new UIntPtr((uint)bufferLength), out handle));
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
			// from its address. The finally unpins it whether loading succeeds or throws. An empty
			// array passes a length of 0.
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
			// The wrapper is disposed when the using block ends, after both the native call and
			// the wrapping of its result.
			using (NStream wrapper = NStream.FromStream(stream, false))
			{
				IntPtr handle;
				NResult.Check(Bmp.BmpLoadImageFromStream(wrapper.Handle, out handle));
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
		/// Load image from Win32 HBITMAP object.
		/// </summary>
		/// <param name="hBitmap">Win32 HBITMAP handle. It can be either a device-independent bitmap (DIB) or a device dependent bitmap.</param>
		public static NImage LoadImageFromHBitmap(IntPtr hBitmap)
		{
			IntPtr handle;
			// The HBITMAP is only read here. Nothing in this method releases it, so the caller
			// keeps ownership.
			NResult.Check(Bmp.BmpLoadImageFromHBitmap(hBitmap, out handle));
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

		public static NImage LoadImageFromBitmap(System.Drawing.Bitmap bitmap)
		{
			if (bitmap == null) throw new ArgumentNullException("bitmap");
			// Math.Max clamps a negative resolution reported by the bitmap to zero before it is
			// passed on.
			return LoadImageFromBitmap(bitmap, Math.Max(0, bitmap.HorizontalResolution), Math.Max(0, bitmap.VerticalResolution));
		}

		/// <summary>
		/// Load image from <see cref="Bitmap"/> object.
		/// </summary>
		/// <param name="bitmap">The image to convert.</param>
		/// <param name="horzResolution">Horizontal resolution of the image in pixels per inch.</param>
		/// <param name="vertResolution">Vertical resolution of the image in pixels per inch.</param>
		/// <returns>Image loaded from <see cref="Bitmap"/> object.</returns>
		public static NImage LoadImageFromBitmap(System.Drawing.Bitmap bitmap, float horzResolution, float vertResolution)
		{
			if (bitmap == null) throw new ArgumentNullException("bitmap");

			PixelFormat nativeFormat;
			int bitsPerPixel;
			uint alphaMask = 0x00000000;
			uint redMask = 0x00000000;
			uint greenMask = 0x00000000;
			uint blueMask = 0x00000000;
			bool alphaIsPremultiplied = false;
			bool paletteHasAlphaChannel = false;
			uint paletteLength = 0;
			// Picks the format the pixels are locked in, plus its depth and masks. Indexed formats
			// leave every mask at zero. For 565, red is 0xF800 (bits 11–15), green 0x07E0 (bits
			// 5–10) and blue 0x001F (bits 0–4). The 48bpp and 64bpp formats are locked as 24bpp
			// and 32bpp, so LockBits converts them down to 8 bits per channel.
			switch (bitmap.PixelFormat)
			{
				case PixelFormat.Format1bppIndexed:
					nativeFormat = PixelFormat.Format1bppIndexed;
					bitsPerPixel = 1;
					break;
				case PixelFormat.Format4bppIndexed:
					nativeFormat = PixelFormat.Format4bppIndexed;
					bitsPerPixel = 4;
					break;
				case PixelFormat.Format8bppIndexed:
					nativeFormat = PixelFormat.Format8bppIndexed;
					bitsPerPixel = 8;
					break;
				case PixelFormat.Format16bppRgb555:
					nativeFormat = PixelFormat.Format16bppRgb555;
					bitsPerPixel = 16;
					redMask = 0x7C00;
					greenMask = 0x03E0;
					blueMask = 0x001F;
					break;
				case PixelFormat.Format16bppRgb565:
					nativeFormat = PixelFormat.Format16bppRgb565;
					bitsPerPixel = 16;
					redMask = 0xF800;
					greenMask = 0x07E0;
					blueMask = 0x001F;
					break;
				case PixelFormat.Format16bppArgb1555:
					nativeFormat = PixelFormat.Format16bppArgb1555;
					bitsPerPixel = 16;
					alphaMask = 0x8000;
					redMask = 0x7C00;
					greenMask = 0x03E0;
					blueMask = 0x001F;
					break;
				case PixelFormat.Format24bppRgb:
				case PixelFormat.Format48bppRgb:
					nativeFormat = PixelFormat.Format24bppRgb;
					bitsPerPixel = 24;
					break;
				case PixelFormat.Format32bppRgb:
					nativeFormat = PixelFormat.Format32bppRgb;
					bitsPerPixel = 32;
					redMask = 0x00FF0000;
					greenMask = 0x0000FF00;
					blueMask = 0x000000FF;
					break;
				case PixelFormat.Format32bppArgb:
				case PixelFormat.Format64bppArgb:
					nativeFormat = PixelFormat.Format32bppArgb;
					bitsPerPixel = 32;
					alphaMask = 0xFF000000;
					redMask = 0x00FF0000;
					greenMask = 0x0000FF00;
					blueMask = 0x000000FF;
					break;
				case PixelFormat.Format32bppPArgb:
				case PixelFormat.Format64bppPArgb:
					nativeFormat = PixelFormat.Format32bppPArgb;
					bitsPerPixel = 32;
					alphaMask = 0xFF000000;
					redMask = 0x00FF0000;
					greenMask = 0x0000FF00;
					blueMask = 0x000000FF;
					alphaIsPremultiplied = true;
					break;
				// Any unlisted format is routed by its flags. An Alpha flag leads to 32bpp ARGB
				// and a PAlpha flag to premultiplied ARGB. Anything else becomes 24bpp RGB. Alpha
				// is tested first, so a format carrying both flags goes the non-premultiplied way.
				default:
					if ((bitmap.PixelFormat & PixelFormat.Alpha) == PixelFormat.Alpha)
					{
						goto case PixelFormat.Format64bppArgb;
					}
					if ((bitmap.PixelFormat & PixelFormat.PAlpha) == PixelFormat.PAlpha)
					{
						goto case PixelFormat.Format64bppPArgb;
					}
					goto case PixelFormat.Format24bppRgb;
			}
			ColorPalette palette = bitmap.Palette;
			Color[] paletteEntries = null;
			// paletteHasAlphaChannel becomes true as soon as any entry's alpha is below 255. With
			// alphas 255, 255, 128 the scan stops at the third entry.
			if (palette != null)
			{
				paletteEntries = palette.Entries;
				paletteLength = (uint)paletteEntries.Length;
				for (uint i = 0; i != paletteLength; i++)
				{
					if (paletteEntries[i].A != 255)
					{
						paletteHasAlphaChannel = true;
						break;
					}
				}
			}
			uint width = (uint)bitmap.Width;
			uint height = (uint)bitmap.Height;
			// Locking in nativeFormat rather than the bitmap's own format makes GDI+ convert the
			// pixels when the two differ.
			BitmapData rasterData = bitmap.LockBits(new Rectangle(0, 0, (int)width, (int)height), ImageLockMode.ReadOnly, nativeFormat);
			int stride = rasterData.Stride;
			BmpRecording recording;
			// A negative stride marks rows stored bottom-up in memory. Native code gets the
			// absolute value plus BottomUp, so a stride of -1200 is sent as 1200.
			if (stride < 0)
			{
				stride = -stride;
				recording = BmpRecording.BottomUp;
			}
			else
			{
				recording = BmpRecording.TopDown;
			}
			IntPtr handle;
			try
			{
				NResult.Check(Bmp.BmpLoadImageFromData(bitsPerPixel, paletteHasAlphaChannel, paletteLength, alphaMask, redMask,
					greenMask, blueMask, alphaIsPremultiplied, recording, width, height, new UIntPtr((uint)stride), rasterData.Scan0,
					horzResolution, vertResolution, out handle));
			}
			finally
			{
				// Unlocking in finally keeps the bitmap from staying locked even when the native
				// call throws. The native call has already returned by the time the bits are
				// unlocked.
				bitmap.UnlockBits(rasterData);
			}
			try
			{
				NImage image = NImage.FromHandle(handle);
				// The palette is written straight into native memory at the created image's
				// palette entries. If the image reports no palette, the pointer used is zero.
				if (palette != null)
				{
					try
					{
						IntPtr pe;
						NImage.ImagePalette nativePalette = image.Palette;
						if (nativePalette == null)
						{
							pe = IntPtr.Zero;
						}
						else
						{
							pe = nativePalette.Entries;
						}
						// The struct chosen, NRgbA or NRgb, follows the same
						// paletteHasAlphaChannel flag given to BmpLoadImageFromData. The pointer
						// advances by that struct's marshalled size for each entry.
						if (paletteHasAlphaChannel)
						{
							IntPtr nativePaletteEntry = pe;
							uint size = (uint)Marshal.SizeOf(typeof(NRgbA));
							for (uint i = 0; i != paletteLength; i++)
							{
								Color paletteEntry = paletteEntries[i];
								NRgbA nativeColor = new NRgbA(paletteEntry.R, paletteEntry.G, paletteEntry.B, paletteEntry.A);
								Marshal.StructureToPtr(nativeColor, nativePaletteEntry, false);
								nativePaletteEntry = (IntPtr)((long)nativePaletteEntry + size);
							}
						}
						else
						{
							IntPtr nativePaletteEntry = pe;
							uint size = (uint)Marshal.SizeOf(typeof(NRgb));
							for (uint i = 0; i != paletteLength; i++)
							{
								Color paletteEntry = paletteEntries[i];
								NRgb nativeColor = new NRgb(paletteEntry.R, paletteEntry.G, paletteEntry.B);
								Marshal.StructureToPtr(nativeColor, nativePaletteEntry, false);
								nativePaletteEntry = (IntPtr)((long)nativePaletteEntry + size);
							}
						}
					}
					catch
					{
						// Disposing the image releases its handle. Zeroing the local makes the
						// outer catch pass IntPtr.Zero to NObject.Free instead of freeing that
						// handle a second time.
						image.Dispose();
						handle = IntPtr.Zero; // freed with the image
						throw;
					}
				}
				return image;
			}
			catch
			{
				NObject.Free(handle);
				throw;
			}
		}

		/// <summary>
		/// Saves image to file.
		/// </summary>
		/// <param name="image">Image to saved.</param>
		/// <param name="fileName">Name of file.</param>
		public static void SaveImage(NImage image, string fileName)
		{
			if (image == null) throw new ArgumentNullException("image");
			// GC.KeepAlive after the native call keeps the image reachable, so it cannot be
			// collected and its handle released while native code is still using it.
			NResult.Check(Bmp.BmpSaveImageToFile(image.Handle, NCore.GetNativeStringBytes(fileName)));
			GC.KeepAlive(image);
		}

		/// <summary>
		/// Saves image to memory buffer.
		/// </summary>
		/// <param name="image">Image to save.</param>
		/// <returns>Memory buffer with image saved in BMP format.</returns>
		public static NBuffer SaveImage(NImage image)
		{
			if (image == null) throw new ArgumentNullException("image");
			IntPtr buffer;
			UIntPtr bufferLength;
			NResult.Check(Bmp.BmpSaveImageToMemory(image.Handle, out buffer, out bufferLength));
			GC.KeepAlive(image);
			// The native buffer and its length are handed to NBuffer.Wrap as returned, without
			// being copied here.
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
				NResult.Check(Bmp.BmpSaveImageToStream(image.Handle, wrapper.Handle));
				GC.KeepAlive(image);
			}
		}

		/// <summary>
		/// Saves image to Win32 HBITMAP object.
		/// </summary>
		/// <param name="image">Image to save.</param>
		/// <returns>Handle to Win32 HBITMAP object.</returns>
		public static IntPtr SaveImageToHBitmap(NImage image)
		{
			if (image == null) throw new ArgumentNullException("image");
			IntPtr handle;
			NResult.Check(Bmp.BmpSaveImageToHBitmap(image.Handle, out handle));
			GC.KeepAlive(image);
			// The new HBITMAP handle goes to the caller. Nothing in this class releases it.
			return handle;
		}

		/// <summary>
		/// Saves image to newly created <see cref="Bitmap"/> object.
		/// </summary>
		/// <param name="image">Image to save.</param>
		/// <returns>Newly created <see cref="Bitmap"/> instance.</returns>
		public static System.Drawing.Bitmap SaveImageToBitmap(NImage image)
		{
			// Lets the native library choose the save mode for the image. A null image throws from
			// GetDefaultBitmapSaveMode.
			return Bmp.SaveImageToBitmap(image, GetDefaultBitmapSaveMode(image));
		}

		#region Internal methods

		internal static BmpSaveMode GetDefaultBitmapSaveMode(NImage image)
		{
			if (image == null) throw new ArgumentNullException("image");
			BmpSaveMode value;
			NResult.Check(Bmp.BmpGetDefaultDataSaveMode(image.Handle, out value));
			GC.KeepAlive(image);
			return value;
		}

		/// <summary>
		/// Saves image to newly created <see cref="Bitmap"/> object.
		/// </summary>
		/// <param name="image">Image to save.</param>
		/// <param name="saveMode">Save mode to use for saving. </param>
		/// <returns>Newly created <see cref="Bitmap"/> instance.</returns>
		internal static System.Drawing.Bitmap SaveImageToBitmap(NImage image, BmpSaveMode saveMode)
		{
			if (image == null) throw new ArgumentNullException("image");
			PixelFormat nativeFormat;
			// The alpha-indexed modes share the plain indexed GDI+ formats, since palette alpha
			// travels in the Color entries. Rgb16bpp equals 555 and Rgb32bpp equals 888. Unknown
			// modes throw before any bitmap is created.
			switch (saveMode)
			{
				case BmpSaveMode.Indexed1bpp:
				case BmpSaveMode.IndexedA1bpp:
					nativeFormat = PixelFormat.Format1bppIndexed;
					break;
				case BmpSaveMode.Indexed4bpp:
				case BmpSaveMode.IndexedA4bpp:
					nativeFormat = PixelFormat.Format4bppIndexed;
					break;
				case BmpSaveMode.Indexed8bpp:
				case BmpSaveMode.IndexedA8bpp:
					nativeFormat = PixelFormat.Format8bppIndexed;
					break;
				case BmpSaveMode.Rgb16bpp:
				case BmpSaveMode.Rgb16bpp555:
					nativeFormat = PixelFormat.Format16bppRgb555;
					break;
				case BmpSaveMode.Rgb16bpp565:
					nativeFormat = PixelFormat.Format16bppRgb565;
					break;
				case BmpSaveMode.Argb16bpp1555:
					nativeFormat = PixelFormat.Format16bppArgb1555;
					break;
				case BmpSaveMode.Rgb24bpp:
					nativeFormat = PixelFormat.Format24bppRgb;
					break;
				case BmpSaveMode.Rgb32bpp:
				case BmpSaveMode.Rgb32bpp888:
					nativeFormat = PixelFormat.Format32bppRgb;
					break;
				case BmpSaveMode.Argb32bpp8888:
					nativeFormat = PixelFormat.Format32bppArgb;
					break;
				case BmpSaveMode.PArgb32bpp8888:
					nativeFormat = PixelFormat.Format32bppPArgb;
					break;
				default:
					throw new ArgumentException("Invalid bitmap save mode specified");
			}
			uint width = image.Width;
			uint height = image.Height;
			// Bitmap and Rectangle take int sizes, so larger values are rejected. Otherwise a
			// width of 0x80000000 would be cast to a negative int.
			if (width > 0x7FFFFFFF || height > 0x7FFFFFFF)
			{
				throw new NotSupportedException("Saving image with dimensions greater than maximal 32-bit integer value to bitmap is not supported");
			}
			Bitmap bitmap = new Bitmap((int)width, (int)height, nativeFormat);
			// Resolution is set only when both values are nonzero. Otherwise the new bitmap keeps
			// its default.
			if (image.HorzResolution != 0 && image.VertResolution != 0)
			{
				bitmap.SetResolution(image.HorzResolution, image.VertResolution);
			}
			// The bits are locked write-only in the same format the bitmap was created with, so
			// native code writes pixels directly into the bitmap's memory.
			BitmapData rasterData = bitmap.LockBits(new Rectangle(0, 0, (int)width, (int)height), ImageLockMode.WriteOnly, nativeFormat);
			int stride = rasterData.Stride;
			BmpRecording recording;
			if (stride < 0)
			{
				stride = -stride;
				recording = BmpRecording.BottomUp;
			}
			else
			{
				recording = BmpRecording.TopDown;
			}
			// Starts at zero so that the finally block's NCore.Free always receives a defined
			// value.
			IntPtr paletteEntriesPtr = IntPtr.Zero;
			uint paletteEntriesLength;
			bool paletteEntriesHasAlphaChannel;
			try
			{
				try
				{
					NResult.Check(Bmp.BmpSaveImageToData(image.Handle, saveMode, rasterData.Scan0,
						new UIntPtr((uint)stride), recording, out paletteEntriesPtr, out paletteEntriesLength,
						out paletteEntriesHasAlphaChannel));
					GC.KeepAlive(image);
				}
				finally
				{
					bitmap.UnlockBits(rasterData);
				}
				// A palette is copied only when native code returned one, as it does for the
				// indexed modes.
				if (paletteEntriesPtr != IntPtr.Zero)
				{
					ColorPalette palette = bitmap.Palette;
					Color[] paletteEntries = palette.Entries;
					if (paletteEntriesHasAlphaChannel)
					{
						Type structType = typeof(NRgbA);
						IntPtr nativePaletteEntryPtr = paletteEntriesPtr;
						uint incrementor = (uint)Marshal.SizeOf(typeof(NRgbA));
						// Writes paletteEntriesLength colours into the GDI+ array. An index past
						// its end throws, and the catch then disposes the bitmap.
						for (uint i = 0; i != paletteEntriesLength; i++)
						{
							NRgbA nativePaletteEntry = (NRgbA)Marshal.PtrToStructure(nativePaletteEntryPtr, structType);
							paletteEntries[i] = Color.FromArgb(nativePaletteEntry.Alpha, nativePaletteEntry.Red,
								nativePaletteEntry.Green, nativePaletteEntry.Blue);
							nativePaletteEntryPtr = (IntPtr)((long)nativePaletteEntryPtr + incrementor);
						}
					}
					else
					{
						Type structType = typeof(NRgb);
						IntPtr nativePaletteEntryPtr = paletteEntriesPtr;
						uint incrementor = (uint)Marshal.SizeOf(typeof(NRgb));
						for (uint i = 0; i != paletteEntriesLength; i++)
						{
							NRgb nativePaletteEntry = (NRgb)Marshal.PtrToStructure(nativePaletteEntryPtr, structType);
							paletteEntries[i] = Color.FromArgb(nativePaletteEntry.Red, nativePaletteEntry.Green,
								nativePaletteEntry.Blue);
							nativePaletteEntryPtr = (IntPtr)((long)nativePaletteEntryPtr + incrementor);
						}
					}
					// Bitmap.Palette returns a copy in GDI+, so the edited palette has to be
					// assigned back for the changes to reach the bitmap.
					bitmap.Palette = palette;
				}
				return bitmap;
			}
			catch
			{
				// Disposing on any failure means the caller never receives a half-built bitmap.
				// The finally below frees the native palette on both success and failure.
				bitmap.Dispose();
				throw;
			}
			finally
			{
				NCore.Free(paletteEntriesPtr);
			}
		}

		#endregion

		#endregion
	}
}
