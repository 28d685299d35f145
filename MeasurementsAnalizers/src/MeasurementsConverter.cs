using System;
using System.Collections.Generic;
using Zenledor.DomainObjects;
using Zenledor.VD_SCADA_ParamDiag;

namespace MeasurementsAnalizers
{
    public partial class MeasurementsConverter
    {
        private readonly TimeSpan m_TimeRoundValue;

        public MeasurementsConverter(TimeSpan timeRoundValue)
        {
            // A negative step is stored as zero. Zero means timestamps are used unrounded.
            m_TimeRoundValue = timeRoundValue < TimeSpan.Zero ? TimeSpan.Zero : timeRoundValue;
        }

        public TimeSpan TimeRoundValue { get { return m_TimeRoundValue; } }

        #region float[,] ConvertFrom(List<ParamDiagReaderSliceDO> x_axis_data, List<ParamDiagReaderSliceDO> y_axis_data);
        /// <summary>
        /// Method allows to receive integrated (united) data, which are sended by the corresponding oberosation methods 
        /// to an imitating model. The time of the data is rounded to the step described in TimeRoundValue property.
        /// </summary>
        /// <param name="x_axis_data">Data of "x" hypostasis, in other turn the data are applied to an observation on the abscissa axis.</param>
        /// <param name="y_axis_data">Data of "y" hypostasis, in other turn the data are applied to an observation
        /// on the ordinate axis using to wich of rounded ("x")-value.</param>
        /// <returns>An array of float, holding the united "x" and "y" data; an empty array if either input is empty.
        /// </returns>
        public float[,] ConvertFrom(List<ParamDiagReaderSliceDO> x_axis_data, List<ParamDiagReaderSliceDO> y_axis_data)
        {
            int XdataLength = x_axis_data.Count;
            // If either series is empty, the result is a 0x0 array. A null list throws here,
            // because Count is read before any check.
            if ((XdataLength.Equals(0)) || y_axis_data.Count.Equals(0)) return new float[0, 0];
            float[,] X_Y_data;
            try
            {
                // A zero step keys readings by their exact DateTime. Any other step keys them by
                // rounded step number.
                if (m_TimeRoundValue.Equals(TimeSpan.Zero))
                {
                    X_Y_data = _CreateArrayFrom<DateTime>(x_axis_data, y_axis_data, _ConvertToDateTimeFromDateTime);
                }
                else
                {
                    X_Y_data = _CreateArrayFrom<long>(x_axis_data, y_axis_data, _ConvertToLongFromDateTime);
                }
            }
            catch
            {
                // If the rounded path throws, the conversion is repeated with exact timestamps. An
                // exception from this retry is not caught.
                X_Y_data = _CreateArrayFrom<DateTime>(x_axis_data, y_axis_data, _ConvertToDateTimeFromDateTime);
            }
            return X_Y_data;
        }
        #endregion float[,] ConvertFrom(List<ParamDiagReaderSliceDO> x_axis_data, List<ParamDiagReaderSliceDO> y_axis_data);

        #region Dictionary<T, float> _GetValidData<T>(List<ParamDiagReaderSliceDO> data, ConvertFromDateTime<T> timeConvert)
        /// <summary>
        /// Only Good or Late readings with a finite value are kept. Readings that map to the same
        /// key overwrite each other, so the last one in list order wins. With rounding, every
        /// reading within one step collapses to a single entry.
        /// </summary>
        private Dictionary<T, float> _GetValidData<T>(List<ParamDiagReaderSliceDO> data, ConvertFromDateTime<T> timeConvert)
        {
            Dictionary<T, float> result = new Dictionary<T, float>(data.Count);
            T Time;
            foreach (var d in data)
            {
                switch (d.Validity)
                {
                    case ValidityDataTypes.ValidityDataTypeGood:
                    case ValidityDataTypes.ValidityDataTypeOutdated:
                        {
                            if (!float.IsInfinity(d.Value) && !float.IsNaN(d.Value))
                            {
                                Time = timeConvert(d.Time);
                                if (!result.ContainsKey(Time))
                                    result.Add(Time, d.Value);
                                else
                                    result[Time] = d.Value;
                            }
                        } break;
                }
            }
            return result;
        }
        #endregion Dictionary<T, float> _GetValidData<T>(List<ParamDiagReaderSliceDO> data, ConvertFromDateTime<T> timeConvert)

        private long _ConvertToLongFromDateTime(DateTime timeToConvert)
        {
            // Adding half a step before the integer division rounds to the nearest step number;
            // the result is not a tick count. With a 10-tick step, 14 ticks give (14+5)/10 = 1 and
            // 15 ticks give 2. ConvertFrom uses this only when the step is nonzero, so the
            // division is never by zero there.
            return (timeToConvert.Ticks + m_TimeRoundValue.Ticks / 2) / m_TimeRoundValue.Ticks;
        }

        private DateTime _ConvertToDateTimeFromDateTime(DateTime timeToConvert)
        {
            return timeToConvert;
        }
        #region delegate T ConvertFromDateTime<T>(DateTime timeToConvert);
        /// <summary>
        /// Maps a reading's timestamp to the key under which it is paired.
        /// </summary>
        private delegate T ConvertFromDateTime<T>(DateTime timeToConvert);
        #endregion delegate ConvertFromDateTime<T>(DateTime timeToConvert);
    }
}
