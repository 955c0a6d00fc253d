/*
 * Wraps a caller-supplied IList of nsoftware.core.ips81au objects so callers see Proxy objects.
 * Getters and enumeration wrap each stored item, while setters, Add, Insert, Remove, Contains and
 * IndexOf unwrap their argument. The readOnly flag from the constructor makes each mutating call
 * throw NotSupportedException.
 */
using System;
using System.Collections;

namespace nsoftware.GardeLia {
public sealed class ProxyList : ICloneable, IList {
	private IList m_List = null;
	private bool readOnly = false;
	/// <summary>
	/// Takes the list by reference, so the creator can still change its contents through its own
	/// reference.
	/// </summary>
	internal ProxyList(IList list, bool readOnly) {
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
	/// The search is on unwrapped ips81au values; an argument of any other type throws
	/// InvalidCastException instead of answering false.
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
	/// Copying quits once the array is full without an error: with 3 items, a length-3 array and
	/// index 2, only item 0 is written, into slot 2.
	/// </summary>
	public void CopyTo(System.Array array, int index) {
		IEnumerator e = m_List.GetEnumerator();
		while((e.MoveNext()) && (index < array.Length)) {
			array.SetValue(WrapHelper(e.Current), index++);
		}
	}
	/// <summary>
	/// Each read of an ips81au builds a new Proxy, so object identity between reads of the same
	/// index is not kept.
	/// </summary>
	private static object Wrap(object o) {
		object ret;
		if (o is Proxy) {
			ret = o;
		}
		else {
			ret = new Proxy((nsoftware.core.ips81au)o);
		}
		return ret;
	}
	private static object Unwrap(object o) {
		object ret;
		if (o is nsoftware.core.ips81au) {
			ret = o;
		}
		else {
  			ret = ((Proxy)o).Unwrap();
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
	public void AddRange(ProxyList coll) {
		foreach (Proxy ai in coll) {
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
	public Proxy this[int index] {
		get {
			return (Proxy)WrapHelper(m_List[index]);
		}
		set {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List[index] = UnwrapHelper(value);
		}
	}
	/// <summary>
	/// Gives Wrap to EnumeratorWrapper, so foreach returns Proxy objects; AddRange casts each one
	/// to Proxy.
	/// </summary>
	IEnumerator IEnumerable.GetEnumerator() {
		return new nsoftware.core.EnumeratorWrapper(m_List.GetEnumerator(), new nsoftware.core.Wrapper(Wrap));
	}
	/// <summary>
	/// Returns a new ProxyList over a fresh ips81q of unwrapped clones, with nulls kept and the
	/// same readOnly setting.
	/// </summary>
	public object Clone() {
		nsoftware.core.j2cs.ips81q copy = new nsoftware.core.j2cs.ips81q();
		int i;
		for (i = 0; i < this.Count; i++) {
			copy.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
		}
		return new ProxyList(copy, this.readOnly);
	}

}
}
