using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public sealed class NTemplate : NObject, ICloneable
	{
		#region Private fields

		private NFTemplate fingers;
		private NLTemplate faces;
		private NETemplate irises;
		private NFTemplate palms;

		#endregion

		#region  Public static methods

		#region Native methods

		[DllImport("NTemplates", EntryPoint = "NTemplateTypeOf")]
		private static extern IntPtr NTemplateTypeOf();
		public static readonly NNativeType NativeType = new NNativeType(NTemplateTypeOf());

		[DllImport("NTemplates", EntryPoint = "NTemplateCalculateSize")]
		private static extern int NTemplateCalculateSize(UIntPtr fingersTemplateSize, UIntPtr facesTemplateSize, UIntPtr irisesTemplateSize, UIntPtr palmsTemplateSize, out UIntPtr size);

		[DllImport("NTemplates", EntryPoint = "NTemplatePack")]
		private static extern int NTemplatePack(IntPtr pFingersTemplate, UIntPtr fingersTemplateSize, IntPtr pFacesTemplate, UIntPtr facesTemplateSize, IntPtr pIrisesTemplate, UIntPtr irisesTemplateSize, IntPtr pPalmsTemplate, UIntPtr palmsTemplateSize, IntPtr pBuffer, UIntPtr bufferSize, out UIntPtr size);

		[DllImport("NTemplates", EntryPoint = "NTemplateUnpack")]
		private static extern int NTemplateUnpack(IntPtr pBuffer, UIntPtr bufferSize, out byte majorVersion, out byte minorVersion, out uint size, out byte headerSize, out IntPtr pFingersTemplate, out UIntPtr fingersTemplateSize, out IntPtr pFacesTemplate, out UIntPtr facesTemplateSize, out IntPtr pIrisesTemplate, out UIntPtr irisesTemplateSize, out IntPtr pPalmsTemplate, out UIntPtr palmsTemplateSize);

		[DllImport("NTemplates", EntryPoint = "NTemplateCheck")]
		private static extern int NTemplateCheck(IntPtr pBuffer, UIntPtr bufferSize);

		[DllImport("NTemplates", EntryPoint = "NTemplateCreateEx")]
		private static extern int NTemplateCreateEx(uint flags, out IntPtr hTemplate);

		[DllImport("NTemplates", EntryPoint = "NTemplateCreateFromMemory")]
		private static extern int NTemplateCreateFromMemory(IntPtr pBuffer, UIntPtr bufferSize, uint flags, [Out] [MarshalAs(UnmanagedType.LPStruct)] NTemplateInfo.InfoData info, out IntPtr hTemplate);

		[DllImport("NTemplates", EntryPoint = "NTemplateGetFingers")]
		private static extern int NTemplateGetFingers(IntPtr hTemplate, out IntPtr value);

		[DllImport("NTemplates", EntryPoint = "NTemplateAddFingersEx")]
		private static extern int NTemplateAddFingersEx(IntPtr hTemplate, uint flags, out IntPtr hFingers);

		[DllImport("NTemplates", EntryPoint = "NTemplateAddFingersFromMemory")]
		private static extern int NTemplateAddFingersFromMemory(IntPtr hTemplate, IntPtr pBuffer, UIntPtr bufferSize, uint flags, out IntPtr hFingers);

		[DllImport("NTemplates", EntryPoint = "NTemplateAddFingersCopy")]
		private static extern int NTemplateAddFingersCopy(IntPtr hTemplate, IntPtr hSrcFingers, out IntPtr hFingers);

		[DllImport("NTemplates", EntryPoint = "NTemplateRemoveFingers")]
		private static extern int NTemplateRemoveFingers(IntPtr hTemplate);

		[DllImport("NTemplates", EntryPoint = "NTemplateGetFaces")]
		private static extern int NTemplateGetFaces(IntPtr hTemplate, out IntPtr value);

		[DllImport("NTemplates", EntryPoint = "NTemplateAddFacesEx")]
		private static extern int NTemplateAddFacesEx(IntPtr hTemplate, uint flags, out IntPtr hFaces);

		[DllImport("NTemplates", EntryPoint = "NTemplateAddFacesFromMemory")]
		private static extern int NTemplateAddFacesFromMemory(IntPtr hTemplate, IntPtr pBuffer, UIntPtr bufferSize, uint flags, out IntPtr hFaces);

		[DllImport("NTemplates", EntryPoint = "NTemplateAddFacesCopy")]
		private static extern int NTemplateAddFacesCopy(IntPtr hTemplate, IntPtr hSrcFaces, out IntPtr hFaces);

		[DllImport("NTemplates", EntryPoint = "NTemplateRemoveFaces")]
		private static extern int NTemplateRemoveFaces(IntPtr hTemplate);

		[DllImport("NTemplates", EntryPoint = "NTemplateGetIrises")]
		private static extern int NTemplateGetIrises(IntPtr hTemplate, out IntPtr value);

		[DllImport("NTemplates", EntryPoint = "NTemplateAddIrisesEx")]
		private static extern int NTemplateAddIrisesEx(IntPtr hTemplate, uint flags, out IntPtr hIrises);

		[DllImport("NTemplates", EntryPoint = "NTemplateAddIrisesFromMemory")]
		private static extern int NTemplateAddIrisesFromMemory(IntPtr hTemplate, IntPtr pBuffer, UIntPtr bufferSize, uint flags, out IntPtr hIrises);

		[DllImport("NTemplates", EntryPoint = "NTemplateAddIrisesCopy")]
		private static extern int NTemplateAddIrisesCopy(IntPtr hTemplate, IntPtr hSrcIrises, out IntPtr hIrises);

		[DllImport("NTemplates", EntryPoint = "NTemplateRemoveIrises")]
		private static extern int NTemplateRemoveIrises(IntPtr hTemplate);

		[DllImport("NTemplates", EntryPoint = "NTemplateGetPalms")]
		private static extern int NTemplateGetPalms(IntPtr hTemplate, out IntPtr value);

		[DllImport("NTemplates", EntryPoint = "NTemplateAddPalmsEx")]
		private static extern int NTemplateAddPalmsEx(IntPtr hTemplate, uint flags, out IntPtr hPalms);

		[DllImport("NTemplates", EntryPoint = "NTemplateAddPalmsFromMemory")]
		private static extern int NTemplateAddPalmsFromMemory(IntPtr hTemplate, IntPtr pBuffer, UIntPtr bufferSize, uint flags, out IntPtr hPalms);

		[DllImport("NTemplates", EntryPoint = "NTemplateAddPalmsCopy")]
		private static extern int NTemplateAddPalmsCopy(IntPtr hTemplate, IntPtr hSrcPalms, out IntPtr hPalms);

		[DllImport("NTemplates", EntryPoint = "NTemplateRemovePalms")]
		private static extern int NTemplateRemovePalms(IntPtr hTemplate);

		[DllImport("NTemplates", EntryPoint = "NTemplateClear")]
		private static extern int NTemplateClear(IntPtr hTemplate);

		[DllImport("NTemplates", EntryPoint = "NTemplateClone")]
		private static extern int NTemplateClone(IntPtr hTemplate, out IntPtr hClonedTemplate);

		[DllImport("NTemplates", EntryPoint = "NTemplateGetSize")]
		private static extern int NTemplateGetSize(IntPtr hTemplate, uint flags, out UIntPtr size);

		[DllImport("NTemplates", EntryPoint = "NTemplateSaveToMemory")]
		private static extern int NTemplateSaveToMemory(IntPtr hTemplate, IntPtr pBuffer, UIntPtr bufferSize, uint flags, out UIntPtr size);
		#endregion

		private static IntPtr Create(uint flags)
		{
			IntPtr handle;
			NResult.Check(NTemplateCreateEx(flags, out handle));
			return handle;
		}

		private static IntPtr Create(IntPtr pBuffer, int bufferSize, uint flags, out NTemplateInfo info)
		{
			if (bufferSize < 0)
			{
				throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			}

			NTemplateInfo.InfoData infoData = new NTemplateInfo.InfoData();
			IntPtr handle;

			NResult.Check(NTemplateCreateFromMemory(pBuffer, new UIntPtr((uint)bufferSize), flags, infoData, out handle));
			info = new NTemplateInfo(infoData, true);

			return handle;
		}

		private static IntPtr Create(byte[] buffer, uint flags, out NTemplateInfo info)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle hBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Create(hBuffer.AddrOfPinnedObject(), buffer.Length, flags, out info);
			}
			finally
			{
				hBuffer.Free();
			}
		}

		private static IntPtr Create(IntPtr pBuffer, int bufferSize, uint flags)
		{
			if (bufferSize < 0)
			{
				throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			}
			IntPtr handle;
			NResult.Check(NTemplateCreateFromMemory(pBuffer, new UIntPtr((uint)bufferSize), flags, null, out handle));
			return handle;
		}

		private static IntPtr Create(byte[] buffer, uint flags)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle hBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Create(hBuffer.AddrOfPinnedObject(), buffer.Length, flags);
			}
			finally
			{
				hBuffer.Free();
			}
		}

		/// <summary>
		/// Calculates required buffer size when templates are packed together.
		/// </summary>
		/// <param name="fingersTemplateSize">Size of finger template.</param>
		/// <param name="facesTemplateSize">Size of face template.</param>
		/// <param name="irisesTemplateSize">Size of iris template.</param>
		/// <param name="palmsTemplateSize">Size of palm template.</param>
		/// <returns>Required buffer size.</returns>
		/// <remarks>
		/// Parameter fingersTemplateSize, facesTemplateSize, irisesTemplateSize or palmsTemplateSize should 
		/// be passed as zero value to exclude template from packing.
		/// </remarks>
		/// <exception cref="ArgumentOutOfRangeException">fingersTemplateSize is less than zero.<para>-or-</para>
		/// facesTemplateSize is less than zero.<para>-or-</para>irisesTemplateSize is less than zero.<para>-or-</para>palmsTemplateSize is less than zero.</exception>
		public static int CalculateSize(int fingersTemplateSize, int facesTemplateSize, int irisesTemplateSize, int palmsTemplateSize)
		{
			if (fingersTemplateSize < 0)
			{
				throw new ArgumentOutOfRangeException("fingersTemplateSize", "fingersTemplateSize is less than zero");
			}
			if (facesTemplateSize < 0)
			{
				throw new ArgumentOutOfRangeException("facesTemplateSize", "facesTemplateSize is less than zero");
			}
			if (irisesTemplateSize < 0)
			{
				throw new ArgumentOutOfRangeException("irisesTemplateSize", "irisesTemplateSize is less than zero");
			}
			if (palmsTemplateSize < 0)
			{
				throw new ArgumentOutOfRangeException("palmsTemplateSize", "palmsTemplateSize is less than zero");
			}

			UIntPtr size;
			NResult.Check(NTemplateCalculateSize(new UIntPtr((uint)fingersTemplateSize), new UIntPtr((uint)facesTemplateSize), new UIntPtr((uint)irisesTemplateSize), new UIntPtr((uint)palmsTemplateSize), out size));
			return (int)size.ToUInt32();
		}

		/// <summary>
		/// Packs finger, face, iris and palm into buffer.
		/// </summary>
		/// <param name="pFingersTemplate">Template of fingers.</param>
		/// <param name="fingersTemplateSize">Finger template size in bytes.</param>
		/// <param name="pFacesTemplate">Template of faces.</param>
		/// <param name="facesTemplateSize">Face template size in bytes.</param>
		/// <param name="pIrisesTemplate">Template of irises.</param>
		/// <param name="irisesTemplateSize">Iris template size in bytes.</param>
		/// <param name="pPalmsTemplate">Template of palms.</param>
		/// <param name="palmsTemplateSize">Palm template size in bytes.</param>
		/// <returns>NTemplate buffer.</returns>
		/// <exception cref="ArgumentOutOfRangeException">fingersTemplateSize is less than zero.<para>-or-</para>
		/// facesTemplateSize is less than zero.<para>-or-</para>irisesTemplateSize is less than zero.<para>-or-</para>palmsTemplateSize is less than zero.</exception>
		public static byte[] Pack(IntPtr pFingersTemplate, int fingersTemplateSize, IntPtr pFacesTemplate, int facesTemplateSize, IntPtr pIrisesTemplate, int irisesTemplateSize, IntPtr pPalmsTemplate, int palmsTemplateSize)
		{
			if (fingersTemplateSize < 0)
			{
				throw new ArgumentOutOfRangeException("fingersTemplateSize", "fingersTemplateSize is less than zero");
			}
			if (facesTemplateSize < 0)
			{
				throw new ArgumentOutOfRangeException("facesTemplateSize", "facesTemplateSize is less than zero");
			}
			if (irisesTemplateSize < 0)
			{
				throw new ArgumentOutOfRangeException("irisesTemplateSize", "irisesTemplateSize is less than zero");
			}
			if (palmsTemplateSize < 0)
			{
				throw new ArgumentOutOfRangeException("palmsTemplateSize", "palmsTemplateSize is less than zero");
			}
			
			UIntPtr nativeFingersSize = new UIntPtr((uint)fingersTemplateSize), nativeFacesSize = new UIntPtr((uint)facesTemplateSize), nativeIrisesSize = new UIntPtr((uint)irisesTemplateSize), nativePalmsSize = new UIntPtr((uint)palmsTemplateSize);
			UIntPtr size;
			NResult.Check(NTemplateCalculateSize(nativeFingersSize, nativeFacesSize, nativeIrisesSize, nativePalmsSize, out size));

			byte[] buffer = new byte[(int)size.ToUInt32()];
			GCHandle hBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				UIntPtr saveSize;
				NResult.Check(NTemplatePack(pFingersTemplate, nativeFingersSize, pFacesTemplate, nativeFacesSize, pIrisesTemplate, nativeIrisesSize, pPalmsTemplate, nativePalmsSize, hBuffer.AddrOfPinnedObject(), size, out saveSize));
				if (size != saveSize)
				{
					throw new Exception("Packed and calculated size of NTemplate do not match");
				}
			}
			finally
			{
				hBuffer.Free();
			}

			return buffer;
		}

		/// <summary>
		/// Packs finger, face, iris and palm into buffer.
		/// </summary>
		/// <param name="fingersTemplate">Template of fingers.</param>
		/// <param name="facesTemplate">Template of face.</param>
		/// <param name="irisesTemplate">Template of iris.</param>
		/// <param name="palmsTemplate">Template of palms.</param>
		/// <returns>NTemplate buffer.</returns>
		public static byte[] Pack(byte[] fingersTemplate, byte[] facesTemplate, byte[] irisesTemplate, byte[] palmsTemplate)
		{
			GCHandle hFingers = GCHandle.Alloc(fingersTemplate, GCHandleType.Pinned);
			GCHandle hFaces = GCHandle.Alloc(facesTemplate, GCHandleType.Pinned);
			GCHandle hIrises = GCHandle.Alloc(irisesTemplate, GCHandleType.Pinned);
			GCHandle hPalms = GCHandle.Alloc(palmsTemplate, GCHandleType.Pinned);
			int fingersSize = fingersTemplate == null ? 0 : fingersTemplate.Length;
			int facesSize = facesTemplate == null ? 0 : facesTemplate.Length;
			int irisesSize = irisesTemplate == null ? 0 : irisesTemplate.Length;
			int palmsSize = palmsTemplate == null ? 0 : palmsTemplate.Length;
			try
			{
				return Pack(hFingers.AddrOfPinnedObject(), fingersSize, hFaces.AddrOfPinnedObject(), facesSize, hIrises.AddrOfPinnedObject(), irisesSize, hPalms.AddrOfPinnedObject(), palmsSize);
			}
			finally
			{
				hFingers.Free();
				hFaces.Free();
				hIrises.Free();
				hPalms.Free();
			}
		}

		/// <summary>
		/// Unpacks buffer.
		/// </summary>
		/// <param name="pBuffer">Buffer to unpack.</param>
		/// <param name="bufferSize">Buffer size in bytes.</param>
		/// <param name="majorVersion">Template's major version.</param>
		/// <param name="minorVersion">Template's minor version.</param>
		/// <param name="size">Template's size.</param>
		/// <param name="headerSize">Template's header size.</param>
		/// <param name="pFingersTemplate">Template of fingers.</param>
		/// <param name="fingersTemplateSize">Finger template size in bytes.</param>
		/// <param name="pFacesTemplate">Template of faces.</param>
		/// <param name="facesTemplateSize">Face template size in bytes.</param>
		/// <param name="pIrisesTemplate">Template of irises.</param>
		/// <param name="irisesTemplateSize">Iris template size in bytes.</param>
		/// <param name="pPalmsTemplate">Template of palms.</param>
		/// <param name="palmsTemplateSize">Palm template size in bytes.</param>
		public static void Unpack(IntPtr pBuffer, int bufferSize, out byte majorVersion, out byte minorVersion, out uint size, out byte headerSize, out IntPtr pFingersTemplate, out int fingersTemplateSize, out IntPtr pFacesTemplate, out int facesTemplateSize, out IntPtr pIrisesTemplate, out int irisesTemplateSize, out IntPtr pPalmsTemplate, out int palmsTemplateSize)
		{
			UIntPtr nativeFingersSize, nativeFacesSize, nativeIrisesSize, nativePalmsSize;
			NResult.Check(NTemplateUnpack(pBuffer, new UIntPtr((uint)bufferSize), out majorVersion, out minorVersion, out size, out headerSize, out pFingersTemplate, out nativeFingersSize, out pFacesTemplate, out nativeFacesSize, out pIrisesTemplate, out nativeIrisesSize, out pPalmsTemplate, out nativePalmsSize));
			fingersTemplateSize = (int)nativeFingersSize.ToUInt32();
			facesTemplateSize = (int)nativeFacesSize.ToUInt32();
			irisesTemplateSize = (int)nativeIrisesSize.ToUInt32();
			palmsTemplateSize = (int)nativePalmsSize.ToUInt32();
		}

		/// <summary>
		/// Unpacks buffer.
		/// </summary>
		/// <param name="pBuffer">Buffer to unpack.</param>
		/// <param name="bufferSize">Buffer size in bytes.</param>
		/// <param name="majorVersion">Template's major version.</param>
		/// <param name="minorVersion">Template's minor version.</param>
		/// <param name="size">Template's size.</param>
		/// <param name="headerSize">Template's header size.</param>
		/// <param name="fingersTemplate">Finger template.</param>
		/// <param name="facesTemplate">Face template.</param>
		/// <param name="irisesTemplate">Iris template.</param>
		/// <param name="palmsTemplate">Palms template.</param>
		public static void Unpack(IntPtr pBuffer, int bufferSize, out byte majorVersion, out byte minorVersion, out uint size, out byte headerSize, out byte[] fingersTemplate, out byte[] facesTemplate, out byte[] irisesTemplate, out byte[] palmsTemplate)
		{
			IntPtr pFingersTemplate, pFacesTemplate, pIrisesTemplate, pPalmsTemplate;
			int fingersTemplateSize, facesTemplateSize, irisesTemplateSize, palmsTemplateSize;

			Unpack(pBuffer, bufferSize, out majorVersion, out minorVersion, out size, out headerSize, out pFingersTemplate, out fingersTemplateSize, out pFacesTemplate, out facesTemplateSize, out pIrisesTemplate, out irisesTemplateSize, out pPalmsTemplate, out palmsTemplateSize);
			if (pFingersTemplate != IntPtr.Zero)
			{
				fingersTemplate = new byte[fingersTemplateSize];
				Marshal.Copy(pFingersTemplate, fingersTemplate, 0, fingersTemplateSize);
			}
			else
			{
				fingersTemplate = null;
			}
			if (pFacesTemplate != IntPtr.Zero)
			{
				facesTemplate = new byte[facesTemplateSize];
				Marshal.Copy(pFacesTemplate, facesTemplate, 0, facesTemplateSize);
			}
			else
			{
				facesTemplate = null;
			}
			if (pIrisesTemplate != IntPtr.Zero)
			{
				irisesTemplate = new byte[irisesTemplateSize];
				Marshal.Copy(pIrisesTemplate, irisesTemplate, 0, irisesTemplateSize);
			}
			else
			{
				irisesTemplate = null;
			}
			if (pPalmsTemplate != IntPtr.Zero)
			{
				palmsTemplate = new byte[palmsTemplateSize];
				Marshal.Copy(pPalmsTemplate, palmsTemplate, 0, palmsTemplateSize);
			}
			else
			{
				palmsTemplate = null;
			}
		}

		/// <summary>
		/// Unpacks buffer.
		/// </summary>
		/// <param name="buffer">Buffer to unpack.</param>
		/// <param name="majorVersion">Template's major version.</param>
		/// <param name="minorVersion">Template's minor version.</param>
		/// <param name="size">Template's size.</param>
		/// <param name="headerSize">Template's header size.</param>
		/// <param name="pFingersTemplate">Template of fingers.</param>
		/// <param name="fingersTemplateSize">Finger template size in bytes.</param>
		/// <param name="pFacesTemplate">Template of faces.</param>
		/// <param name="facesTemplateSize">Face template size in bytes.</param>
		/// <param name="pIrisesTemplate">Template of irises.</param>
		/// <param name="irisesTemplateSize">Iris template size in bytes.</param>
		/// <param name="pPalmsTemplate">Template of palms.</param>
		/// <param name="palmsTemplateSize">Palm template size in bytes.</param>
		public static void Unpack(byte[] buffer, out byte majorVersion, out byte minorVersion, out uint size, out byte headerSize, out IntPtr pFingersTemplate, out int fingersTemplateSize, out IntPtr pFacesTemplate, out int facesTemplateSize, out IntPtr pIrisesTemplate, out int irisesTemplateSize, out IntPtr pPalmsTemplate, out int palmsTemplateSize)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			// The buffer stays pinned: the returned pointers point into it.
			GCHandle hBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				Unpack(hBuffer.AddrOfPinnedObject(), buffer.Length, out majorVersion, out minorVersion, out size, out headerSize, out pFingersTemplate, out fingersTemplateSize, out pFacesTemplate, out facesTemplateSize, out pIrisesTemplate, out irisesTemplateSize,out pPalmsTemplate, out palmsTemplateSize);
			}
			catch
			{
				hBuffer.Free();
				throw;
			}
		}

		/// <summary>
		/// Unpacks buffer.
		/// </summary>
		/// <param name="buffer">Buffer to unpack.</param>
		/// <param name="majorVersion">Template's major version.</param>
		/// <param name="minorVersion">Template's minor version.</param>
		/// <param name="size">Template's size.</param>
		/// <param name="headerSize">Template's header size.</param>
		/// <param name="fingersTemplate">Finger template.</param>
		/// <param name="facesTemplate">Face template.</param>
		/// <param name="irisesTemplate">Iris template.</param>
		/// <param name="palmsTemplate">Palms template.</param>
		public static void Unpack(byte[] buffer, out byte majorVersion, out byte minorVersion, out uint size, out byte headerSize, out byte[] fingersTemplate, out byte[] facesTemplate, out byte[] irisesTemplate, out byte[] palmsTemplate)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle hBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				Unpack(hBuffer.AddrOfPinnedObject(), buffer.Length, out majorVersion, out minorVersion, out size, out headerSize, out fingersTemplate, out facesTemplate, out irisesTemplate, out palmsTemplate);
			}
			finally
			{
				hBuffer.Free();
			}
		}

		/// <summary>
		/// Checks validity of buffer.
		/// </summary>
		/// <param name="pBuffer">Buffer to check.</param>
		/// <param name="bufferSize">Buffer size in bytes.</param>
		public static void Check(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0)
			{
				throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			}
			NResult.Check(NTemplateCheck(pBuffer, new UIntPtr((uint)bufferSize)));
		}

		/// <summary>
		/// Checks validity of buffer.
		/// </summary>
		/// <param name="buffer">Buffer to check.</param>
		public static void Check(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle hBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				Check(hBuffer.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				hBuffer.Free();
			}
		}

		#endregion

		#region Public constructors

		/// <summary>
		/// Creates a new instance of NTemplate.
		/// </summary>
		/// <param name="handle">Native NTemplate handle.</param>
		/// <returns>NTemplate object.</returns>
		public static NTemplate FromHandle(IntPtr handle)
		{
			return FromHandle(handle, true);
		}

		/// <summary>
		/// Creates a new instance of NTemplate.
		/// </summary>
		/// <param name="handle">Native NTemplate handle.</param>
		/// <param name="ownsHandle"><b>true</b> if library's owns handle.</param>
		/// <returns>NTemplate object.</returns>
		public static NTemplate FromHandle(IntPtr handle, bool ownsHandle)
		{
			NTemplate template = new NTemplate(handle, false);
			if (ownsHandle) template.ClaimHandle();
			return template;
		}
		
		private NTemplate(IntPtr handle, bool claimHandle)
			: base(handle, NativeType, claimHandle)
		{
			IntPtr hFingers;
			NResult.Check(NTemplateGetFingers(handle, out hFingers));
			SetFingers(hFingers);
			IntPtr hFaces;
			NResult.Check(NTemplateGetFaces(handle, out hFaces));
			SetFaces(hFaces);
			IntPtr hIrises;
			NResult.Check(NTemplateGetIrises(handle, out hIrises));
			SetIrises(hIrises);
			IntPtr hPalms;
			NResult.Check(NTemplateGetPalms(handle, out hPalms));
			SetPalms(hPalms);
		}
		#endregion

		#region Private methods

		private NFTemplate SetFingers(IntPtr hFingers)
		{
			fingers = (hFingers == IntPtr.Zero) ? null : NFTemplate.FromHandle(hFingers, false);
			if (fingers != null) EmbedObject(fingers);
			return fingers;
		}

		private void RemoveFingersInternal()
		{
			ReleaseObject(fingers);
			fingers = null;
		}

		private NLTemplate SetFaces(IntPtr hFaces)
		{
			faces = (hFaces == IntPtr.Zero) ? null : NLTemplate.FromHandle(hFaces, false);
			if (faces != null) EmbedObject(faces);
			return faces;
		}

		private void RemoveFacesInternal()
		{
			ReleaseObject(faces);
			faces = null;
		}

		private NETemplate SetIrises(IntPtr hIrises)
		{
			irises = (hIrises == IntPtr.Zero) ? null : NETemplate.FromHandle(hIrises, false);
			if (irises != null) EmbedObject(irises);
			return irises;
		}

		private void RemoveIrisesInternal()
		{
			ReleaseObject(irises);
			irises = null;
		}

		private NFTemplate SetPalms(IntPtr hPalms)
		{
			palms = (hPalms == IntPtr.Zero) ? null : NFTemplate.FromHandle(hPalms, false);
			if (palms != null) EmbedObject(palms);
			return palms;
		}

		private void RemovePalmsInternal()
		{
			ReleaseObject(palms);
			palms = null;
		}

		private void ClearInternal()
		{
			RemoveFingersInternal();
			RemoveFacesInternal();
			RemoveIrisesInternal();
			RemovePalmsInternal();
		}

		#endregion

		#region Public Constructors

		/// <summary>
		/// Creates a new instance of NTemplate.
		/// </summary>
		public NTemplate() : this(0u) { }

		/// <summary>
		/// Creates a new instance of NTemplate.
		/// </summary>
		/// <param name="flags">Creation flags. <see cref="NBiometricCreationFlags"/>.</param>
		public NTemplate(uint flags) : this(Create(flags), true) { }

		/// <summary>
		/// Creates a new instance of an NTemplate from the specified buffer.
		/// </summary>
		/// <param name="pBuffer">The buffer to load from.</param>
		/// <param name="bufferLength">Buffer length.</param>
		public NTemplate(IntPtr pBuffer, int bufferLength) : this(Create(pBuffer, bufferLength, 0), true) { }

		/// <summary>
		/// Creates a new instance of an NTemplate from the specified buffer.
		/// </summary>
		/// <param name="pBuffer">The buffer to load from.</param>
		/// <param name="bufferLength">Buffer length.</param>
		/// <param name="flags">Creation flags. <see cref="NBiometricCreationFlags"/>.</param>
		public NTemplate(IntPtr pBuffer, int bufferLength, uint flags) : this(Create(pBuffer, bufferLength, flags), true) { }

		/// <summary>
		/// Creates a new instance of an NTemplate from the specified buffer.
		/// </summary>
		/// <param name="pBuffer">The buffer to load from.</param>
		/// <param name="bufferLength">Buffer length.</param>
		/// <param name="info">Information about the loaded tempalte will be returned here.</param>
		public NTemplate(IntPtr pBuffer, int bufferLength, out NTemplateInfo info) : this(pBuffer, bufferLength, 0, out info) { }

		/// <summary>
		/// Creates a new instance of an NTemplate from the specified buffer.
		/// </summary>
		/// <param name="pBuffer">The buffer to load from.</param>
		/// <param name="bufferLength">Buffer length.</param>
		/// <param name="flags">Creation flags. <see cref="NBiometricCreationFlags"/>.</param>
		/// <param name="info">Information about the loaded tempalte will be returned here.</param>
		public NTemplate(IntPtr pBuffer, int bufferLength, uint flags, out NTemplateInfo info) : this(Create(pBuffer, bufferLength, flags, out info), true) { }

		/// <summary>
		/// Creates a new instance of an NTemplate from the specified buffer.
		/// </summary>
		/// <param name="buffer">The buffer to load from.</param>
		public NTemplate(byte[] buffer) : this(Create(buffer, 0), true) { }

		/// <summary>
		/// Creates a new instance of an NTemplate from the specified buffer.
		/// </summary>
		/// <param name="buffer">The buffer to load from.</param>
		/// <param name="flags">Creation flags. <see cref="NBiometricCreationFlags"/>.</param>
		public NTemplate(byte[] buffer, uint flags) : this(Create(buffer, flags), true) { }

		/// <summary>
		/// Creates a new instance of an NTemplate from the specified buffer.
		/// </summary>
		/// <param name="buffer">The buffer to load from.</param>
		/// <param name="info">Information about the loaded tempalte will be returned here.</param>
		public NTemplate(byte[] buffer, out NTemplateInfo info) : this(buffer, 0, out info) { }

		/// <summary>
		/// Creates a new instance of an NTemplate from the specified buffer.
		/// </summary>
		/// <param name="buffer">The buffer to load from.</param>
		/// <param name="flags">Creation flags. <see cref="NBiometricCreationFlags"/>.</param>
		/// <param name="info">Information about the loaded tempalte will be returned here.</param>
		public NTemplate(byte[] buffer, uint flags, out NTemplateInfo info) : this(Create(buffer, flags, out info), true) { }

		#endregion

		#region Instance Methods

		/// <summary>
		/// Add new Fingers template to this template.
		/// </summary>
		/// <returns>The new <see cref="NFTemplate"/>.</returns>
		public NFTemplate AddFingers()
		{
			return AddFingers(0);
		}

		/// <summary>
		/// Add new Fingers template to this template.
		/// </summary>
		/// <param name="flags">Creation flags. <see cref="NBiometricCreationFlags"/>.</param>
		/// <returns>The new <see cref="NFTemplate"/>.</returns>
		public NFTemplate AddFingers(uint flags)
		{
			IntPtr handle;
			NResult.Check(NTemplateAddFingersEx(Handle, flags, out handle));
			GC.KeepAlive(this);
			try
			{
				return SetFingers(handle);
			}
			catch
			{
				NTemplateRemoveFingers(Handle);
				RemoveFingersInternal();
				throw;
			}
		}

		/// <summary>
		/// Add new Fingers template from memory buffer to this template.
		/// </summary>
		/// <param name="buffer">The buffer from which the object will be loaded.</param>
		/// <returns>The new <see cref="NFTemplate"/>.</returns>
		public NFTemplate AddFingers(byte[] buffer)
		{
			return AddFingers(buffer, 0);
		}

		/// <summary>
		/// Add new Fingers template from memory buffer to this template.
		/// </summary>
		/// <param name="buffer">The buffer from which the object will be loaded.</param>
		/// <param name="flags">Creation flags. <see cref="NBiometricCreationFlags"/>.</param>
		/// <returns>The new <see cref="NFTemplate"/>.</returns>
		public NFTemplate AddFingers(byte[] buffer, uint flags)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle hBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				IntPtr handle;
				NResult.Check(NTemplateAddFingersFromMemory(Handle, hBuffer.AddrOfPinnedObject(),
					new UIntPtr((uint)buffer.Length), flags, out handle));
				GC.KeepAlive(this);
				try
				{
					return SetFingers(handle);
				}
				catch
				{
					NTemplateRemoveFingers(Handle);
					RemoveFingersInternal();
					throw;
				}
			}
			finally
			{
				hBuffer.Free();
			}
		}

		/// <summary>
		/// Adds a copy of Fingers template to this template.
		/// </summary>
		/// <param name="srcFingers">A Fingers template to be copied.</param>
		/// <returns>A copied <see cref="NFTemplate"/> which belongs to this template.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="srcFingers"/> is <c>null</c>.</exception>
		public NFTemplate AddFingersCopy(NFTemplate srcFingers)
		{
			if (srcFingers == null) throw new ArgumentNullException("srcFingers");

			IntPtr handle;
			NResult.Check(NTemplateAddFingersCopy(Handle, srcFingers.Handle, out handle));
			GC.KeepAlive(this);
			GC.KeepAlive(srcFingers);
			try
			{
				return SetFingers(handle);
			}
			catch
			{
				NTemplateRemoveFingers(Handle);
				RemoveFingersInternal();
				throw;
			}
		}

		/// <summary>
		/// Removes a Fingers template from this template.
		/// </summary>
		public void RemoveFingers()
		{
			NResult.Check(NTemplateRemoveFingers(Handle));
			GC.KeepAlive(this);
			RemoveFingersInternal();
		}

		/// <summary>
		/// Add new Faces template to this template.
		/// </summary>
		/// <returns>The new <see cref="NLTemplate"/>.</returns>
		public NLTemplate AddFaces()
		{
			return AddFaces(0);
		}

		/// <summary>
		/// Add new Faces template to this template.
		/// </summary>
		/// <param name="flags">Creation flags. <see cref="NBiometricCreationFlags"/>.</param>
		/// <returns>The new <see cref="NLTemplate"/>.</returns>
		public NLTemplate AddFaces(uint flags)
		{
			IntPtr handle;
			NResult.Check(NTemplateAddFacesEx(Handle, flags, out handle));
			GC.KeepAlive(this);
			try
			{
				return SetFaces(handle);
			}
			catch
			{
				NTemplateRemoveFaces(Handle);
				RemoveFacesInternal();
				throw;
			}
		}

		/// <summary>
		/// Add new Faces template from memory buffer to this template.
		/// </summary>
		/// <param name="buffer">The buffer from which the object will be loaded.</param>
		/// <returns>The new <see cref="NLTemplate"/>.</returns>
		public NLTemplate AddFaces(byte[] buffer)
		{
			return AddFaces(buffer, 0);
		}

		/// <summary>
		/// Add new Faces template from memory buffer to this template.
		/// </summary>
		/// <param name="buffer">The buffer from which the object will be loaded.</param>
		/// <param name="flags">Creation flags. <see cref="NBiometricCreationFlags"/>.</param>
		/// <returns>The new <see cref="NLTemplate"/>.</returns>
		public NLTemplate AddFaces(byte[] buffer, uint flags)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle hBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				IntPtr handle;
				NResult.Check(NTemplateAddFacesFromMemory(Handle, hBuffer.AddrOfPinnedObject(),
					new UIntPtr((uint)buffer.Length), flags, out handle));
				GC.KeepAlive(this);
				try
				{
					return SetFaces(handle);
				}
				catch
				{
					NTemplateRemoveFaces(Handle);
					RemoveFacesInternal();
					throw;
				}
			}
			finally
			{
				hBuffer.Free();
			}
		}

		/// <summary>
		/// Adds a copy of Faces template to this template.
		/// </summary>
		/// <param name="srcFaces">A Faces template to be copied.</param>
		/// <returns>A copied <see cref="NLTemplate"/> which belongs to this template.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="srcFaces"/> is <c>null</c>.</exception>
		public NLTemplate AddFacesCopy(NLTemplate srcFaces)
		{
			if (srcFaces == null) throw new ArgumentNullException("srcFaces");

			IntPtr handle;
			NResult.Check(NTemplateAddFacesCopy(Handle, srcFaces.Handle, out handle));
			GC.KeepAlive(this);
			GC.KeepAlive(srcFaces);
			try
			{
				return SetFaces(handle);
			}
			catch
			{
				NTemplateRemoveFaces(Handle);
				RemoveFacesInternal();
				throw;
			}
		}

		/// <summary>
		/// Removes a Faces template from this template.
		/// </summary>
		public void RemoveFaces()
		{
			NResult.Check(NTemplateRemoveFaces(Handle));
			GC.KeepAlive(this);
			RemoveFacesInternal();
		}

		/// <summary>
		/// Add new Irises template to this template.
		/// </summary>
		/// <returns>The new <see cref="NETemplate"/>.</returns>
		public NETemplate AddIrises()
		{
			return AddIrises(0);
		}

		/// <summary>
		/// Add new Irises template to this template.
		/// </summary>
		/// <param name="flags">Creation flags. <see cref="NBiometricCreationFlags"/>.</param>
		/// <returns>The new <see cref="NETemplate"/>.</returns>
		public NETemplate AddIrises(uint flags)
		{
			IntPtr handle;
			NResult.Check(NTemplateAddIrisesEx(Handle, flags, out handle));
			GC.KeepAlive(this);
			try
			{
				return SetIrises(handle);
			}
			catch
			{
				NTemplateRemoveIrises(Handle);
				RemoveIrisesInternal();
				throw;
			}
		}

		/// <summary>
		/// Add new Irises template from memory buffer to this template.
		/// </summary>
		/// <param name="buffer">The buffer from which the object will be loaded.</param>
		/// <returns>The new <see cref="NETemplate"/>.</returns>
		public NETemplate AddIrises(byte[] buffer)
		{
			return AddIrises(buffer, 0);
		}

		/// <summary>
		/// Add new Irises template from memory buffer to this template.
		/// </summary>
		/// <param name="buffer">The buffer from which the object will be loaded.</param>
		/// <param name="flags">Creation flags. <see cref="NBiometricCreationFlags"/>.</param>
		/// <returns>The new <see cref="NETemplate"/>.</returns>
		public NETemplate AddIrises(byte[] buffer, uint flags)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle hBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				IntPtr handle;
				NResult.Check(NTemplateAddIrisesFromMemory(Handle, hBuffer.AddrOfPinnedObject(),
					new UIntPtr((uint)buffer.Length), flags, out handle));
				GC.KeepAlive(this);
				try
				{
					return SetIrises(handle);
				}
				catch
				{
					NTemplateRemoveIrises(Handle);
					RemoveIrisesInternal();
					throw;
				}
			}
			finally
			{
				hBuffer.Free();
			}
		}

		/// <summary>
		/// Adds a copy of Irises template to this template.
		/// </summary>
		/// <param name="srcIrises">A Irises template to be copied.</param>
		/// <returns>A copied <see cref="NETemplate"/> which belongs to this template.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="srcIrises"/> is <c>null</c>.</exception>
		public NETemplate AddIrisesCopy(NETemplate srcIrises)
		{
			if (srcIrises == null) throw new ArgumentNullException("srcIrises");

			IntPtr handle;
			NResult.Check(NTemplateAddIrisesCopy(Handle, srcIrises.Handle, out handle));
			GC.KeepAlive(this);
			GC.KeepAlive(srcIrises);
			try
			{
				return SetIrises(handle);
			}
			catch
			{
				NTemplateRemoveIrises(Handle);
				RemoveIrisesInternal();
				throw;
			}
		}

		/// <summary>
		/// Removes a Irises template from this template.
		/// </summary>
		public void RemoveIrises()
		{
			NResult.Check(NTemplateRemoveIrises(Handle));
			GC.KeepAlive(this);
			RemoveIrisesInternal();
		}

		/// <summary>
		/// Add new Palms template to this template.
		/// </summary>
		/// <returns>The new <see cref="NFTemplate"/>.</returns>
		public NFTemplate AddPalms()
		{
			return AddPalms(0);
		}

		/// <summary>
		/// Add new Palms template to this template.
		/// </summary>
		/// <param name="flags">Creation flags. <see cref="NBiometricCreationFlags"/>.</param>
		/// <returns>The new <see cref="NFTemplate"/>.</returns>
		public NFTemplate AddPalms(uint flags)
		{
			IntPtr handle;
			NResult.Check(NTemplateAddPalmsEx(Handle, flags, out handle));
			GC.KeepAlive(this);
			try
			{
				return SetPalms(handle);
			}
			catch
			{
				NTemplateRemovePalms(Handle);
				RemovePalmsInternal();
				throw;
			}
		}

		/// <summary>
		/// Add new Palms template from memory buffer to this template.
		/// </summary>
		/// <param name="buffer">The buffer from which the object will be loaded.</param>
		/// <returns>The new <see cref="NFTemplate"/>.</returns>
		public NFTemplate AddPalms(byte[] buffer)
		{
			return AddPalms(buffer, 0);
		}

		/// <summary>
		/// Add new Palms template from memory buffer to this template.
		/// </summary>
		/// <param name="buffer">The buffer from which the object will be loaded.</param>
		/// <param name="flags">Creation flags. <see cref="NBiometricCreationFlags"/>.</param>
		/// <returns>The new <see cref="NFTemplate"/>.</returns>
		public NFTemplate AddPalms(byte[] buffer, uint flags)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle hBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				IntPtr handle;
				NResult.Check(NTemplateAddPalmsFromMemory(Handle, hBuffer.AddrOfPinnedObject(),
					new UIntPtr((uint)buffer.Length), flags, out handle));
				GC.KeepAlive(this);
				try
				{
					return SetPalms(handle);
				}
				catch
				{
					NTemplateRemovePalms(Handle);
					RemovePalmsInternal();
					throw;
				}
			}
			finally
			{
				hBuffer.Free();
			}
		}

		/// <summary>
		/// Adds a copy of Palms template to this template.
		/// </summary>
		/// <param name="srcPalms">A Palms template to be copied.</param>
		/// <returns>A copied <see cref="NFTemplate"/> which belongs to this template.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="srcPalms"/> is <c>null</c>.</exception>
		public NFTemplate AddPalmsCopy(NFTemplate srcPalms)
		{
			if (srcPalms == null) throw new ArgumentNullException("srcPalms");

			IntPtr handle;
			NResult.Check(NTemplateAddPalmsCopy(Handle, srcPalms.Handle, out handle));
			GC.KeepAlive(this);
			GC.KeepAlive(srcPalms);
			try
			{
				return SetPalms(handle);
			}
			catch
			{
				NTemplateRemovePalms(Handle);
				RemovePalmsInternal();
				throw;
			}
		}

		/// <summary>
		/// Removes a Palms template from this template.
		/// </summary>
		public void RemovePalms()
		{
			NResult.Check(NTemplateRemovePalms(Handle));
			GC.KeepAlive(this);
			RemovePalmsInternal();
		}
 
		/// <summary>
		/// Removes all template parts from the object.
		/// </summary>
		public void Clear()
		{
			NResult.Check(NTemplateClear(Handle));
			GC.KeepAlive(this);
			ClearInternal();
		}

		/// <summary>
		/// Gets required memory size for saving <see cref="NTemplate"/> into buffer.
		/// </summary>
		/// <param name="flags">Save flags. <see cref="NBiometricSaveFlags"/>.</param>
		/// <returns>NTemplate size.</returns>
		public int GetSize(uint flags)
		{
			UIntPtr size;
			NResult.Check(NTemplateGetSize(Handle, flags, out size));
			GC.KeepAlive(this);
			return (int)size.ToUInt32();
		}

		/// <summary>
		/// Gets required memory size for saving <see cref="NTemplate"/> into buffer.
		/// </summary>
		/// <returns>NTemplate size.</returns>
		public int GetSize()
		{
			return GetSize(0);
		}

		/// <summary>
		/// Saves the object to the given buffer.
		/// </summary>
		/// <param name="pBuffer">The object's native buffer into which the object will be loaded.</param>
		/// <param name="bufferSize">Buffer size.</param>
		/// <param name="flags">Save flags. <see cref="NBiometricSaveFlags"/>.</param>
		/// <returns>Size of the saved object to buffer.
		/// </returns>
		public int Save(IntPtr pBuffer, int bufferSize, uint flags)
		{
			if (bufferSize < 0)
			{
				throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			}

			UIntPtr size;
			NResult.Check(NTemplateSaveToMemory(Handle, pBuffer, new UIntPtr((uint)bufferSize), flags, out size));
			GC.KeepAlive(this);
			return (int)(uint)size;
		}

		/// <summary>
		/// Saves the object to the given memory buffer.
		/// </summary>
		/// <param name="buffer">The byte buffer into which the object will be saved.</param>
		/// <param name="flags">Save flags. <see cref="NBiometricSaveFlags"/>.</param>
		/// <returns>Save buffer size.</returns>
		public int Save(byte[] buffer, uint flags)
		{
			if (buffer == null)
			{
				return Save(IntPtr.Zero, 0, flags);
			}
			GCHandle hBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Save(hBuffer.AddrOfPinnedObject(), buffer.Length, flags);
			}
			finally
			{
				hBuffer.Free();
			}
		}

		/// <summary>
		/// Saves the object to a new buffer.
		/// </summary>
		/// <param name="flags">Save flags. <see cref="NBiometricSaveFlags"/>.</param>
		/// <returns>Template buffer.</returns>
		public byte[] Save(uint flags)
		{
			int size = GetSize(flags);
			byte[] buffer = new byte[size];
			if (Save(buffer, flags) != size)
			{
				throw new Exception("Packed and calculated size of NTemplate do not match");
			}
			return buffer;
		}

		/// <summary>
		/// Saves the object to the given buffer.
		/// </summary>
		/// <param name="pBuffer">The object's native buffer into which the object will be loaded.</param>
		/// <param name="bufferSize">Buffer size.</param>
		/// <returns>Size of the saved object to buffer.
		/// </returns>
		public int Save(IntPtr pBuffer, int bufferSize)
		{
			return Save(pBuffer, bufferSize, 0);
		}

		/// <summary>
		/// Saves the object to the given memory buffer.
		/// </summary>
		/// <param name="buffer">The byte buffer into which the object will be saved.</param>
		/// <returns>Save buffer size.</returns>
		public int Save(byte[] buffer)
		{
			return Save(buffer, 0);
		}

		/// <summary>
		/// Saves the object to a new buffer.
		/// </summary>
		/// <returns>Template buffer.</returns>
		public byte[] Save()
		{
			return Save(0);
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets a finger <see cref="NFTemplate"/>, if any.
		/// </summary>
		/// <returns>The finger <see cref="NFTemplate"/>, if any.</returns>
		public NFTemplate Fingers { get { Check(); return fingers; } }

		/// <summary>
		/// Gets a face <see cref="NLTemplate"/>, if any.
		/// </summary>
		/// <returns>The face <see cref="NLTemplate"/>, if any.</returns>
		public NLTemplate Faces { get { Check(); return faces; } }

		/// <summary>
		/// Gets a iris <see cref="NETemplate"/>, if any.
		/// </summary>
		/// <returns>The iris <see cref="NETemplate"/>, if any.</returns>
		public NETemplate Irises { get { Check(); return irises; } }

		/// <summary>
		///  Gets a palm <see cref="NFTemplate"/>, if any.
		/// </summary>
		/// <returns>The palm <see cref="NFTemplate"/>, if any.</returns>
		public NFTemplate Palms { get { Check(); return palms; } }

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ClearInternal();
			}
			fingers = null;
			faces = null;
			irises = null;
			palms = null;
			base.Dispose(disposing);
		}

		public object Clone()
		{
			IntPtr handle;
			NResult.Check(NTemplateClone(Handle, out handle));
			GC.KeepAlive(this);
			try
			{
				return FromHandle(handle);
			}
			catch
			{
				NObject.Free(handle);
				throw;
			}
		}
	}
}
