using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.ASTDReportsGen
{
    /// <summary>
    /// Базовый класс для объектов, содержащих информацию о трендах 
    /// </summary>
    class TrendBaseDO
    {
        /// <summary>
        /// A Windows file time. GetDailyRawTrendsDataAbsInterval compares it with
        /// DateTime.ToFileTime values.
        /// </summary>
        public long Time
        {
            get;
            set;
        }
        public TrendType TrendType
        {
            get;
            set;
        }
        public sbyte Validity
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Класс, содержащий информацию для непрерывных трендов
    /// </summary>
    class ContinuousTrendDO : TrendBaseDO
    {
        /// <summary>
        /// The analog sample value.
        /// </summary>
        public float Value
        {
            get;
            set;
        }
        public sbyte State
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Класс, который содержит информацию для дискретных трендов
    /// </summary>
    class DiscreteTrendDO : TrendBaseDO
    {
        /// <summary>
        /// Discrete trends hold an integer value instead of a float.
        /// </summary>
        public int Value
        {
            get;
            set;
        }
    }
}
