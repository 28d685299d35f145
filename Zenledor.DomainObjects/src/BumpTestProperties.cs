/*
 * Extends the run-up/coast-down settings with a start threshold. Every operation calls the base
 * version first and then handles the one extra field. As a result, ToString nests the base
 * element, Clone chains through APF_RunUpCoastDown_Clone, and the stream holds the base layout
 * followed by one single.
 */
namespace Zenledor.DomainObjects {

    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using Zenledor.ASTDCommonInterfaces;

    [
        ClassInterface(ClassInterfaceType.AutoDual),
        Guid("1EBE13E2-1E90-43e5-8BF5-64907721D58A"),
        ComVisible(true),
        Serializable
    ]
    public class BumpTestProperties: APF_RunUpCoastDown_Data_Properties {


        #region Variables

        private float m_StartThreshold;

        #endregion // Variables

        #region Constructors

        /// <summary>
        /// The base constructor has already set SignalType to the run-up/coast-down value, and this
        /// line replaces it with the bump-test value.
        /// </summary>
        public BumpTestProperties() {
            SignalType = SignalTypes.SignalTypeBumpTest;
            m_StartThreshold = 0.0f;
        }
        #endregion

        #region Properties
        public float StartThreshold {
            get { return m_StartThreshold; }
            set {
                CheckReadOnly();
                // Zero is allowed and negative values throw before storing, as with the base
                // class's frequencies.
                if (value < 0) {
                    throw new System.ArgumentOutOfRangeException("BumpTestProperties: Порог запуска не может быть меньше 0.");
                }
                m_StartThreshold = value;
                SetChanged();
            }
        }
        #endregion


        public override string ToString() {
            string StringToReturn = "<class name = \"" + GetType().FullName + "\">\n";
            // The base ToString returns a complete element, so the result is the base element
            // nested inside this one.
            StringToReturn += base.ToString();
            StringToReturn += Description.PropertyToXml("StartThreshold", m_StartThreshold.ToString());
            StringToReturn += "</class>";
            return StringToReturn;
        }

        #region ICloneable Members

        /// <summary>
        /// Reuses the base helper for all inherited fields and then copies the threshold. A further
        /// subclass can chain the same way.
        /// </summary>
        protected void BumpTestClone(BumpTestProperties target) {
            APF_RunUpCoastDown_Clone(target);
            target.m_StartThreshold = m_StartThreshold;
        }

        override public object Clone() {
            BumpTestProperties target = new BumpTestProperties();
            BumpTestClone(target);
            return target;
        }
        #endregion

        /// <summary>
        /// Копирует свойства одного домена в другой.
        /// </summary>
        /// <param name="srcObject">Домен из которого копируются свойства.</param>
        public override void CopyDomainProperties(object srcObject) {
            base.CopyDomainProperties(srcObject);
            // With the as-cast, a non-BumpTestProperties source leaves d null, and the next line
            // throws NullReferenceException after the base copy.
            BumpTestProperties d = srcObject as BumpTestProperties;
            this.m_StartThreshold = d.m_StartThreshold;
        }

        #region IStreamObject Members

        public override void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br) {
            base.ReadFromStream(mng, br);
            // The threshold comes last because WriteToStream appends it after the base layout.
            m_StartThreshold = br.ReadSingle();
        }

        public override void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw) {
            base.WriteToStream(mng, bw);
            bw.Write(m_StartThreshold);
        }
        #endregion
    }
}
