using System;
using nsoftware;
using nsoftware.core.j2cs;

namespace nsoftware.core {
	/// <summary>Base class holding the data elements shared by sales transactions.</summary>
	internal abstract class SalesTransaction : ibq42r {
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the ID element of the TxnID compound element.
		/// May be null.
		/// </summary>
		internal ibq42q txnId = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the TxnNumber element.
		/// May be null.
		/// </summary>
		internal ibq42dn txnNumber = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the TimeCreated element.
		/// May be null.
		/// </summary>
		internal ibq42q timeCreated = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the TimeModified element.
		/// May be null.
		/// </summary>
		internal ibq42q timeModified = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the EditSequence element.
		/// May be null.
		/// </summary>
		internal ibq42q editSequence = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the CustomerRef compound element.
		/// May be null.
		/// </summary>
		internal ibq42a8 customerRef = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the RefNumber element.
		/// May be null.
		/// </summary>
		internal ibq42q refNumber = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the TxnDate element.
		/// May be null.
		/// </summary>
		internal ibq42co txnDate = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the ShipDate element.
		/// May be null.
		/// </summary>
		internal ibq42co shipDate = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the DueDate element.
		/// May be null.
		/// </summary>
		internal ibq42co dueDate = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the ShipAddress compound element.
		/// May be null.
		/// </summary>
		internal ibq42er shipAddress = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the BillAddress compound element.
		/// May be null.
		/// </summary>
		internal ibq42er billAddress = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the ShipMethodRef compound element.
		/// May be null.
		/// </summary>
		internal ibq42a8 shipMethodRef = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the Subtotal element.
		/// May be null.
		/// </summary>
		internal ibq42gl subtotal = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the SalesTaxTotal element.
		/// May be null.
		/// </summary>
		internal ibq42gl salesTaxTotal = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the ItemSalesTaxRef compound element.
		/// May be null.
		/// </summary>
		internal ibq42a8 itemSalesTaxRef = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the Memo element.
		/// May be null.
		/// </summary>
		internal ibq42q memo = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the CustomerMsgRef compound element.
		/// May be null.
		/// </summary>
		internal ibq42a8 customerMsgRef = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the IsToBePrinted element.
		/// May be null.
		/// </summary>
		internal ibq42e5 isToBePrinted = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the SalesRepRef compound element.
		/// May be null.
		/// </summary>
		internal ibq42a8 salesRepRef = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the CustomerSalesTaxCodeRef compound element.
		/// May be null.
		/// </summary>
		internal ibq42a8 customerSalesTaxCodeRef = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the SalesTaxPercentage element.
		/// May be null.
		/// </summary>
		internal ibq42bf salesTaxPercentage = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the FOB element.
		/// May be null.
		/// </summary>
		internal ibq42q fob = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the ClassRef element.
		/// May be null.
		/// </summary>
		internal ibq42a8 classRef = null;
		/// <summary>Constructors for the class responsible for instantiating data elements. Used internally.</summary>
		/// <param name="A_0">An object that will be this class's parent.</param>
		public SalesTransaction(object A_0) : base(A_0) {
		}
		
		/// <summary>
		/// Method to populate the data elements array.
		/// </summary>
		protected internal override void d0() {
			txnId = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Id"), nsoftware.core.j2cs.ibq42d.a(""), 2, 0, 2);
			timeCreated = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("TimeCreated"), nsoftware.core.j2cs.ibq42d.a("TimeCreated"), 2, 2, 0);
			timeModified = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("TimeModified"), nsoftware.core.j2cs.ibq42d.a("TimeModified"), 2, 2, 0);
			editSequence = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("EditSequence"), nsoftware.core.j2cs.ibq42d.a("EditSequence"), 2, 0, 2, 16);
			txnNumber = new ibq42dn((object) this, (int) 0, nsoftware.core.j2cs.ibq42d.a("TransactionNumber"), nsoftware.core.j2cs.ibq42d.a("TxnNumber"), 2, 2, 0);
			refNumber = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("RefNumber"), nsoftware.core.j2cs.ibq42d.a("RefNumber"), 1, 1, 2, 20);
			txnDate = new ibq42co((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("TransactionDate"), nsoftware.core.j2cs.ibq42d.a("TxnDate"), 1, 1, 2);
			shipDate = new ibq42co((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("ShipDate"), nsoftware.core.j2cs.ibq42d.a("ShipDate"), 1, 1, 2);
			dueDate = new ibq42co((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("DueDate"), nsoftware.core.j2cs.ibq42d.a("DueDate"), 1, 1, 2);
			shipAddress = new ibq42er((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("ShippingAddress"), nsoftware.core.j2cs.ibq42d.a("ShipAddress"), 1, 1, 2);
			billAddress = new ibq42er((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("BillingAddress"), nsoftware.core.j2cs.ibq42d.a("BillAddress"), 1, 1, 2);
			shipMethodRef = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("ShipMethod"), nsoftware.core.j2cs.ibq42d.a("ShipMethodRef"), 1, 1, 2);
			subtotal = new ibq42gl((object) this, (int) 0, nsoftware.core.j2cs.ibq42d.a("Subtotal"), nsoftware.core.j2cs.ibq42d.a("Subtotal"), 2, 2, 0);
			salesTaxTotal = new ibq42gl((object) this, (int) 0, nsoftware.core.j2cs.ibq42d.a("SalesTaxTotal"), nsoftware.core.j2cs.ibq42d.a("SalesTaxTotal"), 2, 2, 0);
			itemSalesTaxRef = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("TaxItem"), nsoftware.core.j2cs.ibq42d.a("ItemSalesTaxRef"), 1, 1, 2);
			memo = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Memo"), nsoftware.core.j2cs.ibq42d.a("Memo"), 1, 1, 2, 4095);
			customerMsgRef = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("CustomerMessage"), nsoftware.core.j2cs.ibq42d.a("CustomerMsgRef"), 1, 1, 2);
			isToBePrinted = new ibq42e5(this, false, nsoftware.core.j2cs.ibq42d.a("IsToBePrinted"), nsoftware.core.j2cs.ibq42d.a("IsToBePrinted"), 1, 1, 2);
			salesRepRef = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("SalesRep"), nsoftware.core.j2cs.ibq42d.a("SalesRepRef"), 1, 1, 2);
			customerSalesTaxCodeRef = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("CustomerSalesTax"), nsoftware.core.j2cs.ibq42d.a("CustomerSalesTaxCodeRef"), 1, 1, 2);
			salesTaxPercentage = new ibq42bf((object) this, (int) 0, nsoftware.core.j2cs.ibq42d.a("SalesTaxPercentage"), nsoftware.core.j2cs.ibq42d.a("SalesTaxPercentage"), 2, 2, 2);
			fob = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("FOB"), nsoftware.core.j2cs.ibq42d.a("FOB"), 1, 1, 2, 13);
			classRef = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Class"), nsoftware.core.j2cs.ibq42d.a("ClassRef"), 1, 1, 2);
			((ibq42b) this).b = new ibq42gl((object) this, (int) 0, nsoftware.core.j2cs.ibq42d.a("Tax1Total"), nsoftware.core.j2cs.ibq42d.a("Tax1Total"), 1, 1, 2);
			((ibq42b) this).c = new ibq42gl((object) this, (int) 0, nsoftware.core.j2cs.ibq42d.a("Tax2Total"), nsoftware.core.j2cs.ibq42d.a("Tax2Total"), 1, 1, 2);
			abr = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("ExchangeRate"), nsoftware.core.j2cs.ibq42d.a("ExchangeRate"), 1, 1, 2);
			((ibq42b) this).b.r(nsoftware.core.j2cs.ibq42d.a("CA2.0"));
			((ibq42b) this).c.r(nsoftware.core.j2cs.ibq42d.a("CA2.0"));
			abr.r(nsoftware.core.j2cs.ibq42d.a("CA2.0"));
			customerSalesTaxCodeRef.q(nsoftware.core.j2cs.ibq42d.a("CustomerTaxCodeRef"));
			itemSalesTaxRef.q(nsoftware.core.j2cs.ibq42d.a("EXCLUDE"));
			salesTaxTotal.q(nsoftware.core.j2cs.ibq42d.a("EXCLUDE"));
			salesTaxPercentage.q(nsoftware.core.j2cs.ibq42d.a("EXCLUDE"));
		}

		/// <summary>
		/// Returns the ID element of the TxnID compound element.
		/// </summary>
		/// <returns>A String with the element value.</returns>
		public nsoftware.core.j2cs.ibq42d GetTxnId() {
			nsoftware.core.j2cs.ibq42d cy = txnId.GetText();
			return cy;
		}
		/// <summary>
		/// This method adds a sub-element to the CustomerRef element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data to assign to the sub-element.</param>
		public void SetCustomerListId(nsoftware.core.j2cs.ibq42d A_0) {
			customerRef.SetFullName(A_0);
		}
		/// <summary>
		/// Returns the ListID subelement of the CustomerRef element.
		/// May be empty.
		/// </summary>
		/// <returns>A String naming the selected element, or blank if no element was selected.</returns>
		public nsoftware.core.j2cs.ibq42d GetCustomerListId() {
			nsoftware.core.j2cs.ibq42d cy = customerRef.GetFullName();
			return cy;
		}
		/// <summary>
		/// Returns the FullName subelement of the CustomerRef element.
		/// May be empty.
		/// </summary>
		/// <returns>A String naming the selected element, or blank if no element was selected.</returns>
		public nsoftware.core.j2cs.ibq42d GetCustomerFullName() {
			nsoftware.core.j2cs.ibq42d cy = customerRef.GetListId();
			return cy;
		}
		/// <summary>
		/// This method adds a sub-element to the CustomerRef element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data to assign to the sub-element.</param>
		public void SetCustomerFullName(nsoftware.core.j2cs.ibq42d A_0) {
			customerRef.SetListId(A_0);
		}
		/// <summary>
		/// Returns the RefNumber element.
		/// </summary>
		/// <returns>A String with the element value.</returns>
		public nsoftware.core.j2cs.ibq42d GetRefNumber() {
			nsoftware.core.j2cs.ibq42d cy = refNumber.GetText();
			return cy;
		}
		/// <summary>
		/// This method assigns a value to the RefNumber element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data.</param>
		public void SetRefNumber(nsoftware.core.j2cs.ibq42d A_0) {
			refNumber.SetText(A_0);
		}
		/// <summary>
		/// Returns the TxnDate element.
		/// </summary>
		/// <returns>A String with the element value.</returns>
		public nsoftware.core.j2cs.ibq42d GetTxnDate() {
			nsoftware.core.j2cs.ibq42d cy = txnDate.GetText();
			return cy;
		}
		/// <summary>
		/// This method assigns a value to the TxnDate element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data.</param>
		public void SetTxnDate(nsoftware.core.j2cs.ibq42d A_0) {
			txnDate.SetText(A_0);
		}
		/// <summary>
		/// Returns the ShipDate element.
		/// </summary>
		/// <returns>A String with the element value.</returns>
		public nsoftware.core.j2cs.ibq42d GetShipDate() {
			nsoftware.core.j2cs.ibq42d cy = shipDate.GetText();
			return cy;
		}
		/// <summary>
		/// This method assigns a value to the ShipDate element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data.</param>
		public void SetShipDate(nsoftware.core.j2cs.ibq42d A_0) {
			shipDate.SetText(A_0);
		}
		/// <summary>
		/// This method adds a sub-element to the ShipMethodRef element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data to assign to the sub-element.</param>
		public void SetShipMethodListId(nsoftware.core.j2cs.ibq42d A_0) {
			shipMethodRef.SetFullName(A_0);
		}
		/// <summary>
		/// Returns the ListID subelement of the ShipMethodRef element.
		/// May be empty.
		/// </summary>
		/// <returns>A String naming the selected element, or blank if no element was selected.</returns>
		public nsoftware.core.j2cs.ibq42d GetShipMethodListId() {
			nsoftware.core.j2cs.ibq42d cy = shipMethodRef.GetFullName();
			return cy;
		}
		/// <summary>
		/// Returns the FullName subelement of the ShipMethodRef element.
		/// May be empty.
		/// </summary>
		/// <returns>A String naming the selected element, or blank if no element was selected.</returns>
		public nsoftware.core.j2cs.ibq42d GetShipMethodFullName() {
			nsoftware.core.j2cs.ibq42d cy = shipMethodRef.GetListId();
			return cy;
		}
		/// <summary>
		/// This method adds a sub-element to the ShipMethodRef element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data to assign to the sub-element.</param>
		public void SetShipMethodFullName(nsoftware.core.j2cs.ibq42d A_0) {
			shipMethodRef.SetListId(A_0);
		}
		/// <summary>
		/// This method assigns a value to the DueDate element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data.</param>
		public void SetDueDate(nsoftware.core.j2cs.ibq42d A_0) {
			dueDate.SetText(A_0);
		}
		/// <summary>
		/// Returns the DueDate element.
		/// </summary>
		/// <returns>A String with the element value.</returns>
		public nsoftware.core.j2cs.ibq42d GetDueDate() {
			nsoftware.core.j2cs.ibq42d cy = dueDate.GetText();
			return cy;
		}
		/// <summary>
		/// This method adds a sub-element to the ShipAddress element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data to assign to the sub-element.</param>
		public void SetShipAddress(nsoftware.core.j2cs.ibq42d A_0) {
			shipAddress.SetAggregate(A_0);
		}
		/// <summary>
		/// Returns the value of the ShipAddress compound element.
		/// </summary>
		/// <returns>A String with the element value.</returns>
		public nsoftware.core.j2cs.ibq42d GetShipAddress() {
			nsoftware.core.j2cs.ibq42d cy = shipAddress.GetAggregate();
			return cy;
		}
		/// <summary>
		/// This method adds a sub-element to the BillAddress element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data to assign to the sub-element.</param>
		public void SetBillAddress(nsoftware.core.j2cs.ibq42d A_0) {
			billAddress.SetAggregate(A_0);
		}
		/// <summary>
		/// Returns the value of the BillAddress compound element.
		/// </summary>
		/// <returns>A String with the element value.</returns>
		public nsoftware.core.j2cs.ibq42d GetBillAddress() {
			nsoftware.core.j2cs.ibq42d cy = billAddress.GetAggregate();
			return cy;
		}
		/// <summary>
		/// This method assigns a value to the Subtotal element.
		/// </summary>
		/// <param name="A_0">The value to assign.</param>
		public void SetSubtotal(int A_0) {
			subtotal.SetCents(A_0);
		}
		/// <summary>
		/// Returns the Subtotal element.
		/// </summary>
		/// <returns>The element value.</returns>
		public int GetSubtotal() {
			int cy = subtotal.GetCents();
			return cy;
		}
		/// <summary>
		/// This method assigns a value to the SalesTaxTotal element.
		/// </summary>
		/// <param name="A_0">The value to assign.</param>
		public void SetSalesTaxTotal(int A_0) {
			salesTaxTotal.SetCents(A_0);
		}
		/// <summary>
		/// Returns the SalesTaxTotal element.
		/// </summary>
		/// <returns>The element value.</returns>
		public int GetSalesTaxTotal() {
			int cy = salesTaxTotal.GetCents();
			return cy;
		}
		/// <summary>
		/// This method adds a sub-element to the ItemSalesTaxRef element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data to assign to the sub-element.</param>
		public void SetItemSalesTaxListId(nsoftware.core.j2cs.ibq42d A_0) {
			itemSalesTaxRef.SetFullName(A_0);
		}
		/// <summary>
		/// Returns the ListID subelement of the ItemSalesTaxRef element.
		/// May be empty.
		/// </summary>
		/// <returns>A String naming the selected element, or blank if no element was selected.</returns>
		public nsoftware.core.j2cs.ibq42d GetItemSalesTaxListId() {
			nsoftware.core.j2cs.ibq42d cy = itemSalesTaxRef.GetFullName();
			return cy;
		}
		/// <summary>
		/// Returns the FullName subelement of the ItemSalesTaxRef element.
		/// May be empty.
		/// </summary>
		/// <returns>A String naming the selected element, or blank if no element was selected.</returns>
		public nsoftware.core.j2cs.ibq42d GetItemSalesTaxFullName() {
			nsoftware.core.j2cs.ibq42d cy = itemSalesTaxRef.GetListId();
			return cy;
		}
		/// <summary>
		/// This method adds a sub-element to the ItemSalesTaxRef element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data to assign to the sub-element.</param>
		public void SetItemSalesTaxFullName(nsoftware.core.j2cs.ibq42d A_0) {
			itemSalesTaxRef.SetListId(A_0);
		}
		/// <summary>
		/// This method assigns a value to the Memo element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data.</param>
		public void SetMemo(nsoftware.core.j2cs.ibq42d A_0) {
			memo.SetText(A_0);
		}
		/// <summary>
		/// Returns the Memo element.
		/// </summary>
		/// <returns>A String with the element value.</returns>
		public nsoftware.core.j2cs.ibq42d GetMemo() {
			nsoftware.core.j2cs.ibq42d cy = memo.GetText();
			return cy;
		}
		/// <summary>
		/// This method adds a sub-element to the CustomerMsgRef element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data to assign to the sub-element.</param>
		public void SetCustomerMsgListId(nsoftware.core.j2cs.ibq42d A_0) {
			customerMsgRef.SetFullName(A_0);
		}
		/// <summary>
		/// This method adds a sub-element to the CustomerMsgRef element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data to assign to the sub-element.</param>
		public void SetCustomerMsgFullName(nsoftware.core.j2cs.ibq42d A_0) {
			customerMsgRef.SetListId(A_0);
		}
		/// <summary>
		/// Returns the ListID subelement of the CustomerMsgRef element.
		/// May be empty.
		/// </summary>
		/// <returns>A String naming the selected element, or blank if no element was selected.</returns>
		public nsoftware.core.j2cs.ibq42d GetCustomerMsgListId() {
			nsoftware.core.j2cs.ibq42d cy = customerMsgRef.GetFullName();
			return cy;
		}
		/// <summary>
		/// Returns the FullName subelement of the CustomerMsgRef element.
		/// May be empty.
		/// </summary>
		/// <returns>A String naming the selected element, or blank if no element was selected.</returns>
		public nsoftware.core.j2cs.ibq42d GetCustomerMsgFullName() {
			nsoftware.core.j2cs.ibq42d cy = customerMsgRef.GetListId();
			return cy;
		}
		/// <summary>
		/// This method assigns a value to the IsToBePrinted element.
		/// </summary>
		/// <param name="A_0">The true or false value.</param>
		public void SetIsToBePrinted(bool A_0) {
			isToBePrinted.SetFlag(A_0);
		}
		/// <summary>
		/// Returns the IsToBePrinted element.
		/// </summary>
		/// <returns>A boolean value.</returns>
		public bool GetIsToBePrinted() {
			bool cy = isToBePrinted.GetFlag();
			return cy;
		}
		/// <summary>
		/// This method adds a sub-element to the SalesRepRef element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data to assign to the sub-element.</param>
		public void SetSalesRepListId(nsoftware.core.j2cs.ibq42d A_0) {
			salesRepRef.SetFullName(A_0);
		}
		/// <summary>
		/// Returns the ListID subelement of the SalesRepRef element.
		/// May be empty.
		/// </summary>
		/// <returns>A String naming the selected element, or blank if no element was selected.</returns>
		public nsoftware.core.j2cs.ibq42d GetSalesRepListId() {
			nsoftware.core.j2cs.ibq42d cy = salesRepRef.GetFullName();
			return cy;
		}
		/// <summary>
		/// Returns the FullName subelement of the SalesRepRef element.
		/// May be empty.
		/// </summary>
		/// <returns>A String naming the selected element, or blank if no element was selected.</returns>
		public nsoftware.core.j2cs.ibq42d GetSalesRepFullName() {
			nsoftware.core.j2cs.ibq42d cy = salesRepRef.GetListId();
			return cy;
		}
		/// <summary>
		/// This method adds a sub-element to the SalesRepRef element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data to assign to the sub-element.</param>
		public void SetSalesRepFullName(nsoftware.core.j2cs.ibq42d A_0) {
			salesRepRef.SetListId(A_0);
		}
		/// <summary>
		/// Returns the EditSequence element.
		/// </summary>
		/// <returns>A String with the element value.</returns>
		public nsoftware.core.j2cs.ibq42d GetEditSequence() {
			nsoftware.core.j2cs.ibq42d cy = editSequence.GetText();
			return cy;
		}
		/// <summary>
		/// Assigns a value to the EditSequence element.
		/// </summary>
		/// <param name="A_0">A String with the value to be assigned to the element.</param>
		public void SetEditSequence(nsoftware.core.j2cs.ibq42d A_0) {
			editSequence.SetTextUnmarked(A_0);
		}
		/// <summary>
		/// Assigns a value to the Id element.
		/// </summary>
		/// <param name="A_0">A String with the value to be assigned to the element.</param>
		public void SetTxnId(nsoftware.core.j2cs.ibq42d A_0) {
			txnId.SetTextUnmarked(A_0);
		}
	}
}
