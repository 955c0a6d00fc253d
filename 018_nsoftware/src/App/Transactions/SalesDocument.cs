/*
 * Defines the fields of sales transactions and of the credit memo built on them, plus line-group
 * lists for ship-to addresses and additional notes. SalesDocument.ResetState creates the shared
 * header fields and attaches version gates and include modes. CustomerSalesDocument and CreditMemo
 * each call their base ResetState first, then add their own fields, and CreditMemo places all of
 * them in a 43-slot Fields array. Named property access goes through GetOrSetField, where each
 * class handles a few names and passes the rest to its base. The list classes create their
 * children lazily and build XML by joining the output of each child.
 */
namespace App.Transactions {
	using System;
	
	
	/// <summary>
	/// Abstract base for sales documents. Every field stays null until ResetState runs, and the
	/// CreditMemo constructor calls it only after base construction. Customer is declared here but
	/// first created in CustomerSalesDocument.ResetState.
	/// </summary>
	internal abstract class SalesDocument : ExpenseTransactionBase {
		
		/// <summary>Transaction's unique identifier</summary>
		internal TextField TxnId;
		
		/// <summary>Transaction number</summary>
		internal IntField TransactionNumber;
		
		/// <summary>Time and date when the transaction was created</summary>
		internal TextField TimeCreated;
		
		/// <summary>Time and date when the transaction was last modified</summary>
		internal TextField TimeModified;
		
		/// <summary>Editing sequence number</summary>
		internal TextField EditSequence;
		
		/// <summary>Customer</summary>
		internal ReferenceField Customer;
		
		/// <summary>External reference number</summary>
		internal TextField RefNumber;
		
		/// <summary>Transaction date</summary>
		internal DateField TransactionDate;
		
		/// <summary>Ship date</summary>
		internal DateField ShipDate;
		
		/// <summary>Due date</summary>
		internal DateField DueDate;
		
		/// <summary>Shipping Address</summary>
		internal AddressBlock ShippingAddress;
		
		/// <summary>Billing Address</summary>
		internal AddressBlock BillingAddress;
		
		/// <summary>Intended shipping agent</summary>
		internal ReferenceField ShipMethod;
		
		/// <summary>
		/// Read-only subtotal amount. It is created with the same numeric arguments as
		/// SalesTaxTotal, and a credit memo stores it in Fields slot 21.
		/// </summary>
		internal AmountField Subtotal;
		
		/// <summary>Sales tax item</summary>
		internal ReferenceField TaxItem;
		
		/// <summary>Sales Tax</summary>
		internal AmountField SalesTaxTotal;
		
		/// <summary>User-supplied description added at user's discretion</summary>
		internal TextField Memo;
		
		/// <summary>Customer message</summary>
		internal ReferenceField CustomerMessage;
		
		/// <summary>Determines if the transaction is to be printed
		/// </summary>
		internal BoolField2 IsToBePrinted;
		
		/// <summary>Sales representative</summary>
		internal ReferenceField SalesRep;
		
		/// <summary>Sales tax code</summary>
		internal ReferenceField CustomerSalesTax;
		
		/// <summary>
		/// Sales tax rate. ResetState gives it the "EXCLUDE" include mode, as it does for TaxItem
		/// and SalesTaxTotal.
		/// </summary>
		internal RateField SalesTaxPercentage;
		
		/// <summary>Free On Board site</summary>
		internal TextField Fob;
		
		/// <summary>
		/// Class reference. It has no Get/Set pair in this class, and a credit memo stores it in
		/// Fields slot 6.
		/// </summary>
		internal ReferenceField Class;
		
		/// <summary>
		/// Billing address block, kept apart from BillingAddress. ResetState gives it required
		/// version 6.0, and a credit memo stores it in slot 41.
		/// </summary>
		internal AddressBlock BillAddressBlock;
		
		/// <summary>
		/// Shipping address block, kept apart from ShippingAddress. It has required version 6.0 and
		/// goes in credit memo slot 42.
		/// </summary>
		internal AddressBlock ShipAddressBlock;
		
		/// <summary>
		/// Given required version 6.0 and flagged in ResetState. GetOrSetField also reads and
		/// writes it under the name "IsToBeEmailed".
		/// </summary>
		internal BoolField2 IsToBeEmailed;
		
		/// <summary>
		/// Given required version 6.0 and flagged in ResetState. A credit memo stores it in slot
		/// 30.
		/// </summary>
		internal BoolField2 IsTaxIncluded;
		
		/// <summary>
		/// Currency reference with required version 8.0, flagged in ResetState. A credit memo
		/// stores it in slot 40.
		/// </summary>
		internal ReferenceField Currency;
		
		/// <summary>
		/// Given required version 6.0 in ResetState. A credit memo stores it in slot 32.
		/// </summary>
		internal TextField Other;
		
		/// <summary>
		/// Only forwards aa to the base class and creates no fields. A concrete subclass
		/// constructor must call ResetState before any accessor is used.
		/// </summary>
		public SalesDocument(object aa) : 
				base(aa) {
		}
		
		/// <summary>
		/// Builds every header field anew, so any value held before this call is replaced by a
		/// default. After all objects exist it attaches version gates, Flag calls and include
		/// modes. Total, Balance, ExchangeRate and ExchangeRateText are inherited members that are
		/// also assigned here.
		/// </summary>
		protected internal override void ResetState() {
			this.TxnId = new TextField(this, "", "Id", "TxnID", 2, 0, 2);
			this.TimeCreated = new TextField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			this.TimeModified = new TextField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			this.EditSequence = new TextField(this, "", "EditSequence", "EditSequence", 2, 0, 2, 0x10);
			this.TransactionNumber = new IntField(this, 0, "TransactionNumber", "TxnNumber", 2, 2, 0);
			this.RefNumber = new TextField(this, "", "RefNumber", "RefNumber", 1, 1, 2, 20);
			this.TransactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
			this.ShipDate = new DateField(this, "", "ShipDate", "ShipDate", 1, 1, 2);
			this.DueDate = new DateField(this, "", "DueDate", "DueDate", 1, 1, 2);
			this.ShippingAddress = new AddressBlock(this, "", "ShippingAddress", "ShipAddress", 1, 1, 2);
			this.BillingAddress = new AddressBlock(this, "", "BillingAddress", "BillAddress", 1, 1, 2);
			this.ShipMethod = new ReferenceField(this, "", "ShipMethod", "ShipMethodRef", 1, 1, 2);
			this.Subtotal = new AmountField(this, "", "Subtotal", "Subtotal", 2, 2, 0);
			this.SalesTaxTotal = new AmountField(this, "", "SalesTaxTotal", "SalesTaxTotal", 2, 2, 0);
			this.TaxItem = new ReferenceField(this, "", "TaxItem", "ItemSalesTaxRef", 1, 1, 2);
			this.Memo = new TextField(this, "", "Memo", "Memo", 1, 1, 2, 0xfff);
			this.CustomerMessage = new ReferenceField(this, "", "CustomerMessage", "CustomerMsgRef", 1, 1, 2);
			this.IsToBePrinted = new BoolField2(this, false, "IsToBePrinted", "IsToBePrinted", 1, 1, 2);
			this.IsToBeEmailed = new BoolField2(this, false, "IsToBeEmailed", "IsToBeEmailed", 1, 1, 2);
			this.IsTaxIncluded = new BoolField2(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
			this.SalesRep = new ReferenceField(this, "", "SalesRep", "SalesRepRef", 1, 1, 2);
			this.CustomerSalesTax = new ReferenceField(this, "", "CustomerSalesTax", "CustomerSalesTaxCodeRef", 1, 1, 2);
			this.SalesTaxPercentage = new RateField(this, "", "SalesTaxPercentage", "SalesTaxPercentage", 2, 2, 2);
			this.Fob = new TextField(this, "", "FOB", "FOB", 1, 1, 2, 13);
			this.Class = new ReferenceField(this, "", "Class", "ClassRef", 1, 1, 2);
			this.Total = new AmountField(this, "", "Tax1Total", "Tax1Total", 1, 1, 2);
			this.Balance = new AmountField(this, "", "Tax2Total", "Tax2Total", 1, 1, 2);
			this.ExchangeRateText = new TextField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			this.ExchangeRate = new RateField(this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
			this.Currency = new ReferenceField(this, "", "Currency", "CurrencyRef", 2, 2, 0);
			this.ShipAddressBlock = new AddressBlock(this, "", "ShippingAddressBlock", "ShipAddressBlock", 2, 2, 2);
			this.BillAddressBlock = new AddressBlock(this, "", "BillingAddressBlock", "BillAddressBlock", 2, 2, 2);
			this.Other = new TextField(this, "", "Other", "Other", 2, 2, 0);
			// The gate calls must come after the creations above, because each one targets an
			// object made in this method and would meet null if run earlier.
			this.ExchangeRate.SetRequiredVersion("8.0");
			((QbField)(this.ShipAddressBlock)).SetRequiredVersion("6.0");
			((QbField)(this.BillAddressBlock)).SetRequiredVersion("6.0");
			this.IsToBeEmailed.SetRequiredVersion("6.0");
			this.IsTaxIncluded.SetRequiredVersion("6.0");
			this.Other.SetRequiredVersion("6.0");
			// Total, Balance and ExchangeRateText each get a required version here and a minimum
			// version in the next three lines.
			this.Total.SetRequiredVersion("CA2.0");
			this.Balance.SetRequiredVersion("CA2.0");
			this.ExchangeRateText.SetRequiredVersion("CA2.0");
			this.Currency.SetRequiredVersion("8.0");
			this.Total.SetMinVersion("CA3.0");
			this.Balance.SetMinVersion("CA3.0");
			this.ExchangeRateText.SetMinVersion("CA3.0");
			this.IsToBeEmailed.Flag();
			this.IsTaxIncluded.Flag();
			this.Currency.Flag();
			((QbField)(this.CustomerSalesTax)).SetIncludeMode("CustomerTaxCodeRef");
			((QbField)(this.TaxItem)).SetIncludeMode("EXCLUDE");
			// TaxItem, SalesTaxTotal and SalesTaxPercentage share the "EXCLUDE" mode. TaxItem's
			// inclusion can still be changed later through the "TaxItem.AlteredByUser" name in
			// GetOrSetField.
			this.SalesTaxTotal.SetIncludeMode("EXCLUDE");
			this.SalesTaxPercentage.SetIncludeMode("EXCLUDE");
		}
		
		/// <summary>
		/// Each getter reads one field object made in ResetState. For reference fields, separate
		/// Name and Id accessors read the full name and the list id of the same reference.
		/// </summary>
		public string GetTxnId() {
			return this.TxnId.GetText();
		}
		
		/// <summary>
		/// Customer is null until CustomerSalesDocument.ResetState runs, so the customer accessors
		/// need an object of that subclass or below.
		/// </summary>
		public string GetCustomerName() {
			return this.Customer.GetFullName();
		}
		
		public string GetCustomerId() {
			return this.Customer.GetListId();
		}
		
		public string GetRefNumber() {
			return this.RefNumber.GetText();
		}
		
		public string GetTransactionDate() {
			return this.TransactionDate.GetText();
		}
		
		public string GetShipDate() {
			return this.ShipDate.GetText();
		}
		
		public string GetShipMethodName() {
			return this.ShipMethod.GetFullName();
		}
		
		public string GetShipMethodId() {
			return this.ShipMethod.GetListId();
		}
		
		public string GetDueDate() {
			return this.DueDate.GetText();
		}
		
		/// <summary>
		/// Returns the address block's XML form, not a single text value.
		/// </summary>
		public string GetShippingAddress() {
			return this.ShippingAddress.GetAddressXml();
		}
		
		public string GetBillingAddress() {
			return this.BillingAddress.GetAddressXml();
		}
		
		public string GetSubtotal() {
			return this.Subtotal.GetText();
		}
		
		public string GetTaxItemName() {
			return this.TaxItem.GetFullName();
		}
		
		public string GetTaxItemId() {
			return this.TaxItem.GetListId();
		}
		
		public string GetSalesTaxTotal() {
			return this.SalesTaxTotal.GetText();
		}
		
		public string GetMemo() {
			return this.Memo.GetText();
		}
		
		public string GetCustomerMessageName() {
			return this.CustomerMessage.GetFullName();
		}
		
		public string GetCustomerMessageId() {
			return this.CustomerMessage.GetListId();
		}
		
		public bool GetIsToBePrinted() {
			return this.IsToBePrinted.GetFlag();
		}
		
		public bool GetIsToBeEmailed() {
			return this.IsToBeEmailed.GetFlag();
		}
		
		public string GetSalesRepName() {
			return this.SalesRep.GetFullName();
		}
		
		public string GetSalesRepId() {
			return this.SalesRep.GetListId();
		}
		
		/// <summary>
		/// Each setter forwards to one field. A reference's name setter and id setter each change
		/// only one part of that reference.
		/// </summary>
		public void SetCustomerName(string aa) {
			this.Customer.SetFullName(aa);
		}
		
		public void SetCustomerId(string aa) {
			this.Customer.SetListId(aa);
		}
		
		public void SetRefNumber(string aa) {
			this.RefNumber.AssignValue(aa);
		}
		
		public void SetTransactionDate(string aa) {
			this.TransactionDate.AssignValue(aa);
		}
		
		public void SetShipDate(string aa) {
			this.ShipDate.AssignValue(aa);
		}
		
		public void SetShipMethodName(string aa) {
			this.ShipMethod.SetFullName(aa);
		}
		
		public void SetShipMethodId(string aa) {
			this.ShipMethod.SetListId(aa);
		}
		
		public void SetDueDate(string aa) {
			this.DueDate.AssignValue(aa);
		}
		
		public void SetShippingAddress(string aa) {
			this.ShippingAddress.SetAddress(aa);
		}
		
		public void SetBillingAddress(string aa) {
			this.BillingAddress.SetAddress(aa);
		}
		
		public void SetTaxItemName(string aa) {
			this.TaxItem.SetFullName(aa);
		}
		
		public void SetTaxItemId(string aa) {
			this.TaxItem.SetListId(aa);
		}
		
		public void SetMemo(string aa) {
			this.Memo.AssignValue(aa);
		}
		
		public void SetCustomerMessageName(string aa) {
			this.CustomerMessage.SetFullName(aa);
		}
		
		public void SetIsToBePrinted(bool aa) {
			this.IsToBePrinted.SetFlag(aa);
		}
		
		public void SetIsToBeEmailed(bool aa) {
			this.IsToBeEmailed.SetFlag(aa);
		}
		
		public void SetCustomerMessageId(string aa) {
			this.CustomerMessage.SetListId(aa);
		}
		
		public void SetSalesRepName(string aa) {
			this.SalesRep.SetFullName(aa);
		}
		
		public void SetSalesRepId(string aa) {
			this.SalesRep.SetListId(aa);
		}
		
		/// <summary>
		/// Handles two names itself and passes all others to the base class. A read returns the
		/// value as text, and a write returns an empty string.
		/// </summary>
		protected internal override string GetOrSetField(ConnectorSettings aa) {
			// For "IsToBeEmailed", aa.Q() chooses the branch: reading turns the flag into "True"
			// or "False", and writing stores aa.M() through SetIsToBeEmailed.
			bool ab = !aa.G("IsToBeEmailed");
			if (!ab) {
				ab = !aa.Q();
				if (!ab) {
					if (this.GetIsToBeEmailed()) {
						return "True";
					}
					else {
						return "False";
					}
				}
				else {
					this.SetIsToBeEmailed(aa.M());
				}
			}
			else {
				// "TaxItem.AlteredByUser" reads or changes whether TaxItem is included rather than
				// its value. This is how the "EXCLUDE" mode set in ResetState can be overridden.
				ab = !aa.G("TaxItem.AlteredByUser");
				if (!ab) {
					ab = !aa.Q();
					if (!ab) {
						if (this.TaxItem.IsIncluded()) {
							return "True";
						}
						else {
							return "False";
						}
					}
					else {
						this.TaxItem.SetIncluded(aa.M());
					}
				}
				else {
					// Any other name goes on to the base implementation, so names handled here
					// hide base handling of the same name.
					return base.GetOrSetField(aa);
				}
			}
			// Reached only after a write branch.
			return "";
		}
	}

	/// <summary>
	/// Adds the customer side (customer, receivables account, PO number, terms and pending flag) to
	/// the shared sales fields.
	/// </summary>
	internal abstract class CustomerSalesDocument : SalesDocument {
		
		/// <summary>
		/// Accounts-receivable reference, stored in credit memo slot 7.
		/// </summary>
		internal ReferenceField ArAccount;
		
		/// <summary>
		/// Purchase order number, stored in credit memo slot 14.
		/// </summary>
		internal TextField PoNumber;
		
		/// <summary>
		/// Payment terms reference, stored in credit memo slot 15.
		/// </summary>
		internal ReferenceField Terms;
		
		/// <summary>
		/// Pending flag, exposed as "IsPending" and stored in credit memo slot 13.
		/// </summary>
		internal BoolField2 IsPending3;
		
		public CustomerSalesDocument(object aa) : 
				base(aa) {
		}
		
		/// <summary>
		/// Calls the base first so the shared header fields exist, then creates the fields of this
		/// level. Running the steps in the other order would leave the shared fields rebuilt after
		/// these were made.
		/// </summary>
		protected internal override void ResetState() {
			base.ResetState();
			// Customer's first creation. SalesDocument's customer getters and setters depend on
			// this line.
			this.Customer = new ReferenceField(this, "", "Customer", "CustomerRef", 0, 1, 2);
			this.ArAccount = new ReferenceField(this, "", "ARAccount", "ARAccountRef", 1, 1, 2);
			this.PoNumber = new TextField(this, "", "PONumber", "PONumber", 1, 1, 2, 25);
			this.Terms = new ReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
			this.IsPending3 = new BoolField2(this, false, "IsPending", "IsPending", 1, 1, 2);
		}
		
		public string GetARAccountName() {
			return this.ArAccount.GetFullName();
		}
		
		public string GetARAccountId() {
			return this.ArAccount.GetListId();
		}
		
		public string GetPONumber() {
			return this.PoNumber.GetText();
		}
		
		public string GetTermsId() {
			return this.Terms.GetListId();
		}
		
		public string GetTermsName() {
			return this.Terms.GetFullName();
		}
		
		public bool GetIsPending() {
			return this.IsPending3.GetFlag();
		}
		
		public void SetARAccountName(string aa) {
			this.ArAccount.SetFullName(aa);
		}
		
		public void SetARAccountId(string aa) {
			this.ArAccount.SetListId(aa);
		}
		
		public void SetPONumber(string aa) {
			this.PoNumber.AssignValue(aa);
		}
		
		public void SetTermsId(string aa) {
			this.Terms.SetListId(aa);
		}
		
		public void SetTermsName(string aa) {
			this.Terms.SetFullName(aa);
		}
		
		public void SetIsPending(bool aa) {
			this.IsPending3.SetFlag(aa);
		}
	}
	
	/// <summary>
	/// Credit memo transaction. Its constructor builds the full field set, and its Fields array
	/// fixes the slot of each field.
	/// </summary>
	internal sealed class CreditMemo : CustomerSalesDocument {
		
		/// <summary>
		/// Read-only total, stored in slot 25 and read by GetTotalAmount.
		/// </summary>
		internal AmountField TotalAmount;
		
		/// <summary>
		/// Read-only remaining credit, stored in slot 39.
		/// </summary>
		internal AmountField CreditRemainingAmount;
		
		/// <summary>Credit memo line items group</summary>
		internal XmlListElementField CreditMemoLines;
		
		/// <summary>
		/// Object name this type reports for itself.
		/// </summary>
		internal override string ObjectName() {
			return "CreditMemo";
		}
		
		/// <summary>
		/// 34 is the Fields slot that holds CreditMemoLines, so the line index points at the
		/// line-item group.
		/// </summary>
		internal override int GetLineIndex() {
			return 0x22;
		}
		
		/// <summary>
		/// -1 means this type reports no parent slot.
		/// </summary>
		internal override int GetParentIndex() {
			return -1;
		}
		
		/// <summary>
		/// Runs the whole base chain first, then swaps in a new 43-slot Fields array. Each of slots
		/// 0 through 42 is assigned exactly once below, so the slot numbers matter and the order of
		/// the assignments does not.
		/// </summary>
		protected internal override void ResetState() {
			base.ResetState();
			this.Fields = new QbField[0x2b];
			this.FieldCount = 0x2b;
			this.TotalAmount = new AmountField(this, "", "TotalAmount", "TotalAmount", 2, 2, 0);
			this.CreditRemainingAmount = new AmountField(this, "", "CreditRemaining", "CreditRemaining", 2, 2, 0);
			// The inherited AccountRef member holds the template reference here and needs version
			// 3.0.
			this.AccountRef = new ReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
			// Linked transactions use read-only arguments and are reached through
			// GetLinkedTransactions.
			this.LinkedTxns = new TextElementList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			// The list, group, return and group-return names passed here are the same ones
			// CreditMemoLine.InitFields sets on each line.
			this.CreditMemoLines = new XmlListElementField(this, "CreditMemoLine", "CreditMemoLineGroup", "CreditMemoLineRet", "CreditMemoLineGroupRet", 1, 1, 2);
			this.AccountRef.SetRequiredVersion("3.0");
			this.Fields[0] = this.TxnId;
			this.Fields[1] = this.TimeCreated;
			this.Fields[2] = this.TimeModified;
			this.Fields[3] = this.EditSequence;
			this.Fields[4] = this.TransactionNumber;
			this.Fields[5] = this.Customer;
			this.Fields[7] = this.ArAccount;
			this.Fields[10] = this.RefNumber;
			this.Fields[9] = this.TransactionDate;
			this.Fields[0x13] = this.ShipDate;
			this.Fields[0x10] = this.DueDate;
			// Slot 34 must match GetLineIndex.
			this.Fields[0x22] = this.CreditMemoLines;
			this.Fields[0xc] = this.ShippingAddress;
			this.Fields[0xb] = this.BillingAddress;
			this.Fields[0x14] = this.ShipMethod;
			this.Fields[0x15] = this.Subtotal;
			this.Fields[0x16] = this.TaxItem;
			this.Fields[0x18] = this.SalesTaxTotal;
			this.Fields[0x19] = this.TotalAmount;
			this.Fields[0x1a] = this.Memo;
			this.Fields[0x1b] = this.CustomerMessage;
			this.Fields[0x1c] = this.IsToBePrinted;
			this.Fields[0x1d] = this.IsToBeEmailed;
			this.Fields[30] = this.IsTaxIncluded;
			this.Fields[0x11] = this.SalesRep;
			this.Fields[0xd] = this.IsPending3;
			this.Fields[14] = this.PoNumber;
			this.Fields[15] = this.Terms;
			this.Fields[0x1f] = this.CustomerSalesTax;
			this.Fields[0x20] = this.Other;
			this.Fields[0x17] = this.SalesTaxPercentage;
			this.Fields[0x12] = this.Fob;
			this.Fields[6] = this.Class;
			this.Fields[0x23] = this.LinkedTxns;
			this.Fields[0x24] = this.Total;
			this.Fields[0x25] = this.Balance;
			this.Fields[0x26] = this.ExchangeRateText;
			this.Fields[8] = this.AccountRef;
			this.Fields[0x27] = this.CreditRemainingAmount;
			this.Fields[40] = this.Currency;
			this.Fields[0x29] = this.BillAddressBlock;
			this.Fields[0x2a] = this.ShipAddressBlock;
			this.Fields[0x21] = this.ExchangeRate;
		}
		
		public CreditMemo(object aa, object ab) : 
				base(ab) {
			// Events is assigned only when aa is an IDataReceiver. Any other object leaves it
			// untouched. ResetState runs after the base constructor, so the fields exist only from
			// here on.
			if ((aa is IDataReceiver)) {
				this.Events = ((IDataReceiver)(aa));
			}
			ResetState();
		}
		
		/// <summary>
		/// Returns the total as text.
		/// </summary>
		public string GetTotalAmount() {
			return this.TotalAmount.GetText();
		}
		
		/// <summary>
		/// Returns the line list held by CreditMemoLines, so lines are read from and added to that
		/// one list.
		/// </summary>
		public override NativeList GetLineItems() {
			return this.CreditMemoLines.GetLines();
		}
		
		/// <summary>
		/// Returns the lines held by LinkedTxns.
		/// </summary>
		public NativeList GetLinkedTransactions() {
			return this.LinkedTxns.GetLines();
		}
		
		/// <summary>
		/// Throws QbStatus when version 3.0 is not supported and returns normally otherwise. The
		/// cast assumes this object is also an AccountingConnection.
		/// </summary>
		protected internal override void ThrowUpdateUnsupported() {
			if (!(((AccountingConnection)(this)).IsVersionSupported("3.0"))) {
				throw new QbStatus(0x2f0, "QBXMLVersion must be 3.0 or higher to modify Credit Memos.");
			}
		}
		
		/// <summary>
		/// Handles eight "LineItems." names for inventory site, site location, serial and lot
		/// numbers and unit-of-measure override. Each one reads the line index from aa.U() and
		/// casts that line to CreditMemoLine, so a line of another type throws
		/// InvalidCastException.
		/// </summary>
		protected internal override string GetOrSetField(ConnectorSettings aa) {
			int ab;
			// Every branch below follows the same pattern: aa.Q() chooses between returning the
			// line's getter result and passing aa.F() to its setter.
			bool ac = !aa.G("LineItems.InventorySiteId");
			if (!ac) {
				ab = aa.U();
				ac = !aa.Q();
				if (!ac) {
					return ((CreditMemoLine)(this.CreditMemoLines.GetLines().i(ab))).GetSiteId();
				}
				else {
					((CreditMemoLine)(this.CreditMemoLines.GetLines().i(ab))).SetSiteId(aa.F());
				}
			}
			else {
				ac = !aa.G("LineItems.InventorySiteName");
				if (!ac) {
					ab = aa.U();
					ac = !aa.Q();
					if (!ac) {
						return ((CreditMemoLine)(this.CreditMemoLines.GetLines().i(ab))).GetSiteName();
					}
					else {
						((CreditMemoLine)(this.CreditMemoLines.GetLines().i(ab))).SetSiteName(aa.F());
					}
				}
				else {
					ac = !aa.G("LineItems.InventorySiteLocationId");
					if (!ac) {
						ab = aa.U();
						ac = !aa.Q();
						if (!ac) {
							return ((CreditMemoLine)(this.CreditMemoLines.GetLines().i(ab))).GetInventorySiteLocationId();
						}
						else {
							((CreditMemoLine)(this.CreditMemoLines.GetLines().i(ab))).SetInventorySiteLocationId(aa.F());
						}
					}
					else {
						ac = !aa.G("LineItems.InventorySiteLocationName");
						if (!ac) {
							ab = aa.U();
							ac = !aa.Q();
							if (!ac) {
								return ((CreditMemoLine)(this.CreditMemoLines.GetLines().i(ab))).GetInventorySiteLocationName();
							}
							else {
								((ItemLine2)((CreditMemoLine)(this.CreditMemoLines.GetLines().i(ab)))).SetInventorySiteLocationName(aa.F());
							}
						}
						else {
							ac = !aa.G("LineItems.SerialNumber");
							if (!ac) {
								ab = aa.U();
								ac = !aa.Q();
								if (!ac) {
									return ((CreditMemoLine)(this.CreditMemoLines.GetLines().i(ab))).GetSerialNumber();
								}
								else {
									((CreditMemoLine)(this.CreditMemoLines.GetLines().i(ab))).SetSerialNumber(aa.F());
								}
							}
							else {
								ac = !aa.G("LineItems.LotNumber");
								if (!ac) {
									ab = aa.U();
									ac = !aa.Q();
									if (!ac) {
										return ((CreditMemoLine)(this.CreditMemoLines.GetLines().i(ab))).GetLotNumber();
									}
									else {
										((CreditMemoLine)(this.CreditMemoLines.GetLines().i(ab))).SetLotNumber(aa.F());
									}
								}
								else {
									ac = !aa.G("LineItems.OverrideUOMSetName");
									if (!ac) {
										ab = aa.U();
										ac = !aa.Q();
										if (!ac) {
											return ((CreditMemoLine)(this.CreditMemoLines.GetLines().i(ab))).GetOverrideUOMSetName();
										}
										else {
											((CreditMemoLine)(this.CreditMemoLines.GetLines().i(ab))).SetOverrideUOMSetName(aa.F());
										}
									}
									else {
										ac = !aa.G("LineItems.OverrideUOMSetId");
										if (!ac) {
											ab = aa.U();
											ac = !aa.Q();
											if (!ac) {
												return ((CreditMemoLine)(this.CreditMemoLines.GetLines().i(ab))).GetOverrideUOMSetId();
											}
											else {
												((CreditMemoLine)(this.CreditMemoLines.GetLines().i(ab))).SetOverrideUOMSetId(aa.F());
											}
										}
										else {
											// Any other name falls to SalesDocument.GetOrSetField
											// and then to its base, so lookup runs from CreditMemo
											// down the inheritance chain.
											return base.GetOrSetField(aa);
										}
									}
								}
							}
						}
					}
				}
			}
			// Reached only after a line setter has run.
			return "";
		}
	}

	/// <summary>
	/// A single credit memo line whose element and tag names match the CreditMemoLines group.
	/// </summary>
	internal sealed class CreditMemoLine : ExtendedItemLine {
		/// <summary>
		/// Blank line, named "CreditMemoLine".
		/// </summary>
		public CreditMemoLine() {
			this.Initialize("CreditMemoLine", 1, 1, 2);
		}
		
		/// <summary>
		/// Line built from text y. The same string is stored as its value and in CachedAlternate.
		/// </summary>
		public CreditMemoLine(string y) : 
				base() {
			this.Initialize("CreditMemoLine", 1, 1, 2);
			this.SetValue(y);
			this.CachedAlternate = y;
		}
		
		/// <summary>
		/// Runs the base setup first, then replaces the list, element, tag-base and mod-suffix
		/// names with the credit-memo ones.
		/// </summary>
		protected internal override void InitFields() {
			base.InitFields();
			this.SetListName("CreditMemoLine");
			((AddModField)(this)).SetElementName("CreditMemoLineGroup");
			((AddModField)(this)).SetTagBase("CreditMemoLineRet");
			this.SetModSuffix("CreditMemoLineGroupRet");
		}
	}
	
	/// <summary>
	/// List of ship-to address blocks. Each block is made with required and optional version 12.0.
	/// </summary>
	internal sealed class ShipToAddressList : LineGroupBase {
		internal ShipToAddressList(object d, string h, string l, string v, string y, int z, int aa, int ab) : 
				base(d, h, l, v, y, z, aa, ab) {
		}
				
		/// <summary>
		/// Creates the list on first use, builds a block owned by this list's owner, and passes the
		/// text to Reload with false before appending it.
		/// </summary>
		public override void AddLine(string d) {
			if ((this.Lines == null)) {
				this.Lines = new NativeList();
			}
			AddressBlock h = new AddressBlock(this.GetOwner(), "", "ShipToAddress", "ShipToAddress", 1, 1, 2);
			((QbField)(h)).SetRequiredVersion("12.0");
			((QbField)(h)).SetOptionalVersion("12.0");
			h.Reload(d, false);
			this.Lines.Add(h);
		}
		
		/// <summary>
		/// Returns an empty string when no line was ever added or counted in.
		/// </summary>
		internal override string BuildXml() {
			string d;
			if ((this.Lines == null)) {
				return "";
			}
			d = "";
			for (int h = 0; (h < this.Lines.L()); h++) {
				AddressBlock l = ((AddressBlock)(this.Lines.s(h)));
				if (l.IsEmpty()) {
					d = (d + l.BuildXml());
				}
			}
			return d;
		}
				
		/// <summary>
		/// Number of address blocks held by Lines.
		/// </summary>
		public int GetAddressCount() {
			return this.Lines.L();
		}

		/// <summary>
		/// Grows or shrinks the list to d. When d is smaller than the current count, x is called on
		/// the list with d. Otherwise the difference is added as blank blocks; for example, a count
		/// of 2 and a d of 5 gives h = 3 new blocks.
		/// </summary>
		public void SetAddressCount(int d) {
			int h = (d - this.GetAddressCount());
			if ((h < 0)) {
				this.Lines.x(d);
			}
			else {
				for (; (h > 0); h--) {
					AddressBlock l = new AddressBlock(this.GetOwner(), "", "ShipToAddress", "ShipToAddress", 1, 1, 2);
					((QbField)(l)).SetRequiredVersion("12.0");
					((QbField)(l)).SetOptionalVersion("12.0");
					this.Lines.Add(l);
				}
			}
		}
		
	}
	/// <summary>
	/// One additional note made of an id, a date and text. Clone returns a MemberwiseClone of it.
	/// </summary>
	internal sealed class AdditionalNotes : AddModField, System.ICloneable {
		
		/// <summary>Note ID</summary>
		private IntField noteId;
		
		/// <summary>Note date</summary>
		private DateField noteDate;
		
		/// <summary>Note text</summary>
		private TextField noteText;
		
		/// <summary>
		/// Starts with no owner and the "AdditionalNotes" names and arguments that
		/// AdditionalNotesList relies on.
		/// </summary>
		public AdditionalNotes() : 
				this(null, "AdditionalNotes", "AdditionalNotes", 1, 1, 2) {
		}
		
		public AdditionalNotes(object d, string h, string l, int y, int z, int aa) : 
				base(d, h, l, y, z, aa) {
			this.Initialize("AdditionalNotes", 1, 1, 2);
			this.SetListName("AdditionalNotes");
		}
		
		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the clone shares the noteId, noteDate and
		/// noteText objects with the original.
		/// </summary>
		public object Clone() {
			return this.MemberwiseClone();
		}
		
		protected internal override void InitFields() {
			// The children are created without an owner. NoteID defaults to -1, which BuildNoteXml and
			// BuildNoteIdXml treat as absent.
			this.noteId = new IntField(null, -1, "NoteID", "NoteID", 2, 0, 2);
			this.noteDate = new DateField(null, "", "Date", "Date", 2, 2, 0);
			this.noteText = new TextField(null, "", "Note", "Note", 0, 0, 2);
			// ChildCount is reset, then increased after each store. The children land in slots 0,
			// 1 and 2 in the order NoteID, Date, Note, and ChildCount ends at 3.
			this.ChildCount = 0;
			this.Children = new QbField[3];
			QbField[] h = this.Children;
			int d;
			this.ChildCount = ((d = this.ChildCount)
						+ 1);
			h[d] = this.noteId;
			QbField[] z = this.Children;
			this.ChildCount = ((d = this.ChildCount)
						+ 1);
			z[d] = this.noteDate;
			QbField[] ac = this.Children;
			this.ChildCount = ((d = this.ChildCount)
						+ 1);
			ac[d] = this.noteText;
		}
		
		public override string OpenTag() {
			return "<AdditionalNotes>";
		}
		
		public override string CloseTag() {
			return "</AdditionalNotes>";
		}
		
		/// <summary>
		/// Joins only the parts that are set. For example, id 5 with no date and the text "x" gives
		/// the NoteID XML followed by the Note XML, and no Date element.
		/// </summary>
		public string BuildNoteXml() {
			string d = "";
			if ((this.noteId.GetNumber() != -1)) {
				d = (d + this.noteId.BuildXml());
			}
			if ((this.noteDate.GetFormattedValue().Length > 0)) {
				d = (d + this.noteDate.BuildXml());
			}
			if ((this.noteText.GetFormattedValue().Length > 0)) {
				d = (d + this.noteText.BuildXml());
			}
			return d;
		}
		
		public string BuildNoteIdXml() {
			if ((this.noteId.GetNumber() != -1)) {
				return this.noteId.BuildXml();
			}
			return "";
		}
	}
	
	/// <summary>
	/// List of AdditionalNotes lines. Each note is made with required and optional version 12.0.
	/// </summary>
	internal sealed class AdditionalNotesList : LineGroupBase {
		public AdditionalNotesList(object d, string h, string l, string v, string y, int z, int aa, int ab) : 
				base(d, h, l, v, y, z, aa, ab) {
		}
		
		/// <summary>
		/// Creates the list on first use, then appends a new note whose value is set from d.
		/// </summary>
		public override void AddLine(string d) {
			if ((this.Lines == null)) {
				this.Lines = new NativeList();
			}
			AdditionalNotes h = new AdditionalNotes();
			h.SetRequiredVersion("12.0");
			h.SetOptionalVersion("12.0");
			h.SetValue(d);
			this.Lines.Add(h);
		}
		
		/// <summary>
		/// Joins the XML of every note marked Included and skips the rest. Each piece is wrapped in
		/// the add tags or the mod tags depending on CurrentOperation.
		/// </summary>
		internal override string BuildXml() {
			string d;
			int h;
			AdditionalNotes l;
			string v;
			if ((this.Lines == null)) {
				return "";
			}
			d = "";
			h = 0;
			while ((h < this.Lines.L())) {
				l = ((AdditionalNotes)(this.Lines.s(h)));
				if (l.Included) {
					v = l.BuildXml();
					// When CurrentOperation is 1, the note's id is prepended if the built XML has
					// no NoteID. BuildNoteIdXml returns "" when there is no id.
					if (((this.CurrentOperation == 1) 
								&& (v.IndexOf("<NoteID>") < 0))) {
						v = (l.BuildNoteIdXml() + v);
					}
					// Wraps only output that does not already start with either open tag, so notes
					// never get a second wrapper. When CurrentOperation is 0 the add tags are
					// used; any other value gets the mod tags. Because the NoteID step runs first,
					// a prepended id ends up inside the wrapper.
					if (((v.StartsWith(l.OpenTag()) == false) 
								&& (v.StartsWith(l.OpenModTag()) == false))) {
						v = (((this.CurrentOperation == 0) ? l.OpenTag() : l.OpenModTag()) 
									+ (v + ((this.CurrentOperation == 0) ? l.CloseTag() : l.CloseModTag())));
					}
					d = (d + v);
				}
				h = (h + 1);
			}
			return d;
		}
		
		public int GetNoteCount() {
			return this.Lines.L();
		}
		
		/// <summary>
		/// Works like SetAddressCount. A smaller d calls x with d; a larger d appends blank notes,
		/// so a count of 1 and a d of 4 adds three.
		/// </summary>
		public void SetNoteCount(int d) {
			int h = (d - this.GetNoteCount());
			if ((h < 0)) {
				this.Lines.x(d);
			}
			else {
				for (; (h > 0); h--) {
					AdditionalNotes l = new AdditionalNotes();
					l.SetRequiredVersion("12.0");
					l.SetOptionalVersion("12.0");
					this.Lines.Add(l);
				}
			}
		}
	}
}
