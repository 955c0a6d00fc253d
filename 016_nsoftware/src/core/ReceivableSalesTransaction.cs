using System;
using nsoftware;
using nsoftware.core.j2cs;

namespace nsoftware.core {
	/// <summary>Base class for sales transactions that carry receivable account, PO number, terms and line items.</summary>
	internal abstract class ReceivableSalesTransaction : SalesTransaction {
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the ARAccountRef compound element.
		/// May be null.
		/// </summary>
		internal ibq42a8 arAccountRef = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the PONumber element.
		/// May be null.
		/// </summary>
		internal ibq42q poNumber = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the TermsRef compound element.
		/// May be null.
		/// </summary>
		internal ibq42a8 termsRef = null;
		/// <summary>
		/// An object derived from QBHttpConnectorField.
		/// Returns the IsPending element.
		/// May be null.
		/// </summary>
		internal ibq42e5 isPending = null;
		/// <summary>Constructors for the class responsible for instantiating data elements. Used internally.</summary>
		/// <param name="A_0">An object that will be this class's parent.</param>
		public ReceivableSalesTransaction(object A_0) : base(A_0) {
		}
		/// <summary>
		/// Method to populate the data elements array.
		/// </summary>
		protected internal override void d0() {
			base.d0();
			base.customerRef = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Customer"), nsoftware.core.j2cs.ibq42d.a("CustomerRef"), 0, 1, 2);
			arAccountRef = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("ARAccount"), nsoftware.core.j2cs.ibq42d.a("ARAccountRef"), 1, 1, 2);
			poNumber = new ibq42q((object) this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("PONumber"), nsoftware.core.j2cs.ibq42d.a("PONumber"), 1, 1, 2, 25);
			termsRef = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Terms"), nsoftware.core.j2cs.ibq42d.a("TermsRef"), 1, 1, 2);
			ace = new ibq42ct((object) this, nsoftware.core.j2cs.ibq42d.a("Items"), nsoftware.core.j2cs.ibq42d.a("Items Tag Undefined"), (int) 0, (int) 0, 2);
			isPending = new ibq42e5(this, false, nsoftware.core.j2cs.ibq42d.a("IsPending"), nsoftware.core.j2cs.ibq42d.a("IsPending"), 1, 1, 2);
		}

		/// <summary>
		/// This method adds a sub-element to the ARAccountRef element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data to assign to the sub-element.</param>
		public void SetARAccountListId(nsoftware.core.j2cs.ibq42d A_0) {
			arAccountRef.SetFullName(A_0);
		}
		/// <summary>
		/// Returns the ListID subelement of the ARAccountRef element.
		/// May be empty.
		/// </summary>
		/// <returns>A String naming the selected element, or blank if no element was selected.</returns>
		public nsoftware.core.j2cs.ibq42d GetARAccountListId() {
			nsoftware.core.j2cs.ibq42d cy = arAccountRef.GetFullName();
			return cy;
		}
		/// <summary>
		/// Returns the FullName subelement of the ARAccountRef element.
		/// May be empty.
		/// </summary>
		/// <returns>A String naming the selected element, or blank if no element was selected.</returns>
		public nsoftware.core.j2cs.ibq42d GetARAccountFullName() {
			nsoftware.core.j2cs.ibq42d cy = arAccountRef.GetListId();
			return cy;
		}
		/// <summary>
		/// This method adds a sub-element to the ARAccountRef element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data to assign to the sub-element.</param>
		public void SetARAccountFullName(nsoftware.core.j2cs.ibq42d A_0) {
			arAccountRef.SetListId(A_0);
		}
		/// <summary>
		/// This method assigns a value to the PONumber element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data.</param>
		public void SetPONumber(nsoftware.core.j2cs.ibq42d A_0) {
			poNumber.SetText(A_0);
		}
		/// <summary>
		/// Returns the PONumber element.
		/// </summary>
		/// <returns>A String with the element value.</returns>
		public nsoftware.core.j2cs.ibq42d GetPONumber() {
			nsoftware.core.j2cs.ibq42d cy = poNumber.GetText();
			return cy;
		}
		/// <summary>
		/// This method adds a sub-element to the TermsRef element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data.</param>
		public void SetTermsFullName(nsoftware.core.j2cs.ibq42d A_0) {
			termsRef.SetListId(A_0);
		}
		/// <summary>
		/// This method adds a sub-element to the TermsRef element.
		/// </summary>
		/// <param name="A_0">A String that contains the XML-safe representation of the data.</param>
		public void SetTermsListId(nsoftware.core.j2cs.ibq42d A_0) {
			termsRef.SetFullName(A_0);
		}
		/// <summary>
		/// Returns the FullName subelement of the TermsRef element.
		/// May be empty.
		/// </summary>
		/// <returns>A String naming the selected element, or blank if no element was selected.</returns>
		public nsoftware.core.j2cs.ibq42d GetTermsFullName() {
			nsoftware.core.j2cs.ibq42d cy = termsRef.GetListId();
			return cy;
		}
		/// <summary>
		/// Returns the ListID subelement of the TermsRef element.
		/// May be empty.
		/// </summary>
		/// <returns>A String naming the selected element, or blank if no element was selected.</returns>
		public nsoftware.core.j2cs.ibq42d GetTermsListId() {
			nsoftware.core.j2cs.ibq42d cy = termsRef.GetFullName();
			return cy;
		}
		/// <summary>
		/// This method assigns a value to the IsPending element.
		/// </summary>
		/// <param name="A_0">The true or false value.</param>
		public void SetIsPending(bool A_0) {
			isPending.SetFlag(A_0);
		}
		/// <summary>
		/// Returns the IsPending element.
		/// </summary>
		/// <returns>A boolean value.</returns>
		public bool GetIsPending() {
			bool cy = isPending.GetFlag();
			return cy;
		}
	}
}
