// Written from its callers (absent from the part): the estimate engine the Estimate component creates,
// a customer sales document shaped like CreditMemo and Invoice, with the estimate lines
// (MarkupLineItem) and the estimate-only fields (IsActive, TotalAmount). The component reads and sets
// its fields under names of its own, several of which hide SalesDocument and QbRequestBase names.
namespace App.Transactions {
	/// <summary>The estimate line group: each line read or added is a MarkupLineItem.</summary>
	internal sealed class EstimateLineList : XmlElementField {
		internal EstimateLineList(object owner, string lineTag, string groupTag, string retTag, string groupRetTag, int addMode, int modMode, int queryMode) : base(owner, lineTag, groupTag, retTag, groupRetTag, addMode, modMode, queryMode) { }

		public override void AddLine(string value) {
			if (Lines == null) Lines = new NativeList();
			Lines.Add(new MarkupLineItem(value));
		}
	}

	internal sealed class Estimate : CustomerSalesDocument {
		internal BoolField2 IsActiveField;
		internal AmountField TotalAmountField;
		internal EstimateLineList EstimateLines;

		internal override string ObjectName() {
			return "Estimate";
		}

		internal override int GetLineIndex() {
			// The slot of EstimateLines in the field table.
			return 35;
		}

		internal override int GetParentIndex() {
			return -1;
		}

		protected internal override void ResetState() {
			base.ResetState();
			this.Fields = new QbField[36];
			this.FieldCount = 36;
			this.IsActiveField = new BoolField2(this, true, "IsActive", "IsActive", 1, 1, 2);
			this.TotalAmountField = new AmountField(this, "", "TotalAmount", "TotalAmount", 2, 2, 0);
			// The inherited AccountRef slot carries TemplateRef, as on the credit memo and invoice.
			this.AccountRef = new ReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
			this.AccountRef.SetRequiredVersion("3.0");
			this.LinkedTxns = new TextElementList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			this.EstimateLines = new EstimateLineList(this, "EstimateLine", "EstimateLineGroup", "EstimateLineRet", "EstimateLineGroupRet", 1, 1, 2);
			// Slots follow the element order of an estimate.
			this.Fields[0] = this.TxnId;
			this.Fields[1] = this.TimeCreated;
			this.Fields[2] = this.TimeModified;
			this.Fields[3] = this.EditSequence;
			this.Fields[4] = this.TransactionNumber;
			this.Fields[5] = this.Customer;
			this.Fields[6] = this.Class;
			this.Fields[7] = this.AccountRef;
			this.Fields[8] = this.TransactionDate;
			this.Fields[9] = this.RefNumber;
			this.Fields[10] = this.BillingAddress;
			this.Fields[11] = this.BillAddressBlock;
			this.Fields[12] = this.ShippingAddress;
			this.Fields[13] = this.ShipAddressBlock;
			this.Fields[14] = this.IsActiveField;
			this.Fields[15] = base.PoNumber;
			this.Fields[16] = this.Terms;
			this.Fields[17] = this.DueDate;
			this.Fields[18] = this.SalesRep;
			this.Fields[19] = this.Fob;
			this.Fields[20] = base.Subtotal;
			this.Fields[21] = this.TaxItem;
			this.Fields[22] = this.SalesTaxPercentage;
			this.Fields[23] = this.SalesTaxTotal;
			this.Fields[24] = this.TotalAmountField;
			this.Fields[25] = this.Currency;
			this.Fields[26] = this.ExchangeRate;
			this.Fields[27] = this.Memo;
			this.Fields[28] = this.CustomerMessage;
			this.Fields[29] = this.IsToBeEmailed;
			this.Fields[30] = this.IsTaxIncluded;
			this.Fields[31] = this.CustomerSalesTax;
			this.Fields[32] = this.Other;
			this.Fields[33] = this.Total;
			this.Fields[34] = this.LinkedTxns;
			this.Fields[35] = this.EstimateLines;
		}

		public Estimate(object aa, object ab) :
				base(ab) {
			if ((aa is IDataReceiver)) {
				this.Events = ((IDataReceiver)(aa));
			}
			ResetState();
		}

		/// <summary>Estimates can be modified; the base refuses every update.</summary>
		protected internal override void ThrowUpdateUnsupported() {
		}

		public override NativeList GetLineItems() {
			return this.EstimateLines.GetLines();
		}

		public NativeList GetLinkedTransactions() {
			return this.LinkedTxns.GetLines();
		}

		public string TotalAmount() {
			return this.TotalAmountField.GetText();
		}

		public new string GetBillingAddress() {
			return this.BillingAddress.GetAddressXml();
		}

		public new void SetBillingAddress(string aa) {
			this.BillingAddress.SetAddress(aa);
		}

		public new string GetCustomerId() {
			return this.Customer.GetListId();
		}

		public void SetCustomerListId(string aa) {
			this.Customer.SetListId(aa);
		}

		public new string GetCustomerName() {
			return this.Customer.GetFullName();
		}

		public new void SetCustomerName(string aa) {
			this.Customer.SetFullName(aa);
		}

		public string GetCustomerMessageId() {
			return this.CustomerMessage.GetListId();
		}

		public new void SetCustomerMessageId(string aa) {
			this.CustomerMessage.SetListId(aa);
		}

		public string GetCustomerMessageName() {
			return this.CustomerMessage.GetFullName();
		}

		public new void SetCustomerMessageName(string aa) {
			this.CustomerMessage.SetFullName(aa);
		}

		public void SetDueDate(string aa) {
			this.DueDate.AssignValue(aa);
		}

		public bool IsActive() {
			return this.IsActiveField.GetFlag();
		}

		public void SetIsActive(bool aa) {
			this.IsActiveField.SetFlag(aa);
		}

		public new string GetMemo() {
			return this.Memo.GetText();
		}

		public new string PoNumber() {
			return base.PoNumber.GetText();
		}

		public void SetPoNumber(string aa) {
			base.PoNumber.AssignValue(aa);
		}

		public new string GetResponseXml() {
			return ((QbRequestBase)(this)).GetResponseXml();
		}

		public new string GetTxnId() {
			return this.TxnId.GetText();
		}

		public new string GetRefNumber() {
			return this.RefNumber.GetText();
		}

		public void SetRefNumber(string aa) {
			this.RefNumber.AssignValue(aa);
		}

		public string GetSalesRepId() {
			return this.SalesRep.GetListId();
		}

		public void SetSalesRepListId(string aa) {
			this.SalesRep.SetListId(aa);
		}

		public string GetSalesRepName() {
			return this.SalesRep.GetFullName();
		}

		public void SetSalesRepFullName(string aa) {
			this.SalesRep.SetFullName(aa);
		}

		public new string GetSalesTaxTotal() {
			return this.SalesTaxTotal.GetText();
		}

		public new string Subtotal() {
			return base.Subtotal.GetText();
		}

		public new string GetTaxItemId() {
			return this.TaxItem.GetListId();
		}

		public new void SetTaxItemId(string aa) {
			this.TaxItem.SetListId(aa);
		}

		public new string GetTaxItemName() {
			return this.TaxItem.GetFullName();
		}

		public void SetTaxItemFullName(string aa) {
			this.TaxItem.SetFullName(aa);
		}

		public string GetTermsId() {
			return this.Terms.GetListId();
		}

		public void SetTermsListId(string aa) {
			this.Terms.SetListId(aa);
		}

		public string GetTermsName() {
			return this.Terms.GetFullName();
		}

		public void SetTermsFullName(string aa) {
			this.Terms.SetFullName(aa);
		}

		public new string GetTransactionDate() {
			return this.TransactionDate.GetText();
		}

		public void SetTransactionDate(string aa) {
			this.TransactionDate.AssignValue(aa);
		}

		public new void ProcessResponse(string aa) {
			((QbRequestBase)(this)).ProcessResponse(aa);
		}
	}
}
