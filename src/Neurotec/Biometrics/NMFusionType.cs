/*
 * Serializable enumeration of the two fusion type values, numbered 0 and 1.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NMFusionType
	{
		FuseAlways = 0,
		SelectByFaceThenFuse = 1
	}
}
