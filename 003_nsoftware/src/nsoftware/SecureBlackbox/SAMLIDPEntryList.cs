/*
 * Exposes a core collection of SamlIdpEntryCore items as a list of SAMLIDPEntry wrappers. Members
 * that take a value unwrap it to the core item, and members that return one wrap it. Each mutating
 * member throws NotSupportedException when the list was built read-only. GetUnderlyingObject
 * returns the typed IdpEntryCollection only when a constructor that takes or creates one was used.
 * The Core part declares that collection; its factory members produce IdpEntryCollection and
 * SamlIdpEntryCore instances, and its CopyFrom accepts only its own type.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
namespace nsoftware.SecureBlackbox
{
  public sealed class SAMLIDPEntryList : ICloneable, IList
  {
    /// <summary>
    /// m_List handles every call; m_ListObj mirrors it only for the typed collection and stays null
    /// when a plain IList is supplied.
    /// </summary>
    private IList m_List;
    private Core.IdpEntryCollection m_ListObj;

    private bool readOnly;
    public SAMLIDPEntryList()
    {
      m_ListObj = new Core.IdpEntryCollection();
      m_List = m_ListObj;
      readOnly = false;
    }

    internal  SAMLIDPEntryList(IList list, bool readOnly)
    {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }

    internal  SAMLIDPEntryList(Core.IdpEntryCollection list, bool readOnly, int dummy)
    {
      m_ListObj = list;
      m_List = list;
      this.readOnly = readOnly;
    }

    internal object GetUnderlyingObject()
    {
      return m_ListObj;
    }

    public int Add(object value)
    {
      if (readOnly)
        throw new NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }

    /// <summary>
    /// Contains and IndexOf search for the unwrapped core item, so matching follows the backing
    /// list's equality on core objects.
    /// </summary>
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
      get { return WrapHelper(m_List[index]); }
      set
      {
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
    /// Writes wrapped items until either the list or the array runs out, and does not throw when
    /// the array is too short.
    /// </summary>
    public void CopyTo(Array array, int index)
    {
      IEnumerator e = m_List.GetEnumerator();
      while (e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    /// <summary>
    /// A new SAMLIDPEntry is created on each call for a core item, so two reads of the same index
    /// give two different wrapper objects.
    /// </summary>
    static private object Wrap(object o)
    {
      if (o is SAMLIDPEntry)
        return o;
      return new SAMLIDPEntry((Core.SamlIdpEntryCore)o);
    }

    static private object Unwrap(object o)
    {
      if (o is Core.SamlIdpEntryCore)
        return o;
      return ((SAMLIDPEntry)o).Unwrap();
    }

    /// <summary>
    /// Null entries bypass Wrap and Unwrap, which would otherwise wrap a null core item or
    /// dereference a null wrapper.
    /// </summary>
    private object WrapHelper(object o)
    {
      if (o != null)
        return Wrap(o);
      return null;
    }

    private object UnwrapHelper(object o)
    {
      if (o != null)
        return Unwrap(o);
      return null;
    }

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

    /// <summary>
    /// Each source entry is cloned before it is added, and Add enforces the readOnly check on this
    /// list.
    /// </summary>
    public void AddRange(SAMLIDPEntryList coll)
    {
      foreach (SAMLIDPEntry b in coll)
        this.Add((SAMLIDPEntry)b.Clone());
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

    public SAMLIDPEntry this[int index]
    {
      get { return (SAMLIDPEntry)WrapHelper(m_List[index]); }
      set
      {
        if (readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
    }

    /// <summary>
    /// The copy is backed by a new ObjectList of cloned core items and takes over readOnly; null
    /// slots stay null.
    /// </summary>
    public object Clone()
    {
      Core.ObjectList list = new Core.ObjectList();
      for (int k = 0; k < Count; k++)
        list.Add(this[k] == null ? null : UnwrapHelper(this[k].Clone()));
      return new SAMLIDPEntryList(list, readOnly);
    }
  };
}
namespace Core{using nsoftware.SecureBlackbox;
public class IdpEntryCollection:ObjectCollection,IList
{
public override ObjectCollection CreateInstance()
{ObjectCollection result=new IdpEntryCollection();return result;}
public override CloneableItem CreateItem()
{CloneableItem result=new SamlIdpEntryCore();return result;}
/// <summary>
/// The cast means that an item of another type in the collection throws InvalidCastException here.
/// </summary>
public SamlIdpEntryCore GetItemAt( int index)
{IdpEntryCollection self=this;SamlIdpEntryCore result=(SamlIdpEntryCore)self.GetItem(index);return result;}
public IdpEntryCollection(){}

public override void DisposeManaged()
{base.DisposeManaged();}

public override void CopyFrom(ObjectCollection source)
{if(!(source is IdpEntryCollection))ValueUtilities.ThrowInvalidObjectType();base.CopyFrom(source);}

[IndexerName("Entries")]
public  SamlIdpEntryCore this[int index]
{
get{IdpEntryCollection self=this;return self.GetItemAt( index);}}}}
