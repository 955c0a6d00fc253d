/*
 * Presents an IList of raw MimeAttachment objects as a list of FileAttachment wrappers, usable
 * through both the generic and the non-generic list interfaces. The backing list is kept by
 * reference, so edits through either side are visible to both. Values are unwrapped on the way in
 * and wrapped afresh on each read, with null passed through. Every mutating path, including
 * explicit interface members that forward to the public ones, checks the readOnly flag first.
 * Clone and AddRange copy attachments by cloning each element.
 */
namespace nsoftware.IPWorks {
  using Asn1Support;
  using CertificateTools;
  using System;
  using System.Collections;
  public sealed class FileAttachmentList : System.ICloneable, System.Collections.Generic.IList<FileAttachment>, System.Collections.Generic.ICollection<FileAttachment>, System.Collections.Generic.IEnumerable<FileAttachment>, IEnumerable, IList, ICollection {
    private IList m_List;
    /// <summary>
    /// Enforced by this wrapper, not the backing list. IsReadOnly reports this flag, while
    /// IsFixedSize, IsSynchronized and SyncRoot come from the list itself.
    /// </summary>
    private bool readOnly;
    
    
    internal FileAttachmentList(IList list, bool readOnly) {
      // Stored without copying, so the caller's list and this wrapper share one set of elements.
      m_List = list;
      this.readOnly = readOnly;
    }
    
    public void Add(FileAttachment value) {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      // Only this Add turns NativeException into IPWorksException, while the other mutators let
      // exceptions from the backing list through unchanged.
      try {
        m_List.Add(UnwrapHelper(value));
      }
      catch(NativeException ex) {
        throw new IPWorksException(ex);
      }
    }
    
    public bool Contains(FileAttachment value) {
      return m_List.Contains(UnwrapHelper(value));
    }
    
    public int IndexOf(FileAttachment value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }
    
    public void Insert(int index, FileAttachment value) {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }
    
    public bool Remove(FileAttachment value) {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      // Records presence beforehand, because IList.Remove reports nothing.
      bool r = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return r;
    }
    
    public void CopyTo(FileAttachment[] array, int index) {
      IEnumerator e = GetEnumerator();
      // Stops when the array is full instead of throwing, so elements beyond its end are left out.
      while(e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }
    
    public System.Collections.Generic.IEnumerator<FileAttachment> GetEnumerator() {
      return new FileAttachmentEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
    }
    
  /// <summary>Add a new element to the collection.</summary>
    public int Add(object value) {
      // Returns the index that the backing list's Add reports.
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }
    
    public bool Contains(object value) {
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
    
    /// <summary>
    /// A set accepts either a FileAttachment or a raw MimeAttachment, because Unwrap passes the
    /// latter through unchanged.
    /// </summary>
    object IList.this[int index] {
      get {
        return WrapHelper(m_List[index]);
      }
      set {
        if(readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }
    
    public void Remove(object value) {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }
    
    public void CopyTo(Array array, int index) {
      // Unlike the generic CopyTo, this reads the backing list directly and wraps each raw element
      // itself.
      IEnumerator e = m_List.GetEnumerator();
      while(e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }
    
    /// <summary>
    /// Each call creates a new FileAttachment around the stored MimeAttachment, while a value that
    /// is already a FileAttachment comes back unchanged.
    /// </summary>
    private static object Wrap(object o) {
      if(o is FileAttachment)
        return o;
      else
        return new FileAttachment((MimeAttachment)o);
    }
    
    /// <summary>
    /// Lets non-generic callers pass either type, and anything that is neither fails the cast.
    /// </summary>
    private static object Unwrap(object o) {
      if(o is MimeAttachment)
        return o;
      else
        return ((FileAttachment)o).Unwrap();
    }
    
    private object WrapHelper(object o) {
      return o != null ? Wrap(o) : null;
    }
    
    private object UnwrapHelper(object o) {
      return o != null ? Unwrap(o) : null;
    }
    
    /// <summary>The number of elements in the collection.</summary>
    public int Count {
      get {
        return m_List.Count;
      }
    }
    
    /// <summary>
    /// Explicit interface members forward to the public ones, so the count and the readOnly checks
    /// live in one place.
    /// </summary>
    int System.Collections.Generic.ICollection<FileAttachment>.Count {
      get {
        return Count;
      }
    }

    int System.Collections.ICollection.Count {
      get {
        return Count;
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
    
    public void AddRange(FileAttachmentList coll) {
      // Each item is cloned before it is added, and each Add still checks readOnly.
      foreach(FileAttachment item in coll)
        this.Add((FileAttachment)(item.Clone()));
    }
    
    /// <summary>Clear the collection.</summary>
    public void Clear() {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }
    
    void System.Collections.Generic.ICollection<FileAttachment>.Clear() {
      Clear();
    }
    
    void IList.Clear() {
      Clear();
    }
    
    public bool IsFixedSize {
      get {
        return m_List.IsFixedSize;
      }
    }
    
    /// <summary>Whether the collection is read only.</summary>
    public bool IsReadOnly {
      get {
        return readOnly;
      }
    }
    
    bool IList.IsReadOnly {
      get {
        return IsReadOnly;
      }
    }

    bool System.Collections.Generic.ICollection<FileAttachment>.IsReadOnly {
      get {
        return IsReadOnly;
      }
    }
    
  /// <summary>Remove the element at the specified index.</summary>
    public void RemoveAt(int index) {
      if(readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }
    
    void System.Collections.Generic.IList<FileAttachment>.RemoveAt(int index) {
      RemoveAt(index);
    }

    void IList.RemoveAt(int index) {
      RemoveAt(index);
    }
    
    public FileAttachment this [int index] {
      get {
        // A new wrapper is built on every read of an index.
        return (FileAttachment)WrapHelper(m_List[index]);
      }
      set {
        if(readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }
    
    IEnumerator IEnumerable.GetEnumerator() {
      return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
    }
    
    /// <summary>
    /// Deep copy into a new ObjectList that keeps the same readOnly flag. Null elements stay null,
    /// and every other element is cloned and then unwrapped, so the copy also stores raw
    /// MimeAttachment objects.
    /// </summary>
    public object Clone() {
      Asn1Support.ObjectList copyList = new Asn1Support.ObjectList();
      for(int i = 0; i < Count; i++)
        copyList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      return new FileAttachmentList(copyList, this.readOnly);
    }
  }
}
