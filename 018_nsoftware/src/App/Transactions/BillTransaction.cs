/*
 * Describes a vendor bill. It adds a due date, terms, a link-to transaction ID and a paid flag to
 * the vendor transaction fields and places all of them in a 27-slot field table. The parent and
 * line indexes, 20 and 22, are the slots that hold ExpenseLines and ItemLines. Updates need QBXML
 * 3.0 or higher.
 */
namespace App.Transactions
{
  using App.Transactions;

  internal sealed class BillTransaction : VendorTransaction
  {
    
    internal DateField DueDate;
    
    internal ReferenceField Terms;
    
    internal TextField LinkToTxnId;
    
    internal BoolField2 IsPaid;

    internal override string ObjectName()
    {
      return "Bill";
    }

    internal override int GetParentIndex()
    {
      return 20;
    }

    internal override int GetLineIndex()
    {
      return 22;
    }

    protected internal override void ResetState()
    {
      // The base reset runs first so that inherited fields such as TxnId and VendorRef exist
      // before they are placed in slots; Fields is then replaced with a new 27-slot array.
      base.ResetState();
      Fields = new QbField[27];
      FieldCount = 27;
      DueDate = new DateField(this, "", "DueDate", "DueDate", 1, 1, 2);
      // Amount is reassigned here with the XML name AmountDue, replacing any field the base
      // created.
      Amount = new AmountField(this, "", "Amount", "AmountDue", 2, 2, 0);
      LinkToTxnId = new TextField(this, "", "LinkToTxnID", "LinkToTxnID", 1, 2, 2);
      Terms = new ReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
      IsPaid = new BoolField2(this, false, "IsPaid", "IsPaid", 2, 2, 0);
      IsTaxIncluded = new BoolField2(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
      SalesTaxCodeRef = new ReferenceField(this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
      LinkedTxns = new TextElementList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
      LinkToTxnId.SetRequiredVersion("4.0");
      LinkToTxnId.Flag();
      // Slots are set by explicit index rather than in order. Each index from 0 to 26 gets exactly
      // one field, so moving or dropping an assignment would leave a null slot or overwrite
      // another field.
      Fields[0] = TxnId;
      Fields[1] = TimeCreated;
      Fields[2] = TimeModified;
      Fields[3] = EditSequence;
      Fields[4] = TransactionNumber;
      Fields[5] = VendorRef;
      Fields[7] = TxnDate;
      Fields[6] = APAccountRef;
      Fields[8] = DueDate;
      Fields[9] = Amount;
      Fields[10] = CurrencyRef;
      Fields[18] = LinkToTxnId;
      Fields[11] = RefNumber;
      Fields[12] = Terms;
      Fields[13] = Memo;
      Fields[14] = IsTaxIncluded;
      Fields[15] = SalesTaxCodeRef;
      Fields[19] = ClearExpenseLines;
      Fields[20] = ExpenseLines;
      Fields[21] = ClearItemLines;
      Fields[22] = ItemLines;
      Fields[23] = LinkedTxns;
      Fields[17] = IsPaid;
      Fields[24] = Total;
      Fields[25] = Balance;
      Fields[26] = ExchangeRateText;
      Fields[16] = ExchangeRate;
    }

    public BillTransaction(object events, object owner) :
        base(owner)
    {
      if ((events is IDataReceiver))
      {
        Events = ((IDataReceiver)(events));
      }

      ResetState();
    }

    protected internal override void ThrowUpdateUnsupported()
    {
      if ((IsVersionSupported("3.0") == false))
      {
        throw new QbStatus(752, "QBXMLVersion must be 3.0 or higher to modify invoices.");
      }
    }
    
    public string GetDueDate()
    {
      return DueDate.GetText();
    }
    
    public string GetTermsListId()
    {
      return Terms.GetListId();
    }
    
    public string GetTermsFullName()
    {
      return Terms.GetFullName();
    }
    
    public bool GetIsPaid()
    {
      return IsPaid.GetFlag();
    }
    
    public string GetLinkToTxnId()
    {
      return LinkToTxnId.GetText();
    }
    
    public NativeList GetLinkedTransactions()
    {
      return LinkedTxns.GetLines();
    }
    
    public void SetDueDate(string value)
    {
      DueDate.AssignValue(value);
    }
    
    public void SetTermsListId(string value)
    {
      Terms.SetListId(value);
    }
    
    public void SetTermsFullName(string value)
    {
      Terms.SetFullName(value);
    }
    
    public void SetLinkToTxnId(string value)
    {
      LinkToTxnId.AssignValue(value);
    }
  }
}
