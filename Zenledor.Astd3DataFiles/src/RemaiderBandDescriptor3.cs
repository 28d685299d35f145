/*
 * Describes the remainder band, whose type is set to remainder in its properties and also returned
 * directly by BandType. CreateBandTagsList fills its excluded-band list once with placeholder
 * relative descriptors that have zero values and undefined types. SetModifyFags passes the flag,
 * whether true or false, to the base descriptor and then to every excluded band.
 */
using Zenledor.DomainObjects;

namespace Zenledor.Astd3DataFiles
{
    internal sealed class RemaiderBandDescriptor3 : BandDescriptor3, IRemaiderBandDescriptor3
    {
        #region Private members
        private IRelBandDescriptor3[] m_ExcludedBands = new IRelBandDescriptor3[0];

        #endregion
        internal RemaiderBandDescriptor3(int valuesCount, TrendTypes trendType, DataTypes TrendDataType)
            : base(valuesCount, trendType, TrendDataType)
        {
            this.BProperties.BandType = BandTypes.BandTypeRemainder;
        }

        #region IRemaiderBandDescriptor3 Members
        public IRelBandDescriptor3[] ExcludedBands
        {
            get { return m_ExcludedBands; }
        }

        public void CreateBandTagsList(int size)
        {
            // The guard tests the length, not null. A call with size 0 therefore keeps the empty
            // array, and a later call can still allocate.
            if (m_ExcludedBands.Length != 0)
            {
                throw new System.NotSupportedException("Relative bands already created");
            }

            if (size == 0)
            {
                return;
            }

            m_ExcludedBands = new IRelBandDescriptor3[size];

            for (int i = 0; i < m_ExcludedBands.Length; i++)
            {
                m_ExcludedBands[i] = new RelBandDescriptor3(0, TrendTypes.TrendTypeUndefined, DataTypes.DataTypeUndefined, BandTypes.BandTypeRelative);
            }
        }
        #endregion

        #region BandDescriptor3 Members

        public override BandTypes BandType
        {
            get { return BandTypes.BandTypeRemainder; }
        }

        #endregion

        #region BandDescriptor3 Members

        internal override void SetModifyFags(bool canModify)
        {
            base.SetModifyFags(canModify);

            for (int i = 0; i < m_ExcludedBands.Length; i++)
            {
                // ExcludedBands exposes the interface type, so each entry is cast back to the
                // concrete class to reach its internal SetModifyFags. Any other implementation
                // stops the loop with an ArgumentException.
                RelBandDescriptor3 relDesc = m_ExcludedBands[i] as RelBandDescriptor3;
                if (relDesc == null)
                {
                    throw new System.ArgumentException("Object is not relative band");
                }

                relDesc.SetModifyFags(canModify);
            }


        }

        #endregion
    }
}
