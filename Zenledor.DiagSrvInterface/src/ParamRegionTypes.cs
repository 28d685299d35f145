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
        AbsVal = 1,
        // The region of the value itself, as 021 reads it
        Value = AbsVal
    }
}
