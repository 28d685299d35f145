/*
 * A group of machine view parameters with an int ID, keyed by long parameter ID.
 */
namespace Zenledor.VD_SCADA_VCSLib {
  public interface IMachineViewParameterGroupConfig: ISystemItem<int> {
    ISystemItemCollection<long, IMachineViewParameter> Parameters { get; }
  }
}
