/*
 * Turns an untyped enumerator into a typed XMLNamespace enumerator by passing each current item
 * through the wrap delegate supplied at construction. Null items come back as null without
 * reaching the delegate. MoveNext, Reset and disposal act on the single inner enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TlsHandshake;

namespace nsoftware.async.IPWorks{

  public class XMLNamespaceEnumerator : System.Collections.Generic.IEnumerator<XMLNamespace>, IEnumerator {
    private IEnumerator m_Enumerator;
    private WrapDelegate Wrap;

    internal XMLNamespaceEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      if(o != null)
        return Wrap(o);

      return null;
    }

    #region IEnumerator<XMLNamespace> Members
    public XMLNamespace Current {
      get { return (XMLNamespace)WrapHelper(m_Enumerator.Current); }
    }
    #endregion

    #region IEnumerator Members
    object IEnumerator.Current {
      get { return WrapHelper(m_Enumerator.Current); }
    }

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }
    #endregion

    #region IDisposable Members
    /// <summary>
    /// Only drops the inner reference. Any later MoveNext, Reset or Current dereferences null and
    /// throws NullReferenceException.
    /// </summary>
    public void Dispose() {
      m_Enumerator = null;
    }
    #endregion
  }

}
