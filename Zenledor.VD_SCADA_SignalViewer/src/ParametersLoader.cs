/*
 * Applies command-line switches to a SignalViewConfig and supplies the switch names, help texts
 * and defaults used by the startup code. s_CommandLineParameters pairs each switch with its help
 * text, and s_DefaultParameters gives the fallback values. Both are exposed as sequences, so the
 * same tables serve the usage screen and the parser. After parsing, LoadCommandLineParameters
 * copies every switch that is present onto the config. It reports whether any stored value
 * changed, so the caller knows whether to save the config again.
 */
using System.Collections.Generic;
using Zenledor.VD_SCADA_SignalView;

namespace Zenledor.VD_SCADA_SignalViewer
{
    internal static class ParametersLoader
    {
        #region Параметры командной строки

        /// <summary>Параметр программы: имя сервера</summary>
        private const string SERVER_NAME_PARAMETER = "/Server:";
        /// <summary>Параметр программы: имя сервера (описание)</summary>
        private const string SERVER_NAME_PARAMETER_DEF = "<имя сервера> - имя сервера в сети";
        /// <summary>Параметр программы: номер порта</summary>
        private const string SERVER_PORT_PARAMETER = "/Port:";
        /// <summary>Параметр программы: номер порта (описание)</summary>
        private const string SERVER_PORT_PARAMETER_DEF = "<номер порта> - номер порта доступа к серверу";
        /// <summary>Параметр программы: ид. цеха</summary>
        private const string SHOPID_PARAMETER = "/ShopID:";
        /// <summary>Параметр программы: ид. цеха (описание)</summary>
        private const string SHOPID_PARAMETER_DEF = "<ид. цеха> - числовой идентификатор цеха на предприятии";
        /// <summary>Параметр программы: номер агрегата</summary>
        private const string MACHINENUM_PARAMETER = "/MachineNum:";
        /// <summary>Параметр программы: номер агрегата (описание)</summary>
        private const string MACHINENUM_PARAMETER_DEF = "<номер агрегата> - номер текущего агрегата в цеху при запуске в режиме автосоединения";
        /// <summary>Параметр программы: язык пользовательского интерфейса</summary>
        private const string LANGUAGE_PARAMETER = "/Language:";
        /// <summary>Параметр программы: язык пользовательского интерфейса (описание)</summary>
        private const string LANGUAGE_PARAMETER_DEF = "<язык пользовательского интерфейса> \"ru\" - русский, \"en\" - английский";
        /// <summary>Параметр программы: папка с файлами обследований</summary>
        private const string INSPECTION_FILES_FOLDER_PARAMETER = "/InspectionFilesFolder:";
        /// <summary>Параметр программы: папка с файлами обследований (описание)</summary>
        private const string INSPECTION_FILES_FOLDER_PARAMETER_DEF = "<путь к папке> - папка с файлами обследований";
        /// <summary>Параметр программы: период автозапроса орбит и обследований</summary>
        private const string AUTO_REQUEST_PARAMETER = "/AutoRequestPeriodSec:";
        /// <summary>Параметр программы: период автозапроса орбит и обследований (описание)</summary>
        private const string AUTO_REQUEST_PARAMETER_DEF = "<период> - период автозапроса орбит или обследований в секундах";
        /// <summary>Параметр программы: настроить автоматическое подключение при запуске</summary>
        private const string AUTO_CONNECT_MODE = "/AutoConnectMode";
        /// <summary>Параметр программы: настроить автоматическое подключение при запуске (описание)</summary>
        private const string AUTO_CONNECT_PARAMETER_DEF = " - если задано, включение режима автосоединения с сервером";
        /// <summary>Параметр программы: максимальное число сигналов с сервера</summary>
        private const string MAX_SERVER_SIGNAL_COUNT = "/MaxServerSignalCount:";
        /// <summary>Параметр программы: максимальное число сигналов с сервера (описание)</summary>
        private const string MAX_SERVER_SIGNAL_COUNT_DEF = "<максимальное число сигналов с сервера> - максимальное число сигналов, полученных с сервера";
        /// <summary>Параметр программы: максимальное число каналов прибора</summary>
        private const string MAX_DEVICE_CHANNEL_COUNT = "/MaxDeviceChannelCount:";
        /// <summary>Параметр программы: максимальное число каналов прибора (описание)</summary>
        private const string MAX_DEVICE_CHANNEL_COUNT_DEF = "<максимальное число каналов прибора> - максимальное число виброканалов при просмотре обследования из прибора";
        /// <summary>Параметр программы: режим отображения описания параметров программы</summary>
        private const string HELP_MODE = "/?";
        /// <summary>Параметр программы: режим отображения описания параметров программы (описание)</summary>
        private const string HELP_MODE_DEF = " - отображение этой справки";

        /// <summary>
        /// Switches that take a value end with a colon, as in "/Server:", while the plain flags
        /// "/AutoConnectMode" and "/?" have none. The keys here must match the keys used by
        /// LoadCommandLineParameters, because the parsed dictionary is looked up with the same
        /// constants.
        /// </summary>
        private static readonly KeyValuePair<string, string>[] s_CommandLineParameters = new[]
            {
                new KeyValuePair<string, string>(SERVER_NAME_PARAMETER, SERVER_NAME_PARAMETER_DEF),
                new KeyValuePair<string, string>(SERVER_PORT_PARAMETER, SERVER_PORT_PARAMETER_DEF),
                new KeyValuePair<string, string>(SHOPID_PARAMETER, SHOPID_PARAMETER_DEF),
                new KeyValuePair<string, string>(MACHINENUM_PARAMETER, MACHINENUM_PARAMETER_DEF),
                new KeyValuePair<string, string>(LANGUAGE_PARAMETER, LANGUAGE_PARAMETER_DEF),
                new KeyValuePair<string, string>(INSPECTION_FILES_FOLDER_PARAMETER, INSPECTION_FILES_FOLDER_PARAMETER_DEF),
                new KeyValuePair<string, string>(AUTO_REQUEST_PARAMETER, AUTO_REQUEST_PARAMETER_DEF),
                new KeyValuePair<string, string>(AUTO_CONNECT_MODE, AUTO_CONNECT_PARAMETER_DEF),
                new KeyValuePair<string, string>(MAX_SERVER_SIGNAL_COUNT, MAX_SERVER_SIGNAL_COUNT_DEF),
                new KeyValuePair<string, string>(MAX_DEVICE_CHANNEL_COUNT, MAX_DEVICE_CHANNEL_COUNT_DEF),
                new KeyValuePair<string, string>(HELP_MODE, HELP_MODE_DEF),
            };
        /// <summary>
        /// Only the language has a default, which is LANGUAGE_RU. It can refer to a constant
        /// declared further down because C# constants do not depend on declaration order.
        /// </summary>
        private static readonly KeyValuePair<string, string>[] s_DefaultParameters = new[]
            {
                new KeyValuePair<string, string>(LANGUAGE_PARAMETER, LANGUAGE_RU),
            };

        /// <summary>
        /// Returns the whole table, so the help screen and the parser's name list both follow the
        /// same switch order.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> GetCommandLineParameters()
        { return s_CommandLineParameters; }

        /// <summary>
        /// The caller passes these defaults to both UsageInfo.Show and
        /// CommandLineParametersParser.Parse, so the help text and the parsing rules agree.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> GetDefaultParameters()
        { return s_DefaultParameters; }

        /// <summary>
        /// Reads the key with the dictionary indexer, which throws KeyNotFoundException if the
        /// language entry is missing.
        /// </summary>
        public static string GetLanguageParameter(Dictionary<string, string> parameters)
        { return parameters[LANGUAGE_PARAMETER]; }

        /// <summary>
        /// Overwrites only the config fields whose switch appears in the dictionary and leaves
        /// every other field as loaded. It returns true when at least one of those value-bearing
        /// switches differs from the current field.
        /// </summary>
        public static bool LoadCommandLineParameters(SignalViewConfig targetDO, Dictionary<string, string> parameters)
        {
            // Stays false if no value-bearing switch is present or if every given value equals the
            // stored one. In that case the caller skips saving the file.
            bool result = false;

            string serverName = null;
            // TryGetValue leaves the field untouched when the switch is absent, so the value from
            // the config file wins.
            if (parameters.TryGetValue(SERVER_NAME_PARAMETER, out serverName))
            {
                // Once result is true, || skips the comparison, but the assignment below still
                // runs. For example, a stored "localhost" with /Server:srv1 gives true, while
                // /Server:localhost gives false. The string comparison is by value.
                result = result || targetDO.ConnectionServerName != serverName;
                targetDO.ConnectionServerName = serverName;
            }

            string serverPortStr = null;
            if (parameters.TryGetValue(SERVER_PORT_PARAMETER, out serverPortStr))
            {
                // ushort.Parse throws FormatException for text such as "abc" and OverflowException
                // above 65535, for example "70000". The exception is not caught here, so it leaves
                // Main.
                ushort serverPort = ushort.Parse(serverPortStr);
                result = result || targetDO.ConnectionServerPort != serverPort;
                targetDO.ConnectionServerPort = serverPort;
            }

            string directoryPathString = null;
            if (parameters.TryGetValue(INSPECTION_FILES_FOLDER_PARAMETER, out directoryPathString))
            {
                // The path is compared as an exact string, so "C:\Data" and "C:\Data\" count as
                // different and trigger a save.
                result = result || targetDO.InspectionFilesFolder != directoryPathString; ;
                targetDO.InspectionFilesFolder = directoryPathString;
            }

            string shopIDStr = null;
            if (parameters.TryGetValue(SHOPID_PARAMETER, out shopIDStr))
            {
                // uint.Parse rejects negative input, so "-1" throws OverflowException rather than
                // wrapping around.
                uint shopID = uint.Parse(shopIDStr);
                result = result || targetDO.ShopID != shopID; ;
                targetDO.ShopID = shopID;
            }

            string machineNumStr = null;
            if (parameters.TryGetValue(MACHINENUM_PARAMETER, out machineNumStr))
            {
                uint machineNum = uint.Parse(machineNumStr);
                result = result || targetDO.MachineNum != machineNum; ;
                targetDO.MachineNum = machineNum;
            }

            string autoRequestStr = null;
            if (parameters.TryGetValue(AUTO_REQUEST_PARAMETER, out autoRequestStr))
            {
                // int.Parse accepts zero and negative periods, and no range check is applied here.
                int autoRequestPeriodSec = int.Parse(autoRequestStr);
                result = result || targetDO.AutoRequestPeriodSec != autoRequestPeriodSec;
                targetDO.AutoRequestPeriodSec = autoRequestPeriodSec;
            }

            string maxServerSignalCountStr = null;
            if (parameters.TryGetValue(MAX_SERVER_SIGNAL_COUNT, out maxServerSignalCountStr))
            {
                // The upper limit is stored as parsed, with no bounds check.
                int maxServerSignalCount = int.Parse(maxServerSignalCountStr);
                result = result || targetDO.MaxServerSignalCount != maxServerSignalCount;
                targetDO.MaxServerSignalCount = maxServerSignalCount;
            }

            string maxDeviceChannelCountStr = null;
            if (parameters.TryGetValue(MAX_DEVICE_CHANNEL_COUNT, out maxDeviceChannelCountStr))
            {
                // Uses the same pattern: the value is parsed, compared, then assigned.
                int maxDeviceSignalCount = int.Parse(maxDeviceChannelCountStr);
                result = result || targetDO.MaxDeviceChannelCount != maxDeviceSignalCount;
                targetDO.MaxDeviceChannelCount = maxDeviceSignalCount;
            }

            // This line runs on every call, so leaving out the flag turns auto-connect off even if
            // the file had it on. The flag never affects the return value, so changing only this
            // flag does not by itself cause a save.
            targetDO.AutoConnectMode = parameters.ContainsKey(AUTO_CONNECT_MODE);    // {true/false}

            return result;
        }

        #endregion

        #region Языки
        /// <summary>
        /// Program.SetCurrentThreadUICulture compares against LANGUAGE_EN ignoring case, and any
        /// other value is treated as Russian.
        /// </summary>
        public const string LANGUAGE_RU = "ru";
        public const string LANGUAGE_EN = "en";
        #endregion
    }
}
