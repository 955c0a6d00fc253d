// Absent from the first commit: the DTLS client engine, written from its caller (Core.DtlsClientComponent in
// nsoftware/SecureBlackbox/_DTLSServer.cs), only the members it calls. As the TLS engines are here, it runs over
// BouncyCastle: its DTLS client protocol, carried by the engine's events through a datagram channel (see
// SBDTLSServer/TElDTLSDatagramChannel.cs): Open starts the handshake (the first flight goes out through OnSend), each
// DataAvailable takes one datagram from OnReceive, the session is Active once the handshake has ended; application data
// then comes out through OnData. DatagramSize bounds the datagrams, longer data is split when SplitLongData is set (else
// refused). With AllowPlainData, datagrams of an established session that are no DTLS records go to OnPlainData, and
// SendPlainData sends unprotected datagrams. The retransmission timer's first wait is TimerValue when it is used; the
// automatic adjustment is BouncyCastle's doubling. No session cache is kept (CanResume is false), no keep-alives are sent
// (no heartbeat), key-material export raises "not supported". Disabled (Enabled false), the engine passes the datagrams
// through unchanged.
using System;
using SBSSLClient;
using SBSSLCommon;
using SBUtils;
using Org.BouncyCastle.Tls;

namespace SBDTLSClient
{
	public class TElDTLSClient : TElSSLClient
	{
		SBDTLSServer.TElDTLSDatagramChannel FChannel;
		long FTotalBytesSent;
		long FTotalBytesReceived;

		public bool AutoAdjustTimerValue = true;
		public int DatagramSize = 1500;
		public bool SplitLongData = true;
		public bool AllowPlainData;
		public bool UseRetransmissionTimer = true;
		public int TimerValue;

		public event TSBPlainDataEvent OnPlainData;

		/// <summary>No session cache is kept: each connection negotiates in full.</summary>
		public bool CanResume { get { return false; } }

		public long TotalBytesSent { get { return FTotalBytesSent; } }

		public long TotalBytesReceived { get { return FTotalBytesReceived; } }

		/// <summary>The most application data one record carries (0 before the session is established).</summary>
		public int MaxDataSize { get { return FChannel != null && FChannel.Transport != null ? FChannel.Transport.GetSendLimit() : 0; } }

		public override void Open()
		{
			if (!Enabled)
			{
				base.Open();
				return;
			}
			FTotalBytesSent = FTotalBytesReceived = 0;
			FPeerClosed = false;
			int Resend = UseRetransmissionTimer ? TimerValue : 0;
			FChannel = new SBDTLSServer.TElDTLSDatagramChannel(DatagramSize, Send);
			FChannel.Start(Transport => new DtlsClientProtocol().Connect(CreateDtlsPeer(Resend), Transport));
			Settled();
		}

		public new void Resume()
		{
			Open();
		}

		void Send(byte[] Datagram)
		{
			FTotalBytesSent += Datagram.Length;
			DoSend(Datagram);
		}

		public override void DataAvailable()
		{
			if (!Enabled || FChannel == null)
			{
				base.DataAvailable();
				return;
			}
			byte[] Buffer = new byte[65536];
			int Size = DoReceive(ref Buffer, Buffer.Length);
			if (Size <= 0)
				return;
			FTotalBytesReceived += Size;
			byte[] Datagram = new byte[Size];
			Array.Copy(Buffer, Datagram, Size);
			if (!FChannel.Done)
			{
				FChannel.Put(Datagram);
				Settled();
				return;
			}
			if (AllowPlainData && !Core.DtlsServerSession.IsDtlsRecord(Datagram))
			{
				if (OnPlainData != null)
					OnPlainData(this, Datagram);
				return;
			}
			FChannel.Put(Datagram);
			Drain();
		}

		/// <summary>After a step of the handshake: an ended handshake opens the session, or reports its failure (OnError
		/// with the alert, then an EElSSLError for the caller).</summary>
		void Settled()
		{
			if (!FChannel.Done || Active)
				return;
			if (FChannel.Transport != null)
			{
				DoOpen();
				Drain();
				return;
			}
			Exception E = FChannel.Error;
			int Code = E is TlsFatalAlert ? (E as TlsFatalAlert).AlertDescription : E is TlsFatalAlertReceived ? (E as TlsFatalAlertReceived).AlertDescription : AlertDescription.internal_error;
			FChannel = null;
			DoError(Code, E is TlsFatalAlertReceived);
			DoClosed(TSBCloseReason.crError, false);
			throw new EElSSLError(Code, "DTLS handshake failed: " + (E != null ? E.Message : ""));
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
			catch (TlsFatalAlertReceived E)
			{
				// close_notify ends the session normally; another alert is an error.
				if (E.AlertDescription != AlertDescription.close_notify)
					DoError(E.AlertDescription, true);
				Ended(E.AlertDescription == AlertDescription.close_notify ? TSBCloseReason.crClose : TSBCloseReason.crError);
			}
			catch (System.IO.IOException E)
			{
				DoError(E is TlsFatalAlert ? (E as TlsFatalAlert).AlertDescription : AlertDescription.internal_error, false);
				Ended(TSBCloseReason.crError);
			}
		}

		void Ended(TSBCloseReason Reason)
		{
			if (FChannel == null)
				return;
			FChannel.Close(true);
			FChannel = null;
			DoClosed(Reason, true);
		}

		public void SendData(byte[] Buffer, int StartIndex, int Count)
		{
			if (!Enabled)
			{
				byte[] Plain = new byte[Count];
				Array.Copy(Buffer, StartIndex, Plain, 0, Count);
				base.SendData(Plain);
				return;
			}
			if (!Active || FChannel == null)
				throw new EElSSLError("The DTLS session is not established");
			int Limit = FChannel.Transport.GetSendLimit();
			if (Count > Limit && !SplitLongData)
				throw new EElSSLError(String.Format("The data ({0} bytes) do not fit in a datagram ({1} bytes)", Count, Limit));
			for (int Sent = 0; Sent < Count; Sent += Limit)
				FChannel.Transport.Send(Buffer, StartIndex + Sent, Math.Min(Limit, Count - Sent));
		}

		/// <summary>Sends the bytes as one unprotected datagram.</summary>
		public void SendPlainData(byte[] Buffer, int StartIndex, int Count)
		{
			byte[] Datagram = new byte[Count];
			Array.Copy(Buffer, StartIndex, Datagram, 0, Count);
			Send(Datagram);
		}

		/// <summary>No heartbeat is offered by the written engine.</summary>
		public bool SendKeepAlive()
		{
			return false;
		}

		/// <summary>Ends the session: close_notify unless Silent (or the session never came up).</summary>
		public override void Close(bool Silent)
		{
			if (FChannel == null)
			{
				if (!Enabled)
					base.Close(Silent);
				return;
			}
			bool Established = Active;
			FChannel.Close(Silent || !Established);
			FChannel = null;
			DoClosed(TSBCloseReason.crClose, Established);
		}
	}
}
