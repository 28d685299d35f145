namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Тип типажной характеристики
    /// </summary>
    public enum CharacteristicType
    {
        /// <summary>
        /// Эталонная характеристика
        /// </summary>
        Reference,
        /// <summary>
        /// Базовая характеристика
        /// </summary>
        Base,
        /// <summary>
        /// Номинал оси Ox
        /// </summary>
        XNominal,
        /// <summary>
        /// Номинал оси Oy
        /// </summary>
        YNominal
    }
}
