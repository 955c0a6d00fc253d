/*
 * Provides two abstract bases for expense-style transactions. ExpenseTransactionBase holds expense
 * lines and an account reference. It routes unknown LineItem-style field names to the line-item
 * collection a subclass exposes through GetLineItems, and it serves the ExpenseLineAggregate
 * property. ItemExpenseTransaction adds header fields, item and expense line lists, clear-lines
 * flags, and per-line inventory site, location, serial and lot properties. Each of these is
 * reached through GetOrSetField, and anything unmatched is passed to the base.
 */
namespace App.Transactions {
internal abstract class ExpenseTransactionBase : TransactionOperation {
protected internal RefListField ExpenseLines;
public ReferenceField AccountRef;
public NativeList GetExpenseLines() {
return ExpenseLines.GetLines();
}
/// <summary>
/// Null means there is no line-item collection, and the field-not-found handlers then raise status
/// 303. ItemExpenseTransaction overrides this to return its item lines.
/// </summary>
public virtual NativeList GetLineItems() {
return null;
}
public ExpenseTransactionBase(object owner) : base(owner) {

}
protected internal override void OnParsed(QbXmlRequest request) {
base.OnParsed(request);
}
internal override string FieldNotFoundValue(string
objectName, string fieldName, int index) {
// An empty name is used when GetLineIndex() is -1, so Fields is never indexed with -1.
string lineFieldName = GetLineIndex() == -1 ? "" : Fields[GetLineIndex()].GetFieldName();
// The names LineItem, LineItems, Items and Item, or the line field's own name, compared
// case-insensitively, are read from the line at index. Any other name raises status 401 with text
// such as "The field does not exist: Foo.Bar[2]".
if (TextUtility.EqualsIgnoreCase(objectName, "LineItem") || TextUtility.EqualsIgnoreCase(objectName, "LineItems") || TextUtility.EqualsIgnoreCase(objectName, "Items") || TextUtility.EqualsIgnoreCase(objectName, "Item") || TextUtility.EqualsIgnoreCase(objectName, lineFieldName)) {
if (GetLineItems() == null) throw new QbStatus(303, "No LineItems collection present.");
return ((CompositeField)GetLineItems().GetElement(index)).GetChildValue(fieldName);
}
throw new QbStatus(401, "The field does not exist: " + objectName + "." + fieldName + "[" + index + "]");
}
/// <summary>
/// Write counterpart of FieldNotFoundValue: it uses the same name matching and the same 303 and 401
/// errors, and stores the value through SetChildValue.
/// </summary>
internal override void ThrowFieldNotFound(string objectName, string fieldName, string value, int index) {
string lineFieldName = GetLineIndex() == -1 ? "" : Fields[GetLineIndex()].GetFieldName();
if (TextUtility.EqualsIgnoreCase(objectName, "LineItem") || TextUtility.EqualsIgnoreCase(objectName, "LineItems") || TextUtility.EqualsIgnoreCase(objectName, "Items") || TextUtility.EqualsIgnoreCase(objectName, "Item") || TextUtility.EqualsIgnoreCase(objectName, lineFieldName)) {
if (GetLineItems() == null) throw new QbStatus(303, "No LineItems collection present.");
((CompositeField)GetLineItems().GetElement(index)).SetChildValue(fieldName, value);
} else throw new QbStatus(401, "The field does not exist: " + objectName + "." + fieldName + "[" + index + "]");
}
protected internal override string GetOrSetField(ConnectorSettings setting) {
int index;
ExpenseLine line;
if (setting.IsProperty("ExpenseLineAggregate")) {
index = setting.GetIndex();
// A null line at the index makes both reads and writes return an empty string without error.
line = ExpenseLines.GetRefItemAt(index);
if (line == null) return "";
// Reads ask the line for its value in the context of this transaction; writes store the raw text
// through SetCachedValue.
if (setting.IsGetter())
return line.GetValueWithOwner(this);
else {
((ValueField)line).SetCachedValue(setting.GetValue());
return "";
}
} else return base.GetOrSetField(setting);
}
}
internal abstract class ItemExpenseTransaction : ExpenseTransactionBase {
internal TextField TxnId;
internal IntField TransactionNumber;
internal TextField TimeCreated;
internal TextField TimeModified;
internal TextField EditSequence;
internal DateField TxnDate;
internal TextField Memo;
internal AmountField Amount;
internal TextField RefNumber;
internal BoolField2 IsTaxIncluded;
internal ReferenceField SalesTaxCodeRef;
internal TextReferenceList ItemLines;
internal BoolField2 ClearItemLines;
internal BoolField2 ClearExpenseLines;
internal ReferenceField CurrencyRef;
public ItemExpenseTransaction(
object owner) : base(owner) {
}
protected internal override void ResetState() {
TxnId = new TextField(this, "", "Id", "TxnID", 2, 0, 2);
TimeCreated = new TextField(this, "",
"TimeCreated", "TimeCreated", 2, 2, 0);
this.TimeModified = new TextField(this, "", "TimeModified",
"TimeModified", 2, 2, 0);
EditSequence = new TextField(this, "", "EditSequence", "EditSequence", 2,
0, 2, 16);
this.TransactionNumber = new IntField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
RefNumber =
new TextField(this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
ItemLines = new TextReferenceList(this, "ItemLine",
"ItemGroupLine", "ItemLineRet", "ItemGroupLineRet", 1, 1, 2);
ExpenseLines = new RefListField(
this, "ExpenseLine", "", "ExpenseLineRet", "", 1, 1, 2);
this.Memo = new TextField(this, "", "Memo", "Memo", 1, 1, 2, 4095);
// Total and Balance receive the Tax1Total and Tax2Total fields, and each gets its own required and
// minimum version strings below.
Total = new AmountField(this, "", "Tax1Total", "Tax1Total", 1, 1, 2);
Balance = new
AmountField(this, "", "Tax2Total", "Tax2Total", 1, 1, 2);
ExchangeRateText = new TextField(this, "", "ExchangeRate",
"ExchangeRate", 1, 1, 2);
ExchangeRate = new RateField(this, "", "ExchangeRate", "ExchangeRate",
1, 1, 2);
CurrencyRef = new ReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
Total.SetRequiredVersion("CA2.0");
Balance.SetRequiredVersion("CA2.0");
ExchangeRateText.SetRequiredVersion("CA2.0");
Total.SetMinVersion("6.0");
Balance.SetMinVersion("CA3.0");
ExchangeRateText.SetMinVersion(
"CA3.0");
ExchangeRate.SetRequiredVersion("8.0");
CurrencyRef.SetRequiredVersion("8.0");
this.IsTaxIncluded = new BoolField2(this, false, "IsTaxIncluded",
"IsTaxIncluded", 1, 1, 2);
SalesTaxCodeRef = new ReferenceField(this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
this.IsTaxIncluded.SetRequiredVersion("6.0");
SalesTaxCodeRef.SetRequiredVersion("6.0");
this.IsTaxIncluded.Flag();
SalesTaxCodeRef.Flag();
CurrencyRef.Flag();
// Both clear flags start false and are turned on through their setters or the IfRequested methods.
this.ClearItemLines =
new BoolField2(this, false, "ClearItemLines", "ClearItemLines", 2, 1, 2);
ClearExpenseLines = new BoolField2(this,
false, "ClearExpenseLines", "ClearExpenseLines", 2, 1, 2);
}
public string GetTxnId() {
return TxnId.GetText();
}
public string GetTxnDate() {
return TxnDate.GetText();
}
public string GetMemo() {
return Memo.GetText();
}
public string GetRefNumber() {
return RefNumber
.GetText();
}
public string GetAmount() {
return Amount.GetText();
}
public override NativeList GetLineItems() {
return ItemLines
.GetLines();
}
public bool GetClearItemLines() {
return ClearItemLines.GetFlag();
}
public bool GetClearExpenseLines()
{
return ClearExpenseLines.GetFlag();
}
public void SetTxnDate(string value) {
TxnDate.AssignValue(value);
}
public void SetMemo(string value) {
Memo.AssignValue
(value);
}
public void SetRefNumber(string value) {
RefNumber.AssignValue(value);
}
public void SetClearItemLines(bool value) {
ClearItemLines.SetFlag(value);
}
public void SetClearExpenseLines(bool value) {
ClearExpenseLines.SetFlag(value);
}
public bool IsClearingItemLines() {
// Without a line-item collection, the flag is reported as false whatever its stored value.
if (GetLineItems() == null) return false;
return GetClearItemLines();
}
public void ClearItemLinesIfRequested(bool value) {
// Only a true value with a collection present has an effect: the flag is set and the collection is
// emptied at once. A false value changes nothing, so this path never turns the flag back off.
if (value && GetLineItems() != null) {
SetClearItemLines(true);
GetLineItems().Clear();
}
}
public bool IsClearingExpenseLines() {
if (GetExpenseLines() == null) return false;
return GetClearExpenseLines();
}
public void ClearExpenseLinesIfRequested(bool value) {
// Mirrors the item-line version for the expense lines, with the same null and false handling.
if (value && GetExpenseLines() != null) {
SetClearExpenseLines(true);
GetExpenseLines().Clear();
}
}
protected internal override string GetOrSetField(ConnectorSettings setting) {
int index;
ItemLine2 line;
if (setting.IsProperty("ClearExpenseLinesFlag")) {
// Writing a clear flag goes through the IfRequested methods and then reaches the trailing empty
// return; reading reports "True" or "False".
if (!setting.IsGetter()) ClearExpenseLinesIfRequested(setting.GetBoolValue()); else return IsClearingExpenseLines() ? "True" : "False";
} else if (setting.IsProperty("ClearItemLinesFlag")) {
if (!setting.IsGetter()) ClearItemLinesIfRequested(setting.GetBoolValue()); else return this.IsClearingItemLines() ? "True" : "False";
} else if (setting.IsProperty("ItemLineLinkToTxnId")) {
index = setting.GetIndex();
// An index outside 0 to count-1 returns an empty string for both reads and writes, so a write to a
// missing line is dropped silently. For example, with 3 lines, index 3 is ignored.
if (index < 0 || index >= ItemLines.GetLines().GetCount()) return "";
line = (ItemLine2)ItemLines.GetLines().GetItem(index);
if (setting.IsGetter()) return line.GetLinkToTxnId();
line.SetLinkToTxnId(setting.GetValue());
return "";
} else if (setting.IsProperty("ItemLineLinkToTxnLineId")) {
index = setting.GetIndex();
if (index < 0 || index >= ItemLines.GetLines().GetCount()) return "";
line = (ItemLine2)ItemLines.GetLines().GetItem(index);
if (setting.IsGetter()) return line.GetLinkToTxnLineId();
line.SetLinkToTxnLineId(setting.GetValue());
return "";
} else if (setting.IsProperty("ItemLineInventorySiteName") || setting.IsProperty("LineItems.InventorySiteName")) {
// Each inventory property accepts an ItemLine-prefixed name or a LineItems-prefixed alias, and
// follows the same bounds check and cast to ItemLine2.
index = setting.GetIndex();
if (index < 0 || index >= ItemLines.GetLines().GetCount()) return "";
line = (ItemLine2)ItemLines.GetLines().GetItem(index);
if (setting.IsGetter()) return line.GetInventorySiteName();
line.SetInventorySiteName(setting.GetValue());
return "";
} else if (setting.IsProperty("ItemLineInventorySiteId") || setting.IsProperty("LineItems.InventorySiteId")) {
index = setting.GetIndex();
if (index < 0 || index >= ItemLines.GetLines().GetCount()) return "";
line = (ItemLine2)ItemLines.GetLines().GetItem(index);
if (setting.IsGetter()) return line.GetInventorySiteId();
line.SetInventorySiteId(setting.GetValue());
return "";
} else if (setting.IsProperty("ItemLineInventorySiteLocationName") || setting.IsProperty("LineItems.InventorySiteLocationName")) {
index = setting.GetIndex();
if (index < 0 || index >= ItemLines.GetLines().GetCount()) return "";
line = (ItemLine2)ItemLines.GetLines().GetItem(index);
if (setting.IsGetter()) return line.GetInventorySiteLocationName();
line.SetInventorySiteLocationName(setting.GetValue());
return
"";
} else if (setting.IsProperty("ItemLineInventorySiteLocationId") || setting.IsProperty("LineItems.InventorySiteLocationId")) {
index = setting.GetIndex();
if (index < 0 || index >= ItemLines.GetLines().GetCount()) return "";
line = (ItemLine2)ItemLines.GetLines().GetItem(index);
if (setting.IsGetter()) return line.GetInventorySiteLocationId();
line.SetInventorySiteLocationId(setting.GetValue());
return "";
} else if (setting.IsProperty("ItemLineSerialNumber") || setting.IsProperty("LineItems.SerialNumber")) {
index = setting.GetIndex();
if (index < 0 || index >= ItemLines.GetLines().GetCount()) return "";
line = (ItemLine2)ItemLines.GetLines().GetItem(index);
if (setting.IsGetter()) return line.GetSerialNumber();
line.SetSerialNumber(setting.GetValue());
return "";
} else if (setting.IsProperty("ItemLineLotNumber") || setting.IsProperty("LineItems.LotNumber")) {
index = setting.GetIndex();
if (index < 0 || index >= ItemLines.GetLines().GetCount()) return "";
line = (ItemLine2)ItemLines.GetLines().GetItem(index);
if (setting.IsGetter()) return line.GetLotNumber();
line.SetLotNumber(setting.GetValue());
return ""
;
} else return base.GetOrSetField(setting);
// Reached only after a clear-flag write, since every other branch returns earlier.
return "";
}
}
}
