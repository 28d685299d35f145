/*
 * Describes a trend with an absolute band, where one BandProperties object is returned as both
 * BProperties and PProperties. It also extends the base read-only switch to lock that object.
 */
using Zenledor.DomainObjects;

namespace Zenledor.Astd3DataFiles
{
  internal class BandDescriptor3 : TrendDescriptor3, IBandDescriptor3
  {
    private readonly BandProperties m_BProperties = new BandProperties();

    
    #region .ctor
    internal BandDescriptor3(int valuesCount, TrendTypes trendType, DataTypes trendDataType)
      : base(valuesCount, trendType, trendDataType)
    {
    }
    #endregion


    #region IBandDescriptor3 Members

    public virtual BandProperties BProperties
    {
      get { return m_BProperties; }
    }

    #endregion

    public override ParameterProperties PProperties
    {
      get { return m_BProperties; }
    }


    public override BandTypes BandType
    {
      get { return BandTypes.BandTypeAbsolute; }
    }

    internal override void SetModifyFags(bool canModify)
    {
      base.SetModifyFags(canModify);
      // The base call locks its own m_PProperties, which PProperties no longer returns here, so
      // the band properties must be locked separately.
      if (!canModify) m_BProperties.EnableReadOnly();
    }


  }
}
