using SBUtils;
using SBConstants;
using SBArrayBuilder;
using SBMessages;
using SBTPParser;
using SBCustomCertStorage;
using SBX509;
using SBASN1Tree;
using SBStringList;
using SBStringUtils;
using SBSocket;
using SBSSHPacketReader;
using SBSSHPacketWriter;
using SBSSHPipe;
using SBSSHConstants;
using SBSSHCommon;
using SBSSHChannels;
using SBSymmetricCrypto;
using SBPublicKeyCrypto;
using SBSSHKeyStorage;
using SBSSHShellChannels;
using SBSimpleSSH;
using System.Net.Sockets;
using SBSockets;

namespace SBSimpleSSHServer
{
	// type
	public delegate void TSBSimpleSSHServerNewConnectionEvent(object Sender, TElSimpleSSHServerSessionThread Session);

	/// <summary>
	/// Setting Reject refuses the connection before a session is created.
	/// </summary>
	public delegate void TSBSimpleSSHServerBeforeNewConnectionEvent(object Sender, string RemoteIP, int RemotePort, ref bool Reject);

	/// <summary>
	/// This event only reports a failed forwarding and has no way to influence the result.
	/// </summary>
	public delegate void TSBSimpleSSHServerForwardingFailedEvent(object Sender, string LocalHost, int LocalPort, string SrcHost, int SrcPort);

	/// <summary>
	/// Accept decides whether the socket accepted by the forwarding thread is kept.
	/// </summary>
	public delegate void TSBSimpleSSHServerForwardingThreadAcceptEvent(object Sender, TElSocket AcceptedSocket, ref bool Accept);

	public delegate void TSBSimpleSSHServerForwardingThreadSessionTerminateEvent(object Sender, TElSimpleSSHServerForwardingSessionThread Thread);
}
