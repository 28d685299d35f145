/*
 * Holds run-up/coast-down signal settings on top of SignalProperties: low and high frequency,
 * number of averages and averaging type. The constructor tags the instance with its SignalType.
 * The numeric setters reject negative values after CheckReadOnly and before storing.
 * APF_RunUpCoastDown_Clone is protected so that BumpTestProperties can reuse it for its own Clone.
 * The stream layout writes the averaging type before the averaging number, which is the reverse of
 * the field order. ReadFromStream mirrors that order.
 */
namespace Zenledor.DomainObjects {

    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using Zenledor.ASTDCommonInterfaces;

    [
        ClassInterface(ClassInterfaceType.AutoDual),
        Guid("86A7E226-4CBC-4ca0-811D-87320D4F52B6"),
        ComVisible(true),
        Serializable
    ]
    public class APF_RunUpCoastDown_Data_Properties: SignalProperties {


        #region Variables

        private float m_LowFrequency;
        private float m_HighFrequency;
        /// <summary>
        /// The number of averages is never negative when set through AverageNumber. A stream read
        /// or a copy assigns it directly without that check.
        /// </summary>
        private int m_AverageNumber;
        private AverageTypes m_AverageType;

        #endregion


        #region Constructors
        public APF_RunUpCoastDown_Data_Properties() {
            // A derived constructor such as BumpTestProperties runs after this body and overwrites
            // SignalType with its own value.
            SignalType = SignalTypes.SignalTypeAPF_RunUpCoastDown_Data;

            m_LowFrequency = 0.0f;
            m_HighFrequency = 0.0f;
            m_AverageNumber = 0;
            m_AverageType = AverageTypes.AverageTypeLin;
        }
        #endregion


        #region Properties
        public float LowFrequency {
            get { return m_LowFrequency; }
            set {
                CheckReadOnly();
                // Zero is accepted and only negative values throw. For example, -0.5f raises
                // ArgumentOutOfRangeException and leaves the field unchanged. NaN compares false
                // with 0, so it is stored.
                if (value < 0) {
                    throw new System.ArgumentOutOfRangeException("APF_RunUpCoastDown_Data_Properties: Нижняя частота не может быть меньше 0.");
                }
                m_LowFrequency = value;
                SetChanged();
            }
        }

        public float HighFrequency {
            get { return m_HighFrequency; }
            set {
                CheckReadOnly();
                if (value < 0) {
                    throw new System.ArgumentOutOfRangeException("APF_RunUpCoastDown_Data_Properties: Верхняя частота не может быть меньше 0.");
                }
                m_HighFrequency = value;
                SetChanged();
            }
        }
        public int AverageNumber {
            get { return m_AverageNumber; }
            set {
                CheckReadOnly();
                // Same rule as the frequencies: 0 is accepted and -1 throws before anything is
                // stored.
                if (value < 0) {
                    throw new System.ArgumentOutOfRangeException("APF_RunUpCoastDown_Data_Properties: Число усреднений не может быть меньше 0.");
                }
                m_AverageNumber = value;
                SetChanged();
            }
        }
        public AverageTypes AverageType {
            get { return m_AverageType; }
            // Any AverageTypes value is accepted, including an integer cast that has no named
            // constant.
            set {
                CheckReadOnly();
                m_AverageType = value;
                SetChanged();
            }
        }
        #endregion // Properties

        public override string ToString() {
            string StringToReturn = "<class name = \"" + GetType().FullName + "\">\n";
            StringToReturn += base.ToString();
            StringToReturn += Description.PropertyToXml("LowFrequency", m_LowFrequency.ToString());
            StringToReturn += Description.PropertyToXml("HighFrequency", m_HighFrequency.ToString());
            // Enum.GetName returns the constant's name, or null when the stored integer has no
            // named constant in AverageTypes.
            StringToReturn += Description.PropertyToXml("AverageType", Enum.GetName(typeof(AverageTypes), m_AverageType));
            StringToReturn += "</class>";
            return StringToReturn;
        }

        #region ICloneable Members

        /// <summary>
        /// Copies the base state through SignalClone and then the four own fields into an existing
        /// target. Derived classes call this on their own instance so that they can append their
        /// fields.
        /// </summary>
        protected void APF_RunUpCoastDown_Clone(APF_RunUpCoastDown_Data_Properties target) {
            SignalClone(target);
            target.m_HighFrequency = m_HighFrequency;
            target.m_LowFrequency = m_LowFrequency;
            target.m_AverageNumber = m_AverageNumber;
            target.m_AverageType = m_AverageType;
        }

        /// <summary>
        /// Creating a fresh instance first runs the constructor, so SignalType is set before
        /// SignalClone copies the base state over it.
        /// </summary>
        override public object Clone() {
            APF_RunUpCoastDown_Data_Properties target = new APF_RunUpCoastDown_Data_Properties();
            APF_RunUpCoastDown_Clone(target);
            return target;
        }
        #endregion


        /// <summary>
        /// Копирует свойства одного домена в другой.
        /// </summary>
        /// <param name="srcObject">Домен из которого копируются свойства.</param>
        public override void CopyDomainProperties(object srcObject) {
            base.CopyDomainProperties(srcObject);
            // Because of the as-cast, a source of another type makes d null, and the next line
            // throws NullReferenceException after the base copy has run.
            APF_RunUpCoastDown_Data_Properties d = srcObject as APF_RunUpCoastDown_Data_Properties;
            this.m_LowFrequency = d.m_LowFrequency;
            this.m_HighFrequency = d.m_HighFrequency;
            this.m_AverageNumber = d.m_AverageNumber;
            this.m_AverageType = d.m_AverageType;
        }


        #region IStreamObject Members

        public override void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br) {
            base.ReadFromStream(mng, br);
            m_LowFrequency = br.ReadSingle();
            m_HighFrequency = br.ReadSingle();
            // The averaging type is read before the averaging number, matching WriteToStream.
            // Swapping these two lines would mix up the two Int32 values.
            m_AverageType = (AverageTypes)br.ReadInt32();
            m_AverageNumber = br.ReadInt32();
        }

        public override void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw) {
            base.WriteToStream(mng, bw);
            bw.Write(m_LowFrequency);
            bw.Write(m_HighFrequency);
            bw.Write((int)m_AverageType);
            bw.Write(m_AverageNumber);
        }
        #endregion
    }

}
