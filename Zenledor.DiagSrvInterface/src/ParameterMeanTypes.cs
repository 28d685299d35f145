namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Возможные типажи средства измерения регистрируемого параметра
    /// </summary>
    public enum ParameterMeanTypes : byte
    {
        /// <summary>
        /// Непрерывные
        /// </summary>
        Continual,

        /// <summary>
        /// Дискретные
        /// </summary>
        Discrete
    }
}
