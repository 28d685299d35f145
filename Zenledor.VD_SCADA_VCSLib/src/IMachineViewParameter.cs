/*
 * One parameter shown on a machine view, with its display options and row count.
 */
namespace Zenledor.VD_SCADA_VCSLib {
  public interface IMachineViewParameter: ISystemItem<long> {
    string HandbookName { get; }
    bool ShowName { get; }
    bool ShowUnitType { get; }
    uint RowCount { get; }
  }
}
