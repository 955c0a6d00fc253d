/*
 * Subclass of bOb whose TU override builds a bCZ from the inherited N and H.
 */
using sbx220k;
using sbx220k.SBCryptoProv;

namespace sbx220k {
internal sealed class bOL : bOb
{
	protected internal override bCG TU() => new bCZ(this.N, this.H);

	/// <summary>
	/// Hides the base J; the as cast returns null if fuy is not a bCZ.
	/// </summary>
	protected internal new bCZ J() => this.fuy as bCZ;
	public bCZ h() => this.J();

	public bOL(TElCustomCryptoProvider provider, bCN context) : base(provider, context)
	{
		;
	}
}
}
