/*
 * Shows an untyped list of inner XmlNode objects as a typed list of XMLElement wrappers. Every
 * write unwraps the value to its inner node before storing it. Every read wraps the stored node in
 * a new XMLElement, so callers deal only in wrappers while the inner list keeps nodes. A readOnly
 * flag set at construction makes each mutating member throw NotSupportedException, while lookups,
 * Count and enumeration still work. Enumerators, CopyTo, Clone and AddRange share the same Wrap
 * and Unwrap helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using TlsHandshake;

namespace nsoftware.async.IPWorks{
  // Wraps IList.
  public sealed class XMLElementList : ICloneable, IList<XMLElement>, ICollection<XMLElement>, IEnumerable<XMLElement>, IList, ICollection{
    /// <summary>
    /// Held by reference from the constructor, so whoever supplied the list sees the same contents
    /// as this wrapper.
    /// </summary>
    private IList m_List;
    private bool readOnly;

    internal XMLElementList(IList list, bool readOnly){
      m_List = list;
      this.readOnly = readOnly;
    }

    //  IList
    public void Add(XMLElement value){
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(XMLElement value)
    {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(XMLElement value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, XMLElement value) {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(XMLElement value) {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      // Checked first because IList.Remove gives no result. The return value reports whether a
      // matching node was present.
      bool contains = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return contains;
    }

    public void CopyTo(XMLElement[] array, int index)
    {
      // The typed enumerator has already wrapped each item, and Wrap returns wrappers unchanged,
      // so the extra WrapHelper does not double-wrap. Copying ends quietly when the array is full:
      // four items copied from index 2 into a length-3 array fill only slot 2.
      IEnumerator e = GetEnumerator();
      while(e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    public IEnumerator<XMLElement> GetEnumerator()
    {
      return new XMLElementEnumerator(m_List.GetEnumerator(), delegate(object o)
        {
          return Wrap(o);
        });
    }

    //  IList

    public int Add(object value)
    {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      return m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(object value)
    {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, object value) {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.Insert(index, UnwrapHelper(value));
    }

    object IList.this[int index]
    {
      get { return WrapHelper(m_List[index]); }
      set {
        if(readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");

        m_List[index] = UnwrapHelper(value);
      }
    }

    public void Remove(object value)
    {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.Remove(UnwrapHelper(value));
    }

    public void CopyTo(Array array, int index)
    {
      IEnumerator e = m_List.GetEnumerator();
      while(e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    /// <summary>
    /// Existing wrappers are returned as they are. Any other value is cast to XmlNode and wrapped
    /// freshly, so two reads of one index give distinct wrappers over one node.
    /// </summary>
    private static object Wrap(object o) {
      if(o is XMLElement)
        return o;

      return new XMLElement((XmlNode) o);
    }

    /// <summary>
    /// Takes either a node or a wrapper. Any other non-null type fails the cast with
    /// InvalidCastException, which is how the object overloads turn away foreign values.
    /// </summary>
    private static object Unwrap(object o) {
      if(o is XmlNode)
        return o;

      return ((XMLElement)o).Unwrap();
    }

    private object WrapHelper(object o) {
      if(o != null)
        return Wrap(o);

      return null;
    }

    private object UnwrapHelper(object o) {
      if(o != null)
        return Unwrap(o);

      return null;
    }

    // ICollection
    public int Count {
      get { return m_List.Count; }
    }

    public bool IsSynchronized {
      get { return m_List.IsSynchronized; }
    }

    public Object SyncRoot {
      get { return m_List.SyncRoot; }
    }

    /// <summary>
    /// Source items are cloned before adding, so neither list shares nodes with the other
    /// afterwards. A read-only target throws on the first Add.
    /// </summary>
    public void AddRange(XMLElementList coll) {
      foreach(XMLElement o in coll)
        Add((XMLElement)o.Clone());
    }

    //  IList
    public void Clear()
    {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.Clear();
    }

    public bool IsFixedSize {
      get { return m_List.IsFixedSize; }
    }

    /// <summary>
    /// Reflects this wrapper's flag, not whether the inner list itself is read-only.
    /// </summary>
    public bool IsReadOnly {
      get { return readOnly; }
    }

    public void RemoveAt(int index) {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.RemoveAt(index);
    }

    public XMLElement this[int index]
    {
      get { return (XMLElement) WrapHelper(m_List[index]); }
      set {
        if(readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");

        m_List[index] = UnwrapHelper(value);
      }
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return new WrappingEnumerator(m_List.GetEnumerator(), delegate(object o)
						{
						  return Wrap(o);
						});
    }

    /// <summary>
    /// Makes a deep copy: each non-null element is cloned and unwrapped into a new ObjectList,
    /// nulls are kept, and the copy inherits the read-only flag.
    /// </summary>
    public object Clone() {
      ObjectList copy = new ObjectList();
      for(int i = 0; i < this.Count; ++i)
        copy.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      return new XMLElementList(copy, readOnly);
    }

  }
}
