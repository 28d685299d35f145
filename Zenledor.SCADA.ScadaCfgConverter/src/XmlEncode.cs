/*
 * Escapes the five XML special characters. Ampersands are replaced first; otherwise "<" would
 * become "&lt;" and then "&amp;lt;".
 */
using System;


namespace Zenledor.SCADA.ScadaCfgConverter
{
    static class XmlEncode
    {
        public static string Encode(string xml)
        {
            string res = xml;
            res = res.Replace("&", "&amp;");
            res = res.Replace("<", "&lt;");
            res = res.Replace(">", "&gt;");
            res = res.Replace("\"", "&quot;");
            res = res.Replace("'", "&apos;");
            return res;
        }
    }
}
