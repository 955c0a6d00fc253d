/*
 * Exposes a non-generic list of buddy records as a list of XMPPBuddy objects. Incoming values are
 * unwrapped to their BuddyRecord before they reach the backing list. Outgoing values are wrapped
 * in a new XMPPBuddy on every indexer read, CopyTo and enumeration step, so wrappers from separate
 * reads share one record. The readOnly flag given at construction blocks Add, Insert, Remove,
 * RemoveAt, Clear and the indexer setters with NotSupportedException; Contains, IndexOf, Count and
 * enumeration are unaffected. XMPPBuddyEnumerator applies the same Wrap delegate for typed
 * iteration.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using nsoftware.IPWorks;
using Asn1Support;
using CertificateTools;

namespace nsoftware.IPWorks {
	public sealed class XMPPBuddyList : System.ICloneable, IList<XMPPBuddy>, IList {
    /// <summary>
    /// Stores BuddyRecord objects, or XMPPBuddy objects, which Wrap returns as they are; entries
    /// may be null.
    /// </summary>
    private IList m_List;
    private Boolean readOnly;

    internal XMPPBuddyList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(XMPPBuddy value) {
      if(readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      try{
        // Translates a NativeException from the backing list into IPWorksException, which no other
        // mutator here does.
        m_List.Add(UnwrapHelper(value));
      }
      catch(NativeException __ex) {
        throw new IPWorksException(__ex);
      }
    }

    public bool Contains(XMPPBuddy value) {
      // Looks up the unwrapped record, so a match depends on the record and not on which wrapper
      // is passed.
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(XMPPBuddy value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, XMPPBuddy value) {
      if(readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      // No range check is made here, so out-of-range indexes fail in the backing list.
      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(XMPPBuddy value) {
      if(readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      // Contains is checked first because IList.Remove gives no result; the method returns true
      // only if the record was present before removal.
      Boolean contains = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return contains;
    }

    public void CopyTo(XMPPBuddy[] array, int index) {
      // Copies until either the list or the array runs out and never throws for a short array.
      // With 2 items, index 4 and an array of length 5, only the first item is copied.
      IEnumerator it = GetEnumerator();
      while(it.MoveNext() && index < array.Length) array.SetValue(WrapHelper(it.Current), index++);
    }
    public IEnumerator<XMPPBuddy> GetEnumerator() {
      return new XMPPBuddyEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
    }

    public int Add(object value) {
      if(readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      // Returns the index that the backing list reports for the new entry.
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
        // A null slot reads back as null, and any other slot yields a new wrapper.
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
    /// A value that is already an XMPPBuddy comes back unchanged; otherwise it is cast to
    /// BuddyRecord and wrapped.
    /// </summary>
    private static object Wrap(object o) {
      if (o is XMPPBuddy) return o;
      return new XMPPBuddy((BuddyRecord) o);
    }

    /// <summary>
    /// This is the inverse of Wrap, and a value that is neither a BuddyRecord nor an XMPPBuddy
    /// fails the cast.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is BuddyRecord) return o;
      return (((XMPPBuddy) o).Unwrap());
    }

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

    int System.Collections.Generic.ICollection<XMPPBuddy>.Count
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
    public void AddRange(XMPPBuddyList coll) {
      // Each buddy from coll is added as its clone rather than as the same object, and every Add
      // checks the read-only flag.
      foreach (XMPPBuddy o in coll) this.Add((XMPPBuddy) o.Clone());;
    }

    public void Clear() {
      if(readOnly) {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      m_List.Clear();
    }

    void System.Collections.Generic.ICollection<XMPPBuddy>.Clear() {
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

    void System.Collections.Generic.IList<XMPPBuddy>.RemoveAt(int index) {
      this.RemoveAt(index);
    }
    void System.Collections.Generic.ICollection<XMPPBuddy>.Add(XMPPBuddy value) {
      this.Add(value);
    }
    public XMPPBuddy this[int index]  {
      get {
        return (XMPPBuddy) WrapHelper(m_List[index]);
      }
      set {
        if(readOnly) {
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
        m_List[index] = UnwrapHelper(value);
      }
    }

    IEnumerator IEnumerable.GetEnumerator() {
      // The untyped enumerator is handed the same Wrap delegate, so it also yields XMPPBuddy
      // objects.
      return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
    }

	  public object Clone() {
      ObjectList newList = new ObjectList();
      for(int i = 0; i < this.Count; i++) {
        // this[i] is read twice, wrapping each time. The clone is unwrapped so the new ObjectList
        // holds records just like the original, and null slots stay null.
        newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new XMPPBuddyList(newList, readOnly);
    }
	}

  public class XMPPBuddyEnumerator : IEnumerator<XMPPBuddy> {
    private IEnumerator m_Enumerator;
    ObjectTransform Wrap;

    internal XMPPBuddyEnumerator(IEnumerator enumerator, ObjectTransform wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      if (o != null) return Wrap(o);
      return null;
    }

    public XMPPBuddy Current
    {
      get { return (XMPPBuddy) WrapHelper(m_Enumerator.Current); }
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
      // Clears the inner enumerator reference without disposing it, after which this enumerator
      // cannot be used.
      m_Enumerator = null;
    }
  }
}
