using System;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Defines available minutia fields.
	/// </summary>
	/// <remarks>
	/// This is bit mask flags enumeration.
	/// </remarks>
	[Serializable]
	[Flags]
	public enum NFMinutiaFormat
	{
		/// <summary>
		/// No defined minutia fields.
		/// </summary>
		None = 0,
		
		/// <summary>
		/// NFMinutia.Quality field can be used.
		/// </summary>
		HasQuality = 0x0001,
		
		/// <summary>
		/// NFMinutia.Curvature field can be used.
		/// </summary>
		HasCurvature = 0x0002,
		
		/// <summary>
		/// NFMinutia.G field can be used.
		/// </summary>
		HasG = 0x0004
	}
}
