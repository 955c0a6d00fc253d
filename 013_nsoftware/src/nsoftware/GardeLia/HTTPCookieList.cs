/*
 * Maps a caller-supplied IList of FtpClient.CookieEntry objects to HTTPCookie objects. Reading
 * wraps each stored entry in an HTTPCookie, while writing, Contains and IndexOf unwrap the
 * argument to a CookieEntry first. The readOnly flag, given to the constructor, makes each member
 * that changes the list throw NotSupportedException instead.
 */
using System;
using System.Collections;

namespace nsoftware.GardeLia {
public sealed class HTTPCookieList : ICloneable, IList {
	private IList m_List = null;
	private bool readOnly = false;
	/// <summary>
	/// The list is kept by reference, so outside additions or removals show through this wrapper.
	/// </summary>
	internal HTTPCookieList(IList list, bool readOnly) {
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
	/// The comparison runs on CookieEntry objects; an HTTPCookie is unwrapped first, and any other
	/// non-null type throws InvalidCastException.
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
	/// Copying stops at the array end rather than raising: 4 items into a length-4 array from index
	/// 3 write only item 0, to slot 3.
	/// </summary>
	public void CopyTo(System.Array array, int index) {
		IEnumerator e = m_List.GetEnumerator();
		while((e.MoveNext()) && (index < array.Length)) {
			array.SetValue(WrapHelper(e.Current), index++);
		}
	}
	/// <summary>
	/// Wraps anew on every call, so separate reads of one index give separate HTTPCookie objects
	/// unless an HTTPCookie is stored directly.
	/// </summary>
	private static object Wrap(object o) {
		object ret;
		if (o is HTTPCookie) {
			ret = o;
		}
		else {
			ret = new HTTPCookie((FtpClient.CookieEntry)o);
		}
		return ret;
	}
	private static object Unwrap(object o) {
		object ret;
		if (o is FtpClient.CookieEntry) {
			ret = o;
		}
		else {
  			ret = ((HTTPCookie)o).Unwrap();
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
	public void AddRange(HTTPCookieList coll) {
		foreach (HTTPCookie ai in coll) {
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
	public HTTPCookie this[int index] {
		get {
			return (HTTPCookie)WrapHelper(m_List[index]);
		}
		set {
			if (readOnly) {
				throw new System.NotSupportedException("Operation prohibited: list is read-only.");
			}
			m_List[index] = UnwrapHelper(value);
		}
	}
	/// <summary>
	/// Hands Wrap to EnumeratorWrapper so foreach yields HTTPCookie objects, which the typed loop
	/// in AddRange needs.
	/// </summary>
	IEnumerator IEnumerable.GetEnumerator() {
		return new nsoftware.core.EnumeratorWrapper(m_List.GetEnumerator(), new nsoftware.core.Wrapper(Wrap));
	}
	/// <summary>
	/// Produces an independent ips81q of unwrapped clones, nulls kept as null, and keeps readOnly
	/// the same as in this list.
	/// </summary>
	public object Clone() {
		nsoftware.core.j2cs.ips81q copy = new nsoftware.core.j2cs.ips81q();
		int i;
		for (i = 0; i < this.Count; i++) {
			copy.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
		}
		return new HTTPCookieList(copy, this.readOnly);
	}

}
}
