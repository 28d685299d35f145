using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Ограничения на данные для единиц измерения, описывает границы данных
    /// </summary>
    [Guid("6DBCB235-B3D3-444a-963B-35EAF3D2712A")]
    [Flags]
    [ComVisible(true)]
    public enum DtvUnitDataRangeLimits
    {
        /// <summary>
        /// Flags: FixedMin | FixedMax is 3 and fixes both bounds.
        /// </summary>
        FixedMin = 1,
        FixedMax = 2,
    }
}
