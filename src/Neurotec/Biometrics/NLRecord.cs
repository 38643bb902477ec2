using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public sealed class NLRecord : NObject, ICloneable
	{
		#region Native methods

		[DllImport("NTemplates")]
		private static extern IntPtr NLRecordTypeOf();

		[DllImport("NTemplates")]
		private static extern int NLRecordGetMaxSize(UIntPtr featuresSize, out UIntPtr size);

		[DllImport("NTemplates")]
		private static extern int NLRecordCheck(IntPtr pBuffer, UIntPtr bufferSize);

		[DllImport("NTemplates")]
		private static extern int NLRecordGetQualityMem(IntPtr pBuffer, UIntPtr bufferSize, out byte value);

		[DllImport("NTemplates")]
		private static extern int NLRecordCreate(uint flags, out IntPtr hRecord);

		[DllImport("NTemplates")]
		private static extern int NLRecordCreateFromMemory(IntPtr pBuffer, UIntPtr bufferSize, uint flags, [Out, MarshalAs(UnmanagedType.LPStruct)] NLRecordInfo.InfoData info, out IntPtr hRecord);
		
		[DllImport("NTemplates")]
		private static extern int NLRecordClone(IntPtr hRecord, out IntPtr hClonedRecord);

		[DllImport("NTemplates")]
		private static extern int NLRecordGetSize(IntPtr hRecord, uint flags, out UIntPtr size);

		[DllImport("NTemplates")]
		private static extern int NLRecordSaveToMemory(IntPtr hRecord, IntPtr pBuffer, UIntPtr bufferSize, uint flags, out UIntPtr size);

		[DllImport("NTemplates")]
		private static extern int NLRecordGetQuality(IntPtr hRecord, out byte value);

		[DllImport("NTemplates")]
		private static extern int NLRecordSetQuality(IntPtr hRecord, byte value);

		private static IntPtr Create(uint flags)
		{
			IntPtr hRecord;
			NResult.Check(NLRecordCreate(flags, out hRecord));
			return hRecord;
		}

		private static IntPtr Create(IntPtr pBuffer, int bufferSize, uint flags, out NLRecordInfo info)
		{
			if (bufferSize < 0)
			{
				throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			}
			NLRecordInfo.InfoData infoData = new NLRecordInfo.InfoData();
			IntPtr hRecord;
			NResult.Check(NLRecordCreateFromMemory(pBuffer, new UIntPtr((uint)bufferSize), flags, infoData, out hRecord));
			info = new NLRecordInfo(infoData, true);
			return hRecord;
		}

		private static IntPtr Create(Byte[] buffer, uint flags, out NLRecordInfo info)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			GCHandle gch = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Create(gch.AddrOfPinnedObject(), buffer.Length, flags, out info);
			}
			finally
			{
				gch.Free();
			}
		}

		private static IntPtr Create(IntPtr pBuffer, int bufferSize, uint flags)
		{
			if (bufferSize < 0)
			{
				throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			}
			IntPtr hRecord;
			NResult.Check(NLRecordCreateFromMemory(pBuffer, new UIntPtr((uint)bufferSize), flags, null, out hRecord));
			return hRecord;
		}

		private static IntPtr Create(Byte[] buffer, uint flags)
		{
			if (buffer == null)
                throw new ArgumentNullException("buffer");
            GCHandle gch = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return Create(gch.AddrOfPinnedObject(), buffer.Length, flags);
            }
            finally
            {
                gch.Free();
            }
        }

		/// <summary>
		/// Gets maximal size of NLRecord
		/// </summary>
		/// <param name="featuresSize">Size of features part in record</param>
		/// <returns>Maximal size of NLRecord.</returns>
		[SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "Documented to throw Exception")]
		public static int GetMaxSize(UIntPtr featuresSize)
		{
			UIntPtr result;
			NResult.Check(NLRecordGetMaxSize(featuresSize, out result));
			return (int)result.ToUInt32();
		}

		public static void Check(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0)
			{
				throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			}
			NResult.Check(NLRecordCheck(pBuffer, new UIntPtr((uint)bufferSize)));
		}

        public static void Check(byte[] buffer)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            GCHandle gch = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                Check(gch.AddrOfPinnedObject(), buffer.Length);
            }
            finally
            {
                gch.Free();
            }
        }

        /// <summary>
        /// Gets quality value from an in-memory image of NLRecord.
        /// </summary>
        /// <param name="pBuffer">A pointer to an in-memory image of NLRecord</param>
        /// <param name="bufferSize">The size of the buffer in bytes</param>
        /// <returns>An integer value that represents the record quality in 100 grade scale.</returns>
        /// <remarks>
        /// Quality is an integer value that represents the record quality. A value of
        /// 0 reflects a very poor quality and 100 the best possible quality.
        /// </remarks>
		public static byte GetQuality(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0)
			{
				throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			}
			byte result;
			NResult.Check(NLRecordGetQualityMem(pBuffer, new UIntPtr((uint)bufferSize), out result));
			return result;
		}

        /// <summary>
        /// Gets quality value from an in-memory image of NLRecord.
        /// </summary>
        /// <param name="buffer">An in-memory image of NLRecord</param>
        /// <returns>An integer value that represents the record quality in 100 grade scale.</returns>
        /// <remarks>
        /// Quality is an integer value that represents the record quality. A value of
        /// 0 reflects a very poor quality and 100 the best possible quality.
        /// </remarks>
        public static byte GetQuality(byte[] buffer)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            GCHandle gch = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return GetQuality(gch.AddrOfPinnedObject(), buffer.Length);
            }
            finally
            {
                gch.Free();
            }
        }

        public static NLRecord FromHandle(IntPtr handle)
        {
            return FromHandle(handle, true);
        }

        public static NLRecord FromHandle(IntPtr handle, bool ownsHandle)
        {
            NLRecord record = new NLRecord(handle, false);
            if (ownsHandle)
            {
                record.ClaimHandle();
            }
            return record;
        }

	    #endregion

		#region Public constructors

        private NLRecord(IntPtr handle, bool claimHandle)
            : base(handle, NativeType, claimHandle)
        {
        }

        public NLRecord()
            : this(0)
        {
        }

		public NLRecord(uint flags)
			: this(Create(flags), true)
		{
		}

		public NLRecord(IntPtr pBuffer, int bufferLength)
			: this(Create(pBuffer, bufferLength, 0), true)
		{
		}

		public NLRecord(IntPtr pBuffer, int bufferLength, uint flags)
			: this(Create(pBuffer, bufferLength, flags), true)
		{
		}

        public NLRecord(IntPtr pBuffer, int bufferLength, out NLRecordInfo info)
            : this(pBuffer, bufferLength, 0, out info)
        {
        }

        public NLRecord(IntPtr pBuffer, int bufferLength, uint flags, out NLRecordInfo info)
            : this(Create(pBuffer, bufferLength, flags, out info), true)
        {
        }

		public NLRecord(Byte[] buffer)
			: this(Create(buffer, 0), true)
		{
		}

		public NLRecord(Byte[] buffer, uint flags)
			: this(Create(buffer, flags), true)
		{
		}

        public NLRecord(Byte[] buffer, out NLRecordInfo info)
            : this(buffer, 0, out info)
        {
        }

		public NLRecord(Byte[] buffer, uint flags , out NLRecordInfo info)
			: this(Create(buffer, flags, out info), true)
		{
		}

		#endregion

		public static readonly NNativeType NativeType = new NNativeType(NLRecordTypeOf());

		#region Public methods

		/// <summary>
		/// Gets size of NLRecord represented in bytes.
		/// </summary>
		/// <returns>Size of record</returns>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "Documented to throw Exception")]
		public int GetSize(uint flags)
		{
			UIntPtr result;
			NResult.Check(NLRecordGetSize(Handle, flags, out result));
			GC.KeepAlive(this);
			return (int)result.ToUInt32();
		}

		/// <summary>
		/// Gets size of NLRecord represented in bytes.
		/// </summary>
		/// <returns>Size of record</returns>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "Documented to throw Exception")]
		public int GetSize()
		{
			return GetSize(0);
		}

		/// <summary>
		/// Saves NLRecord to memory buffer with given length.
		/// </summary>
		/// <param name="pBuffer">A pointer to an allocated memory buffer</param>
		/// <param name="bufferSize">The size of the buffer in bytes</param>
		/// <returns>The actual size of memory data in bytes. Should be less than or equal to the buffer size parameter.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "Documented to throw Exception")]
		public int Save(IntPtr pBuffer, int bufferSize, uint flags)
		{
			if (bufferSize < 0)
			{
				throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			}
			UIntPtr size;
			NResult.Check(NLRecordSaveToMemory(Handle, pBuffer, new UIntPtr((uint)bufferSize), flags, out size));
			GC.KeepAlive(this);
			return (int)size.ToUInt32();
		}

        /// <summary>
		/// Saves NLRecord to memory buffer with given length.
		/// </summary>
		/// <param name="buffer">An allocated managed byte array</param> 
		/// <returns>The actual size of memory data in bytes. Should be less than or equal to the buffer size parameter.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "Documented to throw Exception")]
		public int Save(Byte[] buffer, uint flags)
		{
			if (buffer == null)
			{
				return Save(IntPtr.Zero, 0, flags);
			}
			else
			{
				GCHandle gch = GCHandle.Alloc(buffer, GCHandleType.Pinned);
				try
				{
					return Save(gch.AddrOfPinnedObject(), buffer.Length, flags);
				}
				finally
				{
					gch.Free();
				}
			}
		}

		/// <summary>
		/// Saves NLRecord to memory buffer with given length.
		/// </summary>
		/// <returns>The actual size of memory data in bytes. Should be less than or equal to the buffer size parameter.</returns>
		/// <remarks>
		/// The memory buffer is allocated automatically. This means that when you use this method, you don't need to pre-calculate 
		/// how much memory the stream will occupy.
		/// </remarks>
		[SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "Documented to throw Exception")]
		public Byte[] Save(uint flags)
		{
			int size = GetSize(flags);
			Byte[] buffer = new Byte[size];
			int realSize = Save(buffer, flags);
			if (realSize != size)
				throw new Exception("Packed and calculated size of NLRecord do not match");
			return buffer;
		}

        /// <summary>
        /// Saves NLRecord to memory buffer with given length.
        /// </summary>
        /// <param name="pBuffer">A pointer to an allocated memory buffer</param>
        /// <param name="bufferSize">The size of the buffer in bytes</param>
        /// <returns>The actual size of memory data in bytes. Should be less than or equal to the buffer size parameter.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "Documented to throw Exception")]
        public int Save(IntPtr pBuffer, int bufferSize)
        {
            return Save(pBuffer, bufferSize, 0);
        }

        /// <summary>
        /// Saves NLRecord to memory buffer with given length.
        /// </summary>
        /// <param name="buffer">An allocated managed byte array</param> 
        /// <returns>The actual size of memory data in bytes. Should be less than or equal to the buffer size parameter.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "Documented to throw Exception")]
        public int Save(Byte[] buffer)
        {
			return Save(buffer, 0);
        }

		/// <summary>
		/// Saves NLRecord to memory buffer with given length.
		/// </summary>
		/// <returns>The actual size of memory data in bytes. Should be less than or equal to the buffer size parameter.</returns>
		/// <remarks>
		/// The memory buffer is allocated automatically. This means that when you use this method, you don't need to pre-calculate 
		/// how much memory the stream will occupy.
		/// </remarks>
		[SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "Documented to throw Exception")]
		public Byte[] Save()
		{
			return Save(0);
		}

        #endregion

        #region Public Properties

        /// <summary>
        /// Quality is an integer value that represents the record quality. A value of
        /// 0 reflects a very poor quality and 100 the best possible quality.
        /// </summary>
        public byte Quality
        {
            get
            {
                byte value;
                NResult.Check(NLRecordGetQuality(Handle, out value));
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                NResult.Check(NLRecordSetQuality(Handle, value));
                GC.KeepAlive(this);
            }
        }

        #endregion

		#region ICloneable Members

		/// <summary>
		/// Creates a copy of this record.
		/// </summary>
		/// <returns>Object.</returns>
		public Object Clone()
		{
			IntPtr hClonedRecord;
			NResult.Check(NLRecordClone(Handle, out hClonedRecord));
			GC.KeepAlive(this);
			try
			{
				return NLRecord.FromHandle(hClonedRecord);
			}
			catch
			{
				NObject.Free(hClonedRecord);
				throw;
			}
		}

		#endregion
	}
}
