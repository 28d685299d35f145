/*
 * Three optional work-hour entries; each is a nullable string/uint pair, so any of them may be
 * absent.
 */
using System.Collections.Generic;

namespace Zenledor.VD_SCADA_VCSLib {
  public interface IMachineRepairWorkhoursConfig {
    KeyValuePair<string, uint>? MaintenanceWorkhours { get; }
    KeyValuePair<string, uint>? RepairWorkhours { get; }
    KeyValuePair<string, uint>? OverhaulWorkhours { get; }
  }
}
