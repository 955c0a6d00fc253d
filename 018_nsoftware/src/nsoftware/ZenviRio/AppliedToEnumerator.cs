/*
 * Adapts a non-generic enumerator into a typed sequence of AppliedTo: MoveNext and Reset pass
 * straight to the inner enumerator, while each read of Current runs the raw element through the
 * wrap delegate.
 */
using System;

namespace nsoftware.ZenviRio
{
  public class AppliedToEnumerator: System.Collections.Generic.IEnumerator<AppliedTo>, System.IDisposable, System.Collections.IEnumerator
  {
    private App.Transactions.WrapDelegate Wrap;
    
    System.Collections.IEnumerator m_Enumerator = null;
		
    internal AppliedToEnumerator(System.Collections.IEnumerator enumerator, App.Transactions.WrapDelegate wrap)
    {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }
		
    /// <summary>
    /// Null elements come back as null without calling Wrap.
    /// </summary>
    protected object WrapHelper(object o)
    {
      return (o==null) ? null : Wrap(o);
    }

    public AppliedTo Current
    {
      get
      {
        return (AppliedTo) WrapHelper(m_Enumerator.Current);
      }
    }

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
    /// Drops the inner reference only; any later call would dereference a null field.
    /// </summary>
    public void Dispose()
    {
      m_Enumerator = null;
    }
  }
}
