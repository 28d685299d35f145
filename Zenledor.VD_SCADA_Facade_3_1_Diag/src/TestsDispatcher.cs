/*
 * Chooses the executor for the configured test type, connects the shared SCADA controller, runs
 * the test and disconnects. The constructor creates the controller and installs the static time
 * converter on SCADAController that TestParameters.ConvertTimeParams reads later. ExecuteTest
 * keeps a fixed order: executor setup, Connect, converter Update, time conversion and the test,
 * with Disconnect in a finally block.
 */
#region Using Directives

using System;
using System.Globalization;

using Zenledor.VD_SCADA_Facade_3_1;
#endregion

namespace Zenledor.VD_SCADA_Facade_3_1_Diag
{
	/// <summary>
	/// TestsDispatcher class implementation
	/// </summary>
	internal sealed class TestsDispatcher: IDisposable
	{
		private readonly TestParameters m_Parameters;
		
		private SCADAController m_Controller;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parameters">Testin parameters</param>
		public TestsDispatcher(TestParameters parameters)
		{
			m_Parameters = parameters;
			CultureInfo culture = new CultureInfo(1049);
			m_Controller = new SCADAController(culture);
			// Static assignment: the converter is shared process-wide, and each dispatcher created
			// replaces the previous one.
			SCADAController.TestServerLocalTimeConvert = new ServerLocalTimeConvert(m_Controller);
		}

		/// <summary>
		/// Free the resources
		/// </summary>
		public void Dispose()
		{
			m_Controller.Dispose();
		}
	
		/// <summary>
		/// Dispatch specified test according the configuration XML file
		/// </summary>
		internal void ExecuteTest()
		{
			ITestExecutor testExecutor;
			switch(m_Parameters.TestType)
			{
				case TestType.Blackbox:
					testExecutor = new ExecutorBlackboxTests();
					break;
				case TestType.DailyTrend:
					testExecutor = new ExecutorDailyTrendTests();
					break;
				case TestType.RetrospectiveTrend:
					testExecutor = new ExecutorRetrospectiveTrendTests();
					break;
				case TestType.Sdko2Config:
					testExecutor = new ExecutorSdko2ConfigTests();
					break;
				case TestType.LpbSrv:
					testExecutor = new ExecutorLpbSrvTests();
					break;
				case TestType.AppSrv:
					testExecutor = new ExecutorAppSrvTests();
					break;
				case TestType.ShortTrends:
					testExecutor = new ExecutorShortTrendTests();
					break;
				case TestType.ServerFiles:
					testExecutor = new ExecutorServerFileTests();
					break;
				case TestType.Reports:
					testExecutor = new ExecutorReportsTests();
					break;
				case TestType.SCADAController:
					testExecutor = new ExecutorSCADAControllerTests();
					break;
				case TestType.MessageJournal:
					testExecutor = new ExecutorMessageJournalTests();
					break;
				case TestType.EventLog:
					testExecutor = new ExecutorEventLogTests();
					break;
				// An unknown type throws here, before any connection is opened.
				default:
					throw new ArgumentException("Unsupported test type: " + m_Parameters.TestType);				
			}
			testExecutor.SetParameters(m_Controller, m_Parameters);
		
			// Connect sits outside the try, so a failed connect does not reach Disconnect.
			m_Controller.Connect(m_Parameters.Server, m_Parameters.Port);
			try
			{
				SCADAController.TestServerLocalTimeConvert.Update();
				// Times are converted only after Update has run on the connected controller, and
				// before the test reads them.
				m_Parameters.ConvertTimeParams();
				testExecutor.ExecuteTest();
			}
			finally
			{
				// Runs whether the test returns or throws; Dispose releases the controller itself
				// later.
				m_Controller.Disconnect();
			}
		}
	}
}
