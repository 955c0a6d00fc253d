// Absent from the first commit: the DTLS server engine, one per client, written from its caller
// (Core/DtlsServerSession.cs), only the members it calls, on the written TLS server engine TElSSLServer (certificate,
// client certificates, extensions and events are its own). As the TLS engines are here, it runs over BouncyCastle: its
// DTLS server protocol, carried by the engine's events through a datagram channel (TElDTLSDatagramChannel.cs): Open
// starts the handshake, each DataAvailable takes one datagram from OnReceive; once the handshake has ended OnOpenConnection
// fires and application data comes out through OnData. A failed handshake reports its alert through OnError and ends with
// OnCloseConnection. DatagramSize bounds the datagrams, longer data is split when SplitLongData is set (else refused);
// the retransmission timer's first wait is TimerValue when it is used. Disabled (Enabled false), the datagrams pass
// through unchanged (the TLS server engine's plain mode). Keep-alives and key-material export are the TLS server's (no
// heartbeat; export raises).
using System;
using Org.BouncyCastle.Tls;
using SBSSLServer;
using SBUtils;

namespace SBDTLSServer
{
	public class TElDTLSServer : TElSSLServer
	{
		TElDTLSDatagramChannel FChannel;

		public int DatagramSize = 1500;
		public bool SplitLongData = true;
		public bool UseRetransmissionTimer = true;
		public int TimerValue;

		public override void Open()
		{
			if (!Enabled)
			{
				base.Open();
				return;
			}
			FActive = true;
			FPeerClosed = false;
			int Resend = UseRetransmissionTimer ? TimerValue : 0;
			FChannel = new TElDTLSDatagramChannel(DatagramSize, DoSend);
			FChannel.Start(Transport => new DtlsServerProtocol().Accept(CreateDtlsPeer(Resend), Transport));
			Settled();
		}

		public override void DataAvailable()
		{
			if (!Enabled)
			{
				base.DataAvailable();
				return;
			}
			if (FChannel == null)
				return;
			byte[] Buffer = new byte[65536];
			int Size = DoReceive(ref Buffer, Buffer.Length);
			if (Size <= 0)
				return;
			byte[] Datagram = new byte[Size];
			Array.Copy(Buffer, Datagram, Size);
			bool Handshaking = !FChannel.Done;
			FChannel.Put(Datagram);
			if (Handshaking)
				Settled();
			else
				Drain();
		}

		/// <summary>After a step of the handshake: an ended handshake opens the session, or reports its failure.</summary>
		void Settled()
		{
			if (!FChannel.Done || FOpened)
				return;
			if (FChannel.Transport != null)
			{
				DoOpen();
				Drain();
				return;
			}
			Exception E = FChannel.Error;
			FChannel = null;
			DoError(E is TlsFatalAlert ? (E as TlsFatalAlert).AlertDescription : E is TlsFatalAlertReceived ? (E as TlsFatalAlertReceived).AlertDescription : AlertDescription.internal_error, E is TlsFatalAlertReceived);
			DoShut(TSBCloseReason.crError);
		}

		void Drain()
		{
			try
			{
				byte[] Data;
				while (FChannel != null && (Data = FChannel.Read()) != null)
					DoData(Data);
				if (FPeerClosed)
					Ended(TSBCloseReason.crClose);
			}
			catch (System.IO.IOException E)
			{
				DoError(E is TlsFatalAlert ? (E as TlsFatalAlert).AlertDescription : E is TlsFatalAlertReceived ? (E as TlsFatalAlertReceived).AlertDescription : AlertDescription.internal_error, E is TlsFatalAlertReceived);
				Ended(TSBCloseReason.crError);
			}
		}

		void Ended(TSBCloseReason Reason)
		{
			if (FChannel == null)
				return;
			FChannel.Close(true);
			FChannel = null;
			DoShut(Reason);
		}

		public new void SendData(byte[] Buffer, int StartIndex, int Count)
		{
			if (!Enabled)
			{
				base.SendData(Buffer, StartIndex, Count);
				return;
			}
			if (FChannel == null || FChannel.Transport == null)
				throw new EElSSLServerError("The DTLS session is not established");
			int Limit = FChannel.Transport.GetSendLimit();
			if (Count > Limit && !SplitLongData)
				throw new EElSSLServerError(String.Format("The data ({0} bytes) do not fit in a datagram ({1} bytes)", Count, Limit));
			for (int Sent = 0; Sent < Count; Sent += Limit)
				FChannel.Transport.Send(Buffer, StartIndex + Sent, Math.Min(Limit, Count - Sent));
		}

		/// <summary>Ends the session: close_notify unless Silent (or the session never came up).</summary>
		public override void Close(bool Silent)
		{
			if (!Enabled || FChannel == null)
			{
				base.Close(Silent);
				return;
			}
			FChannel.Close(Silent || !FOpened);
			FChannel = null;
			DoShut(TSBCloseReason.crClose);
		}

		public override void Destroy()
		{
			if (FChannel != null)
				FChannel.Close(true);
			FChannel = null;
			base.Destroy();
		}
	}
}
