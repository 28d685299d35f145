/*
 * Starts the signal viewer. It creates a default config file if none exists, then loads it and
 * lets command-line switches override it. It saves the file again only when a switch changed a
 * value, and sets the UI culture before creating the main form. Later config changes raised by the
 * form are written back to the same file. A global handler shows any unhandled exception, then
 * ends the process.
 */
using System.IO;
using System.Collections.Generic;

using Zenledor.VD_SCADA_SignalView;
using Zenledor.VD_SCADA_CommonGUI;

namespace Zenledor.VD_SCADA_SignalViewer
{
    internal static class Program
    {
        #region Файлы
        /// <summary>
        /// Each of these paths is placed in the parent folder of CommonAppDataPath through the
        /// "..\" segment.
        /// </summary>
        private static readonly string s_PropertiesStorageFileName = Path.Combine(System.Windows.Forms.Application.CommonAppDataPath, @"..\SignalViewer.cfg");

        private static readonly string s_ConfigFileName = Path.Combine(System.Windows.Forms.Application.CommonAppDataPath, @"..\SignalViewer.xml");

        /// <summary>
        /// Path.GetFullPath in GetDefaultConfiguration resolves the "..\" segment before the path
        /// is stored.
        /// </summary>
        private static readonly string s_DefaultInspectionFileFolderPath = Path.Combine(System.Windows.Forms.Application.CommonAppDataPath, @"..\Inspections");
        #endregion

        #region Дефолтные настройки
        private const string LANGUAGE_EN_US = "en-US";
        private const string LANGUAGE_RU_RU = "ru-RU";

        /// <summary>
        /// The DEFAULT_* values are used only when no config file exists yet. After that, the file
        /// and the switches decide.
        /// </summary>
        private const string DEFAULT_SERVER_NAME = "localhost";
        private const ushort DEFAULT_SERVER_PORT = 4100;
        private const uint DEFAULT_SHOP_ID = 38;
        private const uint DEFAULT_MACHINE_NUM = 1;
        private const int DEFAULT_AUTO_REQUEST_PERIOD_SEC = 60;

        /// <summary>
        /// Builds the initial config that is saved when the config file is missing. Fields not set
        /// here keep whatever SignalViewConfig's constructor gives them.
        /// </summary>
        private static SignalViewConfig GetDefaultConfiguration()
        {
            SignalViewConfig result = new SignalViewConfig();

            result.ConnectionServerName = DEFAULT_SERVER_NAME;
            result.ConnectionServerPort = DEFAULT_SERVER_PORT;
            result.InspectionFilesFolder = Path.GetFullPath(s_DefaultInspectionFileFolderPath);
            result.ShopID = DEFAULT_SHOP_ID;
            result.MachineNum = DEFAULT_MACHINE_NUM;
            result.AutoRequestPeriodSec = DEFAULT_AUTO_REQUEST_PERIOD_SEC;

            return result;
        }
        #endregion

        /// <summary>
        /// Stays null until the form is built. The exception handler relies on this to know whether
        /// a window can own the error dialog.
        /// </summary>
        private static SignalViewForm s_MainForm = null;

        [System.STAThread]
        private static void Main()
        {
            System.AppDomain.CurrentDomain.UnhandledException += new System.UnhandledExceptionEventHandler(AppDomainExceptionEventHandler);
            // ThrowException routes UI-thread exceptions to the AppDomain handler above. Windows
            // Forms requires this call before any window is created.
            System.Windows.Forms.Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.ThrowException);

            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

            string[] commandLineArgs = System.Environment.GetCommandLineArgs();
            // Scans the raw arguments for an exact "/?" before any file or folder is touched, so
            // asking for help leaves the disk unchanged.
            if (System.Array.Exists<string>(commandLineArgs, clArg => { return clArg == "/?"; }))
            {
                UsageInfo.Show("Утилита просмотра сигналов - параметры запуска:", 
                                ParametersLoader.GetCommandLineParameters(),
                                null,
                                ParametersLoader.GetDefaultParameters());
                return;
            }

            #region Подготовка

            // Writing defaults first means LoadConfiguration always finds a file on the first run.
            if (!File.Exists(s_ConfigFileName))
            { SignalViewerConfigController.SaveConfiguration(s_ConfigFileName, GetDefaultConfiguration()); }

            SignalViewConfig viewConfig = SignalViewerConfigController.LoadConfiguration(s_ConfigFileName);

            // CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(viewConfig.InspectionFilesFolder))
            { Directory.CreateDirectory(viewConfig.InspectionFilesFolder); }

            // Only the switch names are passed to the parser, without their help texts, and the
            // defaults supply the language when it is not given.
            Dictionary<string, string> paramDict = CommandLineParametersParser.Parse(commandLineArgs,
                                                                                     GetCommandLineParameterNames(ParametersLoader.GetCommandLineParameters()),
                                                                                     null,
                                                                                     ParametersLoader.GetDefaultParameters());
            bool viewConfigChanged = ParametersLoader.LoadCommandLineParameters(viewConfig, paramDict);
            if (viewConfigChanged)
            { SignalViewerConfigController.SaveConfiguration(s_ConfigFileName, viewConfig); }

            // These flags are set after the possible save. They are applied to the in-memory
            // config handed to the form.
            viewConfig.ChangeableFieldFlags = SignalViewConfig.ChangeableFields.ShopID | SignalViewConfig.ChangeableFields.MachineNum |
                                             SignalViewConfig.ChangeableFields.Server | SignalViewConfig.ChangeableFields.Port |
                                             SignalViewConfig.ChangeableFields.ConnectionMode;

            string language = ParametersLoader.GetLanguageParameter(paramDict);

            // The culture must be set before SignalViewForm is constructed, because its resources
            // are looked up using CurrentUICulture.
            SetCurrentThreadUICulture(language);

            PropertiesXmlStorage propertiesStorage = new PropertiesXmlStorage(s_PropertiesStorageFileName, true);

            s_MainForm = new SignalViewForm(viewConfig, propertiesStorage as IPropertySetsPermanentStorage);
            // Removing the handler before adding it ensures it is attached exactly once.
            s_MainForm.SignalViewConfigChanged -= OnSignalViewConfigChanged;
            s_MainForm.SignalViewConfigChanged += OnSignalViewConfigChanged;

            #endregion

            System.Windows.Forms.Application.Run(s_MainForm);
        }

        /// <summary>
        /// Any case of "en", such as "EN", selects en-US. Every other value, including "de",
        /// selects ru-RU.
        /// </summary>
        private static void SetCurrentThreadUICulture(string language)
        { System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfoByIetfLanguageTag(language.Equals(ParametersLoader.LANGUAGE_EN, System.StringComparison.CurrentCultureIgnoreCase) ? LANGUAGE_EN_US : LANGUAGE_RU_RU); }

        /// <summary>
        /// Saves the changed config, which the form passes in the event arguments, over the same
        /// file read at startup.
        /// </summary>
        private static void OnSignalViewConfigChanged(object sender, SignalViewControl.SignalViewConfigEventArgs e)
        { SignalViewerConfigController.SaveConfiguration(s_ConfigFileName, e.ChangedConfig); }

        /// <summary>
        /// Lazily yields only the keys, for example "/Server:" and "/Port:", dropping the help
        /// texts.
        /// </summary>
        private static IEnumerable<string> GetCommandLineParameterNames(IEnumerable<KeyValuePair<string, string>> clParams)
        {
            foreach (var clParam in clParams)
            { yield return clParam.Key; }
        }

        /// <summary>
        /// If a live main form is owned by another thread, the handler re-invokes itself on the UI
        /// thread and returns. It then shows the error with the form as owner, or with no owner
        /// before the form exists or after it is disposed, and finally stops the process.
        /// </summary>
        private static void AppDomainExceptionEventHandler(object sender, System.UnhandledExceptionEventArgs args)
        {
            System.Windows.Forms.Form paramForm = s_MainForm;
            if (paramForm != null && paramForm.IsDisposed)
                paramForm = null;
            if (paramForm != null && paramForm.InvokeRequired)
            {
                s_MainForm.Invoke(new System.UnhandledExceptionEventHandler(AppDomainExceptionEventHandler), sender, args);
                return;
            }

            string[] messageLines = new string[]
                                    {
                                        ResourceLoaderStr.GetString("errUnexpectedError"),
                                        string.Empty,
                                        ((System.Exception)args.ExceptionObject).Message,
                                        string.Empty,
                                        ResourceLoaderStr.GetString("errUnexpectedErrorAdvice"),
                                    };
            MessageForm.Show(paramForm, messageLines, MessageType.Error, args.ExceptionObject);

            System.Windows.Forms.Application.Exit();
            // Kill runs after Application.Exit, so the process ends even if other threads are
            // still running.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }
}
