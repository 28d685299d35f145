/*
 * A shop lists its machines, view settings, server name and port, and refers back to the whole
 * system config.
 */
namespace Zenledor.VD_SCADA_VCSLib {
  public interface IShopConfig: ISystemItem<uint> {
    ISystemItemCollection<uint, IMachineConfig> Machines { get; }
    IShopViewConfig View { get; }
    ISystemConfig System { get; }
    string ServerName { get; }
    ushort ServerPort { get; }
  }
}
