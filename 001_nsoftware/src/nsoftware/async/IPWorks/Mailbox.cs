/*
 * Mailbox is a read-only view of a TlsHandshake.TextTriple. Its three string properties each call
 * one getter on the inner object and rethrow TlsHandshake.MailException as IPWorksException. With
 * no setters, its values come only from the inner object it wraps. MailboxList presents an untyped
 * inner list of TextTriple objects as a typed list of Mailbox wrappers: it unwraps on writes,
 * wraps anew on each read, and its mutators throw NotSupportedException when it was built
 * read-only. MailboxEnumerator applies the same wrapping during foreach.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace nsoftware.@async.IPWorks {
  public class Mailbox: ICloneable, IDisposable, TlsHandshake.IDescriptor {
    private TlsHandshake.TextTriple obj;

    /// <summary>
    /// Nothing in this class can change the inner object, so a Mailbox built this way reports
    /// whatever a fresh TlsHandshake.TextTriple returns.
    /// </summary>
    public Mailbox() {
      obj = new TlsHandshake.TextTriple();
    }

    /// <summary>
    /// Adopts the given object without copying; MailboxList uses this to hand out views over its
    /// stored entries.
    /// </summary>
    internal Mailbox(TlsHandshake.TextTriple obj) {
      this.obj = obj;
    }

    internal TlsHandshake.TextTriple Unwrap() {
      return this.obj;
    }


    /// <summary>
    /// DefaultValueAttribute is designer metadata only; the getter returns what the inner object
    /// reports and translates only TlsHandshake.MailException.
    /// </summary>
    [global::System.ComponentModel.DefaultValueAttribute("")]
    public string Flags {
      get {
        try {
          return obj.GetThird();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [global::System.ComponentModel.DefaultValueAttribute("")]
    public string Name {
      get {
        try {
          return obj.GetFirst();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }

    [global::System.ComponentModel.DefaultValueAttribute("")]
    public string Separator {
      get {
        try {
          return obj.GetSecond();
        }
        catch(TlsHandshake.MailException e) {
          throw new IPWorksException(e);
        }
      }
    }




    /// <summary>
    /// Disposes the inner object only when it implements IDisposable, then clears it. After that,
    /// properties and Clone throw NullReferenceException, which is not translated.
    /// </summary>
    public void Dispose() {
      if(obj != null) {
        if(obj is System.IDisposable) ((System.IDisposable)obj).Dispose();
      }
      obj = null;
    }

    /// <summary>
    /// The result has its own TextTriple from the inner Clone, so disposing one Mailbox does not
    /// clear the other's reference.
    /// </summary>
    public object Clone() {
      return new Mailbox((TlsHandshake.TextTriple)obj.Clone());
    }


    #region Designtime methods
      [EditorBrowsable(EditorBrowsableState.Never)]
      public string[] GetDescriptiveProps() {
        // Falls back to an empty array when the inner object lacks TlsHandshake.IDescriptor or has
        // been cleared by Dispose.
        if(obj is TlsHandshake.IDescriptor) return ((TlsHandshake.IDescriptor)obj).GetDescriptiveProps();
        return new string[] {};
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      public bool GetShouldSerialize() {
        // Gives false without a cast when the inner object is not a TlsHandshake.IDescriptor.
        return (obj is TlsHandshake.IDescriptor) && ((TlsHandshake.IDescriptor)obj).GetShouldSerialize();
      }
    #endregion
  }

  public sealed class MailboxList: ICloneable, IList<Mailbox>, IList {
    private IList m_List;
    /// <summary>
    /// Checked by every mutator before the inner list is touched.
    /// </summary>
    private bool readOnly;

    internal MailboxList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    #region IList<Mailbox> Members

    public void Add(Mailbox value) {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(Mailbox value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(Mailbox value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, Mailbox value) {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
      m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// Presence is tested before removal, so the result is false when the Mailbox's triple is not
    /// in the list.
    /// </summary>
    public bool Remove(Mailbox value) {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
      bool ret = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return ret;
    }

    /// <summary>
    /// Entries beyond the array's length are skipped without error.
    /// </summary>
    public void CopyTo(Mailbox[] array, int index) {
      System.Collections.IEnumerator e = GetEnumerator();
      while (e.MoveNext() && index < array.Length) {
        array.SetValue(WrapHelper(e.Current), index++);
      }
    }

    public IEnumerator<Mailbox> GetEnumerator() {
      return new MailboxEnumerator(m_List.GetEnumerator(), new TlsHandshake.WrapDelegate(Wrap));
    }

  #endregion
  
  #region IList Members

    public int Add(object value) {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
      return m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, object value) {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
      m_List.Insert(index, UnwrapHelper(value));
    }

    object IList.this[int index] {
      get {
        return WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
        m_List[index] = UnwrapHelper(value);
      }
    }

    public void Remove(object value) {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
      m_List.Remove(UnwrapHelper(value));
    }

    /// <summary>
    /// Unlike the typed overload, this one reads raw inner values and wraps them here.
    /// </summary>
    public void CopyTo(System.Array array, int index) {
      System.Collections.IEnumerator e = m_List.GetEnumerator();
      while (e.MoveNext() && index < array.Length) {
        array.SetValue(WrapHelper(e.Current), index++);
      }
    }

  #endregion

  #region Helper methods
    /// <summary>
    /// Stored values are TextTriple objects, so each read takes the second branch and creates a new
    /// Mailbox; two reads of one index give two distinct objects.
    /// </summary>
    private static object Wrap(object o) {
      if (o is Mailbox) return o;
      return new Mailbox((TlsHandshake.TextTriple)o);
    }

    /// <summary>
    /// A Mailbox is stored as the TextTriple it wraps; any other type throws InvalidCastException.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is TlsHandshake.TextTriple) return o;
      return ((Mailbox)o).Unwrap();
    }
    
    private object WrapHelper(object o) {
      if (o == null) return null;
      return Wrap(o);
    }

    private object UnwrapHelper(object o) {
      if (o == null) return null;
      return Unwrap(o);
    }

  #endregion

  #region ICollection Members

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
  
  #region IList<Mailbox> Members

    /// <summary>
    /// Stores a clone of each triple rather than the caller's, so later changes to coll's entries
    /// do not reach this list.
    /// </summary>
    public void AddRange(MailboxList coll) {
      foreach(Mailbox item in coll) {
        this.Add((Mailbox)item.Clone());
      }
    }

    public void Clear() {
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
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
      if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
      m_List.RemoveAt(index);
    }

    /// <summary>
    /// A Mailbox assigned here is kept only as its triple, so a later read returns a different
    /// Mailbox object over that same triple.
    /// </summary>
    public Mailbox this[int index] {
      get {
        return (Mailbox)WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) { throw new NotSupportedException("Operation prohibited: list is read-only."); }
        m_List[index] = UnwrapHelper(value);
      }
    }
  #endregion
  
  #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator() {
      return new TlsHandshake.WrappingEnumerator(m_List.GetEnumerator(), new TlsHandshake.WrapDelegate(Wrap));
    }

  #endregion
    
  #region ICloneable Members

    /// <summary>
    /// Every entry is cloned; a null entry stays null. The copy keeps the read-only flag.
    /// </summary>
    public object Clone() {
      Common.ObjectList newList = new Common.ObjectList();
      for (int i = 0; i < this.Count; i++) {
          // Mailbox.Clone copies the triple, and UnwrapHelper extracts the copy, so the new list
          // stores separate TextTriple objects.
          newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new MailboxList(newList, this.readOnly);
    }
  #endregion
  
  }

  /// <summary>
  /// Wraps each non-null element through the delegate given by MailboxList; nulls come back as
  /// null.
  /// </summary>
  public class MailboxEnumerator: IEnumerator<Mailbox> {
    private IEnumerator m_Enumerator;
    private TlsHandshake.WrapDelegate Wrap;

    internal MailboxEnumerator(IEnumerator enumerator, TlsHandshake.WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      if (o == null) return null;
      return Wrap.Invoke(o);
    }

  #region IEnumerator<Mailbox> Members

    public Mailbox Current {
      get {
        return (Mailbox)WrapHelper(m_Enumerator.Current);
      }
    }

  #endregion
  
  #region IEnumerator Members

    object IEnumerator.Current {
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

    #region IDisposable Members

      /// <summary>
      /// Clears the reference only; calling MoveNext or Current afterwards throws
      /// NullReferenceException.
      /// </summary>
      public void Dispose() {
        m_Enumerator = null;
      }
    #endregion
  #endregion
  }

}
