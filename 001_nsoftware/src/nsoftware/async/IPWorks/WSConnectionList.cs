/*
 * Presents a snapshot of engine connection objects as a collection of WSConnection wrappers. The
 * constructor copies the given collection into its own ArrayList, so later changes on either side
 * do not reach the other. Items are stored unwrapped: Add, Contains and Remove turn wrappers back
 * into engine objects, while enumeration and CopyTo wrap each engine object on the way out.
 * Mutators throw NotSupportedException when the read-only flag is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Generic;
using TlsHandshake;
namespace nsoftware.@async.IPWorks {
#pragma warning disable 1591

public sealed class WSConnectionList: ICollection<WSConnection> {
    #region Interal Members
    private IList m_List;
    private bool readOnly;
    #endregion

	//for interal use only
	internal WSConnectionList(ICollection list, bool readOnly) {
	m_List = new ArrayList(list);
	this.readOnly = readOnly;
	}

	#region ICollection<WSConnection> Implementation
	/// <inheritdoc/>
	public void Add(WSConnection value) {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	m_List.Add(UnwrapHelper(value));
	}

	/// <inheritdoc/>
	public bool Contains(WSConnection value) {
	return m_List.Contains(UnwrapHelper(value));
	}

	/// <inheritdoc/>
	public bool Remove(WSConnection value) {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	// Presence is checked first because IList.Remove returns nothing. The result is true only if a
	// matching engine object was there.
	bool retVal = m_List.Contains(UnwrapHelper(value));
	m_List.Remove(UnwrapHelper(value));
	return retVal;
	}

	/// <inheritdoc/>
	public void CopyTo(WSConnection[] array, int index) {
	IEnumerator e = GetEnumerator();
	// Stops silently once the array is full, so items past array.Length - index are not copied.
	// The enumerator already yields wrappers, and WrapHelper passes them through unchanged.
	while(e.MoveNext() && index<array.Length)
		array.SetValue(WrapHelper(e.Current), index++);
	}
	#endregion

	#region Enumeration
	/// <inheritdoc/>
	public IEnumerator<WSConnection> GetEnumerator() {
	return new WSConnectionEnumerator(((IEnumerable)m_List).GetEnumerator(), new WrapDelegate(Wrap));
	}
	#endregion

    private static object Wrap(object o) {
	if (o is WSConnection) return o;
	// Each read builds a new wrapper, so two reads of one item give different instances.
	return new WSConnection((TlsHandshake.NativeConnection)o);
    }

    private static object Unwrap(object o) {
	if (o is TlsHandshake.NativeConnection) return o;
	return ((WSConnection)o).Unwrap();
    }

    private object WrapHelper(object o) {
	if (o == null) return null;
	return Wrap(o);
	}

    private object UnwrapHelper(object o) {
	if (o == null) return null;
	return Unwrap(o);
	}

	#region ICollection Implementation
	/// <inheritdoc/>
	public int Count { get {
	return ((ICollection)m_List).Count; } }

	/// <inheritdoc/>
	public void Clear() {
	if (readOnly) {
		throw new NotSupportedException("Operation prohibited: list is read-only.");
	}
	m_List.Clear();

	}
	/// <inheritdoc/>
	public bool IsReadOnly { get {
	return readOnly; } }
	#endregion

	#region IEnumerable Implementation
    IEnumerator IEnumerable.GetEnumerator() {
	return new WrappingEnumerator(((IEnumerable)m_List).GetEnumerator(), new WrapDelegate(Wrap));
	}
	#endregion
}


}
