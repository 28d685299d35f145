/*
 * Wave description passed by value to native calls: two ints followed by two floats, 16 bytes in a
 * fixed order.
 */
namespace Zenledor.VdeMath
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct WaveProps
    {
        public int nUnitType;
        public int nSamplesCount;
        public float fHighFrequency;
        public float fLowFrequency;
    }
}
