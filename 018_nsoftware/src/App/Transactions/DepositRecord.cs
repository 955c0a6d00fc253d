/*
 * Represents one deposit transaction as thirteen fields, including a cash-back composite and a
 * repeating list of deposit lines. ResetState builds the fields and appends them in order,
 * recording the slot of the line list for GetLineIndex. Version checks guard use: the object
 * refuses qbXML versions below 2.0, and modifying a deposit needs 7.0. Typed getters and setters
 * forward to the fields, and GetOrSetField adds the cash-back aggregate and a per-line TxnType.
 */
namespace App.Transactions      {
internal sealed class DepositRecord : TransactionOperation {
  private TextField txnId;
  private TextField timeCreated;
  private TextField timeModified;
  private TextField editSequence;
  private IntField txnNumber;
  private DateField txnDate;
  private TextField memo;
  private DepositLineList2 depositLines;
  private ReferenceField depositToAccount;
  private CashBackInfo cashBack;
  private AmountField depositTotal;
  private ReferenceField currency;
  /// <summary>
  /// Slot of the deposit line list in Fields; it is 12 after ResetState and is what GetLineIndex
  /// returns.
  /// </summary>
  private int lastFieldIndex;
  internal override string ObjectName() {
    return "Deposit";
  }




  public DepositRecord(object aa, object ab) : base(ab) {
    if (aa is IDataReceiver)
      base.Events = (IDataReceiver) aa;
    ResetState();
  }




  protected internal override void ResetState() {
    // There are thirteen slots, filled by appending, so FieldCount ends at 13. Adding a field
    // means growing this size as well.
    Fields = new QbField[13];
    txnId = new TextField(this, "", "Id", "TxnID", 2, 0, 0);
    timeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
    timeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
    editSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
    txnNumber = new IntField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
    txnDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
    memo = new TextField(this, "", "Memo", "Memo", 1, 1, 2, 4095);
    depositTotal = new AmountField(this, "", "DepositTotal", "DepositTotal", 2, 2, 0);
    depositToAccount = new ReferenceField(this, "", "DepositToAccount", "DepositToAccountRef", 0, 1, 2);
    cashBack = new CashBackInfo(this, "CashBackInfo", "CashBackInfoRet", 1, 1, 2);
    depositLines = new DepositLineList2(this, "DepositLine", "", "DepositLineRet", "", 1, 1, 2);
    // ExchangeRate is inherited rather than declared in this class. Together with currency, it
    // requires version 8.0.
    ExchangeRate = new RateField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
    currency = new ReferenceField(this, "", "Currency", "CurrencyRef", 1, 1, 2);

    ExchangeRate.SetRequiredVersion("8.0");
    currency.SetRequiredVersion("8.0");

    currency.Flag();

    FieldCount = 0;

    Fields[FieldCount++] = txnId;
    Fields[FieldCount++] = timeCreated;
    Fields[FieldCount++] = timeModified;
    Fields[FieldCount++] = editSequence;
    Fields[FieldCount++] = txnNumber;
    Fields[FieldCount++] = txnDate;
    Fields[FieldCount++] = depositToAccount;
    Fields[FieldCount++] = memo;
    Fields[FieldCount++] = depositTotal;
    Fields[FieldCount++] = cashBack;
    Fields[FieldCount++] = currency;
    Fields[FieldCount++] = ExchangeRate;
    // The line list is appended last so that lastFieldIndex, computed as FieldCount - 1, points at
    // it. Moving this line would break that link.
    Fields[FieldCount++] = depositLines;
    lastFieldIndex = FieldCount - 1;
  }





  /// <summary>
  /// Versions below 2.0 are rejected with status 752 before the base class sees the value, so a
  /// failed call leaves the previous version in place.
  /// </summary>
  public override void SetQbxmlVersion(string aa) {
    if (!AccountingConnection.IsVersionAtLeast(aa, "2.0"))
      throw new QbStatus(752, "The Deposit component requires that QBXMLVersion be 2.0 or higher.");

    base.SetQbxmlVersion(aa);
  }




  public string GetTxnId() {
    return txnId.GetText();
  }




  public string GetMemo() {
    return memo.GetText();
  }




  public string GetTxnDate() {
    return txnDate.GetText();
  }




  public string GetDepositTotal() {
    return depositTotal.GetText();
  }




  public string GetDepositToAccountFullName() {
    return depositToAccount.GetFullName();
  }




  public string GetDepositToAccountListId() {
    return depositToAccount.GetListId();
  }




  public string GetCashBackLineId() {
    return cashBack.GetLineId();
  }




  public string GetCashBackAccountFullName() {
    return cashBack.GetAccountFullName();
  }




  public string GetCashBackAccountListId() {
    return cashBack.GetAccountListId();
  }




  public string GetCashBackMemo() {
    return cashBack.GetMemo();
  }




  public string GetCashBackAmount() {
    return cashBack.GetAmount();
  }




  public NativeList GetDepositLines() {
    return depositLines.GetLines();
  }




  public void SetTxnDate(string aa) {
    txnDate.AssignValue(aa);
  }




  public void SetMemo(string aa) {
    memo.AssignValue(aa);
  }




  public void SetDepositToAccountFullName(string aa) {
    depositToAccount.SetFullName(aa);
  }




  public void SetDepositToAccountListId(string aa) {
    depositToAccount.SetListId(aa);
  }




  public void SetCashBackAccountFullName(string aa) {
    cashBack.SetAccountFullName(aa);
  }




  public void SetCashBackAccountListId(string aa) {
    cashBack.SetAccountListId(aa);
  }




  public void SetCashBackMemo(string aa) {
    cashBack.SetMemo(aa);
  }




  public void SetCashBackAmount(string aa) {
    cashBack.SetAmount(aa);
  }




  internal override int GetParentIndex() {
    return -1;
  }




  internal override int GetLineIndex() {
    return lastFieldIndex;
  }





  protected internal override void OnParsed(QbXmlRequest aa) {
    base.OnParsed(aa);
  }




  /// <summary>
  /// Throws status 752 unless the configured version is at least 7.0; otherwise it returns
  /// normally.
  /// </summary>
  protected internal override void ThrowUpdateUnsupported() {
    if (!IsVersionSupported("7.0"))
      throw new QbStatus(752, "QBXMLVersion must be 7.0 or higher to modify Deposits.");
  }





  /// <summary>
  /// CashBackItemsAggregate returns the cash-back composite as XML, or replaces it from text via
  /// SetValue and then returns an empty string. TxnType is read per deposit line: the index from
  /// aa.U() selects a line, which is cast to DepositLine2. The TxnType set path does nothing and
  /// returns an empty string. Other names go to the base class.
  /// </summary>
  protected internal override string GetOrSetField(ConnectorSettings aa) {
    int ab;
    if (aa.G("CashBackItemsAggregate")) {
      if (aa.Q())
        return cashBack.BuildXml();
      else {
        cashBack.SetValue(aa.F());
      }
    } else if (aa.G("TxnType")) {
      ab = aa.U();
      if (aa.Q()) {
          return ((DepositLine2) GetDepositLines().s(ab)).GetTxnType();
      }
    } else
      return base.GetOrSetField(aa);
    return "";
  }
}

}
