/*
 * Builds each of the four report types from hand-filled data objects into a temp PDF and checks
 * the page text read back with PdfPig. PagesText strips all whitespace from each page and
 * AssertContains strips spaces from the expected parts, so expectations can be written readably
 * and still match the compacted text. ParamsDO makes a params report with a chosen number of
 * groups, each holding one parameter with two values an hour apart and two value columns. Tests
 * vary the groups, values and parameters to check paging, dropped extra values and blank cells.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;
using Zenledor.ASTDReports.MachineMeasuresReport;
using Zenledor.ASTDReports.MachineParamsReport;
using Zenledor.ASTDReports.MachineTechStateReport;
using Zenledor.ASTDReports.MachineVibroStateReport;

namespace Zenledor.Tests
{
    /// <summary>
    /// Builds the reports through the FastReport stand-in (stubs/FastReport) and reads the PDF's
    /// text back. Needs the printer stand-in: stubs/ReportPrinter/start.sh (.ci/run starts it).
    /// </summary>
    public class ASTDReportsTests : IDisposable
    {
        /// <summary>
        /// A fixed time keeps the printed times known: T0 prints as 08:15 and T0 plus one hour as
        /// 09:15.
        /// </summary>
        private static readonly DateTime T0 = new DateTime(2026, 3, 2, 8, 15, 0);
        /// <summary>
        /// A unique file per test instance; Dispose deletes it afterwards.
        /// </summary>
        private readonly string m_File = Path.Combine(Path.GetTempPath(), "report_" + Guid.NewGuid().ToString("N") + ".pdf");

        public void Dispose()
        {
            File.Delete(m_File);
        }

        /// <summary>The text of each page, without spaces and line breaks.</summary>
        private List<string> PagesText()
        {
            using (UglyToad.PdfPig.PdfDocument pdf = UglyToad.PdfPig.PdfDocument.Open(m_File))
            {
                // One string per page, so tests can count pages and check what lands on each.
                return pdf.GetPages().Select(p => new string(p.Text.Where(c => !char.IsWhiteSpace(c)).ToArray())).ToList();
            }
        }

        private static void AssertContains(string text, params string[] parts)
        {
            // Only spaces are removed from the expected parts, matching the compaction of the page
            // text.
            foreach (string part in parts) Assert.Contains(part.Replace(" ", ""), text);
        }

        private static MachineParamsReportDO ParamsDO(int groups)
        {
            // ColDataCount 2 sets two value columns, which the truncation test relies on.
            MachineParamsReportDO report = new MachineParamsReportDO { CompanyName = "Компания", PlantName = "КС Северная", ShopName = "Цех 2", SystemName = "Система диагностики", ReportName = "Параметры", MachineModel = "ГПА-16", MachineId = "7", Strings = new[] { "Дата", "Время" }, ColDataCount = 2 };
            for (int g = 0; g < groups; g++)
            {
                MachineParamsReportGroupDO group = new MachineParamsReportGroupDO { Name = "Группа " + g };
                MachineParamsReportPrameterDO parameter = new MachineParamsReportPrameterDO { Name = "Давление масла " + g, Symbol = "Pм", Unit = "МПа", Requirements = "не менее 0.2 МПа" };
                // The group number is appended as a digit, so group 0 gets 0.310 and 0.290 and
                // group 1 gets 0.311 and 0.291; values stay unique across groups.
                parameter.Values.Add(new MachineParamsReportValueDO { Value = "0.31" + g, Time = T0 });
                // Only the second value of each parameter has a background colour.
                parameter.Values.Add(new MachineParamsReportValueDO { Value = "0.29" + g, Time = T0.AddHours(1), BackColor = Color.Yellow });
                group.Prameters.Add(parameter);
                report.Groups.Add(group);
            }
            return report;
        }

        [Fact]
        public void ParamsReportShowsValuesCaptionsAndColumnTimes()
        {
            // Two groups fit on one page, which Single enforces.
            new MachineParamsReport().CreateReport(ParamsDO(2), m_File);

            string text = PagesText().Single();
            AssertContains(text, "Компания, КС Северная, Цех 2", "Параметры: ГПА-16, машина № 7", "Параметр", "Обозначение", "Ед. изм.", "Значения", "Требования",
                           "Группа 1", "Давление масла 1", "Pм", "МПа", "0.310", "0.291", "не менее 0.2", "08:15", "09:15");
        }

        [Fact]
        public void TableTallerThanPageContinuesWithHeaderRowsAndPageNumbers()
        {
            // Forty groups cannot fit on one page, which forces the table to continue.
            new MachineParamsReport().CreateReport(ParamsDO(40), m_File);

            List<string> pages = PagesText();
            Assert.True(pages.Count >= 2);
            // The header row is repeated on the second page.
            AssertContains(pages[1], "Параметр", "Обозначение", "Требования");
            // The footer prints last on each page, after the last row's requirements.
            for (int i = 0; i < pages.Count; i++) Assert.EndsWith("МПа" + (i + 1), pages[i]);
            // Each group row stays on the page of its parameter: no page ends with a group title.
            Assert.Equal(40, pages.Sum(p => Enumerable.Range(0, 40).Count(g => p.Contains("Группа" + g + "Давлениемасла" + g))));
            // The last group ends up on the last page, so no rows are lost when the table breaks.
            AssertContains(pages.Last(), "Давление масла 39");
        }

        [Fact]
        public void ParamsReportDropsValuesBeyondTheColumnsAndBlanksTheMissingOnes()
        {
            MachineParamsReportDO report = ParamsDO(1);
            // A third value beyond the two value columns, which must not be printed.
            report.Groups[0].Prameters[0].Values.Add(new MachineParamsReportValueDO { Value = "0.333", Time = T0.AddHours(2) });
            // A parameter with a single value leaves its second column blank.
            MachineParamsReportPrameterDO shortParameter = new MachineParamsReportPrameterDO { Name = "Температура масла", Symbol = "Tм", Unit = "°C", Requirements = "не более 80" };
            shortParameter.Values.Add(new MachineParamsReportValueDO { Value = "65", Time = T0 });
            report.Groups[0].Prameters.Add(shortParameter);

            new MachineParamsReport().CreateReport(report, m_File);

            string text = PagesText().Single();
            // After compaction, a row's cells read left to right: name, symbol, unit, the two
            // values, then requirements; the short parameter goes straight from 65 to its
            // requirements.
            AssertContains(text, "Давление масла 0 Pм МПа 0.310 0.290 не менее 0.2 МПа", "Температура масла Tм °C 65 не более 80");
            Assert.DoesNotContain("0.333", text);
            // The short parameter's requirements must not be immediately followed by the first
            // parameter's requirement text.
            Assert.DoesNotContain("неболее80неменее", text);
        }

        [Fact]
        public void TechStateReportShowsParametersAndMessageJournal()
        {
            // A blank 40 by 20 bitmap is enough as the model picture.
            MachineTechStateReportDO report = new MachineTechStateReportDO { CompanyName = "Компания", PlantName = "КС", ShopName = "Цех", SystemName = "Система", ReportName = "Техсостояние", MachineModel = "ГПА", MachineId = "3", MachineModelPicture = new Bitmap(40, 20) };
            MachineTechStateReportGroupDO group = new MachineTechStateReportGroupDO { Name = "Нагнетатель" };
            MachineTechStateReportSubgroupDO subgroup = new MachineTechStateReportSubgroupDO();
            subgroup.Prameters.Add(new MachineTechStateReportPrameterDO { Name = "Наработка", Value = "1250 ч", BackColor = Color.LightGreen });
            group.Subgroups.Add(subgroup);
            group.Messages.List.Add(new MachineTechStateReportMessageDO { Occured = T0, Message = "Вибрация опоры 2" });
            report.Groups.Add(group);

            new MachineTechStateReport().CreateReport(report, m_File);

            string text = PagesText().Single();
            // The message time prints as year.month.day with dots, then hours, minutes and
            // seconds.
            AssertContains(text, "Техсостояние: ГПА, машина № 3", "Нагнетатель", "Наработка", "1250 ч", "Журнал сообщений",
                           "Время возникновения", "Время подтверждения", "Сообщение", "2026.03.02 08:15:00", "Вибрация опоры 2");
        }

        [Fact]
        public void VibroStateReportShowsChannelsLevelsAndValues()
        {
            MachineVibroStateReportDO report = new MachineVibroStateReportDO { CompanyName = "Компания", PlantName = "КС", ShopName = "Цех", SystemName = "Система", ReportName = "Вибросостояние", MachineModel = "ГПА", MachineId = "3", Strings = new[] { "Дата", "Время" }, ColDataCount = 2 };
            MachineVibroStateReportChannelDO channel = new MachineVibroStateReportChannelDO { Name = "Опора 1 верт." };
            MachineVibroStateReportPrameterDO parameter = new MachineVibroStateReportPrameterDO { Name = "СКЗ виброскорости", Unit = "мм/с", WarningLevel = "7.1", AlarmLevel = "11.2" };
            parameter.Values.Add(new MachineVibroStateReportValueDO { Value = "2.35", Time = T0 });
            parameter.Values.Add(new MachineVibroStateReportValueDO { Value = "8.40", Time = T0.AddDays(1), BackColor = Color.Red });
            channel.Prameters.Add(parameter);
            report.Channels.Add(channel);

            new MachineVibroStateReport().CreateReport(report, m_File);

            string text = PagesText().Single();
            // The data sets no "---", so the report must print it itself.
            AssertContains(text, "Канал", "Параметр", "Ед. изм.", "Значения", "Уровни", "Предупр.", "Авария",
                           "Опора 1 верт.", "СКЗ виброскорости", "мм/с", "2.35", "8.40", "7.1", "11.2", "---");
        }

        [Fact]
        public void VibroStateReportDropsValuesBeyondTheColumnsAndBlanksTheMissingOnes()
        {
            MachineVibroStateReportDO report = new MachineVibroStateReportDO { CompanyName = "Компания", PlantName = "КС", ShopName = "Цех", SystemName = "Система", ReportName = "Вибросостояние", MachineModel = "ГПА", MachineId = "3", Strings = new[] { "Дата", "Время" }, ColDataCount = 2 };
            MachineVibroStateReportChannelDO channel = new MachineVibroStateReportChannelDO { Name = "Опора 1 верт." };
            // Three parameters with three, two and one values against two value columns: one value
            // is dropped and one cell left blank.
            string[][] values = { new[] { "2.35", "2.41", "2.47" }, new[] { "4.10", "4.20" }, new[] { "0.51" } };
            for (int p = 0; p < values.Length; p++)
            {
                // Levels get the parameter index appended, so parameter 0 has 7.10 and 11.20 and
                // parameter 2 has 7.12 and 11.22.
                MachineVibroStateReportPrameterDO parameter = new MachineVibroStateReportPrameterDO { Name = "Параметр " + p, Unit = "мм/с", WarningLevel = "7.1" + p, AlarmLevel = "11.2" + p };
                foreach (string value in values[p]) parameter.Values.Add(new MachineVibroStateReportValueDO { Value = value, Time = T0 });
                channel.Prameters.Add(parameter);
            }
            report.Channels.Add(channel);

            new MachineVibroStateReport().CreateReport(report, m_File);

            string text = PagesText().Single();
            // Parameter 2 goes from 0.51 straight to its levels, so its missing second value takes
            // no text.
            AssertContains(text, "Параметр 0 мм/с 2.35 2.41 7.10 11.20", "Параметр 1 мм/с 4.10 4.20 7.11 11.21", "Параметр 2 мм/с 0.51 7.12 11.22");
            Assert.DoesNotContain("2.47", text);
            // Parameter 2's alarm level must not be immediately followed by parameter 1's.
            Assert.DoesNotContain("11.2211.21", text);
        }

        [Fact]
        public void MeasuresReportShowsDirectionsAndGroupColumns()
        {
            // RowDataCount 1 is matched by the single value every parameter below gets.
            MachineMeasuresReportDO report = new MachineMeasuresReportDO { CompanyName = "Компания", PlantName = "КС", ShopName = "Цех", SystemName = "Система", ReportName = "Замеры", MachineModel = "ГПА", MachineId = "3", RowDataCount = 1 };
            // Each call makes a parameter with one value at T0.
            Func<string, MachineMeasuresReportParameterDO> parameter = value =>
            {
                MachineMeasuresReportParameterDO p = new MachineMeasuresReportParameterDO();
                p.Values.Add(new MachineMeasuresReportValueDO { Value = value, Time = T0 });
                return p;
            };
            report.Measure.VibroState = parameter("Допустимо");
            MachineMeasuresReportColumnDO vibro = new MachineMeasuresReportColumnDO { Name = "СКЗ" };
            // The three vibro parameters pair with the direction labels asserted below: vertical,
            // horizontal and axial.
            vibro.Parameters.Add(parameter("1.11"));
            vibro.Parameters.Add(parameter("2.22"));
            vibro.Parameters.Add(parameter("3.33"));
            MachineMeasuresReportGroupDO vibroGroup = new MachineMeasuresReportGroupDO { Name = "Опора 1" };
            vibroGroup.Columns.Add(vibro);
            report.Measure.VibroGroups.Add(vibroGroup);
            MachineMeasuresReportColumnDO mode = new MachineMeasuresReportColumnDO { Name = "Обороты" };
            // The mode column has two parameters, both of which must be printed.
            mode.Parameters.Add(parameter("5120"));
            mode.Parameters.Add(parameter("4980"));
            MachineMeasuresReportGroupDO modeGroup = new MachineMeasuresReportGroupDO { Name = "Режим" };
            modeGroup.Columns.Add(mode);
            report.Measure.ParamGroups.Add(modeGroup);

            new MachineMeasuresReport().CreateReport(report, m_File);

            string text = PagesText().Single();
            AssertContains(text, "Состояние", "Дата и время", "Напр.", "Опора 1", "СКЗ", "Режим", "Обороты", "Допустимо", "08:15",
                           "Верт.", "1.11", "Гор.", "2.22", "Осев.", "3.33", "5120", "4980");

            // With Measure set to null, the report still builds one page that shows the title
            // line.
            report.Measure = null;
            new MachineMeasuresReport().CreateReport(report, m_File);
            AssertContains(PagesText().Single(), "Замеры: ГПА, машина № 3");
        }
    }
}
