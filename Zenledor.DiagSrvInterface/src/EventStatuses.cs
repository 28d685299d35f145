namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Возможные типажи статуса события
    /// </summary>
    public enum EventStatuses : byte
    {
        /// <summary>
        /// Неопределенный
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Пассивный
        /// </summary>
        Passive = 1,

        /// <summary>
        /// Нижняя предупредительная зона
        /// </summary>
        LowWarning = 2,

        /// <summary>
        /// Верхняя предупредительная зона
        /// </summary>
        HighWarning = 3,

        /// <summary>
        /// Нижняя аварийная зона
        /// </summary>
        LowAlarm = 4,

        /// <summary>
        /// Верхняя аварийная зона
        /// </summary>
        HighAlarm = 5,

        // Express-diagnostics statuses, read by 021 (MachineReportGen.Convert)
        StEdUndefined = 6, StEdIn = 7, StEdBeyond = 8, StEdBefore = 9, StEdAfter = 10
    }
}
