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
// CTransducer
// ------------------------------------------------------------------
/// <summary>
/// Defines the Transducer domain object
/// Inherits from Description
/// </summary>
[Serializable]
public class Transducer : Description, ICloneable, IASTDStreamSerializer
{
    // ----------------------------------------
    // VARIABLES
    // ----------------------------------------
    private float m_Sensitivity     = 0;
    /// <summary>
    /// The serial number starts empty and the model null. A null model is handled by ToString,
    /// Clone and the change tracking below.
    /// </summary>
    private float m_Offset          = 0;
    private string m_SerialNumber    = "";
    private TransducerModel m_Model = null;

    // ----------------------------------------
    // FUNCTIONS
    // ----------------------------------------
    #region Properties
    public override void ResetChangeFlag()
    {
        // The model's flag is cleared too; otherwise IsChanged would keep reporting true after a
        // reset.
        base.ResetChangeFlag();
        if( m_Model != null ) m_Model.ResetChangeFlag();
    }
    public override bool IsChanged
    {
        get
        {
            // A change inside the model counts as a change of the transducer, even when no
            // transducer field was set.
            if( base.IsChanged) return true;
            else if (m_Model != null ) return m_Model.IsChanged;
                else return false;
        }
    }
    /// <summary>
    /// Sensitivity
    /// </summary>
    public float Sensitivity
    {
        get {return m_Sensitivity;}
        set 
        {
            CheckReadOnly();
            m_Sensitivity = value;
            SetChanged();
        }
    }

    /// <summary>
    /// Offset
    /// </summary>
    public float Offset
    {
        get {return m_Offset;}
        set 
        {
            CheckReadOnly();
            m_Offset = value;
            SetChanged();
        }
    }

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
    /// Transducer Model
    /// </summary>
    public TransducerModel Model
    {
        get {return m_Model;}
        set 
        {
            CheckReadOnly();
            // The model is stored by reference. If several transducers hold the same model, an
            // edit to it shows in the IsChanged of each one.
            m_Model = value;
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
        strXml += PropertyToXml("Sensitivity", m_Sensitivity.ToString());
        strXml += PropertyToXml("Offset", m_Offset.ToString());
        strXml += PropertyToXml("SerialNumber", m_SerialNumber);

        if (m_Model != null)
        {
            // The model's own class element is nested inside this one. With no model, nothing is
            // written for it.
            strXml += m_Model.ToString();
        }

        strXml += "</class>";

        return strXml;
    }

    /// <summary>
    /// Clone of the object.
    /// </summary>
    /// <returns>A new domain object</returns>
    public object Clone()
    {
        Transducer NewProps = new Transducer();

        DescriptionClone(NewProps);

        NewProps.m_Sensitivity = m_Sensitivity;
        NewProps.m_Offset = m_Offset;
        NewProps.m_SerialNumber = m_SerialNumber;

        if (m_Model != null)
        {
            // The model is cloned rather than shared, so the copy and the source can be edited
            // independently.
            NewProps.m_Model = (TransducerModel)m_Model.Clone();

        }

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
