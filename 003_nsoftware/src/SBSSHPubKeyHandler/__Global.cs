/*
 * Holds a single message constant, compiled into each caller because it is const.
 */
using SBConstants;

namespace SBSSHPubKeyHandler {
public static class __Global {

	public const string sServerNotAssigned = "Server was not assigned";
}
}
