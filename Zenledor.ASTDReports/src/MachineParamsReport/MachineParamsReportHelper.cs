/*
 * Lays out the machine-parameters report from a MachineParamsReportDO. CreateReport stores the
 * data object and precomputes date and time captions for each value column. It then adds styles, a
 * page with a footer, three header text bands, a sign band and a band holding a table. At build
 * time the table gets only its two header rows and one template row. The data rows are printed
 * later in the ManualBuild handler, which rewrites that template row for each output line from the
 * stored data object and the m_Dates and m_Times arrays.
 */
#region [ using ]

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Zenledor.ASTDReports;

using FastReport;
using FastReport.Table;
using FastReport.Utils;
using FastReport.Data;

#endregion

namespace Zenledor.ASTDReports.MachineParamsReport
{
    internal class MachineParamsReportHelper : ReportsHelper
    {
        #region [ Fields ]

        /// <summary>
        /// Set by CreateReport and read later by CreateDateTimes and table_ManualBuild, so one
        /// helper instance serves one report at a time.
        /// </summary>
        private MachineParamsReportDO m_MachineReportDO;

        /// <summary>
        /// Columns besides the value columns: name, symbol and unit on the left, and requirements
        /// as the last column.
        /// </summary>
        private static readonly int FixedColCount = 4;
        #endregion


        #region [ Public methods ]-------------------------------------------------

        public Report CreateReport(MachineParamsReportDO machineReportDO)
        {
            m_MachineReportDO = machineReportDO;

            // Must follow the assignment above, since it reads ColDataCount, Groups and Strings
            // from the stored data object.
            CreateDateTimes();

            Report report = new Report();
            // At report start the handler widens every band to the print width and realigns table
            // columns.
            report.StartReport += new EventHandler(report_StartReport);
            report.Styles = CreateStyles();

            ReportCommonSettings settings = new ReportCommonSettings();
            // Total page numbers in the footer follow the report's DoublePass setting.
            settings.IncludeTotalPagesNumber = report.DoublePass;

            ReportPage page = CreateReportPage(report, settings);

            RepObjCreateParams createParams = new RepObjCreateParams();
            createParams.m_Page = page;

            UserDataText headerTitle = new UserDataText();
            headerTitle.m_Text = string.Format(ResourceLoaderStr.GetString("MachineReportHeaderFmt"),
                                                machineReportDO.CompanyName,
                                                machineReportDO.PlantName,
                                                machineReportDO.ShopName);
            // The same createParams is reused for every header object. Only m_Style changes, so it
            // has to be set before each call.
            createParams.m_Style = StyleHeaderReportHeader;
            CreateTextObject(createParams, headerTitle, true);

            UserDataText textSn = new UserDataText();
            textSn.m_Text = machineReportDO.SystemName;
            createParams.m_Style = StyleHeaderSystemName;
            FastReport.TextObject textObjSN = CreateTextObject(createParams, textSn, true);
            // Each text object sits in its own band, so this Top only leaves a gap above the text
            // inside that band.
            textObjSN.Top = TextBlockOffset;

            UserDataText textRN = new UserDataText();
            textRN.m_Text = string.Format(ResourceLoaderStr.GetString("MachineReportNameFmt"),
                                          machineReportDO.ReportName,
                                          machineReportDO.MachineModel,
                                          machineReportDO.MachineId);
            createParams.m_Style = StyleHeaderReportName;
            FastReport.TextObject textObjRN = CreateTextObject(createParams, textRN, true);
            textObjRN.Top = TextBlockOffset;

            createParams.m_Style = StyleSign;
            // Adds the right-aligned line with the report's creation date and time.
            CreateSignDataBand(createParams);

            // The table band is added last, so it prints after the header and sign bands.
            AddTableElement(page, machineReportDO.ColDataCount);

            return report;
        }


        #endregion


        #region [ Private methods ]

        /// <summary>
        /// Fills m_Dates and m_Times with one entry per table column, for the date row and time row
        /// printed under the header. For each value column i it takes the earliest and latest Time
        /// over every parameter's i-th value, skipping unset times. Example: column 0 holding 08:00
        /// and 09:30 on one day gives m_Dates[3] as that date and m_Times[3] as "08:00-09:30". A
        /// single distinct time gives just "08:00", and a column with no times gets empty strings.
        /// </summary>
        private void CreateDateTimes()
        {
            List<DateTime> minDateTimes = new List<DateTime>();
            List<DateTime> maxDateTimes = new List<DateTime>();
            for (int i = 0; i < m_MachineReportDO.ColDataCount; i++)
            {
                // The sentinels are chosen so that the first real time replaces both the minimum
                // and the maximum.
                minDateTimes.Add(DateTime.MaxValue);
                maxDateTimes.Add(DateTime.MinValue);
            }

            foreach (MachineParamsReportGroupDO groupDO in m_MachineReportDO.Groups)
            {
                foreach (MachineParamsReportPrameterDO prameterDO in groupDO.Prameters)
                {
                    for (int i = 0; i < prameterDO.Values.Count; i++)
                    {
                        // Values beyond ColDataCount have no column and are not counted.
                        if (i >= m_MachineReportDO.ColDataCount)
                        {
                            break;
                        }
                        DateTime dateTime = prameterDO.Values[i].Time;
                        if (dateTime != DateTime.MinValue)
                        {
                            if (minDateTimes[i] > dateTime) minDateTimes[i] = dateTime;
                            if (maxDateTimes[i] < dateTime) maxDateTimes[i] = dateTime;
                        }
                    }
                }
            }

            // Index 0 holds the row caption and indices 1 and 2 are blank under the symbol and
            // unit columns. Indices 3 up to ColDataCount+2 hold value columns, and the last index
            // sits under requirements.
            m_Dates = new string[m_MachineReportDO.ColDataCount + FixedColCount];
            m_Dates[0] = m_MachineReportDO.Strings != null && m_MachineReportDO.Strings.Length > 0 ? m_MachineReportDO.Strings[0] : string.Empty;
            m_Dates[1] = string.Empty;
            m_Dates[2] = string.Empty;

            m_Times = new string[m_MachineReportDO.ColDataCount + FixedColCount];
            m_Times[0] = m_MachineReportDO.Strings != null && m_MachineReportDO.Strings.Length > 1 ? m_MachineReportDO.Strings[1] : string.Empty;
            m_Times[1] = string.Empty;
            m_Times[2] = string.Empty;
            {
                for (int i = 0; i < m_MachineReportDO.ColDataCount; i++)
                {
                    DateTime min = minDateTimes[i];
                    DateTime max = maxDateTimes[i];

                    // Unequal bounds mean either a real range or a column with no times at all.
                    // Any real time updates both bounds, so if one sentinel remains, both do.
                    if (min != max)
                    {
                        if (min != DateTime.MaxValue && max != DateTime.MinValue)
                        {
                            // Only the earliest date is shown, in the current culture's short date
                            // format, even if the range spans several days.
                            m_Dates[i + 3] = string.Format("{0:d}", min);
                            m_Times[i + 3] = string.Format("{0:HH:mm}-{1:HH:mm}", min, max);
                        }
                        else
                        {
                            m_Dates[i + 3] = string.Empty;
                            m_Times[i + 3] = string.Empty;
                        }
                    }
                    else
                    {
                        // Equal bounds mean exactly one distinct time. Both bounds can't still be
                        // sentinels here, because MinValue differs from MaxValue.
                        m_Dates[i + 3] = string.Format("{0:d}", min);
                        m_Times[i + 3] = string.Format("{0:HH:mm}", min);
                    }
                }

                // The requirements column stays blank in both rows.
                m_Dates[m_Dates.Length - 1] = string.Empty;
                m_Times[m_Times.Length - 1] = string.Empty;
            }

        }

        /// <summary>
        /// Creates a page sized from the settings, adds it to the report, and attaches a footer in
        /// StylePageNumber whose page-number options come from the settings.
        /// </summary>
        private ReportPage CreateReportPage(Report report, ReportCommonSettings settings)
        {
            ReportPage page = new ReportPage();

            ApplyPageLayout(page, settings);

            report.Pages.Add(page);

            RepObjCreateParams createParams = new RepObjCreateParams();
            createParams.m_Page = page;

            createParams.m_Style = StylePageNumber;
            RObjectPageFooterBand footer = new RObjectPageFooterBand(createParams);
            footer.Name = "PageFooter";
            footer.Style = StylePageNumber;
            footer.Width = createParams.GetPrintWidth_px();
            footer.IncludeFirstPageNumber = settings.IncludeFirstPageNumber;
            footer.IncludeTotalPagesNumber = settings.IncludeTotalPagesNumber;
            page.PageFooter = footer;

            return page;
        }

        /// <summary>
        /// GetPaperSizeF gives portrait width and height in millimetres, and landscape swaps them.
        /// Example: 210 x 297 becomes 297 wide and 210 high.
        /// </summary>
        private void ApplyPageLayout(ReportPage page, ReportCommonSettings settings)
        {
            SizeF paperSize = GetPaperSizeF(settings.PaperKind);
            page.Landscape = settings.PaperLandscape;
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

        /// <summary>
        /// Gives the table its own data band after the header and sign bands, with the table docked
        /// to the band's top.
        /// </summary>
        private void AddTableElement(ReportPage reportPage, int colDataCount)
        {
            RepObjCreateParams createParams = new RepObjCreateParams();
            createParams.m_Page = reportPage;

            createParams.m_Style = StyleTable;
            DataBand band = CreateDataBand(createParams);

            RObjectTable tableObject = new RObjectTable();
            tableObject.Top = TextBlockOffset;
            tableObject.Dock = DockStyle.Top;
            band.Objects.Add(tableObject);

            CreateTableHeader(tableObject, colDataCount);
        }

        /// <summary>
        /// Sets up two header rows plus one template row. In row 0, the three left captions and the
        /// requirements caption each span both rows, and one caption spans all value columns. Row 1
        /// numbers the value columns from 1. Example: colDataCount 3 gives 7 columns, with value
        /// columns 3 to 5 numbered 1, 2 and 3 and requirements in column 6.
        /// </summary>
        private void CreateTableHeader(RObjectTable tableObject, int colDataCount)
        {
            tableObject.ColumnCount = colDataCount + FixedColCount;
            int headerRows = 2;
            // With FixedRows at 2, the two header rows are the ones repeated when the table
            // continues on a new page.
            tableObject.RepeatHeaders = true;
            // The third row is the template that table_ManualBuild rewrites and prints for every
            // data line.
            tableObject.RowCount = headerRows + 1;
            tableObject.FixedRows = headerRows;

            int col = 0;
            FastReport.Table.TableCell cell = tableObject[col++, 0];
            cell.Text = ResourceLoaderStr.GetString("MachineParamsReportTableCol1");
            cell.RowSpan = 2;

            cell = tableObject[col++, 0];
            cell.Text = ResourceLoaderStr.GetString("MachineParamsReportTableCol2");
            cell.RowSpan = 2;

            cell = tableObject[col++, 0];
            cell.Text = ResourceLoaderStr.GetString("MachineParamsReportTableCol3");
            cell.RowSpan = 2;

            // col isn't advanced here: the spanning caption starts at the first value column, and
            // the loop below walks col across the value columns in row 1.
            cell = tableObject[col, 0];
            cell.Text = ResourceLoaderStr.GetString("MachineParamsReportTableCol4");
            cell.ColSpan = colDataCount;
            for (int i = 0; i < colDataCount; i++)
            {
                cell = tableObject[col++, 1];
                cell.Text = (i + 1).ToString();
            }

            // After the loop, col points at the last column.
            cell = tableObject[col++, 0];
            cell.Text = ResourceLoaderStr.GetString("MachineParamsReportTableCol5");
            cell.RowSpan = 2;

            // One ratio per column: 50 for the name column and 15 for every other column. The list
            // length must equal ColumnCount, which is 3 + colDataCount + 1.
            List<float> columnWidth = new List<float>() { 50, 15, 15};
            for (int i = 0; i < colDataCount; i++) columnWidth.Add(15);
            columnWidth.Add(15);
            tableObject.ColumnsWidthRatio = columnWidth.ToArray();

            for (int i = 0; i < tableObject.RowCount; i++)
            {
                tableObject.Rows[i].AutoSize = true;

                for (int j = 0; j < tableObject.ColumnCount; j++)
                {
                    TableCell tc = tableObject[j, i];

                    tc.Style = StyleTableCell;
                    tc.VertAlign = VertAlign.Center;
                    tc.HorzAlign = HorzAlign.Center;
                    // Expressions are off and brackets are empty, so cell text containing brackets
                    // prints as written.
                    tc.AllowExpressions = false;
                    tc.Brackets = string.Empty;
                }
            }

            // All data rows are emitted by table_ManualBuild when the report is prepared.
            tableObject.ManualBuild += new EventHandler(table_ManualBuild);
        }

        /// <summary>
        /// Registers the named styles that the header, sign, table and footer objects refer to by
        /// name. Each name comes from a base-class constant, so objects and styles stay matched.
        /// </summary>
        private StyleCollection CreateStyles()
        {
            StyleCollection styles = new StyleCollection();
            StyleExt styleExt = new StyleExt();

            styleExt = CreateTextBlockStyle(styles, StyleHeaderReportHeader, true, 0);
            styleExt.TextAlignment = TextAlignment.Center;
            styleExt.ApplyBorder = true;
            styleExt.Border.Lines = BorderLines.All;
            styleExt.Border.Width = 1;
            styleExt.Font = new Font(styleExt.Font, FontStyle.Bold); ;

            styleExt = CreateTextBlockStyle(styles, StyleHeaderSystemName, true, 0);
            styleExt.TextAlignment = TextAlignment.Center;

            styleExt = CreateTextBlockStyle(styles, StyleHeaderReportName, true, 0);
            styleExt.TextAlignment = TextAlignment.Center;
            styleExt.Font = new Font(styleExt.Font, FontStyle.Bold);

            styleExt = CreateTextBlockStyle(styles, StyleSign, true, 0);
            styleExt.TextAlignment = TextAlignment.Center;
            styleExt.Font = new Font(styleExt.Font.FontFamily, 10);

            styleExt = CreateTextBlockStyle(styles, StyleTable, true, 0);

            styleExt = CreateTableCellStyle(styles, StyleTableCell);
            styleExt.Font = new Font(styleExt.Font.FontFamily, 10);

            styleExt = CreatePageNumberStyle(styles);
            return styles;
        }

        /// <summary>
        /// Runs when report preparation starts, after the layout is complete, so band widths and
        /// table columns are aligned to the final page.
        /// </summary>
        private void report_StartReport(object sender, EventArgs e)
        {
            Report report = (Report)sender;

            AlignComponents(report);
        }

        /// <summary>
        /// Every cell text in table_ManualBuild passes through here, so null or empty values become
        /// a single space.
        /// </summary>
        private string GetVal(string val)
        {
            if (!string.IsNullOrEmpty(val))
            {
                return val;
            }
            return " "; //String.Empty dosen`t work !
        }

        /// <summary>
        /// Captions for the date row and time row, one per table column, filled by CreateDateTimes.
        /// </summary>
        private string[] m_Dates;
        private string[] m_Times;
        /// <summary>
        /// Prints the table one output row at a time, reusing the template row. Each PrintRow and
        /// PrintColumns pair emits the template with its current contents, so the template is
        /// rewritten before each pair. The order is the two header rows, the date row, the time
        /// row, then for each group a bold title row spanning all columns, followed by one row per
        /// parameter.
        /// </summary>
        private void table_ManualBuild(object sender, EventArgs e)
        {
            RObjectTable table = (RObjectTable)sender;

            FastReport.Engine.ReportEngine engine = table.Report.Engine;


            int row = 0;
            // After this loop, row equals FixedRows (2), the index of the template row.
            for (; row < table.FixedRows; row++)
            {
                table.PrintRow(row);
                table.PrintColumns();
            }

            for (int col = 0; col < m_Dates.Length; col++)
            {
                table[col, row].Text = GetVal(m_Dates[col]);
            }
            table.PrintRow(row);
            table.PrintColumns();

            for (int col = 0; col < m_Times.Length; col++)
            {
                table[col, row].Text = GetVal(m_Times[col]);
            }
            table.PrintRow(row);
            table.PrintColumns();

            // Bold copy of the template font, used for group title rows.
            Font fontBold = new Font(table[0, row].Font, FontStyle.Bold );

            foreach (MachineParamsReportGroupDO groupDO in m_MachineReportDO.Groups)
            {
                // The group title uses the whole row, and KeepRows 2 keeps it together with the
                // following row.
                table[0, row].ColSpan = table.ColumnCount;
                table.Rows[row].KeepRows = 2;

                table[0, row].Text = GetVal(groupDO.Name);
                table[0, row].Font = fontBold;

                table.PrintRow(row);
                table.PrintColumns();

                foreach (MachineParamsReportPrameterDO prameterDO in groupDO.Prameters)
                {
                    // Undoes the group-title span, keep setting and bold font on the shared
                    // template before a parameter row is written. Column 1 never gets the bold
                    // font, so its font serves as the normal one.
                    table[0, row].ColSpan = 1;
                    table.Rows[row].KeepRows = 0;

                    table[0, row].Font = table[1, row].Font;

                    int col = 0;
                    table[col++, row].Text = GetVal(prameterDO.Name);
                    table[col++, row].Text = GetVal(prameterDO.Symbol);
                    table[col++, row].Text = GetVal(prameterDO.Unit);
                    foreach (MachineParamsReportValueDO valueDO in prameterDO.Values)
                    {
                        // Stops before the last column, which is kept for requirements. Surplus
                        // values are dropped.
                        if (col >= table.ColumnCount - 1)
                        {
                            break;
                        }
                        // Without the reset to the header cell's colors, a color set for an
                        // earlier row would carry over in the shared template cell.
                        if (!valueDO.BackColor.IsEmpty)
                        {
                            table[col, row].FillColor = valueDO.BackColor;
                        }
                        else
                        {
                            table[col, row].FillColor = table[0, 0].FillColor;
                        }
                        if (!valueDO.ForeColor.IsEmpty)
                        {
                            table[col, row].TextColor = valueDO.ForeColor;
                        }
                        else
                        {
                            table[col, row].TextColor = table[0, 0].TextColor;
                        }
                        table[col++, row].Text = GetVal(valueDO.Value);
                    }
                    // When a parameter has fewer values than value columns, the remaining cells
                    // are blanked and their colors reset.
                    for (; col < table.ColumnCount - 1; col++)
                    {
                        table[col, row].FillColor = table[0, 0].FillColor;
                        table[col, row].TextColor = table[0, 0].TextColor;
                        table[col, row].Text = GetVal(null);
                    }
                    // Requirements always go in the last column.
                    table[col++, row].Text = GetVal(prameterDO.Requirements);

                    table.PrintRow(row);
                    table.PrintColumns();

                }
            }
            // Disposed only after the last group row has been printed.
            fontBold.Dispose();
        }

        #endregion

    }
}
