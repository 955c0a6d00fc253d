/*
 * Models a sales order record. d0 creates the field objects specific to the order (customer and
 * terms references, PO number, closed and invoiced flags, total amount, linked transactions, line
 * items, template) and places them into a 35-slot array k at fixed positions, alongside fields
 * taken from the base classes. The constructor attaches the owner, runs d0, then applies version
 * "3.0". The version checks in cu and cz gate use of the component and modification. The public
 * getters and setters only delegate to the field objects created in d0, so d0 must run before any
 * of them.
 */
namespace nsoftware.core {
	using nsoftware.core.j2cs;
	
	
	internal class ibq42ai : ibq42a5 {
		/// <summary>
		/// Constants 11 to 34 name fixed positions in the array k filled by d0; positions 0 to 10
		/// are written with literal indices there instead.
		/// </summary>
		private const int Slot11 = 11;

		private const int PoNumberIndex = 12;

		private const int TermsIndex = 13;

		private const int Slot14 = 14;

		private const int Slot15 = 15;

		private const int Slot16 = 16;

		private const int Slot17 = 17;

		private const int Slot18 = 18;

		private const int Slot19 = 19;

		private const int Slot20 = 20;

		private const int Slot21 = 21;

		private const int Slot22 = 22;

		private const int TotalAmountIndex = 23;

		private const int ManuallyClosedIndex = 24;

		private const int FullyInvoicedIndex = 25;

		private const int Slot26 = 26;

		private const int Slot27 = 27;

		private const int Slot28 = 28;

		private const int Slot29 = 29;

		private const int ItemsIndex = 30;

		private const int LinkedTxnIndex = 31;

		private const int Slot32 = 32;

		private const int Slot33 = 33;

		private const int Slot34 = 34;

		/// <summary>
		/// Sizes k and is stored in l; d0 assigns every index from 0 to 34, so a larger count would
		/// need new assignments or leave null slots.
		/// </summary>
		private const int FieldCount = 35;

		/// <summary>
		/// IsManuallyClosed flag, stored in slot 24; written through b and read through GetFlag.
		/// </summary>
		internal ibq42e5 ak;

		/// <summary>
		/// IsFullyInvoiced flag, stored in slot 25; this class only reads it.
		/// </summary>
		internal ibq42e5 al;

		/// <summary>
		/// PONumber text field, stored in slot 12.
		/// </summary>
		internal ibq42q am;

		/// <summary>
		/// Terms reference (element TermsRef), stored in slot 13, holding both a list id and a full
		/// name.
		/// </summary>
		internal ibq42a8 an;

		/// <summary>
		/// Total amount field (element TotalAmount), stored in slot 23 and read as cents by
		/// GetAmount.
		/// </summary>
		internal ibq42gl ao;

		internal override nsoftware.core.j2cs.ibq42d dz() {
			nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a("SalesOrder");
			return result;
		}

		internal override int dc() {
			int result = -1;
			return result;
		}

		/// <summary>
		/// Returns 30, the slot where d0 stores the items collection ace, so this value and that
		/// assignment must change together.
		/// </summary>
		internal override int dd() {
			int result = ItemsIndex;
			return result;
		}

		protected internal override void d0() {
			// The base setup runs before k is replaced, so any array it builds is discarded in
			// favour of the 35-slot layout below.
			base.d0();
			((ibq42a7)this).k = new ibq42do[FieldCount];
			((ibq42a7)this).l = FieldCount;
			// base.f is replaced with a Customer/CustomerRef reference here, before it is copied
			// into slot 5, so slot 5 holds this new object.
			base.f = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Customer")
				, nsoftware.core.j2cs.ibq42d.a("CustomerRef"), 0, 1, 2);
			ak = new ibq42e5(this, false, nsoftware.core.j2cs.ibq42d.a("IsManuallyClosed"), nsoftware.core.j2cs.ibq42d
				.a("IsManuallyClosed"), 1, 1, 2);
			al = new ibq42e5(this, false, nsoftware.core.j2cs.ibq42d.a("IsFullyInvoiced"), nsoftware.core.j2cs.ibq42d
				.a("IsFullyInvoiced"), 2, 2, 0);
			am = new ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("PONumber"), 
				nsoftware.core.j2cs.ibq42d.a("PONumber"), 1, 1, 2);
			an = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Terms"), nsoftware.core.j2cs.ibq42d
				.a("TermsRef"), 1, 1, 2);
			ao = new ibq42gl(this, 0, nsoftware.core.j2cs.ibq42d.a("Amount"), nsoftware.core.j2cs.ibq42d.a("TotalAmount"
				), 2, 2, 0);
			// The linked transaction list goes to slot 31, the items collection to slot 30 and the
			// template reference to slot 7.
			acf = new ibq42cv(this, nsoftware.core.j2cs.ibq42d.a("LinkedTxnList"), nsoftware.core.j2cs.ibq42d
				.a("LinkedTxn"), 2, 2, 0);
			ace = new ibq42t(this, nsoftware.core.j2cs.ibq42d.a("Items"), nsoftware.core.j2cs.ibq42d.a("Items Tag Undefined"
				), 0, 0, 2);
			acg = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Template"),
				 nsoftware.core.j2cs.ibq42d.a("TemplateRef"), 1, 1, 2);
			// Individual order lines and grouped lines use different element names inside the
			// items collection.
			ace.SetLineElementName(nsoftware.core.j2cs.ibq42d.a("SalesOrderLine"));
			ace.SetGroupLineElementName(nsoftware.core.j2cs.ibq42d.a("SalesOrderLineGroup"));
			acg.r(nsoftware.core.j2cs.ibq42d.a("3.0"));
			((ibq42a7)this).k[ManuallyClosedIndex] = ak;
			((ibq42a7)this).k[FullyInvoicedIndex] = al;
			((ibq42a7)this).k[TotalAmountIndex] = ao;
			((ibq42a7)this).k[0] = ady;
			((ibq42a7)this).k[1] = aea;
			((ibq42a7)this).k[2] = base.d;
			((ibq42a7)this).k[3] = base.e;
			((ibq42a7)this).k[4] = adz;
			((ibq42a7)this).k[5] = base.f;
			((ibq42a7)this).k[9] = base.g;
			((ibq42a7)this).k[8] = aeb;
			((ibq42a7)this).k[Slot17] = aec;
			((ibq42a7)this).k[Slot14] = aed;
			((ibq42a7)this).k[ItemsIndex] = ace;
			((ibq42a7)this).k[Slot11] = aee;
			((ibq42a7)this).k[10] = aef;
			((ibq42a7)this).k[Slot18] = aeg;
			((ibq42a7)this).k[Slot19] = aeh;
			((ibq42a7)this).k[Slot20] = aei;
			((ibq42a7)this).k[Slot22] = aej;
			((ibq42a7)this).k[Slot26] = aek;
			((ibq42a7)this).k[Slot27] = ael;
			((ibq42a7)this).k[Slot28] = aem;
			((ibq42a7)this).k[Slot15] = aen;
			((ibq42a7)this).k[PoNumberIndex] = am;
			((ibq42a7)this).k[TermsIndex] = an;
			((ibq42a7)this).k[Slot29] = aeo;
			((ibq42a7)this).k[Slot21] = aep;
			((ibq42a7)this).k[Slot16] = aeq;
			((ibq42a7)this).k[6] = aer;
			((ibq42a7)this).k[LinkedTxnIndex] = acf;
			((ibq42a7)this).k[Slot32] = ((ibq42b)this).b;
			((ibq42a7)this).k[Slot33] = ((ibq42b)this).c;
			((ibq42a7)this).k[Slot34] = abr;
			((ibq42a7)this).k[7] = acg;
		}

		/// <summary>
		/// Builds the record in a fixed order: owner link first, then the field layout, then the
		/// version.
		/// </summary>
		public ibq42ai(object owner, object context)
			: base(context) {
			// An owner of any other type is ignored and bo keeps its prior value.
			if (owner is ibq42a) {
				((ibq42ci)this).bo = (ibq42a)owner;
			}
			d0();
			// An ibq42ez thrown while applying version "3.0" is swallowed, so construction still
			// completes; other exception types escape the constructor.
			try {
				cu(nsoftware.core.j2cs.ibq42d.a("3.0"));
			}
			catch (ibq42ez ) {
			}
		}

		protected internal override void cz() {
			// Modifying a sales order fails with error 752 unless the ar check against "3.0"
			// passes.
			if (!ar(nsoftware.core.j2cs.ibq42d.a("3.0"))) {
				throw new ibq42cx(752, nsoftware.core.j2cs.ibq42d.a("QBXMLVersion must be 3.0 or higher to modify Sales Orde" +
					"rs."));
			}
		}

		public override void cu(nsoftware.core.j2cs.ibq42d version) {
			// This test runs before base.cu, so a rejected version throws error 999 and the base
			// never receives it.
			if (version.f("1.") != -1 && version.f("2.0") != -1) {
				throw new ibq42cx(999, nsoftware.core.j2cs.ibq42d.a("The SalesOrder component requires that QBXMLVersion be 2" +
					".1 or higher."));
			}
			base.cu(version);
		}

		public void SetPONumber(nsoftware.core.j2cs.ibq42d value) {
			am.SetText(value);
		}

		/// <summary>
		/// SetTermsId sets the Terms reference through an.b, and SetTermsName sets it through an.a.
		/// </summary>
		public void SetTermsId(nsoftware.core.j2cs.ibq42d value) {
			// Sets the list id of the Terms reference held in slot 13.
			an.SetListId(value);
		}

		public void SetTermsName(nsoftware.core.j2cs.ibq42d value) {
			// Sets the full name of the same Terms reference.
			an.SetFullName(value);
		}

		public void SetIsManuallyClosed(bool value) {
			// The getter below reads this flag through GetFlag, a different member of the same
			// field object.
			ak.b(value);
		}

		public nsoftware.core.j2cs.ibq42d GetPONumber() {
			nsoftware.core.j2cs.ibq42d result = am.GetText();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetTermsId() {
			nsoftware.core.j2cs.ibq42d result = an.GetListId();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d GetTermsName() {
			nsoftware.core.j2cs.ibq42d result = an.GetFullName();
			return result;
		}

		/// <summary>
		/// Reads the slot 23 total amount through GetCents as a whole number.
		/// </summary>
		public int GetAmount() {
			int result = ao.GetCents();
			return result;
		}

		public bool GetIsFullyInvoiced() {
			bool result = al.GetFlag();
			return result;
		}

		public bool GetIsManuallyClosed() {
			bool result = ak.GetFlag();
			return result;
		}
	}
}
