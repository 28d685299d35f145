namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Возможные типажи границ значения параметра
    /// </summary>
    public enum ParamRegionTypes : byte
    {
        /// <summary>
        /// Неопределенная граница
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Граница по абсолютному значению
        /// </summary>
        AbsVal = 1
    }
}
