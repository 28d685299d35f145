using System;
using System.Collections.Generic;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Базовый класс регистрируемого (модельного) параметра в составе среза при отображении в объектной модели
    /// </summary>
    [Serializable]
    public class DataSliceParamBaseDO
    {
        /// <summary>
        /// Same pattern as ParamValueBaseDO: the mean type is fixed by the subclass constructor.
        /// </summary>
        private readonly ParameterMeanTypes m_ParameterMeanType;

        /// <summary>
        /// The constructor is protected although the class is not abstract, so instances can only
        /// be created through subclasses.
        /// </summary>
        protected DataSliceParamBaseDO(ParameterMeanTypes parameterValueType)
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
        /// Валидность параметра
        /// </summary>
        public bool Validity { get; set; }

        /// <summary>
        /// Имеет ли значение данное текущее значение
        /// </summary>
        public bool HasValue { get; set; }
    }

    /// <summary>
    /// Класс отображения в объектной модели модельного параметра со значением типа Single
    /// </summary>
    [Serializable]
    public class ContinualDataSliceParamDO : DataSliceParamBaseDO
    {
        public ContinualDataSliceParamDO() : base(ParameterMeanTypes.Continual) { }

        /// <summary>
        /// Значение параметра
        /// </summary>
        public float Value { get; set; }

        /// <summary>
        /// Статусы превышения границ значений параметра
        /// </summary>
        public Dictionary<ParamRegionTypes, EventStatuses> EventStatuses { get; set; }
    }

    /// <summary>
    /// Класс отображения в объектной модели текущего значения параметра со значением типа Int32
    /// </summary>
    [Serializable]
    public class DiscreteDataSliceParamDO : DataSliceParamBaseDO
    {
        public DiscreteDataSliceParamDO() : base(ParameterMeanTypes.Discrete) { }

        /// <summary>
        /// Значение параметра
        /// </summary>
        public int Value { get; set; }
    }

    /// <summary>
    /// Класс отображения в объектной модели среза состояния установки
    /// </summary>
    [Serializable]
    public class DataSlice
    {
        /// <summary>
        /// Each slice pairs one time with the parameter values at that time. Entries in
        /// SliceParameters have no time of their own.
        /// </summary>
        public DataSlice() { }

        /// <summary>
        /// Время и дата
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Срезы регистрируемых параметров
        /// </summary>
        public ICollection<DataSliceParamBaseDO> SliceParameters { get; set; }
    }
}
