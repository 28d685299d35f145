/*
 * Holds the archive trend viewer's settings as plain get/set properties with no checks of their
 * own. ParametersLoader.LoadCommandLineParameters fills an instance from the command line. Program
 * then passes the language, server, port and shop to Viewer.Run, and FormCreator passes the shop,
 * machine, family and range to each ArcTrendViewForm it builds.
 */
using System;



namespace Zenledor.ArcTrendViewer
{
    /// <summary>
    /// Конфигурация программы Просмотра дуговых трендов 
    /// </summary>
    internal class ArcTrendViewerConfig
    {
        //----------------------------------------------------------
        public string ConnectionServerName
        {
            get { return m_ConnectionServerName; }
            set { m_ConnectionServerName = value; }
        }

        //----------------------------------------------------------
        public ushort ConnectionServerPort
        {
            get { return m_ConnectionServerPort; }
            set { m_ConnectionServerPort = value; }
        }

        //----------------------------------------------------------
        public uint ShopID
        {
            get { return m_ShopID; }
            set { m_ShopID = value; }
        }

        //----------------------------------------------------------
        public uint MachineNum
        {
            get { return m_MachineNum; }
            set { m_MachineNum = value; }
        }

        //----------------------------------------------------------
        public uint FamilyID
        {
            get { return m_FamilyID; }
            set { m_FamilyID = value; }
        }

        //----------------------------------------------------------
        public string Language
        {
            get { return m_Language; }
            set { m_Language = value; }
        }

        //----------------------------------------------------------
        public TimeSpan MaxRange
        {
            get { return m_MaxRange; }
            set { m_MaxRange = value; }
        }

        private string m_ConnectionServerName; // Имя сервера для просмотра 
        /// <summary>
        /// Stays at its default 0 when SCADAController.IsLocalAddress accepts the server name,
        /// because the loader parses /Port: only for a remote server.
        /// </summary>
        private ushort m_ConnectionServerPort; // Порт подключения к серверу, если клиент не запущен на локальной машине 
        private uint m_ShopID;                 // Цех
        /// <summary>
        /// The loader's default is 0, which the usage text calls unselected.
        /// </summary>
        private uint m_MachineNum;             // Назначенная машина (опциональный)
        /// <summary>
        /// The loader's default is uint.MaxValue, which the usage text calls unselected.
        /// </summary>
        private uint m_FamilyID;               // Назначенная конфигурация (опциональный)
        /// <summary>
        /// Holds whatever /Language: gave, with "ru" as the default; the loader does not check the
        /// value against its ru and en constants.
        /// </summary>
        private string m_Language;             // Назначенный язык
        /// <summary>
        /// Built from a whole number of days, so /MaxRange:3 becomes new TimeSpan(3, 0, 0, 0), and
        /// the default "1" gives one day.
        /// </summary>
        private TimeSpan m_MaxRange;           // Длительность отображаемого участка тренда (по умолчанию - 1 день)
    }
}
