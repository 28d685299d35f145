namespace Zenledor.DomainObjects
{
// ------------------------------------------------------------------
// DEFINES
// ------------------------------------------------------------------
using System;
using Zenledor.ASTDCommonInterfaces;
using System.IO;

// ------------------------------------------------------------------
// CDatabase
// ------------------------------------------------------------------
/// <summary> 
/// Defines the database domain object
/// </summary>
[Serializable]
public class Database : Description, ICloneable, IASTDStreamSerializer
{
    /// <summary>
    /// Stored as an int that defaults to 1, and converted to CalcNotations only when read through
    /// CalcNotation.
    /// </summary>
    int m_CalcNotation = 1;

    // ----------------------------------------
    // VARIABLES
    // ----------------------------------------
    private int             m_Version;
    /// <summary>
    /// Strings start null, ints at 0 and DateTimes at DateTime.MinValue until set.
    /// </summary>
    private string          m_File;
    private int             m_MaxSizeKb;
    private int             m_SizeKb;
    private DateTime        m_DateTimeBegin;
    private DateTime        m_DateTimeEnd;
    private string          m_DBServerName;

    // ----------------------------------------
    // FUNCTIONS
    // ----------------------------------------
    #region Properties
    /// <summary>
    /// Database version
    /// </summary>
    public int Version
    {
        get {return m_Version;}
        set 
        {
            CheckReadOnly();
            m_Version = value;
            SetChanged();
        }
    }

    /// <summary>
    /// Database file name
    /// </summary>
    public string File
    {
        get {return m_File;}
        set 
        {
            CheckReadOnly();
            m_File = value;
            SetChanged();
        }
    }

    /// <summary>
    /// Database maximum size in Kilo bytes
    /// </summary>
    public int MaxSizeKb
    {
        get {return m_MaxSizeKb;}
        set 
        {
            CheckReadOnly();
            m_MaxSizeKb = value;
            SetChanged();
        }
    }

    /// <summary>
    /// Database size in Kilo bytes
    /// </summary>
    public int SizeKb
    {
        get {return m_SizeKb;}
        set 
        {
            CheckReadOnly();
            m_SizeKb = value;
            SetChanged();
        }
    }

    /// <summary>
    /// Availablity begin DateTime of the rotations
    /// </summary>
    public DateTime DateTimeBegin
    {
        get {return m_DateTimeBegin;}
        set 
        {
            CheckReadOnly();
            m_DateTimeBegin = value;
            SetChanged();
        }
    }
    /// <summary>
    /// Availablity end DateTime of the rotations
    /// </summary>
    public DateTime DateTimeEnd
    {
        get {return m_DateTimeEnd;}
        set 
        {
            CheckReadOnly();
            m_DateTimeEnd = value;
            SetChanged();
        }
    }

    /// <summary>
    /// Database server name
    /// </summary>
    public string DBServer
    {
        get {return m_DBServerName;}
        set 
        {
            CheckReadOnly();
            m_DBServerName = value;
            SetChanged();
        }
    }

    /// <summary>
    /// The database calculation notation
    /// </summary>
    public Zenledor.DomainObjects.CalcNotations CalcNotation
    {
        // Each read converts through EnumerationConverter. The setter stores the enum's integer
        // value unchanged.
        get {return (Zenledor.DomainObjects.CalcNotations) EnumerationConverter.ConvertToEnumValue(typeof(Zenledor.DomainObjects.CalcNotations), m_CalcNotation);}
        set 
        {
            CheckReadOnly();
            m_CalcNotation = (int) value;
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
        strXml += PropertyToXml("Version", m_Version.ToString());
        strXml += PropertyToXml("File", m_File);
        // The XML names differ from the property names: SizeKb appears as Size and MaxSizeKb as
        // MaxSize.
        strXml += PropertyToXml("Size", m_SizeKb.ToString());
        strXml += PropertyToXml("MaxSize", m_MaxSizeKb.ToString());
        // DateTime.ToString uses the current culture, so the text format varies by machine.
        strXml += PropertyToXml("DateTimeBegin", m_DateTimeBegin.ToString());
        strXml += PropertyToXml("DateTimeEnd", m_DateTimeEnd.ToString());
        strXml += PropertyToXml("DBServer", m_DBServerName);
        strXml += "</class>";

        return strXml;
    }

    /// <summary>
    /// Clone of the object.
    /// </summary>
    /// <returns>A new domain object</returns>
    public object Clone()
    {
        Database NewDatabase = new Database();

        DescriptionClone(NewDatabase);

        // The calculation notation is copied as its raw int, so no enum conversion happens on
        // clone.
        NewDatabase.m_Version = m_Version;
        NewDatabase.m_File    = m_File;
        NewDatabase.m_SizeKb   = m_SizeKb;
        // This assignment goes through the MaxSizeKb setter on the new object, so it runs
        // CheckReadOnly and SetChanged there, unlike the field assignments around it.
        NewDatabase.MaxSizeKb   = m_MaxSizeKb;
        NewDatabase.m_DateTimeBegin    = m_DateTimeBegin;
        NewDatabase.m_DateTimeEnd      = m_DateTimeEnd;
        NewDatabase.m_DBServerName      = m_DBServerName;
        NewDatabase.m_CalcNotation      = m_CalcNotation;

        return NewDatabase;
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
