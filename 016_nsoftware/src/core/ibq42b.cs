// Absent runtime class, written from its callers: the transaction engine base. It keeps the
// Canadian tax totals and exchange rate, the IncludeLinkedTxns flag sent with a query by id, and the
// hooks through which the line lists are named (dd: line items, dc: expense lines; -1 for none).
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal abstract class ibq42b : ibq42a7 {
		internal ibq42gl b;
		internal ibq42gl c;
		internal ibq42q abr;
		private bool includeLinkedTxns;

		public ibq42b(object owner) : base(owner) {
		}

		internal abstract int dc();

		internal abstract int dd();

		/// <summary>IncludeLinkedTxns.</summary>
		public bool a2() {
			return includeLinkedTxns;
		}

		public void d(bool value) {
			includeLinkedTxns = value;
		}

		internal override ibq42d dj() {
			ibq42d result = ibq42d.a(includeLinkedTxns ? "</TxnID><IncludeLinkedTxns>true</IncludeLinkedTxns>" : "</TxnID>");
			return ibq42d.a(result, ibq42d.a(ibq42d.a(ibq42d.a("</"), dz()), ibq42d.a("QueryRq>")));
		}

		/// <summary>Config write of a field of a repeated section (e.g. an item line).</summary>
		internal virtual void dg(ibq42d section, ibq42d name, ibq42d value, int index) {
			throw new ibq42cx(201, ibq42d.a(ibq42d.a("Unknown section: "), section));
		}

		/// <summary>Config read of a field of a repeated section.</summary>
		internal virtual ibq42d dh(ibq42d section, ibq42d name, int index) {
			throw new ibq42cx(201, ibq42d.a(ibq42d.a("Unknown section: "), section));
		}
	}
}
