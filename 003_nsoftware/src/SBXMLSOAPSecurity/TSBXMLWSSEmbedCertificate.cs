/*
 * None is 4, not 0, so the default value means InSignature.
 */
namespace SBXMLSOAPSecurity {
public enum TSBXMLWSSEmbedCertificate : int {
	InSignature = 0,
	InBinarySecurityToken = 1,
	InSignedBinarySecurityToken = 2,
	InBinarySecurityTokenAndSignature = 3,
	None = 4,
}

}
