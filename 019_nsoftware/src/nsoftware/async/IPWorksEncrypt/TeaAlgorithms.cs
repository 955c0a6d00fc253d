/*
 * TEA variants, numbered 0 to 2 in the order declared.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum TeaAlgorithms {
		taXXTEA,
		taXTEA,
		taTEA
	}
}
