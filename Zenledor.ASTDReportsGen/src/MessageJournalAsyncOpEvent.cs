/*
 * Collects message journal records that arrive in batches through the IAsyncOpEvents callbacks
 * into one dictionary keyed by record id, so a thread can block until delivery ends and then read
 * them. Data merges each batch, ServerError records a failure after which further batches are
 * dropped, and EndOfData sets the manual-reset event that releases WaitForExecutionCompleted. Once
 * the wait returns, ServerException should be checked before DataFromServer is used, because a
 * failure leaves the dictionary partial or cleared.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.ASTDReportsGen
{
	class MessageJournalAsyncOpEvent : IAsyncOpEvents<Dictionary<UInt64, MessageJournalItemDO>>
	{
		/// <summary>
		/// Stays null until ServerError or a failed EndOfData sets it; once it is set, Data ignores
		/// every later batch.
		/// </summary>
		private Exception m_OperationException;        // Исключение выполнения запроса
		private readonly IDictionary<UInt64, MessageJournalItemDO> m_DataFromServer;    // Полученные записи журнала сообщений
		/// <summary>
		/// Manual-reset, so once set it stays signalled and every current or later wait returns at
		/// once.
		/// </summary>
		private readonly ManualResetEvent m_EndOfDataEvent;              // Сигналает о окончании получения данных

		/// <summary>
		/// Получает полученные данные для всех тегов
		/// </summary>
		public IDictionary<UInt64, MessageJournalItemDO> DataFromServer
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
		public MessageJournalAsyncOpEvent()
		{
			m_DataFromServer = new Dictionary<UInt64, MessageJournalItemDO>();
			m_OperationException = null;
			m_EndOfDataEvent = new ManualResetEvent(false);
		}

		#region IAsyncOpEvents Members
        
		/// <summary>
		/// Cancellation handlers are not stored: the getter always yields null and assignments are
		/// discarded.
		/// </summary>
		public System.EventHandler Cancel
		{
			get { return null; }
			set { }
		}

		public void Data(Dictionary<UInt64, MessageJournalItemDO> dataObject)
		{
			// After a reported error, new batches are not merged into a result that is already
			// failed.
			if ( m_OperationException != null )
				return;

			if ( dataObject == null )
				return;

			foreach ( KeyValuePair<UInt64, MessageJournalItemDO> keyValue in dataObject )
			{
				// The indexer overwrites rather than throwing on duplicates: if two batches both
				// carry key 5, the record from the later batch is kept.
				m_DataFromServer[keyValue.Key] = keyValue.Value;
			}
		}

		public void EndOfData()
		{
			// When Set reports failure, the operation is marked failed and the collected records
			// are dropped.
			if ( !m_EndOfDataEvent.Set() )
			{
				m_OperationException = new InvalidOperationException("RawTrendAsyncOpEvent: Not m_EndOfDataEvent.Set()");
				m_DataFromServer.Clear();
			}
		}

		/// <summary>
		/// Progress reports are accepted and ignored.
		/// </summary>
		public void Percent(byte percent)
		{
		}

		public void ServerError(Exception ex)
		{
			// Replaces any earlier exception and does not signal the event, so waiters keep
			// blocking until EndOfData is called.
			m_OperationException = ex;
		}

		#endregion

		/// <summary>
		/// Блокирует текущий поток, до тех пор пока не будет установлен флаг окончания получения данных
		/// </summary>
		public void WaitForExecutionCompleted()
		{
			// No timeout: the calling thread blocks until EndOfData sets the event.
			m_EndOfDataEvent.WaitOne();
		}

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

            if (trendDO != null)
            {
				trendDO.Time = rawTrendDO.Times[index];
				trendDO.Validity = rawTrendDO.Validities[index];
			}
        }
	}
}
