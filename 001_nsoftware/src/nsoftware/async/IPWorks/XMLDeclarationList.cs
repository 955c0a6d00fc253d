/*
 * Presents an untyped list of inner XmlDeclaration objects as a typed list of XMLDeclaration
 * wrappers. Writes unwrap the incoming value to its inner object before storing it. Reads wrap the
 * stored object in a new XMLDeclaration, so callers see wrappers while the inner list stores inner
 * objects. A readOnly flag fixed at construction makes every mutating member throw
 * NotSupportedException, while lookups, counts and enumeration keep working. Enumerators, CopyTo,
 * Clone and AddRange all go through the same Wrap and Unwrap helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using TlsHandshake;

namespace nsoftware.async.IPWorks{
  // Wraps IList.
  public sealed class XMLDeclarationList : ICloneable, IList<XMLDeclaration>, ICollection<XMLDeclaration>, IEnumerable<XMLDeclaration>, IList, ICollection{
    /// <summary>
    /// Kept by reference from the constructor, so this wrapper and the code that supplied the list
    /// see the same contents.
    /// </summary>
    private IList m_List;
    private bool readOnly;

    internal XMLDeclarationList(IList list, bool readOnly){
      m_List = list;
      this.readOnly = readOnly;
    }

    //  IList
    public void Add(XMLDeclaration value){
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(XMLDeclaration value)
    {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(XMLDeclaration value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, XMLDeclaration value) {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(XMLDeclaration value) {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      // Presence is checked first because IList.Remove returns nothing. The result says whether a
      // matching inner object was there before removal.
      bool contains = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return contains;
    }

    public void CopyTo(XMLDeclaration[] array, int index)
    {
      // The typed enumerator already wraps each item, and Wrap passes wrappers through unchanged,
      // so nothing is wrapped twice. Copying stops silently when the array fills: five items
      // copied from index 1 into a length-3 array fill only slots 1 and 2.
      IEnumerator e = GetEnumerator();
      while(e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    public IEnumerator<XMLDeclaration> GetEnumerator()
    {
      return new XMLDeclarationEnumerator(m_List.GetEnumerator(), delegate(object o)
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
    /// Wrappers pass through as they are. Anything else is cast to XmlDeclaration and wrapped anew,
    /// so each read yields a fresh wrapper around the same stored object.
    /// </summary>
    private static object Wrap(object o) {
      if(o is XMLDeclaration)
        return o;

      return new XMLDeclaration((XmlDeclaration) o);
    }

    /// <summary>
    /// Accepts either an inner object or a wrapper. Any other non-null type fails the cast with
    /// InvalidCastException, which is how the object overloads reject foreign values.
    /// </summary>
    private static object Unwrap(object o) {
      if(o is XmlDeclaration)
        return o;

      return ((XMLDeclaration)o).Unwrap();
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
    /// Each source item is cloned before it is added, so the two lists share no inner objects
    /// afterwards. A read-only target throws on the first Add.
    /// </summary>
    public void AddRange(XMLDeclarationList coll) {
      foreach(XMLDeclaration o in coll)
        Add((XMLDeclaration)o.Clone());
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

    public XMLDeclaration this[int index]
    {
      get { return (XMLDeclaration) WrapHelper(m_List[index]); }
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
    /// Makes a deep copy: each non-null item is cloned and unwrapped into a new ObjectList, nulls
    /// stay null, and the copy keeps the same read-only flag.
    /// </summary>
    public object Clone() {
      ObjectList copy = new ObjectList();
      for(int i = 0; i < this.Count; ++i)
        copy.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      return new XMLDeclarationList(copy, readOnly);
    }
  }
}
