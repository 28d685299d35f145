using System.Collections.Generic;
using Zenledor.VD_SCADA_ParamDiag;

namespace MeasurementsAnalizers
{
    public partial class MeasurementsConverter
    {
        /// <summary>
        /// Pairs the valid "x" and "y" readings that fall on the same time key: one row [x, y] per key of
        /// both, in the order of the "x" readings.
        /// </summary>
        private float[,] _CreateArrayFrom<T>(List<ParamDiagReaderSliceDO> x, List<ParamDiagReaderSliceDO> y, ConvertFromDateTime<T> conv)
        {
            Dictionary<T, float> dx = _GetValidData(x, conv);
            Dictionary<T, float> dy = _GetValidData(y, conv);
            var rows = new List<KeyValuePair<float, float>>();
            foreach (KeyValuePair<T, float> pointX in dx)
            {
                float valueY;
                if (dy.TryGetValue(pointX.Key, out valueY))
                    rows.Add(new KeyValuePair<float, float>(pointX.Value, valueY));
            }
            var result = new float[rows.Count, 2];
            for (int i = 0; i < rows.Count; i++)
            {
                result[i, 0] = rows[i].Key;
                result[i, 1] = rows[i].Value;
            }
            return result;
        }
    }
}
