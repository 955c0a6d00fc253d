/*
 * Presents WebDAVListEntry objects to callers while holding WebDavEntryData items in an inner
 * IList. Every value crossing into the list is unwrapped and every value coming out is wrapped,
 * and null passes through unchanged. Members that change the list check readOnly and throw
 * NotSupportedException, while reads, counts and sync members go straight to the inner list. Each
 * read creates a fresh WebDAVListEntry, so reference comparisons between wrappers from separate
 * reads do not match even for the same item.
 */
#pragma warning disable
using System;
using System.Collections;
using System.Collections.Generic;
using Core;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  ///  A collection of WebDAVListEntry objects. 
  /// </summary>
  public sealed class WebDAVListEntryList
    : ICloneable, IList, ICollection, IEnumerable {

    private IList m_List;
    private WebDAVListEntryCollection m_ListObj;
    /// <summary>
    /// Fixed when the list is constructed. Clone copies it into the new list.
    /// </summary>
    private bool readOnly;

    public WebDAVListEntryList() {
      m_ListObj = new WebDAVListEntryCollection();
      m_List = m_ListObj;
      readOnly = false;
    }


    /// <summary>
    /// Used for lists that do not come from a WebDAVListEntryCollection, including the result of
    /// Clone. GetUnderlyingObject on such a list returns null.
    /// </summary>
    internal WebDAVListEntryList(IList list, bool readOnly) {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }

    /// <summary>
    /// The int parameter is not used in the body; it only distinguishes this overload. Both fields
    /// point at the same collection here.
    /// </summary>
    internal WebDAVListEntryList(WebDAVListEntryCollection list, bool readOnly, int dummy) {
      m_ListObj = list;
      m_List = list;
      this.readOnly = readOnly;
    }

    internal Object GetUnderlyingObject() {
      return m_ListObj;
    }

    #region IList Members

    public int Add(object value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      return m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    /// <summary>
    /// The WebDavEntryData behind the argument is what gets looked up, so any wrapper around the
    /// same item finds the same index.
    /// </summary>
    public int IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, object value) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Insert(index, UnwrapHelper(value));
    }

    Object IList.this[int index] {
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
    /// Stops at whichever comes first, the end of the items or the end of the array, without an
    /// exception. For example, 4 items copied at index 0 into a 2-slot array fill both slots with
    /// items 0 and 1 and skip the rest.
    /// </summary>
    public void CopyTo(Array array, int index) {
      IEnumerator iter = m_List.GetEnumerator();
      while (iter.MoveNext() && index < array.Length) {
        array.SetValue(WrapHelper(iter.Current), index++);
      }
    }

    private static Object Wrap(Object o) {
      if (o is WebDAVListEntry) {
        return o;
      }
      // Anything that is neither a WebDAVListEntry nor null is cast to WebDavEntryData, so a
      // foreign object in the inner list throws InvalidCastException on read.
      return new WebDAVListEntry((WebDavEntryData)o);
    }

    private static Object Unwrap(Object o) {
      if (o is WebDavEntryData) {
        return o;
      }
      // Any argument that is not a WebDavEntryData must be a WebDAVListEntry, or the cast throws
      // InvalidCastException.
      return ((WebDAVListEntry)o).Unwrap();
    }

    private Object WrapHelper(Object o) {
      if (o != null) {
        return Wrap(o);
      }
      return null;
    }

    private Object UnwrapHelper(Object o) {
      if (o != null) {
        return Unwrap(o);
      }
      return null;
    }

    public int Count {
      get {
        return m_List.Count;
      }
    }

    public bool IsSynchronized {
      get {
        return m_List.IsSynchronized;
      }
    }

    public object SyncRoot {
      get {
        return m_List.SyncRoot;
      }
    }
    #endregion


    /// <summary>
    /// Each entry of coll is cloned before it is added, so this list receives new wrappers rather
    /// than coll's own. A read-only target throws on the first Add.
    /// </summary>
    public void AddRange(WebDAVListEntryList coll) {
      foreach (WebDAVListEntry item in coll) {
        Add((WebDAVListEntry)item.Clone());
      }
    }

    /// <summary>
    /// Removes all the items from the collection.
    /// </summary>
    public void Clear() {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Clear();
    }

    public bool IsFixedSize {
      get {
        return m_List.IsFixedSize;
      }
    }

    public bool IsReadOnly {
      get {
        return readOnly;
      }
    }

    public void RemoveAt(int index) {
      if (readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.RemoveAt(index);
    }

    public WebDAVListEntry this[int index] {
      get {
        return (WebDAVListEntry)WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) {
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
      }
    }

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator() {
      // Items of the underlying collection are converted to their public type while enumerating.
      return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(Wrap));
    }

    #endregion


    /// <summary>
    /// Clones every entry, unwraps each clone into a plain ObjectList, and keeps null entries as
    /// null. The result is built with the IList constructor, so it has the same readOnly setting
    /// but no WebDAVListEntryCollection behind it.
    /// </summary>
    public Object Clone() {
      ObjectList items = new ObjectList();
      for (int i = 0; i < this.Count; i++) {
        items.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new WebDAVListEntryList((IList)items, readOnly);
    }
  }
}
