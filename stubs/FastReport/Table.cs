// Stand-in for the FastReport report engine (not the real product): a table whose rows are
// printed by hand (ManualBuild with PrintRow/PrintColumns), with row and column spans, auto-sized
// rows, and header rows repeated after a page break.
using System;
using System.Collections.Generic;

namespace FastReport.Table
{
    public class TableCell : TextObject
    {
        public TableCell()
        {
            ColSpan = 1;
            RowSpan = 1;
        }

        public int ColSpan { get; set; }
        public int RowSpan { get; set; }
    }

    public class TableColumn
    {
        public TableColumn()
        {
            Width = 64;
        }

        public float Width { get; set; }
    }

    public class TableRow
    {
        public TableRow()
        {
            Height = 19;
        }

        /// <summary>Used when AutoSize is off.</summary>
        public float Height { get; set; }
        /// <summary>The row takes the height of its text.</summary>
        public bool AutoSize { get; set; }
        /// <summary>This row and the rows after it, KeepRows in all, stay on one page.</summary>
        public int KeepRows { get; set; }
    }

    /// <summary>
    /// The rows and cells set up before Prepare are templates. During Prepare the ManualBuild
    /// handler prints them: PrintRow starts a printed row from a template row and PrintColumns
    /// copies that row's cells as they are at that moment. The first FixedRows rows printed are
    /// the header; with RepeatHeaders they print again at the top of each further page.
    /// </summary>
    public class TableObject : ReportComponentBase
    {
        private readonly List<List<TableCell>> m_Cells = new List<List<TableCell>>();
        private List<PrintedRow> m_Printed;

        public TableObject()
        {
            Columns = new List<TableColumn>();
            Rows = new List<TableRow>();
        }

        public event EventHandler ManualBuild;

        public List<TableColumn> Columns { get; private set; }
        public List<TableRow> Rows { get; private set; }
        public int FixedRows { get; set; }
        public bool RepeatHeaders { get; set; }

        public int ColumnCount
        {
            get { return Columns.Count; }
            set { Resize(Columns, value); Fill(); }
        }

        public int RowCount
        {
            get { return Rows.Count; }
            set { Resize(Rows, value); Fill(); }
        }

        public TableCell this[int col, int row]
        {
            get { return m_Cells[row][col]; }
        }

        public void PrintRow(int index)
        {
            m_Printed.Add(new PrintedRow { Template = index, KeepRows = Rows[index].KeepRows, AutoSize = Rows[index].AutoSize, Height = Rows[index].Height });
        }

        public void PrintColumns()
        {
            PrintedRow row = m_Printed[m_Printed.Count - 1];
            foreach (TableCell cell in m_Cells[row.Template])
            {
                row.Cells.Add((TableCell)cell.Snapshot());
            }
        }

        internal override IEnumerable<ReportComponentBase> Children
        {
            get
            {
                foreach (List<TableCell> row in m_Cells)
                {
                    foreach (TableCell cell in row) yield return cell;
                }
            }
        }

        internal override float PrintHeight()
        {
            float height = 0;
            foreach (PrintedRow row in Build()) height += row.Height;
            return height;
        }

        /// <summary>The printed rows, built once: ManualBuild runs, then spans and heights are worked out.</summary>
        internal List<PrintedRow> Build()
        {
            if (m_Printed != null) return m_Printed;
            m_Printed = new List<PrintedRow>();
            if (ManualBuild != null) ManualBuild(this, EventArgs.Empty);
            int[] coveredTo = new int[ColumnCount];
            for (int i = 0; i < coveredTo.Length; i++) coveredTo[i] = -1;
            for (int r = 0; r < m_Printed.Count; r++)
            {
                PrintedRow row = m_Printed[r];
                float left = Left;
                for (int c = 0; c < ColumnCount; left += Columns[c].Width, c++)
                {
                    if (coveredTo[c] >= r) continue;
                    TableCell cell = row.Cells[c];
                    cell.ColSpan = Math.Max(1, Math.Min(cell.ColSpan, ColumnCount - c));
                    cell.RowSpan = Math.Max(1, Math.Min(cell.RowSpan, m_Printed.Count - r));
                    cell.Left = left;
                    cell.Width = 0;
                    for (int k = c; k < c + cell.ColSpan; k++)
                    {
                        coveredTo[k] = r + cell.RowSpan - 1;
                        cell.Width += Columns[k].Width;
                    }
                    row.Shown.Add(cell);
                }
                if (row.AutoSize) row.Height = 0;
                foreach (TableCell cell in row.Shown)
                {
                    if (row.AutoSize && cell.RowSpan == 1) row.Height = Math.Max(row.Height, cell.CalcHeight());
                }
            }
            // A spanned cell that needs more room than its rows give makes its last row taller.
            for (int r = 0; r < m_Printed.Count; r++)
            {
                foreach (TableCell cell in m_Printed[r].Shown)
                {
                    float spannedHeight = 0;
                    for (int k = r; k < r + cell.RowSpan; k++) spannedHeight += m_Printed[k].Height;
                    m_Printed[r + cell.RowSpan - 1].Height += Math.Max(0, cell.CalcHeight() - spannedHeight);
                }
            }
            return m_Printed;
        }

        /// <summary>Rows from start on that must stay on one page: spans and KeepRows hold them together.</summary>
        internal int BlockEnd(int start)
        {
            int end = start + 1;
            for (int r = start; r < end; r++)
            {
                end = Math.Max(end, Math.Min(r + m_Printed[r].KeepRows, m_Printed.Count));
                foreach (TableCell cell in m_Printed[r].Shown) end = Math.Max(end, r + cell.RowSpan);
            }
            return end;
        }

        /// <summary>Number of header rows printed first.</summary>
        internal int HeaderRows()
        {
            int count = 0;
            while (count < m_Printed.Count && m_Printed[count].Template < FixedRows) count++;
            return count;
        }

        private static void Resize<T>(List<T> list, int count) where T : new()
        {
            while (list.Count > count) list.RemoveAt(list.Count - 1);
            while (list.Count < count) list.Add(new T());
        }

        private void Fill()
        {
            while (m_Cells.Count > RowCount) m_Cells.RemoveAt(m_Cells.Count - 1);
            while (m_Cells.Count < RowCount) m_Cells.Add(new List<TableCell>());
            foreach (List<TableCell> row in m_Cells)
            {
                while (row.Count > ColumnCount) row.RemoveAt(row.Count - 1);
                while (row.Count < ColumnCount) row.Add(new TableCell { Parent = this });
            }
        }
    }

    internal class PrintedRow
    {
        public int Template;
        public int KeepRows;
        public bool AutoSize;
        public float Height;
        /// <summary>A copy of every cell of the template row.</summary>
        public readonly List<TableCell> Cells = new List<TableCell>();
        /// <summary>The cells that start here and print; the others lie under a span.</summary>
        public readonly List<TableCell> Shown = new List<TableCell>();
    }
}
