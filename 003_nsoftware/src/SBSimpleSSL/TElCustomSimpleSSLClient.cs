// Absent from the first commit: the simple SSL client base (TElCustomSimpleSSLClient) and the TLS engine under it
// (TElSSLClass/TElSSLClient) are in no file of the repo. Written from the callers (the first-commit TElSimpleSSLClient
// partials, and the members Core/TlsClient.cs calls for a session): TLS runs over BouncyCastle's TLS client protocol
// (TLS 1.2/1.3), carried by TElBaseSocketClient's own transport (DoSend/DoReceive). The client hello names the host with
// SBSSLCommon's server_name extension. The server certificate is loaded into a TElX509Certificate and handed to
// OnCertificateValidate; unless the handler answers cvOk the handshake is refused (bad_certificate; with no handler,
// the unit's "validation handler is not assigned" error). The suites offered are those the cipher-suite settings enabled on
// the data channel (BouncyCastle's defaults when none is); the negotiated one is named from SBSSLConstants' table, and
// OnTLSEstablished is raised once the handshake is done.
using System;
using System.Collections.Generic;
using System.IO;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tls;
using Org.BouncyCastle.Tls.Crypto.Impl.BC;
using SBBaseClasses;
using SBSocket;
using SBSocketClient;
using SBX509;

namespace SBSimpleSSL
{
	public partial class TElCustomSimpleSSLClient : TElBaseSocketClient
	{
		protected internal bool FEnabled = true;
		protected internal TlsClientProtocol FProtocol;
		protected internal long FTotalBytesSent;
		protected internal long FTotalBytesReceived;
		protected internal TSBCertificateValidateEvent FOnCertificateValidate;

		public TElCustomSimpleSSLClient(TSBComponentBase AOwner) : base(AOwner)
		{
		}

		public TElCustomSimpleSSLClient() : base()
		{
		}

		protected internal bool GetEnabled()
		{
			return FEnabled;
		}

		protected internal void SetEnabled(bool Value)
		{
			FEnabled = Value;
		}

		/// <summary>With Enabled false the connection stays plain TCP (StartTLS can secure it later).</summary>
		public virtual bool Enabled
		{
			get { return GetEnabled(); }
			set { SetEnabled(value); }
		}

		public event TSBCertificateValidateEvent OnCertificateValidate
		{
			add { FOnCertificateValidate += value; }
			remove { FOnCertificateValidate -= value; }
		}

		public long TotalBytesSent { get { return FTotalBytesSent; } }

		public long TotalBytesReceived { get { return FTotalBytesReceived; } }

		public override void Open()
		{
			base.Open();
			if (FEnabled)
				StartTLS();
		}

		/// <summary>Runs the TLS handshake over the open connection.</summary>
		public virtual void StartTLS()
		{
			FProtocol = new TlsClientProtocol(new TransportStream(this));
			if (OnTLSPrepare != null)
				OnTLSPrepare(this);
			try
			{
				FProtocol.Connect(new Peer(this));
				if (OnTLSEstablished != null)
					OnTLSEstablished(this);
			}
			catch (TlsFatalAlert E)
			{
				FProtocol = null;
				IntClose(true);
				if (E.InnerException is ESecureBlackboxError)
					throw E.InnerException;
				throw new EElSocketError(E.AlertDescription, "TLS handshake failed: " + E.Message, E);
			}
			catch (IOException E)
			{
				FProtocol = null;
				IntClose(true);
				throw new EElSocketError(96258, "TLS handshake failed: " + E.Message, E);
			}
		}

		/// <summary>Ends the TLS session (close_notify unless Silent); the connection stays open.</summary>
		public virtual void StopTLS(bool Silent)
		{
			if (FProtocol != null && !Silent)
			{
				FProtocol.Close();
				if (OnTLSShutdown != null)
					OnTLSShutdown(this);
			}
			FProtocol = null;
		}

		public void SendData(byte[] Buffer, int Size)
		{
			if (FProtocol != null)
				FProtocol.Stream.Write(Buffer, 0, Size);
			else
				DoSend(this, SBStrUtils.__Global.SBCopy(Buffer, 0, Size));
			FTotalBytesSent += Size;
		}

		public void SendText(string Text)
		{
			byte[] Data = System.Text.Encoding.UTF8.GetBytes(Text);
			SendData(Data, Data.Length);
		}

		/// <summary>Size: the buffer's capacity on entry, the bytes read on return. ReadAll waits until Size bytes came.</summary>
		public void ReceiveData(ref byte[] Buffer, ref int Size, bool ReadAll)
		{
			int Got = 0;
			do
			{
				int N;
				if (FProtocol != null)
					N = FProtocol.Stream.Read(Buffer, Got, Size - Got);
				else
				{
					byte[] Chunk = null;
					DoReceive(this, ref Chunk, Size - Got, out N);
					Array.Copy(Chunk, 0, Buffer, Got, N);
				}
				if (N <= 0)
					break;
				Got += N;
			}
			while (ReadAll && Got < Size);
			Size = Got;
			FTotalBytesReceived += Got;
		}

		public override bool CanReceive(int Timeout)
		{
			if (FProtocol != null && FProtocol.ApplicationDataAvailable > 0)
				return true;
			// ReceiveData reads the socket itself (under TLS through the protocol): the base check would wait for its
			// plain-data buffer, which DoDataAvailable never fills here, looping while the socket stays readable.
			return FSocket != null && FSocket.CanReceive(Timeout);
		}

		public override void Close(bool Silent = false)
		{
			if (FProtocol != null)
			{
				try
				{
					StopTLS(Silent);
				}
				catch (IOException)
				{
				}
			}
			base.Close(Silent);
		}

		/// <summary>The TLS records go over the base client's transport callbacks.</summary>
		class TransportStream : Stream
		{
			readonly TElCustomSimpleSSLClient FOwner;

			public TransportStream(TElCustomSimpleSSLClient Owner)
			{
				FOwner = Owner;
			}

			public override int Read(byte[] Buffer, int Offset, int Count)
			{
				byte[] Chunk = null;
				int Written;
				FOwner.DoReceive(FOwner, ref Chunk, Count, out Written);
				if (Written == 0)
					throw new EElSocketError(96270, "Connection timeout");
				Array.Copy(Chunk, 0, Buffer, Offset, Written);
				return Written;
			}

			public override void Write(byte[] Buffer, int Offset, int Count)
			{
				FOwner.DoSend(FOwner, SBStrUtils.__Global.SBCopy(Buffer, Offset, Count));
			}

			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return true; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override void Flush() { }
			public override long Seek(long Offset, SeekOrigin Origin) { throw new NotSupportedException(); }
			public override void SetLength(long Value) { throw new NotSupportedException(); }
		}

		class Peer : DefaultTlsClient
		{
			readonly TElCustomSimpleSSLClient FOwner;

			public Peer(TElCustomSimpleSSLClient Owner) : base(new BcTlsCrypto(new SecureRandom()))
			{
				FOwner = Owner;
			}

			public override IDictionary<int, byte[]> GetClientExtensions()
			{
				IDictionary<int, byte[]> Extensions = base.GetClientExtensions();
				System.Net.IPAddress Ip;
				if (!System.Net.IPAddress.TryParse(FOwner.Address, out Ip))
				{
					SBSSLCommon.TElServerNameSSLExtension Sni = new SBSSLCommon.TElServerNameSSLExtension();
					Sni[Sni.Add()].Name = FOwner.Address;
					Extensions[Sni.ExtensionType] = Sni.ExtensionData;
				}
				return Extensions;
			}

			public override TlsAuthentication GetAuthentication()
			{
				return new Authentication(FOwner);
			}

			/// <summary>The suites the cipher-suite settings enabled on the data channel (by their codes in SBSSLConstants'
			/// table; an unnamed suite goes by code 0); with none enabled, BouncyCastle's defaults.</summary>
			protected override int[] GetSupportedCipherSuites()
			{
				int[] Suites = base.GetSupportedCipherSuites();
				List<int> Enabled = new List<int>();
				foreach (int Suite in Suites)
					if (FOwner.FClient[SBSSLConstants.__Global.CipherSuiteOfIANACode(Suite)])
						Enabled.Add(Suite);
				for (short i = 0; i <= 241; i++)
					if (FOwner.FClient[i])
						return Enabled.ToArray();
				return Suites;
			}

			/// <summary>The session's outcome in the connection info the engines read (version as the unit's flag: 4 TLS 1.0 .. 32 TLS 1.3).</summary>
			public override void NotifyHandshakeComplete()
			{
				base.NotifyHandshakeComplete();
				SBSSLCommon.TElSSLConnectionInfo Info = FOwner.ConnectionInfo;
				ProtocolVersion V = m_context.ServerVersion;
				Info.Version = (short)(V.Equals(ProtocolVersion.TLSv13) ? 32 : V.Equals(ProtocolVersion.TLSv12) ? 16 : V.Equals(ProtocolVersion.TLSv11) ? 8 : 4);
				FOwner.CurrentVersion = Info.Version;
				Info.SessionID = m_context.SecurityParameters.SessionID;
				FOwner.SessionID = Info.SessionID;
				FOwner.CipherSuite = SBSSLConstants.__Global.CipherSuiteOfIANACode(m_context.SecurityParameters.CipherSuite);
				Info.CiphersuiteName = SBSSLConstants.__Global.SSLCipherSuiteNames[FOwner.CipherSuite];
				Info.ResumedSession = m_context.SecurityParameters.IsResumedSession;
				Info.ConnectionEstablished = true;
				Info.SecureConnection = true;
				Info.ServerAuthenticated = true;
			}
		}

		class Authentication : TlsAuthentication
		{
			readonly TElCustomSimpleSSLClient FOwner;

			public Authentication(TElCustomSimpleSSLClient Owner)
			{
				FOwner = Owner;
			}

			public void NotifyServerCertificate(TlsServerCertificate ServerCertificate)
			{
				TElX509Certificate Cert = new TElX509Certificate();
				Cert.LoadFromBuffer(ServerCertificate.Certificate.GetCertificateAt(0).GetEncoded());
				TSBCertificateValidity Validity = TSBCertificateValidity.cvInvalid;
				int Reason = 0;
				if (FOwner.FOnCertificateValidate == null)
					throw new TlsFatalAlert(AlertDescription.bad_certificate, new EElSocketError(SBSimpleSSL.__Global.SUnassignedValidationHandler));
				FOwner.FOnCertificateValidate(FOwner, Cert, ref Validity, ref Reason);
				if (Validity != TSBCertificateValidity.cvOk)
					throw new TlsFatalAlert(AlertDescription.bad_certificate);
			}

			public TlsCredentials GetClientCredentials(CertificateRequest CertificateRequest)
			{
				return null;
			}
		}
	}
}
