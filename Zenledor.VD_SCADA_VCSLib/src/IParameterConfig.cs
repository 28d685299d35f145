/*
 * Describes one parameter: its float value range, its signal, unit and value types, its warning
 * and alarm thresholds through Regions, and its device maps.
 */
using System.Collections.Generic;
using Zenledor.DomainObjects;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.VD_SCADA_VCSLib {
  public interface IParameterConfig: ISystemItem<long> {
    float MinValue { get; }
    float MaxValue { get; }
    SignalTypes SignalType { get;}
    UnitTypes UnitType { get;}
    ValueTypes ValueType { get; }
    IRegionsConfig Regions { get; }
    IList<Sdko2DeviceMap> DeviceMaps { get; }
  }
}
