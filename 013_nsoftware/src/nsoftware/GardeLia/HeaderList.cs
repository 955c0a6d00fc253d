/*
 * Presents a caller-supplied IList of FtpClient.TokenBuilder objects as Header objects. Values
 * leaving the list pass through Wrap, and values entering it or being searched for pass through
 * Unwrap. When the constructor receives readOnly as true, every mutating member throws
 * NotSupportedException before the inner list changes.
 */
using System;
using System.Collections;

namespace nsoftware.GardeLia {
public sealed class HeaderList : ICloneable, IList {
	private IList m_List = null;
	private bool readOnly = false;
	/// <summary>
	/// Does not copy the list, so this wrapper and the code that built it share the same items.
	/// </summary>
	internal HeaderList(IList list, bool readOnly) {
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
		return m_List.Contains(UnwrapHelper(value));
	}
	/// <summary>
	/// Unwrapping first lets a Header and its TokenBuilder find the same position; an argument of
	/// another type throws InvalidCastException.
	/// </summary>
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
	/// Writes only while slots remain and never throws for overflow: 3 items into a length-2 array
	/// at index 0 copy items 0 and 1 and drop item 2.
	/// </summary>
	public void CopyTo(System.Array array, int index) {
		IEnumerator e = m_List.GetEnumerator();
		while((e.MoveNext()) && (index < array.Length)) {
			array.SetValue(WrapHelper(e.Current), index++);
		}
	}
	/// <summary>
	/// A stored Header is returned as is; a TokenBuilder gets a new Header on each call, so reads
	/// of one index are not the same object.
	/// </summary>
	private static object Wrap(object o) {
		object ret;
		if (o is Header) {
			ret = o;
		}
		else {
			ret = new Header((FtpClient.TokenBuilder)o);
		}
		return ret;
	}
	private static object Unwrap(object o) {
		object ret;
		if (o is FtpClient.TokenBuilder) {
			ret = o;
		}
		else {
  			ret = ((Header)o).Unwrap();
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
	/// Adds Clone() of each Header instead of the Header itself; the first Add throws if this list
	/// is read-only.
	/// </summary>
	public void AddRange(HeaderList coll) {
		foreach (Header ai in coll) {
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
	public Header this[int index] {
		get {
			return (Header)WrapHelper(m_List[index]);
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
	/// Creates a new ips81q holding unwrapped clones, with null slots kept null, and passes on the
	/// readOnly flag.
	/// </summary>
	public object Clone() {
		nsoftware.core.j2cs.ips81q copy = new nsoftware.core.j2cs.ips81q();
		int i;
		for (i = 0; i < this.Count; i++) {
			copy.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
		}
		return new HeaderList(copy, this.readOnly);
	}

}
}
