/*
 * Starts the archive trend viewer and reads its configuration from the command line. If reading
 * fails with an argument, format or overflow error, it shows a usage message and exits. Otherwise
 * it hands FormCreator.CreateForm to Viewer.Run as the window factory, together with the language,
 * server, port and shop. Viewer supplies the services and the family type when it calls the
 * factory, and the factory adds the shop, machine, family ID and range taken from the
 * configuration.
 */
using System;
using System.Windows.Forms;

using Zenledor.VD_SCADA_CommonGUI;
using Zenledor.VD_SCADA_Facade_3_1;
using Zenledor.VD_SCADA_TrendView;
using Zenledor.VD_SCADA_ArcTrendView;


namespace Zenledor.ArcTrendViewer {

    internal static class Program {
        /// <summary>
        /// Main entry point.
        /// </summary>
        [STAThread]
        private static void Main() {
			ArcTrendViewerConfig config = null;

			// Взятие конфигурации из командной строки 
			try
			{
                // GetCommandLineArgs also returns the program path as its first element, and the
                // loader receives it along with the parameters.
                config = ParametersLoader.LoadCommandLineParameters(Environment.GetCommandLineArgs());
            }
            catch (ArgumentException)
            {
                // The loader throws this when the server name is empty, or when the server is
                // remote and /Port: is absent.
                ShowUsageInfo();
                return;
            }
            catch (FormatException)
            {
                // Comes from a Parse call on a non-numeric value, such as /ShopID:abc.
                ShowUsageInfo();
                return;
            }
            catch (OverflowException)
            {
                // Comes from a value outside its type's range, e.g. /Port:70000 above ushort's
                // 65535, or a negative /ShopID: for uint.
                ShowUsageInfo();
                return;
            }

            // Создание делегата "фабрики" окна
            FormCreator fc = new FormCreator(config);

            // Запуск окна просмотра
            Viewer.Run(fc.CreateForm, config.Language, config.ConnectionServerName, config.ConnectionServerPort, config.ShopID);
        }

        /// <summary>
        /// Отображение верного использования приложения 
        /// </summary>
        private static void ShowUsageInfo() {
            // The defaults listed here match the optional defaults the loader fills in.
            MessageForm.Show(null,
                            "Command-line parameters:\n" +
                            "/server:SERVER_NAME\n" +
                            "/port:PORT_NUM (requested for remote server)\n" +
                            "/shopID:SHOP_ID\n" +
                            "/machineNum:SELECTED_MACHINE_NUM (optional, default 0 - unselected)\n" +
                            "/familyID:SELECTED_CONFIGURATION_FAMILY_ID (optional, default UInt32.MaxValue - unselected)\n" +
                            "/language:LANGUAGE_NUM, where LANGUAGE_NUM is en for English and is ru for Russian (optional, default ru)\n" +
                            "/maxRange:DAYS (optional, default 1)", // Диапазон просматриваемых трендов
                            MessageType.Information);
        }

        /// <summary>
        /// Метод создания формы с явно заданными параметрами
        /// </summary>
        private static System.Windows.Forms.Form CreateForm(ISdko2Config config, ICfgService cfgService, ITrends trendSrc,
                            ITndViewEvents sink, IPropertiesStorage viewPropsStorage,
                            IPropertiesStorage userPropsStorage, uint shopID, uint machineID,
                            FamilyTypes familyType, uint familyID, TimeSpan maxRange)
        {
            // Switches the source to archived trends before the form is built on it.
            trendSrc.SetTrendsSource(TrendsSource.Archive);

            return new ArcTrendViewForm(config, cfgService, trendSrc, sink, viewPropsStorage, userPropsStorage, shopID, machineID, familyType, familyID, maxRange);
        }


		// Фабрика создания окон 
		private class FormCreator
        {
			// Максимально просматриваемый период трендов 
			private const int MAX_RANGE_DAYS = 1;


            public FormCreator(ArcTrendViewerConfig config)
            {
				// Keeping the configuration lets the instance method serve as a factory with
				// Viewer's parameter list while still supplying the command-line values.
				m_Config = config;
            }

			/// <summary>
			/// Метод создания формы
			/// </summary>
            public System.Windows.Forms.Form CreateForm(ISdko2Config config, ICfgService cfgService, ITrends trendSrc,
								ITndViewEvents sink, IPropertiesStorage viewPropsStorage,
								IPropertiesStorage userPropsStorage, FamilyTypes familyType)
            {
                // На всякий случай
                trendSrc.SetTrendsSource(TrendsSource.Archive);

                // The trend source has just been set to Archive; the shop, machine, family ID and
                // range come from the stored configuration, while every other argument comes from
                // the caller.
                return new ArcTrendViewForm(config, cfgService, trendSrc, sink, viewPropsStorage, userPropsStorage, m_Config.ShopID, m_Config.MachineNum, familyType, m_Config.FamilyID, m_Config.MaxRange);
            }

            private readonly ArcTrendViewerConfig m_Config;
        }
    }
}
