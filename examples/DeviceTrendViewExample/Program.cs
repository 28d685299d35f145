/*
 * Builds a single family in memory through its interfaces: a descriptor, one unit, one trend of
 * six hourly points and one set of track parameters. It then clones the family through ICloneable
 * and changes the descriptor, one data point and an alarm level on objects the original refers to.
 * Print lists both families the same way: descriptor, units by id, trends by id with each point
 * paired with the family's time at the same index, then track parameters by position. The trend's
 * data and the family's time array are built together so that they have the same length.
 */
using System;
using Zenledor.DeviceTrendView;

namespace DeviceTrendViewExample
{
    /// <summary>
    /// Fills a 018 family with one trend made from hourly values (NaN marks a missing reading),
    /// clones it, changes the original and prints both: the clone keeps the values it was made with.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            float[] values = { 2.1f, 2.4f, float.NaN, 4.8f, 7.3f, 3.2f };
            IDtvFamilyData family = new DtvFamilyDataImpl();

            IDtvFamilyDescriptor descriptor = new DtvFamilyDescriptorImpl();
            descriptor.OrganizationName = "North Gas"; descriptor.OrganizationId = 1;
            descriptor.PlantName = "Compressor station 2"; descriptor.PlantId = 2;
            descriptor.ShopName = "Shop 3"; descriptor.ShopId = 3;
            descriptor.ModelName = "GPA-16"; descriptor.ModelId = 16;
            descriptor.MachineName = "Unit 5"; descriptor.MachineId = 5;
            descriptor.FamilyName = "Bearing vibration"; descriptor.FamilyId = 7;
            family.FamilyDescriptor = descriptor;

            IDtvUnitDescriptor unit = new DtvUnitDescriptorImpl();
            unit.Name = "mm/s"; unit.Id = 1;
            unit.DataRangeLimits.DataRangeMin = 0; unit.DataRangeLimits.DataRangeMax = 10;
            // Both flags are combined, so the printout shows fixed minimum and fixed maximum
            // together.
            unit.DataRangeLimits.ActiveDataRangeLimits = DtvUnitDataRangeLimits.FixedMin | DtvUnitDataRangeLimits.FixedMax;
            // The unit is registered under its own Id 1, which the trend refers to through UnitId.
            family.AddUnitDescriptor(unit.Id, unit);

            IDtvTrend trend = new DtvTrendImpl();
            trend.ParameterDescriptor = new DtvParameterDescriptorImpl();
            trend.ParameterDescriptor.Name = "Bearing 1 vertical RMS";
            trend.ParameterDescriptor.ParameterId = 101;
            trend.ParameterDescriptor.UnitId = unit.Id;
            trend.ParameterDescriptor.Regions.WarningLevelHigh = 4.5f;
            trend.ParameterDescriptor.Regions.AlarmLevelHigh = 7.1f;
            trend.ParameterDescriptor.Regions.ActiveRegions = DtvParameterRegions.HighWarningLevel | DtvParameterRegions.HighAlarmLevel;
            DateTime[] times = new DateTime[values.Length];
            DtvTrendData[] data = new DtvTrendData[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                // Point i is taken i hours after the first reading.
                times[i] = new DateTime(2026, 12, 1, 8, 0, 0).AddHours(i);
                data[i].m_Data = values[i];
                // m_OK is false exactly when the value is NaN, so the third point (index 2) prints
                // as "not ok".
                data[i].m_OK = !float.IsNaN(values[i]);
            }
            trend.DataArray = data;
            family.TimeArray = times;
            // The trend is stored under its ParameterId, 101, which is the id Print gets back from
            // TrendsIds.
            family.AddTrend(trend.ParameterDescriptor.ParameterId, trend);

            IDtvTrackParameters track = new DtvTrackParametersImpl();
            // Only 101 has a trend in this family; 102 and 103 are referenced by id alone.
            track.AmplParameterId = 101; track.PhaseParameterId = 102; track.FreqParameterId = 103;
            track.DispersionRadius.Value = 0.5f; track.DispersionRadius.Active = true;
            family.AddTrackParameters(track);

            // Clone is reached through ICloneable, and the result is cast back to the family
            // interface.
            IDtvFamilyData clone = (IDtvFamilyData)((ICloneable)family).Clone();
            // Three changes after cloning, made through the descriptor, the local data array and
            // the trend, so the two printouts can be compared field by field.
            descriptor.MachineName = "Unit 5 (renamed)";
            data[0].m_Data = 9.9f;
            trend.ParameterDescriptor.Regions.AlarmLevelHigh = 8f;

            Print("Original, changed after cloning", family);
            Print("Clone", clone);
        }

        static void Print(string title, IDtvFamilyData family)
        {
            IDtvFamilyDescriptor d = family.FamilyDescriptor;
            Console.WriteLine("{0}:", title);
            Console.WriteLine("  {0} / {1} / {2} / {3} (model {4}, id {5}), family {6} \"{7}\"", d.OrganizationName,
                d.PlantName, d.ShopName, d.MachineName, d.ModelName, d.MachineId, d.FamilyId, d.FamilyName);
            foreach (uint id in family.UnitDescriptorIds)
            {
                IDtvUnitDescriptor unit = family.GetUnitDescriptor(id);
                Console.WriteLine("  unit {0} {1}: range {2}..{3} ({4})", id, unit.Name, unit.DataRangeLimits.DataRangeMin,
                    unit.DataRangeLimits.DataRangeMax, unit.DataRangeLimits.ActiveDataRangeLimits);
            }
            foreach (uint id in family.TrendsIds)
            {
                IDtvTrend trend = family.GetTrend(id);
                IDtvParameterRegions regions = trend.ParameterDescriptor.Regions;
                Console.WriteLine("  trend {0} \"{1}\", unit {2}: warning {3}, alarm {4} ({5})", id, trend.ParameterDescriptor.Name,
                    trend.ParameterDescriptor.UnitId, regions.WarningLevelHigh, regions.AlarmLevelHigh, regions.ActiveRegions);
                // The same index reads the trend's data and the family's TimeArray, so TimeArray
                // must be at least as long as every trend's DataArray.
                for (int i = 0; i < trend.DataArray.Length; i++)
                    Console.WriteLine("    {0:yyyy-MM-dd HH:mm}  {1,5}  {2}", family.TimeArray[i], trend.DataArray[i].m_Data,
                        trend.DataArray[i].m_OK ? "ok" : "not ok");
            }
            // Track parameters have no ids and are read by position, 0 to TrackParametersCount -
            // 1.
            for (int i = 0; i < family.TrackParametersCount; i++)
            {
                IDtvTrackParameters track = family.GetTrackParameters(i);
                Console.WriteLine("  track: amplitude {0}, phase {1}, frequency {2}, dispersion radius {3} (active {4})",
                    track.AmplParameterId, track.PhaseParameterId, track.FreqParameterId, track.DispersionRadius.Value,
                    track.DispersionRadius.Active);
            }
        }
    }
}
