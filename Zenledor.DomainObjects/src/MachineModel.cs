/*
 * Holds a machine model's manufacturer and a picture kept in an in-memory stream, on top of the
 * shared Description data. The stream itself is excluded from runtime serialization, so two hooks
 * move its bytes through a byte array. Before serializing, the stream content is copied into the
 * buffer; after deserializing, a new stream is built and filled from it.
 */
using System;
using System.Runtime.Serialization;
using Zenledor.ASTDCommonInterfaces;
using System.IO;

namespace Zenledor.DomainObjects
{
	/// <summary>
	/// Представляет характеристику "Модель машины".
	/// </summary>
	[Serializable]
	public class MachineModel : Description, ICloneable, IASTDStreamSerializer
	{
		private string m_Manufacturer = "";
		[NonSerialized]
		private System.IO.Stream m_Picture = new System.IO.MemoryStream();
		private byte[] m_PictBuffer = null;

		// перед сериализацией
		[OnSerializing]
		internal void OnSerializingMethod(StreamingContext context)
		{
			// An empty picture is sent as a null buffer, which the deserialization hook treats the
			// same as an empty array.
			if (m_Picture.Length == 0)
			{
				m_PictBuffer = null;
				return;
			}
			m_PictBuffer = new byte[(int)m_Picture.Length];
			m_Picture.Position = 0;
			m_Picture.Read(m_PictBuffer, 0, m_PictBuffer.Length);
		}
        // после десериализации
		[OnDeserialized()]
		internal void OnDeserializedMethod(StreamingContext context)
		{
			// Field initializers do not run when the runtime serializer rebuilds the object, so
			// the stream must be created here or Picture would be null. After the write, its
			// Position sits at the end of the data.
			m_Picture = new System.IO.MemoryStream();
			if (m_PictBuffer == null || (m_PictBuffer.Length == 0))
			{
				return;
			}
			m_Picture.Position = 0;
			m_Picture.Write(m_PictBuffer, 0, m_PictBuffer.Length);
		}

		/// <summary>
		/// Создает экземпляр характеристики "Модель машины".
		/// </summary>
		public MachineModel()
		{
		}

		/// <summary>
		/// Изготовитель модели машины.
		/// </summary>
		/// <value>Текст.</value>
		public string Manufacturer
		{
			get { return m_Manufacturer; }
			set { CheckReadOnly(); m_Manufacturer = value; SetChanged(); }
		}

		/// <summary>
		/// Представление модели машины.
		/// </summary>
		/// <value>Поток.</value>
		public System.IO.Stream Picture
		{
			// Callers write through the returned stream directly, and those writes bypass
			// CheckReadOnly and SetChanged.
			get { return m_Picture; }
		}

		public override string ToString()
		{
			string Result = "<class name = \"" + GetType().FullName + "\">\n";
			Result += base.ToString();
			Result += Description.PropertyToXml("Manufacturer", m_Manufacturer);
			if (null != m_Picture)
			{
				Result += Description.PropertyToXml("Picture", m_Picture.ToString());
			}
			Result += "</class>";
			return Result;
		}

		#region ICloneable Members

        /// <summary>
        /// Создает копию объекта, при это каждое свойство копируется через оператор "=".
        /// </summary>
        /// <returns></returns>
		public object Clone()
		{
			MachineModel NewObj = new MachineModel();
			this.DescriptionClone(NewObj);
			NewObj.m_Manufacturer = this.m_Manufacturer;
			// The clone gets the same stream object, so picture bytes written through either
			// instance show up in both.
			NewObj.m_Picture = this.m_Picture;

			return NewObj;
		}

		#endregion

		#region IASTDStreamSerializer Members

		public void ReadFromStream(IASTDDeSerializerManager mng, System.IO.BinaryReader br)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void WriteToStream(IASTDSerializerManager mng, System.IO.BinaryWriter bw)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		#endregion
	}
}
