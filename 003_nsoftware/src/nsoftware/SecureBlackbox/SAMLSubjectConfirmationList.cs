/*
 * Wraps a collection of core subject confirmations so that callers see SAMLSubjectConfirmation
 * objects; the two types differ in namespace and in the case of their names. Incoming values pass
 * through UnwrapHelper and outgoing values through WrapHelper, and null elements stay null both
 * ways. Writes, inserts, removals and Clear throw NotSupportedException on a read-only list.
 * Reads, Contains, IndexOf and CopyTo are always allowed. The Core part holds the typed
 * SubjectConfirmationCollection that serves as the default store.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
namespace nsoftware.SecureBlackbox
{
  public sealed class SAMLSubjectConfirmationList : ICloneable, IList
  {
    private IList m_List;
    private Core.SubjectConfirmationCollection m_ListObj;

    /// <summary>
    /// This flag is set only in the constructors, so a list stays read-only or writable for its
    /// whole life.
    /// </summary>
    private bool readOnly;
    public SAMLSubjectConfirmationList()
    {
      m_ListObj = new Core.SubjectConfirmationCollection();
      m_List = m_ListObj;
      readOnly = false;
    }

    /// <summary>
    /// Used by Clone; the list passed in becomes the store itself, not a copy of it.
    /// </summary>
    internal  SAMLSubjectConfirmationList(IList list, bool readOnly)
    {
      m_ListObj = null;
      m_List = list;
      this.readOnly = readOnly;
    }

    internal  SAMLSubjectConfirmationList(Core.SubjectConfirmationCollection list, bool readOnly, int dummy)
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
    /// The index is the first array slot to fill; copying ends at the end of the array even if list
    /// items remain.
    /// </summary>
    public void CopyTo(Array array, int index)
    {
      IEnumerator e = m_List.GetEnumerator();
      while (e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    /// <summary>
    /// The cast to Core.SamlSubjectConfirmation throws InvalidCastException for an object that is
    /// neither type.
    /// </summary>
    static private object Wrap(object o)
    {
      if (o is SAMLSubjectConfirmation)
        return o;
      return new SAMLSubjectConfirmation((Core.SamlSubjectConfirmation)o);
    }

    /// <summary>
    /// Returns a core confirmation unchanged; otherwise it asks the public wrapper for its core
    /// object.
    /// </summary>
    static private object Unwrap(object o)
    {
      if (o is Core.SamlSubjectConfirmation)
        return o;
      return ((SAMLSubjectConfirmation)o).Unwrap();
    }

    /// <summary>
    /// Null never reaches Wrap or Unwrap, where it would become a wrapper around null or a
    /// NullReferenceException.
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
    /// Each element added is a Clone of the source element; on a read-only target, Add throws at
    /// the first element.
    /// </summary>
    public void AddRange(SAMLSubjectConfirmationList coll)
    {
      foreach (SAMLSubjectConfirmation b in coll)
        this.Add((SAMLSubjectConfirmation)b.Clone());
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

    public SAMLSubjectConfirmation this[int index]
    {
      get { return (SAMLSubjectConfirmation)WrapHelper(m_List[index]); }
      set
      {
        if (readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    /// <summary>
    /// Hands the backing enumerator and Wrap to ConvertingEnumerator, so enumerated items are
    /// converted by Wrap rather than by WrapHelper.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return new Core.ConvertingEnumerator(m_List.GetEnumerator(), new Core.ObjectTransformEvent(Wrap));
    }

    /// <summary>
    /// Builds the copy from each this[k].Clone() unwrapped to a core item. With three elements, the
    /// new list holds three clones and keeps readOnly, and its GetUnderlyingObject returns null.
    /// </summary>
    public object Clone()
    {
      Core.ObjectList list = new Core.ObjectList();
      for (int k = 0; k < Count; k++)
        list.Add(this[k] == null ? null : UnwrapHelper(this[k].Clone()));
      return new SAMLSubjectConfirmationList(list, readOnly);
    }
  };
}
namespace Core{using nsoftware.SecureBlackbox;
public class SubjectConfirmationCollection:ObjectCollection,IList
{
public override ObjectCollection CreateInstance()
{ObjectCollection result=new SubjectConfirmationCollection();return result;}
public override CloneableItem CreateItem()
{CloneableItem result=new SamlSubjectConfirmation();return result;}
public SamlSubjectConfirmation GetItemAt( int index)
{SubjectConfirmationCollection self=this;SamlSubjectConfirmation result=(SamlSubjectConfirmation)self.GetItem(index);return result;}
public SubjectConfirmationCollection(){}

public override void DisposeManaged()
{base.DisposeManaged();}

/// <summary>
/// Calls ThrowInvalidObjectType for a source of another collection type before delegating to the
/// base copy.
/// </summary>
public override void CopyFrom(ObjectCollection source)
{if(!(source is SubjectConfirmationCollection))ValueUtilities.ThrowInvalidObjectType();base.CopyFrom(source);}

/// <summary>
/// Other .NET languages see this indexer as a property named Confirmations.
/// </summary>
[IndexerName("Confirmations")]
public  SamlSubjectConfirmation this[int index]
{
get{SubjectConfirmationCollection self=this;return self.GetItemAt( index);}}}}
