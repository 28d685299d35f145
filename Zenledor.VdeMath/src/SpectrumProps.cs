/*
 * Describes a spectrum to native code as eleven 4-byte fields in a fixed order, 44 bytes with no
 * padding. Reordering the fields or changing their types breaks its interop layout.
 */
namespace Zenledor.VdeMath
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The bit values combine with |; for example, F_SPECTR_PROP_LINES | F_SPECTR_PROP_AVG_COUNT is
    /// 3.
    /// </summary>
    [Flags]
    public enum SpectrumPropFlags
    {
        F_SPECTR_PROP_LINES         = 0x01,
        F_SPECTR_PROP_AVG_COUNT     = 0x02,
        F_SPECTR_PROP_AVG_OVERLAPP  = 0x04
    }

    [
        StructLayout(LayoutKind.Sequential , Pack=8)
    ] 
    public struct SpectrumProps
    {
        public	int nUnitType;
        public	int nLinesCount;
        public	float fHighFrequency;
        public	float fLowFrequency;
        public	int nWindowType;
        public	int avgType;
        public	int avgCount;
        public	float avgAttenuation;
        public	int avgSyncType;
        public	int avgOverlapPercent;
        public	int setFieldsCorrected;
    }
}
