/*
 * Subclass of bOb whose TU override builds a bCm from the inherited N and H.
 */
using sbx220k;
using sbx220k.SBCryptoProv;

namespace sbx220k {
internal sealed class bOR : bOb
{
	protected internal override bCG TU() => new bCm(this.N, this.H);

	protected internal new bCm J() => this.fuy as bCm;
	/// <summary>
	/// Public wrapper over J; gives null if fuy is not a bCm.
	/// </summary>
	public bCm h() => this.J();

	public bOR(TElCustomCryptoProvider provider, bCN context) : base(provider, context)
	{
		;
	}
}
}
