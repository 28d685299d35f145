/*
 * Keeps an object tag in two forms, a long number and a text string, and keeps them in step
 * through TagConverter. Each setter stores one form and at once recomputes the other. Each getter
 * fills in its own form from the other when its own is empty or zero. Read-only checks and change
 * notification come from Description, and the stream methods extend Description's binary layout
 * with the numeric form.
 */
using System;
using System.IO;                   // для работы с потоками ввода-вывода
using Zenledor.ASTDCommonInterfaces;
using Zenledor.TagConversionUtilsLib;

namespace Zenledor.DomainObjects
{
	/// <summary>
	/// Тэг объекта с числовым и текстовым идентификаторами
	/// </summary>
	[Serializable]
    [System.Runtime.InteropServices.Guid("6ABFD147-82AE-47fd-A2FA-EEA0265DB959")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class Tag1 : Description, ICloneable, IASTDStreamSerializer
	{
        // Поля класса
		private long m_TagID = 0;
        private string m_TagTextID = "";

        // Характерные для класса методы
        public Tag1():base() 
        {
        }

        /// <summary>
        /// Goes through the property setter, so a new object already reports IsChanged as true.
        /// </summary>
        public Tag1(string tagTextID):base()
        {
            this.TagTextID = tagTextID;
        }

        public Tag1(long tagID):base()
        {
            this.TagID = tagID;
        }

        public string TagTextID
        {
            get 
            {
                // Lazy fill: this runs only when the text is missing and the number is set. It
                // writes the field without calling SetChanged or CheckReadOnly, so reading can
                // change state even on a read-only object.
                if (string.IsNullOrEmpty(this.m_TagTextID) && this.m_TagID != 0)
                    this.ConvertUInt64TagToString();
                return m_TagTextID;
            }
            set
            {
                CheckReadOnly();
                m_TagTextID = value;
                // Overwrites m_TagID from the new text, so the last setter called decides both
                // forms.
                this.ConvertStringTagToUInt64();
                SetChanged();
            }
        }

        public long TagID
        {
            get
            {
                // Mirror of the TagTextID getter: the number is derived only when it is 0 and text
                // exists.
                if (!string.IsNullOrEmpty(this.m_TagTextID) && this.m_TagID == 0)
                    this.ConvertStringTagToUInt64();
                return m_TagID;
            }
            set
            {
                CheckReadOnly();
                m_TagID = value;
                this.ConvertUInt64TagToString();
                SetChanged();
            }
        }
        private void ConvertUInt64TagToString()
        {
            this.m_TagTextID = TagConverter.IntTag2StrTag(m_TagID);
        }
        private void ConvertStringTagToUInt64()
        {
            this.m_TagID = TagConverter.StrTag2IntTag(m_TagTextID);
        }
        #region Методы базового класса Description
        public override string ToString()
        {
            string str = "<class name = \"" + this.GetType().FullName + "\">\n";
            str += base.ToString();
            // Reads the raw fields rather than the getters, so a form not yet derived shows as 0
            // or empty.
            str += PropertyToXml("TagID", this.m_TagID.ToString());
            str += PropertyToXml("Tag TextID", this.m_TagTextID);
            str += "</class>";
            return str;
        }
		#endregion

        #region Члены интерфейса ICloneable
        /// <summary>
        /// Создать полную копию этого экземпляра класса Tag1
        /// </summary>
        /// <returns>Копия объекта или вызывает исключение</returns>
        public Object Clone()
        {
            Tag1 target = new Tag1();
            DescriptionClone(target);

            // Copies the fields directly, bypassing the setters, so there is no conversion, no
            // read-only check and no PropertyChanged event.
            target.m_TagTextID = m_TagTextID;
            target.m_TagID = m_TagID;

            return target;
        }
        #endregion

        #region Члены интерфейса IASTDStreamSerializer
        /// <summary>
        /// Чтение с потока
        /// </summary>
        /// <param name="mng">Менеджер настройки</param>
        /// <param name="br">Binary reader</param>
        public void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
        {
            ForReadFromStream(br);
            // Only the number is stored. On a new object, the TagTextID getter later derives the
            // text from it.
            m_TagID = br.ReadInt64();
        }

        /// <summary>
        /// Запись в поток
        /// </summary>
        /// <param name="mng">Менеджер настройки</param>
        /// <param name="bw">Binary writer</param>
        public void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
        {
            ForWriteToStream(bw);
            // Must stay in step with ReadFromStream: Description's fields first, then one Int64.
            bw.Write(m_TagID);
        }
		#endregion
	}
}
