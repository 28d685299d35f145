/*
 * Console entry point for a diagnostic tool that calls one facade operation on a SCADA server and
 * prints the result. Main prints a banner, shows usage when no arguments are given, and otherwise
 * parses and validates the command line. It then builds a test dispatcher from the parsed
 * parameters and runs the selected test. The exit code reports the outcome: 0 on success, 1 when
 * only help was shown, and 2 when any exception escaped. The finally block disposes the dispatcher
 * whenever it was created, whether the test succeeded or threw.
 */
namespace Zenledor.VD_SCADA_Facade_3_1_Diag {
	using System;

	class Program {
		/// <summary>
		/// Usage text printed by ShowHelp. It lists the switches in /name:value form, then the
		/// operations grouped by area, each with the parameters it needs in square brackets.
		/// Doubled quotes inside the verbatim string print as single quote characters. The report
		/// group (GetShiftReports, GetShiftReport, CreateAstdReport) matches the names registered
		/// in ExecutorReportsTests, so a renamed operation has to be changed in both places.
		/// </summary>
		private const string m_Help =
@"Facade_Diag <параметры>
Входные параметры:
   /server:<строка> - сетевое имя сервера ВД-SCADA
   /port:<число> - порт подключения к серверу ВД-SCADA. При подключении к локальному серверу порт указывать не нужно.
   /function:<строка> - имя выполняемой операции
   /repeat:<число> - число повторений операции (-1 - бесконечно) НЕ РЕАЛИЗОВАНО!!! 
Параметры операций:
   /shopID:<число> - Идентификатор цеха
   /machineID:<число> - Идентификатор агрегата
   /modelID:<число> - Идентификатор модели агрегата
   /elementID:<число> - Идентификатор элемента
   /pointID:<число> - Идентификатор точки
   /sliceTime:<время> - Время сбора данных
   /tags:<строка> - Набор тегов, разделенных запятой
   /minTime:<время> - Начальное время
   /maxTime:<время> - Конечное время
   /requestTime:<время> - Время для запроса
   /timeRange:<длительность времени> - временной интервал
   /rarPeriod:<длительность времени> - период разреживания (<= 0 - разреживание не производится)
   /pointCount:<число> - Необходимое количество значений
   /direction:<строка> - Направление канала (VERT|HOR|AXIAL|X|Y)
   /handbookType:<строка> - Тип справочника (Recomendations|States|Regimes|ParameterStates|
       RegionStates|Diagnoses|UnitTypes|ValueTypes|Directions|SdkoStates|RegionTypes|
       BooleanValues|PDMethodicStateValues|DiagnosisSeverities|VibrationTechStates|
       EcologyTechStates|EnergyEficiencyTechStates|MachineSteadyModes|JournalMessageSources)
   /longPrognosis:<интервал времени> - Длинный прогноз
   /shortPrognosis:<интервал времени> - Короткий прогноз
   /interfaces:<строка> - Имена интерфейсов (полные и частичные) с учётом регистра, разделенные запятой
   /serverFileName:<строка> - Имя файла на сервере (абсолютный или относительный путь)
   /clientFileName:<строка> - Имя файла на клиенте (абсолютный или относительный путь)
   /serverDataFileType:<строка> - Тип файла сервера (Inspection|Configuration|ClientData|Reports)
   /messageID:<число> - Иденификатор сообщения диагностического журнала
   /messageIDs:<строка> - Набор иденификаторов сообщений диагностического журнала, разделенных запятой
   /elementIDs:<строка> - Элементы сообщений (Machine|TurboshaftEngine|CentrifugalCompressor|ASTD)
   /severityIDs:<строка> - Важности сообщений (Information|Warning|Alarm|SelfDiagnostic)
   /sourceIDs:<строка> - Источники сообщений (VibroDiagnostics|ParamDiagnostics|EcologicalMonitoring|System)
   /onlyNonConfirmed - Признак выбора только неподтвержденных сообщений 
   /onlyNonTerminated - Признак выбора только активных (не снятых) сообщений 
   /evLogSrc:<строка> - имя источника события, записываемого в журнал
   /evLogSrcDesc:<строка> - описание источника события, записываемого в журнал
   /logEvType:<строка> - тип события, записываемого в журнал (Success|Error|Warning|Information)
   /logEvCat:<строка> - категория события, записываемого в журнал (Prog|Admin)
   /logEvText:<строка> - текст события, записываемого в журнал
   /folder:<строка> - папка
   /filterPattern:<строка> - шаблон выбора
   /commandLineParameters:<строка> - параметры командной строки

Список операций [список необходимых параметров]:
Тестирование работы с черными ящиками:
   GetStopwayDates - Получить даты выбегов [shopID, machineID]
   GetVibroPointStopways - Получить выбеги виброточки [shopID, machineID, pointID, sliceTime]
   GetRegimePointStopways - Получить выбеги режимной точки [shopID, machineID, pointID, sliceTime]

Тестирование работы с текущим суточным трендом:
   GetDailyTrendStatistics - Получение статистики текущего суточного тренда [shopID, machineID]
   GetDailyParameters - Получение описаний параметров текущего суточного тренда для набора тегов [shopID, machineID, tags, minTime, maxTime]
   GetDailyTrends - Получение текущего суточного тренда для набора тегов [shopID, machineID, tags, minTime, maxTime, pointCount]
   GetDailyVibroPointParameters - Получение описаний текущего суточного тренда для виброточки [shopID, machineID, pointID, direction, minTime, maxTime]
   GetDailyVibroPointTrends - Получение текущего суточного тренда для виброточки [shopID, machineID, pointID, direction, minTime, maxTime, pointCount]
   GetDailyRegimePointParameters - Получение описаний текущего суточного тренда для режимной точки [shopID, machineID, pointID, minTime, maxTime]
   GetDailyRegimePointTrends - Получение текущего суточного тренда для режимной точки [shopID, machineID, pointID, minTime, maxTime, pointCount]
   GetDailyRawTrendsAbsInterval - Получение ""сырых"" данных текущего суточного тренда для набора тегов от начального до конечного времени [shopID, machineID, tags, minTime, maxTime, rarPeriod]
   GetDailyTrendsCsvArchive - Получение CSV-архива текущего сут. тренда для набора тегов [shopID, machineID, tags, minTime, maxTime]
   GetDailyTrendsFile - Получение файла текущего сут. тренда (по всему набору тегов) [shopID, machineID, minTime, maxTime]

Тестирование работы с ретроспективой трендов
   GetRetrospectiveTrendStatistics - Получение статистики ретроспективы [shopID, machineID]
   GetRetrospectiveParameters - Получение описаний трендов ретроспективы для набора тегов [shopID, machineID, tags, minTime, maxTime]
   GetRetrospectiveTrends - Получение ретроспективы для набора тегов [shopID, machineID, tags, minTime, maxTime, pointCount]
   GetRetrospectiveVibroPointParameters - Получение описаний ретроспективы трендов для виброточки [shopID, machineID, pointID, direction, minTime, maxTime]
   GetRetrospectiveVibroPointTrends - Получение ретроспективы для виброточки [shopID, machineID, pointID, direction, minTime, maxTime, pointCount]
   GetRetrospectiveRegimePointParameters - Получение описаний трендов ретроспективы для режимной точки [shopID, machineID, pointID, minTime, maxTime]
   GetRetrospectiveRegimePointTrends - Получение ретроспективы для режимной точки [shopID, machineID, pointID, minTime, maxTime, pointCount]
   GetRetrospectiveRawTrendsAbsInterval - Получение ""сырых"" данных ретроспективы для набора тегов от начального до конечного времени [shopID, machineID, tags, minTime, maxTime, rarPeriod]
   GetRetrospectiveTrendsCsvArchive - Получение CSV-архива ретро. трендов для набора тегов [shopID, machineID, tags, minTime, maxTime]

Тестирование работы с конфигурацией
   GetSystemInfo - Получение общей информации о системе
   GetShopView - Получение информации для отображения цеха [shopID]
   GetMachinesInfo - Получение конфигурации агрегатов [shopID]
   GetMachineWorkhours - Получение наработок агрегата [shopID, machineID]
   GetMachineElements - Получение информации о элементах агрегата [shopID, machineID]
   GetElementVibroPoints - Получение виброточек элемента [shopID, machineID, elementID]
   GetMachineRegimePoints - Получение списка режимных точек агрегата [shopID, machineID]
   GetMachineTachoPoints = Получение списка тахоточек агрегата [shopID, machineID]
   GetHandbooks - Получение справочника цеховой системы [handbookType]
   GetParameters - Получение описания параметров [shopID, machineID, tags]
   GetVibroPointParameters - Получение описания параметров виброточки [shopID, machineID, pointID, direction]
   GetRegimePointParameters - Получение описания параметров режимной точки [shopID, machineID, pointID]
   GetTachoPointParameters - Получение описания параметров тахоточки [shopID, machineID, pointID]
   GetMachineDiscreteTags - Получение дискретных тегов агрегата [shopID, machineID]
   GetVibroPointTags - Получение тегов параметров виброточки [shopID, machineID, pointID]
   GetRegimePointTags - Получение тегов параметров режимной точки [shopID, machineID, pointID]
   GetReportParameterAdditionalProperties - Получение словарей для параметров в отчёте [shopID, machineID]

Тестирование работы с СДД
   GetED - Получение текущего значения ЭД [shopID, machineID, tags]
   GetChannelWave - Получение волны по каналу [shopID, machineID, pointID, direction]
   GetPointOrbit - Получение волн по всем каналам точки [shopID, machineID, pointID]
   GetMachineInspection - Получение обследования агрегата [shopID, machineID]
   CreateMachineInspection - Создание обследования агрегата [shopID, machineID]

Тестирование работы со службой приложений
   GetShopState - Получение состояния цеха [shopID]

Тестирование получения ""короткого"" тренда
   GetCurrentRarTrend - Получение последней записи [shopID, machineID, tags]
   GetRarTrendAbsInterval - Получение записей от начального до конечного времени [shopID, machineID, tags, minTime, maxTime]
   GetRarTrendRelTime - Получение записей от/до времени на интервале [shopID, machineID, tags, requestTime, timeRange]

Тестирование работы с файлами сервера
   GetMachineModelMnemonicScheme - Получение мнемосхемы модели агрегата [modelID, clientFileName]
   GetShopMnemonicScheme - Получение мнемосхемы цеха [shopID, clientFileName]
   LoadFromFile - Чтение данных из файла на сервере [serverFileName, clientFileName]
   SaveToFile - Запись данных в файл на сервере [serverFileName, clientFileName]
   LoadFromServerDataFile - Чтение данных из файла данных сервера [serverFileName, clientFileName, serverDataFileType]
   SaveToServerDataFile - Запись данных в файл данных сервера [serverFileName, clientFileName, serverDataFileType]
   GetAstdFolderFileList - Получение списка файлов из заданной папки [serverDataFileType, folder, filterPattern]

Тестирование работы с отчётами:
   GetShiftReports - Получить список отчётов сменного инженера [shopID]
   GetShiftReport - Получить отчёт сменного инженера [shopID, sliceTime]
   CreateAstdReport - Создать отчёт [commandLineParameters]

Тестирование общей работы с сервером:
   CheckImplementationInterfaces - Проверка реализации на сервере списка интерфейсов [interfaces]

Тестирование работы с журналом диагностических сообщений:
   ConfirmJournalMessage - Квитировать сообщение в журнале [shopID, machineID, messageID]
   GetCurrentJournalMessages - Получить текущие сообщения из журнала [shopID, machineID]
   GetNonConfirmedJournalMessageIDs - Получить список идентификаторов неподтверждённых сообщений из журнала для цеха по агрегатам [shopID, timeRange]
   GetJournalMessages - Получить требуемые по фильтру сообщения журнала [shopID, machineID, elementIDs, severityIDs, sourceIDs, onlyNonConfirmed, onlyNonTerminated, minTime, maxTime, timeRange]   ConfirmJournalMessages - Квитировать сообщения в журнале [shopID, machineID, messageIDs]

Тестирование работы с журналом событий:
   WriteLogEvent - Запись события в журнал [evLogSrc, evLogSrcDesc, logEvType, logEvCat, logEvText]
";

		/// <summary>
		/// Banner that Main prints before checking any argument, so it appears on every run,
		/// including help-only runs and failed runs.
		/// </summary>
		private const string m_InfoMsg =
@"*******************************************************************************
*      Программа для тестирования фасада взаимодествия с ВД-SCADA             *
*                                                  (C)Zenledor, 2014         *
*******************************************************************************
";

		/// <summary>
		/// Returns 0 when the test finishes without an exception, 1 when there are no arguments,
		/// and 2 when parsing, validation, dispatcher construction or the test throws. A caller
		/// script can tell these three cases apart from the code alone.
		/// </summary>
		static int Main(string[] args)
		{
			// Declared outside the try block so that finally can reach it. It stays null when
			// parsing or validation throws, and finally then skips Dispose.
			TestsDispatcher testDispatcher = null;
			try {
				Console.WriteLine(m_InfoMsg);

				// With an empty argument list, no parsing is attempted: the help text is shown and
				// the run ends with code 1. The finally block still runs, but the dispatcher is
				// null.
				if (args.Length == 0) {
					ShowHelp();
					return 1;
				}

				// The parser holds the raw arguments, and its TestParameters are read only after
				// ParseParameters and CheckParameters have both returned. An exception from either
				// call goes straight to the catch block, and no dispatcher is created.
				CommandLineParser parser = new CommandLineParser(args);
				// Parsing has to come before CheckParameters, because validation works on the
				// values that parsing produced.
				parser.ParseParameters();
				parser.CheckParameters();

				// The dispatcher is built from the parsed parameters, so the function name and
				// operation arguments it sees are exactly those that passed CheckParameters.
				testDispatcher = new TestsDispatcher(parser.TestParameters);
				// The test prints its own output. Main reaches the completion message only if
				// ExecuteTest returns without an exception; for example, ExecutorReportsTests
				// throws ArgumentException for a function name it does not know, which turns into
				// exit code 2.
				testDispatcher.ExecuteTest();

				// Prints an empty line that separates the test output from the completion message.
				Console.WriteLine(string.Empty);
				Console.WriteLine(@"Вывод результата теста закончен");
				// The finally block still runs after this return, so the dispatcher is disposed
				// before the process exits with 0.
				return 0;
			}
			catch (Exception ex) {
				// Any exception type is caught here. Its message and stack trace are printed, but
				// inner exceptions are not printed separately.
				Console.WriteLine(@"Ошибка выполнения теста:");
				Console.WriteLine(ex.Message);
				Console.WriteLine(ex.StackTrace);
				// The dispatcher, if one was created, is disposed in finally before the process
				// exits with 2.
				return 2;
			}
			finally {
				// This null check covers runs that failed or ended before the dispatcher was
				// constructed, so Dispose is called only on a live instance.
				if (null != testDispatcher)
					testDispatcher.Dispose();
				testDispatcher = null;
			}
		}

		/// <summary>
		/// Called only when the argument list is empty; a run with invalid arguments goes through
		/// the catch block instead of showing help.
		/// </summary>
		private static void ShowHelp()
		{
			Console.WriteLine(m_Help);
		}
	}
}
