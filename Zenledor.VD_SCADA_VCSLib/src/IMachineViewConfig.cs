/*
 * Display settings for one machine. Flags switch each panel on or off, and parameter groups fill
 * the shop view's top and bottom areas, the alias group and the scheme view. A raw byte array
 * holds the mnemonic scheme.
 */
namespace Zenledor.VD_SCADA_VCSLib{
  public interface IMachineViewConfig {
    bool ShowMachineElements { get; }
    bool ShowRepairWorkhours { get; }
    bool ShowMachineRegime { get; }
    bool ShowTachoParameters { get; }
    bool ShowSdkoState { get; }
    bool ShowMachineState { get; }

    IMachineViewParameterGroupConfig ShopViewParametersAlias { get; }
    IMachineViewParameterGroupConfig SchemeView { get; }
    ISystemItemCollection<int, IMachineViewParameterGroupConfig> ShopViewParameterTopGroups { get; }
    ISystemItemCollection<int, IMachineViewParameterGroupConfig> ShopViewParameterBottomGroups { get; }

    byte[] MnemonicScheme { get; }
  }
}
