using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Параметр: имя, id в таблице device monitor database и т.п.
    /// </summary>
    [Guid("A3F258F2-6FE4-4aea-BB14-ECAF7FB3FB53")]
    [ComVisible(true)]
    public interface IDtvParameterDescriptor
    {
        string Name { get; set; }
        uint ParameterId { get; set; }
        uint UnitId { get; set; }
        /// <summary>
        /// Get-only. Implementations supply the regions object, and callers change its thresholds
        /// in place.
        /// </summary>
        IDtvParameterRegions Regions { get; }
    }
}
