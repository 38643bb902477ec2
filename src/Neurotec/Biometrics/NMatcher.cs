using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Neurotec;

#pragma warning disable 0618

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Class for Multimodal Matcher.
	/// This class provides methods for matching multimodal templates 
	/// and allows to use Multimodal parameters.
	/// </summary>
	public sealed class NMatcher : NObject
	{
		/// <summary>
		/// No part specified.
		/// </summary>
		public const ushort PartNone = 0;

		/// <summary>
		/// Fingerprint matcher part.
		/// </summary>
		public const ushort PartFingers = 10;

		/// <summary>
		/// Face matcher part.
		/// </summary>
		public const ushort PartFaces = 20;

		/// <summary>
		/// Iris matcher part.
		/// </summary>
		public const ushort PartIrises = 30;

		/// <summary>
		/// Palmprint matcher part.
		/// </summary>
		public const ushort PartPalms = 40;

		/// <summary>
		/// Score threshold to assume that both templates are from the same object.
		/// </summary>
		public const ushort ParameterMatchingThreshold = 100;

		/// <summary>
		/// Physical modalities fusion type. 
		/// </summary>
		public const ushort ParameterFusionType = 200;
		
		/// <summary>
		/// Score threshold to assume that both faces are from the same object.
		/// </summary>
		public const ushort ParameterFacesMatchingThreshold = 210;

		/// <summary>
		/// Retrieves a native type object stored in native NMatchers library.
		/// </summary>
		/// <returns>A native type object.</returns>
		[DllImport(NMatchers.DllName)]
		private static extern IntPtr NMatcherTypeOf();

		/// <summary>
		/// A NMatcher type object.
		/// </summary>
		public static readonly NNativeType NativeType = new NNativeType(NMatcherTypeOf());

		#region unmanaged functions

		[DllImport(NMatchers.DllName, CharSet = CharSet.Unicode)]
		static extern int NMGetInfo(IntPtr pValue);

		[DllImport(NMatchers.DllName)]
		private static extern int NMCreate(
			[Out] out IntPtr hMatcher);

		[DllImport(NMatchers.DllName)]
		private static extern int NMVerify(
			IntPtr hMatcher,
			IntPtr template1, [In] UIntPtr template1Size, 
			IntPtr template2, [In] UIntPtr template2Size, 
			IntPtr ppMatchDetails,
			[Out] out int score);

		[DllImport(NMatchers.DllName)]
		private static extern int NMVerify(
			IntPtr hMatcher,
			IntPtr template1, [In] UIntPtr template1Size, 
			IntPtr template2, [In] UIntPtr template2Size, 
			[Out] out IntPtr pMatchDetails,
			[Out] out int score);

		[DllImport(NMatchers.DllName)]
		private static extern int NMIdentifyStart(
			IntPtr hMatcher,
			IntPtr templ, [In] UIntPtr templSize, 
			IntPtr ppMatchDetails);

		[DllImport(NMatchers.DllName)]
		private static extern int NMIdentifyStart(
			IntPtr hMatcher, 
			IntPtr templ, [In] UIntPtr templSize, 
			[Out] out IntPtr pMatchDetails);

		[DllImport(NMatchers.DllName)]
		private static extern int NMIdentifyNext(
			IntPtr hMatcher,
			IntPtr templ, [In] UIntPtr templSize, 
			IntPtr pMatchDetails,
			[Out] out int score);

		[DllImport(NMatchers.DllName)]
		private static extern int NMIdentifyEnd(IntPtr hMatcher);


		#endregion

		private static IntPtr Create()
		{
			IntPtr hMatcher;
			NResult.Check(NMCreate(out hMatcher));
			return hMatcher;
		}

		/// <summary>
		/// Creates object of type NMatcher from an unmanaged handle.
		/// </summary>
		/// <returns>New object of type NMatcher.</returns>
		public static NMatcher FromHandle(IntPtr handle) { return FromHandle(handle, true); }

		/// <summary>
		/// Creates object of type NMatcher from an unmanaged handle.
		/// </summary>
		/// <param name="ownsHandle">Should this instance own the specified data.</param>
		/// <returns>New object of type NMatcher.</returns>
		public static NMatcher FromHandle(IntPtr handle, bool ownsHandle)
		{
			NMatcher result = new NMatcher(handle, false);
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

		private NMatcher(IntPtr handle, bool claimHandle)
			: base(handle, NativeType, claimHandle)
		{
		}

		/// <summary>
		/// Creates new NMatcher object.
		/// </summary>
		public NMatcher()
			: this(Create(), true)
		{
		}

		/// <summary>
		/// Verifies match score for the two templates.
		/// </summary>
		/// <param name="template1">The first multimodal template.</param>
		/// <param name="template1Size">Size of the first template.</param>
		/// <param name="template2">The second multimodal template.</param>
		/// <param name="template2Size">Size of the second template.</param>
		/// <returns>Score for matching the two templates.</returns>
		public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size)
		{
			if (template1Size < 0) throw new ArgumentOutOfRangeException("template1Size", "template1Size is less than zero");
			if (template2Size < 0) throw new ArgumentOutOfRangeException("template2Size", "template2Size is less than zero");

			int score;
			NResult.Check(NMVerify(Handle, template1, new UIntPtr((uint)template1Size), template2, new UIntPtr((uint)template2Size), IntPtr.Zero, out score));
			GC.KeepAlive(this);
			return score;
		}

		/// <summary>
		/// Verifies match score for the two templates.
		/// </summary>
		/// <param name="template1">The first multimodal template.</param>
		/// <param name="template1Size">Size of the first template.</param>
		/// <param name="template2">The second multimodal template.</param>
		/// <param name="template2Size">Size of the second template.</param>
		/// <param name="matchDetails">On success returns match details.</param>
		/// <returns>Score for matching the two templates.</returns>
		public int Verify(IntPtr template1, int template1Size, IntPtr template2, int template2Size, out NMMatchDetails matchDetails)
		{
			if (template1Size < 0) throw new ArgumentOutOfRangeException("template1Size", "template1Size is less than zero");
			if (template2Size < 0) throw new ArgumentOutOfRangeException("template2Size", "template2Size is less than zero");

			IntPtr pMatchDetails;
			int score;
			NResult.Check(NMVerify(Handle, template1, new UIntPtr((uint)template1Size), template2, new UIntPtr((uint)template2Size), out pMatchDetails, out score));
			GC.KeepAlive(this);
			matchDetails = new NMMatchDetails(pMatchDetails, true);

			return score;
		}

		/// <summary>
		/// Verifies match score for the two templates.
		/// </summary>
		/// <param name="template1">The first multimodal template.</param>
		/// <param name="template2">The second multimodal template.</param>
		/// <returns>Score for matching the two templates.</returns>
		public int Verify(byte[] template1, byte[] template2)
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
		/// <param name="template1">The first multimodal template.</param>
		/// <param name="template2">The second multimodal template.</param>
		/// <param name="matchDetails">On success returns match details.</param>
		/// <returns>Score for matching the two templates.</returns>
		public int Verify(byte[] template1, byte[] template2, out NMMatchDetails matchDetails)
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
		/// Starts identification of a multimodal template in a large number of stored templates set.
		/// </summary>
		/// <param name="template">Multimodal template to identify.</param>
		/// <param name="templateSize">Size of the template.</param>
		/// <exception cref="ArgumentOutOfRangeException"><para><i>templateSize</i> is negative.</para></exception>
		/// <exception cref="ObjectDisposedException">NMatcher object is used after disposal.</exception>
		public void IdentifyStart(IntPtr template, int templateSize)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");

			NResult.Check(NMIdentifyStart(Handle, template, new UIntPtr((uint)templateSize), IntPtr.Zero));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Starts identification of a multimodal template in a large number of stored templates set.
		/// </summary>
		/// <param name="template">Multimodal template to identify.</param>
		/// <param name="templateSize">Size of the template.</param>
		/// <param name="matchDetails">On success returns match details.</param>
		/// <exception cref="ArgumentOutOfRangeException"><para><i>templateSize</i> is negative.</para></exception>
		/// <exception cref="ObjectDisposedException">NMatcher object is used after disposal.</exception>
		public void IdentifyStart(IntPtr template, int templateSize, out NMMatchDetails matchDetails)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");

			IntPtr pMatchDetails;
			NResult.Check(NMIdentifyStart(Handle, template, new UIntPtr((uint)templateSize), out pMatchDetails));
			GC.KeepAlive(this);
			matchDetails = new NMMatchDetails(pMatchDetails, true);
		}

		/// <summary>
		/// Starts identification of a multimodal template in a large number of stored templates set.
		/// </summary>
		/// <param name="template">Multimodal template to identify.</param>
		/// <exception cref="ArgumentNullException">template is <c>null</c>.</exception>
		/// <exception cref="ObjectDisposedException">NMatcher object is used after disposal.</exception>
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
		/// Starts identification of a multimodal template in a large number of stored templates set.
		/// </summary>
		/// <param name="template">Multimodal template to identify.</param>
		/// <param name="matchDetails">On success returns match details.</param>
		/// <exception cref="ArgumentNullException">template is <c>null</c>.</exception>
		/// <exception cref="ObjectDisposedException">NMatcher object is used after disposal.</exception>
		public void IdentifyStart(byte[] template, out NMMatchDetails matchDetails)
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
		/// Identifies a multimodal template.
		/// </summary>
		/// <param name="template">Multimodal template to identify.</param>
		/// <param name="templateSize">Size of the template.</param>
		/// <returns>Score for matching the template.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><para><i>templateSize</i> is negative.</para></exception>
		public int IdentifyNext(IntPtr template, int templateSize) { return IdentifyNext(template, templateSize, null); }

		/// <summary>
		/// Identifies a multimodal template.
		/// </summary>
		/// <param name="template">Multimodal template to identify.</param>
		/// <param name="templateSize">Size of the template.</param>
		/// <param name="matchDetails">On success returns updated match details.</param>
		/// <returns>Score for matching the template.</returns>
		/// <exception cref="ArgumentOutOfRangeException"><para><i>templateSize</i> is negative.</para></exception>
		public int IdentifyNext(IntPtr template, int templateSize, NMMatchDetails matchDetails)
		{
			if (templateSize < 0) throw new ArgumentOutOfRangeException("templateSize", "templateSize is less than zero");

			int score;
			NResult.Check(NMIdentifyNext(Handle, template, new UIntPtr((uint)templateSize), matchDetails == null ? IntPtr.Zero : matchDetails.PData, out score));
			GC.KeepAlive(this);
			if (matchDetails != null) matchDetails.Update();
			return score;
		}

		/// <summary>
		/// Identifies a multimodal template.
		/// </summary>
		/// <param name="template">Multimodal template to identify.</param>
		/// <returns>Score for matching the template.</returns>
		/// <exception cref="ArgumentNullException">template is <c>null</c>.</exception>
		public int IdentifyNext(byte[] template) { return IdentifyNext(template, null); }

		/// <summary>
		/// Identifies a multimodal template.
		/// </summary>
		/// <param name="template">Multimodal template to identify.</param>
		/// <param name="matchDetails">On success returns updated match details.</param>
		/// <returns>Score for matching the template.</returns>
		/// <exception cref="ArgumentNullException">template is <c>null</c>.</exception>
		public int IdentifyNext(byte[] template, NMMatchDetails matchDetails)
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
			NResult.Check(NMIdentifyEnd(Handle));
			GC.KeepAlive(this);
		}

		#region Matcher parameters

		#region general multimodal matcher parameters
		/// <summary>
		/// Gets or sets score threshold to assume that both templates are from the same object.
		/// </summary>
		/// <value>Matching threshold for both templates.</value>
		public int MatchingThreshold
		{
			get { return (int)GetParameter(PartNone, ParameterMatchingThreshold); }
			set { SetParameter(PartNone, ParameterMatchingThreshold, value); }
		}

		/// <summary>
		/// Gets or sets fusion method to use when multimodal (consisting of different physical modalities)
		/// templates are processed by duplet based fusion modules.
		/// </summary>
		/// <value>Fusion method to use.</value>
		public NMFusionType FusionType
		{
			get { return (NMFusionType)GetParameter(PartNone, ParameterFusionType); }
			set { SetParameter(PartNone, ParameterFusionType, (int)value); }
		}

		/// <summary>
		/// Gets or sets score threshold to assume that both faces are from the same object.
		/// </summary>
		/// <value>Matching threshold for both faces.</value>
		public double FacesMatchingThreshold
		{
			get { return (double)GetParameter(PartNone, ParameterFacesMatchingThreshold); }
			set { SetParameter(PartNone, ParameterFacesMatchingThreshold, value); }
		}
		#endregion

		#region fingerprint matcher parameters


		/// <summary>
		/// Gets or sets minimal number of matched fingers for two structures to be considered matched.
		/// </summary>
		/// <value>Minimal number of matched fingers.</value>
		public int FingersMinMatchedFingerCount
		{
			get { return (int)GetParameter(PartFingers, NfsMatcher.ParameterMinMatchedFingerCount); }
			set { SetParameter(PartFingers, NfsMatcher.ParameterMinMatchedFingerCount, value); }
		}

		/// <summary>
		/// Gets or sets minimal score for single finger to be considered matched.
		/// </summary>
		/// <value>Threshold value.</value>
		public int FingersMinMatchedFingerCountThreshold
		{
			get { return (int)GetParameter(PartFingers, NfsMatcher.ParameterMinMatchedFingerCountThreshold); }
			set { SetParameter(PartFingers, NfsMatcher.ParameterMinMatchedFingerCountThreshold, value); }
		}

		/// <summary>
		/// Gets or sets maximum rotation value in both directions.
		/// </summary>
		/// <value>Rotation angle in degrees /2.</value>
		public byte FingersNfmMaximalRotation
		{
			get { return (byte)GetParameter(11, NFMatcher.ParameterMaximalRotation); }
			set { SetParameter(11, NFMatcher.ParameterMaximalRotation, value); }
		}

		/// <summary>
		/// Gets or sets fingerprint matcher speed.
		/// </summary>
		/// <value>Matching speed.</value>
		public NfmSpeed FingersNfmMatchingSpeed
		{
			get { return (NfmSpeed)GetParameter(11, NFMatcher.ParameterMatchingSpeed); }
			set { SetParameter(11, NFMatcher.ParameterMatchingSpeed, (int)value); }
		}

		/// <summary>
		/// Gets or sets fingerprint matcher mode.
		/// </summary>
		/// <value>Selected mode.</value>
		public uint FingersNfmMode
		{
			get { return (uint)GetParameter(11, NFMatcher.ParameterMode); }
			set { SetParameter(11, NFMatcher.ParameterMode, value); }
		}

		#endregion

		#region face matcher parameters

		/// <summary>
		/// Gets or sets face matcher speed.
		/// </summary>
		/// <value>Matching speed.</value>
		public NlmSpeed FacesNlmMatchingSpeed
		{
			get { return (NlmSpeed)GetParameter(21, NLMatcher.ParameterMatchingSpeed); }
			set { SetParameter(21, NLMatcher.ParameterMatchingSpeed, (int)value); }
		}


		#endregion

		#region iris matcher parameters

		/// <summary>
		/// Gets or sets iris matcher speed.
		/// </summary>
		/// <value>Matching speed.</value>
		public NemSpeed IrisesNemMatchingSpeed
		{
			get { return (NemSpeed)GetParameter(31, NEMatcher.ParameterMatchingSpeed); }
			set { SetParameter(31, NEMatcher.ParameterMatchingSpeed, (int)value); }
		}

		/// <summary>
		/// Gets or sets maximum rotation value in both directions.
		/// </summary>
		/// <value>Rotation angle in degrees /2.</value>
		public byte IrisesNemMaximalRotation
		{
			get { return (byte)GetParameter(31, NEMatcher.ParameterMaximalRotation); }
			set { SetParameter(31, NEMatcher.ParameterMaximalRotation, value); }
		}


		#endregion

		#region palm matcher parameters

		/// <summary>
		/// Gets or sets maximum rotation value.
		/// </summary>
		/// <value>Rotation angle in degrees /2.</value>
		public byte PalmsNfmMaximalRotation
		{
			get { return (byte)GetParameter(41, NFMatcher.ParameterMaximalRotation); }
			set { SetParameter(41, NFMatcher.ParameterMaximalRotation, value); }
		}

		/// <summary>
		/// Gets or sets palmprint matcher speed.
		/// </summary>
		/// <value>Matching speed.</value>
		public NfmSpeed PalmsNfmMatchingSpeed
		{
			get { return (NfmSpeed)GetParameter(41, NFMatcher.ParameterMatchingSpeed); }
			set { SetParameter(41, NFMatcher.ParameterMatchingSpeed, (int)value); }
		}

		#endregion


		#endregion
	}
}
