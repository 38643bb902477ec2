using System;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Ridge counts type.
	/// </summary>
	[Serializable]
	public enum NFRidgeCountsType
	{
		/// <summary>
		/// No ridge count information in record file.
		/// </summary>
		None = 0,

		/// <summary>
		/// Ridge counts are calculated between minutiae and 4 nearest neighbours.
		/// </summary>
		FourNeighbors = 1,

		/// <summary>
		/// Ridge counts are calculated between minutiae and 8 nearest neighbours.
		///</summary>
		EightNeighbors = 2,

		/// <summary>
		/// Ridge counts are calculated between minutiae and 4 nearest neighbours and stored with indexes of neighbouring minutiae.
		/// </summary>
		FourNeighborsWithIndexes = 5,

		/// <summary>
		/// Ridge counts are calculated between minutiae and 8 nearest neighbours and stored with indexes of neighbouring minutiae.
		///</summary>
		EightNeighborsWithIndexes = 6,

		/// <summary>
		/// Unspecified.
		/// </summary>
		Unspecified = 132
	}
}
