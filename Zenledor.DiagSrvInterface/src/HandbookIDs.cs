using System;

namespace Zenledor.DiagSrvInterface
{
    [Serializable]
    public static class HandbookIDs
    {
        /// <summary>
        /// Идентификаторы свойства сообщения диагностики
        /// </summary>
        public enum MessagePropertyIDs
        {
            /// <summary>
            /// MESSAGE_SOURCES takes VibroDiagnostics' value 1, so DIAGNOSES is 2 and
            /// RECOMMENDATIONS is 3; renumbering the source enum shifts all three. Unqualified
            /// names inside this class resolve to the string constants below.
            /// </summary>
            MESSAGE_SOURCES = (int)DiagnosticMessageSourceTypes.VibroDiagnostics,
            DIAGNOSES,
            RECOMMENDATIONS
        }

        /// <summary>
        /// Идентификатор справочника решения диагностики
        /// </summary>
        public const string DIAGNOSES = "element_diagnosis_info";

        /// <summary>
        /// Идентификатор справочника рекомендации
        /// </summary>
        public const string RECOMMENDATIONS = "asset_recomendation_info";

        /// <summary>
        /// Идентификатор справочника типов объектов
        /// </summary>
        public const string MACHINE_ELEMENTS = "machine_element_info";

        /// <summary>
        /// Идентификатор справочника источников возникновения
        /// </summary>
        public const string MESSAGE_SOURCES = "message_source_info";

        /// <summary>
        /// Идентификатор справочника поражаемостей
        /// </summary>
        public const string MESSAGE_SEVERITIES = "diagnosis_severity_info";

        /// <summary>
        /// Идентификатор справочника типов единиц измерения
        /// </summary>
        public const string UNIT_TYPES = "unit_type_info";

        /// <summary>
        /// Идентификатор справочника типов статуса события
        /// </summary>
        public const string EVENT_STATUSES = "event_statuses_info";
    }
}
