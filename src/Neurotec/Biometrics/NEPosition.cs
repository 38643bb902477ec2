using System;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Zero is Unknown, so a default or unset value reads as Unknown.
	/// </summary>
	[Serializable]
	public enum NEPosition
	{
		/// <summary>
		/// Unknown.
		/// </summary>
		Unknown = 0,
		
		/// <summary>
		/// Right.
		/// </summary>
		Right = 1,
		
		/// <summary>
		/// Left.
		/// </summary>
		Left = 2
	}
}
