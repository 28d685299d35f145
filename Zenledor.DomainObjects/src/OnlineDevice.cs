namespace Zenledor.DomainObjects
{
// ------------------------------------------------------------------
// DEFINES
// ------------------------------------------------------------------
using System;
using Zenledor.ASTDCommonInterfaces;
using System.IO;
// ------------------------------------------------------------------
// COnlineDevice
// ------------------------------------------------------------------
/// <summary>
/// Defines the online device domain object
/// Inherits from Description
/// </summary>
[Serializable]
public class OnlineDevice : Description, ICloneable, IASTDStreamSerializer
{
    // ----------------------------------------
    // VARIABLES
    // ----------------------------------------
    private string  m_SerialNumber  = "";
    /// <summary>
    /// Port, address, baud rate and logical number start at -1 until set; the serial number starts
    /// empty.
    /// </summary>
    private int     m_Port          = -1;
    private int     m_Address       = -1;
    private int     m_BaudRate      = -1;
    private int     m_LogicalNumber = -1;

    // ----------------------------------------
    // FUNCTIONS
    // ----------------------------------------
    #region Properties
    /// <summary>
    /// Serial Number
    /// </summary>
    public string SerialNumber
    {
        get {return m_SerialNumber;}
        set 
        {
            CheckReadOnly();
            m_SerialNumber = value;
            SetChanged();
        }
    }

    /// <summary>
    /// Communication Port
    /// </summary>
    public int Port
    {
        get {return m_Port;}
        set 
        {
            // No range check is made, so any int, including a negative one, is accepted. The
            // read-only check precedes the write, and SetChanged follows it.
            CheckReadOnly();
            m_Port = value;
            SetChanged();
        }
    }

    /// <summary>
    /// Communication Address
    /// </summary>
    public int Address
    {
        get {return m_Address;}
        set 
        {
            CheckReadOnly();
            m_Address = value;
            SetChanged();
        }
    }
	
    /// <summary>
    /// Baud Rate
    /// </summary>
    public int BaudRate
    {
        get { return m_BaudRate; }
        set 
        {
            CheckReadOnly();
            m_BaudRate = value;
            SetChanged();
        }
    }	
	
    /// <summary>
    /// Logical Number
    /// </summary>
    public int LogicalNumber
    {
        get {return m_LogicalNumber;}
        set 
        {
            CheckReadOnly();
            m_LogicalNumber = value;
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
        strXml += PropertyToXml("SerialNumber", m_SerialNumber);
        // Numbers are formatted with ToString and appear after the base Description output.
        strXml += PropertyToXml("Port", m_Port.ToString());
        strXml += PropertyToXml("Address", m_Address.ToString());
        strXml += PropertyToXml("BaudRate", m_BaudRate.ToString());
        strXml += "</class>";

        return strXml;
    }

    /// <summary>
    /// Clone of the object.
    /// </summary>
    /// <returns>A new domain object</returns>
    public virtual object Clone()
    {
        // Clone is virtual so derived device types can override it. This version always creates a
        // plain OnlineDevice.
        OnlineDevice NewAmsDeviceProps = new OnlineDevice();

        DescriptionClone(NewAmsDeviceProps);

        // Fields are set directly, so the copy gets no CheckReadOnly or SetChanged from these
        // assignments.
        NewAmsDeviceProps.m_SerialNumber = m_SerialNumber;
        NewAmsDeviceProps.m_Port = m_Port;
        NewAmsDeviceProps.m_Address = m_Address;
        NewAmsDeviceProps.m_BaudRate = m_BaudRate;
        NewAmsDeviceProps.m_LogicalNumber = m_LogicalNumber;

        return NewAmsDeviceProps;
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
