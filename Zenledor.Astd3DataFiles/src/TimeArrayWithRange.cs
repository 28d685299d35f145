/*
 * Finds, by binary search, the index range of a time window within timestamps expected sorted
 * ascending, which come with a parallel list of validity flags. The constructor chooses the search
 * routine for the collection kind. BeginIndex and EndIndex stay -1 until CalculateIndexes is
 * called.
 */
namespace Zenledor.Astd3DataFiles
{
    using System.Collections.Generic;

    public class TimeArrayWithRange
    {
        public TimeArrayWithRange(
            IList<long> times,
            IList<sbyte> validities,
            ArrayType type)
        {
            m_TimeValues = times;
            m_TimeValidities = validities;
            m_BeginIndex = -1;
            m_EndIndex = -1;

            switch(type)
            {
            // Array requires times to actually be a long[] and List requires a List<long>, since
            // the search methods cast to them and throw InvalidCastException otherwise.
            case ArrayType.Array:
                m_BSDelegate = ArrayBinarySearch;
                break;
            case ArrayType.List:
                m_BSDelegate = ListBinarySearch;
                break;
            }
        }

        public void CalculateIndexes(long trendMinTime, long trendMaxTime)
        {
            // BinarySearch returns the complement of the insertion point when there is no exact
            // match, so ~ gives the first index at or after trendMinTime; for times {10,20,30} and
            // min 15, ~1 becomes 1.
            m_BeginIndex = m_BSDelegate(0, m_TimeValues.Count, trendMinTime, null);
            if (m_BeginIndex < 0)
            {
                m_BeginIndex = ~m_BeginIndex;
            }
            // Searching only from BeginIndex keeps EndIndex at or above it; with max 25 it becomes
            // 2, and an exact match points at an equal element.
            m_EndIndex = m_BSDelegate(m_BeginIndex, m_TimeValues.Count - m_BeginIndex, trendMaxTime, null);
            if (m_EndIndex < 0)
            {
                m_EndIndex = ~m_EndIndex;
            }
        }

        public IList<long> TimeValues
        {
            get
            {
                return m_TimeValues;
            }
        }

        public IList<sbyte> TimeValidities
        {
            get
            {
                return m_TimeValidities;
            }
        }

        public int BeginIndex
        {
            get
            {
                return m_BeginIndex;
            }
        }

        public int EndIndex
        {
            get
            {
                return m_EndIndex;
            }
        }

        public enum ArrayType
        { 
            Array, 
            List 
        };

        private delegate int BinarySearchDelegate(
            int index, 
            int count, 
            long item, 
            IComparer<long> comparer);

        /// <summary>
        /// A null comparer means the default long ordering.
        /// </summary>
        private int ArrayBinarySearch(
            int index, 
            int count, 
            long item, 
            IComparer<long> comparer)
        {
            return System.Array.BinarySearch((long[])m_TimeValues, index, count, item, comparer);
        }

        private int ListBinarySearch(
            int index, 
            int count, 
            long item, 
            IComparer<long> comparer)
        {
            return ((List<long>)m_TimeValues).BinarySearch(index, count, item, comparer);
        }

        private IList<long> m_TimeValues;
        private IList<sbyte> m_TimeValidities;
        private int m_BeginIndex;
        private int m_EndIndex;
        private BinarySearchDelegate m_BSDelegate;
    }
}
