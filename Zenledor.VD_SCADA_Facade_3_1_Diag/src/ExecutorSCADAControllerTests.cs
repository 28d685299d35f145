/*
 * Asks the connected controller which of the listed interface types it implements and prints one
 * line per type. SetParameters registers the single upper-cased function name, and ExecuteTest
 * dispatches Parameters.Function to it, throwing ArgumentException for any other name.
 */
#region Using directives

using System;
using System.Collections.Generic;

using Zenledor.VD_SCADA_Facade_3_1;
#endregion

namespace Zenledor.VD_SCADA_Facade_3_1_Diag
{
	/// <summary>
	/// Implements SCADAController tests
	/// </summary>
	internal sealed class ExecutorSCADAControllerTests : ITestExecutor
	{
		private TestParameters m_Parameters;
		private SCADAController m_Controller;

		private delegate void ExecuteTestDelegate();

		private readonly Dictionary<string, ExecuteTestDelegate> m_TestDelegates = new Dictionary<string, ExecuteTestDelegate>();

		/// <summary>
		/// Setup the parameters
		/// </summary>
		/// <param name="controller">SCADAController</param>
		/// <param name="parameters">Testing parameters</param>
		public void SetParameters(SCADAController controller, TestParameters parameters)
		{
			m_Controller = controller;
			m_Parameters = parameters;
			
			m_TestDelegates.Add("CheckImplementationInterfaces".ToUpper(), TestCheckImplementationInterfaces);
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

		private void TestCheckImplementationInterfaces()
		{
			// Flags come back in the order of Interfaces, so idx addresses both lists; an empty
			// list prints nothing, and a false flag inserts a negation word before the final word.
			bool[] checkResult = m_Controller.CheckImplementationInterfaces(m_Parameters.Interfaces.ToArray());
			for (int idx = 0; idx < checkResult.Length; idx++)
			{
				Console.WriteLine(m_Parameters.Interfaces[idx].FullName + (checkResult[idx] ? String.Empty : " не") + " реализован");
			}
		}
	}
}
