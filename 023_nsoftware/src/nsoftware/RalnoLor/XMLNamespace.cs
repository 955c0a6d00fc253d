/*
 * Wraps a native XML-namespace record in a public class whose Prefix and URI can both be read and
 * written, and provides a list type that holds natives but returns wrappers. Each accessor goes
 * through the private NativeXmlNamespace and converts ArchiveException2 into RalnoLorException.
 * XMLNamespaceList unwraps each value it receives and wraps each native it returns in a new
 * XMLNamespace. Since a wrapper from the list shares its native object with the list, setting
 * Prefix or URI on it changes the stored item.
 */
namespace nsoftware.RalnoLor  {
  using System;
  using Archiving;

  /// <summary>
  /// Public wrapper around a NativeXmlNamespace; unlike the other item types, Prefix and URI can
  /// both be set, and ArchiveException2 is rethrown as RalnoLorException.
  /// </summary>
  [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))] public class XMLNamespace : System.ICloneable, System.IDisposable, IDescriptiveProps {


    /// <summary>
    /// Set by each constructor and cleared by Dispose; it may be shared with a list.
    /// </summary>
    private NativeXmlNamespace obj = null;

    public XMLNamespace() {
      obj = new NativeXmlNamespace();
    }
    
    /// <summary>
    /// Arguments are passed on in the order URI, then prefix.
    /// </summary>
    public XMLNamespace(string URI,
                        string prefix) {
      obj = new NativeXmlNamespace(URI, prefix);
    }

    /// <summary>
    /// Keeps the given native object without copying it; this is how the list's Wrap builds
    /// wrappers.
    /// </summary>
    internal XMLNamespace(NativeXmlNamespace obj) {
      this.obj = obj;
    }

    /// <summary>
    /// Returns the native object for the list to store and compare.
    /// </summary>
    internal NativeXmlNamespace Unwrap() {
      return obj;
    }


    [System.ComponentModel.DefaultValue("")]
    public string Prefix {
      get {
        try {
          return obj.e();
        } catch(ArchiveException2 ex) {
          throw new RalnoLorException(ex);
        }
      }
      // Writes through obj.t(value); a failure is rethrown as RalnoLorException, like the getters.
      set {
        try {
          obj.t(value);
        } catch(ArchiveException2 ex) {
          throw new RalnoLorException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string URI {
      get {
        try {
          return obj.d();
        } catch(ArchiveException2 ex) {
          throw new RalnoLorException(ex);
        }
      }
      // Writes through obj.d(value), the overload that takes the new value.
      set {
        try {
          obj.d(value);
        } catch(ArchiveException2 ex) {
          throw new RalnoLorException(ex);
        }
    }
    }


/// <summary>
/// Disposes the native object only when it implements IDisposable. For a wrapper from a list, that
/// native object is the one the list still holds.
/// </summary>
public void Dispose() {
  if (obj != null && obj is System.IDisposable) {
      ((System.IDisposable)obj).Dispose();
  }
  obj = null;
}

/// <summary>
/// Wraps the result of the native object's Clone, cast to NativeXmlNamespace, in a new
/// XMLNamespace.
/// </summary>
public object Clone() {
  return new XMLNamespace((NativeXmlNamespace)obj.Clone());
}

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public string[] GetDescriptiveProps() {
  // Returns the native object's list when it implements IDescriptiveProps, and otherwise an empty
  // array.
  if (obj is IDescriptiveProps) {
    return ((IDescriptiveProps)obj).GetDescriptiveProps();
  } else return new string[0];
}

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public bool GetShouldSerialize() {
  // Without IDescriptiveProps on the native object, this returns false.
  if (obj is IDescriptiveProps) {
    return ((IDescriptiveProps)obj).GetShouldSerialize();
  } else return false;
}
  }

  /// <summary>
  /// Stores natives in m_List and converts them at every boundary, for the generic and the untyped
  /// IList members alike.
  /// </summary>
  public sealed class XMLNamespaceList : System.ICloneable, System.Collections.Generic.IList<XMLNamespace>, System.Collections.IList {
    private System.Collections.IList m_List = null;
    /// <summary>
    /// Fixed at construction. Every mutating member throws NotSupportedException while it is set,
    /// before m_List is touched.
    /// </summary>
    private bool readOnly = false;

    /// <summary>
    /// Uses the given list as backing store without copying it.
    /// </summary>
    internal XMLNamespaceList(System.Collections.IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    #region IList<XMLNamespace> Members

    public void Add(XMLNamespace value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    /// <summary>
    /// Unwrapping lets the lookup compare against the natives that m_List holds.
    /// </summary>
    public bool Contains(XMLNamespace value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(XMLNamespace value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, XMLNamespace value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// Contains runs before the removal because IList.Remove returns void.
    /// </summary>
    public bool Remove(XMLNamespace value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      bool found = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return found;
    }

    /// <summary>
    /// Items from the typed enumerator are already wrappers, which Wrap returns unchanged. The loop
    /// stops at the array's end: three items copied from index 3 into a length-4 array fill only
    /// slot 3.
    /// </summary>
    public void CopyTo(XMLNamespace[] array, int index) {
      System.Collections.IEnumerator en = GetEnumerator();
      while (en.MoveNext() && (index < array.Length))
        array.SetValue(WrapHelper(en.Current), index++);
    }

    /// <summary>
    /// Wrap goes to the enumerator as a delegate and is applied when Current is read.
    /// </summary>
    public System.Collections.Generic.IEnumerator<XMLNamespace> GetEnumerator() {
      return new XMLNamespaceEnumerator(m_List.GetEnumerator(), new Archiving.WrapFunc(Wrap));
    }
    #endregion

    #region IList Members

    /// <summary>
    /// Returns the index that m_List reports for the added native object.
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
    /// get returns a wrapper typed as object; set accepts either a wrapper or a native object.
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
    /// Enumerates m_List directly and wraps each native item here; null slots stay null.
    /// </summary>
    public void CopyTo(System.Array array, int index) {
      System.Collections.IEnumerator en = m_List.GetEnumerator();
      while (en.MoveNext() && (index < array.Length))
        array.SetValue(WrapHelper(en.Current), index++);
    }

    /// <summary>
    /// An XMLNamespace passes through unchanged; any other non-null item is cast to
    /// NativeXmlNamespace.
    /// </summary>
    private static object Wrap(object o) {
      if (o is XMLNamespace) return o;
      else return new XMLNamespace((NativeXmlNamespace)o);
    }

    /// <summary>
    /// A native object passes through; anything else is cast to XMLNamespace and unwrapped.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is NativeXmlNamespace) return o;
      else return ((XMLNamespace)o).Unwrap();
    }

    /// <summary>
    /// Null is kept as null.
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
    /// Adds a clone of each element of coll, so later edits to Prefix or URI in one list do not
    /// reach the other list through a shared wrapper.
    /// </summary>
    public void AddRange(XMLNamespaceList coll) {
      foreach (XMLNamespace x in coll) {
        Add((XMLNamespace)x.Clone());
      }
    }
    #endregion

    #region IList Members

    public void Clear() {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }

    /// <summary>
    /// Comes from m_List and is separate from readOnly.
    /// </summary>
    public bool IsFixedSize {
      get {
        return m_List.IsFixedSize;
      }
    }

    /// <summary>
    /// Reflects only the constructor flag.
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
    /// Each get wraps the stored native in a new XMLNamespace, and setting Prefix or URI on that
    /// wrapper changes the native object in the list.
    /// </summary>
    public XMLNamespace this[int index] {
      get {
        return (XMLNamespace)WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    /// <summary>
    /// The untyped enumeration uses NativeEnumerator with the same inner enumerator and Wrap
    /// delegate.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return new NativeEnumerator(m_List.GetEnumerator(), new Archiving.WrapFunc(Wrap));
    }

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Builds a new ItemList from the natives of cloned wrappers, keeping null slots as null and
    /// keeping this list's readOnly flag.
    /// </summary>
    public object Clone() {
      ItemList c = new ItemList();
      for (int k = 0; k < Count; k++) {
        c.Add(this[k] == null ? null : UnwrapHelper(this[k].Clone()));
      }
      return new XMLNamespaceList(c, readOnly);
    }

    #endregion
  }
}
