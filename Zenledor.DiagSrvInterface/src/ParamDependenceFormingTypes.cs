namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Selected per request through the formingType argument of GetParameterDependencies.
    /// </summary>
    public enum ParamDependenceFormingTypes
    {
        /// <summary>
        /// Формирование матрицы рассеивания по соответствующему y ближайшему x
        /// </summary>
        NearestPoints,
        /// <summary>
        /// Формирование матрицы рассеивания по соответствующему y ближайшему x с учетом заданного периода валидности на точку параметра X
        /// </summary>
        NearestPointsWithValidityTime,
        // Used by ParamDiagReader
        Gap
    }
}
