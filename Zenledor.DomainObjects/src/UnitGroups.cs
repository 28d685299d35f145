/*
 * Unit group codes exposed to COM; the values are sparse, so numbers such as 15 name no group.
 */
namespace Zenledor.DomainObjects
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("A49361C5-79D2-49e7-A437-749C048B0133"), ComVisible(true)]
    public enum UnitGroups
    {
        UnitGroupUndefined = -1,
        UnitGroupAll = 10,
        UnitGroupVibration = 12,
        UnitGroupFrequency,
        UnitGroupParam,
        UnitGroupDateTime = 16,
        UnitGroupAcceleration = 21,
        /// <summary>
        /// Counts up from Acceleration at 21, so Velocity is 22 and ParamFromVibro is 26.
        /// </summary>
        UnitGroupVelocity,
        UnitGroupProximity,
        UnitGroupVoltage,
        UnitGroupOther,
        UnitGroupParamFromVibro
    }
}
