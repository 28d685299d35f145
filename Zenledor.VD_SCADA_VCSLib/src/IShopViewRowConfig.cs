/*
 * Defines one row of the shop view: its horizontal alignment, its spacing and the machines it
 * holds. Center is the enum's zero value and so its default.
 */
namespace Zenledor.VD_SCADA_VCSLib {
  public enum ShopViewRowHAlign {
    Center,
    Left,
    Right
  }

  public interface IShopViewRowConfig: ISystemItem<uint> {
    ShopViewRowHAlign HAlign { get; }
    uint HSpacing { get; }
    ISystemItemCollection<uint, IMachineConfig> Machines { get; }
  }
}
