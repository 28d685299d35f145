namespace Zenledor.DomainObjects
{
// ------------------------------------------------------------------
// DEFINES
// ------------------------------------------------------------------
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Zenledor.ASTDCommonInterfaces;
using System.IO;

// ------------------------------------------------------------------
// CRemBandProperties
// ------------------------------------------------------------------
/// <summary>
/// Defines the rem band  domain object
/// Inherits from BandProperties
/// </summary>
[Serializable]
[Guid("CDFA4FF9-3455-42b2-9568-241D0948952E")]
[ClassInterface(ClassInterfaceType.AutoDual)]
[ComVisible(true)]
public class RemBandProperties : BandProperties
{
    // ----------------------------------------
    // VARIABLES
    // ----------------------------------------
    private readonly List<RelBandProperties>   m_RelBands = new List<RelBandProperties>();

    // ----------------------------------------
    // FUNCTIONS
    // ----------------------------------------
    #region Functions

    /// <summary>
    /// Adds a RelBand to a rem band
    /// </summary>
    /// <param name="relBand">Relband object to be added</param>
    public void AddRelBand(RelBandProperties relBand)
    {
        // The band is stored by reference, so later edits to the caller's object change this rem
        // band's content.
        CheckReadOnly();
        m_RelBands.Add(relBand);
        SetChanged();
    }

    /// <summary>
    /// Deletes a RelBand from a rem band
    /// </summary>
    /// <param name="index">Index in the array to be deleted</param>
    public void DeleteRelBand(int index)
    {
        // RemoveAt throws ArgumentOutOfRangeException for a bad index before SetChanged runs, so
        // the change flag stays as it was.
        CheckReadOnly();
        m_RelBands.RemoveAt(index);
        SetChanged();
    }
    /// <summary>
    /// Gets the number of relbands in the RemBand 
    /// </summary>
    /// <returns>The number of relbands</returns>
    public int RelBandCount
    {
        get
        {
            return m_RelBands.Count;
        }

    }
    /// <summary>
    /// Gets a relband object
    /// </summary>
    /// <param name="index">Index out of the relbands array</param>
    /// <returns>Relband object</returns>
    public RelBandProperties GetRelBand(int index)
    {
        // Returns the stored instance, not a copy. No read-only check is made here.
        return (RelBandProperties) m_RelBands[index];
    }
    /// <summary>
    /// To string
    /// Creates the object description as an xml
    /// </summary>
    /// <returns>Description as an xml</returns>
    public override string ToString()
    {
        string strXml =  "<class name = \"" + GetType().FullName + "\">\n";
        strXml += base.ToString();

        // RelBands
        strXml += "<relBands>";
        // Each rel band adds its own nested class element inside relBands. An empty list gives an
        // empty relBands element.
        foreach (RelBandProperties rb in m_RelBands)
        {
            strXml += rb.ToString();
        }
        strXml += "</relBands>";


        strXml += "</class>";

        return strXml;
    }

    /// <summary>
    /// Clone of the object.
    /// </summary>
    /// <returns>A new domain object</returns>
    public override object Clone()
    {
        RemBandProperties NewBandProps = new RemBandProperties();

        BandPropertiesClone(NewBandProps);

        // RelBands
        foreach (RelBandProperties rb in m_RelBands)
        {
            // Each rel band is cloned, so the copy shares no band objects with the source.
            NewBandProps.m_RelBands.Add((RelBandProperties) rb.Clone());
        }

        return NewBandProps;
    }

    /// <summary>
    /// Read data from a Stream
    /// </summary>
    /// <param name="mng">Manager of the operation</param>
    /// <param name="br">the binary stream to read from</param>
    public override void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
    {
        base.ReadFromStream (mng, br);

        // Clearing first makes a read replace the existing bands instead of appending to them.
        m_RelBands.Clear();
        // The count comes before the band records. A count of zero or less reads no bands.
        int relBandCount = br.ReadInt32();
        for(int i = 0; i < relBandCount; i++)
        {
            RelBandProperties newRelBand = new RelBandProperties();
            newRelBand.ReadFromStream (mng, br);
            m_RelBands.Add (newRelBand);
        }
    }

    /// <summary>
    /// Write data to a Stream
    /// </summary>
    /// <param name="mng">Manager of the operation</param>
    /// <param name="bw">the binary stream to write to</param>
    public override void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
    {
        base.WriteToStream (mng, bw);

        // The count is written first so ReadFromStream knows how many band records follow.
        bw.Write (m_RelBands.Count);
        for(int i=0; i < m_RelBands.Count; i++)
        {
            m_RelBands[i].WriteToStream (mng, bw);
        }
    }
    #endregion
}
}
