using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Represents a proprietary fingerprint template.
	/// </summary>
	public sealed class NFRecord : NObject, ICloneable
	{
		#region Public static fields

		/// <summary>
		/// Represents native type of NFRecord.
		/// </summary>
		public static readonly NNativeType NativeType = new NNativeType(NFRecordTypeOf());

		#endregion

		#region Public static constants

		public const ushort Resolution = 500;

		public const ushort MaxFingerDimension = 2047;

		public const int MaxFingerMinutiaCount = 255;

		public const int MaxFingerCoreCount = 15;

		public const int MaxFingerDeltaCount = 15;

		public const int MaxFingerDoubleCoreCount = 15;

		public const ushort MaxPalmDimension = 16383;

		public const int MaxPalmMinutiaCount = 65535;

		public const int MaxPalmCoreCount = 255;

		public const int MaxPalmDeltaCount = 255;

		public const int MaxPalmDoubleCoreCount = 255;

		[Obsolete("Use the MaxFingerDimension instead.")]
		public const ushort MaxDimension = NFRecord.MaxFingerDimension;

		[Obsolete("Use the MaxFingerMinutiaCount instead.")]
		public const int MaxMinutiaCount = NFRecord.MaxFingerMinutiaCount;

		[Obsolete("Use the MaxFingerCoreCount instead.")]
		public const int MaxCoreCount = NFRecord.MaxFingerCoreCount;

		[Obsolete("Use the MaxFingerDeltaCount instead.")]
		public const int MaxDeltaCount = NFRecord.MaxFingerDeltaCount;

		[Obsolete("Use the MaxFingerDoubleCoreCount instead.")]
		public const int MaxDoubleCoreCount = NFRecord.MaxFingerDoubleCoreCount;

		public const uint FlagSkipRidgeCounts = 0x00010000;
		public const uint FlagSkipSingularPoints = 0x00020000;
		public const uint FlagSkipBlockedOrients = 0x00040000;
		public const uint FlagSaveBlockedOrients = 0x00040000;
		public const uint FlagSkipQualities = 0x00100000;
		public const uint FlagSkipCurvatures = 0x00200000;
		public const uint FlagSkipGs = 0x00400000;
		public const uint FlagSaveV2 = 0x20000000;
		public const uint FlagSaveV3 = 0x30000000;

		#endregion

		#region Public sealed types

		/// <summary>
		/// Represents a collection of minutiae.
		/// </summary>
		public sealed class MinutiaCollection : NStructCollection<NFMinutia>
		{
			#region Private static methods

			[DllImport("NTemplates")]
			private static extern int NFRecordGetMinutiaCount(IntPtr hRecord, out int value);

			[DllImport("NTemplates")]
			private static extern int NFRecordGetMinutiaCapacity(IntPtr hRecord, out int value);

			[DllImport("NTemplates")]
			private static extern int NFRecordSetMinutiaCapacity(IntPtr hRecord, int value);

			[DllImport("NTemplates")]
			private static extern int NFRecordGetMinutia(IntPtr hRecord, int index, out NFMinutia value);

			[DllImport("NTemplates")]
			private static extern int NFRecordGetMinutiae(IntPtr hRecord, IntPtr arMinutiae);

			[DllImport("NTemplates")]
			private static extern int NFRecordSetMinutia(IntPtr hRecord, int index, [In] ref NFMinutia value);

			[DllImport("NTemplates")]
			private static extern int NFRecordAddMinutia(IntPtr hRecord, [In] ref NFMinutia value);

			[DllImport("NTemplates")]
			private static extern int NFRecordInsertMinutia(IntPtr hRecord, int index, [In] ref NFMinutia value);

			[DllImport("NTemplates")]
			private static extern int NFRecordRemoveMinutia(IntPtr hRecord, int index);

			[DllImport("NTemplates")]
			private static extern int NFRecordClearMinutiae(IntPtr hRecord);

			#endregion

			#region Internal constructors

			internal MinutiaCollection(NFRecord owner)
				: base(owner, NFRecordGetMinutiaCount, NFRecordGetMinutiaCapacity, NFRecordSetMinutiaCapacity, NFRecordGetMinutia, NFRecordGetMinutiae, NFRecordSetMinutia, NFRecordAddMinutia, NFRecordInsertMinutia, NFRecordRemoveMinutia, null, NFRecordClearMinutiae)
			{
			}

			#endregion
		}

		/// <summary>
		/// Represents a collection of minutia neighbors.
		/// </summary>
		public sealed class MinutiaNeighborsCollection : NStructArrayCollection<NFMinutiaNeighbor, NFMinutia>
		{
			#region Private static methods

			[DllImport("NTemplates")]
			private static extern int NFRecordGetMinutiaNeighborCount(IntPtr hRecord, int minutiaIndex, out int value);

			[DllImport("NTemplates")]
			private static extern int NFRecordGetMinutiaNeighbor(IntPtr hRecord, int minutiaIndex, int index, out NFMinutiaNeighbor value);

			[DllImport("NTemplates")]
			private static extern int NFRecordGetMinutiaNeighbors(IntPtr hRecord, int minutiaIndex, IntPtr arMinutiaNeighbors);

			[DllImport("NTemplates")]
			private static extern int NFRecordSetMinutiaNeighbor(IntPtr hRecord, int minutiaIndex, int index, [In] ref NFMinutiaNeighbor value);

			#endregion

			#region Internal constructors

			internal MinutiaNeighborsCollection(NFRecord owner, MinutiaCollection minutiaCollection)
				: base(owner, minutiaCollection, NFRecordGetMinutiaNeighborCount, NFRecordGetMinutiaNeighbor, NFRecordGetMinutiaNeighbors, NFRecordSetMinutiaNeighbor, null, null, null, null, null)
			{
			}

			#endregion
		}

		/// <summary>
		/// Represents a collection of cores.
		/// </summary>
		public sealed class CoreCollection : NStructCollection<NFCore>
		{
			#region Private static methods

			[DllImport("NTemplates")]
			private static extern int NFRecordGetCoreCount(IntPtr hRecord, out int value);

			[DllImport("NTemplates")]
			private static extern int NFRecordGetCoreCapacity(IntPtr hRecord, out int value);

			[DllImport("NTemplates")]
			private static extern int NFRecordSetCoreCapacity(IntPtr hRecord, int value);

			[DllImport("NTemplates")]
			private static extern int NFRecordGetCore(IntPtr hRecord, int index, out NFCore value);

			[DllImport("NTemplates")]
			private static extern int NFRecordGetCores(IntPtr hRecord, IntPtr arCores);

			[DllImport("NTemplates")]
			private static extern int NFRecordSetCore(IntPtr hRecord, int index, [In] ref NFCore value);

			[DllImport("NTemplates")]
			private static extern int NFRecordAddCore(IntPtr hRecord, [In] ref NFCore value);

			[DllImport("NTemplates")]
			private static extern int NFRecordInsertCore(IntPtr hRecord, int index, [In] ref NFCore value);

			[DllImport("NTemplates")]
			private static extern int NFRecordRemoveCore(IntPtr hRecord, int index);

			[DllImport("NTemplates")]
			private static extern int NFRecordClearCores(IntPtr hRecord);

			#endregion

			#region Internal constructors

			internal CoreCollection(NFRecord owner)
				: base(owner, NFRecordGetCoreCount, NFRecordGetCoreCapacity, NFRecordSetCoreCapacity, NFRecordGetCore, NFRecordGetCores, NFRecordSetCore, NFRecordAddCore, NFRecordInsertCore, NFRecordRemoveCore, null, NFRecordClearCores)
			{
			}

			#endregion
		}

		/// <summary>
		/// Represents a collection of deltas.
		/// </summary>
		public sealed class DeltaCollection : NStructCollection<NFDelta>
		{
			#region Private static methods

			[DllImport("NTemplates")]
			private static extern int NFRecordGetDeltaCount(IntPtr hRecord, out int value);

			[DllImport("NTemplates")]
			private static extern int NFRecordGetDeltaCapacity(IntPtr hRecord, out int pValue);

			[DllImport("NTemplates")]
			private static extern int NFRecordSetDeltaCapacity(IntPtr hRecord, int value);

			[DllImport("NTemplates")]
			private static extern int NFRecordGetDelta(IntPtr hRecord, int index, out NFDelta value);

			[DllImport("NTemplates")]
			private static extern int NFRecordGetDeltas(IntPtr hRecord, IntPtr arDeltas);

			[DllImport("NTemplates")]
			private static extern int NFRecordSetDelta(IntPtr hRecord, int index, [In] ref NFDelta value);

			[DllImport("NTemplates")]
			private static extern int NFRecordAddDelta(IntPtr hRecord, [In] ref NFDelta value);

			[DllImport("NTemplates")]
			private static extern int NFRecordInsertDelta(IntPtr hRecord, int index, [In] ref NFDelta value);

			[DllImport("NTemplates")]
			private static extern int NFRecordRemoveDelta(IntPtr hRecord, int index);

			[DllImport("NTemplates")]
			private static extern int NFRecordClearDeltas(IntPtr hRecord);

			#endregion

			#region Internal constructors

			internal DeltaCollection(NFRecord owner)
				: base(owner, NFRecordGetDeltaCount, NFRecordGetDeltaCapacity, NFRecordSetDeltaCapacity, NFRecordGetDelta, NFRecordGetDeltas, NFRecordSetDelta, NFRecordAddDelta, NFRecordInsertDelta, NFRecordRemoveDelta, null, NFRecordClearDeltas)
			{
			}

			#endregion
		}

		/// <summary>
		/// Represents a collection of double cores.
		/// </summary>
		public sealed class DoubleCoreCollection : NStructCollection<NFDoubleCore>
		{
			#region Private static methods

			[DllImport("NTemplates")]
			private static extern int NFRecordGetDoubleCoreCount(IntPtr hRecord, out int value);

			[DllImport("NTemplates")]
			private static extern int NFRecordGetDoubleCoreCapacity(IntPtr hRecord, out int pValue);

			[DllImport("NTemplates")]
			private static extern int NFRecordSetDoubleCoreCapacity(IntPtr hRecord, int value);

			[DllImport("NTemplates")]
			private static extern int NFRecordGetDoubleCore(IntPtr hRecord, int index, out NFDoubleCore value);

			[DllImport("NTemplates")]
			private static extern int NFRecordGetDoubleCores(IntPtr hRecord, IntPtr arDoubleCores);

			[DllImport("NTemplates")]
			private static extern int NFRecordSetDoubleCore(IntPtr hRecord, int index, [In] ref NFDoubleCore value);

			[DllImport("NTemplates")]
			private static extern int NFRecordAddDoubleCore(IntPtr hRecord, [In] ref NFDoubleCore value);

			[DllImport("NTemplates")]
			private static extern int NFRecordInsertDoubleCore(IntPtr hRecord, int index, [In] ref NFDoubleCore value);

			[DllImport("NTemplates")]
			private static extern int NFRecordRemoveDoubleCore(IntPtr hRecord, int index);

			[DllImport("NTemplates")]
			private static extern int NFRecordClearDoubleCores(IntPtr hRecord);

			#endregion

			#region Internal constructors

			internal DoubleCoreCollection(NFRecord owner)
				: base(owner, NFRecordGetDoubleCoreCount, NFRecordGetDoubleCoreCapacity, NFRecordSetDoubleCoreCapacity, NFRecordGetDoubleCore, NFRecordGetDoubleCores, NFRecordSetDoubleCore, NFRecordAddDoubleCore, NFRecordInsertDoubleCore, NFRecordRemoveDoubleCore, null, NFRecordClearDoubleCores)
			{
			}

			#endregion
		}

		#endregion

		#region Private static methods

		[DllImport("NTemplates")]
		private static extern IntPtr NFRecordTypeOf();

		[DllImport("NTemplates")]
		private static extern int NFRecordGetMaxSize(int version, bool isPalm, NFMinutiaFormat minutiaFormat, int minutiaCount, NFRidgeCountsType ridgeCountsType, int coreCount, int deltaCount, int doubleCoreCount, int boWidth, int boHeight, out UIntPtr size);

		[DllImport("NTemplates")]
		private static extern int NFRecordGetMaxSizeV1(NFMinutiaFormat minutiaFormat, int minutiaCount, int coreCount, int deltaCount, int doubleCoreCount, int boWidth, int boHeight, out UIntPtr size);

		[DllImport("NTemplates")]
		private static extern int NFRecordCheck(IntPtr pBuffer, UIntPtr bufferSize);
		[DllImport("NTemplates")]
		private static extern int NFRecordGetWidthMem(IntPtr pBuffer, UIntPtr bufferSize, out ushort value);
		[DllImport("NTemplates")]
		private static extern int NFRecordGetHeightMem(IntPtr pBuffer, UIntPtr bufferSize, out ushort value);
		[DllImport("NTemplates")]
		private static extern int NFRecordGetHorzResolutionMem(IntPtr pBuffer, UIntPtr bufferSize, out ushort value);
		[DllImport("NTemplates")]
		private static extern int NFRecordGetVertResolutionMem(IntPtr pBuffer, UIntPtr bufferSize, out ushort value);
		[DllImport("NTemplates")]
		private static extern int NFRecordGetPositionMem(IntPtr pBuffer, UIntPtr bufferSize, out NFPosition value);
		[DllImport("NTemplates")]
		private static extern int NFRecordGetImpressionTypeMem(IntPtr pBuffer, UIntPtr bufferSize, out NFImpressionType value);
		[DllImport("NTemplates")]
		private static extern int NFRecordGetPatternClassMem(IntPtr pBuffer, UIntPtr bufferSize, out NFPatternClass value);
		[DllImport("NTemplates")]
		private static extern int NFRecordGetQualityMem(IntPtr pBuffer, UIntPtr bufferSize, out byte value);
		[DllImport("NTemplates")]
		private static extern int NFRecordGetGMem(IntPtr pBuffer, UIntPtr bufferSize, out byte value);
		[DllImport("NTemplates")]
		private static extern int NFRecordGetCbeffProductTypeMem(IntPtr pBuffer, UIntPtr bufferSize, out ushort value);
		[DllImport("NTemplates")]
		private static extern int NFRecordCreateEx(bool isPalm, ushort width, ushort height, ushort horzResolution, ushort vertResolution, uint flags, out IntPtr hRecord);

		[DllImport("NTemplates")]
		private static extern int NFRecordCreateFromMemory(IntPtr pBuffer, UIntPtr bufferSize, uint flags, [Out, MarshalAs(UnmanagedType.LPStruct)] NFRecordInfo.InfoData info, out IntPtr hRecord);

		[DllImport("NTemplates")]
		private static extern int NFRecordClone(IntPtr hRecord, out IntPtr hClonedRecord);

		[DllImport("NTemplates")]
		private static extern int NFRecordGetSize(IntPtr hRecord, uint flags, out UIntPtr size);

		[DllImport("NTemplates")]
		private static extern int NFRecordGetSizeV1(IntPtr hRecord, uint flags, out UIntPtr size);

		[DllImport("NTemplates")]
		private static extern int NFRecordSaveToMemory(IntPtr hRecord, IntPtr pBuffer, UIntPtr bufferSize, uint flags, out UIntPtr size);

		[DllImport("NTemplates")]
		private static extern int NFRecordSaveToMemoryV1(IntPtr hRecord, IntPtr pBuffer, UIntPtr bufferSize, uint flags, out UIntPtr size);

		[DllImport("NTemplates")]
		private static extern int NFRecordSortMinutiae(IntPtr hRecord, NFMinutiaOrder order);

		[DllImport("NTemplates")]
		private static extern int NFRecordTruncateMinutiaeByQuality(IntPtr hRecord, byte threshold, int maxCount);

		[DllImport("NTemplates")]
		private static extern int NFRecordTruncateMinutiae(IntPtr hRecord, int maxCount);

		[DllImport("NTemplates")]
		private static extern int NFRecordGetWidth(IntPtr hRecord, out ushort value);

		[DllImport("NTemplates")]
		private static extern int NFRecordGetHeight(IntPtr hRecord, out ushort value);

		[DllImport("NTemplates")]
		private static extern int NFRecordGetHorzResolution(IntPtr hRecord, out ushort value);

		[DllImport("NTemplates")]
		private static extern int NFRecordGetVertResolution(IntPtr hRecord, out ushort value);

		[DllImport("NTemplates")]
		private static extern int NFRecordGetPosition(IntPtr hRecord, out NFPosition value);

		[DllImport("NTemplates")]
		private static extern int NFRecordSetPosition(IntPtr hRecord, NFPosition value);

		[DllImport("NTemplates")]
		private static extern int NFRecordGetImpressionType(IntPtr hRecord, out NFImpressionType value);

		[DllImport("NTemplates")]
		private static extern int NFRecordSetImpressionType(IntPtr hRecord, NFImpressionType value);

		[DllImport("NTemplates")]
		private static extern int NFRecordGetPatternClass(IntPtr hRecord, out NFPatternClass value);

		[DllImport("NTemplates")]
		private static extern int NFRecordSetPatternClass(IntPtr hRecord, NFPatternClass value);

		[DllImport("NTemplates")]
		private static extern int NFRecordGetQuality(IntPtr hRecord, out byte value);

		[DllImport("NTemplates")]
		private static extern int NFRecordSetQuality(IntPtr hRecord, byte value);

		[DllImport("NTemplates")]
		private static extern int NFRecordGetG(IntPtr hRecord, out byte value);

		[DllImport("NTemplates")]
		private static extern int NFRecordSetG(IntPtr hRecord, byte value);

		[DllImport("NTemplates")]
		private static extern int NFRecordGetCbeffProductType(IntPtr hRecord, out ushort value);

		[DllImport("NTemplates")]
		private static extern int NFRecordSetCbeffProductType(IntPtr hRecord, ushort value);

		[DllImport("NTemplates")]
		private static extern int NFRecordGetRidgeCountsType(IntPtr hRecord, out NFRidgeCountsType value);

		[DllImport("NTemplates")]
		private static extern int NFRecordSetRidgeCountsType(IntPtr hRecord, NFRidgeCountsType value);

		[DllImport("NTemplates")]
		private static extern int NFRecordGetMinutiaFormat(IntPtr hRecord, out NFMinutiaFormat value);

		[DllImport("NTemplates")]
		private static extern int NFRecordSetMinutiaFormat(IntPtr hRecord, NFMinutiaFormat value);

		private static IntPtr Create(bool isPalm, ushort width, ushort height, ushort horzResolution, ushort vertResolution, uint flags)
		{
			IntPtr instance;
			NResult.Check(NFRecordCreateEx(isPalm, width, height, horzResolution, vertResolution, flags, out instance));
			return instance;
		}

		private static IntPtr Create(IntPtr pBuffer, int bufferSize, uint flags, out NFRecordInfo info)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			var infoData = new NFRecordInfo.InfoData();
			IntPtr instance;
			NResult.Check(NFRecordCreateFromMemory(pBuffer, new UIntPtr((uint)bufferSize), flags, infoData, out instance));
			info = new NFRecordInfo(infoData, true);
			return instance;
		}

		private static IntPtr Create(byte[] buffer, uint flags, out NFRecordInfo info)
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
			IntPtr instance;
			NResult.Check(NFRecordCreateFromMemory(pBuffer, new UIntPtr((uint)bufferSize), flags, null, out instance));
			return instance;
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

		internal static double AngleToDouble(byte value)
		{
			return value * Math.PI / 128;
		}

		internal static byte AngleFromDouble(double value)
		{
			value -= Math.Floor(value / (Math.PI * 2)) * (Math.PI * 2);
			return (byte)(int)Math.Round(value * 128 / Math.PI);
		}

		internal static double AngleToDoubleN(int value)
		{
			return value >= 0 && value < 256 ? value * Math.PI / 128 : double.NaN;
		}

		internal static int AngleFromDoubleN(double value)
		{
			if (Double.IsNaN(value)) return -1;
			value -= Math.Floor(value / (Math.PI * 2)) * (Math.PI * 2);
			return (byte)(int)Math.Round(value * 128 / Math.PI);
		}

		internal static string AngleToString(int value)
		{
			if (value >= -1 && value < 256)
			{
				return value == -1 ? "None" : (Math.Round(NFRecord.AngleToDouble((byte)value) * 180 / Math.PI * 10) / 10).ToString() + '°';
			}

			return value.ToString();
		}
		#endregion

		#region Private fields

		private MinutiaCollection minutiae;
		private MinutiaNeighborsCollection minutiaeNeighbors;
		private CoreCollection cores;
		private DeltaCollection deltas;
		private DoubleCoreCollection doubleCores;

		#endregion

		#region Private constructors

		private NFRecord(IntPtr handle, bool claimHandle)
			: base(handle, NativeType, claimHandle)
		{
			minutiae = new MinutiaCollection(this);
			minutiaeNeighbors = new MinutiaNeighborsCollection(this, minutiae);
			cores = new CoreCollection(this);
			deltas = new DeltaCollection(this);
			doubleCores = new DoubleCoreCollection(this);
		}

		#endregion

		#region Public static methods

		public static int GetMaxSize(int version, bool isPalm, NFMinutiaFormat minutiaFormat, int minutiaCount, NFRidgeCountsType ridgeCountsType, int coreCount, int deltaCount, int doubleCoreCount, int boWidth, int boHeight)
		{
			UIntPtr result;
			NResult.Check(NFRecordGetMaxSize(version, isPalm, minutiaFormat, minutiaCount, ridgeCountsType, coreCount, deltaCount, doubleCoreCount, boWidth, boHeight, out result));
			return (int)result.ToUInt32();
		}

		public static int GetMaxSize(NFMinutiaFormat minutiaFormat, int minutiaCount, NFRidgeCountsType ridgeCountsType, int coreCount, int deltaCount, int doubleCoreCount)
		{
			return NFRecord.GetMaxSize(0, false, minutiaFormat, minutiaCount, ridgeCountsType, coreCount, deltaCount, doubleCoreCount, 0, 0);
		}

		public static int GetMaxSizeV1(NFMinutiaFormat minutiaFormat, int minutiaCount, int coreCount, int deltaCount, int doubleCoreCount)
		{
			return GetMaxSizeV1(minutiaFormat, minutiaCount, coreCount, deltaCount, doubleCoreCount, 0, 0);
		}

		public static int GetMaxSizeV1(NFMinutiaFormat minutiaFormat, int minutiaCount, int coreCount, int deltaCount, int doubleCoreCount, int boWidth, int boHeight)
		{
			UIntPtr result;
			NResult.Check(NFRecordGetMaxSizeV1(minutiaFormat, minutiaCount, coreCount, deltaCount, doubleCoreCount, boWidth, boHeight, out result));
			return (int)result.ToUInt32();
		}

		public static void Check(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			NResult.Check(NFRecordCheck(pBuffer, new UIntPtr((uint)bufferSize)));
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

		public static ushort GetWidth(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			ushort value;
			NResult.Check(NFRecordGetWidthMem(pBuffer, new UIntPtr((uint)bufferSize), out value));
			return value;
		}

		public static ushort GetWidth(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return GetWidth(bufferHandle.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		public static ushort GetHeight(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			ushort value;
			NResult.Check(NFRecordGetHeightMem(pBuffer, new UIntPtr((uint)bufferSize), out value));
			return value;
		}

		public static ushort GetHeight(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return GetHeight(bufferHandle.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		public static ushort GetHorzResolution(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			ushort value;
			NResult.Check(NFRecordGetHorzResolutionMem(pBuffer, new UIntPtr((uint)bufferSize), out value));
			return value;
		}

		public static ushort GetHorzResolution(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return GetHorzResolution(bufferHandle.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		public static ushort GetVertResolution(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			ushort value;
			NResult.Check(NFRecordGetVertResolutionMem(pBuffer, new UIntPtr((uint)bufferSize), out value));
			return value;
		}

		public static ushort GetVertResolution(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return GetVertResolution(bufferHandle.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		public static NFPosition GetPosition(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			NFPosition value;
			NResult.Check(NFRecordGetPositionMem(pBuffer, new UIntPtr((uint)bufferSize), out value));
			return value;
		}

		public static NFPosition GetPosition(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return GetPosition(bufferHandle.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		public static NFImpressionType GetImpressionType(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			NFImpressionType value;
			NResult.Check(NFRecordGetImpressionTypeMem(pBuffer, new UIntPtr((uint)bufferSize), out value));
			return value;
		}

		public static NFImpressionType GetImpressionType(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return GetImpressionType(bufferHandle.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		public static NFPatternClass GetPatternClass(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			NFPatternClass value;
			NResult.Check(NFRecordGetPatternClassMem(pBuffer, new UIntPtr((uint)bufferSize), out value));
			return value;
		}

		public static NFPatternClass GetPatternClass(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return GetPatternClass(bufferHandle.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		public static byte GetQuality(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			byte value;
			NResult.Check(NFRecordGetQualityMem(pBuffer, new UIntPtr((uint)bufferSize), out value));
			return value;
		}

		public static byte GetQuality(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return GetQuality(bufferHandle.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		public static byte GetG(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			byte value;
			NResult.Check(NFRecordGetGMem(pBuffer, new UIntPtr((uint)bufferSize), out value));
			return value;
		}		
		public static byte GetG(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return GetG(bufferHandle.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		public static ushort GetCbeffProductType(IntPtr pBuffer, int bufferSize)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			ushort value;
			NResult.Check(NFRecordGetCbeffProductTypeMem(pBuffer, new UIntPtr((uint)bufferSize), out value));
			return value;
		}

		public static ushort GetCbeffProductType(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return GetCbeffProductType(bufferHandle.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		#endregion

		#region Public static methods

		public static NFRecord FromHandle(IntPtr handle)
		{
			return FromHandle(handle, true);
		}

		public static NFRecord FromHandle(IntPtr handle, bool ownsHandle)
		{
			NFRecord instance = new NFRecord(handle, false);
			if (ownsHandle) instance.ClaimHandle();
			return instance;
		}

		#endregion

		#region Public constructors

		public NFRecord(ushort width, ushort height, ushort horzResolution, ushort vertResolution)
			: this(false, width, height, horzResolution, vertResolution, 0)
		{
		}

		public NFRecord(ushort width, ushort height, ushort horzResolution, ushort vertResolution, uint flags)
			: this(false, width, height, horzResolution, vertResolution, flags)
		{
		}

		public NFRecord(bool isPalm, ushort width, ushort height, ushort horzResolution, ushort vertResolution)
			: this(isPalm, width, height, horzResolution, vertResolution, 0)
		{
		}

		public NFRecord(bool isPalm, ushort width, ushort height, ushort horzResolution, ushort vertResolution, uint flags)
			: this(Create(isPalm, width, height, horzResolution, vertResolution, flags), true)
		{
		}

		public NFRecord(IntPtr pBuffer, int bufferLength)
			: this(Create(pBuffer, bufferLength, 0), true)
		{
		}

		public NFRecord(IntPtr pBuffer, int bufferLength, uint flags)
			: this(Create(pBuffer, bufferLength, flags), true)
		{
		}

		public NFRecord(IntPtr pBuffer, int bufferLength, out NFRecordInfo info)
			: this(pBuffer, bufferLength, 0, out info)
		{
		}

		public NFRecord(IntPtr pBuffer, int bufferLength, uint flags, out NFRecordInfo info)
			: this(Create(pBuffer, bufferLength, flags, out info), true)
		{
		}

		public NFRecord(byte[] buffer)
			: this(Create(buffer, 0), true)
		{
		}

		public NFRecord(byte[] buffer, uint flags)
			: this(Create(buffer, flags), true)
		{
		}

		public NFRecord(byte[] buffer, out NFRecordInfo info)
			: this(buffer, 0, out info)
		{
		}

		public NFRecord(byte[] buffer, uint flags, out NFRecordInfo info)
			: this(Create(buffer, flags, out info), true)
		{
		}

		#endregion

		#region Protected methods

		protected override void Dispose(bool disposing)
		{
			minutiae = null;
			minutiaeNeighbors = null;
			cores = null;
			deltas = null;
			doubleCores = null;

			base.Dispose(disposing);
		}

		#endregion

		#region Public methods

		public int GetSize(uint flags)
		{
			UIntPtr result;
			NResult.Check(NFRecordGetSize(Handle, flags, out result));
			GC.KeepAlive(this);
			return (int)result.ToUInt32();
		}

		public int GetSize()
		{
			return GetSize(0);
		}

		public int GetSizeV1(uint flags)
		{
			UIntPtr result;
			NResult.Check(NFRecordGetSizeV1(Handle, flags, out result));
			GC.KeepAlive(this);
			return (int)result.ToUInt32();
		}

		public int GetSizeV1()
		{
			return GetSizeV1(0);
		}

		public int Save(IntPtr pBuffer, int bufferSize, uint flags)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			UIntPtr result;
			NResult.Check(NFRecordSaveToMemory(Handle, pBuffer, new UIntPtr((uint)bufferSize), flags, out result));
			GC.KeepAlive(this);
			return (int)result.ToUInt32();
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
			if (Save(buffer, flags) != size) throw new System.Exception("Packed and calculated size of NFRecord do not match");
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

		public int SaveV1(IntPtr pBuffer, int bufferSize, uint flags)
		{
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			UIntPtr result;
			NResult.Check(NFRecordSaveToMemoryV1(Handle, pBuffer, new UIntPtr((uint)bufferSize), flags, out result));
			GC.KeepAlive(this);
			return (int)result.ToUInt32();
		}

		public int SaveV1(byte[] buffer, uint flags)
		{
			if (buffer == null) return SaveV1(IntPtr.Zero, 0, flags);
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return SaveV1(bufferHandle.AddrOfPinnedObject(), buffer.Length, flags);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		public byte[] SaveV1(uint flags)
		{
			int size = GetSizeV1(flags);
			byte[] buffer = new byte[size];
			if (SaveV1(buffer, flags) != size) throw new System.Exception("Packed and calculated size of NFRecord do not match");
			return buffer;
		}

		public int SaveV1(IntPtr pBuffer, int bufferSize)
		{
			return SaveV1(pBuffer, bufferSize, 0);
		}

		public int SaveV1(byte[] buffer)
		{
			return SaveV1(buffer, 0);
		}

		public byte[] SaveV1()
		{
			return SaveV1(0);
		}

		#endregion

		#region Public properties

		public ushort Width
		{
			get
			{
				ushort value;
				NResult.Check(NFRecordGetWidth(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}

		public ushort Height
		{
			get
			{
				ushort value;
				NResult.Check(NFRecordGetHeight(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}

		public ushort HorzResolution
		{
			get
			{
				ushort value;
				NResult.Check(NFRecordGetHorzResolution(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}

		public ushort VertResolution
		{
			get
			{
				ushort value;
				NResult.Check(NFRecordGetVertResolution(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}

		public NFPosition Position
		{
			get
			{
				NFPosition value;
				NResult.Check(NFRecordGetPosition(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}

			set
			{
				NResult.Check(NFRecordSetPosition(Handle, value));
				GC.KeepAlive(this);
			}
		}

		public NFImpressionType ImpressionType
		{
			get
			{
				NFImpressionType value;
				NResult.Check(NFRecordGetImpressionType(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}

			set
			{
				NResult.Check(NFRecordSetImpressionType(Handle, value));
				GC.KeepAlive(this);
			}
		}

		public NFPatternClass PatternClass
		{
			get
			{
				NFPatternClass value;
				NResult.Check(NFRecordGetPatternClass(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}

			set
			{
				NResult.Check(NFRecordSetPatternClass(Handle, value));
				GC.KeepAlive(this);
			}
		}

		public byte Quality
		{
			get
			{
				byte value;
				NResult.Check(NFRecordGetQuality(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}

			set
			{
				NResult.Check(NFRecordSetQuality(Handle, value));
				GC.KeepAlive(this);
			}
		}

		public byte G
		{
			get
			{
				byte value;
				NResult.Check(NFRecordGetG(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}

			set
			{
				NResult.Check(NFRecordSetG(Handle, value));
				GC.KeepAlive(this);
			}
		}

		public ushort CbeffProductType
		{
			get
			{
				ushort value;
				NResult.Check(NFRecordGetCbeffProductType(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}

			set
			{
				NResult.Check(NFRecordSetCbeffProductType(Handle, value));
				GC.KeepAlive(this);
			}
		}

		public NFRidgeCountsType RidgeCountsType
		{
			get
			{
				NFRidgeCountsType value;
				NResult.Check(NFRecordGetRidgeCountsType(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}

			set
			{
				NResult.Check(NFRecordSetRidgeCountsType(Handle, value));
				GC.KeepAlive(this);
			}
		}
		
		public NFMinutiaFormat MinutiaFormat
		{
			get
			{
				NFMinutiaFormat value;
				NResult.Check(NFRecordGetMinutiaFormat(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}

			set
			{
				NResult.Check(NFRecordSetMinutiaFormat(Handle, value));
				GC.KeepAlive(this);
			}
		}

		public MinutiaCollection Minutiae
		{
			get { return minutiae; }
		}

		public MinutiaNeighborsCollection MinutiaeNeighbors
		{
			get { return minutiaeNeighbors; }
		}

		public CoreCollection Cores
		{
			get { return cores; }
		}

		public DeltaCollection Deltas
		{
			get { return deltas; }
		}

		public DoubleCoreCollection DoubleCores
		{
			get { return doubleCores; }
		}

		#endregion

		public void SortMinutiae(NFMinutiaOrder order)
		{
			NResult.Check(NFRecordSortMinutiae(Handle, order));
			GC.KeepAlive(this);
		}

		public void TruncateMinutiaeByQuality(byte threshold, int maxCount)
		{
			NResult.Check(NFRecordTruncateMinutiaeByQuality(Handle, threshold, maxCount));
			GC.KeepAlive(this);
		}

		public void TruncateMinutiae(int maxCount)
		{
			NResult.Check(NFRecordTruncateMinutiae(Handle, maxCount));
			GC.KeepAlive(this);
		}

		public object Clone()
		{
			IntPtr result;
			NResult.Check(NFRecordClone(Handle, out result));
			GC.KeepAlive(this);
			try
			{
				return FromHandle(result);
			}
			catch
			{
				Free(result);
				throw;
			}
		}
	}
}
