/*
 * A credit card charge that only supplies the object name "CreditCardCharge" and an optional event
 * receiver; all of its fields come from CreditCardTransaction.
 */
namespace App.Transactions
{
  using App.Transactions;
  
  internal sealed class CreditCardChargeTransaction : CreditCardTransaction
  {
    
    internal override string ObjectName()
    {
      return "CreditCardCharge";
    }
    
    public CreditCardChargeTransaction(object events, object owner) : 
        base(owner)
    {
      if ((events is IDataReceiver))
      {
        Events = ((IDataReceiver)(events));
      }
    }
  }
}
