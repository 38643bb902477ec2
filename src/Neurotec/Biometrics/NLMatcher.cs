/*
 * Wraps a native matcher that scores templates one pair at a time through Verify, or in a session
 * of IdentifyStart, repeated IdentifyNext and IdentifyEnd calls on the same handle. Each
 * byte-array overload pins its arrays, passes their addresses to the pointer overload and unpins
 * them afterwards. Each pointer overload rejects negative sizes, calls the native function and
 * passes the status code to NResult.Check. Threshold and speed are stored as native parameters
 * under the ids declared below.
 */
#pragma warning disable 1591

using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public sealed class NLMatcher : NObject
	{
		public const ushort ParameterMatchingThreshold = 10000;
		public const ushort ParameterMatchingSpeed = 10001;

		/// <summary>
		/// Built once from the native type descriptor and passed to every constructor and to the
		/// static parameter accessors.
		/// </summary>
		public static readonly NNativeType NativeType = new NNativeType(NLMatcherTypeOf());

		#region Static internal methods

		#region Native methods

		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern IntPtr NLMatcherTypeOf();

		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern int NlmCreate(
			 out IntPtr hMatcher
		);

		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern int NlmVerify(
			 IntPtr hMatcher,
			 IntPtr template1,
			 UIntPtr template1Size,
			 IntPtr template2,
			 UIntPtr template2Size,
			 out double score
		);

		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern int NlmIdentifyStart(
			 IntPtr hMatcher,
			 IntPtr templ,
			 UIntPtr templSize
		);

		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern int NlmIdentifyNext(
			 IntPtr hMatcher,
			 IntPtr templ,
			 UIntPtr templSize,
			 out double score
		);

		[DllImport(Constants.ImportName, CallingConvention = Constants.ImportCallingConvention, CharSet = Constants.ImportCharSet)]
		private static extern int NlmIdentifyEnd(IntPtr hMatcher);
		#endregion

		private static IntPtr Create()
		{
			IntPtr hMatcher;
			NResult.Check(NlmCreate(out hMatcher));
			return hMatcher;
		}
		#endregion

		#region Static methods

		/// <summary>
		/// Defaults to taking ownership of the handle.
		/// </summary>
		public static NLMatcher FromHandle(IntPtr handle)
		{
			return FromHandle(handle, true);
		}

		/// <summary>
		/// The wrapper is always built without claiming, and ClaimHandle is called only when
		/// ownsHandle is true, so a borrowed handle can be wrapped without being taken over.
		/// </summary>
		public static NLMatcher FromHandle(IntPtr handle, bool ownsHandle)
		{
			var obj = new NLMatcher(handle, false);
			if (ownsHandle)
			{
				obj.ClaimHandle();
			}
			return obj;
		}
		#endregion

		#region Obsolete

		[Obsolete("Use NativeType.GetParameter instead.")]
		public static object GetStaticParameter(ushort parameterId)
		{
			// Static parameters are addressed through the type with a null object and part 0.
			return NativeType.GetParameter(null, 0, parameterId);
		}

		[Obsolete("Use NativeType.SetParameter instead.")]
		public static void SetStaticParameter(ushort parameterId, object value)
		{
			NativeType.SetParameter(null, 0, parameterId, value);
		}

		#endregion

		#region Constructor

		private NLMatcher(IntPtr handle, bool claimHandle)
			: base(handle, NativeType, claimHandle)
		{
		}

		/// <summary>
		/// Create runs before the base constructor, so a native creation error is reported before
		/// any wrapper exists; the new handle is claimed.
		/// </summary>
		public NLMatcher()
			: this(Create(), true)
		{
		}
		#endregion

		#region Instance methods

		public double Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size)
		{
			// Sizes are checked because the uint cast below would wrap a negative value, for
			// example -1 becomes 4294967295.
			if (template1Size < 0) throw new ArgumentOutOfRangeException("template1Size", "template1Size is less than zero");
			if (template2Size < 0) throw new ArgumentOutOfRangeException("template2Size", "template2Size is less than zero");
			double score;
			NResult.Check(NlmVerify(Handle, template1, new UIntPtr((uint)template1Size), template2, new UIntPtr((uint)template2Size), out score));
			// Keeps this wrapper reachable until the native call returns, so it cannot be
			// finalized while Handle is still in use.
			GC.KeepAlive(this);
			return score;
		}

		public double Verify(byte[] template1, byte[] template2)
		{
			if (template1 == null) throw new ArgumentNullException("template1");
			if (template2 == null) throw new ArgumentNullException("template2");
			// Both arrays are pinned so their addresses stay fixed during the native call; the
			// finally block unpins them even if Verify throws.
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
		public void IdentifyStart(IntPtr template, int templateSize)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");
			// IdentifyNext later passes only one template on the same handle, so this call opens
			// the session that those calls score against; IdentifyEnd closes it.
			NResult.Check(NlmIdentifyStart(Handle, template, new UIntPtr((uint)templateSize)));
			GC.KeepAlive(this);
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

		public double IdentifyNext(IntPtr template, int templateSize)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");
			double score;
			// Scores one candidate; the caller repeats this between IdentifyStart and IdentifyEnd.
			NResult.Check(NlmIdentifyNext(Handle, template, new UIntPtr((uint)templateSize), out score));
			GC.KeepAlive(this);
			return score;
		}

		public double IdentifyNext(byte[] template)
		{
			if (template == null) throw new ArgumentNullException("template");
			var gchTemplate = GCHandle.Alloc(template, GCHandleType.Pinned);
			try
			{
				return IdentifyNext(gchTemplate.AddrOfPinnedObject(), template.Length);
			}
			finally
			{
				gchTemplate.Free();
			}
		}

		public void IdentifyEnd()
		{
			NResult.Check(NlmIdentifyEnd(Handle));
			GC.KeepAlive(this);
		}
		#endregion

		#region Instance properties

		public double MatchingThreshold
		{
			// GetParameter returns object, so the value is unboxed as a double.
			get { return (double)GetParameter(ParameterMatchingThreshold); }
			set { SetParameter(ParameterMatchingThreshold, value); }
		}

		public NlmSpeed MatchingSpeed
		{
			// The speed is stored as an int parameter, so the enum is converted to and from int on
			// each access.
			get { return (NlmSpeed)(int)GetParameter(ParameterMatchingSpeed); }
			set { SetParameter(ParameterMatchingSpeed, (int)value); }
		}
		#endregion
	}
}
