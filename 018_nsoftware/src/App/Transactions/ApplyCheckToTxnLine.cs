/*
 * Holds a transaction ID and an amount as the two children of one composite field. It writes them
 * inside ApplyCheckToTxnAdd tags for add requests and ApplyCheckToTxnMod tags for modify requests,
 * and it is marked as needing version 7.0.
 */
namespace App.Transactions
{
  using App.Transactions;
  
  internal sealed class ApplyCheckToTxnLine : CompositeField
  {
    
    internal AmountField Amount;
    
    internal TextField TxnId;

    public ApplyCheckToTxnLine(object owner, string name, string xmlName, int addMode, int modMode, int queryMode) : 
        base(owner, name, xmlName, addMode, modMode, queryMode)
    {
      TxnId = new TextField(this, "", "TxnID", "TxnID", 0, 0, 2);
      Amount = new AmountField(this, "", "Amount", "Amount", 1, 1, 2);
      // The array has room for exactly the two children added below, so another child would need a
      // larger array.
      Children = new QbField[2];
      Children[ChildCount++] = TxnId;
      Children[ChildCount++] = Amount;
      SetRequiredVersion("7.0");
      Flag();
    }

    public override string OpenTag()
    {
      return "<ApplyCheckToTxnAdd>";
    }

    public override string CloseTag()
    {
      return "</ApplyCheckToTxnAdd>";
    }

    public override string OpenModTag()
    {
      return "<ApplyCheckToTxnMod>";
    }

    public override string CloseModTag()
    {
      return "</ApplyCheckToTxnMod>";
    }
  }
}
