/*
 * COM-visible IUnknown interface for synchronous signal data, exposing a resolution and an array
 * of unsigned values under a fixed Guid.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.DomainObjects
{
    /// <summary>
    /// Данные синхронного сигнала
    /// </summary>
    [ComVisible(true)]
    [Guid("378BCB11-937B-406E-867F-76E476395A99")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISynchroWaveData
    {
        uint Resolution { get; set; }

        uint[] Values { get; set; }
    }
}
