/*
 * Shared base for credit card charges and credits. It builds a 22-slot field table from payee,
 * account, date and amount plus the inherited item and expense fields. Slots 16 and 18 hold
 * ExpenseLines and ItemLines, which match the parent and line indexes. Updates need QBXML 6.0 or
 * higher.
 */
namespace App.Transactions
{
  using App.Transactions;

  internal abstract class CreditCardTransaction : ItemExpenseTransaction
  {
    
    internal ReferenceField PayeeEntity;
    
    internal ReferenceField Account;

    internal override int GetParentIndex()
    {
      return 16;
    }

    internal override int GetLineIndex()
    {
      return 18;
    }

    protected internal override void ResetState()
    {
      // Here Fields is created before base.ResetState runs, whereas Bill and Check create it
      // afterwards. The slot assignments below come after the base call either way.
      Fields = new QbField[22];
      FieldCount = 22;
      base.ResetState();
      PayeeEntity = new ReferenceField(this, "", "Payee", "PayeeEntityRef", 1, 1, 2);
      Account = new ReferenceField(this, "", "Account", "AccountRef", 0, 1, 2);
      TxnDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
      Amount = new AmountField(this, "", "Amount", "Amount", 2, 2, 0);
      // Each index from 0 to 21 is assigned exactly once, in no particular order; a missed index
      // would leave a null slot.
      Fields[0] = TxnId;
      Fields[4] = TransactionNumber;
      Fields[6] = PayeeEntity;
      Fields[5] = Account;
      Fields[10] = RefNumber;
      Fields[7] = TxnDate;
      Fields[15] = ClearExpenseLines;
      Fields[16] = ExpenseLines;
      Fields[17] = ClearItemLines;
      Fields[18] = ItemLines;
      Fields[8] = Amount;
      Fields[9] = CurrencyRef;
      Fields[11] = Memo;
      Fields[12] = IsTaxIncluded;
      Fields[13] = SalesTaxCodeRef;
      Fields[1] = TimeCreated;
      Fields[2] = TimeModified;
      Fields[3] = EditSequence;
      Fields[19] = Total;
      Fields[20] = Balance;
      Fields[21] = ExchangeRateText;
      Fields[14] = ExchangeRate;
    }

    public CreditCardTransaction(object owner) :
        base(owner)
    {
      // Derived constructors do not call ResetState themselves and depend on this call; they set
      // Events only after it has run.
      ResetState();
    }

    protected internal override void ThrowUpdateUnsupported()
    {
      if ((IsVersionSupported("6.0") == false))
      {
        throw new QbStatus(752, "QBXMLVersion must be 6.0 or higher to modify Credit Card transactions.");
      }
    }
    
    public string GetPayeeName()
    {
      return PayeeEntity.GetFullName();
    }
    
    public string GetPayeeId()
    {
      return PayeeEntity.GetListId();
    }
    
    public string GetAccountName()
    {
      return Account.GetFullName();
    }
    
    public string GetAccountId()
    {
      return Account.GetListId();
    }
    
    public void SetPayeeName(string value)
    {
      PayeeEntity.SetFullName(value);
    }
    
    public void SetPayeeId(string value)
    {
      PayeeEntity.SetListId(value);
    }
    
    public void SetAccountName(string value)
    {
      Account.SetFullName(value);
    }
    
    public void SetAccountId(string value)
    {
      Account.SetListId(value);
    }
  }
}
