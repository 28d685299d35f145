using System;
using System.IO;

namespace Quatemex.ASTD2.Sdko2PathesLib
{
    /// <summary>
    /// Install information of the SCADA: its folders lie under one root folder, taken from the
    /// environment variable ZENLEDOR_ROOT (the current folder when it is not set).
    /// </summary>
    public sealed class ScadaInstallInfoProvider
    {
        public const string ROOT_VARIABLE = "ZENLEDOR_ROOT";

        public static readonly ScadaInstallInfoProvider Info = new ScadaInstallInfoProvider();

        private readonly ScadaInstallPathes m_Pathes = new ScadaInstallPathes();

        public ScadaInstallPathes Pathes
        {
            get { return m_Pathes; }
        }
    }

    /// <summary>
    /// Fixed sub-folders of the install root; the root is read on every call.
    /// </summary>
    public sealed class ScadaInstallPathes
    {
        public string Root
        {
            get { return Environment.GetEnvironmentVariable(ScadaInstallInfoProvider.ROOT_VARIABLE) ?? "."; }
        }

        public string RootCfg { get { return Path.Combine(Root, "Cfg"); } }

        public string CfgCustomFiles { get { return Path.Combine(RootCfg, "CustomFiles"); } }

        public string DataReports { get { return Path.Combine(Root, "Data", "Reports"); } }

        public string DataClientData { get { return Path.Combine(Root, "Data", "ClientData"); } }
    }
}
