/*
 * Window function choices numbered 1 to 9, so a default zero matches no member.
 */
namespace Zenledor.VdeMath.ObsoleteTypes
{
	public enum WindowType
	{
		EN_WINDOW_TYPE_Rect = 1,
		EN_WINDOW_TYPE_Cos2 = 2,
		EN_WINDOW_TYPE_Hamming = 3,
		EN_WINDOW_TYPE_FlatTop = 4,
		EN_WINDOW_TYPE_KaiserBessel = 5,
		EN_WINDOW_TYPE_Bartlett = 6,
		EN_WINDOW_TYPE_Blackman = 7,
		EN_WINDOW_TYPE_BlackmanNuttall = 8,
		EN_WINDOW_TYPE_Nuttall = 9
	}
}
