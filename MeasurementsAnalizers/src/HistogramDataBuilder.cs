using System;
using System.Collections.Generic;

namespace MeasurementsAnalizers
{

    /// <summary>
    /// Abstract class. Provides for the target class to create an distribiution histogram (arrives graph, htstogram). 
    /// Transmitting long array, containing ranges, their lower and upper limit of ranges as well as quantity of 
    /// experimental values to the target class, the acting class allows to gain the histogram from a 
    /// target class and analyze it as a distribution histogram (arrives graph, hystogram).
    /// The class doesn't contain static [Thread Static] methods. It's done for facilities to set the class as parental and 
    /// run working threads in it.
    /// </summary>
    /// <typeparam name="T">Type of the data reading from long array.
    /// As a base for the phenomenon the IComparable interface is used.
    /// </typeparam>
    public abstract class HistogramDataBuilder<T> where T : IComparable<T>, IConvertible
    {
        /// <summary>
        /// Represents array holding experimental data.
        /// </summary>
        protected readonly T[,] m_Observations;
        /// <summary>
        /// Represents amount of the experimental values writen in the array.
        /// </summary>
        protected readonly long m_ObservationsCount;

        /// <summary>
        /// Abstract method allowing to work with different types containing HistogramSubRange
        /// class as hierarchical levels of heritance.
        /// </summary>
        /// <param name="minRangeValue"></param>
        /// <param name="maxRangeValue"></param>
        /// <param name="histogramSubRangesCount"></param>
        /// <returns></returns>
        protected abstract HistogramSubRange<T>[] CreateHistogramSubRangesFor(T minRangeValue, T maxRangeValue, int histogramSubRangesCount);

        /// <summary>
        /// Protected constructor (parental). Initializes the array represeenting quanity of experimental data.
        /// The observation's counting provides with "x"(0) and "y"(1) hypostases.
        /// </summary>
        /// <param name="observations"></param>
        protected HistogramDataBuilder(T[,] observations)
        {
            m_Observations = observations;
            // A null array gives a count of -1. That makes
            // GetRecommendedHistogramDimensionsCountFor return -1 and GetHistogramDataFor yield
            // nothing. Otherwise the count is the number of rows, one per observation.
            m_ObservationsCount = m_Observations == null ? -1 : m_Observations.GetLongLength(0);
        }

        /// <summary>
        /// Property allowing to copy the array containing experimental data ObservationsCount.
        /// </summary>
        public T[,] ObservationsAsClone
        {
            get
            {
                if (m_Observations == null) return null;
                // The copy keeps only columns 0 ("x") and 1 ("y") of each row.
                T[,] aResult = new T[m_ObservationsCount, 2];
                for (long I = 0; I < m_ObservationsCount; I++)
                {
                    aResult[I, 0] = m_Observations[I, 0];
                    aResult[I, 1] = m_Observations[I, 1];
                }
                return aResult;
            }
        }

        /// <summary>
        /// Methos allows to calculate quantity of subranges to be used for a distribution histogram building.
        /// The sphere of use are the methods, that use index by abscissa axis, included on icluding or excluding
        /// borders.
        /// </summary>
        /// <param name="observationsCount"></param>
        /// <returns></returns>
        public int CalcHistogramDimensionsCountFor(long observationsCount)
        {
            // Negative counts give 0. Convert.ToInt32 rounds the result to the nearest integer, so
            // 100 observations give 2*10/5 = 4, 2 observations give 0.57 -> 1, and 1 observation
            // gives 0.4 -> 0. A result of 0 makes GetHistogramDataFor yield nothing.
            return observationsCount < 0
                ? 0
                : Convert.ToInt32((2.0 * Math.Sqrt(Convert.ToDouble(observationsCount))) / 5.0);
        }

        /// <summary>
        /// Method allows to get quantity of subranges, which is necessary for current data observation to divide observation
        /// data into subranges, according to user input, knowing total quantity of experimental data, keeped in 
        /// the observation.
        /// <param name="minRangeValue">Lowest border of observation range before division.</param>
        /// <param name="maxRangeValue">Highest border of observation range before division.</param>
        /// </summary>
        /// <returns>The quantity of subranges, calculated from the number of "x"-values inside the closed range
        /// [minRangeValue; maxRangeValue]; 1 if there are no observations; -1 if the input is wrong.</returns>
        public int GetRecommendedHistogramDimensionsCountFor(T minRangeValue, T maxRangeValue)
        {
            // -1 covers both a null observation array and a reversed range (min > max).
            if ((m_ObservationsCount < 0) || (minRangeValue.CompareTo(maxRangeValue) > 0))
                return -1;
            // An empty array returns 1 without scanning.
            if (m_ObservationsCount.Equals(0))
                return 1;
            long AxesXObservationsCountInRange = 0;
            Range<T> ValueRangeToTest = new Range<T>(minRangeValue, maxRangeValue);
            // Only the "x" column is tested, and both borders are inclusive.
            for (long I = 0; I < m_ObservationsCount; I++)
                if (ValueRangeToTest.Contains(m_Observations[I, 0]))
                    AxesXObservationsCountInRange++;
            // For example, 625 "x"-values inside the range give 2*25/5 = 10 subranges.
            return CalcHistogramDimensionsCountFor(AxesXObservationsCountInRange);
        }

        /// <summary>
        /// Method allows to calculate hostogram (arrives graph, distribution histogram) about a distribution of experimental
        /// data received from (supplied by) the observation.
        /// </summary>
        /// <param name="minRangeValue">Lowest limit of an observation range (interval) before its division.</param>
        /// <param name="maxRangeValue">Highest limit of an observation range (interval) before its division.</param>
        /// <param name="histogramSubRangesCount">Number of subranges (subintervals), which are necessity
        /// an obsertvation range (observation interval) to be divided before a running observation.
        /// </param>
        /// <returns>A sequence of reference of class objects, implementing HistogramSubRange&lt;T&gt;, that is
        /// a distribution histogram (arrives graph, histogram).</returns>
        protected IEnumerable<HistogramSubRange<T>> GetHistogramDataFor(T minRangeValue, T maxRangeValue, int histogramSubRangesCount)
        {
            // This is an iterator, so nothing runs until the result is enumerated. Bad input
            // yields an empty sequence rather than throwing.
            if ((m_ObservationsCount >= 0) && (histogramSubRangesCount > 0) && (minRangeValue.CompareTo(maxRangeValue) <= 0))
            {
                HistogramSubRange<T>[] melSubRanges = new HistogramSubRange<T>[0];
                long TotalObservationsInRange = 0;
                // C# does not allow yield return inside a try that has a catch. So all counting
                // finishes here, and the subranges are yielded after the try.
                try
                {
                    melSubRanges = CreateHistogramSubRangesFor(minRangeValue, maxRangeValue, histogramSubRangesCount);
                    if (melSubRanges.Length.Equals(0))
                        yield break;

                    // Each observation is counted in at most one subrange, the first one that
                    // holds its "x"-value. Values outside [min; max] are counted nowhere and are
                    // left out of the total.
                    for (long I = 0; I < m_ObservationsCount; I++)
                        for (int J = 0; J < melSubRanges.Length; J++)
                        {
                            // Every subrange but the last is half-open [low; high). A value on a
                            // shared border goes to the upper neighbour. With [0; 10] split in 2,
                            // the value 5 counts in [5; 10].
                            if (J < (melSubRanges.Length - 1) && melSubRanges[J].LeftContains(m_Observations[I, 0]))
                            {
                                melSubRanges[J].IncreaseObservationsCount();
                                TotalObservationsInRange++;
                                break;
                            }
                            // The last subrange is closed [low; high], so a value equal to
                            // maxRangeValue is still counted.
                            if (J.Equals(melSubRanges.Length - 1) && melSubRanges[J].Contains(m_Observations[I, 0]))
                            {
                                melSubRanges[J].IncreaseObservationsCount();
                                TotalObservationsInRange++;
                                break;
                            }
                        }
                }
                catch
                {
                    // Any exception from building or testing subranges ends the sequence with
                    // nothing yielded, so partial counts are discarded.
                    yield break;
                }
                foreach (var aSubrange in melSubRanges)
                {
                    // The total is set before each subrange is handed out, so GetWeight works on
                    // every yielded item. Because the total is the sum of the per-subrange counts,
                    // the weights add up to 1 when it is positive.
                    aSubrange.ObservationsTotalCount = TotalObservationsInRange;
                    yield return aSubrange;
                }
            }
        }
        #region public abstract class HistogramSubRange<S> : Range<S> where S : IComparable<S>, IConvertible
        /// <summary>
        /// Internal class, providing the abilitioes of standard Range<T> class. It provides ability of counting
        /// (calculating) a quantity of experimantal data (observations) are accounted on in the range(interval), original for the class.
        /// Heritage of the class as a propriety Architecture practice (design) (pattern Template) allows the class to
        /// be expanded on a wide range of types (their types). The class can be expanded on user classes as so on.
        /// </summary>
        /// <typeparam name="S">Type of the phenomenon to be read from data and having class in underlying base,
        /// including arithmetical, aggregative phenomenons, allowed for castings. Phenomenon is read from array containing
        /// experimenatl data (values).
        /// </typeparam>
        public abstract class HistogramSubRange<S> : Range<S>
            where S : IComparable<S>, IConvertible
        {
            /// <summary>
            /// Quantity of the data range(interval) contain inside.
            /// </summary>
            private long m_ObservationsCount;
            /// <summary>
            /// Quantity of the data accounted on in the original observation. E.g. the value calulated by
            /// commonly known for an observation future (given) messages by a distribution histogram about input data.
            /// </summary>
            private long m_ObservationsTotalCount;

            /// <summary>
            /// Constructor created for a way of inheritance, being essential for the possibility of
            /// an expansion of a functionality of the class.
            /// </summary>
            /// <param name="lowestValue"></param>
            /// <param name="highestValue"></param>
            public HistogramSubRange(S lowestValue, S highestValue)
                : base(lowestValue, highestValue)
            {
                // A new subrange starts with both counters at zero.
                ClearSatistics();
            }

            public HistogramSubRange(S lowestValue, S highestValue, long observationsHistogramCount)
                : this(lowestValue, highestValue)
            {
                // A negative total is stored as 0.
                m_ObservationsTotalCount = observationsHistogramCount < 0 ? 0 : observationsHistogramCount;
            }

            /// <summary>
            /// Property allowing to read amount of experimental data accounted on
            /// in the range defined by the internal class.
            /// </summary>
            public long ObservationsCount
            {
                get { return m_ObservationsCount; }
            }

            /// <summary>
            /// Property allowing to count and represent amount of the experimental observation data, using here
            /// the data with "x" hypostasis, also defined as abscissa axis.
            /// </summary>
            public long ObservationsTotalCount
            {
                get { return m_ObservationsTotalCount; }
                // Negative totals are clamped to 0, which GetWeight reports as PositiveInfinity.
                set { m_ObservationsTotalCount = value < 0 ? 0 : value; }
            }

            /// <summary>
            /// Methos allows to clear accumulated statistical (observation) data. The method can
            /// be called when it's necessary to clear just accumulated data, e.g. while bulding distribution histogram or
            /// other statistical method, using the current class, by the client class.
            /// </summary>
            public void ClearSatistics()
            {
                m_ObservationsCount = 0;
                m_ObservationsTotalCount = 0;
            }

            /// <summary>
            /// Method allows to add into statistics a quantity of experimental data, provided it is contained (included) inside
            /// the range(interval) observation.
            /// </summary>
            public void IncreaseObservationsCount()
            {
                m_ObservationsCount++;
            }

            /// <summary>
            /// Method allows to count (caculate) weight of a history for all data and those, which
            /// are defined by the observation.
            /// </summary>
            /// <returns></returns>
            public double GetWeight()
            {
                try
                {
                    // A total of zero returns PositiveInfinity instead of dividing. For example, 3
                    // of 12 observations give 0.25.
                    return m_ObservationsTotalCount <= 0
                        ? double.PositiveInfinity
                        : Convert.ToDouble(m_ObservationsCount) / Convert.ToDouble(m_ObservationsTotalCount);
                }
                catch
                {
                    // Any conversion failure also reports PositiveInfinity.
                    return double.PositiveInfinity;
                }
            }
        } //................ end of HistogramSubRange<S>
        #endregion public abstract class HistogramSubRange<S> : Range<S> where S : IComparable<S>, IConvertible
    }
}
