// Stand-in for the FastReport report engine (not the real product): units and process-wide
// settings, with only the members that 020 calls.
using System.IO;

namespace FastReport.Utils
{
    public static class Units
    {
        /// <summary>Pixels (96 per inch) in a millimetre.</summary>
        public const float Millimeters = 3.78f;
    }

    /// <summary>The stand-in shows no texts of its own, so a locale file changes nothing.</summary>
    public static class Res
    {
        public static void LoadLocale(Stream stream)
        {
        }

        public static void LoadLocale(string fileName)
        {
        }
    }

    public static class Config
    {
        private static readonly ReportSettings s_ReportSettings = new ReportSettings();

        public static ReportSettings ReportSettings
        {
            get { return s_ReportSettings; }
        }
    }

    public class ReportSettings
    {
        public ReportSettings()
        {
            ShowProgress = true;
        }

        /// <summary>The stand-in shows no window either way.</summary>
        public bool ShowProgress { get; set; }
    }

    /// <summary>Report files are not written by the stand-in: the writer keeps nothing.</summary>
    public class FRWriter
    {
        public object DiffObject { get; set; }

        public void WriteFloat(string name, float value)
        {
        }

        public void WriteBool(string name, bool value)
        {
        }

        public void WriteValue(string name, object value)
        {
        }
    }
}
