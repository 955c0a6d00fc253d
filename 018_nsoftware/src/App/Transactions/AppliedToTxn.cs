/*
 * Represents one applied-to entry that points at another transaction by id and carries payment,
 * credit-memo and discount amounts. InitFields builds eleven child fields; type, date, reference
 * number, balance and amount have getters but no setters. BuildXml either emits text supplied
 * through SetRawXml verbatim or assembles add or modify XML from the children. When it assembles
 * from the children, it checks the transaction id and the credit pair first. The IsEmpty override
 * makes raw text count as content.
 */
namespace App.Transactions {
using System;
internal sealed class AppliedToTxn : AddModField, System.ICloneable {
TextField appliedTxnId;
TextField transactionType;
TextField refNumber;
TextField creditMemoId;
AmountField balanceRemaining;
AmountField amount;
AmountField discountAmount;
AmountField creditMemoAppliedAmount;
AmountField paymentAmount;
DateField transactionDate;
ReferenceField discountAccountRef;
/// <summary>
/// Replacement XML; when non-empty, it bypasses every child field in both BuildXml and IsEmpty.
/// </summary>
string rawXml;
public AppliedToTxn()
: base() {
this.Initialize("AppliedToTxn", 0, 1, 2);
}
public AppliedToTxn(string value) : base() {
this.Initialize("AppliedToTxn", 0, 1, 2);
this.SetValue(value);
}
public object Clone() {
return this.MemberwiseClone();
}
public override string GetTagBase() {
return "AppliedToTxnRet";
}
protected internal override void InitFields() {
appliedTxnId = new TextField(null, "", "Id", "TxnID", 0, 0, 2);
paymentAmount = new AmountField(null, "", "PaymentAmount", "PaymentAmount", 1, 1, 2);
creditMemoId = new TextField(null, "", "CreditMemoId", "CreditTxnID", 1, 1, 2);
creditMemoAppliedAmount = new AmountField(null,
"", "CreditMemoAppliedAmount", "AppliedAmount", 1, 1, 2);
discountAmount = new AmountField(null, "", "DiscountAmount",
"DiscountAmount", 1, 1, 0);
discountAccountRef = new ReferenceField(null, "", "DiscountAccount",
"DiscountAccountRef", 1, 1, 0);
transactionType = new TextField(null, "", "TransactionType",
"TxnType", 2, 2, 0);
transactionDate = new DateField(null, "", "TransactionDate", "TxnDate", 2,
2, 0);
refNumber = new TextField(null, "", "RefNumber", "RefNumber", 2, 2, 0);
balanceRemaining = new AmountField(null,
"", "BalanceRemaining", "BalanceRemaining", 2, 2, 0);
amount = new AmountField(null, "",
"Amount", "Amount", 2, 2, 0);
ChildCount = 0;
this.Children = new QbField[11];
this.Children[ChildCount++] = this.appliedTxnId;
this.Children[ChildCount++] = this.paymentAmount;
this.Children[ChildCount++] = this.creditMemoId;
this.Children[ChildCount++] = this.creditMemoAppliedAmount;
this.Children[
ChildCount++] = this.discountAmount;
this.Children[ChildCount++] = this.discountAccountRef;
this.Children[ChildCount++] = this.transactionType;
this.Children[ChildCount++] = this.transactionDate;
this.Children[ChildCount++] = this.refNumber;
this.Children[ChildCount++] = this.balanceRemaining;
this.Children[ChildCount++] = this.amount;
// Starts empty, so BuildXml uses the child fields until SetRawXml supplies text.
rawXml = "";
}
internal override bool IsEmpty() {
// Any raw text makes the entry report true, even when every child field is unset.
if (rawXml.Length > 0) return true;
else return base.IsEmpty();
}
internal override string BuildXml() {
XmlBuilder
builder = new XmlBuilder();
if (rawXml.Length > 0) builder.Append(rawXml);
else {
if (CurrentOperation == 1) builder.Append(OpenModTag());
else builder.Append(this.OpenTag());
// The applied transaction id is required. The exception leaves only the local builder holding the
// opening tag, so no partial XML is returned.
if (!(this.appliedTxnId.IsEmpty())) throw new QbStatus(201, "You must set a RefId for each AppliedTo line.");
builder.Append(this.appliedTxnId.BuildXml());
// On a modify where paymentAmount.IsEmpty() is false, amount's formatted value is written as
// PaymentAmount if amount.IsEmpty() is true; otherwise no payment element is added. In all other
// cases, paymentAmount.GetValueFor decides the output.
if (CurrentOperation == 1 && !this.paymentAmount.IsEmpty()) {
if (this.amount.IsEmpty()
) builder.Append("<PaymentAmount>" + this.amount.GetFormattedValue() + "</PaymentAmount>");
} else {
builder.Append(this.paymentAmount.GetValueFor(CurrentOperation));
}
// The credit id and applied amount go out together in SetCredit. If either reports true, both
// must, or status 201 is thrown; if neither does, the element is skipped.
if (this.creditMemoId.IsEmpty() || this.creditMemoAppliedAmount.IsEmpty()) {
if (!this.creditMemoId.IsEmpty() || !this.creditMemoAppliedAmount.IsEmpty()
) throw new QbStatus(201, "CreditMemoId and CreditMemoAppliedAmount must either both be present, or neither be present in an AppliedTo line.");
builder.Append("<SetCredit>");
builder.Append(this.creditMemoId.BuildXml());
builder.Append(this.creditMemoAppliedAmount.BuildXml());
builder.Append("</SetCredit>");
}
// Discount fields use GetValueFor, which leaves each field to decide what the current operation
// allows.
builder.Append(this.discountAmount.GetValueFor(CurrentOperation));
builder.Append(this.discountAccountRef.GetValueFor(CurrentOperation));
if (CurrentOperation == 1) builder.Append(this.CloseModTag());
else builder.Append(this.CloseTag());
}
return builder.ToXml();
}
public string GetAmount() {
return amount.GetText();
}
public string GetBalanceRemaining() {
return balanceRemaining.GetText();
}
public string GetCreditMemoAppliedAmount() {
return creditMemoAppliedAmount.GetText();
}
public string GetCreditMemoId() {
return creditMemoId
.GetText();
}
public string GetDiscountAccountListId() {
return discountAccountRef.GetListId();
}
public string GetDiscountAccountFullName() {
return discountAccountRef.GetFullName();
}
public string GetDiscountAmount() {
return discountAmount.GetText();
}
public string GetPaymentAmount() {
return paymentAmount.GetText();
}
public string GetAppliedTxnId() {
return appliedTxnId.GetText();
}
public string GetRefNumber() {
return refNumber.GetText();
}
public string GetTransactionType() {
return transactionType.GetText();
}
public string GetTransactionDate() {
return transactionDate.GetText();
}
public void SetCreditMemoAppliedAmount(string value) {
// Amount setters go through ParseAmount, while id setters use AssignValue.
creditMemoAppliedAmount.ParseAmount(value);
}
public void SetCreditMemoId(string value) {
creditMemoId.AssignValue(value);
}
public void SetDiscountAccountListId(string value) {
discountAccountRef.SetListId(value);
}
public void SetDiscountAccountFullName(string value) {
discountAccountRef.SetFullName(value);
}
public void SetDiscountAmount(string value) {
discountAmount.ParseAmount(value);
}
public void SetPaymentAmount(string value)
{
paymentAmount.ParseAmount(value);
}
public void SetAppliedTxnId(string value) {
appliedTxnId.AssignValue(value);
}
public void SetRawXml(string value) {
// Non-empty text makes BuildXml output exactly this string; an empty string returns to building
// from the fields.
rawXml = value;
}
}
}
