/*
 * Describes one machine: its model, elements, tacho and regime points, parameter families, view
 * and repair-hour settings, device models and readiness, and the shop that owns it. Element and
 * point collections are keyed by uint, while GetParameter takes a long ID, matching the long keys
 * that parameter collections use elsewhere.
 */
using System.Collections.Generic;
using Zenledor.DomainObjects;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.VD_SCADA_VCSLib {
  public interface IMachineConfig: ISystemItem<uint> {
    ISystemItem<uint> Model { get; }

    ISystemItemCollection<uint, IMachineElementConfig> Elements { get; }
    ISystemItemCollection<uint, ITachoPointConfig> TachoPoints { get; }
    ISystemItemCollection<uint, IRegimePointConfig> RegimePoints { get; }

    ISystemItemCollection<uint, IFamilyConfig> Families { get; }

    IParameterConfig GetParameter(long parameterId);

    IMachineViewConfig View { get; }
    IMachineRepairWorkhoursConfig RepairWorkhours { get; }

    IDictionary<uint, Sdko2DeviceModelDO> Devices { get; }
    IList<Sdko2DeviceReadinessDO> Readiness { get; }
    bool TachoPointIsVisibleOnShopView(uint tachoPointNum);

    IShopConfig Shop { get; }
  }
}
