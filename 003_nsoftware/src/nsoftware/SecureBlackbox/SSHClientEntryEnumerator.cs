/*
 * Turns an untyped enumerator into a typed SSHClientEntry sequence: MoveNext and Reset pass
 * straight through, and each read of Current runs the raw element through the wrap delegate.
 */
namespace nsoftware.SecureBlackbox {
using System.Collections.Generic;


public class SSHClientEntryEnumerator : IEnumerator<SSHClientEntry> {
    private System.Collections.IEnumerator m_Enumerator = null;

    private Internal.ObjectWrapper Wrap;

    internal SSHClientEntryEnumerator(System.Collections.IEnumerator enumerator, Internal.ObjectWrapper wrap) {
        this.m_Enumerator = enumerator;
        this.Wrap = wrap;
    }

    protected object WrapHelper(object o) {
        // Null elements bypass the delegate and stay null.
        return o == null ? null : Wrap(o);
    }

    public SSHClientEntry Current { 
        // Calls the delegate again on every read, not once per element.
        get { return (SSHClientEntry) WrapHelper(m_Enumerator.Current); }
    }

    object System.Collections.IEnumerator.Current { 
        get { return WrapHelper(m_Enumerator.Current); }
    }

    public bool MoveNext() {
        return m_Enumerator.MoveNext();
    }

    public void Reset() {
        m_Enumerator.Reset();
    }

    public void Dispose() { m_Enumerator = null; }

}

}
