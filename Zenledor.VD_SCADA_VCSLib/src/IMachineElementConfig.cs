/*
 * A machine element with its vibro points, a long state tag, a view number and its owning machine.
 */
namespace Zenledor.VD_SCADA_VCSLib {
  public interface IMachineElementConfig: ISystemItem<uint> {
    ISystemItemCollection<uint, IVibroPointConfig> VibroPoints { get; }
    long StateTag { get; }
    uint ViewNumber { get; }

    IMachineConfig Machine { get; }
  }
}
