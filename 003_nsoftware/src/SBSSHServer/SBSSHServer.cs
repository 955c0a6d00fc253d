/*
 * Delegate and enum types for SSH server events: accepting sockets, authenticating users, and
 * opening, closing and forwarding channels. Most handlers decide through a ref bool Accept that
 * the raiser reads back after the call; with several handlers attached, each sees the value the
 * previous one set, and the last one wins. Some events also pass ref strings or ports, so a
 * handler can rewrite the request.
 */
using System;

namespace SBSSHServer {
/// <summary>
/// bssBeforeAuth is 0 and so the default; bssDoNotSend is last, at 3.
/// </summary>
public enum TSBSSHBannerSendStage {
	bssBeforeAuth,
	bssAfterSuccess,
	bssAfterFailure,
	bssDoNotSend
}

public delegate void TSSHAcceptEvent(System.Object Sender, SBSocket.TElSocket NewSocket, ref bool Accept);

public delegate void TSSHAuthAttemptEvent(System.Object Sender, string Username, int AuthType, ref bool Accept);

public delegate void TSSHAuthBannerEvent(System.Object Sender, string Username, int AuthType, ref string Banner, ref string LanguageTag);

public delegate void TSSHAuthHostbasedEvent(System.Object Sender, string Username, string ClientUsername, string ClientHostname, SBSSHKeyStorage.TElSSHKey Key, ref bool Accept);

/// <summary>
/// Submethods, Requests and Echoes are passed by value, so a handler fills them in place; Name and
/// Instruction are ref and can be replaced.
/// </summary>
public delegate void TSSHAuthKeyboardEvent(System.Object Sender, string Username, SBStringList.TElStringList Submethods, ref string Name, ref string Instruction, SBStringList.TElStringList Requests, SBUtils.TElBits Echoes);

/// <summary>
/// Takes the earlier Requests with their Responses, and gives the handler NewRequests and Echoes to
/// fill, along with ref Name, Instruction and Accept.
/// </summary>
public delegate void TSSHAuthKeyboardResponseEvent(System.Object Sender, SBStringList.TElStringList Requests, SBStringList.TElStringList Responses, ref string Name, ref string Instruction, SBStringList.TElStringList NewRequests, SBUtils.TElBits Echoes, ref bool Accept);

public delegate void TSSHAuthPasswordChangeEvent(System.Object Sender, string Username, string OldPassword, string NewPassword, ref bool Accept);

/// <summary>
/// ForceChangePassword is ref, so a handler can set it together with Accept.
/// </summary>
public delegate void TSSHAuthPasswordEvent(System.Object Sender, string Username, string Password, ref bool Accept, ref bool ForceChangePassword);

public delegate void TSSHAuthPublicKeyEvent(System.Object Sender, string Username, SBSSHKeyStorage.TElSSHKey Key, ref bool Accept);

/// <summary>
/// DestHost and DestPort are ref while SrcHost and SrcPort are not, so a handler can change the
/// destination but not the source.
/// </summary>
public delegate void TSSHBeforeOpenClientForwardingEvent(System.Object Sender, ref string DestHost, ref int DestPort, string SrcHost, int SrcPort, ref bool Accept);

public delegate void TSSHBeforeOpenCommandEvent(System.Object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, ref string Command, ref bool Accept);

public delegate void TSSHBeforeOpenServerForwardingEvent(System.Object Sender, SBSocket.TElSocket AcceptedSocket, ref bool Accept);

public delegate void TSSHBeforeOpenSessionEvent(System.Object Sender, ref bool Accept);

public delegate void TSSHBeforeOpenShellEvent(System.Object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, ref bool Accept);

/// <summary>
/// Subsystem is ref, so a handler can replace the requested name.
/// </summary>
public delegate void TSSHBeforeOpenSubsystemEvent(System.Object Sender, ref string Subsystem, SBSSHCommon.TElSSHTunnelConnection Connection, ref bool Accept);

public delegate void TSSHBeforeOpenX11ForwardingEvent(System.Object Sender, string OrigIP, int OrigPort, ref bool Accept);

/// <summary>
/// ctNone is last, at 3, so default(TSSHChannelType) is ctShell, not ctNone.
/// </summary>
public enum TSSHChannelType {
	ctShell,
	ctCommand,
	ctSubsystem,
	ctNone
}

public delegate void TSSHCloseClientForwardingEvent(System.Object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, string DestHost, int DestPort, string OrigHost, int OrigPort);

public delegate void TSSHCloseCommandEvent(System.Object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, string Command);

public delegate void TSSHCloseServerForwardingEvent(System.Object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, SBSocket.TElSocket Socket);

public delegate void TSSHCloseShellEvent(System.Object Sender, SBSSHCommon.TElSSHTunnelConnection Connection);

public delegate void TSSHConnectEvent(System.Object Sender, long SessionId, SBSocket.TElSocket NewSocket);

public delegate void TSSHDisconnectEvent(System.Object Sender);

public delegate void TSSHEnvironmentVariableReceivedEvent(System.Object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, string VarName, string VarValue);

public delegate void TSSHFurtherAuthNeededEvent(System.Object Sender, string Username, ref bool Needed);

public delegate void TSSHOpenClientForwardingEvent(System.Object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, string DestHost, int DestPort, string SrcHost, int SrcPort);

public delegate void TSSHOpenCommandEvent(System.Object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, string Command);

public delegate void TSSHOpenServerForwardingEvent(System.Object Sender, SBSSHCommon.TElSSHTunnelConnection Connection);

public delegate void TSSHOpenSessionEvent(System.Object Sender, SBSSHCommon.TElSSHTunnelConnection Connection);

public delegate void TSSHOpenShellEvent(System.Object Sender, SBSSHCommon.TElSSHTunnelConnection Connection);

public delegate void TSSHOpenSubsystemEvent(System.Object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, string Subsystem);

public delegate void TSSHOpenX11ForwardingEvent(System.Object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, string OrigIP, int OrigPort);

public delegate void TSSHServerForwardingCancelEvent(System.Object Sender, string Address, int Port);

public delegate void TSSHServerForwardingFailedEvent(System.Object Sender, System.Object Data);

/// <summary>
/// RealPort is ref and sits beside Port, so the handler can report a port that differs from the one
/// requested.
/// </summary>
public delegate void TSSHServerForwardingRequestEvent(System.Object Sender, string Address, int Port, ref bool Accept, ref int RealPort);

public enum TSSHServerProtService {
	spsNone,
	spsAuth,
	spsConn
}

/// <summary>
/// Server states put Sent (1) before Received (2), the reverse of TSSHClientState.
/// </summary>
public enum TSSHServerState {
	ssBefore,
	ssIdentificationLineSent,
	ssIdentificationLineReceived
}

/// <summary>
/// Size travels beside Buffer, so it need not equal Buffer.Length.
/// </summary>
public delegate void TSSHSpecialMessageEvent(System.Object Sender, int Code, byte[] Buffer, int Size);

public delegate void TSSHTerminalRequestEvent(System.Object Sender, SBSSHCommon.TElSSHTunnelConnection Connection, SBSSHTerm.TElTerminalInfo Info, ref bool Accept);

/// <summary>
/// Every argument except Accept is input only.
/// </summary>
public delegate void TSSHX11ForwardingRequestEvent(System.Object Sender, bool SingleConnection, string AuthProtocol, string AuthCookie, int ScreenNumber, ref bool Accept);
}
