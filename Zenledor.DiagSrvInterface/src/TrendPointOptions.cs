namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Возможные типажи параметра сброса тенденции
    /// </summary>
    public enum TrendPointOptions : byte
    {
        /// <summary>
        /// Неактуален
        /// </summary>
        PeriodExpired = 0,
        /// <summary>
        /// Последняя точка тенденции в текущем режиме
        /// </summary>
        CurrentModeNextPoint = 1,
        /// <summary>
        /// Первая точка в стационарном режиме
        /// </summary>
        SteadyModeFirstPoint = 2,
        /// <summary>
        /// Первая точка в нестационарном режиме
        /// </summary>
        NotSteadyModeFirstPoint = 3
    }
}
