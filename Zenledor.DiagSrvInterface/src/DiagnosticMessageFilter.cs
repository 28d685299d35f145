/*
 * Describes which diagnostic messages a caller wants, and renders itself as text for logging. The
 * constructor gives a fresh filter empty ID sets rather than nulls, and a raise-time window
 * spanning the whole DateTime range. ToString prints every field on its own line. Each set's
 * members are written separated by spaces, or the word null is written when a set has been
 * replaced by null through its setter.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Фильтр сообщений диагностики сервера диагностики
    /// </summary>
    [Serializable]
    public class DiagnosticMessageFilter
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        public DiagnosticMessageFilter()
        {
            // Creating the sets here lets callers add IDs straight away; a caller can still assign
            // null later, and ToString handles that case.
            ElementNums = new HashSet<int>();
            SeverityIDs = new HashSet<int>();
            SourceIDs = new HashSet<int>();

            // MinValue and MaxValue cover the full range DateTime allows, so the window stays as
            // wide as possible until a caller narrows either end.
            RaiseTimeFrom = DateTime.MinValue;
            RaiseTimeTo   = DateTime.MaxValue;
        }

        /// <summary>
        /// Время и дату возникнования сообщения диагностики с
        /// </summary>
        public DateTime RaiseTimeFrom { get; set; }

        /// <summary>
        /// Время и дату возникнования сообщения диагностики по
        /// </summary>
        public DateTime RaiseTimeTo { get; set; }

        /// <summary>
        /// Organization ID; like the other scalar IDs it stays 0 unless a caller sets it.
        /// </summary>
        public int OrganizationID { get; set; }

        /// <summary>
        /// Идентификатор завода
        /// </summary>
        public int PlantID { get; set; }

        /// <summary>
        /// Идентификатор цеха
        /// </summary>
        public int ShopID { get; set; }

        /// <summary>
        /// Номер агрегата
        /// </summary>
        public int MachineNum { get; set; }

        /// <summary>
        /// Идентификаторы типов технических объектов
        /// </summary>
        public HashSet<int> ElementNums { get; set; }

        /// <summary>
        /// Идентификаторы важностей сообщений
        /// </summary>
        public HashSet<int> SeverityIDs { get; set; }

        /// <summary>
        /// Идентификаторы источников возникновения
        /// </summary>
        public HashSet<int> SourceIDs { get; set; }

        /// <summary>
        /// Только незавершенные
        /// </summary>
        public bool OnlyNonTerminated { get; set; }

        /// <summary>
        /// Только неподтвержденные
        /// </summary>
        public bool OnlyNonConfirmed { get; set; }

        public override string ToString()
        {
            StringBuilder SB = new StringBuilder();
            SB.AppendLine("OrgId = " + OrganizationID);
            SB.AppendLine("PlantId = " + PlantID);
            SB.AppendLine("ShopId = " + ShopID);
            SB.AppendLine("MachineNum = " + MachineNum);

            SB.Append("ElementNums =");
            if (ElementNums != null)
            {
                // Copying the set into a List gives access to List.ForEach; members print in the
                // HashSet's enumeration order, not sorted.
                List<int> ids = new List<int>(ElementNums);

                ids.ForEach(i => { SB.AppendFormat(" {0}", i); });

                SB.AppendLine();
            }
            else
            {
                // A null set prints as "ElementNums = null", while an empty set prints
                // "ElementNums =" with nothing after it, so the two cases stay distinguishable in
                // the output.
                SB.AppendLine(" null");
            }

            SB.Append("SeverityIDs =");
            if (SeverityIDs != null)
            {
                List<int> ids = new List<int>(SeverityIDs);

                ids.ForEach(i => { SB.AppendFormat(" {0}", i); });

                SB.AppendLine();
            }
            else
            {
                SB.AppendLine(" null");
            }


            SB.Append("SourceIDs =");
            if (SourceIDs != null)
            {
                List<int> ids = new List<int>(SourceIDs);

                ids.ForEach(i => { SB.AppendFormat(" {0}", i); });

                SB.AppendLine();
            }
            else
            {
                SB.AppendLine(" null");
            }

            SB.AppendLine("OnlyNonTerminated = " + OnlyNonTerminated);
            SB.AppendLine("OnlyNonConfirmed = " + OnlyNonConfirmed);

            // Fixed day-month-year layout; for example, the default RaiseTimeFrom prints as
            // 01-01-0001 00:00:00.
            SB.AppendLine("RaiseTimeFrom = " + RaiseTimeFrom.ToString("dd-MM-yyyy HH:mm:ss"));
            SB.AppendLine("RaiseTimeTo = " + RaiseTimeTo.ToString("dd-MM-yyyy HH:mm:ss"));
            return SB.ToString();
        }
    }
}
