/*
 * For each tag key, keeps only the raw trend sample whose timestamp is closest to one requested
 * time, across all batches the server delivers. The constructor converts the requested time to
 * Windows file time units so it can be compared directly with the long sample times. Data uses
 * GetNearestRequiredTimeIndex to pick the best sample in each incoming series, then SetTrendData
 * either fills a new TrendBaseDO or overwrites the stored one if the new sample is at least as
 * close. ServerError, EndOfData and WaitForExecutionCompleted work through the shared exception
 * field and manual-reset event, so results are read after the wait and after checking
 * ServerException.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.ASTDReportsGen
{
	/// <summary>
	/// Класс, реализующий интерфейс IAsyncOpEvents для получения данных из RawTrend элементов WINCC
	/// </summary>
	class RawTrendAsyncOpEvent : IAsyncOpEvents<IDictionary<long, RawTrendBaseDO>>
	{
		/// <summary>
		/// Requested time in Windows file time units (100-nanosecond ticks), set once by the
		/// constructor.
		/// </summary>
		private long m_RequiredTime;
		private Exception m_OperationException;                     // Исключение выполнения запроса
		/// <summary>
		/// Holds one sample per tag key, the nearest to m_RequiredTime found so far.
		/// </summary>
		private readonly IDictionary<long, TrendBaseDO> m_DataFromServer;    // Полученные данные по тегам
		private readonly ManualResetEvent m_EndOfDataEvent;              // Сигналает о окончании получения данных

		/// <summary>
		/// Получает полученные данные для всех тегов
		/// </summary>
		public IDictionary<long, TrendBaseDO> DataFromServer
		{
			get { return m_DataFromServer; }
		}

		/// <summary>
		/// Ошибка выполнения запроса
		/// </summary>
		public Exception ServerException
		{
			get { return m_OperationException; }
		}
	
		/// <summary>
		/// Конструктор
		/// </summary>
		public RawTrendAsyncOpEvent(DateTime requiredTime)
		{
            m_RequiredTime = requiredTime.ToFileTime();
			m_DataFromServer = new Dictionary<long, TrendBaseDO>();
			m_OperationException = null;
			m_EndOfDataEvent = new ManualResetEvent(false);
		}

		#region IAsyncOpEvents Members
        
		public System.EventHandler Cancel
		{
			get { return null; }
			set { }
		}

		public void Data(IDictionary<long, RawTrendBaseDO> dataObject)
		{
			if ( m_OperationException != null )
				return;

			if ( dataObject == null )
				return;

			foreach ( KeyValuePair<long, RawTrendBaseDO> keyValue in dataObject )
			{
				// Yields -1 when the series has no timestamps, so such a tag is skipped.
				int index = GetNearestRequiredTimeIndex(keyValue.Value.Times);
				if ( index >= 0 )
				{
					TrendBaseDO trendDO;
					if ( m_DataFromServer.TryGetValue(keyValue.Key, out trendDO) )
					{
						// With ties going to the newer sample: required 1000, stored time 990 and
						// new time 1010 both give delta 10, so the stored object is overwritten.
						long curDelta = Math.Abs(m_RequiredTime - trendDO.Time);
						long newDelta = Math.Abs(m_RequiredTime - keyValue.Value.Times[index]); 
						if ( curDelta >= newDelta )
							SetTrendData(ref trendDO, keyValue.Value, index);
					}
					else
					{
						// Starting from null makes SetTrendData create the subtype matching the
						// incoming TrendType.
						trendDO = null;
						SetTrendData(ref trendDO, keyValue.Value, index);
						// The object stays null for a TrendType that is neither Continuous nor
						// Discrete, so no entry is added.
						if ( trendDO != null )
							m_DataFromServer[keyValue.Key] = trendDO;
					}
				}
			}
		}

		public void EndOfData()
		{
			// When Set reports failure, the operation is marked failed and the collected samples
			// are dropped.
			if ( !m_EndOfDataEvent.Set() )
			{
				m_OperationException = new InvalidOperationException("RawTrendAsyncOpEvent: Not m_EndOfDataEvent.Set()");
				m_DataFromServer.Clear();
			}
		}

		public void Percent(byte percent)
		{
		}

		public void ServerError(Exception ex)
		{
			m_OperationException = ex;
		}

		#endregion

		/// <summary>
		/// Блокирует текущий поток, до тех пор пока не будет установлен флаг окончания получения данных
		/// </summary>
		public void WaitForExecutionCompleted()
		{
			m_EndOfDataEvent.WaitOne();
		}

        /// <summary>
        /// Linear scan returning the index of the timestamp nearest m_RequiredTime, or -1 for an
        /// empty list; because the comparison is &gt;=, the later index wins a tie. Example:
        /// required 100 and times [90, 110, 130] give deltas 10, -10, -30, so index 0 is replaced
        /// by index 1 and 1 is returned.
        /// </summary>
        private int GetNearestRequiredTimeIndex(IList<long> times)
        {
            long curDelta = long.MaxValue;
            int index = -1;
            for (int i = 0; i < times.Count; i++)
            {
                long newDelta = m_RequiredTime - times[i];
                if ( System.Math.Abs(curDelta) >= Math.Abs(newDelta) )
                {
                    curDelta = newDelta;
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// Reuses trendDO if it already has the subtype for the raw series, otherwise creates one
        /// and hands it back through ref. The raw object is cast by its TrendType, so a mismatched
        /// object throws InvalidCastException, and every array read must hold at least index + 1
        /// entries.
        /// </summary>
        private void SetTrendData(ref TrendBaseDO trendDO, RawTrendBaseDO rawTrendDO, int index)
        {
            switch ( rawTrendDO.TrendType )
            {
            case TrendType.Continuous:
                ContinuousTrendDO contTrendDO = trendDO as ContinuousTrendDO;
                if ( contTrendDO == null )
                {
                    contTrendDO = new ContinuousTrendDO();
                    contTrendDO.TrendType = TrendType.Continuous;
                    trendDO = contTrendDO;
                }
                ContinuousRawTrendDO contRawTrendDO = (ContinuousRawTrendDO)rawTrendDO;
                contTrendDO.Value = contRawTrendDO.Values[index];
                contTrendDO.State = contRawTrendDO.States[index];
                break;
            case TrendType.Discrete:
                DiscreteTrendDO discrTrendDO = trendDO as DiscreteTrendDO;
                if ( discrTrendDO == null )
                {
                    discrTrendDO = new DiscreteTrendDO();
                    discrTrendDO.TrendType = TrendType.Discrete;
                    trendDO = discrTrendDO;
                }
                DiscreteRawTrendDO discrRawTrendDO = (DiscreteRawTrendDO)rawTrendDO;
                discrTrendDO.Value = discrRawTrendDO.Values[index];
                break;
            }

            // Null here only when the TrendType matched neither case and no object was passed in.
            if (trendDO != null)
            {
				trendDO.Time = rawTrendDO.Times[index];
				trendDO.Validity = rawTrendDO.Validities[index];
			}
        }
	}
}
