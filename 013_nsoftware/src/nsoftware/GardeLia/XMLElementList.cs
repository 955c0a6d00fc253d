/*
 * Presents a list of FtpClient.XmlNode objects as a list of public XMLElement values. Everything
 * passed in is reduced to the stored node type by UnwrapHelper. Everything read back is rewrapped
 * as XMLElement by WrapHelper. Every mutating member checks readOnly first and throws
 * NotSupportedException when it is set, while queries read the held list directly.
 */
using System;
using System.Collections;
namespace nsoftware.GardeLia {
  public sealed class XMLElementList : System.ICloneable, System.Collections.IList {
    /// <summary>
    /// The list is held by reference, so changes made through this wrapper reach every other holder
    /// of it.
    /// </summary>
    internal XMLElementList(IList list, bool readOnly) {
      this.readOnly = readOnly;
      m_List = list;
    }

    public int Add(object value) {
      if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }

    /// <summary>
    /// Compares the unwrapped node against the held list's elements, using the node type's
    /// equality.
    /// </summary>
    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, object value) {
      if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    object IList.this[int index] {
      get {
        return WrapHelper(m_List[index]);
      }
      set {
        if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = (UnwrapHelper(value));
      }
    }

    public void Remove(object value) {
      if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }

    /// <summary>
    /// Elements that no longer fit are skipped silently: three items copied at index 1 into a
    /// length-2 array place only the first, in slot 1.
    /// </summary>
    public void CopyTo(Array array, int index) {
      IEnumerator e = ((IEnumerable)m_List).GetEnumerator();
      while (e.MoveNext() && index < array.Length)
      array.SetValue(WrapHelper(((Object)e.Current)), index++);
    }

    static private object Wrap(object o) {
      return o is XMLElement ? o : new XMLElement((FtpClient.XmlNode)o);
    }

    /// <summary>
    /// A raw XmlNode is returned unchanged; any other non-null object must be an XMLElement, or the
    /// cast throws.
    /// </summary>
    static private object Unwrap(object o) {
      return o is FtpClient.XmlNode ? o : ((XMLElement)o).Unwrap();
    }

    private object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    /// <summary>
    /// Null passes through untouched, so null elements are stored and returned as null.
    /// </summary>
    private object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
    }

    public int Count {
      get {
        return ((ICollection)m_List).Count;
      }
    }

    public bool IsSynchronized {
      get {
        return ((ICollection)m_List).IsSynchronized;
      }
    }

    public object SyncRoot {
      get {
        return ((ICollection)m_List).SyncRoot;
      }
    }

    /// <summary>
    /// Adds a Clone of every source element, not the element itself; a read-only target fails on
    /// the first Add.
    /// </summary>
    public void AddRange(XMLElementList coll) {
      foreach (XMLElement item in coll)
      Add((XMLElement)item.Clone());
    }

    public void Clear() {
      if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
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
      if (readOnly)
      throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    /// <summary>
    /// Unless the stored object is already an XMLElement, each read wraps it in a new XMLElement.
    /// </summary>
    public XMLElement this[int index] {
      get {
        return (XMLElement)WrapHelper(m_List[index]);
      }
      set {
        if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }
    IEnumerator IEnumerable.GetEnumerator() {
      return new nsoftware.core.EnumeratorWrapper(m_List.GetEnumerator(), new nsoftware.core.Wrapper(Wrap));
    }

    /// <summary>
    /// Copies into a fresh ips81q by cloning and unwrapping each non-null element, keeping nulls in
    /// place; the returned list is read-only exactly when this one is.
    /// </summary>
    public object Clone() {
      nsoftware.core.j2cs.ips81q coll = new nsoftware.core.j2cs.ips81q();
      for (int i = 0; i < this.Count; i++) {
        coll.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new XMLElementList(coll, readOnly);
    }

    private bool readOnly;
    private IList m_List;
  }

}
