using System;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Values are single bits that combine with bitwise OR; zero names no type.
	/// </summary>
	[Serializable]
	[Flags]
	public enum NBiometricType
	{
		/// <summary>
		/// Facial features, standardized feature points on a face being interpreted as facial feature.
		/// </summary>
		FacialFeatures = 0x00000002,

		/// <summary>
		/// Fingerprint.
		/// </summary>
		Fingerprint = 0x00000008,

		/// <summary>
		/// Iris.
		/// </summary>
		Iris = 0x00000010,

		/// <summary>
		/// Palm print.
		/// </summary>
		PalmPrint = 0x00020000
	}
}
