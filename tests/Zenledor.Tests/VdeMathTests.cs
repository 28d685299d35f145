using System;
using Xunit;
using Zenledor.VdeMath;

namespace Zenledor.Tests
{
    /// <summary>Runs against the stand-in libVdeMath.so (stubs/VdeMath) built beside the tests.</summary>
    public class VdeMathTests
    {
        [Fact]
        public void WrapperComputesRmsAndPeakOfKnownWave()
        {
            // 5 Hz sine of amplitude 3 at 100 samples a second for 1 s, spike of 8 at t = 0.
            float[] wave = new float[100];
            for (int i = 0; i < wave.Length; i++)
                wave[i] = (float)(3 * Math.Sin(2 * Math.PI * 5 * i / 100.0));
            wave[0] = 8;
            float rms, peak;

            Assert.Equal(FunctionCallWrapper.S_OK, FunctionCallWrapper.CalculateRMS(ref wave[0], wave.Length, out rms));
            Assert.Equal(Math.Sqrt((450 + 64) / 100.0), rms, 4);
            Assert.Equal(FunctionCallWrapper.S_OK, FunctionCallWrapper.CalculatePeak(ref wave[0], wave.Length, out peak));
            Assert.Equal(8f, peak);
            // The window [0.2 s, 0.6 s) holds two whole periods and leaves the spike out.
            Assert.Equal(FunctionCallWrapper.S_OK, FunctionCallWrapper.CalculateWaveRMS(wave, wave.Length, 0.01f, 0.2f, 0.6f, out rms));
            Assert.Equal(3 / Math.Sqrt(2), rms, 4);
            Assert.Equal(FunctionCallWrapper.S_OK, FunctionCallWrapper.CalculateWavePeak(wave, wave.Length, 0.01f, 0.2f, 0.6f, out peak));
            Assert.Equal(3f, peak, 4);
        }
    }
}
