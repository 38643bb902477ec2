/*
 * Matcher settings are read and written by numeric parameter id through GetParameter and
 * SetParameter. This part holds those ids, the values the Mode parameter accepts, the native type
 * descriptor shared by every matcher, and typed properties that cast between each parameter's
 * stored value and a friendlier C# type.
 */
using System;

namespace Neurotec.Biometrics
{
	public sealed partial class NFMatcher
	{
		#region Public static fields

		/// <summary>
		/// Retrieving parameter from matcher.
		/// </summary>
		public const UInt16 ParameterMatchingThreshold = 200;
		/// <summary>
		/// Retrieving parameter from matcher.
		/// </summary>
		public const UInt16 ParameterMaximalRotation = 201;
		/// <summary>
		/// Retrieving parameter from matcher.
		/// </summary>
		public const UInt16 ParameterMatchingSpeed = 220;
		/// <summary>
		/// Retrieving parameter from matcher.
		/// </summary>
		public const UInt16 ParameterMode = 1000;
		/// <summary>
		/// General.
		/// </summary>
		public const UInt32 ModeGeneral = 0;
		/// <summary>
		/// These values are meant for the Mode property (parameter id ParameterMode). The code does
		/// not check that a value written to Mode is one of them.
		/// </summary>
		public const UInt32 ModeDigitalPersonaUareU = 100;
		public const UInt32 ModeBiometrikaFX2000 = 200;
		public const UInt32 ModeBiometrikaFX3000 = 201;
		public const UInt32 ModeKeytronicSecureDesktop = 300;
		public const UInt32 ModeIdentixTouchView = 400;
		public const UInt32 ModeIdentixDfr2090 = 401;
		public const UInt32 ModePreciseBiometrics100CS = 500;
		public const UInt32 ModeUpekTouchChip = 600;
		public const UInt32 ModeIdenticatorTechnologyDF90 = 700;
		public const UInt32 ModeAuthentecAFS2 = 800;
		public const UInt32 ModeAuthentecAes4000 = 810;
		public const UInt32 ModeAuthentecAes2501B = 811;
		public const UInt32 ModeAtmelFingerChip = 900;
		public const UInt32 ModeBmfBlp100 = 1000;
		public const UInt32 ModeSecugenHamster = 1100;
		public const UInt32 ModeEthentica = 1200;
		public const UInt32 ModeCrossMatchVerifier300 = 1300;
		public const UInt32 ModeNitgenFingkeyHamster = 1400;
		public const UInt32 ModeTestechBioI = 1500;
		public const UInt32 ModeDigentIzzix = 1600;
		public const UInt32 ModeStartekFM200 = 1700;
		public const UInt32 ModeFujitsuMbf200 = 1800;
		public const UInt32 ModeFutronicFS80 = 1900;
		public const UInt32 ModeLighTuningLttC500 = 2000;
		public const UInt32 ModeTacomaCmos = 2100;

		/// <summary>
		/// This is built once, from the native type id, and shared by all matchers. Every private
		/// constructor passes it to the base class, and the static parameter helpers in
		/// NFMatcher.cs route through it.
		/// </summary>
		public static readonly NNativeType NativeType = new NNativeType(NFMatcherTypeOf());

		#endregion

		#region Public parameter properties

		/// <summary>
		/// The stored value is cast to int on read. Any int is forwarded on write without a range
		/// check.
		/// </summary>
		public int MatchingThreshold
		{
			get { return (int)GetParameter(ParameterMatchingThreshold); }
			set { SetParameter(ParameterMatchingThreshold, value); }
		}

		/// <summary>
		/// The getter narrows the stored value to byte.
		/// </summary>
		public byte MaximalRotation
		{
			get { return (byte)GetParameter(ParameterMaximalRotation); }
			set { SetParameter(ParameterMaximalRotation, value); }
		}

		/// <summary>
		/// The enum goes through int both ways, so it is stored as a plain number. An undefined
		/// number still reads back as an NfmSpeed value.
		/// </summary>
		public NfmSpeed MatchingSpeed
		{
			get { return (NfmSpeed)(int)GetParameter(ParameterMatchingSpeed); }
			set { SetParameter(ParameterMatchingSpeed, (int)value); }
		}

		/// <summary>
		/// The getter and setter use uint to match the type of the Mode constants above.
		/// </summary>
		public uint Mode
		{
			get { return (uint)GetParameter(ParameterMode); }
			set { SetParameter(ParameterMode, value); }
		}

		#endregion
	}
}
