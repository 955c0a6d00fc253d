// Written from its caller (absent from the part): the purchase-order engine the Purchaseorder component
// creates. A purchase order is a transaction to a vendor, built like the other TransactionOperation
// engines (StatementCharge, SalesOrder): its fields in element order, its lines in a TL group of
// PurchaseOrderLine, and the linked transactions.
namespace App.Transactions {
	internal sealed class RequestEngine2 : TransactionOperation {
		internal TextField txnId;
		internal TextField timeCreated;
		internal TextField timeModified;
		internal TextField editSequence;
		internal IntField txnNumber;
		internal ReferenceField vendorRef;
		internal ReferenceField shipToRef;
		internal DateField transactionDate;
		internal TextField refNumber;
		internal AddressBlock vendorAddress;
		internal AddressBlock shipAddress;
		internal ReferenceField termsRef;
		internal DateField dueDate;
		internal DateField expectedDate;
		internal ReferenceField shipMethodRef;
		internal AmountField totalAmount;
		internal TextField memo;
		internal TextField vendorMessage;
		internal BoolField2 isToBePrinted;
		internal BoolField manuallyClosed;
		internal BoolField2 isFullyReceived;
		internal TextField other1;
		internal TextField other2;
		internal TL lines;

		internal override int GetParentIndex() {
			return -1;
		}

		internal override int GetLineIndex() {
			// The slot of the lines in the field table.
			return 23;
		}

		internal override string ObjectName() {
			return "PurchaseOrder";
		}

		public RequestEngine2(object eventSink, object context) : base(context) {
			if (eventSink is IDataReceiver)
				base.Events = (IDataReceiver)eventSink;
			this.ResetState();
		}

		protected internal override void ResetState() {
			txnId = new TextField(this, "", "Id", "TxnID", 2, 0, 2);
			timeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			timeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			editSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
			txnNumber = new IntField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
			vendorRef = new ReferenceField(this, "", "Vendor", "VendorRef", 1, 1, 2);
			shipToRef = new ReferenceField(this, "", "ShipToEntity", "ShipToEntityRef", 1, 1, 2);
			transactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
			refNumber = new TextField(this, "", "RefNumber", "RefNumber", 1, 1, 2);
			vendorAddress = new AddressBlock(this, "", "VendorAddress", "VendorAddress", 1, 1, 2);
			shipAddress = new AddressBlock(this, "", "ShipAddress", "ShipAddress", 1, 1, 2);
			termsRef = new ReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
			dueDate = new DateField(this, "", "DueDate", "DueDate", 1, 1, 2);
			expectedDate = new DateField(this, "", "ExpectedDate", "ExpectedDate", 1, 1, 2);
			shipMethodRef = new ReferenceField(this, "", "ShipMethod", "ShipMethodRef", 1, 1, 2);
			totalAmount = new AmountField(this, "", "TotalAmount", "TotalAmount", 2, 2, 0);
			memo = new TextField(this, "", "Memo", "Memo", 1, 1, 2);
			vendorMessage = new TextField(this, "", "VendorMessage", "VendorMsg", 1, 1, 2);
			isToBePrinted = new BoolField2(this, false, "IsToBePrinted", "IsToBePrinted", 1, 1, 2);
			manuallyClosed = new BoolField(this, 0, "IsManuallyClosed", "IsManuallyClosed", 2, 1, 2);
			isFullyReceived = new BoolField2(this, false, "IsFullyReceived", "IsFullyReceived", 2, 2, 0);
			other1 = new TextField(this, "", "Other1", "Other1", 1, 1, 2);
			other2 = new TextField(this, "", "Other2", "Other2", 1, 1, 2);
			lines = new TL(this, "PurchaseOrderLine", "PurchaseOrderLineGroup", "PurchaseOrderLineRet", "PurchaseOrderLineGroupRet", 1, 1, 2);
			base.LinkedTxns = new TextElementList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			shipToRef.SetRequiredVersion("2.1");
			other1.SetRequiredVersion("6.0");
			other2.SetRequiredVersion("6.0");
			QbField[] all = { txnId, timeCreated, timeModified, editSequence, txnNumber, vendorRef, shipToRef, transactionDate, refNumber,
				vendorAddress, shipAddress, termsRef, dueDate, expectedDate, shipMethodRef, totalAmount, memo, vendorMessage, isToBePrinted,
				manuallyClosed, isFullyReceived, other1, other2, lines };
			base.Fields = all;
			base.FieldCount = all.Length;
		}

		/// <summary>Purchase orders can be modified from qbXML 2.1 on.</summary>
		protected internal override void ThrowUpdateUnsupported() {
			if (!IsVersionSupported("2.1"))
				throw new QbStatus(752, "QBXMLVersion must be 2.1 or higher to modify Purchase Orders.");
		}

		public NativeList GetLineItems() { return lines.GetLines(); }
		public NativeList GetLinkedTxns() { return LinkedTxns.GetLines(); }
		public string GetRefId() { return txnId.GetText(); }
		public string GetDueDate() { return dueDate.GetText(); }
		public void SetDueDate(string value) { dueDate.AssignValue(value); }
		public string GetExpectedDate() { return expectedDate.GetText(); }
		public void SetExpectedDate(string value) { expectedDate.AssignValue(value); }
		public bool GetIsFullyReceived() { return isFullyReceived.GetFlag(); }
		public bool GetIsToBePrinted() { return isToBePrinted.GetFlag(); }
		public void SetIsToBePrinted(bool value) { isToBePrinted.SetFlag(value); }
		public int GetManuallyClosed() { return manuallyClosed.GetState(); }
		public void SetManuallyClosed(int value) { manuallyClosed.SetState(value); }
		public string GetMemo() { return memo.GetText(); }
		public void SetMemo(string value) { memo.AssignValue(value); }
		public string GetOther1() { return other1.GetText(); }
		public void SetOther1(string value) { other1.AssignValue(value); }
		public string GetOther2() { return other2.GetText(); }
		public void SetOther2(string value) { other2.AssignValue(value); }
		public string GetRefNumber() { return refNumber.GetText(); }
		public void SetRefNumber(string value) { refNumber.AssignValue(value); }
		public string GetShipMethodId() { return shipMethodRef.GetListId(); }
		public void SetShipMethodId(string value) { shipMethodRef.SetListId(value); }
		public string GetShipMethodName() { return shipMethodRef.GetFullName(); }
		public void SetShipMethodName(string value) { shipMethodRef.SetFullName(value); }
		public string GetShippingAddress() { return shipAddress.GetAddressXml(); }
		public void SetShippingAddress(string value) { shipAddress.SetAddress(value); }
		public string GetShipToId() { return shipToRef.GetListId(); }
		public void SetShipToId(string value) { shipToRef.SetListId(value); }
		public string GetShipToName() { return shipToRef.GetFullName(); }
		public void SetShipToName(string value) { shipToRef.SetFullName(value); }
		public string GetTermsId() { return termsRef.GetListId(); }
		public void SetTermsId(string value) { termsRef.SetListId(value); }
		public string GetTermsName() { return termsRef.GetFullName(); }
		public void SetTermsName(string value) { termsRef.SetFullName(value); }
		public string GetTotalAmount() { return totalAmount.GetText(); }
		public string GetTransactionDate() { return transactionDate.GetText(); }
		public void SetTransactionDate(string value) { transactionDate.AssignValue(value); }
		public string GetVendorAddress() { return vendorAddress.GetAddressXml(); }
		public void SetVendorAddress(string value) { vendorAddress.SetAddress(value); }
		public string GetVendorId() { return vendorRef.GetListId(); }
		public void SetVendorId(string value) { vendorRef.SetListId(value); }
		public string GetVendorMessage() { return vendorMessage.GetText(); }
		public void SetVendorMessage(string value) { vendorMessage.AssignValue(value); }
		public string GetVendorName() { return vendorRef.GetFullName(); }
		public void SetVendorName(string value) { vendorRef.SetFullName(value); }
	}
}
