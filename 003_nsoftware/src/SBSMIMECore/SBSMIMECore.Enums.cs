/*
 * smbsNull is 0, so a default tri-state value means unset, not false.
 */
namespace SBSMIMECore {
public enum TElSMimeBoolState {
	smbsNull,
	smbsFalse,
	smbsTrue
}

public enum TElSMimeType {
	smtUnknown,
	smtSignOnly,
	smtCryptOnly,
	smtSignAndCrypt
}
}
