// Stand-in for the VD-SCADA server (see README, "Stand-ins"): the trend and express-diagnostics
// members. Issues 5 and 6 compute them from the data folder; until then each one
// fails with SCADAFacadeException.
using System;
using System.Collections.Generic;
using Zenledor.DiagSrvInterface;
using Zenledor.DomainObjects;

namespace Zenledor.VD_SCADA_Facade_3_1
{
    public abstract partial class VDScadaFacade
    {
        private static SCADAFacadeException Pending(string member)
        {
            return new SCADAFacadeException(member + ": not in the server stand-in yet (issues 5 and 6)");
        }

        public void SetTrendsSource(TrendsSource source) { throw Pending("SetTrendsSource"); }
        public void InitializeTrends(uint shopID, uint machineID, IAsyncOpEvents<object> events) { throw Pending("InitializeTrends"); }
        public void FinalizeTrends() { throw Pending("FinalizeTrends"); }
        public IList<TrendFileInfo> GetTrendStatistics(uint shopID, uint machineID) { throw Pending("GetTrendStatistics"); }
        public IList<Sdko2ParameterDO> GetParameters(uint shopID, uint machineID, Tag1[] tags, DateTime minTime, DateTime maxTime) { throw Pending("GetParameters"); }
        public IList<Sdko2ParameterDO> GetVibroPointParameters(uint shopID, uint machineID, uint pointID, DirectionTypes direction, DateTime minTime, DateTime maxTime) { throw Pending("GetVibroPointParameters"); }
        public IList<Sdko2ParameterDO> GetRegimePointParameters(uint shopID, uint machineID, uint pointID, DateTime minTime, DateTime maxTime) { throw Pending("GetRegimePointParameters"); }
        public Trends GetTrends(uint shopID, uint machineID, Tag1[] tags, DateTime minTime, DateTime maxTime, int pointCount, int arg1, int arg2) { throw Pending("GetTrends"); }
        public Trends GetVibroPointTrends(uint shopID, uint machineID, uint pointID, DirectionTypes direction, DateTime minTime, DateTime maxTime, int pointCount, int arg1, int arg2) { throw Pending("GetVibroPointTrends"); }
        public Trends GetRegimePointTrends(uint shopID, uint machineID, uint pointID, DateTime minTime, DateTime maxTime, int pointCount, int arg1, int arg2) { throw Pending("GetRegimePointTrends"); }
        public void GetDailyRawTrendsDataAbsInterval(uint shopID, uint machineID, ICollection<long> tags, DateTime minTime, DateTime maxTime, TimeSpan rarPeriod, IAsyncOpEvents<IDictionary<long, RawTrendBaseDO>> events) { throw Pending("GetDailyRawTrendsDataAbsInterval"); }
        public IDictionary<long, RawTrendBaseDO> GetRetrospectiveRawTrendsDataAbsInterval(uint shopID, uint machineID, ICollection<long> tags, DateTime minTime, DateTime maxTime, TimeSpan rarPeriod) { throw Pending("GetRetrospectiveRawTrendsDataAbsInterval"); }
        public void GetTrendsCsvArchive(uint shopID, uint machineID, IList<Tag1> tags, DateTime minTime, DateTime maxTime, IAsyncOpEvents<IList<byte>> events) { throw Pending("GetTrendsCsvArchive"); }
        public void GetTrendsFile(uint shopID, uint machineID, DateTime minTime, DateTime maxTime, IAsyncOpEvents<IList<byte>> events) { throw Pending("GetTrendsFile"); }
        public IList<DateTime> GetStopwayDates(uint shopID, uint machineID) { throw Pending("GetStopwayDates"); }
        public IList<ChannelStopways> GetVibroPointStopways(uint shopID, uint machineID, uint pointID, DateTime sliceTime) { throw Pending("GetVibroPointStopways"); }
        public ChannelStopways GetRegimePointStopways(uint shopID, uint machineID, uint pointID, DateTime sliceTime) { throw Pending("GetRegimePointStopways"); }
        public CurrentRarTrendRequest RegisterCurrentRarTrendRequest(uint shopID, uint machineID, IList<Tag1> tags) { throw Pending("RegisterCurrentRarTrendRequest"); }
        public void UnregisterCurrentRarTrendRequest(uint adviseID) { throw Pending("UnregisterCurrentRarTrendRequest"); }
        public void GetRarTrendDataAbsInterval(uint shopID, uint machineID, IList<Tag1> tags, DateTime minTime, DateTime maxTime, IAsyncOpEvents<TrendRarDO> events) { throw Pending("GetRarTrendDataAbsInterval"); }
        public void GetRarTrendDataRelTime(uint shopID, uint machineID, IList<Tag1> tags, DateTime requestTime, TimeSpan timeRange, IAsyncOpEvents<TrendRarDO> events) { throw Pending("GetRarTrendDataRelTime"); }

        public ParamTrendBaseDO[] GetParameterTrends(uint shopID, uint machineNum, ICollection<string> tags, DateTime beginTime, DateTime endTime, RequestValdities reqValidities, TrendFormingTypes formingType) { throw Pending("GetParameterTrends"); }
        public ParamDependenceDO[] GetParameterDependencies(uint shopID, uint machineNum, ICollection<KeyValuePair<string, string>> tagPairs, DateTime beginTime, DateTime endTime, RequestValdities reqValidities, ParamDependenceFormingTypes formingType) { throw Pending("GetParameterDependencies"); }
        public ParamValueBaseDO[] GetParameterCurrentValues(uint shopID, uint machineNum, ICollection<string> tags) { throw Pending("GetParameterCurrentValues"); }
        public ParamDependenceCurrentValuesDO[] GetParameterDependenciesCurrentValues(uint shopID, uint machineNum, ICollection<KeyValuePair<string, string>> tagPairs) { throw Pending("GetParameterDependenciesCurrentValues"); }
        public ParamDiagViewConfigDO FillConfigMethodicsDataForMachine(ParamDiagViewConfigDO config) { throw Pending("FillConfigMethodicsDataForMachine"); }

        public IEDRequest RegisterEDRequest(uint shopID, uint machineID, IList<Tag1> tags) { throw Pending("RegisterEDRequest"); }
        public void UnregisterEDRequest(uint requestID) { throw Pending("UnregisterEDRequest"); }
        public void RequestChannelWave(uint shopID, uint machineID, uint pointID, DirectionTypes direction, IAsyncOpEvents<Orbit> events) { throw Pending("RequestChannelWave"); }
        public void RequestPointOrbit(uint shopID, uint machineID, uint pointID, IAsyncOpEvents<Orbit> events) { throw Pending("RequestPointOrbit"); }
    }
}
