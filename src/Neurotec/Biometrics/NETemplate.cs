using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public sealed class NETemplate : NObject, ICloneable
	{
		#region Public constants

		public const int MaxRecordCount = 255;

		public const uint FlagProcessFirstRecordOnly = 0x0100;

		#endregion
		
		#region Public static fields

		public static readonly NNativeType NativeType = new NNativeType(NETemplateTypeOf());

		#endregion

		#region Imports

		[DllImport("NTemplates")]
		private static extern IntPtr NETemplateTypeOf();

		#region Statics
		[DllImport("NTemplates")]
		private static extern int NETemplateCalculateSize([In] int recordCount, [In] UIntPtr[] recordSizes, [Out] out UIntPtr size);

		[DllImport("NTemplates")]
		private static extern int NETemplatePack([In] int recordCount, [In] IntPtr[] pRecords, [In] UIntPtr[] recordSizes, [In] IntPtr pBuffer, [In] UIntPtr bufferSize, [Out] out UIntPtr size);

		[DllImport("NTemplates")]
		private static extern int NETemplateUnpack([In] IntPtr pBuffer, [In] UIntPtr bufferSize, [Out] out byte majorVersion, [Out] out byte minorVersion, [Out] out uint size, [Out] out byte headerSize, [Out] out int recordCount, [Out] IntPtr[] pRecords, [Out] UIntPtr[] recordSizes);
		
		[DllImport("NTemplates")]
		private static extern int NETemplateCheck([In] IntPtr pBuffer, [In] UIntPtr bufferSize);

		[DllImport("NTemplates")]
		private static extern int NETemplateGetRecordCountMem([In] IntPtr pBuffer, [In] UIntPtr bufferSize, [Out] out int value);
		#endregion

		#region Instance
		[DllImport("NTemplates")]
		private static extern int NETemplateCreateEx(UInt32 flags, out IntPtr hFTemplate);

		[DllImport("NTemplates")]
		private static extern int NETemplateCreateFromMemory([In] IntPtr pBuffer, [In] UIntPtr bufferSize, [In] uint flags, [Out] [MarshalAs(UnmanagedType.LPStruct)] NETemplateInfo.InfoData info, out IntPtr hFTemplate);

		#region Others
		[DllImport("NTemplates")]
		private static extern int NETemplateClone(IntPtr hTemplate, out IntPtr hClonedTemplate);

		[DllImport("NTemplates")]
		private static extern int NETemplateGetSize([In] IntPtr hFTemplate, [In] uint flags, [Out] out UIntPtr size);

		[DllImport("NTemplates")]
		private static extern int NETemplateSaveToMemory([In] IntPtr hFTemplate, [In] IntPtr pBuffer, [In] UIntPtr bufferSize, [In] uint flags, [Out] out UIntPtr size);
		#endregion
		#endregion
		#endregion

		#region Constructor and Create

		private static IntPtr Create(UInt32 flags)
		{
			IntPtr handle;
			NResult.Check(NETemplateCreateEx(flags, out handle));
			return handle;
		}

		private static IntPtr Create(IntPtr pBuffer, int bufferSize, uint flags, out NETemplateInfo info)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			NETemplateInfo.InfoData infoData = new NETemplateInfo.InfoData();
			IntPtr handle;
			NResult.Check(NETemplateCreateFromMemory(pBuffer, (UIntPtr)bufferSize, flags, infoData, out handle));
			info = new NETemplateInfo(infoData, true);
			return handle;
		}

		// byte[] version
		private static IntPtr Create(byte[] buffer, uint flags, out NETemplateInfo info)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle buf = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Create(buf.AddrOfPinnedObject(), buffer.Length, flags, out info);
			}
			finally
			{
				buf.Free();
			}
		}

		private static IntPtr Create(IntPtr pBuffer, int bufferSize, uint flags)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			IntPtr handle;
			NResult.Check(NETemplateCreateFromMemory(pBuffer, (UIntPtr)bufferSize, flags, null, out handle));
			return handle;
		}

		// byte[] version
		private static IntPtr Create(byte[] buffer, uint flags)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle buf = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Create(buf.AddrOfPinnedObject(), buffer.Length, flags);
			}
			finally
			{
				buf.Free();
			}
		}
		#endregion

		#region Public static methods

		#region Statics

		public static int CalculateSize(int[] recordSizes)
		{
			if (recordSizes == null) throw new ArgumentNullException("recordSizes");
			int recordCount = recordSizes.Length;
			UIntPtr[] sizes = new UIntPtr[recordCount];
			for (int i = 0; i != recordCount; i++)
			{
				if (recordSizes[i] < 0) throw new ArgumentException("One of recordSizes is less than zero", "recordSizes");
				sizes[i] = (UIntPtr)recordSizes[i];
			}
			UIntPtr size;
			NResult.Check(NETemplateCalculateSize(recordCount, sizes, out size));
			return (int)size.ToUInt32();
		}

		public static byte[] Pack(IntPtr[] pRecords, int[] recordSizes)
		{
			if (pRecords == null) pRecords = new IntPtr[0];
			if (recordSizes == null) recordSizes = new int[0];
			int recordCount = pRecords.Length;
			if (recordCount != recordSizes.Length) throw new ArgumentException("records and recordSizes lengths do not match");
			UIntPtr[] sizes = new UIntPtr[recordCount];
			for (int i = 0; i != recordCount; i++)
			{
				if (recordSizes[i] < 0) throw new ArgumentException("One of recordSizes is less than zero", "recordSizes");
				sizes[i] = (UIntPtr) recordSizes[i];
			}
			UIntPtr bufSize;
			NResult.Check(NETemplateCalculateSize(recordCount, sizes, out bufSize));
			byte[] buffer = new byte[(int)bufSize];
			GCHandle buf = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				UIntPtr size;
				NResult.Check(NETemplatePack(recordCount, pRecords, sizes, buf.AddrOfPinnedObject(), bufSize, out size));
				if (bufSize != size) throw new Exception("Packed and calculated size of NETemplate do not match");
			}
			finally
			{
				buf.Free();
			}
			return buffer;
		}

		public static byte[] Pack(params byte[][] records)
		{
			if (records == null) records = new byte[0][];
			int recordCount = records.Length;
			GCHandle[] bufs = new GCHandle[recordCount];
			IntPtr[] ptrs = new IntPtr[recordCount];
			int[] sizes = new int[recordCount];
			try 
			{
				for (int i = 0; i != recordCount; i++)
				{
					if (records[i] == null) throw new ArgumentException();
					bufs[i] = GCHandle.Alloc(records[i], GCHandleType.Pinned);
					ptrs[i] = bufs[i].AddrOfPinnedObject();
					sizes[i] = records[i].Length;
				}
				return Pack(ptrs, sizes);
			}
			finally
			{
				for (int i = 0; i != recordCount; i++)
				{
					if (bufs[i].IsAllocated) bufs[i].Free();
				}
			}
		}
		
		[CLSCompliant(false)]
		public static int Unpack(IntPtr pBuffer, int bufferSize, out byte majorVersion, out byte minorVersion, out uint size, out byte headerSize, out IntPtr[] pRecords, out int[] recordSizes)
		{
			UIntPtr nativeBufferSize = (UIntPtr)bufferSize;
			int recordCount;
			IntPtr[] recs = new IntPtr[MaxRecordCount];
			UIntPtr[] sizes = new UIntPtr[MaxRecordCount];
			NResult.Check(NETemplateUnpack(pBuffer, nativeBufferSize, out majorVersion, out minorVersion, out size, out headerSize, out recordCount, recs, sizes));
			pRecords = new IntPtr[recordCount];
			recordSizes = new int[recordCount];
			for (int i = 0; i != recordCount; i++)
			{
				pRecords[i] = recs[i];
				recordSizes[i] = (int)sizes[i].ToUInt32();
			}
			return recordCount;
		}

		public static void Unpack(IntPtr pBuffer, int bufferSize, out byte majorVersion, out byte minorVersion, out uint size, out byte headerSize, out byte[][] records)
		{
			IntPtr[] recs;
			int[] sizes;
			int recordCount = Unpack(pBuffer, bufferSize, out majorVersion, out minorVersion, out size, out headerSize, out recs, out sizes);
			records = new byte[recordCount][];
			for (int i = 0; i != recordCount; i++)
			{
				records[i] = new byte[sizes[i]];
				Marshal.Copy(recs[i], records[i], 0, sizes[i]);
			}
		}

		public static int Unpack(byte[] buffer, out byte majorVersion, out byte minorVersion, out uint size, out byte headerSize, out IntPtr[] pRecords, out int[] recordSizes)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			// The buffer stays pinned: the returned pointers point into it.
			GCHandle buf = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Unpack(buf.AddrOfPinnedObject(), buffer.Length, out majorVersion, out minorVersion, out size, out headerSize, out pRecords, out recordSizes);
			}
			catch
			{
				buf.Free();
				throw;
			}
		}

		public static void Unpack(byte[] buffer, out byte majorVersion, out byte minorVersion, out uint size, out byte headerSize, out byte[][] records)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle buf = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				Unpack(buf.AddrOfPinnedObject(), buffer.Length, out majorVersion, out minorVersion, out size, out headerSize, out records);
			}
			finally
			{
				buf.Free();
			}
		}

		public static void Check(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			NResult.Check(NETemplateCheck(pBuffer, (UIntPtr)bufferSize));
		}

		public static void Check(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle data = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				Check(data.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				data.Free();
			}
		}

		[CLSCompliant(false)]
		public static int GetRecordCount(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			int value;
			NResult.Check(NETemplateGetRecordCountMem(pBuffer, (UIntPtr)bufferSize, out value));
			return value;
		}

		public static int GetRecordCount(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return GetRecordCount(bufferHandle.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				bufferHandle.Free();
			}
		}
		#endregion

		public static NETemplate FromHandle(IntPtr handle)
		{
			return FromHandle(handle, true);
		}

		public static NETemplate FromHandle(IntPtr handle, bool ownsHandle)
		{
			NETemplate template = new NETemplate(handle, false);
			if (ownsHandle)
			{
				template.ClaimHandle();
			}
			return template;
		}

		#endregion

		private NETemplate.RecordCollection records;

		private NETemplate(IntPtr handle, bool claimHandle) : base(handle, NativeType, claimHandle)
		{
			this.records = new RecordCollection(this);
		}

		public NETemplate(): this(0)
		{
		}

		public NETemplate(UInt32 flags): this(Create(flags), true)
		{
		}

		[CLSCompliant(false)]
		public NETemplate(IntPtr pBuffer, int bufferLength): this(Create(pBuffer, bufferLength, 0), true)
		{
		}

		[CLSCompliant(false)]
		public NETemplate(IntPtr pBuffer, int bufferLength, uint flags): this(Create(pBuffer, bufferLength, flags), true)
		{
		}

		[CLSCompliant(false)]
		public NETemplate(IntPtr pBuffer, int bufferLength, out NETemplateInfo info): this(pBuffer, bufferLength, 0, out info)
		{
		}

		[CLSCompliant(false)]
		public NETemplate(IntPtr pBuffer, int bufferLength, uint flags, out NETemplateInfo info): this(Create(pBuffer, bufferLength, flags, out info), true)
		{
		}

		public NETemplate(byte[] buffer): this(Create(buffer, 0), true)
		{
		}

		public NETemplate(byte[] buffer, uint flags): this(Create(buffer, flags), true)
		{
		}

		public NETemplate(byte[] buffer, out NETemplateInfo info): this(buffer, 0, out info)
		{
		}

		public NETemplate(byte[] buffer, uint flags, out NETemplateInfo info): this(Create(buffer, flags, out info), true)
		{
		}

		#region Public properties

		public RecordCollection Records
		{
			get
			{
				Check();
				return records;
			}
		}

		#endregion

		#region Public methods

		public int GetSize(uint flags)
		{
			UIntPtr size;
			NResult.Check(NETemplateGetSize(Handle, flags, out size));
			GC.KeepAlive(this);
			return (int)size.ToUInt32();
		}

		public int GetSize()
		{
			return GetSize(0);
		}

		[CLSCompliant(false)]
		public int Save(IntPtr pBuffer, int bufferSize, uint flags)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			UIntPtr size;
			NResult.Check(NETemplateSaveToMemory(Handle, pBuffer, (UIntPtr)bufferSize, flags, out size));
			GC.KeepAlive(this);
			return (int)size;
		}

		public int Save(byte[] buffer, uint flags)
		{
			if (buffer == null) return Save(IntPtr.Zero, 0, flags);
			GCHandle data = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Save(data.AddrOfPinnedObject(), buffer.Length, flags);
			}
			finally
			{
				data.Free();
			}
		}

		public byte[] Save(uint flags)
		{
			int size = GetSize(flags);
			byte[] buffer = new byte[size];
			if (Save(buffer, flags) != size) throw new Exception("Packed and calculated size of NETemplate do not match");
			return buffer;
		}

		[CLSCompliant(false)]
		public int Save(IntPtr pBuffer, int bufferSize)
		{
			return Save(pBuffer, bufferSize, 0);
		}

		public int Save(byte[] buffer)
		{
			return Save(buffer, 0);
		}

		public byte[] Save()
		{
			return Save(0);
		}

		#endregion

		#region Protected methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ReleaseCollection(records);
			}
			records = null;
			base.Dispose(disposing);
		}

		#endregion

		#region IClonable

		public object Clone()
		{
			IntPtr handle;
			NResult.Check(NETemplateClone(Handle, out handle));
			GC.KeepAlive(this);
			try
			{
				return NETemplate.FromHandle(handle);
			}
			catch
			{
				Free(handle);
				throw;
			}
		}

		#endregion

		public sealed class RecordCollection : NObjectCollection<NERecord>
		{
			#region Imports
			[DllImport("NTemplates")]
			private static extern int NETemplateGetRecordCount(IntPtr hFTemplate, out int value);
			[DllImport("NTemplates")]
			private static extern int NETemplateGetRecord(IntPtr hFTemplate, int index, out IntPtr value);
			[DllImport("NTemplates")]
			private static extern int NETemplateGetRecordCapacity(IntPtr hTemplate, out int value);
			[DllImport("NTemplates")]
			private static extern int NETemplateSetRecordCapacity(IntPtr hTemplate, int value);
			[DllImport("NTemplates")]
			private static extern int NETemplateAddRecord(IntPtr hTemplate, ushort width, ushort height, uint flags, out IntPtr hRecord);
			[DllImport("NTemplates")]
			private static extern int NETemplateAddRecordFromMemory(IntPtr hTemplate, IntPtr pBuffer, UIntPtr bufferSize, uint flags, out IntPtr hRecord);
			[DllImport("NTemplates")]
			private static extern int NETemplateAddRecordCopy(IntPtr hTemplate, IntPtr hSrcRecord, out IntPtr hRecord);
			[DllImport("NTemplates")]
			private static extern int NETemplateRemoveRecord(IntPtr hTemplate, int index);
			[DllImport("NTemplates")]
			private static extern int NETemplateClearRecords(IntPtr hTemplate);
			#endregion

			#region Private static methods

			private static NERecord FromHandle(IntPtr handle)
			{
				return NERecord.FromHandle(handle, false);
			}

			#endregion

			#region Internal constructors and finalizers

			internal RecordCollection(NETemplate owner)
				: base(owner, NETemplateGetRecordCount, NETemplateGetRecord, FromHandle,
				NETemplateGetRecordCapacity, NETemplateSetRecordCapacity, NETemplateRemoveRecord, null, NETemplateClearRecords)
			{
			}
			#endregion

			#region Public methods

			public NERecord Add(ushort width, ushort height)
			{
				return Add(width, height, 0);
			}

			public NERecord Add(ushort width, ushort height, uint flags)
			{
				IntPtr handle;
				NResult.Check(NETemplateAddRecord(Owner.Handle, width, height, flags, out handle));
				GC.KeepAlive(Owner);
				try
				{
					return AddItem(handle);
				}
				catch
				{
					NETemplateRemoveRecord(Owner.Handle, Count - 1);
					GC.KeepAlive(Owner);
					throw;
				}
			}

			public NERecord Add(byte[] buffer)
			{
				return Add(buffer, 0);
			}

			public NERecord Add(byte[] buffer, uint flags)
			{
				if (buffer == null) throw new ArgumentNullException("buffer");
				GCHandle data = GCHandle.Alloc(buffer, GCHandleType.Pinned);
				try
				{
					IntPtr handle;
					NResult.Check(NETemplateAddRecordFromMemory(Owner.Handle, data.AddrOfPinnedObject(), (UIntPtr)buffer.Length, flags, out handle));
					GC.KeepAlive(Owner);
					try
					{
						return AddItem(handle);
					}
					catch
					{
						NETemplateRemoveRecord(Owner.Handle, Count - 1);
						GC.KeepAlive(Owner);
						throw;
					}
				}
				finally
				{
					data.Free();
				}
			}

			public NERecord AddCopy(NERecord srcRecord)
			{
				if (srcRecord == null) throw new ArgumentNullException("srcRecord");
				IntPtr handle;
				NResult.Check(NETemplateAddRecordCopy(Owner.Handle, srcRecord.Handle, out handle));
				GC.KeepAlive(Owner);
				GC.KeepAlive(srcRecord);
				try
				{
					return AddItem(handle);
				}
				catch
				{
					NETemplateRemoveRecord(Owner.Handle, Count - 1);
					GC.KeepAlive(Owner);
					throw;
				}
			}
			#endregion
		}
	}
}
