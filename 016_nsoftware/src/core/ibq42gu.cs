// Absent runtime class, written from its callers: the receivable sales transaction engine (invoice,
// credit memo): the sales fields plus A/R account, PO number, terms, the pending flag and the
// invoice-style line list.
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal abstract class ibq42gu : ibq42a5 {
		internal ibq42a8 aes;
		internal ibq42q aet;
		internal ibq42a8 aeu;
		internal ibq42e5 aev;

		public ibq42gu(object owner) : base(owner) {
		}

		protected internal override void d0() {
			base.d0();
			aes = new ibq42a8(this, ibq42d.a(""), ibq42d.a("ARAccount"), ibq42d.a("ARAccountRef"), 1, 1, 2);
			aet = new ibq42q(this, ibq42d.a(""), ibq42d.a("PONumber"), ibq42d.a("PONumber"), 1, 1, 2, 25);
			aeu = new ibq42a8(this, ibq42d.a(""), ibq42d.a("Terms"), ibq42d.a("TermsRef"), 1, 1, 2);
			ace = new ibq42ct(this, ibq42d.a("Items"), ibq42d.a("Items Tag Undefined"), 0, 0, 2);
			aev = new ibq42e5(this, false, ibq42d.a("IsPending"), ibq42d.a("IsPending"), 1, 1, 2);
		}

		/// <summary>ARAccountName.</summary>
		public ibq42d GetARAccountName() {
			return aes.GetFullName();
		}
		public void SetARAccountName(ibq42d value) {
			aes.SetFullName(value);
		}

		/// <summary>ARAccountId.</summary>
		public ibq42d GetARAccountId() {
			return aes.GetListId();
		}
		public void SetARAccountId(ibq42d value) {
			aes.SetListId(value);
		}

		/// <summary>PONumber.</summary>
		public ibq42d GetPONumber() {
			return aet.GetText();
		}
		public void SetPONumber(ibq42d value) {
			aet.SetText(value);
		}

		/// <summary>TermsName.</summary>
		public ibq42d GetTermsName() {
			return aeu.GetFullName();
		}
		public void SetTermsName(ibq42d value) {
			aeu.SetFullName(value);
		}

		/// <summary>TermsId.</summary>
		public ibq42d GetTermsId() {
			return aeu.GetListId();
		}
		public void SetTermsId(ibq42d value) {
			aeu.SetListId(value);
		}

		/// <summary>IsPending.</summary>
		public bool GetIsPending() {
			return aev.GetFlag();
		}
		public void SetIsPending(bool value) {
			aev.SetFlag(value);
		}
	}
}
