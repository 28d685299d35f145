/*
 * Filter choices that reach native code as their Int32 values, so the explicit numbers 0 to 5 must
 * not change.
 */
namespace Zenledor.VdeMath
{
    public enum WaveFilterType
    {
        EN_WAVE_FILTER_NO_FILTER	= 0,
        EN_WAVE_FILTER_BAND_PASS	= 1,
        EN_WAVE_FILTER_BAND_STOP	= 2,
        EN_WAVE_FILTER_LOW_PASS     = 3,
        EN_WAVE_FILTER_HIGH_PASS	= 4,
	    EN_WAVE_FILTER_RAW          = 5
    }
}
