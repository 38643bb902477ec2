/*
 * Flags enum combining a rotation in the low two bits with X and Y flips at 4 and 8.
 */
using System;

namespace Neurotec.Images
{
	[Serializable]
	[Flags]
	public enum NImageRotateFlipType
	{
		RotateNone = 0,
		Rotate90 = 1,
		Rotate180 = 2,
		Rotate270 = 3,

		FlipNone = 0,
		FlipX = 4,
		FlipY = 8,
		FlipXY = FlipX | FlipY,

		None = 0
	}
}
