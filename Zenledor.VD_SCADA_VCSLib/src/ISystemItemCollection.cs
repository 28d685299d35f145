/*
 * An ID-keyed collection with no way to add items. The int indexer is positional, so when TKey is
 * int, look items up by ID through TryGetValue or Contains.
 */
using System.Collections;
using System.Collections.Generic;

namespace Zenledor.VD_SCADA_VCSLib {
  public interface ISystemItemCollection<TKey, TValue>: IEnumerable<TValue> where TValue: ISystemItem<TKey> {
    int Count { get; }
    IEnumerable<TKey> Ids { get; }
    bool Contains(TKey id);
    TValue this[int ndx] { get; }
    bool TryGetValue(TKey id, out TValue value);
  }
}
