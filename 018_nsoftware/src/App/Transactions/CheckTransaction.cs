/*
 * Describes a written check. Payee, bank account, address, print flag, tax settings and an
 * ApplyCheckToTxn composite are added to the shared item and expense fields in a 25-slot field
 * table. Slots 19 and 21 hold ExpenseLines and ItemLines, and GetParentIndex and GetLineIndex
 * return those numbers. GetOrSetField sends two ApplyCheckToTxn property names to that composite's
 * children and passes every other property to the base. Updates need QBXML 6.0 or higher.
 */
namespace App.Transactions
{
  using App.Transactions;
  
  internal sealed class CheckTransaction : ItemExpenseTransaction
  {
    
    internal ReferenceField PayeeEntity;
    
    internal ReferenceField Account;
    
    internal AddressBlock Address;
    
    internal BoolField2 IsToBePrinted;
    
    internal BoolField2 IsTaxIncluded2;
    
    internal ReferenceField SalesTaxCode;
    
    internal ApplyCheckToTxnLine ApplyCheckToTxn;

    internal override string ObjectName()
    {
      return "Check";
    }

    internal override int GetParentIndex()
    {
      return 19;
    }

    internal override int GetLineIndex()
    {
      return 21;
    }

    protected internal override void ResetState()
    {
      // The base reset runs first so that the inherited fields exist; Fields is then replaced with
      // a new 25-slot array.
      base.ResetState();
      Fields = new QbField[25];
      FieldCount = 25;
      PayeeEntity = new ReferenceField(this, "", "Payee", "PayeeEntityRef", 1, 1, 2);
      Account = new ReferenceField(this, "", "Account", "AccountRef", 0, 1, 2);
      // Amount and TxnDate are reassigned here, replacing the base versions; TxnDate gets the name
      // TransactionDate and add mode 0.
      Amount = new AmountField(this, "", "Amount", "Amount", 2, 2, 0);
      Address = new AddressBlock(this, "", "Address", "Address", 1, 1, 2);
      IsToBePrinted = new BoolField2(this, false, "IsToBePrinted", "IsToBePrinted", 1, 1, 2);
      TxnDate = new DateField(this, "", "TransactionDate", "TxnDate", 0, 1, 2);
      SalesTaxCode = new ReferenceField(this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
      IsTaxIncluded2 = new BoolField2(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
      ApplyCheckToTxn = new ApplyCheckToTxnLine(this, "ApplyCheckToTxn", "ApplyCheckToTxn", 1, 1, 2);
      // The tax code fields need version 6.0 and ApplyCheckToTxn needs 7.0, a requirement its own
      // constructor also sets.
      IsTaxIncluded2.SetRequiredVersion("6.0");
      SalesTaxCode.SetRequiredVersion("6.0");
      ApplyCheckToTxn.SetRequiredVersion("7.0");
      ((QbField)(Address)).Flag();
      SalesTaxCode.Flag();
      IsTaxIncluded2.Flag();
      ApplyCheckToTxn.Flag();
      // Each index from 0 to 24 is assigned exactly once, in no particular order, so changing an
      // index risks a null slot or an overwritten field.
      Fields[0] = TxnId;
      Fields[1] = TimeCreated;
      Fields[2] = TimeModified;
      Fields[3] = EditSequence;
      Fields[4] = TransactionNumber;
      Fields[6] = PayeeEntity;
      Fields[8] = TxnDate;
      Fields[5] = Account;
      Fields[9] = Amount;
      Fields[10] = CurrencyRef;
      Fields[18] = ClearExpenseLines;
      Fields[19] = ExpenseLines;
      Fields[20] = ClearItemLines;
      Fields[21] = ItemLines;
      Fields[12] = Address;
      Fields[11] = Memo;
      Fields[7] = RefNumber;
      Fields[14] = IsTaxIncluded2;
      Fields[15] = SalesTaxCode;
      Fields[13] = IsToBePrinted;
      Fields[22] = Total;
      Fields[23] = Balance;
      Fields[24] = ExchangeRateText;
      Fields[16] = ExchangeRate;
      Fields[17] = ApplyCheckToTxn;
    }

    protected internal override void ThrowUpdateUnsupported()
    {
      if ((IsVersionSupported("6.0") == false))
      {
        throw new QbStatus(752, "QBXMLVersion must be 6.0 or higher to modify Checks.");
      }
    }

    public CheckTransaction(object events, object owner) :
        base(owner)
    {
      if ((events is IDataReceiver))
      {
        Events = ((IDataReceiver)(events));
      }

      ResetState();
    }

    public string GetPayeeEntityFullName()
    {
      return PayeeEntity.GetFullName();
    }
    
    public string GetPayeeEntityListId()
    {
      return PayeeEntity.GetListId();
    }
    
    public string GetAccountFullName()
    {
      return Account.GetFullName();
    }
    
    public string GetAccountListId()
    {
      return Account.GetListId();
    }
    
    public string GetAddress()
    {
      return Address.GetAddressXml();
    }
    
    public bool GetIsToBePrinted()
    {
      return IsToBePrinted.GetFlag();
    }
    
    public void SetPayeeEntityFullName(string value)
    {
      PayeeEntity.SetFullName(value);
    }
    
    public void SetPayeeEntityListId(string value)
    {
      PayeeEntity.SetListId(value);
    }
    
    public void SetAccountFullName(string value)
    {
      Account.SetFullName(value);
    }
    
    public void SetAccountListId(string value)
    {
      Account.SetListId(value);
    }
    
    public void SetAddress(string value)
    {
      Address.SetAddress(value);
    }
    
    public void SetIsToBePrinted(bool value)
    {
      IsToBePrinted.SetFlag(value);
    }
    
    protected internal override string GetOrSetField(ConnectorSettings property)
    {
      // Both ApplyCheckToTxn properties follow the same pattern: Q() selects a read of a child
      // value, and otherwise the value from F() is written to the named child and an empty string
      // is returned.
      if (property.G("ApplyCheckToTxnId"))
      {
        if (property.Q())
        {
          return ApplyCheckToTxn.GetChildValue("");
        }
        else
        {
          ApplyCheckToTxn.SetChildValue("TxnID", property.F());
          return "";
        }
      }
      else
      {
        // Any name other than the two ApplyCheckToTxn properties goes to the base handler.
        if (property.G("ApplyCheckToTxnAmount"))
        {
          if (property.Q())
          {
            return ApplyCheckToTxn.GetChildValue("Amount");
          }
          else
          {
            ApplyCheckToTxn.SetChildValue("Amount", property.F());
            return "";
          }
        }
        else
        {
          return base.GetOrSetField(property);
        }
      }
    }
  }
}
