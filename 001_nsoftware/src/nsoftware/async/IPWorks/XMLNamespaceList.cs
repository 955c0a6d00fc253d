/*
 * Presents an untyped list of inner XmlNamespace objects as a typed list of XMLNamespace wrappers.
 * Writes unwrap the incoming value before storing it. Reads wrap the stored object in a new
 * XMLNamespace, so callers see wrappers while the inner list holds inner objects. A readOnly flag
 * fixed at construction makes every mutating member throw NotSupportedException, while lookups,
 * counts and enumeration remain available. Enumerators, CopyTo, Clone and AddRange use the same
 * Wrap and Unwrap helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using TlsHandshake;

namespace nsoftware.async.IPWorks{
  // Wraps IList.
  public sealed class XMLNamespaceList : ICloneable, IList<XMLNamespace>, ICollection<XMLNamespace>, IEnumerable<XMLNamespace>, IList, ICollection{
    /// <summary>
    /// Kept by reference from the constructor, so this wrapper and the list's supplier see the same
    /// contents.
    /// </summary>
    private IList m_List;
    private bool readOnly;

    internal XMLNamespaceList(IList list, bool readOnly){
      m_List = list;
      this.readOnly = readOnly;
    }

    //  IList
    public void Add(XMLNamespace value){
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(XMLNamespace value)
    {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(XMLNamespace value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, XMLNamespace value) {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(XMLNamespace value) {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      // Looked up first because IList.Remove returns nothing. The result tells whether a matching
      // inner object existed.
      bool contains = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return contains;
    }

    public void CopyTo(XMLNamespace[] array, int index)
    {
      // Items from the typed enumerator are already wrappers, and Wrap passes those through, so
      // the second WrapHelper adds no extra layer. Copying stops silently once the array is full:
      // three items copied from index 0 into a length-2 array fill slots 0 and 1 only.
      IEnumerator e = GetEnumerator();
      while(e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    public IEnumerator<XMLNamespace> GetEnumerator()
    {
      return new XMLNamespaceEnumerator(m_List.GetEnumerator(), delegate(object o)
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
    /// Wrappers pass through unchanged. Other values are cast to XmlNamespace and wrapped anew, so
    /// each read produces a fresh wrapper over the same stored object, and setters on it change
    /// that object.
    /// </summary>
    private static object Wrap(object o) {
      if(o is XMLNamespace)
        return o;

      return new XMLNamespace((XmlNamespace) o);
    }

    /// <summary>
    /// Accepts an inner object or a wrapper. Any other non-null type fails the cast with
    /// InvalidCastException, which is how the object overloads reject foreign values.
    /// </summary>
    private static object Unwrap(object o) {
      if(o is XmlNamespace)
        return o;

      return ((XMLNamespace)o).Unwrap();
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
    /// Each source item is cloned before it is added, so the lists share no inner objects
    /// afterwards. A read-only target throws on the first Add.
    /// </summary>
    public void AddRange(XMLNamespaceList coll) {
      foreach(XMLNamespace o in coll)
        Add((XMLNamespace)o.Clone());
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

    public bool IsReadOnly {
      get { return readOnly; }
    }

    public void RemoveAt(int index) {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.RemoveAt(index);
    }

    public XMLNamespace this[int index]
    {
      get { return (XMLNamespace) WrapHelper(m_List[index]); }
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
    /// Makes a deep copy: non-null items are cloned and unwrapped into a new ObjectList, nulls stay
    /// null, and the copy keeps the same read-only flag.
    /// </summary>
    public object Clone() {
      ObjectList copy = new ObjectList();
      for(int i = 0; i < this.Count; ++i)
        copy.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      return new XMLNamespaceList(copy, readOnly);
    }

  }
}
