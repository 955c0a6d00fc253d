/*
 * Presents a caller-supplied IList of nsoftware.core.ips81dz objects as a list of AtomChannel
 * objects. Reads pass each stored item through Wrap, and writes and lookups pass the argument
 * through Unwrap first. The readOnly flag is set once in the constructor and makes each mutating
 * member throw NotSupportedException before the inner list is touched.
 */
using System;
using System.Collections;

namespace nsoftware.GardeLia {
public sealed class AtomChannelList : ICloneable, IList {
	private IList m_List = null;
	private bool readOnly = false;
	/// <summary>
	/// Holds the given list by reference, not a copy, so changes made to it elsewhere show through
	/// here.
	/// </summary>
	internal AtomChannelList(IList list, bool readOnly) {
		m_List = list;
		this.readOnly = readOnly;
	}
	public int Add(object value) {
		if (readOnly) {
			throw new System.NotSupportedException("Operation prohibited: list is read-only.");
		}
		return m_List.Add(UnwrapHelper(value));
	}
	public bool Contains(object value) {
		// Matching is done on unwrapped objects, so an argument that is neither AtomChannel nor
		// ips81dz throws InvalidCastException instead of returning false.
		return m_List.Contains(UnwrapHelper(value));
	}
	public int IndexOf(object value) {
		return m_List.IndexOf(UnwrapHelper(value));
	}
	public void Insert(int index, object value) {
		if (readOnly) {
			throw new System.NotSupportedException("Operation prohibited: list is read-only.");
		}
		m_List.Insert(index, UnwrapHelper(value));
	}
	object IList.this[int index] {
		get {
			return WrapHelper(m_List[index]);
		}
		set {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List[index] = UnwrapHelper(value);
		}
	}
	public void Remove(object value) {
		if (readOnly) {
			throw new System.NotSupportedException("Operation prohibited: list is read-only.");
		}
		m_List.Remove(UnwrapHelper(value));
	}
	/// <summary>
	/// Stops when the array is full rather than throwing: with 3 items, a length-4 array and index
	/// 2, items 0 and 1 go to slots 2 and 3 and item 2 is dropped.
	/// </summary>
	public void CopyTo(System.Array array, int index) {
		IEnumerator e = m_List.GetEnumerator();
		while((e.MoveNext()) && (index < array.Length)) {
			array.SetValue(WrapHelper(e.Current), index++);
		}
	}
	/// <summary>
	/// Builds a new AtomChannel on every call, so two reads of one index return different objects
	/// unless the stored item is already an AtomChannel.
	/// </summary>
	private static object Wrap(object o) {
		object ret;
		if (o is AtomChannel) {
			ret = o;
		}
		else {
			ret = new AtomChannel((nsoftware.core.ips81dz)o);
		}
		return ret;
	}
	private static object Unwrap(object o) {
		object ret;
		if (o is nsoftware.core.ips81dz) {
			ret = o;
		}
		else {
  			ret = ((AtomChannel)o).Unwrap();
		}
		return ret;
	}
	private object WrapHelper(object o) {
		return (o == null) ? null : Wrap(o);
	}
	private object UnwrapHelper(object o) {
		return (o == null) ? null : Unwrap(o);
	}
	public int Count {
		get {
			return m_List.Count;
		}
	}
	public bool IsSynchronized {
		get {
			return m_List.IsSynchronized;
		}
	}
	public object SyncRoot {
		get {
			return m_List.SyncRoot;
		}
	}
	/// <summary>
	/// Adds each item's Clone() result rather than the item itself; if this list is read-only, the
	/// first Add throws.
	/// </summary>
	public void AddRange(AtomChannelList coll) {
		foreach (AtomChannel ai in coll) {
			this.Add(ai.Clone());
		}
	}
	public void Clear() {
		if (readOnly) {
			throw new System.NotSupportedException("Operation prohibited: list is read-only.");
		}
		m_List.Clear();
	}
	public bool IsFixedSize {
		get {
			return m_List.IsFixedSize;
		}
	}
	public bool IsReadOnly {
		get {
			return readOnly;
		}
	}
	public void RemoveAt(int index) {
		if (readOnly) {
			throw new System.NotSupportedException("Operation prohibited: list is read-only.");
		}
		m_List.RemoveAt(index);
	}
	public AtomChannel this[int index] {
		get {
			return (AtomChannel)WrapHelper(m_List[index]);
		}
		set {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List[index] = UnwrapHelper(value);
		}
	}
	IEnumerator IEnumerable.GetEnumerator() {
		return new nsoftware.core.EnumeratorWrapper(m_List.GetEnumerator(), new nsoftware.core.Wrapper(Wrap));
	}
	/// <summary>
	/// Fills a new ips81q with unwrapped clones, keeps nulls as null and carries over readOnly, so
	/// the copy does not share the inner list.
	/// </summary>
	public object Clone() {
		nsoftware.core.j2cs.ips81q copy = new nsoftware.core.j2cs.ips81q();
		int i;
		for (i = 0; i < this.Count; i++) {
			copy.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
		}
		return new AtomChannelList(copy, this.readOnly);
	}

}
}
