/*
 * A family with a uint ID, grouping parameter configs by long ID.
 */
namespace Zenledor.VD_SCADA_VCSLib {
  public interface IFamilyConfig: ISystemItem<uint> {
    ISystemItemCollection<long, IParameterConfig> Parameters { get; }
  }
}
