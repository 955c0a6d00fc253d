using System;
namespace Core
{
	// Event delegates of the SSH client engines (SshSession, SftpComponent), absent from the first commit: written from
	// their events' callers, in the argument order of the matching ISshClientEvents methods.
	public delegate void KeyAlgorithmEvent(Object Sender, Int32 Algorithm, Int32 Bits, String FingerprintSHA256);
	public delegate void AuthenticationTypeEvent(Object Sender, Int32 AuthenticationType);
	public delegate void AuthTypeEvent(Object Sender, Int32 AuthType);
	public delegate void PasswordPromptEvent(Object Sender, String Prompt, ref String NewPassword, ref Boolean Cancel);
	public delegate void SkipEvent(Object Sender, ref Boolean Skip);
	public delegate void CloseReasonEvent(Object Sender, Int32 CloseReason);
}
