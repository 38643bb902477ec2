using System;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Impression Type.
	/// </summary>
	[Serializable]
	public enum NFImpressionType
	{
		/// <summary>
		/// Live-scan plain print.
		/// </summary>
		LiveScanPlain = 0,

		/// <summary>
		/// Live-scan rolled print.
		/// </summary>
		LiveScanRolled = 1,

		/// <summary>
		/// Non-live-scan plain print.
		/// </summary>
		NonliveScanPlain = 2,

		/// <summary>
		/// Non-live-scan rolled print.
		/// </summary>
		NonliveScanRolled = 3,

		/// <summary>
		/// Latent impression.
		/// </summary>
		LatentImpression = 4,

		/// <summary>
		/// Latent tracing.
		/// </summary>
		LatentTracing = 5,

		/// <summary>
		/// Latent photo.
		/// </summary>
		LatentPhoto = 6,

		/// <summary>
		/// Latent lift.
		/// </summary>
		LatentLift = 7,

		/// <summary>
		/// Swipe.
		/// </summary>
		Swipe = 8,

		/// <summary>
		/// Contactless.
		/// </summary>
		LiveScanContactless = 9,

		/// <summary>
		/// Live-scan palm.
		/// </summary>
		LiveScanPalm = 10,

		/// <summary>
		/// Non-live-scan palm.
		/// </summary>
		NonliveScanPalm = 11,

		/// <summary>
		/// Latent palm impression.
		/// </summary>
		LatentPalmImpression = 12,

		/// <summary>
		/// Latent palm tracing.
		/// </summary>
		LatentPalmTracing = 13,

		/// <summary>
		/// Latent palm photo.
		/// </summary>
		LatentPalmPhoto = 14,

		/// <summary>
		/// Latent palm lift.
		/// </summary>
		LatentPalmLift = 15
	}
}
