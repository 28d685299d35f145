// Stand-in for the VD-SCADA client facade (see README, "Stand-ins"): the service interfaces that
// the server implements and that callers cast the controller to.
using System;
using System.Collections.Generic;
using Zenledor.DomainObjects;

namespace Zenledor.VD_SCADA_Facade_3_1
{
    /// <summary>
    /// Callbacks of an asynchronous request. They run on another thread than the caller's, and
    /// EndOfData always comes last, also after ServerError.
    /// </summary>
    public interface IAsyncOpEvents<T>
    {
        void Data(T data);
        void EndOfData();
        void Percent(byte percent);
        void ServerError(Exception ex);
        EventHandler Cancel { get; set; }
    }

    public interface ISdko2Config
    {
        Sdko2SystemInfoDO GetSystemInfo();
        Sdko2MachineDO[] GetMachinesInfo(uint shopID);
        Sdko2ParameterDO[] GetParameters(uint shopID, uint machineID, Tag1[] tags);
    }

    public interface ISdko2Config2 : ISdko2Config
    {
        IDictionary<string, Sdko2StateRecordDO[]> GetAllHandbooks();
    }

    public interface IDailyRawTrends
    {
        void GetDailyRawTrendsDataAbsInterval(uint shopID, uint machineID, ICollection<long> tags, DateTime minTime,
            DateTime maxTime, TimeSpan rarPeriod, IAsyncOpEvents<IDictionary<long, RawTrendBaseDO>> events);
    }

    public interface IRetrospectiveRawTrends
    {
        IDictionary<long, RawTrendBaseDO> GetRetrospectiveRawTrendsDataAbsInterval(uint shopID, uint machineID,
            ICollection<long> tags, DateTime minTime, DateTime maxTime, TimeSpan rarPeriod);
    }

    public interface IMessageJournal
    {
        void GetJournalMessages(MessageJournalFilter filter, IAsyncOpEvents<Dictionary<ulong, MessageJournalItemDO>> events);
    }

    public interface IMessageJournal2
    {
        void GetJournalMessages2(MessageJournalFilter filter, IAsyncOpEvents<Dictionary<ulong, MessageJournalItemDO>> events);
    }

    /// <summary>Marks a server whose journal answers GetJournalMessages2.</summary>
    public interface IMessageJournalService2
    {
    }

    /// <summary>Current values of the tags of one express-diagnostics request.</summary>
    public interface IExpressDiagnostics
    {
    }

    public interface IEDRequest
    {
        uint RequestID { get; }
        IExpressDiagnostics GetEDData();
    }
}
