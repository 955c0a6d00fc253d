/*
 * Exposes a list of SSHTerm objects while storing KeyProxy items in an inner IList and converting
 * between the two at every boundary. Arguments go through UnwrapHelper before reaching the inner
 * list, and results go through WrapHelper on the way out; both leave null as null. Every member
 * that changes the list checks readOnly first and throws NotSupportedException. Lookups and counts
 * go straight to the inner list. Wrap builds a new SSHTerm for each item it reads, so two reads of
 * one index give different wrappers around the same KeyProxy.
 */
#pragma warning disable
using System;
using System.Collections;
using System.Collections.Generic;
using Core;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  ///  A collection of SSHTerm objects. 
  /// </summary>
  public sealed class SSHTermList
    : ICloneable, IList, ICollection, IEnumerable {

    private IList m_List;
    private SSHTermCollection m_ListObj;
    /// <summary>
    /// Set only by the constructors and never changed afterwards. Clone passes it on to the copy.
    /// </summary>
    private bool readOnly;

    public SSHTermList() {
      m_ListObj = new SSHTermCollection();
      m_List = m_ListObj;
      readOnly = false;
    }


    /// <summary>
    /// Wraps any IList, such as the ObjectList built by Clone. m_ListObj stays null, so
    /// GetUnderlyingObject returns null for such a list.
    /// </summary>
    internal SSHTermList(IList list, bool readOnly) {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }

    /// <summary>
    /// The int parameter is never read; it only gives this overload its own signature. The typed
    /// collection is kept in m_ListObj as well as in m_List.
    /// </summary>
    internal SSHTermList(SSHTermCollection list, bool readOnly, int dummy) {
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

    /// <summary>
    /// The argument is unwrapped first, so the inner list is searched for the KeyProxy itself, not
    /// for the wrapper that was passed in.
    /// </summary>
    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }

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
    /// Copies until the source ends or the array is full, and raises no error for items left over.
    /// For example, with 5 items, a 3-slot array and index 1, items 0 and 1 go to slots 1 and 2.
    /// </summary>
    public void CopyTo(Array array, int index) {
      IEnumerator iter = m_List.GetEnumerator();
      while (iter.MoveNext() && index < array.Length) {
        array.SetValue(WrapHelper(iter.Current), index++);
      }
    }

    private static Object Wrap(Object o) {
      if (o is SSHTerm) {
        return o;
      }
      // Any item that is not already an SSHTerm is cast to KeyProxy, so an item of any other type
      // throws InvalidCastException here.
      return new SSHTerm((KeyProxy)o);
    }

    private static Object Unwrap(Object o) {
      if (o is KeyProxy) {
        return o;
      }
      return ((SSHTerm)o).Unwrap();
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
    /// Adds a clone of each item in coll rather than the item itself. Add still throws if this list
    /// is read-only.
    /// </summary>
    public void AddRange(SSHTermList coll) {
      foreach (SSHTerm item in coll) {
        Add((SSHTerm)item.Clone());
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

    public SSHTerm this[int index] {
      get {
        return (SSHTerm)WrapHelper(m_List[index]);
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
    /// Builds a plain ObjectList of unwrapped clones, keeping null entries as null, and wraps it
    /// with the IList constructor. The copy keeps readOnly, but GetUnderlyingObject on it returns
    /// null.
    /// </summary>
    public Object Clone() {
      ObjectList items = new ObjectList();
      for (int i = 0; i < this.Count; i++) {
        items.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new SSHTermList((IList)items, readOnly);
    }
  }
}
