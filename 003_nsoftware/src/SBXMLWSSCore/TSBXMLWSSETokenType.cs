/*
 * Unknown is 3, not 0, so the default value means X509v3.
 */
namespace SBXMLWSSCore {
public enum TSBXMLWSSETokenType : int {
	X509v3 = 0,
	PKCS7 = 1,
	X509PKIPathv1 = 2,
	Unknown = 3,
}

}
