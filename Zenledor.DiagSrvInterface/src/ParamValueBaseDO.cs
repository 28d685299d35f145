using System;
using System.Collections.Generic;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Базовый класс отображения в объектной модели текущего значения параметра
    /// </summary>
    [Serializable]
    public abstract class ParamValueBaseDO
    {
        /// <summary>
        /// Set only by the subclass constructor; readonly, so it always matches the concrete type.
        /// </summary>
        private readonly ParameterMeanTypes m_ParameterMeanType;

        protected ParamValueBaseDO(ParameterMeanTypes parameterValueType)
        {
            m_ParameterMeanType = parameterValueType;
        }

        /// <summary>
        /// Тип средства измерения параметра
        /// </summary>
        public ParameterMeanTypes ParameterMeanType { get { return m_ParameterMeanType; } }

        /// <summary>
        /// Характеристика параметра
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// Дата и время формирования параметра
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Валидность параметра
        /// </summary>
        public bool Validity { get; set; }

        /// <summary>
        /// Имеет ли значение данное текущее значение
        /// </summary>
        public bool HasValue { get; set; }
    }

    /// <summary>
    /// Pairs current values with the server's local time, so their Time fields can be read against
    /// the server clock.
    /// </summary>
    [Serializable]
    public class ParamValuesDO
    {
        /// <summary>
        /// Elements may be ContinualParamValueDO or DiscreteParamValueDO, and ParameterMeanType
        /// tells which one. When HasValue is false, Value holds no reading.
        /// </summary>
        public ParamValueBaseDO[] Values { get; set; }

        /// <summary>
        /// Локальное время сервера
        /// </summary>
        public DateTime ServerLocalTime { get; set; }
    }

    /// <summary>
    /// Класс отображения в объектной модели текущего значения параметра со значением типа Single
    /// </summary>
    [Serializable]
    public class ContinualParamValueDO : ParamValueBaseDO
    {
        public ContinualParamValueDO() : base(ParameterMeanTypes.Continual) { }

        /// <summary>
        /// Значение параметра
        /// </summary>
        public float Value { get; set; }

        /// <summary>
        /// Статусы превышения границ значений параметра
        /// </summary>
        public Dictionary<ParamRegionTypes, EventStatuses> EventStatuses { get; set; }

        /// <summary>
        /// Тип единиц измерения
        /// </summary>
        public int UnitType { get; set; }
    }

    /// <summary>
    /// Класс отображения в объектной модели текущего значения параметра со значением типа Int32
    /// </summary>
    [Serializable]
    public class DiscreteParamValueDO : ParamValueBaseDO
    {
        public DiscreteParamValueDO() : base(ParameterMeanTypes.Discrete) { }

        /// <summary>
        /// Значение параметра
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// Идентификатор справочника параметра
        /// </summary>
        public string HandbookID { get; set; }
    }
}
