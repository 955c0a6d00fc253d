namespace App.Transactions {
/// <summary>
/// The <code>ItemList</code> is a collection of markup line items.
/// 
/// </summary>
internal sealed class ItemList : LineGroupBase {
	internal ItemList(object d, string h, string l, string v, string y, int z, int aa, int ab) : base(d, h, l, v, y, z, aa, ab) {
	}

	public override void AddLine(string d) {
		Lines.Add(new MarkupLineItem(d));
	}
}
}
