// Written from its callers (absent from the part): the invoice engine the Invoice component creates,
// a customer sales document shaped like CreditMemo, with the invoice lines (InvoiceLineLink) and the
// invoice-only fields: finance charge, applied amount, balance remaining, paid flag, template and the
// transactions to link.
namespace App.Transactions {
	/// <summary>The invoice line group: each line read or added is an InvoiceLineLink.</summary>
	internal sealed class InvoiceLineList : XmlElementField {
		internal InvoiceLineList(object owner, string lineTag, string groupTag, string retTag, string groupRetTag, int addMode, int modMode, int queryMode) : base(owner, lineTag, groupTag, retTag, groupRetTag, addMode, modMode, queryMode) { }

		public override void AddLine(string value) {
			if (Lines == null) Lines = new NativeList();
			Lines.Add(new InvoiceLineLink(value));
		}
	}

	internal sealed class Invoice : CustomerSalesDocument {
		internal BoolField FinanceCharge;
		internal AmountField AppliedAmount;
		internal AmountField BalanceRemaining;
		internal BoolField2 IsPaid;
		internal LinkToTxnIdList LinkToTxnIds;
		internal InvoiceLineList InvoiceLines;

		internal override string ObjectName() {
			return "Invoice";
		}

		internal override int GetLineIndex() {
			// The slot of InvoiceLines in the field table.
			return 44;
		}

		internal override int GetParentIndex() {
			return -1;
		}

		protected internal override void ResetState() {
			base.ResetState();
			this.Fields = new QbField[45];
			this.FieldCount = 45;
			this.FinanceCharge = new BoolField(this, 0, "IsFinanceCharge", "IsFinanceCharge", 1, 1, 2);
			this.AppliedAmount = new AmountField(this, "", "AppliedAmount", "AppliedAmount", 2, 2, 0);
			this.BalanceRemaining = new AmountField(this, "", "BalanceRemaining", "BalanceRemaining", 2, 2, 0);
			this.IsPaid = new BoolField2(this, false, "IsPaid", "IsPaid", 2, 2, 0);
			// The inherited AccountRef slot carries TemplateRef, as on the credit memo.
			this.AccountRef = new ReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
			this.AccountRef.SetRequiredVersion("3.0");
			this.LinkToTxnIds = new LinkToTxnIdList(this, "", "LinkToTxnId", "LinkToTxnID", "", 1, 2, 2);
			this.LinkedTxns = new TextElementList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			this.InvoiceLines = new InvoiceLineList(this, "InvoiceLine", "InvoiceLineGroup", "InvoiceLineRet", "InvoiceLineGroupRet", 1, 1, 2);
			// Slots follow the element order of an invoice.
			this.Fields[0] = this.TxnId;
			this.Fields[1] = this.TimeCreated;
			this.Fields[2] = this.TimeModified;
			this.Fields[3] = this.EditSequence;
			this.Fields[4] = this.TransactionNumber;
			this.Fields[5] = this.Customer;
			this.Fields[6] = this.Class;
			this.Fields[7] = this.ArAccount;
			this.Fields[8] = this.AccountRef;
			this.Fields[9] = this.TransactionDate;
			this.Fields[10] = this.RefNumber;
			this.Fields[11] = this.BillingAddress;
			this.Fields[12] = this.BillAddressBlock;
			this.Fields[13] = this.ShippingAddress;
			this.Fields[14] = this.ShipAddressBlock;
			this.Fields[15] = this.IsPending3;
			this.Fields[16] = this.FinanceCharge;
			this.Fields[17] = this.PoNumber;
			this.Fields[18] = this.Terms;
			this.Fields[19] = this.DueDate;
			this.Fields[20] = this.SalesRep;
			this.Fields[21] = this.Fob;
			this.Fields[22] = this.ShipDate;
			this.Fields[23] = this.ShipMethod;
			this.Fields[24] = this.Subtotal;
			this.Fields[25] = this.TaxItem;
			this.Fields[26] = this.SalesTaxPercentage;
			this.Fields[27] = this.SalesTaxTotal;
			this.Fields[28] = this.AppliedAmount;
			this.Fields[29] = this.BalanceRemaining;
			this.Fields[30] = this.Currency;
			this.Fields[31] = this.ExchangeRate;
			this.Fields[32] = this.Memo;
			this.Fields[33] = this.IsPaid;
			this.Fields[34] = this.CustomerMessage;
			this.Fields[35] = this.IsToBePrinted;
			this.Fields[36] = this.IsToBeEmailed;
			this.Fields[37] = this.IsTaxIncluded;
			this.Fields[38] = this.CustomerSalesTax;
			this.Fields[39] = this.Other;
			this.Fields[40] = this.Total;
			this.Fields[41] = this.Balance;
			this.Fields[42] = this.LinkToTxnIds;
			this.Fields[43] = this.LinkedTxns;
			this.Fields[44] = this.InvoiceLines;
		}

		public Invoice(object aa, object ab) :
				base(ab) {
			if ((aa is IDataReceiver)) {
				this.Events = ((IDataReceiver)(aa));
			}
			ResetState();
		}

		public override NativeList GetLineItems() {
			return this.InvoiceLines.GetLines();
		}

		public NativeList GetLinkedTransactions() {
			return this.LinkedTxns.GetLines();
		}

		public string GetAppliedAmount() {
			return this.AppliedAmount.GetText();
		}

		public string GetBalanceRemaining() {
			return this.BalanceRemaining.GetText();
		}

		public int GetFinanceCharge() {
			return this.FinanceCharge.GetState();
		}

		public void SetFinanceCharge(int aa) {
			this.FinanceCharge.SetState(aa);
		}

		public bool GetIsPaid() {
			return this.IsPaid.GetFlag();
		}

		public string GetLinkToTxnId() {
			return this.LinkToTxnIds.GetCurrentValue();
		}

		public void SetLinkToTxnId(string aa) {
			this.LinkToTxnIds.SetCurrentValue(aa);
		}

		public string GetTemplateId() {
			return this.AccountRef.GetListId();
		}

		public void SetTemplateName(string aa) {
			this.AccountRef.SetFullName(aa);
		}

		public string GetTemplateName() {
			return this.AccountRef.GetFullName();
		}

		public void SetTemplateId(string aa) {
			this.AccountRef.SetListId(aa);
		}
	}
}
