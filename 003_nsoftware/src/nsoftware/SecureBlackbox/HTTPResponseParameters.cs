/*
 * Wraps a collection of HTTP response parameter sets in a non-generic IList of
 * HTTPResponseParameters, while the backing list keeps HttpResponseAdapter objects. Arguments
 * passed to Add, Insert, Remove, Contains, IndexOf and the indexer setters are unwrapped before
 * use, and items returned from the indexers, the enumerator and CopyTo are wrapped; null passes
 * through either way. Every mutating member checks the readOnly flag, fixed by the constructor,
 * and throws NotSupportedException when it is set. HTTPResponseParametersStore in Core is the
 * default backing collection and provides the factories for an empty store and a new
 * HttpResponseAdapter item.
 */
using System;
using System.Collections; 
using Core;

namespace nsoftware.SecureBlackbox{
public sealed class HTTPResponseParametersList: ICloneable, IList
{
  /// <summary>
  /// Target of every forwarded call; a store or an arbitrary IList.
  /// </summary>
  IList m_List;
  /// <summary>
  /// Non-null only for lists built on a store; GetUnderlyingObject returns it, or null for clones
  /// and lists built from a plain IList.
  /// </summary>
  HTTPResponseParametersStore m_ListObj;
  bool readOnly;
  public HTTPResponseParametersList()
  {
    m_ListObj = new HTTPResponseParametersStore();
    m_List = m_ListObj;
    readOnly = false;
  }
  /// <summary>
  /// Takes over an existing IList without recording a store, so GetUnderlyingObject yields null for
  /// such a list.
  /// </summary>
  internal HTTPResponseParametersList(IList list, bool readOnly)
  {
    m_ListObj = null;
    m_List = list;
    this.readOnly = readOnly;
  }
  /// <summary>
  /// The int argument is not read; the store goes into both fields so it can be returned by
  /// GetUnderlyingObject.
  /// </summary>
  internal HTTPResponseParametersList(HTTPResponseParametersStore list, bool readOnly, int dummy)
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
    // A fresh wrapper is made per call, so the same slot read twice gives two different
    // HTTPResponseParameters instances; a non-null item that is not an HttpResponseAdapter makes
    // the cast throw InvalidCastException.
    if (o is HTTPResponseParameters)
      return o; // prevent double wrap
    return new HTTPResponseParameters((HttpResponseAdapter)o);
  }

  private static object Unwrap(object o)
  {
    // Any other value is cast to HTTPResponseParameters, and the object from its Unwrap is stored.
    if (o is HttpResponseAdapter)
      return o; // this should not happen, but just to be safe
    else
      return ((HTTPResponseParameters)o).Unwrap();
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
  public void AddRange(HTTPResponseParametersList coll)
  {
    // Clones each source item before adding it; Add throws on the first item if this list is
    // read-only, whereas an empty source returns without error.
    foreach(HTTPResponseParameters item in coll) {
      Add((HTTPResponseParameters)item.Clone());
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

  public HTTPResponseParameters this[int index]
  {
    // A null stored item is returned as null.
    get { return (HTTPResponseParameters)WrapHelper(m_List[index]); }
    set {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      // The wrapper is reduced to its HttpResponseAdapter before storing; null is stored as null.
      m_List[index] = UnwrapHelper(value);
    }
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    // Items are wrapped one at a time as enumeration proceeds, so callers iterating the list
    // receive HTTPResponseParameters objects.
    return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(Wrap));
  }

  // Other Impl.

  public object Clone()
  {
    // Create new list and fill it with clones
    ObjectList list = new ObjectList();
    for(int i=0; i<Count; i++) {
      // Each non-null item is cloned via its wrapper and stored unwrapped; null items are copied
      // as null.
      list.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
    }
    // Keeps the readOnly flag but is backed by an ObjectList, so the copy has no underlying store.
    return new HTTPResponseParametersList(list, readOnly);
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
    // Unwraps the argument so the lookup is done on stored HttpResponseAdapter objects.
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
    // Example: four items copied into an array of length 3 at index 0 fill slots 0 to 2, and the
    // fourth item is skipped without an exception.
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
/// Default backing collection for HTTPResponseParametersList; its factories return an empty store
/// of this type and a new HttpResponseAdapter.
/// </summary>
[ClassInfoAttribute("HTTPResponseParametersList","HTTPResponseParameters")]
public class HTTPResponseParametersStore : ObjectCollection, IList
{
  //constructor that brings you an empty object
  public override ObjectCollection CreateInstance()
  {
    ObjectCollection t = new HTTPResponseParametersStore();
    return t;
  }

  public override CloneableItem CreateItem()
  {
    CloneableItem newItem = new HttpResponseAdapter();
    return(CloneableItem)newItem;
  }


  public HTTPResponseParametersStore()
  {
  }

  public override void DisposeManaged()
  {
    base.DisposeManaged();
  }

  public override void CopyFrom(ObjectCollection source)
  {
    // Sources of any other collection type are refused through
    // ValueUtilities.ThrowInvalidObjectType before the base copy.
    if (!(source is HTTPResponseParametersStore))
      ValueUtilities.ThrowInvalidObjectType();
    base.CopyFrom(source);
  }
}
}
