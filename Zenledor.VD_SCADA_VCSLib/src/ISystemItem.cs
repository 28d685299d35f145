/*
 * The base shape shared by most config items: a typed ID and a description.
 */
namespace Zenledor.VD_SCADA_VCSLib {
  public interface ISystemItem<T> {
    T Id { get; }
    string Description { get; }
  }
}
