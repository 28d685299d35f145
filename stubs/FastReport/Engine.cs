// Stand-in for the FastReport report engine (not the real product): a simple layout. Bands
// print one under the other in the order they were added; a band that doesn't fit starts a new
// page; a table in a band that can break continues on the next page, headed by its header rows;
// every page ends with the page footer.
using System;
using System.Collections.Generic;
using FastReport.Table;
using FastReport.Utils;

namespace FastReport.Engine
{
    public class ReportEngine
    {
        private readonly Report m_Report;
        private ReportPage m_Page;
        private PreparedPage m_Current;
        private float m_Y;
        private float m_Bottom;
        private bool m_Empty;

        internal ReportEngine(Report report)
        {
            m_Report = report;
            PreparedPages = new List<PreparedPage>();
        }

        /// <summary>Number of the page being printed, from 1.</summary>
        public int PageNo { get; set; }

        /// <summary>The laid-out pages; objects are at page positions, in pixels.</summary>
        internal List<PreparedPage> PreparedPages { get; private set; }

        internal void Run()
        {
            foreach (ReportPage page in m_Report.Pages)
            {
                m_Page = page;
                NewPage();
                // Each band prints once, in the order it was added to the page; FastReport instead
                // prints a data band once per row of its data source and places title, header and
                // footer bands by their kind.
                foreach (BandBase band in page.Bands) PrintBand(band);
                EndPage();
            }
        }

        private float PageLeft
        {
            get { return m_Page.LeftMargin * Units.Millimeters; }
        }

        private void NewPage()
        {
            if (m_Current != null) EndPage();
            PageNo++;
            m_Current = new PreparedPage(m_Page.PaperWidth * Units.Millimeters, m_Page.PaperHeight * Units.Millimeters);
            PreparedPages.Add(m_Current);
            m_Y = m_Page.TopMargin * Units.Millimeters;
            m_Bottom = (m_Page.PaperHeight - m_Page.BottomMargin) * Units.Millimeters;
            if (m_Page.PageFooter != null) m_Bottom -= m_Page.PageFooter.PrintHeight();
            m_Empty = true;
        }

        private void EndPage()
        {
            BandBase footer = m_Page.PageFooter;
            if (footer != null)
            {
                footer.SaveState();
                PrintObjects(footer, m_Bottom, true);
            }
            m_Current = null;
        }

        private void PrintBand(BandBase band)
        {
            TableObject table = null;
            foreach (ReportComponentBase obj in band.Objects) table = table ?? obj as TableObject;
            float height = band.PrintHeight();
            // Only a table is split between pages, and only in a band that can break; any other
            // band that does not fit moves whole to a new page, whereas FastReport can also break
            // the text objects of such a band.
            bool split = table != null && band.CanBreak && m_Y + height > m_Bottom;
            if (!split)
            {
                if (!m_Empty && m_Y + height > m_Bottom) NewPage();
                PrintObjects(band, m_Y, true);
                m_Y += height;
                m_Empty = false;
                return;
            }
            PrintObjects(band, m_Y, false);
            List<PrintedRow> rows = table.Build();
            int header = table.HeaderRows();
            float y = m_Y + table.Top;
            for (int start = 0, end; start < rows.Count; start = end)
            {
                // The header goes with the first block after it.
                end = Math.Max(table.BlockEnd(start), header);
                if (start < header && end == header && end < rows.Count) end = table.BlockEnd(header);
                if (!m_Empty && y + Sum(rows, start, end) > m_Bottom)
                {
                    NewPage();
                    y = m_Y;
                    if (table.RepeatHeaders && start >= header) y = PrintRows(rows, 0, header, y);
                }
                y = PrintRows(rows, start, end, y);
                m_Empty = false;
            }
            m_Y = y;
        }

        private static float Sum(List<PrintedRow> rows, int start, int end)
        {
            float height = 0;
            for (int r = start; r < end; r++) height += rows[r].Height;
            return height;
        }

        private float PrintRows(List<PrintedRow> rows, int start, int end, float y)
        {
            for (int r = start; r < end; y += rows[r].Height, r++)
            {
                foreach (TableCell cell in rows[r].Shown)
                {
                    TableCell copy = (TableCell)cell.Snapshot();
                    copy.Left += PageLeft;
                    copy.Top = y;
                    copy.Height = Sum(rows, r, r + cell.RowSpan);
                    m_Current.Objects.Add(copy);
                }
            }
            return y;
        }

        /// <summary>Prints the band's objects with the band's top at y; tables whole, or not at all.</summary>
        private void PrintObjects(BandBase band, float y, bool tables)
        {
            foreach (ReportComponentBase obj in band.Objects)
            {
                TableObject table = obj as TableObject;
                if (table != null)
                {
                    if (tables) PrintRows(table.Build(), 0, table.Build().Count, y + table.Top);
                    continue;
                }
                ReportComponentBase copy = obj.Snapshot();
                copy.Height = obj.PrintHeight();
                copy.Left += PageLeft;
                copy.Top += y;
                m_Current.Objects.Add(copy);
            }
        }
    }

    internal class PreparedPage
    {
        public PreparedPage(float width, float height)
        {
            Width = width;
            Height = height;
            Objects = new List<ReportComponentBase>();
        }

        public float Width { get; private set; }
        public float Height { get; private set; }
        public List<ReportComponentBase> Objects { get; private set; }
    }
}
