// Absent runtime classes, written from their callers (ibq42r's item accessors, ibq42di's expense
// accessors): the item lines (ibq42e) and expense lines (ibq42am) of the purchase-side transactions.
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42e : ibq42fx {
		internal ibq42e(object owner, ibq42d name, ibq42d tag, int addRule, int defaultRule, int option)
			: base(owner, name, tag, addRule, defaultRule, option) {
			abm = ibq42d.a("ItemLine");
			abn = ibq42d.a("ItemGroupLine");
			AddColumn(ibq42br.aa, ibq42d.a("LineId"), ibq42d.a("TxnLineID"), 2, 0, 0, 0);
			AddColumn(ibq42br.y, ibq42d.a("Item"), ibq42d.a("ItemRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.y, ibq42d.a("ItemGroup"), ibq42d.a("ItemGroupRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.aa, ibq42d.a("Description"), ibq42d.a("Desc"), 1, 1, 2, 4095);
			AddColumn(ibq42br.ab, ibq42d.a("Quantity"), ibq42d.a("Quantity"), 1, 1, 2, 1);
			AddColumn(ibq42br.ac, ibq42d.a("Cost"), ibq42d.a("Cost"), 1, 1, 2, 0);
			AddColumn(ibq42br.z, ibq42d.a("Amount"), ibq42d.a("Amount"), 1, 1, 2, 0);
			AddColumn(ibq42br.y, ibq42d.a("Customer"), ibq42d.a("CustomerRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.y, ibq42d.a("Class"), ibq42d.a("ClassRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.y, ibq42d.a("TaxCode"), ibq42d.a("SalesTaxCodeRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.aa, ibq42d.a("BillableStatus"), ibq42d.a("BillableStatus"), 1, 1, 2, 0);
		}
	}

	internal class ibq42am : ibq42fx {
		internal ibq42am(object owner, ibq42d name, ibq42d tag, int addRule, int defaultRule, int option)
			: base(owner, name, tag, addRule, defaultRule, option) {
			abm = ibq42d.a("ExpenseLine");
			AddColumn(ibq42br.aa, ibq42d.a("LineId"), ibq42d.a("TxnLineID"), 2, 0, 0, 0);
			AddColumn(ibq42br.y, ibq42d.a("Account"), ibq42d.a("AccountRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.z, ibq42d.a("Amount"), ibq42d.a("Amount"), 1, 1, 2, 0);
			AddColumn(ibq42br.aa, ibq42d.a("Memo"), ibq42d.a("Memo"), 1, 1, 2, 4095);
			AddColumn(ibq42br.y, ibq42d.a("Customer"), ibq42d.a("CustomerRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.y, ibq42d.a("Class"), ibq42d.a("ClassRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.aa, ibq42d.a("BillableStatus"), ibq42d.a("BillableStatus"), 1, 1, 2, 0);
		}
	}
}
