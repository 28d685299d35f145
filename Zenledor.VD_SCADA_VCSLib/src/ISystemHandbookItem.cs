/*
 * One handbook entry: an ID and description, plus short text and two int colour references.
 */
namespace Zenledor.VD_SCADA_VCSLib {
  public interface ISystemHandbookItem: ISystemItem<uint> {
    string ShortDescription { get; }
    int ColorRefFont { get; }
    int ColorRefBackground { get; }
  }
}
