/*
 * Serializable speed enumeration stepping by 128, from Low at 0 to High at 256.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NemSpeed
	{
		Low = 0,
		Medium = 128,
		High = 256
	}
}
