/*
 * A vibro point holds its channels by uint ID and refers back to its machine element.
 */
namespace Zenledor.VD_SCADA_VCSLib {
  public interface IVibroPointConfig: ISystemItem<uint> {
    string Suffix { get; }
    ISystemItemCollection<uint, IVibroChannelConfig> Channels { get; }
    IMachineElementConfig MachineElement { get; }
  }
}
