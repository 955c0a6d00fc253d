// Absent from the first commit: the members of the simple SSL client base that the first-commit TElHTTPSClient
// calls, written from its calls. FClient stands where the absent TLS engine object (TElSSLClient) stood: DataAvailable
// reads what the connection has (decrypted when TLS is on) and hands it to HandleIncomingData. The certificate storages,
// versions, renegotiation mode, automatic validation and the certificate/validator events are held (TElHTTPSClient copies
// them to the client it makes for a WebSocket upgrade); the TLS session under this class does not read them.
using System;
using SBBaseClasses;

namespace SBSimpleSSL
{
	public partial class TElCustomSimpleSSLClient
	{
		TElSimpleSSLDataChannel FDataChannel;
		protected internal SBCustomCertStorage.TElCustomCertStorage FCertStorage;
		protected internal SBCustomCertStorage.TElCustomCertStorage FClientCertStorage;
		protected internal short FVersions;
		protected internal bool FAutoValidateCertificates;
		protected internal SBSSLCommon.TSBRenegotiationAttackPreventionMode FRenegotiationAttackPreventionMode;
		protected internal SBSSLClient.TSBChooseCertificateEvent FOnCertificateChoose;
		protected internal SBSSLClient.TSBCertificateNeededExEvent FOnCertificateNeededEx;
		protected internal SBSSLClient.TSBCertificateStatusEvent FOnCertificateStatus;
		protected internal SBSSLClient.TSBSSLCertValidatorPreparedEvent FOnCertValidatorPrepared;
		protected internal SBSSLClient.TSBSSLCertValidatorFinishedEvent FOnCertValidatorFinished;

		protected internal TElSimpleSSLDataChannel FClient
		{
			get
			{
				if (FDataChannel == null)
					FDataChannel = new TElSimpleSSLDataChannel(this);
				return FDataChannel;
			}
		}

		public TElSimpleSSLDataChannel Client { get { return FClient; } }

		public void SendData(byte[] Buffer, int StartIndex, int Count)
		{
			SendData(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Count), Count);
		}

		/// <summary>Detaches the data handler: received data is no longer passed to HandleIncomingData.</summary>
		public void RemoveInputDataHandler()
		{
			FClient.Detached = true;
		}

		public SBCustomCertStorage.TElCustomCertStorage CertStorage { get { return FCertStorage; } set { FCertStorage = value; } }

		public SBCustomCertStorage.TElCustomCertStorage ClientCertStorage { get { return FClientCertStorage; } set { FClientCertStorage = value; } }

		public short Versions { get { return FVersions; } set { FVersions = value; } }

		public bool AutoValidateCertificates { get { return FAutoValidateCertificates; } set { FAutoValidateCertificates = value; } }

		public SBSSLCommon.TSBRenegotiationAttackPreventionMode RenegotiationAttackPreventionMode
		{
			get { return FRenegotiationAttackPreventionMode; }
			set { FRenegotiationAttackPreventionMode = value; }
		}

		public event SBSSLClient.TSBChooseCertificateEvent OnCertificateChoose
		{
			add { FOnCertificateChoose = (SBSSLClient.TSBChooseCertificateEvent)Delegate.Combine(FOnCertificateChoose, value); }
			remove { FOnCertificateChoose = (SBSSLClient.TSBChooseCertificateEvent)Delegate.Remove(FOnCertificateChoose, value); }
		}

		public event SBSSLClient.TSBCertificateNeededExEvent OnCertificateNeededEx
		{
			add { FOnCertificateNeededEx = (SBSSLClient.TSBCertificateNeededExEvent)Delegate.Combine(FOnCertificateNeededEx, value); }
			remove { FOnCertificateNeededEx = (SBSSLClient.TSBCertificateNeededExEvent)Delegate.Remove(FOnCertificateNeededEx, value); }
		}

		public event SBSSLClient.TSBCertificateStatusEvent OnCertificateStatus
		{
			add { FOnCertificateStatus = (SBSSLClient.TSBCertificateStatusEvent)Delegate.Combine(FOnCertificateStatus, value); }
			remove { FOnCertificateStatus = (SBSSLClient.TSBCertificateStatusEvent)Delegate.Remove(FOnCertificateStatus, value); }
		}

		public event SBSSLClient.TSBSSLCertValidatorPreparedEvent OnCertValidatorPrepared
		{
			add { FOnCertValidatorPrepared = (SBSSLClient.TSBSSLCertValidatorPreparedEvent)Delegate.Combine(FOnCertValidatorPrepared, value); }
			remove { FOnCertValidatorPrepared = (SBSSLClient.TSBSSLCertValidatorPreparedEvent)Delegate.Remove(FOnCertValidatorPrepared, value); }
		}

		public event SBSSLClient.TSBSSLCertValidatorFinishedEvent OnCertValidatorFinished
		{
			add { FOnCertValidatorFinished = (SBSSLClient.TSBSSLCertValidatorFinishedEvent)Delegate.Combine(FOnCertValidatorFinished, value); }
			remove { FOnCertValidatorFinished = (SBSSLClient.TSBSSLCertValidatorFinishedEvent)Delegate.Remove(FOnCertValidatorFinished, value); }
		}

		/// <summary>Reads what the connection holds now (at most one read of the socket, plus any TLS data already decrypted).</summary>
		protected internal byte[] ReadAvailable()
		{
			byte[] Chunk = new byte[65536];
			int N;
			if (FProtocol != null)
			{
				N = FProtocol.Stream.Read(Chunk, 0, Chunk.Length);
				if (N <= 0)
					ReportConnectionLoss(0);
			}
			else
				DoReceive(this, ref Chunk, Chunk.Length, out N);
			FTotalBytesReceived += N;
			return SBStrUtils.__Global.SBCopy(Chunk, 0, N);
		}
	}

	/// <summary>The object TElHTTPSClient polls as FClient: DataAvailable passes the received bytes to the owner's HandleIncomingData.</summary>
	public partial class TElSimpleSSLDataChannel : SBSSLClient.TElSSLClient
	{
		readonly TElCustomSimpleSSLClient FOwner;
		public bool Detached;

		public TElSimpleSSLDataChannel(TElCustomSimpleSSLClient Owner)
		{
			FOwner = Owner;
		}

		public override void DataAvailable()
		{
			do
			{
				byte[] Data = FOwner.ReadAvailable();
				if (!Detached && Data.Length > 0)
					FOwner.HandleIncomingData(this, Data);
				else if (Data.Length > 0 && FOnData != null)
					FOnData(this, Data);
			}
			while (FOwner.FProtocol != null && FOwner.FProtocol.ApplicationDataAvailable > 0);
		}
	}
}
