using System;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// .Класс содержащий информацию о названии завода и его идентификаторе.
    /// </summary>
    [Serializable]
    public class PlantInfo
    {
        /// <summary>
        /// Название завода.
        /// </summary>
        public string PlantName
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификатор завода.
        /// </summary>
        public uint PlantID
        {
            // uint, like the plantID parameters, so no conversion is needed between them.
            get;
            set;
        }
    }
}
