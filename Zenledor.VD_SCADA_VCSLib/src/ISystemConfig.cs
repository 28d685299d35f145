/*
 * Root of the configuration: company and plant items, the shops, the shared handbooks, and the
 * view settings for single machines and signals.
 */
namespace Zenledor.VD_SCADA_VCSLib {
  public interface ISystemConfig {
    ISystemItem<uint> CompanyInfo { get; }
    ISystemItem<uint> PlantInfo { get; }
    ISystemItemCollection<uint, IShopConfig> Shops { get; }
    ISystemHandbooks Handbooks { get; }
    ISingleMachineViewConfig SingleMachineViewConfig { get; }

    ISignalViewConfig SignalViewConfig { get; }
  }
}
