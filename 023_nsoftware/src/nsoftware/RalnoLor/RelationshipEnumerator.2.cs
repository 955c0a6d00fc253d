/*
 * Adapts an untyped enumerator into a typed sequence of Relationship, converting each raw element
 * through the supplied wrap delegate whenever Current is read; MoveNext and Reset pass straight
 * through.
 */
using System.Collections.Generic;
using Archiving;
namespace nsoftware.RalnoLor {
  public class RelationshipEnumerator : System.Collections.Generic.IEnumerator<Relationship>
  {
    private System.Collections.IEnumerator m_Enumerator = null;
    private WrapFunc Wrap;
    internal RelationshipEnumerator(System.Collections.IEnumerator enumerator, WrapFunc wrap)
    {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    /// <summary>
    /// Null elements stay null without calling Wrap.
    /// </summary>
    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }
    public nsoftware.RalnoLor.Relationship Current {
      // Wrapping runs on every read, not once per element.
      get { return (nsoftware.RalnoLor.Relationship) WrapHelper(m_Enumerator.Current); }
    }
    object System.Collections.IEnumerator.Current { 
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
    public void Dispose()
    {
      m_Enumerator = null;
    }
  }
}
