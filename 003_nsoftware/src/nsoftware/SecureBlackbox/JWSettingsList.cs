/*
 * Provides a non-generic IList of JWSettings wrappers over a backing list that stores
 * JwsSettingsStore objects. Values entering through Add, Insert, Remove, Contains, IndexOf or the
 * indexer setters are unwrapped, and values leaving through the indexers, enumeration or CopyTo
 * are wrapped; null is kept as null. Each mutating member first checks a readOnly flag set in the
 * constructor and throws NotSupportedException if it is on. JWSettingsStore in Core is the default
 * backing collection; besides the item and instance factories it offers a typed read-only indexer
 * that returns JwsSettingsStore items without a caller-side cast.
 */
using System;
using System.Collections; 
using Core;

namespace nsoftware.SecureBlackbox
{
public sealed class JWSettingsList: ICloneable, IList
{
  /// <summary>
  /// All list operations are forwarded here.
  /// </summary>
  IList m_List;
  /// <summary>
  /// Holds the store only for lists built on one; null for clones and lists from a plain IList, and
  /// returned by GetUnderlyingObject.
  /// </summary>
  JWSettingsStore m_ListObj;
  bool readOnly;
  public JWSettingsList()
  {
    m_ListObj = new JWSettingsStore();
    m_List = m_ListObj;
    readOnly = false;
  }
  /// <summary>
  /// Takes any IList as backing, as Clone does with an ObjectList, leaving no store to return.
  /// </summary>
  internal JWSettingsList(IList list, bool readOnly)
  {
    m_ListObj = null;
    m_List = list;
    this.readOnly = readOnly;
  }
  /// <summary>
  /// The int argument is not read; the store is kept in both fields so GetUnderlyingObject returns
  /// it.
  /// </summary>
  internal JWSettingsList(JWSettingsStore list, bool readOnly, int dummy)
  {
    m_ListObj = list;
    m_List = list;
    this.readOnly = readOnly;
  }

  internal object GetUnderlyingObject()
  {
    return (object)m_ListObj;
  }

  // Element Wrapping and Unwrapping
  private static object Wrap(object o)
  {
    // A new JWSettings is built on each read, so one slot read twice gives two distinct objects; a
    // non-null item that is not a JwsSettingsStore makes the cast throw InvalidCastException.
    if (o is JWSettings)
      return o; // prevent double wrap
    return new JWSettings((JwsSettingsStore)o);
  }

  private static object Unwrap(object o)
  {
    // Any other value is cast to JWSettings and its Unwrap result is what gets stored.
    if (o is JwsSettingsStore)
      return o; // this should not happen, but just to be safe
    else
      return ((JWSettings)o).Unwrap();
  }

  // Collections.ICollection Impl.

  public int Count
  {
    get { return m_List.Count; }
  }

  public bool IsSynchronized
  {
    get { return m_List.IsSynchronized; }
  }

  public object SyncRoot
  {
    get { return m_List.SyncRoot; }
  }

  // Collections.IList Impl.
  public void AddRange(JWSettingsList coll)
  {
    // Adds a clone of every item from coll; on a read-only list Add throws at the first item, and
    // an empty coll changes nothing and throws nothing.
    foreach(JWSettings item in coll) {
      Add((JWSettings)item.Clone());
    }
  }

  public void Clear()
  {
    if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Clear();
  }

  public bool IsFixedSize
  {
    get { return m_List.IsFixedSize; }
  }

  public bool IsReadOnly
  {
    get { return readOnly; }
  }

  public void RemoveAt(int index)
  {
    if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.RemoveAt(index);
  }

  public JWSettings this[int index]
  {
    // Null stored items come back as null.
    get { return (JWSettings)WrapHelper(m_List[index]); }
    set {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      // Only the JwsSettingsStore behind the wrapper is stored; null stays null.
      m_List[index] = UnwrapHelper(value);
    }
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    // Wrapping is done per item during enumeration, so foreach yields JWSettings values.
    return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(Wrap));
  }

  // Other Impl.

  public object Clone()
  {
    // Create new list and fill it with clones
    ObjectList list = new ObjectList();
    for(int i=0; i<Count; i++) {
      // Non-null items are cloned through the wrapper and kept unwrapped; null items remain null.
      list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    // Shares the readOnly flag, but the ObjectList behind it means the copy has no underlying
    // store.
    return new JWSettingsList(list, readOnly);
  }


  // IList members
  public int Add(object value)
  {
    if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    return m_List.Add(UnwrapHelper(value));
  }

  public bool Contains(object value)
  {
    // The lookup runs on the unwrapped JwsSettingsStore, not on the wrapper object passed in.
    return m_List.Contains(UnwrapHelper(value));
  }

  public int IndexOf(object value)
  {
    return m_List.IndexOf(UnwrapHelper(value));
  }

  public void Insert(int index, object value)
  {
    if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  }

  object IList.this[int index] {
    get { return WrapHelper(m_List[index]); }
    set {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
  }

  public void Remove(object value)
  {
    if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Remove(UnwrapHelper(value));
  }


  public void CopyTo(Array array, int index)
  {
    IEnumerator enu = m_List.GetEnumerator();
    // Example: six items copied into an array of length 4 at index 1 fill slots 1 to 3 and skip
    // the last three items.
    while(enu.MoveNext() && index < array.Length) // stop when either collection ends or array is full
      array.SetValue(WrapHelper(enu.Current), index++);
  }

  // Null-safe Wrap/Unwrap helpers

  private object WrapHelper(object o)
  {
    if (o != null)
      return Wrap(o);
    return null;
  }

  private object UnwrapHelper(object o)
  {
    if (o != null)
      return Unwrap(o);
    return null;
  }
  }
}
namespace Core
{
/// <summary>
/// Default backing collection for JWSettingsList; creates empty stores of this type and new
/// JwsSettingsStore items on request from the base.
/// </summary>
[ClassInfoAttribute("JWSettingsList","JWSettings")]
public class JWSettingsStore : ObjectCollection, IList
{
  //constructor that brings you an empty object
  public override ObjectCollection CreateInstance()
  {
    ObjectCollection t = new JWSettingsStore();
    return t;
  }

  public override CloneableItem CreateItem()
  {
    CloneableItem newItem = new JwsSettingsStore();
    return(CloneableItem)newItem;
  }

    /// <summary>
    /// IndexerName sets this indexer's metadata name to TypedItem instead of the default Item; it
    /// has only a getter and returns items already cast to JwsSettingsStore.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("TypedItem")]
    public JwsSettingsStore this[int index]
    {
      get { return this.GetItemAt(index); }
    }

  public JwsSettingsStore GetItemAt(int index)
  {
    JWSettingsStore list = this;
    // A stored item of any other type makes this cast throw InvalidCastException.
    JwsSettingsStore item = (JwsSettingsStore)list.GetItem(index);
    return item;
  }


  public JWSettingsStore()
  {
  }

  public override void DisposeManaged()
  {
    base.DisposeManaged();
  }

  public override void CopyFrom(ObjectCollection source)
  {
    // A source that is not a JWSettingsStore is refused through
    // ValueUtilities.ThrowInvalidObjectType before the base copy.
    if (!(source is JWSettingsStore))
      ValueUtilities.ThrowInvalidObjectType();
    base.CopyFrom(source);
  }
}
}
