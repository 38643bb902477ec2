using System;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Defines minutia ordering.
	/// </summary>
	/// <remarks>
	/// This is bit mask flags enumeration.
	/// </remarks>
	[Serializable]
	[Flags]
	public enum NFMinutiaOrder
	{
		/// <summary>
		/// Ascending, descending, cartesianXY or cartesianYX.
		/// </summary>
		Ascending = 0x0001,
		
		/// <summary>
		/// Ascending, descending, cartesianXY or cartesianYX.
		/// </summary>
		Descending = 0x0002,
		
		/// <summary>
		/// Ascending, descending, cartesianXY or cartesianYX.
		/// </summary>
		CartesianXY = 0x0004,
		
		/// <summary>
		/// Ascending, descending, cartesianXY or cartesianYX.
		/// </summary>
		CartesianYX = 0x0008,
		
		/// <summary>
		/// Angle or polar.
		/// </summary>
		Angle = 0x000C,
		
		/// <summary>
		/// Angle or polar.
		/// </summary>
		Polar = 0x0010
	}
}
