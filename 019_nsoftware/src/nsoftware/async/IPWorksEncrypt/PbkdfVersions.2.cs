/*
 * Two PBKDF versions: vPBKDF1 is 0 and vPBKDF2 is 1.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum PbkdfVersions {
		vPBKDF1,
		vPBKDF2
	}
}
