/*
 * Describes a measured device model: its manufacturer, a picture held in an in-memory stream, a
 * device type stored as an int, and two flags that are set only by the constructor. The picture
 * stream is excluded from serialization. OnSerializingMethod copies its bytes into m_PictBuffer,
 * and OnDeserializedMethod rebuilds a new MemoryStream from them, so the two hooks must stay
 * paired. Clone copies the base-class fields through DescriptionClone and copies the picture bytes
 * into a fresh stream.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Zenledor.ASTDCommonInterfaces;

namespace Zenledor.DomainObjects
{
    /// <summary>
    /// Модель замершего устройства
    /// </summary>
    [Serializable]
    public class ElementModel : Description,
                                ICloneable,
                                IASTDStreamSerializer
    {
        /// <summary>
        /// Must remain a MemoryStream, because Clone casts it to one; its content travels through
        /// m_PictBuffer instead.
        /// </summary>
        [NonSerialized]
        private Stream m_Picture = new MemoryStream();
        /// <summary>
        /// Only meaningful around serialization; it is null when the picture is empty.
        /// </summary>
        private byte[] m_PictBuffer;

        private string m_Manufacturer = "";
        private int m_DeviceType = (int)DataSourceTypes.DataSourceDefault;
        private bool m_IsSameMeasures;
        private bool m_IsSameBands;

        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            // For an empty picture m_PictBuffer is cleared and nothing is copied into it.
            if (m_Picture.Length == 0)
            {
                m_PictBuffer = null;
                return;
            }

            m_PictBuffer = new byte[m_Picture.Length];

            // Callers who write into Picture leave Position at the end; without this rewind, Read
            // would start there and copy nothing.
            m_Picture.Position = 0;
            m_Picture.Read(m_PictBuffer, 0, m_PictBuffer.Length);
        }

        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // Field initializers do not run when the formatter recreates the object, so the stream
            // is created here; otherwise m_Picture would stay null.
            m_Picture = new MemoryStream();

            if ( m_PictBuffer == null || m_PictBuffer.Length == 0 )
            {
                return;
            }

            m_Picture.Position = 0;
            // Position is left at the end of the written data, so anyone reading Picture must
            // rewind it first.
            m_Picture.Write(m_PictBuffer, 0, m_PictBuffer.Length);
        }

        /// <summary>
        /// Возвращает тип устройства
        /// </summary>
        public DataSourceTypes DeviceType
        {
            get
            {
                // An unknown stored value falls back to -1. For example, 42 is not a
                // DataSourceTypes member, so OnValueNotIncluded is raised and DataSourceInvalid is
                // returned.
                return (DataSourceTypes)EnumerationConverter.ConvertToEnumValue
                (
                   typeof(DataSourceTypes),
                   m_DeviceType
                );
            }
        }

        /// <summary>
        /// Возвращает или задает производителя
        /// </summary>
        public string Manufacturer
        {
            get
            {
                return m_Manufacturer;
            }
            set
            {
                // The read-only check runs before the field changes, and SetChanged runs only
                // after the new value is in place.
                CheckReadOnly();

                m_Manufacturer = value;

                SetChanged();
            }
        }

        /// <summary>
        /// Возвращает поток, содержащий изображение устройства
        /// </summary>
        public Stream Picture
        {
            get { return m_Picture; }
        }

        /// <summary>
        /// Возвращает значения, одинаково ли число измерений для ТД и АСТ
        /// </summary>
        public bool IsSameMeasures
        {
            get { return m_IsSameMeasures; }
        }

        public bool IsSameBands
        {
            get { return m_IsSameBands; }
        }

        public ElementModel(DataSourceTypes devicetype, bool issamemeasures, bool issamebands)
        {
            m_DeviceType = ((int)devicetype);
            m_IsSameMeasures = issamemeasures;
            m_IsSameBands = issamebands;
        }

        #region Methods
        public override string ToString()
        {
            string res = "<class name = \"" + this.GetType().FullName + "\">\n";

            res += base.ToString();

            res += PropertyToXml("DeviceType", m_DeviceType.ToString());
            res += PropertyToXml("Manufacturer", m_Manufacturer);

            if (m_Picture != null)
            {
                // Writes the stream object's ToString result, not the image bytes.
                res += PropertyToXml("Picture", m_Picture.ToString());
            }

            res += PropertyToXml("IsSameMeasures", m_IsSameMeasures.ToString());
            res += PropertyToXml("IsSameBands", m_IsSameBands.ToString());

            res += "</class>";

            return res;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Создать копию модели устройства
        /// </summary>
        /// <returns>Копия описателя</returns>
        public object Clone()
        {
            // DeviceType passes through the converter, so an undefined stored type reaches the
            // clone as DataSourceInvalid.
            ElementModel clone = new ElementModel(DeviceType, m_IsSameMeasures, m_IsSameBands);

            // Копируем поля базового класса
            DescriptionClone(clone);

            // Копируем поля этого класса
            clone.m_Manufacturer = m_Manufacturer;
            // ToArray takes the whole content regardless of Position; Position is then copied so
            // the clone continues from the same offset.
            byte[] pict = ((MemoryStream)m_Picture).ToArray();
            clone.m_Picture = new MemoryStream();
            clone.m_Picture.Write(pict, 0, pict.Length);
            clone.m_Picture.Position = m_Picture.Position;

            // Возвращаем результат
            return clone;
        }

        #endregion

        #region IASTDStreamSerializer Members

        public void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
