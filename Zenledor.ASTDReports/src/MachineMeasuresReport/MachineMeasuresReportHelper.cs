/*
 * Builds a FastReport report of machine measurements with a header block, a sign band, an optional
 * machine picture and a table that has one three-row block per measurement record. CreateReport
 * stores the data object in a field and precomputes a date string and a time-range string for each
 * record. It then lays out the page and footer, and creates the table template with its five
 * header rows. The table body is not filled here: a ManualBuild handler runs while the report is
 * prepared and, for each record, writes state, date, V/H/A labels and group values into that
 * record's three template rows before printing them. The handlers read the instance fields when
 * the report runs, so a later CreateReport call on the same helper changes what an earlier report
 * prints.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using FastReport;
using FastReport.Engine;
using FastReport.Table;
using FastReport.Utils;
using Zenledor.ASTDReports;


namespace Zenledor.ASTDReports.MachineMeasuresReport
{
    /// <summary>
    /// Style names, TextBlockOffset and the object-creation helpers used below come from the
    /// ReportsHelper hierarchy.
    /// </summary>
    class MachineMeasuresReportHelper : ReportsHelper
    { 
        #region members

        /// <summary>
        /// Data for the report being built. CreateReport sets it, and the table handlers read it
        /// again when the report runs.
        /// </summary>
        private MachineMeasuresReportDO m_MachineReportDO;
        /// <summary>
        /// One date string and one time string per record, index-aligned with RowDataCount and with
        /// each parameter's Values list. CreateDateTimes fills both arrays.
        /// </summary>
        private string[] m_Dates;
        private string[] m_Times;

        /// <summary>
        /// Width given to the bold table borders that separate record blocks, close header cells
        /// and mark the outer edges.
        /// </summary>
        private readonly float BoldBorderWidth = 2;
        #endregion


        #region Public interface
        /// <summary>
        /// Assembles the report in creation order: header, system name, report name, sign band,
        /// optional picture, then the table. CreateDateTimes must run first because the table
        /// handler later reads m_Dates and m_Times. One createParams object is reused for every
        /// created object, and only its style is changed before each call.
        /// </summary>
        public Report CreateReport(MachineMeasuresReportDO machineReportDO)
        {
            m_MachineReportDO = machineReportDO;
            CreateDateTimes();
            Report report = new Report();
            // Alignment of the created components is deferred until the report starts running.
            report.StartReport += new EventHandler(report_StartReport);
            report.Styles = CreateStyles();
            ReportCommonSettings settings = new ReportCommonSettings();
            // The footer's total-pages flag follows the report's DoublePass setting.
            settings.IncludeTotalPagesNumber = report.DoublePass;
            FastReport.ReportPage page = CreateReportPage(report, settings);
            RepObjCreateParams createParams = new RepObjCreateParams();
            createParams.m_Page = page;

            // add header
            UserDataText header = new UserDataText();
            header.m_Text = String.Format(ResourceLoaderStr.GetString("MachineReportHeaderFmt"),
                machineReportDO.CompanyName, machineReportDO.PlantName, machineReportDO.ShopName);
            createParams.m_Style = StyleHeaderReportHeader;
            CreateTextObject(createParams, header, true);

            // machine name
            UserDataText sysname = new UserDataText();
            sysname.m_Text = machineReportDO.SystemName;
            createParams.m_Style = StyleHeaderSystemName;
            FastReport.TextObject sysnameRobj = CreateTextObject(createParams, sysname, true);
            sysnameRobj.Top = TextBlockOffset;

            // report name
            UserDataText name = new UserDataText();
            name.m_Text = String.Format(ResourceLoaderStr.GetString("MachineReportNameFmt"),
                machineReportDO.ReportName, machineReportDO.MachineModel, machineReportDO.MachineId);
            createParams.m_Style = StyleHeaderReportName;
            FastReport.TextObject nameRobj = CreateTextObject(createParams, name, true);
            nameRobj.Top = TextBlockOffset;

            // fill sign part
            createParams.m_Style = StyleSign;
            
            CreateSignDataBand(createParams);

            // add machine model picture (if exists)
            if (machineReportDO.MachineModelPicture != null)
            {
                // An empty style name means the picture band gets no named style.
                createParams.m_Style = "";
                FastReport.DataBand db = CreateDataBand(createParams);
                PictureObject picture = new PictureObject();
                // The image belongs to the data object, so the picture object must not dispose it.
                picture.ShouldDisposeImage = false;
                picture.Top = TextBlockOffset;
                picture.SizeMode = PictureBoxSizeMode.AutoSize;
                picture.Image = machineReportDO.MachineModelPicture;
                db.Objects.Add(picture);
                // Width is capped to the band, and a narrower picture is centred. For example, a
                // 300-wide image in a 700-wide band gets Left = 200.
                picture.MaxWidth = db.Width;
                if (picture.Width < db.Width)
                    picture.Left = (db.Width - picture.Width) / 2;           
            }
            
            // add table element 
            AddTableElement(page, machineReportDO.RowDataCount);
             
            return report;
        }
        #endregion

        #region Private helper-methods
        /// <summary>
        /// For each record index i, finds the earliest and the latest Time among all parameters of
        /// every vibro group and parameter group, and turns them into a date string and a time
        /// string. For example, times 09:15 and 10:40 give the earlier time's date and
        /// "09:15-10:40". A single distinct time 09:15 gives its date and "09:15". No times at all,
        /// or a null Measure, leave both strings empty.
        /// </summary>
        private void CreateDateTimes()
        {
            List<DateTime> lowest = new List<DateTime>();
            List<DateTime> highest = new List<DateTime>();
            for (int i = 0; i < m_MachineReportDO.RowDataCount; i++)
            {
                // These are sentinels: any real time is below MaxValue and above MinValue, so the
                // first real value replaces both.
                lowest.Add(DateTime.MaxValue);
                highest.Add(DateTime.MinValue);
            }

            if (m_MachineReportDO.Measure != null)
            {
                foreach (MachineMeasuresReportGroupDO group in m_MachineReportDO.Measure.VibroGroups)
                {
                    foreach (MachineMeasuresReportColumnDO column in group.Columns)
                    {
                        foreach(MachineMeasuresReportParameterDO param in column.Parameters)
                        {
                            for (int i = 0; i < m_MachineReportDO.RowDataCount; i++)
                            {
                                if (i >= m_MachineReportDO.RowDataCount)
                                    break;
                                // Each parameter needs at least RowDataCount entries in Values
                                // here, or the index is out of range.
                                DateTime dt = param.Values[i].Time;
                                // DateTime.MinValue marks a value that has no time, and such a
                                // value is left out of the range.
                                if (dt != DateTime.MinValue)
                                {
                                    if (lowest[i] > dt)
                                        lowest[i] = dt;
                                    if (highest[i] < dt)
                                        highest[i] = dt;
                                }
                            }
                        }
                    }
                }

                // Parameter groups feed the same per-record range as vibro groups, so one record's
                // time span covers both kinds.
                foreach (MachineMeasuresReportGroupDO group in m_MachineReportDO.Measure.ParamGroups)
                {
                    foreach (MachineMeasuresReportColumnDO column in group.Columns)
                    {
                        foreach (MachineMeasuresReportParameterDO param in column.Parameters)
                        {
                            for (int i = 0; i < m_MachineReportDO.RowDataCount; i++)
                            {
                                if (i >= m_MachineReportDO.RowDataCount)
                                    break;
                                DateTime dt = param.Values[i].Time;
                                if (dt != DateTime.MinValue)
                                {
                                    if (lowest[i] > dt)
                                        lowest[i] = dt;
                                    if (highest[i] < dt)
                                        highest[i] = dt;
                                }
                            }
                        }
                    }
                }
            }
            m_Dates = new string[m_MachineReportDO.RowDataCount];
            m_Times = new string[m_MachineReportDO.RowDataCount];
            for (int i = 0; i < m_MachineReportDO.RowDataCount; i++)
            {
                DateTime low = lowest[i];
                DateTime high = highest[i];
                // Untouched sentinels differ (MaxValue against MinValue), so a record with no
                // times enters this branch and gets empty strings.
                if (low != high)
                {
                    if (low != DateTime.MaxValue && high != DateTime.MinValue)
                    {
                        // Only the earliest time's date is shown, even when the latest time falls
                        // on another day.
                        m_Dates[i] = String.Format("{0:d}", low);
                        m_Times[i] = String.Format("{0:HH:mm}-{1:HH:mm}", low, high);
                    }
                    else
                    {
                        m_Dates[i] = String.Empty;
                        m_Times[i] = String.Empty;
                    }
                }
                else
                {
                    // Reached when every time found for the record is the same instant.
                    m_Dates[i] = String.Format("{0:d}", low);
                    m_Times[i] = String.Format("{0:HH:mm}", low);
                }
            }
        }

        /// <summary>
        /// Creates a page laid out from settings, adds it to the report, and gives it a page-number
        /// footer as wide as the printable area.
        /// </summary>
        private FastReport.ReportPage CreateReportPage(Report report, ReportCommonSettings settings)
        {
            FastReport.ReportPage reportPage = new FastReport.ReportPage();
            ApplyPageLayout(reportPage, settings);
            report.Pages.Add(reportPage);
            // add page footer 
            RepObjCreateParams createParams = new RepObjCreateParams();
            createParams.m_Page = reportPage;
            createParams.m_Style = StylePageNumber;
            RObjectPageFooterBand footerBand = new RObjectPageFooterBand(createParams);
            footerBand.Name = "PageFooter";
            footerBand.Style = StylePageNumber;
            // Print width is derived from the page's paper width minus its margins, so
            // ApplyPageLayout must run before this line.
            footerBand.Width = createParams.GetPrintWidth_px();
            footerBand.IncludeFirstPageNumber = settings.IncludeFirstPageNumber;
            footerBand.IncludeTotalPagesNumber = settings.IncludeTotalPagesNumber;
            reportPage.PageFooter = footerBand;
            return reportPage;
        }

        
        /// <summary>
        /// GetPaperSizeF supplies width and height in millimetres, and landscape swaps them. For
        /// example, 210 by 297 becomes 297 wide and 210 high.
        /// </summary>
        private void ApplyPageLayout(FastReport.ReportPage page, ReportCommonSettings settings)
        {
            SizeF pageSizeInMm = GetPaperSizeF(settings.PaperKind);
            page.Landscape = settings.PaperLandscape;
            if (page.Landscape) 
            {
                page.PaperWidth = pageSizeInMm.Height;
                page.PaperHeight = pageSizeInMm.Width;
            }
            else
            {
                page.PaperWidth = pageSizeInMm.Width;
                page.PaperHeight = pageSizeInMm.Height;
            }
            page.LeftMargin = settings.PaperLeftMargin;
            page.RightMargin = settings.PaperRightMargin;
            page.TopMargin = settings.PaperTopMargin;
            page.BottomMargin = settings.PaperBottomMargin;
        }


        /// <summary>
        /// Places the table in its own data band, docked to the top, and then builds the header.
        /// colDataCount receives RowDataCount and becomes the number of three-row record blocks.
        /// The table is added to the band before CreateTableHeader because setting
        /// ColumnsWidthRatio sizes the columns from the parent band's width.
        /// </summary>
        private void AddTableElement(FastReport.ReportPage reportPage, int colDataCount)
        {
            RepObjCreateParams createParams = new RepObjCreateParams();
            createParams.m_Page = reportPage;
            createParams.m_Style = StyleTable;
            FastReport.DataBand db = CreateDataBand(createParams);
            RObjectTable table = new RObjectTable();
            table.Top = TextBlockOffset;
            table.Dock = DockStyle.Top;
            db.Objects.Add(table);
            CreateTableHeader(table, colDataCount);
        }

        /// <summary>
        /// Leading columns ahead of the group data: state, date/time, and the V/H/A label column.
        /// </summary>
        private static readonly int FixedColCount = 3;
        /// <summary>
        /// Sizes the table as FixedColCount plus one column per group column, with five header rows
        /// plus three rows per record; for example, two records give 11 rows. When Measure is null
        /// it returns before any sizing, so the table gets no rows, no columns and no ManualBuild
        /// handler.
        /// </summary>
        private void CreateTableHeader(RObjectTable tableObject, int dataCount)
        {
            int headerRowCount = 5;
            //calc column count
            int colCount = 0;
            if (m_MachineReportDO.Measure == null)
                return;
            foreach (MachineMeasuresReportGroupDO group in m_MachineReportDO.Measure.VibroGroups)
            {
                colCount += group.Columns.Count;
            }
            foreach (MachineMeasuresReportGroupDO group in m_MachineReportDO.Measure.ParamGroups)
            {
                colCount += group.Columns.Count;
            }
            // create header
            tableObject.ColumnCount = FixedColCount + colCount;
            // RepeatHeaders works on the first FixedRows rows, which are the five header rows
            // here.
            tableObject.RepeatHeaders = true;
            tableObject.RowCount = headerRowCount + (3 * dataCount);
            tableObject.FixedRows = headerRowCount;
            int col = 0;
            {
                // Each fixed column heading spans all five header rows.
                TableCell tc = tableObject[col++, 0];
                tc.Text = ResourceLoaderStr.GetString("MachineMeasuresReportTableCol1");
                tc.RowSpan = headerRowCount;
                tc.Border.BottomLine.Width = BoldBorderWidth;

                tc = tableObject[col++, 0];
                tc.Text = ResourceLoaderStr.GetString("MachineMeasuresReportTableCol2");
                tc.RowSpan = headerRowCount;
                tc.Border.BottomLine.Width = BoldBorderWidth;

                tc = tableObject[col++, 0];
                tc.Text = ResourceLoaderStr.GetString("MachineMeasuresReportTableCol3");
                tc.RowSpan = headerRowCount;
                tc.Border.BottomLine.Width = BoldBorderWidth;

                // Vibro

                foreach (MachineMeasuresReportGroupDO group in m_MachineReportDO.Measure.VibroGroups)
                {
                    // A vibro group name covers rows 0-1 across the group's columns, and each
                    // column name then spans rows 2-4.
                    tc = tableObject[col, 0];
                    tc.Text = group.Name;
                    tc.ColSpan = group.Columns.Count;
                    tc.RowSpan = 2;
               
                    foreach (MachineMeasuresReportColumnDO column in group.Columns)
                    {
                        tc = tableObject[col++, 2];
                        tc.Text = column.Name;
                        tc.RowSpan = 3;
                        tc.Border.BottomLine.Width = BoldBorderWidth;
                    }

                }

                foreach (MachineMeasuresReportGroupDO group in m_MachineReportDO.Measure.ParamGroups)
                {
                    // A parameter group name takes only row 0, so its column names span rows 1-4.
                    tc = tableObject[col, 0];
                    tc.Text = group.Name;
                    tc.ColSpan = group.Columns.Count;
                    tc.RowSpan = 1;
                    
                    foreach (MachineMeasuresReportColumnDO column in group.Columns)
                    {
                        tc = tableObject[col++, 1];
                        tc.Text = column.Name;
                        tc.RowSpan = 4;
                        tc.Border.BottomLine.Width = BoldBorderWidth;
                    }

                }

                // Relative widths are 25, 20 and 15 for the fixed columns and 20 for each data
                // column. With two data columns the total is 100, so the first column gets a
                // quarter of the available width. ColumnCount must already be set, because the
                // setter sizes every existing column from this array.
                List<float> columnsWidth = new List<float>();
                columnsWidth.Add(25);
                columnsWidth.Add(20);
                columnsWidth.Add(15);
                
                for(int i = 0; i < colCount; i++)
                {
                    columnsWidth.Add(20);
                }
                tableObject.ColumnsWidthRatio = columnsWidth.ToArray();

                // initialize row/col properties
                for (int i = 0; i < tableObject.RowCount; i++)
                {
                    // Runs after the spans are set and covers every row, including the record rows
                    // filled later. Turning off expressions and clearing Brackets keeps cell text
                    // from being evaluated as FastReport expressions.
                    tableObject.Rows[i].AutoSize = true;
                    for (int j = 0; j < tableObject.ColumnCount; j++)
                    {
                        TableCell cell = tableObject[j, i];
                        cell.Style = StyleTableCell;
                        cell.VertAlign = VertAlign.Center;
                        cell.HorzAlign = HorzAlign.Center;
                        cell.AllowExpressions = false;
                        cell.Brackets = "";
                    }
                }
                // Body rows are produced by this handler while the report is built, not from a
                // data source.
                tableObject.ManualBuild += new EventHandler(table_ManualBuild);
            }

        }
        #region Style builders

        /// <summary>
        /// Registers the named styles used by the objects above; each builder returns the new style
        /// so it can be adjusted. Fonts are rebuilt because a Font cannot be changed: the bold
        /// variants keep their size, and the sign and cell styles keep their family at size 10.
        /// </summary>
        private StyleCollection CreateStyles()
        {
            StyleCollection styles = new StyleCollection();
            StyleExt actualStyle;
            //report header                   
            actualStyle = CreateTextBlockStyle(styles, StyleHeaderReportHeader, true, 0);
            actualStyle.TextAlignment = TextAlignment.Center;
            actualStyle.ApplyBorder = true;
            actualStyle.Border.Lines = BorderLines.Left | BorderLines.Right | BorderLines.Top | BorderLines.Bottom;
            actualStyle.Border.Width = 1;
            actualStyle.Font = new Font(actualStyle.Font, FontStyle.Bold);

            actualStyle = CreateTextBlockStyle(styles, StyleHeaderSystemName, true, 0);
            actualStyle.TextAlignment = TextAlignment.Center;

            actualStyle = CreateTextBlockStyle(styles, StyleHeaderReportName, true, 0);
            actualStyle.TextAlignment = TextAlignment.Center;
            actualStyle.Font = new Font(actualStyle.Font, FontStyle.Bold);

            actualStyle = CreateTextBlockStyle(styles, StyleSign, true, 0);
            actualStyle.TextAlignment = TextAlignment.Center;
            actualStyle.Font = new Font(actualStyle.Font.FontFamily, 10);

            //table
            CreateTextBlockStyle(styles, StyleTable, true, 0);

            actualStyle = CreateTableCellStyle(styles, StyleTableCell);
            actualStyle.Font = new Font(actualStyle.Font.FontFamily, 10);

            CreatePageNumberStyle(styles);
            return styles;
        }

        #endregion

        #region Events handlers
        private void report_StartReport(object sender, EventArgs e)
        {
            // The report to align is taken from the event sender.
            Report report = (Report)sender;
            AlignComponents(report);
        }
        #endregion

        #region Table manipulety
        /// <summary>
        /// Returns a single space for null or empty text, and otherwise the text unchanged.
        /// </summary>
        private string GetVal(string val)
        {
            if (!String.IsNullOrEmpty(val))
                return val;
            return " ";
        }
        /// <summary>
        /// Writes one value and its colours into a cell. An empty Color falls back to the matching
        /// colour of cell [0, 0], the first header cell.
        /// </summary>
        private void table_PrintParameter(RObjectTable table, int col, int row, MachineMeasuresReportValueDO value)
        {
            TableCell cell = table[col, row];
            cell.Text = GetVal(value.Value);
            Color bgColor = value.BackColor;
            if (!bgColor.IsEmpty)
                cell.FillColor = value.BackColor;
            else
                cell.FillColor = table[0, 0].FillColor;
            if (!value.ForeColor.IsEmpty)
                cell.TextColor = value.ForeColor;
            else
                cell.TextColor = table[0, 0].TextColor;

        }
        /// <summary>
        /// Fills the vibro columns starting at col. Each column's parameters go to successive rows
        /// from row, so the first three line up with the V, H and A label rows. Returns the next
        /// free column, which is where the parameter groups start.
        /// </summary>
        private int table_PrintVibroGroup(int index, RObjectTable table, int col, int row)
        {
            foreach (MachineMeasuresReportGroupDO group in m_MachineReportDO.Measure.VibroGroups)
            {
                foreach (MachineMeasuresReportColumnDO column in group.Columns)
                {
                    int localrow = row;
                    foreach (MachineMeasuresReportParameterDO param in column.Parameters)
                    {
                        table_PrintParameter(table, col, localrow++, param.Values[index]);
                    }
                    // A bold line under the block's third row closes this record in the column.
                    table[col++, row + 2].Border.BottomLine.Width = BoldBorderWidth;
                }

            }
            return col;
        }
        /// <summary>
        /// Gives each parameter-group column one cell that spans the record's three rows and holds
        /// all of its parameters' values separated by line breaks. A parameter with too few values
        /// adds no text but still gets its separator: a value "12" followed by a missing one gives
        /// "12" and a line break. Returns the next free column.
        /// </summary>
        private int table_PrintParamGroup(int index, RObjectTable table, int col, int row)
        {
            foreach (MachineMeasuresReportGroupDO group in m_MachineReportDO.Measure.ParamGroups)
            {
                foreach (MachineMeasuresReportColumnDO column in group.Columns)
                {
                    string gval = "";
                    for (int i = 0; i < column.Parameters.Count; i++)
                    {
                        if (i != 0)
                            gval += "\n";
                        if (column.Parameters[i].Values.Count > index)
                            gval += GetVal(column.Parameters[i].Values[index].Value);
                    }
                    TableCell cell = table[col++, row];
                    cell.Text = gval;
                    cell.RowSpan = 3;
                    cell.Border.BottomLine.Width = BoldBorderWidth;
                }

            }
            return col;
        }
        /// <summary>
        /// Fills the three template rows that start at curRow for record index. State and date/time
        /// go in the first two columns, spanning all three rows. The V/H/A labels run down column
        /// 2, and the group values follow from column FixedColCount onward.
        /// </summary>
        private void table_PrintMeasure(int index, RObjectTable table, int curRow)
        {
            int col = 0;
//State
            table_PrintParameter(table, col++, curRow, m_MachineReportDO.Measure.VibroState.Values[index]);
//Date
            table[col++, curRow].Text = m_Dates[index] + "\n" + m_Times[index];           

            // Applies the three-row span and the bold bottom line to the columns written so far,
            // columns 0 and 1.
            for (int a = 0; a < col; a++)
            {
                table[a, curRow].RowSpan = 3;
                table[a, curRow].Border.BottomLine.Width = BoldBorderWidth;
            }
//Freq Names
            table[col, curRow].Text = ResourceLoaderStr.GetString("MachineMeasuresReportV");
            table[col, curRow + 1].Text = ResourceLoaderStr.GetString("MachineMeasuresReportH");
            table[col, curRow + 2].Text = ResourceLoaderStr.GetString("MachineMeasuresReportA");
            table[col, curRow + 2].Border.BottomLine.Width = BoldBorderWidth;
            // Moves past the label column to the first data column.
            col = FixedColCount;
//Groups
            col = table_PrintVibroGroup(index, table, col, curRow);
            col = table_PrintParamGroup(index, table, col, curRow);
        }

        /// <summary>
        /// Sets bold borders on the template. These are the top edge of row 0, the bottoms of the
        /// header cells, and, on every row, the left edges of the first four columns and of the
        /// first parameter-group column plus the right edge of the last column.
        /// </summary>
        private void table_BuildBorder(RObjectTable table)
        {
            int maxCol = table.ColumnCount - 1;
            int maxRow = table.RowCount - 1;
            for (int i = 0; i <= maxCol; i++)
            {
                table[i, 0].Border.TopLine.Width = BoldBorderWidth;
            }
            for (int i = 0; i < FixedColCount; i++)
            {
                table[i, 0].Border.BottomLine.Width = BoldBorderWidth;
            }
            int col = FixedColCount;
            foreach (MachineMeasuresReportGroupDO group in m_MachineReportDO.Measure.VibroGroups)
            {
                foreach (MachineMeasuresReportColumnDO column in group.Columns)
                {
                    table[col++, 2].Border.BottomLine.Width = BoldBorderWidth;
                }
            }
            // attachCol is the first parameter-group column. lastCol ends as the first column of
            // the last parameter group, whose row-0 cell spans that whole group.
            int attachCol = col;
            int lastCol = col;
            foreach (MachineMeasuresReportGroupDO group in m_MachineReportDO.Measure.ParamGroups)
            {
                lastCol = col;
                foreach (MachineMeasuresReportColumnDO column in group.Columns)
                {
                    table[col++, 1].Border.BottomLine.Width = BoldBorderWidth;
                }
            }
            table[lastCol, 0].Border.RightLine.Width = BoldBorderWidth;

            for (int i = 0; i < table.RowCount; i++)
            {
                // The bound includes column FixedColCount, the first data column.
                for (int a = 0; a <= FixedColCount; a++)
                {
                    table[a, i].Border.LeftLine.Width = BoldBorderWidth;
                }
                table[attachCol, i].Border.LeftLine.Width = BoldBorderWidth;
                table[maxCol, i].Border.RightLine.Width = BoldBorderWidth;
            }

        }

        /// <summary>
        /// Builds the table at report time: borders first, then the FixedRows header rows, then
        /// three rows per record. Row index i continues from the header, so record a uses template
        /// rows 5 + 3a to 7 + 3a. table_PrintMeasure must fill those rows before they are printed,
        /// and each PrintRow is followed by PrintColumns to output that row.
        /// </summary>
        private void table_ManualBuild(object sender, EventArgs e)
        {
            RObjectTable table = (RObjectTable)sender;
            ReportEngine engine = table.Report.Engine;
            table_BuildBorder(table);
            int i;
            for (i = 0; i < table.FixedRows; i++)
            {
                table.PrintRow(i);
                table.PrintColumns();
            }
            for( int a=0; a < m_MachineReportDO.RowDataCount; a++)
            {
                table_PrintMeasure(a, table, i);
                table.PrintRow(i++);
                table.PrintColumns();
                table.PrintRow(i++);
                table.PrintColumns();
                table.PrintRow(i++);
                table.PrintColumns();
            }
        }
        #endregion

        #endregion
    }
}
