/*
 * Declares P/Invoke bindings into the native VdeMath.dll for wave, spectrum, cepstrum, statistics,
 * orbit, correlation, filtering, unit-conversion and regression routines, and every one uses the
 * Cdecl calling convention. Managed arrays go across as pointers to their first element, so each
 * output buffer must already be allocated by the caller at the length the native side will write;
 * the marshaller never resizes it. WaveProps and SpectrumProps describe the data to native code.
 * Where SpectrumProps is passed by ref, the native call can overwrite its fields and the caller
 * sees the new values. Most functions return an Int32 status that can be compared against the
 * constants at the top of the class. The three bindings declared with an explicit EntryPoint
 * return Boolean or Double instead.
 */
namespace Zenledor.VdeMath
{
    using System;
    using System.Runtime.InteropServices;

    public static class FunctionCallWrapper
    {
        /// <summary>
        /// Status codes follow the HRESULT layout, where zero and positive values such as S_FALSE
        /// are not failures. A check for &gt;= 0 accepts both S_OK and S_FALSE, while a check for
        /// == S_OK rejects S_FALSE.
        /// </summary>
        public const Int32 S_OK = 0;
        public const Int32 S_FALSE = 1;
        /// <summary>
        /// The unchecked cast is needed because 0x80070057 is larger than Int32.MaxValue. The bit
        /// pattern is kept and reads as -2147024809, so failure codes compare as negative.
        /// </summary>
        public const Int32 E_INVALIDARG = unchecked((Int32)0x80070057);
        /// <summary>
        /// The same reinterpretation applies here: 0x8E010001 reads as -1912537087, and because its
        /// top bit is set it also counts as a failure under the sign test.
        /// </summary>
        public const Int32 E_INCORRECTARRAYLENGTH = unchecked((Int32)0x8E010001);

        /// <summary>
        /// Both arrays are pinned and passed by address, so pSpectrumOut must be allocated before
        /// the call. SpectrumProps is passed by ref, so native code can overwrite its fields and
        /// the caller sees them after return. UseWaveFreqRange marshals as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 WaveToSpectrum
        (
            [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]     pWaveSamples,
            [In]        WaveProps      WaveProps,
            [In]        Boolean        UseWaveFreqRange,
            [In, Out]   ref SpectrumProps pSpectProps,
            [MarshalAs(UnmanagedType.LPArray), Out]
		    Single[]     pSpectrumOut
        );

        /// <summary>
        /// Takes the same inputs as WaveToSpectrum and adds pSpectrum0, an extra scalar written
        /// through a pointer to the caller's variable.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 WaveToSpectrumEx
        (
            [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]     pWaveSamples,
            [In]        WaveProps      WaveProps,
            [In]        Boolean        UseWaveFreqRange,
            [In, Out]   ref SpectrumProps pSpectProps,
            [MarshalAs(UnmanagedType.LPArray), Out]
		    Single[]     pSpectrumOut,
            [Out]       out Single  pSpectrum0
        );

        /// <summary>
        /// Extends WaveToSpectrumEx with pSpectrumPhases, a second caller-allocated [Out] array
        /// passed next to pSpectrumOut.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 WaveToSpectrumEx2
        (
            [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]     pWaveSamples,
            [In]        WaveProps      WaveProps,
            [In]        Boolean        UseWaveFreqRange,
            [In, Out]   ref SpectrumProps pSpectProps,
            [MarshalAs(UnmanagedType.LPArray), Out]
		    Single[]     pSpectrumOut,
            [Out]       out Single  pSpectrum0,
            [MarshalAs(UnmanagedType.LPArray), Out]
		    Single[]     pSpectrumPhases
        );

        /// <summary>
        /// The paired X and Y sample arrays share one WaveProps, so a single nSamplesCount
        /// describes both. The two caller-allocated outputs, pSpectrumOutMinus and
        /// pSpectrumOutPlus, must both exist before the call.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 WavesToFullSpectrum
        (
            [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]    pWaveXSamples,
            [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]    pWaveYSamples,
            [In]        WaveProps      WaveProps,
            [In, Out]   ref SpectrumProps pSpectProps,
            [MarshalAs(UnmanagedType.LPArray), Out]
		    Single[]    pSpectrumOutMinus,
            [MarshalAs(UnmanagedType.LPArray), Out]
		    Single[]    pSpectrumOutPlus
        );

        /// <summary>
        /// Starts from already computed X and Y spectra instead of raw waves. nLinesCount is the
        /// only length argument for all six arrays, so every one of them must hold at least that
        /// many elements.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SpectrumsToFullSpectrum
        (
            [In]        Int32       nLinesCount,
            [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]    pSpectrumXRMS,
            [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]    pSpectrumXPhases,
            [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]    pSpectrumYRMS,
            [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]    pSpectrumYPhases,
            [MarshalAs(UnmanagedType.LPArray), Out]
		    Single[]    pSpectrumOutMinus,
            [MarshalAs(UnmanagedType.LPArray), Out]
		    Single[]    pSpectrumOutPlus
        );

        /// <summary>
        /// SpectProps is passed by value here, so unlike WaveToSpectrum nothing the native side
        /// does to it reaches the caller. The band result comes back through pBandValue.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateSpectrumBand
        (
            [MarshalAs(UnmanagedType.LPArray), In]
            Single[]    pSpectrumLines,
		    SpectrumProps SpectProps,
            Single	    BandLowerFreq,
            Single	    BandUpperFreq,
            out Single	pBandValue
        );

        /// <summary>
        /// Band edges come as two separate arrays, each with its own count. The spectrum is
        /// described by LinesCount and FreqResolution instead of a SpectrumProps, and one value for
        /// the whole set returns through pBandSetValue.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateSpectrumBandSet
        (
            [MarshalAs(UnmanagedType.LPArray), In]
            Single[]    pSpectrumLines,
            Int32       LinesCount,
            Single      FreqResolution,
            [MarshalAs(UnmanagedType.LPArray), In]
            Single[]    pBandLowerFreqs,
            Int32       LowerFreqsCount,
            [MarshalAs(UnmanagedType.LPArray), In]
            Single[]    pBandUpperFreqs,
            Int32       UpperFreqsCount,
            out Single	pBandSetValue
        );

        /// <summary>
        /// nUnitOut is a raw Int32 unit code. The output goes to pSpectrumOut, a distinct array
        /// that the caller allocates beforehand.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ConvertSpectrumSVA
        (
            [MarshalAs(UnmanagedType.LPArray), In]
            Single[]    pSpectrumLines,
		    SpectrumProps SpectProps,
            Int32	    nUnitOut,
            [MarshalAs(UnmanagedType.LPArray), Out]
            Single[]    pSpectrumOut
        );

        /// <summary>
        /// FilterType is a WaveFilterType, which marshals as its underlying Int32, so that enum's
        /// explicit numbers are what native code receives. pWaveOut must be allocated before the
        /// call.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ConvertAndFilterWave
        (
		    [MarshalAs(UnmanagedType.LPArray), In]
            Single[]    pWaveSamples,
            [In]        WaveProps      WaveProps,
            Single	    FilterLowerFreq,
            Single	    FilterUpperFreq,
            WaveFilterType FilterType,
            Int32	    nUnitOut,
            [MarshalAs(UnmanagedType.LPArray), Out]
            Single[]    pWaveOut
        );

        /// <summary>
        /// Works on UInt32 sample arrays rather than floats. nSynchroSamples gives the input length
        /// separately from WaveProps, and the result goes to the caller-allocated pSynchroOut.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 FilterSynchroWave
        (
            [MarshalAs(UnmanagedType.LPArray), In]
            UInt32[]    pSynchroSamples,
            Int32	    nSynchroSamples,
            UInt32      uSyncResolution,
            [In]        WaveProps      WaveProps,
            Single	    FilterLowerFreq,
            Single	    FilterUpperFreq,
            WaveFilterType FilterType,
            [MarshalAs(UnmanagedType.LPArray), Out]
            UInt32[]    pSynchroOut
        );

        /// <summary>
        /// Unlike ConvertAndFilterWave, FilterType here is a plain Int32, so a WaveFilterType value
        /// needs an explicit (int) cast. WinType is another raw integer code.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 FilterWaveWinFFT
        (
		    [MarshalAs(UnmanagedType.LPArray), In]
            Single[]    pWaveSamples,
            [In]        WaveProps      WaveProps,
            Single	    FilterLowerFreq,
            Single	    FilterUpperFreq,
            Int32	    FilterType,
            Int32	    WinType,
            [MarshalAs(UnmanagedType.LPArray), Out]
            Single[]    pWaveOut
        );

        /// <summary>
        /// FilterType, FilterIIR and FilterOrder are all plain Int32. If an IIRFilterTypes member
        /// is passed as FilterIIR, it needs an explicit (int) cast, and that enum's values start at
        /// 1.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 FilterWaveIIR
        (
		    [MarshalAs(UnmanagedType.LPArray), In]
            Single[]    pWaveSamples,
            [In]        WaveProps      WaveProps,
            Single	    FilterLowerFreq,
            Single	    FilterUpperFreq,
            Int32	    FilterType,
            Int32	    FilterIIR,
            Int32	    FilterOrder,
            [MarshalAs(UnmanagedType.LPArray), Out]
            Single[]    pWaveOut
        );

        /// <summary>
        /// The array is marked [In, Out], so the native call works directly on the caller's buffer
        /// and any changes show up in pWaveSamples afterward. Pass a copy if the original wave must
        /// be kept.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 WaveCentring
        (
		    [MarshalAs(UnmanagedType.LPArray), In, Out]
            Single[]    pWaveSamples,
            Int32	    SamplesCount
        );

        /// <summary>
        /// Takes an explicit sample spacing SamplesDt and a TimeMin to TimeMax window instead of
        /// WaveProps. Every CalculateWave* statistic below uses the same count, spacing and window
        /// parameters.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateWaveRMS
        (
            [MarshalAs(UnmanagedType.LPArray), In]
            Single[]    pWaveSamples,
            Int32	    SamplesCount,
            Single      SamplesDt,
            Single      TimeMin,
            Single      TimeMax,
            out Single  pRMS
        );

        /// <summary>
        /// CentralFreq is a float while FreqVicinity is an Int32. The two refined results come back
        /// through separate out pointers.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 RefinePeak
        (
		    [MarshalAs(UnmanagedType.LPArray), In]
            Single[]    pSpectrumLines,
            [In]        SpectrumProps      SpectProps,
            Single	    CentralFreq,
            Int32	    FreqVicinity,
            [Out]       out Single pFreqRefined,
            [Out]       out Single pAmplRefined
        );

        /// <summary>
        /// Takes a lower and upper band and an output unit code but no filter-type argument, unlike
        /// ConvertAndFilterWave. pWaveEnvelope must be allocated before the call.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 WaveEnvelope
        (
		    [MarshalAs(UnmanagedType.LPArray), In]
            Single[]    pWaveSamples,
            [In]        WaveProps      WaveProps,
            Single	    FilterLowerFreq,
            Single	    FilterUpperFreq,
            Int32	    nUnitOut,
            [MarshalAs(UnmanagedType.LPArray), Out]
            Single[]    pWaveEnvelope
        );

        /// <summary>
        /// The spectrum is described by LinesCount and FreqResolution rather than by SpectrumProps.
        /// EnvelopeAverage is an additional float input passed by value.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateEnvSpectrumMF
		(
            [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]            pSpectrumLines,
		    Int32		        LinesCount,
            Single              FreqResolution,
		    Single		        BandLowerFreq,
		    Single		        BandUpperFreq,
		    Single		        EnvelopeAverage,
            [Out]               out Single pMFValue
		);

        /// <summary>
        /// pCepstrumLength is reported separately from the caller-sized pCepstrumOut buffer, so the
        /// buffer's length and the reported length can differ.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 Cepstrum
        (
            [MarshalAs(UnmanagedType.LPArray), In]
            Single[]        pSpectrumLines,
            [In]            SpectrumProps   SpectProps,
            [MarshalAs(UnmanagedType.LPArray), Out]
            Single[]	    pCepstrumOut,
            [Out]           out Int32        pCepstrumLength
        );

        /// <summary>
        /// Follows the same count, spacing and time-window pattern as CalculateWaveRMS, with dTime
        /// as the spacing.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateCepstrumRMS
        (
            [MarshalAs(UnmanagedType.LPArray), In]
            Single[]    pCepstrumData,
            Int32       CepstrumLength,
            Single      dTime,
            Single      TimeMin,
            Single      TimeMax,
            [Out] out    Single pRMS
        );

        /// <summary>
        /// SpectProps is passed by value, so unlike WaveToSpectrum the caller's SpectrumProps is
        /// never updated. The cepstrum length returns separately through pCepstrumLength.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 WaveToCepstrum
        (
            [MarshalAs(UnmanagedType.LPArray), In]
            Single[]    pWaveSamples,
            Int32       SamplesCount,
            [In]        SpectrumProps  SpectProps,
            [MarshalAs(UnmanagedType.LPArray), Out]
            Single[]    pCepstrumOut,
            [Out]       out Int32        pCepstrumLength
        );

        /// <summary>
        /// ref Single marshals as a pointer to one float, so a buffer is passed as ref values[0]
        /// with its element count in ValuesLength. The runtime pins that reference for the duration
        /// of the call. A zero-length array has no element 0, so taking ref values[0] throws before
        /// the call is made.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateAverage(    ref Single pValues,
                                                        Int32   ValuesLength,
                                                        out Single pAverage );

        /// <summary>
        /// Uses the same pointer-plus-count pattern as CalculateAverage. The bindings from here
        /// through CalculateSkewness differ only in which scalar comes back.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateRMS(    ref Single pValues,
                                                    Int32   ValuesLength,
                                                    out Single pRMS );

        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculatePeak(   ref Single pValues,
                                                    Int32   ValuesLength,
                                                    out Single pPeak );

        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculatePkPk(   ref Single pValues,
                                                    Int32   ValuesLength,
                                                    out Single pPkPk );

        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateCrest(  ref Single pValues,
                                                    Int32   ValuesLength,
                                                    out Single pCrest );

        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateKurtosis(   ref Single pValues,
                                                        Int32   ValuesLength,
                                                        out Single pKurtosis );

        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateSkewness(   ref Single pValues,
                                                        Int32   ValuesLength,
                                                        out Single pSkewness );

        /// <summary>
        /// Returns both pMin and pMax from a single call on the pointer-plus-count buffer.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateExtremums(  ref Single pValues,
                                                        Int32   ValuesLength,
                                                        out Single pMin,
                                                        out Single pMax );

        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateWaveAverage
        (   [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]     pWaveSamples,
            Int32       SamplesCount,
            Single      SamplesDt,
            Single      TimeMin,
            Single      TimeMax,
            out Single  pAverage
        );

        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateWavePeak
        (   [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]     pWaveSamples,
            Int32       SamplesCount,
            Single      SamplesDt,
            Single      TimeMin,
            Single      TimeMax,
            out Single  pPeak
        );

        /// <summary>
        /// Each *Avg variant adds AvgType and AvgCount after the time window. Both are raw Int32
        /// codes, and no enum for them is declared here.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateWavePeakAvg
        (   [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]     pWaveSamples,
            Int32       SamplesCount,
            Single      SamplesDt,
            Single      TimeMin,
            Single      TimeMax,
            Int32       AvgType,
            Int32       AvgCount,
            out Single  pPeak
        );

        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateWavePkPk
        (   [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]     pWaveSamples,
            Int32       SamplesCount,
            Single      SamplesDt,
            Single      TimeMin,
            Single      TimeMax,
            out Single  pPkPk
        );

        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateWavePkPkAvg
        (   [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]     pWaveSamples,
            Int32       SamplesCount,
            Single      SamplesDt,
            Single      TimeMin,
            Single      TimeMax,
            Int32       AvgType,
            Int32       AvgCount,
            out Single  pPkPk
        );

        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateWaveCrest
        (   [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]     pWaveSamples,
            Int32       SamplesCount,
            Single      SamplesDt,
            Single      TimeMin,
            Single      TimeMax,
            out Single  pCrest
        );

        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateWaveCrestAvg
        (   [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]     pWaveSamples,
            Int32       SamplesCount,
            Single      SamplesDt,
            Single      TimeMin,
            Single      TimeMax,
            Int32       AvgType,
            Int32       AvgCount,
            out Single  pCrest
        );

        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateWaveKurtosis
        (   [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]     pWaveSamples,
            Int32       SamplesCount,
            Single      SamplesDt,
            Single      TimeMin,
            Single      TimeMax,
            out Single  pKurtosis
        );

        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateWaveKurtosisAvg
        (   [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]     pWaveSamples,
            Int32       SamplesCount,
            Single      SamplesDt,
            Single      TimeMin,
            Single      TimeMax,
            Int32       AvgType,
            Int32       AvgCount,
            out Single  pKurtosis
        );

        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateWaveSkewness
        (   [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]     pWaveSamples,
            Int32       SamplesCount,
            Single      SamplesDt,
            Single      TimeMin,
            Single      TimeMax,
            out Single  pSkewness
        );

        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateWaveSkewnessAvg
        (   [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]     pWaveSamples,
            Int32       SamplesCount,
            Single      SamplesDt,
            Single      TimeMin,
            Single      TimeMax,
            Int32       AvgType,
            Int32       AvgCount,
            out Single  pSkewness
        );

        /// <summary>
        /// The X and Y waves share one SamplesCount, so both arrays need at least that many
        /// elements. Three results return through out pointers.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateOrbitDeviation
        (   [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]     pWaveSamplesX,
            [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]     pWaveSamplesY,
            Int32       SamplesCount,
            Single      SamplesDt,
            Single      TimeMin,
            Single      TimeMax,
            out Single  pDeviation,
            out Single  pPeakX,
            out Single  pPeakY
        );

        /// <summary>
        /// Adds pDevAngle, pPkPkX, pPkPkY and pPkPkSqrt to the outputs of CalculateOrbitDeviation,
        /// giving seven out values in all.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateOrbitDeviationEx
        (   [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]     pWaveSamplesX,
            [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]     pWaveSamplesY,
            Int32       SamplesCount,
            Single      SamplesDt,
            Single      TimeMin,
            Single      TimeMax,
            out Single  pDeviation,
            out Single  pDevAngle,
            out Single  pPeakX,
            out Single  pPeakY,
            out Single  pPkPkX,
            out Single  pPkPkY,
            out Single  pPkPkSqrt
        );

        /// <summary>
        /// Scalar counterpart of ConvertUnitArray, taking the source and target unit codes as plain
        /// Int32.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ConvertUnitValue
        (	Single	ValueIn,
		    Int32	nUnitIn,
		    Int32	nUnitOut,
            out Single pValueOut
		);

        /// <summary>
        /// Two overloads bind the same ConvertUnitArray export. This one passes a trailing
        /// fForceCopying as a 4-byte BOOL, while the next one leaves it out of the argument list.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ConvertUnitArray
        (
		    [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]	pValuesIn,
		    Int32		ValuesInLength,
		    Int32		nUnitIn,
		    Int32		nUnitOut,
		    [MarshalAs(UnmanagedType.LPArray), Out] 
		    Single[]	pValuesOut,
            Boolean     fForceCopying
		);

        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ConvertUnitArray
        (
		    [MarshalAs(UnmanagedType.LPArray), In] 
		    Single[]	pValuesIn,
		    Int32		ValuesInLength,
		    Int32		nUnitIn,
		    Int32		nUnitOut,
		    [MarshalAs(UnmanagedType.LPArray), Out] 
		    Single[]	pValuesOut
		);

        /// <summary>
        /// Combines a float wave, described by nWaveSamples and rWaveDt, with a UInt32 synchro
        /// array that has its own length nSynchroSamples, so the two arrays are sized
        /// independently.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateRotationPhase
        (
            [MarshalAs(UnmanagedType.LPArray), In]
            Single[]     pWaveSamples,
            Int32       nWaveSamples,
            Single      rWaveDt,
            [MarshalAs(UnmanagedType.LPArray), In]
            UInt32[]    pSynchroSamples,
            Int32       nSynchroSamples,
            UInt32      uSyncResolution,
            Single      rRotationMult,
            out Single  pRotationPhase
        );

        /// <summary>
        /// The phase is passed by ref, so native code can overwrite the caller's variable. There is
        /// no separate output parameter.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ConvertPhaseSVA
        (
            Int32       nUnitIn,
            Int32       nUnitOut,
            ref Single  pPhaseValue
        );

        /// <summary>
        /// EntryPoint maps this managed name to the LinRegresMod_Calc export, so the C# method can
        /// be renamed but the string must match the export. It returns a 4-byte BOOL rather than a
        /// status code. modelConfiguration is by ref, so native changes to it reach the caller, and
        /// both structs depend on their Pack = 8 layouts.
        /// </summary>
        [DllImport("VdeMath.dll", EntryPoint = "LinRegresMod_Calc", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean LinearRegressionCalculateModel
        (	
            [MarshalAs(UnmanagedType.LPArray), In]
            double[]                              x,
            [MarshalAs(UnmanagedType.LPArray), In]
            double[]                              y,
            UInt32                                valuesCount,
            double                                yConst,
            double                                baseLenght,
            ref LinearRegressionModelConfiguration      modelConfiguration,
            [Out] out LinearRegressionModelResult result
        );

        /// <summary>
        /// Bound to the LSAlin export. It returns a BOOL and fills an LSALineResult whose nine
        /// doubles must line up with the native struct.
        /// </summary>
        [DllImport("VdeMath.dll", EntryPoint = "LSAlin", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean LSALineCalculate
        (	
            [MarshalAs(UnmanagedType.LPArray), In]
            double[]                              x,
            [MarshalAs(UnmanagedType.LPArray), In]
            double[]                              y,
            UInt32                                valuesCount,
            [Out] out LSALineResult               result
        );

        /// <summary>
        /// Bound to the linRegr_RunTest export, it returns a Double directly rather than a status
        /// code.
        /// </summary>
        [DllImport("VdeMath.dll", EntryPoint = "linRegr_RunTest", CallingConvention = CallingConvention.Cdecl)]
        public static extern Double LinearRegressionTest
        (	
            [MarshalAs(UnmanagedType.LPArray), In]
            double[]                              y,
            UInt32                                n,
            double                                median
        );

        /// <summary>
        /// Both inputs use the ref-first-element pattern with one shared valuesCount, so each
        /// buffer must hold at least that many floats.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateCorrelationCoeff
        (
            ref     Single          values1,
            ref     Single          values2,
                    Int32           valuesCount,
            out     Single          coeff
        );
        /// <summary>
        /// valuesCC has no direction attribute. Because a float array is blittable it is pinned and
        /// passed by address, so native writes land directly in the caller's array.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateCrossCorrelation
        (
            ref                                 Single       values1,
            ref                                 Single       values2,
                                                Int32        valuesCount,
            [MarshalAs(UnmanagedType.LPArray)]  Single[]     valuesCC
        );
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 CalculateAutoCorrelation
        (
            ref                                 Single       values,
                                                Int32        valuesCount,
            [MarshalAs(UnmanagedType.LPArray)]  Single[]     valuesAC
        );

        /// <summary>
        /// Takes the same band and WaveFilterType inputs as ConvertAndFilterWave but no samples,
        /// and returns two Int32 values through LeftSide and RightSide.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetWaveCuttingSides
        (
            [In] WaveProps WaveProps,
                 Int32     nUnitOut,
                 Single    FilterLowerFreq,
                 Single    FilterUpperFreq,
                 WaveFilterType FilterType,
            out  Int32     LeftSide,
            out  Int32     RightSide

        );

        /// <summary>
        /// Validity is reported through the out Int32 IsValid, separately from the Int32 return
        /// value.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 IsValidityRemainingSamples
        (
            Int32       nRemainingSamples,
            [In] WaveProps  WaveProps,
            out Int32        IsValid
        );

        /// <summary>
        /// Needs only WaveProps and the output unit code, and the frequency comes back through
        /// pFreq.
        /// </summary>
        [DllImport("VdeMath.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetLowerFreqFor
        (
            [In] WaveProps WaveProps,
            Int32           nUnitOut,
            out Single        pFreq
        );
    }
}
