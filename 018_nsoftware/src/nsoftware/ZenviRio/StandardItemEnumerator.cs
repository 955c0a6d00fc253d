/*
 * Yields StandardItem objects from an untyped inner enumerator by passing each current element
 * through the wrap delegate; the position is kept entirely by the inner enumerator, which MoveNext
 * and Reset drive.
 */
using System;

namespace nsoftware.ZenviRio
{
  public class StandardItemEnumerator: System.Collections.Generic.IEnumerator<StandardItem>, System.IDisposable, System.Collections.IEnumerator
  {
    private App.Transactions.WrapDelegate Wrap;
    
    System.Collections.IEnumerator m_Enumerator = null;
		
    internal StandardItemEnumerator(System.Collections.IEnumerator enumerator, App.Transactions.WrapDelegate wrap)
    {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }
		
    protected object WrapHelper(object o)
    {
      return (o==null) ? null : Wrap(o);
    }

    public StandardItem Current
    {
      get
      {
        return (StandardItem) WrapHelper(m_Enumerator.Current);
      }
    }

    /// <summary>
    /// The non-generic path returns the wrapped value without the StandardItem cast.
    /// </summary>
    object System.Collections.IEnumerator.Current
    {
      get
      {
        return WrapHelper(m_Enumerator.Current);
      }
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
    /// The inner enumerator itself is not disposed.
    /// </summary>
    public void Dispose()
    {
      m_Enumerator = null;
    }
  }
}
