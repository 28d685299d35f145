/*
 * Reads parameter-diagnostics data from a SCADA server through one SCADAController and turns raw
 * trend records into per-tag lists of time/value slices. SetConfig supplies the shop, machine and
 * tag lists and must be called before any read. ReadData streams daily raw trends through an
 * asynchronous handler and trims slices that are not aligned to the RAR period. It then fetches
 * retrospective trends up to the earliest daily slice and appends the daily slices after them. The
 * other reads pass configured tags straight to the diagnostic-server interface. Each read connects
 * on demand and logs a SCADAFacadeException instead of throwing it.
 */
namespace Zenledor.VD_SCADA_ParamDiag {
    using System;
    using System.Collections.Generic;
    using log4net;
    using Zenledor.DiagSrvInterface;
    using Zenledor.DomainObjects;
    using Zenledor.VD_SCADA_Facade_3_1;
    using Zenledor.TagConversionUtilsLib;


    /// <summary>
    /// Holds request settings with no validation; SetConfig keeps the instance by reference,
    /// converting TrendTagIDs only once, while the other collections are read again on each call.
    /// </summary>
    public sealed class ParamDiagReaderConfig {
        public string ServerName { get; set; }
        public ushort ServerPort { get; set; }
        public uint ShopID { get; set; }
        public uint MachineID { get; set; }
        /// <summary>
        /// Converted to numeric IDs by SetConfig for ReadData, but passed as strings by
        /// ReadDiagnosticServerTrends.
        /// </summary>
        public ICollection<string> TrendTagIDs { get; set; }
        public ICollection<string> ParamCurrValTagIDs { get; set; }
        /// <summary>
        /// Passed to both parameter-dependency reads.
        /// </summary>
        public ICollection<KeyValuePair<string, string>> ParamDepTagIDs { get; set; }
        public ICollection<KeyValuePair<string, string>> ParamDepCurrValTagIDs { get; set; }
    }

    /// <summary>
    /// One immutable trend sample whose Time is in server local time, since ConvertDO converts each
    /// UTC file time with UtcTimeToServerTime before building it.
    /// </summary>
    public class ParamDiagReaderSliceDO {
        private readonly DateTime m_Time;
        private readonly float m_Value;
        private readonly ValidityDataTypes m_Validity;
        private readonly EventStatusTypes m_State;

        public ParamDiagReaderSliceDO(DateTime time, float value, ValidityDataTypes validity,
                                      EventStatusTypes state) {
            m_Time = time;
            m_Value = value;
            m_Validity = validity;
            m_State = state;
        }

        public DateTime Time { get { return m_Time; } }
        public float Value { get { return m_Value; } }
        public ValidityDataTypes Validity { get { return m_Validity; } }
        public EventStatusTypes State { get { return m_State; } }
    }


    public class ParamDiagReader : IDisposable {

        /// <summary>
        /// Prefills an empty list for every tag ID so that lookups for configured tags find a list;
        /// a duplicate tag ID makes Add throw ArgumentException.
        /// </summary>
        private sealed class ResultDO : Dictionary<long, List<ParamDiagReaderSliceDO>> {
            public ResultDO(ICollection<long> tagIDs) : base(tagIDs.Count) {
                foreach (long tagID in tagIDs) {
                    Add(tagID, new List<ParamDiagReaderSliceDO>());
                }
            }
        }


        /// <summary>
        /// Accumulates the chunks of the asynchronous daily-trend request in its own ResultDO;
        /// ReadData blocks in WaitForCompletion until EndOfData sets the event, then reads ResultDO
        /// and Error.
        /// </summary>
        private sealed class AsyncOpEventsHandler : IAsyncOpEvents<IDictionary<long, RawTrendBaseDO>> {
            private readonly ResultDO m_ResultDO;
            private readonly System.Threading.ManualResetEvent m_EndOfDataEvent;
            private readonly ParamDiagReader m_ParamDiagReader;
            /// <summary>
            /// Only the first error from any callback is kept; later ones are dropped.
            /// </summary>
            private Exception m_Error;

            public AsyncOpEventsHandler(ParamDiagReader paramDiagReader) {
                m_ParamDiagReader = paramDiagReader;
                m_EndOfDataEvent = new System.Threading.ManualResetEvent(false);
                m_ResultDO = new ResultDO(m_ParamDiagReader.m_TrendTagIDs);
            }

            public void WaitForCompletion() {
                m_EndOfDataEvent.WaitOne();
            }

            public ResultDO ResultDO { get { return m_ResultDO; } }
            public Exception Error { get { return m_Error; } }

            #region IAsyncOpEvents<IDictionary<long,RawTrendBaseDO>> Members

            public EventHandler Cancel {
                get { return null; }
                set { }
            }

            /// <summary>
            /// Before a chunk is appended, slices already stored for each tag that lie after the
            /// period boundary preceding the chunk's first time are removed, so overlapping data is
            /// replaced rather than duplicated. A caught exception does not stop later chunks from
            /// being processed.
            /// </summary>
            public void Data(IDictionary<long, RawTrendBaseDO> dataObject) {
                try {
                    m_ParamDiagReader.RemoveLastDataSlicesOfParameters(dataObject, m_ResultDO);
                    m_ParamDiagReader.ConvertDO(dataObject, m_ResultDO);
                }
                catch (Exception ex) {
                    if (m_Error == null)
                        m_Error = ex;
                }
            }

            public void EndOfData() {
                try {
                    // ManualResetEvent.Set returns false on failure; that case is recorded as the
                    // error rather than thrown to the server side.
                    if (!m_EndOfDataEvent.Set())
                        throw new InvalidOperationException("!m_EndOfDataEvent.Set()");
                }
                catch (Exception ex) {
                    if (m_Error == null)
                        m_Error = ex;
                }
            }

            public void Percent(byte percent) {
            }

            /// <summary>
            /// Stores only the first error; ReadData rethrows it after WaitForCompletion returns.
            /// </summary>
            public void ServerError(Exception ex) {
                if (m_Error == null)
                    m_Error = ex;
            }

            #endregion
        }

        private readonly SCADAController m_FacadeController;
        private readonly ServerLocalTimeConvert m_ServerLocalTimeConvert;
        private readonly ILog m_Logger;
        private readonly object m_ConnectedLock;
        private readonly object m_OperationLock;
        private readonly string m_ServerName;
        private readonly ushort m_ServerPort;
        /// <summary>
        /// RAR period in ticks, the same 100 ns unit as Windows file times, so a modulo against
        /// ToFileTimeUtc values is consistent. It is set on each ReadData call and also read by the
        /// handler callbacks; zero or less disables all trimming.
        /// </summary>
        private long m_RarPeriod;
        private ParamDiagReaderConfig m_Config;
        /// <summary>
        /// Numeric tag IDs built by SetConfig; both result maps in ReadData are keyed by them.
        /// </summary>
        private ICollection<long> m_TrendTagIDs;
        private bool m_Disposed;
        private bool m_Connected;


        /// <summary>
        /// Returns the last period boundary strictly before time: with a period of 10, time 37
        /// leaves remainder 7 and gives 30, and time 40, already on a boundary, also gives 30.
        /// Callers call it only when m_RarPeriod is positive.
        /// </summary>
        private long GetPrevRarPeriodEnd(long time) {
            long timeShiftRemainder = time % m_RarPeriod;
            if (timeShiftRemainder > 0)
                return time - timeShiftRemainder;
            else
                return time - m_RarPeriod;
        }

        /// <summary>
        /// Trims the stored slices of each tag in the chunk that has data against the chunk's first
        /// time; a key missing from trg throws KeyNotFoundException.
        /// </summary>
        private void RemoveLastDataSlicesOfParameters(IDictionary<long, RawTrendBaseDO> src, ResultDO trg) {
            if (m_RarPeriod <= 0)
                return;

            foreach (KeyValuePair<long, RawTrendBaseDO> paramData in src) {
                List<ParamDiagReaderSliceDO> targetListOfSlices = trg[paramData.Key];
                if (paramData.Value.Times.Count > 0)
                    RemoveParameterLastDataSlices(paramData.Value.Times[0], targetListOfSlices);
            }
        }

        /// <summary>
        /// Walks target from its end, removing slices whose UTC file time is later than the
        /// boundary and stopping at the first one at or before it, so target must be in ascending
        /// time order. With a 10-minute period, sourceTime 10:20 gives boundary 10:10, which
        /// removes a stored 10:20 slice; sourceTime 10:23 gives 10:20, which keeps it.
        /// </summary>
        private void RemoveParameterLastDataSlices(long sourceTime, List<ParamDiagReaderSliceDO> target) {
            long prevRarPeriodEnd = GetPrevRarPeriodEnd(sourceTime);
            for (int i = target.Count; --i >= 0; ) {
                long targetTimeUTC = m_ServerLocalTimeConvert.ServerTimeToUtcTime(target[i].Time).ToFileTimeUtc();
                if (targetTimeUTC <= prevRarPeriodEnd)
                    break;
                target.RemoveAt(i);
            }
        }

        /// <summary>
        /// Appends every record of each tag as a slice, casting validity and state codes to their
        /// enums. The TrendType check runs inside the loop, so a non-continuous trend with no times
        /// passes, while one with times throws ArgumentException. Values, Validities and States are
        /// indexed by the Times index.
        /// </summary>
        private void ConvertDO(IDictionary<long, RawTrendBaseDO> src, ResultDO trg) {
            foreach (KeyValuePair<long, RawTrendBaseDO> paramData in src) {
                List<ParamDiagReaderSliceDO> targetListOfSlices = trg[paramData.Key];
                for (int j = 0; j < paramData.Value.Times.Count; j++) {
                    if (paramData.Value.TrendType != TrendType.TrendTypeContinue)
                        throw new ArgumentException("paramData.Value.TrendType != TrendType.TrendTypeContinue");
                    ContinuousRawTrendDO continuousRawTrendDO = (ContinuousRawTrendDO)paramData.Value;
                    ParamDiagReaderSliceDO paramDataValue = new ParamDiagReaderSliceDO(
                        m_ServerLocalTimeConvert.UtcTimeToServerTime(
                            DateTime.FromFileTimeUtc(continuousRawTrendDO.Times[j])),
                        continuousRawTrendDO.Values[j],
                        (ValidityDataTypes)continuousRawTrendDO.Validities[j],
                        (EventStatusTypes)continuousRawTrendDO.States[j]);
                    targetListOfSlices.Add(paramDataValue);
                }
            }
        }

        /// <summary>
        /// Clears the flag so that the next CheckConnection reconnects; the error is logged, not
        /// rethrown.
        /// </summary>
        private void DisconnectedEventHandler(object sender, SCADAController.DisconnectedEventArgs e) {
            lock (m_ConnectedLock)
                m_Connected = false;
            if (e.Error != null)
                m_Logger.Error(e.Error);
        }

        /// <summary>
        /// Connect runs outside the lock, so the disconnect handler is not held up while it runs.
        /// Connect reports failure by returning an exception, which here only leaves m_Connected
        /// false; the calling read goes on and the next call retries.
        /// </summary>
        private void CheckConnection() {
            lock (m_ConnectedLock) {
                if (m_Connected)
                    return;
            }

            Exception connectException = m_FacadeController.Connect(m_ServerName, m_ServerPort);

            lock (m_ConnectedLock)
                m_Connected = connectException == null;
        }


        public ParamDiagReader(string serverName, ushort serverPort) {
            m_ServerName = serverName;
            m_ServerPort = serverPort;
            m_ConnectedLock = new object();
            m_OperationLock = new object();
            m_FacadeController = new SCADAController(System.Threading.Thread.CurrentThread.CurrentCulture);
            // Removing before adding leaves exactly one subscription.
            m_FacadeController.Disconnected -= DisconnectedEventHandler;
            m_FacadeController.Disconnected += DisconnectedEventHandler;
            // The converter is built on the same controller; ReadData calls Update on it before
            // converting times.
            m_ServerLocalTimeConvert = new ServerLocalTimeConvert(m_FacadeController);
            m_Logger = LogManager.GetLogger(GetType());
            m_Connected = false;
            m_Disposed = false;
        }

        public string ServerName { get { return m_ServerName; } }
        public ushort ServerPort { get { return m_ServerPort; } }
        public ParamDiagReaderConfig Config { get { return m_Config; } }

        #region IDisposable Members

        public void Dispose() {
            // m_Disposed makes repeated calls return at once.
            if (m_Disposed)
                return;
            m_FacadeController.Disconnected -= DisconnectedEventHandler;
            m_FacadeController.Dispose();
            m_Disposed = true;
        }

        #endregion

        /// <summary>
        /// Skips work only when the same instance is passed again, so later edits to its
        /// TrendTagIDs are not reconverted. Tag strings are converted with StrTag2IntTag in
        /// enumeration order.
        /// </summary>
        public void SetConfig(ParamDiagReaderConfig configDO) {
            if (m_Config == configDO)
                return;
            m_Config = configDO;
            long[] trendTagIDs = new long[configDO.TrendTagIDs.Count];
            int k = 0;
            foreach (string trendTag in configDO.TrendTagIDs) {
                trendTagIDs[k++] = Zenledor.TagConversionUtilsLib.TagConverter.StrTag2IntTag(trendTag);
            }
            m_TrendTagIDs = trendTagIDs;
        }

        /// <summary>
        /// A zero period disables all RAR trimming, so daily and retrospective slices are simply
        /// concatenated.
        /// </summary>
        public Dictionary<long, List<ParamDiagReaderSliceDO>> ReadData(DateTime from, DateTime to) {
            return ReadData(from, to, TimeSpan.Zero);
        }

        /// <summary>
        /// Requires SetConfig first. Only SCADAFacadeException is caught and turned into a null
        /// result; KeyNotFoundException, ArgumentException and handler errors of other types reach
        /// the caller.
        /// </summary>
        public Dictionary<long, List<ParamDiagReaderSliceDO>> ReadData(DateTime from, DateTime to, TimeSpan rarPeriod) {
            try {
                lock (m_OperationLock) {
                    m_RarPeriod = rarPeriod.Ticks;
                
                    CheckConnection();
                    // Receives the retrospective slices and then the daily ones; the handler fills
                    // a separate ResultDO.
                    ResultDO ret = new ResultDO(m_TrendTagIDs);
                    m_ServerLocalTimeConvert.Update();
                    DateTime fromUtc = m_ServerLocalTimeConvert.ServerTimeToUtcTime(from);
                    DateTime toUtc = m_ServerLocalTimeConvert.ServerTimeToUtcTime(to);

                    AsyncOpEventsHandler handler = new AsyncOpEventsHandler(this);
                    var dailyTrends = (IDailyRawTrends) m_FacadeController;
                    dailyTrends.GetDailyRawTrendsDataAbsInterval(
                        m_Config.ShopID, m_Config.MachineID, m_TrendTagIDs,
                        fromUtc, toUtc, rarPeriod, handler);

                    // Blocks until EndOfData; a stored handler error is rethrown only after all
                    // chunks have arrived.
                    handler.WaitForCompletion();
                    if (handler.Error != null)
                        throw handler.Error;

                    // Удаление данных измерений с допуском до и с допуском после последней записи в массиве измерений:
                    ResultDO resDaily = handler.ResultDO;
                    foreach(List<ParamDiagReaderSliceDO> paramValues in resDaily.Values) {
                        if (paramValues.Count > 0) {
                            // Удаление данных измерений с допуском после последней записи в массиве измерений:
                            if (m_RarPeriod > 0) {
                                int indLast = paramValues.Count - 1;
                                DateTime timeServer = paramValues[indLast].Time;
                                long rarPeriodBasedTime = m_ServerLocalTimeConvert.ServerTimeToUtcTime(timeServer).ToFileTimeUtc();
                                // With a 10-minute period, a last slice at 12:10:00 UTC divides
                                // evenly and is kept, while one at 12:07:00 leaves a remainder and
                                // is dropped.
                                if ((rarPeriodBasedTime % m_RarPeriod) != 0)
                                    paramValues.RemoveAt(indLast);
                            }
                            // Удаление данных измерений с допуском до первой записи в массиве архивных измерений:
                            if (paramValues.Count > 0) {
                                DateTime timeOfSlicesStart = paramValues[0].Time;
                                // The retrospective request ends at the earliest first daily slice
                                // over all tags: with to at 11:00 and first slices at 10:05 and
                                // 09:50, to becomes 09:50. toUtc is recomputed to match, and
                                // fromUtc is unchanged.
                                if (to > timeOfSlicesStart) {
                                    to = timeOfSlicesStart;
                                    toUtc = m_ServerLocalTimeConvert.ServerTimeToUtcTime(to);
                                }
                            }
                        }
                    }

                    IRetrospectiveRawTrends rarTrends = m_FacadeController;
                    // Unlike the daily request, this call returns its data directly.
                    IDictionary<long, RawTrendBaseDO> rarRawTrendDO = rarTrends.GetRetrospectiveRawTrendsDataAbsInterval(
                        m_Config.ShopID, m_Config.MachineID, m_TrendTagIDs, fromUtc, toUtc, rarPeriod);

                    ConvertDO(rarRawTrendDO, ret);

                    // Объединение измерений:
                    foreach (KeyValuePair<long, List<ParamDiagReaderSliceDO>> paramData in resDaily) {
                        List<ParamDiagReaderSliceDO> targetListOfSlices = ret[paramData.Key];
                        // Retrospective slices after the period boundary before the first daily
                        // slice are dropped, so the daily ones take their place; each list then
                        // holds retrospective slices followed by daily ones.
                        if (m_RarPeriod > 0 && paramData.Value.Count > 0) {
                            long sourceTime = m_ServerLocalTimeConvert.ServerTimeToUtcTime(paramData.Value[0].Time).ToFileTimeUtc();
                            RemoveParameterLastDataSlices(sourceTime, targetListOfSlices);
                        }
                        targetListOfSlices.AddRange(paramData.Value);
                    }
                    // Tags with no data keep an empty list rather than a missing key.
                    return ret;
                }
            }
            catch (SCADAFacadeException ex) {
                m_Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Passes the configured tag strings unconverted and asks for averaged values with gap
        /// forming.
        /// </summary>
        public ParamTrendBaseDO[] ReadDiagnosticServerTrends(DateTime beginTime, DateTime endTime) {
            try {
                lock (m_OperationLock) {
                    CheckConnection();
                    IDiagnosticServerReadParams readParams = m_FacadeController;
                    return readParams.GetParameterTrends(
                        m_Config.ShopID, m_Config.MachineID,
                        m_Config.TrendTagIDs, beginTime, endTime,
                        RequestValdities.Average, TrendFormingTypes.Gap);
                }
            }
            catch (SCADAFacadeException ex) {
                m_Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Requests the last values of the configured dependency pairs with gap forming.
        /// </summary>
        public ParamDependenceDO[] ReadDiagnosticServerParamDependencies(DateTime beginTime, DateTime endTime) {
            try {
                lock (m_OperationLock) {
                    CheckConnection();
                    IDiagnosticServerReadParams readParams = m_FacadeController;
                    return readParams.GetParameterDependencies(
                        m_Config.ShopID, m_Config.MachineID,
                        m_Config.ParamDepTagIDs, beginTime, endTime,
                        RequestValdities.Last, ParamDependenceFormingTypes.Gap);
                }
            }
            catch (SCADAFacadeException ex) {
                m_Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Reads current values for ParamCurrValTagIDs; returns null after logging a
        /// SCADAFacadeException.
        /// </summary>
        public ParamValueBaseDO[] ReadDiagnosticServerParameterCurrentValues() {
            try {
                lock (m_OperationLock) {
                    CheckConnection();
                    IDiagnosticServerReadParams readParams = m_FacadeController;
                    return readParams.GetParameterCurrentValues(
                        m_Config.ShopID, m_Config.MachineID,
                        m_Config.ParamCurrValTagIDs);
                }
            }
            catch (SCADAFacadeException ex) {
                m_Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Reads current values for the dependency pairs in ParamDepTagIDs.
        /// </summary>
        public ParamDependenceCurrentValuesDO[] ReadDiagnosticServerParamDependenciesCurrentValues() {
            try {
                lock (m_OperationLock) {
                    CheckConnection();
                    IDiagnosticServerReadParams readParams = m_FacadeController;
                    return readParams.GetParameterDependenciesCurrentValues(
                        m_Config.ShopID, m_Config.MachineID,
                        m_Config.ParamDepTagIDs);
                }
            }
            catch (SCADAFacadeException ex) {
                m_Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Unlike the other reads, this does not take m_OperationLock; on SCADAFacadeException it
        /// returns the configData argument as passed.
        /// </summary>
        public ParamDiagViewConfigDO FillConfigMethodicsDataForMachine(ParamDiagViewConfigDO configData) {
            try {
                CheckConnection();
                return m_FacadeController.FillConfigMethodicsDataForMachine(configData);
            }
            catch (SCADAFacadeException ex) {
                m_Logger.Error(ex);
                return configData;
            }
        }
    }
}
