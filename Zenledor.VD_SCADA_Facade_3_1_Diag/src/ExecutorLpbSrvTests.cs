/*
 * Runs one named diagnostic call against the SCADA controller and prints or saves what comes back.
 * SetParameters stores the controller and parameters and fills a table that maps upper-cased
 * function names to test methods, and ExecuteTest runs the entry named by Parameters.Function. The
 * ED test is a plain call-and-print. The other tests pass this object to the controller as the
 * callback sink: Data overloads print or store results, and EndOfData sets a manual-reset event on
 * which the test thread polls. The machine inspection test reads the bytes a callback stored once
 * that wait ends, then writes them to a file.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Zenledor.DomainObjects;

using Zenledor.VD_SCADA_Facade_3_1;
#endregion

namespace Zenledor.VD_SCADA_Facade_3_1_Diag
{
	/// <summary>
	/// Implements LpbSrv tests
	/// </summary>
	internal sealed class ExecutorLpbSrvTests : ITestExecutor,
		IAsyncOpEvents<Orbit>, IAsyncOpEvents<KeyValuePair<DateTime, byte[]>>, IAsyncOpEvents<KeyValuePair<DateTime, string>>
	{
		private TestParameters m_Parameters;
		private SCADAController m_Controller;

		private delegate void ExecuteTestDelegate();
		
		/// <summary>
		/// Keys are upper-cased at registration and looked up with the default case-sensitive
		/// comparer, so Function must already be upper case to match, e.g. "GETPOINTORBIT".
		/// </summary>
		private readonly Dictionary<string, ExecuteTestDelegate> m_TestDelegates = new Dictionary<string, ExecuteTestDelegate>();

		private const string MACHINE_INSPECTION_FILE_NAME_FORMAT = ".\\insp-{0}#{1}_{2:yyyyMMdd_HHmm}_{3}.dat";
		
		/// <summary>
		/// Manual reset keeps the event signalled after EndOfData until a test resets it, so a Set
		/// that lands before the wait begins is not lost.
		/// </summary>
		private readonly EventWaitHandle m_EndOfOperationEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

		/// <summary>
		/// Written by the byte-array Data callback and read by TestGetMachineInspection after the
		/// wait; a default key or a null value means nothing arrived.
		/// </summary>
		private KeyValuePair<DateTime, byte[]> m_InspectionData;

		/// <summary>
		/// Setup the parameters
		/// </summary>
		/// <param name="controller">SCADAController</param>
		/// <param name="parameters">Testing parameters</param>
		public void SetParameters(SCADAController controller, TestParameters parameters)
		{
			m_Controller = controller;
			m_Parameters = parameters;

			// Dictionary.Add throws on a duplicate key, so a second SetParameters call on the same
			// instance throws.
			m_TestDelegates.Add("GetED".ToUpper(), TestGetED);
			m_TestDelegates.Add("GetChannelWave".ToUpper(), TestGetChannelWave);
			m_TestDelegates.Add("GetPointOrbit".ToUpper(), TestGetPointOrbit);
			m_TestDelegates.Add("GetMachineInspection".ToUpper(), TestGetMachineInspection);
			m_TestDelegates.Add("CreateMachineInspection".ToUpper(), TestCreateMachineInspection);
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

		#region IAsyncOpEvents<Orbit> implementation

		public void Data(Orbit dataOrbit)
		{
			Console.WriteLine(dataOrbit);
		}

		#endregion

		#region IAsyncOpEvents<KeyValuePair<DateTime, byte[]>> implementation

		public void Data(KeyValuePair<DateTime, byte[]> inspectionData)
		{
			m_InspectionData = inspectionData;
		}

		#endregion

		#region IAsyncOpEvents<KeyValuePair<DateTime, string>> implementation

		public void Data(KeyValuePair<DateTime, string> insp)
		{
			Console.WriteLine("Inspection at {0} is saved to file: {1}", insp.Key, insp.Value);
		}

		#endregion

		#region IAsyncOpEvents<T> implementation (common)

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
			// No cancellation handler is offered, and assigned handlers are dropped.
			get { return null; }
			set { }
		}

		#endregion

		#region Tests

		private void TestGetED()
		{
			IEDRequest requestID = m_Controller.RegisterEDRequest((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, m_Parameters.Tags);
			
			IExpressDiagnostics ed = requestID.GetEDData();
			
			m_Controller.UnregisterEDRequest(requestID.RequestID);
			
			Console.WriteLine(ed.ToString());
		}

		private void TestGetChannelWave()
		{
			// Clearing the event first stops a signal left by an earlier operation from ending the
			// wait at once.
			m_EndOfOperationEvent.Reset();
			
			// The controller reports back through this object's callbacks, and the loop below
			// returns only after EndOfData has set the event, checking every 300 ms.
			m_Controller.RequestChannelWave((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, 
				(uint)m_Parameters.PointID, m_Parameters.Direction, this);
			
			while (!m_EndOfOperationEvent.WaitOne(300)) ;
		}

		private void TestGetPointOrbit()
		{
			m_EndOfOperationEvent.Reset();
			
			m_Controller.RequestPointOrbit((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, 
				(uint)m_Parameters.PointID, this);
			
			while (!m_EndOfOperationEvent.WaitOne(300)) ;
		}

		private void TestGetMachineInspection()
		{
			m_EndOfOperationEvent.Reset();
			
			m_Controller.RequestMachineInspection((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, this);
			
			while (!m_EndOfOperationEvent.WaitOne(300)) ;

			// With no timestamp or no bytes the method returns without writing a file or printing
			// anything.
			if (m_InspectionData.Key == default(DateTime) || m_InspectionData.Value == null)
			{
				return;
			}
			
			// With Server "srv1", ShopID 3 and MachineID 12 the name is
			// .\insp-srv1#3_<yyyyMMdd_HHmm>_12.dat in the working directory; File.Create
			// overwrites a file of the same name, such as one from another inspection in the same
			// minute.
			string fileName = string.Format(MACHINE_INSPECTION_FILE_NAME_FORMAT, m_Parameters.Server,
				m_Parameters.ShopID, m_InspectionData.Key, m_Parameters.MachineID);
			using (Stream fs = File.Create(fileName))
			{
				// MemoryStream wraps the received array, and WriteTo copies all of it into the
				// file stream.
				MemoryStream ms = new MemoryStream(m_InspectionData.Value);
				ms.WriteTo(fs);
			}
			
			Console.WriteLine(string.Format("Файл {0} сохранен", Path.GetFullPath(fileName)));
		}

		private void TestCreateMachineInspection()
		{
			m_EndOfOperationEvent.Reset();
			
			m_Controller.CreateMachineInspection((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, this);
			
			while (!m_EndOfOperationEvent.WaitOne(300)) ;
		}
	
		#endregion
	}
}
