/*
 * Exposes a list of core name/value pairs through the non-generic IList and converts items as they
 * pass. Reads wrap each NameValuePairCore in a StringNameValuePair, and writes unwrap wrappers
 * back to the core object. A read-only flag set at construction makes every mutating call throw
 * NotSupportedException. StringNameValuePairCollection is the core list type; it holds
 * NameValuePairCore items and adds lookup by name and appending of pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.Cache;
using System.Security.Permissions;
using System.Security.Cryptography.X509Certificates;
namespace nsoftware.SecureBlackbox {
using Core;
public sealed class StringNameValuePairList : ICloneable, IList  {

    /// <summary>
    /// m_List is the list every call goes to; m_ListObj is that same list when it is a
    /// StringNameValuePairCollection, and null when the list was built from a plain IList.
    /// </summary>
    private IList m_List;
    private StringNameValuePairCollection m_ListObj;
    private bool readOnly;

    public StringNameValuePairList()
    {
      m_ListObj = new StringNameValuePairCollection();
      m_List = m_ListObj;
      readOnly = false;
    }
    internal StringNameValuePairList(IList list, bool readOnly)
    {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }
    /// <summary>
    /// The unused int only tells this overload apart from the IList one, so that a collection is
    /// also kept in m_ListObj.
    /// </summary>
    internal StringNameValuePairList(StringNameValuePairCollection list, bool readOnly, int dummy)
    {
      m_ListObj = list;
      m_List = list;
      this.readOnly = readOnly;
    }
    /// <summary>
    /// Returns null for lists built from a plain IList, which includes every Clone result.
    /// </summary>
    internal object GetUnderlyingObject() {
      return m_ListObj;
    }
    public int Add(object value)
    {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }
    public bool Contains(object value)
    {
      return m_List.Contains(UnwrapHelper(value));
    }
    public int IndexOf(object value)
    {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    public void Insert(int index, Object value)
    {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    object System.Collections.IList.this[int index]
    {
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
    /// <summary>
    /// Copies wrapped items starting at index and stops when the array is full, so any extra items
    /// are left out rather than raising an error.
    /// </summary>
    public void CopyTo(Array array, int index)
    {
      System.Collections.IEnumerator it;
      it = m_List.GetEnumerator();
      while (it.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(it.Current), index++);
    }
    /// <summary>
    /// Each read creates a new wrapper, so two reads of the same index give different wrapper
    /// objects over one core pair.
    /// </summary>
    static object Wrap(object o)
    {
      // Items that are already wrappers are passed through.
      if (o is StringNameValuePair)
        return o;
      return new StringNameValuePair((NameValuePairCore)o);
    }
    /// <summary>
    /// Core pairs pass through unchanged; anything else must be a StringNameValuePair, or the cast
    /// throws.
    /// </summary>
    static object Unwrap(object o)
    {
      if (o is NameValuePairCore)
        return o;
      return ((StringNameValuePair)o).Unwrap();
    }
    /// <summary>
    /// Nulls stay null in both directions.
    /// </summary>
    object WrapHelper(object o)
    {
      if (o != null)
        return Wrap(o);
      else
        return null;
    }
    object UnwrapHelper(object o)
    {
      if (o != null)
        return Unwrap(o);
      else
        return null;
    }
    public int Count
    {
        get {
          return m_List.Count;
        }
    }
    public bool IsSynchronized
    {
        get {
          return m_List.IsSynchronized;
        }
    }
    public object SyncRoot
    {
        get {
          return m_List.SyncRoot;
        }
    }
    /// <summary>
    /// Adds a clone of each element rather than the element itself; a read-only target throws on
    /// the first Add.
    /// </summary>
    public void AddRange(StringNameValuePairList coll)
    {
      foreach (StringNameValuePair e in coll)
        Add((StringNameValuePair)e.Clone());
    }
    public void Clear()
    {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }
    public bool IsFixedSize
    {
        get {
          return m_List.IsFixedSize;
        }
    }
    public bool IsReadOnly
    {
        get {
          return readOnly;
        }
    }
    public void RemoveAt(int index)
    {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }
    public StringNameValuePair this[int index]
    {
        get { return (StringNameValuePair)WrapHelper(m_List[index]); }
        set {
          if (readOnly)
            throw new NotSupportedException("Operation prohibited: list is read-only.");
          m_List[index] = UnwrapHelper(value);
        }
    }
    /// <summary>
    /// Enumeration wraps each item as it is reached.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(Wrap));
    }
    /// <summary>
    /// Clones each item and collects the unwrapped copies in a new ObjectList, keeping nulls and
    /// the read-only flag; the result is not backed by a StringNameValuePairCollection.
    /// </summary>
    public object Clone()
    {
        ObjectList newList = new ObjectList();
        int i;
        for (i=0; i<Count; i++) { newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone())); }
        return new StringNameValuePairList(newList, readOnly);
    }
}
}
namespace Core {
#region StringNameValuePairCollection
/// <summary>
/// Core list of NameValuePairCore items; CreateInstance and CreateItem let ObjectCollection make
/// new lists and items of these types.
/// </summary>
[ClassInfoAttribute("CStringNameValuePairList", "CStringNameValuePair")]
public class StringNameValuePairCollection
 : ObjectCollection, System.Collections.IList  {
    public override ObjectCollection CreateInstance() {
      ObjectCollection r = new StringNameValuePairCollection();
      return r;
    }
    public override CloneableItem CreateItem() {
      CloneableItem r = new NameValuePairCore();
      return r;
    }
    /// <summary>
    /// IndexerName gives the indexer the member name Pair; it is read-only and returns the same
    /// item as ItemAt.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Pair")]
    public NameValuePairCore this[int index] {
      get {
        StringNameValuePairCollection o = this;
        return o.ItemAt(index);
      }
    }
    public NameValuePairCore ItemAt(int index) {
      StringNameValuePairCollection o = this;
      NameValuePairCore r = (NameValuePairCore) o.GetItem(index);
      return r;
    }
    public StringNameValuePairCollection() {
    }
    public override void DisposeManaged() {
      base.DisposeManaged();
    }
    /// <summary>
    /// Returns the value of the first pair whose name matches, scanning from the start; if none
    /// matches, the result is an empty string, so a missing name and an empty value look the same.
    /// </summary>
    public string FindValue(string aPrimeKey) {
        StringNameValuePairCollection o = this;
        string r = "";
        for (int i = 0, stop = o.Count - 1; i <= stop; i ++) {
          if (SBStrUtils.__Global.StringEquals(o.ItemAt(i).Name, aPrimeKey, true)) {
            r = o.ItemAt(i).Value;
            break;
          }
        }
        return r;
    }
    /// <summary>
    /// Appends a new pair without checking for an existing name, so duplicates are allowed and
    /// FindValue sees only the first; returns what AppendReference returns.
    /// </summary>
    public int AddPair(string aPrimeKey, string aSecKey) {
      StringNameValuePairCollection o = this;
      int r = o.AppendReference(new NameValuePairCore(aPrimeKey, aSecKey));
      return r;
    }
}
#endregion
} // Core
