/*
 * Adds a serial number and an integer Number to the shared Description data, with setters that
 * call CheckReadOnly before the change and SetChanged after it. ToString appends both values
 * inside a class element named by the runtime type. Clone copies the base through DescriptionClone
 * before copying the two fields.
 */
using System;
using Zenledor.ASTDCommonInterfaces;
using System.IO;

namespace Zenledor.DomainObjects
{
	/// <summary>
	/// Представляет характеристику "Машина".
	/// </summary>
	[Serializable]
	public class Machine : Description, ICloneable, IASTDStreamSerializer
	{
		/// <summary>
		/// Starts as an empty string, so a fresh instance carries text here rather than null.
		/// </summary>
		private string m_SerialNumber = "";
		private int m_Number;

		/// <summary>
		/// Создает экземпляр характеристики "Машина".
		/// </summary>
		public Machine()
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

		/// <summary>
		/// Ограничение доступа.
		/// </summary>
		/// <value></value>
		public int Number
		{
			get { return m_Number; }
			set { CheckReadOnly(); m_Number = value; SetChanged(); }
		}

		public override string ToString()
		{
			string Result = "<class name = \"" + GetType().FullName + "\">\n";
			Result += base.ToString();
			Result += Description.PropertyToXml("SerialNumber", m_SerialNumber);
			Result += Description.PropertyToXml("Number", m_Number.ToString());
			Result += "</class>";
			return Result;
		}

		#region ICloneable Members

		public object Clone()
		{
			Machine NewObj = new Machine();
			// The base state is copied first. The string reference is then shared, and since
			// strings are immutable neither object can change the other's value through it.
			this.DescriptionClone(NewObj);
			// float и int копируются по значению автоматически
			NewObj.m_SerialNumber = this.m_SerialNumber;
			NewObj.m_Number = this.m_Number;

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
