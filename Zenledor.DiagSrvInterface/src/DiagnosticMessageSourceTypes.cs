namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Типажи источников сообщений диагностики
    /// </summary>
    public enum DiagnosticMessageSourceTypes
    {
        /// <summary>
        /// Вибродиагностика
        /// </summary>
        VibroDiagnostics = 1,

        /// <summary>
        /// Параметры газовоздушного тракта
        /// </summary>
        ParamDiagnostics,

        /// <summary>
        /// Экомониторинг
        /// </summary>
        EcologicalMonitoring,

        /// <summary>
        /// Система (техсостояния)
        /// </summary>
        System
    }
}
