using System;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Pattern class (fundamental pattern).
	/// </summary>
	[Serializable]
	public enum NFPatternClass
	{
		/// <summary>
		/// Pattern class is unknown
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Plain arch.
		/// </summary>
		PlainArch = 1,

		/// <summary>
		/// Tented arch..
		/// </summary>
		TentedArch = 2,

		/// <summary>
		/// Radial loop..
		/// </summary>
		RadialLoop = 3,

		/// <summary>
		/// Ulnar loop..
		/// </summary>
		UlnarLoop = 4,

		/// <summary>
		/// Plain whorl.
		/// </summary>
		PlainWhorl = 5,
		
		/// <summary>
		/// Central pocket loop..
		/// </summary>
		CentralPocketLoop = 6,

		/// <summary>
		/// Double loop..
		/// </summary>
		DoubleLoop = 7,

		/// <summary>
		/// Accidental whorl.
		/// </summary>
		AccidentalWhorl = 8,

		/// <summary>
		/// Whorl.. 
		/// </summary>
		Whorl = 9,

		/// <summary>
		/// Right slant loop.
		/// </summary>
		RightSlantLoop = 10,

		/// <summary>
		/// Left slant loop.
		/// </summary>
		LeftSlantLoop = 11,

		/// <summary>
		/// Scar.
		/// </summary>
		Scar = 12,
		
		/// <summary>
		/// Amputation.
		/// </summary>
		Amputation = 15
	}
}
