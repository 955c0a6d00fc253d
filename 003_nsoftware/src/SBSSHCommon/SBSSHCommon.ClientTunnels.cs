// Written from their callers: the SBSSHCommon tunnel types the first-commit SSH client names, absent from the
// first commit (names as the first-commit SBSimpleSSH/SBSftp callers use them). A tunnel describes what the client asks for once logged in (a command, a shell, a subsystem, a forwarding);
// each channel opened for it is a TElSSHTunnelConnection kept in its connection list. TElSSHTunnelList holds the tunnels
// a client sets up in order.
using System;

namespace SBSSHCommon
{
	/// <summary>The SSH-1 session kinds (values of SBSSHConstants' SSH1_SESS_TYPE_ ids).</summary>
	public enum TSSHSessionType { sseShell = 1, sseExecute = 2, sseNone = 3 }

	/// <summary>SSH-1 message numbers under the names the client uses (SBSSHConstants' SSH1_MSG_ values).</summary>
	public static class TSecConst
	{
		public const int SSH1_CMSG_AGENT_REQUEST_FORWARDING = SBSSHConstants.__Global.SSH1_MSG_AGENT_REQUEST_FORWARDING;
		public const int SSH1_CMSG_AUTH_RHOSTS = SBSSHConstants.__Global.SSH1_MSG_AUTH_RHOSTS;
		public const int SSH1_CMSG_AUTH_RSA_RESPONSE = SBSSHConstants.__Global.SSH1_MSG_AUTH_RSA_RESPONSE;
		public const int SSH1_CMSG_EOF = SBSSHConstants.__Global.SSH1_MSG_EOF;
		public const int SSH1_CMSG_EXEC_SHELL = SBSSHConstants.__Global.SSH1_MSG_EXEC_SHELL;
		public const int SSH1_CMSG_EXIT_CONFIRMATION = SBSSHConstants.__Global.SSH1_MSG_EXIT_CONFIRMATION;
		public const int SSH1_CMSG_PORT_FORWARD_REQUEST = SBSSHConstants.__Global.SSH1_MSG_PORT_FORWARD_REQUEST;
		public const int SSH1_CMSG_REQUEST_COMPRESSION = SBSSHConstants.__Global.SSH1_MSG_REQUEST_COMPRESSION;
		public const int SSH1_CMSG_REQUEST_PTY = SBSSHConstants.__Global.SSH1_MSG_REQUEST_PTY;
		public const int SSH1_CMSG_WINDOW_SIZE = SBSSHConstants.__Global.SSH1_MSG_WINDOW_SIZE;
		public const int SSH1_CMSG_X11_REQUEST_FORWARDING = SBSSHConstants.__Global.SSH1_MSG_X11_REQUEST_FORWARDING;
		public const int SSH1_MSG_CHANNEL_DATA = SBSSHConstants.__Global.SSH1_MSG_CHANNEL_DATA;
		public const int SSH1_MSG_CHANNEL_OPEN_CONFIRMATION = SBSSHConstants.__Global.SSH1_MSG_CHANNEL_OPEN_CONFIRMATION;
		public const int SSH1_MSG_PORT_OPEN = SBSSHConstants.__Global.SSH1_MSG_PORT_OPEN;
	}

	/// <summary>SSH-1 session parameters (SSH-1 is not supported: held only).</summary>
	public class TSSH1Params
	{
		public byte[] SessionID, SessionKey;
		public int Cipher, Auth;
	}

	public class TElCustomSSHTunnelParams
	{
	}

	/// <summary>An exception the client raises and catches itself (a certificate form it skips).</summary>
	public class EElSSHSilentException : EElSSHError
	{
		public EElSSHSilentException(string Message) : base(Message) { }
	}

	/// <summary>The client's side of a user-auth handler: none is registered, so the base claims no host key name.</summary>
	public partial class TElSSHAuthHandler
	{
		protected internal virtual int GetAlgorithmFromClientKexDHReply(byte[] HostAlgorithm) { return -1; }

		protected internal virtual bool ValidateServerSignature(int Algorithm, byte[] PubKey, byte[] Signature, byte[] Hash, int HashAlgorithm, ref int ErrorCode, ref string ErrorMessage)
		{
			return false;
		}
	}

	public partial class TElCustomSSHTunnel
	{
		protected internal System.Collections.Generic.List<TElSSHTunnelConnection> FConnections = new System.Collections.Generic.List<TElSSHTunnelConnection>();
		protected internal TElSSHTunnelList FTunnelList;

		public TElCustomSSHTunnel() { }
		public TElCustomSSHTunnel(SBBaseClasses.Component AOwner) { }

		public System.Collections.Generic.List<TElSSHTunnelConnection> ConnectionsList { get { return FConnections; } }
		public int ConnectionCount { get { return FConnections.Count; } }
		public TElSSHTunnelConnection this[int Index] { get { return FConnections[Index]; } }
		/// <summary>A channel of the tunnel is open (its setup requests were accepted) / closed.</summary>
		public event TTunnelEvent OnOpen, OnClose;
		/// <summary>Opening a channel of the tunnel failed (Error: 1 refused by the server, 2 channel open failure).</summary>
		public event TTunnelErrorEvent OnError;
		public TElSSHTunnelList TunnelList { get { return FTunnelList; } set { if (FTunnelList != null) FTunnelList.Remove(this); FTunnelList = value; if (value != null) value.Add(this); } }

		protected internal void AddConnection(TElSSHTunnelConnection Conn) { FConnections.Add(Conn); }

		protected internal void RemoveConnection(TElSSHTunnelConnection Conn)
		{
			if (FConnections.Remove(Conn) && OnClose != null)
				OnClose(this, Conn);
		}

		protected internal virtual void DoOpen(TElSSHTunnelConnection Conn)
		{
			if (OnOpen != null)
				OnOpen(this, Conn);
		}

		protected internal virtual void DoError(int Error, object Data)
		{
			if (OnError != null)
				OnError(this, Error, Data);
		}

		/// <summary>Whether the tunnel opens when the session starts (held: the tunnels in the list open at login; Open opens one later).</summary>
		public bool AutoOpen { get; set; } = true;

		/// <summary>Opens a channel of the tunnel now, on the client whose tunnel list holds it.</summary>
		public void Open(object Data)
		{
			if (FTunnelList == null || FTunnelList.Owner == null)
				throw new EElSSHError("The tunnel is not in a client's tunnel list");
			FTunnelList.Owner.ConnectTunnel(this, Data);
		}

		protected internal virtual void DoSetupSucceeded() { }
		protected internal virtual void DoSetupFailed() { }
	}

	/// <summary>A session channel: its environment, whether a terminal (pty) is asked for and its description.</summary>
	public class TElInteractiveSSHTunnel : TElCustomSSHTunnel
	{
		protected internal SBStringList.TElStringList FEnvironment = new SBStringList.TElStringList();

		public TElInteractiveSSHTunnel() { }
		public TElInteractiveSSHTunnel(SBBaseClasses.Component AOwner) : base(AOwner) { }

		public SBStringList.TElStringList Environment { get { return FEnvironment; } }
		public bool RequestTerminal { get; set; }
		public SBSSHTerm.TElTerminalInfo TerminalInfo { get; set; }
	}

	public class TElShellSSHTunnel : TElInteractiveSSHTunnel
	{
		public TElShellSSHTunnel() { }
		public TElShellSSHTunnel(SBBaseClasses.Component AOwner) : base(AOwner) { }
	}

	/// <summary>Runs Commands (ActiveCommand is the one the next channel runs); Command is the first.</summary>
	public class TElCommandSSHTunnel : TElInteractiveSSHTunnel
	{
		protected internal SBStringList.TElStringList FCommands = new SBStringList.TElStringList();

		public TElCommandSSHTunnel() { }
		public TElCommandSSHTunnel(SBBaseClasses.Component AOwner) : base(AOwner) { }

		public SBStringList.TElStringList Commands { get { return FCommands; } }
		public int ActiveCommand { get; set; }
		public string Command
		{
			get { return FCommands.Count > 0 ? FCommands[0] : ""; }
			set { FCommands.Clear(); FCommands.Add(value); }
		}
	}

	public class TElSubsystemSSHTunnel : TElInteractiveSSHTunnel
	{
		public TElSubsystemSSHTunnel() { }
		public TElSubsystemSSHTunnel(SBBaseClasses.Component AOwner) : base(AOwner) { }

		public string Subsystem { get; set; } = "";
	}

	public class TElX11ForwardSSHTunnel : TElInteractiveSSHTunnel
	{
		public byte[] AuthenticationProtocol { get; set; }
		public byte[] Cookie { get; set; }
		public int ScreenNumber { get; set; }
		public TElCustomSSHTunnel Target { get; set; }
	}

	public class TElAuthenticationAgentSSHTunnel : TElCustomSSHTunnel
	{
	}

	public class TElPortForwardSSHTunnel : TElCustomSSHTunnel
	{
		public string Host { get; set; } = "";
		public int Port { get; set; }
		public string ToHost { get; set; } = "";
		public int ToPort { get; set; }
	}

	public class TElLocalPortForwardSSHTunnel : TElPortForwardSSHTunnel
	{
	}

	public class TElRemotePortForwardSSHTunnel : TElPortForwardSSHTunnel
	{
		public bool UseDefaultBindAddress { get; set; }
		public int BoundPort { get; set; }
	}

	/// <summary>The tunnels a client sets up, in order.</summary>
	public class TElSSHTunnelList : SBBaseClasses.TSBDisposableBase
	{
		readonly System.Collections.Generic.List<TElCustomSSHTunnel> FTunnels = new System.Collections.Generic.List<TElCustomSSHTunnel>();

		public TElSSHTunnelList() { }
		public TElSSHTunnelList(SBBaseClasses.Component AOwner) { }

		public int Count { get { return FTunnels.Count; } }
		public TElCustomSSHTunnel this[int Index] { get { return FTunnels[Index]; } }
		/// <summary>The transport whose tunnels these are (set when the list is given to a client).</summary>
		public TElSSHClass Owner { get; set; }
		public void Add(TElCustomSSHTunnel Tunnel) { if (!FTunnels.Contains(Tunnel)) { FTunnels.Add(Tunnel); Tunnel.FTunnelList = this; } }
		public void Remove(TElCustomSSHTunnel Tunnel) { FTunnels.Remove(Tunnel); }
	}
}
