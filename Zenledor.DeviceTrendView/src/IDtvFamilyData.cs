/*
 * Defines the contract for one family's data: a descriptor, a time axis, unit descriptors and
 * trends keyed by uint id, and track parameters addressed by position.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Контейнер данных о семействе
    /// </summary>
    [Guid("1E4EE123-2664-4e81-97A0-2F58A1A57B3D")]
    [ComVisible(true)]
    public interface IDtvFamilyData
    {
        IDtvFamilyDescriptor FamilyDescriptor { get; set; }

        DateTime[] TimeArray { get; set; }

        /// <summary>
        /// DtvFamilyDataImpl throws on a duplicate id in Add and on an absent id in Get, so the
        /// Contains methods let callers check first.
        /// </summary>
        void AddUnitDescriptor(uint id, IDtvUnitDescriptor descriptor);
        IDtvUnitDescriptor GetUnitDescriptor(uint id);
        void RemoveUnitDescriptor(uint id);
        void RemoveAllUnitDescriptors();
        uint[] UnitDescriptorIds { get; }
        int UnitDescriptorsCount { get; }
        bool ContainsUnitDescriptor(uint id);

        void AddTrend(uint id, IDtvTrend trend);
        IDtvTrend GetTrend(uint id);
        void RemoveTrend(uint id);
        void RemoveAllTrends();
        uint[] TrendsIds { get; }
        int TrendsCount { get; }
        bool ContainsTrend(uint id);

        /// <summary>
        /// Indexes go from 0 to TrackParametersCount - 1.
        /// </summary>
        void AddTrackParameters(IDtvTrackParameters parameters);
        IDtvTrackParameters GetTrackParameters(int index);
        void RemoveTrackParameters(int index);
        void RemoveAllTrackParameters();
        int TrackParametersCount { get; }
    }
}
