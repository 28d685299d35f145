/*
 * Describes a tacho point by its suffix, its parameters keyed by long ID, and a list of device
 * maps, where regime points hold only one.
 */
using System.Collections.Generic;
using Zenledor.DomainObjects;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.VD_SCADA_VCSLib {
  public interface ITachoPointConfig: ISystemItem<uint> {
    string Suffix { get; }

    ISystemItemCollection<long, IParameterConfig> Parameters { get; }

    IList<Sdko2DeviceMap> DeviceMaps { get; }
  }
}
