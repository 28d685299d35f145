using System;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// .Класс содержащий информацию о названии компании и ее идентификаторе.
    /// </summary>
    [Serializable]
    public class CompanyInfo
    {
        /// <summary>
        /// Название компании.
        /// </summary>
        public string CompanyName
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификатор компании.
        /// </summary>
        public uint CompanyID
        {
            // uint, like the companyID parameters of the version 2 interfaces, so no conversion is
            // needed between them.
            get;
            set;
        }
    }
}
