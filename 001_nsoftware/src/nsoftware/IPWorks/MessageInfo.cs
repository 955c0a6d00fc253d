/*
 * Wraps a MessageInfo2 object as a get-only set of message properties and exposes collections of
 * them as a typed list. Each MessageInfo getter forwards to the inner object and turns a
 * NativeException into IPWorksException. MessageInfoList keeps MessageInfo2 objects in a backing
 * IList and unwraps arguments before handing them to that list. It builds a new MessageInfo around
 * an element each time one is read. A read-only list throws NotSupportedException from every
 * mutating member, and MessageInfoEnumerator wraps elements lazily as Current is read.
 */
using System;

using System.ComponentModel;

namespace nsoftware.IPWorks {
  using Asn1Support;
  using CertificateTools;

  /// <summary>
  /// ExpandableObjectConverter lets a property grid show the getters below as expandable
  /// sub-properties.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class MessageInfo : System.ICloneable, System.IDisposable, IDescriptiveProps {
    private MessageInfo2 obj;

    public MessageInfo() {
      obj = new MessageInfo2();
    }
    /// <summary>
    /// Stores the given object without copying it, so a wrapper built by the list reads the same
    /// MessageInfo2 the list holds.
    /// </summary>
    internal MessageInfo(MessageInfo2 obj) {
      this.obj = obj;
    }
    internal MessageInfo2 Unwrap() {
      return obj;
    }

    /// <summary>
    /// DefaultValue only marks the value that designers and serializers treat as unchanged; the
    /// property has no setter and nothing assigns it.
    /// </summary>
    [DefaultValue("")]
    public String Date {
      get {
        // A NativeException from the inner getter surfaces as IPWorksException, and the empty
        // finally block adds nothing; every getter below follows this pattern.
        try {
          return obj.GetDate();
        }
        catch(NativeException ex) { throw new IPWorksException(ex);} finally {}
      }
    }

    [DefaultValue("")]
    public String Flags {
      get {
        try {
          return obj.GetFlags();
        }
        catch(NativeException ex) { throw new IPWorksException(ex);} finally {}
      }
    }

    [DefaultValue("")]
    public String From {
      get {
        try {
          return obj.GetFrom();
        }
        catch(NativeException ex) { throw new IPWorksException(ex);} finally {}
      }
    }

    [DefaultValue("")]
    public String MessageId {
      get {
        try {
          return obj.GetMessageId();
        }
        catch(NativeException ex) { throw new IPWorksException(ex);} finally {}
      }
    }

    /// <summary>
    /// Defaults to 0, whereas the string properties default to an empty string.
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

    [DefaultValue("")]
    public String Subject {
      get {
        try {
          return obj.GetSubject();
        }
        catch(NativeException ex) { throw new IPWorksException(ex);} finally {}
      }
    }

    /// <summary>
    /// Disposes the inner object only when it implements IDisposable, then clears the field; a
    /// second call sees null and does nothing, but the getters and Clone no longer work.
    /// </summary>
    public void Dispose() {
      if (obj != null && obj is System.IDisposable) {
        ((System.IDisposable)obj).Dispose();
      }
      obj = null;
    }

    public object Clone() {
      // Wraps whatever the inner Clone returns in a new MessageInfo.
      return new MessageInfo((MessageInfo2)((MessageInfo2)obj).Clone());
    }

    /// <summary>
    /// Hidden from IntelliSense; when the inner object lacks IDescriptiveProps, it returns an empty
    /// array rather than null.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public String[] GetDescriptiveProps() {
      if (obj is IDescriptiveProps) {
        return ((IDescriptiveProps)obj).GetDescriptiveProps();
      }
      return new string[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      return (obj is IDescriptiveProps) && ((IDescriptiveProps)obj).GetShouldSerialize();
    }

  }
  public sealed class MessageInfoList : System.ICloneable, System.Collections.Generic.IList<MessageInfo>, System.Collections.Generic.ICollection<MessageInfo>, System.Collections.Generic.IEnumerable<MessageInfo>, System.Collections.IEnumerable, System.Collections.IList, System.Collections.ICollection {
    private System.Collections.IList m_List;
    /// <summary>
    /// Fixed by the constructor; each mutating member checks it before touching m_List.
    /// </summary>
    bool readOnly;

    internal MessageInfoList(System.Collections.IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    public void Add(MessageInfo value) {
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

    public bool Contains(MessageInfo value) {
      // Compares the unwrapped MessageInfo2, so any wrapper over the same inner object is found.
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(MessageInfo value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, MessageInfo value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List.Insert(index, UnwrapHelper(value));
    }

    public bool Remove(MessageInfo value) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      // Contains runs first because IList.Remove gives no result; an absent item yields false and
      // leaves the list untouched.
      bool result = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return result;
    }

    public void CopyTo(MessageInfo[] array, int index) {
      // Stops when either the items or the array run out: with 4 items, a 10-slot array and index
      // 8, it copies 2 items and drops the rest.
      System.Collections.IEnumerator iter = this.GetEnumerator();
      while (iter.MoveNext()
             && index < array.Length) {
        array.SetValue(WrapHelper(iter.Current), index++);
      }
    }

    public System.Collections.Generic.IEnumerator<MessageInfo> GetEnumerator() {
      // Wrapping is deferred to the enumerator, which creates one new MessageInfo per read of
      // Current.
      return new MessageInfoEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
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
      // Takes raw elements from the backing list and wraps them here; SetValue throws
      // InvalidCastException if the array can't hold a MessageInfo.
      System.Collections.IEnumerator iter = m_List.GetEnumerator();
      while (iter.MoveNext()
             && index < array.Length) {
        array.SetValue(WrapHelper(iter.Current), index++);
      }
    }

    /// <summary>
    /// An element that is already a MessageInfo is kept; otherwise it must be a MessageInfo2, or
    /// the cast throws InvalidCastException.
    /// </summary>
    static System.Object Wrap(System.Object o) {
      if (o is MessageInfo) {
        return o;
      }

      return new MessageInfo((MessageInfo2)o);
    }

    /// <summary>
    /// A MessageInfo2 passes through and a MessageInfo hands back its inner object; any other type
    /// throws InvalidCastException.
    /// </summary>
    static System.Object Unwrap(System.Object o) {
      if (o is MessageInfo2) {
        return o;
      }

      return ((MessageInfo)o).Unwrap();
    }

    private System.Object WrapHelper(System.Object o) {
      if (o != null) {
        return Wrap(o);
      }
      return null;
    }

    /// <summary>
    /// Maps null to null, which Unwrap alone can't do because it would call Unwrap on a null
    /// MessageInfo.
    /// </summary>
    private System.Object UnwrapHelper(System.Object o) {
      if (o != null) {
        return Unwrap(o);
      }
      return null;
    }

    public int Count {
      get { return m_List.Count; }
    }
    int System.Collections.Generic.ICollection<MessageInfo>.Count {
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
    /// Each source item is cloned before being added, so this list receives new wrappers rather
    /// than the source's own.
    /// </summary>
    public void AddRange(MessageInfoList coll) {
      foreach (MessageInfo item in coll) {
        Add((MessageInfo)item.Clone());
      }
    }

    public void Clear() {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List.Clear();
    }
    void System.Collections.Generic.ICollection<MessageInfo>.Clear() {
      this.Clear();
    }
    void System.Collections.IList.Clear() {
      this.Clear();
    }

    public bool IsFixedSize {
      get { return m_List.IsFixedSize; }
    }

    public bool IsReadOnly {
      get {
        return readOnly;
      }
    }
    bool System.Collections.IList.IsReadOnly {
      get { return this.IsReadOnly; }
    }
    bool System.Collections.Generic.ICollection<MessageInfo>.IsReadOnly {
      get { return this.IsReadOnly; }
    }

    public void RemoveAt(int index) {
      if (readOnly) {
        throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      }

      m_List.RemoveAt(index);
    }
    void System.Collections.Generic.IList<MessageInfo>.RemoveAt(int index) {
      this.RemoveAt(index);
    }
    void System.Collections.IList.RemoveAt(int index) {
      this.RemoveAt(index);
    }

    /// <summary>
    /// The getter builds a new MessageInfo on every call: two reads of index 0 give different
    /// wrappers over the same MessageInfo2.
    /// </summary>
    public MessageInfo this[int index] {
      get { return (MessageInfo)WrapHelper(m_List[index]); }
      set {
        if (readOnly) {
          throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        }

        m_List[index] = UnwrapHelper(value);
      }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return new WrappingEnumerator(m_List.GetEnumerator(), new ObjectTransform(Wrap));
    }

    /// <summary>
    /// Reads each item through the indexer, clones it and unwraps the clone, keeping null slots as
    /// null, so the result lines up index for index with this list.
    /// </summary>
    public object Clone() {
      ObjectList c = new ObjectList();
      for (int i = 0; i < this.Count; ++i) {
        c.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new MessageInfoList(c, readOnly);
    }
  }
  /// <summary>
  /// Typed enumerator over the backing list's elements; it wraps only when Current is read and
  /// leaves positioning and Reset to the held enumerator.
  /// </summary>
  public class MessageInfoEnumerator : System.Collections.Generic.IEnumerator<MessageInfo>, System.Collections.IEnumerator, System.IDisposable {
    System.Collections.IEnumerator m_Enumerator;
    internal MessageInfoEnumerator(System.Collections.IEnumerator enumerator, ObjectTransform wrap) {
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

    public MessageInfo Current {
      get {
        return (MessageInfo)WrapHelper(m_Enumerator.Current);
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
    /// Releases the reference without disposing the held enumerator; calls made after this throw
    /// NullReferenceException.
    /// </summary>
    public void Dispose() {
      m_Enumerator = null;
    }
  }
}
