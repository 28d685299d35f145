/*
 * Averaging modes with implicit values 0 to 4, so None is the default.
 */
namespace Zenledor.VdeMath.ObsoleteTypes
{
	public enum AverageType
	{
		EN_AVERAGE_TYPE_None,
		EN_AVERAGE_TYPE_Lin,
		EN_AVERAGE_TYPE_Exp,
		EN_AVERAGE_TYPE_PeakHold,
		EN_AVERAGE_TYPE_Negative
	}
}
