// Written from its caller (absent from the part): the purchase-order line group ItemLineGroup builds
// when it renders a group's lines as PurchaseOrderLineMod, as ItemList does for estimate lines and
// SalesOrderLineList for sales-order lines.
namespace App.Transactions {
	internal sealed class TL : LineGroupBase {
		internal TL(object d, string h, string l, string v, string y, int z, int aa, int ab) : base(d, h, l, v, y, z, aa, ab) {
		}

		public override void AddLine(string d) {
			Lines.Add(new PurchaseOrderLine(d));
		}
	}
}
