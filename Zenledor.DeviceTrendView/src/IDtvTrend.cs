/*
 * Defines a trend as a parameter descriptor plus an array of DtvTrendData samples, both
 * replaceable through setters.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Контейнер, содержащий тренд с описателями.
    /// </summary>
    [ComVisible(true)]
    [Guid("348DC8DB-6E86-4caf-B084-87BC492CAD2D")]
    public interface IDtvTrend
    {
        IDtvParameterDescriptor ParameterDescriptor { get; set; }
        DtvTrendData[] DataArray { get; set; }
    }
}
