/*
 * Extends an SDA node with a warning identifier and an alarm identifier, which the factory reads
 * from HiWarningNum and HiAlarmNum and sets to -1 when an attribute is absent.
 */
using System;
using Zenledor.DomainObjects;

namespace Zenledor.DPE_IO_Block
{
    /// <summary>
    /// Класс описывающий узел диагностического сервера
    /// </summary>
    internal class DiagSrvNode : SDANode
    {
        /// <summary>
        /// Both identifiers are fixed at construction and have no setters.
        /// </summary>
        private readonly Int32 m_WarnID;
        private readonly Int32 m_AlarmID;

        #region Конструкторы

        public DiagSrvNode(string tag, Int32 id, Int32 warnId, Int32 alarmId)
            : base(tag, id)
        {
            m_WarnID = warnId;
            m_AlarmID = alarmId;
        }

        #endregion

        /// <summary>
        /// Идентификатор предупреждения
        /// </summary>
        public Int32 WarnID
        {
            get { return m_WarnID; }
        }

        /// <summary>
        /// Идентификатор аварии
        /// </summary>
        public Int32 AlaramID
        {
            get { return m_AlarmID; }
        }
    }
}
