// Written from its callers (absent from the first commit): the SAML namespace constants the protocol unit and
// the engines name through the absent SBSAML unit.
public static class SBSAML
{
	public const string SAML10_PROTOCOL_NAMESPACE_URI = "urn:oasis:names:tc:SAML:1.0:protocol";
	public const string SAML11_PROTOCOL_NAMESPACE_URI = "urn:oasis:names:tc:SAML:1.1:protocol";
	public const string SAML20_ASSERTION_NAMESPACE_URI = "urn:oasis:names:tc:SAML:2.0:assertion";
	public const string SAML20_PROTOCOL_NAMESPACE_URI = "urn:oasis:names:tc:SAML:2.0:protocol";
}
