/*
 * JWS signing algorithms, numbered 0 to 12 in the order declared; jwsNone is pinned to 99, which
 * keeps it apart from the signing values.
 */
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {

	public enum JwsAlgorithms {
		jwsHS256,
		jwsHS384,
		jwsHS512,
		jwsRS256,
		jwsRS384,
		jwsRS512,
		jwsES256,
		jwsES384,
		jwsES512,
		jwsPS256,
		jwsPS384,
		jwsPS512,
		jwsES256K,
		jwsNone = 99
	}
}
