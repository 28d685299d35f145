/*
 * Supplies the folder setting used by the signal view.
 */
namespace Zenledor.VD_SCADA_VCSLib {
  public interface ISignalViewConfig {
    string InspectionsFolder { get; }
  }
}
