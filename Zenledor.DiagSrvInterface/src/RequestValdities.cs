namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Возможные типажи запрашиваемых валидностей при запросе тенденции регистрируемого параметра и рассеивания между двумя регистрируемыми параметрами
    /// </summary>
    public enum RequestValdities
    {
        /// <summary>
        /// Плохие значения
        /// </summary>
        Bad,

        /// <summary>
        /// Только хорошие значения
        /// </summary>
        Good,

        /// <summary>
        /// Хорошие и плохие значения
        /// </summary>
        Both,

        // Used by ParamDiagReader for trends (Average) and dependences (Last)
        Average,
        Last,
        // Used by MachineParamsReportGen
        SumCount
    }
}
