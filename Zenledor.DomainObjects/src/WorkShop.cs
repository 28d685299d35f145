namespace Zenledor.DomainObjects
{
// ------------------------------------------------------------------
// DEFINES
// ------------------------------------------------------------------
using System;
using Zenledor.ASTDCommonInterfaces;
using System.IO;

// ------------------------------------------------------------------
// CWorkShop
// ------------------------------------------------------------------
/// <summary> 
/// Defines the workshop domain object
/// Inherits from Description
/// </summary>
[Serializable]
public class WorkShop : Description, ICloneable, IASTDStreamSerializer
{
    // ----------------------------------------
    // VARIABLES
    // ----------------------------------------
    private int m_Code;

    // ----------------------------------------
    // FUNCTIONS
    // ----------------------------------------
    #region Properties
    /// <summary>
    /// Workshop unique value 
    /// </summary>
    public int Code
    {
        get {return m_Code;}
        set 
        {
            // Uniqueness of the code is not checked here. The read-only check comes before the
            // write, and SetChanged after it.
            CheckReadOnly();
            m_Code = value;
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
        // Code is written after the base Description output, inside this class element.
        strXml += PropertyToXml("Code", m_Code.ToString());
        strXml += "</class>";

        return strXml;
    }
    /// <summary>
    /// Clone of the object.
    /// </summary>
    /// <returns>A new domain object</returns>
        public object Clone()
        {
            WorkShop NewProps = new WorkShop();

            // Inherited fields are copied by DescriptionClone; Code is then set on the field
            // directly, so the copy gets no CheckReadOnly or SetChanged from it.
            DescriptionClone(NewProps);

            NewProps.m_Code = m_Code;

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
