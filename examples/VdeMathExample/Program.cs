using System;
using Zenledor.VdeMath;

namespace VdeMathExample
{
    /// <summary>
    /// Statistics of a wave through 009's FunctionCallWrapper: a 10 Hz sine of amplitude 2,
    /// 160 samples a second for 2 s, with a spike of 10 at t = 0. The values functions take the
    /// whole record, the wave functions the window [0.5 s, 1.5 s) that leaves the spike out.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            const float dt = 1f / 160, timeMin = 0.5f, timeMax = 1.5f;
            float[] wave = new float[320];
            for (int i = 0; i < wave.Length; i++)
                wave[i] = (float)(2 * Math.Sin(2 * Math.PI * 10 * i * dt));
            wave[0] = 10;
            float value;

            Console.WriteLine("Values: whole record, {0} samples", wave.Length);
            Show("RMS", FunctionCallWrapper.CalculateRMS(ref wave[0], wave.Length, out value), value);
            Show("Peak", FunctionCallWrapper.CalculatePeak(ref wave[0], wave.Length, out value), value);
            Show("Peak-to-peak", FunctionCallWrapper.CalculatePkPk(ref wave[0], wave.Length, out value), value);
            Show("Crest", FunctionCallWrapper.CalculateCrest(ref wave[0], wave.Length, out value), value);
            Show("Kurtosis", FunctionCallWrapper.CalculateKurtosis(ref wave[0], wave.Length, out value), value);

            Console.WriteLine("Wave: window {0} s to {1} s, dt {2} s", timeMin, timeMax, dt);
            Show("RMS", FunctionCallWrapper.CalculateWaveRMS(wave, wave.Length, dt, timeMin, timeMax, out value), value);
            Show("Peak", FunctionCallWrapper.CalculateWavePeak(wave, wave.Length, dt, timeMin, timeMax, out value), value);
            Show("Peak-to-peak", FunctionCallWrapper.CalculateWavePkPk(wave, wave.Length, dt, timeMin, timeMax, out value), value);
            Show("Crest", FunctionCallWrapper.CalculateWaveCrest(wave, wave.Length, dt, timeMin, timeMax, out value), value);
            Show("Kurtosis", FunctionCallWrapper.CalculateWaveKurtosis(wave, wave.Length, dt, timeMin, timeMax, out value), value);
        }

        static void Show(string name, int status, float value)
        {
            if (status == FunctionCallWrapper.S_OK)
                Console.WriteLine("  {0,-14}{1:F4}", name, value);
            else
                Console.WriteLine("  {0,-14}status 0x{1:X8}", name, status);
        }
    }
}
