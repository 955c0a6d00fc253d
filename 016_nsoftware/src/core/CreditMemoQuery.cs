/*
 * Describes the credit-memo record as a transaction with receivable fields, keyed by the type name
 * returned from dz. The constructor sets the owner and then runs d0. d0 first runs the inherited
 * d0 chain, which creates the shared fields, then creates the credit-memo fields. It then fills
 * every slot of a 36-entry element array, using the fixed index constants. The base constructors
 * shown do not call d0, so this constructor is where the fields and the array come into being.
 */
using System;
using nsoftware;
using nsoftware.core.j2cs;

namespace nsoftware.core {
	/// <include file="doc_ibq42.xml" path="//CreditMemoQueryRq/class/*" />
	internal class CreditMemoQuery : ReceivableSalesTransaction {
		/// <summary>
		/// Each constant fixes one field's slot in the element array k. Slots 0 through 35 are each
		/// assigned exactly once in d0, so adding a field means adding an index here and raising
		/// FieldCount to match.
		/// </summary>
		private const int IdIndex = 0;
		private const int TimeCreatedIndex = 1;
		private const int TimeModifiedIndex = 2;
		private const int EditSequenceIndex = 3;
		private const int TxnNumberIndex = 4;
		private const int CustomerIndex = 5;
		private const int ClassIndex = 6;
		private const int ARAccountIndex = 7;
		private const int TemplateIndex = 8;
		private const int TxnDateIndex = 9;
		private const int RefNumberIndex = 10;
		private const int BillAddressIndex = 11;
		private const int ShipAddressIndex = 12;
		private const int IsPendingIndex = 13;
		private const int PONumberIndex = 14;
		private const int TermsIndex = 15;
		private const int DueDateIndex = 16;
		private const int SalesRepIndex = 17;
		private const int FobIndex = 18;
		private const int ShipDateIndex = 19;
		private const int ShipMethodIndex = 20;
		private const int SubtotalIndex = 21;
		private const int ItemSalesTaxIndex = 22;
		private const int SalesTaxPercentageIndex = 23;
		private const int SalesTaxTotalIndex = 24;
		private const int TotalAmountIndex = 25;
		private const int MemoIndex = 26;
		private const int CustomerMsgIndex = 27;
		private const int IsToBePrintedIndex = 28;
		private const int CustomerSalesTaxCodeIndex = 29;
		private const int ItemsIndex = 30;
		private const int LinkedTxnIndex = 31;
		private const int Tax1TotalIndex = 32;
		private const int Tax2TotalIndex = 33;
		private const int ExchangeRateIndex = 34;
		/// <summary>
		/// This is the highest index, so FieldCount must stay at 35 + 1 = 36 or this slot's
		/// assignment would fall outside the array.
		/// </summary>
		private const int CreditRemainingIndex = 35;
		/// <summary>The number of data elements.</summary>
		private const int FieldCount = 36;
		/// <summary>The TotalAmount element.</summary>
		internal ibq42gl totalAmount = null;
		/// <summary>The CreditRemaining element.</summary>
		internal ibq42gl creditRemaining = null;
		/// <summary>Virtual method to return the type of RqOnly the class should be.</summary>
		/// <returns>the String value for the parent element for this object type</returns>
		internal override nsoftware.core.j2cs.ibq42d dz() {
			// The base machinery reads this type name for the credit-memo record.
			nsoftware.core.j2cs.ibq42d cy = nsoftware.core.j2cs.ibq42d.a("CreditMemo");
			return cy;
		}
		/// <summary>Returns the index of the line items element.</summary>
		/// <returns>the element index</returns>
		internal override int dd() {
			// Points at slot 30, which d0 fills with ace, the line-item list created by the
			// inherited d0.
			int cy = ItemsIndex;
			return cy;
		}
		/// <summary>Returns -1, as no element index applies here.</summary>
		/// <returns>-1</returns>
		internal override int dc() {
			// A fixed -1 is returned whatever the state, unlike dd, which returns a real slot.
			int cy = -1;
			return cy;
		}
		
		/// <summary>Method to populate the data elements array.</summary>
		protected internal override void d0() {
			// This must run first. The slot assignments below read fields it creates, such as
			// txnId, customerRef and ace; without it they would be null.
			base.d0();
			((ibq42a7) this).k = new ibq42do[FieldCount];
			((ibq42a7) this).l = FieldCount;
			// Only these two amount fields are created at this level. Every other amount comes
			// from the inherited d0.
			totalAmount = new ibq42gl((object) this, 0, nsoftware.core.j2cs.ibq42d.a("TotalAmount"), nsoftware.core.j2cs.ibq42d.a("TotalAmount"), 2, 2, 0);
			creditRemaining = new ibq42gl((object) this, 0, nsoftware.core.j2cs.ibq42d.a("CreditRemaining"), nsoftware.core.j2cs.ibq42d.a("CreditRemaining"), 2, 2, 0);
			// The linked-transaction list is created here and is stored at LinkedTxnIndex.
			acf = new ibq42cv((object) this, nsoftware.core.j2cs.ibq42d.a("LinkedTxnList"), nsoftware.core.j2cs.ibq42d.a("LinkedTxn"), 2, 2, 0);
			// The template reference is tagged with "3.0" by r, in the same way the inherited d0
			// tags Tax1Total, Tax2Total and ExchangeRate with "CA2.0".
			acg = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Template"), nsoftware.core.j2cs.ibq42d.a("TemplateRef"), 1, 1, 2);
			acg.r(nsoftware.core.j2cs.ibq42d.a("3.0"));
			((ibq42ct) ace).SetLineElementName(nsoftware.core.j2cs.ibq42d.a("CreditMemoLine"));
			((ibq42ct) ace).SetGroupLineElementName(nsoftware.core.j2cs.ibq42d.a("CreditMemoLineGroup"));
			((ibq42a7) this).k[IdIndex] = txnId;
			((ibq42a7) this).k[TimeCreatedIndex] = timeCreated;
			((ibq42a7) this).k[TimeModifiedIndex] = timeModified;
			((ibq42a7) this).k[EditSequenceIndex] = editSequence;
			((ibq42a7) this).k[TxnNumberIndex] = txnNumber;
			((ibq42a7) this).k[CustomerIndex] = customerRef;
			((ibq42a7) this).k[ARAccountIndex] = arAccountRef;
			((ibq42a7) this).k[RefNumberIndex] = refNumber;
			((ibq42a7) this).k[TxnDateIndex] = txnDate;
			((ibq42a7) this).k[ShipDateIndex] = shipDate;
			((ibq42a7) this).k[DueDateIndex] = dueDate;
			((ibq42a7) this).k[ItemsIndex] = ace;
			((ibq42a7) this).k[ShipAddressIndex] = shipAddress;
			((ibq42a7) this).k[BillAddressIndex] = billAddress;
			((ibq42a7) this).k[ShipMethodIndex] = shipMethodRef;
			((ibq42a7) this).k[SubtotalIndex] = subtotal;
			((ibq42a7) this).k[ItemSalesTaxIndex] = itemSalesTaxRef;
			((ibq42a7) this).k[SalesTaxTotalIndex] = salesTaxTotal;
			((ibq42a7) this).k[TotalAmountIndex] = totalAmount;
			((ibq42a7) this).k[MemoIndex] = memo;
			((ibq42a7) this).k[CustomerMsgIndex] = customerMsgRef;
			((ibq42a7) this).k[IsToBePrintedIndex] = isToBePrinted;
			((ibq42a7) this).k[SalesRepIndex] = salesRepRef;
			((ibq42a7) this).k[IsPendingIndex] = isPending;
			((ibq42a7) this).k[PONumberIndex] = poNumber;
			((ibq42a7) this).k[TermsIndex] = termsRef;
			((ibq42a7) this).k[CustomerSalesTaxCodeIndex] = customerSalesTaxCodeRef;
			((ibq42a7) this).k[SalesTaxPercentageIndex] = salesTaxPercentage;
			((ibq42a7) this).k[FobIndex] = fob;
			((ibq42a7) this).k[ClassIndex] = classRef;
			((ibq42a7) this).k[LinkedTxnIndex] = acf;
			((ibq42a7) this).k[Tax1TotalIndex] = ((ibq42b) this).b;
			((ibq42a7) this).k[Tax2TotalIndex] = ((ibq42b) this).c;
			((ibq42a7) this).k[ExchangeRateIndex] = abr;
			((ibq42a7) this).k[TemplateIndex] = acg;
			((ibq42a7) this).k[CreditRemainingIndex] = creditRemaining;
		}
		/// <summary>Constructor for the class.</summary>
		/// <param name="A_0">The owning object; assigned as owner when it is of the expected type.</param>
		/// <param name="A_1">An object that will be this Rq class's parent.</param>
		public CreditMemoQuery(object A_0, object A_1) : base(A_1) {
			// When A_0 is not an ibq42ce, bo is left as the base set it.
			if (A_0 is ibq42ce) {
				((ibq42ci) this).bo = (ibq42ce) A_0;
			}
			// This call builds the fields and the array. The constructor must make it, because the
			// getters would otherwise dereference null fields.
			d0();
		}
		/// <summary>
		/// Returns the TotalAmount element.
		/// </summary>
		/// <returns>The element value.</returns>
		public int GetTotalAmount() {
			// This is the one getter defined here. It returns the int from GetCents unchanged, and
			// the other values are read through the inherited getters.
			int cy = totalAmount.GetCents();
			return cy;
		}
	}
}
