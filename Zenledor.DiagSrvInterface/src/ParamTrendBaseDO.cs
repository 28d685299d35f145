using System;
using System.Collections.Generic;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Базовый класс отображения в объектной модели тенденции параметра
    /// </summary>
    [Serializable]
    public abstract class ParamTrendBaseDO
    {
        /// <summary>
        /// Fixed by each subclass constructor, so a receiver can tell Continual from Discrete
        /// without a type check.
        /// </summary>
        private readonly ParameterMeanTypes m_ParameterMeanType;

        protected ParamTrendBaseDO(ParameterMeanTypes parameterValueType)
        {
            m_ParameterMeanType = parameterValueType;
        }

        /// <summary>
        /// Тип средства измерения параметра
        /// </summary>
        public ParameterMeanTypes ParameterMeanType { get { return m_ParameterMeanType; } }

        public string Tag { get; set; }
        /// <summary>
        /// Times, Validities and ConnectedToLeft hold one entry per point, and the subclass Values
        /// list follows the same indexing.
        /// </summary>
        public IList<long> Times { get; set; }
        public IList<byte> Validities { get; set; }

        /// <summary>
        /// Для каждой точки (времени) указывается является ли данная точка началом "итерации"
        /// интерполяции между двумя данными (значащими) точками. В случае, если данная точка
        /// является начальной точкой интерполяции, то все точки лежащие левее данной до ближайшей
        /// левой "итерации" не должны быть связаны с данной точкой на отображении
        /// </summary>
        public IList<byte> ConnectedToLeft { get; set; }
    }

    /// <summary>
    /// Класс отображения в объектной модели тенденции параметра со значениями типа Single
    /// </summary>
    [Serializable]
    public class ContinualParamTrendDO : ParamTrendBaseDO
    {
        public ContinualParamTrendDO() : base(ParameterMeanTypes.Continual) { }

        /// <summary>
        /// EventStatuses holds one list per region type, each indexed like Values and Times.
        /// </summary>
        public IList<float> Values { get; set; }

        /// <summary>
        /// <para>Для нескольких типов границ (первый индекс словаря) для каждой точки тенденции (времени)
        /// указывается превышен ли данный границы</para>
        /// <para>При предоставлении текущего значения (для точек со значениями Validity равными TrendPointOptions.CurrentModeNextPoint ||
        /// TrendPointOptions.SteadyModeFirstPoint) статус привысишения границы указывается не для последней, а для предпоследней точки,
        /// к которой будет присоединена точка текущего значения. В противном случае, статус привышения границы для данных точек
        /// получается грубым (береться последнее значение датчика параметра)</para>
        /// </summary>
        public Dictionary<ParamRegionTypes, IList<EventStatuses>> EventStatuses { get; set; }

        /// <summary>
        /// Тип единиц измерения
        /// </summary>
        public int UnitType { get; set; }
    }

    /// <summary>
    /// Класс отображения в объектной модели тенденции параметра со значениями типа Int32
    /// </summary>
    [Serializable]
    public class DiscreteParamTrendDO : ParamTrendBaseDO
    {
        public DiscreteParamTrendDO() : base(ParameterMeanTypes.Discrete) { }

        public IList<int> Values { get; set; }

        /// <summary>
        /// Идентификатор справочника параметра
        /// </summary>
        public string HandbookID { get; set; }
    }
}
