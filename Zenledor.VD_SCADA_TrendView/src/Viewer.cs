using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Zenledor.VD_SCADA_CommonGUI;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.VD_SCADA_TrendView
{
    /// <summary>
    /// Where the families offered in a trend window come from.
    /// </summary>
    public enum FamilyTypes
    {
        /// <summary>The parameter families of each machine's model.</summary>
        MachineModel,
    }

    /// <summary>
    /// The configuration of the shop that a trend window shows.
    /// </summary>
    public interface ICfgService
    {
        IList<Sdko2MachineDO> Machines { get; }
    }

    /// <summary>
    /// What a trend window reports to the program that runs it.
    /// </summary>
    public interface ITndViewEvents
    {
        void OnError(Exception error);
    }

    public delegate Form CreateFormHandler(ISdko2Config config, ICfgService cfgService, ITrends trendSrc, ITndViewEvents sink,
                                           IPropertiesStorage viewPropsStorage, IPropertiesStorage userPropsStorage,
                                           FamilyTypes familyType);

    /// <summary>
    /// Runs a trend window against a SCADA server.
    /// </summary>
    public static class Viewer
    {
        private const string VIEW_PROPERTIES_FILE_NAME = "TrendView.cfg";

        /// <summary>
        /// Sets the UI language ("en", else Russian), connects (port 0 for a local server), reads
        /// the shop's configuration, and runs the window that createForm builds. A failed
        /// connection or configuration request is shown in a message and ends the run.
        /// </summary>
        public static void Run(CreateFormHandler createForm, string language, string serverName, ushort port, uint shopID)
        {
            CultureInfo culture = CultureInfo.GetCultureInfo(string.Equals(language, "en", StringComparison.OrdinalIgnoreCase) ? "en-US" : "ru-RU");
            Thread.CurrentThread.CurrentUICulture = culture;
            Application.EnableVisualStyles();

            using (var controller = new SCADAController(culture))
            {
                Exception error = controller.Connect(serverName, port);
                if (error != null)
                {
                    s_Sink.OnError(error);
                    return;
                }
                var viewProps = new PropertiesXmlStorage(Path.Combine(Path.GetDirectoryName(Application.CommonAppDataPath), VIEW_PROPERTIES_FILE_NAME), true);
                var userProps = new PropertiesXmlStorage(Path.Combine(Path.GetDirectoryName(Application.LocalUserAppDataPath), VIEW_PROPERTIES_FILE_NAME), true);
                Form form = CreateForm(createForm, controller, shopID, viewProps, userProps);
                if (form != null)
                    Application.Run(form);
                controller.Disconnect();
            }
        }

        /// <summary>
        /// Reads the shop's configuration from the connected server and builds the window through
        /// createForm; an error is shown in a message, and null returned.
        /// </summary>
        public static Form CreateForm(CreateFormHandler createForm, SCADAController controller, uint shopID,
                                      IPropertiesStorage viewProps, IPropertiesStorage userProps)
        {
            try
            {
                var cfgService = new ShopConfiguration(controller.GetMachinesInfo(shopID));
                return createForm(controller, cfgService, controller, s_Sink, viewProps, userProps, FamilyTypes.MachineModel);
            }
            catch (Exception error)
            {
                s_Sink.OnError(error);
                return null;
            }
        }

        private static readonly ITndViewEvents s_Sink = new MessageViewEvents();

        private class ShopConfiguration : ICfgService
        {
            public ShopConfiguration(IList<Sdko2MachineDO> machines)
            {
                Machines = machines;
            }

            public IList<Sdko2MachineDO> Machines { get; private set; }
        }

        private class MessageViewEvents : ITndViewEvents
        {
            public void OnError(Exception error)
            {
                MessageForm.Show(Form.ActiveForm, error.Message, MessageType.Error, error);
            }
        }
    }
}
