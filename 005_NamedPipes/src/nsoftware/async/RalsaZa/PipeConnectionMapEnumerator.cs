/*
 * Adapts a dictionary enumerator, whose Current is a DictionaryEntry, to KeyValuePair<object,
 * PipeConnection>. Each value is wrapped with the supplied transform and keys are left unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.@async.RalsaZa {
  public class PipeConnectionMapEnumerator: IEnumerator<KeyValuePair<object, PipeConnection>> {
    private IEnumerator m_Enumerator;
    private NamedPipes.ObjectTransform Wrap;
    internal PipeConnectionMapEnumerator(IEnumerator enumerator, NamedPipes.ObjectTransform wrap){
      m_Enumerator = enumerator;
      Wrap = wrap;
    }    
    protected Object WrapHelper(Object o) {
      if (o!=null) return Wrap(o);
      else return null;
    }    
    public KeyValuePair<object, PipeConnection> Current { 
      get { 
        // The cast requires the inner enumerator to yield DictionaryEntry items, as IDictionary
        // enumerators do; anything else throws InvalidCastException.
        DictionaryEntry e = (DictionaryEntry)m_Enumerator.Current; 
        return new KeyValuePair<object, PipeConnection>(e.Key, (PipeConnection)WrapHelper(e.Value));
      } 
    }
    Object IEnumerator.Current { 
      get { 
        DictionaryEntry e = (DictionaryEntry)m_Enumerator.Current; 
        // The non-generic Current gives only the wrapped value, not the key and value pair.
        return WrapHelper(e.Value);
      } 
    }
    public bool MoveNext() { return m_Enumerator.MoveNext(); }
    public void Reset() { m_Enumerator.Reset(); }
    /// <summary>
    /// Drops the inner enumerator without disposing it; later calls throw NullReferenceException.
    /// </summary>
    public void Dispose() { m_Enumerator = null; }
  }
}
