/*
 * Presents an untyped IEnumerator as a typed PurchaseOrderItem sequence: MoveNext and Reset pass
 * straight through, while Current runs each non-null element through the wrap delegate given at
 * construction.
 */
using System.Collections;
namespace nsoftware.ZenviRio {
/// <summary>
/// PurchaseOrderItemEnumerator has the capability to enumerate items of type PurchaseOrderItem.
/// </summary>
public class PurchaseOrderItemEnumerator : System.Collections.Generic.IEnumerator<PurchaseOrderItem> {
  private App.Transactions.WrapDelegate Wrap;
  private System.Collections.IEnumerator m_Enumerator = null;
  internal PurchaseOrderItemEnumerator(System.Collections.IEnumerator enumerator, App.Transactions.WrapDelegate wrap) {
    m_Enumerator = enumerator;
    Wrap = wrap;
  }
  protected object WrapHelper(object o) {
    return o == null ? null : Wrap.Invoke(o);
  }
  public PurchaseOrderItem Current {
    get {
      // The cast needs the delegate to return a PurchaseOrderItem, or this getter throws
      // InvalidCastException; a null element stays null.
      return (PurchaseOrderItem)WrapHelper(m_Enumerator.Current);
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
