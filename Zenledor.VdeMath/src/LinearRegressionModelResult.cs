/*
 * Output of LinearRegressionCalculateModel. The 4-byte State is padded to 8 bytes before CrossAt,
 * making the struct 32 bytes.
 */
namespace Zenledor.VdeMath
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct LinearRegressionModelResult
    {
        public LinRegresModelState State;
        public double CrossAt;
        public double A0;
        public double A1;
    }
}
