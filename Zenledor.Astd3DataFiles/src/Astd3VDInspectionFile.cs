/*
 * Reads, writes and dumps a file of VD-Expert inspections. Opening in RO or MC mode loads the
 * whole inspection list into m_Inspections through OnAfterOpen. Opening in RC mode and calling
 * WriteInspections stores a list as a uint32 byte count followed by the serialized bytes. DumpTXT
 * and DumpXLS render whatever m_Inspections holds, list each object's simple public properties
 * through one reflection helper, and turn any failure into a false result with the exception's
 * message. In modes other than RO, MC and RC the list stays empty and writing is refused.
 */
namespace Zenledor.Astd3DataFiles
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using System.Xml;

	using Zenledor.ASTDCommonInterfaces;
	using Zenledor.DomainObjects;
	using Zenledor.AstdFilesCommon;

	using Astd3DataFileLib;

	/// <summary>Whether all inspections go to one dump file, or each to its own file in a folder.</summary>
	public enum DUMP_TARGET
	{
		/// <summary>
		/// DumpXLS treats path as the one file to write.
		/// </summary>
		ALL_INSP_TO_ONE_FILE,
		/// <summary>
		/// DumpXLS treats path as a folder and writes one file per inspection into it.
		/// </summary>
		ONE_INSP_TO_ONE_FILE
	}

	/// <summary>How enumeration values are dumped: as numbers ('-1') or as names ('SignalTypeUndefined').</summary>
	public enum DUMP_MODE
	{
		/// <summary>
		/// Affects only enum-typed properties; numbers and strings print the same in both modes.
		/// </summary>
		STRICT,
		REGULAR
	}

	/// <summary>
	/// File of VD-Expert inspections (data type Astd3DataFileTypeVDEInspection). Its data area holds
	/// the length of the serialized inspection list, then the list written through
	/// ASTDSerializerManager with the file's code page.
	/// </summary>
	public class Astd3VDInspectionFile : Astd3DataFilesBase
	{
		/// <summary>
		/// Passed to the base constructor together with the data type of this file kind.
		/// </summary>
		private const int CURRENT_VERSION = 1;

		/// <summary>
		/// Shared by loading, writing and dumping; it is replaced on every open, so no list
		/// survives from an earlier file.
		/// </summary>
		private List<VDEInspection> m_Inspections = new List<VDEInspection>();

		public Astd3VDInspectionFile() : base(CURRENT_VERSION, Astd3DataFileTypes.Astd3DataFileTypeVDEInspection)
		{
		}

		protected override byte[] Astd3DataFileType
		{
			get { return CheckFileTypeBase.VDEInspection; }
		}

		protected override void OnAfterOpen(E_ASTD3_FILE_OPEN_MODE mode)
		{
			// Cleared first, so a file opened in a mode that does not read skips loading and dumps
			// as zero inspections.
			m_Inspections = new List<VDEInspection>();
			if (mode != E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_RO && mode != E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_MC)
				return;
			try
			{
				// A file whose header declares another data type is rejected before any data is
				// read.
				if (CheckFileTypeBase.GetFileType(m_File.Header.DataType) != Astd3DataFileTypes.Astd3DataFileTypeVDEInspection)
					throw new Astd3DataFileException(ResourceLoaderStr.GetString("InvalidInspectionFormat"));
				byte[] data;
				Astd3FileStream stream = new Astd3FileStream(m_File, CodePage);
				// The leading uint32 is the byte count written by WriteInspections, and exactly
				// that many bytes are read after it.
				stream.Read(stream.ReadUInt32(), out data);
				// Decoded with the same code page the file stream uses, so strings come back as
				// WriteInspections encoded them.
				using (BinaryReader br = new BinaryReader(new MemoryStream(data), Encoding.GetEncoding((int)CodePage)))
				using (ASTDSerializerManager mng = new ASTDSerializerManager())
				{
					m_Inspections = (List<VDEInspection>)mng.ReadListObjectsFromStream(br, typeof(List<VDEInspection>), typeof(VDEInspection));
				}
			}
			catch (Exception)
			{
				// Any failure, including a wrong type or a short read, closes the file before the
				// exception goes on to the caller.
				m_File.Close();
				throw;
			}
		}

		/// <summary>Writes the inspections to a file opened in create mode (E_ASTD3_OPEN_RC).</summary>
		public void WriteInspections(IList<VDEInspection> inspections)
		{
			// Only a file opened for creation can be written; any other mode throws
			// NotSupportedException.
			if (m_OpenMode != E_ASTD3_FILE_OPEN_MODE.E_ASTD3_OPEN_RC)
				throw new NotSupportedException();
			// Copied, so later changes to the caller's list do not alter what the dumps show.
			m_Inspections = new List<VDEInspection>(inspections);
			// Serialized into memory first because the byte count has to be written ahead of the
			// data.
			MemoryStream ms = new MemoryStream();
			using (BinaryWriter bw = new BinaryWriter(ms, Encoding.GetEncoding((int)CodePage)))
			using (ASTDSerializerManager mng = new ASTDSerializerManager())
			{
				mng.WriteListObjectsToStream(m_Inspections, bw);
			}
			// ToArray still returns the bytes after the writer has closed ms.
			byte[] data = ms.ToArray();
			Astd3FileStream stream = new Astd3FileStream(m_File, CodePage);
			// Rewinding puts the count at the start of the data area, where OnAfterOpen reads it;
			// for example, 200 serialized bytes give the count 200 followed by those 200 bytes.
			stream.Position = 0;
			stream.Write((uint)data.Length);
			stream.Write(data);
		}

		/// <summary>Dumps all inspections as text (code page 1251) to the file at path.</summary>
		public bool DumpTXT(string path, DUMP_MODE mode, out string message)
		{
			return Dump(out message, () =>
			{
				using (StreamWriter writer = new StreamWriter(path, false, Encoding.GetEncoding(1251)))
				{
					writer.WriteLine("Inspection file: {0}", FileName);
					writer.WriteLine("System ID: organization {0}, plant {1}, division {2}, workshop {3}",
						SystemID.OrganizationCode, SystemID.PlantCode, SystemID.DivisionCode, SystemID.WorkShopCode);
					writer.WriteLine("Inspections: {0}", m_Inspections.Count);
					for (int i = 0; i < m_Inspections.Count; i++)
					{
						VDEInspection inspection = m_Inspections[i];
						writer.WriteLine();
						writer.WriteLine("Inspection {0}: {1:yyyy-MM-dd HH:mm:ss}", i + 1, inspection.Time);
						writer.WriteLine("Machine: {0}", PropertiesText(inspection.Machine, mode));
						VDEInspectionMeasurement previous = null;
						// Point and channel lines are printed only when they change from the
						// previous measurement. Measurements on A/X, A/X, B/Y print Point A and
						// Channel X once, then Point B and Channel Y, with a parameter line and a
						// values line for each measurement.
						foreach (VDEInspectionMeasurement m in inspection.Measurements)
						{
							if (previous == null || m.Point != previous.Point)
								writer.WriteLine("  Point: {0}", PropertiesText(m.Point, mode));
							if (m.Channel != null && (previous == null || m.Channel != previous.Channel))
								writer.WriteLine("    Channel: {0}", PropertiesText(m.Channel, mode));
							// The parameter's runtime class name labels the line, which tells the
							// ParameterProperties subclasses apart.
							writer.WriteLine("      {0}: {1}", m.Parameter.GetType().Name, PropertiesText(m.Parameter, mode));
							writer.WriteLine("      Values ({0}): {1}", m.Values.Length, ValuesText(m.Values));
							previous = m;
						}
					}
				}
			});
		}

		/// <summary>
		/// Dumps the inspections as XML: to the file at path, or with ONE_INSP_TO_ONE_FILE each to
		/// its own file in the folder path. Each object's simple public properties are written as
		/// "property" elements.
		/// </summary>
		public bool DumpXLS(string path, DUMP_TARGET target, DUMP_MODE mode, out string message)
		{
			return Dump(out message, () =>
			{
				if (target == DUMP_TARGET.ALL_INSP_TO_ONE_FILE)
					WriteXml(path, m_Inspections, mode);
				else
					for (int i = 0; i < m_Inspections.Count; i++)
						WriteXml(Path.Combine(path, string.Format("{0}_{1}.xml", Path.GetFileNameWithoutExtension(FileName), i + 1)),
							m_Inspections.GetRange(i, 1), mode);
			});
		}

		/// <summary>
		/// Runs the dump and converts any exception into false with its message; on success message
		/// is empty. Files written before a failure stay on disk.
		/// </summary>
		private static bool Dump(out string message, Action dump)
		{
			try
			{
				dump();
				message = string.Empty;
				return true;
			}
			catch (Exception e)
			{
				message = e.Message;
				return false;
			}
		}

		private void WriteXml(string path, List<VDEInspection> inspections, DUMP_MODE mode)
		{
			// UTF-8 without a byte order mark, indented.
			XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
			using (XmlWriter xml = XmlWriter.Create(path, settings))
			{
				xml.WriteStartElement("inspections");
				xml.WriteAttributeString("file", FileName);
				xml.WriteAttributeString("organization", SystemID.OrganizationCode.ToString());
				xml.WriteAttributeString("plant", SystemID.PlantCode.ToString());
				xml.WriteAttributeString("division", SystemID.DivisionCode.ToString());
				xml.WriteAttributeString("workshop", SystemID.WorkShopCode.ToString());
				foreach (VDEInspection inspection in inspections)
				{
					xml.WriteStartElement("inspection");
					// "s" is the sortable ISO 8601 form without a time zone.
					xml.WriteAttributeString("time", inspection.Time.ToString("s"));
					WriteXmlObject(xml, "machine", inspection.Machine, mode);
					foreach (VDEInspectionMeasurement m in inspection.Measurements)
					{
						xml.WriteStartElement("measurement");
						WriteXmlObject(xml, "point", m.Point, mode);
						// A null channel omits the channel element, as in the text dump.
						if (m.Channel != null)
							WriteXmlObject(xml, "channel", m.Channel, mode);
						WriteXmlObject(xml, "parameter", m.Parameter, mode);
						xml.WriteStartElement("values");
						// count holds m.Values.Length; the values follow as one space-separated
						// text node.
						xml.WriteAttributeString("count", m.Values.Length.ToString());
						xml.WriteString(ValuesText(m.Values));
						xml.WriteEndElement();
						xml.WriteEndElement();
					}
					xml.WriteEndElement();
				}
				xml.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes obj as an element with its runtime full type name in "class" and one "property"
		/// child per simple property. obj must not be null, because GetType is called on it.
		/// </summary>
		private static void WriteXmlObject(XmlWriter xml, string element, object obj, DUMP_MODE mode)
		{
			xml.WriteStartElement(element);
			xml.WriteAttributeString("class", obj.GetType().FullName);
			foreach (KeyValuePair<string, string> property in Properties(obj, mode))
			{
				xml.WriteStartElement("property");
				xml.WriteAttributeString("name", property.Key);
				xml.WriteString(property.Value);
				xml.WriteEndElement();
			}
			xml.WriteEndElement();
		}

		/// <summary>
		/// Joins the properties as "Name = value" pairs separated by "; ", for example "Name = M1;
		/// Number = 3". An object with no simple properties gives an empty string.
		/// </summary>
		private static string PropertiesText(object obj, DUMP_MODE mode)
		{
			List<string> items = new List<string>();
			foreach (KeyValuePair<string, string> property in Properties(obj, mode))
				items.Add(property.Key + " = " + property.Value);
			return string.Join("; ", items.ToArray());
		}

		/// <summary>
		/// The object's public properties of simple types; enumerations by name in REGULAR mode and
		/// by number in STRICT mode, numbers in the invariant culture.
		/// </summary>
		private static IEnumerable<KeyValuePair<string, string>> Properties(object obj, DUMP_MODE mode)
		{
			// Counts the steps from a type up to object inclusive: object is 1, a class derived
			// from it 2, and its subclass 3. OrderBy is stable, so properties at the same depth
			// keep their reflection order.
			Func<Type, int> depth = t => { int d = 0; for (; t != null; t = t.BaseType) d++; return d; };
			// Base class properties (Name first) before those of the derived classes.
			foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).OrderBy(p => depth(p.DeclaringType)))
			{
				// Only primitive, enum, string and Guid properties without index parameters are
				// kept; DateTime, decimal, arrays, lists and nested objects are skipped.
				Type type = property.PropertyType;
				if (property.GetIndexParameters().Length != 0 || !(type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Guid)))
					continue;
				// Values are read lazily, as the caller enumerates the sequence.
				object value = property.GetValue(obj, null);
				// In STRICT mode an enum goes through Convert.ToInt64, so a member with value -1
				// prints "-1". In REGULAR mode Convert.ToString gives the member name, or the
				// number when the value has no name.
				string text = type.IsEnum && mode == DUMP_MODE.STRICT
					? Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture)
					: Convert.ToString(value, CultureInfo.InvariantCulture);
				yield return new KeyValuePair<string, string>(property.Name, text);
			}
		}

		private static string ValuesText(float[] values)
		{
			// The "R" round-trip format keeps each float exact when it is parsed back. For
			// example, {1.5, 0.1} gives "1.5 0.1", and an empty array gives an empty string.
			return string.Join(" ", Array.ConvertAll(values, v => v.ToString("R", CultureInfo.InvariantCulture)));
		}
	}
}
