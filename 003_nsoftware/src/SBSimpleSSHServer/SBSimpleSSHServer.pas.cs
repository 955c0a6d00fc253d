/*
 * Declares event signatures for a simple SSH server. They cover new sessions, pre-accept checks by
 * remote address, forwarding failures, and the accept and termination events of forwarding
 * threads.
 */
using SBUtils;
using SBConstants;
using SBMessages;
using SBCustomCertStorage;
using SBX509;
using SBASN1Tree;
using SBStringList;
using SBSocket;
using SBSSHConstants;
using SBSSHCommon;
using SBSymmetricCrypto;
using SBPublicKeyCrypto;
using SBSSHKeyStorage;
using System.Net.Sockets;

namespace SBSimpleSSHServer
{
	// type
	public delegate void TSBSimpleSSHServerNewConnectionEvent(object Sender, TElSimpleSSHServerSessionThread Session);

	/// <summary>
	/// Reject is by ref, so the handler can refuse based on RemoteIP and RemotePort.
	/// </summary>
	public delegate void TSBSimpleSSHServerBeforeNewConnectionEvent(object Sender, string RemoteIP, int RemotePort, ref bool Reject);

	public delegate void TSBSimpleSSHServerForwardingFailedEvent(object Sender, string LocalHost, int LocalPort, string SrcHost, int SrcPort);

	/// <summary>
	/// Accept is by ref, and the handler receives the socket already accepted.
	/// </summary>
	public delegate void TSBSimpleSSHServerForwardingThreadAcceptEvent(object Sender, TElSocket AcceptedSocket, ref bool Accept);

	/// <summary>
	/// Passes the forwarding thread itself rather than a socket.
	/// </summary>
	public delegate void TSBSimpleSSHServerForwardingThreadSessionTerminateEvent(object Sender, TElSimpleSSHServerForwardingSessionThread Thread);
}
