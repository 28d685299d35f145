// Stand-in for the VD-SCADA server (see README, "Stand-ins"): machine inspections. An inspection is
// made at the server's current time from the data folder: the machine with its vibro points and
// channels, tacho and regime points and their parameters from Config.xml, with the current values
// of the parameters (VDScadaFacade.Lpb.cs; none where a parameter has none) and the wave of each
// channel whose first parameter has one (VDScadaFacade.Waves.cs). It is written as a VD-Expert
// inspection file by 001's Astd3VDInspectionFile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Astd3DataFileLib;
using Zenledor.Astd3DataFiles;
using Zenledor.DomainObjects;

namespace Zenledor.VD_SCADA_Facade_3_1
{
    public abstract partial class VDScadaFacade
    {
        /// <summary>Makes an inspection of the machine and hands over its server time and the file's contents.</summary>
        public void RequestMachineInspection(uint shopID, uint machineID, IAsyncOpEvents<KeyValuePair<DateTime, byte[]>> events)
        {
            RunAsync(events, () => {
                DateTime time = GetAstdServerLocalTime();
                string file = Path.GetTempFileName();
                try
                {
                    WriteInspection(shopID, machineID, time, file);
                    events.Data(new KeyValuePair<DateTime, byte[]>(time, File.ReadAllBytes(file)));
                }
                finally
                {
                    File.Delete(file);
                }
            });
        }

        /// <summary>
        /// Makes an inspection of the machine and saves it among the server's inspection files
        /// (Files/Inspection/); hands over its server time and file name.
        /// </summary>
        public void CreateMachineInspection(uint shopID, uint machineID, IAsyncOpEvents<KeyValuePair<DateTime, string>> events)
        {
            RunAsync(events, () => {
                DateTime time = GetAstdServerLocalTime();
                string name = string.Format("insp_{0}_{1}_{2:yyyyMMdd_HHmmss}.dat", shopID, machineID, time);
                WriteInspection(shopID, machineID, time, Path.Combine(FileFolder(ServerDataFileTypes.Inspection), name));
                events.Data(new KeyValuePair<DateTime, string>(time, name));
            });
        }

        private void WriteInspection(uint shopID, uint machineID, DateTime time, string path)
        {
            XElement model = ModelOf(shopID, machineID);
            TrendSamples current = Current(shopID, machineID);
            Dictionary<long, float> values = Enumerable.Range(0, current.Tags.Count).ToDictionary(i => current.Tags[i].TagID, i => current.Values[0][i]);

            VDEInspection inspection = new VDEInspection { Time = time };
            inspection.Machine.Name = A(Machine(shopID, machineID), "description");
            inspection.Machine.Comments = A(model, "description");
            inspection.Machine.Number = (int)machineID;
            foreach (string kind in new[] { "vibro", "tacho", "regime" })
                foreach (XElement p in model.Descendants(kind))
                {
                    MachinePoint point = new MachinePoint { Name = A(p, "description"), Comments = kind, Number = (int)U(p, "num") };
                    // Tacho and regime points have no channels: their parameters lie in the point.
                    foreach (XElement c in kind == "vibro" ? p.Elements("channel") : new[] { p })
                    {
                        ChannelProperties channel = kind == "vibro" ? new ChannelProperties { Name = A(c, "description"), Direction = Direction(c) } : null;
                        foreach (Sdko2ParameterDO parameter in c.Elements("parameter").Select(ParameterDO))
                        {
                            float value;
                            inspection.Measurements.Add(new VDEInspectionMeasurement {
                                Point = point, Channel = channel,
                                Parameter = new SignalProperties {
                                    Name = parameter.Tag.TagTextID, Comments = parameter.Description, SignalType = parameter.SignalType,
                                    UnitType = parameter.UnitType, ParameterValueType = parameter.ValueType },
                                Values = values.TryGetValue(parameter.Tag.TagID, out value) ? new[] { value } : new float[0] });
                        }
                        if (channel == null || !values.ContainsKey(Tag(c.Element("parameter"), "tag").TagID))
                            continue;
                        Orbit orbit = Waves(current, shopID, machineID, U(p, "num"), new[] { c });
                        float[] samples = orbit.Waves[channel.Direction].ToArray();
                        inspection.Measurements.Add(new VDEInspectionMeasurement {
                            Point = point, Channel = channel, Values = samples,
                            Parameter = new WaveProperties {
                                Name = "Wave", Comments = A(c, "description"), SignalType = SignalTypes.SignalTypeWave,
                                UnitType = En(c, "unit", UnitTypes.UnitType_Undefined), HighFrequency = orbit.SampleFrequency / 2.56f,
                                Samples = samples.Length } });
                    }
                }

            Astd3VDInspectionFile file = new Astd3VDInspectionFile();
            file.Open(path, E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_RC);
            try
            {
                file.SystemID = new ASTD3_SYSTEM_ID {
                    OrganizationCode = (int)U(Config.Element("company"), "id"), PlantCode = (int)U(Config.Element("plant"), "id"),
                    WorkShopCode = (int)shopID };
                file.WriteInspections(new[] { inspection });
            }
            finally
            {
                file.Close();
            }
        }
    }
}
