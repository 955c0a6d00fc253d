/*
 * Lets callers work with a caller-supplied IList of nsoftware.core.ips81cj objects as if it held
 * Firewall objects. Items read out go through Wrap, and values passed in go through Unwrap before
 * they reach the inner list. A readOnly flag fixed at construction blocks each mutating member
 * with NotSupportedException.
 */
using System;
using System.Collections;

namespace nsoftware.GardeLia {
public sealed class FirewallList : ICloneable, IList {
	private IList m_List = null;
	private bool readOnly = false;
	/// <summary>
	/// Stores the list reference without copying, so the wrapper and its creator see the same
	/// items.
	/// </summary>
	internal FirewallList(IList list, bool readOnly) {
		m_List = list;
		this.readOnly = readOnly;
	}
	public int Add(object value) {
		if (readOnly) {
			throw new System.NotSupportedException("Operation prohibited: list is read-only.");
		}
		return m_List.Add(UnwrapHelper(value));
	}
	/// <summary>
	/// The argument is unwrapped before the search; an object of some third type makes the cast in
	/// Unwrap throw InvalidCastException.
	/// </summary>
	public bool Contains(object value) {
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
	/// Copying halts once the array is full, without an error: 2 items with a length-2 array and
	/// index 1 put item 0 in slot 1 and skip item 1.
	/// </summary>
	public void CopyTo(System.Array array, int index) {
		IEnumerator e = m_List.GetEnumerator();
		while((e.MoveNext()) && (index < array.Length)) {
			array.SetValue(WrapHelper(e.Current), index++);
		}
	}
	/// <summary>
	/// Returns the object itself if it is already a Firewall, otherwise a fresh Firewall around the
	/// ips81cj, so reads of one index need not return the same object.
	/// </summary>
	private static object Wrap(object o) {
		object ret;
		if (o is Firewall) {
			ret = o;
		}
		else {
			ret = new Firewall((nsoftware.core.ips81cj)o);
		}
		return ret;
	}
	private static object Unwrap(object o) {
		object ret;
		if (o is nsoftware.core.ips81cj) {
			ret = o;
		}
		else {
  			ret = ((Firewall)o).Unwrap();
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
	/// Each item is cloned before it is added, so this list receives copies; a read-only target
	/// throws on the first Add.
	/// </summary>
	public void AddRange(FirewallList coll) {
		foreach (Firewall ai in coll) {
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
	public Firewall this[int index] {
		get {
			return (Firewall)WrapHelper(m_List[index]);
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
	/// Builds a separate ips81q from unwrapped clones of each element, with nulls left as null and
	/// the same readOnly flag.
	/// </summary>
	public object Clone() {
		nsoftware.core.j2cs.ips81q copy = new nsoftware.core.j2cs.ips81q();
		int i;
		for (i = 0; i < this.Count; i++) {
			copy.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
		}
		return new FirewallList(copy, this.readOnly);
	}

}
}
