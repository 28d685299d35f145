/*
 * Groups the system's handbooks, each a collection of ISystemHandbookItem keyed by uint. Machine
 * states, regimes, diagnoses, messages and the other lists therefore share one item shape of short
 * text and colours. Besides the named properties, a string indexer returns a handbook by name, for
 * callers that hold only a handbook name rather than a property.
 */
namespace Zenledor.VD_SCADA_VCSLib {
  public interface ISystemHandbooks {
    ISystemItemCollection<uint, ISystemHandbookItem> MachineStates { get; }
    ISystemItemCollection<uint, ISystemHandbookItem> MachineRegimes { get; }
    ISystemItemCollection<uint, ISystemHandbookItem> SdkoStates { get; }
    ISystemItemCollection<uint, ISystemHandbookItem> ParameterStates { get; }
    ISystemItemCollection<uint, ISystemHandbookItem> RegionStates { get; }
    ISystemItemCollection<uint, ISystemHandbookItem> UnitTypes { get; }
    ISystemItemCollection<uint, ISystemHandbookItem> Recommendations { get; }
    ISystemItemCollection<uint, ISystemHandbookItem> Diagnoses { get; }
    ISystemItemCollection<uint, ISystemHandbookItem> Messages { get; }
    ISystemItemCollection<uint, ISystemHandbookItem> DiagnosisSeverities { get; }
    ISystemItemCollection<uint, ISystemHandbookItem> VibrationTechStates { get; }
    ISystemItemCollection<uint, ISystemHandbookItem> EcologyTechStates { get; }
    ISystemItemCollection<uint, ISystemHandbookItem> EnergyEficiencyTechStates { get; }
    ISystemItemCollection<uint, ISystemHandbookItem> MachineSteadyModes { get; }

    
    ISystemItemCollection<uint, ISystemHandbookItem> this[string handbookName] { get; }
  }
}
