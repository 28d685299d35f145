/*
 * Adds a formula string to ParameterProperties. The setter follows the CheckReadOnly, assign,
 * SetChanged pattern. The string is cloned along with the base parameter state and travels through
 * the stream as a length-prefixed string after the base layout.
 */
using System;
using System.Runtime.InteropServices;
using Zenledor.ASTDCommonInterfaces;
using System.IO;

namespace Zenledor.DomainObjects {
    [Guid("BA0CB31C-06D1-44b3-8A59-22DA44713061")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Serializable]
    public class MonitoringFormulaProperties : ParameterProperties
    {
        /// <summary>
        /// Starts as an empty string. The setter accepts null, and BinaryWriter.Write(string)
        /// throws ArgumentNullException when it is given null.
        /// </summary>
        private string m_Formula = "";

        public string Formula
        {
            get
            {
                return m_Formula;
            }
            set
            {
                CheckReadOnly();
                m_Formula = value;
                SetChanged();
            }
        }

        public override string ToString()
        {
            string StringToReturn;

            StringToReturn = "<class name = \"" + GetType().FullName + "\">\n";
            StringToReturn += base.ToString();

            // The formula is passed to PropertyToXml as it stands, with no escaping done in this
            // method.
            StringToReturn += Description.PropertyToXml("Formula", m_Formula);

            StringToReturn += "</class>";

            return StringToReturn;
        }

        public override object Clone()
        {
            MonitoringFormulaProperties target = new MonitoringFormulaProperties();

            // ParameterClone copies the base parameter state before the formula is copied.
            ParameterClone(target);

            target.m_Formula = m_Formula;	

            return target;
        }
 
        public override void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br)
        {
            base.ReadFromStream(mng, br);
            // ReadString expects the length prefix that BinaryWriter.Write(string) produces in
            // WriteToStream.
            m_Formula = br.ReadString();
        }

        public override void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw)
        {
            base.WriteToStream(mng, bw);
            bw.Write(m_Formula);
        }
    }
}
