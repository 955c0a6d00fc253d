/*
 * Error message constants for the public-key client; SBSSHPubKeyServer.__Global has a constant
 * with the same name, SErrorUnsupportedVersion, but different text, so importing both namespaces
 * makes __Global ambiguous.
 */
using System;

namespace SBSSHPubKeyClient {
public static class __Global {
	public const string SErrorUnsupportedVersion = "Unsupported Protocol Version";
	public const string SErrorInvalidPacket = "Invalid Packet";
	public const string SErrorTunnelError = "Tunnel Error";
	public const string SErrorConnectionClosed = "Connection closed by lower level protocol";
	public const string SInvalidPublicKey = "Invalid public key";
	public const string SComponentBusy = "Component is busy";
	public const string SUnsupportedByVersion = "Unsupported by protocol version";
}
}
