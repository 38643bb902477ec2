/*
 * Wraps a native iris matcher handle. NesMatcher mirrors NEMatcher's create, Verify and
 * IdentifyStart, IdentifyNext and IdentifyEnd wrappers over the Nesm native calls, and returns its
 * details as NesmMatchDetails. Its settings are addressed by a part id plus a parameter id, with
 * the speed setting borrowed from NEMatcher and placed under PartNem. NesmIrisMatchDetails reads
 * one fixed-layout record of score, matched index and an optional nested details pointer from
 * native memory, advancing the caller's pointer past it so consecutive records can be read in
 * turn; the nested pointer is wrapped as a NemMatchDetails that does not own its data.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// One entry of an iris match result, read from native memory and tied to an NesmMatchDetails
	/// owner whose CheckInternal guards every getter.
	/// </summary>
	public sealed class NesmIrisMatchDetails : MarshalByRefObject
	{
		private NesmMatchDetails owner;
		private IntPtr pData;
		/// <summary>
		/// Refilled in place by Update; Dispose sets it to null.
		/// </summary>
		private IrisMatchDetailsData data = new IrisMatchDetailsData();
		private IrisNemMatchDetails nemMatchDetails;

		/// <summary>
		/// Sequential layout matches the order in which PtrToStructure copies the native record:
		/// two ints, then a pointer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private sealed class IrisMatchDetailsData
		{
			internal int Score;
			internal int MatchedIndex;
			internal IntPtr NemMatchDetails = IntPtr.Zero;
		}

		/// <summary>
		/// Created with ownsData false, so the native block is not taken over by this object;
		/// IsOwned reports true while an owner is set.
		/// </summary>
		private sealed class IrisNemMatchDetails : NemMatchDetails
		{
			internal NesmMatchDetails owner;

			public IrisNemMatchDetails(IntPtr pData, NesmMatchDetails owner)
				: base(pData, false)
			{
				this.owner = owner;
			}

			protected override bool IsOwned
			{
				get { return owner != null; }
			}
		}

		/// <summary>
		/// pData is passed by ref: after this record is read, the caller's pointer moves past it,
		/// by 12 bytes with 4-byte pointers or 16 with 8-byte pointers, so the next constructor
		/// call reads the following record.
		/// </summary>
		internal NesmIrisMatchDetails(ref IntPtr pData, NesmMatchDetails owner)
		{
			this.owner = owner;
			this.pData = pData;
			Update();
			pData = pData + Marshal.SizeOf(typeof(IrisMatchDetailsData));

			// A zero nested pointer leaves nemMatchDetails null, so the NemMatchDetails property
			// can return null.
			nemMatchDetails = data.NemMatchDetails == IntPtr.Zero ? null : new IrisNemMatchDetails(data.NemMatchDetails, owner);
		}

		internal void Dispose()
		{
			// owner is cleared before Dispose so IsOwned is already false when the nested object
			// disposes itself.
			if (nemMatchDetails != null)
			{
				nemMatchDetails.owner = null;
				nemMatchDetails.Dispose();
				nemMatchDetails = null;
			}
			data = null;
		}

		internal void Update()
		{
			// PtrToStructure copies into the existing data object instead of allocating a new one,
			// and the nested details are refreshed afterwards so both levels match the native
			// memory.
			Marshal.PtrToStructure(pData, data);
			if (nemMatchDetails != null)
			{
				nemMatchDetails.Update();
			}
		}

		public int Score
		{
			get
			{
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

		public NemMatchDetails NemMatchDetails
		{
			get
			{
				owner.CheckInternal();
				return nemMatchDetails;
			}
		}
	}

	/// <summary>
	/// Neurotec Iris Matcher object.
	/// </summary>
	public sealed class NesMatcher : NObject
	{
		/// <summary>
		/// Part ids for the parameter calls: PartNone is used with the threshold, and PartNem with
		/// the speed id taken from NEMatcher.
		/// </summary>
		public const ushort PartNone = 0;
		public const ushort PartNem = 1;
		public const ushort ParameterMatchingThreshold = 100;

		/// <summary>
		/// Built once by the static constructor and used by every instance and by the deprecated
		/// static parameter methods.
		/// </summary>
		public static readonly NNativeType NativeType;

		[DllImport("NMatchers")]
		private static extern IntPtr NesMatcherTypeOf();

		static NesMatcher()
		{
			NativeType = new NNativeType(NesMatcherTypeOf());
		}

		[DllImport("NMatchers")]
		private static extern int NesmCreate(out IntPtr hMatcher);

		private static IntPtr Create()
		{
			IntPtr handle;
			NResult.Check(NesmCreate(out handle));
			return handle;
		}

		/// <summary>
		/// Creates object from handle.
		/// </summary>
		/// <param name="handle">Handle of existing object.</param>
		/// <returns>Created object.</returns>
		/// <remarks>
		/// After calling this method, memory management of passed handle is transferred to new object.
		/// </remarks>
		public static NesMatcher FromHandle(IntPtr handle)
		{
			return FromHandle(handle, true);
		}

		/// <summary>
		/// Creates object from handle.
		/// </summary>
		/// <param name="handle">Handle of existing object.</param>
		/// <param name="ownsHandle">If set to <c>true</c> object owns handle.</param>
		/// <returns>Created object.</returns>
		public static NesMatcher FromHandle(IntPtr handle, bool ownsHandle)
		{
			// Same ownership rule as NEMatcher.FromHandle: the handle is claimed only when
			// ownsHandle is true.
			NesMatcher obj = new NesMatcher(handle, false);
			if (ownsHandle) obj.ClaimHandle();
			return obj;
		}


		#region Deprecated

		[Obsolete("Use NativeType.GetParameter instead.")]
		public static object GetStaticParameter(ushort partId, ushort parameterId)
		{
			// Unlike NEMatcher's versions, these take a part id, which is passed with a null
			// object to the native type.
			return NativeType.GetParameter(null, partId, parameterId);
		}

		[Obsolete("Use NativeType.SetParameter instead.")]
		public static void SetStaticParameter(ushort partId, ushort parameterId, object value)
		{
			NativeType.SetParameter(null, partId, parameterId, value);
		}

		#endregion


		private NesMatcher(IntPtr handle, bool claimHandle)
			: base(handle, NativeType, claimHandle)
		{
		}

		public NesMatcher()
			: this(Create(), true)
		{
		}

		[DllImport("NMatchers")]
		private static extern int NesmVerify(IntPtr hMatcher, IntPtr template1,
			UIntPtr template1Size, IntPtr template2, UIntPtr template2Size, IntPtr ppMatchDetails,
			out int score);

		[DllImport("NMatchers")]
		private static extern int NesmVerify(IntPtr hMatcher, IntPtr template1,
			UIntPtr template1Size, IntPtr template2, UIntPtr template2Size, out IntPtr pMatchDetails,
			out int score);

		public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size)
		{
			// Negative sizes are rejected because the cast to UIntPtr would turn them into a huge
			// unsigned length.
			if (template1Size < 0) throw new ArgumentOutOfRangeException("template1Size", "template1Size is less than zero");
			if (template2Size < 0) throw new ArgumentOutOfRangeException("template2Size", "template2Size is less than zero");

			int score;
			NResult.Check(NesmVerify(Handle, template1, (UIntPtr)template1Size, template2, (UIntPtr)template2Size, IntPtr.Zero, out score));
			// Keeps this matcher reachable until NesmVerify returns so Handle is not released
			// mid-call.
			GC.KeepAlive(this);
			return score;
		}

		public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size, out NesmMatchDetails matchDetails)
		{
			if (template1Size < 0) throw new ArgumentOutOfRangeException("template1Size", "template1Size is less than zero");
			if (template2Size < 0) throw new ArgumentOutOfRangeException("template2Size", "template2Size is less than zero");

			IntPtr pMatchDetails;
			int score;
			NResult.Check(NesmVerify(Handle, template1, (UIntPtr)template1Size, template2, (UIntPtr)template2Size, out pMatchDetails, out score));
			GC.KeepAlive(this);
			// The native details pointer is handed to NesmMatchDetails with ownsData true.
			matchDetails = new NesmMatchDetails(pMatchDetails, true);
			return score;
		}

		public int Verify(byte[] template1, byte[] template2)
		{
			if (template1 == null) throw new ArgumentNullException("template1");
			if (template2 == null) throw new ArgumentNullException("template2");

			// Both arrays stay pinned while native code reads them and are unpinned in finally,
			// even if Verify throws.
			GCHandle pinnedTemplate1 = GCHandle.Alloc(template1, GCHandleType.Pinned);
			GCHandle pinnedTemplate2 = GCHandle.Alloc(template2, GCHandleType.Pinned);

			try
			{
				return Verify(pinnedTemplate1.AddrOfPinnedObject(), template1.Length,
					pinnedTemplate2.AddrOfPinnedObject(), template2.Length);
			}
			finally
			{
				pinnedTemplate1.Free();
				pinnedTemplate2.Free();
			}
		}

		public int Verify(byte[] template1, byte[] template2, out NesmMatchDetails matchDetails)
		{
			if (template1 == null) throw new ArgumentNullException("template1");
			if (template2 == null) throw new ArgumentNullException("template2");

			GCHandle pinnedTemplate1 = GCHandle.Alloc(template1, GCHandleType.Pinned);
			GCHandle pinnedTemplate2 = GCHandle.Alloc(template2, GCHandleType.Pinned);

			try
			{
				return Verify(pinnedTemplate1.AddrOfPinnedObject(), template1.Length,
					pinnedTemplate2.AddrOfPinnedObject(), template2.Length, out matchDetails);
			}
			finally
			{
				pinnedTemplate1.Free();
				pinnedTemplate2.Free();
			}
		}

		[DllImport("NMatchers")]
		private static extern int NesmIdentifyStart(IntPtr hMatcher,
			IntPtr templ, UIntPtr templSize, IntPtr ppMatchDetails);

		[DllImport("NMatchers")]
		private static extern int NesmIdentifyStart(IntPtr hMatcher,
			IntPtr templ, UIntPtr templSize, out IntPtr pMatchDetails);

		public void IdentifyStart(IntPtr template, int templateSize)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");

			// IntPtr.Zero binds to the raw-pointer import, so no details are requested.
			NResult.Check(NesmIdentifyStart(Handle, template, (UIntPtr)templateSize, IntPtr.Zero));
			GC.KeepAlive(this);
		}

		public void IdentifyStart(IntPtr template, int templateSize, out NesmMatchDetails matchDetails)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");

			IntPtr pMatchDetails;
			NResult.Check(NesmIdentifyStart(Handle, template, (UIntPtr)templateSize, out pMatchDetails));
			GC.KeepAlive(this);
			matchDetails = new NesmMatchDetails(pMatchDetails, true);
		}

		public void IdentifyStart(byte[] template)
		{
			if (template == null) throw new ArgumentNullException("template");

			GCHandle pinnedTemplate = GCHandle.Alloc(template, GCHandleType.Pinned);

			try
			{
				IdentifyStart(pinnedTemplate.AddrOfPinnedObject(), template.Length);
			}
			finally
			{
				pinnedTemplate.Free();
			}
		}

		public void IdentifyStart(byte[] template, out NesmMatchDetails matchDetails)
		{
			if (template == null) throw new ArgumentNullException("template");

			GCHandle pinnedTemplate = GCHandle.Alloc(template, GCHandleType.Pinned);

			try
			{
				IdentifyStart(pinnedTemplate.AddrOfPinnedObject(), template.Length, out matchDetails);
			}
			finally
			{
				pinnedTemplate.Free();
			}
		}

		[DllImport("NMatchers")]
		private static extern int NesmIdentifyNext(IntPtr hMatcher,
			IntPtr templ, UIntPtr templSize, IntPtr pMatchDetails, out int score);

		public int IdentifyNext(IntPtr template, int templateSize)
		{
			return IdentifyNext(template, templateSize, null);
		}

		/// <summary>
		/// A caller-supplied NesmMatchDetails has its PData passed for the native call, then Update
		/// re-reads it; with null, IntPtr.Zero is passed and nothing is refreshed.
		/// </summary>
		public int IdentifyNext(IntPtr template, int templateSize, NesmMatchDetails matchDetails)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");

			int score;
			NResult.Check(NesmIdentifyNext(Handle, template, (UIntPtr)templateSize,
				matchDetails == null ? IntPtr.Zero : matchDetails.PData, out score));
			GC.KeepAlive(this);
			if (matchDetails != null) matchDetails.Update();
			return score;
		}

		public int IdentifyNext(byte[] template)
		{
			return IdentifyNext(template, null);
		}

		public int IdentifyNext(byte[] template, NesmMatchDetails matchDetails)
		{
			if (template == null) throw new ArgumentNullException("template");

			GCHandle pinnedTemplate = GCHandle.Alloc(template, GCHandleType.Pinned);

			try
			{
				return IdentifyNext(pinnedTemplate.AddrOfPinnedObject(), template.Length, matchDetails);
			}
			finally
			{
				pinnedTemplate.Free();
			}
		}

		[DllImport("NMatchers")]
		private static extern int NesmIdentifyEnd(IntPtr hMatcher);

		public void IdentifyEnd()
		{
			// Sends only the handle; KeepAlive keeps the matcher reachable through the call.
			NResult.Check(NesmIdentifyEnd(Handle));
			GC.KeepAlive(this);
		}

		public int MatchingThreshold
		{
			// The threshold lives under PartNone; the cast unboxes and throws InvalidCastException
			// unless an int comes back.
			get { return (int)GetParameter(PartNone, ParameterMatchingThreshold); }
			set { SetParameter(PartNone, ParameterMatchingThreshold, value); }
		}

		public NemSpeed MatchingSpeed
		{
			// Speed reuses NEMatcher.ParameterMatchingSpeed, 10001, but under PartNem, and is
			// unboxed as int before the enum conversion.
			get { return (NemSpeed)(int)GetParameter(PartNem, NEMatcher.ParameterMatchingSpeed); }
			set { SetParameter(PartNem, NEMatcher.ParameterMatchingSpeed, (int)value); }
		}
	}
}
