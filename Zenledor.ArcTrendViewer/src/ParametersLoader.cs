using System;
using System.Collections.Generic;

using Zenledor.VD_SCADA_CommonGUI;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.ArcTrendViewer
{
    /// <summary>
    /// Загрузчик параметров из команднйо строки
    /// </summary>
    internal static class ParametersLoader
    {
        // Входные параметры командной строки 
        private const string SERVER_NAME_PARAMETER = "/Server:";
        /// <summary>
        /// Each switch is listed in s_CommandLineParameterNames. Required switches are also in
        /// s_RequiredParameterNames, and optional ones have a default in s_OptionalParameterNames.
        /// /Port: is in neither list, because it is checked below only for remote servers.
        /// </summary>
        private const string SERVER_PORT_PARAMETER = "/Port:";
        private const string SHOPID_PARAMETER = "/ShopID:";
        private const string MACHINENUM_PARAMETER = "/MachineNum:";
        private const string FAMILYID_PARAMETER = "/FamilyID:";
        private const string LANGUAGE_PARAMETER = "/Language:";
        private const string MAX_RANGE_PARAMETER = "/MaxRange:";

        // Значения по умолчанию 
        private const string MACHINENUM_DEFAULT_VALUE = "0";
        /// <summary>
        /// LANGUAGE_RU is declared below; the order of constants does not matter in C#.
        /// </summary>
        private const string LANGUAGE_DEFAULT_VALUE = LANGUAGE_RU;
        private const string MAX_RANGE_DAYS_DEFAULT_VALUE = "1";

        // Поддерживаемые языки 
        private const string LANGUAGE_RU = "ru";
        private const string LANGUAGE_EN = "en";


        /// <summary>
        /// Возвращает конфигурацию из параметров командной строки
        /// </summary>
        /// <param name="args">Входные параметры коммандной строки</param>
        /// <returns>Конфигурация</returns>
        public static ArcTrendViewerConfig LoadCommandLineParameters(IEnumerable<string> args)
        {
            // Загрузка всех объявленных параметров командной строки 
            var commandLineParameters = CommandLineParametersParser.Parse(args, s_CommandLineParameterNames, s_RequiredParameterNames, s_OptionalParameterNames);

            // Создание конфигурации и заполнение её значениями параметров командной строки 

            ArcTrendViewerConfig config = new ArcTrendViewerConfig();

            // Имя сервера 
            config.ConnectionServerName = commandLineParameters[SERVER_NAME_PARAMETER];
            // An empty or missing value throws ArgumentException, which Main turns into the usage
            // message.
            if (string.IsNullOrEmpty(config.ConnectionServerName))
                throw new ArgumentException(SERVER_NAME_PARAMETER);

            // Проверка на локальный порт 
            if (!SCADAController.IsLocalAddress(config.ConnectionServerName))
            {
                // Параметр порта в командной строке присутствует для подключения к удалённому серверу
                string portParameterValue;
                // Проверка на наличие параметра порта в командной строке, если решено, что сервер удалённый
                if (!commandLineParameters.TryGetValue(SERVER_PORT_PARAMETER, out portParameterValue))
                {
                    // На удалённом сервере, порт подключения обязательно должен присутствовать 
                    throw new ArgumentException(SERVER_PORT_PARAMETER);
                }
                // For a local server the port stays 0 and /Port: is ignored. ushort.Parse throws
                // FormatException on non-digits and OverflowException above 65535, and Main
                // catches both.
                config.ConnectionServerPort = ushort.Parse(portParameterValue);
            }

            // Стандартные парметры командной строки 
            string requiredParameterValue = commandLineParameters[SHOPID_PARAMETER];
            // uint.Parse rejects negative values such as /ShopID:-1 with OverflowException.
            uint shopID = uint.Parse(requiredParameterValue);
            config.ShopID = shopID;

            // Indexed directly, because every optional switch has a default in
            // s_OptionalParameterNames.
            requiredParameterValue = commandLineParameters[MACHINENUM_PARAMETER];
            uint machineNum = uint.Parse(requiredParameterValue);
            config.MachineNum = machineNum;

            requiredParameterValue = commandLineParameters[FAMILYID_PARAMETER];
            uint familyId = uint.Parse(requiredParameterValue);
            config.FamilyID = familyId;

            //внедрение параметра - диапазон просмотра трендов
            requiredParameterValue = commandLineParameters[MAX_RANGE_PARAMETER];
            // /MaxRange:7 gives a span of 7 days; without the switch the default "1" gives one
            // day.
            int maxRange = int.Parse(requiredParameterValue);
            config.MaxRange = new TimeSpan(maxRange, 0, 0, 0);


            // Stored as given; "ru" when the switch is absent.
            config.Language = commandLineParameters[LANGUAGE_PARAMETER];

            return config;
        }


        // Входные параметры командрой строки 
        private static readonly string[] s_CommandLineParameterNames =
            {   SERVER_NAME_PARAMETER
            ,   SERVER_PORT_PARAMETER
            ,   SHOPID_PARAMETER
            ,   MACHINENUM_PARAMETER
            ,   FAMILYID_PARAMETER
            ,   LANGUAGE_PARAMETER
            ,	MAX_RANGE_PARAMETER
            };

        /// <summary>
        /// Обязательные парамеры командной строки
        /// </summary>
        private static readonly string[] s_RequiredParameterNames =
            {   SERVER_NAME_PARAMETER
            ,   SHOPID_PARAMETER
            };

        /// <summary>
        /// Опциональные параметры командной строки 
        /// </summary>
        private static readonly KeyValuePair<string, string>[] s_OptionalParameterNames =
            {   new KeyValuePair<string, string>(MACHINENUM_PARAMETER, MACHINENUM_DEFAULT_VALUE)
            ,   new KeyValuePair<string, string>(FAMILYID_PARAMETER, uint.MaxValue.ToString())
            ,   new KeyValuePair<string, string>(LANGUAGE_PARAMETER, LANGUAGE_DEFAULT_VALUE)
            ,   new KeyValuePair<string, string>(MAX_RANGE_PARAMETER, MAX_RANGE_DAYS_DEFAULT_VALUE)
            };
    }
}
