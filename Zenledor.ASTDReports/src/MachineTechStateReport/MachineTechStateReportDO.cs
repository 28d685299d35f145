/*
 * Plain data objects that callers fill to describe a machine technical-state report: header texts,
 * a model picture, and a list of groups. Each group holds subgroups of named parameters, each with
 * value text and colors, plus a message list. Each message has an occurrence time, a confirmation
 * time, text and colors. Every constructor creates its collections empty, so a new object can be
 * filled by adding items without null checks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Zenledor.ASTDReports.MachineTechStateReport
{
    public class MachineTechStateReportDO
    {
        public MachineTechStateReportDO()
        {
            Groups = new List<MachineTechStateReportGroupDO>();
        }

        /// <summary>
        /// Header texts; the vibration report shows these same fields in its title lines.
        /// </summary>
        public string CompanyName { get; set; }
        public string PlantName { get; set; }
        public string ShopName { get; set; }
        public string SystemName { get; set; }

        public string ReportName { get; set; }
        public string MachineModel { get; set; }
        public string MachineId { get; set; }
        public Image MachineModelPicture { get; set; }

        /// <summary>
        /// Starts as an empty list, but the setter allows it to be replaced or set to null.
        /// </summary>
        public IList<MachineTechStateReportGroupDO> Groups { get; set; }
    }

    public class MachineTechStateReportGroupDO
    {
        public MachineTechStateReportGroupDO()
        {
            Subgroups = new List<MachineTechStateReportSubgroupDO>();
            Messages = new MachineTechStateReportMessagesDO();
        }

        public string Name { get; set; }

        public IList<MachineTechStateReportSubgroupDO> Subgroups { get; set; }

        /// <summary>
        /// The entries live in the List property of this wrapper rather than directly on the group.
        /// </summary>
        public MachineTechStateReportMessagesDO Messages { get; set; }
    }

    public class MachineTechStateReportSubgroupDO
    {
        public MachineTechStateReportSubgroupDO()
        {
            Prameters = new List<MachineTechStateReportPrameterDO>();
        }

        public IList<MachineTechStateReportPrameterDO> Prameters { get; set; }
    }

    public class MachineTechStateReportPrameterDO
    {
        public MachineTechStateReportPrameterDO()
        {
        }

        public string Name { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Colors left unset keep the struct default, Color.Empty.
        /// </summary>
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
    }

    public class MachineTechStateReportMessagesDO
    {
        public MachineTechStateReportMessagesDO()
        {
            List = new List<MachineTechStateReportMessageDO>();
       }

        public IList<MachineTechStateReportMessageDO> List { get; set; }
    }

    public class MachineTechStateReportMessageDO
    {
        public MachineTechStateReportMessageDO()
        {
        }

        /// <summary>
        /// DateTime fields left unset keep DateTime.MinValue.
        /// </summary>
        public DateTime Occured { get; set; }
        public DateTime Confirmed { get; set; }
        public string Message { get; set; }
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
    }
}
