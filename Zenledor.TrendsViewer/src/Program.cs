/*
 * Entry point of the trends viewer. It builds the configuration from the command line, or shows a
 * usage message and exits if that fails. Otherwise it passes Viewer.Run a form factory together
 * with the language, server, port and shop settings. The factory is FormCreator.CreateForm bound
 * to the parsed configuration, so the form also receives machine, family, folder and server values
 * that Viewer.Run is not given directly.
 */
using System;
using System.Windows.Forms;
using Zenledor.VD_SCADA_Facade_3_1;
using Zenledor.VD_SCADA_CommonGUI;
using Zenledor.VD_SCADA_TndView;
using Zenledor.VD_SCADA_TrendView;

namespace Zenledor.TrendsViewer
{
	static class Program
	{
		/// <summary>
		/// Основная точка входа приложения.
		/// </summary>
		[STAThread]
		static void Main()
		{

			// разбор параметров командной строки
			TrendsViewerConfig trendsViewerConfig = null;
			// These three catches cover the exceptions the loader raises for missing, malformed or
			// out-of-range values; any other exception propagates.
			try
			{
				trendsViewerConfig = ParametersLoader.LoadCommandLineParameters(Environment.GetCommandLineArgs());
			}
			catch (ArgumentException)
			{
				ShowUsageInfo();
				return;
			}
			catch (FormatException)
			{
				ShowUsageInfo();
				return;
			}
			catch (OverflowException)
			{
				ShowUsageInfo();
				return;
			}

			var formCreator = new FormCreator(trendsViewerConfig);

			// CreateForm is passed as a delegate, so the form is built only when Viewer.Run calls
			// it with its services.
			Viewer.Run(formCreator.CreateForm, trendsViewerConfig.Language, 
				trendsViewerConfig.ConnectionServerName, trendsViewerConfig.ConnectionServerPort, 
				trendsViewerConfig.ShopID);
		}

		private static void ShowUsageInfo()
		{
			MessageForm.Show(null, "Command-line parameters:\n" +
				"/server:SERVER_NAME\n" +
				"/port:PORT_NUM (requested for remote server)\n" +
				"/shopID:SHOP_ID\n" +
				"/machineNum:SELECTED_MACHINE_NUM (optional, default 0 - unselected)\n" +
				"/familyID:SELECTED_CONFIGURATION_FAMILY_ID (optional, default UInt32.MaxValue - unselected)\n" +
				"/language:LANGUAGE_NUM, where LANGUAGE_NUM is en for English and is ru for Russian (optional, default ru)\n" +
				"/trendFilesFolder:FOLDER for created trend files"
				, MessageType.Information, null);
		}

		private class FormCreator
		{
			/// <summary>
			/// Passed to the form as TimeSpan(1, 0, 0, 0), which is one day.
			/// </summary>
			private const int MAX_RANGE_DAYS = 1;
			private readonly TrendsViewerConfig m_Config;

			public FormCreator(TrendsViewerConfig config)
			{
				m_Config = config;
			}

			public Form CreateForm(ISdko2Config config, ICfgService cfgService, ITrends trendSrc, ITndViewEvents sink,
				IPropertiesStorage viewPropsStorage, IPropertiesStorage userPropsStorage
				, FamilyTypes familyType)
			{
				// The source is switched to remote before trendSrc is handed to the form.
				trendSrc.SetTrendsSource(TrendsSource.TS_REMOTE);

				return new Trend24ViewForm(config, cfgService, trendSrc, sink, viewPropsStorage, userPropsStorage,
											m_Config.ShopID, m_Config.MachineNum, familyType, m_Config.FamilyID,
											new TimeSpan(MAX_RANGE_DAYS, 0, 0, 0), m_Config.TrendFilesFolder,
											m_Config.ConnectionServerName);
			}
		}
	}
}
