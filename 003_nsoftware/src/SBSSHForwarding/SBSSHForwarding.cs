/*
 * Delegate and enum types for SSH port-forwarding events; Reject, Allow, Accept, Cancel and
 * AuthMethod are ref, so handlers answer through them.
 */
using System;

namespace SBSSHForwarding {
public delegate void TSBSSHBeforeConnectingEvent(System.Object Sender, SBSSHClient.TElSSHClient Client, SBSocket.TElSocket Socket);

public delegate void TSBSSHConnectionErrorEvent(System.Object Sender, TElSSHForwardedConnection Conn, int ErrorCode);

public delegate void TSBSSHConnectionEvent(System.Object Sender, TElSSHForwardedConnection Conn);

/// <summary>
/// Channel and socket states have the same four steps in the same order, 0 to 3, so a cast between
/// the two enums keeps the step.
/// </summary>
public enum TSBSSHForwardingChannelState {
	fcsEstablishing,
	fcsActive,
	fcsClosing,
	fcsClosed
}

public delegate void TSBSSHForwardingCiphersNegotiatedEvent(System.Object Sender);

public delegate void TSBSSHForwardingCloseEvent(System.Object Sender);

public delegate void TSBSSHForwardingOpenEvent(System.Object Sender);

/// <summary>
/// sfpLow is 0, so the default priority is low, not normal.
/// </summary>
public enum TSBSSHForwardingPriority {
	sfpLow,
	sfpNormal,
	sfpHigh
}

public enum TSBSSHForwardingSocketState {
	fssEstablishing,
	fssActive,
	fssClosing,
	fssClosed
}

public enum TSBSSHForwardingType {
	sftLocal,
	sftRemote,
	sftDynamic
}

public delegate void TSBSSHLPFAcceptEvent(System.Object Sender, SBSocket.TElSocket Socket);

public delegate void TSBSSHSocketAcceptEvent(System.Object Sender, SBSocket.TElSocket Socket, ref bool Reject);

/// <summary>
/// AuthMethods is an int array passed by value; AuthMethod and Cancel are the values a handler
/// returns.
/// </summary>
public delegate void TSBSSHSocksAuthMethodChooseEvent(System.Object Sender, TElSSHForwardedConnection Conn, int[] AuthMethods, ref int AuthMethod, ref bool Cancel);

public delegate void TSBSSHSocksAuthPasswordEvent(System.Object Sender, TElSSHForwardedConnection Conn, string Username, string Password, ref bool Accept);

public delegate void TSBSSHSocksConnectEvent(System.Object Sender, TElSSHForwardedConnection Conn, string DestHost, int DestPort, ref bool Allow);

public delegate void TSBSSHTunnelCloseEvent(System.Object Sender, TElSSHForwardingTunnel Tunnel);

public delegate void TSBSSHTunnelOpenEvent(System.Object Sender, TElSSHForwardingTunnel Tunnel);
}
