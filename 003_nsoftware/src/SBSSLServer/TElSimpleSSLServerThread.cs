/*
 * Runs one accepted client connection of a TElSimpleSSLServer as a thread, with a TElSSLServer
 * object as its transport. The constructor creates that transport through CreateTransport, along
 * with an empty store for client certificates. Setup then copies the owner's TLS settings into the
 * transport and subscribes the Do handlers, each of which forwards a transport event to the
 * matching owner event with this thread as sender. Open and DataAvailable pass straight to the
 * transport, the Send methods write through it while it is active, and Close and Cleanup close and
 * free it.
 */
using System;
using SBSSLClient;
using SBSSLCommon;
using SBTCPServer;
using SBUtils;
using SBX509;
using SBPublicKeyCrypto;
using SBSSLConstants;
using SBThreading;
using SBCustomCertStorage;
using SBBaseClasses;

namespace SBSSLServer
{
    public class TElSimpleSSLServerThread : TElTCPServerClientThread
    {
		/// <summary>
		/// With the default CreateTransport this is the same object as FTransport. Setup and the
		/// Send methods go through this field, while Open, Close and Active go through FTransport.
		/// </summary>
		internal SBSSLServer.TElSSLServer FServer;

		protected internal SBBaseClasses.TElTransportControlBase FTransport;

		protected internal SBCustomCertStorage.TElMemoryCertStorage FClientChain;

		
		/// <summary>
		/// Uses as, so any other owner type yields null and every Do handler below then fails on
		/// member access; the thread expects a TElSimpleSSLServer owner.
		/// </summary>
		internal TElSimpleSSLServer GetOwner()
		{
			return FOwner as TElSimpleSSLServer;
		}
		
		protected internal void DoSSLError(object Sender, int ErrorCode, bool Fatal, bool Remote)
		{
			TElSimpleSSLServerThread _this = this;
			if (_this.GetOwner().FOnSSLError != null)
			{
				_this.GetOwner().FOnSSLError(this, ErrorCode, Fatal, Remote);
			}
		}
		
		protected internal void DoExtensionsReceived(object Sender, SBSSLCommon.TSBSSLExtensionDisposition Disp)
		{
			TElSimpleSSLServerThread _this = this;
			if (_this.GetOwner().FOnExtensionsReceived != null)
			{
				_this.GetOwner().FOnExtensionsReceived(this, Disp);
			}
		}
		
		protected internal void DoExtensionsPrepared(object Sender, SBSSLCommon.TSBSSLExtensionDisposition Disp)
		{
			TElSimpleSSLServerThread _this = this;
			if (_this.GetOwner().FOnExtensionsPrepared != null)
			{
				_this.GetOwner().FOnExtensionsPrepared(this, Disp);
			}
		}
		
		protected internal void DoRenegotiationStart(object Sender, bool Safe, ref bool Allow)
		{
			TElSimpleSSLServerThread _this = this;
			// Dropping the certificates gathered in the previous handshake lets the new handshake
			// build a fresh chain through DoCertificateValidate.
			FClientChain.Clear();
			if (_this.GetOwner().FOnRenegotiationStart != null)
			{
				_this.GetOwner().FOnRenegotiationStart(this, Safe, ref Allow);
			}
		}
		
		protected internal void DoCertificateURLs(object Sender, SBSSLCommon.TElClientCertURLsSSLExtension URLs, SBCustomCertStorage.TElMemoryCertStorage Certificates)
		{
			TElSimpleSSLServerThread _this = this;
			if (_this.GetOwner().FOnCertificateURLs != null)
			{
				_this.GetOwner().FOnCertificateURLs(this, URLs, Certificates);
			}
		}
		
		protected internal void DoCiphersNegotiated(object Sender)
		{
			TElSimpleSSLServerThread _this = this;
			if (_this.GetOwner().FOnCiphersNegotiated != null)
			{
				_this.GetOwner().FOnCiphersNegotiated(this);
			}
		}
		
		protected internal void DoKeyNeeded(object Sender, byte[] Identity, ref byte[] Key, ref int CipherSuite)
		{
			TElSimpleSSLServerThread _this = this;
			if (_this.GetOwner().FOnKeyNeeded != null)
			{
				_this.GetOwner().FOnKeyNeeded(this, Identity, ref Key, ref CipherSuite);
			}
		}
		
		protected internal void DoCertificateValidate(object Sender, SBX509.TElX509Certificate Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			TElSimpleSSLServerThread _this = this;
			// Without an owner handler, these defaults reject every certificate with reason 0.
			// Each offered certificate is added to FClientChain before the handler runs, so the
			// store accumulates the chain that GetConnectionInfo later exports.
			Validity = SBX509.TSBCertificateValidity.cvInvalid;
			Reason = 0;
			FClientChain.Add(Certificate, false);
			if (_this.GetOwner().FOnCertificateValidate != null)
			{
				_this.GetOwner().FOnCertificateValidate(this, Certificate, ref Validity, ref Reason);
			}
		}
		
		protected internal bool DoGetSrpDb(object Sender, string UserName, ref byte[] N, ref byte[] G, ref byte[] S, ref byte[] V)
		{
			bool result;
			TElSimpleSSLServerThread _this = this;
			// With no owner handler the lookup reports failure.
			if (_this.GetOwner().FSRPDbNeeded != null)
			{
				result = _this.GetOwner().FSRPDbNeeded(this, UserName, ref N, ref G, ref S, ref V);
			}
			else
			{
				result = false;
			}
			return result;
		}
		
		protected internal virtual void DoData(object Sender, byte[] Buffer)
		{
			TElSimpleSSLServerThread _this = this;
			// Both owner events fire for the same buffer, OnData first, and OnDataFromClient also
			// receives the connection id.
			if (_this.GetOwner().FOnData != null) {
				_this.GetOwner().FOnData(this, Buffer);
			}
			if (_this.GetOwner().FOnDataFromClient != null) {
				_this.GetOwner().FOnDataFromClient(this, _this.ConnectionId, Buffer);
			}

		}
		
		protected internal void DoRemoteSign(
			object Sender, 
			SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial,
			SBPublicKeyCrypto.TElPublicKeyCrypto Crypto,
			byte[] Hash,
			ref byte[] SignedHash
		)
		{
			TElSimpleSSLServerThread _this = this;
			if (_this.GetOwner().FOnRemoteSign != null)
			{
				_this.GetOwner().FOnRemoteSign(this, _this.ConnectionId, KeyMaterial, Crypto, Hash, ref SignedHash);
			}
		}

		protected internal void DoRemoteDecrypt(
			object Sender,
			SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial,
			SBPublicKeyCrypto.TElPublicKeyCrypto Crypto,
			byte[] Data,
			ref byte[] DecryptedData
		)
		{
			TElSimpleSSLServerThread _this = this;
			if (_this.GetOwner().FOnRemoteDecrypt != null)
			{
				_this.GetOwner().FOnRemoteDecrypt(this, _this.ConnectionId, KeyMaterial, Crypto, Data, ref DecryptedData);
			}
		}
		
		/// <summary>
		/// The constructor calls this virtual method, so an override runs before the derived
		/// constructor's body. It must leave FServer set, because Setup and the Send methods use
		/// it.
		/// </summary>
		protected internal virtual SBBaseClasses.TElTransportControlBase CreateTransport()
		{
			FServer = new SBSSLServer.TElSSLServer();
			SBBaseClasses.TElTransportControlBase result = FServer;
			return result;
		}
		
		protected internal virtual TElSSLServer GetSSLServer()
		{
			TElSSLServer result = FServer;
			return result;
		}
		
		protected internal override void Open()
		{
			TElSSLServer _s = GetSSLServer();
			if (_s == null || !_s.Enabled)
			{
				// SSL has been turned off, let's emulate a completion of the handshake so that
				// consumers could let apps know that the connection has been established
				FHandshakeCompleted = true;
			}
			FTransport.Open();
		}
		
		protected internal override void DataAvailable()
		{
			FTransport.DataAvailable();
		}
		
		protected internal override void Setup()
		{
			TElSimpleSSLServerThread _this = this;
			// UseTLS decides Enabled, which Open later checks to decide whether to mark the
			// handshake as completed.
			FServer.Enabled = _this.GetOwner().UseTLS;
			FServer.CertStorage = _this.GetOwner().CertStorage;
			FServer.Configure(_this.GetOwner().FConfiguration);
			FServer.Versions = _this.GetOwner().Versions;
			FServer.Options = _this.GetOwner().Options;
			FServer.RenegotiationAttackPreventionMode = _this.GetOwner().RenegotiationAttackPreventionMode;
			
			FServer.ClientAuthentication = _this.GetOwner().ClientAuthentication;
			FServer.AuthenticationLevel = _this.GetOwner().AuthenticationLevel;
			FServer.ForceCertificateChain = _this.GetOwner().ForceCertificateChain;
			FServer.IgnoreServerNameExtension = _this.GetOwner().IgnoreServerNameExtension;
			FServer.AllowPSKOnly = _this.GetOwner().AllowPSKOnly;
			FServer.ForceFullAuthWithPSK = _this.GetOwner().ForceFullAuthWithPSK;
			FServer.SessionTicketLifetime = _this.GetOwner().SessionTicketLifetime;
			FServer.KeyStorage = _this.GetOwner().KeyStorage;
			FServer.SessionPool = _this.GetOwner().SessionPool;
			FServer.ClientCertStorage = _this.GetOwner().ClientCertStorage;
			FServer.OnlyWithExtendedMasterSecret = _this.GetOwner().OnlyWithExtendedMasterSecret;
			FServer.ServerCertIndex = _this.GetOwner().ServerCertIndex;
			
			FServer.Extensions.Assign(_this.GetOwner().Extensions);
			int i;
			// Copies per-index settings from the owner: entries 0 through 0xF1 of the short-keyed
			// indexer, curves 1 through 0x1E, and point types 0 through 2. Entries outside these
			// ranges keep the transport's own values.
			int lastSuite = 0xF1;
			for (i = 0; i <= lastSuite; i++)
				FServer[(short) i] = _this.GetOwner()[(short) i];
				
			int i2;
			int lastCurve = 0x1E;
			for (i2 = 1; i2 <= lastCurve; i2++)
				FServer[i2] = _this.GetOwner().get_ECCurves(i2);
				
			int i3;
			int lastPoint = 2;
			for (i3 = 0; i3 <= lastPoint; i3++)
				FServer.set_ECPoints(i3, _this.GetOwner().get_ECPoints(i3));
				
			FServer.ECCurveType = _this.GetOwner().ECCurveType;
			FServer.SRPCredentialStore = _this.GetOwner().SRPCredentialStore;
			
			FServer.OnGetSrpDb += DoGetSrpDb;
			FServer.OnSend += DoSrvSend;
			FServer.OnReceive += DoSrvReceive;
			FServer.OnOpenConnection += DoSrvOpen;
			FServer.OnCloseConnection += DoSrvClose;
			FServer.OnData += DoData;
			FServer.OnError += DoSSLError;
			FServer.OnCertificateValidate += DoCertificateValidate;
			FServer.OnCiphersNegotiated += DoCiphersNegotiated;
			FServer.OnExtensionsReceived += DoExtensionsReceived;
			FServer.OnExtensionsPrepared += DoExtensionsPrepared;
			FServer.OnKeyNeeded += DoKeyNeeded;
			FServer.OnRenegotiationStart += DoRenegotiationStart;
			FServer.OnCertificateURLs += DoCertificateURLs;
			
			// Remote signing and decryption are wired only when the owner has a certificate index
			// of zero or more and an OnRemoteSign handler. DoRemoteDecrypt still checks its own
			// handler, because the owner may have none.
			if (_this.GetOwner().RemoteSigningParams.CertificateIndex >= 0 && _this.GetOwner().FOnRemoteSign != null)
			{
				FServer.RemoteSigningParams.Assign(_this.GetOwner().RemoteSigningParams);
				FServer.OnRemoteSign += DoRemoteSign;
				FServer.OnRemoteDecrypt += DoRemoteDecrypt;
			}
		}
		
		protected internal override void Cleanup()
		{
			// Closes only an active transport, then frees the transport and the certificate store
			// before the base cleanup runs.
			if (Active())
			{
				Close(false);
			}
			{object mobj = FTransport; SBUtils.__Global.FreeAndNil(ref mobj); FTransport = (TElTransportControlBase)mobj;};
			{object mobj = FClientChain; SBUtils.__Global.FreeAndNil(ref mobj); FClientChain = (TElMemoryCertStorage)mobj;};
			base.Cleanup();
		}
		
		public TElSimpleSSLServerThread() : base()
		{
			FTransport = CreateTransport();
			FClientChain = new TElMemoryCertStorage();
		}
		
		public void SendText(string Text)
		{
			TElSimpleSSLServerThread _this = this;
			// Text is sent as UTF-8, and the temporary buffer is released after sending.
			byte[] B = SBStrUtils.__Global.StrToUTF8(Text);
			_this.SendData(B);
			SBUtils.__Global.ReleaseArray(ref B);
		}
		
		public void SendData(byte[] Buffer)
		{
			TElSimpleSSLServerThread _this = this;
			_this.SendData(Buffer, 0, (Buffer != null) ? ((System.Array)Buffer).Length : 0);
		}
		
		public void SendData(byte[] Buffer, int StartIndex, int Size)
		{
			TElSimpleSSLServerThread _this = this;
			// Checking Active first turns a send on a closed or freed transport into
			// EElSimpleSSLServerError.
			if (!_this.Active())
			{
				throw new EElSimpleSSLServerError("Can not send or receive data on closed connection");
			}
			FServer.SendData(Buffer, StartIndex, Size);
		}
		
		public bool SendKeepAlive()
		{
			TElSimpleSSLServerThread _this = this;
			bool result;
			if (!_this.Active())
			{
				throw new EElSimpleSSLServerError("Can not send or receive data on closed connection");
			}
			result = FServer.SendKeepAlive();
			return result;
		}
		
		/// <summary>
		/// Info must not be null. CertChain may be null, and then only the address, the port and,
		/// when the transport exists, its TLS connection details are filled.
		/// </summary>
		public void GetConnectionInfo(TElSimpleSSLServerConnectionInfo Info, SBCustomCertStorage.TElMemoryCertStorage CertChain)
		{
			TElSimpleSSLServerThread _this = this;
			Info.Address = _this.Address;
			Info.Port = _this.Port;
			TElSSLServer srv = GetSSLServer();
			if (srv != null)
			{
				Info.ConnectionInfo.Assign(srv.ConnectionInfo);
			}
			if (CertChain != null)
			{
				_this.ClientChain.ExportTo(CertChain);
			}
		}
		
		public override void Close(bool Silent)
		{
			try
			{
				// The transport is freed in the finally block even if closing throws.
				FTransport.Close(Silent);
			}
			finally
			{
				{object mobj = FTransport; SBUtils.__Global.FreeAndNil(ref mobj); FTransport = (TElTransportControlBase)mobj;};
			}
		}
		
		public override bool Active()
		{
			// False once Close or Cleanup has freed the transport.
			bool result = FTransport != null && FTransport.GetActive();
			return result;
		}
		
		public SBSSLServer.TElSSLServer Server 
		{
			get
			{
				return FServer;
			}
		}
		
		public SBCustomCertStorage.TElMemoryCertStorage ClientChain 
		{
			get
			{
				return FClientChain;
			}
		}
		
		
		public TElSSLServer SSLServer 
		{
			get
			{
				return GetSSLServer();
			}
		}
		
		public override TElThread.MetaClass GetMetaClass() 
		{
			return MetaClass.Instance;
		}
		/// <summary>
		/// Describes this thread type through the TElThread metaclass pattern: ActualType reports
		/// the type, and CreateInstance builds a new instance through the public constructor.
		/// </summary>
		public new class MetaClass : TElTCPServerClientThread.MetaClass 
		{
			public static readonly TElSimpleSSLServerThread.MetaClass Instance = new TElSimpleSSLServerThread.MetaClass();

			protected internal MetaClass() {}

			public override System.Type ActualType() { return typeof(TElSimpleSSLServerThread); }
			public object CreateInstance() { return new TElSimpleSSLServerThread(); }
		}
		
	}
}
