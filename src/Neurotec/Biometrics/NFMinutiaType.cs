using System;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Minutia type.
	/// </summary>
	[Serializable]
	public enum NFMinutiaType
	{
		/// <summary>
		/// Unknown.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// End point.
		/// </summary>
		End = 1,

		/// <summary>
		/// Bifurcation point.
		/// </summary>
		Bifurcation = 2,

		/// <summary>
		/// Any other type.
		/// </summary>
		Other = 3
	}
}
