/*
 * Exposes a collection of HTTP request parameter sets as a non-generic IList of
 * HTTPRequestParameters wrappers, backed by a list that holds RequestParameterStore objects.
 * Values coming in through Add, Insert, the indexer setters, Remove, Contains and IndexOf are
 * unwrapped; values going out through the indexers, enumeration and CopyTo are wrapped, with null
 * passed through unchanged. The readOnly flag is set once by a constructor, and each mutating
 * member checks it first and throws NotSupportedException. HTTPRequestParametersStore in Core is
 * the default backing collection and tells its ObjectCollection base how to create an empty store
 * and a new item.
 */
using System;
using System.Collections;
using Core;

namespace nsoftware.SecureBlackbox{
public sealed class HTTPRequestParametersList: ICloneable, IList
{
  /// <summary>
  /// All reads and writes are forwarded to this list.
  /// </summary>
  IList m_List;
  /// <summary>
  /// Holds the store only when the list was built on one; stays null for lists wrapping a plain
  /// IList, including every clone.
  /// </summary>
  HTTPRequestParametersStore m_ListObj;
  bool readOnly;
  public HTTPRequestParametersList()
  {
    m_ListObj = new HTTPRequestParametersStore();
    m_List = m_ListObj;
    readOnly = false;
  }
  /// <summary>
  /// Used by Clone with an ObjectList; since no store is kept, GetUnderlyingObject returns null
  /// afterwards.
  /// </summary>
  internal HTTPRequestParametersList(IList list, bool readOnly)
  {
    m_ListObj = null;
    m_List = list;
    this.readOnly = readOnly;
  }
  /// <summary>
  /// The int argument is not read; the store is kept in both fields so GetUnderlyingObject can
  /// return it.
  /// </summary>
  internal HTTPRequestParametersList(HTTPRequestParametersStore list, bool readOnly, int dummy)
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
    // A new HTTPRequestParameters is built on every read, so two reads of one index return
    // different wrapper objects; a non-null item of any type other than RequestParameterStore
    // makes the cast throw InvalidCastException.
    if (o is HTTPRequestParameters)
      return o; // prevent double wrap
    return new HTTPRequestParameters((RequestParameterStore)o);
  }

  private static object Unwrap(object o)
  {
    // A non-RequestParameterStore value is cast to HTTPRequestParameters and its Unwrap result is
    // stored.
    if (o is RequestParameterStore)
      return o; // this should not happen, but just to be safe
    else
      return ((HTTPRequestParameters)o).Unwrap();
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
  public void AddRange(HTTPRequestParametersList coll)
  {
    // Adds a clone of each source item; a read-only target throws from Add on the first item, but
    // an empty source leaves it untouched without an exception.
    foreach(HTTPRequestParameters item in coll) {
      Add((HTTPRequestParameters)item.Clone());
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

  public HTTPRequestParameters this[int index]
  {
    // Null slots are returned as null instead of being wrapped.
    get { return (HTTPRequestParameters)WrapHelper(m_List[index]); }
    set {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      // Stores only the unwrapped RequestParameterStore; assigning null stores null.
      m_List[index] = UnwrapHelper(value);
    }
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    // Wrapping happens item by item as the enumerator moves, so foreach over this list sees
    // HTTPRequestParameters values.
    return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(Wrap));
  }

  // Other Impl.

  public object Clone()
  {
    // Create new list and fill it with clones
    ObjectList list = new ObjectList();
    for(int i=0; i<Count; i++) {
      // Null elements stay null; others are cloned through the wrapper and stored as the unwrapped
      // clone.
      list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    // The result shares this list's readOnly setting but wraps an ObjectList, so it has no
    // underlying store.
    return new HTTPRequestParametersList(list, readOnly);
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
    // Comparison is made against the unwrapped argument, so it depends on the stored data object,
    // not on the wrapper instance passed in.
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
    // Example: a list of three items copied into an array of length 2 at index 1 writes only slot
    // 1 and stops.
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
/// Default backing collection for HTTPRequestParametersList; its factories yield an empty
/// HTTPRequestParametersStore and a new RequestParameterStore item.
/// </summary>
[ClassInfoAttribute("HTTPRequestParametersList","HTTPRequestParameters")]
public class HTTPRequestParametersStore : ObjectCollection, IList
{
  //constructor that brings you an empty object
  public override ObjectCollection CreateInstance()
  {
    ObjectCollection t = new HTTPRequestParametersStore();
    return t;
  }

  public override CloneableItem CreateItem()
  {
    CloneableItem newItem = new RequestParameterStore();
    return(CloneableItem)newItem;
  }


  public HTTPRequestParametersStore()
  {
  }

  public override void DisposeManaged()
  {
    base.DisposeManaged();
  }

  public override void CopyFrom(ObjectCollection source)
  {
    // Any source of another type is refused through ValueUtilities.ThrowInvalidObjectType ahead of
    // the base copy.
    if (!(source is HTTPRequestParametersStore))
      ValueUtilities.ThrowInvalidObjectType();
    base.CopyFrom(source);
  }
}
}
