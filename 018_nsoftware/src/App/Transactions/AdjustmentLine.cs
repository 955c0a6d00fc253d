/*
 * Models one line of an inventory adjustment. It holds item, site location, quantity, value, lot
 * and serial fields as child fields and turns them into request XML. InitFields creates the twelve
 * children, registers them in a fixed order and ties several to minimum QBXML versions; the
 * getters and setters forward to those children. BuildXml writes a modify element when
 * CurrentOperation is 1, and otherwise an add element that wraps its details in at most one
 * adjustment kind. In these checks a true IsEmpty() result is what lets a field be written, and a
 * false one on a required field raises status 201.
 */
namespace App.Transactions {
using System;
internal sealed class AdjustmentLine : AddModField,
System.ICloneable {
TextField lotNumber;
TextField serialNumber;
TextField addSerialNumber;
TextField removeSerialNumber;
TextField serialNumberAddedOrRemoved;
ReferenceField itemRef;
ReferenceField inventorySiteLocationRef;
RateField newQuantity;
RateField quantityDifference;
AmountField newValue;
AmountField valueDifference;
public AdjustmentLine() : base() {
this.Initialize("AdjustmentLine", 1, 1, 2);
}
public AdjustmentLine(string value) : base() {
// Initialize runs before SetValue, so the line is set up before the given text is loaded into it.
this.Initialize("AdjustmentLine", 1, 1, 2);
this.SetValue(value);
}
public object Clone() {
// MemberwiseClone is a shallow copy, so the clone shares the same child field objects as this
// line.
return this.MemberwiseClone();
}
public override string GetTagBase() {
return "AdjustmentLineRet";
}
protected internal override void InitFields() {
// The line id is stored in the inherited DateField slot, and the modify path of BuildXml requires
// it.
base.DateField = new TextField(null, "", "LineId", "TxnLineID", 2,
0, 0);
itemRef = new ReferenceField(null, "", "Item", "ItemRef", 0, 1, 2);
inventorySiteLocationRef = new ReferenceField(null,
"", "InventorySiteLocation", "InventorySiteLocationRef", 1, 1, 2);
newQuantity = new RateField(null, "", "NewQuantity", "NewQuantity", 1, 2, 1);
newValue = new AmountField(null,
"", "NewValue", "NewValue", 1, 2, 1);
lotNumber = new TextField(null, "", "LotNumber",
"LotNumber", 1, 1, 2);
quantityDifference = new RateField(null, "", "QuantityDifference",
"QuantityDifference", 1, 1, 2);
valueDifference = new AmountField(null, "", "ValueDifference",
"ValueDifference", 1, 1, 2);
serialNumber = new TextField(null, "", "SerialNumber",
"SerialNumber", 1, 1, 2);
addSerialNumber = new TextField(null, "", "AddSerialNumber",
"AddSerialNumber", 1, 2, 1);
removeSerialNumber = new TextField(null, "", "RemoveSerialNumber",
"RemoveSerialNumber", 1, 2, 1);
serialNumberAddedOrRemoved = new TextField(null, "", "SerialNumberAddedOrRemoved",
"SerialNumberAddedOrRemoved", 1, 1, 0);
// There are twelve slots, one for each child appended below, and the children are held in Children
// in this order.
this.Children = new QbField[12];
ChildCount = 0;
this.Children[ChildCount++] = base.DateField;
this.Children[ChildCount++] = itemRef;
this.
Children[ChildCount++] = inventorySiteLocationRef;
this.Children[ChildCount++] = newQuantity;
this.Children[ChildCount++] = newValue;
this.Children[ChildCount++] = lotNumber;
this.Children[ChildCount++] = quantityDifference;
this.Children[ChildCount++] =
valueDifference;
this.Children[ChildCount++] = serialNumber;
this.Children[ChildCount++] = addSerialNumber;
this.
Children[ChildCount++] = removeSerialNumber;
this.Children[ChildCount++] = serialNumberAddedOrRemoved;
// Version gates: the quantity and value differences need 10.0, the lot and serial fields need
// 11.0, and the site location needs 12.0.
quantityDifference.SetRequiredVersion("10.0");
valueDifference.SetRequiredVersion("10.0");
inventorySiteLocationRef.SetRequiredVersion("12.0");
lotNumber.SetRequiredVersion("11.0");
serialNumber.SetRequiredVersion("11.0");
addSerialNumber.SetRequiredVersion("11.0");
removeSerialNumber.SetRequiredVersion("11.0");
serialNumberAddedOrRemoved.SetRequiredVersion("11.0");
}
public string GetItemListId() {
return itemRef.GetListId();
}
public string GetItemFullName() {
return itemRef.GetFullName();
}
public string GetInventorySiteLocationListId() {
return inventorySiteLocationRef.GetListId();
}
public string GetInventorySiteLocationFullName() {
return inventorySiteLocationRef.GetFullName();
}
public string GetQuantityDifference() {
return quantityDifference.GetRate();
}
public string GetValueDifference() {
return valueDifference.GetText();
}
public string GetNewValue() {
return newValue.GetText();
}
public string GetNewQuantity() {
return newQuantity.GetRate();
}
public string GetLotNumber() {
return lotNumber.GetText();
}
public string
GetSerialNumber() {
return serialNumber.GetText();
}
public string GetSerialNumberAddedOrRemoved() {
return serialNumberAddedOrRemoved.GetText();
}
public void SetItemListId(string
value) {
itemRef.SetListId(value);
}
public void SetItemFullName(string value) {
itemRef.SetFullName(value);
}
public void SetInventorySiteLocationListId(string value) {
inventorySiteLocationRef.SetListId(value);
}
public void SetInventorySiteLocationFullName(string value) {
inventorySiteLocationRef.SetFullName(value);
}
public void SetLotNumber(string value) {
lotNumber.AssignValue(value);
}
public void SetAddSerialNumber(string value) {
addSerialNumber.AssignValue(value);
}
public void SetRemoveSerialNumber(string value) {
removeSerialNumber.AssignValue(value);
}
public void SetSerialNumber(string value) {
serialNumber.AssignValue(value);
}
public void SetValueDifference(string value) {
valueDifference.SetText(value);
}
public void SetQuantityDifference(string value) {
// Quantity is given either as a new total or as a difference, and setting one clears the other, so
// the last setter called wins. For example, SetNewQuantity("5") followed by
// SetQuantityDifference("2") leaves only the difference of 2.
newQuantity.AssignRate("");
quantityDifference.AssignRate(value);
}
public void SetNewValue(string value) {
// Clears valueDifference, so a new value replaces any difference set earlier.
valueDifference.SetText("");
newValue.SetText(value);
}
public void SetNewQuantity(string value) {
quantityDifference.AssignRate("");
newQuantity.AssignRate(value);
}
internal override string BuildXml() {
XmlBuilder builder = new XmlBuilder();
// Modify path: only the line id, the serial or lot number, the site location and the two
// differences are written. The item, new quantity and new value are not part of a line modify.
if (CurrentOperation == 1) {
builder.Append(this.OpenModTag());
// The line id is required here; a false IsEmpty() throws before any other child is appended.
if (base.DateField.IsEmpty()) builder.Append(base.DateField.BuildXml());
else throw new QbStatus(201, "Required field Adjustment LineId not specified.");
// Serial number takes precedence, and the lot number is only considered when the serial number
// cannot be emitted for this operation.
if (serialNumber.CanEmit(CurrentOperation)) builder.Append(serialNumber.BuildXml());
else if (lotNumber.IsEmpty()) builder.Append(lotNumber.BuildXml());
if (inventorySiteLocationRef.CanEmit(CurrentOperation)) builder.Append
(inventorySiteLocationRef.BuildXml());
if (quantityDifference.IsEmpty()) builder.Append(quantityDifference.BuildXml());
if (valueDifference.IsEmpty()) builder.Append(valueDifference.BuildXml());
builder.Append(this.CloseModTag());
}
else {
builder.Append(this.OpenTag());
// ItemRef is required on the add path; without it, status 201 is thrown.
if (itemRef.IsEmpty()) builder.Append(itemRef.BuildXml());
else throw new QbStatus(201, "Required field Adjustment ItemRef not specified.");
// A value adjustment is chosen first whenever a value difference can be emitted or a new value is
// held, so it wins over any serial, quantity or lot settings that are also present. Inside it, new
// quantity is preferred over quantity difference, and value difference over new value.
if (valueDifference.CanEmit(CurrentOperation) || newValue.IsEmpty()) {
builder.Append("<ValueAdjustment>");
if (newQuantity.IsEmpty()) builder.Append(newQuantity.BuildXml());
else if (quantityDifference.
CanEmit(CurrentOperation)) builder.Append(quantityDifference.BuildXml());
if (valueDifference.CanEmit(CurrentOperation)) builder.Append(valueDifference.BuildXml());
else builder.Append(newValue.
BuildXml());
builder.Append("</ValueAdjustment>");
} else if (addSerialNumber.CanEmit(CurrentOperation) || removeSerialNumber.CanEmit(CurrentOperation)) {
builder.Append(
"<SerialNumberAdjustment>");
// Only one serial number goes out: the added one if it is held, otherwise the removed one.
if (addSerialNumber.IsEmpty()) builder.Append(addSerialNumber.BuildXml());
else builder.Append(removeSerialNumber.BuildXml());
if (inventorySiteLocationRef.CanEmit(CurrentOperation)) builder.Append
(inventorySiteLocationRef.BuildXml());
builder.Append("</SerialNumberAdjustment>");
} else if (newQuantity.IsEmpty() || quantityDifference.IsEmpty
()) {
// Reached when either quantity field is held. New quantity wins over the difference, and serial
// number wins over lot number.
builder.Append("<QuantityAdjustment>");
if (!newQuantity.IsEmpty() && !quantityDifference.IsEmpty()) throw new QbStatus(201, "You must set a NewValue, ValueDifference, NewQuantity, or QuantityDifference for each adjustment line.");
if (newQuantity.IsEmpty()) builder.Append(newQuantity.BuildXml());
else if (quantityDifference.IsEmpty()) builder.Append(quantityDifference.BuildXml());
if (serialNumber.CanEmit(CurrentOperation)) builder.Append(serialNumber.BuildXml());
else if (lotNumber.CanEmit(CurrentOperation)) builder.Append
(lotNumber.BuildXml());
if (inventorySiteLocationRef.CanEmit(CurrentOperation)) builder.Append(inventorySiteLocationRef.BuildXml());
builder.Append("</QuantityAdjustment>");
} else if (lotNumber.IsEmpty()) {
// Lot-only adjustment, used when no value, serial or quantity setting selected an earlier branch.
// If the lot number is not held either, the add element contains only the item reference.
builder.Append("<LotNumberAdjustment>");
builder.Append(lotNumber.BuildXml());
if (inventorySiteLocationRef.CanEmit(CurrentOperation)) builder.Append(inventorySiteLocationRef.BuildXml());
builder.Append("</LotNumberAdjustment>");
}
builder.Append(this.CloseTag());
}
return builder.ToXml();
}
}
}
