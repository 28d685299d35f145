/*
 * Data objects for a vibration-state report: header texts, labels for the table's date and time
 * rows, a column count, and channels. Each channel holds parameters that carry a unit, warning and
 * alarm levels, and a series of timed, colored values. MachineVibroStateReportHelper reads all of
 * them, and the constructors create the lists empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Zenledor.ASTDReports.MachineVibroStateReport
{
    public class MachineVibroStateReportDO
    {
        public MachineVibroStateReportDO()
        {
            Channels = new List<MachineVibroStateReportChannelDO>();
        }

        public string CompanyName { get; set; }
        public string PlantName { get; set; }
        public string ShopName { get; set; }
        public string SystemName { get; set; }

        public string ReportName { get; set; }
        public string MachineModel { get; set; }
        public string MachineId { get; set; }

        /// <summary>
        /// Strings[0] labels the date row and Strings[1] the time row; a null array or a missing
        /// entry prints blank.
        /// </summary>
        public string[] Strings { get; set; }
        /// <summary>
        /// Number of value columns in the table; values past this index are never read, and shorter
        /// Values lists leave blank cells.
        /// </summary>
        public int ColDataCount { get; set; }            

        public IList<MachineVibroStateReportChannelDO> Channels { get; set; }
    }

    public class MachineVibroStateReportChannelDO
    {
        public MachineVibroStateReportChannelDO()
        {
            Prameters = new List<MachineVibroStateReportPrameterDO>();
        }

        public string Name { get; set; }

        public IList<MachineVibroStateReportPrameterDO> Prameters { get; set; }
    }

    public class MachineVibroStateReportPrameterDO
    {
        public MachineVibroStateReportPrameterDO()
        {
            Values = new List<MachineVibroStateReportValueDO>();
        }

        public string Name { get; set; }
        public string Unit { get; set; }
        public string WarningLevel { get; set; }
        public string AlarmLevel { get; set; }

        public IList<MachineVibroStateReportValueDO> Values { get; set; }
    }

    public class MachineVibroStateReportValueDO
    {
        public string Value { get; set; }
        /// <summary>
        /// The default, DateTime.MinValue, is treated as unset and left out of the column's time
        /// range.
        /// </summary>
        public DateTime Time { get; set; }
        /// <summary>
        /// Color.Empty, the default, means the table's normal cell colors are used.
        /// </summary>
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
    }


}
