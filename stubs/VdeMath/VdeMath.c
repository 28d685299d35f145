/* Stand-in for the native signal-math library VdeMath.dll that 009's FunctionCallWrapper calls.
 * Only the statistics that examples/VdeMathExample calls: RMS, peak, peak-to-peak, crest factor
 * and kurtosis of a value array (Calculate*) and of a time window of a wave (CalculateWave*).
 * Built with gcc into libVdeMath.so by VdeMath.targets; Mono loads it for DllImport("VdeMath.dll").
 * A wave's sample i lies at time i*SamplesDt; the window [TimeMin, TimeMax) must lie in the wave. */
#include <math.h>
#include <stdint.h>

#define S_OK 0
#define S_FALSE 1
#define E_INVALIDARG ((int32_t)0x80070057)
#define E_INCORRECTARRAYLENGTH ((int32_t)0x8E010001)

enum stat { RMS, PEAK, PKPK, CREST, KURTOSIS };

static int32_t values_stat(const float *v, int32_t n, enum stat what, float *out)
{
    double sum = 0, sq = 0, peak = 0, min, max, m4 = 0, var, mean, rms;
    int32_t i;
    if (!v || !out || n <= 0)
        return E_INVALIDARG;
    min = max = v[0];
    for (i = 0; i < n; i++) {
        sum += v[i];
        sq += (double)v[i] * v[i];
        if (fabs(v[i]) > peak) peak = fabs(v[i]);
        if (v[i] < min) min = v[i];
        if (v[i] > max) max = v[i];
    }
    mean = sum / n;
    rms = sqrt(sq / n);
    *out = 0;
    switch (what) {
    case RMS: *out = (float)rms; return S_OK;
    case PEAK: *out = (float)peak; return S_OK;
    case PKPK: *out = (float)(max - min); return S_OK;
    case CREST:
        if (rms == 0) return S_FALSE;
        *out = (float)(peak / rms);
        return S_OK;
    case KURTOSIS:
        for (i = 0, var = 0; i < n; i++) {
            double d = v[i] - mean;
            var += d * d;
            m4 += d * d * d * d;
        }
        var /= n;
        if (var == 0) return S_FALSE;
        *out = (float)(m4 / n / (var * var));
        return S_OK;
    }
    return E_INVALIDARG;
}

static int32_t wave_stat(const float *w, int32_t n, float dt, float tmin, float tmax,
                         enum stat what, float *out)
{
    long first, end;
    if (!w || !out || n <= 0 || !(dt > 0) || !(tmin >= 0) || !(tmax > tmin))
        return E_INVALIDARG;
    first = lround(tmin / dt);
    end = lround(tmax / dt);
    if (end > n)
        return E_INCORRECTARRAYLENGTH;
    if (end <= first)
        return E_INVALIDARG;
    return values_stat(w + first, (int32_t)(end - first), what, out);
}

#define VALUES_EXPORT(name, what) \
    int32_t name(const float *v, int32_t n, float *out) { return values_stat(v, n, what, out); }
#define WAVE_EXPORT(name, what) \
    int32_t name(const float *w, int32_t n, float dt, float tmin, float tmax, float *out) \
    { return wave_stat(w, n, dt, tmin, tmax, what, out); }

VALUES_EXPORT(CalculateRMS, RMS)
VALUES_EXPORT(CalculatePeak, PEAK)
VALUES_EXPORT(CalculatePkPk, PKPK)
VALUES_EXPORT(CalculateCrest, CREST)
VALUES_EXPORT(CalculateKurtosis, KURTOSIS)
WAVE_EXPORT(CalculateWaveRMS, RMS)
WAVE_EXPORT(CalculateWavePeak, PEAK)
WAVE_EXPORT(CalculateWavePkPk, PKPK)
WAVE_EXPORT(CalculateWaveCrest, CREST)
WAVE_EXPORT(CalculateWaveKurtosis, KURTOSIS)
