using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Параметры, определяющие регионы отображения на графике,
    /// для данного параметра
    /// </summary>
    [Guid("5979BD58-4BAA-40e7-AC47-58A98020A789")]
    [Flags]
    [ComVisible(true)]
    public enum DtvParameterRegions
    {
        /// <summary>
        /// Flags combine with OR; for example, HighWarningLevel | HighAlarmLevel is 3. 0 means no
        /// region is active.
        /// </summary>
        HighWarningLevel = 1,
        HighAlarmLevel = 2,
        LowWarningLevel = 4,
        LowAlarmLevel = 8,
    }
}
