/*
 * Builds the transaction-specific field sets for sales orders and sales receipts, their line
 * items, a computed IsAutoApply element for a receive payment, a sales tax item reference and a
 * flat account record. Each document's ResetState creates its own fields and places them, with
 * inherited ones, into a fixed Fields table, and GetLineIndex must name the slot that holds the
 * line list. Raw line values reach the documents through the line lists' AddLine, which wraps them
 * in line objects. GetOrSetField later casts those objects back to address single lines by index.
 * GetOrSetField handles a few named settings itself and passes every other name to the base, while
 * SetQbxmlVersion and ThrowUpdateUnsupported gate work by QBXML version.
 */
namespace App.Transactions {
using System;
/* ZenviRio implementations of specific components */
internal sealed class AutoApplyBehavior:QbField {
	/// <summary>
	/// Holds the ReceivePayment whose AutoApplyMode and AppliedTo drive BuildXml; both are read at
	/// build time, so changes made to the payment after construction still take effect.
	/// </summary>
	private ReceivePayment payment;
	/// <summary>
	/// Sets the inherited inclusion and mode settings; the field carries no value of its own, so
	/// these settings and BuildXml alone decide what is sent.
	/// </summary>
	public AutoApplyBehavior(ReceivePayment payment) {
		this.payment = payment;
		Included = true;
		Requirement = 1;
		ReturnMode = 0;
		DefaultMode = 2;
		FieldName = "bar";
	}
	
	/// <summary>
	/// Collapses every mode other than 0 to 2: ResolveReturn(0) gives 0, while 1, 2 or a negative
	/// value all give 2.
	/// </summary>
	internal override int ResolveReturn(int mode) {
		if (mode == 0)
			return 0;
		else
			return 2;
	}
	/// <summary>
	/// Written values are discarded, and the next two methods report the field as empty, since its
	/// output comes only from the payment's state in BuildXml.
	/// </summary>
	internal override void SetValue(string value) {}
	
	internal override string GetFormattedValue() {return "";}
	internal override bool IsEmpty() {return true;}
	/// <summary>
	/// Emission is allowed for mode 0 alone.
	/// </summary>
	internal override bool CanEmit(int mode) {
		return mode == 0;
	}
	
	/* This ReceivePayment "AutoApply" field
	   getter
	 */
	internal override string BuildXml() {
		// AutoApplyMode 0 stands for unset and fails with status 201; 1 and 2 map to IsAutoApply 0
		// and 1; 3 emits no element and throws 141 when AppliedTo does not report empty; any other
		// value throws 999.
		switch (payment.AutoApplyMode) {
		case 0:
			throw new QbStatus(201, "You must set the AutoApply property before attempting an Add.");
		case 1:
			return "<IsAutoApply>0</IsAutoApply>";
		case 2:
			return "<IsAutoApply>1</IsAutoApply>";
		case 3:
			if (!payment.AppliedTo.IsEmpty())
				throw new QbStatus(141, "You must set the AppliedTo collection to do a custom ReceivePayment.");
			return "";
		default:
			throw new QbStatus(999, "Bad value for AutoApply.");
		}
	}
}

/// <summary>
/// Line list for sales orders; every constructor argument goes straight to the base.
/// </summary>
internal sealed class SalesOrderLineList:XmlElementField {
	internal SalesOrderLineList(object owner, string lineTag, string groupTag, string retTag, string groupRetTag, int addMode, int modMode, int queryMode) : base(owner,lineTag,groupTag,retTag,groupRetTag,addMode,modMode,queryMode) {}
	/// <summary>
	/// Each raw line value becomes a SalesOrderLine, which parses it and keeps the original text;
	/// SalesOrder.GetOrSetField relies on this when it casts list entries back to SalesOrderLine.
	/// </summary>
	public override void AddLine(string value) {
		Lines.Add(new SalesOrderLine(value));
	}
}

/// <summary>
/// Sales-order document: ResetState creates the order-specific fields and places them with the
/// inherited ones into a 41-slot Fields table, with the line list at slot 35 as GetLineIndex
/// reports.
/// </summary>
internal sealed class SalesOrder:SalesDocument {
	// Specific Fields:
	internal BoolField ManuallyClosed;
	internal BoolField2 FullyInvoiced;
	internal TextField PoNumber;
	internal ReferenceField Terms;
	internal AmountField TotalAmount;
	/// <summary>
	/// Stored at Fields[35]; GetLineItems and the LineItems branches of GetOrSetField reach
	/// individual lines through it.
	/// </summary>
	internal SalesOrderLineList Lines;
	internal AmountField TotalAmountInHomeCurrency;
	
	// Get the name of this object (SalesOrder)
	
	internal override string ObjectName() {
		return "SalesOrder";
	}
	
	/// <summary>
	/// Must match the slot ResetState gives Lines (35); a change to one needs the same change to
	/// the other.
	/// </summary>
	internal override int GetLineIndex() {
		return 35;
	}
	
	/// <summary>
	/// Returns -1, an index outside the 0 to 40 range of the Fields table.
	/// </summary>
	internal override int GetParentIndex() {return -1;}	
	
	/* Set up the actual object declarations */
	protected internal override void ResetState() {
		// The base reset runs first and the Fields array is created afterwards, so its slots take
		// inherited members such as TxnId and Memo as the base reset left them.
		base.ResetState();
		// FieldCount must equal the array length; every slot from 0 to 40 is assigned exactly once
		// below, so no slot is left null.
		Fields = new QbField[41];
		FieldCount = 41;
		Customer = new ReferenceField(this, "", "Customer", "CustomerRef", 0, 1, 2);
		ManuallyClosed = new BoolField((object)this, 0, "IsManuallyClosed", "IsManuallyClosed", 1, 1, 2);
		FullyInvoiced = new BoolField2(this, false, "IsFullyInvoiced", "IsFullyInvoiced", 2, 2, 0);
		PoNumber = new TextField((object)this, "", "PONumber", "PONumber", 1, 1, 2);
		Terms = new ReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
		TotalAmount = new AmountField((object)this, "", "Amount", "TotalAmount", 2, 2, 0);
		LinkedTxns = new TextElementList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
		// Plain-line, group and returned-form tags for the lines; add and mod modes are 0 and
		// query mode 2, unlike the 1, 1, 2 that SalesReceipt passes.
		Lines = new SalesOrderLineList(this, "SalesOrderLine", "SalesOrderLineGroup", "SalesOrderLineRet", "SalesOrderLineGroupRet", 0, 0, 2);
		AccountRef = new ReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
		IsToBeEmailed = new BoolField2(this, false, "IsToBeEmailed", "IsToBeEmailed", 1, 1, 2);
		IsTaxIncluded = new BoolField2(this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1, 2);
		Other = new TextField((object)this, "", "Other", "Other", 1, 1, 2);
		ExchangeRate = new RateField((object)this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2);
		TotalAmountInHomeCurrency = new AmountField((object)this, "", "TotalAmountInHomeCurrency", "TotalAmountInHomeCurrency", 2, 2, 0);
		// Version gates are set only after the fields exist, since each call acts on the object
		// just created; ExchangeRateText is inherited and gets a minimum version instead.
		IsToBeEmailed.SetRequiredVersion("6.0");
		IsTaxIncluded.SetRequiredVersion("6.0");
		Other.SetRequiredVersion("6.0");
		ExchangeRate.SetRequiredVersion("8.0");
		AccountRef.SetRequiredVersion("3.0");
		TotalAmountInHomeCurrency.SetRequiredVersion("8.0");
		ExchangeRateText.SetMinVersion("CA3.0");
		// Assignments are not in index order; only the index each member lands on matters, for
		// example Lines at 35 and TotalAmountInHomeCurrency at 40.
		Fields[25] = ManuallyClosed;
		Fields[26] = FullyInvoiced;
		Fields[23] = TotalAmount;
		Fields[0] = TxnId;
		Fields[1] = TimeCreated;
		Fields[2] = TimeModified;
		Fields[3] = EditSequence;
		Fields[4] = TransactionNumber;
		Fields[5] = Customer;
		Fields[9] = RefNumber;
		Fields[8] = TransactionDate;
		Fields[17] = ShipDate;
		Fields[14] = DueDate;
		Fields[35] = Lines;
		Fields[11] = ShippingAddress;
		Fields[10] = BillingAddress;
		Fields[18] = ShipMethod;
		Fields[19] = Subtotal;
		Fields[20] = TaxItem;
		Fields[22] = SalesTaxTotal;
		Fields[27] = Memo;
		Fields[28] = CustomerMessage;
		Fields[29] = IsToBePrinted;
		Fields[15] = SalesRep;
		Fields[12] = PoNumber;
		Fields[13] = Terms;
		Fields[32] = CustomerSalesTax;
		Fields[21] = SalesTaxPercentage;
		Fields[16] = Fob;
		Fields[6] = Class;
		Fields[36] = LinkedTxns;
		Fields[37] = Total;
		Fields[38] = Balance;
		Fields[39] = ExchangeRateText;
		Fields[7] = AccountRef;
		Fields[30] = IsToBeEmailed;
		Fields[31] = IsTaxIncluded;
		Fields[33] = Other;
		Fields[34] = ExchangeRate;
		Fields[40] = TotalAmountInHomeCurrency;
		Fields[24] = Currency;
	}
	/// <summary>
	/// Events are taken only when the argument implements IDataReceiver; any other object,
	/// including null, leaves Events untouched.
	/// </summary>
	public SalesOrder(object events, object connection) : base(connection) {
		if (events is IDataReceiver)
			Events = (IDataReceiver)events;
		// ResetState runs before the version is set; a NativeException raised while setting
		// version 3.0 is swallowed, so construction still completes.
		ResetState();
		try {
			SetQbxmlVersion("3.0");
		} catch (NativeException) {}
	}
	/// <summary>
	/// Modifying a sales order needs QBXMLVersion 3.0 or higher; below that this throws 752.
	/// </summary>
	protected internal override void ThrowUpdateUnsupported() {if (!((AccountingConnection)this).IsVersionSupported("3.0"))throw new QbStatus(752, "QBXMLVersion must be 3.0 or higher to modify Sales Orders.");}
	public override void SetQbxmlVersion(string version) {
		// Versions below 2.1 are rejected with 752 before the base records them; for example "2.0"
		// throws, while "2.1" and "3.0" pass on to the base.
		if (!AccountingConnection.IsVersionAtLeast(version, "2.1"))
			throw new QbStatus(752, "The SalesOrder component requires that QBXMLVersion be 2.1 or higher.");
		base.SetQbxmlVersion(version);		
	}

	
	
	// Accessor methods for fields
	public void SetPONumber(string value) {PoNumber.AssignValue(value);}	
	/// <summary>
	/// Terms can be set by ListID or by full name, both through the one ReferenceField.
	/// </summary>
	public void SetTermsId(string value) {Terms.SetListId(value);}	
	public void SetTermsName(string value) {Terms.SetFullName(value);}	
	/// <summary>
	/// ManuallyClosed is handled as an int state rather than a bool, in both setter and getter.
	/// </summary>
	public void SetManuallyClosed(int value) {ManuallyClosed.SetState(value);}	
	public void SetOther(string value) {Other.AssignValue(value);}	
	public string GetPONumber() {return PoNumber.GetText();}	
	public string GetTermsName() {return Terms.GetFullName();}	
	public string GetTermsId() {return Terms.GetListId();}	
	public string GetTotalAmount() {return TotalAmount.GetText();}	
	public bool GetIsFullyInvoiced() {return FullyInvoiced.GetFlag();}	
	public int GetManuallyClosed() {return ManuallyClosed.GetState();}	
	// accessor methods for specific SalesOrder fields
			
	// A metadata dispatch method for LineItems:
	public override NativeList GetLineItems() {return Lines.GetLines();}
	/// <summary>
	/// Linked transactions come from the LinkedTxns list built in ResetState.
	/// </summary>
	public NativeList GetLinkedTransactions() {return LinkedTxns.GetLines();}
	public string GetOther() {return Other.GetText();}	
	/// <summary>
	/// Handles per-line inventory site, serial number, lot number and override unit-of-measure
	/// settings by name; any other name goes to the base.
	/// </summary>
	protected internal override string GetOrSetField(ConnectorSettings field) {
		int index = 0;
		if (field.Matches("LineItems.InventorySiteId")) {
			// The index selects the line; a get returns that line's value, while a set writes it
			// and falls through to the empty string at the end.
			index = field.GetIndex();
			if (field.IsGet())
				return ((SalesOrderLine)Lines.GetLines().GetAt(index)).GetSiteId();
			((SalesOrderLine)Lines.GetLines().GetAt(index)).SetSiteId(field.GetValue());
		} else if (field.Matches("LineItems.InventorySiteName")) {
			index = field.GetIndex();
			if (field.IsGet())
				return ((SalesOrderLine)Lines.GetLines().GetAt(index)).GetSiteName();
			((SalesOrderLine)Lines.GetLines().GetAt(index)).SetSiteName(field.GetValue());
		} else if (field.Matches("LineItems.SerialNumber")) {
			index = field.GetIndex();
			if (field.IsGet())
				return ((SalesOrderLine)Lines.GetLines().GetAt(index)).GetSerialNumber();
			((SalesOrderLine)Lines.GetLines().GetAt(index)).SetSerialNumber(field.GetValue());
		} else if (field.Matches("LineItems.LotNumber")) {
			index = field.GetIndex();
			if (field.IsGet())
				return ((SalesOrderLine)Lines.GetLines().GetAt(index)).GetLotNumber();
			((SalesOrderLine)Lines.GetLines().GetAt(index)).SetLotNumber(field.GetValue());
		} else if (field.Matches("LineItems.OverrideUOMSetName")) {
			index = field.GetIndex();
			if (field.IsGet())
				return ((SalesOrderLine)Lines.GetLines().GetAt(index)).GetOverrideUOMSetName();
			((SalesOrderLine)Lines.GetLines().GetAt(index)).SetOverrideUOMSetName(field.GetValue());
		} else if (field.Matches("LineItems.OverrideUOMSetId")) {
			index = field.GetIndex();
			if (field.IsGet())
				return ((SalesOrderLine)Lines.GetLines().GetAt(index)).GetOverrideUOMSetId();
			((SalesOrderLine)Lines.GetLines().GetAt(index)).SetOverrideUOMSetId(field.GetValue());
		} else return base.GetOrSetField(field);
		// Reached only after a set in one of the line branches above.
		return "";
	}

}

/// <summary>
/// Item line for sales orders that adds IsManuallyClosed and InvoicedAmount to the inherited item
/// fields.
/// </summary>
internal sealed class SalesOrderLine:ExtendedItemLine {
	/// <summary>
	/// Created with a null owner in InitFields, unlike the document fields, which get the
	/// SalesOrder as owner.
	/// </summary>
	private BoolField manuallyClosed;
	private AmountField invoicedAmount;
	/// <summary>
	/// The empty line and the parsed line both use the same Initialize arguments.
	/// </summary>
	public SalesOrderLine() {
		Initialize("SalesOrderLine", 1, 1, 2);
	}
	public SalesOrderLine(string value) {
		Initialize("SalesOrderLine", 1, 1, 2);
		// The raw value is applied only after Initialize, and is also kept unchanged in
		// CachedAlternate.
		SetValue(value);
		CachedAlternate = value;
	}
	protected internal override void InitFields() {
		// base.InitFields comes first so the inherited fields placed in Children below already
		// exist.
		base.InitFields();
		manuallyClosed = new BoolField((object)null, 0, "IsManuallyClosed", "IsManuallyClosed", 2, 1, 2);
		invoicedAmount = new AmountField((object)null, "", "InvoicedAmount", "Invoiced", 2, 2, 0);
		// Children is rebuilt from scratch: ChildCount goes back to 0 and ends at 20, the array
		// length, so one more entry would overflow the array.
		ChildCount = 0;
		Children = new QbField[20];
		Children[ChildCount++] = DateField;
		Children[ChildCount++] = ItemRef;
		Children[ChildCount++] = RefField;
		Children[ChildCount++] = Description;
		Children[ChildCount++] = SubRecord;
		Children[ChildCount++] = ExtraField;
		Children[ChildCount++] = OverrideUomSetRef;
		Children[ChildCount++] = Rate;
		Children[ChildCount++] = RatePercent;
		Children[ChildCount++] = PriceLevelRef;
		Children[ChildCount++] = ClassRef;
		Children[ChildCount++] = Amount;
		Children[ChildCount++] = SiteRef;
		Children[ChildCount++] = SerialNumber;
		Children[ChildCount++] = LotNumber;
		Children[ChildCount++] = SalesTaxCodeRef;
		// The two sales-order fields sit after SalesTaxCodeRef and before Other1 and Other2.
		Children[ChildCount++] = invoicedAmount;
		Children[ChildCount++] = manuallyClosed;
		Children[ChildCount++] = Other1;
		Children[ChildCount++] = Other2;
	}
	public int GetManuallyClosed() {return manuallyClosed.GetState();}
	public string GetInvoicedAmount() {return invoicedAmount.GetText();}
	public void SetManuallyClosed(int value) {
		// EnsureEditable is checked before the value changes; the getters read the fields without
		// that check.
		EnsureEditable();
		manuallyClosed.SetState(value);
	}
}

/// <summary>
/// Line list for sales receipts; apart from the line type it creates, it matches
/// SalesOrderLineList.
/// </summary>
internal sealed class SalesReceiptLineList:XmlElementField {
	internal SalesReceiptLineList(object owner, string lineTag, string groupTag, string retTag, string groupRetTag, int addMode, int modMode, int queryMode) : base(owner,lineTag,groupTag,retTag,groupRetTag,addMode,modMode,queryMode) {}
	/// <summary>
	/// Creates the list on first use, then wraps the raw value in a SalesReceiptLine, the type
	/// SalesReceipt.GetOrSetField casts entries to.
	/// </summary>
	public override void AddLine(string value) {
		// Make a new array if we need one:
		if (Lines == null)
			Lines = new NativeList();
		Lines.Add(new SalesReceiptLine(value));
	}
}
/// <summary>
/// Sales-receipt document: payment fields, credit card transaction data and a line list, placed in
/// a 40-slot Fields table with the lines at 36.
/// </summary>
internal sealed class SalesReceipt:SalesDocument {
	// Specific Fields:
	internal AmountField TotalAmount;
	internal ReferenceField DepositToAccount;
	internal TextField CheckNumber;
	internal ReferenceField PaymentMethod;
	internal BoolField2 IsPending2;
	/// <summary>
	/// Excluded from output when ResetState builds it; SetCreditCardTxnInfo changes its include
	/// mode.
	/// </summary>
	internal CreditCardTxnInfo CreditCardTxn;
	internal SalesReceiptLineList Lines;
	internal override string ObjectName() {return "SalesReceipt";}
	/// <summary>
	/// Must match Fields[36], where ResetState puts Lines.
	/// </summary>
	internal override int GetLineIndex() {
		return 36;
	}
	
	internal override int GetParentIndex() {return -1;}	
	protected internal override void ResetState() {
		// Same order as SalesOrder: base reset first, then a fresh 40-slot table whose slots 0 to
		// 39 are each assigned once below.
		base.ResetState();
		Fields = new QbField[40];
		FieldCount = 40;
		Customer = new ReferenceField(this, "", "Customer", "CustomerRef", 1, 1, 2);
		TotalAmount = new AmountField((object)this, "", "TotalAmount", "TotalAmount", 2, 2, 0);
		DepositToAccount = new ReferenceField(this, "", "DepositToAccount", "DepositToAccountRef", 1, 1, 2);
		CheckNumber = new TextField((object)this, "", "CheckNumber", "CheckNumber", 1, 1, 2, 25);
		PaymentMethod = new ReferenceField(this, "", "PaymentMethod", "PaymentMethodRef", 1, 1, 2);
		IsPending2 = new BoolField2(this, false, "IsPending", "IsPending", 1, 1, 2);
		// Add, mod and query modes 1, 1 and 2.
		Lines = new SalesReceiptLineList(this, "SalesReceiptLine", "SalesReceiptLineGroup", "SalesReceiptLineRet", "SalesReceiptLineGroupRet", 1, 1, 2);
		CreditCardTxn = new CreditCardTxnInfo(this, "CreditCardTxnInfo", "CreditCardTxnInfo", 1, 2, 2);
		AccountRef = new ReferenceField(this, "", "Template", "TemplateRef", 1, 1, 2);
		// The credit card block needs version 4.1, is flagged, and starts with include mode
		// EXCLUDE, the same setting SetCreditCardTxnInfo writes later.
		CreditCardTxn.SetRequiredVersion("4.1");
		CreditCardTxn.Flag();
		((QbField)CreditCardTxn).SetIncludeMode("EXCLUDE");
		AccountRef.SetRequiredVersion("3.0");
		Fields[0] = TxnId;
		Fields[1] = TimeCreated;
		Fields[2] = TimeModified;
		Fields[3] = EditSequence;
		Fields[4] = TransactionNumber;
		Fields[5] = Customer;
		Fields[32] = DepositToAccount;
		Fields[9] = RefNumber;
		Fields[8] = TransactionDate;
		Fields[17] = ShipDate;
		Fields[15] = DueDate;
		Fields[36] = Lines;
		Fields[11] = ShippingAddress;
		Fields[10] = BillingAddress;
		Fields[18] = ShipMethod;
		Fields[20] = Subtotal;
		Fields[21] = TaxItem;
		Fields[23] = SalesTaxTotal;
		Fields[24] = TotalAmount;
		Fields[25] = Currency;
		Fields[26] = Memo;
		Fields[27] = CustomerMessage;
		Fields[28] = IsToBePrinted;
		Fields[16] = SalesRep;
		Fields[12] = IsPending2;
		Fields[13] = CheckNumber;
		Fields[14] = PaymentMethod;
		Fields[31] = CustomerSalesTax;
		Fields[22] = SalesTaxPercentage;
		Fields[19] = Fob;
		Fields[6] = Class;
		Fields[33] = CreditCardTxn;
		Fields[37] = Total;
		Fields[38] = Balance;
		Fields[39] = ExchangeRateText;
		Fields[7] = AccountRef;
		Fields[35] = ExchangeRate;
		Fields[34] = Other;
		Fields[29] = IsToBeEmailed;
		Fields[30] = IsTaxIncluded;
	}
	/// <summary>
	/// Events are taken only from an IDataReceiver; unlike SalesOrder, this constructor sets no
	/// QBXML version.
	/// </summary>
	public SalesReceipt(object events, object connection) : base(connection) {
		if (events is IDataReceiver)
			Events = (IDataReceiver)events;
		ResetState();
	}
	public string GetTotalAmount() {return TotalAmount.GetText();}	
	public string GetDepositToAccountName() {return DepositToAccount.GetFullName();}	
	public string GetDepositToAccountId() {return DepositToAccount.GetListId();}	
	public string GetCheckNumber() {return CheckNumber.GetText();}	
	public string GetPaymentMethodName() {return PaymentMethod.GetFullName();}	
	public string GetPaymentMethodId() {return PaymentMethod.GetListId();}	
	public bool GetIsPending() {return IsPending2.GetFlag();}	
	/// <summary>
	/// Returns the formatted credit card block, while SetCreditCardTxnInfo takes an include mode
	/// rather than that text.
	/// </summary>
	public string GetCreditCardTxnInfo() {return CreditCardTxn.GetFormattedValue();}	
	// accessor methods for specific SalesReceipt fields
	// A metadata dispatch method for LineItems:
	public override NativeList GetLineItems() {return Lines.GetLines();}
	public void SetDepositToAccountName(string value) {DepositToAccount.SetFullName(value);}	
	public void SetDepositToAccountId(string value) {DepositToAccount.SetListId(value);}	
	public void SetCheckNumber(string value) {CheckNumber.AssignValue(value);}	
	public void SetPaymentMethodName(string value) {PaymentMethod.SetFullName(value);}	
	public void SetPaymentMethodId(string value) {PaymentMethod.SetListId(value);}	
	public void SetIsPending(bool value) {IsPending2.SetFlag(value);}	
	/// <summary>
	/// The string becomes the block's include mode, as EXCLUDE does in ResetState.
	/// </summary>
	public void SetCreditCardTxnInfo(string value) {CreditCardTxn.SetIncludeMode(value);}	
	/// <summary>
	/// Adds credit card routing and a set-only RateAlteredByUser setting to the same per-line
	/// branches SalesOrder handles.
	/// </summary>
	protected internal override string GetOrSetField(ConnectorSettings field) {
		int index = 0;
		// CreditCardTxnInfo and CCAggregate are two names for the same include-mode setter and
		// formatted getter.
		if (field.Matches("CreditCardTxnInfo") || field.Matches("CCAggregate")) {
			if (!field.IsGet())this.SetCreditCardTxnInfo(field.GetValue());
			else return this.GetCreditCardTxnInfo();
		} else if (field.GetName().StartsWith("CreditCardTxnInfo/CreditCardTxnInputInfo/")) {
			// 41 is the length of the prefix CreditCardTxnInfo/CreditCardTxnInputInfo/ (17 + 1 +
			// 22 + 1), so the remainder passed on is the child's name.
			if (!field.IsGet())CreditCardTxn.SetChildValue(TextUtility.SubstringFrom(field.GetName(), 41), field.GetValue());
			else return CreditCardTxn.GetChildValue(TextUtility.SubstringFrom(field.GetName(), 41));
		} else if (field.GetName().StartsWith("CreditCardTxnInfo/CreditCardTxnResultInfo/")) {
			// Same as the input branch with a 42-character prefix, since CreditCardTxnResultInfo
			// is one character longer than CreditCardTxnInputInfo.
			if (!field.IsGet())CreditCardTxn.SetChildValue(TextUtility.SubstringFrom(field.GetName(), 42), field.GetValue());
			else return CreditCardTxn.GetChildValue(TextUtility.SubstringFrom(field.GetName(), 42));
		} else if (field.Matches("LineItems.InventorySiteId")) {
			index = field.GetIndex();
			if (field.IsGet())
				return ((SalesReceiptLine)Lines.GetLines().GetAt(index)).GetSiteId();
			((SalesReceiptLine)Lines.GetLines().GetAt(index)).SetSiteId(field.GetValue());
		} else if (field.Matches("LineItems.InventorySiteName")) {
			index = field.GetIndex();
			if (field.IsGet())
				return ((SalesReceiptLine)Lines.GetLines().GetAt(index)).GetSiteName();
			((SalesReceiptLine)Lines.GetLines().GetAt(index)).SetSiteName(field.GetValue());
		} else if (field.Matches("LineItems.SerialNumber")) {
			index = field.GetIndex();
			if (field.IsGet())
				return ((SalesReceiptLine)Lines.GetLines().GetAt(index)).GetSerialNumber();
			((SalesReceiptLine)Lines.GetLines().GetAt(index)).SetSerialNumber(field.GetValue());
		} else if (field.Matches("LineItems.LotNumber")) {
			index = field.GetIndex();
			if (field.IsGet())
				return ((SalesReceiptLine)Lines.GetLines().GetAt(index)).GetLotNumber();
			((SalesReceiptLine)Lines.GetLines().GetAt(index)).SetLotNumber(field.GetValue());
		} else if (field.Matches("LineItems.OverrideUOMSetName")) {
			index = field.GetIndex();
			if (field.IsGet())
				return ((SalesReceiptLine)Lines.GetLines().GetAt(index)).GetOverrideUOMSetName();
			((SalesReceiptLine)Lines.GetLines().GetAt(index)).SetOverrideUOMSetName(field.GetValue());
		} else if (field.Matches("LineItems.OverrideUOMSetId")) {
			index = field.GetIndex();
			if (field.IsGet())
				return ((SalesReceiptLine)Lines.GetLines().GetAt(index)).GetOverrideUOMSetId();
			((SalesReceiptLine)Lines.GetLines().GetAt(index)).SetOverrideUOMSetId(field.GetValue());
		} else if (field.Matches("LineItems.RateAlteredByUser") && !field.IsGet()) {
			index = field.GetIndex();
			((SalesReceiptLine)Lines.GetLines().GetAt(index)).SetRateEnabled(field.GetBoolValue());
			((SalesReceiptLine)Lines.GetLines().GetAt(index)).SetRatePercentEnabled(field.GetBoolValue());
		} else return base.GetOrSetField(field);
		return "";
	}
	/// <summary>
	/// Modifying sales receipts needs version 5.0, a higher bar than the 3.0 SalesOrder checks;
	/// below it this throws 752.
	/// </summary>
	protected internal override void ThrowUpdateUnsupported() {if (!((AccountingConnection)this).IsVersionSupported("5.0"))throw new QbStatus(752, "QBXMLVersion must be 5.0 or higher to modify Sales Receipts.");}
}

/// <summary>
/// Item line for sales receipts; it keeps the inherited children and only sets its own tag names.
/// </summary>
internal sealed class SalesReceiptLine:ExtendedItemLine {
	public SalesReceiptLine() {
		Initialize("SalesReceiptLine", 1, 1, 2);
	}
	public SalesReceiptLine(string value) {
		Initialize("SalesReceiptLine", 1, 1, 2);
		// As in SalesOrderLine, the value is applied after Initialize and its raw text kept in
		// CachedAlternate.
		SetValue(value);
		CachedAlternate = value;
	}
	protected internal override void InitFields() {
		base.InitFields();
		// Set after base.InitFields; these four names match the tags SalesReceipt passes to its
		// line list.
		SetListName("SalesReceiptLine");
		((AddModField)this).SetElementName("SalesReceiptLineGroup");
		((AddModField)this).SetTagBase("SalesReceiptLineRet");
		SetModSuffix("SalesReceiptLineGroupRet");
	}
}

/// <summary>
/// Wraps one ItemSalesTax reference, identified by ListID or by full name, and renders it through
/// the reference's own BuildXml.
/// </summary>
internal sealed class SalesTaxItemRef:System.ICloneable {
	private ReferenceField reference;
	public SalesTaxItemRef() {
		// The reference is created with no owner.
		reference = new ReferenceField(null, "", "ItemSalesTax", "ItemSalesTaxRef", 0, 0, 2);
	}
	
	/// <summary>
	/// Chains to the empty constructor so the reference exists before the value is applied.
	/// </summary>
	public SalesTaxItemRef(string value) : this() {
		reference.SetValue(value);
	}
	
	/// <summary>
	/// MemberwiseClone copies only the field reference, so a clone and its source share one
	/// ReferenceField and a change made through either shows in both.
	/// </summary>
	public object Clone() {return this.MemberwiseClone();}
	
	public void SetItemName(string value) {reference.SetFullName(value);}	
			
	public void SetItemId(string value) {reference.SetListId(value);}	



	public string GetItemId() {return reference.GetListId();}	
	public string GetItemName() {return reference.GetFullName();}	
	public string BuildXml() {return reference.BuildXml();}	
}

/// <summary>
/// Flat record of list and account attributes held as strings and ints; a few setters normalize or
/// range-check their input, the rest store it as given.
/// </summary>
internal sealed class AccountRecord2:System.ICloneable {
	
	private string timeCreated;
	private string timeModified;
	private int activeStatus;
	private string name;
	private string fullName;
	private string description;
	private string number;
	private string parentName;
	private string parentFullName;
	private string subLevelName;
	private string balance;
	private string accountNumber;
	private string date;
	private string extra1;
	private string extra2;
	private string extra3;
	private string extra4;
	private string extra5;
	private string refId;
	private string refName;
	private string secondRefId;
	private string secondRefName;
	private int paidStatus;
	private string memo;
	private int itemType = 0;
	private string timeStamp;
	private string address;
	private int accountType = 0;
	private string website;
	private string tag;
	public AccountRecord2() {
		// Every field starts as an empty string or 0.
		ResetFields();
	}
	/// <summary>
	/// Each field is a string or an int, so the shallow copy from MemberwiseClone is already
	/// independent of its source.
	/// </summary>
	public object Clone() {
		return this.MemberwiseClone();
	}
	public void ResetFields() {
		timeCreated = "";
		timeModified = "";
		activeStatus = 0;
		name = "";
		fullName = "";
		description = "";
		number = "";
		parentName = "";
		parentFullName = "";
		subLevelName = "";
		balance = "";
		accountNumber = "";
		date = "";
		extra1 = "";
		extra2 = "";
		extra3 = "";
		extra4 = "";
		extra5 = "";
		refId = "";
		refName = "";
		secondRefId = "";
		secondRefName = "";
		paidStatus = 0;
		memo = "";
		itemType = 0;
		timeStamp = "";
		address = "";
		accountType = 0;
		website = "";
		tag = "";
	}
	public void SetAddress(string value) {
		address = value;
	}
	public void SetTimeStamp(string value) {
		// Kept as given when it is 19 characters with T at index 10 (yyyy-MM-ddTHH:mm:ss) or 25
		// characters with T at index 10 and a colon at 22 (that form plus a +hh:mm offset);
		// anything else goes through ToDateText. A null value throws at the Length check.
		if (!(((value.Length != 19 || value.IndexOf('T', 10) != 10)
			 && ( value.Length != 25 || value[10] != 'T' || value[22] != ':'))))
			timeStamp = value;
		else timeStamp = ToDateText(value);
	}
	public void SetTimeCreated(string value) {
		// Same rule as SetTimeStamp.
		if (!(((value.Length != 19 || value.IndexOf('T', 10) != 10)
			 && ( value.Length != 25 || value[10] != 'T' || value[22] != ':'))))
			timeCreated = value;
		else timeCreated = ToDateText(value);
	}
	public void SetTimeModified(string value) {
		// Same rule as SetTimeStamp.
		if (!(((value.Length != 19 || value.IndexOf('T', 10) != 10)
			 && ( value.Length != 25 || value[10] != 'T' || value[22] != ':'))))
			timeModified = value;
		else timeModified = ToDateText(value);
	}
	public void SetDate(string value) {
		// Always normalized through ToDateText; SetDateText stores the text unchanged.
		date = ToDateText(value);
	}
	public void SetAccountNumber(string value) {
		accountNumber = ToDateText(value);
	}
	public void SetDateText(string value) {
		date = value;
	}
	public void SetAccountNumberText(string value) {
		accountNumber = value;
	}
	public void SetActiveStatus(int value) {
		// Only 0 to 3 are accepted; anything else throws status 104 and leaves the old value.
		if (value < 0 || value > 3) throw new QbStatus(104, "Illegal value for ActiveStatus");
		activeStatus = value;
	}
	public void SetName(string value) {
		name = value;
	}
	public void SetFullName(string value) {
		fullName = value;
	}
	public void SetDescription(string value) {
		description = value;
	}
	public void SetNumber(string value) {
		number = value;
	}
	public void SetParentName(string value) {
		parentName = value;
	}
	public void SetParentFullName(string value) {
		parentFullName = ToAmountText(value);
	}
	public void SetSubLevelName(string value) {
		subLevelName = ToAmountText(value);
	}
	public void SetBalance(string value) {
		// Normalized through ToAmountText.
		balance = ToAmountText(value);
	}
	public void SetExtra1(string value) {
		extra1 = value;
	}
	public void SetExtra2(string value) {
		extra2 = value;
	}
	public void SetExtra3(string value) {
		extra3 = value;
	}
	public void SetExtra4(string value) {
		extra4 = value;
	}
	public void SetExtra5(string value) {
		extra5 = value;
	}
	public void SetRefId(string value) {
		// Id and name are exclusive: setting one clears the other, so SetRefId followed by
		// SetRefName leaves only the name.
		refName = "";
		refId = value;
	}
	public void SetRefName(string value) {
		refId = "";
		refName = value;
	}
	public void SetSecondRefId(string value) {
		// Same exclusive pair for the second reference.
		secondRefId = value;
		secondRefName = "";
	}
	public void SetSecondRefName(string value) {
		secondRefId = "";
		secondRefName = value;
	}
	public void SetPaidStatus(int value) {
		// Accepts 0 to 3, like ActiveStatus.
		if (value < 0 || value > 3) throw new QbStatus(104, "Illegal value for PaidStatus");
		paidStatus = value;
	}
	public void SetMemo(string value) {
		memo = value;
	}
	public void SetItemType(int value) {
		// Accepts 0 to 13; this check throws NativeException rather than QbStatus.
		if (value < 0 || value >= 14) throw new NativeException(104, "Illegal value for ItemType.");
		itemType = value;
	}
	public void SetWebsite(string value) {
		website = value;
	}
	public void SetTag(string value) {
		tag = value;
	}
	public void SetAccountType(int value) {
		// Accepts 0 to 16, the range GetAccountTypeName covers, where 0 has no name.
		if (value < 0 || value >= 17) throw new QbStatus(104, "Illegal value for this AccountType");
		accountType = value;
	}
	public string GetTimeCreated() {
		return timeCreated;
	}
	public string GetTimeModified() {
		return timeModified;
	}
	public int GetActiveStatus() {
		return activeStatus;
	}
	public string GetName() {
		return name;
	}
	public string GetFullName() {
		return fullName;
	}
	public string GetDescription() {
		return description;
	}
	public string GetNumber() {
		return number;
	}
	public string GetParentName() {
		return parentName;
	}
	public string GetParentFullName() {
		return parentFullName;
	}
	public string GetSubLevelName() {
		return subLevelName;
	}
	public string GetBalance() {
		return balance;
	}
	public string GetAccountNumber() {
		return accountNumber;
	}
	public string GetDate() {
		return date;
	}
	public string GetExtra1() {
		return extra1;
	}
	public string GetExtra2() {
		return extra2;
	}
	public string GetExtra3() {
		return extra3;
	}
	public string GetExtra4() {
		return extra4;
	}
	public string GetExtra5() {
		return extra5;
	}
	public string GetRefId() {
		return refId;
	}
	public string GetRefName() {
		return refName;
	}
	public string GetSecondRefId() {
		return secondRefId;
	}
	public string GetSecondRefName() {
		return secondRefName;
	}
	public int GetPaidStatus() {
		return paidStatus;
	}
	public string GetMemo() {
		return memo;
	}
	public int GetItemType() {
		return itemType;
	}
	public string GetAddress() {
		return address;
	}
	public string GetTimeStamp() {
		return timeStamp;
	}
	public int GetAccountType() {
		return accountType;
	}
	public string GetWebsite() {
		return website;
	}
	public string GetTag() {
		return tag;
	}
	// Conversion helpers
	private string ToDateText(string value) {
		// A throwaway DateField parses the input and returns its own text form, so the result is
		// whatever DateField produces.
		DateField p = new DateField();
		p.SetValue(value);
		return p.GetText();
	}
	private string ToAmountText(string value) {
		// Same approach with a throwaway AmountField and ParseAmount.
		AmountField p = new AmountField();
		p.ParseAmount(value);
		return p.GetText();
	}
	// A string version of the account type:
	public string GetAccountTypeName() {
		// 1 to 16 map to type names, with 16 listed out of order; 0, the reset value, and any
		// other value give an empty string.
		switch(GetAccountType()) {
		case 1:
			return "AccountsPayable";
		case 2:
			return "AccountsReceivable";
		case 3:
			return "Bank";
		case 4:
			return "CostOfGoodsSold";
		case 5:
			return "CreditCard";
		case 6:
			return "Equity";
		case 7:
			return "Expense";
		case 8:
			return "FixedAsset";
		case 9:
			return "Income";
		case 10:
			return "LongTermLiability";
		case 16:
			return "NonPosting";
		case 11:
			return "OtherAsset";
		case 12:
			return "OtherCurrentAsset";
		case 13:
			return "OtherCurrentLiability";
		case 14:
			return "OtherExpense";
		case 15:
			return "OtherIncome";
		}
		return "";
	}
}
}
