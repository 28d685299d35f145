/*
 * Exercises the controller's message journal functions by name and prints the results to the
 * console. SetParameters stores the controller and parameters and maps upper-cased function names
 * to test methods, which ExecuteTest selects through Parameters.Function. The confirmation and
 * non-confirmed queries are direct calls. The current-messages test polls an advise subscription
 * between two key presses. The filtered query hands this object to the controller as the callback
 * sink and waits on a manual-reset event that EndOfData sets.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Threading;

using Zenledor.VD_SCADA_Facade_3_1;
#endregion

namespace Zenledor.VD_SCADA_Facade_3_1_Diag
{
	/// <summary>
	/// Implements MessageJournal tests
	/// </summary>
	internal sealed class ExecutorMessageJournalTests : ITestExecutor, IAsyncOpEvents<Dictionary<ulong, MessageJournalItemDO>>
	{
		private TestParameters m_Parameters;
		private SCADAController m_Controller;

		private delegate void ExecuteTestDelegate();

		private readonly Dictionary<string, ExecuteTestDelegate> m_TestDelegates = new Dictionary<string, ExecuteTestDelegate>();

		private const string RECORD_SEPARATOR = "--------------------------------------------------------";

		private readonly EventWaitHandle m_EndOfOperationEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

		/// <summary>
		/// Setup the parameters
		/// </summary>
		/// <param name="controller">SCADAController</param>
		/// <param name="parameters">Testing parameters</param>
		public void SetParameters(SCADAController controller, TestParameters parameters)
		{
			m_Controller = controller;
			m_Parameters = parameters;
			
			// Add throws on a duplicate key, so a second SetParameters call on the same instance
			// throws; ExecuteTest compares case-sensitively against these upper-cased keys.
			m_TestDelegates.Add("ConfirmJournalMessage".ToUpper(), TestConfirmJournalMessage);
			m_TestDelegates.Add("ConfirmJournalMessages".ToUpper(), TestConfirmJournalMessages);
			m_TestDelegates.Add("GetCurrentJournalMessages".ToUpper(), TestGetCurrentJournalMessages);
			m_TestDelegates.Add("GetNonConfirmedJournalMessageIDs".ToUpper(), TestGetNonConfirmedJournalMessageIDs);
			m_TestDelegates.Add("GetJournalMessages".ToUpper(), TestGetJournalMessages);
		}

		/// <summary>
		/// Executes the test
		/// </summary>
		public void ExecuteTest()
		{
			if (!m_TestDelegates.ContainsKey(m_Parameters.Function))
			{
				throw new ArgumentException(string.Format("Неизвестная функция для тестирования '{0}'", m_Parameters.Function));
			}
			m_TestDelegates[m_Parameters.Function]();
		}
		
		/// <summary>
		/// MessageID is passed as stored, so an unset value arrives as ulong.MaxValue.
		/// </summary>
		private void TestConfirmJournalMessage()
		{
			m_Controller.ConfirmJournalMessage((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, m_Parameters.MessageID);
		}

		private void TestConfirmJournalMessages()
		{
			m_Controller.ConfirmJournalMessages((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, m_Parameters.MessageIDs);
		}

		private void TestGetCurrentJournalMessages()
		{
			Console.WriteLine("Для начала работы и для завершения работы нажмите любую клавишу");
			while(!Console.KeyAvailable)
			{
				Thread.Sleep(300);
			}
			// The start key has to be consumed here, or KeyAvailable would still be true and the
			// polling loop would stop after its first pass.
			Console.ReadKey(true);
			
			// The returned request ID ties every poll and the final unadvise to this subscription.
			uint requestID = m_Controller.AdviseJournalMessages((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID);
			
			for(;;)
			{
				// Each pass prints whatever the controller returns for the subscription, then
				// checks for a stop key and otherwise sleeps 300 ms.
				Dictionary<ulong, MessageJournalItemDO> data = m_Controller.GetCurrentJournalMessages(requestID);
				foreach(MessageJournalItemDO messageJournalItem in data.Values)
				{
					Console.WriteLine(messageJournalItem);
					Console.WriteLine(RECORD_SEPARATOR);				
				}
				
				if(Console.KeyAvailable)
				{
					Console.ReadKey(true);
					break;
				}

				Thread.Sleep(300);
			}
			
			// Ends the subscription after the stop key has been read.
			m_Controller.UnadviseJournalMessages(requestID);
		}

		private void TestGetNonConfirmedJournalMessageIDs()
		{
			// The result is keyed by machine number, and each entry maps a message ID to its state
			// begin time; TimeRange is passed as stored, so an unset range arrives as
			// TimeSpan.MaxValue.
			Dictionary<uint, Dictionary<ulong, DateTime>> res = m_Controller.GetNonConfirmedJournalMessageIDs((uint)m_Parameters.ShopID, m_Parameters.TimeRange);
			foreach (KeyValuePair<uint, Dictionary<ulong, DateTime>> machineMessages in res)
			{
				Console.WriteLine("Machine Number: " + machineMessages.Key);
				foreach (KeyValuePair<ulong, DateTime> messages in machineMessages.Value)
				{
					Console.WriteLine(string.Format("\tMessage ID: {0}, State Begin Time: {1}", messages.Key, messages.Value));
				}
			}
		}

		#region IAsyncOpEvents<Dictionary<ulong, MessageJournalItemDO>> implementation

		/// <summary>
		/// Called by the controller for each batch of the filtered query; entries print in the
		/// dictionary's enumeration order, each followed by the separator line.
		/// </summary>
		public void Data(Dictionary<ulong, MessageJournalItemDO> data)
		{
			foreach(MessageJournalItemDO messageJournalItem in data.Values)
			{
				Console.WriteLine(messageJournalItem);
				Console.WriteLine(RECORD_SEPARATOR);				
			}
		}

		public void EndOfData()
		{
			m_EndOfOperationEvent.Set();
		}

		public void Percent(byte percent)
		{
			Console.WriteLine(string.Format("{0}%", percent));
		}

		public void ServerError(Exception ex)
		{
			Console.WriteLine(ex);
		}

		public EventHandler Cancel
		{
			get { return null; }
			set { }
		}

		#endregion

		private void TestGetJournalMessages()
		{
			// Reset before the request so that only this query's EndOfData ends the 300 ms polling
			// wait below.
			m_EndOfOperationEvent.Reset();

			// MinTime and MaxTime have already been converted to UTC by ConvertTimeParams unless
			// they still hold their sentinels. RaiseTimeToType is Depth only when TimeRange was
			// set below TimeSpan.MaxValue; for example, one hour gives Depth with a one-hour
			// depth, while an unset range gives Infinity.
			MessageJournalFilter filter = new MessageJournalFilter
			{
				ShopID = (uint)m_Parameters.ShopID,
				MachineNum = (uint)m_Parameters.MachineID,
				ElementNums = m_Parameters.ElementIDs,
				SeverityIDs = m_Parameters.SeverityIDs,
				SourceIDs = m_Parameters.SourceIDs,
				RaiseTimeFrom = m_Parameters.MinTime,
				RaiseTimeTo = m_Parameters.MaxTime,
				OnlyNonConfirmed = m_Parameters.OnlyNonConfirmed,
				OnlyNonTerminated = m_Parameters.OnlyNonTerminated,
				Depth = m_Parameters.TimeRange,
				RaiseTimeToType = m_Parameters.TimeRange < TimeSpan.MaxValue ? MessageJournalTimeLimitTypes.Depth : MessageJournalTimeLimitTypes.Infinity,
			};
			
			// The call returns one flag per requested type in order, so index 0 answers for
			// IMessageJournalService2; when that flag is true the second query form is used,
			// otherwise the first.
			if (m_Controller.CheckImplementationInterfaces(new Type[] { typeof(IMessageJournalService2) })[0])
			{
				m_Controller.GetJournalMessages2(filter, this);
			}
			else
			{
				m_Controller.GetJournalMessages(filter, this);
			}
	
			while (!m_EndOfOperationEvent.WaitOne(300)) ;
		}
	}
}
