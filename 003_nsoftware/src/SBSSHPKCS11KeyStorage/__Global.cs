/*
 * Error message constants for the key storage code; as const values, their text is compiled into
 * each caller.
 */
using SBConstants;

namespace SBSSHPKCS11KeyStorage {
public static class __Global {

	public const string SIncompatibleKeyType = "Incompatible key object type";
	public const string SComponentDoesNotSupportSerialization = "Component does not support serialization";
	public const string SComponentRequiresElevatedPermissions = "The component requires elevated permissions";
}
}
