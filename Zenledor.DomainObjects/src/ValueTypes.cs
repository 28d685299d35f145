/*
 * Measured-value kinds exposed to COM; every member has an explicit value, -1 and then 1 to 21 in
 * sequence, so adding a member does not renumber the others.
 */
namespace Zenledor.DomainObjects
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("92D35720-7C55-4FC3-910D-277369A9187C"), ComVisible(true)]
    public enum ValueTypes
    {
        ValueTypeUndefined = -1,
        /// <summary>
        /// No member is 0, so default(ValueTypes) matches no name.
        /// </summary>
        ValueTypeRms = 1,
        ValueTypePeak = 2,
        ValueTypePeakPeak = 3,
        ValueTypeAverage = 4,
        ValueTypePhase = 5,
        ValueTypeShiften = 6,
        ValueTypeRemainder = 7,
        ValueTypeWave = 8,
        ValueTypeSpectrumRms = 9,
        ValueTypeSpectrumPow = 10,
        ValueTypeRegion = 11,
        ValueTypeFormula = 12,
        ValueTypeState = 13,
        ValueTypeCrest = 14,
        ValueTypeKurtosis = 15,
        ValueTypeSkewness = 16,
        ValueTypeModulationFactor = 17,
        ValueTypeEqPeak = 18,
        ValueTypeEqPeakPeak = 19,
        ValueTypeWaveRms = 20,
        ValueTypeMagnitude = 21
    }
}
