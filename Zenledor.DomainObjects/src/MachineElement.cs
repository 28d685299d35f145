/*
 * Adds one serial number string to the shared Description data; its setter calls CheckReadOnly
 * before assigning and SetChanged after. ToString appends the number inside a class element named
 * by the runtime type, and Clone copies the base through DescriptionClone before the serial
 * number.
 */
using System;
using Zenledor.ASTDCommonInterfaces;
using System.IO;

namespace Zenledor.DomainObjects
{
	/// <summary>
	/// Представляет элемент машны.
	/// </summary>
	[Serializable]
	public class MachineElement : Description, ICloneable, IASTDStreamSerializer
	{
		/// <summary>
		/// Initialized to an empty string, so a new element does not hold null until a caller
		/// assigns it.
		/// </summary>
		private string m_SerialNumber = "";

		/// <summary>
		/// Создает экземпляр характеристики "Элемент машины".
		/// </summary>
		public MachineElement()
		{
		}

		/// <summary>
		/// Серийный номер.
		/// </summary>
		/// <value></value>
		public string SerialNumber
		{
			get { return m_SerialNumber; }
			set { CheckReadOnly(); m_SerialNumber = value; SetChanged(); }
		}

		public override string ToString()
		{
			// GetType() gives the runtime type, so a subclass that inherits this method writes its
			// own full name here.
			string Result = "<class name = \"" + GetType().FullName + "\">\n";
			Result += base.ToString();
			Result += Description.PropertyToXml("SerialNumber", m_SerialNumber);
			Result += "</class>";
			return Result;
		}

		#region ICloneable Members

		public object Clone()
		{
			MachineElement NewObj = new MachineElement();
			this.DescriptionClone(NewObj);
			NewObj.m_SerialNumber = this.m_SerialNumber;

			return NewObj;
		}

		#endregion

		#region IASTDStreamSerializer Members

		public void ReadFromStream(IASTDDeSerializerManager mng, System.IO.BinaryReader br)
		{
			throw new System.Exception("The method or operation is not implemented.");
		}

		public void WriteToStream(IASTDSerializerManager mng, System.IO.BinaryWriter bw)
		{
			throw new System.Exception("The method or operation is not implemented.");
		}
		
		#endregion
	}
}
