/*
 * Adapts a non-generic enumerator to IEnumerator<PipeConnection> by applying the supplied
 * transform to each element as it is read. Null elements skip the transform and come back as null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.@async.RalsaZa {
  public class PipeConnectionEnumerator: IEnumerator<PipeConnection> {
    private IEnumerator m_Enumerator;
    private NamedPipes.ObjectTransform Wrap;
    internal PipeConnectionEnumerator(IEnumerator enumerator, NamedPipes.ObjectTransform wrap){
      m_Enumerator = enumerator;
      Wrap = wrap;
    }    
    protected Object WrapHelper(Object o) {
      if (o!=null) return Wrap(o);
      else return null;
    }
    public PipeConnection Current { get { return (PipeConnection)WrapHelper(m_Enumerator.Current); } }
    Object IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current); } }
    public bool MoveNext() { return m_Enumerator.MoveNext(); }
    public void Reset() { m_Enumerator.Reset(); }
    /// <summary>
    /// Drops the inner enumerator without disposing it, so MoveNext, Reset or Current after this
    /// throw NullReferenceException.
    /// </summary>
    public void Dispose() { m_Enumerator = null; }
  }
}
