/*
 * Gathers the data for one family: a descriptor, a time axis, unit descriptors and trends keyed by
 * uint id, and a positional list of track parameters. The keyed collections reject duplicate ids
 * on add and throw when an absent id is read, while the list is addressed by index. Clone yields a
 * deep copy that can be edited without touching the source.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Контейнер данных о семействе
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [Guid("B7B3B15E-C73D-4219-B082-F30CEE95E739")]
    sealed
        public class DtvFamilyDataImpl : IDtvFamilyData, ICloneable
    {

        #region IDtvFamilyData Members

        IDtvFamilyDescriptor IDtvFamilyData.FamilyDescriptor
        {
            get
            {
                return m_FamilyDescriptor;
            }
            set
            {
                m_FamilyDescriptor = value;
            }
        }

        /// <summary>
        /// The getter hands out the stored array itself, so element changes made by a caller alter
        /// this object; the setter keeps the caller's array the same way, and null is accepted.
        /// </summary>
        DateTime[] IDtvFamilyData.TimeArray
        {
            get
            {
                return m_TimeArray;
            }
            set
            {
                m_TimeArray = value;
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the id is already present, so a caller
        /// replacing a descriptor must remove it first or check ContainsUnitDescriptor.
        /// </summary>
        void IDtvFamilyData.AddUnitDescriptor(uint id, IDtvUnitDescriptor descriptor)
        {
            m_UnitDescriptors.Add(id, descriptor);
        }

        IDtvUnitDescriptor IDtvFamilyData.GetUnitDescriptor(uint id)
        {
            // The indexer throws KeyNotFoundException for an id that was never added or was
            // removed.
            return m_UnitDescriptors[id];
        }

        void IDtvFamilyData.RemoveUnitDescriptor(uint id)
        {
            m_UnitDescriptors.Remove(id);
        }

        void IDtvFamilyData.RemoveAllUnitDescriptors()
        {
            m_UnitDescriptors.Clear();
        }

        uint[] IDtvFamilyData.UnitDescriptorIds
        {
            get
            {
                // Returns a fresh snapshot array of the ids, so later adds or removes do not
                // change it; for an empty collection it has length 0.
                uint[] ids = new uint[m_UnitDescriptors.Count];
                m_UnitDescriptors.Keys.CopyTo(ids, 0);
                return ids;
            }
        }

        int IDtvFamilyData.UnitDescriptorsCount
        {
            get
            {
                return m_UnitDescriptors.Count;
            }
        }

        bool IDtvFamilyData.ContainsUnitDescriptor(uint id)
        {
            return m_UnitDescriptors.ContainsKey(id);
        }

        void IDtvFamilyData.AddTrend(uint id, IDtvTrend trend)
        {
            m_Trends.Add(id, trend);
        }

        IDtvTrend IDtvFamilyData.GetTrend(uint id)
        {
            return m_Trends[id];
        }

        void IDtvFamilyData.RemoveTrend(uint id)
        {
            m_Trends.Remove(id);
        }

        void IDtvFamilyData.RemoveAllTrends()
        {
            m_Trends.Clear();
        }

        uint[] IDtvFamilyData.TrendsIds
        {
            get
            {
                uint[] ids = new uint[m_Trends.Count];
                m_Trends.Keys.CopyTo(ids, 0);
                return ids;
            }
        }

        int IDtvFamilyData.TrendsCount
        {
            get
            {
                return m_Trends.Count;
            }
        }

        bool IDtvFamilyData.ContainsTrend(uint id)
        {
            return m_Trends.ContainsKey(id);
        }

        void IDtvFamilyData.AddTrackParameters(IDtvTrackParameters parameters)
        {
            m_TrackParameters.Add(parameters);
        }

        IDtvTrackParameters IDtvFamilyData.GetTrackParameters(int index)
        {
            // Index runs from 0 to TrackParametersCount - 1; anything else throws
            // ArgumentOutOfRangeException.
            return m_TrackParameters[index];
        }

        void IDtvFamilyData.RemoveTrackParameters(int index)
        {
            // RemoveAt shifts every later entry down by one, so removing index 1 of three entries
            // makes the former index 2 become index 1.
            m_TrackParameters.RemoveAt(index);
        }

        void IDtvFamilyData.RemoveAllTrackParameters()
        {
            m_TrackParameters.Clear();
        }

        int IDtvFamilyData.TrackParametersCount
        {
            get
            {
                return m_TrackParameters.Count;
            }
        }

        #endregion

        private IDtvFamilyDescriptor m_FamilyDescriptor;
        private DateTime[] m_TimeArray;
        Dictionary<uint, IDtvUnitDescriptor> m_UnitDescriptors = new Dictionary<uint, IDtvUnitDescriptor>();
        Dictionary<uint, IDtvTrend> m_Trends = new Dictionary<uint, IDtvTrend>();
        List<IDtvTrackParameters> m_TrackParameters = new List<IDtvTrackParameters>();

        #region ICloneable Members

        /// <summary>
        /// Descriptor and time array are null-checked so an unset one stays null in the clone; the
        /// three collections get element-wise copies.
        /// </summary>
        object ICloneable.Clone()
        {
            DtvFamilyDataImpl impl = new DtvFamilyDataImpl();
            if (m_FamilyDescriptor != null)
            {
                // Requires the descriptor to implement ICloneable, as DtvFamilyDescriptorImpl
                // does.
                impl.m_FamilyDescriptor = (m_FamilyDescriptor as ICloneable).Clone() as IDtvFamilyDescriptor;
            }
            if (m_TimeArray != null)
            {
                // Array.Clone copies the elements, and DateTime is a value type, so the clone's
                // time axis is fully independent.
                impl.m_TimeArray = (DateTime[])m_TimeArray.Clone();
            }
            if (m_UnitDescriptors != null)
            {
                impl.m_UnitDescriptors = MakeFullCopy(m_UnitDescriptors);
            }
            if (m_TrackParameters != null)
            {
                impl.m_TrackParameters = MakeFullCopy(m_TrackParameters);
            }
            if (m_Trends != null)
            {
                impl.m_Trends = MakeFullCopy(m_Trends);
            }
            return impl;
        }

        private static Dictionary<uint, T> MakeFullCopy<T>(Dictionary<uint, T> source) where T : class
        {
            Dictionary<uint, T> copy = new Dictionary<uint, T>(source.Count);
            foreach (KeyValuePair<uint, T> pair in source)
            {
                copy.Add(pair.Key, CloneItem(pair.Value));
            }
            return copy;
        }

        private static List<T> MakeFullCopy<T>(List<T> source) where T : class
        {
            List<T> copy = new List<T>(source.Count);
            foreach (T item in source)
            {
                copy.Add(CloneItem(item));
            }
            return copy;
        }

        /// <summary>
        /// Items that implement ICloneable are cloned and cast back to T, giving null if Clone
        /// returns another type; other items are shared by reference between source and copy.
        /// </summary>
        private static T CloneItem<T>(T item) where T : class
        {
            ICloneable cloneable = item as ICloneable;
            return cloneable != null ? cloneable.Clone() as T : item;
        }

        #endregion
    }
}
