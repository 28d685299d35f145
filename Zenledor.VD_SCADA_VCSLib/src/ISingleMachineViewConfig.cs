/*
 * Supplies per-machine page view settings, either as the whole array or as one XmlNode looked up
 * by shop ID, machine number and page name.
 */
using System.Xml;

using Zenledor.DomainObjects;

namespace Zenledor.VD_SCADA_VCSLib {
  public interface ISingleMachineViewConfig {
    UserControlPageViewConfig[] MachinePageViewsConfig { get; }
    XmlNode GetMachinePageViewConfig(uint shopID, uint machineNum, string pageViewConfigName);
    bool ShowTachoParameters { get; }
    bool ShowTopMachineRecommendation { get; }
  }
}
