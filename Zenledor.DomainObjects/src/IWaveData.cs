/*
 * COM-visible IUnknown interface for signal data, exposing samples as 16-bit words or as floats
 * together with two float values A and B, under a fixed Guid.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.DomainObjects
{
    /// <summary>
    /// Данные сигнала
    /// </summary>
    [ComVisible(true)]
    [Guid("63CA6155-770A-4B3B-A7FD-A8D516486040")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IWaveData
    {
        ushort[] AsWord { get; set; }

        float[] AsFloat { get; set; }

        float A { get; set; }

        float B { get; set; }
    }
}
