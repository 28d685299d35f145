/*
 * Defines the amplitude, phase and frequency parameter ids for a trajectory plus a read-only
 * dispersion radius that callers edit in place.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Контейнер данных, задающих формат отображения для траекторий.
    /// </summary>
    [Guid("6F579CAC-6542-48af-9A06-85B4B0166301")]
    [ComVisible(true)]
    public interface IDtvTrackParameters
    {
        uint AmplParameterId { get; set; }
        uint PhaseParameterId { get; set; }
        uint FreqParameterId { get; set; }
        IDtvDispersionRadius DispersionRadius { get; }
    }
}
