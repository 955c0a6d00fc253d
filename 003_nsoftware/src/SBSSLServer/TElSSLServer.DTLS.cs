// Written for the DTLS server engine (additive to the written TElSSLServer): what SBDTLSServer.TElDTLSServer,
// which derives from it, needs of it. The events are raised through these members (an event can be raised only in the
// class declaring it), and the same BouncyCastle server peer (certificate, client certificates, extensions) runs the
// handshake, offering DTLS versions: the unit's version flags name the TLS version the DTLS version is built on, 4 and 8
// (TLS 1.0/1.1) DTLS 1.0, 16 (TLS 1.2) DTLS 1.2; the connection info reports 4 for DTLS 1.0 and 16 for DTLS 1.2.
using System.Collections.Generic;
using Org.BouncyCastle.Tls;
using SBUtils;

namespace SBSSLServer
{
	public partial class TElSSLServer
	{
		/// <summary>The server peer of a DTLS handshake; ResendMillis: the first retransmission wait (0: BouncyCastle's).</summary>
		protected internal TlsServer CreateDtlsPeer(int ResendMillis)
		{
			return new DtlsPeer(this, ResendMillis);
		}

		/// <summary>The peer has sent close_notify.</summary>
		protected internal bool FPeerClosed;

		protected internal void DoSend(byte[] Buffer)
		{
			OnSend(this, Buffer);
		}

		protected internal int DoReceive(ref byte[] Buffer, int MaxSize)
		{
			int Size;
			OnReceive(this, ref Buffer, MaxSize, out Size);
			return Size;
		}

		protected internal void DoData(byte[] Data)
		{
			Deliver(Data);
		}

		protected internal void DoOpen()
		{
			FOpened = true;
			if (OnOpenConnection != null)
				OnOpenConnection(this);
		}

		protected internal void DoError(int Code, bool Remote)
		{
			if (OnError != null)
				OnError(this, Code, true, Remote);
		}

		protected internal void DoShut(TSBCloseReason Reason)
		{
			Shut(Reason);
		}

		class DtlsPeer : Peer
		{
			readonly TElSSLServer FServer;
			readonly int FResendMillis;

			public DtlsPeer(TElSSLServer Owner, int ResendMillis) : base(Owner)
			{
				FServer = Owner;
				FResendMillis = ResendMillis;
			}

			protected override ProtocolVersion[] GetSupportedVersions()
			{
				List<ProtocolVersion> Result = new List<ProtocolVersion>();
				if ((FServer.Versions & 16) != 0)
					Result.Add(ProtocolVersion.DTLSv12);
				if ((FServer.Versions & (4 | 8)) != 0)
					Result.Add(ProtocolVersion.DTLSv10);
				return Result.ToArray();
			}

			public override int GetHandshakeResendTimeMillis()
			{
				return FResendMillis > 0 ? FResendMillis : base.GetHandshakeResendTimeMillis();
			}

			public override void NotifyAlertReceived(short AlertLevel, short AlertDescription)
			{
				base.NotifyAlertReceived(AlertLevel, AlertDescription);
				if (AlertDescription == Org.BouncyCastle.Tls.AlertDescription.close_notify)
					FServer.FPeerClosed = true;
			}

			public override void NotifyHandshakeComplete()
			{
				base.NotifyHandshakeComplete();
				FServer.FConnectionInfo.Version = (short)(m_context.ServerVersion.Equals(ProtocolVersion.DTLSv12) ? 16 : 4);
			}
		}
	}
}
