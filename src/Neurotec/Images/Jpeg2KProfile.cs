/*
 * JPEG 2000 encoding profiles, with zero meaning no profile.
 */
namespace Neurotec.Images
{
	public enum Jpeg2KProfile
	{
		None = 0,

		Fingerprint1000ppi = 1000,

		FaceLossy = 2000,
		FaceLossless = 2001
	}
}
