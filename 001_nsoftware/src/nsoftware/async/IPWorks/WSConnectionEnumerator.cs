/*
 * Adapts a non-generic enumerator into a typed WSConnection enumerator. MoveNext and Reset go
 * straight to the inner enumerator. Each read of Current runs the inner item through the supplied
 * wrap delegate, and null passes through as null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Generic;
using TlsHandshake;

namespace nsoftware.@async.IPWorks {
#pragma warning disable 1591

/// <summary>Enumerator implementation for IPWorks collection types.</summary>
public class WSConnectionEnumerator: IEnumerator<WSConnection> {
    private IEnumerator m_Enumerator;
    private WrapDelegate Wrap;

    /// <inheritdoc/>
    internal WSConnectionEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
	m_Enumerator = enumerator;
	this.Wrap = wrap;
	}

    /// <inheritdoc/>
    protected Object WrapHelper(object o) {
	if (o == null) return null;
	return Wrap(o);
	}

	/// <inheritdoc/>
	public new WSConnection Current { get { return (WSConnection)WrapHelper(m_Enumerator.Current); } }

	/// <summary>
	/// The untyped view wraps the same way as the typed Current.
	/// </summary>
	object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }

	/// <inheritdoc/>
	public bool MoveNext() { return m_Enumerator.MoveNext(); }
	/// <inheritdoc/>
	public void Reset() { m_Enumerator.Reset(); }
	/// <inheritdoc/>
	public void Dispose() { m_Enumerator = null; }
}

}
