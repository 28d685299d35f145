/*
 * Renumbers source criteria per machine model and rewrites the tag lists inside their expressions
 * into converted tags. Callers fill the source data with AddCriterionToConvert and
 * AddCriterionToConvertLink, call ConvertCriteria, and then read the results through the two
 * getters. ConvertCriteria first copies each criterion once per distinct (machine model, old ID)
 * pair under a new ID and rebuilds the links. _ConvertCriteria then runs a regex over every copy,
 * and CriterionMatchEvaluator reads the criterion being processed from instance fields set just
 * before each Replace. One TagIntervalExpressionMaker per machine model, built in the constructor,
 * handles tag ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Zenledor.TagConversionUtilsLib;

using Zenledor.SCADA.ScadaCfgConverter.CfgStructs31;


namespace Zenledor.SCADA.ScadaCfgConverter
{
    class CriteriaConverter
    {
        private Zenledor.SCADA.ScadaCfgConverter.CfgStructs31.SDKO2_CONFIG_31 m_Cfg31;

        /// <summary>
        /// Maps machine ID to machine model ID; ConvertCriteria throws KeyNotFoundException for a
        /// linked machine that is absent here.
        /// </summary>
        private Dictionary<int, int> m_Machine2Models;

        /// <summary>
        /// Maps each machine model to its table of old tag numbers and converted tag values; its
        /// keys also decide which interval makers the constructor builds.
        /// </summary>
        private Dictionary<int, SortedDictionary<ushort, long>> m_Tags;

        private Dictionary<int, TagIntervalExpressionMaker> m_TagIntervalExpressionMakers =
            new Dictionary<int, TagIntervalExpressionMaker>();

        private CriteriaData m_CriteriaDataToConvert = new CriteriaData();

        private CriteriaData m_ConvertedCriteriaData = new CriteriaData();

        /// <summary>
        /// Maps the packed key (model ID &lt;&lt; 32) + old criterion ID to the new criterion ID,
        /// so each pair gets exactly one new ID.
        /// </summary>
        private Dictionary<long, int> m_CriterionMap = new Dictionary<long, int>();


        public CriteriaConverter(SDKO2_CONFIG_31 cfg31, Dictionary<int, int> machine2Models, Dictionary<int, SortedDictionary<ushort, long>> tags)
        {
            m_Cfg31 = cfg31;
            m_Machine2Models = machine2Models;
            m_Tags = tags;

            foreach (KeyValuePair<int, SortedDictionary<ushort, long>> kvp in m_Tags)
            {
                m_TagIntervalExpressionMakers[kvp.Key] =
                    new TagIntervalExpressionMaker(kvp.Key, cfg31, kvp.Value);
            }
        }


        /// <summary>
        /// Holds the packed key of the criterion being converted, set by _ConvertCriteria before
        /// each regex Replace. Together with the next three fields it passes per-criterion state to
        /// CriterionMatchEvaluator, whose signature takes only the Match.
        /// </summary>
        private long m_ConvertCriterionMapKey;


        private int m_ConvertNewCriterionID;


        /// <summary>
        /// Starts true for each criterion; any failed tag or range sets it false, and
        /// _ConvertCriteria then discards the partial result.
        /// </summary>
        private bool m_ConvertExpressionResult;


        private List<string> m_ConvertExpressionWarnings = new List<string>();


        /// <summary>
        /// Converts one bracketed tag list such as "[ 2501 , 2503-2505 ]". Whitespace and brackets
        /// are stripped to give "2501,2503-2505". Each single tag is then looked up in the model's
        /// tag map, and each range goes to the model's interval maker. Converted parts are rejoined
        /// as "[a, b]"; if none convert, the match becomes an empty string.
        /// </summary>
        private string CriterionMatchEvaluator(Match match)
        {
            string res = "";
            List<string> convertedTags = new List<string>();

            // Unpacks the map key: for model 3 and criterion 7 the key is 12884901895 (3 << 32
            // plus 7), so the shift gives 3 and the mask gives 7.
            int machineModelID = Convert.ToInt32(m_ConvertCriterionMapKey >> 32);
            int oldCriterionID = Convert.ToInt32(m_ConvertCriterionMapKey & 0xffffffff);

            Regex tagRegEx = new Regex(@"\d{3,5}(-\d{3,5})?");
            string s0 = match.Value.Replace(" ", "").Replace("\t", "").Replace("\r", "").Replace("\n", "");
            string s1 = s0.Replace("[", "").Replace("]", "");

            MatchCollection mc = tagRegEx.Matches(s1);
            foreach (Match m in mc)
            {
                bool errorMsgFlag = false;
                string errorMsg = "";

                // A part such as "2503-2505" is a range, while "2501" is a single tag.
                int tagIndex = m.Value.IndexOf('-');
                if (tagIndex >= 0)
                {
                    // Five-digit values above 65535 do not parse and leave the interval empty.
                    UInt16 tag_1, tag_2;
                    string tagInterval = "";
                    if (UInt16.TryParse(m.Value.Substring(0, tagIndex), out tag_1) &&
                        UInt16.TryParse(m.Value.Substring(tagIndex + 1, m.Value.Length - tagIndex - 1), out tag_2))
                    {
                        tagInterval = m_TagIntervalExpressionMakers[machineModelID].MakeExpression(tag_1, tag_2).Trim();
                    }
                    // An empty string covers unparsable bounds, a start above the end, and ranges
                    // in which nothing maps to an output tag.
                    if (tagInterval.Length != 0)
                    {
                        convertedTags.Add(tagInterval);
                    }
                    else
                    {
                        errorMsg = String.Format(ResourceLoaderStr.GetString("Common_InvalidTagInterval"), m.Value);
                        errorMsgFlag = true;
                    }
                }
                else
                {
                    UInt16 tag;

                    long srcTag = 0;
                    // A tag that parses but is missing from the model's map is reported the same
                    // way as one that does not parse.
                    if (UInt16.TryParse(m.Value, out tag) && m_Tags[machineModelID].TryGetValue(tag, out srcTag))
                    {
                        convertedTags.Add(TagConverter.IntTag2StrTag(srcTag));
                    }
                    else
                    {
                        errorMsg = String.Format(ResourceLoaderStr.GetString("Common_InvalidTag"), m.Value);
                        errorMsgFlag = true;
                    }
                }

                // Each bad part adds its own warning, and the loop continues, so one criterion can
                // report several bad tags.
                if (errorMsgFlag)
                {
                    // Crit.Expr. convertation failed
                    string newCriterionName = m_ConvertedCriteriaData.Criteria[m_ConvertNewCriterionID].Name;
                    string formattedWarning = String.Format(ResourceLoaderStr.GetString("Insp_CriterionExpressionConversionError"),
                        oldCriterionID, newCriterionName, m_ConvertNewCriterionID, machineModelID, errorMsg);

                    m_ConvertExpressionWarnings.Add(formattedWarning);

                    m_ConvertExpressionResult = false;
                }
            }

            if (convertedTags.Count != 0)
            {
                res = String.Format("[{0}]", String.Join(", ", convertedTags));
            }

            return res;
        }


        /// <summary>
        /// Runs after ConvertCriteria has filled m_CriterionMap and the copied criteria, and
        /// rewrites each copied expression under its new ID. Writing to
        /// m_ConvertedCriteriaData.Criteria while enumerating m_CriterionMap.Keys is allowed
        /// because they are different collections.
        /// </summary>
        public void _ConvertCriteria(List<string> warnings)
        {
            // Matches a bracketed, comma-separated list of 3-to-5-digit tags or tag ranges with
            // optional whitespace, such as "[2501, 2503 - 2505]"; \x5B and \x5D are the square
            // brackets.
            Regex criterionRegex = new Regex(@"\x5B\s*\d{3,5}(\s*-\s*\d{3,5})?(\s*,\s*\d{3,5}(\s*-\s*\d{3,5})?)*\s*\x5D");
            foreach (long keyOfmachineModelIDoldCriterionID in m_CriterionMap.Keys)
            {
                // get source criterion for convertation
                int newCriterionID = m_CriterionMap[keyOfmachineModelIDoldCriterionID];
                string oldExp = m_ConvertedCriteriaData.Criteria[newCriterionID].Expression;

                // These fields must be set before Replace, which calls CriterionMatchEvaluator
                // once per match.
                m_ConvertCriterionMapKey = keyOfmachineModelIDoldCriterionID;
                m_ConvertNewCriterionID = newCriterionID;
                m_ConvertExpressionResult = true;
                m_ConvertExpressionWarnings.Clear();

                // convert criterion
                string newExp = criterionRegex.Replace(oldExp, CriterionMatchEvaluator);

                warnings.AddRange(m_ConvertExpressionWarnings);
                // On any failure the whole expression is replaced by the failure text, which is
                // built around the original expression rather than the partly converted one.
                if (!m_ConvertExpressionResult)
                {
                    newExp = String.Format(ResourceLoaderStr.GetString("Insp_FailedExpression"), oldExp);
                }

                // Criterion is a struct, so the updated copy has to be stored back into the
                // dictionary.
                Criterion newCriterion;
                newCriterion.Name = m_ConvertedCriteriaData.Criteria[newCriterionID].Name;
                newCriterion.Expression = newExp;
                m_ConvertedCriteriaData.Criteria[newCriterionID] = newCriterion;
            }
        }


        public void AddCriterionToConvert(int criterionID, string criterionName, string expression)
        {
            Criterion srcCriterion;
            srcCriterion.Name = criterionName;
            srcCriterion.Expression = expression;

            // Adding the same ID again overwrites the earlier entry.
            m_CriteriaDataToConvert.Criteria[criterionID] = srcCriterion;
        }


        public void AddCriterionToConvertLink(int machineID, CriteriaLinks criteriaLinks)
        {
            // The links object is stored as given, not copied; a later call for the same machine
            // replaces it.
            m_CriteriaDataToConvert.Machines2Criteria[machineID] = criteriaLinks;
        }



        public SortedDictionary<int, Criterion> GetConvertedCriteria()
        {
            // Both getters return the live dictionaries, which the next ConvertCriteria call
            // clears and refills.
            return m_ConvertedCriteriaData.Criteria;
        }



        public SortedDictionary<int, CriteriaLinks> GetConvertedCriteriaLinks()
        {
            return m_ConvertedCriteriaData.Machines2Criteria;
        }


        /// <summary>
        /// Converts in two passes. For example, machine 1 (model 5) linking criteria 10 and 20 gets
        /// new IDs 1 and 2, and machine 2 (model 5) linking 10 reuses 1. Machine 3 (model 6)
        /// linking 10 gets 3, because its tags must be converted with model 6's map. New IDs follow
        /// ascending machine ID, then ascending old criterion ID.
        /// </summary>
        public void ConvertCriteria(List<string> warnings)
        {
            // fill the unmarked criteria array
            List<int> unmarkedCriteria = new List<int>();
            foreach (int criterionID in m_CriteriaDataToConvert.Criteria.Keys)
            {
                unmarkedCriteria.Add(criterionID);
            }

            // 1) convert criterion
            int newCriterionID = 1;
            // Clearing here keeps results from an earlier run out of the new numbering.
            m_CriterionMap.Clear();
            m_ConvertedCriteriaData.Criteria.Clear();
            m_ConvertedCriteriaData.Machines2Criteria.Clear();
            foreach (KeyValuePair<int, CriteriaLinks> kvp in m_CriteriaDataToConvert.Machines2Criteria)
            {
                int machineID = kvp.Key;
                int machineModelID = m_Machine2Models[machineID];

                CriteriaLinks linksToConvert = kvp.Value;
                CriteriaLinks convertedLinks = new CriteriaLinks();
                m_ConvertedCriteriaData.Machines2Criteria[machineID] = convertedLinks;

                foreach (KeyValuePair<int, string> kvp2 in linksToConvert)
                {
                    int oldCriterionID = kvp2.Key;
                    string criterionGroup = kvp2.Value;

                    int linkedCriterionID = 0;
                    long mapKey = ((long)machineModelID << 32) + oldCriterionID;
                    if (!m_CriterionMap.TryGetValue(mapKey, out linkedCriterionID))
                    {
                        linkedCriterionID = newCriterionID++;
                        m_CriterionMap[mapKey] = linkedCriterionID;

                        // copy source criterion
                        Criterion srcCriterion = m_CriteriaDataToConvert.Criteria[oldCriterionID];
                        Criterion convertedCriterion;
                        convertedCriterion.Name = srcCriterion.Name;
                        convertedCriterion.Expression = srcCriterion.Expression;

                        m_ConvertedCriteriaData.Criteria[linkedCriterionID] = convertedCriterion;
                    }

                    convertedLinks[linkedCriterionID] = criterionGroup;

                    // remove the criterion ID from the unmarked criteria array
                    int removedPos = unmarkedCriteria.IndexOf(oldCriterionID);
                    if (removedPos != -1)
                    {
                        unmarkedCriteria.RemoveAt(removedPos);
                    }
                }
            }

            // put all the unused conditions to the warnings list
            foreach (int unmarkedCriterion in unmarkedCriteria)
            {
                // Criteria that no machine links to are only warned about; they get no new ID and
                // are left out of the output.
                warnings.Add(String.Format(ResourceLoaderStr.GetString("Insp_CriterionNotUsed"),
                    unmarkedCriterion, m_CriteriaDataToConvert.Criteria[unmarkedCriterion].Name));
            }

            // 2) convert criteria expressions
            _ConvertCriteria(warnings);
        }
    }
}
