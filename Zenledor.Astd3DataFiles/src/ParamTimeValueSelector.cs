/*
 * Chooses the timestamp for a sample index from three sources in turn: the array for the
 * parameter's own time tag, then the common time array, then the base times. The first two are
 * skipped where the validity at that index equals the empty marker.
 */
using System;
using System.Collections.Generic;
using Zenledor.TagConversionUtilsLib;

namespace Zenledor.Astd3DataFiles
{
	public class ParamTimeValueSelector
	{
	  private const int m_EmptyTimeValidity = 5;

	  private TimeArrayWithRange m_BaseTimes;
	  private IDictionary<long, TimeArrayWithRange> m_Times;

    public ParamTimeValueSelector(TimeArrayWithRange baseTimes, IDictionary<long, TimeArrayWithRange> times)
    {
      m_BaseTimes = baseTimes;
      m_Times = times;
    }

    public DateTime GetTimeValue(long timeTag, int index)
    {
      if (timeTag != TagConverter.Invalid_Tag_Value)
      {
        // A time tag other than the invalid value must be a key of m_Times, otherwise the
        // dictionary indexer throws.
        TimeArrayWithRange tav = m_Times[timeTag];
        if (tav.TimeValidities[index] != m_EmptyTimeValidity)
        {
          return DateTime.FromFileTime(tav.TimeValues[index]);
        }
      }

      if (m_Times.ContainsKey(CT))
      {
        TimeArrayWithRange tav = m_Times[CT];
        if (tav.TimeValidities[index] != m_EmptyTimeValidity)
        {
          return DateTime.FromFileTime(tav.TimeValues[index]);
        }
      }

      return DateTime.FromFileTime(m_BaseTimes.TimeValues[index]);
    }

    private static long CT = TagConverter.MakeCommonIntTag(CommonTagIDs.Time);
	}
}
