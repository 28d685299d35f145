/*
 * Describes a frequency band on top of ParameterProperties: a band type plus high and low range
 * values. The band type is stored as a raw int and is converted to BandTypes only when the
 * property is read. The int form is what cloning, copying, ToString and the stream use. Setters
 * follow the CheckReadOnly, assign, SetChanged pattern with no range checks.
 */
using System;
using System.Runtime.InteropServices;
using Zenledor.ASTDCommonInterfaces;
using System.IO;

namespace Zenledor.DomainObjects {
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("590AEB67-5F5E-4E18-AE9A-DDE1F11310A5")]
    [ComVisible(true)]
    [Serializable]
    public class BandProperties : ParameterProperties
    {
        #region Variables

        /// <summary>
        /// Raw integer for the band type, starting at 1. It is written to the stream, cloned and
        /// copied as an int, never as the enum.
        /// </summary>
        private int m_BandType = 1;
        private float m_HighBandRange = 0;
        private float m_LowBandRange = 0;

        #endregion

        public BandTypes BandType {
            get {
                // Each read converts the stored int back to BandTypes through
                // EnumerationConverter.
                return (BandTypes)((BandTypes)EnumerationConverter.ConvertToEnumValue(typeof(BandTypes), m_BandType));
            }
            set {
                CheckReadOnly();
                // Stored as the enum's underlying int, so any value cast to BandTypes is kept
                // unchanged.
                m_BandType = (int)value;
                SetChanged();
            }
        }

        public float HighBandRange {
            get { return m_HighBandRange; }
            set {
                CheckReadOnly();
                m_HighBandRange = value;
                SetChanged();
            }
        }
        public float LowBandRange {
            get { return m_LowBandRange; }
            set {
                CheckReadOnly();
                m_LowBandRange = value;
                SetChanged();
            }
        }

        public override string ToString() {
            string StringToReturn = "<class name = \"" + GetType().FullName + "\">\n";
            StringToReturn += base.ToString();

            // Writes the raw integer, not the enum name that the BandType property would give.
            StringToReturn += Description.PropertyToXml("BandType", m_BandType.ToString());
            StringToReturn += Description.PropertyToXml("HighBandRange", m_HighBandRange.ToString());
            StringToReturn += Description.PropertyToXml("LowBandRange", m_LowBandRange.ToString());
            StringToReturn += "</class>";

            return StringToReturn;
        }

        #region ICloneable Members
        /// <summary>
        /// Protected so that a subclass can copy the base parameter state and these three fields
        /// into its own target.
        /// </summary>
        protected void BandPropertiesClone(BandProperties target) {
            ParameterClone(target);
            target.m_BandType = m_BandType;
            target.m_HighBandRange = m_HighBandRange;
            target.m_LowBandRange = m_LowBandRange;
        }

        override public object Clone() {
            BandProperties target = new BandProperties();
            BandPropertiesClone(target);
            return target;
        }

        public override void CopyDomainProperties(object srcObject) {
            base.CopyDomainProperties(srcObject);
            // A source of another type throws InvalidCastException after base.CopyDomainProperties
            // has already run.
            BandProperties source = (BandProperties)srcObject;
            m_BandType = source.m_BandType;
            m_HighBandRange = source.m_HighBandRange;
            m_LowBandRange = source.m_LowBandRange;
        }
        #endregion

        #region IStreamObject Members
        public override void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br) {
            base.ReadFromStream(mng, br);

            // Order is band type (Int32), then high and low range (singles), matching
            // WriteToStream.
            m_BandType = br.ReadInt32();
            m_HighBandRange = br.ReadSingle();
            m_LowBandRange = br.ReadSingle();
        }

        public override void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw) {
            base.WriteToStream(mng, bw);
            bw.Write(m_BandType);
            bw.Write(m_HighBandRange);
            bw.Write(m_LowBandRange);
        }

        #endregion
    }
}
