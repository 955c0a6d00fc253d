using System;
using System.Collections;

namespace nsoftware.IPWorks {
/// <summary>
/// The form variables of WebForm and WebUpload (FormVars), absent from the shipped files and written from the components' calls in the
/// shape of the other item lists: a view over the engine's list, optionally read-only.
/// </summary>
public sealed class FormVarList: IList {
	IList m_List = null;
	bool readOnly = false;

	/// <summary>
	/// The inner list holds FormData objects and is kept as given, not copied. The read-only
	/// flag is fixed here and guards every member that changes the list; reads are always allowed.
	/// </summary>
	internal FormVarList(IList list, bool readOnly) {
		m_List = list;
		this.readOnly = readOnly;
	}

	public int Add(object value) {
		if (readOnly) {
			throw new NotSupportedException("Operation prohibited: list is read-only.");
		} else {
			return m_List.Add(UnwrapHelper(value));
		}
	}

	/// <summary>
	/// The argument is unwrapped first, so matching is done against the core objects that the inner
	/// list actually stores.
	/// </summary>
	public bool Contains(object value) {
		return m_List.Contains(UnwrapHelper(value));
	}

	public int IndexOf(object value) {
		return m_List.IndexOf(UnwrapHelper(value));
	}

	public void Insert(int index, object value) {
		if (readOnly) {
			throw new NotSupportedException("Operation prohibited: list is read-only.");
		} else {
			m_List.Insert(index, UnwrapHelper(value));
		}
	}

	object IList.this[int index] {
		get { return WrapHelper(m_List[index]); }
		set {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			} else {
				m_List[index] = UnwrapHelper(value);
			}
		}
	}

	public void Remove(object value) {
		if (readOnly) {
			throw new NotSupportedException("Operation prohibited: list is read-only.");
		} else {
			m_List.Remove(UnwrapHelper(value));
		}
	}

	/// <summary>
	/// Copying stops without an error once the target array is full, so a short array receives only
	/// the leading items.
	/// </summary>
	public void CopyTo(Array array, int index) {
		IEnumerator e = m_List.GetEnumerator();
		while (e.MoveNext() && index < array.Length) {
			array.SetValue(WrapHelper(e.Current), index++);
		}
	}

	/// <summary>
	/// Each read builds a new FormVar around the stored core object, so two reads of one index
	/// return different wrapper instances.
	/// </summary>
	static object Wrap(object o) {
		return o is FormVar ? o : new FormVar((CertificateTools.FormData)o);
	}

	/// <summary>
	/// A value that is neither a FormData nor a FormVar fails the cast here, so adding any
	/// other type throws instead of being stored.
	/// </summary>
	static object Unwrap(object o) {
		return o is CertificateTools.FormData ? o : ((FormVar)o).Unwrap();
	}

	object WrapHelper(object o) {
		return o == null ? null : Wrap(o);
	}

	object UnwrapHelper(object o) {
		return o == null ? null : Unwrap(o);
	}

	public int Count { get { return m_List.Count; } }
	public bool IsSynchronized { get { return m_List.IsSynchronized; } }
	public object SyncRoot { get { return m_List.SyncRoot; } }

    public void Clear() { 
		if (readOnly) {
			throw new NotSupportedException("Operation prohibited: list is read-only.");
		} else {
			m_List.Clear();
		}
	}
	public bool IsFixedSize { get { return m_List.IsFixedSize; } }
	public bool IsReadOnly  { get { return readOnly; } }

	public void RemoveAt(int index) { 
		if (readOnly) throw new NotSupportedException("Operation prohibited: list is read-only.");
		m_List.RemoveAt(index);
	}

	public FormVar this[int index] {
		get { return (FormVar)WrapHelper(m_List[index]); }
		set {
			if (readOnly) {
				throw new NotSupportedException("Operation prohibited: list is read-only.");
			} else {
				m_List[index] = UnwrapHelper(value);
			}
		}
	}

	IEnumerator IEnumerable.GetEnumerator() {
		foreach (object o in m_List) {
			yield return WrapHelper(o);
		}
	}
}
}
