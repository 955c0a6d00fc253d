/*
 * Random-source choices for Ezrand, numbered 0 to 4 in the order declared.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum EzrandAlgorithms {
		raISAAC,
		raMSCryptoAPI,
		raPlatform,
		raSecurePlatform,
		raRC4Random
	}
}
