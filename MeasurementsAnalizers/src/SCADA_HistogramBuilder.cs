/*
 * Builds float histograms from a two-column observations array by supplying the subrange factory
 * that the base class's GetHistogramDataFor calls. The base places each x-value in one subrange
 * and sets the in-range total on every subrange. The public methods gather the results into a
 * list, using either the caller's count or the base's recommended count.
 */
using System.Collections.Generic;

namespace MeasurementsAnalizers
{
    public class SCADA_HistogramBuilder : HistogramDataBuilder<float>
    {
        public SCADA_HistogramBuilder(float[,] observations)
            : base(observations) { }

        protected override HistogramSubRange<float>[] CreateHistogramSubRangesFor(float minRangeValue, float maxRangeValue, int histogramSubRangesCount)
        {
            // Infinite or NaN bounds, or a NaN width, give no subranges, so the base yields
            // nothing.
            if (float.IsInfinity(minRangeValue) || float.IsInfinity(maxRangeValue)
                || float.IsNaN(minRangeValue) || float.IsNaN(maxRangeValue) || float.IsNaN(maxRangeValue - minRangeValue)) return new HistogramSubRange<float>[0];
            if ((histogramSubRangesCount <= 0) || (minRangeValue > maxRangeValue)) return new HistogramSubRange<float>[0];
            try
            {
                var listSubranges = new HistogramSubRange<float>[0];
                // For example, min 0, max 10 and count 4 give a width of 2.5 and the subranges
                // [0;2.5), [2.5;5), [5;7.5) and [7.5;10]. The base treats every subrange but the
                // last as left-closed and the last as closed.
                var range = (maxRangeValue - minRangeValue) / histogramSubRangesCount;
                if (float.IsNaN(range))
                {
                    listSubranges = new HistogramSubRange<float>[1];
                    listSubranges[0] = new SCADA_HistogramSubRange(minRangeValue, maxRangeValue);
                    return listSubranges;
                }
                listSubranges = new HistogramSubRange<float>[histogramSubRangesCount];
                float startValueInRange = minRangeValue;
                for (var I = 0; I < histogramSubRangesCount; I++)
                {
                    // The last subrange ends exactly at maxRangeValue, so float drift in
                    // startValueInRange cannot leave the top value uncounted.
                    if (I < histogramSubRangesCount - 1)
                        listSubranges[I] = new SCADA_HistogramSubRange(startValueInRange, startValueInRange + range);
                    else
                        listSubranges[I] = new SCADA_HistogramSubRange(startValueInRange, maxRangeValue);
                    startValueInRange += range;
                }
                return listSubranges;
            }
            catch
            {
                return new HistogramSubRange<float>[0];
            }
        }

        public List<SCADA_HistogramSubRange> CalculateHistogramDataFor(float minRangeValue, float maxRangeValue, int histogramSubRangesCount)
        {
            var histogram = new List<SCADA_HistogramSubRange>();
            // The typed foreach casts each item, which works because the factory above creates
            // only SCADA_HistogramSubRange objects.
            foreach (SCADA_HistogramSubRange histogramSubRange in GetHistogramDataFor(minRangeValue, maxRangeValue, histogramSubRangesCount)) histogram.Add(histogramSubRange);
            return histogram;
        }

        public List<SCADA_HistogramSubRange> CalculateHistogramDataFor(float minRangeValue, float maxRangeValue)
        {
            var histogram = new List<SCADA_HistogramSubRange>();
            // The recommended count is 2*sqrt(n)/5 of the in-range x-values, so 100 values give 4.
            // A count of -1 or 0 yields an empty list.
            foreach (SCADA_HistogramSubRange histogramSubRange in GetHistogramDataFor(minRangeValue, maxRangeValue, GetRecommendedHistogramDimensionsCountFor(minRangeValue, maxRangeValue))) histogram.Add(histogramSubRange);
            return histogram;
        }

        public class SCADA_HistogramSubRange : HistogramSubRange<float>
        {
            public SCADA_HistogramSubRange(float lowestValue, float highestValue)
                : base(lowestValue, highestValue) { }
        }
    }
}
