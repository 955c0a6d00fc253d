/*
 * Presents a non-generic list of namespace declarations as a list of XMLNamespace. Values going in
 * pass through UnwrapHelper, so the backing list stores the inner NamespaceDeclaration. Values
 * coming out through the indexers, CopyTo and both enumerators pass through Wrap, which builds a
 * fresh XMLNamespace each time, so two reads of one slot give different wrappers over a single
 * shared declaration. A readOnly flag fixed at construction makes every mutating member throw
 * NotSupportedException, while lookups, Count and enumeration keep working. XMLNamespaceEnumerator
 * carries the Wrap transform so that typed foreach loops receive wrapped items.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using nsoftware.IPWorks;
using Asn1Support;
using CertificateTools;

namespace nsoftware.IPWorks {
	public sealed class XMLNamespaceList : System.ICloneable, IList<XMLNamespace>, IList {
    /// <summary>
    /// Holds inner declarations, or XMLNamespace objects, which Wrap passes through unchanged; null
    /// entries are allowed.
    /// </summary>
    private IList m_List;
    /// <summary>
    /// Only the constructor sets this flag, and each mutating member checks it before touching
    /// m_List.
    /// </summary>
    private Boolean readOnly;

    internal XMLNamespaceList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(XMLNamespace value) {
      if(readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      // This Add is the only mutator that converts NativeException; the others let exceptions from
      // the backing list through unchanged.
      try{
        m_List.Add(UnwrapHelper(value));
      }
      catch(NativeException __ex) {
        throw new IPWorksException(__ex);
      }
    }

    public bool Contains(XMLNamespace value) {
      // Compares the unwrapped declarations, so a wrapper read from this list is found because it
      // shares the stored inner object.
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(XMLNamespace value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    /// <summary>
    /// Index rules and range errors come from the backing list, since no check is made here.
    /// </summary>
    public void Insert(int index, XMLNamespace value) {
      if(readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(XMLNamespace value) {
      if(readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      // Membership is tested before removing because IList.Remove returns nothing; the result
      // tells whether the declaration was present.
      Boolean contains = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return contains;
    }

    public void CopyTo(XMLNamespace[] array, int index) {
      // Stops at the end of array instead of throwing. With 3 items, an array of length 4 and
      // index 2, items 1 and 2 land in slots 2 and 3 and item 3 is dropped. Items from the typed
      // enumerator are already wrapped, so WrapHelper returns them unchanged.
      IEnumerator it = GetEnumerator();
      while(it.MoveNext() && index < array.Length) array.SetValue(WrapHelper(it.Current), index++);
    }
    public IEnumerator<XMLNamespace> GetEnumerator() {
      // Wrap is passed as a delegate so the enumerator converts each element when Current is read.
      return new XMLNamespaceEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
    }

    public int Add(object value) {
      if(readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      // Returns the position the backing list reports for the new entry.
      return m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, object value) {
      if(readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Insert(index, UnwrapHelper(value));
    }

    object IList.this[int index] {
      get {
        return WrapHelper(m_List[index]);
      }
      set {
        if(readOnly) {
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
      }
    }

    public void Remove(object value) {
      if(readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Remove(UnwrapHelper(value));
    }

    public void CopyTo(Array array, int index) {
      IEnumerator it = m_List.GetEnumerator();
      while(it.MoveNext() && index < array.Length) array.SetValue(WrapHelper(it.Current), index++);
    }

    /// <summary>
    /// An object that is already wrapped is returned as is; anything else must be a
    /// NamespaceDeclaration, or the cast throws InvalidCastException.
    /// </summary>
    private static object Wrap(object o) {
      if (o is XMLNamespace) return o;
      return new XMLNamespace((NamespaceDeclaration) o);
    }

    /// <summary>
    /// Reverses Wrap: declarations are returned as is, and anything else must be an XMLNamespace.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is NamespaceDeclaration) return o;
      return (((XMLNamespace) o).Unwrap());
    }

    /// <summary>
    /// Keeps null entries null rather than wrapping them.
    /// </summary>
    private object WrapHelper(object o) {
      if (o != null) return Wrap(o);
      return null;
    }

    private object UnwrapHelper(object o) {
      if (o != null) return Unwrap(o);
      return null;
    }


    int ICollection.Count
    {
      get {
        return this.Count;
      }
    }

    int System.Collections.Generic.ICollection<XMLNamespace>.Count
    {
      get {
        return this.Count;
      }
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
    public void AddRange(XMLNamespaceList coll) {
      // Each item from coll is added as a clone rather than as the same wrapper, and every Add
      // repeats the read-only check.
      foreach (XMLNamespace o in coll) this.Add((XMLNamespace) o.Clone());;
    }

    public void Clear() {
      if(readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Clear();
    }

    void System.Collections.Generic.ICollection<XMLNamespace>.Clear() {
      this.Clear();
    }

    void IList.Clear() {
      this.Clear();
    }

    public bool IsFixedSize
    {
      get {
        return m_List.IsFixedSize;
      }
    }
    bool IList.IsReadOnly
    {
      get {
        return readOnly;
      }
    }
    public bool IsReadOnly
    {
      get {
        return readOnly;
      }
    }
    public void RemoveAt(int index) {
      if(readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.RemoveAt(index);
    }

    void IList.RemoveAt(int index) {
      this.RemoveAt(index);
    }

    void System.Collections.Generic.IList<XMLNamespace>.RemoveAt(int index) {
      this.RemoveAt(index);
    }
    void System.Collections.Generic.ICollection<XMLNamespace>.Add(XMLNamespace value) {
      this.Add(value);
    }
    public XMLNamespace this[int index]  {
      get {
        return (XMLNamespace) WrapHelper(m_List[index]);
      }
      set {
        if(readOnly) {
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
      }
    }

    IEnumerator IEnumerable.GetEnumerator() {
      // Non-generic enumeration uses WrappingEnumerator with the same Wrap delegate, so its items
      // are wrapped as well.
      return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
    }

	  public object Clone() {
      ObjectList newList = new ObjectList();
      for(int i = 0; i < this.Count; i++) {
        // Each non-null item is cloned and stored unwrapped, while null slots stay null. The copy
        // keeps this list's readOnly flag.
        newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new XMLNamespaceList(newList, readOnly);
    }
	}

  public class XMLNamespaceEnumerator : IEnumerator<XMLNamespace> {
    private IEnumerator m_Enumerator;
    ObjectTransform Wrap;

    internal XMLNamespaceEnumerator(IEnumerator enumerator, ObjectTransform wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      if (o != null) return Wrap(o);
      return null;
    }

    public XMLNamespace Current
    {
      get { return (XMLNamespace) WrapHelper(m_Enumerator.Current); }
    }
    object IEnumerator.Current
    {
      get { return WrapHelper(m_Enumerator.Current); }
    }


    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }

    public void Dispose() {
      // Only drops the reference, so later MoveNext, Reset or Current calls on this enumerator hit
      // a null reference.
      m_Enumerator = null;
    }
  }
}
