/*
 * Models an account record as a fixed table of twenty field objects, with typed getters and
 * setters over them. The constructor keeps an optional source and then calls d0. d0 creates every
 * field, fills the account-type name table and stores each field in base.k, so every accessor
 * depends on d0 having run. dz supplies the record name that the request builders in ibq42fa
 * insert into query and delete XML. cz rejects updates, and de checks the returned account type
 * after a response.
 */
using System;

using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42a9 : ibq42fa {

		public const int aae = 0;

		public const int aaf = 1;

		public const int aag = 2;

		public const int aah = 3;

		public const int aai = 4;

		public const int aaj = 5;

		public const int aak = 6;

		public const int aal = 7;

		public const int aam = 8;

		public const int aan = 9;

		public const int aao = 10;

		public const int aap = 11;

		public const int aaq = 12;

		public const int aar = 13;

		public const int o = 14;

		public const int p = 15;

		public const int q = 16;

		public const int r = 17;

		public const int s = 18;

		/// <summary>
		/// Slot numbers in base.k for each field. d0 stores the fields at exactly these positions,
		/// so changing one here means changing the matching assignment in d0.
		/// </summary>
		private const int IdIndex = 0;

		private const int TimeCreatedIndex = 1;

		private const int TimeModifiedIndex = 2;

		private const int EditSequenceIndex = 3;

		private const int AccountNameIndex = 4;

		private const int FullNameIndex = 5;

		private const int IsActiveIndex = 6;

		private const int ParentIndex = 7;

		private const int SublevelIndex = 8;

		private const int AccountTypeIndex = 9;

		private const int SpecialAccountTypeIndex = 10;

		private const int AccountNumberIndex = 11;

		private const int BankNumberIndex = 12;

		private const int DescriptionIndex = 13;

		private const int NonInclusiveBalanceIndex = 14;

		private const int BalanceIndex = 15;

		private const int TaxLineInfoIndex = 16;

		private const int CashFlowClassificationIndex = 17;

		private const int OpeningBalanceIndex = 18;

		private const int OpeningBalanceDateIndex = 19;



		internal ibq42q an;

		internal ibq42q ao;

		internal ibq42q ap;

		internal ibq42q aq;

		internal ibq42q ar;

		internal ibq42q @as;

		internal ibq42e5 at;

		internal ibq42a8 au;

		internal ibq42dn av;

		internal ibq42dw aw;

		internal ibq42q ax;

		internal ibq42q ay;

		internal ibq42q az;

		internal ibq42q a0;

		internal ibq42gl a1;

		internal ibq42gl a2;

		internal ibq42q a3;

		internal ibq42q a4;

		internal ibq42gl a5;

		internal ibq42co a6;

		/// <summary>
		/// Supplies the record name that ibq42fa places around requests, giving for example
		/// "&lt;AccountQueryRq&gt;&lt;ListID&gt;" and
		/// "&lt;ListDelType&gt;Account&lt;/ListDelType&gt;".
		/// </summary>
		internal override ibq42d dz() {
			ibq42d result = ibq42d.a("Account");
			return result;
		}

		protected internal override void d0() {
			// The array size and base.l are both 20, one per Index constant, so adding a field
			// means raising both and adding a slot assignment.
			base.k = new ibq42do[20];
			base.l = 20;
			// Each field receives this instance, a field name and a second name, followed by
			// numeric rules. The two names differ for several fields, such as Id/ListID,
			// AccountName/Name, Description/Desc and Balance/TotalBalance.
			an = new ibq42q(this, ibq42d.a(""), ibq42d.a("Id"), ibq42d.a("ListID"), 2, 2, 0);
			ao = new ibq42q(this, ibq42d.a(""), 
				ibq42d.a("TimeCreated"), ibq42d.a("TimeCreated"), 
				2, 2, 0);
			ap = new ibq42q(this, ibq42d.a(""), ibq42d.a("TimeModified"), 
				ibq42d.a("TimeModified"), 2, 2, 0);
			aq = new ibq42q(this, 
				ibq42d.a(""), ibq42d.a("EditSequence"), 
				ibq42d.a("EditSequence"), 2, 2, 0, 16);
			ar = new ibq42q(this, ibq42d.a(""), 
				ibq42d.a("AccountName"), ibq42d.a("Name"), 0, 2, 2, 31);
			@as = new ibq42q(this, 
				ibq42d.a(""), ibq42d.a("FullName"), 
				ibq42d.a("FullName"), 2, 2, 0, 159);
			at = new ibq42e5(
				this, true, ibq42d.a("IsActive"), 
				ibq42d.a("IsActive"), 1, 2, 
				2);
			au = new ibq42a8(this, ibq42d.a(""), 
				ibq42d.a("Parent"), ibq42d.a("ParentRef"), 
				1, 2, 2);
			av = new ibq42dn(
				this, 0, ibq42d.a("Sublevel"), 
				ibq42d.a("Sublevel"), 2, 
				2, 0);
			aw = new ibq42dw(
				this, 0, ibq42d.a("AccountType"), 
				ibq42d.a("AccountType"), 
				0, 2, 2, 17);
			ax = new ibq42q(this, ibq42d.a(""), ibq42d.a("SpecialAccountType"), 
				ibq42d.a("SpecialAccountType"), 2, 
				2, 2);
			ay = new ibq42q(this, ibq42d.a(""), 
				ibq42d.a("AccountNumber"), ibq42d.a("AccountNumber"), 1, 
				2, 2, 7);
			az = new ibq42q(this, ibq42d.a(""), 
				ibq42d.a("BankNumber"), ibq42d.a("BankNumber"), 1, 
				2, 2, 25);
			a0 = new ibq42q(this, ibq42d.a(""), 
				ibq42d.a("Description"), ibq42d.a("Desc"), 1, 
				2, 2, 200);
			a1 = new ibq42gl(
				this, 0, ibq42d.a("NonInclusiveBalance"), 
				ibq42d.a("Balance"), 
				2, 2, 0);
			a2 = new ibq42gl(this, 0, ibq42d.a("Balance"), ibq42d.a("TotalBalance"), 2, 
				2, 0);
			a3 = new ibq42q(this, 
				ibq42d.a(""), ibq42d.a("TaxLineInfo"), 
				ibq42d.a("TaxLineInfoRet"), 2, 
				2, 0);
			a4 = new ibq42q(this, 
				ibq42d.a(""), ibq42d.a("CashFlowClassification"), 
				ibq42d.a("CashFlowClassification"), 
				2, 2, 0);
			a5 = new ibq42gl(
				this, 0, ibq42d.a("OpeningBalance"), 
				ibq42d.a("OpenBalance"), 
				1, 2, 2);
			a6 = new ibq42co(
				this, ibq42d.a(""), ibq42d.a("OpeningBalanceDate"), 
				ibq42d.a("OpenBalanceDate"), 
				1, 2, 2);
			// Registers a name for each account-type number: "Bank" is 3 and "NonPosting" is 16.
			// Number 17 is the value de resets to 0. These calls need aw to exist, so they must
			// follow its creation.
			aw.a(ibq42d.a("AccountsPayable"), 1);
			aw.a(ibq42d.a("AccountsReceivable"), 2);
			aw.a(ibq42d.a("Bank"), 3);
			aw.a(ibq42d.a("CostOfGoodsSold"), 4);
			aw.a(ibq42d.a("CreditCard"), 5);
			aw.a(ibq42d.a("Equity"), 6);
			aw.a(ibq42d.a("Expense"), 7);
			aw.a(ibq42d.a("FixedAsset"), 8);
			aw.a(ibq42d.a("Income"), 9);
			aw.a(ibq42d.a("LongTermLiability"), 10);
			aw.a(ibq42d.a("OtherAsset"), 11);
			aw.a(ibq42d.a("OtherCurrentAsset"), 12);
			aw.a(ibq42d.a("OtherCurrentLiability"), 13);
			aw.a(ibq42d.a("OtherExpense"), 14);
			aw.a(ibq42d.a("OtherIncome"), 15);
			aw.a(ibq42d.a("NonPosting"), 16);
			aw.a(ibq42d.a("???"), 17);
			// The slot order matches the Index constants, for example aw at AccountTypeIndex 9 and
			// a6 at OpeningBalanceDateIndex 19.
			base.k[0] = an;
			base.k[1] = ao;
			base.k[2] = ap;
			base.k[3] = aq;
			base.k[4] = ar;
			base.k[5] = @as;
			base.k[6] = at;
			base.k[7] = au;
			base.k[8] = av;
			base.k[9] = aw;
			base.k[10] = ax;
			base.k[11] = ay;
			base.k[12] = az;
			base.k[13] = a0;
			base.k[14] = a1;
			base.k[15] = a2;
			base.k[16] = a3;
			base.k[17] = a4;
			base.k[18] = a5;
			base.k[19] = a6;
		}

		/// <summary>
		/// Only an ibq42k source is stored in base.bo, so any other object, including null, leaves
		/// bo untouched. d0 runs last so that the fields exist before any accessor is used.
		/// </summary>
		public ibq42a9(object source, object owner)
			: base(owner) {
			if (source is ibq42k) {
				base.bo = (ibq42k) source;
			}

			d0();
		}

		public ibq42d e() {
			ibq42d result = aq.GetText();
			return result;
		}

		/// <summary>
		/// Unlike the other setters, this one writes the edit sequence with SetTextUnmarked instead
		/// of SetText.
		/// </summary>
		public void h(ibq42d value) {
			aq.SetTextUnmarked(value);
		}

		public ibq42d l() {
			ibq42d result = an.GetText();
			return result;
		}

		public bool i() {
			bool result = at.GetFlag();
			return result;
		}

		public void a(bool value) {
			at.SetFlag(value);
		}

		/// <summary>
		/// The parent is read and written through the same au field, either by full name (k, c) or
		/// by list id (n, g).
		/// </summary>
		public ibq42d k() {
			ibq42d result = au.GetFullName();
			return result;
		}

		public void c(ibq42d value) {
			au.SetFullName(value);
		}

		public ibq42d n() {
			ibq42d result = au.GetListId();
			return result;
		}

		public void g(ibq42d value) {
			au.SetListId(value);
		}

		public ibq42d m() {
			ibq42d result = ar.GetText();
			return result;
		}

		public void b(ibq42d value) {
			ar.SetText(value);
		}

		public ibq42d g() {
			ibq42d result = ay.GetText();
			return result;
		}

		public void a(ibq42d value) {
			ay.SetText(value);
		}

		public ibq42d b() {
			ibq42d result = az.GetText();
			return result;
		}

		public void i(ibq42d value) {
			az.SetText(value);
		}

		/// <summary>
		/// The balance comes from a2 as an int of cents and has no setter here. Only the opening
		/// balance a5 can be written, through b(int).
		/// </summary>
		public int f() {
			int result = a2.GetCents();
			return result;
		}

		public int c() {
			int result = a5.GetCents();
			return result;
		}

		public void b(int value) {
			a5.SetCents(value);
		}

		public ibq42d d() {
			ibq42d result = a6.GetText();
			return result;
		}

		public void f(ibq42d value) {
			a6.SetText(value);
		}

		public ibq42d j() {
			ibq42d result = a0.GetText();
			return result;
		}

		public void d(ibq42d value) {
			a0.SetText(value);
		}

		/// <summary>
		/// Returns the account type as its number from the table built in d0, for example 7 for
		/// "Expense". a(int) writes the number back through aw.cb.
		/// </summary>
		public int h() {
			int result = aw.GetNumber();
			return result;
		}

		public void a(int value) {
			aw.cb(value);
		}

		/// <summary>
		/// Overrides the empty cz in ibq42fa, so any update attempt raises error 421.
		/// </summary>
		protected internal override void cz() {
			throw new ibq42cx(421, ibq42d.a("Update is not supported for this component."));
		}

		/// <summary>
		/// After a response, an account type number of 17 is reported with code 104 through y and
		/// then reset to 0 through a(int). The response text itself is not read here.
		/// </summary>
		protected internal override void de(ibq42d response) {
			if (h() == 17) {
				y(104, ibq42d.a("QuickBooks has returned an undocumented Account Type."));
				a(0);
			}
		}
	}
}
