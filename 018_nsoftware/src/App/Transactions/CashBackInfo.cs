/*
 * Models the cash-back part of a deposit as a composite of four child fields: line id, account,
 * memo and amount, registered in Children in that order. Getters and setters forward to those
 * children, and the tag methods give separate wrappers for add requests and modify requests.
 */
namespace App.Transactions      {
internal sealed class CashBackInfo : CompositeField {
  private TextField lineId;
  private TextField memo;
  private ReferenceField account;
  private AmountField amount;




  public CashBackInfo(object d, string h, string l, int y, int z, int aa) : base(d, h, l, y, z, aa) {
    lineId = new TextField(d, "", "LineId", "TxnLineID", 2, 2, 0);
    account = new ReferenceField(d, "", "Account", "AccountRef", 1, 1, 2);
    memo = new TextField(d, "", "Memo", "Memo", 1, 1, 2);
    amount = new AmountField(d, "", "Amount", "Amount", 1, 1, 2);
    ChildCount = 0;
    // The array is sized for exactly the four children added below, and ChildCount ends at 4.
    Children = new QbField[4];
    Children[ChildCount++] = lineId;
    Children[ChildCount++] = account;
    Children[ChildCount++] = memo;
    Children[ChildCount++] = amount;
  }




  /// <summary>
  /// Emptiness depends only on the account, so a cash-back with a memo or amount but no account
  /// still counts as empty.
  /// </summary>
  internal override bool IsEmpty() {
    return account.IsEmpty();
  }




  public string GetAccountListId() {
    return account.GetListId();
  }




  public string GetAccountFullName() {
    return account.GetFullName();
  }




  /// <summary>
  /// The line id can be read but has no setter in this class.
  /// </summary>
  public string GetLineId() {
    return lineId.GetText();
  }




  public string GetMemo() {
    return memo.GetText();
  }




  public string GetAmount() {
    return amount.GetText();
  }




  public void SetAccountListId(string d) {
    account.SetListId(d);
  }




  public void SetAccountFullName(string d) {
    account.SetFullName(d);
  }




  public void SetMemo(string d) {
    memo.AssignValue(d);
  }




  public void SetAmount(string d) {
    amount.ParseAmount(d);
  }




  public override string OpenTag() {
    return "<CashBackInfoAdd>";
  }




  public override string CloseTag() {
    return "</CashBackInfoAdd>";
  }




  public override string OpenModTag() {
    return "<CashBackInfoMod>";
  }




  public override string CloseModTag() {
    return "</CashBackInfoMod>";
  }
}

}
