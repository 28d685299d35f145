using System;
using System.Xml.Serialization;

namespace Zenledor.VD_SCADA_SignalView
{
    /// <summary>
    /// Settings of the signal view: the server and the machine it shows, auto-request and
    /// inspections, and which of them the user may change in the window.
    /// </summary>
    public class SignalViewConfig
    {
        [Flags]
        public enum ChangeableFields
        {
            None = 0,
            ShopID = 1,
            MachineNum = 2,
            Server = 4,
            Port = 8,
            ConnectionMode = 16,
        }

        public string ConnectionServerName { get; set; }
        public ushort ConnectionServerPort { get; set; }
        public string InspectionFilesFolder { get; set; }
        public uint ShopID { get; set; }
        public uint MachineNum { get; set; }
        public int AutoRequestPeriodSec { get; set; }
        public int MaxServerSignalCount { get; set; }
        public int MaxDeviceChannelCount { get; set; }
        public bool AutoConnectMode { get; set; }

        /// <summary>
        /// Set by the program at each start, so it is not kept with the settings.
        /// </summary>
        [XmlIgnore]
        public ChangeableFields ChangeableFieldFlags { get; set; }

        public SignalViewConfig Clone()
        {
            return (SignalViewConfig)MemberwiseClone();
        }
    }
}
