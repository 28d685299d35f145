namespace Zenledor.DomainObjects
{
// ------------------------------------------------------------------
// DEFINES
// ------------------------------------------------------------------
using System;
using Zenledor.ASTDCommonInterfaces;
using System.IO;
using System.Runtime.InteropServices;

// ------------------------------------------------------------------
// CRelBandProperties
// ------------------------------------------------------------------
/// <summary>
/// Defines the rel band properties domain object
/// Inherits from BandProperties
/// </summary>
[Serializable]
[Guid("D69560B7-D3D7-4152-BA03-0EE7BD15021F")]
[ClassInterface(ClassInterfaceType.AutoDual)]
[ComVisible(true)]
public class RelBandProperties : BandProperties
{
    // ----------------------------------------
    // VARIABLES
    // ----------------------------------------
    private float           m_Multiplier = 0f;
    /// <summary>
    /// Until set, the phase reference is Guid.Empty, and PhaseId and RotationNumber are -1.
    /// </summary>
    private Guid            m_PhaseGuid = Guid.Empty;
    private int             m_PhaseId = -1;
    private int             m_RotationNumber = -1;

    // ----------------------------------------
    // FUNCTIONS
    // ----------------------------------------
    #region Properties
    /// <summary>
    /// Multiplier
    /// </summary>
    public float Multiplier
    {
        get {return m_Multiplier;}
        set 
        {
            // CheckReadOnly runs before the assignment, so a locked object keeps its old value.
            // SetChanged runs only after a successful write.
            CheckReadOnly();
            m_Multiplier = value;
            SetChanged();
        }

    }

    /// <summary>
    /// Phase Guid
    /// </summary>
    public System.Guid PhaseGuid
    {
        get {return m_PhaseGuid;}
        set 
        {
            CheckReadOnly();
            m_PhaseGuid = value;
            SetChanged();
        }
    }
    
    /// <summary>
    /// Phase Id
    /// </summary>
    public int PhaseId
    {
        get { return m_PhaseId; }
        set
        {
            CheckReadOnly();
            m_PhaseId = value;
            SetChanged();
        }
    }	
    
    /// <summary>
    /// Rotation Number
    /// </summary>
    public int RotationNumber
    {
        get { return m_RotationNumber; }
        set
        {
            CheckReadOnly();
            m_RotationNumber = value;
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
        // Values are formatted with the current culture, so a multiplier of 1.5 may appear as
        // "1,5" on some machines.
        strXml += PropertyToXml("Multiplier", m_Multiplier.ToString());
        strXml += PropertyToXml("PhaseGuid", m_PhaseGuid.ToString());
        strXml += PropertyToXml("PhaseId", m_PhaseId.ToString());
        strXml += PropertyToXml("RotationNumber", m_RotationNumber.ToString());
        strXml += "</class>";

        return strXml;
    }
    /// <summary>
    /// Copies the properties of a new domain object to the current Object
    /// </summary>
    /// <param name="srcObject">DomainObject holding the new information</param>
    public override void CopyDomainProperties(object srcObject)
    {
        // The base copies the shared band fields first. The cast throws InvalidCastException if
        // srcObject is not a RelBandProperties.
        base.CopyDomainProperties (srcObject);

        RelBandProperties srcProps = (RelBandProperties) srcObject;
        m_Multiplier = srcProps.Multiplier;
        m_PhaseGuid = srcProps.m_PhaseGuid;
        m_PhaseId = srcProps.m_PhaseId;
        m_RotationNumber = srcProps.m_RotationNumber;
    }
    /// <summary>
    /// Clone of the object.
    /// </summary>
    /// <returns>A new domain object</returns>
    public override object Clone()
    {
        // Fields are assigned directly, so these writes skip CheckReadOnly and SetChanged on the
        // new object.
        RelBandProperties NewBandProps = new RelBandProperties();

        BandPropertiesClone(NewBandProps);

        NewBandProps.m_Multiplier = m_Multiplier;
        NewBandProps.m_PhaseGuid = m_PhaseGuid;
        NewBandProps.m_PhaseId = m_PhaseId;
        NewBandProps.m_RotationNumber = m_RotationNumber;

        return NewBandProps;
    }

    /// <summary>
    /// Read data from a Stream
    /// </summary>
    /// <param name="mng">Manager of the operation</param>
    /// <param name="br">the binary stream to read from</param>
    public override void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
    {
        // Read order must mirror WriteToStream exactly: base fields, multiplier as a float, phase
        // GUID as a length-prefixed string, phase id, rotation number.
        base.ReadFromStream (mng, br);
        m_Multiplier = br.ReadSingle();
        // new Guid throws FormatException if the stored text is not a GUID.
        m_PhaseGuid = new Guid (br.ReadString() );
        m_PhaseId = br.ReadInt32();
        m_RotationNumber = br.ReadInt32();
    }

    /// <summary>
    /// Write data to a Stream
    /// </summary>
    /// <param name="mng">Manager of the operation</param>
    /// <param name="bw">the binary stream to write to</param>
    public override void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
    {
        // The order of these writes defines the binary layout. Reordering them breaks reading of
        // existing streams.
        base.WriteToStream (mng, bw);
        bw.Write (m_Multiplier);
        bw.Write (m_PhaseGuid.ToString());
        bw.Write (m_PhaseId);
        bw.Write (m_RotationNumber);
    }
    #endregion
}
}
