// Example of the trend-file library (001/013): writes a small ASTD v3 trend file with
// Astd3TndFile3 and an LZ4-compressed copy of it with TrendFile3Compressor.
using System;
using System.IO;
using System.Linq;
using Astd3DataFileLib;
using Zenledor.Astd3DataFiles;
using Zenledor.DomainObjects;

namespace Astd3DataFilesExample
{
    class Program
    {
        /// <summary>
        /// Each trend gets this many values, and every array passed to SetValues, SetValidities and
        /// SetStates below is built with the same length.
        /// </summary>
        const int ValuesCount = 10;
        /// <summary>
        /// Every trend starts at this local time, and with the one-second step set in CreateTrend
        /// its ten values cover ten seconds.
        /// </summary>
        static readonly DateTime BeginTime = new DateTime(2024, 5, 20, 10, 0, 0, DateTimeKind.Local);

        static int Main(string[] args)
        {
            // Both output files go into the folder given as the first argument, or into the
            // current folder when none is given.
            string dir = args.Length > 0 ? args[0] : ".";
            string trendFileName = Path.Combine(dir, "trend.tnd");
            string compressedFileName = Path.Combine(dir, "trend_lz4.tnd");

            Astd3TndFile3 file = new Astd3TndFile3(Astd3DataFileTypes.Astd3DataFileTypeTrend64);
            // The file is opened in create mode before any header field or trend is set on it.
            file.Open(trendFileName, E_ASTD3_FILE_OPEN_MODE.omCreate);
            file.SystemID = new ASTD3_SYSTEM_ID { OrganizationCode = 1, PlantCode = 12, DivisionCode = 3, WorkShopCode = 5 };
            file.SliceID = Guid.NewGuid();
            file.MachineID = 7;
            file.MachineUniqueID = Guid.NewGuid();
            file.MachineName = "ГПА-7";
            file.HasRunningState = true;
            file.MachineState = MachineStateTypes.MachineStateTypeFair;

            // Vibration velocity of point 1, horizontal: float values with alarm levels.
            ITrendDescriptor3 desc;
            ITrendData3 data = CreateTrend(file, "V1H2", "СКЗ виброскорости, опора 1, гор.", DataTypes.DataTypeFloat,
                BandTypes.BandTypeUndefined, UnitTypes.UnitType_mm_s, 2.5, 4.75, out desc);
            desc.Region.HaveHighWarningLevel = true;
            desc.Region.HighWarningLevel = 4.5f;
            desc.Region.HaveHighAlarmLevel = true;
            desc.Region.HighAlarmLevel = 7.1f;
            // The values are 2.5 + 0.25·i for i = 0..9, so they run from 2.5 to 4.75, matching the
            // min and max passed above. The last two (4.5 and 4.75) reach the warning level, and
            // none reaches the alarm level of 7.1.
            data.SetValues(Enumerable.Range(0, ValuesCount).Select(i => 2.5f + 0.25f * i).ToArray());

            // Point 1, vertical, in the 10..1000 Hz band: 16-bit values, two of them marked doubtful.
            data = CreateTrend(file, "V1V2", "Полоса 10-1000 Гц, опора 1, верт.", DataTypes.DataTypeInteger16,
                BandTypes.BandTypeAbsolute, UnitTypes.UnitType_mkm, 100, 127, out desc);
            ((IBandDescriptor3)desc).BProperties.LowBandRange = 10;
            ((IBandDescriptor3)desc).BProperties.HighBandRange = 1000;
            // The values are 100 + 3·i, giving 100..127, the same range as the min and max passed
            // to CreateTrend.
            data.SetValues(Enumerable.Range(0, ValuesCount).Select(i => (short)(100 + 3 * i)).ToArray());
            sbyte[] validities = new sbyte[ValuesCount];
            // Only indices 4 and 5 are marked doubtful; the other entries keep the array's default
            // of 0.
            validities[4] = validities[5] = (sbyte)ValidityDataTypes.ValidityDataTypeDoubtful;
            data.SetValidities(validities);

            // Rotor speed of tacho point 2: 32-bit values with the state of each value.
            data = CreateTrend(file, "T2", "Обороты ротора", DataTypes.DataTypeInteger,
                BandTypes.BandTypeUndefined, UnitTypes.UnitType_rpm, 3000, 3090, out desc);
            // The values are 3000 + 10·i, giving 3000..3090 to match the min and max.
            data.SetValues(Enumerable.Range(0, ValuesCount).Select(i => 3000 + 10 * i).ToArray());
            // The states of i = 0..7 are passive and those of i = 8 and 9 are high warning.
            data.SetStates(Enumerable.Range(0, ValuesCount).Select(i => (sbyte)(i < 8 ? EventStatusTypes.EventStatusTypePassive : EventStatusTypes.EventStatusTypeHighWarning)).ToArray());

            IFamily3 family = file.CreateFamily();
            family.FamilyProperties.Name = "Опора 1";
            family.FamilyProperties.OrderNumer = 1;
            family.FamilyProperties.Identifier = Guid.NewGuid();
            // The two member tag IDs repeat the tags given to the first two trends, so the rotor
            // speed trend T2 is left out of this family.
            family.CreateFamilyMembers(2);
            family.FamilyMembers[0].TagTextID = "V1H2";
            family.FamilyMembers[1].TagTextID = "V1V2";

            // The file is closed first, so that the size printed next and the compressor both read
            // the finished file from disk.
            file.Close();
            Console.WriteLine("Trend file written: {0} ({1} bytes)", trendFileName, new FileInfo(trendFileName).Length);

            // The compressor reads the written file by name and writes the compressed copy to the
            // second name.
            new TrendFile3Compressor().Compress(trendFileName, compressedFileName);
            Console.WriteLine("LZ4-compressed copy: {0} ({1} bytes)", compressedFileName, new FileInfo(compressedFileName).Length);
            return 0;
        }

        /// <summary>
        /// Creates a parameter trend of ValuesCount values and fills in its tag, begin time, value
        /// range, step, name, unit and RMS value type. The descriptor comes back through the out
        /// parameter, so the caller can add alarm levels or band limits.
        /// </summary>
        static ITrendData3 CreateTrend(ITndFile3 file, string tag, string name, DataTypes dataType, BandTypes bandType,
            UnitTypes unit, double min, double max, out ITrendDescriptor3 desc)
        {
            IParamTag3 paramTag;
            ITrendData3 data;
            file.CreateTrend(ValuesCount, bandType, TrendTypes.TrendTypeParameter, dataType, out paramTag, out desc, out data);
            paramTag.Tag64.TagTextID = tag;
            paramTag.BeginTime = BeginTime;
            paramTag.MinValue = min;
            paramTag.MaxValue = max;
            // TimeStep is given in ticks: one second is 10,000,000 ticks.
            desc.TimeStep = TimeSpan.FromSeconds(1).Ticks;
            desc.PProperties.Name = name;
            desc.PProperties.UnitType = unit;
            desc.PProperties.ParameterValueType = ValueTypes.ValueTypeRms;
            return data;
        }
    }
}
