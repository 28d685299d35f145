using System;

namespace MeasurementsAnalizers
{
    /// <summary>
    /// The class provides for an allowance for ranges (intervals) of expected limits. Those ranges can be shown on 
    /// a distribution histogram, that is created as a model by statistics (observation) methods (e.g. arrives graph, harmonic 
    /// distribution methods) on basis of statistical (observation) data. The class is a parent (prototype) that allows to adopt some 
    /// statistical (observation) methods with a view to an accounting in return of a set of expected (defined before for an 
    /// observation) ranges (intervals) and building a distribution histogram on basis of data supplied by 
    /// the statistical code (observation program). For instance, creating an arrives graph (histogram) 
    /// use the most probable ranges (intervals) for an accounting.
    /// </summary>
    /// <typeparam name="T">Universal type, allowing to use a standardized interface class (using wide range of 
    /// overworked interfaces). Because of this, it is needed to limit a type as inheritance from interfaces IComparable and IConvertible.
    /// </typeparam>
    public class Range<T> where T : IComparable<T>, IConvertible
    {
        /// <summary>
        /// The minimum border, that a range should not be more.
        /// </summary>
        public T LowestValue { get; protected set; }
        /// <summary>
        /// The maximum border, that a range should not be more.
        /// </summary>
        public T HighestValue { get; protected set; }

        /// <summary>
        /// The property allows to check and help to terminate a wrong adjustment.
        /// </summary>
        public bool HasErrors
        {
            // The constructor does not check the order of the borders, so a reversed range can
            // exist. For such a range every Contains variant returns false.
            get { return LowestValue.CompareTo(HighestValue) > 0; }
        }

        /// <summary>
        /// Constructor. Initializes a range, specified by left and right borders, on the closed interval [a; b].
        /// </summary>
        /// <param name="lowestValue"></param>
        /// <param name="highestValue"></param>
        public Range(T lowestValue, T highestValue)
        {
            LowestValue = lowestValue;
            HighestValue = highestValue;
        }

        /// <summary>
        /// It checks if a tested value belongs to a range specified
        /// by underlying concepts.
        /// </summary>
        /// <param name="testedValue"></param>
        /// <returns>TRUE, if the tested range is included in the range on the closed interval
        /// [lowestValue; highestValue].</returns>
        public bool Contains(T testedValue)
        {
            // This is the closed test [LowestValue; HighestValue]. It is the only variant that
            // still matches when both borders are equal.
            return (testedValue.CompareTo(LowestValue) >= 0) &&
                (testedValue.CompareTo(HighestValue) <= 0);
        }

        /// <summary>
        /// It checks if a tested value belongs to a half-closede range specified
        /// by underlying concepts.
        /// </summary>
        /// <param name="testedValue"></param>
        /// <returns>TRUE, if the tested range is included in the range on the allowed interval
        /// [lowestValue; highestValue).</returns>
        public bool LeftContains(T testedValue)
        {
            // This is the half-open test [LowestValue; HighestValue). A value equal to
            // HighestValue is rejected, and nothing matches when the borders are equal.
            return (testedValue.CompareTo(LowestValue) >= 0) && (testedValue.CompareTo(HighestValue) < 0);
        }

        /// <summary>
        /// It checks if a tested value belongs to a half-closede range 
        /// specified by underlying concepts.
        /// </summary>
        /// <param name="testedValue"></param>
        /// <returns>TRUE, if the tested range is included in the range on the allowed interval
        /// (lowestValue; highestValue].</returns>
        public bool RightContains(T testedValue)
        {
            // This is the half-open test (LowestValue; HighestValue]. A value equal to LowestValue
            // is rejected.
            return (testedValue.CompareTo(LowestValue) > 0) &&
                   (testedValue.CompareTo(HighestValue) <= 0);
        }

        /// <summary>
        /// It checks if a tested value belongs to an open range 
        /// specified by underlying concepts.
        /// </summary>
        /// <param name="testedValue"></param>
        /// <returns>True, if the range is included in the range on the open interval
        /// (lowestValue; highestValue).</returns>
        public bool ExcludeContains(T testedValue)
        {
            // This is the open test with both borders rejected. Nothing matches when the borders
            // are equal.
            return (testedValue.CompareTo(LowestValue) > 0) &&
                (testedValue.CompareTo(HighestValue) < 0);
        }
    }
}
