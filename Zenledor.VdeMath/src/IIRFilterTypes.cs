/*
 * IIR filter family codes numbered from 1. There is no zero member, so default(IIRFilterTypes)
 * matches none of them.
 */
namespace Zenledor.VdeMath
{
    public enum IIRFilterTypes
    {
        EN_IIR_FILTER_Bessel = 1,
        EN_IIR_FILTER_Butterworth = 2,
        EN_IIR_FILTER_ChebyshevI = 3,
        EN_IIR_FILTER_ChebyshevII = 4,
        EN_IIR_FILTER_Elliptic = 5,
        EN_IIR_FILTER_Legendre = 6
    }
}
