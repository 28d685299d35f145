/*
 * Describes a measuring point in a bearing model by a suffix string and an order number, added to
 * the shared Description data. Both setters run CheckReadOnly before the change and SetChanged
 * after it. Clone copies base state first and then both fields. The binary stream pair writes the
 * base part, then the suffix, then the order number, and reads them back in that same sequence.
 */
using System;
using Zenledor.ASTDCommonInterfaces;
using System.IO;
using System.Runtime.InteropServices;

namespace Zenledor.DomainObjects
{
	/// <summary>
	/// Представляет класс "Свойства точки модели подшипника". 
	/// </summary>
	[Serializable]
	[Guid("8FC2B986-0C21-489C-9B9C-59542962D20A")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ModelPointProperties : Description, ICloneable, IASTDStreamSerializer
	{
		private string m_Suffix = "";
		private int m_PointOrderNumber;

		/// <summary>
		/// Суффикс (обозначение пары подшипник - точка измерения).
		/// </summary>
		/// <value></value>
		public string Suffix
		{ 
			get { return m_Suffix; }
			set { CheckReadOnly(); m_Suffix = value; SetChanged(); }
		}

		/// <summary>
		/// Порядок следования точки измерения относительно подшипника.
		/// </summary>
		/// <value></value>
		public int PointOrderNumber
		{
			get { return m_PointOrderNumber; }
			set { CheckReadOnly(); m_PointOrderNumber = value; SetChanged(); }
		}

		public override string ToString()
		{
			string Result = "<class name = \"" + GetType().FullName + "\">\n";
			Result += base.ToString();
			Result += Description.PropertyToXml("Suffix", m_Suffix.ToString());
			Result += Description.PropertyToXml("PointOrderNumber", m_PointOrderNumber.ToString());
			Result += "</class>";
			return Result;
		}

		#region ICloneable Members

		public object Clone()
		{
			ModelPointProperties NewObj = new ModelPointProperties();
			this.DescriptionClone(NewObj);
			NewObj.m_Suffix = this.m_Suffix;
			NewObj.m_PointOrderNumber = this.m_PointOrderNumber;

			return NewObj;
		}

		#endregion

		#region IASTDStreamSerializer Members

		public void ReadFromStream(IASTDDeSerializerManager mng, System.IO.BinaryReader br)
		{
			this.ForReadFromStream(br);

			// ReadString expects the length prefix that BinaryWriter.Write(string) puts first, so
			// the suffix must come before the Int32 here just as in WriteToStream. An empty suffix
			// takes one byte, which makes the tail five bytes.
			this.m_Suffix = br.ReadString();
			this.m_PointOrderNumber = br.ReadInt32();
		}

		public void WriteToStream(IASTDSerializerManager mng, System.IO.BinaryWriter bw)
		{
			this.ForWriteToStream(bw);

			bw.Write(this.m_Suffix);
			bw.Write(this.m_PointOrderNumber);
		}

		#endregion
	}
}
