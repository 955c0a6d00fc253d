namespace App.Transactions {
/// <summary>
/// The <code>EarningsAggregate</code> is a collection of Earnings items.
/// 
/// </summary>
internal sealed class EarningsList : LineGroupBase {
	/// <summary>
	/// Passes every argument straight to LineGroupBase; this class only chooses the line type.
	/// </summary>
	internal EarningsList(object d, string h, string l, string v, string y, int z, int aa, int ab) : base(d, h, l, v, y, z, aa, ab) {
	}

	/// <summary>
	/// Each parsed line fragment becomes a new Earnings item appended to Lines.
	/// </summary>
	public override void AddLine(string d) {
		Lines.Add(new Earnings(d));
	}
}
}
