/*
 * Describes a relative band in which one RelBandProperties instance serves as the band, parameter
 * and relative-band properties, so all three views read and write the same object. It also owns a
 * tacho parameter tag, created up front, and an optional phase tag that can be created at most
 * once. SetModifyFags(false) locks the base descriptor first, then the shared properties and each
 * tag that exists.
 */
using Zenledor.DomainObjects;

namespace Zenledor.Astd3DataFiles
{
    internal sealed class RelBandDescriptor3 : BandDescriptor3, IRelBandDescriptor3
    {
        #region Private members
        private readonly RelBandProperties m_RBProperties = new RelBandProperties();

        private readonly Tag1 m_TachoParameterTag = new Tag1();

        private Tag1 m_PhaseTag;
        #endregion
        public RelBandDescriptor3(int valuesCount, TrendTypes trendType, DataTypes TrendDataType,
            BandTypes bandType)
            : base(valuesCount, trendType, TrendDataType)
        {
            // The band type is kept in the shared properties object, and BandType reads it back
            // from there rather than returning a fixed value.
            this.m_RBProperties.BandType = bandType;
        }

        #region BandDescriptor3 Members

        public override BandProperties BProperties
        {
            get
            {
                return m_RBProperties;
            }
        }
        #endregion

        #region IRelBandDescriptor3 Members

        public RelBandProperties RBProperties
        {
            get
            {
                return m_RBProperties;
            }
        }

        #endregion

        #region IParameterDescriptor3 Members
        public override ParameterProperties PProperties
        {
            get { return m_RBProperties; }
        }
        #endregion

        #region BandDescriptor3 Members

        public override BandTypes BandType
        {
            get
            {
                return this.m_RBProperties.BandType;
            }
        }
        #endregion

        #region IRelBandDescriptor3 Members

        public Tag1 TachoParameterTag
        {
            get
            {
                return m_TachoParameterTag;
            }
        }

        public Tag1 PhaseTag
        {
            get 
            {
                return m_PhaseTag;
            }
        }

        public void CreatePhaseTag()
        {
            if (m_PhaseTag != null)
            {
                throw new System.NotSupportedException("Phase tag already created");
            }

            // The duplicate check comes before CheckModify, and the tag is assigned only after
            // both have returned.
            CheckModify();
            m_PhaseTag = new Tag1();
        }

        #endregion

        internal override void SetModifyFags(bool canModify)
        {
            base.SetModifyFags(canModify);

            if (!canModify)
            {
                m_RBProperties.EnableReadOnly();
                m_TachoParameterTag.EnableReadOnly();

                // The phase tag may never have been created, so it is locked only when it is
                // present.
                if (m_PhaseTag != null)
                {
                    m_PhaseTag.EnableReadOnly();
                }
            }
        }
    }
}
