using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Ограничения на данные для единиц измерения, описывает границы данных
    /// </summary>
    [Guid("8DB74D5B-765A-42c7-BF50-832477AED729")]
    [ComVisible(true)]
    public interface IDtvUnitDataRangeLimits
    {
        float DataRangeMin { get; set; }
        float DataRangeMax { get; set; }
        /// <summary>
        /// Bit mask telling which of DataRangeMin and DataRangeMax are fixed.
        /// </summary>
        DtvUnitDataRangeLimits ActiveDataRangeLimits { get; set; }
    }
}
