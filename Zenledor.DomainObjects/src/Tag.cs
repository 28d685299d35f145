using System;
using System.IO;                   // для работы с потоками ввода-вывода
using Zenledor.ASTDCommonInterfaces;

namespace Zenledor.DomainObjects
{
	/// <summary>
	/// Тэг объекта
	/// </summary>
	[Serializable]
    [System.Runtime.InteropServices.Guid("5203D58E-03DE-4227-ACB6-5A3FE895508B")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class Tag : Description, ICloneable, IASTDStreamSerializer
	{
		/// <summary>
		/// Приватное поле для работы со свойством TagPrefix
		/// </summary>
		private string m_TagPrefix = "";

		/// <summary>
		/// Приватное поле для работы со свойством TagID
		/// </summary>
		private uint m_TagID = 0;
		
		/// <summary>
		/// Префикс тэга
		/// </summary>
		public string TagPrefix
		{
			get { return m_TagPrefix; }
			set 
			{
				CheckReadOnly();

                // Any string, including null, is stored as is. Unlike Name, the prefix has no
                // length limit.
                m_TagPrefix = value;
				
				SetChanged();
			}
		}

		/// <summary>
		/// Идентификатор тэга
		/// </summary>
		public uint TagID
		{
			get { return m_TagID; }
			set
			{
				CheckReadOnly();

				m_TagID = value;
				
				SetChanged();
			}
		}


		#region Члены интерфейса ICloneable

		/// <summary>
		/// Создать полную копию этого экземпляра класса Tag
		/// </summary>
		/// <returns>Копия объекта или вызывает исключение</returns>
		public Object Clone()
		{
			// The clone gets the Description fields and both tag fields. It starts writable and
			// unchanged, with no event handlers.
			Tag target = new Tag();
			DescriptionClone(target);

			target.m_TagPrefix = m_TagPrefix;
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
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Запись в поток
		/// </summary>
		/// <param name="mng">Менеджер настройки</param>
		/// <param name="bw">Binary writer</param>
		public void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
		{
			throw new Exception("The method or operation is not implemented.");
		}
		#endregion
	}
}
