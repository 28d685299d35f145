/*
 * Holds one name and value string pair; XML serialization writes the name as an ID attribute.
 */
using System;
using CPE_Lib;
using System.Xml;
using System.Xml.Serialization;


namespace CPE_CommonBlocks.ConfigMethodicCommon
{
    public class ID_Value_Pair : Object
    {
        

        [XmlAttribute("ID")]
        public string Name;

        public string Value;
    }
}
