namespace Zenledor.DomainObjects
{
// ------------------------------------------------------------------
// DEFINES
// ------------------------------------------------------------------
using System;
using System.Runtime.InteropServices;
using Zenledor.ASTDCommonInterfaces;
using System.IO;

// ------------------------------------------------------------------
// CRoute
// ------------------------------------------------------------------
/// <summary>
/// Defines the route domain object
/// Inherits from Description
/// </summary>
[Serializable]
[Guid("EBEDACF7-B420-4B7C-A005-6DAE2831F976")]
[ClassInterface(ClassInterfaceType.AutoDual)]
[ComVisible(true)]
public class Route : Description, ICloneable, IASTDStreamSerializer
{
    // ----------------------------------------
    // VARIABLES
    // ----------------------------------------
    private bool m_bIsRotationsInput   = false;
    /// <summary>
    /// All three flags start false. DeviceTypeID has no initialiser, so it holds the enum value 0
    /// until set.
    /// </summary>
    private bool m_bIsRegimeInput      = false;
    private bool m_bIsAutoSendRouteFile= false;
    private DataSourceTypes m_DeviceTypeID;

    // ----------------------------------------
    // FUNCTIONS
    // ----------------------------------------
    #region Properties
    /// <summary>
    /// Sets the RotationsInput property 
    /// The RotationsInput property marks the route as a Rotations Input device and it will only be filtered according to know RPM regime. 
		/// In case of RotationsInput , the route must be ApproveToStart and move to state pending when ApproveRouteToStart is activated 
    /// </summary>
    public bool IsRotationsInput
    {
        get {return m_bIsRotationsInput;}
        set 
        {
            // The read-only check precedes the write, so a locked route keeps its value;
            // SetChanged follows a successful write.
            CheckReadOnly();
            m_bIsRotationsInput = value;
            SetChanged();
        }
    }
    /// <summary>
    /// Sets the RegimeInput property  
    /// The RegimeInput property marks the route as a Regime Input device 
		/// In case of RegimeInput , the history must be initialized (by route initialization only) and move to state pending when ApproveRouteToStart is activated 
    /// </summary>
    public bool IsRegimeInput
    {
        get {return m_bIsRegimeInput;}
        set 
        {
            CheckReadOnly();
            m_bIsRegimeInput = value;
            SetChanged();
        }
    }
    /// <summary>
    /// Auto send route file after initialization (e.g. initialized as inspector)
    /// </summary>
    public bool IsAutoSendRouteFile
    {
        get {return m_bIsAutoSendRouteFile;}
        set 
        {
            CheckReadOnly();
            m_bIsAutoSendRouteFile = value;
            SetChanged();
        }
    }
    /// <summary>
    /// Device Type
    /// </summary>
    public DataSourceTypes DeviceTypeID
    {
        get {return m_DeviceTypeID;}
        set
        {
            CheckReadOnly();
            // No validation is done, so any value cast to DataSourceTypes is stored.
            m_DeviceTypeID = value;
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
        // Booleans appear as "True" or "False". DeviceTypeID appears as its enum name, or as a
        // number when the value is not a named member.
        strXml += PropertyToXml("IsRotationsInput", m_bIsRotationsInput.ToString());
        strXml += PropertyToXml("IsRegimeInput", m_bIsRegimeInput.ToString());
        strXml += PropertyToXml("IsAutoSendRouteFile", m_bIsAutoSendRouteFile.ToString());
        strXml += PropertyToXml("DeviceTypeID", m_DeviceTypeID.ToString());
        strXml += "</class>";

        return strXml;
    }

    /// <summary>
    /// Clone of the object.
    /// </summary>
    /// <returns>A new domain object</returns>
    public object Clone()
    {
        Route NewRoute = new Route();

        // Inherited fields are copied by DescriptionClone; the route fields are then set directly,
        // without CheckReadOnly or SetChanged on the copy.
        DescriptionClone(NewRoute);

        NewRoute.m_bIsRotationsInput = m_bIsRotationsInput;
        NewRoute.m_bIsRegimeInput = m_bIsRegimeInput;
        NewRoute.m_bIsAutoSendRouteFile = m_bIsAutoSendRouteFile;
        NewRoute.m_DeviceTypeID = m_DeviceTypeID;
        return NewRoute;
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
