/*
 * Wraps a native matcher handle from the NMatchers library: it creates or adopts the handle,
 * scores two templates against each other with Verify, and runs IdentifyStart, IdentifyNext and
 * IdentifyEnd, which send one template and then further templates to the same handle. Each
 * byte-array overload pins its arrays and forwards to the pointer-and-length overload, which
 * rejects negative sizes before calling into native code. Match details, when requested, come back
 * as a native pointer that NemMatchDetails wraps; it caches a score from that pointer and can be
 * serialized or rebuilt from a buffer or stream. Matcher settings are read and written as numbered
 * parameters through the base object.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Neurotec Matcher object.
	/// </summary>
	public sealed class NEMatcher: NObject
	{
		/// <summary>
		/// Parameter ids used by the properties at the end of the class; NesMatcher also reuses
		/// ParameterMatchingSpeed under its own part id.
		/// </summary>
		public const ushort ParameterMatchingThreshold = 10000;
		public const ushort ParameterMatchingSpeed = 10001;
		public const ushort ParameterMaximalRotation = 10002;

		/// <summary>
		/// Native type descriptor, set once by the static constructor and passed to the base
		/// constructor of every instance; the deprecated static parameter methods also go through
		/// it.
		/// </summary>
		public static readonly NNativeType NativeType;

		[DllImport("NMatchers")]
		private static extern IntPtr NEMatcherTypeOf();

		static NEMatcher()
		{
			NativeType = new NNativeType(NEMatcherTypeOf());
		}

		[DllImport("NMatchers")]
		private static extern int NemCreate(out IntPtr hMatcher);

		private static IntPtr Create()
		{
			IntPtr handle;
			NResult.Check(NemCreate(out handle));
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
		public static NEMatcher FromHandle(IntPtr handle)
		{
			return FromHandle(handle, true);
		}

		/// <summary>
		/// Creates object from handle.
		/// </summary>
		/// <param name="handle">Handle of existing object.</param>
		/// <param name="ownsHandle">If set to <c>true</c> object owns handle.</param>
		/// <returns>Created object.</returns>
		public static NEMatcher FromHandle(IntPtr handle, bool ownsHandle)
		{
			// The object is built without claiming the handle and claims it only when ownsHandle
			// is true, so with false the caller stays responsible for releasing it; the
			// one-argument overload passes true.
			NEMatcher obj = new NEMatcher(handle, false);
			if (ownsHandle) obj.ClaimHandle();
			return obj;
		}


		#region Deprecated

		[Obsolete("Use NativeType.GetParameter instead.")]
		public static object GetStaticParameter(ushort parameterId)
		{
			// Passes a null object and part 0, so the call goes to the native type rather than to
			// any matcher instance.
			return NativeType.GetParameter(null, 0, parameterId);
		}

		[Obsolete("Use NativeType.SetParameter instead.")]
		public static void SetStaticParameter(ushort parameterId, object value)
		{
			NativeType.SetParameter(null, 0, parameterId, value);
		}

		#endregion


		private NEMatcher(IntPtr handle, bool claimHandle)
			: base(handle, NativeType, claimHandle)
		{
		}

		/// <summary>
		/// A fresh handle from NemCreate is claimed at once, so the new matcher owns it.
		/// </summary>
		public NEMatcher()
			: this(Create(), true)
		{
		}

		/// <summary>
		/// Two imports bind the same native entry point: this one takes a raw pointer so callers
		/// can pass IntPtr.Zero when no match details are wanted, and the next one receives the
		/// details pointer through out.
		/// </summary>
		[DllImport("NMatchers")]
		private static extern int NemVerify(IntPtr hMatcher, IntPtr template1,
			UIntPtr template1Size, IntPtr template2, UIntPtr template2Size, IntPtr ppMatchDetails,
			out int score);

		[DllImport("NMatchers")]
		private static extern int NemVerify(IntPtr hMatcher, IntPtr template1,
			UIntPtr template1Size, IntPtr template2, UIntPtr template2Size, out IntPtr pMatchDetails,
			out int score);

		public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size)
		{
			// Negative sizes are rejected here because the later cast to UIntPtr would wrap them;
			// for example, -1 would reach native code as a value near the top of the unsigned
			// range.
			if (template1Size < 0) throw new ArgumentOutOfRangeException("template1Size", "template1Size is less than zero");
			if (template2Size < 0) throw new ArgumentOutOfRangeException("template2Size", "template2Size is less than zero");

			int score;
			NResult.Check(NemVerify(Handle, template1, (UIntPtr)template1Size, template2, (UIntPtr)template2Size, IntPtr.Zero, out score));
			// KeepAlive keeps this matcher reachable until the native call has returned, so a
			// finalizer cannot release Handle while NemVerify is still using it.
			GC.KeepAlive(this);
			return score;
		}

		public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size, out NemMatchDetails matchDetails)
		{
			if (template1Size < 0) throw new ArgumentOutOfRangeException("template1Size", "template1Size is less than zero");
			if (template2Size < 0) throw new ArgumentOutOfRangeException("template2Size", "template2Size is less than zero");

			IntPtr pMatchDetails;
			int score;
			NResult.Check(NemVerify(Handle, template1, (UIntPtr)template1Size, template2, (UIntPtr)template2Size, out pMatchDetails, out score));
			GC.KeepAlive(this);
			// The returned pointer is wrapped with ownsData true, so the new NemMatchDetails takes
			// over freeing it.
			matchDetails = new NemMatchDetails(pMatchDetails, true);
			return score;
		}

		public int Verify(byte[] template1, byte[] template2)
		{
			if (template1 == null) throw new ArgumentNullException("template1");
			if (template2 == null) throw new ArgumentNullException("template2");

			// Pinning stops the garbage collector from moving the arrays while native code reads
			// through their addresses; the finally block unpins both even when Verify throws.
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

		public int Verify(byte[] template1, byte[] template2, out NemMatchDetails matchDetails)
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
		private static extern int NemIdentifyStart(IntPtr hMatcher,
			IntPtr templ, UIntPtr templSize, IntPtr ppMatchDetails);

		[DllImport("NMatchers")]
		private static extern int NemIdentifyStart(IntPtr hMatcher,
			IntPtr templ, UIntPtr templSize, out IntPtr pMatchDetails);

		public void IdentifyStart(IntPtr template, int templateSize)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");

			// IntPtr.Zero selects the raw-pointer import, so the native call gets a null details
			// pointer and no details object is created.
			NResult.Check(NemIdentifyStart(Handle, template, (UIntPtr)templateSize, IntPtr.Zero));
			GC.KeepAlive(this);
		}

		public void IdentifyStart(IntPtr template, int templateSize, out NemMatchDetails matchDetails)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");

			IntPtr pMatchDetails;
			NResult.Check(NemIdentifyStart(Handle, template, (UIntPtr)templateSize, out pMatchDetails));
			GC.KeepAlive(this);
			matchDetails = new NemMatchDetails(pMatchDetails, true);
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

		public void IdentifyStart(byte[] template, out NemMatchDetails matchDetails)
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
		private static extern int NemIdentifyNext(IntPtr hMatcher,
			IntPtr templ, UIntPtr templSize, IntPtr pMatchDetails, out int score);

		public int IdentifyNext(IntPtr template, int templateSize)
		{
			return IdentifyNext(template, templateSize, null);
		}

		/// <summary>
		/// Unlike IdentifyStart, this overload creates no details. It passes the PData of an
		/// existing NemMatchDetails, or IntPtr.Zero when that is null. After the call, Update
		/// refreshes that object's cached data so Score reflects this comparison.
		/// </summary>
		public int IdentifyNext(IntPtr template, int templateSize, NemMatchDetails matchDetails)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");

			int score;
			NResult.Check(NemIdentifyNext(Handle, template, (UIntPtr)templateSize,
				matchDetails == null ? IntPtr.Zero : matchDetails.PData, out score));
			GC.KeepAlive(this);
			if (matchDetails != null) matchDetails.Update();
			return score;
		}

		public int IdentifyNext(byte[] template)
		{
			return IdentifyNext(template, null);
		}

		public int IdentifyNext(byte[] template, NemMatchDetails matchDetails)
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
		private static extern int NemIdentifyEnd(IntPtr hMatcher);

		/// <summary>
		/// Passes only the handle to NemIdentifyEnd; no template or details are involved.
		/// </summary>
		public void IdentifyEnd()
		{
			NResult.Check(NemIdentifyEnd(Handle));
			GC.KeepAlive(this);
		}

		public int MatchingThreshold
		{
			// GetParameter returns an object, so the cast unboxes it and throws
			// InvalidCastException unless the boxed value is an int. MatchingSpeed likewise
			// unboxes an int before converting to the enum, and MaximalRotation unboxes a byte.
			get { return (int)GetParameter(ParameterMatchingThreshold); }
			set { SetParameter(ParameterMatchingThreshold, value); }
		}

		public NemSpeed MatchingSpeed
		{
			get { return (NemSpeed)(int)GetParameter(ParameterMatchingSpeed); }
			set { SetParameter(ParameterMatchingSpeed, (int)value); }
		}

		public byte MaximalRotation
		{
			get { return (byte)GetParameter(ParameterMaximalRotation); }
			set { SetParameter(ParameterMaximalRotation, value); }
		}
	}

	/// <summary>
	/// Holds a native match-details pointer, freed through NemMatchDetailsFree, and keeps a managed
	/// copy of its score in data.
	/// </summary>
	public class NemMatchDetails : NInfoObject
	{
		[DllImport("NMatchers")]
		private static extern int NemMatchDetailsDeserialize(IntPtr buffer,
			UIntPtr bufferLength, out IntPtr pMatchDetails);

		/// <summary>
		/// Builds a details object from a serialized buffer; the native call allocates the result,
		/// and the new object takes ownership of it with ownsData true.
		/// </summary>
		public static NemMatchDetails Deserialize(IntPtr buffer, int bufferLength)
		{
			if (bufferLength < 0) throw new ArgumentOutOfRangeException("bufferLength", "bufferLength is less than zero");

			IntPtr pMatchDetails;
			NResult.Check(NemMatchDetailsDeserialize(buffer, (UIntPtr)bufferLength, out pMatchDetails));
			return new NemMatchDetails(pMatchDetails, true);
		}

		public static NemMatchDetails Deserialize(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			GCHandle pinnedBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);

			try
			{
				return Deserialize(pinnedBuffer.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				pinnedBuffer.Free();
			}
		}

		[DllImport("NMatchers")]
		private static extern int NemMatchDetailsDeserializeFromStream(IntPtr hStream,
			out IntPtr pMatchDetails);

		public static NemMatchDetails Deserialize(Stream stream)
		{
			// The caller's Stream is wrapped only for the duration of the call; the using block
			// disposes the wrapper once deserialization finishes.
			using (NStream nStream = NStream.FromStream(stream, false))
			{
				IntPtr pMatchDetails;
				NResult.Check(NemMatchDetailsDeserializeFromStream(nStream.Handle, out pMatchDetails));
				return new NemMatchDetails(pMatchDetails, true);
			}
		}

		/// <summary>
		/// Managed mirror of the native details, filled by Update; ResetData sets it to null.
		/// </summary>
		private MatchDetailsData data = new MatchDetailsData();

		protected internal NemMatchDetails(IntPtr pData, bool ownsData)
			: base(pData, ownsData)
		{
			// Reads the native fields right away so Score is valid from construction on.
			Update();
		}

		internal void Update()
		{
			UpdateData(data);
		}

		/// <summary>
		/// Re-exposes the base pointer to this assembly so IdentifyNext can hand an existing
		/// details block to native code.
		/// </summary>
		internal IntPtr PData
		{
			get { return base.PData; }
		}

		[DllImport("NMatchers")]
		private static extern void NemMatchDetailsFree(IntPtr pMatchDetails);

		protected override void FreeData(IntPtr pData)
		{
			NemMatchDetailsFree(pData);
		}

		protected override void ResetData()
		{
			data = null;
		}

		[DllImport("NMatchers")]
		private static extern int NemMatchDetailsSerialize(IntPtr pMatchDetails,
			out IntPtr buffer, out UIntPtr bufferLength);

		protected MatchDetailsData Data
		{
			get
			{
				// Check runs before the cached data is returned, since ResetData may have set it
				// to null.
				Check();
				return data;
			}
		}

		public NBuffer Serialize()
		{
			IntPtr buffer;
			UIntPtr size;
			NResult.Check(NemMatchDetailsSerialize(this.PData, out buffer, out size));
			GC.KeepAlive(this);
			// NBuffer.Wrap receives the buffer pointer and the length that
			// NemMatchDetailsSerialize produced.
			return NBuffer.Wrap(buffer, size);
		}

		[DllImport("NMatchers")]
		private static extern int NemMatchDetailsSerializeToStream(IntPtr pMatchDetails,
			IntPtr hStream);

		public void Serialize(Stream stream)
		{
			using (NStream nStream = NStream.FromStream(stream, false))
			{
				NResult.Check(NemMatchDetailsSerializeToStream(this.PData, nStream.Handle));
				GC.KeepAlive(this);
			}
		}

		public int Score
		{
			get { return Data.Score; }
		}

		/// <summary>
		/// Sequential layout fixes the field order that UpdateData copies into; Score is the only
		/// field declared.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		protected sealed class MatchDetailsData
		{
			internal int Score;
		}
	}
}
