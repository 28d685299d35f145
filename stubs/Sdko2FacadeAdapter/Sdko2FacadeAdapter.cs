// Stand-in for the connectors to the data-access, configuration and log services that 014's I/O
// blocks use. In-process: each connector hands on to its own connection to the SCADA server stand-in
// on this machine (stubs/VD_SCADA_Facade_3_1) for a machine's float parameters (outside its discrete
// ones) with their min and max, express-diagnostics reads of the current values and writes of them.
namespace Zenledor.Sdko2FacadeAdapter
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Zenledor.DomainObjects;
    using Zenledor.TagConversionUtilsLib;
    using Zenledor.VD_SCADA_Facade_3_1;

    /// <summary>Connection to the log service; the blocks only pass it on.</summary>
    public class LogSrvConnector
    {
    }

    /// <summary>Base of the service connectors: connected while the server stand-in accepts a connection.</summary>
    public abstract class ServiceConnector : IDisposable
    {
        protected ServiceConnector(LogSrvConnector logSrvConnector)
        {
        }

        /// <summary>The server that Init connected to.</summary>
        protected SCADAController Server { get; private set; }

        /// <summary>Throws when the server refuses the connection (its data folder does not exist).</summary>
        public void Init()
        {
            var server = new SCADAController(CultureInfo.InvariantCulture);
            Exception error = server.Connect("localhost", 0);
            if (error != null)
            {
                throw error;
            }
            Server = server;
        }

        public void Dispose()
        {
            if (Server != null)
            {
                Server.Dispose();
            }
        }

        /// <summary>The machine's float parameters among the tags, by tag; throws for an unknown shop or machine.</summary>
        internal Dictionary<long, Sdko2ParameterDO> Parameters(uint shopID, uint machineID, IEnumerable<long> tags)
        {
            var discrete = new HashSet<long>(Server.GetMachineDiscreteTags(shopID, machineID).Select(t => t.TagID));
            return Server.GetParameters(shopID, machineID, tags.Distinct().Select(t => new Tag1(t)).ToArray())
                .Where(p => !discrete.Contains(p.Tag.TagID)).ToDictionary(p => p.Tag.TagID);
        }

        /// <summary>The word scaling of each tag, in the order of the tags.</summary>
        internal UInt16ToSingleConverter[] Converters(uint shopID, uint machineID, IEnumerable<long> tags)
        {
            Dictionary<long, Sdko2ParameterDO> parameters = Parameters(shopID, machineID, tags);
            return tags.Select(tag =>
            {
                Sdko2ParameterDO parameter;
                if (!parameters.TryGetValue(tag, out parameter))
                {
                    throw new ArgumentException(string.Format("Параметр {0} агрегата {1} цеха {2} не найден",
                        new Tag1(tag).TagTextID, machineID, shopID));
                }
                return new UInt16ToSingleConverter
                {
                    MinWord = ushort.MinValue, MaxWord = ushort.MaxValue,
                    MinSingle = parameter.MinValue, MaxSingle = parameter.MaxValue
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

        /// <summary>Whether the server answers; throws when the connection is gone.</summary>
        public bool IsServerInWorkState()
        {
            return Server.GetSystemInfo() != null;
        }

        public UInt16ToSingleConverter[] GetParamConverters(uint shopID, uint machineID, List<long> tags)
        {
            return Converters(shopID, machineID, tags);
        }
    }

    /// <summary>Data-access service: express-diagnostics requests and writes of current values.</summary>
    public class LpbSrvConnector : ServiceConnector
    {
        public LpbSrvConnector(LogSrvConnector logSrvConnector) : base(logSrvConnector)
        {
        }

        public Request RegisterEDRequest(uint shopID, uint machineID, List<Tag1> tags)
        {
            return new Request(Server.RegisterEDRequest(shopID, machineID, tags), shopID, machineID, tags.Select(t => t.TagID).ToList());
        }

        /// <summary>Regime parameters come as words and are written as the floats they scale to.</summary>
        public void WriteData(uint shopID, uint machineID, uint timeoutMs, List<ExternalParameter> parameters)
        {
            UInt16ToSingleConverter[] converters = Converters(shopID, machineID, parameters.Select(p => p.TagID));
            Server.WriteCurrentValues(shopID, machineID, parameters.Select((p, i) =>
                new EDValueDO { Tag = new Tag1(p.TagID), Value = converters[i].Convert(p.Value), Validity = p.Validity }).ToList());
        }

        /// <summary>Diagnosis and recommendation bits are written as they come.</summary>
        public void WriteRecomDiag(uint shopID, uint machineID, uint timeoutMs, List<ExternalParameter> parameters)
        {
            Server.WriteCurrentValues(shopID, machineID, parameters.Select(p =>
                new EDValueDO { Tag = new Tag1(p.TagID), Value = (float)p.Value, Validity = p.Validity }).ToList());
        }

        /// <summary>A registered request for the current values of a machine's tags.</summary>
        public class Request
        {
            private readonly IEDRequest m_Request;
            private readonly uint m_ShopID;
            private readonly uint m_MachineID;
            private readonly List<long> m_Tags;
            private EDConfig m_EDConfig;

            internal Request(IEDRequest request, uint shopID, uint machineID, List<long> tags)
            {
                m_Request = request;
                m_ShopID = shopID;
                m_MachineID = machineID;
                m_Tags = tags;
            }

            /// <summary>
            /// Every requested tag has a validity, the machine's float parameters among them a value,
            /// and the common time (CT) is the one file time.
            /// </summary>
            public EDConfig GetEDConfig(Sdko2ConfigConnector cfgConnector)
            {
                Dictionary<long, Sdko2ParameterDO> parameters = cfgConnector.Parameters(m_ShopID, m_MachineID, m_Tags);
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

            /// <summary>The server's current values at the time of their newest data; a tag that has none reads as 0 with validity Nodata.</summary>
            public EDData GetEDData()
            {
                if (m_EDConfig == null)
                {
                    throw new InvalidOperationException("GetEDConfig was not called for this request");
                }
                IExpressDiagnostics values = m_Request.GetEDData();
                return new EDData
                {
                    FileTimeValues = new[] { values.GetValueAsFileTime(new Tag1(TagConverter.MakeCommonIntTag(CommonTagIDs.NEW_DATA_TIME))) },
                    FloatValues = m_EDConfig.FloatTags.OrderBy(t => t.Value).Select(t => (double)values.GetValueAsFloat(new Tag1(t.Key))).ToArray(),
                    Validities = m_EDConfig.ValidityTags.OrderBy(t => t.Value).Select(t => values.GetValidity(new Tag1(t.Key))).ToArray()
                };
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
