/*
 * Rewrites formula text by replacing each "T" followed by 3 to 5 digits with the converted tag
 * from the supplied map. Convert stores the device ID and order for warning text and resets the
 * result flag, and Regex.Replace then calls FormulaTextMatchEvaluator for each match. A single
 * unknown tag makes the whole text come back as the failure message wrapping the original.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

using Zenledor.TagConversionUtilsLib;


namespace Zenledor.SCADA.ScadaCfgConverter
{
    class FormulaTextConverter
    {
        private int m_DeviceID;

        private int m_Order;

        private SortedDictionary<UInt16, long> m_TagMap;


        public FormulaTextConverter(SortedDictionary<UInt16, long> tagMap)
        {
            m_TagMap = tagMap;
        }


        /// <summary>
        /// Set false by any unconvertible tag during the current Convert call.
        /// </summary>
        private bool m_ConvertExpressionResult;


        private List<string> m_ConvertExpressionWarnings = new List<string>();


        private string FormulaTextMatchEvaluator(Match match)
        {
            string res = "";

            // Drops the leading T, so T2501 gives 2501. Five digits above 65535 do not parse and
            // are reported as an invalid tag.
            string srcTag = match.Value.Substring(1, match.Value.Length - 1);
            UInt16 tag;
            long dstTag = 0;
            // A failed match returns an empty string, but Convert discards that partial text.
            if (UInt16.TryParse(srcTag, out tag) && m_TagMap.TryGetValue(tag, out dstTag))
            {
                res = TagConverter.IntTag2StrTag(dstTag);
            }
            else
            {
                string errorMsg = String.Format(ResourceLoaderStr.GetString("Common_InvalidTag"), srcTag);
                string formattedWarning = String.Format(ResourceLoaderStr.GetString("FCalc_TextConvertError"), m_DeviceID, m_Order, errorMsg);

                m_ConvertExpressionWarnings.Add(formattedWarning);

                m_ConvertExpressionResult = false;
            }

            return res;
        }


        /// <summary>
        /// Warnings for every bad tag in the text are appended to the caller's list, even though
        /// the result is then the failure text.
        /// </summary>
        public string Convert(int deviceID, int order, string textToConvert, List<string> warnings)
        {
            m_DeviceID = deviceID;
            m_Order = order;

            m_ConvertExpressionWarnings.Clear();
            m_ConvertExpressionResult = true;

            Regex formulaTextRegex = new Regex(@"T\d{3,5}");
            string res = formulaTextRegex.Replace(textToConvert, FormulaTextMatchEvaluator);

            warnings.AddRange(m_ConvertExpressionWarnings);
            if (!m_ConvertExpressionResult)
            {
                res = String.Format(ResourceLoaderStr.GetString("FCalc_InvalidText"), textToConvert);
            }

            return res;
        }
    }
}
