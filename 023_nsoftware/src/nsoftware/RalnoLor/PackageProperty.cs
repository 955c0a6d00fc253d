/*
 * Wraps a native package-property record in a read-only public class and provides a list type that
 * holds natives but returns wrappers. Each of the six PackageProperty string properties reads
 * through its own accessor on the private NativePackageProperty and converts ArchiveException2
 * into RalnoLorException. PackagePropertyList unwraps every value it receives before passing it to
 * its untyped backing list, and it wraps every item it returns in a new PackageProperty. A
 * read-only flag fixed at construction blocks each mutating call before the backing list is
 * touched.
 */
namespace nsoftware.RalnoLor  {
  using System;
  using Archiving;

  /// <summary>
  /// Public read-only wrapper around a NativePackageProperty; all six fields are taken from the
  /// native object, and ArchiveException2 is rethrown as RalnoLorException.
  /// </summary>
  [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))] public class PackageProperty : System.ICloneable, System.IDisposable, IDescriptiveProps {


    /// <summary>
    /// Shared with whoever supplied it through the internal constructor; it is set to null by
    /// Dispose.
    /// </summary>
    private NativePackageProperty obj = null;

    public PackageProperty() {
      obj = new NativePackageProperty();
    }
    
    /// <summary>
    /// Used by the list's Wrap; the native object is stored as given, not copied.
    /// </summary>
    internal PackageProperty(NativePackageProperty obj) {
      this.obj = obj;
    }

    /// <summary>
    /// Lets the list store and compare native objects instead of wrappers.
    /// </summary>
    internal NativePackageProperty Unwrap() {
      return obj;
    }


    /// <summary>
    /// These properties have getters only, so values can be read through this class but not
    /// changed.
    /// </summary>
    [System.ComponentModel.DefaultValue("")]
    public string DataType {
      get {
        try {
          return obj.q();
        } catch(ArchiveException2 ex) {
          throw new RalnoLorException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string Name {
      get {
        try {
          return obj.o();
        } catch(ArchiveException2 ex) {
          throw new RalnoLorException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string Namespace {
      get {
        try {
          return obj.c();
        } catch(ArchiveException2 ex) {
          throw new RalnoLorException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string PropId {
      get {
        try {
          return obj.u();
        } catch(ArchiveException2 ex) {
          throw new RalnoLorException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string PropSet {
      get {
        try {
          return obj.j();
        } catch(ArchiveException2 ex) {
          throw new RalnoLorException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string Value {
      get {
        try {
          return obj.G();
        } catch(ArchiveException2 ex) {
          throw new RalnoLorException(ex);
        }
    }
    }


/// <summary>
/// Disposes the native object only if it implements IDisposable; a wrapper obtained from a list
/// disposes the native object still stored in that list.
/// </summary>
public void Dispose() {
  if (obj != null && obj is System.IDisposable) {
      ((System.IDisposable)obj).Dispose();
  }
  obj = null;
}

/// <summary>
/// Wraps the result of obj.A(), cast to NativePackageProperty, in a new PackageProperty.
/// </summary>
public object Clone() {
  return new PackageProperty((NativePackageProperty)obj.A());
}

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public string[] GetDescriptiveProps() {
  // Returns the native object's list when it implements IDescriptiveProps, and otherwise a new
  // empty array.
  if (obj is IDescriptiveProps) {
    return ((IDescriptiveProps)obj).GetDescriptiveProps();
  } else return new string[0];
}

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public bool GetShouldSerialize() {
  // Without IDescriptiveProps on the native object, this reports false.
  if (obj is IDescriptiveProps) {
    return ((IDescriptiveProps)obj).GetShouldSerialize();
  } else return false;
}
  }

  /// <summary>
  /// Exposes natives held in m_List as PackageProperty wrappers through both the generic and the
  /// untyped IList members.
  /// </summary>
  public sealed class PackagePropertyList : System.ICloneable, System.Collections.Generic.IList<PackageProperty>, System.Collections.IList {
    private System.Collections.IList m_List = null;
    /// <summary>
    /// Checked by every mutating member, including both indexer setters, before m_List is changed.
    /// </summary>
    private bool readOnly = false;

    /// <summary>
    /// The given list becomes the backing store as is, so it is shared rather than copied.
    /// </summary>
    internal PackagePropertyList(System.Collections.IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    #region IList<PackageProperty> Members

    public void Add(PackageProperty value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    /// <summary>
    /// Unwrapping first makes the lookup compare against the native objects in m_List.
    /// </summary>
    public bool Contains(PackageProperty value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(PackageProperty value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, PackageProperty value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// Contains runs first because IList.Remove returns void, and the method needs to report
    /// whether the item was present.
    /// </summary>
    public bool Remove(PackageProperty value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      bool found = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return found;
    }

    /// <summary>
    /// Items from the typed enumerator are already wrappers, so Wrap returns them as they are. The
    /// loop ends at the array's end as well as the list's end: three items copied from index 1 into
    /// a length-3 array fill slots 1 and 2.
    /// </summary>
    public void CopyTo(PackageProperty[] array, int index) {
      System.Collections.IEnumerator en = GetEnumerator();
      while (en.MoveNext() && (index < array.Length))
        array.SetValue(WrapHelper(en.Current), index++);
    }

    /// <summary>
    /// The static Wrap is handed over as a delegate, so conversion happens item by item as the
    /// enumerator is read.
    /// </summary>
    public System.Collections.Generic.IEnumerator<PackageProperty> GetEnumerator() {
      return new PackagePropertyEnumerator(m_List.GetEnumerator(), new Archiving.WrapFunc(Wrap));
    }
    #endregion

    #region IList Members

    /// <summary>
    /// Returns the position reported by m_List for the added native object.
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
    /// The untyped indexer takes wrappers or natives on set and returns a wrapper typed as object
    /// on get.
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
    /// Enumerates m_List itself and wraps each native item here, unlike the typed overload.
    /// </summary>
    public void CopyTo(System.Array array, int index) {
      System.Collections.IEnumerator en = m_List.GetEnumerator();
      while (en.MoveNext() && (index < array.Length))
        array.SetValue(WrapHelper(en.Current), index++);
    }

    /// <summary>
    /// Items that are already PackageProperty pass through, which lets CopyTo call WrapHelper on
    /// wrapped items safely; any other non-null item is cast to NativePackageProperty.
    /// </summary>
    private static object Wrap(object o) {
      if (o is PackageProperty) return o;
      else return new PackageProperty((NativePackageProperty)o);
    }

    /// <summary>
    /// A native object passes through; any other value is cast to PackageProperty and its native
    /// object is taken.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is NativePackageProperty) return o;
      else return ((PackageProperty)o).Unwrap();
    }

    /// <summary>
    /// Null is returned as null rather than passed to Wrap.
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
    /// Clones each item of coll before adding it, so the two lists do not share wrapper instances.
    /// </summary>
    public void AddRange(PackagePropertyList coll) {
      foreach (PackageProperty x in coll) {
        Add((PackageProperty)x.Clone());
      }
    }
    #endregion

    #region IList Members

    public void Clear() {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }

    /// <summary>
    /// Comes from the backing list and does not depend on readOnly.
    /// </summary>
    public bool IsFixedSize {
      get {
        return m_List.IsFixedSize;
      }
    }

    /// <summary>
    /// Only the constructor flag counts here, whatever m_List itself reports.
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
    /// A new PackageProperty is built on each get, so reading one index twice gives two distinct
    /// wrappers around one native object.
    /// </summary>
    public PackageProperty this[int index] {
      get {
        return (PackageProperty)WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    /// <summary>
    /// The untyped enumeration goes through NativeEnumerator with the same Wrap delegate.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return new NativeEnumerator(m_List.GetEnumerator(), new Archiving.WrapFunc(Wrap));
    }

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Builds an independent ItemList in which each slot holds the native object of a cloned
    /// wrapper, or null where the source slot is null. The new list keeps this list's read-only
    /// setting.
    /// </summary>
    public object Clone() {
      ItemList c = new ItemList();
      for (int k = 0; k < Count; k++) {
        c.Add(this[k] == null ? null : UnwrapHelper(this[k].Clone()));
      }
      return new PackagePropertyList(c, readOnly);
    }

    #endregion
  }
}
