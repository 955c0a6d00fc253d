/*
 * Holds an inventory adjustment transaction: header fields such as account, site, date, reference
 * number, customer, class and memo, plus a group of adjustment lines. ResetState rebuilds every
 * field in request order and records where the line group sits. Named properties reach individual
 * line fields through GetOrSetField, and reading UpdateAdjustInventory sends a modify request
 * through SendMod, which temporarily reorders three header fields. SetQbxmlVersion rejects
 * versions below 2.0, and modifying requires 9.0 or higher.
 */
namespace App.Transactions {
internal sealed class InventoryAdjustment : TransactionOperation {
TextField txnId;
TextField timeCreated;
TextField timeModified;
TextField editSequence;
IntField transactionNumber;
ReferenceField accountRef;
ReferenceField inventorySiteRef;
DateField txnDate;
TextField refNumber;
ReferenceField customerRef;
ReferenceField classRef;
TextField memo;
SimpleLineGroup adjustmentLines;
int lineIndex;
internal override string ObjectName() {
return "InventoryAdjustment";
}
public InventoryAdjustment(object request, object owner) : base(owner) {
// The request becomes the event receiver only when it implements IDataReceiver; ResetState then
// builds a fresh field set.
if (request is IDataReceiver) Events = (IDataReceiver)request;
ResetState();
}
protected internal override void ResetState() {
// Thirteen slots, filled below in order. Positions matter because SendMod swaps slots 6 to 8 and
// lineIndex records slot 12.
Fields = new QbField[13];
txnId = new TextField(this, "", "Id", "TxnID", 2, 0, 0);
timeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
timeModified = new TextField(this,
"", "TimeModified", "TimeModified", 2, 2, 0);
editSequence = new TextField(this, "",
"EditSequence", "EditSequence", 2, 0, 2, 16);
this.transactionNumber = new IntField(this, 0, "TransactionNumber", "TxnNumber", 2,
2, 0);
accountRef = new ReferenceField(this, "", "Account", "AccountRef", 0, 1, 2);
inventorySiteRef = new ReferenceField(this, "",
"InventorySite", "InventorySiteRef", 1, 1, 2);
txnDate = new DateField(this, "",
"TransactionDate", "TxnDate", 1, 1, 2);
refNumber = new TextField(this, "", "RefNumber",
"RefNumber", 1, 1, 2, 20);
customerRef = new ReferenceField(this, "", "Customer", "CustomerRef",
1, 1, 2);
classRef = new ReferenceField(this, "", "Class", "ClassRef", 1, 1, 2);
memo = new TextField(this,
"", "Memo", "Memo", 1, 1, 2, 4095);
adjustmentLines = new SimpleLineGroup(this, "InventoryAdjustmentLine",
"", "InventoryAdjustmentLineRet", "", 0, 1, 2);
FieldCount = 0;
Fields[FieldCount++] = txnId;
Fields[FieldCount++] = timeCreated;
Fields[FieldCount++] = timeModified;
Fields[FieldCount++] = editSequence;
Fields[FieldCount++] = transactionNumber;
Fields[FieldCount++] = accountRef;
Fields[FieldCount++] = txnDate;
Fields[FieldCount++] = refNumber;
Fields[FieldCount++] = inventorySiteRef;
Fields[FieldCount++] = customerRef;
Fields[FieldCount++] =
classRef;
Fields[FieldCount++] = memo;
Fields[FieldCount++] = adjustmentLines;
// FieldCount is 13 at this point, so lineIndex is 12, the slot holding adjustmentLines.
lineIndex = FieldCount - 1;
}
public override void SetQbxmlVersion(string version) {
// Throwing before the base call means a rejected version never reaches it.
if (!AccountingConnection.IsVersionAtLeast(version, "2.0")) throw new QbStatus(752, "The AdjustInventory component requires that QBXMLVersion be 2.0 or higher.");
base.SetQbxmlVersion(version);
}
protected internal override void ThrowUpdateUnsupported() {
// Raises status 752 when the version is below 9.0; otherwise returns without effect.
if (!IsVersionSupported("9.0")) throw new QbStatus(752, "QBXMLVersion must be 9.0 or higher to modify Checks.");
}
public string GetTxnId() {
return txnId.GetText();
}
public string GetAccountFullName() {
return accountRef.GetFullName();
}
public string GetAccountListId() {
return accountRef.GetListId();
}
public string GetClassListId() {
return classRef.GetListId();
}
public string GetClassFullName() {
return classRef.GetFullName();
}
public string GetCustomerFullName() {
return customerRef.GetFullName();
}
public string GetCustomerListId() {
return customerRef.GetListId();
}
public string GetMemo() {
return memo.GetText();
}
public string GetRefNumber() {
return refNumber.GetText();
}
public string GetTransactionDate() {
return txnDate.GetText();
}
public void SetAccountFullName(string value) {
accountRef.SetFullName(value);
}
public void SetAccountListId(string value) {
accountRef.SetListId(value);
}
public void SetClassListId(string value)
{
classRef.SetListId(value);
}
public void SetClassFullName(string value) {
classRef.SetFullName(value);
}
public void SetCustomerFullName(string value)
{
customerRef.SetFullName(value);
}
public void SetCustomerListId(string value) {
customerRef.SetListId(value);
}
public void SetRefNumber(string value)
{
refNumber.AssignValue(value);
}
public void SetTxnDate(string value) {
txnDate.AssignValue(value);
}
public void SetMemo(string value) {
memo.AssignValue(value);
}
internal override int GetParentIndex() {
return -1;
}
internal override int GetLineIndex() {
return lineIndex;
}
public NativeList GetLines()
{
return adjustmentLines.GetLines();
}
/// <summary>
/// Each Adjustments property uses the setting's index to pick a line from the group and casts it to
/// AdjustmentLine. Getters return the line's value, and setters store the value and return an empty
/// string. Properties not matched here go to the base.
/// </summary>
protected internal override string GetOrSetField(ConnectorSettings setting) {
int index;
if (setting.IsProperty("Adjustments.LotNumber")) {
index = setting.GetIndex();
if (setting.IsGetter())
return ((AdjustmentLine)adjustmentLines.GetLines().GetItem(index)).GetLotNumber();
else {
((AdjustmentLine)adjustmentLines.GetLines().GetItem(index)).SetLotNumber(setting.GetValue());
return "";
}
} else if (setting.IsProperty("Adjustments.InventorySiteLocationId")) {
index = setting.GetIndex();
if (setting.IsGetter()) return ((AdjustmentLine)adjustmentLines.GetLines().GetItem(index)).GetInventorySiteLocationListId();
else {
((AdjustmentLine)adjustmentLines.GetLines().GetItem(index)).SetInventorySiteLocationListId(setting.GetValue());
return "";
}
} else if (setting.IsProperty("Adjustments.InventorySiteLocationName"))
{
index = setting.GetIndex();
if (setting.IsGetter()) return ((AdjustmentLine)adjustmentLines.GetLines().GetItem(index)).GetInventorySiteLocationFullName();
else {
((AdjustmentLine)adjustmentLines.GetLines().GetItem(index)).SetInventorySiteLocationFullName(setting.GetValue());
return "";
}
} else if (setting.IsProperty("Adjustments.AddSerialNumber") && !setting.IsGetter()) {
((AdjustmentLine)adjustmentLines.GetLines().
GetItem(setting.GetIndex())).SetAddSerialNumber(setting.GetValue());
// AddSerialNumber and RemoveSerialNumber are only handled as writes; a read skips these branches.
return "";
} else if (setting.IsProperty("Adjustments.RemoveSerialNumber")
&& !setting.IsGetter()) {
((AdjustmentLine)adjustmentLines.GetLines().GetItem(setting.GetIndex())).SetRemoveSerialNumber(setting.GetValue());
return "";
} else if (setting.IsProperty(
"Adjustments.SerialNumber")) {
if (setting.IsGetter()) return ((AdjustmentLine)adjustmentLines.GetLines().GetItem(setting.GetIndex())).GetSerialNumber();
else {
((AdjustmentLine)adjustmentLines.GetLines().GetItem(setting.GetIndex())).SetSerialNumber(setting.GetValue());
return "";
}
} else if (setting.IsProperty("Adjustments.SerialNumberAddedOrRemoved") && setting.IsGetter())
{
// SerialNumberAddedOrRemoved is only handled as a read; a write skips this branch.
return ((AdjustmentLine)adjustmentLines.GetLines().GetItem(setting.GetIndex())).GetSerialNumberAddedOrRemoved();
} else if (setting.IsProperty("InventorySiteName"))
{
if (setting.IsGetter()) return inventorySiteRef.GetFullName();
else {
inventorySiteRef.SetFullName(setting.GetValue());
return "";
}
} else if (setting.IsProperty("InventorySiteId")) {
if (setting.IsGetter()) return inventorySiteRef.GetListId();
else {
inventorySiteRef.SetListId(setting.GetValue()
);
return "";
}
} else if (setting.IsProperty("UpdateAdjustInventory") && setting.IsGetter()) {
// Reading this property triggers the modify request, and the returned text is always empty.
SendMod();
return
"";
} else return base.GetOrSetField(setting);
}
public override void SendMod() {
// For the modify request, slots 6, 7 and 8 become site, date and reference number. The finally
// block restores date, reference number and site even if base.SendMod throws, so later requests
// see the original order.
try {
Fields[7] = txnDate;
Fields[8] = refNumber;
Fields[6] = inventorySiteRef;
base.SendMod();
} finally {
Fields[6] = txnDate;
Fields[7] = refNumber;
Fields[8] = inventorySiteRef;
}
}
}
}
