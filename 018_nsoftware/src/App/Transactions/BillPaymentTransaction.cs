/*
 * Models a bill payment made either by check (method 0) or by credit card (method 1). ResetState
 * builds a fixed table of nineteen fields and then switches to check mode. The payment method
 * decides which account, reference-number and print-flag fields are returned, and it picks the
 * object name used in requests. The add and update paths check the method and the QBXML version
 * before handing over to the base operation. Parsed responses fill the applied-to transaction
 * lines, which GetOrSetField then exposes by index.
 */
namespace App.Transactions
{
  using System;
  using App.Transactions;

  internal sealed class BillPaymentTransaction : TransactionOperation
  {
    
    private TextField txnId;
    
    private TextField timeCreated;
    
    private TextField timeModified;
    
    private TextField editSequence;
    
    private IntField txnNumber;
    
    private ReferenceField payeeEntity;
    
    private ReferenceField apAccount;
    
    private DateField txnDate;
    
    private ReferenceField bankAccount;
    
    private ReferenceField creditCardAccount;
    
    private AmountField amount;
    
    private ReferenceField currency;
    
    private BoolField2 isToBePrinted;
    
    private TextField refNumber;
    
    private TextField memo;
    
    private DateValueList appliedToTxns;
    
    private AddressBlock address;
    
    private AddressBlock addressBlock;
    
    private int paymentMethod;
    
    /// <summary>
    /// Stays -1 until ResetState records the slot of isToBePrinted; ThrowSpecialUsageError compares
    /// field indices against this value.
    /// </summary>
    private int printFieldIndex = -1;

    public BillPaymentTransaction(object events, object owner) :
        base(owner)
    {
      // Events is attached only when the argument implements IDataReceiver; any other object is
      // ignored without error.
      if ((events is IDataReceiver))
      {
        Events = ((IDataReceiver)(events));
      }

      // Builds the field table; until this runs every field reference is null.
      ResetState();
    }

    internal override string ObjectName()
    {
      // Method 0 gives "BillPaymentCheck" and any other stored method gives
      // "BillPaymentCreditCard". SetPaymentMethod only lets 0 or 1 be stored.
      return (("BillPayment" + (GetPaymentMethod() == 0 ? "Check" : "CreditCard")));
    }

    internal override int GetParentIndex()
    {
      // Returns -1, where Bill and Check return slot numbers in their field tables.
      return -1;
    }

    internal override int GetLineIndex()
    {
      return -1;
    }

    protected internal override void ResetState()
    {
      // FieldCount is set to 19 here, then reset to 0 before the appends below, which bring it
      // back to 19.
      Fields = new QbField[19];
      FieldCount = 19;
      txnId = new TextField(this, "", "Id", "TxnID", 2, 0, 0);
      timeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
      timeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
      editSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 0);
      txnNumber = new IntField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
      payeeEntity = new ReferenceField(this, "", "PayeeEntity", "PayeeEntityRef", 0, 2, 2);
      apAccount = new ReferenceField(this, "", "APAccount", "APAccountRef", 1, 2, 2);
      txnDate = new DateField(this, "", "TxnDate", "TxnDate", 1, 1, 2);
      bankAccount = new ReferenceField(this, "", "BankAccount", "BankAccountRef", 0, 1, 0);
      creditCardAccount = new ReferenceField(this, "", "CreditCardAccount", "CreditCardAccountRef", 0, 2, 2);
      amount = new AmountField(this, "", "Amount", "Amount", 2, 1, 2);
      currency = new ReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
      ExchangeRate = new RateField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
      isToBePrinted = new BoolField2(this, false, "IsToBePrinted", "IsToBePrinted", 1, 3, 2);
      refNumber = new TextField(this, "", "RefNumber", "RefNumber", 1, 1, 2);
      memo = new TextField(this, "", "Memo", "Memo", 1, 1, 2);
      address = new AddressBlock(this, "", "Address", "Address", 2, 2, 0);
      addressBlock = new AddressBlock(this, "", "AddressBlock", "AddressBlock", 2, 2, 0);
      appliedToTxns = new DateValueList(this, "AppliedToTxn", "", "AppliedToTxnRet", "", 0, 1, 2);
      // Only addressBlock uses the legacy format; address keeps the default one.
      addressBlock.SetLegacyFormat(true);
      // Currency and ExchangeRate both need version 8.0.
      ExchangeRate.SetRequiredVersion("8.0");
      currency.SetRequiredVersion("8.0");
      currency.Flag();
      FieldCount = 0;
      Fields[FieldCount++] = txnId;
      Fields[FieldCount++] = timeCreated;
      Fields[FieldCount++] = timeModified;
      Fields[FieldCount++] = editSequence;
      Fields[FieldCount++] = txnNumber;
      Fields[FieldCount++] = payeeEntity;
      Fields[FieldCount++] = apAccount;
      Fields[FieldCount++] = txnDate;
      Fields[FieldCount++] = bankAccount;
      Fields[FieldCount++] = creditCardAccount;
      Fields[FieldCount++] = amount;
      Fields[FieldCount++] = currency;
      Fields[FieldCount++] = ExchangeRate;
      Fields[FieldCount++] = isToBePrinted;
      // After isToBePrinted is appended FieldCount is 14, so printFieldIndex becomes 13. Adding a
      // field earlier in the list moves this value along with it.
      printFieldIndex = (FieldCount - 1);
      Fields[FieldCount++] = refNumber;
      Fields[FieldCount++] = memo;
      Fields[FieldCount++] = appliedToTxns;
      Fields[FieldCount++] = address;
      Fields[FieldCount++] = addressBlock;
      // Starts in check mode, which also sets the return mode of the four method-dependent fields.
      SetPaymentMethod(0);
    }

    protected internal override void ThrowUpdateUnsupported()
    {
      // The version is tested first, so a credit card payment under a version below 6.0 gets
      // status 752 rather than 421.
      System.Boolean allowed = IsVersionSupported("6.0");
      if ((allowed == false))
      {
        throw new QbStatus(752, "QBXMLVersion must be 6.0 or higher to modify BillPayments.");
      }
      allowed = (GetPaymentMethod() == 0);
      if ((allowed == false))
      {
        throw new QbStatus(421, "Updates are only allowed for the \'Check\' PaymentMethod.");
      }
    }

    public override void SetQbxmlVersion(string version)
    {
      if ((AccountingConnection.IsVersionAtLeast(version, "2.0") == false))
      {
        throw new QbStatus(752, "The BillPayment component requires that QBXMLVersion be 2.0 or higher.");
      }
      base.SetQbxmlVersion(version);
    }
    
    public override void SendAdd()
    {
      // Only check payments go through the extra test; credit card payments go straight to the
      // base add.
      System.Boolean isCheck = (GetPaymentMethod() == 0);
      if (isCheck)
      {
        System.Boolean hasValue = (isToBePrinted.IsEmpty() || refNumber.IsEmpty());
        if ((hasValue == false))
        {
          throw new QbStatus(201, "You must set IsToBePrinted or RefNumber when adding Bill Payment Check transactions.");
        }
      }
      base.SendAdd();
    }
    
    protected internal override int ThrowSpecialUsageError(int fieldIndex, int usage)
    {
      // Only the print-flag slot gets special handling; every other index uses the base rule.
      System.Boolean isPrintField = (fieldIndex == printFieldIndex);
      if ((isPrintField == false))
      {
        return base.ThrowSpecialUsageError(fieldIndex, usage);
      }
      else
      {
        // For usage 1 with an empty RefNumber the print flag yields 2. With RefNumber set, or for
        // any other usage, it yields 1.
        if (((usage == 1) 
              && refNumber.IsEmpty()))
        {
          return 2;
        }
        else
        {
          return 1;
        }
      }
    }
    
    public int GetPaymentMethod()
    {
      return paymentMethod;
    }
    
    public string GetTxnId()
    {
      return txnId.GetText();
    }
    
    public string GetAPAccountListId()
    {
      return apAccount.GetListId();
    }
    
    public string GetAPAccountFullName()
    {
      return apAccount.GetFullName();
    }
    
    public string GetBankAccountListId()
    {
      return bankAccount.GetListId();
    }
    
    public string GetBankAccountFullName()
    {
      return bankAccount.GetFullName();
    }
    
    public string GetCreditCardAccountListId()
    {
      return creditCardAccount.GetListId();
    }
    
    public string GetCreditCardAccountFullName()
    {
      return creditCardAccount.GetFullName();
    }
    
    public bool GetIsToBePrinted()
    {
      return isToBePrinted.GetFlag();
    }
    
    public string GetMemo()
    {
      return memo.GetText();
    }
    
    public string GetPayeeEntityListId()
    {
      return payeeEntity.GetListId();
    }
    
    public string GetPayeeEntityFullName()
    {
      return payeeEntity.GetFullName();
    }
    
    public string GetRefNumber()
    {
      return refNumber.GetText();
    }
    
    public string GetTxnDate()
    {
      return txnDate.GetText();
    }
    
    public string GetAmount()
    {
      return amount.GetText();
    }
    
    public string AddressText()
    {
      return address.GetAddressXml();
    }
    
    public void SetAPAccountListId(string value)
    {
      apAccount.SetListId(value);
    }
    
    public void SetAPAccountFullName(string value)
    {
      apAccount.SetFullName(value);
    }
    
    public void SetBankAccountListId(string value)
    {
      bankAccount.SetListId(value);
    }
    
    public void SetBankAccountFullName(string value)
    {
      bankAccount.SetFullName(value);
    }
    
    public void SetCreditCardAccountListId(string value)
    {
      creditCardAccount.SetListId(value);
    }
    
    public void SetCreditCardAccountFullName(string value)
    {
      creditCardAccount.SetFullName(value);
    }
    
    public void SetIsToBePrinted(bool value)
    {
      isToBePrinted.SetFlag(value);
      // In check mode, setting the print flag puts RefNumber back to its default text.
      // SetRefNumber does the reverse by clearing the flag's changed mark, so the two settings do
      // not both remain.
      if ((paymentMethod == 0))
      {
        refNumber.SetValue(refNumber.GetDefaultText());
      }
    }
    
    public void SetMemo(string value)
    {
      memo.AssignValue(value);
    }
    
    public void SetPayeeEntityListId(string value)
    {
      payeeEntity.SetListId(value);
    }
    
    public void SetPayeeEntityFullName(string value)
    {
      payeeEntity.SetFullName(value);
    }
    
    public void SetRefNumber(string value)
    {
      refNumber.AssignValue(value);
      if ((paymentMethod == 0))
      {
        isToBePrinted.ResetChanged();
      }
    }
    
    public void SetTxnDate(string value)
    {
      txnDate.AssignValue(value);
    }
    
    public void SetPaymentMethod(int method)
    {
      // Check mode (0) gives the bank account mode 0 and the credit card account mode 2, with
      // modes of 1 for refNumber and isToBePrinted. Credit card mode (1) swaps the two accounts
      // and gives modes 0 and 2 to the last two.
      switch (method)
      {
        case 0:
          bankAccount.SetReturnMode(0);
          creditCardAccount.SetReturnMode(2);
          refNumber.SetReturnMode(1);
          isToBePrinted.SetReturnMode(1);
          break;
        case 1:
          bankAccount.SetReturnMode(2);
          creditCardAccount.SetReturnMode(0);
          refNumber.SetReturnMode(0);
          isToBePrinted.SetReturnMode(2);
          break;
        default:
          throw new QbStatus(104, "Invalid value for PaymentMethod.");
      }
      // The method is stored only after the switch, so an invalid value throws and leaves the
      // earlier method and return modes unchanged.
      paymentMethod = method;
    }
    
    public NativeList AppliedToTxnList()
    {
      return appliedToTxns.GetLines();
    }
    
    protected internal override void OnParsed(QbXmlRequest response)
    {
      // The applied-to lines are read from the response here, and AppliedToTxnList and
      // GetOrSetField use them afterwards.
      appliedToTxns.ParseLines(response);
      base.OnParsed(response);
    }
    
    protected internal override string GetOrSetField(ConnectorSettings property)
    {
      int index;
      AppliedToTxn appliedTxn;
      // Only the AppliedToAggregate property is handled here; every other property goes to the
      // base.
      System.Boolean matched = property.G("AppliedToAggregate");
      if ((matched == false))
      {
        return base.GetOrSetField(property);
      }
      else
      {
        index = property.U();
        // An out-of-range index returns an empty string for both get and set, so a set with a bad
        // index is dropped without notice. For example, with 3 lines, index 3 or -1 returns "".
        System.Boolean inRange = ((index >= 0) 
                    && (index < appliedToTxns.GetLines().L()));
        if ((inRange == false))
        {
          return "";
        }
        appliedTxn = ((AppliedToTxn)(appliedToTxns.GetLines().i(index)));
        // When Q() is true the line's formatted value is returned; otherwise the value from F() is
        // passed to the line's SetRawXml and an empty string is returned.
        System.Boolean isGet = property.Q();
        if ((isGet == false))
        {
          appliedTxn.SetRawXml(property.F());
        }
        else
        {
          return appliedTxn.GetFormattedValue();
        }
      }
      return "";
    }
  }
}
