using System;
using System.Collections.Generic;
using Zenledor.ASTDCommonInterfaces;

namespace Zenledor.DomainObjects
{
    /// <summary>
    /// Класс описывает прибор с доп. свойствами и вспомогательными методами
    /// </summary>
    [Serializable]
    public class ExtendedPortableDevice : PortableDevice, ICloneable, IASTDStreamSerializer
    {
        /// <summary>
        /// Реализует конструктор класса
        /// </summary>
        public ExtendedPortableDevice()
        {
            m_TachoChannelsCount = 0;
            m_VibroChannelsCount = 0;
            // The Change...ChannelsCount methods add keys on first use. A present key always maps
            // to an array, possibly of length 0.
            m_ChannelsCache = new Dictionary<ChannelTypes, PhisicalChannel[]>();
        }

        #region Код по работе с методами доступа к каналам
        /// <summary>
        /// Количество тахоканалов.
        /// </summary>
        private int m_TachoChannelsCount;
        /// <summary>
        /// Количество виброканалов.
        /// </summary>
        private int m_VibroChannelsCount;
        /// <summary>
        /// Кэш для хранения информации об имеющихся каналах.
        /// </summary>
        private readonly Dictionary<ChannelTypes, PhisicalChannel[]> m_ChannelsCache;
        /// <summary>
        /// Геттер - сеттер для количества тахоканалов
        /// </summary>
        public int TachoChannelsCount
        {
            get
            {
                return m_TachoChannelsCount;
            }
            set
            {
                // This setter always rebuilds every channel, discarding their settings.
                ChangeTachoChannelsCount(value, true);
            }
        }
        /// <summary>
        /// Изменяет количество тахоканалов с присвоением им номеров
        /// </summary>
        /// <param name="count">Количество тахоканалов</param>
        /// <param name="recreate">Флаг, указывающий, следует ли пересоздавать каналы</param>
        public void ChangeTachoChannelsCount(int count, bool recreate)
        {
            if (count < 0) throw new ArgumentOutOfRangeException("ExtendedPortableDevice: Количество физиических тахоканалов не может быть меньше 0.");
            // Returns early when the count is unchanged, so in that case even recreate = true
            // rebuilds nothing.
            if (m_TachoChannelsCount.Equals(count)) return;
            if (!m_ChannelsCache.ContainsKey(ChannelTypes.TachoChannel)) m_ChannelsCache.Add(ChannelTypes.TachoChannel, null);
            // With recreate = false, existing channels keep their settings and only new slots are
            // filled. With recreate = true, every slot from 0 is replaced. Example: going from 2
            // to 4 with recreate = false keeps channels 0 and 1 and creates 2 and 3; shrinking
            // from 4 to 2 drops channels 2 and 3 either way.
            int oldValue = recreate ? 0 : m_TachoChannelsCount;
            PhisicalChannel[] tachoPhisicalChannels = m_ChannelsCache[ChannelTypes.TachoChannel];
            // Array.Resize allocates the array when the cached entry is null, and it keeps the
            // leading elements when the array exists.
            System.Array.Resize<PhisicalChannel>(ref tachoPhisicalChannels, count);
            for (int i = oldValue; i < count; i++)
            {
                tachoPhisicalChannels[i] = new TachoPhisicalChannel(i);
            }
            m_ChannelsCache[ChannelTypes.TachoChannel] = tachoPhisicalChannels;
            // Neither CheckReadOnly nor SetChanged is called. Channel counts therefore change even
            // on a read-only device, and IsChanged does not report it.
            m_TachoChannelsCount = count;
        }
        /// <summary>
        /// Геттер - сеттер для количества виброканалов
        /// </summary>
        public int VibroChannelsCount
        {
            get
            {
                return m_VibroChannelsCount;
            }
            set
            {
                ChangeVibroChannelsCount(value, true);
            }
        }
        /// <summary>
        /// Изменяет количество виброканалов с присвоением им номеров
        /// </summary>
        /// <param name="count">Количество виброканалов</param>
        /// <param name="recreate">Флаг, указывающий, следует ли пересоздавать каналы</param>
        public void ChangeVibroChannelsCount(int count, bool recreate)
        {
            if (count < 0) throw new ArgumentOutOfRangeException("ExtendedPortableDevice: Количество физиических виброканалов не может быть меньше 0.");
            if (m_VibroChannelsCount.Equals(count)) return;
            if (!m_ChannelsCache.ContainsKey(ChannelTypes.VibroChannel)) m_ChannelsCache.Add(ChannelTypes.VibroChannel, null);
            int oldValue = recreate ? 0 : m_VibroChannelsCount;
            PhisicalChannel[] vibroPhisicalChannels = m_ChannelsCache[ChannelTypes.VibroChannel];
            System.Array.Resize<PhisicalChannel>(ref vibroPhisicalChannels, count);
            for (int i = oldValue; i < count; i++)
            {
                vibroPhisicalChannels[i] = new VibroPhisicalChannel(i);
            }
            m_ChannelsCache[ChannelTypes.VibroChannel] = vibroPhisicalChannels;
            m_VibroChannelsCount = count;
        }
        /// <summary>
        /// Получает перечислитель для всех тахопреобразователей
        /// </summary>
        public IEnumerable<TachoPhisicalChannel> TachoPhisicalChannels
        {
            get
            {
                // Yields the stored channel objects, not copies, in channel-number order.
                for (int i = 0; i < m_TachoChannelsCount; i++)
                    if (m_ChannelsCache.ContainsKey(ChannelTypes.TachoChannel))
                        yield return m_ChannelsCache[ChannelTypes.TachoChannel][i] as TachoPhisicalChannel;
            }
        }
        /// <summary>
        /// Получает перечислитель для всех вибропреобразователей
        /// </summary>
        public IEnumerable<VibroPhisicalChannel> VibroPhisicalChannels
        {
            get
            {
                for (int i = 0; i < m_VibroChannelsCount; i++)
                    if (m_ChannelsCache.ContainsKey(ChannelTypes.VibroChannel))
                        yield return m_ChannelsCache[ChannelTypes.VibroChannel][i] as VibroPhisicalChannel;
            }
        }
        /// <summary>
        /// Очистка всех каналов
        /// </summary>
        public void ClearPhisicalChannels()
        {
            // Both counts become 0, but the cache keys stay, holding empty arrays.
            this.TachoChannelsCount = 0;
            this.VibroChannelsCount = 0;
        }
        /// <summary>
        /// Пытается найти тахофизический канал по индексу
        /// </summary>
        /// <param name="index">Индекс физического канала</param>
        /// <param name="foundTachoPhisicalChannel">Найденный физический канал</param>
        /// <returns>Возвращает TRUE в случае нахождения тахофизического канала по переданному индексу и FALSE в обратном случае</returns>
        public bool TryGetTachoPhisicalChannel(int index, out TachoPhisicalChannel foundTachoPhisicalChannel)
        {
            foundTachoPhisicalChannel = null;

            if (!m_ChannelsCache.ContainsKey(ChannelTypes.TachoChannel)) return false;
            // The index equals the channel number, so this is a lookup by number.
            if (index < 0 || index >= m_TachoChannelsCount) return false;
            foundTachoPhisicalChannel = m_ChannelsCache[ChannelTypes.TachoChannel][index] as TachoPhisicalChannel;
            return true;
        }
        /// <summary>
        /// Пытается найти виброфизический канал по индексу
        /// </summary>
        /// <param name="index">Индекс физического канала</param>
        /// <param name="foundVibroPhisicalChannel">Найденный физический канал</param>
        /// <returns>Возвращает TRUE в случае нахождения виброфизического канала по переданному индексу и FALSE в обратном случае</returns>
        public bool TryGetVibroPhisicalChannel(int index, out VibroPhisicalChannel foundVibroPhisicalChannel)
        {
            foundVibroPhisicalChannel = null;

            if (!m_ChannelsCache.ContainsKey(ChannelTypes.VibroChannel)) return false;
            if (index < 0 || index >= m_VibroChannelsCount) return false;
            foundVibroPhisicalChannel = m_ChannelsCache[ChannelTypes.VibroChannel][index] as VibroPhisicalChannel;
            return true;
        }
        #endregion

        #region Члены интерфейса ICloneable
        /// <summary>
        /// Выполняет клонирование текущего объекта.
        /// </summary>
        /// <returns>Клонированный объект</returns>
        public override object Clone()
        {
            ExtendedPortableDevice target = new ExtendedPortableDevice();
            // Base fields and a deep copy of the transducer array come from PortableDeviceClone.
            // The physical channels below are copied deeply.
            this.PortableDeviceClone(target);
            // The counts must be set before the loop, so the target arrays exist with matching
            // lengths. The fresh channels created here are then replaced by copies. A key whose
            // array is empty is never created in the target, and the inner loop does not run for
            // it.
            target.TachoChannelsCount = m_TachoChannelsCount;
            target.VibroChannelsCount = m_VibroChannelsCount;
            foreach (ChannelTypes channelType in m_ChannelsCache.Keys)
            {
                for (int i = 0; i < m_ChannelsCache[channelType].Length; i++)
                {
                    // CreateACopy keeps the channel number and settings. Vibro channels also get
                    // their own transducer clone.
                    target.m_ChannelsCache[channelType][i] = m_ChannelsCache[channelType][i].CreateACopy();
                }
            }
            return target;
        }
        #endregion
    }
}
