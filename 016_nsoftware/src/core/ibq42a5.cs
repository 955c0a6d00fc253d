// Absent runtime class, written from its callers: the sales transaction engine (invoice, sales order,
// sales receipt ...). It builds the fields every sales transaction shares, in the qbXML order the
// subclasses put them into their field table, and gives the component their values.
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal abstract class ibq42a5 : ibq42r {
		internal ibq42q ady;
		internal ibq42q aea;
		internal ibq42q d;
		internal ibq42q e;
		internal ibq42dn adz;
		internal ibq42a8 f;
		internal ibq42q g;
		internal ibq42co aeb;
		internal ibq42co aec;
		internal ibq42co aed;
		internal ibq42er aee;
		internal ibq42er aef;
		internal ibq42a8 aeg;
		internal ibq42gl aeh;
		internal ibq42gl aej;
		internal ibq42a8 aei;
		internal ibq42q aek;
		internal ibq42a8 ael;
		internal ibq42e5 aem;
		internal ibq42a8 aen;
		internal ibq42a8 aeo;
		internal ibq42bf aep;
		internal ibq42q aeq;
		internal ibq42a8 aer;
		public ibq42a5(object owner) : base(owner) {
		}

		protected internal override void d0() {
			ady = new ibq42q(this, ibq42d.a(""), ibq42d.a("Id"), ibq42d.a("TxnID"), 2, 0, 2);
			aea = new ibq42q(this, ibq42d.a(""), ibq42d.a("TimeCreated"), ibq42d.a("TimeCreated"), 2, 2, 0);
			d = new ibq42q(this, ibq42d.a(""), ibq42d.a("TimeModified"), ibq42d.a("TimeModified"), 2, 2, 0);
			e = new ibq42q(this, ibq42d.a(""), ibq42d.a("EditSequence"), ibq42d.a("EditSequence"), 2, 0, 2, 16);
			adz = new ibq42dn(this, 0, ibq42d.a("TransactionNumber"), ibq42d.a("TxnNumber"), 2, 2, 0);
			f = new ibq42a8(this, ibq42d.a(""), ibq42d.a("Customer"), ibq42d.a("CustomerRef"), 0, 1, 2);
			g = new ibq42q(this, ibq42d.a(""), ibq42d.a("RefNumber"), ibq42d.a("RefNumber"), 1, 1, 2, 20);
			aeb = new ibq42co(this, ibq42d.a(""), ibq42d.a("TransactionDate"), ibq42d.a("TxnDate"), 1, 1, 2);
			aec = new ibq42co(this, ibq42d.a(""), ibq42d.a("ShipDate"), ibq42d.a("ShipDate"), 1, 1, 2);
			aed = new ibq42co(this, ibq42d.a(""), ibq42d.a("DueDate"), ibq42d.a("DueDate"), 1, 1, 2);
			aee = new ibq42er(this, ibq42d.a(""), ibq42d.a("ShippingAddress"), ibq42d.a("ShipAddress"), 1, 1, 2);
			aef = new ibq42er(this, ibq42d.a(""), ibq42d.a("BillingAddress"), ibq42d.a("BillAddress"), 1, 1, 2);
			aeg = new ibq42a8(this, ibq42d.a(""), ibq42d.a("ShipMethod"), ibq42d.a("ShipMethodRef"), 1, 1, 2);
			aeh = new ibq42gl(this, 0, ibq42d.a("Subtotal"), ibq42d.a("Subtotal"), 2, 2, 0);
			aej = new ibq42gl(this, 0, ibq42d.a("SalesTaxTotal"), ibq42d.a("SalesTaxTotal"), 2, 2, 0);
			aei = new ibq42a8(this, ibq42d.a(""), ibq42d.a("TaxItem"), ibq42d.a("ItemSalesTaxRef"), 1, 1, 2);
			aek = new ibq42q(this, ibq42d.a(""), ibq42d.a("Memo"), ibq42d.a("Memo"), 1, 1, 2, 4095);
			ael = new ibq42a8(this, ibq42d.a(""), ibq42d.a("CustomerMessage"), ibq42d.a("CustomerMsgRef"), 1, 1, 2);
			aem = new ibq42e5(this, false, ibq42d.a("IsToBePrinted"), ibq42d.a("IsToBePrinted"), 1, 1, 2);
			aen = new ibq42a8(this, ibq42d.a(""), ibq42d.a("SalesRep"), ibq42d.a("SalesRepRef"), 1, 1, 2);
			aeo = new ibq42a8(this, ibq42d.a(""), ibq42d.a("CustomerSalesTax"), ibq42d.a("CustomerSalesTaxCodeRef"), 1, 1, 2);
			aep = new ibq42bf(this, 0, ibq42d.a("SalesTaxPercentage"), ibq42d.a("SalesTaxPercentage"), 2, 2, 2);
			aeq = new ibq42q(this, ibq42d.a(""), ibq42d.a("FOB"), ibq42d.a("FOB"), 1, 1, 2, 13);
			aer = new ibq42a8(this, ibq42d.a(""), ibq42d.a("Class"), ibq42d.a("ClassRef"), 1, 1, 2);
			((ibq42b)this).b = new ibq42gl(this, 0, ibq42d.a("Tax1Total"), ibq42d.a("Tax1Total"), 1, 1, 2);
			((ibq42b)this).c = new ibq42gl(this, 0, ibq42d.a("Tax2Total"), ibq42d.a("Tax2Total"), 1, 1, 2);
			abr = new ibq42q(this, ibq42d.a(""), ibq42d.a("ExchangeRate"), ibq42d.a("ExchangeRate"), 1, 1, 2);
			((ibq42b)this).b.r(ibq42d.a("CA2.0"));
			((ibq42b)this).c.r(ibq42d.a("CA2.0"));
			abr.r(ibq42d.a("CA2.0"));
			aeo.q(ibq42d.a("CustomerTaxCodeRef"));
			aei.q(ibq42d.a("EXCLUDE"));
			aej.q(ibq42d.a("EXCLUDE"));
			aep.q(ibq42d.a("EXCLUDE"));
		}

		/// <summary>RefId.</summary>
		public ibq42d aj() {
			return ady.GetText();
		}

		/// <summary>RefNumber.</summary>
		public ibq42d l() {
			return g.GetText();
		}
		public void p(ibq42d value) {
			g.SetText(value);
		}

		/// <summary>CustomerName.</summary>
		public ibq42d ap() {
			return f.GetFullName();
		}
		public void j(ibq42d value) {
			f.SetFullName(value);
		}

		/// <summary>CustomerId.</summary>
		public ibq42d @as() {
			return f.GetListId();
		}
		public void n(ibq42d value) {
			f.SetListId(value);
		}

		/// <summary>TransactionDate.</summary>
		public ibq42d w() {
			return aeb.GetText();
		}
		public void u(ibq42d value) {
			aeb.SetText(value);
		}

		/// <summary>ShipDate.</summary>
		public ibq42d q() {
			return aec.GetText();
		}
		public void x(ibq42d value) {
			aec.SetText(value);
		}

		/// <summary>DueDate.</summary>
		public ibq42d r() {
			return aed.GetText();
		}
		public void z(ibq42d value) {
			aed.SetText(value);
		}

		/// <summary>ShippingAddress.</summary>
		public ibq42d av() {
			return aee.GetAggregate();
		}
		public void m(ibq42d value) {
			aee.SetAggregate(value);
		}

		/// <summary>BillingAddress.</summary>
		public ibq42d s() {
			return aef.GetAggregate();
		}
		public void q(ibq42d value) {
			aef.SetAggregate(value);
		}

		/// <summary>ShipMethodName.</summary>
		public ibq42d p() {
			return aeg.GetFullName();
		}
		public void k(ibq42d value) {
			aeg.SetFullName(value);
		}

		/// <summary>ShipMethodId.</summary>
		public ibq42d aq() {
			return aeg.GetListId();
		}
		public void y(ibq42d value) {
			aeg.SetListId(value);
		}

		/// <summary>Subtotal.</summary>
		public int m() {
			return aeh.GetCents();
		}

		/// <summary>SalesTaxTotal.</summary>
		public int t() {
			return aej.GetCents();
		}

		/// <summary>TaxItemName.</summary>
		public ibq42d al() {
			return aei.GetFullName();
		}
		public void o(ibq42d value) {
			aei.SetFullName(value);
		}

		/// <summary>TaxItemId.</summary>
		public ibq42d ar() {
			return aei.GetListId();
		}
		public void i(ibq42d value) {
			aei.SetListId(value);
		}

		/// <summary>Memo.</summary>
		public ibq42d z() {
			return aek.GetText();
		}
		public void r(ibq42d value) {
			aek.SetText(value);
		}

		/// <summary>CustomerMessageName.</summary>
		public ibq42d ab() {
			return ael.GetFullName();
		}
		public void l(ibq42d value) {
			ael.SetFullName(value);
		}

		/// <summary>CustomerMessageId.</summary>
		public ibq42d ad() {
			return ael.GetListId();
		}
		public void v(ibq42d value) {
			ael.SetListId(value);
		}

		/// <summary>IsToBePrinted.</summary>
		public bool n() {
			return aem.GetFlag();
		}
		public void c(bool value) {
			aem.SetFlag(value);
		}

		/// <summary>SalesRepName.</summary>
		public ibq42d ag() {
			return aen.GetFullName();
		}
		public void aa(ibq42d value) {
			aen.SetFullName(value);
		}

		/// <summary>SalesRepId.</summary>
		public ibq42d ai() {
			return aen.GetListId();
		}
		public void s(ibq42d value) {
			aen.SetListId(value);
		}
	}
}
