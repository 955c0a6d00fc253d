/*
 * Exposes a list of IMAPMessageCore objects to callers as IMAPMessageInfo objects. Reads wrap each
 * stored core item in a new IMAPMessageInfo. Writes, searches and removals unwrap the argument
 * back to its core item, so comparisons are made on the core objects. A readOnly flag set at
 * construction makes every mutating call throw NotSupportedException.
 */
using System;
using System.Collections;
using Core;

namespace nsoftware.SecureBlackbox { 
public sealed class IMAPMessageInfoList : ICloneable, IList {
	private IList m_List;
	private ImapMessageDataList m_ListObj;
	private bool readOnly;

	public IMAPMessageInfoList()
	{
		m_ListObj = new ImapMessageDataList();
		m_List = (IList) m_ListObj;
		readOnly = false;
	}

	/// <summary>
	/// Wraps an arbitrary list; GetUnderlyingObject then returns null.
	/// </summary>
	internal IMAPMessageInfoList(IList list, bool readOnly)
	{
		m_ListObj = null;
		m_List = list;
		this.readOnly = readOnly;
	}

	/// <summary>
	/// The unused int only distinguishes this overload from the IList one; this one also keeps the
	/// typed list for GetUnderlyingObject.
	/// </summary>
	internal IMAPMessageInfoList(ImapMessageDataList list, bool readOnly, int dummy)
	{
		m_ListObj = list;
		m_List = (IList) list;
		this.readOnly = readOnly;
	}

	internal object GetUnderlyingObject()
	{
		return m_ListObj;
	}

	public int Add(object /* IMAPMessageInfo */ value)
	{
		if(readOnly) {
			throw new NotSupportedException("Operation prohibited: list is read-only.");
		}
		return m_List.Add(UnwrapHelper(value));
	}

	public bool Contains(object /* IMAPMessageInfo */ value)
	{
		return m_List.Contains(UnwrapHelper(value));
	}

	public int IndexOf(object /* IMAPMessageInfo */ value)
	{
		return m_List.IndexOf(UnwrapHelper(value));
	}

	public void Insert(int index, object /* IMAPMessageInfo */ value)
	{
		if(readOnly) {
			throw new NotSupportedException("Operation prohibited: list is read-only.");
		}
		m_List.Insert(index, UnwrapHelper(value));
	}

	object IList.this[int index]
	{
		get
		{
			return WrapHelper(m_List[index]);
		}
		set
		{
			if(readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List[index] = UnwrapHelper(value);
		}
	}

	public void Remove(object /* IMAPMessageInfo */ value)
	{
		if(readOnly) {
			throw new NotSupportedException("Operation prohibited: list is read-only.");
		}
		m_List.Remove(UnwrapHelper(value));
	}

	public void CopyTo(Array array, int index)
	{
		IEnumerator it = m_List.GetEnumerator();
		// Copying stops silently at the end of array, so a short array receives only the first
		// elements.
		while(it.MoveNext() && index < array.Length) {
			array.SetValue(WrapHelper(it.Current), index++);
		}
	}

	/// <summary>
	/// Each call builds a new wrapper, so two reads of one index give different IMAPMessageInfo
	/// objects around the same core item.
	/// </summary>
	private static object Wrap(object o)
	{
		if(o is IMAPMessageInfo)
			return o;
			
		return new IMAPMessageInfo((IMAPMessageCore) o);
	}

	private static object Unwrap(object o)
	{
		if(o is IMAPMessageCore)
			return o;
			
		return ((IMAPMessageInfo) o).Unwrap();
	}

	private object WrapHelper(object o)
	{
		if(o == null)
			return null;
		return Wrap(o);
	}

	private object UnwrapHelper(object o)
	{
		if(o == null)
			return null;
		return Unwrap(o);
	}

	public int Count
	{
		get
		{
			return m_List.Count;
		}
	}

	public bool IsSynchronized
	{
		get
		{
			return m_List.IsSynchronized;
		}
	}

	public object SyncRoot
	{
		get
		{
			return m_List.SyncRoot;
		}
	}

	/// <summary>
	/// Adds a clone of each element through Add, so a read-only target throws on the first element.
	/// </summary>
	public void AddRange(IMAPMessageInfoList coll)
	{
		foreach(IMAPMessageInfo e in coll) {
			this.Add((IMAPMessageInfo) e.Clone());
		}
	}

	public void Clear()
	{
		if(readOnly) {
			throw new NotSupportedException("Operation prohibited: list is read-only.");
		}
		m_List.Clear();
	}

	public bool IsFixedSize
	{
		get
		{
			return m_List.IsFixedSize;
		}
	}

	public bool IsReadOnly
	{
		get
		{
			return readOnly;
		}
	}

	public void RemoveAt(int index)
	{
		if(readOnly) {
			throw new NotSupportedException("Operation prohibited: list is read-only.");
		}
		m_List.RemoveAt(index);
	}

	public IMAPMessageInfo /* IMAPMessageInfo */ this[int index]
	{
		get
		{
			return (IMAPMessageInfo) WrapHelper(m_List[index]);
		}
		set
		{
			if(readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List[index] = UnwrapHelper(value);
		}
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return new ConvertingEnumerator(m_List.GetEnumerator(), new ObjectTransformEvent(Wrap));
	}


	/// <summary>
	/// Builds the copy from a clone of each element, unwrapped back to a core object; null entries
	/// stay null, and readOnly carries over. The result wraps a plain ObjectList, so its
	/// GetUnderlyingObject returns null.
	/// </summary>
	public object Clone()
	{
		ObjectList tempList = new ObjectList();

		for (int i = 0; i < 	this.Count; i++)
			tempList.Add(this[i] == null ? null : UnwrapHelper((IMAPMessageInfo)this[i].Clone()));

		return new IMAPMessageInfoList((IList) tempList, this.readOnly);
	}
}
}
