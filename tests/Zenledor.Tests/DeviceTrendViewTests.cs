/*
 * Checks that cloning a family of device trend data through ICloneable gives a deep copy. The test
 * fills a family with a descriptor, a time array, two unit descriptors (one of them null), a trend
 * with a data array and a set of track parameters. It clones the family, then changes each
 * original part and removes the trends, and expects the clone to keep the first values.
 */
using System;
using Xunit;
using Zenledor.DeviceTrendView;

namespace Zenledor.Tests
{
    public class DeviceTrendViewTests
    {
        [Fact]
        public void CloneOfFamilyIsIndependentOfTheOriginal()
        {
            IDtvFamilyData family = new DtvFamilyDataImpl();
            family.FamilyDescriptor = new DtvFamilyDescriptorImpl();
            family.FamilyDescriptor.MachineName = "Unit 5";
            family.TimeArray = new[] { new DateTime(2026, 12, 1) };
            IDtvUnitDescriptor unit = new DtvUnitDescriptorImpl();
            unit.DataRangeLimits.DataRangeMax = 10;
            family.AddUnitDescriptor(1, unit);
            // A null unit descriptor is stored as well, and the clone must still give back null
            // for key 2, so null entries have to survive cloning.
            family.AddUnitDescriptor(2, null);
            IDtvTrend trend = new DtvTrendImpl();
            trend.ParameterDescriptor = new DtvParameterDescriptorImpl();
            trend.ParameterDescriptor.Regions.AlarmLevelHigh = 7.1f;
            trend.DataArray = new[] { new DtvTrendData { m_Data = 2.5f, m_OK = true } };
            family.AddTrend(101, trend);
            IDtvTrackParameters track = new DtvTrackParametersImpl();
            track.DispersionRadius.Value = 0.5f;
            family.AddTrackParameters(track);

            IDtvFamilyData clone = (IDtvFamilyData)((ICloneable)family).Clone();
            family.FamilyDescriptor.MachineName = "changed";
            family.TimeArray[0] = DateTime.MinValue;
            unit.DataRangeLimits.DataRangeMax = 20;
            trend.ParameterDescriptor.Regions.AlarmLevelHigh = 8;
            // Writing through the array element changes the original's data, so the clone's value
            // stays 2.5 only if its data array is a separate copy.
            trend.DataArray[0].m_Data = 9.9f;
            track.DispersionRadius.Value = 1;
            // Emptying the original's trends must leave the clone's trend 101 in place, so the
            // clone cannot share the trend collection.
            family.RemoveAllTrends();

            Assert.Equal("Unit 5", clone.FamilyDescriptor.MachineName);
            Assert.Equal(new DateTime(2026, 12, 1), clone.TimeArray[0]);
            Assert.Equal(10f, clone.GetUnitDescriptor(1).DataRangeLimits.DataRangeMax);
            Assert.Null(clone.GetUnitDescriptor(2));
            Assert.Equal(7.1f, clone.GetTrend(101).ParameterDescriptor.Regions.AlarmLevelHigh);
            Assert.Equal(2.5f, clone.GetTrend(101).DataArray[0].m_Data);
            Assert.True(clone.GetTrend(101).DataArray[0].m_OK);
            Assert.Equal(0.5f, clone.GetTrackParameters(0).DispersionRadius.Value);
        }
    }
}
