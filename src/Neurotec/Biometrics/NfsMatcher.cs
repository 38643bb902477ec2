/*
 * Wraps a native finger or palm matcher that compares templates pairwise with Verify or in an
 * IdentifyStart, IdentifyNext, IdentifyEnd session, optionally returning detailed results.
 * Settings are native parameters addressed by a part id plus a parameter id, with PartNfm reusing
 * NFMatcher's ids. NfsmMatchDetails holds a native result block, copies its header into managed
 * memory and builds one NfsmFingerMatchDetails per finger record, each possibly holding an
 * NfmMatchDetails view. When IdentifyNext receives an existing details object, the native call
 * writes into its memory and Update refreshes every managed copy.
 */
#pragma warning disable 1591

using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Neurotec.Biometrics
{
	public sealed class NfsMatcher : NObject
	{
		/// <summary>
		/// Part ids select the component a parameter belongs to: PartNone for this matcher, PartNfm
		/// for the NFMatcher settings behind the Nfm properties.
		/// </summary>
		public const ushort PartNone = 0;
		public const ushort PartNfm = 1;

		public const ushort ParameterMatchingThreshold = 100;
		public const ushort ParameterMinMatchedFingerCount = 201;
		public const ushort ParameterMinMatchedFingerCountThreshold = 202;

		/// <summary>
		/// Built once from the native type descriptor and passed to every constructor and to the
		/// static parameter accessors.
		/// </summary>
		public static readonly NNativeType NativeType = new NNativeType(NfsMatcherTypeOf());

		#region Static internal methods

		#region Native methods

		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern IntPtr NfsMatcherTypeOf();

		/// <summary>
		/// isPalm is marshaled as a one-byte boolean; the kind is fixed at creation and read back
		/// through NfsmIsPalm.
		/// </summary>
		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern int NfsmCreateEx(
			[MarshalAs(UnmanagedType.I1)]
			 bool isPalm,
			 out IntPtr hMatcher
		);

		/// <summary>
		/// Two overloads share this entry point: this one sends IntPtr.Zero when no details are
		/// wanted, the next receives the address of a details block produced by the native call.
		/// </summary>
		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern int NfsmVerify(
			 IntPtr hMatcher,
			 IntPtr template1,
			 UIntPtr template1Size,
			 IntPtr template2,
			 UIntPtr template2Size,
			 IntPtr ppMatchDetails,
			 out int score
		);

		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern int NfsmVerify(
			 IntPtr hMatcher,
			 IntPtr template1,
			 UIntPtr template1Size,
			 IntPtr template2,
			 UIntPtr template2Size,
			 out IntPtr pMatchDetails,
			 out int score
		);

		/// <summary>
		/// As with NfsmVerify, IntPtr.Zero here asks for no details, while the out overload
		/// receives a new details block.
		/// </summary>
		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern int NfsmIdentifyStart(
			 IntPtr hMatcher,
			 IntPtr templ,
			 UIntPtr templSize,
			 IntPtr ppMatchDetails
		);

		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern int NfsmIdentifyStart(
			 IntPtr hMatcher,
			 IntPtr templ,
			 UIntPtr templSize,
			 out IntPtr pMatchDetails
		);

		/// <summary>
		/// pMatchDetails is passed by value: it is either the address of an existing details block
		/// for the native call to fill, or IntPtr.Zero.
		/// </summary>
		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern int NfsmIdentifyNext(
			 IntPtr hMatcher,
			 IntPtr templ,
			 UIntPtr templSize,
			 IntPtr pMatchDetails,
			 out int score
		);

		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern int NfsmIdentifyEnd(IntPtr hMatcher);

		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern int NfsmIsPalm(
			 IntPtr hMatcher,
			[MarshalAs(UnmanagedType.I1)]
			 out bool value
		);
		#endregion

		/// <summary>
		/// Returns the raw handle; the public constructor claims it.
		/// </summary>
		private static IntPtr Create(bool isPalm)
		{
			IntPtr hMatcher;
			NResult.Check(NfsmCreateEx(isPalm, out hMatcher));
			return hMatcher;
		}

		#endregion

		#region Static methods

		public static NfsMatcher FromHandle(IntPtr handle)
		{
			return FromHandle(handle, true);
		}

		/// <summary>
		/// The wrapper is built without claiming, and ClaimHandle is called only when ownsHandle is
		/// true.
		/// </summary>
		public static NfsMatcher FromHandle(IntPtr handle, bool ownsHandle)
		{
			var obj = new NfsMatcher(handle, false);
			if (ownsHandle)
			{
				obj.ClaimHandle();
			}
			return obj;
		}

		#endregion

		#region Obsolete

		[Obsolete("Use NativeType.GetParameter instead.")]
		public static object GetStaticParameter(ushort partId, ushort parameterId)
		{
			// Static parameters use a null object; partId selects the component as in the instance
			// properties.
			return NativeType.GetParameter(null, partId, parameterId);
		}

		[Obsolete("Use NativeType.SetParameter instead.")]
		public static void SetStaticParameter(ushort partId, ushort parameterId, object value)
		{
			NativeType.SetParameter(null, partId, parameterId, value);
		}

		#endregion

		#region Constructor

		private NfsMatcher(IntPtr handle, bool claimHandle)
			: base(handle, NativeType, claimHandle)
		{
		}

		/// <summary>
		/// Defaults to a finger matcher, isPalm false.
		/// </summary>
		public NfsMatcher() : this(false)
		{
		}

		public NfsMatcher(bool isPalm)
			: this(Create(isPalm), true)
		{
		}
		#endregion

		#region Instance methods

		public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size)
		{
			// Negative sizes are rejected because the uint cast would wrap them, for example -1
			// becomes 4294967295.
			if (template1Size < 0) throw new ArgumentOutOfRangeException("template1Size", "template1Size is less than zero");
			if (template2Size < 0) throw new ArgumentOutOfRangeException("template2Size", "template2Size is less than zero");
			int score;
			// IntPtr.Zero tells the native call not to produce match details.
			NResult.Check(NfsmVerify(Handle, template1, new UIntPtr((uint)template1Size), template2, new UIntPtr((uint)template2Size), IntPtr.Zero, out score));
			// Keeps this wrapper reachable until the native call returns, so Handle stays valid
			// during it.
			GC.KeepAlive(this);
			return score;
		}

		public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size, out NfsmMatchDetails matchDetails)
		{
			if (template1Size < 0) throw new ArgumentOutOfRangeException("template1Size", "template1Size is less than zero");
			if (template2Size < 0) throw new ArgumentOutOfRangeException("template2Size", "template2Size is less than zero");
			IntPtr pMatchDetails;
			int score;
			NResult.Check(NfsmVerify(Handle, template1, new UIntPtr((uint)template1Size), template2, new UIntPtr((uint)template2Size), out pMatchDetails, out score));
			GC.KeepAlive(this);
			// ownsData true hands the native block to the new NfsmMatchDetails, whose FreeData
			// calls NfsmMatchDetailsFree; if NResult.Check throws, no wrapper is created.
			matchDetails = new NfsmMatchDetails(pMatchDetails, true);
			return score;
		}

		public int Verify(byte[] template1, byte[] template2)
		{
			if (template1 == null) throw new ArgumentNullException("template1");
			if (template2 == null) throw new ArgumentNullException("template2");
			// Both arrays are pinned for the native call and unpinned in finally even if Verify
			// throws.
			var gchTemplate1 = GCHandle.Alloc(template1, GCHandleType.Pinned);
			var gchTemplate2 = GCHandle.Alloc(template2, GCHandleType.Pinned);
			try
			{
				return Verify(gchTemplate1.AddrOfPinnedObject(), template1.Length, gchTemplate2.AddrOfPinnedObject(), template2.Length);
			}
			finally
			{
				gchTemplate1.Free();
				gchTemplate2.Free();
			}
		}

		public int Verify(byte[] template1, byte[] template2, out NfsmMatchDetails matchDetails)
		{
			if (template1 == null) throw new ArgumentNullException("template1");
			if (template2 == null) throw new ArgumentNullException("template2");
			var gchTemplate1 = GCHandle.Alloc(template1, GCHandleType.Pinned);
			var gchTemplate2 = GCHandle.Alloc(template2, GCHandleType.Pinned);
			try
			{
				// matchDetails is set only if the inner Verify returns normally.
				return Verify(gchTemplate1.AddrOfPinnedObject(), template1.Length, gchTemplate2.AddrOfPinnedObject(), template2.Length, out matchDetails);
			}
			finally
			{
				gchTemplate1.Free();
				gchTemplate2.Free();
			}
		}

		public void IdentifyStart(IntPtr template, int templateSize)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");
			// IntPtr.Zero asks for no details at the start of the session.
			NResult.Check(NfsmIdentifyStart(Handle, template, new UIntPtr((uint)templateSize), IntPtr.Zero));
			GC.KeepAlive(this);
		}

		public void IdentifyStart(IntPtr template, int templateSize, out NfsmMatchDetails matchDetails)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");
			IntPtr pMatchDetails;
			NResult.Check(NfsmIdentifyStart(Handle, template, new UIntPtr((uint)templateSize), out pMatchDetails));
			GC.KeepAlive(this);
			// Details returned here can be passed to each IdentifyNext so the same block is
			// refilled for every candidate.
			matchDetails = new NfsmMatchDetails(pMatchDetails, true);
		}

		public void IdentifyStart(byte[] template)
		{
			if (template == null) throw new ArgumentNullException("template");
			var gchTemplate = GCHandle.Alloc(template, GCHandleType.Pinned);
			try
			{
				IdentifyStart(gchTemplate.AddrOfPinnedObject(), template.Length);
			}
			finally
			{
				gchTemplate.Free();
			}
		}

		public void IdentifyStart(byte[] template, out NfsmMatchDetails matchDetails)
		{
			if (template == null) throw new ArgumentNullException("template");
			var gchTemplate = GCHandle.Alloc(template, GCHandleType.Pinned);
			try
			{
				IdentifyStart(gchTemplate.AddrOfPinnedObject(), template.Length, out matchDetails);
			}
			finally
			{
				gchTemplate.Free();
			}
		}

		public int IdentifyNext(IntPtr template, int templateSize)
		{
			// Passing null skips match details.
			return IdentifyNext(template, templateSize, null);
		}

		public int IdentifyNext(IntPtr template, int templateSize, NfsmMatchDetails matchDetails)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");
			int score;
			// A null details object is sent as IntPtr.Zero; otherwise the native call writes into
			// the block behind PData.
			NResult.Check(NfsmIdentifyNext(Handle, template, new UIntPtr((uint)templateSize), matchDetails == null ? IntPtr.Zero : matchDetails.PData, out score));
			GC.KeepAlive(this);
			if (matchDetails != null)
			{
				// The native call changed the memory behind PData, so the header copy and every
				// finger record are reread.
				matchDetails.Update();
			}
			return score;
		}

		public int IdentifyNext(byte[] template)
		{
			// Passing null skips match details.
			return IdentifyNext(template, null);
		}

		public int IdentifyNext(byte[] template, NfsmMatchDetails matchDetails)
		{
			if (template == null) throw new ArgumentNullException("template");
			var gchTemplate = GCHandle.Alloc(template, GCHandleType.Pinned);
			try
			{
				return IdentifyNext(gchTemplate.AddrOfPinnedObject(), template.Length, matchDetails);
			}
			finally
			{
				gchTemplate.Free();
			}
		}

		public void IdentifyEnd()
		{
			NResult.Check(NfsmIdentifyEnd(Handle));
			GC.KeepAlive(this);
		}

		#endregion

		#region Instance properties

		public bool IsPalm
		{
			get
			{
				bool value;
				// Queries the native matcher on each read instead of caching the value given at
				// construction.
				NResult.Check(NfsmIsPalm(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}

		public int MatchingThreshold
		{
			// Matcher-level settings use PartNone and are read back as boxed ints.
			get { return (int)GetParameter(PartNone, ParameterMatchingThreshold); }
			set { SetParameter(PartNone, ParameterMatchingThreshold, value); }
		}

		public int MinMatchedFingerCount
		{
			get { return (int)GetParameter(PartNone, ParameterMinMatchedFingerCount); }
			set { SetParameter(PartNone, ParameterMinMatchedFingerCount, value); }
		}

		public int MinMatchedFingerCountThreshold
		{
			get { return (int)GetParameter(PartNone, ParameterMinMatchedFingerCountThreshold); }
			set { SetParameter(PartNone, ParameterMinMatchedFingerCountThreshold, value); }
		}

		public byte NfmMaximalRotation
		{
			// The Nfm properties address the per-finger engine under PartNfm with NFMatcher's ids;
			// each cast must match the stored type: byte here, int for speed, uint for mode.
			get { return (byte)GetParameter(PartNfm, NFMatcher.ParameterMaximalRotation); }
			set { SetParameter(PartNfm, NFMatcher.ParameterMaximalRotation, value); }
		}

		public NfmSpeed NfmMatchingSpeed
		{
			get { return (NfmSpeed)(int)GetParameter(PartNfm, NFMatcher.ParameterMatchingSpeed); }
			set { SetParameter(PartNfm, NFMatcher.ParameterMatchingSpeed, (int) value); }
		}

		public uint NfmMode
		{
			get { return (uint)GetParameter(PartNfm, NFMatcher.ParameterMode); }
			set { SetParameter(PartNfm, NFMatcher.ParameterMode, value); }
		}

		#endregion
	}

	/// <summary>
	/// Managed view of one finger record inside an NfsmMatchDetails block; it keeps a copy of the
	/// record and rereads it from pData on Update.
	/// </summary>
	public sealed class NfsmFingerMatchDetails : MarshalByRefObject
	{
		#region Nested types

		/// <summary>
		/// Views the nested NfmMatchDetails pointer without owning its memory (ownsData false);
		/// IsOwned reports true while the owner link is set.
		/// </summary>
		private sealed class FingerNfmMatchDetails : NfmMatchDetails
		{
			internal NfsmMatchDetails owner;

			public FingerNfmMatchDetails(IntPtr pData, NfsmMatchDetails owner)
				:
				base(pData, false)
			{
				this.owner = owner;
			}

			protected override bool IsOwned
			{
				get { return owner != null; }
			}
		}

		/// <summary>
		/// Sequential layout mirrors one native finger record; Marshal.SizeOf of this class is the
		/// stride between consecutive records.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private sealed class FingerMatchDetailsData
		{
			internal int Score;
			internal int MatchedIndex;
			internal IntPtr NfmMatchDetails = IntPtr.Zero;
		}

		#endregion

		#region Instance fields

		/// <summary>
		/// Every property getter runs this owner's CheckInternal before returning cached data.
		/// </summary>
		private NfsmMatchDetails owner;

		private IntPtr pData;

		private FingerMatchDetailsData data = new FingerMatchDetailsData();

		private FingerNfmMatchDetails nfmMatchDetails;
		#endregion

		#region Internal constructors

		/// <summary>
		/// pData is passed by ref: the record is read at the current address, then the caller's
		/// pointer moves on by one record. In a 64-bit process the record is 4+4+8 = 16 bytes, so
		/// with Fingers at address A the second finger is read at A+16.
		/// </summary>
		internal NfsmFingerMatchDetails(ref IntPtr pData, NfsmMatchDetails owner)
		{
			this.owner = owner;
			this.pData = pData;
			// Update reads the field this.pData, so it runs before the ref parameter is advanced;
			// nfmMatchDetails is still null here, so no nested update happens.
			Update();
			pData = pData + Marshal.SizeOf(typeof(FingerMatchDetailsData));
			// A zero pointer means the record has no nested details, and NfmMatchDetails then
			// returns null.
			nfmMatchDetails = data.NfmMatchDetails == IntPtr.Zero ? null : new FingerNfmMatchDetails(data.NfmMatchDetails, owner);
		}
		#endregion

		#region Internal instance methods


		/// <summary>
		/// Clears the nested view's owner first, so IsOwned is false while that view is disposed;
		/// data is dropped afterwards.
		/// </summary>
		internal void Dispose()
		{
			if (nfmMatchDetails != null)
			{
				nfmMatchDetails.owner = null;
				nfmMatchDetails.Dispose();
				nfmMatchDetails = null;
			}
			data = null;
		}

		internal void Update()
		{
			// Fills the existing data object in place from native memory, then refreshes the
			// nested view.
			Marshal.PtrToStructure(pData, data);
			if (nfmMatchDetails != null)
				nfmMatchDetails.Update();
		}
		#endregion

		#region Instance properties

		public int Score
		{
			get
			{
				// Checks the owning details object before returning the cached copy.
				owner.CheckInternal();
				return data.Score;
			}
		}

		public int MatchedIndex
		{
			get
			{
				owner.CheckInternal();
				return data.MatchedIndex;
			}
		}

		public NfmMatchDetails NfmMatchDetails
		{
			get
			{
				owner.CheckInternal();
				return nfmMatchDetails;
			}
		}
		#endregion
	}

	/// <summary>
	/// Holds a native match result; the header is copied into data and the finger records into
	/// fingers.
	/// </summary>
	public class NfsmMatchDetails : NInfoObject
	{
		#region Instance fields

		private NfsmFingerMatchDetailsCollection fingers;
		#endregion

		#region Native methods

		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern int NfsmMatchDetailsDeserialize(
			 IntPtr buffer,
			 UIntPtr bufferLength,
			 out IntPtr pMatchDetails
		);

		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern int NfsmMatchDetailsDeserializeFromStream(
			 IntPtr hStream,
			 out IntPtr pMatchDetails
		);

		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern void NfsmMatchDetailsFree(
			 IntPtr pMatchDetails
		);

		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern int NfsmMatchDetailsSerialize(
			 IntPtr pMatchDetails,
			 out IntPtr buffer,
			 out UIntPtr bufferLength
		);

		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern int NfsmMatchDetailsSerializeToStream(
			 IntPtr pMatchDetails,
			 IntPtr hStream
		);
		#endregion

		#region Static methods

		/// <summary>
		/// Negative lengths are rejected before the uint cast; the native call allocates the result
		/// and the returned wrapper owns it.
		/// </summary>
		public static NfsmMatchDetails Deserialize(IntPtr buffer, int bufferLength)
		{
			if (bufferLength < 0) throw new ArgumentOutOfRangeException("bufferLength", "bufferLength is less than zero");
			IntPtr pMatchDetails;
			NResult.Check(NfsmMatchDetailsDeserialize(buffer, new UIntPtr((uint)bufferLength), out pMatchDetails));
			return new NfsmMatchDetails(pMatchDetails, true);
		}

		public static NfsmMatchDetails Deserialize(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			// The buffer is pinned only for the duration of the native deserialize call.
			var gch = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Deserialize(gch.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				gch.Free();
			}
		}

		public static NfsmMatchDetails Deserialize(Stream stream)
		{
			// The .NET stream is wrapped for the native reader with false passed to FromStream,
			// and the wrapper is disposed when the using block ends.
			using (var nStream = NStream.FromStream(stream, false))
			{
				IntPtr pMatchDetails;
				NResult.Check(NfsmMatchDetailsDeserializeFromStream(nStream.Handle, out pMatchDetails));
				return new NfsmMatchDetails(pMatchDetails, true);
			}
		}
		#endregion

		#region Instance fields

		/// <summary>
		/// Sequential layout mirrors the native header; Fingers points at FingerCount consecutive
		/// finger records.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		protected sealed class MatchDetailsData
		{
			internal bool IsPalm;
			internal int Score;
			internal int FingerCount;
			internal IntPtr Fingers = IntPtr.Zero;
		}
		private MatchDetailsData data = new MatchDetailsData();
		#endregion

		#region Protected constructors

		protected internal NfsmMatchDetails(IntPtr pData, bool ownsData)
			: base(pData, ownsData)
		{
			// Update must run first because the collection constructor reads FingerCount and
			// Fingers from data; fingers is still null then, so Update skips it.
			Update();
			fingers = new NfsmFingerMatchDetailsCollection(this);
		}
		#endregion

		#region Internal methods

		/// <summary>
		/// Lets NfsmFingerMatchDetails run this object's Check.
		/// </summary>
		internal void CheckInternal()
		{
			Check();
		}

		internal void Update()
		{
			// UpdateData refills data from the native block, then the finger views are refreshed
			// from the same memory.
			UpdateData(data);
			if (fingers != null) fingers.Update();
		}

		internal IntPtr PData
		{
			get { return base.PData; }
		}
		#endregion

		#region Protected instance methods

		/// <summary>
		/// Fixed-size read-only list of finger views built once at construction; each public and
		/// interface member runs the owner's Check first, and every mutating IList member throws
		/// NotSupportedException.
		/// </summary>
		[Serializable]
		public sealed class NfsmFingerMatchDetailsCollection : System.Collections.IList
		{
			private NfsmMatchDetails owner;

			private NfsmFingerMatchDetails[] items;

			internal NfsmFingerMatchDetailsCollection(NfsmMatchDetails owner)
			{
				this.owner = owner;
				// The count fixes the array size; a count of zero gives an empty collection and no
				// record is read.
				int count = owner.data.FingerCount;
				items = new NfsmFingerMatchDetails[count];
				IntPtr pData = owner.data.Fingers;
				for (int i = 0; i != count; i++)
				{
					// Each constructor call advances pData, so the records are visited in order.
					items[i] = new NfsmFingerMatchDetails(ref pData, owner);
				}
			}

			internal void Dispose()
			{
				for (int i = 0, n = items.Length; i != n; i++)
				{
					items[i].Dispose();
				}
				items = null;
			}
			internal void Update()
			{
				for (int i = 0, n = items.Length; i != n; i++)
				{
					items[i].Update();
				}
			}

			public bool Contains(NfsmFingerMatchDetails value)
			{
				return IndexOf(value) != -1;
			}

			public int IndexOf(NfsmFingerMatchDetails value)
			{
				owner.Check();
				for (int i = 0, n = items.Length; i != n; i++)
				{
					// Compares by reference, so only the instances held here are found.
					if (items[i] == value)
					{
						return i;
					}
				}
				return -1;
			}

			#region IList Members


			public NfsmFingerMatchDetails this[int index]
			{
				get
				{
					owner.Check();
					return items[index];
				}
			}

			bool System.Collections.IList.IsReadOnly
			{
				get
				{
					owner.Check();
					return true;
				}
			}

			object System.Collections.IList.this[int index]
			{
				get
				{
					return this[index];
				}
				set
				{
					owner.Check();
					throw new NotSupportedException();
				}
			}

			void System.Collections.IList.RemoveAt(int index)
			{
				owner.Check();
				throw new NotSupportedException();
			}

			void System.Collections.IList.Insert(int index, object value)
			{
				owner.Check();
				throw new NotSupportedException();
			}

			void System.Collections.IList.Remove(object value)
			{
				owner.Check();
				throw new NotSupportedException();
			}

			bool System.Collections.IList.Contains(object value)
			{
				owner.Check();
				return Contains((NfsmFingerMatchDetails)value);
			}

			void System.Collections.IList.Clear()
			{
				owner.Check();
				throw new NotSupportedException();
			}

			int System.Collections.IList.IndexOf(object value)
			{
				return IndexOf((NfsmFingerMatchDetails)value);
			}

			int System.Collections.IList.Add(object value)
			{
				owner.Check();
				throw new NotSupportedException();
			}

			bool System.Collections.IList.IsFixedSize
			{
				get
				{
					owner.Check();
					return true;
				}
			}

			#endregion

			#region ICollection Members

			bool System.Collections.ICollection.IsSynchronized
			{
				get
				{
					owner.Check();
					return false;
				}
			}

			public int Count
			{
				get
				{
					owner.Check();
					return items.Length;
				}
			}

			void System.Collections.ICollection.CopyTo(Array array, int index)
			{
				owner.Check();
				items.CopyTo(array, index);
			}

			object System.Collections.ICollection.SyncRoot
			{
				// The item array serves as the synchronization root.
				get { owner.Check(); return items; }
			}

			#endregion

			#region IEnumerable Members

			public System.Collections.IEnumerator GetEnumerator()
			{
				owner.Check();
				return items.GetEnumerator();
			}

			#endregion
		}

		/// <summary>
		/// Releases the native result with the library's own free function.
		/// </summary>
		protected override void FreeData(IntPtr pData)
		{
			NfsmMatchDetailsFree(pData);
		}

		protected override void ResetData()
		{
			data = null;
		}

		/// <summary>
		/// Finger views are disposed only on an explicit dispose; the reference is cleared either
		/// way before the base class finishes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				fingers.Dispose();
			}
			fingers = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Derived classes read the header copy through this property, which runs Check first.
		/// </summary>
		protected MatchDetailsData Data
		{
			get
			{
				Check();
				return data;
			}
		}

		#endregion

		#region Instance methods

		public NBuffer Serialize()
		{
			IntPtr buffer;
			UIntPtr bufferLength;
			NResult.Check(NfsmMatchDetailsSerialize(PData, out buffer, out bufferLength));
			GC.KeepAlive(this);
			// NBuffer.Wrap takes the buffer and length returned by the native serialize call.
			return NBuffer.Wrap(buffer, bufferLength);
		}

		public void Serialize(Stream stream)
		{
			using (var nStream = NStream.FromStream(stream, false))
			{
				// The .NET stream is wrapped for the native writer and the wrapper is disposed
				// when the using block ends.
				NResult.Check(NfsmMatchDetailsSerializeToStream(PData, nStream.Handle));
				GC.KeepAlive(this);
			}
		}
		#endregion

		#region Instance properties

		public bool IsPalm
		{
			get { return Data.IsPalm; }
		}

		public int Score
		{
			get { return Data.Score; }
		}

		public NfsmFingerMatchDetailsCollection Fingers
		{
			get
			{
				Check();
				return fingers;
			}
		}
		#endregion
	}
}
