/*
 * Wraps an IList of core.ips81as objects so that callers work with Certificate objects. Every
 * value handed in is unwrapped by UnwrapHelper, and every value handed out is wrapped by
 * WrapHelper, or by Wrap inside core.ips81gt during enumeration. Since the inner IList is shared
 * rather than copied, edits through either reference are seen by both. The constructor's readOnly
 * flag makes the mutating members throw NotSupportedException.
 */
namespace nsoftware.GardeLia
{
  using System;
  using System.Collections;

  #region common framework classes

  public sealed partial class CertificateList : ICloneable, IList
  {
    /// <summary>
    /// Holds onto the caller's list itself, so this wrapper and the caller work on the same
    /// elements.
    /// </summary>
    internal CertificateList(IList list, bool readOnly)
    {
      this.m_List = null;
      this.readOnly = false;
      this.m_List = list;
      this.readOnly = readOnly;
    }

    /// <summary>
    /// When the list is writable, appends the unwrapped core.ips81as and passes back the index the
    /// inner list returns.
    /// </summary>
    public int Add(Object value)
    {
      if (this.readOnly)
      {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      int ret_ = this.m_List.Add(this.UnwrapHelper(value));
      return ret_;
    }

    /// <summary>
    /// Equality is decided by the inner list on unwrapped values, not on the Certificate wrappers.
    /// </summary>
    public bool Contains(Object value)
    {
      bool ret_ = this.m_List.Contains(this.UnwrapHelper(value));
      return ret_;
    }

    public int IndexOf(Object value)
    {
      int ret_ = this.m_List.IndexOf(this.UnwrapHelper(value));
      return ret_;
    }

    public void Insert(int index, Object value)
    {
      if (this.readOnly)
      {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      this.m_List.Insert(index, this.UnwrapHelper(value));
    }

    /// <summary>
    /// The explicit IList version of the indexer, with the same conversions and read-only check as
    /// the typed indexer.
    /// </summary>
    Object IList.this[int index]
    {
      get
      {
        Object ret_ = this.WrapHelper(this.m_List[index]);
        return ret_;
      }
      set
      {
        if (this.readOnly)
        {
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
        this.m_List[index] = this.UnwrapHelper(value);
      }
    }

    public void Remove(Object value)
    {
      if (this.readOnly)
      {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      this.m_List.Remove(this.UnwrapHelper(value));
    }

    /// <summary>
    /// Every element is wrapped as it is copied. The loop stops silently once index reaches
    /// array.Length, so with index 3 and an array of length four only the first item is copied.
    /// </summary>
    public void CopyTo(Array array, int index)
    {
      IEnumerator enumerator = this.m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
      {
        array.SetValue(this.WrapHelper(enumerator.Current), index++);
      }
    }

    /// <summary>
    /// Returns a Certificate as is. Anything else is cast to core.ips81as and given a new
    /// Certificate wrapper, so other types throw InvalidCastException.
    /// </summary>
    static private Object Wrap(Object o)
    {
      Object ret_;
      if (o is Certificate)
      {
        ret_ = o;
      }
      else
      {
        ret_ = new Certificate((core.ips81as)o);
      }
      return ret_;
    }

    /// <summary>
    /// Keeps a core.ips81as unchanged and asks a Certificate for its Unwrap result.
    /// </summary>
    static private Object Unwrap(Object o)
    {
      Object ret_;
      if (o is core.ips81as)
      {
        ret_ = o;
      }
      else
      {
        ret_ = ((Certificate)o).Unwrap();
      }
      return ret_;
    }

    /// <summary>
    /// Guards Wrap against null, so a null stored entry reads back as null.
    /// </summary>
    private Object WrapHelper(Object o)
    {
      Object ret_ = o == null ? null : Wrap(o);
      return ret_;
    }

    private Object UnwrapHelper(Object o)
    {
      Object ret_ = o == null ? null : Unwrap(o);
      return ret_;
    }

    public int Count
    {
      get
      {
        int ret_ = this.m_List.Count;
        return ret_;
      }
    }

    public bool IsSynchronized
    {
      get
      {
        bool ret_ = this.m_List.IsSynchronized;
        return ret_;
      }
    }

    public Object SyncRoot
    {
      get
      {
        Object ret_ = this.m_List.SyncRoot;
        return ret_;
      }
    }

    /// <summary>
    /// The elements of coll are cloned one by one and the clones are added. A read-only list throws
    /// at the first element, and an empty coll adds nothing.
    /// </summary>
    public void AddRange(CertificateList coll)
    {
      foreach (Certificate o in coll)
      {
        Add((Certificate)o.Clone());
      }
    }

    public void Clear()
    {
      if (this.readOnly)
      {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      this.m_List.Clear();
    }

    /// <summary>
    /// Read from the inner list; IsReadOnly is the only state property taken from this wrapper
    /// instead.
    /// </summary>
    public bool IsFixedSize
    {
      get
      {
        bool ret_ = this.m_List.IsFixedSize;
        return ret_;
      }
    }

    public bool IsReadOnly
    {
      get
      {
        bool ret_ = this.readOnly;
        return ret_;
      }
    }

    public void RemoveAt(int index)
    {
      if (this.readOnly)
      {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      this.m_List.RemoveAt(index);
    }

    /// <summary>
    /// Because Wrap builds a new Certificate for a core object, each read returns a separate
    /// object.
    /// </summary>
    public Certificate this[int index]
    {
      get
      {
        Certificate ret_ = (Certificate)WrapHelper(this.m_List[index]);
        return ret_;
      }
      set
      {
        if (this.readOnly)
        {
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        }
        this.m_List[index] = UnwrapHelper(value);
      }
    }

    /// <summary>
    /// Passes the inner enumerator and Wrap, as a core.ips81b9 delegate, to core.ips81gt.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
      IEnumerator ret_ = new core.ips81gt(this.m_List.GetEnumerator(), new core.ips81b9(Wrap));
      return ret_;
    }

    /// <summary>
    /// Fills a new core.j2cs.ips81q with the unwrapped clone of each element, keeping nulls, and
    /// wraps it with the same readOnly flag. The indexer is read twice per element, but Clone runs
    /// only once.
    /// </summary>
    public Object Clone()
    {
      core.j2cs.ips81q ret_ = new core.j2cs.ips81q();
      for (int i = 0;i < Count;i++)
      {
        ret_.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      Object retobj_ = new CertificateList(ret_, this.readOnly);
      return retobj_;
    }

    #endregion
  }
}
