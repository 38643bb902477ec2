using System;
using System.Runtime.InteropServices;
using Neurotec;

namespace Neurotec.Biometrics
{
	public sealed class NLTemplate : NObject, ICloneable
	{
		public const int MaxRecordCount = 255;
		public const uint FlagProcessFirstRecordOnly = 0x00000100;
		public static readonly NNativeType NativeType = new NNativeType(NLTemplateTypeOf());

		public sealed class RecordCollection : NObjectCollection<NLRecord>
		{
			#region Native methods
			[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
			private static extern int NLTemplateGetRecordCount(/*HNLTemplate*/IntPtr hFTemplate, out /*int*/int value);
			[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
			private static extern int NLTemplateGetRecord(/*HNLTemplate*/IntPtr hFTemplate, /*int*/int index, out /*HNLRecord*/IntPtr value);
			[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
			private static extern int NLTemplateGetRecordCapacity(/*HNLTemplate*/IntPtr hTemplate, out /*int*/int value);
			[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
			private static extern int NLTemplateSetRecordCapacity(/*HNLTemplate*/IntPtr hTemplate, /*int*/int value);
			[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
			private static extern int NLTemplateAddRecord(/*HNLTemplate*/IntPtr hTemplate, /*NLRecordFlags*/uint flags, out /*HNLRecord*/IntPtr hRecord);
			[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
			private static extern int NLTemplateAddRecordFromMemory(/*HNLTemplate*/IntPtr hTemplate, /*const void * */IntPtr pBuffer, /*size_t*/UIntPtr bufferSize, /*NLRecordFlags*/uint flags, out /*HNLRecord*/IntPtr hRecord);
			[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
			private static extern int NLTemplateAddRecordCopy(/*HNLTemplate*/IntPtr hTemplate, /*HNLRecord*/IntPtr hSrcRecord, out /*HNLRecord*/IntPtr hRecord);
			[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
			private static extern int NLTemplateRemoveRecord(/*HNLTemplate*/IntPtr hTemplate, /*int*/int index);
			[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
			private static extern int NLTemplateClearRecords(/*HNLTemplate*/IntPtr hTemplate);
			#endregion

			private static NLRecord FromHandle(IntPtr handle) => NLRecord.FromHandle(handle, false);

			internal RecordCollection(NLTemplate owner)
				: base(owner, NLTemplateGetRecordCount, NLTemplateGetRecord, FromHandle, NLTemplateGetRecordCapacity, NLTemplateSetRecordCapacity, NLTemplateRemoveRecord, null, NLTemplateClearRecords)
			{
			}

			public NLRecord Add()
			{
				return Add(0u);
			}

			public NLRecord Add(uint flags)
			{
				IntPtr recordHandle;
				NResult.Check(NLTemplateAddRecord(Owner.Handle, flags, out recordHandle));
				GC.KeepAlive(Owner);

				try
				{
					return AddItem(recordHandle);
				}
				catch
				{
					NLTemplateRemoveRecord(Owner.Handle, Count - 1);
					GC.KeepAlive(Owner);
					throw;
				}
			}

			public NLRecord Add(byte[] buffer)
			{
				return Add(buffer, 0u);
			}

			public NLRecord Add(byte[] buffer, uint flags)
			{
				if (buffer == null) throw new ArgumentNullException("buffer");
				GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
				try
				{
					IntPtr recordHandle;
					NResult.Check(NLTemplateAddRecordFromMemory(Owner.Handle, bufferHandle.AddrOfPinnedObject(), new UIntPtr((uint)buffer.Length), flags, out recordHandle));
					GC.KeepAlive(Owner);

					try
					{
						return AddItem(recordHandle);
					}
					catch
					{
						NLTemplateRemoveRecord(Owner.Handle, Count - 1);
						GC.KeepAlive(Owner);
						throw;
					}
				}
				finally
				{
					bufferHandle.Free();
				}
			}

			public NLRecord AddCopy(NLRecord srcRecord)
			{
				if (srcRecord == null) throw new ArgumentNullException("srcRecord");
				IntPtr recordHandle;
				NResult.Check(NLTemplateAddRecordCopy(Owner.Handle, srcRecord.Handle, out recordHandle));
				GC.KeepAlive(Owner);
				GC.KeepAlive(srcRecord);

				try
				{
					return AddItem(recordHandle);
				}
				catch
				{
					NLTemplateRemoveRecord(Owner.Handle, Count - 1);
					GC.KeepAlive(Owner);
					throw;
				}
			}
		}

		RecordCollection records;

		#region Static methods
		[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
		private static extern IntPtr NLTemplateTypeOf();

		private static IntPtr Create(uint flags)
		{
			IntPtr handle;
			NResult.Check(NLTemplateCreateEx(flags, out handle));
			return handle;
		}

		private static IntPtr Create(IntPtr pBuffer, int bufferSize, uint flags, out NLTemplateInfo info)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			NLTemplateInfo.InfoData infoData = new NLTemplateInfo.InfoData();
			IntPtr handle;
			NResult.Check(NLTemplateCreateFromMemory(pBuffer, new UIntPtr((uint)bufferSize), flags, infoData, out handle));
			info = new NLTemplateInfo(infoData, true);
			return handle;
		}

		private static IntPtr Create(byte[] buffer, uint flags, out NLTemplateInfo info)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Create(bufferHandle.AddrOfPinnedObject(), buffer.Length, flags, out info);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		private static IntPtr Create(IntPtr pBuffer, int bufferSize, uint flags)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			IntPtr handle;
			NResult.Check(NLTemplateCreateFromMemory(pBuffer, new UIntPtr((uint)bufferSize), flags, null, out handle));
			return handle;
		}

		private static IntPtr Create(byte[] buffer, uint flags)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Create(bufferHandle.AddrOfPinnedObject(), buffer.Length, flags);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		public static int CalculateSize(int[] recordSizes)
		{
			if (recordSizes == null) throw new ArgumentNullException("recordSizes");
			int recordCount = recordSizes.Length;
			UIntPtr[] nativeRecordSizes = new UIntPtr[recordCount];
			for (int i = 0; i != recordCount; i++)
			{
				if (recordSizes[i] < 0) throw new ArgumentException("One of recordSizes is less than zero", "recordSizes");
				nativeRecordSizes[i] = new UIntPtr((uint)recordSizes[i]);
			}
			UIntPtr size;
			NResult.Check(NLTemplateCalculateSize(recordCount, nativeRecordSizes, out size));
			return (int)size.ToUInt32();
		}

		public static byte[] Pack(IntPtr[] pRecords, int[] recordSizes)
		{
			if (pRecords == null) pRecords = new IntPtr[] { };
			if (recordSizes == null) recordSizes = new int[] { };
			int recordCount = pRecords.Length;
			if (recordCount != recordSizes.Length) throw new ArgumentException("records and recordSizes lengths do not match");
			UIntPtr[] nativeRecordSizes = new UIntPtr[recordCount];
			for (int i = 0; i != recordCount; i++)
			{
				if (recordSizes[i] < 0) throw new ArgumentException("One of recordSizes is less than zero", "recordSizes");
				nativeRecordSizes[i] = new UIntPtr((uint)recordSizes[i]);
			}

			UIntPtr size;
			NResult.Check(NLTemplateCalculateSize(recordCount, nativeRecordSizes, out size));
			byte[] buffer = new byte[size.ToUInt32()];
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				UIntPtr packedSize;
				NResult.Check(NLTemplatePack(recordCount, pRecords, nativeRecordSizes, bufferHandle.AddrOfPinnedObject(), size, out packedSize));
				if (size != packedSize) throw new Exception("Packed and calculated size of NLTemplate do not match");
			}
			finally
			{
				bufferHandle.Free();
			}
			return buffer;
		}

		public static byte[] Pack(params byte[][] records)
		{
			if (records == null) records = new byte[][] { };
			int count = records.Length;
			GCHandle[] recordsHandle = new GCHandle[count];
			IntPtr[] pRecords = new IntPtr[count];
			int[] recordSizes = new int[count];
			try
			{
				for (int i = 0; i != count; i++)
				{
					if (records[i] == null) throw new ArgumentException();
					recordsHandle[i] = GCHandle.Alloc(records[i], GCHandleType.Pinned);
					pRecords[i] = recordsHandle[i].AddrOfPinnedObject();
					recordSizes[i] = records[i].Length;
				}
				return Pack(pRecords, recordSizes);
			}
			finally
			{
				for (int i = 0; i != count; i++) if (recordsHandle[i].IsAllocated) recordsHandle[i].Free();
			}
		}

		public static int Unpack(IntPtr pBuffer, int bufferSize, out byte majorVersion, out byte minorVersion, out uint size, out byte headerSize, out IntPtr[] pRecords, out int[] recordSizes)
		{
			UIntPtr nativeBufferSize = new UIntPtr((uint)bufferSize);
			int recordCount;
			IntPtr[] nativeRecords = new IntPtr[MaxRecordCount];
			UIntPtr[] nativeRecordSizes = new UIntPtr[MaxRecordCount];
			NResult.Check(NLTemplateUnpack(pBuffer, nativeBufferSize, out majorVersion, out minorVersion, out size, out headerSize, out recordCount, nativeRecords, nativeRecordSizes));
			pRecords = new IntPtr[recordCount];
			recordSizes = new int[recordCount];
			for (int i = 0; i != recordCount; i++)
			{
				pRecords[i] = nativeRecords[i];
				recordSizes[i] = (int)nativeRecordSizes[i].ToUInt32();
			}
			return recordCount;
		}

		public static void Unpack(IntPtr pBuffer, int bufferSize, out byte majorVersion, out byte minorVersion, out uint size, out byte headerSize, out /*byte[record index][record data index]*/byte[][] records)
		{
			IntPtr[] pRecords;
			int[] recordSizes;
			int recordCount = Unpack(pBuffer, bufferSize, out majorVersion, out minorVersion, out size, out headerSize, out pRecords, out recordSizes);

			records = new byte[recordCount][];
			for (int i = 0; i != recordCount; i++)
			{
				records[i] = new byte[recordSizes[i]];
				Marshal.Copy(pRecords[i], records[i], 0, recordSizes[i]);
			}
		}

		public static int Unpack(byte[] buffer, out byte majorVersion, out byte minorVersion, out uint size, out byte headerSize, out IntPtr[] pRecords, out int[] recordSizes)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			// The buffer stays pinned: the returned pointers point into it.
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Unpack(bufferHandle.AddrOfPinnedObject(), buffer.Length, out majorVersion, out minorVersion, out size, out headerSize, out pRecords, out recordSizes);
			}
			catch
			{
				bufferHandle.Free();
				throw;
			}
		}

		public static void Unpack(byte[] buffer, out byte majorVersion, out byte minorVersion, out uint size, out byte headerSize, out byte[][] records)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				Unpack(bufferHandle.AddrOfPinnedObject(), buffer.Length, out majorVersion, out minorVersion, out size, out headerSize, out records);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		public static void Check(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			NResult.Check(NLTemplateCheck(pBuffer, new UIntPtr((uint)bufferSize)));
		}

		public static void Check(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				Check(bufferHandle.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		public static int GetRecordCount(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			int value;
			NResult.Check(NLTemplateGetRecordCountMem(pBuffer, new UIntPtr((uint)bufferSize), out value));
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

		public static NLTemplate FromHandle(IntPtr handle)
		{
			return FromHandle(handle, true);
		}

		public static NLTemplate FromHandle(IntPtr handle, bool ownsHandle)
		{
			NLTemplate template = new NLTemplate(handle, false);
			if (ownsHandle) template.ClaimHandle();
			return template;
		}

		[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
		private static extern int NLTemplateCalculateSize(/*int*/int recordCount, [In] /*size_t * */UIntPtr[] recordSizes, out /*size_t*/UIntPtr size);
		[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
		private static extern int NLTemplatePack(/*int*/int recordCount, [In] /*const void * * */IntPtr[] pRecords, [In] /*size_t * */UIntPtr[] recordSizes, /*void * */IntPtr pBuffer, /*size_t*/UIntPtr bufferSize, out /*size_t*/UIntPtr size);
		[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
		private static extern int NLTemplateUnpack(/*const void * */IntPtr pBuffer, /*size_t*/UIntPtr bufferSize, out /*uint8_t*/byte majorVersion, out /*uint8_t*/byte minorVersion,
			out /*uint32_t*/uint size, out /*uint8_t*/byte headerSize, out /*int*/int recordCount, [Out] /*const void * * */IntPtr[] pRecords, [Out] /*size_t * */UIntPtr[] recordSizes);
		[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
		private static extern int NLTemplateCheck(/*const void * */IntPtr pBuffer, /*size_t*/UIntPtr bufferSize);
		[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
		private static extern int NLTemplateGetRecordCountMem(/*const void * */IntPtr pBuffer, /*size_t*/UIntPtr bufferSize, out /*int*/int value);
		#endregion

		#region Methods
		[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
		private static extern int NLTemplateCreateEx(/*NLTemplateFlags*/uint flags, out /*HNLTemplate*/IntPtr hTemplate);
		[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
		private static extern int NLTemplateCreateFromMemory(/*const void * */IntPtr pBuffer, /*size_t*/UIntPtr bufferSize, /*NLFTemplateFlags*/uint flags, [Out(), MarshalAs(UnmanagedType.LPStruct)] NLTemplateInfo.InfoData info, out /*HNLTemplate*/IntPtr hFTemplate);

		private NLTemplate(IntPtr handle, bool claimHandle)
			: base(handle, NativeType, claimHandle)
		{
			records = new RecordCollection(this);
		}

		/// <summary>
		/// Initializes new empty package instance.
		/// </summary>
		public NLTemplate()
			: this(0u)
		{
		}

		/// <summary>
		/// Initializes new empty package instance with specified flags.
		/// </summary>
		/// <param name="flags">Flags.</param>
		/// <remarks>Flags argument can be combination of following values: <para/> &#160;<see href="T_Neurotec_Biometrics_NLTemplateFlags"/></remarks>
		public NLTemplate(uint flags)
			: this(Create(flags), true)
		{
		}

		public NLTemplate(IntPtr pBuffer, int bufferLength)
			: this(Create(pBuffer, bufferLength, 0), true)
		{
		}

		public NLTemplate(IntPtr pBuffer, int bufferLength, uint flags)
			: this(Create(pBuffer, bufferLength, flags), true)
		{
		}

		public NLTemplate(IntPtr pBuffer, int bufferLength, out NLTemplateInfo info)
			: this(pBuffer, bufferLength, 0, out info)
		{
		}

		public NLTemplate(IntPtr pBuffer, int bufferLength, uint flags, out NLTemplateInfo info)
			: this(Create(pBuffer, bufferLength, flags, out info), true)
		{
		}

		public NLTemplate(byte[] buffer)
			: this(Create(buffer, 0), true)
		{
		}

		public NLTemplate(byte[] buffer, uint flags)
			: this(Create(buffer, flags), true)
		{
		}

		public NLTemplate(byte[] buffer, out NLTemplateInfo info)
			: this(buffer, 0, out info)
		{
		}

		public NLTemplate(byte[] buffer, uint flags, out NLTemplateInfo info)
			: this(Create(buffer, flags, out info), true)
		{
		}

		[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
		private static extern int NLTemplateGetSize(/*HNLTemplate*/IntPtr hFTemplate, /*NLTemplateFlags*/uint flags, out /*size_t*/UIntPtr size);
		public int GetSize(uint flags)
		{
			UIntPtr size;
			NResult.Check(NLTemplateGetSize(Handle, flags, out size));
			GC.KeepAlive(this);
			return (int)size.ToUInt32();
		}

		public int GetSize()
		{
			return GetSize(0);
		}

		[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
		private static extern int NLTemplateSaveToMemory(/*HNLTemplate*/IntPtr hFTemplate, /*void * */IntPtr pBuffer, /*size_t*/UIntPtr bufferSize, /*NLTemplateFlags*/uint flags, out /*size_t*/UIntPtr size);

		public int Save(IntPtr pBuffer, int bufferSize, uint flags)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			UIntPtr size;
			NResult.Check(NLTemplateSaveToMemory(Handle, pBuffer, new UIntPtr((uint)bufferSize), flags, out size));
			GC.KeepAlive(this);
			return (int)size.ToUInt32();
		}

		public int Save(byte[] buffer, uint flags)
		{
			if (buffer == null) return Save(IntPtr.Zero, 0, flags);
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Save(bufferHandle.AddrOfPinnedObject(), buffer.Length, flags);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		public byte[] Save(uint flags)
		{
			int size = GetSize(flags);
			byte[] buffer = new byte[size];
			if (Save(buffer, flags) != size) throw new Exception("Packed and calculated size of NLTemplate do not match");
			return buffer;
		}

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

		#region Properties

		public RecordCollection Records
		{
			get
			{
				Check();
				return records;
			}
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing) ReleaseCollection(records);
			records = null;
			base.Dispose(disposing);
		}

		[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
		private static extern int NLTemplateClone(/*HNLTemplate*/IntPtr hTemplate, out /*HNLTemplate*/IntPtr hClonedTemplate);
		public object Clone()
		{
			IntPtr handle;
			NResult.Check(NLTemplateClone(Handle, out handle));
			GC.KeepAlive(this);
			try
			{
				return FromHandle(handle);
			}
			catch
			{
				Free(handle);
				throw;
			}
		}
	}
}
