namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Типы объектов, к которым относятся сообщения диагностики
    /// </summary>
    public enum DiagnosticMessageElementTypes
    {
        /// <summary>
        /// Установка
        /// </summary>
        Machine,

        /// <summary>
        /// Газотурбинный двигатель
        /// </summary>
        TurboshaftEngine,

        /// <summary>
        /// Центробежный компрессор
        /// </summary>
        CentrifugalCompressor,

        /// <summary>
        /// Аппарат аналитического температурного диагностирования
        /// </summary>
        ASTD
    }
}
