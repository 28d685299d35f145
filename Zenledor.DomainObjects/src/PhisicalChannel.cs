using System;

namespace Zenledor.DomainObjects
{
    /// <summary>
    /// Физический канал прибора
    /// </summary>
    [Serializable]
    public abstract class PhisicalChannel : IEquatable<PhisicalChannel>, IComparable<PhisicalChannel>
    {
        /// <summary>
        /// Номер канала
        /// </summary>
        protected readonly int m_ChannelNumber;
        /// <summary>
        /// Конструктор класса физического канала прибора.
        /// </summary>
        /// <param name="channelNumber">Номер канала</param>
        public PhisicalChannel(int channelNumber)
        {
            // Numbers are zero-based. ExtendedPortableDevice gives each channel its index in the
            // array as its number.
            if(channelNumber < 0) throw new ArgumentOutOfRangeException("PhisicalChannel: Номер канала не может быть меньше 0.");
            m_ChannelNumber = channelNumber;
            // Every channel starts Indeterminate. The state has no validation, and
            // PhisicalChannelClone copies it.
            SwitchedState = SwitchingStates.Indeterminate;
        }
        /// <summary>
        /// Получает или устанавливает состояние канала
        /// </summary>
        public SwitchingStates SwitchedState { get; set; }
        /// <summary>
        /// Получает номер канала.
        /// </summary>
        public int ChannelNumber
        {
            get { return m_ChannelNumber; }
        }
        /// <summary>
        /// Возвращает текущий тип канала.
        /// </summary>
        public virtual ChannelTypes ChannelType
        {
            get { return ChannelTypes.UndefinedChannel; }
        }

        /// <summary>
        /// Copies only mutable state. The channel number is readonly, so the target must already be
        /// constructed with the right number, as CreateACopy does.
        /// </summary>
        protected virtual void PhisicalChannelClone(PhisicalChannel target)
        {
            target.SwitchedState = SwitchedState;
        }

        /// <summary>
        /// Each concrete channel type overrides this. Calling it on a type that does not override
        /// it throws NotSupportedException.
        /// </summary>
        public virtual PhisicalChannel CreateACopy()
        {
            throw new NotSupportedException("PhisicalChannel: Данный метод должен быть переопределен в наследнике!");
        }

        #region Члены интерфейса IEquatable<PhisicalChannel>
        /// <summary>
        /// Equality and ordering use only the channel number, so a tacho channel and a vibro
        /// channel with the same number are equal and compare as 0. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public bool Equals(PhisicalChannel other)
        {
            return this.ChannelNumber.Equals(other.ChannelNumber);
        }
        #endregion

        #region Члены интерфейса IComparable<PhisicalChannel>
        public int CompareTo(PhisicalChannel other)
        {
            return this.ChannelNumber.CompareTo(other.ChannelNumber);
        }
        #endregion
    }
    /// <summary>
    /// Тахометрический физический канал прибора
    /// </summary>
    [Serializable]
    public class TachoPhisicalChannel : PhisicalChannel
    {
        /// <summary>
        /// Количество импульсов датчика на один об. входного вала редуктора.
        /// </summary>
        private int m_PulsesByRotation;
        /// <summary>
        /// Передаточное число редуктора.
        /// </summary>
        private float m_GearRatio;
        /// <summary>
        /// Конструктор класса физического тахометрического канала прибора.
        /// </summary>
        public TachoPhisicalChannel(int channelNumber)
            : base(channelNumber)
        {
            // These defaults are the smallest accepted pulse count and a gear ratio of 1.
            m_PulsesByRotation = 1;
            m_GearRatio = 1;
            InputInversion = false;
        }
        /// <summary>
        /// Количество импульсов датчика на один об. входного вала редуктора.
        /// </summary>
        public int PulsesByRotation
        {
            get { return m_PulsesByRotation; }
            set
            {
                // Zero or negative counts are rejected, and the old value stays.
                if (value < 1) throw new ArgumentOutOfRangeException("TachoPhisicalChannel: Количество импульсов на оборот не может быть меньше 1");
                m_PulsesByRotation = value;
            }
        }
        /// <summary>
        /// Передаточное число редуктора.
        /// </summary>
        public float GearRatio
        {
            get { return m_GearRatio; }
            set
            {
                // Zero is accepted; negative, NaN and infinite values are rejected.
                if (float.IsNaN(value) || float.IsInfinity(value) || value < 0) throw new ArgumentOutOfRangeException("TachoPhisicalChannel: Присваиваемое значение передаточного числа редуктора некорректно.");
                m_GearRatio = value;
            }
        }
        /// <summary>
        /// Флаг выполнения инверсии тахо-сигнала.
        /// </summary>
        public bool InputInversion { get; set; }
        /// <summary>
        /// Возвращает тип физического тахоканала.
        /// </summary>
        public override ChannelTypes ChannelType
        {
            get { return ChannelTypes.TachoChannel; }
        }

        protected override void PhisicalChannelClone(PhisicalChannel target)
        {
            base.PhisicalChannelClone(target);

            TachoPhisicalChannel localTarget = target as TachoPhisicalChannel;
            // A target of another channel type receives only the base state.
            if (localTarget == null) return;

            localTarget.m_PulsesByRotation = this.m_PulsesByRotation;
            localTarget.m_GearRatio = this.m_GearRatio;
            localTarget.InputInversion = this.InputInversion;
        }
        public override PhisicalChannel CreateACopy()
        {
            TachoPhisicalChannel targetPhChannel = new TachoPhisicalChannel(this.m_ChannelNumber);
            this.PhisicalChannelClone(targetPhChannel);
            return targetPhChannel;
        }
    }
    /// <summary>
    /// Вибросигнальный физический канал прибора
    /// </summary>
    [Serializable]
    public class VibroPhisicalChannel : PhisicalChannel
    {
        /// <summary>
        /// Тип входа датчика, подключенного к физическому каналу.
        /// </summary>
        private TransducerInputTypes m_TransducerInputType;
        /// <summary>
        /// Конструктор класса вибросигнального физического канала прибора
        /// </summary>
        /// <param name="channelNumber"></param>
        public VibroPhisicalChannel(int channelNumber)
            : base(channelNumber)
        {
            m_TransducerInputType = TransducerInputTypes.Undefined;
            ConnectedTransducer = null;
        }
        /// <summary>
        /// Тип входа датчика, подключенного к физическому каналу.
        /// </summary>
        public TransducerInputTypes TransducerInputType
        {
            get { return m_TransducerInputType; }
            set
            {
                // Undefined is only the initial value. Once a type is set, this setter cannot
                // return it to Undefined.
                if (value.Equals(TransducerInputTypes.Undefined)) throw new ArgumentOutOfRangeException("VibroPhisicalChannel: Тип входа датчика не может быть неопределенным.");
                m_TransducerInputType = value;
            }
        }
        /// <summary>
        /// Возвращает тип физического виброканала.
        /// </summary>
        public override ChannelTypes ChannelType
        {
            get { return ChannelTypes.VibroChannel; }
        }
        /// <summary>
        /// Виброчувствительный датчик, подключенный к физическому каналу.
        /// </summary>
        public Transducer ConnectedTransducer { get; set; }

        protected override void PhisicalChannelClone(PhisicalChannel target)
        {
            base.PhisicalChannelClone(target);

            VibroPhisicalChannel localTarget = target as VibroPhisicalChannel;
            if (localTarget == null) return;
            localTarget.m_TransducerInputType = this.m_TransducerInputType;
            // The transducer is cloned, so the copy does not share it with the source; null stays
            // null.
            localTarget.ConnectedTransducer = (this.ConnectedTransducer != null) ? (Transducer)this.ConnectedTransducer.Clone() : null;
        }
        public override PhisicalChannel CreateACopy()
        {
            VibroPhisicalChannel targetPhChannel = new VibroPhisicalChannel(this.m_ChannelNumber);
            this.PhisicalChannelClone(targetPhChannel);
            return targetPhChannel;
        }
    }
}
