/*
 * Wraps an untyped list of native ItemPurchaseInfo2 objects so callers can use it as a list of
 * ItemPurchaseInfo, while the same underlying list stays shared with the creator. Every value
 * stored is first unwrapped to its native object, and every value read is wrapped anew, so reads
 * never return the instance that was added. Null is kept as null in both directions. A readOnly
 * flag fixed at construction blocks mutation with NotSupportedException. Count, IsSynchronized,
 * SyncRoot and IsFixedSize come straight from the underlying list.
 */
using System;


namespace nsoftware.ZenviRio {
/// <summary>
///   A strongly-typed collection of <see cref="nsoftware.ZenviRio.ItemPurchaseInfo"/> objects.
/// </summary>
public sealed class ItemPurchaseInfoList : System.ICloneable, System.Collections.IList, System.Collections.Generic.IList<ItemPurchaseInfo> {
	private System.Collections.IList m_List = null;
	private bool readOnly = false;
	/// <summary>
	/// Holding the caller's list by reference means edits through this wrapper and through the
	/// original list are seen by both.
	/// </summary>
	internal ItemPurchaseInfoList(System.Collections.IList list, bool readOnly) {
		m_List = list;
		this.readOnly = readOnly;
	} // ItemPurchaseInfoList

  public void Add(ItemPurchaseInfo value) {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Add(UnwrapHelper(value));
  } // Add

  public bool Contains(ItemPurchaseInfo value) 
  {
    // Equality is judged on native objects, so any wrapper over a stored ItemPurchaseInfo2 counts
    // as contained.
    return m_List.Contains(UnwrapHelper(value));
  } // Contains

  public int IndexOf(ItemPurchaseInfo value)
  {
    return m_List.IndexOf(UnwrapHelper(value));
  } // IndexOf

  public void Insert(int index, ItemPurchaseInfo value) 
  {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.Insert(index, UnwrapHelper(value));
  } // Insert

  public bool Remove(ItemPurchaseInfo value) 
  {
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    // Existence is checked before removing, since the untyped Remove reports nothing. An absent
    // value leaves the list unchanged and returns false.
    bool existed = m_List.Contains(UnwrapHelper(value));
    m_List.Remove(UnwrapHelper(value));
    return existed;
  } // Remove

  public void CopyTo(ItemPurchaseInfo[] array, int index) 
  {
    System.Collections.IEnumerator iter = GetEnumerator();
    // Items are copied only while both the list and the array have room. With four items and a
    // two-slot array starting at index 0, slots 0 and 1 are filled and two items are skipped
    // without error.
    while (iter.MoveNext() && index < array.Length)
      array.SetValue(WrapHelper(iter.Current), index++);
  } // CopyTo

  public System.Collections.Generic.IEnumerator<ItemPurchaseInfo> GetEnumerator() 
  {
    return new ItemPurchaseInfoEnumerator(m_List.GetEnumerator(), new App.Transactions.WrapDelegate(Wrap));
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
    // This overload walks the raw list and wraps each element. The target array's element type
    // must accept ItemPurchaseInfo, or Array.SetValue throws.
    System.Collections.IEnumerator iter = m_List.GetEnumerator();
    while (iter.MoveNext() && index < array.Length)
      array.SetValue(WrapHelper(iter.Current), index++);
      
  } // CopyTo

	#endregion

  #region object<->wrapper translation
  private static object Wrap(object o) 
  {
    if (o is ItemPurchaseInfo) return o;
    // Values already wrapped pass through untouched; any other value is cast to ItemPurchaseInfo2,
    // and a value of another type throws InvalidCastException.
    return new ItemPurchaseInfo((App.Transactions.ItemPurchaseInfo2)o);
  } // Wrap

  private static object Unwrap(object o) 
  {
    if (o is App.Transactions.ItemPurchaseInfo2) return o;
    // Wrappers give up their native object through Unwrap, which is how the shared list keeps only
    // ItemPurchaseInfo2 values.
    return ((ItemPurchaseInfo)o).Unwrap();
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
  

  public void AddRange(ItemPurchaseInfoList coll) 
  {
    // Each incoming item is cloned before it is added, and the read-only check in Add applies to
    // each one in turn.
    foreach(ItemPurchaseInfo o in coll) 
      Add((ItemPurchaseInfo)o.Clone());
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
    // Index checking is left to the underlying list, which decides what happens for an index
    // outside 0 to Count - 1.
    if (readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
    m_List.RemoveAt(index);
  } // RemoveAt

  public ItemPurchaseInfo this[int index] 
  {
    get { return (ItemPurchaseInfo)WrapHelper(m_List[index]); }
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
        // Each element is cloned through its wrapper and unwrapped into a new NativeList, with
        // nulls kept. The result keeps this list's readOnly setting.
        copy.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
    return new ItemPurchaseInfoList(copy, readOnly);
  } // Clone
}

} // namespace
