using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public sealed class NFTemplate : NObject, ICloneable
	{
		#region Public static fields

		public const int MaxRecordCount = 255;
		public const uint FlagProcessFirstRecordOnly = 0x100;

		#endregion

		#region Private static fields

		[DllImport("NTemplates")]
		private static extern IntPtr NFTemplateTypeOf();

		[DllImport("NTemplates")]
		private static extern int NFTemplateCalculateSize(bool isPalm, int recordCount, [In] UIntPtr[] recordSizes, out UIntPtr size);

		[DllImport("NTemplates")]
		private static extern int NFTemplatePack(bool isPalm, int recordCount, [In] IntPtr[] pRecords, [In] UIntPtr[] recordSizes, IntPtr pBuffer, UIntPtr bufferSize, out UIntPtr size);

		[DllImport("NTemplates")]
		private static extern int NFTemplateUnpack(IntPtr pBuffer, UIntPtr bufferSize, out bool isPalm, out byte majorVersion, out byte minorVersion, out uint size, out byte headerSize, out int recordCount, [Out] IntPtr[] pRecords, [Out] UIntPtr[] recordSizes);

		[DllImport("NTemplates")]
		private static extern int NFTemplateCheck(IntPtr pBuffer, UIntPtr bufferSize);

		[DllImport("NTemplates")]
		private static extern int NFTemplateIsPalmMem(IntPtr pBuffer, UIntPtr bufferSize, out bool value);

		[DllImport("NTemplates")]
		private static extern int NFTemplateGetRecordCountMem(IntPtr pBuffer, UIntPtr bufferSize, out int value);

		[DllImport("NTemplates")]
		private static extern int NFTemplateCreateEx(bool isPalm, uint flags, out IntPtr hFTemplate);

		[DllImport("NTemplates")]
		private static extern int NFTemplateCreateFromMemory(IntPtr pBuffer, UIntPtr bufferSize, uint flags, [Out] [MarshalAs(UnmanagedType.LPStruct)] NFTemplateInfo.InfoData info, out IntPtr hFTemplate);

		[DllImport("NTemplates")]
		private static extern int NFTemplateClone(IntPtr hTemplate, out IntPtr hClonedTemplate);

		[DllImport("NTemplates")]
		private static extern int NFTemplateGetSize(IntPtr hFTemplate, uint flags, out UIntPtr size);

		[DllImport("NTemplates")]
		private static extern int NFTemplateSaveToMemory(IntPtr hFTemplate, IntPtr pBuffer, UIntPtr bufferSize, uint flags, out UIntPtr size);

		[DllImport("NTemplates")]
		private static extern int NFTemplateIsPalm(IntPtr hTemplate, out bool value);

		#endregion

		#region Private static methods

		private static IntPtr Create(bool isPalm, uint flags)
		{
			IntPtr hValue;
			NResult.Check(NFTemplateCreateEx(isPalm, flags, out hValue));
			return hValue;
		}

		private static IntPtr Create(IntPtr pBuffer, int bufferSize, uint flags, out NFTemplateInfo info)
		{
			if (bufferSize < 0)
			{
				throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			}
			NFTemplateInfo.InfoData infoData = new NFTemplateInfo.InfoData();
			IntPtr hValue;
			NResult.Check(NFTemplateCreateFromMemory(pBuffer, new UIntPtr((uint)bufferSize), flags, infoData, out hValue));
			info = new NFTemplateInfo(infoData, true);
			return hValue;
		}

		private static IntPtr Create(byte[] buffer, uint flags, out NFTemplateInfo info)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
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
			if (bufferSize < 0)
			{
				throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			}
			IntPtr hValue;
			NResult.Check(NFTemplateCreateFromMemory(pBuffer, new UIntPtr((uint)bufferSize), flags, null, out hValue));
			return hValue;
		}

		private static IntPtr Create(byte[] buffer, uint flags)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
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

		#endregion

		#region Public static methods

		public static int CalculateSize(int[] recordSizes)
		{
			return CalculateSize(false, recordSizes);
		}

		public static int CalculateSize(bool isPalm, int[] recordSizes)
		{
			if (recordSizes == null)
			{
				throw new ArgumentNullException("recordSizes");
			}
			int count = recordSizes.Length;
			UIntPtr[] localRecordSizes = new UIntPtr[count];
			for (int i = 0; i != count; i++)
			{
				if (recordSizes[i] < 0)
				{
					throw new ArgumentException("One of recordSizes is less than zero", "recordSizes");
				}
				localRecordSizes[i] = new UIntPtr((uint)recordSizes[i]);
			}
			UIntPtr size;
			NResult.Check(NFTemplateCalculateSize(isPalm, count, localRecordSizes, out size));
			return (int)size.ToUInt32();
		}

		public static byte[] Pack(IntPtr[] pRecords, int[] recordSizes)
		{
			return Pack(false, pRecords, recordSizes);
		}

		public static byte[] Pack(params byte[][] records)
		{
			return Pack(false, records);
		}

		public static byte[] Pack(bool isPalm, IntPtr[] pRecords, int[] recordSizes)
		{
			if (pRecords == null)
			{
				pRecords = new IntPtr[0];
			}
			if (recordSizes == null)
			{
				recordSizes = new int[0];
			}
			int count = pRecords.Length;
			if (count != recordSizes.Length)
			{
				throw new ArgumentException("records and recordSizes lengths do not match");
			}
			UIntPtr[] localRecordSizes = new UIntPtr[count];
			for (int i = 0; i != count; i++)
			{
				if (recordSizes[i] < 0)
				{
					throw new ArgumentException("One of recordSizes is less than zero", "recordSizes");
				}
				localRecordSizes[i] = new UIntPtr((uint)recordSizes[i]);
			}
			UIntPtr size;
			NResult.Check(NFTemplateCalculateSize(isPalm, count, localRecordSizes, out size));
			byte[] buffer = new byte[(int)size.ToUInt32()];
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				UIntPtr packedSize;
				NResult.Check(NFTemplatePack(isPalm, count, pRecords, localRecordSizes, bufferHandle.AddrOfPinnedObject(), size, out packedSize));
				if (size != packedSize)
				{
					throw new Exception("Packed and calculated size of NFTemplate do not match");
				}
			}
			finally
			{
				bufferHandle.Free();
			}
			return buffer;
		}

		public static byte[] Pack(bool isPalm, params byte[][] records)
		{
			if (records == null)
			{
				records = new byte[0][];
			}
			int count = records.Length;
			GCHandle[] recordHandles = new GCHandle[count];
			IntPtr[] pRecords = new IntPtr[count];
			int[] recordSizes = new int[count];
			try
			{
				for (int i = 0; i != count; i++)
				{
					if (records[i] == null)
					{
						throw new ArgumentException();
					}
					recordHandles[i] = GCHandle.Alloc(records[i], GCHandleType.Pinned);
					pRecords[i] = recordHandles[i].AddrOfPinnedObject();
					recordSizes[i] = records[i].Length;
				}
				return Pack(isPalm, pRecords, recordSizes);
			}
			finally
			{
				for (int i = 0; i != count; i++)
				{
					if (recordHandles[i].IsAllocated) recordHandles[i].Free();
				}
			}
		}

		public static int Unpack(IntPtr pBuffer, int bufferSize, out bool isPalm, out byte majorVersion, out byte minorVersion, out uint size, out byte headerSize, out IntPtr[] pRecords, out int[] recordSizes)
		{
			UIntPtr ubufferSize = new UIntPtr((uint)bufferSize);
			int count;
			IntPtr[] lpRecords = new IntPtr[MaxRecordCount];
			UIntPtr[] localRecordSizes = new UIntPtr[MaxRecordCount];
			NResult.Check(NFTemplateUnpack(pBuffer, ubufferSize, out isPalm, out majorVersion, out minorVersion, out size, out headerSize, out count, lpRecords, localRecordSizes));
			pRecords = new IntPtr[count];
			recordSizes = new int[count];
			for (int i = 0; i != count; i++)
			{
				pRecords[i] = lpRecords[i];
				recordSizes[i] = (int)localRecordSizes[i].ToUInt32();
			}
			return count;
		}

		public static void Unpack(IntPtr pBuffer, int bufferSize, out bool isPalm, out byte majorVersion, out byte minorVersion, out uint size, out byte headerSize, out byte[][] records)
		{
			IntPtr[] pRecords;
			int[] recordSizes;
			int count = Unpack(pBuffer, bufferSize, out isPalm, out majorVersion, out minorVersion, out size, out headerSize, out pRecords, out recordSizes);
			records = new byte[count][];
			for (int i = 0; i != count; i++)
			{
				records[i] = new byte[recordSizes[i]];
				Marshal.Copy(pRecords[i], records[i], 0, recordSizes[i]);
			}
		}

		public static int Unpack(byte[] buffer, out bool isPalm, out byte majorVersion, out byte minorVersion, out uint size, out byte headerSize, out IntPtr[] pRecords, out int[] recordSizes)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			// The buffer stays pinned: the returned pointers point into it.
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Unpack(bufferHandle.AddrOfPinnedObject(), buffer.Length, out isPalm, out majorVersion, out minorVersion, out size, out headerSize, out pRecords, out recordSizes);
			}
			catch
			{
				bufferHandle.Free();
				throw;
			}
		}

		public static void Unpack(byte[] buffer, out bool isPalm, out byte majorVersion, out byte minorVersion, out uint size, out byte headerSize, out byte[][] records)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				Unpack(bufferHandle.AddrOfPinnedObject(), buffer.Length, out isPalm, out majorVersion, out minorVersion, out size, out headerSize, out records);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		public static void Check(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0)
			{
				throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			}
			NResult.Check(NFTemplateCheck(pBuffer, new UIntPtr((uint)bufferSize)));
		}

		public static void Check(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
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

		public static bool IsPalmTemplate(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0)
			{
				throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			}
			bool value;
			NResult.Check(NFTemplateIsPalmMem(pBuffer, new UIntPtr((uint)bufferSize), out value));
			return value;
		}

		public static bool IsPalmTemplate(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return IsPalmTemplate(bufferHandle.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		public static int GetRecordCount(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0)
			{
				throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			}
			int count;
			NResult.Check(NFTemplateGetRecordCountMem(pBuffer, new UIntPtr((uint)bufferSize), out count));
			return count;
		}

		public static int GetRecordCount(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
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

		#region Public static fields

		public static readonly NNativeType NativeType = new NNativeType(NFTemplateTypeOf());

		#endregion

		#region Public static methods

		public static NFTemplate FromHandle(IntPtr handle)
		{
			return FromHandle(handle, true);
		}

		public static NFTemplate FromHandle(IntPtr handle, bool ownsHandle)
		{
			NFTemplate value = new NFTemplate(handle, false);
			if (ownsHandle) value.ClaimHandle();
			return value;
		}

		#endregion

		#region Private fields

		private RecordCollection records;

		#endregion

		#region Private constructors

		private NFTemplate(IntPtr handle, bool claimHandle)
			: base(handle, NativeType, claimHandle)
		{
			this.records = new RecordCollection(this);
		}

		#endregion

		#region Public constructors

		public NFTemplate()
			: this(false, 0)
		{
		}

		public NFTemplate(uint flags)
			: this(false, flags)
		{
		}

		public NFTemplate(bool isPalm)
			: this(isPalm, 0)
		{
		}

		public NFTemplate(bool isPalm, uint flags)
			: this(Create(isPalm, flags), true)
		{
		}

		public NFTemplate(IntPtr pBuffer, int bufferLength)
			: this(Create(pBuffer, bufferLength, 0), true)
		{
		}

		public NFTemplate(IntPtr pBuffer, int bufferLength, uint flags)
			: this(Create(pBuffer, bufferLength, flags), true)
		{
		}

		public NFTemplate(IntPtr pBuffer, int bufferLength, out NFTemplateInfo info)
			: this(pBuffer, bufferLength, 0, out info)
		{
		}

		public NFTemplate(IntPtr pBuffer, int bufferLength, uint flags, out NFTemplateInfo info)
			: this(Create(pBuffer, bufferLength, flags, out info), true)
		{
		}

		public NFTemplate(byte[] buffer)
			: this(Create(buffer, 0), true)
		{
		}

		public NFTemplate(byte[] buffer, uint flags)
			: this(Create(buffer, flags), true)
		{
		}

		public NFTemplate(byte[] buffer, out NFTemplateInfo info)
			: this(buffer, 0, out info)
		{
		}

		public NFTemplate(byte[] buffer, uint flags, out NFTemplateInfo info)
			: this(Create(buffer, flags, out info), true)
		{
		}

		#endregion

		#region Public methods

		#region NObject protected implementation

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.ReleaseCollection(this.records);
			}
			this.records = null;
			base.Dispose(disposing);
		}

		#endregion

		public int GetSize(uint flags)
		{
			UIntPtr size;
			NResult.Check(NFTemplateGetSize(Handle, flags, out size));
			GC.KeepAlive(this);
			return (int)size.ToUInt32();
		}

		public int GetSize()
		{
			return GetSize(0);
		}

		public int Save(IntPtr pBuffer, int bufferSize, uint flags)
		{
			if (bufferSize < 0)
			{
				throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			}
			UIntPtr packedSize;
			NResult.Check(NFTemplateSaveToMemory(Handle, pBuffer, new UIntPtr((uint)bufferSize), flags, out packedSize));
			GC.KeepAlive(this);
			return (int)(uint)packedSize;
		}

		public int Save(byte[] buffer, uint flags)
		{
			if (buffer == null)
			{
				return Save(IntPtr.Zero, 0, flags);
			}
			GCHandle pinnedBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Save(pinnedBuffer.AddrOfPinnedObject(), buffer.Length, flags);
			}
			finally
			{
				pinnedBuffer.Free();
			}
		}

		public byte[] Save(uint flags)
		{
			int size = GetSize(flags);
			byte[] buffer = new byte[size];
			if (Save(buffer, flags) != size)
			{
				throw new Exception("Packed and calculated size of NFTemplate do not match");
			}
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

		#region Public properties

		public bool IsPalm { get { bool value; NResult.Check(NFTemplateIsPalm(Handle, out value)); GC.KeepAlive(this); return value; } }

		public RecordCollection Records { get { Check(); return records; } }

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			IntPtr clonedHandle;
			NResult.Check(NFTemplateClone(this.Handle, out clonedHandle));
			GC.KeepAlive(this);
			try
			{
				return FromHandle(clonedHandle);
			}
			catch
			{
				Free(clonedHandle);
				throw;
			}
		}

		#endregion

		#region Public clases

		public sealed class RecordCollection : NObjectCollection<NFRecord>
		{
			#region Private static fields

			[DllImport("NTemplates")]
			private static extern int NFTemplateGetRecordCount(IntPtr hFTemplate, out int value);

			[DllImport("NTemplates")]
			private static extern int NFTemplateGetRecord(IntPtr hFTemplate, int index, out IntPtr value);

			[DllImport("NTemplates")]
			private static extern int NFTemplateGetRecordCapacity(IntPtr hTemplate, out int value);

			[DllImport("NTemplates")]
			private static extern int NFTemplateSetRecordCapacity(IntPtr hTemplate, int value);

			[DllImport("NTemplates")]
			private static extern int NFTemplateAddRecord(IntPtr hTemplate, ushort width, ushort height, ushort horzResolution, ushort vertResolution, uint flags, out IntPtr hRecord);

			[DllImport("NTemplates")]
			private static extern int NFTemplateAddRecordFromMemory(IntPtr hTemplate, IntPtr pBuffer, UIntPtr bufferSize, uint flags, out IntPtr hRecord);

			[DllImport("NTemplates")]
			private static extern int NFTemplateAddRecordCopy(IntPtr hTemplate, IntPtr hSrcRecord, out IntPtr hRecord);

			[DllImport("NTemplates")]
			private static extern int NFTemplateRemoveRecord(IntPtr hTemplate, int index);

			[DllImport("NTemplates")]
			private static extern int NFTemplateClearRecords(IntPtr hTemplate);

			#endregion

			#region Private static methods

			private static NFRecord FromHandle(IntPtr handle)
			{
				return NFRecord.FromHandle(handle, false);
			}

			#endregion

			#region Internal constructors

			internal RecordCollection(NFTemplate owner)
				: base(owner, NFTemplateGetRecordCount, NFTemplateGetRecord, FromHandle, NFTemplateGetRecordCapacity, NFTemplateSetRecordCapacity, NFTemplateRemoveRecord, null, NFTemplateClearRecords)
			{
			}

			#endregion

			#region Public methods

			public NFRecord Add(ushort width, ushort height, ushort horzResolution, ushort vertResolution)
			{
				return Add(width, height, horzResolution, vertResolution, 0);
			}

			public NFRecord Add(ushort width, ushort height, ushort horzResolution, ushort vertResolution, uint flags)
			{
				IntPtr recordHandle;
				NResult.Check(NFTemplateAddRecord(Owner.Handle, width, height, horzResolution, vertResolution, flags, out recordHandle));
				GC.KeepAlive(Owner);
				try
				{
					return AddItem(recordHandle);
				}
				catch
				{
					NFTemplateRemoveRecord(Owner.Handle, Count - 1);
					GC.KeepAlive(Owner);
					throw;
				}
			}

			public NFRecord Add(byte[] buffer)
			{
				return Add(buffer, 0);
			}

			public NFRecord Add(byte[] buffer, uint flags)
			{
				if (buffer == null)
				{
					throw new ArgumentNullException("buffer");
				}
				GCHandle pinnedBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
				try
				{
					IntPtr recordHandle;
					NResult.Check(NFTemplateAddRecordFromMemory(Owner.Handle, pinnedBuffer.AddrOfPinnedObject(), new UIntPtr((uint)buffer.Length), flags, out recordHandle));
					GC.KeepAlive(Owner);
					try
					{
						return AddItem(recordHandle);
					}
					catch
					{
						NFTemplateRemoveRecord(Owner.Handle, Count - 1);
						GC.KeepAlive(Owner);
						throw;
					}
				}
				finally
				{
					pinnedBuffer.Free();
				}
			}

			public NFRecord AddCopy(NFRecord srcRecord)
			{
				if (srcRecord == null)
				{
					throw new ArgumentNullException("srcRecord");
				}
				IntPtr recordHandle;
				NResult.Check(NFTemplateAddRecordCopy(Owner.Handle, srcRecord.Handle, out recordHandle));
				GC.KeepAlive(Owner);
				GC.KeepAlive(srcRecord);
				try
				{
					return AddItem(recordHandle);
				}
				catch
				{
					NFTemplateRemoveRecord(Owner.Handle, Count - 1);
					GC.KeepAlive(Owner);
					throw;
				}
			}

			#endregion
		}

		#endregion
	}
}
