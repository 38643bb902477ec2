/*
 * Wraps a native fingerprint or palm matcher handle. Verify scores two templates in one native
 * call. IdentifyStart, IdentifyNext and IdentifyEnd split a comparison across calls: IdentifyStart
 * takes one template and can create a details object, and IdentifyNext takes another template per
 * call and can refresh such an object in place. Each byte-array overload pins its arrays and
 * forwards to the IntPtr overload. The IntPtr overload rejects negative sizes, calls native code,
 * passes the result through NResult.Check, and keeps the matcher alive until the call returns.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public sealed partial class NFMatcher : NObject
	{
		#region Public static methods

		/// <summary>
		/// This is read once, to build the static NativeType descriptor.
		/// </summary>
		[DllImport("NMatchers")]
		private static extern IntPtr NFMatcherTypeOf();

		/// <summary>
		/// isPalm is marshalled as a single byte.
		/// </summary>
		[DllImport("NMatchers")]
		private static extern NResult NfmCreateEx([In, MarshalAs(UnmanagedType.I1)] bool isPalm, out IntPtr hMatcher);

		/// <summary>
		/// NResult.Check runs on the native result before the handle is returned to a constructor.
		/// </summary>
		private static IntPtr Create(bool isPalm)
		{
			IntPtr hMatcher;
			NResult.Check(NfmCreateEx(isPalm, out hMatcher));
			return hMatcher;
		}

		/// <summary>
		/// This overload always gives the new wrapper ownership of the handle.
		/// </summary>
		public static NFMatcher FromHandle(IntPtr handle)
		{
			return FromHandle(handle, true);
		}

		/// <summary>
		/// The wrapper is built without claiming the handle. Ownership is taken only when
		/// ownsHandle is true, after construction succeeds.
		/// </summary>
		public static NFMatcher FromHandle(IntPtr handle, bool ownsHandle)
		{
			NFMatcher matcher = new NFMatcher(handle, false);
			if (ownsHandle) matcher.ClaimHandle();
			return matcher;
		}
		#endregion

		#region Constructors

		/// <summary>
		/// The shared NativeType tells the base class which native type the handle belongs to.
		/// </summary>
		private NFMatcher(IntPtr handle, bool claimHandle) : base(handle, NativeType, claimHandle)
		{
		}

		/// <summary>
		/// Same as NFMatcher(false), so isPalm is false.
		/// </summary>
		public NFMatcher() : this(false)
		{
		}

		/// <summary>
		/// Create runs before the base constructor. The new native handle is claimed at once, so
		/// the wrapper owns it.
		/// </summary>
		public NFMatcher(bool isPalm) : this(Create(isPalm), true)
		{
		}

		#endregion

		#region Public instance methods

		#region NfmVerify

		/// <summary>
		/// Passing IntPtr.Zero here tells the native call to produce no details.
		/// </summary>
		[DllImport("NMatchers")]
		private static extern NResult NfmVerify([In] IntPtr hMatcher, [In] IntPtr template1, [In] UIntPtr template1Size, [In] IntPtr template2, [In] UIntPtr template2Size, [In] IntPtr ppMatchDetails, out int score);

		/// <summary>
		/// This overload gets a pointer to a newly created details block through the out parameter.
		/// </summary>
		[DllImport("NMatchers")]
		private static extern NResult NfmVerify([In] IntPtr hMatcher, [In] IntPtr template1, [In] UIntPtr template1Size, [In] IntPtr template2, [In] UIntPtr template2Size, out IntPtr pMatchDetails, out int score);

		/// <summary>
		/// Sizes are checked before the cast to uint, because a size of -1 would otherwise reach
		/// native code as 4294967295.
		/// </summary>
		public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size)
		{
			if (template1Size < 0) throw new ArgumentOutOfRangeException("template1Size", "template1Size is less than zero");
			if (template2Size < 0) throw new ArgumentOutOfRangeException("template2Size", "template2Size is less than zero");
			int score;
			NResult.Check(NfmVerify(Handle, template1, new UIntPtr((uint)template1Size), template2, new UIntPtr((uint)template2Size), IntPtr.Zero, out score));
			// This keeps the matcher from being finalized, and its handle released, while the
			// native call is still using it.
			GC.KeepAlive(this);
			return score;
		}

		/// <summary>
		/// The details are wrapped only after NResult.Check, so no details object exists if the
		/// check throws.
		/// </summary>
		public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size, out NfmMatchDetails matchDetails)
		{
			if (template1Size < 0) throw new ArgumentOutOfRangeException("template1Size", "template1Size is less than zero");
			if (template2Size < 0) throw new ArgumentOutOfRangeException("template2Size", "template2Size is less than zero");
			IntPtr hMatchDetails;
			int score;
			NResult.Check(NfmVerify(Handle, template1, new UIntPtr((uint)template1Size), template2, new UIntPtr((uint)template2Size), out hMatchDetails, out score));
			GC.KeepAlive(this);
			// With ownsData true, the returned object frees the native block through
			// NfmMatchDetailsFree.
			matchDetails = new NfmMatchDetails(hMatchDetails, true);
			return score;
		}

		/// <summary>
		/// Pinning stops the collector from moving the arrays while native code reads them. The
		/// finally block unpins both arrays even if Verify throws.
		/// </summary>
		public int Verify(byte[] template1, byte[] template2)
		{
			if (template1 == null) throw new ArgumentNullException("template1");
			if (template2 == null) throw new ArgumentNullException("template2");

			GCHandle template1Handle = GCHandle.Alloc(template1, GCHandleType.Pinned);
			GCHandle template2Handle = GCHandle.Alloc(template2, GCHandleType.Pinned);
			try
			{
				return Verify(template1Handle.AddrOfPinnedObject(), template1.Length, template2Handle.AddrOfPinnedObject(), template2.Length);
			}
			finally
			{
				template1Handle.Free();
				template2Handle.Free();
			}
		}

		/// <summary>
		/// Same pinning as the overload above. matchDetails comes from the IntPtr overload.
		/// </summary>
		public int Verify(byte[] template1, byte[] template2, out NfmMatchDetails matchDetails)
		{
			if (template1 == null) throw new ArgumentNullException("template1");
			if (template2 == null) throw new ArgumentNullException("template2");

			GCHandle template1Handle = GCHandle.Alloc(template1, GCHandleType.Pinned);
			GCHandle template2Handle = GCHandle.Alloc(template2, GCHandleType.Pinned);
			try
			{
				return Verify(template1Handle.AddrOfPinnedObject(), template1.Length, template2Handle.AddrOfPinnedObject(), template2.Length, out matchDetails);
			}
			finally
			{
				template1Handle.Free();
				template2Handle.Free();
			}
		}
		#endregion

		#region NfmIdentifyStart

		/// <summary>
		/// Passing IntPtr.Zero here asks for no details.
		/// </summary>
		[DllImport("NMatchers")]
		private static extern NResult NfmIdentifyStart([In] IntPtr hMatcher, [In] IntPtr templ, [In] UIntPtr templSize, [In] IntPtr ppMatchDetails);

		/// <summary>
		/// This overload returns a pointer to a new details block.
		/// </summary>
		[DllImport("NMatchers")]
		private static extern NResult NfmIdentifyStart([In] IntPtr hMatcher, [In] IntPtr templ, [In] UIntPtr templSize, out IntPtr pMatchDetails);

		/// <summary>
		/// The same negative-size check and keep-alive steps as Verify apply here.
		/// </summary>
		public void IdentifyStart(IntPtr template, int templateSize)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");
			NResult.Check(NfmIdentifyStart(Handle, template, new UIntPtr((uint)templateSize), IntPtr.Zero));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The details object owns the block it wraps. It can be passed to IdentifyNext to be
		/// refreshed.
		/// </summary>
		public void IdentifyStart(IntPtr template, int templateSize, out NfmMatchDetails matchDetails)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");
			IntPtr hMatchDetails;
			NResult.Check(NfmIdentifyStart(Handle, template, new UIntPtr((uint)templateSize), out hMatchDetails));
			GC.KeepAlive(this);
			matchDetails = new NfmMatchDetails(hMatchDetails, true);
		}

		/// <summary>
		/// The template is pinned only for the duration of the forwarded call.
		/// </summary>
		public void IdentifyStart(byte[] template)
		{
			if (template == null) throw new ArgumentNullException("template");
			GCHandle templateHandle = GCHandle.Alloc(template, GCHandleType.Pinned);
			try
			{
				IdentifyStart(templateHandle.AddrOfPinnedObject(), template.Length);
			}
			finally
			{
				templateHandle.Free();
			}
		}

		/// <summary>
		/// Pinned like the overload above. matchDetails is set by the IntPtr overload.
		/// </summary>
		public void IdentifyStart(byte[] template, out NfmMatchDetails matchDetails)
		{
			if (template == null) throw new ArgumentNullException("template");
			GCHandle templateHandle = GCHandle.Alloc(template, GCHandleType.Pinned);
			try
			{
				IdentifyStart(templateHandle.AddrOfPinnedObject(), template.Length, out matchDetails);
			}
			finally
			{
				templateHandle.Free();
			}
		}
		#endregion

		#region NfmIdentifyNext

		/// <summary>
		/// Unlike the Start and Verify imports, the details pointer is passed in by value. Native
		/// code writes into an existing block instead of creating one.
		/// </summary>
		[DllImport("NMatchers")]
		private static extern NResult NfmIdentifyNext([In] IntPtr hMatcher, [In] IntPtr templ, [In] UIntPtr templSize, [In] IntPtr pMatchDetails, out int score);

		/// <summary>
		/// A null details object becomes IntPtr.Zero below.
		/// </summary>
		public int IdentifyNext(IntPtr template, int templateSize)
		{
			return IdentifyNext(template, templateSize, null);
		}

		/// <summary>
		/// matchDetails keeps ownership of its block. After the call, Update copies the native
		/// contents into its managed snapshot so its properties show this comparison's result.
		/// </summary>
		public int IdentifyNext(IntPtr template, int templateSize, NfmMatchDetails matchDetails)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");
			int score;
			NResult.Check(NfmIdentifyNext(Handle, template, new UIntPtr((uint)templateSize), matchDetails == null ? IntPtr.Zero : matchDetails.PData, out score));
			GC.KeepAlive(this);
			if (matchDetails != null) matchDetails.Update();
			return score;
		}

		public int IdentifyNext(byte[] template)
		{
			return IdentifyNext(template, null);
		}

		/// <summary>
		/// Pins the template and forwards. A null matchDetails is allowed and means no details.
		/// </summary>
		public int IdentifyNext(byte[] template, NfmMatchDetails matchDetails)
		{
			if (template == null) throw new ArgumentNullException("template");

			GCHandle templateHandle = GCHandle.Alloc(template, GCHandleType.Pinned);
			try
			{
				return IdentifyNext(templateHandle.AddrOfPinnedObject(), template.Length, matchDetails);
			}
			finally
			{
				templateHandle.Free();
			}
		}
		#endregion

		#region NfmIdentifyEnd

		[DllImport("NMatchers")]
		private static extern NResult NfmIdentifyEnd([In] IntPtr hMatcher);

		/// <summary>
		/// This takes only the handle, with no template or details.
		/// </summary>
		public void IdentifyEnd()
		{
			NResult.Check(NfmIdentifyEnd(Handle));
			GC.KeepAlive(this);
		}
		#endregion

		#endregion

		#region Public instance properties

		[DllImport("NMatchers")]
		private static extern NResult NfmIsPalm([In] IntPtr hMatcher, out bool value);

		/// <summary>
		/// Each read asks the native matcher; nothing is cached.
		/// </summary>
		public bool IsPalm
		{
			get
			{
				bool value;
				NResult.Check(NfmIsPalm(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}
		#endregion

		#region Public static properties

		/// <summary>
		/// Reads a parameter through NativeType with no instance, so the value is not tied to any
		/// one matcher.
		/// </summary>
		[Obsolete("Use NativeType.GetParameter instead.")]
		public static object GetStaticParameter(ushort parameterId)
		{
			return NativeType.GetParameter(null, 0, parameterId);
		}

		[Obsolete("Use NativeType.SetParameter instead.")]
		public static void SetStaticParameter(ushort parameterId, object value)
		{
			NativeType.SetParameter(null, 0, parameterId, value);
		}
		#endregion
	}
}
