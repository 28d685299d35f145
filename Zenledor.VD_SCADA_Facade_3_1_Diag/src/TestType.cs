namespace Zenledor.VD_SCADA_Facade_3_1_Diag
{
	/// <summary>
	/// Тип теста
	/// </summary>
	internal enum TestType
    {
        /// <summary>
        /// Zero is the enum default, so an unassigned TestType reads as Unknown.
        /// </summary>
        Unknown = 0,        //Неизвестный тест
        Blackbox = 1,       //Диагностика черного ящика

        DailyTrend = 2,     //Диагностика суточных трендов
        RetrospectiveTrend = 3, //Диагностика ретроспективных трендов
        
        Sdko2Config = 4,   //Просмотр конфигурации SDKO2Config
        LpbSrv = 5,         //Проврка настроек LpbSrv
        AppSrv = 6,         //Просмотр настроек AppSrv


        ShortTrends = 7,    //Диагностика коротких трендов

        ServerFiles = 8,    //Работа с файлами на сервере

        Reports = 9,        //Работа с Отчетами

        SCADAController = 10,   //Проверка правильности работы SCADAController

        MessageJournal = 11,    //Проверка системы сообщений

        EventLog = 12,          //Проверка работы функции журналирования сбытий на сервере

    }
}
