using System;
using System.Runtime.InteropServices;

namespace Zenledor.DomainObjects {

/// <summary>
///  Тип записи архива Astd3
/// </summary>
    [ComVisible(true)]
    [Guid("4A31852A-9E3D-4699-BCD1-A284C0F2C5C2")]
    public enum Astd3DataFileTypes
    {
        /// <summary>
        /// These enumerations are COM-visible and stored as integers, so changing a value or a Guid
        /// breaks existing data and COM clients. Here 0 is DiagReport, so
        /// default(Astd3DataFileTypes) means DiagReport, not Undefined.
        /// </summary>
        Astd3DataFileTypeUndefined = -1,               // Not defined
        Astd3DataFileTypeDiagReport = 0,               // Данные прибора (без роутов)
        Astd3DataFileTypeInspection = 1,               // Денные осмотра и выбега
        Astd3DataFileTypeBlackBox = 2,                 // "Черный ящик" - данные БЯ
        Astd3DataFileTypeTrend = 3,                    // Trend data
        Astd3DataFileTypeRoute = 4,                    // Данные роута
        Astd3DataFileTypeSDKO2Inspection = 5,          // Данные осмотра и выбега старого формата (SDKO2 и более ранние)
        Astd3DataFileTypeVDEInspection = 6,            // Данные осмотра и выбега в vde формате
        /// <summary>
        /// The ASTD v2 members sit at 7 to 9 between ASTD v3 ones, so the numbers do not group by
        /// format.
        /// </summary>
        Astd2DataFileTypeBlackBox = 7,                 // "Черный ящик" - данные БЯ в формате ASTD v2
        Astd2DataFileTypeTrend = 8,                    // Trend data в формате ASTD v2
        Astd2DataFileTypeDiagReport = 9,               // Данные диагностики в формате ASTD v2
        Astd3DataFileTypeTrend64 = 10,                 // Trend data в формате ASTD v64
        Astd3DataFileTypeAPFDeviceData = 11,           // Данные APF последнего выбега/разбега
        Astd3DataFileTypeBumpTest = 12,                // Данные теста удара
        Astd3DataFileTypeBlackBox64 = 13,              // "Черный ящик" - данные БЯ в формате ASTD v64
        AIP = 14,                                      // Scanned sequentially by Astd3DataFilesBase (013)
        AIG = 15,                                      // Scanned sequentially by Astd3DataFilesBase (013)
    }

/// <summary>
/// Состояние системы диагностики
/// </summary>
    [ComVisible(true)]
    [Guid("9051AAAE-77BE-4FC8-873B-B1D9F289341F")]
    public enum AstdStateTypes
    {
        /// <summary>
        /// 0 is Functioning, so an uninitialised field reads as normal operation, not undefined.
        /// </summary>
        AstdStateTypeUndefined = -1,        // Состояние системы диагностики не определено
        AstdStateTypeFunctioning = 0,       // Работа нормальная
        AstdStateTypeFailure = 1,           // Отказ (но работа системы есть)
        AstdStateTypeNonoperability = 2,    // Неисправность (нет возможности вести работу)
    }

/// <summary>
/// Тип усреднения сигнала
/// </summary>
    [ComVisible(true)]
    [Guid("20691F60-0A06-4417-B532-77BEFCA59296")]
    public enum AverageTypes
    {
        /// <summary>
        /// No member has the value 0, so default(AverageTypes) is undeclared and the converter maps
        /// 0 to the fallback.
        /// </summary>
        AverageTypeUndefined = -1,     // Не определён
        AverageTypeLin = 1,            // Линейное  - Линейное усреднение с вычислением мгновенных значений
        AverageTypeExp = 2,            // Экспоненциальное  - Экспоненциальное усреднение с вычислением мгновенных значений
        AverageTypePeakHold = 3,       // Восстановление пиков  - Линейное усреднение. Для каждой ячейки спектра сохраняется максимальное значение спектра
        AverageTypeNegative = 4,       // Негативная история  - Экспоненциальное усреднение. Для каждой ячейки спектра сохраняется минимальное значение спектра
    }

/// <summary>
/// Тип полосы
/// </summary>
    [ComVisible(true)]
    [Guid("0FE2DA21-3F22-4D6D-A0E1-D53850C48D10")]
    public enum BandTypes
    {
        /// <summary>
        /// As in AverageTypes, 0 is not declared and converts to the fallback.
        /// </summary>
        BandTypeUndefined = -1,   // Не определена
        BandTypeAbsolute = 1,     // Absolute  - Абсолютная полоса
        BandTypeRelative = 2,     // Relative  - Относительная полоса
        BandTypeRelativePercent = 3,  // Относительная полоса в процентах
        BandTypeRemainder = 4,        // Остаток
    }

/// <summary>
/// Скорости передачи данных при обращении к устройствам (аппаратные или программные настройки устройств)
/// </summary>
    [ComVisible(true)]
    [Guid("9FB4BA66-515C-439c-990C-DB0A7CC8CAB6")]
    public enum BaudRates
    {
        /// <summary>
        /// Members equal their bit rate, so the int value is the rate in bits per second; e.g.
        /// (int)Bps9600 is 9600.
        /// </summary>
        BpsUndefined = -1,
        /// <summary>
        /// 0 is not a rate but a request to keep the previous setting.
        /// </summary>
        Bps0 = 0,   // Взять прежнее значение
        Bps300 = 300,
        Bps1200 = 1200,
        Bps2400 = 2400,
        Bps4800 = 4800,
        Bps9600 = 9600,     // Скорость, принятая по умолчанию
        Bps19200 = 19200,
        Bps38400 = 38400,
        Bps57600 = 57600,
        Bps115200 = 115200,
    }

/// <summary>
/// Нотация системы единиц измерения
/// </summary>
    [ComVisible(true)]
    [Guid("080EC11F-C295-4356-A1B8-D1836B690358")]
    public enum CalcNotations
    {
        /// <summary>
        /// No 0 member; 0 converts to the fallback.
        /// </summary>
        CalcNotationUndefined = -1,  // Не определен
        CalcNotationSi = 1,          // Метрическая система
        CalcNotationFps = 2,         // Английская система
    }

/// <summary>
/// Свойства вычисляемой составляющей осевого тренда
/// </summary>
    [ComVisible(true)]
    [Guid("53BFC7B9-ABAC-47d5-9AD8-A9EDE4DCAD27")]
    public enum CalculatedDestinationProperties
    {
        /// <summary>
        /// Implicit values 0, 1 and 2 with no -1 member. Inserting or reordering members renumbers
        /// them; Undefined is 2 here.
        /// </summary>
        ByDevice,
        ByProgram,
        Undefined,
    }

/// <summary>
/// Значения параметров перегрузки канала
/// </summary>
    [ComVisible(true)]
    [Guid("D3CA7F52-8C8D-41E1-83DC-D38A45EB4144")]
    public enum ChannelOverloadKinds
    {
        /// <summary>
        /// 0 is Fair, so the default means no overload.
        /// </summary>
        ChannelOverloadKindUndefined = -1,          // Не определен
        ChannelOverloadKindFair = 0,                // Отсутствует
        ChannelOverloadKindOverload = 1,            // Перегрузка
    }

/// <summary>
/// Состояние каналов системы диагностики
/// </summary>
    [ComVisible(true)]
    [Guid("E1B121CC-F915-48CB-979F-2A822FC595E1")]
    public enum ChannelStateTypes
    {
        /// <summary>
        /// 0 means not configured, which is distinct from -1, undefined.
        /// </summary>
        ChannelStateTypeUndefined = -1,   // Состояние канала не определено
        ChannelStateTypeNoConfig = 0,     // Нет значения (канал не настроен/ не задействован).
        ChannelStateTypeOK = 1,           // Фиксируем исправный канал
        ChannelStateTypeFailure = 2,      // Только для каналов не виброметрических активных (тахометрических и прочих) фиксируем неисправный канал
    }

/// <summary>
/// Тип канала
/// </summary>
    [ComVisible(true)]
    [Guid("E6FD8B4C-DD53-4707-A3A4-7C3F37EFE3F2")]
    public enum ChannelTypes
    {
        /// <summary>
        /// No 0 member; 0 converts to the fallback.
        /// </summary>
        UndefinedChannel = -1,      // Неопределённый тип канала
        VibroChannel = 1,           // Тип канала - виброканал
        TachoChannel = 2,           // Тип канала - тахоканал
        RegimeChannel = 3,          // Тип канала - фиксация параметров режима
    }

/// <summary>
/// Кол-во элементов в измерении
/// </summary>
    [ComVisible(true)]
    [Guid("97A881DE-DC35-4F35-9454-AF17AEBF1F9A")]
    public enum DataSizes
    {
        DataSizeUndefined = -1,   // Тип данных не определён
        DataSizeScalar = 1,       // Скалярный тип - в объекте DomainDataManager содержатся данные только для ячейки с индексом 0:0:0
        DataSizeArray = 2,        // Массив
    }

/// <summary>
/// Тип информации, содержащейся в устройстве
/// </summary>
    [ComVisible(true)]
    [Guid ("4E09A54E-03B0-4C58-80ED-257AFFBE2F1C")]
    public enum DataSourceTypes
    {
        /// <summary>
        /// -1 is what EnumerationConverter returns for an unknown stored device type.
        /// </summary>
        DataSourceInvalid = -1,       // Устройство не определено

        /// <summary>
        /// This is the initial value of OnlineDeviceProperties.DeviceType.
        /// </summary>
        DataSourceDefault = 1,        // Устройство по умолчанию (COM+)
        DataSourceGeneral = 2,        // Устройство (COM+)
        DataSourceCK1100 = 3,         // "Черный ящик" (COM+)
        DataSourceCK2300 = 4,         // Виброэкран Exe (COM+)
        DataSourceMB01 = 5,           // Мобильный (COM+)
        DataSourceCTD2060 = 6,        // Новый ТД RT2060 DLL C++
        DataSourceCTD2160 = 7,        // Новый ТД RT2160 DLL C++
        DataSourceCTD3168 = 8,        // Новый ТД RT3168 DLL C++
        DataSourceSTD500 = 9,         // СТД-500 DLL C++

        DataSourceSTD510 = 10,         // Новый СТД-500 DLL C++

        DataSourceSTD3300 = 11,       // Новый NTD Stand3300 DLL C++
        DataSourceCTD3064 = 12,       // Новый ТД VD3064 DLL C++
        DataSourceVirtualSCADA_3_0 = 13, // Виртуальный прибор, просматривает архив SCADA V.3.0 и ниже
        DataSourceSTD3300SingleChannel = 14,   // Одноканальный  TР Stand3000 DLL C++
        DataSourceSTD510Ver2 = 15,	    // nd510V2.dll C++
        DataSourceVirtualSCADA_3_1 = 16, // Виртуальный прибор, просматривает архив SCADA V.3.1
        DataSourceMV03M = 17,                       // Новый ТД MV-03M DLL C++
        DataSourceSTD1410 = 18                       // Новый ТД RT1410 DLL C++
    }

/// <summary>
/// Тип данных, содержащихся в измерениях
/// </summary>
    [ComVisible(true)]
    [Guid("D93D69CD-DC41-40C6-9586-B38BA553C257")]
    public enum DataTypes
    {
        /// <summary>
        /// No 0 member. The values follow neither type size nor order of size.
        /// </summary>
        DataTypeUndefined = -1, // Тип не определён
        DataTypeBoolean = 1,    // Bool - Логический тип
        DataTypeInteger = 2,    // Целочисленный тип, который соответствует int в C#/C++
        DataTypeFloat = 3,      // Тип, соответствующий float в C#/C++
        DataTypeDouble = 4,     // Тип, соответствующий double в C#/C++
        DataTypeByte = 5,       // Тип, соответствующий byte в C#/C++
        DataTypeInteger16 = 6,  // Целочисленный тип, который соответствует short в C#/C++
        DataTypeFileTime = 7,   // Дата и время в формате FileTime - Дата и время представляется как 64-разрядное количество интервалов в 100 нс
        /// <summary>
        /// WordParam lacks the DataType prefix but is a member like the others. Renaming it changes
        /// the name seen by COM clients and by Enum.ToString.
        /// </summary>
        WordParam = 8,          // Для обратной совместимости много-параметрических измерений - Ushort в C++ - два байта
        DataTypeUnsignedInteger = 9,    // Беззнаковый тип, который соответствует uint в C#
        DataTypeUnsignedInteger16 = 10, // Беззнаковый тип, который соответствует ushort в C#
        DataTypeSByte = 11,             // Знаковый байт, который соответствует sbyte в C#
        dtVar = 12,                     // Вариант (значение express-диагностики, 021 EdDataHelper)
    }

/// <summary>
/// Типы состояния соединения с устройством
/// </summary>
    [ComVisible(true)]
    [Guid("C69B4D57-9217-4e17-B59F-EBFAC0FE754F")]
    public enum DeviceConnectionStatus
    {
        /// <summary>
        /// 0 means no connection, so the default reads as disconnected.
        /// </summary>
        StatusUndefined = -1,   // Состояние соединения не определено
        StatusNoConnection = 0, // Устройство не подключено, связь с устройством отсутствует
        StatusConnected = 1,    // Устройство подключено, связь с устройством установлена
    }

/// <summary>
/// Перечисление типов устройств, которые обслуживает синоним
/// </summary>
    [ComVisible(true)]
    [Guid("8912C294-9D76-4692-8449-468BBBEDEABD")]
    public enum DeviceGroups
    {
        /// <summary>
        /// No 0 member; 0 converts to the fallback.
        /// </summary>
        UnknownDevices = -1,             // Не определено
        PortableDevices = 1,             // Портативные устройства
        OnlineDevices = 2,               // Устройства оперативного контроля
        ExtendedOnlineDevices = 3,       // Расширенные устройства оперативного контроля
    }

/// <summary>
/// Тип направления измерения (ориентация датчика)
/// </summary>
    [ComVisible(true)]
    [Guid("50E7D0FA-806F-4AEA-82DF-4BBC3AE2E568")]
    public enum DirectionTypes
    {
        /// <summary>
        /// Values start at 9 and skip 13 and 14, so those numbers convert to the fallback.
        /// DirectionNone (12) is a real member, separate from DirectionUndefined (-1).
        /// </summary>
        DirectionUndefined = -1, // Не определено
        DirectionHor = 9,   // Hor - Горизонтальное направление
        DirectionVert = 10, // Vert - Вертикальное направление
        DirectionAxial = 11,// Axial - Осевое направление
        DirectionNone = 12, // None - Не определено
        DirectionRadX = 15, // RadX - Радиальное направление X
        DirectionRadY = 16, // RadY - Радиальное направление Y
    }

/// <summary>
/// Тип группы события
/// </summary>
    [ComVisible(true)]
    [Guid("6F61B8FF-7CF8-43b0-9CC2-FF76B8B453DF")]
    public enum EventGroupTypes
    {
        EventGroupTypeUndefined = -1,   // Не определен
        EventGroupTypeMachineTechState = 1, // Техническое состояние механизма (обычное (нормально-критическое) или задачи безопасности)
        EventGroupTypeMachineMode = 2,      // Режим работы механизма
        EventGroupTypeSystemState = 3,      // Состояние системы диагностики SCADA - по-видимому, закладка на будущее
        EventGroupTypeSystemMode = 4,       // Режим работы SCADA - по-видимому, закладка на будущее
        EventGroupTypeDeviceState = 5,      // Техническое состояние ритмоконтроллера - по-видимому, закладка на будущее
        EventGroupTypeDeviceMode = 6,       // Режим работы ритмоконтроллера - по-видимому, закладка на будущее
        EventGroupTypeParamRegionState = 7, // Техническое состояние параметра - по-видимому, закладка на будущее
        EventGroupTypeMachineEvent = 8,     // "События (тревоги), сопровождающие работу" - в новой диагностической системе события требуют "расшифровки" в рекомендации (см. EventGroupTypeMachineRecommend)
        EventGroupTypeMachineRecommend = 9, // Рекомендации оператору - в новой диагностической системе рекомендации являются результатом "расшифровки" события и имеют более строгий формат
        EventGroupTypeMachineDiagnosis = 10,// Диагностика - в новой диагностической системе диагностика является результатом "расшифровки" события и имеют более строгий формат
        EventGroupTypeMachineRecomPrior = 11,// Рекомендации относительно "важности" - по-видимому, только для экспертной системы
    }

/// <summary>
/// Тип статуса события
/// </summary>
    [ComVisible(true)]
    [Guid("9EAF2399-6582-4acc-8F3D-41E2B4CA745C")]
    public enum EventStatusTypes
    {
        /// <summary>
        /// Low and high thresholds come in pairs: warning 3 and 4, alarm 5 and 6, danger 7 and 8.
        /// </summary>
        EventStatusTypeUndefined = -1,// Статус не определен
        EventStatusTypeInvalid = 1,   // Ошибка
        EventStatusTypePassive = 2,   // Все правила параметра выполняются
        EventStatusTypeLowWarning = 3,// Нарушение правила низкого порога предупреждения
        EventStatusTypeHighWarning = 4,//Нарушение правила высокого порога предупреждения
        EventStatusTypeLowAlarm = 5,  // Нарушение правила низкого порога тревоги
        EventStatusTypeHighAlarm = 6, // Нарушение правила высокого порога тревоги
        EventStatusTypeLowDanger = 7, // Нарушение правила низкого порога опасности
        EventStatusTypeHighDanger = 8,// Нарушение правила высокого порога опасности
        // Statuses of express diagnostics, read by 021 (MachineReportGen.Convert)
        Undefined = EventStatusTypeUndefined, In = 9, Beyond = 10, Before = 11, After = 12,
    }

/// <summary>
/// Код нарушения в отчёте об осмотре
/// </summary>
    [ComVisible(true)]
    [Guid("8975BE45-987B-4e93-BDA5-0BBE47D4570F")]
    public enum InspRepAssertCode
    {
        /// <summary>
        /// 0 is None. Numeric order does not follow the names: Danger is 5, after the change codes.
        /// </summary>
        Undefined = -1,
        None = 0,
        Alarm = 1,
        Warning = 2,
        AbsChng = 3,
        RelChng = 4,
        Danger = 5,
    }

/// <summary>
/// Тип узла в отчёте об осмотре
/// </summary>
    [ComVisible(true)]
    [Guid("278EF0BF-0CD7-4aa3-B60D-33D48AD01EDD")]
    public enum InspRepNodeType
    {
        /// <summary>
        /// No 0 member; 0 converts to the fallback.
        /// </summary>
        Undefined = -1,
        Organization = 1,
        Plant = 2,
        Division = 3,
        Shop = 4,
        Machine = 5,
    }

/// <summary>
/// Фильтр параметров в отчёте об осмотре
/// </summary>
    [Flags]
    [ComVisible(true)]
    [Guid("6F8985AD-6AAD-46c9-8CDE-484307D9AE63")]
    public enum InspRepParametersFilter
    {
        /// <summary>
        /// Undefined is -1, with all bits set, so Undefined.HasFlag(x) is true for every member.
        /// Combinations such as 1|8 = 9 have no name and fall back in EnumerationConverter.
        /// </summary>
        Undefined = -1,
        VibroParameters = 1,
        MachineSchema = 2,
        RegimeParameters = 4,
        MonitoringFormulas = 8,
    }

/// <summary>
/// Способ отображения имён точек в отчёте об осмотре
/// </summary>
    [ComVisible(true)]
    [Guid("CA618122-6C9A-4460-8F2A-086670718E6F")]
    public enum InspRepPointNamesFilter
    {
        Undefined = -1,
        ShortPointCode = 1,
        FullPointName = 2,
        PointNameCode = 3,
        PointCodeName = 4,
    }

/// <summary>
/// Статус прогноза в отчёте об осмотре
/// </summary>
    [ComVisible(true)]
    [Guid("E06318C6-00F1-4695-85F2-985DA78339BE")]
    public enum InspRepPrognosisStatus
    {
        /// <summary>
        /// 0 NoApply is a real status, so the default means not applicable.
        /// </summary>
        Undefined = -1,
        NoApply = 0,
        NoProgn = 1,
        PrognOk = 2,
    }

/// <summary>
/// Фильтр областей параметров в отчёте об осмотре
/// </summary>
    [ComVisible(true)]
    [Guid("C9D6B51C-B0F4-4f68-9246-B5FE3640E08E")]
    public enum InspRepRegionsFilter
    {
        Undefined = -1,
        AlarmsOnly = 1,
        All = 2,
    }

/// <summary>
/// Фильтр временного интервала в отчёте об осмотре
/// </summary>
    [ComVisible(true)]
    [Guid("476A8017-2BB3-472c-8A06-A30286E1B7C4")]
    public enum InspRepTimeIntervalFilter
    {
        /// <summary>
        /// The undefined member here is named LastMachineUndefined.
        /// </summary>
        LastMachineUndefined = -1,
        LastMachineInspection = 1,
        LastMachineData = 2,
        LastMachineDataInInterval = 3,
        LastMachineDataInRange = 4,
    }

/// <summary>
/// Тип ориентации линии трассы объекта
/// </summary>
    [ComVisible(true)]
    [Guid("B8FD99F8-C5CF-49e8-8F1F-BDFD9C1C41D1")]
    public enum LinkTypes
    {
        /// <summary>
        /// No 0 member; 0 converts to the fallback.
        /// </summary>
        LinkTypeUndefined = -1,   // Не определен
        LinkTypeOnOff = 1,        // Влияние отключения механизма
        LinkTypeCauseConseq = 2,  // Причинно-следственная связь
        LinkTypeComputedFrom = 3, // Получен из
        LinkTypeGroupping = 4,    // Группирующая линия трассы
    }

/// <summary>
/// Тип события механизма
/// </summary>
    [ComVisible(true)]
    [Guid("16E4ABAA-3158-4ea3-A513-BF1900D5ACDA")]
    public enum MachineEventTypes
    {
        /// <summary>
        /// Values run from 1 to 13 without gaps. New members must take unused numbers so stored
        /// events keep their meaning.
        /// </summary>
        MachineEventTypesUndefined = -1,    // Неопределённый тип события
        MachineEventTypeConfirmMsg = 1,     // Квитирование тревоги
        MachineEventTypeManualDataEnter = 2,// Ручной ввод данных
        MachineEventTypeInspection = 3,     // Осмотр
        MachineEventTypeSupervision = 4,    // Оперативный контроль
        MachineEventTypeDiagnostics = 5,    // Диагностика
        MachineEventTypeTrendDump24 = 6,    // Липкий тренд - архивный
        MachineEventTypeStopWay = 7,        // Выбег
        MachineEventOutOfRoute = 8,         // Ввод вне маршрута

        //2010.04.23 - для переносного прибора
        MachineEventTypeInspectionRoute = 9, // Маршруный осмотр

        MachineEventTypeLongSignal = 10,     // Длинный сигнал

        //2010.11.03 - для переносного прибора APF
        MachineEventTypePortableCoastDown = 11, // Данные выбега
        MachineEventTypePortableRunUp = 12,     // Данные разбега

        //2011.07.26 - для переносного прибора BumpTest
        MachineEventTypeBumpTest = 13,     // Данные теста удара
    }

/// <summary>
/// Тип режима работы механизма
/// </summary>
    [ComVisible(true)]
    [Guid("A0570D79-66E8-479f-AEDA-DB90228265E9")]
    public enum MachineRegimeTypes
    {
        MachineRegimeTypeUndefined = -1,   // Не определен
        /// <summary>
        /// 0 is Running, so an uninitialised regime reads as running.
        /// </summary>
        MachineRegimeTypeRunning = 0,      // Работает в рабочем режиме
        MachineRegimeTypeStopped = 1,      // Остановлен
        MachineRegimeTypeRunDown = 2,      // Выбег
        MachineRegimeTypeStartInProgress = 3,      // Start In Progress
        MachineRegimeTypeVarOpDuty = 4,    // Непрерывно переменный
        MachineRegimeTypeStatOpDuty = 5,   // Непрерывно постоянный
        MachineRegimeTypeUnknown = 6,      // Режим зафиксирован как неизвестный - возникает, если не применимо ни одно из правил (OperativeRule для режима). В состоянии package считается, что режим определен и значение MachineRegimeTypeUnknown будет возвращать метод GetMachineRegime(String) интерфейса IOutRegimeDetector
    }

/// <summary>
/// Тип состояния механизма (соответствует обычному регламенту)
/// </summary>
    [ComVisible(true)]
    [Guid("0F713AD0-CA2C-4a07-8DED-885CD9E58CDE")]
    public enum MachineStateTypes
    {
        /// <summary>
        /// Unknown (3) is numerically above Critical (2), so comparing values does not give a
        /// severity order.
        /// </summary>
        MachineStateTypeUndefined = -1,   // Не определёно
        MachineStateTypeFair = 0,         // Нормальное состояние (Fair) или состояние №2 (IRD for each Region)
        MachineStateTypeSerious = 1,      // Серьёзное состояние (Serious) или состояние №4 (IRD for each Region)
        MachineStateTypeCritical = 2,     // Критическое состояние (Critical) или состояние №5 (IRD for each Region)
        MachineStateTypeUnknown = 3,      // Неопределённое состояние (Unknown  или состояние №3 (IRD for each Region)
    }

/// <summary>
/// Тип области параметра
/// </summary>
    [ComVisible(true)]
    [Guid("A6DE6F00-04F4-4982-8A97-8B48EEF6CC7F")]
    public enum ParamRegionTypes
    {
        ParamRegionTypeUndefined = -1,   // Область не определена

        ParamRegionTypeAbsVal = 1,       // Абсолютная область параметра

        // Для всех типов определено абсолютное направление - что означает, что нарушения (NoNorm и т.п.)
        // должны восприниматься исходя из направления сравнения значения параметра и границы:
        // если направление левое, тогда значения параметра, меньшие заданной границы, являются нежелательными
        // и наоброт для направления правого.
        ParamRegionTypeAbsDiff = 2,      // Абсолютное отклонение параметра
        ParamRegionTypeRelDiff = 3,      // Относительное отклонение параметра
        ParamRegionTypeLifeRem = 4,      // Остаток ресурса
    }

/// <summary>
/// Тип маршрута
/// </summary>
    [ComVisible(true)]
    [Guid("84E42DF4-4F11-465E-BC83-A9AAB8729D04")]
    public enum RouteTypes
    {
        RouteTypeUndefined = -1,    // Тип маршрута не определен
        /// <summary>
        /// 0 is Other, so the default is a third-party route.
        /// </summary>
        RouteTypeOther = 0,         // Тип маршрута "Other" (обход сторонней системы)
        RouteTypeOur = 1,           // Тип маршрута "Our" (обход системы Диамант)
        RouteTypeMulti = 2,         // Тип маршрута "Multi" (многоточечный маршрут)
    }

/// <summary>
/// Типы событий, связанные с сохранением отдельных точек измерения. Определяет прежде всего, когда прибор
/// выдает запрос на сохранение отдельной точки в маршрутном режиме
/// </summary>
    [ComVisible(true)]
    [Guid("3016C407-44C2-409D-820D-85D83D330D74")]
    public enum SavedPointTypes
    {
        SavedPointTypeUndefined = -1,   // Неопределенное значение
        /// <summary>
        /// 0 is AllMeasured, which is also the default.
        /// </summary>
        SavedPointTypeAllMeasured = 0,  // Все измерено
        SavedPointTypeWithoutChannelOverload = 1,    // Все измерено без перегрузки канала
    }

/// <summary>
/// Тип объекта сегментации (категории объектов, выделяемых из всего объекта)
/// </summary>
    [ComVisible(true)]
    [Guid("AA230189-9C32-4560-BE12-F371513AF902")]
    public enum SegmentTypes
    {
        /// <summary>
        /// No 0 member; 0 converts to the fallback.
        /// </summary>
        SegmentTypeUndefined = -1,  // Не определен
        SegmentTypeShop = 1,        // Цех
        SegmentTypeStation = 2,     // Отделение
        SegmentTypeDepartment = 3,  // Участок
        SegmentTypeDivision = 4,    // Подразделение (не используется "как есть", синонимы - Сегмент, Свойство...)
    }

/// <summary>
/// Тип сигнала, которые измеряются системой диагностики
/// </summary>
    [ComVisible(true)]
    [Guid("CFA72AB1-3D6F-491F-87EC-CFC72237F95E")]
    public enum SignalTypes
    {
        /// <summary>
        /// No 0 member. Values run from 1 to 10 without gaps.
        /// </summary>
        SignalTypeUndefined = -1,// Не определен
        SignalTypeWave = 1,      // Сигнал амплитуда/время
        SignalTypeSpectrum = 2,  // Спектр
        SignalTypeEnSpectrum = 3,// Спектр огибающей
        SignalTypeParameter = 4, // Параметры
        SignalTypeRPM = 5,       // Обороты
        SignalTypeRegimeParameter = 6,   // Режимные параметры - параметры, автоматически фиксируемые системой диагностики, кроме оборотов (к ним же относятся параметры PRC, Lev и т.п.)
        SignalTypeLongSignal = 7,        // длинный сигнал

        SignalTypeEnvelope = 8,          // длинная огибающая удара

        //2011.07.26 - для переносного прибора BumpTest
        SignalTypeBumpTest = 9,               // Данные теста удара

        //2010.11.03 - для переносного прибора APF
        SignalTypeAPF_RunUpCoastDown_Data = 10   // Данные выбега/разбега от переносного прибора
    }
}
