/*
 * Wraps a native relationship record in a read-only public class and provides a list type that
 * stores natives but hands out wrappers. Relationship reads ContentType, Id, PartName and TypeURI
 * from its private NativeRelationship and converts ArchiveException2 into RalnoLorException.
 * RelationshipList unwraps values on every write and on every search, and it wraps stored natives
 * in new Relationship objects on every read. A read-only flag set at construction makes each
 * mutating member throw NotSupportedException before the backing list changes.
 */
namespace nsoftware.RalnoLor  {
  using System;
  using Archiving;

  /// <summary>
  /// Public read-only wrapper around a NativeRelationship; all fields come from the native object,
  /// and ArchiveException2 is rethrown as RalnoLorException.
  /// </summary>
  [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))] public class Relationship : System.ICloneable, System.IDisposable, IDescriptiveProps {


    /// <summary>
    /// The native object behind every property; it is shared with a list when the wrapper came from
    /// one.
    /// </summary>
    private NativeRelationship obj = null;

    public Relationship() {
      obj = new NativeRelationship();
    }
    
    /// <summary>
    /// Stores the given native object directly; RelationshipList.Wrap creates wrappers this way.
    /// </summary>
    internal Relationship(NativeRelationship obj) {
      this.obj = obj;
    }

    /// <summary>
    /// Returns the native object that the list stores and compares.
    /// </summary>
    internal NativeRelationship Unwrap() {
      return obj;
    }


    /// <summary>
    /// Property name matches the ContentType class in this namespace; inside this class, the name
    /// refers to this string property.
    /// </summary>
    [System.ComponentModel.DefaultValue("")]
    public string ContentType {
      get {
        try {
          return obj.GetContentType();
        } catch(ArchiveException2 ex) {
          throw new RalnoLorException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string Id {
      get {
        try {
          return obj.GetId();
        } catch(ArchiveException2 ex) {
          throw new RalnoLorException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string PartName {
      get {
        try {
          return obj.GetPartName();
        } catch(ArchiveException2 ex) {
          throw new RalnoLorException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string TypeURI {
      get {
        try {
          return obj.GetTypeURI();
        } catch(ArchiveException2 ex) {
          throw new RalnoLorException(ex);
        }
    }
    }


/// <summary>
/// Only a native object that implements IDisposable is disposed, and for a wrapper from a list it
/// is the same object that the list holds.
/// </summary>
public void Dispose() {
  if (obj != null && obj is System.IDisposable) {
      ((System.IDisposable)obj).Dispose();
  }
  obj = null;
}

/// <summary>
/// Wraps the result of the native object's Clone, cast to NativeRelationship, in a new
/// Relationship.
/// </summary>
public object Clone() {
  return new Relationship((NativeRelationship)obj.Clone());
}

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public string[] GetDescriptiveProps() {
  // Forwards to the native object if it implements IDescriptiveProps; otherwise returns an empty
  // array.
  if (obj is IDescriptiveProps) {
    return ((IDescriptiveProps)obj).GetDescriptiveProps();
  } else return new string[0];
}

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public bool GetShouldSerialize() {
  // Reports false when the native object lacks IDescriptiveProps.
  if (obj is IDescriptiveProps) {
    return ((IDescriptiveProps)obj).GetShouldSerialize();
  } else return false;
}
  }

  /// <summary>
  /// Generic and untyped IList members share the same unwrap-on-write and wrap-on-read path, so
  /// either view of one instance sees the same items.
  /// </summary>
  public sealed class RelationshipList : System.ICloneable, System.Collections.Generic.IList<Relationship>, System.Collections.IList {
    private System.Collections.IList m_List = null;
    /// <summary>
    /// Checked before every change to m_List, so a read-only list rejects a call without modifying
    /// anything.
    /// </summary>
    private bool readOnly = false;

    /// <summary>
    /// Keeps the caller's list as backing store; it is not copied.
    /// </summary>
    internal RelationshipList(System.Collections.IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    #region IList<Relationship> Members

    public void Add(Relationship value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    /// <summary>
    /// The value is unwrapped so that the comparison runs against the natives in m_List.
    /// </summary>
    public bool Contains(Relationship value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(Relationship value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, Relationship value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// Because IList.Remove gives no result, the bool comes from a Contains check made just before
    /// the removal.
    /// </summary>
    public bool Remove(Relationship value) {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      bool found = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return found;
    }

    /// <summary>
    /// Enumerated items are already Relationship objects, which Wrap returns unchanged. Copying
    /// ends at whichever runs out first: four items copied from index 0 into a length-2 array fill
    /// slots 0 and 1.
    /// </summary>
    public void CopyTo(Relationship[] array, int index) {
      System.Collections.IEnumerator en = GetEnumerator();
      while (en.MoveNext() && (index < array.Length))
        array.SetValue(WrapHelper(en.Current), index++);
    }

    /// <summary>
    /// Hands over Wrap as a delegate, so each item is wrapped when Current is read.
    /// </summary>
    public System.Collections.Generic.IEnumerator<Relationship> GetEnumerator() {
      return new RelationshipEnumerator(m_List.GetEnumerator(), new Archiving.WrapFunc(Wrap));
    }
    #endregion

    #region IList Members

    /// <summary>
    /// Returns the index that m_List gives the added native object.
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
    /// Both wrappers and natives are accepted on set; get returns a wrapper as object.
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
    /// Reads natives straight from m_List and wraps each one here; null slots are copied as null.
    /// </summary>
    public void CopyTo(System.Array array, int index) {
      System.Collections.IEnumerator en = m_List.GetEnumerator();
      while (en.MoveNext() && (index < array.Length))
        array.SetValue(WrapHelper(en.Current), index++);
    }

    /// <summary>
    /// Already-wrapped items are returned as they are; any other non-null item is cast to
    /// NativeRelationship.
    /// </summary>
    private static object Wrap(object o) {
      if (o is Relationship) return o;
      else return new Relationship((NativeRelationship)o);
    }

    /// <summary>
    /// Natives pass through unchanged; anything else is treated as a Relationship and its native
    /// object is returned.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is NativeRelationship) return o;
      else return ((Relationship)o).Unwrap();
    }

    /// <summary>
    /// Leaves null as null.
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
    /// Each element of coll is cloned before it is added, so this list gets its own wrappers.
    /// </summary>
    public void AddRange(RelationshipList coll) {
      foreach (Relationship x in coll) {
        Add((Relationship)x.Clone());
      }
    }
    #endregion

    #region IList Members

    public void Clear() {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }

    /// <summary>
    /// Taken from m_List; readOnly plays no part.
    /// </summary>
    public bool IsFixedSize {
      get {
        return m_List.IsFixedSize;
      }
    }

    /// <summary>
    /// Reports only the constructor flag.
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
    /// Each get creates a new Relationship around the stored native object.
    /// </summary>
    public Relationship this[int index] {
      get {
        return (Relationship)WrapHelper(m_List[index]);
      }
      set {
        if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    /// <summary>
    /// The untyped enumerator is a NativeEnumerator built from the same inner enumerator and Wrap
    /// delegate.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return new NativeEnumerator(m_List.GetEnumerator(), new Archiving.WrapFunc(Wrap));
    }

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Fills a new ItemList with the native objects of cloned wrappers, keeps null slots as null,
    /// and keeps this list's readOnly flag.
    /// </summary>
    public object Clone() {
      ItemList c = new ItemList();
      for (int k = 0; k < Count; k++) {
        c.Add(this[k] == null ? null : UnwrapHelper(this[k].Clone()));
      }
      return new RelationshipList(c, readOnly);
    }

    #endregion
  }
}
