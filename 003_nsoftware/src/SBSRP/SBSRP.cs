/*
 * Two seven-member enums whose suffixes match in order, so a cast between them keeps the suffix,
 * plus a context struct; a default TSRPContext has Initialized false and a null Salt.
 */
using SBMath;

namespace SBSRP {
public enum TSBSRPCredentialPrimeLen {
	srppl1024,
	srpp1536,
	srpp2048,
	srpp3072,
	srpp4096,
	srpp6144,
	srpp8192
}

public struct TSRPContext {
	public byte[] Salt;
	public TLInt A;
	public TLInt A_Small;
	public TLInt B;
	public TLInt B_Small;
	public TLInt V;
	public TLInt U;
	public TLInt N;
	public TLInt K;
	public TLInt G;
	public TLInt X;
	public TLInt S;
	public bool Initialized;
}

public enum TSSRPPrimeLen {
	sr1024,
	sr1536,
	sr2048,
	sr3072,
	sr4096,
	sr6144,
	sr8192
}
}
