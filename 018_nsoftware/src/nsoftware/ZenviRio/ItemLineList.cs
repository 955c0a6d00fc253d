/*
 * Gives typed ItemLine access to an untyped list whose stored elements are native ItemLine3
 * objects, and shares that list with whoever built the wrapper. Values going in are unwrapped to
 * their ItemLine3, and values coming out are wrapped in a new ItemLine on each read, with null
 * kept as null. The readOnly flag set at construction makes each mutating member throw
 * NotSupportedException. Clone and AddRange copy elements through each wrapper's Clone instead of
 * sharing native objects.
 */
using System;


namespace nsoftware.ZenviRio {
/// <summary>
///   A strongly-typed collection of <see cref="nsoftware.ZenviRio.ItemLine"/> objects.
/// </summary>
public sealed class ItemLineList : System.ICloneable, System.Collections.IList, System.Collections.Generic.IList<ItemLine> {
	private System.Collections.IList m_List = null;
	private bool readOnly = false;
	/// <summary>
	/// Only the reference is stored, so this wrapper and its creator see the same elements.
	/// </summary>
	internal ItemLineList(System.Collections.IList list, bool readOnly) {
		m_List = list;
		this.readOnly = readOnly;
	} // ItemLineList

  public void Add(ItemLine value) {
    // The read-only check comes before UnwrapHelper, so a rejected add neither casts nor stores
    // anything.
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Add(UnwrapHelper(value));
  } // Add

  public bool Contains(ItemLine value) 
  {
    return m_List.Contains(UnwrapHelper(value));
  } // Contains

  public int IndexOf(ItemLine value)
  {
    // The search runs over native objects. A wrapper built around the same ItemLine3 as a stored
    // element is found, and a null value finds the first stored null.
    return m_List.IndexOf(UnwrapHelper(value));
  } // IndexOf

  public void Insert(int index, ItemLine value) 
  {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  } // Insert

  public bool Remove(ItemLine value) 
  {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    // Contains is asked first because the untyped Remove has no result. Removing a value twice
    // returns true and then false, and the list shrinks only once.
    bool existed = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return existed;
  } // Remove

  public void CopyTo(ItemLine[] array, int index) 
  {
    System.Collections.IEnumerator iter = GetEnumerator();
    // The loop ends at the end of the list or the array, whichever comes first, so a short array
    // gets the leading items and the rest are skipped with no exception.
    while (iter.MoveNext() && index < array.Length)
      array.SetValue(WrapHelper(iter.Current), index++);
  } // CopyTo

  public System.Collections.Generic.IEnumerator<ItemLine> GetEnumerator() 
  {
    return new ItemLineEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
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
    if (o is ItemLine) return o;
    // Each call builds a new ItemLine around the native object, so reads of one index are never
    // the same instance; compare them through Contains or IndexOf.
    return new ItemLine((App.Transactions.ItemLine3)o);
  } // Wrap

  private static object Unwrap(object o) 
  {
    if (o is App.Transactions.ItemLine3) return o;
    // Values that are neither ItemLine3 nor ItemLine throw InvalidCastException here, so the
    // object-typed Add, Insert and indexer accept only these two kinds.
    return ((ItemLine)o).Unwrap();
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
  

  public void AddRange(ItemLineList coll) 
  {
    // Items from coll are added as clones, and each Add is still subject to this list's read-only
    // check.
    foreach(ItemLine o in coll) 
      Add((ItemLine)o.Clone());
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

  public ItemLine this[int index] 
  {
    get { return (ItemLine)WrapHelper(m_List[index]); }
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
    App.Transactions.NativeList copy = new App.Transactions.NativeList();
    for (int i = 0; i < Count; i++) 
      {
        // this[i] is read twice, giving two separate wrappers. The second is cloned and unwrapped
        // to its native object. For example, [x, null] becomes [clone of x, null] in a new
        // NativeList.
        copy.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
    return new ItemLineList(copy, readOnly);
  } // Clone
}

} // namespace
