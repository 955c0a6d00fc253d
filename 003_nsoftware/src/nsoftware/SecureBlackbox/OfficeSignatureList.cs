/*
 * Exposes internal lists of core signature and signed-part objects as public IList collections
 * whose items are the public OfficeSignature and OfficeSignedPart types. Each public list holds an
 * IList, plus the typed raw Core list when it was built over one. Reads turn stored core items
 * into new wrappers through Wrap, and writes and lookups pass values through Unwrap before they
 * reach the inner list. A readOnly flag fixed at construction makes every mutating member of the
 * wrapper throw NotSupportedException. The Core classes are the typed raw lists: they supply
 * factories for new lists and items, and they refuse to copy from other collection types.
 */
using System;
using System.Collections;

namespace nsoftware.SecureBlackbox {
  #region OfficeSignatureList

  public sealed class OfficeSignatureList : ICloneable, IList
  {
    /// <summary>
    /// Every member reads and writes this storage; it is the same object as m_ListObj when that
    /// field is set.
    /// </summary>
    IList m_List;
    /// <summary>
    /// The typed raw list, or null when the list was built from a plain IList such as a Clone
    /// result; GetUnderlyingObject returns this field.
    /// </summary>
    Core.RawSignatureList m_ListObj;
    /// <summary>
    /// Set only by the constructors; when true, each mutating member throws before touching m_List,
    /// while reads, Clone and enumeration still work.
    /// </summary>
    bool readOnly;

    /// <summary>
    /// Starts empty and writable, backed by a new RawSignatureList, so GetUnderlyingObject returns
    /// a real list.
    /// </summary>
    public OfficeSignatureList()
    {
      m_ListObj = new Core.RawSignatureList();
      m_List = m_ListObj;
      this.readOnly = false;
    }


    /// <summary>
    /// Adopts any IList without a raw list, so GetUnderlyingObject yields null; Clone builds its
    /// copies this way.
    /// </summary>
    internal OfficeSignatureList(IList list, bool readOnly)
    {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }


    /// <summary>
    /// The unused int only selects this overload; it keeps the raw list in both fields so
    /// GetUnderlyingObject can hand it back.
    /// </summary>
    internal OfficeSignatureList(Core.RawSignatureList list, bool readOnly, int dummy)
    {
      m_ListObj = list;
      m_List = list;
      this.readOnly = readOnly;
    }


    internal object GetUnderlyingObject()
    {
      return m_ListObj;
    }


      #region IList Members

    /// <summary>
    /// Unwraps before storing so the inner list holds core objects, and returns whatever the inner
    /// Add returns.
    /// </summary>
    public int Add(object value)
    {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      return m_List.Add(UnwrapHelper(value));
    }

    /// <summary>
    /// The lookup runs on the unwrapped value, because the inner list stores core objects, not the
    /// wrappers that reads hand out.
    /// </summary>
    public bool Contains(object value)
    {
      return m_List.Contains(UnwrapHelper(value));
    }

    /// <summary>
    /// Unwraps the same way as Contains; a null value is passed through as null.
    /// </summary>
    public int IndexOf(object value)
    {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    /// <summary>
    /// The read-only check runs before unwrapping, so a read-only list throws even for a value that
    /// Unwrap would reject.
    /// </summary>
    public void Insert(int index, object value)
    {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// Non-generic indexer for IList callers; it follows the same wrapping and read-only rules as
    /// the typed indexer.
    /// </summary>
    object IList.this[int index]
    {
      get {
         // Builds a fresh wrapper on every read, so two reads of one index return distinct
         // objects; null slots come back as null.
         return WrapHelper(m_List[index]);
      }
      set {
        if (readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");

        m_List[index] = UnwrapHelper(value);
      }
    }

    /// <summary>
    /// Unwraps the value so the inner list can match it against the stored core objects.
    /// </summary>
    public void Remove(object value)
    {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.Remove(UnwrapHelper(value));
    }

    /// <summary>
    /// Copies wrapped items into the array from position index onward and stops at whichever ends
    /// first, the list or the array, so a short array gets a partial copy with no exception.
    /// </summary>
    public void CopyTo(Array array, int index)
    {
      IEnumerator en = m_List.GetEnumerator();

      while (en.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(en.Current), index++);
    }
      #endregion


      #region Helper methods

    /// <summary>
    /// Returns an already-wrapped item as it is and casts any other value to the core type, so a
    /// foreign object raises InvalidCastException; the enumerator calls this directly, without
    /// WrapHelper's null shortcut.
    /// </summary>
    static object Wrap(object o)
    {
      if (o is OfficeSignature)
        return o;

      return new OfficeSignature((Core.OfficeSignatureCore)o);
    }


    /// <summary>
    /// Inverse of Wrap: core objects pass through, wrappers give up their core object via Unwrap,
    /// and any other type fails the cast.
    /// </summary>
    static object Unwrap(object o)
    {
      if (o is Core.OfficeSignatureCore)
        return o;

      return ((OfficeSignature)o).Unwrap();
    }


    /// <summary>
    /// Null-preserving front for Wrap, used by both indexers and by CopyTo.
    /// </summary>
    object WrapHelper(object o)
    {
      if (o == null)
        return null;

      return Wrap(o);
    }


    /// <summary>
    /// Null-preserving front for Unwrap, used by every write and lookup, so null can be stored and
    /// searched for.
    /// </summary>
    object UnwrapHelper(object o)
    {
      if (o == null)
        return null;

      return Unwrap(o);
    }
      #endregion


      #region Properties

    public int Count
    {
      get { return m_List.Count; }
    }

    /// <summary>
    /// The synchronization properties report those of the inner list; the wrapper adds no locking
    /// of its own.
    /// </summary>
    public bool IsSynchronized
    {
      get { return m_List.IsSynchronized; }
    }

    public object SyncRoot
    {
      get { return m_List.SyncRoot; }
    }
      #endregion


      #region ICollection Members

    /// <summary>
    /// Adds a clone of each source item rather than the item itself; on a read-only target, Add
    /// throws at the first item, and a null coll makes the foreach throw.
    /// </summary>
    public void AddRange(OfficeSignatureList coll)
    {
      foreach(OfficeSignature item in coll)
        this.Add((OfficeSignature)item.Clone());
    }

    public void Clear()
    {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.Clear();
    }

    public bool IsFixedSize
    {
      get { return m_List.IsFixedSize; }
    }

    /// <summary>
    /// Reports the wrapper's own flag, not the inner list's IsReadOnly.
    /// </summary>
    public bool IsReadOnly
    {
      get { return readOnly; }
    }

    public void RemoveAt(int index)
    {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.RemoveAt(index);
    }


    /// <summary>
    /// Typed indexer: reads wrap and cast, writes unwrap after the read-only check, and an
    /// out-of-range index fails in the inner list.
    /// </summary>
    public OfficeSignature this[int index]
    {
      get { return (OfficeSignature)WrapHelper(m_List[index]); }
      set {
        if (readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");

        m_List[index] = UnwrapHelper(value);
      }
    }
    #endregion


    #region IEnumerable Members

    /// <summary>
    /// Gives Wrap to ConvertingEnumerator as the transform, so enumeration yields OfficeSignature
    /// wrappers instead of raw core objects.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
    }
    #endregion


    #region ICloneable Members

    /// <summary>
    /// Nulls are kept, and every other item is cloned through its wrapper and then unwrapped into a
    /// plain ObjectList; items go straight into newList, so read-only lists can be cloned too. The
    /// copy keeps the flag but has no raw list.
    /// </summary>
    public object Clone()
    {
      // making a deep copy by cloning every item individually
      Core.ObjectList newList = new Core.ObjectList();
      for(int i = 0; i < this.Count; i++)
        newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));

      return new OfficeSignatureList((System.Collections.IList)newList, readOnly);
    }
    #endregion
  }
  #endregion
}

namespace Core {
    #region RawSignatureList

    /// <summary>
    /// Typed raw list of OfficeSignatureCore items, built on ItemList; the ClassInfo attribute
    /// carries the public list and item type names.
    /// </summary>
    [ClassInfo("OfficeSignatureList", "OfficeSignature")]
    public class RawSignatureList : ItemList, System.Collections.IList
    {
      /// <summary>
      /// Factory override that returns a new empty list of this same type.
      /// </summary>
      public override ObjectCollection CreateInstance()
      {
        ObjectCollection retval = new RawSignatureList();
        return retval;
      }


      /// <summary>
      /// Supplies OfficeSignatureCore as the item type this collection creates.
      /// </summary>
      public override CloneableItem CreateItem()
      {
        CloneableItem retval = new OfficeSignatureCore();
        return retval;
      }


      /// <summary>
      /// Casts the base item to OfficeSignatureCore; an item of another type raises
      /// InvalidCastException.
      /// </summary>
      public OfficeSignatureCore GetSignature(int i)
      {
        return (OfficeSignatureCore)GetItem(i);
      }


      public RawSignatureList(): base()
      {
      }

      public override void DisposeManaged() { base.DisposeManaged(); }

      /// <summary>
      /// Accepts only another RawSignatureList, and checks this before the base copy starts.
      /// </summary>
      public override void CopyFrom(ObjectCollection l)
      {
        if (!(l is RawSignatureList))
          ValueUtilities.ThrowInvalidObjectType();
        base.CopyFrom(l);
      }


      #region Properties
      /// <summary>
      /// The indexer is read-only and compiled under the name _jL, so writes must go through the
      /// IList members.
      /// </summary>
      [System.Runtime.CompilerServices.IndexerName("_jL")]
      public OfficeSignatureCore this[int i]
      {
        get { return GetSignature(i); }
      }
      #endregion
    }
    #endregion
} // Core

namespace nsoftware.SecureBlackbox {
  #region OfficeSignedPartList

  /// <summary>
  /// Applies the same wrapping and read-only scheme as OfficeSignatureList to OfficeSignedPart
  /// items over a RawSignedPartList.
  /// </summary>
  public sealed class OfficeSignedPartList : ICloneable, IList
  {
    IList m_List;
    /// <summary>
    /// Null when the list was built from a plain IList, including Clone results.
    /// </summary>
    Core.RawSignedPartList m_ListObj;
    bool readOnly;

    public OfficeSignedPartList()
    {
      m_ListObj = new Core.RawSignedPartList();
      m_List = m_ListObj;
      this.readOnly = false;
    }


    internal OfficeSignedPartList(IList list, bool readOnly)
    {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }


    /// <summary>
    /// The unused int only picks this overload, which keeps the raw list for GetUnderlyingObject.
    /// </summary>
    internal OfficeSignedPartList(Core.RawSignedPartList list, bool readOnly, int dummy)
    {
      m_ListObj = list;
      m_List = list;
      this.readOnly = readOnly;
    }


    internal object GetUnderlyingObject()
    {
      return m_ListObj;
    }


      #region IList Members

    /// <summary>
    /// Throws first when read-only, then unwraps the value before storing it.
    /// </summary>
    public int Add(object value)
    {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      return m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(object value)
    {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(object value)
    {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, object value)
    {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.Insert(index, UnwrapHelper(value));
    }

    object IList.this[int index]
    {
      get {
         return WrapHelper(m_List[index]);
      }
      set {
        if (readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");

        m_List[index] = UnwrapHelper(value);
      }
    }

    public void Remove(object value)
    {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.Remove(UnwrapHelper(value));
    }

    /// <summary>
    /// Stops when either the list or the array runs out, so a short array is filled partly without
    /// error.
    /// </summary>
    public void CopyTo(Array array, int index)
    {
      IEnumerator en = m_List.GetEnumerator();

      while (en.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(en.Current), index++);
    }
      #endregion


      #region Helper methods

    /// <summary>
    /// Passes wrappers through and casts anything else to OfficeSignedPart2, the core item type.
    /// </summary>
    static object Wrap(object o)
    {
      if (o is OfficeSignedPart)
        return o;

      return new OfficeSignedPart((Core.OfficeSignedPart2)o);
    }


    /// <summary>
    /// Returns core items unchanged and unwraps OfficeSignedPart wrappers.
    /// </summary>
    static object Unwrap(object o)
    {
      if (o is Core.OfficeSignedPart2)
        return o;

      return ((OfficeSignedPart)o).Unwrap();
    }


    object WrapHelper(object o)
    {
      if (o == null)
        return null;

      return Wrap(o);
    }


    object UnwrapHelper(object o)
    {
      if (o == null)
        return null;

      return Unwrap(o);
    }
      #endregion


      #region Properties

    public int Count
    {
      get { return m_List.Count; }
    }

    public bool IsSynchronized
    {
      get { return m_List.IsSynchronized; }
    }

    public object SyncRoot
    {
      get { return m_List.SyncRoot; }
    }
      #endregion


      #region ICollection Members

    /// <summary>
    /// Adds clones rather than the source items, and fails on a read-only target at the first item.
    /// </summary>
    public void AddRange(OfficeSignedPartList coll)
    {
      foreach(OfficeSignedPart item in coll)
        this.Add((OfficeSignedPart)item.Clone());
    }

    public void Clear()
    {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.Clear();
    }

    public bool IsFixedSize
    {
      get { return m_List.IsFixedSize; }
    }

    public bool IsReadOnly
    {
      get { return readOnly; }
    }

    public void RemoveAt(int index)
    {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");

      m_List.RemoveAt(index);
    }


    /// <summary>
    /// Each read returns a new wrapper around the stored core item.
    /// </summary>
    public OfficeSignedPart this[int index]
    {
      get { return (OfficeSignedPart)WrapHelper(m_List[index]); }
      set {
        if (readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");

        m_List[index] = UnwrapHelper(value);
      }
    }
    #endregion


    #region IEnumerable Members

    /// <summary>
    /// Enumeration wraps each item with Wrap as it passes through ConvertingEnumerator.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
    }
    #endregion


    #region ICloneable Members

    /// <summary>
    /// The copy holds clones in a plain ObjectList, keeps the read-only flag and has no raw list.
    /// </summary>
    public object Clone()
    {
      // making a deep copy by cloning every item individually
      Core.ObjectList newList = new Core.ObjectList();
      for(int i = 0; i < this.Count; i++)
        newList.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));

      return new OfficeSignedPartList((System.Collections.IList)newList, readOnly);
    }
    #endregion
  }
  #endregion
}

namespace Core {
    #region RawSignedPartList

    /// <summary>
    /// Raw list of OfficeSignedPart2 items; unlike RawSignatureList, it derives directly from
    /// ObjectCollection.
    /// </summary>
    [ClassInfo("OfficeSignedPartList", "OfficeSignedPart")]
    public class RawSignedPartList : ObjectCollection, System.Collections.IList
    {
      public override ObjectCollection CreateInstance()
      {
        ObjectCollection retval = new RawSignedPartList();
        return retval;
      }


      /// <summary>
      /// Supplies OfficeSignedPart2 as the item type.
      /// </summary>
      public override CloneableItem CreateItem()
      {
        CloneableItem retval = new OfficeSignedPart2();
        return retval;
      }


      public OfficeSignedPart2 GetSignedPart(int i)
      {
        return (OfficeSignedPart2)GetItem(i);
      }


      public RawSignedPartList(): base()
      {
      }

      public override void DisposeManaged() { base.DisposeManaged(); }

      /// <summary>
      /// Accepts only another RawSignedPartList, checked before the base copy.
      /// </summary>
      public override void CopyFrom(ObjectCollection l)
      {
        if (!(l is RawSignedPartList))
          ValueUtilities.ThrowInvalidObjectType();
        base.CopyFrom(l);
      }


      #region Properties
      /// <summary>
      /// Read-only indexer compiled under the name _IDb.
      /// </summary>
      [System.Runtime.CompilerServices.IndexerName("_IDb")]
      public OfficeSignedPart2 this[int i]
      {
        get { return GetSignedPart(i); }
      }
      #endregion
    }
    #endregion
} // Core
