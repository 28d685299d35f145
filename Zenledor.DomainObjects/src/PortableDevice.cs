using System;
using System.IO;                   // для работы с потоками ввода-вывода
using Zenledor.ASTDCommonInterfaces;

namespace Zenledor.DomainObjects
{
	#region PortableDevice
	/// <summary>
	/// Класс, описывающий портативный измерительный прибор
	/// </summary>
	[Serializable]
	public class PortableDevice : Description, ICloneable, IASTDStreamSerializer
	{
		/// <summary>
		/// Данные о типе прибора (виброанализатор и т.д.)
		/// </summary>
		private DataSourceTypes m_DeviceType = DataSourceTypes.DataSourceDefault;
		/// <summary>
		/// Данные о версии прибора
		/// </summary>
		private int m_Version = 0;
		/// <summary>
		/// Данные о версии программного обеспечения (старшая цифра)
		/// </summary>
		private int m_SoftVersionMajor = -1;
		/// <summary>
		/// Данные о версии программного обеспечения (младшая цифра)
		/// </summary>
		private int m_SoftVersionMinor = -1;
		/// <summary>
		/// Данные о версии программного обеспечения (релиз)
		/// </summary>
		private int m_SoftVersionRelease = -1;
		/// <summary>
		/// Данные о версии программного обеспечения (ревизия)
		/// </summary>
		private int m_SoftVersionRevision = -1;
		/// <summary>
		/// Данные о серийном номере прибора
		/// </summary>
		private string m_SerialNumber = "";
		/// <summary>
		/// Регулярные преобразователи
		/// </summary>
		private Transducer[] m_RegularTransducers;

		#region Упаковка методов базового класса в перечни типов

		/// <summary>
		/// Сбросить флаг изменения объекта и всех объектов - потомков
		/// </summary>
		public override void ResetChangeFlag()
		{
			// Простая переадресация в базовый класс
			base.ResetChangeFlag();

			// Сброс флагов всех преобразователей
			if(m_RegularTransducers != null)
			{
				// This runs after the base reset, so a repeated call throws before any transducer
				// is touched. Every element must be non-null, or NullReferenceException is thrown.
				for(int i = 0; i < m_RegularTransducers.Length; i++)
				{
					m_RegularTransducers[i].ResetChangeFlag();
				}
			}
		}

		/// <summary>
		/// Проверить, изменен ли объект или какой-либо из его преобразователей
		/// </summary>
		/// <returns>Возвращает TRUE в случае изменения объекта или хотя бы одного из преобразователей и FALSE в обратном случае</returns>
		public override bool IsChanged
		{
			get
			{
				// Измененные только у базового класса?
				if(base.IsChanged) return true;

				if(m_RegularTransducers != null)
				{
					// Returns on the first changed transducer. With a null or empty array, only
					// the device's own flag decides.
					for(int i = 0; i < m_RegularTransducers.Length; i++)
					{
						if(m_RegularTransducers[i].IsChanged) return true;
					}
				}
				return false;
			}
		}
		#endregion

		/// <summary>
		/// Тип прибора.
		/// </summary>
		public DataSourceTypes DeviceType
		{
			get{ return m_DeviceType; }
			set 
			{
				CheckReadOnly();

				m_DeviceType = value; SetChanged();
			}
		}

		/// <summary>
		/// Получить или задать версию прибора
		/// </summary>
		public int Version
		{
			get{ return m_Version; }
			set 
			{
				CheckReadOnly();

				m_Version = value; SetChanged();
			}
		}

		/// <summary>
		/// Получить или задать версию (прошивки) программного обеспечения на портативном устройстве (старшая цифра)
		/// </summary>
		public int SoftVersionMajor
		{
			get{ return m_SoftVersionMajor; }
			set
			{
				CheckReadOnly();

				m_SoftVersionMajor = value;
				SetChanged();
			}
		}

		/// <summary>
		/// Получить или задать версию (прошивки) программного обеспечения на портативном устройстве (младшая цифра)
		/// </summary>
		public int SoftVersionMinor
		{
			get{ return m_SoftVersionMinor; }
			set
			{
				CheckReadOnly();

				m_SoftVersionMinor = value;
				SetChanged();
			}
		}

		/// <summary>
		/// Получить или задать версию (прошивки) программного обеспечения на портативном устройстве (релиз)
		/// </summary>
		public int SoftVersionRelease
		{
			get{ return m_SoftVersionRelease; }
			set
			{
				CheckReadOnly();

				m_SoftVersionRelease = value;
				SetChanged();
			}
		}

		/// <summary>
		/// Получить или задать версию (прошивки) программного обеспечения на портативном устройстве (ревизия)
		/// </summary>
		public int SoftVersionRevision
		{
			get{ return m_SoftVersionRevision; }
			set
			{
				CheckReadOnly();

				m_SoftVersionRevision = value;
				SetChanged();
			}
		}

		/// <summary>
		/// Получить или задать серийный номер устройства
		/// </summary>
		public string SerialNumber
		{
			get{ return m_SerialNumber; }
			set
			{
				CheckReadOnly();

				m_SerialNumber = value;

				SetChanged();
			}
		}

		/// <summary>
		/// Массив регулярных преобразователей
		/// </summary>
		public Transducer[] RegularTransducers
		{
			get { return m_RegularTransducers; }
			set
			{
				CheckReadOnly();

				// The array is stored by reference. Edits to its elements report through each
				// transducer's own IsChanged, not through this setter.
				m_RegularTransducers = value;

				SetChanged();
			}
		}

		#region Вспомогательные методы
		/// <summary>
		/// Преобразовать в строку для чтения всех свойств объекта
		/// </summary>
		/// <returns>Все свойства в строковом представлении</returns>
		public override string ToString()
		{
			// The base output appears as a nested class element inside this one. The device fields
			// follow it, then each transducer's own fragment.
			string str = "<class name = \""+GetType().FullName+"\">\n";

			// Описание модели родительских свойств
			str +=  base.ToString();

			// Параметры потабельного устройства
			str += PropertyToXml("Direction", m_DeviceType.ToString());

			str += PropertyToXml("SyncroId", m_Version.ToString());

			str += PropertyToXml("Direction", m_SoftVersionMajor.ToString());

			str += PropertyToXml("SyncroId", m_SoftVersionMinor.ToString());

			str += PropertyToXml("Direction", m_SoftVersionRelease.ToString());

			str += PropertyToXml("SyncroId", m_SoftVersionRevision.ToString());

			str += PropertyToXml("Direction", m_SerialNumber);

			// Преобразователи
			if(m_RegularTransducers != null)
			{
				// Each element must be non-null; a null entry throws NullReferenceException.
				for(int transIndex = 0; transIndex < m_RegularTransducers.Length; transIndex++)
				{
					str += m_RegularTransducers[transIndex].ToString();
				}
			}

			str += "</class>";
			return str;
		}

		/// <summary>
		/// Клонировать properties-поля класса PortableDevice
		/// </summary>
		/// <param name="target">Клонируемый объект</param>
		protected void PortableDeviceClone(PortableDevice target)
		{
			// Клонируем все properties-поля базового класса
			DescriptionClone(target);

			// Остальные properties-поля
			target.m_DeviceType = m_DeviceType;
			target.m_Version = m_Version;

			target.m_SoftVersionMajor = m_SoftVersionMajor;
			target.m_SoftVersionMinor = m_SoftVersionMinor;
			target.m_SoftVersionRelease = m_SoftVersionRelease;
			target.m_SoftVersionRevision = m_SoftVersionRevision;
			target.m_SerialNumber = m_SerialNumber;

			//Копируем преобразователи
			if(m_RegularTransducers!= null)
			{
				target.m_RegularTransducers = new Transducer[m_RegularTransducers.Length];
				for(int i = 0; i < m_RegularTransducers.Length; i++)
				{
					if(m_RegularTransducers[i] != null)
						target.m_RegularTransducers[i] = (Transducer)m_RegularTransducers[i].Clone();
				}
			}
		}
		#endregion

		#region Члены интерфейса ICloneable

		/// <summary>
		/// Создать полную копию этого экземпляра класса PortableDevice
		/// </summary>
		/// <returns>Копия объекта или вызывает исключение</returns>
		public virtual Object Clone()
		{
			// Создаем целевой объект 
			PortableDevice target = new PortableDevice();

			// Клонируем все свойства используя protected-метод PortableDeviceClone
			PortableDeviceClone(target);

			// This always returns a PortableDevice. Derived classes override Clone to keep their
			// own type and fields.
			return target;
		}
		#endregion

		#region Члены интерфейса IASTDStreamSerializer

		/// <summary>
		/// Reads object from binary reader
		/// </summary>
		/// <param name="mng">Deserialization manager</param>
		/// <param name="br">Binary reader</param>
		public void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
		{
			throw new System.Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Writes object to binary writer
		/// </summary>
		/// <param name="mng">Serialization manager</param>
		/// <param name="bw">Binary writer</param>
		public void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
		{
			throw new System.Exception("The method or operation is not implemented.");
		}
		#endregion
	}
	#endregion
}
