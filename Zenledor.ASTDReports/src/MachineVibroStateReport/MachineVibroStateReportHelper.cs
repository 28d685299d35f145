/*
 * Builds a FastReport report for a machine's vibration state: a page with a footer, three centered
 * header lines, a sign band, and a data band holding one table. CreateReport stores the data
 * object and precomputes the date and time header strings before the table exists. The table's
 * ManualBuild handler, which runs while the report is prepared, reads both of these. The table is
 * defined as two fixed header rows plus two template rows, which ManualBuild refills and prints
 * for the date row, the time row and each channel parameter.
 */
using System;
using System.Collections.Generic;
using FastReport.Table;
using FastReport;
using System.Windows.Forms;

namespace Zenledor.ASTDReports.MachineVibroStateReport
{
    internal class MachineVibroStateReportHelper : ReportsHelper
    {
        public MachineVibroStateReportHelper()
        {
        }

        public Report CreateReport(MachineVibroStateReportDO machineReportDO)
        {
            m_MachineReportDO = machineReportDO;
            // CreateDateTimes reads m_MachineReportDO, so the field is assigned first; its results
            // are only used later, when ManualBuild runs.
            CreateDateTimes();

            Report report = new Report();
            // Each run of the report calls AlignComponents on it at start.
            report.StartReport += new EventHandler(report_StartReport);
            // Objects created below refer to these styles by the names registered in CreateStyles.
            report.Styles = CreateStyles();

            ReportCommonSettings settings = new ReportCommonSettings();
            // The footer shows a total page count only when the report is in double-pass mode,
            // read from report.DoublePass at this moment.
            settings.IncludeTotalPagesNumber = report.DoublePass;
            ReportPage page = CreateReportPage(report, settings);

            //Add report header
            RepObjCreateParams objCreateParams = new RepObjCreateParams();
            // One params object is reused for every header line; only m_Style changes between
            // them, so all go onto the same page.
            objCreateParams.m_Page = page;

            UserDataText headerTitle = new UserDataText();
            headerTitle.m_Text = String.Format(ResourceLoaderStr.GetString("MachineReportHeaderFmt"), machineReportDO.CompanyName, machineReportDO.PlantName, machineReportDO.ShopName);
            objCreateParams.m_Style = StyleHeaderReportHeader;
            CreateTextObject(objCreateParams, headerTitle, true);

            UserDataText headerSysName = new UserDataText();
            headerSysName.m_Text = machineReportDO.SystemName;
            objCreateParams.m_Style = StyleHeaderSystemName;
            // The later header lines get Top set to TextBlockOffset after creation; the first
            // keeps the position CreateTextObject gives it.
            CreateTextObject(objCreateParams, headerSysName, true).Top = TextBlockOffset;

            UserDataText headerReportName = new UserDataText();
            headerReportName.m_Text = String.Format(ResourceLoaderStr.GetString("MachineReportNameFmt"), machineReportDO.ReportName, machineReportDO.MachineModel, machineReportDO.MachineId);
            objCreateParams.m_Style = StyleHeaderReportName;
            CreateTextObject(objCreateParams, headerReportName, true).Top = TextBlockOffset;

            //Data band
            //Report Sign
            objCreateParams.m_Style = StyleSign;
            CreateSignDataBand(objCreateParams);

            // The table goes last, with ColDataCount data columns plus the five fixed ones.
            AddTableElement(page, machineReportDO.ColDataCount);
            return report;
        }

        /// <summary>
        /// For each data column i, finds the earliest and latest Time among the i-th values of
        /// every parameter of every channel. It then turns that range into one date string and one
        /// time string. Times equal to DateTime.MinValue are skipped, and a parameter with fewer
        /// values adds only to its first columns.
        /// </summary>
        void CreateDateTimes()
        {
            List<DateTime> minTimes = new List<DateTime>();
            List<DateTime> maxTimes = new List<DateTime>();
            int i;
            // Minimums start at MaxValue and maximums at MinValue, so the first real time replaces
            // both.
            for (i = 0; i < m_MachineReportDO.ColDataCount; ++i)
            {
                minTimes.Add(DateTime.MaxValue);
                maxTimes.Add(DateTime.MinValue);
            }

            foreach (MachineVibroStateReportChannelDO pChannel in m_MachineReportDO.Channels)
            {
                foreach (MachineVibroStateReportPrameterDO pParam in pChannel.Prameters)
                {
                    for (i = 0; i < m_MachineReportDO.ColDataCount; ++i)
                    {
                        if (i >= pParam.Values.Count)
                            break;

                        DateTime time = pParam.Values[i].Time;
                        if (time != DateTime.MinValue)
                        {
                            if (minTimes[i] > time)
                                minTimes[i] = time;

                            if (maxTimes[i] < time)
                                maxTimes[i] = time;
                        }
                    }
                }
            }

            // One entry per table column: indices 0 and 2 and the last two hold "---", index 1
            // holds a label from Strings, and data column i sits at i + 3. With ColDataCount 2 the
            // length is 7, and the data fills indices 3 and 4.
            m_Dates = new string[m_MachineReportDO.ColDataCount + FixedColCount];
            m_Dates[0] = EmptyStr;
            m_Dates[1] = (m_MachineReportDO.Strings != null && m_MachineReportDO.Strings.Length > 0) ? m_MachineReportDO.Strings[0] : String.Empty;
            m_Dates[2] = EmptyStr;

            m_Times = new string[m_MachineReportDO.ColDataCount + FixedColCount];
            m_Times[0] = EmptyStr;
            m_Times[1] = (m_MachineReportDO.Strings != null && m_MachineReportDO.Strings.Length > 1) ? m_MachineReportDO.Strings[1] : String.Empty;
            m_Times[2] = EmptyStr;

            for (i = 0; i < m_MachineReportDO.ColDataCount; ++i)
            {

                DateTime min = minTimes[i];
                DateTime max = maxTimes[i];
                // A column with no real time still has min MaxValue and max MinValue; these
                // differ, so it goes to the inner else and prints empty. Equal min and max can
                // only come from a real time and print as a single HH:mm.
                if (min != max)
                {
                    if (min != DateTime.MaxValue && max != DateTime.MinValue)
                    {
                        m_Dates[i + 3] = String.Format("{0:d}", min);
                        // Times 10:15 and 10:45 give the date of 10:15 and "10:15-10:45"; the date
                        // is taken from the earliest time only.
                        m_Times[i + 3] = String.Format("{0:HH:mm}-{1:HH:mm}", min, max);
                    }
                    else
                    {
                        m_Dates[i + 3] = String.Empty;
                        m_Times[i + 3] = String.Empty;

                    }
                }
                else
                {
                    m_Dates[i + 3] = String.Format("{0:d}", min);
                    m_Times[i + 3] = String.Format("{0:HH:mm}", min);
                }

            }

            // The last two entries belong to the two trailing columns.
            m_Dates[m_Dates.Length - 1] = EmptyStr;
            m_Dates[m_Dates.Length - 2] = EmptyStr;
            m_Times[m_Times.Length - 1] = EmptyStr;
            m_Times[m_Times.Length - 2] = EmptyStr;
        }

        /// <summary>
        /// Creates the page, applies paper size and margins, and adds the page to the report. It
        /// then attaches a page-number footer as wide as the printable width, with its numbering
        /// flags copied from settings.
        /// </summary>
        ReportPage CreateReportPage(Report report, ReportCommonSettings settings)
        {
            //configure report page & footer
            ReportPage page = new ReportPage();
            ApplyPageLayout(page, settings);
            report.Pages.Add(page);

            RepObjCreateParams createParam = new RepObjCreateParams();
            createParam.m_Page = page;
            createParam.m_Style = StylePageNumber;

            RObjectPageFooterBand pageFooter = new RObjectPageFooterBand(createParam);
            pageFooter.Name = "PageFooter";
            pageFooter.Style = StylePageNumber;
            pageFooter.Width = createParam.GetPrintWidth_px();
            pageFooter.IncludeFirstPageNumber = settings.IncludeFirstPageNumber;
            pageFooter.IncludeTotalPagesNumber = settings.IncludeTotalPagesNumber;
            page.PageFooter = pageFooter;

            return page;
        }

        void ApplyPageLayout(ReportPage page, ReportCommonSettings settings)
        {
            System.Drawing.SizeF paperSize = ReportsHelper.GetPaperSizeF(settings.PaperKind);
            page.Landscape = settings.PaperLandscape;
            // In landscape, width and height are swapped: a size of 210 by 297 gives a page 297
            // wide and 210 high.
            if (page.Landscape)
            {
                page.PaperWidth = paperSize.Height;
                page.PaperHeight = paperSize.Width;
            }
            else
            {
                page.PaperWidth = paperSize.Width;
                page.PaperHeight = paperSize.Height;
            }

            page.LeftMargin = settings.PaperLeftMargin;
            page.RightMargin = settings.PaperRightMargin;
            page.TopMargin = settings.PaperTopMargin;
            page.BottomMargin = settings.PaperBottomMargin;
        }

        void AddTableElement(ReportPage reportPage, int colDataCount)
        {
            RepObjCreateParams objCreateParams = new RepObjCreateParams();
            objCreateParams.m_Page = reportPage;
            objCreateParams.m_Style = StyleTable;
            // The table sits in a data band, docked to its top; its rows are produced by the
            // ManualBuild handler attached in CreateTableHeader.
            DataBand dataBand = CreateDataBand(objCreateParams);

            RObjectTable table = new RObjectTable();
            table.Top = TextBlockOffset;
            table.Dock = DockStyle.Top;
            dataBand.Objects.Add(table);

            CreateTableHeader(table, colDataCount);
        }

        void CreateTableHeader(RObjectTable tableObject, int colDataCount)
        {
            // Columns are channel, parameter and unit, then the data columns, then warning and
            // alarm levels.
            tableObject.ColumnCount = colDataCount + FixedColCount;

            int headerRowCount = 2;
            tableObject.RepeatHeaders = true;
            // Four rows: two fixed header rows repeated on each page, and template rows 2 and 3,
            // which ManualBuild refills for every printed row.
            tableObject.RowCount = headerRowCount + 2;
            tableObject.FixedRows = headerRowCount;
            int row = 0;

            // The table indexer takes the column first, so the counter named row walks across
            // columns 0, 1 and 2 of row 0, each spanning both header rows.
            TableCell cell = tableObject[row++, 0];
            cell.Text = ResourceLoaderStr.GetString("MachineVibroStateReportTableCol1");
            cell.RowSpan = 2;

            cell = tableObject[row++, 0];
            cell.Text = ResourceLoaderStr.GetString("MachineVibroStateReportTableCol2");
            cell.RowSpan = 2;

            cell = tableObject[row++, 0];
            cell.Text = ResourceLoaderStr.GetString("MachineVibroStateReportTableCol3");
            cell.RowSpan = 2;

            // Column 3 of row 0 spans all data columns; the loop numbers them 1 to ColDataCount in
            // row 1 below.
            cell = tableObject[row, 0];
            cell.Text = ResourceLoaderStr.GetString("MachineVibroStateReportTableCol4");
            cell.ColSpan = colDataCount;

            for (int i = 0; i < colDataCount; ++i)
            {
                cell = tableObject[row++, 1];
                cell.Text = (i + 1).ToString();
            }

            // After the loop the counter is 3 + ColDataCount. That column of row 0 spans the two
            // trailing columns, which row 1 labels one by one.
            cell = tableObject[row, 0];
            cell.Text = ResourceLoaderStr.GetString("MachineVibroStateReportTableCol56");
            cell.ColSpan = 2;
            cell = tableObject[row++, 1];
            cell.Text = ResourceLoaderStr.GetString("MachineVibroStateReportTableCol5");

            cell = tableObject[row, 1];
            cell.Text = ResourceLoaderStr.GetString("MachineVibroStateReportTableCol6");

            // One ratio per column in order; with ColDataCount 2 the list is 20, 45, 15, 15, 15,
            // 12, 12.
            List<float> ratio = new List<float>() { 20, 45, 15 };
            for (int i = 0; i < colDataCount; ++i)
            {
                ratio.Add(15);
            }
            ratio.Add(12);
            ratio.Add(12);
            tableObject.ColumnsWidthRatio = ratio.ToArray();

            // Every cell, template rows included, gets the cell style and centered text.
            for (int r = 0; r < tableObject.RowCount; ++r)
            {
                tableObject.Rows[r].AutoSize = true;

                for (int c = 0; c < tableObject.ColumnCount; ++c)
                {
                    cell = tableObject[c, r];
                    cell.Style = StyleTableCell;
                    cell.VertAlign = FastReport.VertAlign.Center;
                    cell.HorzAlign = FastReport.HorzAlign.Center;
                    // With expressions off and no brackets, text in square brackets prints as
                    // written instead of being evaluated.
                    cell.AllowExpressions = false;
                    cell.Brackets = String.Empty;
                }
            }

            tableObject.ManualBuild += new EventHandler(table_ManualBuild);
        }

        /// <summary>
        /// Registers the named styles used above: a bordered bold header, centered system name,
        /// bold report name, 10-point sign and cell text, and table and page-number styles.
        /// </summary>
        StyleCollection CreateStyles()
        {
            StyleCollection styles = new StyleCollection();

            StyleExt style = CreateTextBlockStyle(styles, StyleHeaderReportHeader, true, 0f);
            style.TextAlignment = TextAlignment.Center;
            style.ApplyBorder = true;
            style.Border.Lines = BorderLines.All;
            style.Border.Width = 1;
            style.Font = new System.Drawing.Font(style.Font, System.Drawing.FontStyle.Bold);

            style = CreateTextBlockStyle(styles, StyleHeaderSystemName, true, 0f);
            style.TextAlignment = TextAlignment.Center;

            style = CreateTextBlockStyle(styles, StyleHeaderReportName, true, 0f);
            style.TextAlignment = TextAlignment.Center;
            style.Font = new System.Drawing.Font(style.Font, System.Drawing.FontStyle.Bold);

            style = CreateTextBlockStyle(styles, StyleSign, true, 0f);
            style.TextAlignment = TextAlignment.Center;
            style.Font = new System.Drawing.Font(style.Font.FontFamily, 10);

            CreateTextBlockStyle(styles, StyleTable, true, 0f);
            style = CreateTableCellStyle(styles, StyleTableCell);
            style.Font = new System.Drawing.Font(style.Font.FontFamily, 10);

            CreatePageNumberStyle(styles);

            return styles;
        }

        void report_StartReport(object sender, EventArgs e)
        {
            Report report = (Report)sender;
            AlignComponents(report);
        }

        /// <summary>
        /// Gives a single space for null or empty input, so every printed cell is given non-empty
        /// text.
        /// </summary>
        string GetVal(string val)
        {
            if (!String.IsNullOrEmpty(val))
                return val;

            return " ";
        }

        /// <summary>
        /// Runs while the report is prepared. It sets borders on the template cells, prints the two
        /// fixed header rows, then uses template row 2 for the dates and row 3 for the times. The
        /// same two rows are then reused for each parameter of each channel. Each PrintRow prints
        /// the row as it stands, so every property that can differ from the previous row is set
        /// again before printing.
        /// </summary>
        void table_ManualBuild(object sender, EventArgs e)
        {
            RObjectTable dataSource = (RObjectTable)sender;

            //Prepare borders
            int colCount;
            for (colCount = 0; colCount < dataSource.ColumnCount; ++colCount)
            {
                // Bold top edge on header row 0 and bold bottom edge on header row 1, across all
                // columns.
                dataSource[colCount, 0].Border.TopLine.Width = BoldBorderWidth;
                dataSource[colCount, 1].Border.BottomLine.Width = BoldBorderWidth;
            }

            for (colCount = 0; colCount < 3; ++colCount)
            {
                dataSource[colCount, 0].Border.BottomLine.Width = BoldBorderWidth;
            }
            
            // For each row, bold left lines go on columns 0 to 3, and bold left and right lines on
            // the two trailing columns. With ColDataCount 2, c reaches 5, and those lines land on
            // columns 5 and 6.
            for (int r = 0; r < dataSource.RowCount; ++r)
            {
                dataSource[0, r].Border.BottomLine.Width = BoldBorderWidth;

                int c = 0;
                for (int i = 0; i < 3; ++i)
                {
                    dataSource[c++, r].Border.LeftLine.Width = BoldBorderWidth;
                }
                dataSource[c, r].Border.LeftLine.Width = BoldBorderWidth;

                c += m_MachineReportDO.ColDataCount;
                for (int i = 0; i < 2; ++i)
                {
                    dataSource[c, r].Border.LeftLine.Width = BoldBorderWidth;
                    dataSource[c++, r].Border.RightLine.Width = BoldBorderWidth;
                }
            }

            int rows = 0;
            // Prints rows 0 and 1; rows ends at FixedRows, 2, the first template row.
            for (; rows < dataSource.FixedRows; ++rows)
            {
                dataSource.PrintRow(rows);
                dataSource.PrintColumns();
            }

            int lastFixedRow = rows;

            // Column 0 of the date row spans two rows, reaching over the time row printed next.
            dataSource[0, rows].RowSpan = 2;
            for (int i = 0; i < m_Dates.Length; ++i)
            {
                dataSource[i, rows].Text = GetVal(m_Dates[i]);
            }
            dataSource.PrintRow(rows);
            dataSource.PrintColumns();
            ++rows;

            // Bold bottom line under the time row from column 1 on.
            for (int i = 1; i < dataSource.ColumnCount; ++i)
            {
                dataSource[i, rows].Border.BottomLine.Width = BoldBorderWidth;
            }
            for (int i = 0; i < m_Times.Length; ++i)
            {
                dataSource[i, rows].Text = GetVal(m_Times[i]);
            }
            dataSource.PrintRow(rows);
            dataSource.PrintColumns();


            //Rows
            foreach (MachineVibroStateReportChannelDO pChannel in m_MachineReportDO.Channels)
            {
                // A channel with no parameters prints no row.
                for (int p = 0; p < pChannel.Prameters.Count; ++p)
                {
                    // The first parameter uses template row 2, whose column 0 spans two rows when
                    // more parameters follow; later ones use row 3 with span 1. Both spans are set
                    // every time because the templates keep whatever the previous print left.
                    if (p == 0)
                    {
                        rows = lastFixedRow;
                        dataSource[0, rows].RowSpan = (pChannel.Prameters.Count <= 1) ? 1 : 2;
                    }
                    else
                    {
                        rows = lastFixedRow + 1;
                        dataSource[0, rows].RowSpan = 1;
                    }

                    // Only a channel's last parameter gets a bold bottom line; the others are
                    // reset to width 1, since the template row may still hold the bold width.
                    bool lastParam = (p >= pChannel.Prameters.Count - 1);
                    for (int i = 1; i < dataSource.ColumnCount; ++i)   //Don't touch the first column
                    {
                        dataSource[i, rows].Border.BottomLine.Width = lastParam ? BoldBorderWidth : 1;
                    }

                    MachineVibroStateReportPrameterDO parameter = pChannel.Prameters[p];

                    int col = 0;
                    // The channel name is written on every parameter row of the channel.
                    dataSource[col++, rows].Text = GetVal(pChannel.Name);
                    dataSource[col++, rows].Text = GetVal(parameter.Name);
                    dataSource[col++, rows].Text = GetVal(parameter.Unit);

                    //Data
                    for (int v = 0; v < m_MachineReportDO.ColDataCount; ++v)
                    {
                        // Indices past the parameter's value count print a blank cell in the
                        // colors of cell 0,0; values past ColDataCount are never read.
                        if (v >= parameter.Values.Count)
                        {
                            dataSource[col, rows].FillColor = dataSource[0, 0].FillColor; //Auto
                            dataSource[col, rows].TextColor = dataSource[0, 0].TextColor; //Auto
                            dataSource[col++, rows].Text = GetVal(null);
                            continue;
                        }
                        MachineVibroStateReportValueDO pValue = parameter.Values[v];
                        // An unset color falls back to cell 0,0's colors, which stops a color from
                        // an earlier row carrying over in the reused template cell.
                        if (!pValue.BackColor.IsEmpty)
                            dataSource[col, rows].FillColor = pValue.BackColor;
                        else
                            dataSource[col, rows].FillColor = dataSource[0, 0].FillColor; //Auto

                        if (!pValue.ForeColor.IsEmpty)
                            dataSource[col, rows].TextColor = pValue.ForeColor;
                        else
                            dataSource[col, rows].TextColor = dataSource[0, 0].TextColor; //Auto

                        dataSource[col++, rows].Text = GetVal(pValue.Value);
                    }

                    // The two trailing columns after the data.
                    dataSource[col++, rows].Text = GetVal(parameter.WarningLevel);
                    dataSource[col++, rows].Text = GetVal(parameter.AlarmLevel);

                    dataSource.PrintRow(rows);
                    dataSource.PrintColumns();
                }
            }
        }

        /// <summary>
        /// Set by CreateReport and read again by ManualBuild during Prepare, so a helper holds the
        /// state of one report. A second CreateReport on the same instance replaces this state for
        /// any report built earlier.
        /// </summary>
        MachineVibroStateReportDO m_MachineReportDO;
        /// <summary>
        /// One entry per table column, built by CreateDateTimes and printed in the date and time
        /// rows.
        /// </summary>
        string[] m_Dates;
        string[] m_Times;

        /// <summary>
        /// Filler printed in the date and time rows under the non-data columns.
        /// </summary>
        readonly string EmptyStr = "---";
        readonly float BoldBorderWidth = 2;
        /// <summary>
        /// Three leading columns and two trailing columns around the data columns.
        /// </summary>
        readonly static int FixedColCount = 5;
    }
}
