/*
 * Presents a list of ASiCSignature objects on top of an IList that actually stores
 * Core.AsicSignature items. By default that IList is a Core.SignatureCollection3. Every value
 * coming in is unwrapped to its core item before it reaches the inner list. Every value going out,
 * through the indexers, CopyTo or enumeration, gets a freshly built ASiCSignature wrapper, and
 * null passes through unchanged both ways. A readOnly flag fixed at construction makes the
 * mutating members throw NotSupportedException, while Count, Contains, IndexOf and reads keep
 * working. SignatureCollection3 gives the typed storage and the factory overrides its ItemList
 * base calls for.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  public sealed class ASiCSignatureList : ICloneable, IList{
    private IList m_List;
    private Core.SignatureCollection3 m_ListObj;
    private bool readOnly;
    public ASiCSignatureList() {
      m_ListObj = new Core.SignatureCollection3();
      m_List = (IList)m_ListObj;
      readOnly = false;
    }
    /// <summary>
    /// Wraps an arbitrary IList, so m_ListObj stays null and GetUnderlyingObject returns null for
    /// lists built this way, which includes every list produced by Clone.
    /// </summary>
    internal ASiCSignatureList(IList list, bool readOnly) {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }
    /// <summary>
    /// The int parameter is never read; it only selects this overload. Here the same collection
    /// backs both m_List and m_ListObj, so GetUnderlyingObject returns it.
    /// </summary>
    internal ASiCSignatureList(Core.SignatureCollection3 list, bool readOnly, int dummy) {
      m_ListObj = list;
      m_List = list;
      this.readOnly = readOnly;
    }

    /// <summary>
    /// Returns the typed core collection, or null when the list was built over a plain IList.
    /// </summary>
    internal object GetUnderlyingObject() {
      return m_ListObj;
    }
    public Int32 Add(object value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      return m_List.Add(UnwrapHelper(value));
    }
    /// <summary>
    /// Contains and IndexOf compare the unwrapped core item, so a wrapper matches whatever the
    /// inner list considers equal to the item it wraps, not the wrapper instance.
    /// </summary>
    public Boolean Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }
    public Int32 IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(Int32 index, object value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Insert(index, UnwrapHelper(value));
    }
    object System.Collections.IList.this[Int32 index] {
      get {
        return WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) {
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
      }
    }
    public void Remove(object value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Remove(UnwrapHelper(value));
    }
    /// <summary>
    /// Stops quietly when the array runs out instead of throwing: five items copied into a length-3
    /// array from index 1 fill slots 1 and 2, and the other three are dropped.
    /// </summary>
    public void CopyTo(Array array, Int32 index) {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length) {
        array.SetValue(WrapHelper(enumerator.Current), index++);
      }
    }

/// <summary>
/// Already-wrapped values pass through. Anything else must be a Core.AsicSignature or the cast
/// throws InvalidCastException. Each call builds a new wrapper, so two reads of the same slot
/// return different objects.
/// </summary>
private static object Wrap(object o) {
      if (o is ASiCSignature) {
        return o;
      }
      return new ASiCSignature((Core.AsicSignature)o);
    }
    /// <summary>
    /// Accepts either a core item or a wrapper. Any other type fails the ASiCSignature cast.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is Core.AsicSignature) {
        return o;
      }
      return ((ASiCSignature)o).Unwrap();
    }
    private object WrapHelper(object o) {
      if (o != null) {
        return Wrap(o);
      }
      return null;
    }
    private object UnwrapHelper(object o) {
      if (o != null) {
        return Unwrap(o);
      }
      return null;
    }
    public Int32 Count {
      get { return m_List.Count; }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Boolean IsSynchronized {
      get { return m_List.IsSynchronized; }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public object SyncRoot {
      get { return m_List.SyncRoot; }
    }
    /// <summary>
    /// Adds a clone of each source item through Add, so the two lists share no items. A read-only
    /// target throws on the first item, before anything is added.
    /// </summary>
    public void AddRange(ASiCSignatureList coll) {
      foreach (ASiCSignature item in coll) {
        this.Add((ASiCSignature)item.Clone());
      }
    }
    public void Clear() {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Clear();
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Boolean IsFixedSize {
      get { return m_List.IsFixedSize; }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Boolean IsReadOnly {
      get { return readOnly; }
    }
    public void RemoveAt(Int32 index) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.RemoveAt(index);
    }
    public ASiCSignature this[Int32 index] {
      get {
        return (ASiCSignature)WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) {
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
      }
    }

/// <summary>
/// foreach, including the one in AddRange, goes through this explicit implementation, which hands
/// the inner enumerator and Wrap to a ConvertingEnumerator.
/// </summary>
System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
    }

/// <summary>
/// Clones each slot through its wrapper and stores the unwrapped copy in a new ObjectList, keeping
/// null slots and the readOnly flag. The result is built with the IList constructor, so its
/// underlying object is null.
/// </summary>
public object Clone() {
      Core.ObjectList newList = new Core.ObjectList();
      for (Int32 i = 0; i < this.Count; i++) {
        newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new ASiCSignatureList((IList)newList, readOnly);
    }
  }
}

namespace Core {
  /// <summary>
  /// Typed storage for the signature items behind ASiCSignatureList. The ClassInfo attribute pairs
  /// it with the public list and item type names.
  /// </summary>
  [ClassInfo("ASiCSignatureList", "ASiCSignature")]
  public class SignatureCollection3 : ItemList, System.Collections.IList {
    /// <summary>
    /// The factory overrides return the concrete collection and item types for the ItemList base.
    /// </summary>
    public override ObjectCollection CreateInstance() {
      ObjectCollection result = new SignatureCollection3();
      return result;
    }
    public override CloneableItem CreateItem() {
      CloneableItem result = new AsicSignature();
      return result;
    }
    public AsicSignature GetItemAt(int index) {
      SignatureCollection3 collection = this;
      AsicSignature result = (AsicSignature)collection.GetItem(index);
      return result;
    }
    public SignatureCollection3() {
    }
    public override void DisposeManaged() {
      base.DisposeManaged();
    }
    /// <summary>
    /// Calls ThrowInvalidObjectType for any source that is not a SignatureCollection3 before the
    /// base copy runs.
    /// </summary>
    public override void CopyFrom(ObjectCollection source) {
      if (!(source is SignatureCollection3)) {
        ValueUtilities.ThrowInvalidObjectType();
      }
      base.CopyFrom(source);
    }
    /// <summary>
    /// IndexerName gives the compiled indexer property the name SignatureItem instead of Item. The
    /// indexer is read-only and casts through GetItemAt.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("SignatureItem")]
    public AsicSignature this[int index] {
      get {
        SignatureCollection3 collection = this;
        return collection.GetItemAt(index);
      }
    }
  }
}
