/*
 * Adds a list position number to the shared Description data, with CheckReadOnly before and
 * SetChanged after each set. ToString, Clone and the binary stream pair all handle the base part
 * first through the Description helpers and then this one integer. The stream stores that integer
 * as four bytes right after the base data.
 */
using System;
using Zenledor.ASTDCommonInterfaces;
using System.IO;
using System.Runtime.InteropServices;

namespace Zenledor.DomainObjects
{
	/// <summary>
	/// Представляет характеристику "Точка измерения машины".
	/// </summary>
	[Serializable]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("85776AD5-014A-4AF5-BF29-3DA10E6FC596")]
	[ComVisible(true)]
	public class MachinePoint : Description, ICloneable, IASTDStreamSerializer
	{
		private int m_Number;
		
		/// <summary>
		/// Номер в списке.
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
			Result += Description.PropertyToXml("Number", m_Number.ToString());
			Result += "</class>";
			return Result;
		}

		#region ICloneable Members

		public object Clone()
		{
			MachinePoint NewObj = new MachinePoint();
			this.DescriptionClone(NewObj);
			NewObj.m_Number = this.m_Number;

			return NewObj;
		}

		#endregion

		#region IASTDStreamSerializer Members

		public void ReadFromStream(IASTDDeSerializerManager mng, System.IO.BinaryReader br)
		{
			this.ForReadFromStream(br);

			// The read order must match WriteToStream, with base data first, or the Int32 would be
			// taken from the wrong bytes.
			this.m_Number = br.ReadInt32();
		}
		
		public void WriteToStream(IASTDSerializerManager mng, System.IO.BinaryWriter bw)
		{
			this.ForWriteToStream(bw);

			bw.Write(this.m_Number);
		}

		#endregion
	}
}
