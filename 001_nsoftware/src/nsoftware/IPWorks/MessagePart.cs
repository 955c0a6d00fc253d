/*
 * Gives get-only access to the properties of an inner MessagePart2 and holds collections of them
 * in a typed list. MessagePart forwards each getter to the inner object, rethrowing
 * NativeException as IPWorksException, and Dispose releases that object. MessagePartList stores
 * MessagePart2 objects in a backing IList. Writes unwrap the argument first, reads wrap the stored
 * element in a new MessagePart, and null passes both ways unchanged. A list built read-only
 * rejects changes with NotSupportedException, and MessagePartEnumerator walks the backing
 * enumerator, wrapping on each read of Current.
 */
using System;

using System.ComponentModel;

namespace nsoftware.IPWorks {
  using Asn1Support;
  using CertificateTools;

  /// <summary>
  /// Lets a property grid expand a MessagePart into its getter values.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class MessagePart : System.ICloneable, System.IDisposable, IDescriptiveProps {
    /// <summary>
    /// The inner object behind every getter; Dispose sets it to null.
    /// </summary>
    private MessagePart2 obj;

    public MessagePart() {
      obj = new MessagePart2();
    }
    /// <summary>
    /// Keeps the given MessagePart2 by reference; this is the path the list uses when wrapping
    /// stored elements.
    /// </summary>
    internal MessagePart(MessagePart2 obj) {
      this.obj = obj;
    }
    internal MessagePart2 Unwrap() {
      return obj;
    }

    /// <summary>
    /// All nine properties are get-only; DefaultValue just marks the value that designers treat as
    /// unchanged.
    /// </summary>
    [DefaultValue("")]
    public String ContentDisposition {
      get {
        // Any NativeException from the inner object is rethrown as IPWorksException, as in each
        // getter here.
        try {
          return obj.GetContentDisposition();
        }
        catch(NativeException ex) { throw new IPWorksException(ex);} finally {}
      }
    }

    [DefaultValue("")]
    public String ContentEncoding {
      get {
        try {
          return obj.GetContentEncoding();
        }
        catch(NativeException ex) { throw new IPWorksException(ex);} finally {}
      }
    }

    [DefaultValue("")]
    public String ContentId {
      get {
        try {
          return obj.GetContentId();
        }
        catch(NativeException ex) { throw new IPWorksException(ex);} finally {}
      }
    }

    [DefaultValue("")]
    public String ContentType {
      get {
        try {
          return obj.GetContentType();
        }
        catch(NativeException ex) { throw new IPWorksException(ex);} finally {}
      }
    }

    [DefaultValue("")]
    public String FileName {
      get {
        try {
          return obj.GetFileName();
        }
        catch(NativeException ex) { throw new IPWorksException(ex);} finally {}
      }
    }

    [DefaultValue("")]
    public String Id {
      get {
        try {
          return obj.GetId();
        }
        catch(NativeException ex) { throw new IPWorksException(ex);} finally {}
      }
    }

    [DefaultValue("")]
    public String MultipartMode {
      get {
        try {
          return obj.GetMultipartMode();
        }
        catch(NativeException ex) { throw new IPWorksException(ex);} finally {}
      }
    }

    [DefaultValue("")]
    public String Parameters {
      get {
        try {
          return obj.GetParameters();
        }
        catch(NativeException ex) { throw new IPWorksException(ex);} finally {}
      }
    }

    /// <summary>
    /// The only numeric property; its default is 0 rather than an empty string.
    /// </summary>
    [DefaultValue(0)]
    public Int64 Size {
      get {
        try {
          return obj.GetSize();
        }
        catch(NativeException ex) { throw new IPWorksException(ex);} finally {}
      }
    }

    /// <summary>
    /// Disposes the inner object if it is IDisposable and then drops it; repeating the call is
    /// harmless, but the getters and Clone then hit a null inner object.
    /// </summary>
    public void Dispose() {
      if (obj != null && obj is System.IDisposable) {
        ((System.IDisposable)obj).Dispose();
      }
      obj = null;
    }

    public object Clone() {
      // The copy wraps the result of the inner object's Clone.
      return new MessagePart((MessagePart2)((MessagePart2)obj).Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public String[] GetDescriptiveProps() {
      // Answers from the inner object when it supports IDescriptiveProps, and otherwise returns an
      // empty array.
      if (obj is IDescriptiveProps) {
        return ((IDescriptiveProps)obj).GetDescriptiveProps();
      }
      return new string[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // False whenever the inner object lacks IDescriptiveProps.
      return (obj is IDescriptiveProps) && ((IDescriptiveProps)obj).GetShouldSerialize();
    }

  }
  public sealed class MessagePartList : System.ICloneable, System.Collections.Generic.IList<MessagePart>, System.Collections.Generic.ICollection<MessagePart>, System.Collections.Generic.IEnumerable<MessagePart>, System.Collections.IEnumerable, System.Collections.IList, System.Collections.ICollection {
    private System.Collections.IList m_List;
    bool readOnly;

    /// <summary>
    /// Stores the passed list by reference, so changes made through this wrapper land in it
    /// directly.
    /// </summary>
    internal MessagePartList(System.Collections.IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(MessagePart value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      try {
        m_List.Add(UnwrapHelper(value));
      }
      catch (NativeException e) {
        throw new IPWorksException(e);
      }
    }

    public bool Contains(MessagePart value) {
      // Searches by the unwrapped MessagePart2, so the backing list's equality for inner objects
      // decides the result.
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(MessagePart value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, MessagePart value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(MessagePart value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      // IList.Remove returns void, so presence is checked first; Unwrap runs twice but yields the
      // same inner object both times.
      bool result = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return result;
    }

    public void CopyTo(MessagePart[] array, int index) {
      // Copies until the source or the array runs out: with 3 parts, a 2-slot array and index 0,
      // it copies the first 2 parts and skips the third without an exception.
      System.Collections.IEnumerator iter = this.GetEnumerator();
      while (iter.MoveNext()
             && index < array.Length) {
        array.SetValue(WrapHelper(iter.Current), index++);
      }
    }

    public System.Collections.Generic.IEnumerator<MessagePart> GetEnumerator() {
      // The enumerator receives Wrap and applies it lazily to each Current.
      return new MessagePartEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
    }

    public int Add(System.Object value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      return m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(System.Object value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(System.Object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, System.Object value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List.Insert(index, UnwrapHelper(value));
    }

    Object System.Collections.IList.this[int index] {
      get {
        return WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) {
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        }

        m_List[index] = UnwrapHelper(value);
      }
    }

    public void Remove(System.Object value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List.Remove(UnwrapHelper(value));
    }

    public void CopyTo(System.Array array, int index) {
      // Wraps raw backing elements itself; an array whose element type can't take a MessagePart
      // makes SetValue throw InvalidCastException.
      System.Collections.IEnumerator iter = m_List.GetEnumerator();
      while (iter.MoveNext()
             && index < array.Length) {
        array.SetValue(WrapHelper(iter.Current), index++);
      }
    }

    /// <summary>
    /// A MessagePart passes through, a MessagePart2 gets a new wrapper on each call, and anything
    /// else fails the cast.
    /// </summary>
    static System.Object Wrap(System.Object o) {
      if (o is MessagePart) {
        return o;
      }

      return new MessagePart((MessagePart2)o);
    }

    /// <summary>
    /// Inverse of Wrap: a MessagePart2 passes through, and a MessagePart yields its inner object
    /// via Unwrap.
    /// </summary>
    static System.Object Unwrap(System.Object o) {
      if (o is MessagePart2) {
        return o;
      }

      return ((MessagePart)o).Unwrap();
    }

    /// <summary>
    /// Null stays null instead of becoming a wrapper around a null MessagePart2.
    /// </summary>
    private System.Object WrapHelper(System.Object o) {
      if (o != null) {
        return Wrap(o);
      }
      return null;
    }

    private System.Object UnwrapHelper(System.Object o) {
      if (o != null) {
        return Unwrap(o);
      }
      return null;
    }

    public int Count {
      get { return m_List.Count; }
    }
    int System.Collections.Generic.ICollection<MessagePart>.Count {
      get { return this.Count; }
    }
    int System.Collections.ICollection.Count {
      get { return this.Count; }
    }

    public bool IsSynchronized {
      get { return m_List.IsSynchronized; }
    }

    public object SyncRoot {
      get { return m_List.SyncRoot; }
    }

    /// <summary>
    /// Appends clones of the source parts in source order, through the typed Add and its read-only
    /// check.
    /// </summary>
    public void AddRange(MessagePartList coll) {
      foreach (MessagePart item in coll) {
        Add((MessagePart)item.Clone());
      }
    }

    public void Clear() {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List.Clear();
    }
    void System.Collections.Generic.ICollection<MessagePart>.Clear() {
      this.Clear();
    }
    void System.Collections.IList.Clear() {
      this.Clear();
    }

    public bool IsFixedSize {
      get { return m_List.IsFixedSize; }
    }

    /// <summary>
    /// Comes from the constructor flag only; the backing list's own IsReadOnly is not consulted.
    /// </summary>
    public bool IsReadOnly {
      get {
        return readOnly;
      }
    }
    bool System.Collections.IList.IsReadOnly {
      get { return this.IsReadOnly; }
    }
    bool System.Collections.Generic.ICollection<MessagePart>.IsReadOnly {
      get { return this.IsReadOnly; }
    }

    public void RemoveAt(int index) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List.RemoveAt(index);
    }
    void System.Collections.Generic.IList<MessagePart>.RemoveAt(int index) {
      this.RemoveAt(index);
    }
    void System.Collections.IList.RemoveAt(int index) {
      this.RemoveAt(index);
    }

    /// <summary>
    /// Reading builds a new MessagePart around the stored MessagePart2, so list[0] == list[0]
    /// compares two distinct wrappers and is false.
    /// </summary>
    public MessagePart this[int index] {
      get { return (MessagePart)WrapHelper(m_List[index]); }
      set {
        if (readOnly) {
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        }

        m_List[index] = UnwrapHelper(value);
      }
    }

    /// <summary>
    /// Non-generic enumeration uses WrappingEnumerator, fed the same Wrap delegate.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
    }

    public object Clone() {
      // Each slot is read, cloned through the wrapper and unwrapped again, so the new list stores
      // MessagePart2 objects in the same order; with 0 items the loop is skipped and an empty list
      // results.
      ObjectList c = new ObjectList();
      for (int i = 0; i < this.Count; ++i) {
        c.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new MessagePartList(c, readOnly);
    }
  }
  /// <summary>
  /// Yields MessagePart values from an enumerator over inner objects, wrapping on each read of
  /// Current.
  /// </summary>
  public class MessagePartEnumerator : System.Collections.Generic.IEnumerator<MessagePart>, System.Collections.IEnumerator, System.IDisposable {
    System.Collections.IEnumerator m_Enumerator;
    internal MessagePartEnumerator(System.Collections.IEnumerator enumerator, ObjectTransform wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }
    private ObjectTransform Wrap;
    protected System.Object WrapHelper(System.Object o) {
      if (o != null) {
        return Wrap(o);
      }
      return null;
    }

    public MessagePart Current {
      get {
        return (MessagePart)WrapHelper(m_Enumerator.Current);
      }
    }
    System.Object System.Collections.IEnumerator.Current {
      get {
        return WrapHelper(m_Enumerator.Current);
      }
    }

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }
    public void Reset() {
      m_Enumerator.Reset();
    }
    /// <summary>
    /// Only nulls the field; the held enumerator is not disposed, and this object is unusable
    /// afterwards.
    /// </summary>
    public void Dispose() {
      m_Enumerator = null;
    }
  }
}
