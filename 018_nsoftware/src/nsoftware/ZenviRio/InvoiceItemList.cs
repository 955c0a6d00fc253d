/*
 * Presents an untyped list of native InvoiceLineLink objects as a typed list of InvoiceItem
 * wrappers, and shares that list rather than copying it. Writes pass each value through
 * UnwrapHelper, so only native objects are stored. Reads pass stored objects through WrapHelper,
 * which builds a fresh InvoiceItem each time, so two reads of one index give distinct wrappers
 * over the same native object. Null passes through unchanged in both directions. Mutating members
 * check readOnly first and throw NotSupportedException when it is set, while queries, enumeration
 * and Clone still work.
 */
using System;


namespace nsoftware.ZenviRio {
/// <summary>
///   A strongly-typed collection of <see cref="nsoftware.ZenviRio.InvoiceItem"/> objects.
/// </summary>
public sealed class InvoiceItemList : System.ICloneable, System.Collections.IList, System.Collections.Generic.IList<InvoiceItem> {
	private System.Collections.IList m_List = null;
	private bool readOnly = false;
	/// <summary>
	/// The list is kept by reference, so changes made here show up in the caller's list and the
	/// other way round. readOnly never changes after construction.
	/// </summary>
	internal InvoiceItemList(System.Collections.IList list, bool readOnly) {
		m_List = list;
		this.readOnly = readOnly;
	} // InvoiceItemList

  public void Add(InvoiceItem value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Add(UnwrapHelper(value));
  } // Add

  public bool Contains(InvoiceItem value) 
  {
    // Matching compares native objects, so a lookup succeeds with any wrapper around the stored
    // InvoiceLineLink, not only the instance that was added.
    return m_List.Contains(UnwrapHelper(value));
  } // Contains

  public int IndexOf(InvoiceItem value)
  {
    return m_List.IndexOf(UnwrapHelper(value));
  } // IndexOf

  public void Insert(int index, InvoiceItem value) 
  {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  } // Insert

  public bool Remove(InvoiceItem value) 
  {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    // Contains runs first because the untyped Remove returns nothing. For example, removing an
    // item that is not in the list sets existed to false, the Remove call does nothing, and false
    // is returned.
    bool existed = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return existed;
  } // Remove

  public void CopyTo(InvoiceItem[] array, int index) 
  {
    System.Collections.IEnumerator iter = GetEnumerator();
    // Copying stops at whichever ends first, the list or the array, and throws nothing: three
    // items copied into a five-slot array at index 3 fill slots 3 and 4, and the third item is
    // dropped. WrapHelper leaves the enumerator's InvoiceItem values as they are.
    while (iter.MoveNext() && index < array.Length)
      array.SetValue(WrapHelper(iter.Current), index++);
  } // CopyTo

  public System.Collections.Generic.IEnumerator<InvoiceItem> GetEnumerator() 
  {
    return new InvoiceItemEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
  } // GetEnumerator

  #region IList Members

  public int Add(object value) 
  {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    return m_List.Add(UnwrapHelper(value));
  } // Add

  public bool Contains(object value) 
  {
    return m_List.Contains(UnwrapHelper(value));
  } // Contains

  public int IndexOf(object value) 
  {
    return m_List.IndexOf(UnwrapHelper(value));
  } // IndexOf

  public void Insert(int index, object value) 
  {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  } // Insert

  object System.Collections.IList.this[int index] 
  {
    get { return WrapHelper(m_List[index]); }
    set
    {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
  } // System.Collections.IList.Item

  public void Remove(object value) 
  {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Remove(UnwrapHelper(value));
  } // Remove
    
  public void CopyTo(System.Array array, int index) 
  {
    System.Collections.IEnumerator iter = m_List.GetEnumerator();
    while (iter.MoveNext() && index < array.Length)
      array.SetValue(WrapHelper(iter.Current), index++);
      
  } // CopyTo

	#endregion

  #region object<->wrapper translation
  private static object Wrap(object o) 
  {
    // Values that are already wrappers come back unchanged, so wrapping twice is harmless.
    // Anything else must be an InvoiceLineLink or the cast throws InvalidCastException.
    if (o is InvoiceItem) return o;
    return new InvoiceItem((App.Transactions.InvoiceLineLink)o);
  } // Wrap

  private static object Unwrap(object o) 
  {
    if (o is App.Transactions.InvoiceLineLink) return o;
    return ((InvoiceItem)o).Unwrap();
  } // Unwrap

  private object WrapHelper(object o) 
  {
    return o == null ? null : Wrap(o);
  } // WrapHelper

  private object UnwrapHelper(object o) 
  {
    return o == null ? null : Unwrap(o);
  } // UnwrapHelper
  #endregion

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
  

  public void AddRange(InvoiceItemList coll) 
  {
    // Each source item is added as its Clone, not as the item itself. Add still checks readOnly,
    // so a read-only target throws on the first item.
    foreach(InvoiceItem o in coll) 
      Add((InvoiceItem)o.Clone());
  } // addrange

  public void Clear() 
  {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Clear();
  } // Clear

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
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.RemoveAt(index);
  } // RemoveAt

  public InvoiceItem this[int index] 
  {
    get { return (InvoiceItem)WrapHelper(m_List[index]); }
    set 
    {
      if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List[index] = UnwrapHelper(value);
    }
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() 
  {
    return new App.Transactions.WrappingEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
  }

  public object Clone() 
  {
    // The copy is a new NativeList of element clones, with nulls kept as nulls. It inherits
    // readOnly, so cloning a read-only list gives a read-only copy.
    App.Transactions.NativeList copy = new App.Transactions.NativeList();
    for (int i = 0; i < Count; i++) 
      {
        copy.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
    return new InvoiceItemList(copy, readOnly);
  } // Clone
}

} // namespace
