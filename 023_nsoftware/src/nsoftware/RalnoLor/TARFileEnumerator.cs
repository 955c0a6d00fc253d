/*
 * Adapts a non-generic enumerator to a typed TARFile enumerator: movement and reset pass to the
 * inner enumerator, and each current item is converted by a wrap delegate.
 */
using System.Collections.Generic;
using System.Collections;

namespace nsoftware.RalnoLor {
  public class TARFileEnumerator: IEnumerator<TARFile>
  {
    private System.Collections.IEnumerator m_Enumerator = null;
    Archiving.WrapFunc Wrap; 
    internal TARFileEnumerator(System.Collections.IEnumerator enumerator, Archiving.WrapFunc wrap)
    {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    /// <summary>
    /// Null items are returned as null without calling Wrap.
    /// </summary>
    protected object WrapHelper(object o) { return o == null ? null : Wrap.Invoke(o); }

    public TARFile Current
    {
      // The cast throws if Wrap returns anything other than a TARFile.
      get { return (TARFile)WrapHelper(m_Enumerator.Current); }
    }
    object System.Collections.IEnumerator.Current
    {
      get { return WrapHelper(m_Enumerator.Current); }
    }

    public bool MoveNext()
    {
      return m_Enumerator.MoveNext();
    }

    public void Reset()
    {
      m_Enumerator.Reset();
    }


    /// <summary>
    /// Only drops the inner reference; it does not dispose the inner enumerator.
    /// </summary>
    public void Dispose()
    {
      m_Enumerator = null;
    }

  }
}
