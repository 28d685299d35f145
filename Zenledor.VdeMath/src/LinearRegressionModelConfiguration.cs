/*
 * Settings passed by ref to LinearRegressionCalculateModel. Four doubles plus a UInt32 take 36
 * bytes, padded to 40 under Pack = 8.
 */
namespace Zenledor.VdeMath
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct LinearRegressionModelConfiguration
    {
        public double MinRealLength;
        public double MaxDataDiscarded;
        public double MaxDataDeviation;
        public double MaxModelDeviation;
        public UInt32 MinN;
    }
}
