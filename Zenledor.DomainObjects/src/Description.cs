using System;
using System.IO;                   // для работы с потоками ввода-вывода
using Zenledor.ASTDCommonInterfaces;

namespace Zenledor.DomainObjects
{
	/// <summary>
	/// Cодержит минимально необходимое описание объектов, наследующихся от этого класса.
	/// </summary>
	[Serializable]
    [System.Runtime.InteropServices.Guid("72D8FC9E-01C9-4ED6-A1C0-14F89E710201")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class Description : ICopyDomainProperties
	{
		/// <summary>
		/// Максимальная длина имени
		/// </summary>
		public const int NameLength = 128;
		/// <summary>
		/// Максимальная длина комментариев
		/// </summary>
		public const int CommentsLength = 1024;
		/// <summary>
		/// Приватное поле для работы со свойством Name
		/// </summary>
		private string m_Name = "";
		/// <summary>
		/// Приватное поле для работы со свойством Comments
		/// </summary>
		private string m_Comments = "";

		/// <summary>
		/// Every property setter sets this through SetChanged. Only ResetChangeFlag and
		/// ForReadFromStream clear it. Derived classes widen its meaning by overriding IsChanged.
		/// </summary>
		private bool m_IsChanged = false;                   // Флаг изменения объекта
		/// <summary>
		/// Once this is true, every setter that calls CheckReadOnly throws. Of the members here,
		/// only ForReadFromStream can set it back to false.
		/// </summary>
		private bool m_IsReadOnly = false;                  // Объект только для чтения

		private Guid m_Identifier = System.Guid.Empty;		// Приватное поле для работы со свойством Identifier
		private int m_OrderNumer = -1;	// Приватное поле для работы со свойством OrderNumer

		/// <summary>
		/// Делегат вызова события PropertyChanged
		/// </summary>		
		public delegate void PropertyChangedEventHandler(Object sender, EventArgs e);

		/// <summary>
		/// Обработчики события изменения объекта
		/// </summary>
		[NonSerialized]
		private PropertyChangedEventHandler PropertyChangedEventHandlerDelegate;

		/// <summary>
		/// Lets ResetChangeFlag succeed only once per instance. A clone starts with this false,
		/// because DescriptionClone does not copy it.
		/// </summary>
		private bool m_IsChangedResetted = false;			// Флаг сброса изменения объекта. Bug 46232

		#region Защищенные методы
		/// <summary>
		/// Проверка объекта на состояние только для чтения. В случае попытки изменения объекта генерируется исключение.
		/// </summary>
		protected void CheckReadOnly()
		{
			// Setters call this before touching any field, so a rejected write leaves the object
			// unchanged and raises no PropertyChanged.
			if(m_IsReadOnly) throw new NotSupportedException();
		}

		/// <summary>
		/// Присвоить свойству IsChanged значение true
		/// </summary>
		protected void SetChanged()
		{
			m_IsChanged = true;

			// The flag is set before the event fires, so handlers already see IsChanged as true.
			OnPropertyChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Клонировать свойства класса описания
		/// </summary>
		/// <param name="target">Объект описания, в который следует скопировать свойства</param>
		protected void DescriptionClone(Description target)
		{
			// Only Name, Comments, Identifier and OrderNumer are copied. The target keeps its own
			// change, read-only and reset flags and its own event handlers.
			target.m_Name = m_Name;
			target.m_Comments = m_Comments;

			target.m_Identifier = m_Identifier;
			target.m_OrderNumer = m_OrderNumer;
		}
		#endregion

		/// <summary>
		/// Оформление свойства в виде xml-строки для генерации отчетов
		/// </summary>
		/// <param name="propname">Имя свойства</param>
		/// <param name="propvalue">Значение свойства</param>
		/// <returns>Xml-представление</returns>
		public static string PropertyToXml(string propname, string propvalue)
		{
			// Example: PropertyToXml("Name", "Pump") gives <property name = "Name">Pump</property>
			// followed by a newline.
			return "<property name = \""+propname+"\">"+propvalue+"</property>\n";
		}

		/// <summary>
		/// Сбросить флаг изменения объекта и всех объектов потомков
		/// </summary>
		public virtual void ResetChangeFlag()
		{
			// The read-only check runs first, then the one-time guard. A second call throws
			// NotSupportedException even on a writable object.
			CheckReadOnly(); 

			//bug 46232
			if(m_IsChangedResetted)
				throw new System.NotSupportedException();

			m_IsChanged = false;
			m_IsChangedResetted = true;
		}

		/// <summary>
		/// Перевести объект в состояние только для чтения
		/// </summary>
		public virtual void EnableReadOnly()
		{
			m_IsReadOnly = true;
		}

		/// <summary>
		/// Вернуть xml-представление объекта со свойствами и методами
		/// </summary>
		/// <returns>Xml-представление объекта</returns>
		public override string ToString()
		{
			// Derived classes call this inside their own class element, so their output nests one
			// class element inside another.
			string s = "<class name = \""+GetType().FullName+"\">\n";

			s += PropertyToXml("Name", m_Name);
			s += PropertyToXml("Comments", m_Comments);

			s += PropertyToXml("Identifier", m_Identifier.ToString());
			s += PropertyToXml("OrderNumer", m_OrderNumer.ToString());

			s += PropertyToXml("IsReadOnly", m_IsReadOnly.ToString());
			s += PropertyToXml("IsChanged", m_IsChanged.ToString());
			s += "</class>";
			return s;
		}

		/// <summary>
		/// Получить значение флага, указывающего, изменен объект или нет. Переопределяется для проверки на изменения вложенных в объект ссылочных типов.
		/// </summary>
		public virtual bool IsChanged
		{
			get{ return m_IsChanged; }
		}
		
		/// <summary>
		/// Свойство получения/задания глобального идентификатора объекта. По стандарту передачи данных, идентификатор не должен меняться ни при каких обстоятельствах.
		/// </summary>
		public System.Guid Identifier
		{
			get { return m_Identifier; }
			set
			{
				CheckReadOnly();

				m_Identifier = value;
				SetChanged();
			}
		}

		/// <summary>
		/// Свойство получения/задания порядкового номера прибора в (программе проекта) папке объектов или группы датчиков.
		/// </summary>
		public int OrderNumer
		{
			get { return m_OrderNumer; }
			set
			{
				CheckReadOnly();

				m_OrderNumer = value;
				SetChanged();
			}
		}

		/// <summary>
		/// Получить или установить имя объекта
		/// </summary>
		public string Name
		{
			get { return m_Name; }
			set 
			{
				CheckReadOnly();

				// A null value throws NullReferenceException here. Longer values are cut, so a
				// 200-character name keeps only its first 128 characters.
				if(value.Length > NameLength)
					m_Name = value.Substring(0, NameLength);
				else
					m_Name = value;
				SetChanged();
			}
		}

		/// <summary>
		/// Получить или установить комментарий к объекту
		/// </summary>
		public string Comments
		{
			get { return m_Comments; }
			set 
			{ 
				CheckReadOnly();

				// Same rule as Name, with a limit of 1024 characters; null throws.
				if(value.Length > CommentsLength)
					m_Comments = value.Substring(0, CommentsLength);
				else
					m_Comments = value;
				SetChanged();
			}
		}

		/// <summary>
		/// Копируем доменные свойства из переданного объекта
		/// </summary>
		/// <param name="srcObject">IDomain объект</param>
		public virtual void CopyDomainProperties(
			Object srcObject
			)
		{
			// Anything that is not a Description throws InvalidCastException. Only Name and
			// Comments are taken. The read-only check and PropertyChanged are bypassed, but the
			// object is still marked changed.
			Description	srcDescription = (Description)srcObject;

			// копируем значения
			m_Name = srcDescription.m_Name;
			m_Comments = srcDescription.m_Comments;

			m_IsChanged = true;
		}

		/// <summary>
		/// Событие изменения свойств объекта
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { PropertyChangedEventHandlerDelegate += value; }
			remove { PropertyChangedEventHandlerDelegate -= value; }
		}

		/// <summary>
		/// Обработчик вызова события OnPropertyChangedEvent
		/// </summary>
		/// <param name="e">Аргументы вызова</param>
		protected virtual void OnPropertyChanged(EventArgs e)
		{
			if(PropertyChangedEventHandlerDelegate!=null)
				PropertyChangedEventHandlerDelegate(this, e);	
		}

		#region Вспомогательные методы сериализации
		/// <summary>
		/// Чтение параметров из потока
		/// </summary>
		/// <param name="br">Binary reader</param>
		protected void ForReadFromStream(BinaryReader br)
		{
			// The field order must match ForWriteToStream exactly. Reading also restores the
			// read-only and reset flags.
			m_Name = br.ReadString();
			m_Comments = br.ReadString();
			m_IsChanged = br.ReadBoolean();
			m_IsReadOnly = br.ReadBoolean();
			m_IsChangedResetted = br.ReadBoolean();
			// The Guid is stored in its default string form, which the Guid(string) constructor
			// parses back.
			m_Identifier = new System.Guid(br.ReadString());
			m_OrderNumer = br.ReadInt32();
		}

		/// <summary>
		/// Запись параметров в поток
		/// </summary>
		/// <param name="bw">Binary writer</param>
		protected void ForWriteToStream(BinaryWriter bw)
		{
			bw.Write(m_Name);
			bw.Write(m_Comments);
			bw.Write(m_IsChanged);
			bw.Write(m_IsReadOnly);
			bw.Write(m_IsChangedResetted);
			bw.Write(m_Identifier.ToString());
			bw.Write(m_OrderNumer);
		}
		#endregion
	}
}
