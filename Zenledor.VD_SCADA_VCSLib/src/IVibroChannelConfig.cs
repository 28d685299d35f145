/*
 * Describes one channel of a vibro point: its direction, its unit type, its parameters, one device
 * map, and a back reference to the point that holds it.
 */
using Zenledor.DomainObjects;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.VD_SCADA_VCSLib {
  public interface IVibroChannelConfig: ISystemItem<uint> {
    DirectionTypes Direction { get; }
    UnitTypes UnitType { get; }
    ISystemItemCollection<long, IParameterConfig> Parameters { get; }

    Sdko2DeviceMap DeviceMap { get; }

    IVibroPointConfig VibroPoint { get; }
  }
}
