/*
 * Models a sales receipt record. d0 creates the receipt's own fields (customer, deposit account
 * and payment method references, check number, pending flag, total amount, credit card transaction
 * info, line items, template) and places them with inherited fields into a 35-slot array k. dw
 * routes requests naming CreditCardTxnInfo or one of its sub-paths, or "Update", to the credit
 * card object or to @do; all other requests go to the base. Short-named public methods read and
 * write single fields, and cz requires version 5.0 before a receipt can be modified.
 */
namespace nsoftware.core {
	using nsoftware.core.j2cs;
	
	
	internal class ibq42cz : ibq42a5 {
		/// <summary>
		/// Constants 11 to 34 name positions in k; d0 writes positions 0 to 10 with literal
		/// indices.
		/// </summary>
		private const int Slot11 = 11;

		private const int PendingIndex = 12;

		private const int CheckNumberIndex = 13;

		private const int PaymentMethodIndex = 14;

		private const int Slot15 = 15;

		private const int Slot16 = 16;

		private const int Slot17 = 17;

		private const int Slot18 = 18;

		private const int Slot19 = 19;

		private const int Slot20 = 20;

		private const int Slot21 = 21;

		private const int Slot22 = 22;

		private const int Slot23 = 23;

		private const int TotalAmountIndex = 24;

		private const int Slot25 = 25;

		private const int Slot26 = 26;

		private const int Slot27 = 27;

		private const int Slot28 = 28;

		private const int DepositToAccountIndex = 29;

		private const int CreditCardTxnInfoIndex = 30;

		private const int ItemsIndex = 31;

		private const int Slot32 = 32;

		private const int Slot33 = 33;

		private const int Slot34 = 34;

		/// <summary>
		/// Sizes k; d0 assigns every index from 0 to 34.
		/// </summary>
		private const int FieldCount = 35;

		/// <summary>
		/// Total amount (slot 24), read as cents by g.
		/// </summary>
		internal ibq42gl ak;

		/// <summary>
		/// Deposit account reference (slot 29); its name and id are read by e and h and set by a
		/// and d.
		/// </summary>
		internal ibq42a8 al;

		/// <summary>
		/// Check number text (slot 13), read by c and set by b(string).
		/// </summary>
		internal ibq42q am;

		/// <summary>
		/// Payment method reference (slot 14); its name and id are read by i and f and set by g and
		/// f.
		/// </summary>
		internal ibq42a8 an;

		/// <summary>
		/// IsPending flag (slot 12), read by d() and set by a(bool).
		/// </summary>
		internal ibq42e5 ao;

		/// <summary>
		/// Credit card transaction info (slot 30), the target of the CreditCardTxnInfo requests in
		/// dw.
		/// </summary>
		internal ibq42f ap;

		internal override nsoftware.core.j2cs.ibq42d dz() {
			nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a("SalesReceipt");
			return result;
		}

		internal override int dd() {
			int result = ItemsIndex;
			return result;
		}

		internal override int dc() {
			int result = -1;
			return result;
		}

		protected internal override void d0() {
			// The base setup runs before k is replaced, so this 35-slot layout is what remains.
			base.d0();
			((ibq42a7)this).k = new ibq42do[FieldCount];
			((ibq42a7)this).l = FieldCount;
			base.f = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Customer")
				, nsoftware.core.j2cs.ibq42d.a("CustomerRef"), 1, 1, 2);
			ak = new ibq42gl(this, 0, nsoftware.core.j2cs.ibq42d.a("TotalAmount"), nsoftware.core.j2cs
				.ibq42d.a("TotalAmount"), 2, 2, 0);
			al = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("DepositToAccount"
				), nsoftware.core.j2cs.ibq42d.a("DepositToAccountRef"), 1, 1, 2);
			// Unlike the other text field, the check number receives a trailing 25, the value of
			// Slot25, the slot that holds aek.
			am = new ibq42q(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("CheckNumber"), 
				nsoftware.core.j2cs.ibq42d.a("CheckNumber"), 1, 1, 2, Slot25);
			an = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("PaymentMethod"
				), nsoftware.core.j2cs.ibq42d.a("PaymentMethodRef"), 1, 1, 2);
			ao = new ibq42e5(this, false, nsoftware.core.j2cs.ibq42d.a("IsPending"), nsoftware.core.j2cs.ibq42d.a("IsPending"
				), 1, 1, 2);
			ace = new ibq42ct(this, nsoftware.core.j2cs.ibq42d.a("Items"), nsoftware.core.j2cs.ibq42d.a("Items Tag Undefined"
				), 0, 0, 2);
			ap = new ibq42f(this, nsoftware.core.j2cs.ibq42d.a("CreditCardTxnInfo"), nsoftware.core.j2cs.ibq42d.a("CreditCardTxnInfo"
				), 1, 2, 2);
			acg = new ibq42a8(this, nsoftware.core.j2cs.ibq42d.a(""), nsoftware.core.j2cs.ibq42d.a("Template"),
				 nsoftware.core.j2cs.ibq42d.a("TemplateRef"), 1, 1, 2);
			// The credit card object is configured through r, af and q right after creation,
			// before it is stored in slot 30.
			ap.r(nsoftware.core.j2cs.ibq42d.a("4.1"));
			ap.af();
			ap.q(nsoftware.core.j2cs.ibq42d.a("EXCLUDE"));
			acg.r(nsoftware.core.j2cs.ibq42d.a("3.0"));
			((ibq42ct)(object)ace).SetLineElementName(nsoftware.core.j2cs.ibq42d.a("SalesReceiptLine"));
			((ibq42ct)(object)ace).SetGroupLineElementName(nsoftware.core.j2cs.ibq42d.a("SalesReceiptLineGroup"));
			((ibq42ct)(object)ace).a = true;
			((ibq42a7)this).k[0] = ady;
			((ibq42a7)this).k[1] = aea;
			((ibq42a7)this).k[2] = base.d;
			((ibq42a7)this).k[3] = base.e;
			((ibq42a7)this).k[4] = adz;
			((ibq42a7)this).k[5] = base.f;
			((ibq42a7)this).k[DepositToAccountIndex] = al;
			((ibq42a7)this).k[9] = base.g;
			((ibq42a7)this).k[8] = aeb;
			((ibq42a7)this).k[Slot17] = aec;
			((ibq42a7)this).k[Slot15] = aed;
			((ibq42a7)this).k[ItemsIndex] = ace;
			((ibq42a7)this).k[Slot11] = aee;
			((ibq42a7)this).k[10] = aef;
			((ibq42a7)this).k[Slot18] = aeg;
			((ibq42a7)this).k[Slot20] = aeh;
			((ibq42a7)this).k[Slot21] = aei;
			((ibq42a7)this).k[Slot23] = aej;
			((ibq42a7)this).k[TotalAmountIndex] = ak;
			((ibq42a7)this).k[Slot25] = aek;
			((ibq42a7)this).k[Slot26] = ael;
			((ibq42a7)this).k[Slot27] = aem;
			((ibq42a7)this).k[Slot16] = aen;
			((ibq42a7)this).k[PendingIndex] = ao;
			((ibq42a7)this).k[CheckNumberIndex] = am;
			((ibq42a7)this).k[PaymentMethodIndex] = an;
			((ibq42a7)this).k[Slot28] = aeo;
			((ibq42a7)this).k[Slot22] = aep;
			((ibq42a7)this).k[Slot19] = aeq;
			((ibq42a7)this).k[6] = aer;
			((ibq42a7)this).k[CreditCardTxnInfoIndex] = ap;
			((ibq42a7)this).k[Slot32] = ((ibq42b)this).b;
			((ibq42a7)this).k[Slot33] = ((ibq42b)this).c;
			((ibq42a7)this).k[Slot34] = abr;
			((ibq42a7)this).k[7] = acg;
		}

		/// <summary>
		/// Links the owner only when it is an ibq42ef, then builds the layout; no version is
		/// applied here.
		/// </summary>
		public ibq42cz(object owner, object context) : base(context) {
			if (owner is ibq42ef) {
				((ibq42ci)this).bo = (ibq42ef)owner;
			}
			d0();
		}

		public int g() {
			// Returns the total amount from slot 24 as an integer through GetCents.
			int result = ak.GetCents();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d e() {
			nsoftware.core.j2cs.ibq42d result = al.GetFullName();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d h() {
			nsoftware.core.j2cs.ibq42d result = al.GetListId();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d c() {
			nsoftware.core.j2cs.ibq42d result = am.GetText();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d i() {
			nsoftware.core.j2cs.ibq42d result = an.GetFullName();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d f() {
			nsoftware.core.j2cs.ibq42d result = an.GetListId();
			return result;
		}

		public bool d() {
			bool result = ao.GetFlag();
			return result;
		}

		public nsoftware.core.j2cs.ibq42d b() {
			// Returns the credit card object's whole value as rendered by its dr.
			nsoftware.core.j2cs.ibq42d result = ap.dr();
			return result;
		}

		public void a(nsoftware.core.j2cs.ibq42d value) {
			al.SetFullName(value);
		}

		public void d(nsoftware.core.j2cs.ibq42d value) {
			al.SetListId(value);
		}

		public void b(nsoftware.core.j2cs.ibq42d value) {
			am.SetText(value);
		}

		public void g(nsoftware.core.j2cs.ibq42d value) {
			an.SetFullName(value);
		}

		public void f(nsoftware.core.j2cs.ibq42d value) {
			an.SetListId(value);
		}

		public void a(bool value) {
			ao.SetFlag(value);
		}

		public void c(nsoftware.core.j2cs.ibq42d value) {
			ap.a(value);
		}

		/// <summary>
		/// Dispatches one request, tested in order: the exact CreditCardTxnInfo name, "Update", the
		/// input-info path prefix, the result-info path prefix, then the base.
		/// </summary>
		protected internal override nsoftware.core.j2cs.ibq42d dw(ibq42bg request) {
			if (request.a(nsoftware.core.j2cs.ibq42d.a("CreditCardTxnInfo"))) {
				// Each branch reads when request.a() is true and otherwise writes request.b(); a
				// write falls through to return an empty string.
				if (request.a()) {
					return b();
				}
				c(request.b());
			}
			else if (request.a(nsoftware.core.j2cs.ibq42d.a("Update"))) {
				// Runs @do and returns the shared ibq42ec.r value instead of field text.
				@do();
				return ibq42ec.r;
			}
			else if (request.f().g("CreditCardTxnInfo/CreditCardTxnInputInfo/")) {
				if (request.a()) {
					// 41 is the length of "CreditCardTxnInfo/CreditCardTxnInputInfo/" (18 plus 23
					// characters), the prefix matched just above.
					return ap.m(nsoftware.core.j2cs.ibq42d.a(request.f().a(41)));
				}
				ap.b(nsoftware.core.j2cs.ibq42d.a(request.f().a(41)), request.b());
			}
			else if (request.f().g("CreditCardTxnInfo/CreditCardTxnResultInfo/")) {
				if (request.a()) {
					// 42 is the length of "CreditCardTxnInfo/CreditCardTxnResultInfo/" (18 plus 24
					// characters).
					return ap.m(nsoftware.core.j2cs.ibq42d.a(request.f().a(42)));
				}
				ap.b(nsoftware.core.j2cs.ibq42d.a(request.f().a(42)), request.b());
			}
			else {
				return base.dw(request);
			}
			return nsoftware.core.j2cs.ibq42d.a("");
		}

		protected internal override void cz() {
			// Modifying a receipt fails with error 752 unless the ar check against "5.0" passes.
			if (!ar(nsoftware.core.j2cs.ibq42d.a("5.0"))) {
				throw new ibq42cx(752, nsoftware.core.j2cs.ibq42d.a("QBXMLVersion must be 5.0 or higher to modify Sales Rece" +
					"ipts."));
			}
		}
	}
}
