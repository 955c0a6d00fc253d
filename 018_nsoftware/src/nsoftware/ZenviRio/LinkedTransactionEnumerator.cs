/*
 * Presents a non-generic enumerator as a typed LinkedTransaction sequence, converting raw elements
 * lazily through the wrap delegate each time Current is read; movement and reset are forwarded
 * unchanged.
 */
using System;

namespace nsoftware.ZenviRio
{
  public class LinkedTransactionEnumerator: System.Collections.Generic.IEnumerator<LinkedTransaction>, System.IDisposable, System.Collections.IEnumerator
  {
    private App.Transactions.WrapDelegate Wrap;
    
    System.Collections.IEnumerator m_Enumerator = null;
		
    internal LinkedTransactionEnumerator(System.Collections.IEnumerator enumerator, App.Transactions.WrapDelegate wrap)
    {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }
		
    protected object WrapHelper(object o)
    {
      return (o==null) ? null : Wrap(o);
    }

    /// <summary>
    /// Wrap is invoked anew on every read, and its result must be a LinkedTransaction or the cast
    /// throws InvalidCastException.
    /// </summary>
    public LinkedTransaction Current
    {
      get
      {
        return (LinkedTransaction) WrapHelper(m_Enumerator.Current);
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

    public void Dispose()
    {
      m_Enumerator = null;
    }
  }
}
