/*
 * Holds the options for one diagnostic run, filled in by a caller before TestsDispatcher uses
 * them. Most scalar properties are write-once: each backing field starts at a sentinel, and its
 * setter throws ArgumentException once the field has moved off that value. The collection
 * properties are get-only and created with the instance, so callers add to them and they are never
 * null. ConvertTimeParams later rewrites the time fields that were set from server-local time to
 * UTC through the static converter on SCADAController.
 */
#region Using directives

using System;
using System.Collections.Generic;

using Zenledor.DomainObjects;
using Zenledor.VD_SCADA_Facade_3_1;
#endregion

namespace Zenledor.VD_SCADA_Facade_3_1_Diag
{
    internal class TestParameters
    {
        /// <summary>
        /// A non-empty name counts as set, so assigning null or an empty string leaves the property
        /// assignable again.
        /// </summary>
        public string Server
        {
            set
            {
                if (!String.IsNullOrEmpty(m_Server))
                    throw new ArgumentException("Параметр Server уже инициализирован");

                m_Server = value;
            }
            get { return m_Server; }
        }

        /// <summary>
        /// Zero is the unset marker, so Port = 0 followed by Port = 8080 succeeds, while 8080
        /// followed by any value throws.
        /// </summary>
        public ushort Port
        {
            set
            {
                if (m_Port != 0)
                    throw new ArgumentException("Параметр Port уже инициализирован");

                m_Port = value;
            }
            get { return m_Port; }
        }

        /// <summary>
        /// Accepts a value only while the field still equals TestType.Unknown; the field has no
        /// initializer, so it starts at the enum's default value.
        /// </summary>
        public TestType TestType
        {
            set
            {
                if (m_TestType != TestType.Unknown)
                    throw new ArgumentException("Параметр TestType уже инициализирован");

                m_TestType = value;
            }
            get { return m_TestType; }
        }

        /// <summary>
        /// The value is stored as given, and the executors match it against upper-cased keys, so
        /// the caller has to upper-case it.
        /// </summary>
        public string Function
        {
            set
            {
                if (!String.IsNullOrEmpty(m_Function))
                    throw new ArgumentException("Параметр FunctionName уже инициализирован");

                m_Function = value;
            }
            get { return m_Function; }
        }

        /// <summary>
        /// The sentinel is 1, the field's initial value, so Repeat = 1 followed by Repeat = 5
        /// works, but Repeat = 5 followed by Repeat = 2 throws.
        /// </summary>
        public int Repeat
        {
            set
            {
                if (m_Repeat != 1)
                    throw new ArgumentException("Параметр Repeat уже инициализирован");

                m_Repeat = value;
            }
            get { return m_Repeat; }
        }

        /// <summary>
        /// ShopID, MachineID and PointID are widened to uint by the executors; a zero value leaves
        /// each of them assignable.
        /// </summary>
        public ushort ShopID
        {
            set
            {
                if (m_ShopID != 0)
                    throw new ArgumentException("Параметр ShopID уже инициализирован");

                m_ShopID = value;
            }
            get { return m_ShopID; }
        }

        public ushort MachineID
        {
            set
            {
                if (m_MachineID != 0)
                    throw new ArgumentException("Параметр MachineID уже инициализирован");

                m_MachineID = value;
            }
            get { return m_MachineID; }
        }

        public ushort ModelID
        {
            set
            {
                if (m_ModelID != 0)
                    throw new ArgumentException("Параметр ModelID уже инициализирован");

                m_ModelID = value;
            }
            get { return m_ModelID; }
        }

        public ushort ElementID
        {
            set
            {
                if (m_ElementID != 0)
                    throw new ArgumentException("Параметр ElementID уже инициализирован");

                m_ElementID = value;
            }
            get { return m_ElementID; }
        }

        public ushort PointID
        {
            set
            {
                if (m_PointID != 0)
                    throw new ArgumentException("Параметр PointID уже инициализирован");

                m_PointID = value;
            }
            get { return m_PointID; }
        }

        /// <summary>
        /// DateTime.MinValue marks an unset slice time, and ConvertTimeParams skips the field while
        /// it holds that value.
        /// </summary>
        public DateTime SliceTime
        {
            set
            {
                if (m_SliceTime != DateTime.MinValue)
                    throw new ArgumentException("Параметр SliceTime уже инициализирован");

                m_SliceTime = value;
            }
            get { return m_SliceTime; }
        }

        /// <summary>
        /// Created with the instance; the ED test passes this list to RegisterEDRequest.
        /// </summary>
        public List<Tag1> Tags { get; } = new List<Tag1>();

        public DateTime MinTime
        {
            set
            {
                if (m_MinTime != DateTime.MinValue)
                    throw new ArgumentException("Параметр MinTime уже инициализирован");

                m_MinTime = value;
            }
            get { return m_MinTime; }
        }

        /// <summary>
        /// MaxTime and RequestTime use DateTime.MaxValue as their unset marker, the opposite end
        /// from MinTime and SliceTime.
        /// </summary>
        public DateTime MaxTime
        {
            set
            {
                if (m_MaxTime != DateTime.MaxValue)
                    throw new ArgumentException("Параметр MaxTime уже инициализирован");

                m_MaxTime = value;
            }
            get { return m_MaxTime; }
        }

        public DateTime RequestTime
        {
            set
            {
                if (m_RequestTime != DateTime.MaxValue)
                    throw new ArgumentException("Параметр RequestTime уже инициализирован");

                m_RequestTime = value;
            }
            get { return m_RequestTime; }
        }

        /// <summary>
        /// TimeSpan.MaxValue means no range; the journal test maps that value to an infinite time
        /// limit and any smaller value to a depth limit.
        /// </summary>
        public TimeSpan TimeRange
        {
            set
            {
                if (m_TimeRange != TimeSpan.MaxValue)
                    throw new ArgumentException("Параметр TimeRange уже инициализирован");

                m_TimeRange = value;
            }
            get { return m_TimeRange; }
        }

        /// <summary>
        /// Unlike the other spans, this one uses TimeSpan.MinValue as its unset marker.
        /// </summary>
        public TimeSpan RarPeriod
        {
            set
            {
                if (m_RarPeriod != TimeSpan.MinValue)
                    throw new ArgumentException("Параметр RarPeriod уже инициализирован");

                m_RarPeriod = value;
            }
            get { return m_RarPeriod; }
        }

        public ushort PointCount
        {
            set
            {
                if (m_PointCount != 0)
                    throw new ArgumentException("Параметр PointCount уже инициализирован");

                m_PointCount = value;
            }
            get { return m_PointCount; }
        }

        /// <summary>
        /// DirectionNone is the unset marker and is also the value passed to RequestChannelWave
        /// when no direction was set.
        /// </summary>
        public DirectionTypes Direction
        {
            set
            {
                if (m_Direction != DirectionTypes.DirectionNone)
                    throw new ArgumentException("Параметр Direction уже инициализирован");

                m_Direction = value;
            }
            get { return m_Direction; }
        }

        /// <summary>
        /// Compared with HandbookTypes.UNKNOWN, while the field itself starts at the enum's default
        /// value.
        /// </summary>
        public HandbookTypes HandbookType
        {
            set
            {
                if (m_HandbookType != HandbookTypes.UNKNOWN)
                    throw new ArgumentException("Параметр HandbookType уже инициализирован");

                m_HandbookType = value;
            }
            get { return m_HandbookType; }
        }

        /// <summary>
        /// Both prognosis spans start at TimeSpan.MaxValue and can each be set once to any other
        /// value.
        /// </summary>
        public TimeSpan LongPrognosis
        {
            set
            {
                if (m_LongPrognosis != TimeSpan.MaxValue)
                    throw new ArgumentException("Параметр LongPrognosis уже инициализирован");

                m_LongPrognosis = value;
            }
            get { return m_LongPrognosis; }
        }

        public TimeSpan ShortPrognosis
        {
            set
            {
                if (m_ShortPrognosis != TimeSpan.MaxValue)
                    throw new ArgumentException("Параметр ShortPrognosis уже инициализирован");

                m_ShortPrognosis = value;
            }
            get { return m_ShortPrognosis; }
        }

        /// <summary>
        /// Callers fill this list with the interface types to probe; order matters because the
        /// results are matched to it by index.
        /// </summary>
        public List<Type> Interfaces { get; } = new List<Type>();

        public string ServerFileName
        {
            set
            {
                if (!String.IsNullOrEmpty(m_ServerFileName))
                    throw new ArgumentException("Параметр ServerFileName уже инициализирован");

                m_ServerFileName = value;
            }
            get { return m_ServerFileName; }
        }

        public string ClientFileName
        {
            set
            {
                if (!String.IsNullOrEmpty(m_ClientFileName))
                    throw new ArgumentException("Параметр ClientFileName уже инициализирован");

                m_ClientFileName = value;
            }
            get { return m_ClientFileName; }
        }

        /// <summary>
        /// Plain read-write property with no write-once check, like the event log, folder, filter
        /// and command line properties below.
        /// </summary>
        public ServerDataFileTypes ServerDataFileType
        {
            set { m_ServerDataFileType = value; }
            get { return m_ServerDataFileType; }
        }

        /// <summary>
        /// ulong.MaxValue is the unset marker, so any ID below it can be stored once.
        /// </summary>
        public ulong MessageID
        {
            set
            {
                if (m_MessageID != ulong.MaxValue)
                    throw new ArgumentException("Параметр MessageID уже инициализирован");

                m_MessageID = value;
            }
            get { return m_MessageID; }
        }

        public List<ulong> MessageIDs { get; } = new List<ulong>();

        /// <summary>
        /// The hash sets drop duplicate IDs as they are added and go directly into the journal
        /// filter.
        /// </summary>
        public HashSet<uint> ElementIDs { get; } = new HashSet<uint>();

        public HashSet<int> SeverityIDs { get; } = new HashSet<int>();

        public HashSet<int> SourceIDs { get; } = new HashSet<int>();

        /// <summary>
        /// False is the unset marker: setting false and then true works, but once the value is true
        /// any further assignment, even true, throws.
        /// </summary>
        public bool OnlyNonConfirmed
        {
            set
            {
                if (m_OnlyNonConfirmed)
                    throw new ArgumentException("Параметр OnlyNonConfirmed уже инициализирован");

                m_OnlyNonConfirmed = value;
            }
            get { return m_OnlyNonConfirmed; }
        }

        public bool OnlyNonTerminated
        {
            set
            {
                if (m_OnlyNonTerminated)
                    throw new ArgumentException("Параметр OnlyNonTerminated уже инициализирован");

                m_OnlyNonTerminated = value;
            }
            get { return m_OnlyNonTerminated; }
        }

        public string EventLogSource
        {
            get { return m_EventLogSource; }
            set { m_EventLogSource = value; }
        }

        public string EventLogSourceDescription
        {
            get { return m_EventLogSourceDescription; }
            set { m_EventLogSourceDescription = value; }
        }

        public LogEventType LogEventType
        {
            get { return m_LogEventType; }
            set { m_LogEventType = value; }
        }

        public LogEventCategory LogEventCategory
        {
            get { return m_LogEventCategory; }
            set { m_LogEventCategory = value; }
        }

        public string LogEventText
        {
            get { return m_LogEventText; }
            set { m_LogEventText = value; }
        }

        public string Folder
        {
            get { return m_Folder; }
            set { m_Folder = value; }
        }

        public string FilterPattern
        {
            get { return m_FilterPattern; }
            set { m_FilterPattern = value; }
        }

        public string CommandLineParameters
        {
            get { return m_CommandLineParameters; }
            set { m_CommandLineParameters = value; }
        }

        /// <summary>
        /// Converts only the fields that have left their sentinels, so unset bounds stay
        /// recognizable. Each call converts again, so it should run once, after the static
        /// converter has been updated.
        /// </summary>
        public void ConvertTimeParams()
        {
            if (m_SliceTime != DateTime.MinValue)
            {
                // Assigning the field directly bypasses the write-once setter, which would throw
                // because the value is already set.
                m_SliceTime = SCADAController.TestServerLocalTimeConvert.ServerTimeToUtcTime(m_SliceTime);
            }
            if (m_MinTime != DateTime.MinValue)
            {
                m_MinTime = SCADAController.TestServerLocalTimeConvert.ServerTimeToUtcTime(m_MinTime);
            }
            if (m_MaxTime != DateTime.MaxValue)
            {
                m_MaxTime = SCADAController.TestServerLocalTimeConvert.ServerTimeToUtcTime(m_MaxTime);
            }
            if (m_RequestTime != DateTime.MaxValue)
            {
                m_RequestTime = SCADAController.TestServerLocalTimeConvert.ServerTimeToUtcTime(m_RequestTime);
            }
        }

        /// <summary>
        /// These initial values are the sentinels the setters test against; fields without an
        /// initializer start at their type's default value.
        /// </summary>
        private ushort m_Port;
        private string m_Server = string.Empty;
        private string m_Function = string.Empty;
        private TestType m_TestType;

        private ushort m_ShopID;
        private ushort m_MachineID;
        private ushort m_ModelID;
        private ushort m_ElementID;
        private ushort m_PointID;
        private ushort m_PointCount;
        private int m_Repeat = 1;

        private DateTime m_SliceTime = DateTime.MinValue;
        private DateTime m_MinTime = DateTime.MinValue;
        private DateTime m_MaxTime = DateTime.MaxValue;
        private DateTime m_RequestTime = DateTime.MaxValue;
        private TimeSpan m_TimeRange = TimeSpan.MaxValue;
        private TimeSpan m_RarPeriod = TimeSpan.MinValue;
        private HandbookTypes m_HandbookType;
        private TimeSpan m_LongPrognosis = TimeSpan.MaxValue;
        private TimeSpan m_ShortPrognosis = TimeSpan.MaxValue;
        
        private DirectionTypes m_Direction = DirectionTypes.DirectionNone;
            
        private ulong m_MessageID = ulong.MaxValue;

        private string m_ServerFileName = string.Empty;
        private string m_ClientFileName = string.Empty;

        private ServerDataFileTypes m_ServerDataFileType;

        private bool m_OnlyNonConfirmed;
        private bool m_OnlyNonTerminated;

        private string m_EventLogSource = string.Empty;
        private string m_EventLogSourceDescription = string.Empty;
        private LogEventType m_LogEventType;
        private LogEventCategory m_LogEventCategory;
        private string m_LogEventText = string.Empty;

        private string m_Folder = string.Empty;
        private string m_FilterPattern = string.Empty;
        private string m_CommandLineParameters = string.Empty;
    }
}
