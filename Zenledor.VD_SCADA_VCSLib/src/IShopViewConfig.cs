/*
 * Shop-wide display settings: a recommended screen size given as a uint pair, flags for the view
 * modes, the rows of the custom shop layout, and raw scheme bytes.
 */
using System.Collections.Generic;

namespace Zenledor.VD_SCADA_VCSLib {
  public interface IShopViewConfig {
    KeyValuePair<uint, uint> RecommendedScreenSize { get; }
    bool UseShopView { get; }
    bool UseShopCustomView { get; }
    ISystemItemCollection<uint, IShopViewRowConfig> ShopView { get; }
    bool UseMachineSchemeView { get; }
    byte[] MnemonicScheme { get; }
  }
}
