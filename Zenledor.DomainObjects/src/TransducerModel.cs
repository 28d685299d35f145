namespace Zenledor.DomainObjects
{
// ------------------------------------------------------------------
// DEFINES
// ------------------------------------------------------------------
using System;
using System.ComponentModel;
using Zenledor.ASTDCommonInterfaces;
using System.IO;

// ------------------------------------------------------------------
// CTransducerModel
// ------------------------------------------------------------------
/// <summary>
/// Defines the Transducer Model domain object
/// Inherits from Description
/// </summary> 
[Serializable]
public class TransducerModel : Description, ICloneable, IASTDStreamSerializer
{
    // ----------------------------------------
    // VARIABLES
    // ----------------------------------------
    private TransducerTypes m_TransducerType    = TransducerTypes.TransducerTypeAllPurpose;
    /// <summary>
    /// Defaults: both unit types are UnitType_int, the default sensitivity and offset are 0, and
    /// the model is not plug-and-play.
    /// </summary>
    private UnitTypes m_SensorUnitType          = UnitTypes.UnitType_int;
    private UnitTypes m_SensitivityUnitType     = UnitTypes.UnitType_int;
    private float m_SensitivityDef              = 0;
    private float m_OffsetDef                   = 0;
    private bool m_IsPlugAndPlay                = false;

    // ----------------------------------------
    // FUNCTIONS
    // ----------------------------------------
    #region Properties
    /// <summary>
    /// Transducer Type
    /// </summary>
    public TransducerTypes TransducerType
    {
        get {return m_TransducerType;}
        set 
        {
            // The read-only check precedes the write, so a locked model keeps its value;
            // SetChanged follows a successful write.
            CheckReadOnly();
            m_TransducerType = value;
            SetChanged();
        }
    }

    /// <summary>
    /// Unit Type
    /// </summary>
    public UnitTypes SensorUnitType
    {
        get {return m_SensorUnitType;}
        set 
        {
            CheckReadOnly();
            m_SensorUnitType = value;
            SetChanged();
        }
    }

    /// <summary>
    /// Unit Type of Sensitivity
    /// </summary>
    public UnitTypes SensitivityUnitType
    {
        get {return m_SensitivityUnitType;}
        set 
        {
            CheckReadOnly();
            m_SensitivityUnitType = value;
            SetChanged();
        }
    }

    /// <summary>
    /// Default Sensitivity
    /// </summary>
    public float SensitivityDef
    {
        get {return m_SensitivityDef;}
        set 
        {
            // SensitivityDef and OffsetDef are separate from a Transducer's own Sensitivity and
            // Offset. Nothing in this class copies one to the other.
            CheckReadOnly();
            m_SensitivityDef = value;
            SetChanged();
        }
    }

    /// <summary>
    /// Default Offset
    /// </summary>
    public float OffsetDef
    {
        get {return m_OffsetDef;}
        set 
        {
            CheckReadOnly();
            m_OffsetDef = value;
            SetChanged();
        }
    }

    /// <summary>
    /// Is Plug and Play
    /// </summary>
    public bool IsPlugAndPlay
    {
        get {return m_IsPlugAndPlay;}
        set 
        {
            CheckReadOnly();
            m_IsPlugAndPlay = value;
            SetChanged();
        }
    }
    #endregion

    #region Functions
    /// <summary>
    /// To string
    /// Creates the object description as an xml
    /// </summary>
    /// <returns>Description as an xml</returns>
    public override string ToString()
    {
        string strXml =  "<class name = \"" + GetType().FullName + "\">\n";
        strXml += base.ToString();
        // Enum values appear by name. Float values are formatted with the current culture.
        strXml += PropertyToXml("TransducerType", m_TransducerType.ToString());
        strXml += PropertyToXml("SensorUnitType", m_SensorUnitType.ToString());
        strXml += PropertyToXml("SensitivityUnitType", m_SensitivityUnitType.ToString());
        strXml += PropertyToXml("SensitivityDef", m_SensitivityDef.ToString());
        strXml += PropertyToXml("OffsetDef", m_OffsetDef.ToString());
        strXml += PropertyToXml("IsPlugAndPlay", m_IsPlugAndPlay.ToString());
        strXml += "</class>";

        return strXml;
    }

    /// <summary>
    /// Clone of the object.
    /// </summary>
    /// <returns>A new domain object</returns>
    public object Clone()
    {
        TransducerModel NewProps = new TransducerModel();

        // Every field below is a value type, so after DescriptionClone the copy shares no mutable
        // state through them. They are set directly, without CheckReadOnly or SetChanged.
        DescriptionClone(NewProps);

        NewProps.m_TransducerType = m_TransducerType;
        NewProps.m_SensorUnitType = m_SensorUnitType;
        NewProps.m_SensitivityUnitType = m_SensitivityUnitType;
        NewProps.m_SensitivityDef = m_SensitivityDef;
        NewProps.m_OffsetDef = m_OffsetDef;
        NewProps.m_IsPlugAndPlay = m_IsPlugAndPlay;

        return NewProps;
    }

    /// <summary>
    /// Read data from a Stream
    /// </summary>
    /// <param name="mng">Manager of the operation</param>
    /// <param name="br">the binary stream to read from</param>
    public void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
    {
        throw new Exception ("The method or operation is not implemented.");
    }

    /// <summary>
    /// Write data to a Stream
    /// </summary>
    /// <param name="mng">Manager of the operation</param>
    /// <param name="bw">the binary stream to write to</param>
    public void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
    {
        throw new Exception ("The method or operation is not implemented.");
    }
    #endregion
}
}
