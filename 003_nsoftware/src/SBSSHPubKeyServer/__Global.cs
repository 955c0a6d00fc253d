/*
 * Error message constants for the public-key server; const values are copied into callers at
 * compile time.
 */
using SBConstants;

namespace SBSSHPubKeyServer {
public static class __Global {

	public const string SErrorUnsupportedVersion = "Unsupported version";
	public const string SUnsupportedFeature = "Unsupported feature";
	public const string SKeyParseError = "Key parse error";
	public const string SInvalidObjectType = "Invalid object type";
}
}
