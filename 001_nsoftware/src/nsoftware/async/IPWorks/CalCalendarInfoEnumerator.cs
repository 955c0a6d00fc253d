/*
 * Turns a raw enumerator into a typed sequence of CalCalendarInfo. The list supplies both the
 * inner enumerator and the delegate that builds a wrapper for each item.
 */
namespace nsoftware.@async.IPWorks {
  using System;
  using System.Collections.Generic;

  public class CalCalendarInfoEnumerator : System.Collections.Generic.IEnumerator<CalCalendarInfo>, System.Collections.IEnumerator, System.IDisposable {
    private System.Collections.IEnumerator m_Enumerator;
    private TlsHandshake.WrapDelegate Wrap;

    internal CalCalendarInfoEnumerator(System.Collections.IEnumerator enumerator, TlsHandshake.WrapDelegate wrap) {
      m_Enumerator = enumerator; Wrap = wrap;
    }

    protected object WrapHelper(object o) { if (o!=null) return Wrap.Invoke(o); return null; }

    /// <summary>
    /// Current calls the delegate again on every read. With the list's Wrap, two reads at one
    /// position give two separate wrappers over the same inner object.
    /// </summary>
    public CalCalendarInfo Current { get { return (CalCalendarInfo)WrapHelper(m_Enumerator.Current); } }
    object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
    public bool MoveNext() { return m_Enumerator.MoveNext(); }
    public void Reset() { m_Enumerator.Reset(); }
    /// <summary>
    /// After this the enumerator cannot be used, because the inner one is gone.
    /// </summary>
    public void Dispose() { m_Enumerator = null; }
  }
}
