/*
 * Internal enums for BMP row order and for the bit depths and channel layouts a BMP save can
 * select.
 */
namespace Neurotec.Images
{
	enum BmpRecording : int
	{
		TopDown = 0,
		BottomUp = 1
	}

	enum BmpSaveMode : int
	{
		Indexed1bpp = 1,
		Indexed4bpp,
		Indexed8bpp,

		IndexedA1bpp,
		IndexedA4bpp,
		IndexedA8bpp,

		Rgb16bpp,
		Rgb16bpp555,
		Rgb16bpp565,
		Argb16bpp1555,

		Rgb24bpp,

		Rgb32bpp,
		Rgb32bpp888,
		Argb32bpp8888,
		PArgb32bpp8888
	}
}
