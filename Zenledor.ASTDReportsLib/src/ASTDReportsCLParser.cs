/*
 * Turns the report generator's /Name:value arguments into report settings. The constructor splits
 * the arguments once into a case-insensitive name table and a list of malformed arguments. One
 * Deserialize overload checks the general settings and the other builds the optional column
 * settings. Problems are reported as an ASTDReportsLibException whose message names the offending
 * arguments and then gives Usage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Zenledor.ASTDReportsLib
{
    /// <summary>
    /// Разбор командной строки генератора отчетов: аргументы вида /Имя:значение.
    /// </summary>
    public class ASTDReportsCLParser
    {
        public const string Usage =
            "Использование: ASTDReportsGen.exe /FolderKey:<ключ папки отчета> [/ShopId:<цех, 0 - все цеха>]" +
            " [/MachineId:<агрегат, 0 - все агрегаты цеха>] [/Condition:<условие>] [/TimeOut:<мин>] [/TryCount:<число попыток>]" +
            " [/Pause:<с>] [/Column1:Last|<время>] [/Column2..4:<число>,Days|Weeks|Months|<время>]" +
            " (время - xs:dateTime, например 2026-12-14T10:00:00; без /ColumnN колонки берутся из ASTD_Reports.xml)";

        /// <summary>
        /// A name matches in any letter case, so /shopid and /ShopId set the same entry, and a
        /// repeated name keeps its last value.
        /// </summary>
        private readonly Dictionary<string, string> m_Args = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Holds arguments that do not have the /Name:value form, kept whole.
        /// </summary>
        private readonly List<string> m_Errors = new List<string>();

        public ASTDReportsCLParser(string[] args)
        {
            foreach (string arg in args)
            {
                // Splitting at the first colon keeps any colons inside the value, so time values
                // pass through whole. "/ShopId:" gives an empty value, and "/:x" gives an empty
                // name, which Deserialize rejects as unknown.
                int colon = arg.IndexOf(':');
                if (!arg.StartsWith("/") || colon < 0)
                    m_Errors.Add(arg);
                else
                    m_Args[arg.Substring(1, colon - 1)] = arg.Substring(colon + 1);
            }
        }

        /// <summary>
        /// Заполняет общие настройки. Объект присваивается до проверки, так что при ошибке он
        /// содержит все правильно заданные значения (в том числе TimeOut).
        /// </summary>
        public void Deserialize(out MachineReportSettings settings)
        {
            settings = new MachineReportSettings();
            // Copied so that a second call does not add the same errors again; malformed arguments
            // are reported only by this overload.
            List<string> errors = new List<string>(m_Errors);
            foreach (KeyValuePair<string, string> arg in m_Args)
            {
                string value = arg.Value;
                bool ok = true;
                // The stored key keeps the user's spelling, so it is lower-cased for matching,
                // while error texts show the original spelling.
                switch (arg.Key.ToLowerInvariant())
                {
                    // On a bad number, v is 0 and is still assigned, so ShopId (and MachineId
                    // below) becomes 0 while the argument is listed as an error.
                    case "shopid": { uint v; ok = uint.TryParse(value, out v); settings.ShopId = v; break; }
                    case "machineid": { uint v; ok = uint.TryParse(value, out v); settings.MachineId = v; break; }
                    // An empty value is stored but flagged; the check below catches only a missing
                    // /FolderKey.
                    case "folderkey": settings.FolderKey = value; ok = value.Length > 0; break;
                    case "condition": settings.Condition = value; break;
                    // TimeOut and TryCount keep their previous values when the text is not an
                    // integer.
                    case "timeout": { int v; ok = int.TryParse(value, out v); if (ok) settings.TimeOut = v; break; }
                    case "trycount": { int v; ok = int.TryParse(value, out v); if (ok) settings.TryCount = v; break; }
                    // Uses the invariant culture, so the decimal separator is a point: "1.5" is
                    // accepted, and negative values are errors.
                    case "pause": { double v; ok = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) && v >= 0; if (ok) settings.Pause = v; break; }
                    // Column arguments are only accepted here; the other overload parses them.
                    case "column1": case "column2": case "column3": case "column4": break;
                    default: ok = false; break;
                }
                if (!ok)
                    errors.Add("/" + arg.Key + ":" + value);
            }
            if (settings.FolderKey == null)
                errors.Add("/FolderKey");
            // Collects every problem into one exception, thrown after settings has been assigned.
            if (errors.Count > 0)
                throw Error(string.Join(" ", errors.ToArray()));
        }

        /// <summary>
        /// Возвращает настройки колонок, заданные аргументами /Column1../Column4, или null, если их нет
        /// (тогда действуют настройки из конфигурации отчета).
        /// </summary>
        public void Deserialize(out MachineReportSettingsT4 settings)
        {
            settings = null;
            string col1;
            if (!m_Args.TryGetValue("Column1", out col1))
            {
                // Columns 2 to 4 need Column1. Without any column argument, settings stays null.
                for (int i = 2; i <= 4; i++)
                    if (m_Args.ContainsKey("Column" + i))
                        throw Error("/Column1");
                return;
            }
            settings = new MachineReportSettingsT4();
            // "Last" in any letter case selects the latest data; any other value must be a time.
            settings.Col1.LastData = string.Equals(col1, "Last", StringComparison.OrdinalIgnoreCase);
            if (!settings.Col1.LastData)
                settings.Col1.DataTime = ParseTime("Column1", col1);
            // Counts the columns given: Column1 plus each of 2 to 4 that ParseColumn finds. With
            // /Column1:Last /Column3:2,Weeks the count is 2, Col2 and Col4 are null, and Col3
            // holds 2 Weeks.
            settings.ColDataCount = 1;
            settings.Col2 = ParseColumn(2, settings);
            settings.Col3 = ParseColumn(3, settings);
            settings.Col4 = ParseColumn(4, settings);
        }

        private MachineReportSettingsT4_2 ParseColumn(int number, MachineReportSettingsT4 settings)
        {
            string name = "Column" + number, value;
            if (!m_Args.TryGetValue(name, out value))
                return null;
            settings.ColDataCount++;
            MachineReportSettingsT4_2 col = new MachineReportSettingsT4_2();
            string[] prev = value.Split(',');
            MachineReportTimeInterval interval;
            int count;
            // Exactly two comma-separated parts make a relative column (count, interval). Anything
            // else is parsed as a time, so a value with three parts fails there.
            col.PrevData = prev.Length == 2;
            if (!col.PrevData)
                col.DataTime = ParseTime(name, value);
            else if (int.TryParse(prev[0], out count) && Enum.TryParse(prev[1], true, out interval) && Enum.IsDefined(typeof(MachineReportTimeInterval), interval))
            {
                // Reached only when the count is an integer and the interval names a defined
                // member. The IsDefined check rejects numeric text that Enum.TryParse would
                // accept.
                col.PrevDataCount = count;
                col.PrevDataInterval = interval;
            }
            else
                throw Error("/" + name + ":" + value);
            return col;
        }

        private DateTime ParseTime(string name, string value)
        {
            try
            {
                // Reads the xs:dateTime form and returns a DateTime whose Kind is Unspecified.
                return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Unspecified);
            }
            catch (FormatException)
            {
                // Only format errors become the usage error; other exception types pass through
                // unchanged.
                throw Error("/" + name + ":" + value);
            }
        }

        private static ASTDReportsLibException Error(string args)
        {
            // Returns the exception rather than throwing it, so callers write throw Error(...) and
            // the compiler sees that the path ends.
            return new ASTDReportsLibException(string.Format("Неверные или недостающие аргументы командной строки: {0}{1}{2}", args, Environment.NewLine, Usage));
        }
    }
}
