/*
 * Shows an IList of Core.TlsSettingsData items, normally a TLSSettingsListCore, to callers as
 * TLSSettings objects. On the way in, values are unwrapped to their Core object. On the way out,
 * each stored object gets a new TLSSettings around it. Mutating members throw
 * NotSupportedException if readOnly is set, whereas Contains, IndexOf, Count, CopyTo and
 * enumeration never check it. Clone gives a separate list made of cloned entries.
 */
using System;
using System.Collections;

namespace nsoftware.SecureBlackbox
{
  public sealed class TLSSettingsList : ICloneable, IList
  {
    /// <summary>
    /// The list every member delegates to. m_ListObj refers to the same object only when a
    /// TLSSettingsListCore was supplied to a constructor that keeps it.
    /// </summary>
    private IList m_List;
    private Core.TLSSettingsListCore m_ListObj;
    private bool readOnly;

    public TLSSettingsList()
    {
      m_ListObj = new Core.TLSSettingsListCore();
      m_List = m_ListObj;
      readOnly = false;
    }

    /// <summary>
    /// Accepts any IList, such as the ObjectList from Clone. With m_ListObj null,
    /// GetUnderlyingObject returns null for the resulting list.
    /// </summary>
    internal TLSSettingsList(IList list, bool readOnly)
    {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }

    /// <summary>
    /// Routing a TLSSettingsListCore through this overload keeps it in m_ListObj as well, so
    /// GetUnderlyingObject can hand it back.
    /// </summary>
    internal TLSSettingsList(Core.TLSSettingsListCore list, bool readOnly, int dummy)
    {
      m_ListObj = list;
      m_List = list;
      this.readOnly = readOnly;
    }

    internal object GetUnderlyingObject()
    {
      return (object) m_ListObj;
    }

    /// <summary>
    /// The return value is the index chosen by the inner list. A null value is stored as null.
    /// </summary>
    public int Add(object value)
    {
      if (this.readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      else
        return this.m_List.Add(this.UnwrapHelper(value));
    }

    /// <summary>
    /// The unwrapped TlsSettingsData is what gets searched for, so whether it matches depends on
    /// how the inner list compares Core objects, not on which wrapper was passed.
    /// </summary>
    public bool Contains(object value)
    {
      return this.m_List.Contains(this.UnwrapHelper(value));
    }

    public int IndexOf(object value)
    {
      return this.m_List.IndexOf(this.UnwrapHelper(value));
    }

    public void Insert(int index, object value)
    {
      if (this.readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      else
        this.m_List.Insert(index, this.UnwrapHelper(value));
    }

    object IList.this[int index]
    {
      get
      {
        return this.WrapHelper(this.m_List[index]);
      }
      set
      {
        if (this.readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        this.m_List[index] = this.UnwrapHelper(value);
      }
    }

    public void Remove(object value)
    {
      if (this.readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      else
        this.m_List.Remove(this.UnwrapHelper(value));
    }

    /// <summary>
    /// Writes wrapped items, from the first one on, into array starting at index, and halts quietly
    /// at the array's end. For example, 6 items into a length-5 array at index 3 puts items 0 and 1
    /// in slots 3 and 4.
    /// </summary>
    public void CopyTo(Array array, int index)
    {
      IEnumerator enumerator = this.m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(this.WrapHelper(enumerator.Current), index++);
    }

    /// <summary>
    /// Every read of a stored TlsSettingsData gets a newly built TLSSettings, so wrappers from
    /// separate reads are different references. Objects that are already TLSSettings are returned
    /// unchanged.
    /// </summary>
    private static object Wrap(object o)
    {
      if (o is TLSSettings)
        return o;
      return (object) new TLSSettings((Core.TlsSettingsData) o);
    }

    /// <summary>
    /// A TlsSettingsData is returned unchanged. A TLSSettings is exchanged for its Unwrap result,
    /// and anything else throws InvalidCastException at the cast.
    /// </summary>
    private static object Unwrap(object o)
    {
      if (o is Core.TlsSettingsData)
        return o;
      return ((TLSSettings) o).Unwrap();
    }

    /// <summary>
    /// Lets null slots read back as null instead of going through Wrap.
    /// </summary>
    private object WrapHelper(object o)
    {
      if (o != null)
        return TLSSettingsList.Wrap(o);
      return (object) null;
    }

    private object UnwrapHelper(object o)
    {
      if (o != null)
        return TLSSettingsList.Unwrap(o);
      return (object) null;
    }

    public int Count
    {
      get
      {
        return this.m_List.Count;
      }
    }

    public bool IsSynchronized
    {
      get
      {
        return this.m_List.IsSynchronized;
      }
    }

    public object SyncRoot
    {
      get
      {
        return this.m_List.SyncRoot;
      }
    }

    /// <summary>
    /// Puts clones of coll's items into this list rather than the items themselves. Add checks
    /// readOnly, so a read-only target throws before adding anything.
    /// </summary>
    public void AddRange(TLSSettingsList coll)
    {
      foreach (TLSSettings tlSsettings in (IEnumerable) coll)
        this.Add(tlSsettings.Clone());
    }

    public void Clear()
    {
      if (this.readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      this.m_List.Clear();
    }

    public bool IsFixedSize
    {
      get
      {
        return this.m_List.IsFixedSize;
      }
    }

    /// <summary>
    /// Reflects only the readOnly value set by the constructor, not the inner list's IsReadOnly.
    /// </summary>
    public bool IsReadOnly
    {
      get
      {
        return this.readOnly;
      }
    }

    public void RemoveAt(int index)
    {
      if (this.readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      this.m_List.RemoveAt(index);
    }

    public TLSSettings this[int index]
    {
      get
      {
        return (TLSSettings) this.WrapHelper(this.m_List[index]);
      }
      set
      {
        if (this.readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        this.m_List[index] = this.UnwrapHelper((object) value);
      }
    }

    /// <summary>
    /// Each element is converted through Wrap only when the enumerator reaches it, which makes
    /// foreach yield TLSSettings objects.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return (IEnumerator) new Core.ConvertingEnumerator(this.m_List.GetEnumerator(), new Core.ObjectTransformEvent(TLSSettingsList.Wrap));
    }

    /// <summary>
    /// Clones every TLSSettings entry into a fresh ObjectList of Core objects, leaving null entries
    /// as null, and keeps readOnly. The copy uses the IList constructor, so its GetUnderlyingObject
    /// returns null.
    /// </summary>
    public object Clone()
    {
      Core.ObjectList list = new Core.ObjectList();
      for (int index = 0; index < this.Count; ++index)
        list.Add(this[index] == null ? null : UnwrapHelper(this[index].Clone()));
      return (object) new TLSSettingsList((IList) list, this.readOnly);
    }
  }
}
