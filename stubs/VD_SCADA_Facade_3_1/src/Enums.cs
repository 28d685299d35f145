// Stand-in for the VD-SCADA client facade (see README, "Stand-ins"): the enums of the facade.
// Where two callers spell a member differently, the second spelling is an alias of the first.
namespace Zenledor.VD_SCADA_Facade_3_1
{
    /// <summary>Server handbooks; the names of the configuration tool (028) are aliases.</summary>
    public enum HandbookTypes
    {
        UNKNOWN = 0,
        Recommendations = 1, Recommendation = Recommendations,
        States = 2, Machine = States,
        Regimes = 3, Regime = Regimes,
        ParameterStates = 4, Parameter = ParameterStates,
        RegionStates = 5, Region = RegionStates,
        Diagnoses = 6, Diagnosis = Diagnoses,
        UnitTypes = 7, Unit = UnitTypes,
        ValueTypes = 8,
        Directions = 9,
        SdkoStates = 10, DataAcquisition = SdkoStates,
        RegionTypes = 11,
        BooleanValues = 12,
        PdMethodicStateValues = 13,
        DiagnosisSeverities = 14, DiagnosisSeverity = DiagnosisSeverities,
        VibrationTechStates = 15, VibrationTechState = VibrationTechStates,
        EcologyTechStates = 16, EcologyTechState = EcologyTechStates,
        EnergyEficiencyTechStates = 17, EnergyEfficiencyTechState = EnergyEficiencyTechStates,
        MachineSteadyModes = 18, MachineSteadyMode = MachineSteadyModes,
        MessageJournalSources = 19, Message = MessageJournalSources,
    }

    /// <summary>Folders of the server's data files; sdftConfigurations is 028's name of Configuration.</summary>
    public enum ServerDataFileTypes
    {
        Inspection = 0,
        Configuration = 1, sdftConfigurations = Configuration,
        ClientData = 2,
        Reports = 3,
        MethodicsFolder = 4,
    }

    public enum LogEventType { Success = 0, Error = 1, Warning = 2, Information = 3 }

    public enum LogEventCategory { Prog = 0, Admin = 1, Service = 2 }

    /// <summary>Where trends come from; Archive and TS_REMOTE are the viewers' names.</summary>
    public enum TrendsSource { Server = 0, Archive = Server, UpdateTablesFirebird = 1, TS_REMOTE = UpdateTablesFirebird }

    public enum TrendType { Continuous = 0, TrendTypeContinue = Continuous, Discrete = 1 }

    public enum MessageJournalElementTypes { Machine = 0, TurboshaftEngine = 1, CentrifugalCompressor = 2, ASTD = 3 }

    public enum MessageJournalSeverityTypes { Information = 0, Warning = 1, Alarm = 2, SelfDiagnostic = 3 }

    public enum MessageJournalSourceTypes { VibroDiagnostics = 0, ParamDiagnostics = 1, EcologicalMonitoring = 2, System = 3 }

    public enum MessageJournalTimeLimitTypes { Infinity = 0, Depth = 1, MachineLocalTime = 2 }
}
