/*
 * Collapses a range of old tag numbers into a compact list of converted tags for one machine
 * model. TagIntervalExpressionMaker owns one PointExpressionMaker per global point number, and
 * each of those owns one ChannelExpressionMaker per channel of the point's model. A MakeExpression
 * call clears every maker, emits non-vibration tags directly, and sorts vibration parameter tags
 * into point and channel makers. Afterwards a point whose channels are all full becomes
 * "V{point}*", a full channel becomes one wildcard tag, and anything else lists its tags one by
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Zenledor.TagConversionUtilsLib;

using Zenledor.SCADA.ScadaCfgConverter.CfgCommonStructs;


namespace Zenledor.SCADA.ScadaCfgConverter
{
    class ChannelExpressionMaker
    {
        private int m_PointNum;

        private int m_Direction;

        /// <summary>
        /// Maps parameter number to converted tag, keyed only 1 to VIBROPARAMCOUNT, so reaching
        /// that count means every parameter is present.
        /// </summary>
        private SortedDictionary<Byte, long> m_ParamTags = new SortedDictionary<Byte, long>();


        public ChannelExpressionMaker(int pointNum, int direction)
        {
            m_PointNum = pointNum;
            m_Direction = direction;
        }

        public void Clear()
        {
            m_ParamTags.Clear();
        }

        /// <summary>
        /// Numbers outside 1..VIBROPARAMCOUNT are ignored, and a repeated number overwrites the
        /// earlier tag.
        /// </summary>
        public void AddTag(Byte paramNum, long tag)
        {
            if ((paramNum >= 1) && (paramNum <= TagConsts.VIBROPARAMCOUNT))
            {
                m_ParamTags[paramNum] = tag;
            }
        }

        public bool IsEmpty()
        {
            return m_ParamTags.Count == 0;
        }

        public bool IsFull()
        {
            return (Convert.ToUInt32(m_ParamTags.Count) == TagConsts.VIBROPARAMCOUNT);
        }

        /// <summary>
        /// Returns an empty string for no tags and a single wildcard when all parameters are
        /// present. Otherwise it returns the tags in ascending parameter number, joined by ", ".
        /// </summary>
        public string MakeExpression()
        {
            string res = "";

            if (IsFull())
            {
                // Builds the tag for parameter 0 and replaces its final character with "*" to
                // cover the whole channel.
                string vp1 = TagConverter.MakeVibroParameterStrTag(Convert.ToUInt16(m_PointNum),
                    ParameterTagIDs.TableData, Convert.ToByte(m_Direction), Convert.ToByte(0));
                res = vp1.Substring(0, vp1.Length - 1) + "*";
            }
            else if (!IsEmpty())
            {
                bool firstTag = true;
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<Byte, long> kvp in m_ParamTags)
                {
                    string formattedTag = TagConverter.IntTag2StrTag(kvp.Value);

                    if (firstTag)
                    {
                        firstTag = false;
                    }
                    else
                    {
                        sb.Append(", ");
                    }
                    sb.Append(formattedTag);
                }
                res = sb.ToString();
            }

            return res;
        }
    }

    class PointExpressionMaker
    {
        private int m_PointNum;

        /// <summary>
        /// Maps channel number to its maker. TagIntervalExpressionMaker fills this dictionary after
        /// passing it in, so it is shared, not copied.
        /// </summary>
        private Dictionary<int, ChannelExpressionMaker> m_ChannelExpressionMakers;


        public PointExpressionMaker(int pointNum, Dictionary<int, ChannelExpressionMaker> channelExpressionMakers)
        {
            m_PointNum = pointNum;
            m_ChannelExpressionMakers = channelExpressionMakers;
        }

        public void Clear()
        {
            foreach(ChannelExpressionMaker ce in m_ChannelExpressionMakers.Values)
            {
                ce.Clear();
            }
        }

        /// <summary>
        /// The direction selects the channel; if no channel maker exists for that direction, the
        /// tag is dropped silently.
        /// </summary>
        public void AddTag(Byte direction, Byte paramNum, long tag)
        {
            ChannelExpressionMaker cem = null;
            if (m_ChannelExpressionMakers.TryGetValue(direction, out cem))
            {
                cem.AddTag(paramNum, tag);
            }
        }

        public bool IsEmpty()
        {
            bool res = true;

            foreach (ChannelExpressionMaker ce in m_ChannelExpressionMakers.Values)
            {
                if (!ce.IsEmpty())
                {
                    res = false;
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// A point with no channels counts as both empty and full; TagIntervalExpressionMaker
        /// checks IsEmpty first, so such a point produces nothing.
        /// </summary>
        public bool IsFull()
        {
            bool res = true;

            foreach (ChannelExpressionMaker ce in m_ChannelExpressionMakers.Values)
            {
                if (!ce.IsFull())
                {
                    res = false;
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// A full point collapses to one "V{point}*" token; otherwise each non-empty channel
        /// contributes its own expression.
        /// </summary>
        public string MakeExpression()
        {
            string res = "";

            if (IsFull())
            {
                res = String.Format("V{0}*", m_PointNum);
            }
            else if (!IsEmpty())
            {
                bool firstTag = true;
                StringBuilder sb = new StringBuilder();
                foreach (ChannelExpressionMaker ce in m_ChannelExpressionMakers.Values.Where(c => !c.IsEmpty()))
                {
                    if (firstTag)
                    {
                        firstTag = false;
                    }
                    else
                    {
                        sb.Append(", ");
                    }
                    sb.Append(ce.MakeExpression());
                }
                res = sb.ToString();
            }

            return res;
        }
    }

    class TagIntervalExpressionMaker
    {
        private SortedDictionary<UInt16, long> m_TagMap;

        private Dictionary<int, PointExpressionMaker> m_PointExpressionMakers =
            new Dictionary<int, PointExpressionMaker>();


        /// <summary>
        /// Builds the makers from the machine model's elements. Each element point maps an index
        /// within the element to a global point number. The element model's point model at that
        /// index lists that point's channels. A global point listed twice keeps the later maker.
        /// </summary>
        public TagIntervalExpressionMaker(int machineModelID, Zenledor.SCADA.ScadaCfgConverter.CfgStructs31.SDKO2_CONFIG_31 cfg31, SortedDictionary<UInt16, long> tagMap)
        {
            m_TagMap = tagMap;

            foreach (Zenledor.SCADA.ScadaCfgConverter.CfgStructs31.ELEMENT e in cfg31.models.machine_models[machineModelID].elements.Values)
            {
                foreach (KeyValuePair<int, int> kvp in e.points)
                {
                    int elementPointIndex = kvp.Key;
                    int globalPointNum = kvp.Value;

                    Dictionary<int, ChannelExpressionMaker> channelExpressionMakers =
                        new Dictionary<int, ChannelExpressionMaker>();
                    m_PointExpressionMakers[globalPointNum] = new PointExpressionMaker(globalPointNum, channelExpressionMakers);

                    Zenledor.SCADA.ScadaCfgConverter.CfgStructs31.POINT_MODEL pointModel =
                        cfg31.models.element_models.elements[e.model_id].point_models.point_model_array[elementPointIndex];
                    foreach (int channelNum in pointModel.channels)
                    {
                        channelExpressionMakers[channelNum] = new ChannelExpressionMaker(globalPointNum, channelNum);
                    }
                }
            }
        }

        /// <summary>
        /// Reuses and clears the makers on every call, so calls must not overlap. Plain tags come
        /// first, in ascending old tag order, followed by the point groups. Old tags absent from
        /// the map are dropped, as are vibration tags that do not split or that name an unknown
        /// point. A start above the end yields an empty string.
        /// </summary>
        public string MakeExpression(UInt16 oldTag1, UInt16 oldTag2)
        {
            string res = "";

            // clear channel expression makers
            foreach (PointExpressionMaker pe in m_PointExpressionMakers.Values)
            {
                pe.Clear();
            }

            bool firstTag = true;
            StringBuilder sb = new StringBuilder();

            // The counter is an int so that an end of 65535 terminates; a UInt16 counter would
            // wrap to 0 and loop forever.
            for (int tag = oldTag1; tag <= oldTag2; tag++)
            {
                long srcTag = 0;
                if (m_TagMap.TryGetValue((UInt16)tag, out srcTag))
                {
                    TagPrefixes prefix = TagConverter.ExtractTagPrefix(srcTag);
                    if (prefix == TagPrefixes.VibroParameterTag)
                    {
                        UInt16 vibroPad = 0;
                        ParameterTagIDs vibroPad_tagId = ParameterTagIDs.PointByIndex;
                        Byte i1 = 0;
                        Byte i2 = 0;
                        if (TagConverter.SplitVibroParameterTag(srcTag,
                            ref vibroPad, ref vibroPad_tagId, ref i1, ref i2))
                        {
                            PointExpressionMaker pem = null;
                            if (m_PointExpressionMakers.TryGetValue(vibroPad, out pem))
                            {
                                // i1 is passed as the direction and i2 as the parameter number.
                                pem.AddTag(i1, i2, srcTag);
                            }
                        }
                    }
                    else
                    {
                        string tagStr = TagConverter.IntTag2StrTag(srcTag);
                        if (firstTag)
                        {
                            firstTag = false;
                        }
                        else
                        {
                            sb.Append(", ");
                        }
                        sb.Append(tagStr);
                    }
                }
            }

            foreach (PointExpressionMaker pe in m_PointExpressionMakers.Values)
            {
                if (!pe.IsEmpty())
                {
                    if (firstTag)
                    {
                        firstTag = false;
                    }
                    else
                    {
                        sb.Append(", ");
                    }
                    sb.Append(pe.MakeExpression());
                }
            }

            res = sb.ToString();

            return res;
        }
    }
}
