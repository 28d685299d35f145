using System;
using System.IO;                   // для работы с потоками ввода-вывода
using Zenledor.ASTDCommonInterfaces;

namespace Zenledor.DomainObjects
{
	/// <summary>
	/// Класс описывает объект, на котором устанавливается датчик
	/// </summary>
	[Serializable]
	public class MachineModelElement : Description, ICloneable, IASTDStreamSerializer
	{
        #region Методы базового класса Description

        /// <summary>
        /// Вернуть стандартное представление объекта с учетом характерных свойств (в формате Xml)
        /// </summary>
        /// <returns>Представление объекта</returns>
        public override string ToString()
        {
            string str = "<class name = \"" + this.GetType().FullName + "\">\n";
            // The base output nests as an inner class element; this type adds no properties of its
            // own.
            str += base.ToString();
            str += "</class>";
            return str;
        }
		#endregion

		#region Члены интерфейса ICloneable

		/// <summary>
		/// Выполняет клонирование текущего объекта.
		/// </summary>
		/// <returns>Клонированный объект</returns>
		public Object Clone() 
		{
			// Простая клонирующая операция
			MachineModelElement	target = new MachineModelElement();			
			// Copies only Name, Comments, Identifier and OrderNumer. The clone starts writable and
			// unchanged, with no event handlers.
			DescriptionClone(target);

			return target;
		}
		#endregion

		#region Члены интерфейса IASTDStreamSerializer

		/// <summary>
		/// Чтение с входного потока
		/// </summary>
		/// <param name="mng">Менеджер десериализации</param>
		/// <param name="br">Binary reader</param>
		public void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Запись в выходной поток
		/// </summary>
		/// <param name="mng">Менеджер сериализации</param>
		/// <param name="bw">Binary writer</param>
		public void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
		{
			throw new Exception("The method or operation is not implemented.");
		}
		#endregion
	}
}
