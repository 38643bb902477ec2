using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Neurotec;

#pragma warning disable 0618

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Class for NLS Matcher.
	/// This class provides methods for matching templates of two faces
	/// and allows to use NLS Matcher parameters.
	/// </summary>
	public sealed class NlsMatcher : NObject
	{
		/// <summary>
		/// No part specified.
		/// </summary>
		public const ushort PartNone = 0;

		/// <summary>
		/// Face matcher part.
		/// </summary>
		public const ushort PartNlm = 1;

		/// <summary>
		/// Score threshold to assume that both templates are from the same object.
		/// </summary>
		public const ushort ParameterMatchingThreshold = 100;

		/// <summary>
		/// Retrieves a native type object stored in native NMatchers library. 
		/// </summary>
		/// <returns>A native type object.</returns>
		[DllImport(NMatchers.DllName)]
		private static extern IntPtr NlsMatcherTypeOf();

		/// <summary>
		/// A NlsMatcher type object.
		/// </summary>
		public static readonly NNativeType NativeType = new NNativeType(NlsMatcherTypeOf());

		#region unmanaged functions

		[DllImport(NMatchers.DllName)]
		private static extern int NlsmCreate(
			[Out] out IntPtr hMatcher);

		[DllImport(NMatchers.DllName)]
		private static extern int NlsmVerify(
			IntPtr hMatcher,
			IntPtr template1, [In] UIntPtr template1Size,
			IntPtr template2, [In] UIntPtr template2Size,
			IntPtr ppMatchDetails,
			[Out] out double score);

		[DllImport(NMatchers.DllName)]
		private static extern int NlsmVerify(
			IntPtr hMatcher,
			IntPtr template1, [In] UIntPtr template1Size,
			IntPtr template2, [In] UIntPtr template2Size,
			[Out] out IntPtr pMatchDetails,
			[Out] out double score);

		[DllImport(NMatchers.DllName)]
		private static extern int NlsmIdentifyStart(
			IntPtr hMatcher,
			IntPtr templ, [In] UIntPtr templSize,
			IntPtr ppMatchDetails);

		[DllImport(NMatchers.DllName)]
		private static extern int NlsmIdentifyStart(
			IntPtr hMatcher,
			IntPtr templ, [In] UIntPtr templSize,
			[Out] out IntPtr pMatchDetails);

		[DllImport(NMatchers.DllName)]
		private static extern int NlsmIdentifyNext(
			IntPtr hMatcher,
			IntPtr templ, [In] UIntPtr templSize,
			IntPtr pMatchDetails,
			[Out] out double score);

		[DllImport(NMatchers.DllName)]
		private static extern int NlsmIdentifyEnd(IntPtr hMatcher);

		#endregion

		private static IntPtr Create()
		{
			IntPtr hMatcher;
			NResult.Check(NlsmCreate(out hMatcher));
			return hMatcher;
		}

		/// <summary>
		/// Creates object of type NlsMatcher from an unmanaged handle.
		/// </summary>
		/// <returns>New object of type NlsMatcher.</returns>
		public static NlsMatcher FromHandle(IntPtr handle) { return FromHandle(handle, true); }

		/// <summary>
		/// Creates object of type NlsMatcher from an unmanaged handle.
		/// </summary>
		/// <param name="ownsHandle">Should this instance own the specified data.</param>
		/// <returns>New object of type NlsMatcher.</returns>
		public static NlsMatcher FromHandle(IntPtr handle, bool ownsHandle)
		{
			NlsMatcher result = new NlsMatcher(handle, false);
			if (ownsHandle)
			{
				result.ClaimHandle();
			}
			return result;
		}

		#region Matcher parameters
		[Obsolete("Use NativeType.GetParameter instead.")]
		public static object GetStaticParameter(ushort partId, ushort parameterId) { return NativeType.GetParameter(null, partId, parameterId); }

		[Obsolete("Use NativeType.SetParameter instead.")]
		public static void SetStaticParameter(ushort partId, ushort parameterId, object value) { NativeType.SetParameter(null, partId, parameterId, value); }
		#endregion

		private NlsMatcher(IntPtr handle, bool claimHandle)
			: base(handle, NativeType, claimHandle)
		{
		}

		/// <summary>
		/// Creates new NlsMatcher object.
		/// </summary>
		public NlsMatcher()
			: this(Create(), true)
		{
		}

		/// <summary>
		/// Verifies match score for the two templates.
		/// </summary>
		/// <param name="template1">The first template.</param>
		/// <param name="template1Size">Size of the first template.</param>
		/// <param name="template2">The second template.</param>
		/// <param name="template2Size">Size of the second template.</param>
		/// <returns>Score for matching the two templates.</returns>
		public double Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size)
		{
			if (template1Size < 0) throw new ArgumentOutOfRangeException("template1Size", "template1Size is less than zero");
			if (template2Size < 0) throw new ArgumentOutOfRangeException("template2Size", "template2Size is less than zero");

			double score;
			NResult.Check(NlsmVerify(Handle, template1, new UIntPtr((uint)template1Size), template2, new UIntPtr((uint)template2Size), IntPtr.Zero, out score));
			GC.KeepAlive(this);
			return score;
		}

		/// <summary>
		/// Verifies match score for the two templates.
		/// </summary>
		/// <param name="template1">The first template.</param>
		/// <param name="template1Size">Size of the first template.</param>
		/// <param name="template2">The second template.</param>
		/// <param name="template2Size">Size of the second template.</param>
		/// <param name="matchDetails">On success returns match details.</param>
		/// <returns>Score for matching the two templates.</returns>
		public double Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size, out NlsmMatchDetails matchDetails)
		{
			if (template1Size < 0) throw new ArgumentOutOfRangeException("template1Size", "template1Size is less than zero");
			if (template2Size < 0) throw new ArgumentOutOfRangeException("template2Size", "template2Size is less than zero");

			IntPtr pMatchDetails;
			double score;
			NResult.Check(NlsmVerify(Handle, template1, new UIntPtr((uint)template1Size), template2, new UIntPtr((uint)template2Size), out pMatchDetails, out score));
			GC.KeepAlive(this);
			matchDetails = new NlsmMatchDetails(pMatchDetails, true);

			return score;
		}

		/// <summary>
		/// Verifies match score for the two templates.
		/// </summary>
		/// <param name="template1">The first template.</param>
		/// <param name="template2">The second template.</param>
		/// <returns>Score for matching the two templates.</returns>
		public double Verify(byte[] template1, byte[] template2)
		{
			if (template1 == null) throw new ArgumentNullException("template1");
			if (template2 == null) throw new ArgumentNullException("template2");

			GCHandle gchTemplate1 = GCHandle.Alloc(template1, GCHandleType.Pinned);
			GCHandle gchTemplate2 = GCHandle.Alloc(template2, GCHandleType.Pinned);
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

		/// <summary>
		/// Verifies match score for the two templates.
		/// </summary>
		/// <param name="template1">The first template.</param>
		/// <param name="template2">The second template.</param>
		/// <param name="matchDetails">On success returns match details.</param>
		/// <returns>Score for matching the two templates.</returns>
		public double Verify(byte[] template1, byte[] template2, out NlsmMatchDetails matchDetails)
		{
			if (template1 == null) throw new ArgumentNullException("template1");
			if (template2 == null) throw new ArgumentNullException("template2");

			GCHandle gchTemplate1 = GCHandle.Alloc(template1, GCHandleType.Pinned);
			GCHandle gchTemplate2 = GCHandle.Alloc(template2, GCHandleType.Pinned);
			try
			{
				return Verify(gchTemplate1.AddrOfPinnedObject(), template1.Length, gchTemplate2.AddrOfPinnedObject(), template2.Length, out matchDetails);
			}
			finally
			{
				gchTemplate1.Free();
				gchTemplate2.Free();
			}
		}

		/// <summary>
		/// Starts identification of a template in a large number of stored templates set.
		/// </summary>
		/// <param name="template">Template to identify.</param>
		/// <param name="templateSize">Size of the template.</param>
		/// <exception cref="ArgumentOutOfRangeException"><para><i>templateSize</i> is negative.</para></exception>
		/// <exception cref="ObjectDisposedException">NlsMatcher object is used after disposal.</exception>
		public void IdentifyStart(IntPtr template, int templateSize)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");

			NResult.Check(NlsmIdentifyStart(Handle, template, new UIntPtr((uint)templateSize), IntPtr.Zero));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Starts identification of a template in a large number of stored templates set.
		/// </summary>
		/// <param name="template">Template to identify.</param>
		/// <param name="templateSize">Size of the template.</param>
		/// <param name="matchDetails">On success returns match details.</param>
		/// <exception cref="ArgumentOutOfRangeException"><para><i>templateSize</i> is negative.</para></exception>
		/// <exception cref="ObjectDisposedException">NlsMatcher object is used after disposal.</exception>
		public void IdentifyStart(IntPtr template, int templateSize, out NlsmMatchDetails matchDetails)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");

			IntPtr pMatchDetails;
			NResult.Check(NlsmIdentifyStart(Handle, template, new UIntPtr((uint)templateSize), out pMatchDetails));
			GC.KeepAlive(this);
			matchDetails = new NlsmMatchDetails(pMatchDetails, true);
		}

		/// <summary>
		/// Starts identification of a template in a large number of stored templates set.
		/// </summary>
		/// <param name="template">Template to identify.</param>
		/// <exception cref="ArgumentNullException">template is <c>null</c>.</exception>
		/// <exception cref="ObjectDisposedException">NlsMatcher object is used after disposal.</exception>
		public void IdentifyStart(byte[] template)
		{
			if (template == null) throw new ArgumentNullException("template");

			GCHandle gchTemplate = GCHandle.Alloc(template, GCHandleType.Pinned);
			try
			{
				IdentifyStart(gchTemplate.AddrOfPinnedObject(), template.Length);
			}
			finally
			{
				gchTemplate.Free();
			}
		}

		/// <summary>
		/// Starts identification of a template in a large number of stored templates set.
		/// </summary>
		/// <param name="template">Template to identify.</param>
		/// <param name="matchDetails">On success returns match details.</param>
		/// <exception cref="ArgumentNullException">template is <c>null</c>.</exception>
		/// <exception cref="ObjectDisposedException">NlsMatcher object is used after disposal.</exception>
		public void IdentifyStart(byte[] template, out NlsmMatchDetails matchDetails)
		{
			if (template == null) throw new ArgumentNullException("template");

			GCHandle gchTemplate = GCHandle.Alloc(template, GCHandleType.Pinned);
			try
			{
				IdentifyStart(gchTemplate.AddrOfPinnedObject(), template.Length, out matchDetails);
			}
			finally
			{
				gchTemplate.Free();
			}
		}

		/// <summary>
		/// Identifies a template.
		/// </summary>
		/// <param name="template">Template to identify.</param>
		/// <param name="templateSize">Size of the template.</param>
		/// <returns>Score for matching the template.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><para><i>templateSize</i> is negative.</para></exception>
		public double IdentifyNext(IntPtr template, int templateSize) { return IdentifyNext(template, templateSize, null); }

		/// <summary>
		/// Identifies a template.
		/// </summary>
		/// <param name="template">Template to identify.</param>
		/// <param name="templateSize">Size of the template.</param>
		/// <param name="matchDetails">On success returns updated match details.</param>
		/// <returns>Score for matching the template.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><para><i>templateSize</i> is negative.</para></exception>
		public double IdentifyNext(IntPtr template, int templateSize, NlsmMatchDetails matchDetails)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");

			double score;
			NResult.Check(NlsmIdentifyNext(Handle, template, new UIntPtr((uint)templateSize), matchDetails == null ? IntPtr.Zero : matchDetails.PData, out score));
			GC.KeepAlive(this);
			if (matchDetails != null) matchDetails.Update();
			return score;
		}

		/// <summary>
		/// Identifies a template.
		/// </summary>
		/// <param name="template">Template to identify.</param>
		/// <returns>Score for matching the template.</returns>
		/// <exception cref="ArgumentNullException">template is <c>null</c>.</exception>
		public double IdentifyNext(byte[] template) { return IdentifyNext(template, null); }

		/// <summary>
		/// Identifies a template.
		/// </summary>
		/// <param name="template">Template to identify.</param>
		/// <param name="matchDetails">On success returns updated match details.</param>
		/// <returns>Score for matching the template.</returns>
		/// <exception cref="ArgumentNullException">template is <c>null</c>.</exception>
		public double IdentifyNext(byte[] template, NlsmMatchDetails matchDetails)
		{
			if (template == null) throw new ArgumentNullException("template");

			GCHandle gchTemplate = GCHandle.Alloc(template, GCHandleType.Pinned);
			try
			{
				return IdentifyNext(gchTemplate.AddrOfPinnedObject(), template.Length, matchDetails);
			}
			finally
			{
				gchTemplate.Free();
			}
		}

		/// <summary>
		/// Ends identification of the template.
		/// </summary>
		public void IdentifyEnd()
		{
			NResult.Check(NlsmIdentifyEnd(Handle));
			GC.KeepAlive(this);
		}

		#region Matcher parameters

		/// <summary>
		/// Gets or sets score threshold to assume that both templates are from the same 
		/// object.
		/// </summary>
		/// <value>Matching threshold for both templates.</value>
		public double MatchingThreshold
		{
			get { return (double)GetParameter(PartNone, ParameterMatchingThreshold); }
			set { SetParameter(PartNone, ParameterMatchingThreshold, value); }
		}

		/// <summary>
		/// Gets or sets NLS matcher speed.
		/// </summary>
		/// <value>Matching speed.</value>
		public NlmSpeed MatchingSpeed
		{
			get { return (NlmSpeed)GetParameter(PartNlm, NLMatcher.ParameterMatchingSpeed); }
			set { SetParameter(PartNlm, NLMatcher.ParameterMatchingSpeed, (int)value); }
		}

		#endregion

	}
}
