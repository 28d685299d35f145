/*
 * Holds the settings of a measured parameter and of its specialised kinds (alarm regions, signals,
 * waves and envelope spectra) as a class hierarchy built on Description, and exposes each class to
 * COM and to a binary stream format. Every property setter calls CheckReadOnly before it assigns
 * and SetChanged after it. Clone, CopyDomainProperties and the stream methods assign fields
 * directly and so skip both calls. Each derived class calls the base member first and then handles
 * its own fields. As a result, ToString output nests, the clone helpers chain, and a stream record
 * is the base record followed by the subclass fields, which reads must consume in exactly the
 * order and widths they were written.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Xml.Serialization;
using Zenledor.ASTDCommonInterfaces;
using PermissionState = System.Security.Permissions.PermissionState;


namespace Zenledor.DomainObjects
{
	/// <summary>
	/// Root of the hierarchy. It keeps its enum-valued settings as raw ints and converts them
	/// through EnumerationConverter only when read, so a value taken from a stream is stored
	/// unchecked. The fixed Guid keeps the COM class identity stable. AutoDual generates a dual
	/// interface from the public members, so reordering, adding or removing public members changes
	/// that interface for COM clients.
	/// </summary>
	[Serializable]
	[Guid("0CD69424-24A3-45C1-9046-C85C2CB72BCB")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	public class ParameterProperties : Description,ICloneable, IASTDStreamSerializer
	{
		// The Domain Property Values
		private int m_ParameterValueType = -1;
		private bool m_IsCalculated;
		private int m_UnitType = 2;
		private int m_DataSize = -1;
		private int m_DataType = -1;
		/// <summary>
		/// The parent link is copied by ParameterClone and by the stream methods, but
		/// CopyDomainProperties leaves it as it was.
		/// </summary>
		private System.Guid m_ParentGuid= Guid.Empty;
		private int m_ParentId = -1;
	
		public bool IsCalculated{get{return m_IsCalculated;}set{CheckReadOnly();m_IsCalculated=value;SetChanged();}}
		/// <summary>
		/// The getter maps the stored int back through EnumerationConverter. The setter's cast
		/// stores the enum's underlying number, so a stream or clone round trip keeps the exact
		/// value.
		/// </summary>
		public ValueTypes ParameterValueType{get{return (ValueTypes)Zenledor.DomainObjects.EnumerationConverter.ConvertToEnumValue(typeof(ValueTypes),m_ParameterValueType);}set{CheckReadOnly();m_ParameterValueType = (int) value;SetChanged();}}
		public UnitTypes UnitType{get{return (UnitTypes)Zenledor.DomainObjects.EnumerationConverter.ConvertToEnumValue(typeof(UnitTypes),m_UnitType);}set{CheckReadOnly();m_UnitType = (int) value;SetChanged();}}
		public DataSizes DataSize{get{return (DataSizes)Zenledor.DomainObjects.EnumerationConverter.ConvertToEnumValue(typeof(DataSizes),m_DataSize);}set{CheckReadOnly();m_DataSize = (int) value;SetChanged();}}
		public DataTypes DataType{get{return (DataTypes)Zenledor.DomainObjects.EnumerationConverter.ConvertToEnumValue(typeof(DataTypes),m_DataType);}set{CheckReadOnly();m_DataType=(int) value;SetChanged();}}
		public System.Guid ParentGuid{get{return m_ParentGuid;}set{CheckReadOnly();m_ParentGuid=value;SetChanged();}}
		public int ParentId{get{return m_ParentId;}set{CheckReadOnly();m_ParentId=value;SetChanged();}}


		/// <summary>
		/// Builds an XML-like fragment by hand: a class element named after the runtime type, then
		/// the Description output, then one PropertyToXml entry per stored value as its raw number.
		/// Because GetType() is virtual, each nested level of a derived object's output carries the
		/// same most-derived type name.
		/// </summary>
		public override string ToString()
		{
			string xml = "<class name = \"" + GetType().FullName+ "\">\n";

			xml += base.ToString();
			xml += PropertyToXml("ParameterValueType",m_ParameterValueType.ToString());
			xml += PropertyToXml("UnitType",m_UnitType.ToString());
			xml += PropertyToXml("DataSize",m_DataSize.ToString());
			xml += PropertyToXml("DataType",m_DataType.ToString());
			xml += PropertyToXml("ParentGuid",m_ParentGuid.ToString());
			xml += PropertyToXml("ParentId",m_ParentId.ToString());
			xml += "</class>";

			return xml;
		}

		/// <summary>
		/// Copies every field of this level, including the parent link, into a target the caller
		/// has already created with the right runtime type. Derived clone helpers call this first
		/// and then add their own fields. Assigning the target's fields directly bypasses
		/// CheckReadOnly and SetChanged on the new object.
		/// </summary>
		protected void ParameterClone(ParameterProperties target)
		{
			DescriptionClone(target);
			target.m_ParameterValueType = m_ParameterValueType;
			target.m_UnitType = m_UnitType;
			target.m_DataSize = m_DataSize;
			target.m_DataType = m_DataType;
			target.m_IsCalculated = m_IsCalculated;
			target.m_ParentGuid = m_ParentGuid;
			target.m_ParentId = m_ParentId;
		}
		
		/// <summary>
		/// Virtual so that each subclass can construct its own type. A subclass that relied on this
		/// version would get back a plain ParameterProperties without its own fields.
		/// </summary>
		public virtual Object Clone()
		{
			ParameterProperties retObj = new ParameterProperties();
			this.ParameterClone(retObj);
			return retObj as Object;
		}

		/// <summary>
		/// Overwrites this object's settings from another object of the family. The cast means a
		/// source not derived from ParameterProperties throws InvalidCastException, after the base
		/// copy has already run. ParentGuid and ParentId are not copied, and no change flag is set
		/// here.
		/// </summary>
		public override void CopyDomainProperties(object srcObject)
		{
			base.CopyDomainProperties (srcObject);
			ParameterProperties source = (ParameterProperties)srcObject;
			m_ParameterValueType    = source.m_ParameterValueType;
			m_UnitType              = source.m_UnitType;
			m_DataSize              = source.m_DataSize;
			m_DataType              = source.m_DataType;
			m_IsCalculated          = source.m_IsCalculated;
		}

		#region IASTDStreamSerializer Members

		/// <summary>
		/// Reads the record that WriteToStream produced. The Description part comes through
		/// ForReadFromStream, then four Int32 values, a one-byte Boolean, the parent Guid as a
		/// length-prefixed string, and a final Int32. The manager is unused at this level but is
		/// passed on so that subclasses can read nested objects.
		/// </summary>
		public virtual void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
		{	
			/* Serialize base class first */
			ForReadFromStream(br);
			
			/* now Serialize our own stuff */
			m_ParameterValueType        = br.ReadInt32();
			m_UnitType                  = br.ReadInt32();
			m_DataSize                  = br.ReadInt32();
			m_DataType                  = br.ReadInt32();
			m_IsCalculated              = br.ReadBoolean();
			// Guid.ToString writes the hyphenated 36-character form, which this constructor parses
			// back. A string that is not a valid Guid throws FormatException and leaves the
			// earlier fields already overwritten.
			m_ParentGuid				= new Guid(br.ReadString());
			m_ParentId					= br.ReadInt32();
		}

		/// <summary>
		/// The field order and types here define the binary layout. Any change must be mirrored in
		/// ReadFromStream and allowed for by every override, because subclasses append their data
		/// directly after this record.
		/// </summary>
		public virtual void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
		{	
			/* Serialize base class first */
			ForWriteToStream(bw);

			/* now Serialize our own stuff */
			bw.Write(m_ParameterValueType);
			bw.Write(m_UnitType);
			bw.Write(m_DataSize);
			bw.Write(m_DataType);
			bw.Write(m_IsCalculated);
			bw.Write(m_ParentGuid.ToString());
			bw.Write(m_ParentId);
		}

		#endregion
	}
	

	/// <summary>
	/// Adds high and low alarm and warning levels. Each level is paired with a Have flag that
	/// records whether it applies, independent of the stored float. The virtual ParamRegionType
	/// tells the region kinds apart: this class reports the absolute-value type, and the two
	/// derived classes report their difference types.
	/// </summary>
	[Serializable]
	[Guid("0707E596-F7BC-4b6e-8C22-4D69982E08CF")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ParamRegionProperties : ParameterProperties
	{
		// The Domain Property Values
		private float m_HighAlarmLevel;
		private bool m_HaveHighAlarmLevel = false;
		private float m_LowAlarmLevel;
		private bool m_HaveLowAlarmLevel = false;
		private float m_HighWarningLevel;
		private bool m_HaveHighWarningLevel = false;
		private float m_LowWarningLevel;
		private bool m_HaveLowWarningLevel = false;

		public float HighAlarmLevel{get{return m_HighAlarmLevel;}set{CheckReadOnly();m_HighAlarmLevel=value;SetChanged();}}
		public bool HaveHighAlarmLevel{get{return m_HaveHighAlarmLevel;}set{CheckReadOnly();m_HaveHighAlarmLevel=value;SetChanged();}}
		public float LowAlarmLevel{get{return m_LowAlarmLevel;}set{CheckReadOnly();m_LowAlarmLevel=value;SetChanged();}}
		public bool HaveLowAlarmLevel{get{return m_HaveLowAlarmLevel;}set{CheckReadOnly();m_HaveLowAlarmLevel=value;SetChanged();}}
		public float HighWarningLevel{get{return m_HighWarningLevel;}set{CheckReadOnly();m_HighWarningLevel=value;SetChanged();}}
		public bool HaveHighWarningLevel{get{return m_HaveHighWarningLevel;}set{CheckReadOnly();m_HaveHighWarningLevel=value;SetChanged();}}
		public float LowWarningLevel{get{return m_LowWarningLevel;}set{CheckReadOnly();m_LowWarningLevel=value;SetChanged();}}
		public bool HaveLowWarningLevel{get{return m_HaveLowWarningLevel;}set{CheckReadOnly();m_HaveLowWarningLevel=value;SetChanged();}}
		public virtual ParamRegionTypes ParamRegionType
		{
			get{return ParamRegionTypes.ParamRegionTypeAbsVal;}
		}
		public override string ToString()
		{
			string xml = "<class name = \"" + GetType().FullName+ "\">\n";

			xml += base.ToString();
			xml += PropertyToXml("ParameterValueType",ParamRegionType.ToString());
			xml += PropertyToXml("HighAlarmLevel",m_HighAlarmLevel.ToString());
			xml += PropertyToXml("LowAlarmLevel",m_LowAlarmLevel.ToString());
			xml += PropertyToXml("HighWarningLevel",m_HighWarningLevel.ToString());
			xml += PropertyToXml("LowWarningLevel",m_LowWarningLevel.ToString());
			xml += "</class>";

			return xml;
		}

		/// <summary>
		/// Chains to ParameterClone, then copies the four levels and their four flags. Both
		/// difference subclasses call this and then add their TimeInterval.
		/// </summary>
		protected void ParamRegionClone(ParamRegionProperties target)
		{
			ParameterClone(target);
			target.m_HighAlarmLevel = m_HighAlarmLevel;
			target.m_LowAlarmLevel = m_LowAlarmLevel;
			target.m_HighWarningLevel = m_HighWarningLevel;
			target.m_LowWarningLevel = m_LowWarningLevel;
			target.m_HaveHighAlarmLevel = m_HaveHighAlarmLevel;
			target.m_HaveLowAlarmLevel = m_HaveLowAlarmLevel;
			target.m_HaveHighWarningLevel = m_HaveHighWarningLevel;
			target.m_HaveLowWarningLevel = m_HaveLowWarningLevel;
		}

		public override Object Clone()
		{
			ParamRegionProperties retObj = new ParamRegionProperties();
			this.ParamRegionClone(retObj);
			return retObj as Object;
		}
		#region IASTDStreamSerializer Members

		/// <summary>
		/// After the base record, reads four pairs of a Single level and its Boolean flag, in the
		/// order high alarm, low alarm, high warning, low warning. Each pair is 5 bytes, so this
		/// level adds 20 bytes to the record.
		/// </summary>
		public override void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
		{
			/* serialize base classes first */
			base.ReadFromStream(mng, br);

			/* now process own props */			
			m_HighAlarmLevel			= br.ReadSingle();
			m_HaveHighAlarmLevel		= br.ReadBoolean();
			m_LowAlarmLevel				= br.ReadSingle();
			m_HaveLowAlarmLevel			= br.ReadBoolean();			
			m_HighWarningLevel			= br.ReadSingle();
			m_HaveHighWarningLevel		= br.ReadBoolean();
			m_LowWarningLevel			= br.ReadSingle();
			m_HaveLowWarningLevel		= br.ReadBoolean();
		}

		/// <summary>
		/// Writes each level immediately followed by its flag. The pairing and the order must match
		/// ReadFromStream.
		/// </summary>
		public override void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
		{	
			/* serialize base classes first */
			base.WriteToStream(mng, bw);

			/* now process own props */
			bw.Write(m_HighAlarmLevel);
			bw.Write(m_HaveHighAlarmLevel);
			bw.Write(m_LowAlarmLevel);
			bw.Write(m_HaveLowAlarmLevel);
			bw.Write(m_HighWarningLevel);
			bw.Write(m_HaveHighWarningLevel);
			bw.Write(m_LowWarningLevel);
			bw.Write(m_HaveLowWarningLevel);
		}

		#endregion
	}

	/// <summary>
	/// Region that reports the absolute-difference type and adds a TimeInterval. Its stream record
	/// is the ParamRegionProperties record plus one Int32.
	/// </summary>
	[Serializable]
	[Guid("4573BC15-65F7-487f-AE45-87E025126092")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class AbsDiffParamRegionProperties : ParamRegionProperties
	{	
		// The Domain Property Values
		private int m_TimeInterval;

		public int TimeInterval{get{return m_TimeInterval;}set{CheckReadOnly();m_TimeInterval=value;SetChanged();}}
		public override ParamRegionTypes ParamRegionType
		{
			get{return ParamRegionTypes.ParamRegionTypeAbsDiff;}
		}
		public override string ToString()
		{
			string xml = "<class name = \"" + GetType().FullName+ "\">\n";

			xml += base.ToString();
			xml += PropertyToXml("TimeInterval",m_TimeInterval.ToString());
			xml += "</class>";

			return xml;
		}

		/// <summary>
		/// Reuses ParamRegionClone for the inherited fields, then copies TimeInterval, which that
		/// helper does not touch.
		/// </summary>
		public override Object Clone()
		{
			AbsDiffParamRegionProperties retObj = new AbsDiffParamRegionProperties();
			this.ParamRegionClone(retObj);
			retObj.m_TimeInterval = m_TimeInterval;
			return retObj as Object;
		}
		#region IASTDStreamSerializer Members

		/// <summary>
		/// TimeInterval is the last Int32, read after all inherited data.
		/// </summary>
		public override void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
		{	
			/* serialize base classes first */
			base.ReadFromStream(mng, br);

			/* now process own props */
			m_TimeInterval = br.ReadInt32();
		}

		public override void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
		{	
			/* serialize base classes first */
			base.WriteToStream(mng, bw);

			/* now process own props */
			bw.Write(m_TimeInterval);
		}

		#endregion
	}

	/// <summary>
	/// Same shape as AbsDiffParamRegionProperties, with its own separate TimeInterval field, but it
	/// reports the relative-difference region type. The two classes share no code below
	/// ParamRegionProperties, so a change to one is not picked up by the other.
	/// </summary>
	[Serializable]
	[Guid("562243B7-FA76-4814-93F8-8134AE1AA8FC")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class RelDiffParamRegionProperties : ParamRegionProperties
	{
		
		// The Domain Property Values
		private int m_TimeInterval;

		public int TimeInterval{get{return m_TimeInterval;}set{CheckReadOnly();m_TimeInterval=value;SetChanged();}}
		public override ParamRegionTypes ParamRegionType
		{
			get{return ParamRegionTypes.ParamRegionTypeRelDiff;}
		}
		public override string ToString()
		{
			string xml = "<class name = \"" + GetType().FullName+ "\">\n";

			xml += base.ToString();
			xml += PropertyToXml("TimeInterval",m_TimeInterval.ToString());
			xml += "</class>";

			return xml;
		}
		
		public override Object Clone()
		{
			RelDiffParamRegionProperties retObj = new RelDiffParamRegionProperties();
			this.ParamRegionClone(retObj);
			retObj.m_TimeInterval = m_TimeInterval;
			return retObj as Object;
		}
		#region IASTDStreamSerializer Members

		public override void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
		{	
			/* serialize base classes first */
			base.ReadFromStream(mng, br);

			/* now process own props */
			m_TimeInterval = br.ReadInt32();
		}

		/// <summary>
		/// Appends TimeInterval as the final Int32, matching ReadFromStream.
		/// </summary>
		public override void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
		{	
			/* serialize base classes first */
			base.WriteToStream(mng, bw);

			/* now process own props */
			bw.Write(m_TimeInterval);
		}

		#endregion
	}

	/// <summary>
	/// Adds a signal type, stored as an int with default -1 and mapped to SignalTypes on read, like
	/// the enum fields of the base class. SignalClone is the chaining point for the clone methods
	/// of WaveProperties and EnvelopeSpectrumProperties.
	/// </summary>
	[Serializable]
	[Guid("6E8C3551-24DD-4C5F-936E-571E89AC911E")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class SignalProperties : ParameterProperties
	{
		// The Domain Property Values
		private int m_SignalType = -1;

		public SignalTypes SignalType{get{return (SignalTypes)Zenledor.DomainObjects.EnumerationConverter.ConvertToEnumValue(typeof(SignalTypes),m_SignalType);}set{CheckReadOnly();m_SignalType=(int)value;SetChanged();}}

		public override string ToString()
		{
			string xml = "<class name = \"" + GetType().FullName+ "\">\n";

			xml += base.ToString();

			xml += PropertyToXml("SignalType",m_SignalType.ToString());
			xml += "</class>";

			return xml;
		}

		/// <summary>
		/// Chains to ParameterClone first, so the base fields, including the parent link, are
		/// filled before the signal type.
		/// </summary>
		protected void SignalClone(SignalProperties target)
		{
			ParameterClone(target);
			target.m_SignalType = m_SignalType;
		}

		public override Object Clone()
		{
			SignalProperties retObj = new SignalProperties();
			SignalClone(retObj);
			return retObj as Object;
		}

		/// <summary>
		/// Runs the ParameterProperties copy first, then copies the signal type. The cast requires
		/// srcObject to be a SignalProperties.
		/// </summary>
		public override void CopyDomainProperties(object srcObject)
		{
			base.CopyDomainProperties(srcObject);
			SignalProperties source = (SignalProperties)srcObject;
			m_SignalType = source.m_SignalType;
		}

		#region IASTDStreamSerializer Members

		/// <summary>
		/// The signal type follows the ParameterProperties record as a single Int32.
		/// </summary>
		public override void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
		{	
			/* serialize base classes first */
			base.ReadFromStream(mng, br);

			/* now process own props */
			m_SignalType = br.ReadInt32();
		}

		public override void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
		{	
			/* serialize base classes first */
			base.WriteToStream(mng, bw);

			/* now process own props */
			bw.Write(m_SignalType);			
		}

		#endregion
	}

	/// <summary>
	/// Adds a frequency range, a sample count and averaging settings, and owns a nested
	/// SpectrumProperties created with the object. The nested spectrum takes part in change
	/// tracking, cloning, copying, text output and streaming, and each of these handles it
	/// separately.
	/// </summary>
	[Serializable]
	[Guid("5484AB38-33E3-4F74-8777-C7ECF05FF3F4")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class WaveProperties : SignalProperties
	{		
		// The Domain Properties
		private float m_HighFrequency;
		private float m_LowFrequency;
		private int m_Samples;
		private AverageTypes m_AverageType = AverageTypes.AverageTypeLin;
		private SyncTypes m_AverageSyncType = SyncTypes.SyncTypeNone;
		private int m_AverageNumber;
		private float m_AverageAttenuation;
		/// <summary>
		/// Created eagerly so that Spectrum is non-null on a new object. ReadFromStream replaces
		/// this instance with whatever the manager returns.
		/// </summary>
		private SpectrumProperties m_Spectrum = new SpectrumProperties();
		
		/// <summary>
		/// Also clears the flag on the nested spectrum, so IsChanged reports false after a reset
		/// until either object changes again.
		/// </summary>
		public override void ResetChangeFlag()
		{
			base.ResetChangeFlag ();
			if (m_Spectrum != null)
				m_Spectrum.ResetChangeFlag ();
		}
		/// <summary>
		/// Reports a change if either this object or its spectrum has changed, so edits made
		/// through the Spectrum getter still mark the wave as changed.
		/// </summary>
		public override bool IsChanged 
		{ 
			get 
			{
				if (base.IsChanged) return true;
				if (m_Spectrum != null && m_Spectrum.IsChanged) return true;
				return false;
			}
		}

		public float HighFrequency
		{get {return m_HighFrequency;}set {CheckReadOnly();m_HighFrequency=value;SetChanged();}}
		public float LowFrequency
		{get {return m_LowFrequency;}set {CheckReadOnly();m_LowFrequency=value;SetChanged();}}
		public int Samples
		{get {return m_Samples;}set {CheckReadOnly();m_Samples=value ;SetChanged();}}
		public AverageTypes AverageType
		{
			get{return m_AverageType;}
			set{CheckReadOnly();m_AverageType = value;SetChanged();}
		}
		public SyncTypes AverageSyncType
		{
			get{return m_AverageSyncType;}
			set{CheckReadOnly();m_AverageSyncType=value;SetChanged();}
		}
		public int AverageNumber
		{get{return m_AverageNumber;}set{CheckReadOnly();m_AverageNumber=value;SetChanged();}}
		public float AverageAttenuation
		{get{return m_AverageAttenuation;}set{CheckReadOnly();m_AverageAttenuation=value;SetChanged();}}
		/// <summary>
		/// Computed as 1 / (2.56 * HighFrequency) in double arithmetic and then cast to float. For
		/// example, a HighFrequency of 1000 gives 1 / 2560 = 0.000390625. A zero frequency returns
		/// 0 instead of dividing, and a negative frequency gives a negative result.
		/// </summary>
		public float Dt{get{if(m_HighFrequency == 0.0F) return 0.0F;else return (float) (1/(2.56 * m_HighFrequency));}}
		/// <summary>
		/// Has only a getter. Within this class the instance is replaced only by the field
		/// initializer, Clone and ReadFromStream, while callers change its contents in place.
		/// </summary>
		public SpectrumProperties Spectrum{get{return m_Spectrum;}}
		public override string ToString()
		{
			string xml = "<class name = \"" + GetType().FullName+ "\">\n";

			xml += base.ToString();

			xml += PropertyToXml("HighFrequency",m_HighFrequency.ToString());
			xml += PropertyToXml("LowFrequency",m_LowFrequency.ToString());
			xml += PropertyToXml("Samples",m_Samples.ToString());
			xml += PropertyToXml("AverageType",m_AverageType.ToString());
			xml += PropertyToXml("AverageSyncType",m_AverageSyncType.ToString());
			xml += PropertyToXml("AverageNumber",m_AverageNumber.ToString());
			xml += PropertyToXml("AverageAttenuation",m_AverageAttenuation.ToString());

			// The spectrum's own fragment is nested inside this class element, after this level's
			// entries.
			xml += m_Spectrum.ToString();

			xml += "</class>";

			return xml;
		}

		/// <summary>
		/// The clone receives the object returned by SpectrumProperties.Clone rather than the same
		/// reference. If this object's spectrum is null, the clone keeps the fresh instance from
		/// its own field initializer.
		/// </summary>
		public override Object Clone()
		{
			WaveProperties retObj = new WaveProperties();
			this.SignalClone(retObj);
			retObj.m_HighFrequency = m_HighFrequency;
			retObj.m_LowFrequency = m_LowFrequency;
			retObj.m_Samples = m_Samples;
			retObj.m_AverageType = m_AverageType;
			retObj.m_AverageSyncType = m_AverageSyncType;
			retObj.m_AverageNumber = m_AverageNumber;
			retObj.m_AverageAttenuation = m_AverageAttenuation;
			if (m_Spectrum != null)
				retObj.m_Spectrum = (SpectrumProperties)m_Spectrum.Clone ();
			return retObj as Object;
		}

		/// <summary>
		/// Copies the settings, the nested spectrum's into this object's own instance.
		/// </summary>
		public override void CopyDomainProperties(object srcObject)
		{
			base.CopyDomainProperties(srcObject);
			WaveProperties source = (WaveProperties)srcObject;
			m_HighFrequency = source.m_HighFrequency;
			m_LowFrequency = source.m_LowFrequency;
			m_Samples = source.m_Samples;
			m_AverageType = source.m_AverageType;
			m_AverageSyncType = source.m_AverageSyncType;
			m_AverageNumber = source.m_AverageNumber;
			m_AverageAttenuation = source.m_AverageAttenuation;
			// The spectrum is copied into the existing instance rather than replaced, so
			// references obtained earlier through Spectrum stay attached to this object. If either
			// side has no spectrum, the spectrum part is skipped.
			if (source.m_Spectrum != null && m_Spectrum != null)
				m_Spectrum.CopyDomainProperties(source.m_Spectrum);
		}
		
		#region IASTDStreamSerializer Members

		/// <summary>
		/// The enum fields come back as Int32 and are cast without a range check, so an unknown
		/// number becomes an enum value that has no name.
		/// </summary>
		public override void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
		{	
			/* serialize base classes first */
			base.ReadFromStream(mng, br);

			/* now process own props */	
			m_HighFrequency				= br.ReadSingle();			
			m_LowFrequency				= br.ReadSingle();			
			m_Samples					= br.ReadInt32();
			m_AverageType				= (AverageTypes)br.ReadInt32();			
			m_AverageSyncType			= (SyncTypes)br.ReadInt32();			
			m_AverageNumber				= br.ReadInt32();			
			m_AverageAttenuation		= br.ReadSingle();

			// The spectrum is read through the manager rather than inline. The as cast leaves
			// m_Spectrum null if the manager returns anything other than a SpectrumProperties.
			m_Spectrum					= mng.ReadObjectFromStream(br,typeof(SpectrumProperties)) as SpectrumProperties;
		}

		/// <summary>
		/// The enums are written as their Int32 values. The spectrum is handed to the manager last,
		/// so its bytes follow this level's fields.
		/// </summary>
		public override void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
		{	
			/* serialize base classes first */
			base.WriteToStream(mng, bw);

			/* now process own props */
			bw.Write(m_HighFrequency);			
			bw.Write(m_LowFrequency);			
			bw.Write(m_Samples);
			bw.Write((int)m_AverageType);			
			bw.Write((int)m_AverageSyncType);			
			bw.Write(m_AverageNumber);			
			bw.Write(m_AverageAttenuation);

			mng.WriteObjectToStream(m_Spectrum ,bw);
		}

		#endregion


	}

	/// <summary>
	/// Signal settings for an envelope spectrum: a frequency range, a line count, a window type, an
	/// overlap value and averaging settings. Unlike WaveProperties it holds no nested object, so
	/// all of its data is written inline.
	/// </summary>
	[Serializable]
	[Guid("A8DAF964-F0EF-48dc-9C4C-6FAFDD801FC6")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class EnvelopeSpectrumProperties : SignalProperties
	{
		// The Domain Values
		private float m_HighFrequency;
		private float m_LowFrequency;
		private int m_Lines;
		private WindowTypes m_WindowType = WindowTypes.WindowTypeRect;
		private float m_OverlapValue;
		private AverageTypes m_AverageType = AverageTypes.AverageTypeLin;
		private SyncTypes m_AverageSyncType = SyncTypes.SyncTypeNone;
		private int m_AverageNumber;

		public float HighFrequency{get{return m_HighFrequency;}set{CheckReadOnly();m_HighFrequency=value;SetChanged();}}
		public float LowFrequency{get{return m_LowFrequency;}set{CheckReadOnly();m_LowFrequency=value;SetChanged();}}
		public int Lines{get{return m_Lines;}set{CheckReadOnly();m_Lines=value;SetChanged();}}
		public WindowTypes WindowType{get{return m_WindowType;}set{CheckReadOnly();m_WindowType=value;SetChanged();}}
		public float OverlapValue{get{return m_OverlapValue;}set{CheckReadOnly();m_OverlapValue=value;SetChanged();}}
		public AverageTypes AverageType{get{return m_AverageType;}set{CheckReadOnly();m_AverageType=value;SetChanged();}}
		public SyncTypes AverageSyncType{get{return m_AverageSyncType;}set{CheckReadOnly();m_AverageSyncType=value;SetChanged();}}
		public int AverageNumber{get{return m_AverageNumber;}set{CheckReadOnly();m_AverageNumber=value;SetChanged();}}

		public override string ToString()
		{
			string xml = "<class name = \"" + GetType().FullName+ "\">\n";

			xml += base.ToString();

			xml += PropertyToXml("HighFrequency",m_HighFrequency.ToString());
			xml += PropertyToXml("LowFrequency",m_LowFrequency.ToString());
			xml += PropertyToXml("Lines",m_Lines.ToString());
			xml += PropertyToXml("WindowType",m_WindowType.ToString());
			xml += PropertyToXml("OverlapValue",m_OverlapValue.ToString());
			xml += PropertyToXml("AverageType",m_AverageType.ToString());
			xml += PropertyToXml("AverageSyncType",m_AverageSyncType.ToString());
			xml += PropertyToXml("AverageNumber",m_AverageNumber.ToString());

			xml += "</class>";

			return xml;
		}
		/// <summary>
		/// Chains to SignalClone, then copies this level's eight fields.
		/// </summary>
		public override Object Clone()
		{
			EnvelopeSpectrumProperties retObj = new EnvelopeSpectrumProperties();
			SignalClone(retObj);
			retObj.m_HighFrequency = m_HighFrequency;
			retObj.m_LowFrequency = m_LowFrequency;
			retObj.m_Lines = m_Lines;
			retObj.m_WindowType = m_WindowType;
			retObj.m_OverlapValue = m_OverlapValue;
			retObj.m_AverageType = m_AverageType;
			retObj.m_AverageSyncType = m_AverageSyncType;
			retObj.m_AverageNumber = m_AverageNumber;

			return retObj as Object;
		}

		/// <summary>
		/// Copies all eight fields after the SignalProperties copy, without setting the change
		/// flag.
		/// </summary>
		public override void CopyDomainProperties(object srcObject)
		{
			base.CopyDomainProperties(srcObject);
			EnvelopeSpectrumProperties source = (EnvelopeSpectrumProperties)srcObject;
			m_HighFrequency = source.m_HighFrequency;
			m_LowFrequency = source.m_LowFrequency;
			m_Lines = source.m_Lines;
			m_WindowType = source.m_WindowType;
			m_OverlapValue = source.m_OverlapValue;
			m_AverageType = source.m_AverageType;
			m_AverageSyncType = source.m_AverageSyncType;
			m_AverageNumber = source.m_AverageNumber;
		}
		#region IASTDStreamSerializer Members

		/// <summary>
		/// After the SignalProperties record, reads three Single values (the two frequencies and
		/// the overlap) and five Int32 values (lines, window, average type, sync type and average
		/// number) in their written order, 32 bytes in all.
		/// </summary>
		public override void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
		{	
			/* serialize base classes first */
			base.ReadFromStream(mng, br);

			/* now process own props */
			m_HighFrequency				= br.ReadSingle();
			m_LowFrequency				= br.ReadSingle();
			m_Lines						= br.ReadInt32();
			m_WindowType				= (WindowTypes)br.ReadInt32();
			m_OverlapValue				= br.ReadSingle();
			m_AverageType				= (AverageTypes)br.ReadInt32();			
			m_AverageSyncType			= (SyncTypes)br.ReadInt32();			
			m_AverageNumber				= br.ReadInt32();			
		}

		/// <summary>
		/// Must mirror ReadFromStream field for field. The window, average and sync types are
		/// written as Int32.
		/// </summary>
		public override void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
		{				
			/* serialize base classes first */
			base.WriteToStream(mng, bw);

			/* now process own props */
			bw.Write(m_HighFrequency);			
			bw.Write(m_LowFrequency);			
			bw.Write(m_Lines);
			bw.Write((int)m_WindowType);
			bw.Write(m_OverlapValue);			
			bw.Write((int)m_AverageType);			
			bw.Write((int)m_AverageSyncType);			
			bw.Write(m_AverageNumber);						
		}

		#endregion
	}
}
