/*
 * Wraps a native content-type record in a public class and provides a list type that stores native
 * objects but hands out wrappers. ContentType reads each property through its private
 * NativeContentType and converts ArchiveException2 into RalnoLorException. ContentTypeList keeps
 * an untyped IList of natives: every write unwraps the value first, and every read wraps the
 * stored native in a new ContentType. Mutating calls are refused while the read-only flag is set.
 * Because a wrapper is built on each read, two reads of one index give different ContentType
 * instances around the same native object.
 */
namespace nsoftware.RalnoLor  {
  using System;
  using Archiving;

  /// <summary>
  /// Public wrapper around a NativeContentType; every accessor passes through to it and rethrows
  /// ArchiveException2 as RalnoLorException, so callers only ever see the public exception type.
  /// </summary>
  [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))] public class ContentType : System.ICloneable, System.IDisposable, IDescriptiveProps {


    /// <summary>
    /// Holds the native object that every accessor reads; it is set by a constructor and cleared
    /// only by Dispose.
    /// </summary>
    private NativeContentType obj = null;

    public ContentType() {
      obj = new NativeContentType();
    }
    
    /// <summary>
    /// Adopts the given native object without copying it, so this wrapper shares it with the
    /// caller; the list's Wrap builds wrappers this way.
    /// </summary>
    internal ContentType(NativeContentType obj) {
      this.obj = obj;
    }

    /// <summary>
    /// Gives list code the native object, so the list stores natives rather than wrappers.
    /// </summary>
    internal NativeContentType Unwrap() {
      return obj;
    }


    /// <summary>
    /// The designer default here is true, while the string properties in this class default to the
    /// empty string; the value itself comes from obj.L().
    /// </summary>
    [System.ComponentModel.DefaultValue(true)]
    public bool IsOverride {
      get {
        try {
          return obj.L();
        } catch(ArchiveException2 ex) {
          throw new RalnoLorException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string MediaType {
      get {
        try {
          return obj.v();
        } catch(ArchiveException2 ex) {
          throw new RalnoLorException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string Target {
      get {
        try {
          return obj.X();
        } catch(ArchiveException2 ex) {
          throw new RalnoLorException(ex);
        }
    }
    }


/// <summary>
/// After Dispose the field is null, so any later property read or Clone throws
/// NullReferenceException rather than RalnoLorException.
/// </summary>
public void Dispose() {
  // Only a native type that implements IDisposable is disposed. For a wrapper taken from a list,
  // this acts on the native object that the list still holds.
  if (obj != null && obj is System.IDisposable) {
      ((System.IDisposable)obj).Dispose();
  }
  obj = null;
}

/// <summary>
/// Builds a new wrapper around the result of obj.n(), cast to NativeContentType; the original
/// wrapper and its native object are left as they were.
/// </summary>
public object Clone() {
  return new ContentType((NativeContentType)obj.n());
}

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public string[] GetDescriptiveProps() {
  // Forwards to the native object when it implements IDescriptiveProps, and otherwise returns an
  // empty array, so this never yields null.
  if (obj is IDescriptiveProps) {
    return ((IDescriptiveProps)obj).GetDescriptiveProps();
  } else return new string[0];
}

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public bool GetShouldSerialize() {
  // Uses the same forwarding as GetDescriptiveProps; a native object without the interface reports
  // false.
  if (obj is IDescriptiveProps) {
    return ((IDescriptiveProps)obj).GetShouldSerialize();
  } else return false;
}
  }

  /// <summary>
  /// The generic IList&lt;ContentType&gt; members and the untyped IList members both route values
  /// through UnwrapHelper and WrapHelper, so both surfaces can be used on the same instance.
  /// </summary>
  public sealed class ContentTypeList : System.ICloneable, System.Collections.Generic.IList<ContentType>, System.Collections.IList {
    private System.Collections.IList m_List = null;
    /// <summary>
    /// Fixed at construction. Every mutating member checks it before touching m_List, so a refused
    /// call leaves the list unchanged.
    /// </summary>
    private bool readOnly = false;

    /// <summary>
    /// Adopts the given list as backing store without copying it, so changes made through this
    /// wrapper show in that list, and changes to that list show here.
    /// </summary>
    internal ContentTypeList(System.Collections.IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    #region IList<ContentType> Members

    public void Add(ContentType value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    /// <summary>
    /// The value is unwrapped first, so the search runs against the native objects that m_List
    /// actually holds.
    /// </summary>
    public bool Contains(ContentType value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(ContentType value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, ContentType value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// IList.Remove returns nothing, so Contains is checked first to produce the bool result before
    /// the removal.
    /// </summary>
    public bool Remove(ContentType value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      bool found = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return found;
    }

    /// <summary>
    /// Walks the typed enumerator, whose items are already wrappers, so Wrap hands them back
    /// unchanged. Copying stops once index reaches array.Length: five items copied into a length-4
    /// array from index 2 fill slots 2 and 3 only.
    /// </summary>
    public void CopyTo(ContentType[] array, int index) {
      System.Collections.IEnumerator en = GetEnumerator();
      while (en.MoveNext() && (index < array.Length))
        array.SetValue(WrapHelper(en.Current), index++);
    }

    /// <summary>
    /// Passes this class's static Wrap to the enumerator as a delegate, so items are wrapped lazily
    /// as Current is read.
    /// </summary>
    public System.Collections.Generic.IEnumerator<ContentType> GetEnumerator() {
      return new ContentTypeEnumerator(m_List.GetEnumerator(), new Archiving.WrapFunc(Wrap));
    }
    #endregion

    #region IList Members

    /// <summary>
    /// Returns the index that m_List.Add reports for the stored native object.
    /// </summary>
    public int Add(object value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, object value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// The getter returns a wrapper typed as object. The setter accepts either a wrapper or a
    /// native object, because UnwrapHelper passes natives through unchanged.
    /// </summary>
    object System.Collections.IList.this[int index] {
      get {
        return WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    public void Remove(object value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }

    /// <summary>
    /// Unlike the typed overload, this enumerates m_List directly, so each native item is wrapped
    /// here; null entries are copied as null.
    /// </summary>
    public void CopyTo(System.Array array, int index) {
      System.Collections.IEnumerator en = m_List.GetEnumerator();
      while (en.MoveNext() && (index < array.Length))
        array.SetValue(WrapHelper(en.Current), index++);
    }

    /// <summary>
    /// A ContentType is returned unchanged and anything else is treated as a native; a non-null
    /// object of another type makes the cast throw InvalidCastException.
    /// </summary>
    private static object Wrap(object o) {
      if (o is ContentType) return o;
      else return new ContentType((NativeContentType)o);
    }

    /// <summary>
    /// Mirrors Wrap: natives pass through, and anything else must be a ContentType, whose native
    /// object is returned.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is NativeContentType) return o;
      else return ((ContentType)o).Unwrap();
    }

    /// <summary>
    /// Null entries stay null instead of being wrapped.
    /// </summary>
    private object WrapHelper(object o) {
      return (o == null) ? null : Wrap(o);
    }

    private object UnwrapHelper(object o) {
      return (o == null) ? null : Unwrap(o);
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

    /// <summary>
    /// Adds a clone of each element of coll rather than the element itself. On a read-only target
    /// the first Add throws, so nothing is added.
    /// </summary>
    public void AddRange(ContentTypeList coll) {
      foreach (ContentType x in coll) {
        Add((ContentType)x.Clone());
      }
    }
    #endregion

    #region IList Members

    public void Clear() {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }

    /// <summary>
    /// Reports the backing list's fixed-size flag, which is separate from readOnly.
    /// </summary>
    public bool IsFixedSize {
      get {
        return m_List.IsFixedSize;
      }
    }

    /// <summary>
    /// Reflects only the flag given at construction, not whether m_List itself is read-only.
    /// </summary>
    public bool IsReadOnly {
      get {
        return readOnly;
      }
    }

    public void RemoveAt(int index) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    /// <summary>
    /// Each get builds a new ContentType around the stored native, so two reads of the same index
    /// are different references.
    /// </summary>
    public ContentType this[int index] {
      get {
        return (ContentType)WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    /// <summary>
    /// Untyped enumeration uses NativeEnumerator, built from the same inner enumerator and Wrap
    /// delegate, instead of ContentTypeEnumerator.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return new NativeEnumerator(m_List.GetEnumerator(), new Archiving.WrapFunc(Wrap));
    }

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Copies element by element. Each wrapper is cloned, unwrapped to its native and stored in a
    /// new ItemList, while null entries stay null. The readOnly flag carries over, so a clone of a
    /// read-only list is read-only too.
    /// </summary>
    public object Clone() {
      ItemList c = new ItemList();
      for (int k = 0; k < Count; k++) {
        c.Add(this[k] == null ? null : UnwrapHelper(this[k].Clone()));
      }
      return new ContentTypeList(c, readOnly);
    }

    #endregion
  }
}
