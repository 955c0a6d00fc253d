/*
 * Adapts a list of core.ips81f8 objects so callers see CalRecurrence objects instead. Values
 * entering go through UnwrapHelper, values leaving go through WrapHelper, and enumeration relies
 * on core.ips81gt applying Wrap. The wrapper works directly on the IList it received, so that list
 * and this view always hold the same elements. A readOnly flag fixed at construction makes each
 * changing member throw NotSupportedException.
 */
namespace nsoftware.GardeLia
{
  using System;
  using System.Collections;

  #region common framework classes

  public sealed partial class CalRecurrenceList : ICloneable, IList
  {
    /// <summary>
    /// The given list is stored as is, so this object and its creator share it.
    /// </summary>
    internal CalRecurrenceList(IList list, bool readOnly)
    {
      this.m_List = null;
      this.readOnly = false;
      this.m_List = list;
      this.readOnly = readOnly;
    }

    /// <summary>
    /// After the read-only check, the unwrapped core.ips81f8 is appended and the inner list's index
    /// is returned.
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
    /// Asks the inner list about the unwrapped value, so the answer depends on how core.ips81f8
    /// objects compare.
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
    /// This object-typed indexer serves callers that see only IList; it converts in both directions
    /// like the typed indexer.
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

    /// <summary>
    /// Refused on a read-only list; otherwise the unwrapped value is removed by the inner list.
    /// </summary>
    public void Remove(Object value)
    {
      if (this.readOnly)
      {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      this.m_List.Remove(this.UnwrapHelper(value));
    }

    /// <summary>
    /// Element order follows the inner enumerator. Copying halts without error when the array has
    /// no room left, so from index 0 an array of length two receives only the first two items.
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
    /// Returns a CalRecurrence unchanged and wraps anything else after casting it to core.ips81f8;
    /// an unexpected type throws InvalidCastException.
    /// </summary>
    static private Object Wrap(Object o)
    {
      Object ret_;
      if (o is CalRecurrence)
      {
        ret_ = o;
      }
      else
      {
        ret_ = new CalRecurrence((core.ips81f8)o);
      }
      return ret_;
    }

    /// <summary>
    /// Accepts a core.ips81f8 as is, or a CalRecurrence, from which its Unwrap result is taken.
    /// </summary>
    static private Object Unwrap(Object o)
    {
      Object ret_;
      if (o is core.ips81f8)
      {
        ret_ = o;
      }
      else
      {
        ret_ = ((CalRecurrence)o).Unwrap();
      }
      return ret_;
    }

    /// <summary>
    /// Handles null up front so Wrap never sees it.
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
    /// Clones each element of coll before adding it, so the stored objects come from clones. An
    /// empty coll leaves this list unchanged.
    /// </summary>
    public void AddRange(CalRecurrenceList coll)
    {
      foreach (CalRecurrence o in coll)
      {
        Add((CalRecurrence)o.Clone());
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

    public bool IsFixedSize
    {
      get
      {
        bool ret_ = this.m_List.IsFixedSize;
        return ret_;
      }
    }

    /// <summary>
    /// Reports the wrapper's own flag, while IsFixedSize is read from the inner list.
    /// </summary>
    public bool IsReadOnly
    {
      get
      {
        bool ret_ = this.readOnly;
        return ret_;
      }
    }

    /// <summary>
    /// Guarded like the other mutators; only the position reaches the inner list.
    /// </summary>
    public void RemoveAt(int index)
    {
      if (this.readOnly)
      {
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      }
      this.m_List.RemoveAt(index);
    }

    /// <summary>
    /// Each get wraps again and so yields a new CalRecurrence; a set stores the unwrapped object.
    /// </summary>
    public CalRecurrence this[int index]
    {
      get
      {
        CalRecurrence ret_ = (CalRecurrence)WrapHelper(this.m_List[index]);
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
    /// Creates core.ips81gt from the inner enumerator and Wrap as a core.ips81b9.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
      IEnumerator ret_ = new core.ips81gt(this.m_List.GetEnumerator(), new core.ips81b9(Wrap));
      return ret_;
    }

    /// <summary>
    /// Copies element by element into a new core.j2cs.ips81q, storing each clone unwrapped and
    /// keeping nulls, then wraps the result with the same readOnly value.
    /// </summary>
    public Object Clone()
    {
      core.j2cs.ips81q ret_ = new core.j2cs.ips81q();
      for (int i = 0;i < Count;i++)
      {
        ret_.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      Object retobj_ = new CalRecurrenceList(ret_, this.readOnly);
      return retobj_;
    }

    #endregion
  }
}
