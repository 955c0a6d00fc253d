/*
 * Walks a dictionary enumerator and turns each DictionaryEntry into a key plus a wrapped
 * WSConnection value. The wrapping uses the delegate given at construction. MoveNext and Reset
 * forward to the inner enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Generic;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
#pragma warning disable 1591

/// <summary>Enumerator implementation for IPWorks collection types.</summary>
public class WSConnectionMapEnumerator: IEnumerator<KeyValuePair<object, WSConnection>> {
    private IEnumerator m_Enumerator;
    private WrapDelegate Wrap;

    /// <inheritdoc/>
    internal WSConnectionMapEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
	m_Enumerator = enumerator;
	this.Wrap = wrap;
	}

    /// <inheritdoc/>
    protected Object WrapHelper(object o) {
	if (o == null) return null;
	return Wrap(o);
	}

	///<inheritdoc/>
	public new KeyValuePair<object, WSConnection> Current { get {
	// The inner Current must be a DictionaryEntry, or the unboxing cast throws
	// InvalidCastException.
	DictionaryEntry e = (DictionaryEntry)m_Enumerator.Current;
	return new KeyValuePair<object,WSConnection>(e.Key, (WSConnection)WrapHelper(e.Value)); } }

	object IEnumerator.Current { get {
	DictionaryEntry e = (DictionaryEntry)m_Enumerator.Current;
	// The untyped view yields only the wrapped value, without its key.
	return WrapHelper(e.Value); } }

	/// <inheritdoc/>
	public bool MoveNext() { return m_Enumerator.MoveNext(); }
	/// <inheritdoc/>
	public void Reset() { m_Enumerator.Reset(); }
	/// <inheritdoc/>
	public void Dispose() { m_Enumerator = null; }
}

}
