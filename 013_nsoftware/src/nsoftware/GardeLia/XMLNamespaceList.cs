/*
 * Exposes a caller-supplied IList of FtpClient.XmlNamespace objects as XMLNamespace objects. Every
 * value read out is wrapped, and every value written or searched for is unwrapped first, so the
 * inner list is never handed an XMLNamespace by this class. The readOnly flag, set in the
 * constructor, makes each mutating member throw NotSupportedException before any change.
 */
using System;
using System.Collections;

namespace nsoftware.GardeLia {
public sealed class XMLNamespaceList : ICloneable, IList {
	private IList m_List = null;
	private bool readOnly = false;
	/// <summary>
	/// Stores the given list itself, not a copy, so outside changes to it appear through this
	/// wrapper.
	/// </summary>
	internal XMLNamespaceList(IList list, bool readOnly) {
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
	/// Either an XMLNamespace or its XmlNamespace finds the same index, since the argument is
	/// unwrapped; any other type throws InvalidCastException.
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
	/// Copying ends silently when the array is full: 2 items into a length-1 array at index 0 write
	/// item 0 and skip item 1.
	/// </summary>
	public void CopyTo(System.Array array, int index) {
		IEnumerator e = m_List.GetEnumerator();
		while((e.MoveNext()) && (index < array.Length)) {
			array.SetValue(WrapHelper(e.Current), index++);
		}
	}
	/// <summary>
	/// Gives back a new XMLNamespace on each call unless the stored item already is one, so
	/// separate reads are separate objects.
	/// </summary>
	private static object Wrap(object o) {
		object ret;
		if (o is XMLNamespace) {
			ret = o;
		}
		else {
			ret = new XMLNamespace((FtpClient.XmlNamespace)o);
		}
		return ret;
	}
	private static object Unwrap(object o) {
		object ret;
		if (o is FtpClient.XmlNamespace) {
			ret = o;
		}
		else {
  			ret = ((XMLNamespace)o).Unwrap();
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
	/// Adds a clone of each XMLNamespace, not the original object; a read-only list throws on the
	/// first Add.
	/// </summary>
	public void AddRange(XMLNamespaceList coll) {
		foreach (XMLNamespace ai in coll) {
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
	public XMLNamespace this[int index] {
		get {
			return (XMLNamespace)WrapHelper(m_List[index]);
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
	/// Fills a new ips81q with unwrapped clones, keeping nulls as null and the readOnly flag, so
	/// the copy does not share this list's inner storage.
	/// </summary>
	public object Clone() {
		nsoftware.core.j2cs.ips81q copy = new nsoftware.core.j2cs.ips81q();
		int i;
		for (i = 0; i < this.Count; i++) {
			copy.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
		}
		return new XMLNamespaceList(copy, this.readOnly);
	}

}
}
