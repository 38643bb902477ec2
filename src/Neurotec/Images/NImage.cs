/*
 * Wraps a native image object from the NImages library as a managed NImage, with factories,
 * transforms, file loading and saving, and read-only properties. Almost every operation has the
 * same shape: call the native function through P/Invoke, pass its result code to NResult.Check,
 * keep the managed objects reachable across the call with GC.KeepAlive, and turn any returned
 * handle into a managed object through FromHandle, freeing the handle if that wrapping throws.
 * FromHandle picks the most specific subclass by testing the native type, so factories may return
 * NMonochromeImage, NGrayscaleImage or NRgbImage. Wrappers over managed arrays keep the array
 * pinned by a GCHandle that is stored in the image and freed in Dispose. Wrappers over another
 * image keep a reference to that source image.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.IO;
using Neurotec;
using System.Reflection;

#pragma warning disable 1591 // Missing XML comment for publicly visible type or member

namespace Neurotec.Images
{
	/// <summary>
	/// Derives from NObject, which holds the native handle exposed as Handle. ICloneable is met by
	/// Clone, which asks the native side for a copy.
	/// </summary>
	public class NImage : NObject, ICloneable
	{
		#region Public constant fields

		/// <summary>
		/// Native type descriptor for plain images. FromHandle falls back to it for handles that
		/// match none of the monochrome, grayscale or RGB subtypes.
		/// </summary>
		public static readonly NNativeType NativeType = new NNativeType(NImageTypeOf());

		#endregion

		#region Private fields

		/// <summary>
		/// Source image of a part wrapper made by GetWrapper(srcImage, ...). Holding this reference
		/// keeps that image reachable for as long as this one is. Dispose drops it.
		/// </summary>
		private NImage wrappedImage;
		/// <summary>
		/// Boxed GCHandle that pins the managed byte array behind a GetWrapper image, or null.
		/// Dispose unboxes and frees it, so it must only ever hold a GCHandle.
		/// </summary>
		private object wrappedPixels;

		/// <summary>
		/// Set by the constructor only when the pixel format is indexed, and null otherwise.
		/// </summary>
		private ImagePalette palette;

		#endregion

		#region External functions

		/// <summary>
		/// Every entry point below returns an int result code that callers pass to NResult.Check.
		/// Created or queried values come back through out parameters.
		/// </summary>
		[DllImport("NImages", EntryPoint = "NImageTypeOf")]
		private static extern IntPtr NImageTypeOf();

		[DllImport("NImages", EntryPoint = "NImageCopy")]
		private static extern int NImageCopy(IntPtr hSrcImage, uint left, uint top, uint width, uint height, IntPtr hDstImage, uint dstLeft, uint dstTop);

		[DllImport("NImages", EntryPoint = "NImageCreateWrapper")]
		private static extern int NImageCreateWrapper(NPixelFormat pixelFormat, uint width, uint height, UIntPtr stride, float horzResolution, float vertResolution, IntPtr pixels, bool ownsPixels, out IntPtr hImage);

		[DllImport("NImages", EntryPoint = "NImageCreateWrapperForPart")]
		private static extern int NImageCreateWrapperForPart(NPixelFormat pixelFormat, uint width, uint height, UIntPtr stride, float horzResolution, float vertResolution, IntPtr pixels, uint left, uint top, out IntPtr hImage);

		[DllImport("NImages", EntryPoint = "NImageCreateWrapperForImagePart")]
		private static extern int NImageCreateWrapperForImagePart(IntPtr hSrcImage, uint left, uint top, uint width, uint height, out IntPtr hImage);

		[DllImport("NImages", EntryPoint = "NImageCreateWrapperForImagePartEx")]
		private static extern int NImageCreateWrapperForImagePartEx(IntPtr hSrcImage, uint left, uint top, uint width, uint height, float horzResolution, float vertResolution, out IntPtr hImage);

		[DllImport("NImages", EntryPoint = "NImageCreate")]
		private static extern int NImageCreate(NPixelFormat pixelFormat, uint width, uint height, UIntPtr stride, float horzResolution, float vertResolution, out IntPtr hImage);

		[DllImport("NImages", EntryPoint = "NImageCreateFromData")]
		private static extern int NImageCreateFromData(NPixelFormat pixelFormat, uint width, uint height, UIntPtr stride, float horzResolution, float vertResolution, UIntPtr srcStride, IntPtr srcPixels, out IntPtr hImage);

		[DllImport("NImages", EntryPoint = "NImageCreateFromDataPart")]
		private static extern int NImageCreateFromDataPart(NPixelFormat pixelFormat, uint width, uint height, UIntPtr stride, float horzResolution, float vertResolution, UIntPtr srcStride, IntPtr srcPixels, uint left, uint top, out IntPtr hImage);

		[DllImport("NImages", EntryPoint = "NImageCreateFromImage")]
		private static extern int NImageCreateFromImage(NPixelFormat pixelFormat, UIntPtr stride, IntPtr hSrcImage, out IntPtr hImage);

		[DllImport("NImages", EntryPoint = "NImageCreateFromImageEx")]
		private static extern int NImageCreateFromImageEx(NPixelFormat pixelFormat, UIntPtr stride, float horzResolution, float vertResolution, IntPtr hSrcImage, out IntPtr hImage);

		[DllImport("NImages", EntryPoint = "NImageCreateFromImagePart")]
		private static extern int NImageCreateFromImagePart(NPixelFormat pixelFormat, UIntPtr stride, IntPtr hSrcImage, uint left, uint top, uint width, uint height, out IntPtr hImage);

		[DllImport("NImages", EntryPoint = "NImageCreateFromImagePartEx")]
		private static extern int NImageCreateFromImagePartEx(NPixelFormat pixelFormat, UIntPtr stride, float horzResolution, float vertResolution, IntPtr hSrcImage, uint left, uint top, uint width, uint height, out IntPtr hImage);

		/// <summary>
		/// The file name is passed as bytes from NCore.GetNativeStringBytes. CharSet affects only
		/// string marshaling, so it does not change how this byte[] argument is passed.
		/// </summary>
		[DllImport("NImages", EntryPoint = "NImageCreateFromFile", CharSet = CharSet.Unicode)]
		private static extern int NImageCreateFromFile([In] byte[] fileName, IntPtr hImageFormat, out IntPtr hImage);

		[DllImport("NImages", EntryPoint = "NImageClone")]
		private static extern int NImageClone(IntPtr hImage, out IntPtr hClonedImage);

		[DllImport("NImages", EntryPoint = "NImageSaveToFile", CharSet = CharSet.Unicode)]
		private static extern int NImageSaveToFile(IntPtr hImage, [In] byte[] fileName, IntPtr hImageFormat);

		[DllImport("NImages", EntryPoint = "NImageFlipHorizontally")]
		private static extern int NImageFlipHorizontally(IntPtr hImage);

		[DllImport("NImages", EntryPoint = "NImageFlipVertically")]
		private static extern int NImageFlipVertically(IntPtr hImage);

		[DllImport("NImages", EntryPoint = "NImageFlipDiagonally")]
		private static extern int NImageFlipDiagonally(IntPtr hImage);

		[DllImport("NImages", EntryPoint = "NImageRotateFlip")]
		private static extern int NImageRotateFlip(IntPtr hImage, NImageRotateFlipType rotateFlipType, out IntPtr hResultImage);

		[DllImport("NImages", EntryPoint = "NImageCrop")]
		private static extern int NImageCrop(IntPtr hImage, uint left, uint top, uint width, uint height, out IntPtr hResultImage);

		[DllImport("NImages", EntryPoint = "NImageGetPixelFormat")]
		private static extern int NImageGetPixelFormat(IntPtr hImage, out NPixelFormat value);

		[DllImport("NImages", EntryPoint = "NImageGetWidth")]
		private static extern int NImageGetWidth(IntPtr hImage, out uint value);

		[DllImport("NImages", EntryPoint = "NImageGetHeight")]
		private static extern int NImageGetHeight(IntPtr hImage, out uint value);

		/// <summary>
		/// Stride and size come back as UIntPtr, so their width follows the process bitness. The
		/// properties below expose both 32-bit and 64-bit views of them.
		/// </summary>
		[DllImport("NImages", EntryPoint = "NImageGetStride")]
		private static extern int NImageGetStride(IntPtr hImage, out UIntPtr value);

		[DllImport("NImages", EntryPoint = "NImageGetSize")]
		private static extern int NImageGetSize(IntPtr hImage, out UIntPtr value);

		[DllImport("NImages", EntryPoint = "NImageGetHorzResolution")]
		private static extern int NImageGetHorzResolution(IntPtr hImage, out float value);

		[DllImport("NImages", EntryPoint = "NImageGetVertResolution")]
		private static extern int NImageGetVertResolution(IntPtr hImage, out float value);

		[DllImport("NImages", EntryPoint = "NImageGetPixels")]
		private static extern int NImageGetPixels(IntPtr hImage, out IntPtr value);

		#endregion

		#region Private constructors

		/// <summary>
		/// The base constructor runs first, so Handle is valid when PixelFormat is read from the
		/// native object to decide whether to build a palette. claimHandle is forwarded unchanged
		/// to NObject.
		/// </summary>
		internal NImage(IntPtr handle, NNativeType requiredType, bool claimHandle, NImage wrappedImage, object wrappedPixels)
			: base(handle, requiredType, claimHandle)
		{
			this.wrappedImage = wrappedImage;
			this.wrappedPixels = wrappedPixels;
			this.palette = PixelFormat.IsIndexed ? new ImagePalette(this) : null;
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Releases the managed links before the base class handles the native handle. This runs
		/// whether disposing is true or false.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			this.wrappedImage = null;

			// The field is nulled after freeing, so a second Dispose skips this block and does not
			// free the same GCHandle twice.
			if (wrappedPixels != null)
			{
				((GCHandle)wrappedPixels).Free();
				this.wrappedPixels = null;
			}

			this.palette = null;

			base.Dispose(disposing);
		}

		#endregion

		#region Public static methods

		/// <summary>
		/// The result takes ownership of the handle. The factories use this overload when they need
		/// to attach a source image or a pinned array.
		/// </summary>
		internal static NImage FromHandle(IntPtr handle, NImage wrappedImage, object wrappedPixels)
		{
			return FromHandle(handle, true, wrappedImage, wrappedPixels);
		}

		/// <summary>
		/// Builds each object with claimHandle false and claims the handle afterwards only when
		/// ownsHandle is true. A caller passing false therefore keeps the duty of freeing the
		/// handle.
		/// </summary>
		internal static NImage FromHandle(IntPtr handle, bool ownsHandle, NImage wrappedImage, object wrappedPixels)
		{
			NImage result;
			// Tests the native type in a fixed order: monochrome, then grayscale, then RGB, then
			// plain NImage. The first match wins.
			if (NMonochromeImage.NativeType.IsInstanceOfType(handle))
			{
				result = new NMonochromeImage(handle, false, wrappedImage, wrappedPixels);
			}
			else if (NGrayscaleImage.NativeType.IsInstanceOfType(handle))
			{
				result = new NGrayscaleImage(handle, false, wrappedImage, wrappedPixels);
			}
			else if (NRgbImage.NativeType.IsInstanceOfType(handle))
			{
				result = new NRgbImage(handle, false, wrappedImage, wrappedPixels);
			}
			else
			{
				result = new NImage(handle, NativeType, false, wrappedImage, wrappedPixels);
			}
			if (ownsHandle)
			{
				result.ClaimHandle();
			}
			return result;
		}

		/// <summary>
		/// Public entry point. The result owns the caller's handle, and no array or source image is
		/// tracked.
		/// </summary>
		public static new NImage FromHandle(IntPtr handle)
		{
			return FromHandle(handle, true);
		}

		public static new NImage FromHandle(IntPtr handle, bool ownsHandle)
		{
			return FromHandle(handle, ownsHandle, null, null);
		}

		/// <summary>
		/// Region values are not checked on the managed side. Only null images are rejected before
		/// the native call.
		/// </summary>
		public static void Copy(NImage srcImage, uint left, uint top, uint width, uint height, NImage dstImage, uint dstLeft, uint dstTop)
		{
			if (srcImage == null)
				throw new ArgumentNullException("srcImage");
			if (dstImage == null)
				throw new ArgumentNullException("dstImage");
			NResult.Check(NImageCopy(srcImage.Handle, left, top, width, height, dstImage.Handle, dstLeft, dstTop));
			// Both handles were read before the call. These KeepAlive calls keep either image from
			// being finalized, and its handle released, while the native copy is still running.
			GC.KeepAlive(srcImage);
			GC.KeepAlive(dstImage);
		}

		#region GetWrapper

		/// <summary>
		/// Wraps the whole array: index 0 and a count equal to its length. A null array gives count
		/// 0 here and is then rejected by the overload below.
		/// </summary>
		public static NImage GetWrapper(NPixelFormat pixelFormat, uint width, uint height, int stride, float horzResolution, float vertResolution, byte[] srcPixels)
		{
			return GetWrapper(pixelFormat, width, height, stride, horzResolution, vertResolution, srcPixels, 0, (srcPixels == null) ? 0 : srcPixels.Length);
		}

		/// <summary>
		/// Checks before pinning: stride, index and count must be non-negative, the slice must fit
		/// in the array, and the slice must be exactly height rows of stride bytes. Because height
		/// * stride mixes uint and int, it is computed as long. Example: height 4 and stride 12
		/// need pixelsCount 48, and with pixelsIndex 16 the array must hold at least 64 bytes.
		/// </summary>
		public static NImage GetWrapper(NPixelFormat pixelFormat, uint width, uint height, int stride, float horzResolution, float vertResolution, byte[] pixels, int pixelsIndex, int pixelsCount)
		{
			if (pixels == null)
				throw new ArgumentNullException("pixels");
			if (stride < 0)
				throw new ArgumentOutOfRangeException("stride", "stride is less than zero");
			if (pixelsIndex < 0)
				throw new ArgumentOutOfRangeException("pixelsIndex", "pixelsIndex is less than zero");
			if (pixelsCount < 0)
				throw new ArgumentOutOfRangeException("pixelsCount", "pixelsCount is less than zero");
			if (pixelsIndex + pixelsCount > pixels.Length)
				throw new ArgumentException("pixelsIndex plus pixelsCount is greater than pixels length");
			if (height * stride != pixelsCount)
				throw new ArgumentException("height multiplied by stride is not equal to pixelsCount");

			// Pins the array so its address stays fixed. On success the pin is handed to the new
			// image as wrappedPixels and lasts until that image is disposed.
			var pixelsHandle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
			try
			{
				IntPtr handle;
				// The native wrapper gets the pinned address offset by pixelsIndex. For example,
				// index 16 points 16 bytes into the array. ownsPixels is false, which leaves the
				// array's lifetime to the pin.
				NResult.Check(NImageCreateWrapper(pixelFormat, width, height, (UIntPtr)(uint)stride, horzResolution, vertResolution, new IntPtr((long)pixelsHandle.AddrOfPinnedObject() + pixelsIndex), false, out handle));
				try
				{
					return NImage.FromHandle(handle, null, pixelsHandle);
				}
				catch
				{
					// If wrapping fails, the native image is freed here. The rethrow then reaches
					// the outer catch, which also releases the pin, so neither resource is left
					// behind on a failure.
					NObject.Free(handle);
					throw;
				}
			}
			catch
			{
				// Reached only on failure. On success the pin must stay alive for the image, so
				// this is a catch and not a finally.
				pixelsHandle.Free();
				throw;
			}
		}

		/// <summary>
		/// Same as the whole-array form, but selects a part starting at left and top through the
		/// native part wrapper.
		/// </summary>
		public static NImage GetWrapper(NPixelFormat pixelFormat, uint width, uint height, int stride, float horzResolution, float vertResolution, byte[] srcPixels, uint left, uint top)
		{
			return GetWrapper(pixelFormat, width, height, stride, horzResolution, vertResolution, srcPixels, 0, (srcPixels == null) ? 0 : srcPixels.Length, left, top);
		}

		/// <summary>
		/// Uses the same checks and the same pin handling as the whole-array overload. Only the
		/// native call differs, adding left and top.
		/// </summary>
		public static NImage GetWrapper(NPixelFormat pixelFormat, uint width, uint height, int stride, float horzResolution, float vertResolution, byte[] pixels, int pixelsIndex, int pixelsCount, uint left, uint top)
		{
			if (pixels == null)
				throw new ArgumentNullException("pixels");
			if (stride < 0)
				throw new ArgumentOutOfRangeException("stride", "stride is less than zero");
			if (pixelsIndex < 0)
				throw new ArgumentOutOfRangeException("pixelsIndex", "pixelsIndex is less than zero");
			if (pixelsCount < 0)
				throw new ArgumentOutOfRangeException("pixelsCount", "pixelsCount is less than zero");
			if (pixelsIndex + pixelsCount > pixels.Length)
				throw new ArgumentException("pixelsIndex plus pixelsCount is greater than pixels length");
			if (height * stride != pixelsCount)
				throw new ArgumentException("height multiplied by stride is not equal to pixelsCount");

			var pixelsHandle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
			try
			{
				IntPtr handle;
				NResult.Check(NImageCreateWrapperForPart(pixelFormat, width, height, (UIntPtr)(uint)stride, horzResolution, vertResolution, new IntPtr((long)pixelsHandle.AddrOfPinnedObject() + pixelsIndex), left, top, out handle));
				try
				{
					return NImage.FromHandle(handle, null, pixelsHandle);
				}
				catch
				{
					NObject.Free(handle);
					throw;
				}
			}
			catch
			{
				pixelsHandle.Free();
				throw;
			}
		}

		/// <summary>
		/// Wraps unmanaged memory. Nothing is pinned or tracked on the managed side. What happens
		/// to that memory is left to ownsPixels and the native wrapper.
		/// </summary>
		public static NImage GetWrapper(NPixelFormat pixelFormat, uint width, uint height, uint stride, float horzResolution, float vertResolution, IntPtr pixels, bool ownsPixels)
		{
			IntPtr handle;
			NResult.Check(NImageCreateWrapper(pixelFormat, width, height, (UIntPtr)stride, horzResolution, vertResolution, pixels, ownsPixels, out handle));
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
		/// Identical to the uint overload except for the 64-bit stride. Both overloads convert the
		/// stride to UIntPtr for the native call.
		/// </summary>
		public static NImage GetWrapper(NPixelFormat pixelFormat, uint width, uint height, ulong stride, float horzResolution, float vertResolution, IntPtr pixels, bool ownsPixels)
		{
			IntPtr handle;
			NResult.Check(NImageCreateWrapper(pixelFormat, width, height, (UIntPtr)stride, horzResolution, vertResolution, pixels, ownsPixels, out handle));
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
		/// Part wrapper over unmanaged memory. Like the overloads above, the returned image tracks
		/// no pin.
		/// </summary>
		public static NImage GetWrapper(NPixelFormat pixelFormat, uint width, uint height, uint stride, float horzResolution, float vertResolution, IntPtr pixels, uint left, uint top)
		{
			IntPtr handle;
			NResult.Check(NImageCreateWrapperForPart(pixelFormat, width, height, (UIntPtr)stride, horzResolution, vertResolution, pixels, left, top, out handle));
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

		public static NImage GetWrapper(NPixelFormat pixelFormat, uint width, uint height, ulong stride, float horzResolution, float vertResolution, IntPtr pixels, uint left, uint top)
		{
			IntPtr handle;
			NResult.Check(NImageCreateWrapperForPart(pixelFormat, width, height, (UIntPtr)stride, horzResolution, vertResolution, pixels, left, top, out handle));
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
		/// KeepAlive comes right after the native call that reads the source handle. The source
		/// image is then stored as wrappedImage, so it stays reachable while the part wrapper
		/// exists.
		/// </summary>
		public static NImage GetWrapper(NImage srcImage, uint left, uint top, uint width, uint height)
		{
			if (srcImage == null)
				throw new ArgumentNullException("srcImage");
			IntPtr handle;
			NResult.Check(NImageCreateWrapperForImagePart(srcImage.Handle, left, top, width, height, out handle));
			GC.KeepAlive(srcImage);
			try
			{
				return NImage.FromHandle(handle, srcImage, null);
			}
			catch
			{
				NObject.Free(handle);
				throw;
			}
		}

		/// <summary>
		/// Same as the previous overload, but passes explicit resolutions to the Ex entry point.
		/// </summary>
		public static NImage GetWrapper(NImage srcImage, uint left, uint top, uint width, uint height, float horzResolution, float vertResolution)
		{
			if (srcImage == null)
				throw new ArgumentNullException("srcImage");
			IntPtr handle;
			NResult.Check(NImageCreateWrapperForImagePartEx(srcImage.Handle, left, top, width, height, horzResolution, vertResolution, out handle));
			GC.KeepAlive(srcImage);
			try
			{
				return NImage.FromHandle(handle, srcImage, null);
			}
			catch
			{
				NObject.Free(handle);
				throw;
			}
		}

		#endregion

		#region Create

		/// <summary>
		/// Allocates a new native image. The uint and ulong stride overloads differ only in the
		/// stride type.
		/// </summary>
		public static NImage Create(NPixelFormat pixelFormat, uint width, uint height, uint stride, float horzResolution, float vertResolution)
		{
			IntPtr handle;
			NResult.Check(NImageCreate(pixelFormat, width, height, (UIntPtr)stride, horzResolution, vertResolution, out handle));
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

		public static NImage Create(NPixelFormat pixelFormat, uint width, uint height, ulong stride, float horzResolution, float vertResolution)
		{
			IntPtr handle;
			NResult.Check(NImageCreate(pixelFormat, width, height, (UIntPtr)stride, horzResolution, vertResolution, out handle));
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

		#endregion

		#region FromData

		/// <summary>
		/// Copies from the whole array: index 0 and a count equal to its length. A null array is
		/// rejected by the next overload.
		/// </summary>
		public static NImage FromData(NPixelFormat pixelFormat, uint width, uint height, uint stride, float horzResolution, float vertResolution, int srcStride, byte[] srcPixels)
		{
			return FromData(pixelFormat, width, height, stride, horzResolution, vertResolution, srcStride, srcPixels, 0, (srcPixels == null) ? 0 : srcPixels.Length);
		}

		/// <summary>
		/// Same validation as GetWrapper, but applied to srcStride. srcStride describes the source
		/// rows, while stride is the layout of the new image. Example: height 3 and srcStride 10
		/// require srcPixelsCount 30.
		/// </summary>
		public static NImage FromData(NPixelFormat pixelFormat, uint width, uint height, uint stride, float horzResolution, float vertResolution, int srcStride, byte[] srcPixels, int srcPixelsIndex, int srcPixelsCount)
		{
			if (srcPixels == null)
				throw new ArgumentNullException("srcPixels");
			if (srcStride < 0)
				throw new ArgumentOutOfRangeException("srcStride", "srcStride is less than zero");
			if (srcPixelsIndex < 0)
				throw new ArgumentOutOfRangeException("srcPixelsIndex", "srcPixelsIndex is less than zero");
			if (srcPixelsCount < 0)
				throw new ArgumentOutOfRangeException("srcPixelsCount", "srcPixelsCount is less than zero");
			if (srcPixelsIndex + srcPixelsCount > srcPixels.Length)
				throw new ArgumentException("srcPixelsIndex plus srcPixelsCount is greater than srcPixels length");
			if (height * srcStride != srcPixelsCount)
				throw new ArgumentException("height multiplied by srcStride is not equal to srcPixelCount");

			// The array is pinned only for the duration of the call. The finally releases the pin
			// whether the call succeeds or throws, and the returned image carries no
			// wrappedPixels.
			var srcPixelsHandle = GCHandle.Alloc(srcPixels, GCHandleType.Pinned);
			try
			{
				// Forwards to the IntPtr overload with the address offset by srcPixelsIndex.
				// ToInt64 keeps the offset arithmetic 64-bit.
				return FromData(pixelFormat, width, height, stride, horzResolution, vertResolution, (uint)srcStride, new IntPtr(srcPixelsHandle.AddrOfPinnedObject().ToInt64() + srcPixelsIndex));
			}
			finally
			{
				srcPixelsHandle.Free();
			}
		}

		public static NImage FromData(NPixelFormat pixelFormat, uint width, uint height, uint stride, float horzResolution, float vertResolution, int srcStride, byte[] srcPixels, uint left, uint top)
		{
			return FromData(pixelFormat, width, height, stride, horzResolution, vertResolution, srcStride, srcPixels, 0, (srcPixels == null) ? 0 : srcPixels.Length, left, top);
		}

		/// <summary>
		/// Part variant with the same checks and pin scope. It forwards left and top to the IntPtr
		/// part overload.
		/// </summary>
		public static NImage FromData(NPixelFormat pixelFormat, uint width, uint height, uint stride, float horzResolution, float vertResolution, int srcStride, byte[] srcPixels, int srcPixelsIndex, int srcPixelsCount, uint left, uint top)
		{
			if (srcPixels == null)
				throw new ArgumentNullException("srcPixels");
			if (srcStride < 0)
				throw new ArgumentOutOfRangeException("srcStride", "srcStride is less than zero");
			if (srcPixelsIndex < 0)
				throw new ArgumentOutOfRangeException("srcPixelsIndex", "srcPixelsIndex is less than zero");
			if (srcPixelsCount < 0)
				throw new ArgumentOutOfRangeException("srcPixelsCount", "srcPixelsCount is less than zero");
			if (srcPixelsIndex + srcPixelsCount > srcPixels.Length)
				throw new ArgumentException("srcPixelsIndex plus srcPixelsCount is greater than srcPixels length");
			if (height * srcStride != srcPixelsCount)
				throw new ArgumentException("height multiplied by srcStride is not equal to srcPixelCount");

			var srcPixelsHandle = GCHandle.Alloc(srcPixels, GCHandleType.Pinned);
			try
			{
				return FromData(pixelFormat, width, height, stride, horzResolution, vertResolution, (uint)srcStride, new IntPtr(srcPixelsHandle.AddrOfPinnedObject().ToInt64() + srcPixelsIndex), left, top);
			}
			finally
			{
				srcPixelsHandle.Free();
			}
		}

		/// <summary>
		/// Creates a new image from raw source memory. No pin and no source reference is attached
		/// to the result.
		/// </summary>
		public static NImage FromData(NPixelFormat pixelFormat, uint width, uint height, uint stride, float horzResolution, float vertResolution, uint srcStride, IntPtr srcPixels)
		{
			IntPtr handle;
			NResult.Check(NImageCreateFromData(pixelFormat, width, height, (UIntPtr)stride, horzResolution, vertResolution, (UIntPtr)srcStride, srcPixels, out handle));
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

		public static NImage FromData(NPixelFormat pixelFormat, uint width, uint height, ulong stride, float horzResolution, float vertResolution, ulong srcStride, IntPtr srcPixels)
		{
			IntPtr handle;
			NResult.Check(NImageCreateFromData(pixelFormat, width, height, (UIntPtr)stride, horzResolution, vertResolution, (UIntPtr)srcStride, srcPixels, out handle));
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
		/// Part variant: passes left and top to NImageCreateFromDataPart.
		/// </summary>
		public static NImage FromData(NPixelFormat pixelFormat, uint width, uint height, uint stride, float horzResolution, float vertResolution, uint srcStride, IntPtr srcPixels, uint left, uint top)
		{
			IntPtr handle;
			NResult.Check(NImageCreateFromDataPart(pixelFormat, width, height, (UIntPtr)stride, horzResolution, vertResolution, (UIntPtr)srcStride, srcPixels, left, top, out handle));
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

		public static NImage FromData(NPixelFormat pixelFormat, uint width, uint height, ulong stride, float horzResolution, float vertResolution, ulong srcStride, IntPtr srcPixels, uint left, uint top)
		{
			IntPtr handle;
			NResult.Check(NImageCreateFromDataPart(pixelFormat, width, height, (UIntPtr)stride, horzResolution, vertResolution, (UIntPtr)srcStride, srcPixels, left, top, out handle));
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

		#endregion

		#region FromImage

		/// <summary>
		/// Builds a new image from srcImage with the given pixel format and stride. Unlike
		/// GetWrapper, it keeps no reference to srcImage after the call.
		/// </summary>
		public static NImage FromImage(NPixelFormat pixelFormat, uint stride, NImage srcImage)
		{
			if (srcImage == null)
				throw new ArgumentNullException("srcImage");
			IntPtr handle;
			NResult.Check(NImageCreateFromImage(pixelFormat, (UIntPtr)stride, srcImage.Handle, out handle));
			GC.KeepAlive(srcImage);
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

		public static NImage FromImage(NPixelFormat pixelFormat, ulong stride, NImage srcImage)
		{
			if (srcImage == null)
				throw new ArgumentNullException("srcImage");
			IntPtr handle;
			NResult.Check(NImageCreateFromImage(pixelFormat, (UIntPtr)stride, srcImage.Handle, out handle));
			GC.KeepAlive(srcImage);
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
		/// The Ex overloads also pass explicit resolutions for the new image.
		/// </summary>
		public static NImage FromImage(NPixelFormat pixelFormat, uint stride, float horzResolution, float vertResolution, NImage srcImage)
		{
			if (srcImage == null)
				throw new ArgumentNullException("srcImage");
			IntPtr handle;
			NResult.Check(NImageCreateFromImageEx(pixelFormat, (UIntPtr)stride, horzResolution, vertResolution, srcImage.Handle, out handle));
			GC.KeepAlive(srcImage);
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

		public static NImage FromImage(NPixelFormat pixelFormat, ulong stride, float horzResolution, float vertResolution, NImage srcImage)
		{
			if (srcImage == null)
				throw new ArgumentNullException("srcImage");
			IntPtr handle;
			NResult.Check(NImageCreateFromImageEx(pixelFormat, (UIntPtr)stride, horzResolution, vertResolution, srcImage.Handle, out handle));
			GC.KeepAlive(srcImage);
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
		/// The part overloads take the region at left, top with the given width and height from
		/// srcImage.
		/// </summary>
		public static NImage FromImage(NPixelFormat pixelFormat, uint stride, NImage srcImage, uint left, uint top, uint width, uint height)
		{
			if (srcImage == null)
				throw new ArgumentNullException("srcImage");
			IntPtr handle;
			NResult.Check(NImageCreateFromImagePart(pixelFormat, (UIntPtr)stride, srcImage.Handle, left, top, width, height, out handle));
			GC.KeepAlive(srcImage);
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

		public static NImage FromImage(NPixelFormat pixelFormat, ulong stride, NImage srcImage, uint left, uint top, uint width, uint height)
		{
			if (srcImage == null)
				throw new ArgumentNullException("srcImage");
			IntPtr handle;
			NResult.Check(NImageCreateFromImagePart(pixelFormat, (UIntPtr)stride, srcImage.Handle, left, top, width, height, out handle));
			GC.KeepAlive(srcImage);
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

		public static NImage FromImage(NPixelFormat pixelFormat, uint stride, float horzResolution, float vertResolution, NImage srcImage, uint left, uint top, uint width, uint height)
		{
			if (srcImage == null)
				throw new ArgumentNullException("srcImage");
			IntPtr handle;
			NResult.Check(NImageCreateFromImagePartEx(pixelFormat, (UIntPtr)stride, horzResolution, vertResolution, srcImage.Handle, left, top, width, height, out handle));
			GC.KeepAlive(srcImage);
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

		public static NImage FromImage(NPixelFormat pixelFormat, ulong stride, float horzResolution, float vertResolution, NImage srcImage, uint left, uint top, uint width, uint height)
		{
			if (srcImage == null)
				throw new ArgumentNullException("srcImage");
			IntPtr handle;
			NResult.Check(NImageCreateFromImagePartEx(pixelFormat, (UIntPtr)stride, horzResolution, vertResolution, srcImage.Handle, left, top, width, height, out handle));
			GC.KeepAlive(srcImage);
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

		#endregion

		#region FromFile

		/// <summary>
		/// Passes a null format so the next overload chooses one from the file name.
		/// </summary>
		public static NImage FromFile(string fileName)
		{
			return FromFile(fileName, null);
		}

		/// <summary>
		/// When no format is given, one is selected for reading. A .NET-based format loads the file
		/// itself and the native call is skipped.
		/// </summary>
		public static NImage FromFile(string fileName, NImageFormat imageFormat)
		{
			NImageFormat format = imageFormat ?? NImageFormat.Select(fileName, FileAccess.Read);
			if (format != null && (format is NDotNetImageFormat))
			{
				return format.LoadImage(fileName);
			}

			IntPtr handle;
			// The native loader gets the caller's imageFormat handle, or IntPtr.Zero when the
			// caller passed null, even if Select found a format.
			NResult.Check(NImageCreateFromFile(NCore.GetNativeStringBytes(fileName), imageFormat == null ? IntPtr.Zero : imageFormat.Handle, out handle));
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

		#endregion

		#region FromHBitmap

		/// <summary>
		/// The GDI handle conversion is done entirely by Bmp. No checks are added here.
		/// </summary>
		public static NImage FromHBitmap(IntPtr hBitmap)
		{
			return Bmp.LoadImageFromHBitmap(hBitmap);
		}

		#endregion

		#region FromBitmap

		/// <summary>
		/// Conversion from a GDI+ Bitmap is done entirely by Bmp.
		/// </summary>
		public static NImage FromBitmap(Bitmap bitmap)
		{
			return Bmp.LoadImageFromBitmap(bitmap);
		}

		#endregion

		#endregion

		#region Public methods

		#region Save
		/// <summary>
		/// Saves NImage to a file.
		/// </summary>
		/// <param name="fileName">Name of the file where the image will be stored.</param>
		/// <seealso cref="NImageFormat"/>
		public void Save(string fileName)
		{
			Save(fileName, null);
		}

		/// <summary>
		/// Saves NImage to a file.
		/// </summary>
		/// <param name="fileName">Name of the file where the image will be stored.</param>
		/// <param name="imageFormat">Image format to be used while saving the image.</param>
		/// <seealso cref="NImageFormat"/>
		public void Save(string fileName, NImageFormat imageFormat)
		{
			// When no format is given, one is selected for writing. A .NET-based save or load
			// format writes the file through SaveImage and returns early.
			var format = imageFormat ?? NImageFormat.Select(fileName, FileAccess.Write);
			if (format != null && (format is NDotNetSaveImageFormat || format is NDotNetImageFormat))
			{
				format.SaveImage(this, fileName);
				return;
			}

			// All other cases go to the native saver with the caller's format handle, or
			// IntPtr.Zero when the caller passed null.
			NResult.Check(NImageSaveToFile(Handle, NCore.GetNativeStringBytes(fileName), imageFormat == null ? IntPtr.Zero : imageFormat.Handle));
			GC.KeepAlive(this);
		}
		#endregion

		/// <summary>
		/// The flips change this image in place. RotateFlip and Crop instead return a new image.
		/// </summary>
		public void FlipHorizontally()
		{
			NResult.Check(NImageFlipHorizontally(Handle));
		}

		public void FlipVertically()
		{
			NResult.Check(NImageFlipVertically(Handle));
		}

		public void FlipDiagonally()
		{
			NResult.Check(NImageFlipDiagonally(Handle));
		}

		/// <summary>
		/// The result is a separate image created through FromHandle, so its subclass matches its
		/// native type.
		/// </summary>
		public NImage RotateFlip(NImageRotateFlipType rotateFlipType)
		{
			IntPtr handle;
			NResult.Check(NImageRotateFlip(Handle, rotateFlipType, out handle));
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
		/// Returns a new image for the region. KeepAlive holds this image until NImageCrop has
		/// finished with its handle.
		/// </summary>
		public NImage Crop(uint left, uint top, uint width, uint height)
		{
			IntPtr handle;
			NResult.Check(NImageCrop(Handle, left, top, width, height, out handle));
			GC.KeepAlive(this);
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
		/// Conversion to GDI+ objects is done by Bmp, as in both methods here.
		/// </summary>
		public Bitmap ToBitmap()
		{
			return Bmp.SaveImageToBitmap(this);
		}

		public IntPtr ToHBitmap()
		{
			return Bmp.SaveImageToHBitmap(this);
		}
		
		#endregion

		#region Public properties

		/// <summary>
		/// Read from the native object on every access. The constructor relies on it to decide
		/// whether to create a palette.
		/// </summary>
		public NPixelFormat PixelFormat
		{
			get
			{
				NPixelFormat value;
				NResult.Check(NImageGetPixelFormat(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}

		/// <summary>
		/// Calls Check before returning the palette set in the constructor, which is null for
		/// non-indexed images.
		/// </summary>
		internal ImagePalette Palette
		{
			get
			{
				Check();
				return this.palette;
			}
		}

		public uint Width
		{
			get
			{
				uint value;
				NResult.Check(NImageGetWidth(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}

		public uint Height
		{
			get
			{
				uint value;
				NResult.Check(NImageGetHeight(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}

		/// <summary>
		/// ToUInt32 narrows the native value to 32 bits. LongStride reads the same value as 64 bits
		/// for strides outside that range.
		/// </summary>
		public uint Stride
		{
			get
			{
				UIntPtr value;
				NResult.Check(NImageGetStride(Handle, out value));
				GC.KeepAlive(this);
				return value.ToUInt32();
			}
		}

		public ulong LongStride
		{
			get
			{
				UIntPtr value;
				NResult.Check(NImageGetStride(Handle, out value));
				GC.KeepAlive(this);
				return value.ToUInt64();
			}
		}

		/// <summary>
		/// Narrowed to 32 bits like Stride. LongSize returns the full value.
		/// </summary>
		public uint Size
		{
			get
			{
				UIntPtr value;
				NResult.Check(NImageGetSize(Handle, out value));
				GC.KeepAlive(this);
				return value.ToUInt32();
			}
		}

		public ulong LongSize
		{
			get
			{
				UIntPtr value;
				NResult.Check(NImageGetSize(Handle, out value));
				GC.KeepAlive(this);
				return value.ToUInt64();
			}
		}

		public float HorzResolution
		{
			get
			{
				float value;
				NResult.Check(NImageGetHorzResolution(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}

		public float VertResolution
		{
			get
			{
				float value;
				NResult.Check(NImageGetVertResolution(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}

		/// <summary>
		/// The raw address of the pixel buffer as reported by the native image. The KeepAlive
		/// covers only this getter, not any later use of the returned address.
		/// </summary>
		public IntPtr Pixels
		{
			get
			{
				IntPtr value;
				NResult.Check(NImageGetPixels(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Asks the native side for a copy, which FromHandle wraps with the matching subclass. A
		/// pinned array or source image held by this instance is not passed to the clone.
		/// </summary>
		public object Clone()
		{
			IntPtr handle;
			NResult.Check(NImageClone(Handle, out handle));
			GC.KeepAlive(this);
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

		#endregion

		#region ImagePalette type

		/// <summary>
		/// Gives palette access for an indexed image. It keeps only a reference to its owner and
		/// reads the entries through the owner's handle.
		/// </summary>
		internal sealed class ImagePalette : MarshalByRefObject
		{
			private NImage owner;

			internal ImagePalette(NImage owner)
			{
				this.owner = owner;
			}

			[DllImport("NImages", EntryPoint = "NImageGetPaletteEntriesRaw")]
			internal static extern int NImageGetPaletteEntriesRaw(IntPtr hImage, out IntPtr value);

			/// <summary>
			/// Fetched from the native image on every access. KeepAlive on the owner holds its
			/// handle for the duration of the call.
			/// </summary>
			internal IntPtr Entries
			{
				get
				{
					IntPtr value;
					NResult.Check(NImageGetPaletteEntriesRaw(owner.Handle, out value));
					GC.KeepAlive(owner);
					return value;
				}
			}
		}

		#endregion
	}
}
