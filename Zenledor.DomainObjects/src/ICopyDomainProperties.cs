namespace Zenledor.DomainObjects
{
    /// <summary>
    /// Копирование свойств доменного объекта
    /// </summary>
    internal interface ICopyDomainProperties
    {
        /// <summary>
        /// srcObject is untyped, so each implementation has to check its type.
        /// </summary>
        void CopyDomainProperties(object srcObject);
    }
}
