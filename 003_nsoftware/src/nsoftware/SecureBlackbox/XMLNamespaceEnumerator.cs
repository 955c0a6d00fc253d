/*
 * Gives an untyped enumerator a typed XMLNamespace face: advancing and resetting go to the inner
 * enumerator, while Current converts the raw element through the wrap delegate passed in.
 */
namespace nsoftware.SecureBlackbox {
using System.Collections.Generic;


public class XMLNamespaceEnumerator : IEnumerator<XMLNamespace> {
    private System.Collections.IEnumerator m_Enumerator = null;

    private Internal.ObjectWrapper Wrap;

    internal XMLNamespaceEnumerator(System.Collections.IEnumerator enumerator, Internal.ObjectWrapper wrap) {
        this.m_Enumerator = enumerator;
        this.Wrap = wrap;
    }

    protected object WrapHelper(object o) {
        // A null element never reaches the delegate.
        return o == null ? null : Wrap(o);
    }

    public XMLNamespace Current { 
        // The cast throws if the delegate yields something other than an XMLNamespace.
        get { return (XMLNamespace) WrapHelper(m_Enumerator.Current); }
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
