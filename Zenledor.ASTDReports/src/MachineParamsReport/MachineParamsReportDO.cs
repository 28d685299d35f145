/*
 * Holds the input for the machine-parameters report as a tree: header fields, then groups, each
 * holding parameters, each holding per-column values with a time and optional colors. Each
 * constructor starts its collection empty, so callers can add items without null checks.
 */
#region [ using ]

using System;
using System.Collections.Generic;
using System.Drawing;

#endregion

namespace Zenledor.ASTDReports.MachineParamsReport
{
    public class MachineParamsReportDO
    {
        public MachineParamsReportDO()
        {
            Groups = new List<MachineParamsReportGroupDO>();
        }

        #region --[ Public properties ]---------------------

        public string CompanyName { get; set; }
        public string PlantName { get; set; }
        public string ShopName { get; set; }
        public string SystemName { get; set; }
        public string ReportName { get; set; }
        public string MachineModel { get; set; }
        public string MachineId { get; set; }
        /// <summary>
        /// Strings[0] and Strings[1] become the first-column captions of the date row and the time
        /// row. A null or shorter array gives empty captions.
        /// </summary>
        public string[] Strings { get; set; }
        /// <summary>
        /// Number of value columns in the table. Values past this count are ignored, both for the
        /// date ranges and for the cells.
        /// </summary>
        public int ColDataCount { get; set; }

        public IList<MachineParamsReportGroupDO> Groups { get; set; }

        #endregion --[ Public properties ]------------------




    }

    public class MachineParamsReportGroupDO
    {
        public MachineParamsReportGroupDO()
        {
            Prameters = new List<MachineParamsReportPrameterDO>();
        }

        public string Name { get; set; }

        public IList<MachineParamsReportPrameterDO> Prameters { get; set; }
    }

    public class MachineParamsReportPrameterDO
    {
        public MachineParamsReportPrameterDO()
        {
            Values = new List<MachineParamsReportValueDO>();
        }

        public string Name { get; set; }

        public string Symbol { get; set; }

        public string Unit { get; set; }

        public string Requirements { get; set; }

        public IList<MachineParamsReportValueDO> Values { get; set; }
    }

    public class MachineParamsReportValueDO
    {
        public string Value { get; set; }

        /// <summary>
        /// DateTime.MinValue, which is also the default, counts as an unset time and is skipped
        /// when a column's date range is built.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Color.Empty, the default, makes the cell take its colors from the table's first header
        /// cell.
        /// </summary>
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
    }

}
