using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Contains feature points.
	/// </summary>
	[SecurityPermission(SecurityAction.InheritanceDemand, UnmanagedCode = true)]
	[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
	public sealed class NERecord : NObject, ICloneable
	{
		#region Implementation

		#region Linked functions

		[DllImport("NTemplates")]
		private static extern IntPtr NERecordTypeOf();

		[DllImport("NTemplates")]
		private static extern int NERecordGetMaxSize(UIntPtr featuresSize, out UIntPtr size);

		[DllImport("NTemplates")]
		private static extern int NERecordCheck(IntPtr pBuffer, UIntPtr bufferSize);

		[DllImport("NTemplates")]
		private static extern int NERecordGetWidthMem(IntPtr pBuffer, UIntPtr bufferSize, out ushort value);
		[DllImport("NTemplates")]
		private static extern int NERecordGetHeightMem(IntPtr pBuffer, UIntPtr bufferSize, out ushort value);
		[DllImport("NTemplates")]
		private static extern int NERecordGetPositionMem(IntPtr pBuffer, UIntPtr bufferSize, out NEPosition value);
		[DllImport("NTemplates")]
		private static extern int NERecordGetQualityMem(IntPtr pBuffer, UIntPtr bufferSize, out byte value);
		[DllImport("NTemplates")]
		private static extern int NERecordGetCbeffProductTypeMem(IntPtr pBuffer, UIntPtr bufferSize, out ushort value);

		[DllImport("NTemplates")]
		private static extern int NERecordCreate(uint flags, out IntPtr hRecord);

		[DllImport("NTemplates")]
		private static extern int NERecordCreateFromMemory(IntPtr pBuffer, UIntPtr bufferSize, uint flags, [Out][MarshalAs(UnmanagedType.LPStruct)]NERecordInfo.InfoData info, out IntPtr hRecord);

		[DllImport("NTemplates")]
		private static extern int NERecordClone(IntPtr hRecord, out IntPtr hClonedRecord);

		[DllImport("NTemplates")]
		private static extern int NERecordGetSize(IntPtr hRecord, uint flags, out UIntPtr size);
		[DllImport("NTemplates")]
		private static extern int NERecordSaveToMemory(IntPtr hRecord, IntPtr pBuffer, UIntPtr bufferSize, uint flags, out UIntPtr size);

		[DllImport("NTemplates")]
		private static extern int NERecordGetWidth(IntPtr hRecord, out ushort value);
		[DllImport("NTemplates")]
		private static extern int NERecordGetHeight(IntPtr hRecord, out ushort value);
		[DllImport("NTemplates")]
		private static extern int NERecordGetPosition(IntPtr hRecord, out NEPosition value);
		[DllImport("NTemplates")]
		private static extern int NERecordSetPosition(IntPtr hRecord, NEPosition value);
		[DllImport("NTemplates")]
		private static extern int NERecordGetQuality(IntPtr hRecord, out byte value);
		[DllImport("NTemplates")]
		private static extern int NERecordSetQuality(IntPtr hRecord, byte value);
		[DllImport("NTemplates")]
		private static extern int NERecordGetCbeffProductType(IntPtr hRecord, out ushort value);
		[DllImport("NTemplates")]
		private static extern int NERecordSetCbeffProductType(IntPtr hRecord, ushort value);

		#endregion

		#region Private methods

		private static IntPtr Create(uint flags)
		{
			IntPtr record;
			NResult.Check(NERecordCreate(flags, out record));
			return record;
		}

		private static IntPtr Create(IntPtr pBuffer, int bufferSize, uint flags, out NERecordInfo info)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");

			NERecordInfo.InfoData inf = new NERecordInfo.InfoData();
			IntPtr record;
			NResult.Check(NERecordCreateFromMemory(pBuffer, new UIntPtr((uint)bufferSize), flags, inf, out record));
			info = new NERecordInfo(inf, true);
			return record;
		}

		private static IntPtr Create(byte[] buffer, uint flags, out NERecordInfo info)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			GCHandle hpBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Create(hpBuffer.AddrOfPinnedObject(), buffer.Length, flags, out info);
			}
			finally
			{
				hpBuffer.Free();
			}
		}

		private static IntPtr Create(IntPtr pBuffer, int bufferSize, uint flags)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");

			IntPtr record;
			NResult.Check(NERecordCreateFromMemory(pBuffer, new UIntPtr((uint)bufferSize), flags, null, out record));
			return record;
		}

		private static IntPtr Create(byte[] buffer, uint flags)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			GCHandle hpBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Create(hpBuffer.AddrOfPinnedObject(), buffer.Length, flags);
			}
			finally
			{
				hpBuffer.Free();
			}
		}

		#endregion

		#endregion

		#region Public static methods

		/// <summary>
		/// Returns maximum size needed for <see cref="NERecord"/>.
		/// </summary>
		/// <param name="featuresSize">Number of bytes needed for all feature <see cref="NERecord"/>.</param>
		/// <returns>Maximal number of bytes for <see cref="NERecord"/>.</returns>
		///  <remarks>
		/// Function returns total size of <see cref="NERecord"/> if <paramref name="featuresSize"/>
		/// represents exact size needed for features. If the exact size is not known, caller can
		/// provide max size that should be allocated for features. Such call returns number of
		/// bytes that needs to be allocated prior to call <see cref="NERecord.Save()"/>.
		/// </remarks>
		public static int GetMaxSize(UIntPtr featuresSize)
		{
			UIntPtr size;
			NResult.Check(NERecordGetMaxSize(featuresSize, out size));
			return (int)size.ToUInt32();
		}

		/// <summary>
		/// Checks memory data if it is <see cref="NERecord"/>.
		/// </summary>
		/// <param name="pBuffer">Pointer to a memory location that contains record.</param>
		/// <param name="bufferSize">Size of memory in bytes, that contains record.</param>
		/// <exception cref="NBiometricException">If <paramref name="pBuffer"/> does not contain <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="bufferSize"/> is less than zero.</exception>
		public static void Check(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0)
				throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");

			NResult.Check(NERecordCheck(pBuffer, new UIntPtr((uint)bufferSize)));
		}

		/// <summary>
		/// Checks memory data if it is <see cref="NERecord"/>.
		/// </summary>
		/// <param name="buffer">Memory that contains record.</param>
		/// <exception cref="NBiometricException"><paramref name="buffer"/> does not contain <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="buffer"/> is <B>null</B> reference.</exception>
		public static void Check(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			GCHandle hpBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				Check(hpBuffer.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				hpBuffer.Free();
			}
		}

		/// <summary>
		/// Gets width of the picture that is base of <see cref="NERecord"/>.
		/// </summary>
		/// <param name="pBuffer">Pointer to a memory location with record.</param>
		/// <param name="bufferSize">Size of memory in bytes, which contains record.</param>
		/// <returns><see cref="NERecord"/> width.</returns>
		/// <exception cref="NBiometricException">If <paramref name="pBuffer"/> does not contain <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="bufferSize"/> is less than zero.</exception>
		public static ushort GetWidth(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");

			ushort width;
			NResult.Check(NERecordGetWidthMem(pBuffer, new UIntPtr((uint)bufferSize), out width));
			return width;
		}

		/// <summary>
		/// Gets width of the picture that is base of <see cref="NERecord"/>.
		/// </summary>
		/// <param name="buffer">Memory with record.</param>
		/// <returns><see cref="NERecord"/> width.</returns>
		/// <exception cref="NBiometricException"><paramref name="buffer"/> does not contain <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="buffer"/> is <B>null</B> reference.</exception>
		public static ushort GetWidth(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			GCHandle hpBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return GetWidth(hpBuffer.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				hpBuffer.Free();
			}
		}

		/// <summary>
		/// Gets height of the picture that is base of <see cref="NERecord"/>.
		/// </summary>
		/// <param name="pBuffer">Pointer to a memory location with record.</param>
		/// <param name="bufferSize">Size of memory in bytes, which contains record.</param>
		/// <returns><see cref="NERecord"/> height.</returns>
		/// <exception cref="NBiometricException">If <paramref name="pBuffer"/> does not contain <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="bufferSize"/> is less than zero.</exception>
		public static ushort GetHeight(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");

			ushort height;
			NResult.Check(NERecordGetHeightMem(pBuffer, new UIntPtr((uint)bufferSize), out height));
			return height;
		}

		/// <summary>
		/// Gets height of the picture that is base of <see cref="NERecord"/>.
		/// </summary>
		/// <param name="buffer">Memory with record.</param>
		/// <returns><see cref="NERecord"/> height.</returns>
		/// <exception cref="NBiometricException"><paramref name="buffer"/> does not contain <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="buffer"/> is <B>null</B> reference.</exception>
		public static ushort GetHeight(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			GCHandle hpBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return GetHeight(hpBuffer.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				hpBuffer.Free();
			}
		}

		/// <summary>
		/// Gets position of the subject whose eyes are base of <see cref="NERecord"/>.
		/// </summary>
		/// <param name="pBuffer">Pointer to a memory location with record.</param>
		/// <param name="bufferSize">Size of memory in bytes, which contains record.</param>
		/// <returns><see cref="NERecord"/> position.</returns>
		/// <exception cref="NBiometricException">If <paramref name="pBuffer"/> does not contain <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="bufferSize"/> is less than zero.</exception>
		public static NEPosition GetPosition(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");

			NEPosition position;
			NResult.Check(NERecordGetPositionMem(pBuffer, new UIntPtr((uint)bufferSize), out position));
			return position;
		}

		/// <summary>
		/// Gets position of the subject whose eyes are base of <see cref="NERecord"/>.
		/// </summary>
		/// <param name="buffer">Memory with record.</param>
		/// <returns><see cref="NERecord"/> position.</returns>
		/// <exception cref="NBiometricException"><paramref name="buffer"/> does not contain <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="buffer"/> is <B>null</B> reference.</exception>
		public static NEPosition GetPosition(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			GCHandle hpBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return GetPosition(hpBuffer.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				hpBuffer.Free();
			}
		}

		/// <summary>
		/// Gets quality of <see cref="NERecord"/>.
		/// </summary>
		/// <param name="pBuffer">Pointer to a memory location with record.</param>
		/// <param name="bufferSize">Size of memory in bytes, which contains record.</param>
		/// <returns><see cref="NERecord"/> quality.</returns>
		/// <exception cref="NBiometricException">If <paramref name="pBuffer"/> does not contain <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="bufferSize"/> is less than zero.</exception>
		public static byte GetQuality(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");

			byte quality;
			NResult.Check(NERecordGetQualityMem(pBuffer, new UIntPtr((uint)bufferSize), out quality));
			return quality;
		}

		/// <summary>
		/// Gets quality of <see cref="NERecord"/>.
		/// </summary>
		/// <param name="buffer">Memory with record.</param>
		/// <returns><see cref="NERecord"/> quality.</returns>
		/// <exception cref="NBiometricException"><paramref name="buffer"/> does not contain <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="buffer"/> is <B>null</B> reference.</exception>
		public static byte GetQuality(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			GCHandle hpBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return GetQuality(hpBuffer.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				hpBuffer.Free();
			}
		}

		/// <summary>
		/// Gets CBEFF product type of the CBEFF BDB, written when saving this <see cref="NERecord"/>.
		/// </summary>
		/// <param name="pBuffer">Pointer to a memory location with record.</param>
		/// <param name="bufferSize">Size of memory in bytes, which contains record.</param>
		/// <returns><see cref="NERecord"/> CBEFF product type, written when saving to CBEFF BDB.</returns>
		/// <exception cref="NBiometricException">If <paramref name="pBuffer"/> does not contain <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="bufferSize"/> is less than zero.</exception>
		public static ushort GetCbeffProductType(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");

			ushort cbeffProductType;
			NResult.Check(NERecordGetCbeffProductTypeMem(pBuffer, new UIntPtr((uint)bufferSize), out cbeffProductType));
			return cbeffProductType;
		}

		/// <summary>
		/// Gets CBEFF product type of the CBEFF BDB, written when saving this <see cref="NERecord"/>.
		/// </summary>
		/// <param name="buffer">Memory with record.</param>
		/// <returns><see cref="NERecord"/> CBEFF product type, written when saving to CBEFF BDB.</returns>
		/// <exception cref="NBiometricException"><paramref name="buffer"/> does not contain <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="buffer"/> is <B>null</B> reference.</exception>
		public static ushort GetCbeffProductType(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			GCHandle hpBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return GetCbeffProductType(hpBuffer.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				hpBuffer.Free();
			}
		}

		/// <summary>
		/// Instantiates <see cref="NERecord"/> object wrapping a native handle
		/// </summary>
		/// <param name="handle">Native handle.</param>
		/// <returns><see cref="NERecord"/> object represented with NTemplates handle.</returns>
		public static NERecord FromHandle(IntPtr handle)
		{
			return FromHandle(handle, true);
		}

		/// <summary>
		/// Instantiates <see cref="NERecord"/> object wrapping a native handle
		/// </summary>
		/// <param name="handle">Native handle.</param>
		/// <param name="ownsHandle"><B>true</B> if instance owns handle; otherwise <B>false</B>.</param>
		/// <returns><see cref="NERecord"/> object represented with NTemplates handle.</returns>
		public static NERecord FromHandle(IntPtr handle, bool ownsHandle)
		{
			NERecord instance = new NERecord(handle, false);
			if (ownsHandle)
				instance.ClaimHandle();
			return instance;
		}

		#endregion

		#region Public fields

		public static readonly NNativeType NativeType = new NNativeType(NERecordTypeOf());

		#endregion

		#region Private Constructors

		private NERecord(IntPtr handle, bool claimHandle)
			: base(handle, NativeType, claimHandle)
		{
		}

		#endregion

		#region Public constructors

		/// <summary>
		/// Creates an empty feature-record.
		/// </summary>
		public NERecord()
			: this(0)
		{
		}

		/// <summary>
		/// Creates an empty feature-record.
		/// </summary>
		/// <param name="flags">Flags</param>
		public NERecord(uint flags)
			: this(Create(flags), true)
		{
		}

		/// <summary>
		/// Instantiates <see cref="NERecord"/> reproducing saved object by passing record location and size.
		/// </summary>
		/// <param name="pBuffer">Pointer to a memory location with saved <see cref="NERecord"/>.</param>
		/// <param name="bufferLength">Length of memory in bytes, which contains saved record.</param>
		/// <exception cref="NBiometricException">If <paramref name="pBuffer"/> does not contain valid <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="bufferLength"/> is less than zero.</exception>
		public NERecord(IntPtr pBuffer, int bufferLength)
			: this(Create(pBuffer, bufferLength, 0), true)
		{
		}

		/// <summary>
		/// Instantiates <see cref="NERecord"/> reproducing saved object by passing record location and size.
		/// </summary>
		/// <param name="pBuffer">Pointer to a memory location with saved <see cref="NERecord"/>.</param>
		/// <param name="bufferLength">Length of memory in bytes, which contains saved record.</param>
		/// <param name="flags">Flags that define how to load.</param>
		/// <exception cref="NBiometricException">If <paramref name="pBuffer"/> does not contain valid <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="bufferLength"/> is less than zero.</exception>
		public NERecord(IntPtr pBuffer, int bufferLength, uint flags)
			: this(Create(pBuffer, bufferLength, flags), true)
		{
		}

		/// <summary>
		/// Instantiates <see cref="NERecord"/> reproducing saved object by passing record location and size.
		/// </summary>
		/// <param name="pBuffer">Pointer to a memory location with saved <see cref="NERecord"/>.</param>
		/// <param name="bufferLength">Length of memory in bytes, which contains saved record.</param>
		/// <param name="info"><see cref="NERecordInfo"/> to fill with data or <B>null</B> reference.</param>
		/// <exception cref="NBiometricException">If <paramref name="pBuffer"/> does not contain valid <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="bufferLength"/> is less than zero.</exception>
		public NERecord(IntPtr pBuffer, int bufferLength, out NERecordInfo info)
			: this(pBuffer, bufferLength, 0, out info)
		{
		}

		/// <summary>
		/// Instantiates <see cref="NERecord"/> reproducing saved object by passing record location and size.
		/// </summary>
		/// <param name="pBuffer">Pointer to a memory location with saved <see cref="NERecord"/>.</param>
		/// <param name="bufferLength">Length of memory in bytes, which contains saved record.</param>
		/// <param name="flags">Flags that define how to load.</param>
		/// <param name="info"><see cref="NERecordInfo"/> to fill with data or <B>null</B> reference.</param>
		/// <exception cref="NBiometricException">If <paramref name="pBuffer"/> does not contain valid <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="bufferLength"/> is less than zero.</exception>
		public NERecord(IntPtr pBuffer, int bufferLength, uint flags, out NERecordInfo info)
			: this(Create(pBuffer, bufferLength, flags, out info), true)
		{
		}

		/// <summary>
		/// Instantiates <see cref="NERecord"/> reproducing saved object by passing record buffer.
		/// </summary>
		/// <param name="buffer">Memory, which contains saved <see cref="NERecord"/>.</param>
		/// <exception cref="NBiometricException">If <paramref name="buffer"/> does not contain valid <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="buffer"/> is <B>null</B> reference.</exception>
		public NERecord(byte[] buffer)
			: this(Create(buffer, 0), true)
		{
		}

		/// <summary>
		/// Instantiates <see cref="NERecord"/> reproducing saved object by passing record buffer.
		/// </summary>
		/// <param name="buffer">Memory, which contains saved <see cref="NERecord"/>.</param>
		/// <param name="flags">Flags that define how to load.</param>
		/// <exception cref="NBiometricException">If <paramref name="buffer"/> does not contain valid <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="buffer"/> is <B>null</B> reference.</exception>
		public NERecord(byte[] buffer, uint flags)
			: this(Create(buffer, flags), true)
		{
		}

		/// <summary>
		/// Instantiates <see cref="NERecord"/> reproducing saved object by passing record buffer.
		/// </summary>
		/// <param name="buffer">Memory, which contains saved <see cref="NERecord"/>.</param>
		/// <param name="info"><see cref="NERecordInfo"/> to fill with data or <B>null</B> reference.</param>
		/// <exception cref="NBiometricException">If <paramref name="buffer"/> does not contain valid <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="buffer"/> is <B>null</B> reference.</exception>
		public NERecord(byte[] buffer, out NERecordInfo info)
			: this(buffer, 0, out info)
		{
		}

		/// <summary>
		/// Instantiates <see cref="NERecord"/> reproducing saved object by passing record buffer.
		/// </summary>
		/// <param name="buffer">Memory, which contains saved <see cref="NERecord"/>.</param>
		/// <param name="flags">Flags that define how to load.</param>
		/// <param name="info"><see cref="NERecordInfo"/> to fill with data or <B>null</B> reference.</param>
		/// <exception cref="NBiometricException">If <paramref name="buffer"/> does not contain valid <see cref="NERecord"/>.</exception>
		/// <exception cref="System.ArgumentNullException"><paramref name="buffer"/> is <B>null</B> reference.</exception>
		public NERecord(byte[] buffer, uint flags, out NERecordInfo info)
			: this(Create(buffer, flags, out info), true)
		{
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Calculates the size of this <see cref="NERecord"/> in bytes.
		/// </summary>
		/// <param name="flags">Flags that define how record is calculated.</param>
		/// <returns>Size of in-memory packed record in bytes.</returns>
		/// <exception cref="NBiometricException">Failed to get the size.</exception>
		public int GetSize(uint flags)
		{
			UIntPtr length;
			NResult.Check(NERecordGetSize(Handle, flags, out length));
			GC.KeepAlive(this);
			return (int)length.ToUInt32();
		}

		/// <summary>
		/// Calculates the size of this <see cref="NERecord"/> in bytes.
		/// </summary>
		/// <returns>Size of in-memory packed record in bytes.</returns>
		/// <exception cref="NBiometricException">Failed to get the size.</exception>
		public int GetSize()
		{
			return GetSize(0);
		}

		/// <summary>
		/// Saves this <see cref="NERecord"/> object to provided buffer.
		/// </summary>
		/// <param name="pBuffer">A pointer to buffer, where <see cref="NERecord"/> object will be saved.</param>
		/// <param name="bufferSize">Size of buffer located at <paramref name="pBuffer"/>. Should be at least <see cref="NERecord.GetSize()"/> bytes long.</param>
		/// <param name="flags">Flags that define how to save.</param>
		/// <returns>Number of bytes written into the buffer.</returns>
		/// <exception cref="NBiometricException">Failed to save the record; <paramref name="pBuffer"/> may be too small to save this instance.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="bufferSize"/> is less than zero.</exception>
		public int Save(IntPtr pBuffer, int bufferSize, uint flags)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			UIntPtr value;
			NResult.Check(NERecordSaveToMemory(Handle, pBuffer, new UIntPtr((uint)bufferSize), flags, out value));

			GC.KeepAlive(this);
			return (int)value.ToUInt32();
		}

		/// <summary>
		/// Saves this <see cref="NERecord"/> object to provided buffer.
		/// </summary>
		/// <param name="buffer">A memory where object will be saved to. Should be at least <see cref="NERecord.GetSize()"/> bytes long.</param>
		/// <param name="flags">Flags that define how to save.</param>
		/// <returns>Number of bytes written into the buffer.</returns>
		/// <exception cref="NBiometricException">Failed to save the record; <paramref name="buffer"/> may be too small to save this instance.</exception>
		public int Save(byte[] buffer, uint flags)
		{
			if (buffer == null)
				return Save(IntPtr.Zero, 0, flags);

			GCHandle hpData = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Save(hpData.AddrOfPinnedObject(), buffer.Length, flags);
			}
			finally
			{
				hpData.Free();
			}
		}

		/// <summary>
		/// Saves this record instance to buffer.
		/// </summary>
		/// <param name="flags">Flags that define how to save.</param>
		/// <returns>Buffer containing saved record.</returns>
		/// <exception cref="NBiometricException">Failed to save record.</exception>
		public byte[] Save(uint flags)
		{
			int length = GetSize(flags);
			byte[] buffer = new byte[length];
			if (Save(buffer, flags) != length) throw new Exception("Packed and calculated size of NERecord do not match");
			return buffer;
		}

		/// <summary>
		/// Saves this <see cref="NERecord"/> object to provided buffer.
		/// </summary>
		/// <param name="pBuffer">A pointer to buffer, where <see cref="NERecord"/> object will be saved.</param>
		/// <param name="bufferSize">Size of buffer located at <paramref name="pBuffer"/>. Should be at least <see cref="NERecord.GetSize()"/> bytes long.</param>
		/// <returns>Number of bytes written into the buffer.</returns>
		/// <exception cref="NBiometricException">Failed to save the record; <paramref name="pBuffer"/> may be too small to save this instance.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="bufferSize"/> is less than zero.</exception>
		public int Save(IntPtr pBuffer, int bufferSize)
		{
			return Save(pBuffer, bufferSize, 0);
		}

		/// <summary>
		/// Saves this <see cref="NERecord"/> object to provided buffer.
		/// </summary>
		/// <param name="buffer">A memory where object will be saved to. Should be at least <see cref="NERecord.GetSize()"/> bytes long.</param>
		/// <returns>Number of bytes written into the buffer.</returns>
		/// <exception cref="NBiometricException">Failed to save the record.</exception>
		public int Save(byte[] buffer)
		{
			return Save(buffer, 0);
		}

		/// <summary>
		/// Saves this record instance to buffer.
		/// </summary>
		/// <returns>Buffer containing saved record.</returns>
		/// <exception cref="NBiometricException">Failed to save record.</exception>
		public byte[] Save()
		{
			return Save(0);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets width of the picture that is base of this <see cref="NERecord"/> object.
		/// </summary>
		public ushort Width
		{
			get
			{
				ushort value;
				NResult.Check(NERecordGetWidth(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}

		/// <summary>
		/// Gets height of the picture that is base of this <see cref="NERecord"/> object.
		/// </summary>
		public ushort Height
		{
			get
			{
				ushort value;
				NResult.Check(NERecordGetHeight(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}

		/// <summary>
		/// Gets or sets position of the subject whose eyes are base of this <see cref="NERecord"/> object.
		/// </summary>
		public NEPosition Position
		{
			get
			{
				NEPosition value;
				NResult.Check(NERecordGetPosition(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				NResult.Check(NERecordSetPosition(Handle, value));
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Gets or sets quality of this <see cref="NERecord"/> object.
		/// </summary>
		public byte Quality
		{
			get
			{
				byte value;
				NResult.Check(NERecordGetQuality(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				NResult.Check(NERecordSetQuality(Handle, value));
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Gets or sets CBEFF product type of the CBEFF BDB of this <see cref="NERecord"/> object.
		/// </summary>
		public ushort CbeffProductType
		{
			get
			{
				ushort value;
				NResult.Check(NERecordGetCbeffProductType(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				NResult.Check(NERecordSetCbeffProductType(Handle, value));
				GC.KeepAlive(this);
			}
		}

		#endregion

		#region ICloneable Members

		/// <include file='ICloneable.xml' path='Documentation/doc[@for="ICloneable.Clone"]/*' />
		public object Clone()
		{
			IntPtr clone;
			NResult.Check(NERecordClone(Handle, out clone));
			GC.KeepAlive(this);
			try
			{
				return NERecord.FromHandle(clone);
			}
			catch
			{
				NObject.Free(clone);
				throw;
			}
		}

		#endregion
	}
}
