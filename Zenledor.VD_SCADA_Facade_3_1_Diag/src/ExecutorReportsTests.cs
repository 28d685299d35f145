/*
 * Runs report-related diagnostic calls against a SCADA controller, picked by function name.
 * SetParameters stores the controller and parameters and fills the name-to-delegate table, and
 * ExecuteTest then looks up the requested function and invokes it. The ASTD report test passes
 * this object as the callback sink and blocks until EndOfData sets the shared event.
 */
namespace Zenledor.VD_SCADA_Facade_3_1_Diag {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Diagnostics;
	using System.Threading;

	using Zenledor.VD_SCADA_Facade_3_1;

	/// <summary>
	/// Тестовая реализация взаимодействия с отчётами
	/// </summary>
	sealed class ExecutorReportsTests : ITestExecutor, IAsyncOpEvents<object>
	{
		private delegate void ExecuteTestDelegate();

		private readonly Dictionary<string, ExecuteTestDelegate> m_TestDelegates = new Dictionary<string, ExecuteTestDelegate>();

		private TestParameters m_Parameters;
		private SCADAController m_Controller;

		private readonly EventWaitHandle m_EndOfOperationEvent = new ManualResetEvent(false);

		#region ITestExecutor interface
		public void SetParameters(SCADAController controller, TestParameters parameters)
		{
			m_Controller = controller;
			m_Parameters = parameters;

			// Keys are upper-cased, and the default comparer is case-sensitive, so ExecuteTest
			// finds a test only when Function is upper-case, e.g. "GETSHIFTREPORT". A second
			// SetParameters call on the same instance throws on the duplicate keys.
			m_TestDelegates.Add("GetShiftReports".ToUpper(), TestGetShiftReportDates);
			m_TestDelegates.Add("GetShiftReport".ToUpper(), TestGetShiftReport);
			m_TestDelegates.Add("CreateAstdReport".ToUpper(), TestCreateAstdReport);
		}

		public void ExecuteTest()
		{
			if (!m_TestDelegates.ContainsKey(m_Parameters.Function))
				throw new ArgumentException(string.Format(@"Неизвестная функция для тестирования '{0}'", m_Parameters.Function));

			m_TestDelegates[m_Parameters.Function]();
		}
		#endregion //ITestExecutor interface

		#region Тестовые методы
		private void TestGetShiftReportDates()
		{
			IList<KeyValuePair<DateTime, string>> dates = m_Controller.GetShiftReports((uint)m_Parameters.ShopID);
			foreach (KeyValuePair<DateTime, string> kvp in dates) {
				// Each date is converted from UTC to server time before printing, followed by its
				// paired string.
				Console.WriteLine(SCADAController.TestServerLocalTimeConvert.UtcTimeToServerTime(kvp.Key).ToString() + @"  " + kvp.Value);
			}
		}
		private void TestGetShiftReport()
		{
			// File.Create overwrites ShiftReport.mht in the current directory. The report bytes
			// are written one at a time, and the file is closed before Process.Start opens it with
			// its associated viewer.
			using(Stream file = File.Create(".\\ShiftReport.mht")) {
				IList<byte> report = m_Controller.GetShiftReport((uint)m_Parameters.ShopID, m_Parameters.SliceTime);
				foreach(byte b in report)
					file.WriteByte(b);
			}
			Process.Start(".\\ShiftReport.mht");
			Console.WriteLine("Shift report view started");
		}
		public void Data(object dummy)
		{
			Console.WriteLine("ASTD report is created saccessfully");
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

		private void TestCreateAstdReport()
		{
			// Clears any signal left by an earlier run, so the wait below cannot end at once.
			m_EndOfOperationEvent.Reset();

			m_Controller.CreateAstdReport(m_Parameters.CommandLineParameters, this);
			// Waits in one-second slices with no upper limit, so it returns only after EndOfData;
			// ServerError prints the exception but does not set the event.
			while (!m_EndOfOperationEvent.WaitOne(1000)) { }
		}
		#endregion //Тестовые методы
	}
}
