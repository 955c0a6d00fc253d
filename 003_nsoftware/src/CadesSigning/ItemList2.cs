/*
 * Lists Item entries on KeyListBase. The factory overrides give the base new ItemList2 and Item
 * objects, and the indexer reads entries through GetItemAt.
 */
using System.Collections;
using System.Runtime.CompilerServices;

namespace CadesSigning {
#region Manual
public class ItemList2 : KeyListBase, IList {
  protected internal Item GetItemAt(int index)
  {
    // The explicit cast throws InvalidCastException if the stored entry is not an Item.
    return (Item)(_tXc(index));
  }

  public override KeyListBase CreateList()
  {
    return new ItemList2();
  }

  public override SettingsItem CreateItem()
  {
    return new Item();
  }

  public ItemList2()
  {
  }

  public override void Reset()
  {
    base.Reset();
  }

  [IndexerName("Entry")]
  public Item this[int index]
  {
    get { return GetItemAt(index); }
  }
}
#endregion
}
