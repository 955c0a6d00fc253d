/*
 * Turns an untyped enumerator into a typed XMLElement enumerator by running each current item
 * through the wrap delegate given at construction. Null items bypass the delegate and stay null.
 * MoveNext, Reset and Dispose act directly on the single inner enumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TlsHandshake;

namespace nsoftware.async.IPWorks{

  public class XMLElementEnumerator : System.Collections.Generic.IEnumerator<XMLElement>, IEnumerator {
    private IEnumerator m_Enumerator;
    private WrapDelegate Wrap;

    internal XMLElementEnumerator(IEnumerator enumerator, WrapDelegate wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    protected object WrapHelper(object o) {
      if(o != null)
        return Wrap(o);

      return null;
    }

    #region IEnumerator<XMLElement> Members
    public XMLElement Current {
      get { return (XMLElement)WrapHelper(m_Enumerator.Current); }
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
    /// Only clears the inner reference. Further MoveNext, Reset or Current calls then throw
    /// NullReferenceException.
    /// </summary>
    public void Dispose() {
      m_Enumerator = null;
    }
    #endregion
  }

}
