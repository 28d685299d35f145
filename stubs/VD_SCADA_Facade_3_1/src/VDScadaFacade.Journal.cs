// Stand-in for the VD-SCADA server (see README, "Stand-ins"): the message journal, read from the
// data folder on every call.
//   Journal.xml                <journal viewDepth="d.hh:mm:ss"> with
//                              <message id shop machine element severity source diagnosis begin [end] [confirmed]/>;
//                              times are server-local, absolute ("2026-12-01T08:00:00") or signed and
//                              relative to the first journal call of this server ("-01:30:00", "+00:00:20").
//                              A message appears at its begin time, ends at its end time.
//   JournalConfirmations.txt   "id<TAB>server-local time" of each confirmation made through the server
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Zenledor.VD_SCADA_Facade_3_1
{
    public abstract partial class VDScadaFacade
    {
        private readonly object m_JournalLock = new object();
        private readonly Dictionary<uint, JournalAdvise> m_JournalAdvises = new Dictionary<uint, JournalAdvise>();
        private uint m_LastJournalAdviseID;
        private DateTime m_JournalStart;

        /// <summary>A subscription to the messages of one machine, with the state last handed out of each message.</summary>
        private sealed class JournalAdvise
        {
            public uint ShopID;
            public uint MachineID;
            public readonly Dictionary<ulong, string> Sent = new Dictionary<ulong, string>();
        }

        #region Message journal
        public void ConfirmJournalMessage(uint shopID, uint machineID, ulong messageID)
        {
            ConfirmJournalMessages(shopID, machineID, new[] { messageID });
        }

        /// <summary>Confirms the not yet confirmed ones of the messages; all must belong to the machine.</summary>
        public void ConfirmJournalMessages(uint shopID, uint machineID, IList<ulong> messageIDs)
        {
            lock (m_JournalLock)
            {
                List<MessageJournalItemDO> messages = JournalMessages();
                string now = GetAstdServerLocalTime().ToString("s", CultureInfo.InvariantCulture);
                List<string> lines = new List<string>();
                foreach (ulong id in messageIDs)
                {
                    MessageJournalItemDO message = messages.FirstOrDefault(m => m.ItemID == id && m.ShopID == shopID && m.MachineNum == machineID);
                    if (message == null)
                        throw Error("Сообщение {0} агрегата {1} цеха {2} не найдено", id, machineID, shopID);
                    if (message.StateConfirmTime == DateTime.MinValue)
                        lines.Add(id + "\t" + now);
                }
                Io(() => File.AppendAllLines(ServerPath("JournalConfirmations.txt"), lines));
            }
        }

        public uint AdviseJournalMessages(uint shopID, uint machineID)
        {
            Machine(shopID, machineID);
            lock (m_JournalLock)
            {
                m_JournalAdvises.Add(++m_LastJournalAdviseID, new JournalAdvise { ShopID = shopID, MachineID = machineID });
                return m_LastJournalAdviseID;
            }
        }

        public void UnadviseJournalMessages(uint adviseID)
        {
            lock (m_JournalLock)
                if (!m_JournalAdvises.Remove(adviseID))
                    throw Error("Подписка на журнал сообщений {0} не найдена", adviseID);
        }

        /// <summary>The messages of the subscription within the view depth that are new or changed since its last call.</summary>
        public Dictionary<ulong, MessageJournalItemDO> GetCurrentJournalMessages(uint adviseID)
        {
            lock (m_JournalLock)
            {
                JournalAdvise advise;
                if (!m_JournalAdvises.TryGetValue(adviseID, out advise))
                    throw Error("Подписка на журнал сообщений {0} не найдена", adviseID);
                DateTime now = GetAstdServerLocalTime();
                TimeSpan depth = GetMessageJournalViewDepth();
                Dictionary<ulong, MessageJournalItemDO> changed = new Dictionary<ulong, MessageJournalItemDO>();
                foreach (MessageJournalItemDO message in JournalMessages().Where(m => m.ShopID == advise.ShopID
                    && m.MachineNum == advise.MachineID && now - m.StateBeginTime <= depth))
                {
                    string state = message.ToString();
                    string sent;
                    if (advise.Sent.TryGetValue(message.ItemID, out sent) && sent == state)
                        continue;
                    advise.Sent[message.ItemID] = state;
                    changed.Add(message.ItemID, message);
                }
                return changed;
            }
        }

        /// <summary>Begin times of the unconfirmed messages raised within the depth, by machine.</summary>
        public Dictionary<uint, Dictionary<ulong, DateTime>> GetNonConfirmedJournalMessageIDs(uint shopID, TimeSpan depth)
        {
            Shop(shopID);
            DateTime now = GetAstdServerLocalTime();
            return JournalMessages().Where(m => m.ShopID == shopID && m.StateConfirmTime == DateTime.MinValue && now - m.StateBeginTime <= depth)
                .GroupBy(m => m.MachineNum).ToDictionary(g => g.Key, g => g.ToDictionary(m => m.ItemID, m => m.StateBeginTime));
        }

        public TimeSpan GetMessageJournalViewDepth()
        {
            return TimeSpan.Parse(A(Journal(), "viewDepth"), CultureInfo.InvariantCulture);
        }

        public void GetJournalMessages(MessageJournalFilter filter, IAsyncOpEvents<Dictionary<ulong, MessageJournalItemDO>> events)
        {
            RunAsync(events, () => {
                DateTime now = GetAstdServerLocalTime();
                events.Data(JournalMessages().Where(m => Matches(filter, m, now)).ToDictionary(m => m.ItemID));
            });
        }

        public void GetJournalMessages2(MessageJournalFilter filter, IAsyncOpEvents<Dictionary<ulong, MessageJournalItemDO>> events)
        {
            GetJournalMessages(filter, events);
        }
        #endregion

        #region Journal helpers
        private XElement Journal()
        {
            return Io(() => XElement.Load(ServerPath("Journal.xml")));
        }

        /// <summary>The messages raised by now, with the confirmations made through the server.</summary>
        private List<MessageJournalItemDO> JournalMessages()
        {
            DateTime now = GetAstdServerLocalTime();
            lock (m_JournalLock)
                if (m_JournalStart == DateTime.MinValue)
                    m_JournalStart = now;
            string confirmationsFile = ServerPath("JournalConfirmations.txt");
            Dictionary<ulong, DateTime> confirmations = !File.Exists(confirmationsFile) ? new Dictionary<ulong, DateTime>()
                : Io(() => File.ReadAllLines(confirmationsFile)).Select(l => l.Split('\t')).GroupBy(p => ulong.Parse(p[0]))
                    .ToDictionary(g => g.Key, g => DateTime.Parse(g.First()[1], CultureInfo.InvariantCulture));
            Func<XElement, string, DateTime> passed = (e, name) => JournalTime(e, name) <= now ? JournalTime(e, name) : DateTime.MinValue;
            return Journal().Elements("message").Where(m => JournalTime(m, "begin") <= now).Select(m => {
                ulong id = ulong.Parse(A(m, "id"), CultureInfo.InvariantCulture);
                DateTime confirmed;
                return new MessageJournalItemDO {
                    ItemID = id, ShopID = U(m, "shop"), MachineNum = U(m, "machine"), ElementNum = U(m, "element"),
                    Severity = En(m, "severity", MessageJournalSeverityTypes.Information),
                    Source = En(m, "source", MessageJournalSourceTypes.System), DiagnosisCode = U(m, "diagnosis"),
                    StateBeginTime = JournalTime(m, "begin"), StateEndTime = passed(m, "end"),
                    StateConfirmTime = confirmations.TryGetValue(id, out confirmed) ? confirmed : passed(m, "confirmed") };
            }).ToList();
        }

        /// <summary>A server-local time of a message; DateTime.MinValue when it is not given.</summary>
        private DateTime JournalTime(XElement message, string name)
        {
            string value = A(message, name);
            if (value.Length == 0)
                return DateTime.MinValue;
            return value[0] == '-' || value[0] == '+' ? m_JournalStart + TimeSpan.Parse(value.TrimStart('+'), CultureInfo.InvariantCulture)
                : DateTime.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Shop and machine 0 and empty sets match every message; raise times are limited in UTC by
        /// RaiseTimeFrom/To and, unless RaiseTimeToType is Infinity, to Depth back from now.
        /// </summary>
        private bool Matches(MessageJournalFilter filter, MessageJournalItemDO message, DateTime now)
        {
            DateTime raisedUtc = message.StateBeginTime - UtcOffset;
            return (filter.ShopID == 0 || filter.ShopID == message.ShopID) && (filter.MachineNum == 0 || filter.MachineNum == message.MachineNum)
                && AnyOf(filter.ElementNums, message.ElementNum) && AnyOf(filter.SeverityIDs, (int)message.Severity)
                && AnyOf(filter.SourceIDs, (int)message.Source)
                && raisedUtc >= filter.RaiseTimeFrom && raisedUtc <= filter.RaiseTimeTo
                && (filter.RaiseTimeToType == MessageJournalTimeLimitTypes.Infinity || now - message.StateBeginTime <= filter.Depth)
                && !(filter.OnlyNonConfirmed && message.StateConfirmTime != DateTime.MinValue)
                && !(filter.OnlyNonTerminated && message.StateEndTime != DateTime.MinValue);
        }

        private static bool AnyOf<T>(HashSet<T> set, T value)
        {
            return set == null || set.Count == 0 || set.Contains(value);
        }
        #endregion
    }
}
