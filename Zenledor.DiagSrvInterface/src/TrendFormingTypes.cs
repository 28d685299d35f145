namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Возможные типажи формирования тенденции регистрируемого параметра
    /// </summary>
    public enum TrendFormingTypes
    {
        /// <summary>
        /// Все значения
        /// </summary>
        RawData,
        /// <summary>
        /// Исходные данные с учетом заданного периода валидности параметра
        /// </summary>
        RawDataWithValidityTime,
        // Used by ParamDiagReader
        Gap,
        // Used by MachineParamsReportGen
        MinCount
    }
}
