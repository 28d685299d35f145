using Zenledor.DiagSrvInterface;
using System;
using System.Collections.Generic;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Класс сообщений диагностики сервера диагностики
    /// </summary>
    [Serializable]
    public class DiagnosticMessage
    {
        /// <summary>
        /// Идентификатор организации
        /// </summary>
        public int OrganizationID { get; set; }
        
        /// <summary>
        /// Идентификатор завода
        /// </summary>
        public int PlantID { get; set; }

        /// <summary>
        /// Идентификатор цеха
        /// </summary>
        public int ShopID { get; set; }

        /// <summary>
        /// Номер агрегата
        /// </summary>
        public int MachineNum { get; set; }

        /// <summary>
        /// Идентификатор технического объекта
        /// </summary>
        public int ElementNum { get; set; }

        /// <summary>
        /// Идентификаторы решений диагностики
        /// </summary>
        public ICollection<int> DiagnosisIDs { get; set; }

        /// <summary>
        /// Идентификаторы рекомендаций
        /// </summary>
        public ICollection<int> RecommendationIDs { get; set; }

        /// <summary>
        /// Идентификатор важности сообщения
        /// </summary>
        public int SeverityID { get; set; }

        /// <summary>
        /// Идентификатор источника возникновения
        /// </summary>
        public int SourceID { get; set; }

        /// <summary>
        /// Время возникновения
        /// </summary>
        public DateTime RaiseTime { get; set; }

        /// <summary>
        /// Время прерывания
        /// </summary>
        public DateTime TerminationTime { get; set; }

        /// <summary>
        /// Время подтверждения
        /// </summary>
        public DateTime ConfirmationTime { get; set; }

        /// <summary>
        /// Прервано?
        /// </summary>
        public bool IsTerminated { get; set; }

        /// <summary>
        /// Подтверждено?
        /// </summary>
        public bool IsConfirmed { get; set; }

        /// <summary>
        /// Идентификатор клиента сервера диагностики, подтвердившего сообщение
        /// </summary>
        public string ConfirmationClient { get; set; }

        /// <summary>
        /// Логин пользователя, подтвердившего сообщение
        /// </summary>
        public string ConfirmationLogin { get; set; }
    }
}
