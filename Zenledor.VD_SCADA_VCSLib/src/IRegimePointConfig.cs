/*
 * Describes a regime point: its suffix, unit and value types, its parameters keyed by long ID, and
 * a single device map.
 */
using Zenledor.DomainObjects;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.VD_SCADA_VCSLib {
  public interface IRegimePointConfig: ISystemItem<uint> {
    string Suffix { get; }

    UnitTypes UnitType { get; }
    ValueTypes ValueType { get; }

    ISystemItemCollection<long, IParameterConfig> Parameters { get; }

    Sdko2DeviceMap DeviceMap { get; }
  }
}
