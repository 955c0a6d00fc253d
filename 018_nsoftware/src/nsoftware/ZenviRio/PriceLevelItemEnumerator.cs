/*
 * Presents an untyped IEnumerator as a typed PriceLevelItem sequence: MoveNext and Reset pass
 * straight through, while Current runs each non-null element through the wrap delegate given at
 * construction.
 */
using System.Collections;
namespace nsoftware.ZenviRio {
/// <summary>
/// PriceLevelItemEnumerator has the capability to enumerate items of type PriceLevelItem.
/// </summary>
public class PriceLevelItemEnumerator : System.Collections.Generic.IEnumerator<PriceLevelItem> {
  private App.Transactions.WrapDelegate Wrap;
  private System.Collections.IEnumerator m_Enumerator = null;
  internal PriceLevelItemEnumerator(System.Collections.IEnumerator enumerator, App.Transactions.WrapDelegate wrap) {
    m_Enumerator = enumerator;
    Wrap = wrap;
  }
  protected object WrapHelper(object o) {
    // Null elements bypass the delegate and come back as null, so the delegate only ever sees
    // non-null objects.
    return o == null ? null : Wrap.Invoke(o);
  }
  public PriceLevelItem Current {
    get {
      return (PriceLevelItem)WrapHelper(m_Enumerator.Current);
    }
  }
  object IEnumerator.Current {
    get {
      return WrapHelper(m_Enumerator.Current);
    }
  }
  public bool MoveNext() {
    return m_Enumerator.MoveNext();
  }
  public void Reset() {
    m_Enumerator.Reset();
  }
  public void Dispose() {
    m_Enumerator = null;
  }
}

}
