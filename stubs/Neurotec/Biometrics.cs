// Stands in for the Neurotec SDK core: the biometric types that parts 001-003 name and do not hold.
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	internal static class Constants
	{
		public const string ImportName = "NMatchers";
		public const CallingConvention ImportCallingConvention = CallingConvention.Cdecl;
		public const CharSet ImportCharSet = CharSet.Unicode;
	}

	[Serializable]
	public enum NFPosition : int
	{
		Unknown = 0,
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct NleFace
	{
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct NleDetectionDetails
	{
	}
}
