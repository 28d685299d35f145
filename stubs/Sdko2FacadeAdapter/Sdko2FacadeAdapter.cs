// Stand-in for the connectors to the data-access, configuration and log services that 014's I/O
// blocks use. Connecting checks that the server data folder (env var ZENLEDOR_SERVER_DATA) exists,
// so that blocks derived from DpeIOSdaBlockBase (the diagnostic-server output among them) can
// start. The data-access requests and writes of the SCADA blocks are not served yet (issue 15):
// they throw NotSupportedException.
namespace Zenledor.Sdko2FacadeAdapter
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Zenledor.DomainObjects;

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

        protected static string ServerDataFolder
        {
            get { return Environment.GetEnvironmentVariable("ZENLEDOR_SERVER_DATA"); }
        }

        public void Init()
        {
            if (string.IsNullOrEmpty(ServerDataFolder) || !Directory.Exists(ServerDataFolder))
            {
                throw new InvalidOperationException("Server data folder not found (ZENLEDOR_SERVER_DATA): " + ServerDataFolder);
            }
        }

        public void Dispose()
        {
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
            throw new NotSupportedException("Sdko2ConfigConnector.GetParamConverters");
        }
    }

    /// <summary>Data-access service.</summary>
    public class LpbSrvConnector : ServiceConnector
    {
        public LpbSrvConnector(LogSrvConnector logSrvConnector) : base(logSrvConnector)
        {
        }

        public Request RegisterEDRequest(uint shopID, uint machineID, List<Tag1> tags)
        {
            throw new NotSupportedException("LpbSrvConnector.RegisterEDRequest");
        }

        public void WriteData(uint shopID, uint machineID, uint timeoutMs, List<ExternalParameter> parameters)
        {
            throw new NotSupportedException("LpbSrvConnector.WriteData");
        }

        public void WriteRecomDiag(uint shopID, uint machineID, uint timeoutMs, List<ExternalParameter> parameters)
        {
            throw new NotSupportedException("LpbSrvConnector.WriteRecomDiag");
        }

        public class Request
        {
            public EDConfig GetEDConfig(Sdko2ConfigConnector cfgConnector)
            {
                throw new NotSupportedException("Request.GetEDConfig");
            }

            public EDData GetEDData()
            {
                throw new NotSupportedException("Request.GetEDData");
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

        public ushort InverseConvert(float value)
        {
            return (ushort)Math.Round(MinWord + (value - MinSingle) * (MaxWord - MinWord) / (MaxSingle - MinSingle));
        }
    }
}
