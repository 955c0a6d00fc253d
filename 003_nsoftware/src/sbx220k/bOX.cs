/*
 * Subclass of bOb whose TU override builds a bOq from the inherited N and H.
 */
using sbx220k;
using sbx220k.SBCryptoProv;

namespace sbx220k {
internal sealed class bOX : bOb
{
	protected internal override bCG TU() => new bOq(this.N, this.H);

	/// <summary>
	/// The as cast gives null, not an exception, when fuy holds no bOq.
	/// </summary>
	protected internal new bOq J() => this.fuy as bOq;
	public bOq h() => this.J();

	public bOX(TElCustomCryptoProvider provider, bCN context) : base(provider, context)
	{
		;
	}
}
}
