/*
 * Turns an untyped enumerator into a typed XMLDeclaration enumerator by passing each current item
 * through a wrap delegate supplied by the caller. Null items skip the delegate and come back as
 * null. Moving, resetting and disposal all act on the one stored inner enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TlsHandshake;

namespace nsoftware.async.IPWorks{

  public class XMLDeclarationEnumerator : System.Collections.Generic.IEnumerator<XMLDeclaration>, IEnumerator{
    private IEnumerator m_Enumerator;
    private WrapDelegate Wrap;

    internal XMLDeclarationEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      if(o != null)
        return Wrap(o);

      return null;
    }

    #region IEnumerator<XMLDeclaration> Members
    public XMLDeclaration Current {
      get { return (XMLDeclaration)WrapHelper(m_Enumerator.Current); }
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
    /// Only drops the inner reference. Any later MoveNext, Reset or Current then dereferences null
    /// and throws NullReferenceException.
    /// </summary>
    public void Dispose() {
      m_Enumerator = null;
    }
    #endregion
  }

}
