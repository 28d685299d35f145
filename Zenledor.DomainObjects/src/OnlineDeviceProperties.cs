/*
 * Holds an online device's type, version and manufacturer on top of Description. Every setter
 * calls CheckReadOnly before the assignment and SetChanged after it, so the check runs before any
 * state changes. Clone copies the base-class fields through DescriptionClone and then the three
 * fields declared here. ToString emits an XML-like fragment with the base output nested inside.
 */
using System;
using System.IO;
using Zenledor.ASTDCommonInterfaces;

namespace Zenledor.DomainObjects
{
    /// <summary>
    /// Formatter serialization carries all three fields as they are; unlike ElementModel, this
    /// class has no serialization hooks.
    /// </summary>
    [Serializable]
    public class OnlineDeviceProperties : Description,
                                            ICloneable,
                                            IASTDStreamSerializer
    {
        #region Fields
        /// <summary>
        /// Тип устройства
        /// </summary>
        private DataSourceTypes m_DeviceType = DataSourceTypes.DataSourceDefault;
        /// <summary>
        /// Версия
        /// </summary>
        private string m_Version = "";
        /// <summary>
        /// Производитель 
        /// </summary>
        private string m_Manufacturer = "";
        #endregion

        #region Properties
        /// <summary>
        /// Тип устройства
        /// </summary>
        public DataSourceTypes DeviceType
        {
            get { return m_DeviceType; }

            set
            {
                // Kept before the assignment, so if the check throws, the field stays unchanged.
                CheckReadOnly();

                m_DeviceType = value;

                SetChanged();
            }
        }

        /// <summary>
        /// Версия
        /// </summary>
        public string Version
        {
            get { return m_Version; }

            set
            {
                CheckReadOnly();

                m_Version = value;

                SetChanged();
            }
        }

        /// <summary>
        /// Производитель
        /// </summary>
        public string Manufacturer
        {
            get { return m_Manufacturer; }

            set
            {
                CheckReadOnly();

                m_Manufacturer = value;

                SetChanged();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Built by string concatenation inside a class element carrying the runtime type name, so
        /// a subclass shows its own name.
        /// </summary>
        public override string ToString()
        {
            string strSrt = "<class name = \"" + this.GetType().FullName + "\">\n";

            strSrt += base.ToString();

            // DeviceType is written by its enum name, for example DataSourceDefault, whereas
            // ElementModel writes its stored int.
            strSrt += PropertyToXml("DeviceType", m_DeviceType.ToString());
            strSrt += PropertyToXml("Version", m_Version);
            strSrt += PropertyToXml("Manufacturer", m_Manufacturer);

            strSrt += "</class>";

            return strSrt;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Создать копию свойств устройства
        /// </summary>
        /// <returns>Копия описателя</returns>
        public object Clone()
        {
            // The parameterless constructor sets defaults, which the copies below overwrite.
            OnlineDeviceProperties clone = new OnlineDeviceProperties();

            // Копируем поля базового класса
            DescriptionClone(clone);

            // Копируем поля этого класса
            clone.m_DeviceType = m_DeviceType;
            // Strings are immutable, so sharing the references gives an independent copy.
            clone.m_Version = m_Version;
            clone.m_Manufacturer = m_Manufacturer;

            // Возвращаем результат
            return clone;
        }

        #endregion

        #region IASTDStreamSerializer Members

        /// <summary>
        /// Чтение из потока
        /// </summary>
        /// <param name="mng">The MNG.</param>
        /// <param name="br">The br.</param>
        public void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// Запись в поток
        /// </summary>
        /// <param name="mng">The MNG.</param>
        /// <param name="bw">The bw.</param>
        public void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion
    }
}
