// Written from its callers: the "subsystem" channel request (RFC 4254 6.5) the SFTP server runs on, with the
// first-commit OnBeforeOpenSubsystem/OnOpenSubsystem events of TElSSHServer, the channel's receive window kept open
// with WINDOW_ADJUST (RFC 4254 5.2) as the subsystem consumes what it is given, and the subsystem channel closed when the
// peer's EOF ends its input (RFC 4254 5.3); also the first-commit OnBeforeOpenCommand event, which the "exec" request
// (TElSSHServer.Transport.cs) offers the command to before it is answered.
using System;
using SBSSHCommon;

namespace SBSSHServer
{
	public partial class TElSSHServer
	{
		public TSSHBeforeOpenSubsystemEvent OnBeforeOpenSubsystem { get { return FOnBeforeOpenSubsystem; } set { FOnBeforeOpenSubsystem = value; } }
		public TSSHOpenSubsystemEvent OnOpenSubsystem { get { return FOnOpenSubsystem; } set { FOnOpenSubsystem = value; } }
		public TSSHBeforeOpenCommandEvent OnBeforeOpenCommand { get { return FOnBeforeOpenCommand; } set { FOnBeforeOpenCommand = value; } }

		/// <summary>The host key's algorithm name offered in KEXINIT (the session's connection information reads it).</summary>
		public string HostKeyAlgorithm { get { return FHostKeyAlgorithm != null ? SBUtils.__Global.StringOfBytes(FHostKeyAlgorithm) : ""; } }

		/// <summary>A "subsystem" request: the name is offered to OnBeforeOpenSubsystem; an accepted one is opened by OnOpenSubsystem.</summary>
		void SSH2ParseSubsystemRequest(TElSSHServerTunnelConnection Conn, byte[] P, int Index, bool WantReply)
		{
			string Subsystem = SBSSHUtils.__Global.ReadString(P, Index + 1, P.Length);
			bool Accept = FOnOpenSubsystem != null;
			if (Accept && FOnBeforeOpenSubsystem != null)
				FOnBeforeOpenSubsystem(this, ref Subsystem, Conn, ref Accept);
			if (WantReply)
				SSH2SendMessage(new byte[] { (byte)(Accept ? 99 : 100) }, U32(Conn.RemoteChannel));
			if (Accept)
			{
				Conn.SetInternalType((int)TSSHChannelType.ctSubsystem);
				FOnOpenSubsystem(this, Conn, Subsystem);
			}
		}

		/// <summary>CHANNEL_EOF: the peer sends no more; a subsystem's input has ended, so its channel closes once what it sent is out.</summary>
		void SSH2ParseChannelEOF(byte[] P)
		{
			TElSSHServerTunnelConnection Conn = Channel(P);
			Conn.EOFReceived = true;
			if (Conn.GetInternalType() == (int)TSSHChannelType.ctSubsystem && !Conn.LocalChannelClosed)
				SSH2CloseTunnel(Conn, true);
		}

		/// <summary>Gives the peer back Count bytes of the channel's receive window.</summary>
		protected internal void SSH2SendChannelWindowAdjust(TElSSHTunnelConnection Conn, int Count)
		{
			if (Count > 0 && !Conn.LocalChannelClosed)
				SSH2SendMessage(new byte[] { 93 }, U32(Conn.RemoteChannel), U32(Count));
		}
	}
}
