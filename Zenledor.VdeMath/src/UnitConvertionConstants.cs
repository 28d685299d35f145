/*
 * Holds conversion factors; A_to_V_Imperial equals G_to_M_S2 × 1000 / INCH_to_MM, which is 9806.65
 * / 25.4.
 */
namespace Zenledor.VdeMath
{
    public class UnitConvertionConstants
    {
        public const double G_to_M_S2 = 9.80665;
        public const double INCH_to_MM = 25.4;
        public const double A_to_V_Imperial = 386.08858267716533;
    }
}
