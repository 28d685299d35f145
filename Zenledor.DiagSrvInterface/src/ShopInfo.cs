using System;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// .Класс содержащий информацию о названии цеха и его идентификаторе.
    /// </summary>
    [Serializable]
    public class ShopInfo
    {
        /// <summary>
        /// Название цеха.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификатор цеха.
        /// </summary>
        public uint ID
        {
            // uint, like the shopID parameters, so values pass between them unchanged.
            get;
            set;
        }
    }
}
