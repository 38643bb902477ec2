/*
 * Serializable speed enumeration with Low, Medium and High at 0, 128 and 256.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NfmSpeed
	{
		Low = 0,
		Medium = 128,
		High = 256,
	}
}
