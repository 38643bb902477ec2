/*
 * Serializable speed enumeration with only Low at 0 and High at 256, with no Medium value.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NlmSpeed
	{
		Low = 0,
		High = 256
	}
}
