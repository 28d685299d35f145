// Stand-in for the connectors to the data-access, configuration and log services that 014's I/O
// blocks use. In-process; every answer is computed from the server data folder (env var
// ZENLEDOR_SERVER_DATA, read when a connector connects; it connects while the folder exists) that
// the SCADA server stand-in (stubs/VD_SCADA_Facade_3_1) serves too:
//   Config.xml              read at each call: shop[@id]/machine[@num][@model], model[@id] with its
//                           parameter[@tag][@min][@max] elements (those outside <discrete> are the
//                           float parameters)
//   Current/<shop>_<machine>.xml   current values of a machine, one element a tag:
//                           <current><value tag="R1" value="5.4" validity="ValidityDataTypeGood"/></current>;
//                           the data-access writes update it, and its last write time is the
//                           common time (CT) of the values
namespace Zenledor.Sdko2FacadeAdapter
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Zenledor.DomainObjects;
    using Zenledor.TagConversionUtilsLib;

    /// <summary>Connection to the log service; the blocks only pass it on.</summary>
    public class LogSrvConnector
    {
    }

    /// <summary>Base of the service connectors: connected while the server data folder exists.</summary>
    public abstract class ServiceConnector : IDisposable
    {
        protected ServiceConnector(LogSrvConnector logSrvConnector)
        {
        }

        /// <summary>The server data folder that Init connected to.</summary>
        protected string ServerDataFolder { get; private set; }

        /// <summary>Throws when the server data folder does not exist.</summary>
        public void Init()
        {
            ServerDataFolder = Environment.GetEnvironmentVariable("ZENLEDOR_SERVER_DATA") ?? string.Empty;
            if (!Directory.Exists(ServerDataFolder))
            {
                throw new DirectoryNotFoundException("Server data folder not found (ZENLEDOR_SERVER_DATA): " + ServerDataFolder);
            }
        }

        public void Dispose()
        {
        }

        /// <summary>The machine's float parameters by tag; throws for an unknown shop or machine.</summary>
        internal Dictionary<long, XElement> Parameters(uint shopID, uint machineID)
        {
            XElement config = XElement.Load(Path.Combine(ServerDataFolder, "Config.xml"));
            XElement machine = config.Elements("shop").Where(s => (uint)s.Attribute("id") == shopID)
                .Elements("machine").FirstOrDefault(m => (uint)m.Attribute("num") == machineID);
            if (machine == null)
            {
                throw new ArgumentException(string.Format("Агрегат {0} цеха {1} не найден", machineID, shopID));
            }
            return config.Elements("model").First(m => (string)m.Attribute("id") == (string)machine.Attribute("model"))
                .Descendants("parameter").Where(p => p.Parent.Name != "discrete").GroupBy(p => new Tag1((string)p.Attribute("tag")).TagID)
                .ToDictionary(g => g.Key, g => g.First());
        }

        /// <summary>The word scaling of each tag, in the order of the tags.</summary>
        internal UInt16ToSingleConverter[] Converters(uint shopID, uint machineID, IEnumerable<long> tags)
        {
            Dictionary<long, XElement> parameters = Parameters(shopID, machineID);
            return tags.Select(tag =>
            {
                XElement parameter;
                if (!parameters.TryGetValue(tag, out parameter))
                {
                    throw new ArgumentException(string.Format("Параметр {0} агрегата {1} цеха {2} не найден",
                        new Tag1(tag).TagTextID, machineID, shopID));
                }
                return new UInt16ToSingleConverter
                {
                    MinWord = ushort.MinValue, MaxWord = ushort.MaxValue,
                    MinSingle = (float?)parameter.Attribute("min") ?? 0, MaxSingle = (float?)parameter.Attribute("max") ?? 0
                };
            }).ToArray();
        }
    }

    /// <summary>System configuration service.</summary>
    public class Sdko2ConfigConnector : ServiceConnector
    {
        public Sdko2ConfigConnector(LogSrvConnector logSrvConnector) : base(logSrvConnector)
        {
        }

        public bool IsServerInWorkState()
        {
            return Directory.Exists(ServerDataFolder);
        }

        public UInt16ToSingleConverter[] GetParamConverters(uint shopID, uint machineID, List<long> tags)
        {
            return Converters(shopID, machineID, tags);
        }
    }

    /// <summary>Data-access service: express-diagnostics requests and writes of current values.</summary>
    public class LpbSrvConnector : ServiceConnector
    {
        private static readonly object s_FileLock = new object();

        public LpbSrvConnector(LogSrvConnector logSrvConnector) : base(logSrvConnector)
        {
        }

        public Request RegisterEDRequest(uint shopID, uint machineID, List<Tag1> tags)
        {
            Parameters(shopID, machineID);
            return new Request(CurrentFile(shopID, machineID), shopID, machineID, tags.Select(t => t.TagID).ToList());
        }

        /// <summary>Regime parameters come as words and are stored as the floats they scale to.</summary>
        public void WriteData(uint shopID, uint machineID, uint timeoutMs, List<ExternalParameter> parameters)
        {
            UInt16ToSingleConverter[] converters = Converters(shopID, machineID, parameters.Select(p => p.TagID));
            Store(shopID, machineID, parameters, i => converters[i].Convert(parameters[i].Value));
        }

        /// <summary>Diagnosis and recommendation bits are stored as they come.</summary>
        public void WriteRecomDiag(uint shopID, uint machineID, uint timeoutMs, List<ExternalParameter> parameters)
        {
            Parameters(shopID, machineID);
            Store(shopID, machineID, parameters, i => parameters[i].Value);
        }

        private void Store(uint shopID, uint machineID, List<ExternalParameter> parameters, Func<int, float> value)
        {
            lock (s_FileLock)
            {
                string file = CurrentFile(shopID, machineID);
                XElement current = File.Exists(file) ? XElement.Load(file) : new XElement("current");
                for (int i = 0; i < parameters.Count; i++)
                {
                    string tag = new Tag1(parameters[i].TagID).TagTextID;
                    current.Elements("value").Where(v => (string)v.Attribute("tag") == tag).Remove();
                    current.Add(new XElement("value", new XAttribute("tag", tag),
                        new XAttribute("value", value(i).ToString("R", CultureInfo.InvariantCulture)),
                        new XAttribute("validity", parameters[i].Validity)));
                }
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                current.Save(file);
            }
        }

        private string CurrentFile(uint shopID, uint machineID)
        {
            return Path.Combine(ServerDataFolder, "Current", string.Format("{0}_{1}.xml", shopID, machineID));
        }

        /// <summary>A registered request for the current values of a machine's tags.</summary>
        public class Request
        {
            private readonly string m_File;
            private readonly uint m_ShopID;
            private readonly uint m_MachineID;
            private readonly List<long> m_Tags;
            private EDConfig m_EDConfig;

            internal Request(string file, uint shopID, uint machineID, List<long> tags)
            {
                m_File = file;
                m_ShopID = shopID;
                m_MachineID = machineID;
                m_Tags = tags;
            }

            /// <summary>
            /// Every requested tag has a validity, the machine's parameters among them a float value,
            /// and the common time (CT) is the one file time.
            /// </summary>
            public EDConfig GetEDConfig(Sdko2ConfigConnector cfgConnector)
            {
                Dictionary<long, XElement> parameters = cfgConnector.Parameters(m_ShopID, m_MachineID);
                var config = new EDConfig();
                config.FileTimeTags.Add(TagConverter.MakeCommonIntTag(CommonTagIDs.Time), 0);
                foreach (long tag in m_Tags.Distinct())
                {
                    config.ValidityTags.Add(tag, config.ValidityTags.Count);
                    if (parameters.ContainsKey(tag))
                    {
                        config.FloatTags.Add(tag, config.FloatTags.Count);
                    }
                }
                m_EDConfig = config;
                return config;
            }

            /// <summary>Current values; a tag that has none reads as 0 with validity Nodata.</summary>
            public EDData GetEDData()
            {
                if (m_EDConfig == null)
                {
                    throw new InvalidOperationException("GetEDConfig was not called for this request");
                }
                string file = m_File;
                XElement current;
                DateTime time;
                lock (s_FileLock)
                {
                    current = File.Exists(file) ? XElement.Load(file) : new XElement("current");
                    time = File.Exists(file) ? File.GetLastWriteTimeUtc(file) : DateTime.UtcNow;
                }
                Dictionary<string, XElement> values = current.Elements("value")
                    .GroupBy(v => (string)v.Attribute("tag")).ToDictionary(g => g.Key, g => g.Last());
                var data = new EDData
                {
                    FileTimeValues = new[] { time.ToFileTimeUtc() },
                    FloatValues = new double[m_EDConfig.FloatTags.Count],
                    Validities = new ValidityDataTypes[m_EDConfig.ValidityTags.Count]
                };
                foreach (KeyValuePair<long, int> tag in m_EDConfig.ValidityTags)
                {
                    XElement value;
                    bool found = values.TryGetValue(new Tag1(tag.Key).TagTextID, out value);
                    data.Validities[tag.Value] = found
                        ? (ValidityDataTypes)Enum.Parse(typeof(ValidityDataTypes), (string)value.Attribute("validity"))
                        : ValidityDataTypes.ValidityDataTypeNodata;
                    int floatIndex;
                    if (found && m_EDConfig.FloatTags.TryGetValue(tag.Key, out floatIndex))
                    {
                        data.FloatValues[floatIndex] = double.Parse((string)value.Attribute("value"), CultureInfo.InvariantCulture);
                    }
                }
                return data;
            }
        }

        public class ExternalParameter
        {
            public ExternalParameter(long tagID, ushort value, ValidityDataTypes validity)
            {
                TagID = tagID;
                Value = value;
                Validity = validity;
            }

            public long TagID { get; private set; }
            public ushort Value { get; private set; }
            public ValidityDataTypes Validity { get; private set; }
        }
    }

    /// <summary>Express-diagnostics configuration: tag to value index.</summary>
    public class EDConfig
    {
        public Dictionary<long, int> FileTimeTags = new Dictionary<long, int>();
        public Dictionary<long, int> FloatTags = new Dictionary<long, int>();
        public Dictionary<long, int> ValidityTags = new Dictionary<long, int>();
    }

    /// <summary>Express-diagnostics values.</summary>
    public class EDData
    {
        public long[] FileTimeValues;
        public double[] FloatValues;
        public ValidityDataTypes[] Validities;
    }

    /// <summary>Linear scaling between a word range and a float range.</summary>
    public class UInt16ToSingleConverter
    {
        public ushort MinWord;
        public ushort MaxWord;
        public float MinSingle;
        public float MaxSingle;

        public float Convert(ushort word)
        {
            return MinSingle + (word - MinWord) * (MaxSingle - MinSingle) / (MaxWord - MinWord);
        }

        public ushort InverseConvert(float value)
        {
            return (ushort)Math.Round(MinWord + (value - MinSingle) * (MaxWord - MinWord) / (MaxSingle - MinSingle));
        }
    }
}
