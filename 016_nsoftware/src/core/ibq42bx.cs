// Absent runtime class, written from its callers (the InventoryAdjustment engine ibq42dj): the
// adjustment lines, each an item with a new or changed quantity or value.
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42bx : ibq42fx {
		internal ibq42bx(object owner, ibq42d name, ibq42d tag, int addRule, int defaultRule, int option)
			: base(owner, name, tag, addRule, defaultRule, option) {
			abm = ibq42d.a("InventoryAdjustmentLine");
			AddColumn(ibq42br.y, ibq42d.a("Item"), ibq42d.a("ItemRef"), 1, 1, 2, 0);
			AddColumn(ibq42br.ab, ibq42d.a("NewQuantity"), ibq42d.a("NewQuantity"), 1, 1, 2, 0);
			AddColumn(ibq42br.ab, ibq42d.a("QuantityDifference"), ibq42d.a("QuantityDifference"), 1, 1, 2, 0);
			AddColumn(ibq42br.z, ibq42d.a("NewValue"), ibq42d.a("NewValue"), 1, 1, 2, 0);
			AddColumn(ibq42br.z, ibq42d.a("ValueDifference"), ibq42d.a("ValueDifference"), 2, 2, 0, 0);
		}
	}
}
