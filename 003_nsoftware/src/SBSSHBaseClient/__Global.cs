/*
 * Message text constants for the SSH client; as const fields they are copied into calling code at
 * compile time, so callers in other assemblies must be rebuilt to see a change.
 */
using SBUtils;
using SBX509;

namespace SBSSHBaseClient {
public static class __Global {

	public const string SConnFailed = "SSH connection failed due to error";
	public const string SConnError = "SSH connection error";
	public const string SNotConnected = "SSH component not connected";
	public const string SOnKeyValidateNotAssigned = "OnKeyValidate event handler is not assigned to the event";
	public const string SUnassignedValidationHandler = "Key validation handler is not assigned. Please handle the OnKeyValidate event and implement proper key validation code there.";
	/// <summary>
	/// %d is not a String.Format placeholder; String.Format leaves it as literal text.
	/// </summary>
	public const string SFailedToOpenTunnel = "Failed to open SSH tunnel due to error %d";
	public const string SCommandExecutionTimeoutExceeded = "Command execution timeout exceeded";
}
}
