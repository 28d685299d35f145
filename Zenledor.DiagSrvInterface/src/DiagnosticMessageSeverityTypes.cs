namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Типажи важностей сообщений диагностики
    /// </summary>
    public enum DiagnosticMessageSeverityTypes
    {
        /// <summary>
        /// Информационные
        /// </summary>
        Information = 1,

        /// <summary>
        /// Предупреждения
        /// </summary>
        Warning,

        /// <summary>
        /// Самодиагностики
        /// </summary>
        SelfDiagnostic
    }
}
