using System;
using System.Collections.Generic;

namespace Zenledor.ASTDReportsLib
{
    /// <summary>
    /// Вид отчета (атрибут ReportType узла ReportConfig файла ASTD_Reports.xml).
    /// </summary>
    public enum ASTDReportsReportType
    {
        dmrMachineParams,
        dmrMachineViboState,
        dmrMachineTechState,
        dmrMachineMeasures
    }

    /// <summary>
    /// Единица интервала, на который колонка отчета отстоит от предыдущей.
    /// </summary>
    public enum MachineReportTimeInterval
    {
        Days,
        Weeks,
        Months
    }

    /// <summary>
    /// Ошибка в аргументах командной строки генератора отчетов.
    /// </summary>
    [Serializable]
    public class ASTDReportsLibException : Exception
    {
        public ASTDReportsLibException(string message) : base(message) { }
    }

    /// <summary>
    /// Общие настройки построения отчета: для какого агрегата, в какую папку, сколько попыток.
    /// </summary>
    public class MachineReportSettings
    {
        public uint ShopId { get; set; }
        public uint MachineId { get; set; }
        public string FolderKey { get; set; }
        public string Condition { get; set; }
        /// <summary>Время работы процесса, мин.</summary>
        public int TimeOut { get; set; } = 1;
        public int TryCount { get; set; } = 1;
        /// <summary>Пауза между попытками, с.</summary>
        public double Pause { get; set; }
    }

    /// <summary>
    /// Колонка 1: последние данные или данные на заданное время.
    /// </summary>
    public class MachineReportSettingsT4_1
    {
        public bool LastData { get; set; }
        public DateTime DataTime { get; set; }
    }

    /// <summary>
    /// Колонки 2-4: данные, отстоящие от предыдущей колонки на PrevDataCount интервалов, или данные на заданное время.
    /// </summary>
    public class MachineReportSettingsT4_2
    {
        public bool PrevData { get; set; }
        public int PrevDataCount { get; set; }
        public MachineReportTimeInterval PrevDataInterval { get; set; }
        public DateTime DataTime { get; set; }
    }

    /// <summary>
    /// Настройки колонок (до четырех) отчетов с временными срезами.
    /// </summary>
    public class MachineReportSettingsT4
    {
        public MachineReportSettingsT4()
        {
            Col1 = new MachineReportSettingsT4_1();
        }

        public MachineReportSettingsT4_1 Col1 { get; private set; }
        public MachineReportSettingsT4_2 Col2 { get; set; }
        public MachineReportSettingsT4_2 Col3 { get; set; }
        public MachineReportSettingsT4_2 Col4 { get; set; }
        public int ColDataCount { get; set; }

        /// <summary>Col1..Col4 по индексу 0..3.</summary>
        public IList<object> Cols
        {
            get { return new object[] { Col1, Col2, Col3, Col4 }; }
        }
    }
}
