/*
 * Extends OnlineDevice with a DNS name and TCP and FTP port numbers; each setter calls
 * CheckReadOnly before the change and SetChanged after it. Clone builds the copy by reflection in
 * two passes. First the private fields declared here are copied directly, then every public
 * writable property visible on OnlineDevice is copied through its setter. Base-class state
 * therefore reaches the clone only through such properties.
 */
using System;
using System.Text;
using System.Reflection;

namespace Zenledor.DomainObjects
{
    /// <summary>
    /// Описатель устройства оперативного контроля (расширенный вариант) IExtendedOnlineDevice
    /// </summary>
    [Serializable]
    public class ExtendedOnlineDevice : OnlineDevice
    {
        #region Fields
        private string m_DNS_Name;
        private int m_TCP_Port;
        private int m_FTP_Port;
        #endregion

        #region Properties
        /// <summary>
        /// Псевдоним устройствa DNS
        /// </summary>
        public string DNS_Name
        {
            get { return m_DNS_Name; }
            set
            {
                CheckReadOnly();

                m_DNS_Name = value;

                SetChanged();
            }
        }
        /// <summary>
        /// Номер TCP-порта
        /// </summary>
        public int TCP_Port
        {
            get { return m_TCP_Port; }
            set
            {
                CheckReadOnly();

                m_TCP_Port = value;

                SetChanged();
            }
        }
        /// <summary>
        /// Номер FTP-порта
        /// </summary>
        public int FTP_Port
        {
            get { return m_FTP_Port; }
            set
            {
                CheckReadOnly();

                m_FTP_Port = value;

                SetChanged();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Формирует строковое представление объекта
        /// </summary>
        /// <returns>Строковое представление объекта</returns>
        public override string ToString()
        {
            // The base-class output is nested inside this class element, ahead of the three
            // properties declared here.
            StringBuilder strbld = new StringBuilder("<class name = \"" + this.GetType().FullName + "\">\n");

            strbld.Append(base.ToString());

            strbld.Append(PropertyToXml("DNS_Name", m_DNS_Name));
            strbld.Append(PropertyToXml("TCP_Port", m_TCP_Port.ToString()));
            strbld.Append(PropertyToXml("FTP_Port", m_FTP_Port.ToString()));

            strbld.Append("</class>");

            return strbld.ToString();
        }
        /// <summary>
        /// Создать копию объекта
        /// </summary>
        /// <returns>Копия объекта</returns>
        public override object Clone()
        {
            // Создаем объект - копия
            ExtendedOnlineDevice clone = new ExtendedOnlineDevice();

            // DeclaredOnly limits this to the three m_ fields of this class; inherited fields are
            // skipped.
            FieldInfo[] srcFields = typeof(ExtendedOnlineDevice).GetFields(BindingFlags.NonPublic | BindingFlags.DeclaredOnly | BindingFlags.Instance);

            foreach (FieldInfo srcField in srcFields)
                srcField.SetValue(clone, srcField.GetValue(this));

            // Without DeclaredOnly, inherited public properties are included, but properties
            // declared only on ExtendedOnlineDevice are absent from this list, so the field pass
            // above is what copies them.
            PropertyInfo[] srcProperties = typeof(OnlineDevice).GetProperties(BindingFlags.Instance | BindingFlags.Public);

            // Read-only properties are skipped; each assignment runs the clone's own setter logic.
            foreach (PropertyInfo srcProperty in srcProperties)
                if (srcProperty.CanWrite)
                    srcProperty.SetValue(clone, srcProperty.GetValue(this, null), null);

            return clone;
        }
        #endregion
    }
}
