/*
 * A credit card credit that only supplies the object name "CreditCardCredit" and an optional event
 * receiver; all of its fields come from CreditCardTransaction.
 */
namespace App.Transactions
{
  using App.Transactions;
  
  internal sealed class CreditCardCreditTransaction : CreditCardTransaction
  {
    
    internal override string ObjectName()
    {
      return "CreditCardCredit";
    }
    
    public CreditCardCreditTransaction(object events, object owner) : 
        base(owner)
    {
      if ((events is IDataReceiver))
      {
        Events = ((IDataReceiver)(events));
      }
    }
  }
}
