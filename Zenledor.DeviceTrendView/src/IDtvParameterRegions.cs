using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Интерфейс к коллекции атрибутов-свойств, описывающих регионы отображения на графиках.
    /// </summary>
    [Guid("218D2E3A-C9B3-4cbe-AF90-4D100CB6A098")]
    [ComVisible(true)]
    public interface IDtvParameterRegions
    {
     float WarningLevelHigh { get; set; }
     float AlarmLevelHigh { get; set; }
     float WarningLevelLow { get; set; }
     float AlarmLevelLow { get; set; }
     /// <summary>
     /// Bit mask selecting which of the four levels above apply; see DtvParameterRegions.
     /// </summary>
     DtvParameterRegions ActiveRegions { get; set; }
    }
}
