/*
 * Adapts a TElSimpleSSLServer into a KMIP server transport: it owns the server, forwards its
 * settings through paired Get/Set methods and public properties, and relays each server event to
 * the matching user event through a Do* handler wired in the constructor. Incoming bytes arrive in
 * DoDataFromClient and are buffered per connection in FClientBytesManager until a whole TTLV
 * message is present. That message is then handed to OnRequestReceived together with a
 * TKMIPResponseData object. The transport waits until that object is marked complete, sends its
 * response stream back on the same connection, and goes on with any leftover bytes. Callers set
 * properties and subscribe to events, call Start to listen, and call Stop or Destroy to shut down.
 */
using System;

using SBUtils;
using SBBufferUtils;
using SBSocket;
using SBX509;
using SBTCPServer;
using SBCustomCertStorage;
using SBSSLServer;
using SBSSLCommon;
using SBKMIPMessageEncoding;
using SBStreams;
using SBStringList;
using SBSessionPool;
using SBPublicKeyCrypto;
using SBBaseClasses;

namespace SBKMIPServerTransports
{
	/// <summary>
	/// Holds no settings of its own besides the per-connection byte buffers and the user event
	/// delegates; every configurable value lives in FServer, so reading or writing a property here
	/// always reads or writes the wrapped server.
	/// </summary>
	public class TElKMIPTLSServerTransport : TSBDisposableBase
	{
		/// <summary>
		/// Specifies underlying ElSimpleSSLServer component. Refer to TElSimpleSSLServer for information
		/// on how to manage this property.
		/// </summary>
		protected internal TElSimpleSSLServer FServer;
		/// <summary>
		/// Per-connection store of bytes received but not yet consumed as a complete message, keyed
		/// by connection ID; DoDataFromClient appends to it and releases an entry once a message is
		/// processed or parsing fails.
		/// </summary>
		protected internal TKMIPByteArrayManager FClientBytesManager;
		/// <summary>
		/// Backing delegates for the public events below; the add and remove accessors combine into
		/// them, and the Do* and Raise* methods invoke them only when non-null, so an event with no
		/// subscriber is simply skipped.
		/// </summary>
		protected internal TSBRenegotiationStartEvent FOnRenegotiationStart;
		protected internal TSBCertificateValidateEvent FOnCertificateValidate;
		protected internal TSBTCPServerAcceptEvent FOnAccept;
		protected internal TSBTCPServerConnectEvent FOnConnect;
		protected internal TSBTCPServerDisconnectEvent FOnDisconnect;
		protected internal TSBOpenConnectionEvent FOnOpenConnection;
		protected internal TSBCloseConnectionEvent FOnCloseConnection;
		protected internal TSBTCPServerInternalExceptionEvent FOnException;
		protected internal TSBServerKeyNeededEvent FOnKeyNeeded;
		protected internal TSBExtensionsReceivedEvent FOnExtensionsReceived;
		protected internal TSBExtensionsPreparedEvent FOnExtensionsPrepared;
		protected internal TSBErrorEvent FOnSSLError;
		protected internal TSBKMIPErrorEvent FOnKMIPError;
		protected internal TSBRequestReceived FOnRequestReceived;
		protected internal TSBTCPServerListeningStartedEvent FOnListeningStarted;
		protected internal TSBTCPServerListeningStoppedEvent FOnListeningStopped;

		/// <summary>
		/// Called exactly once, from the constructor, before any handler is attached; an override
		/// must return a new, unshared server because this transport subscribes to it and frees it
		/// in Destroy.
		/// </summary>
		protected internal virtual TElSimpleSSLServer CreateServer()
		{
			TElSimpleSSLServer result = new TElSimpleSSLServer();
			return result;
		}
		
		/// <summary>
		/// Accept is passed by reference so a subscriber can refuse the socket; with no subscriber
		/// the value the server supplied is left unchanged.
		/// </summary>
		protected internal void DoAccept(object Sender, TElSocket NewSocket, ref bool Accept)
		{
			if (FOnAccept != null)
				FOnAccept(Sender, NewSocket, ref Accept);
		}
		
		protected internal void DoConnect(object Sender, long ConnectionId, TElSocket NewSocket)
		{
			if (FOnConnect != null)
				FOnConnect(Sender, ConnectionId, NewSocket);
		}
		
		protected internal void DoDisconnect(object Sender)
		{
			if (FOnDisconnect != null)
				FOnDisconnect(Sender);
		}
		
		protected internal void DoOpenConnection(object Sender)
		{
			if (FOnOpenConnection != null)
				FOnOpenConnection(Sender);
		}
		
		/// <summary>
		/// Relays the server's close notification unchanged; any per-connection bytes still
		/// buffered are not released here, only in DoDataFromClient, Stop and Destroy.
		/// </summary>
		protected internal void DoCloseConnection(object Sender, TSBCloseReason CloseReason)
		{
			if (FOnCloseConnection != null)
				FOnCloseConnection(Sender, CloseReason);
		}
		
		protected internal void DoSSLError(object Sender, int ErrorCode, bool Fatal, bool Remote)
		{
			if (FOnSSLError != null)
				FOnSSLError(Sender, ErrorCode, Fatal, Remote);
		}
		
		/// <summary>
		/// Validity and Reason travel by reference, so whatever the subscriber writes becomes the
		/// server's verdict; without a subscriber they keep the values the server passed in.
		/// </summary>
		protected internal void DoCertificateValidate(object Sender, TElX509Certificate X509Certificate, ref TSBCertificateValidity Validity, ref int Reason)
		{
			if (FOnCertificateValidate != null)
				FOnCertificateValidate(Sender, X509Certificate, ref Validity, ref Reason);
		}
		
		protected internal void DoException(object Sender, Exception Ex)
		{
			if (FOnException != null)
				FOnException(Sender, Ex);
		}
		
		/// <summary>
		/// Used for PSK handshakes: the subscriber looks up Identity and fills Key and CipherSuite
		/// by reference; with no subscriber both are returned as the server passed them.
		/// </summary>
		protected internal void DoKeyNeeded(object Sender, byte[] Identity, ref byte[] Key, ref int CipherSuite)
		{
			if (FOnKeyNeeded != null)
				FOnKeyNeeded(Sender, Identity, ref Key, ref CipherSuite);
		}
		
		protected internal void DoExtensionsReceived(object Sender, TSBSSLExtensionDisposition Disposition)
		{
			if (FOnExtensionsReceived != null)
				FOnExtensionsReceived(Sender, Disposition);
		}
		
		protected internal void DoExtensionsPrepared(object Sender, TSBSSLExtensionDisposition Disposition)
		{
			if (FOnExtensionsPrepared != null)
				FOnExtensionsPrepared(Sender, Disposition);
		}
		
		/// <summary>
		/// Unlike the other relays, this one and DoListeningStopped pass this transport as the
		/// sender instead of the inner server's Sender, so subscribers see the transport object.
		/// </summary>
		protected internal void DoListeningStarted(object Sender, string Host, int Port)
		{
			if (FOnListeningStarted != null)
				FOnListeningStarted(this, Host, Port);
		}
		
		protected internal void DoListeningStopped(object Sender, string Host, int Port)
		{
			if (FOnListeningStopped != null)
				FOnListeningStopped(this, Host, Port);
		}

		/// <summary>
		/// Allow is passed by reference so a subscriber can veto the renegotiation; Safe is
		/// forwarded as given by the server.
		/// </summary>
		protected internal void DoRenegotiationStart(object Sender, bool Safe, ref bool Allow)
		{
			if (FOnRenegotiationStart != null)
				FOnRenegotiationStart(Sender, Safe, ref Allow);
		}

		/// <summary>
		/// Reassembles a stream of arbitrary chunks into whole KMIP messages for one connection,
		/// dispatches each complete message, sends the reply, and recurses on any surplus so that
		/// several messages arriving in one chunk are each handled in order.
		/// </summary>
		protected internal void DoDataFromClient(object Sender, long ConnectionID, byte[] Buffer)
		{
			int messageSize;
			// New data is appended after whatever was left from earlier chunks of the same
			// connection and stored back before any parsing, so bytes are kept even when the
			// message is still incomplete.
			var bArrayFull = SBBufferUtils.__Global.SBConcatArrays(this.FClientBytesManager.GetArray(ConnectionID), Buffer);
			this.FClientBytesManager.SetArray(ConnectionID, bArrayFull);
			// bArrayFull.Length <= 8 - means that we don't have enough data for checking full message
			if (bArrayFull?.Length > 8)
			{
				try
				{
					// A fresh encoder is used only to read the declared size from the buffered
					// header and is freed in the finally block whether or not GetMessageSize
					// throws; a throw skips to the outer catch.
					var ttlvEncoder = new TElKMIPTTLVEncoder();
					object tmpObject;
					try
					{
						// check if we can find the size of message
						messageSize = ttlvEncoder.GetMessageSize(bArrayFull);
					}
					finally
					{
						// FreeAndNil takes a ref object, so each freed instance goes through an
						// object-typed temporary and the cast back leaves the local reference
						// null.
						tmpObject = ttlvEncoder;
						SBUtils.__Global.FreeAndNil(ref tmpObject);
						ttlvEncoder = (TElKMIPTTLVEncoder) tmpObject;
					}
					
					// check if we have full message
					if (bArrayFull?.Length >= messageSize)
					{
						// Carries the handler's reply; it is created per message and freed in the
						// finally block only after its stream has been read and sent.
						var respData = new TKMIPResponseData();
						try
						{
							if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
								SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", nameof(SBKMIPServerTransports), "TKMIPHTTPServerTransportThread", "ProcessRequest", "Calling DoRequestReceived");
							// Splits the buffer at messageSize: with 25 bytes buffered and a size
							// of 16, request gets bytes 0..15 and rest gets the remaining 9.
							var request = new byte[messageSize];
							Array.Copy(bArrayFull, request, messageSize);
							var rest = new byte[bArrayFull.Length - messageSize];
							Array.Copy(bArrayFull, messageSize, rest, 0, rest.Length);
							// The handler receives the connection ID, the encoder's content type,
							// the exact request bytes and respData to fill.
							this.RaiseRequestReceived(ConnectionID, request, respData);

							// Polls every millisecond until a subscriber marks respData completed,
							// so a handler may finish asynchronously but must always set
							// Completed; with no subscriber the wait is skipped and the stream is
							// sent as it stands.
							while (this.FOnRequestReceived != null && !respData.Completed)
								System.Threading.Thread.Sleep(1);
							// Connection IDs arrive as long but the server's send methods take
							// int, hence the cast here and in the error path.
							this.FServer.SendData((int) ConnectionID, SBStreams.__Global.StreamReadAll(respData.ResponseStream));
							// The buffer is released before the leftover is processed; otherwise
							// the recursive call would prepend the already-handled request to the
							// surplus bytes.
							this.FClientBytesManager.ReleaseArray(ConnectionID);
							// Recursing with rest handles pipelined messages one per stack frame;
							// with the 9 surplus bytes of the example, that call starts a new
							// buffer for the same connection.
							if (rest.Length > 0)
								DoDataFromClient(Sender, ConnectionID, rest);
						}
						finally
						{
							// Runs even if the handler, the send or the recursive call throws, so
							// the response object is always freed.
							tmpObject = respData;
							SBUtils.__Global.FreeAndNil(ref tmpObject);
							respData = (TKMIPResponseData) tmpObject;
						}
					}
				}
				catch (Exception ex)
				{
					// Any exception from size parsing, the handler, sending or a nested call lands
					// here and is logged when a dumper is active at a level other than ddlNone.
					if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPServer", nameof(SBKMIPServerTransports), "TKMIPHTTPServerTransportThread", "ProcessRequest", "Error message: " + ex.Message);

					// All buffered bytes for the connection are discarded, the message is reported
					// through OnKMIPError, and the exception text is sent to the client as plain
					// text.
					this.FClientBytesManager.ReleaseArray(ConnectionID);
					this.RaiseKMIPError(ConnectionID, ex.Message);
					this.FServer.SendText((int) ConnectionID, ex.Message);
				}
			}
		}

		/// <summary>
		/// This and the following Get/Set pairs hold no state; each reads or writes the matching
		/// member of FServer, so FServer must exist and be alive when they are called.
		/// </summary>
		protected internal bool GetActive()
		{
			bool result = FServer.Active;
			return result;
		}
		
		protected internal int GetBoundPort()
		{
			int result = FServer.BoundPort;
			return result;
		}
		
		protected internal int GetSessionTimeout()
		{
			int result = FServer.SessionTimeout;
			return result;
		}
		
		protected internal void SetSessionTimeout(int Value)
		{
			FServer.SessionTimeout = Value;
		}
		
		protected internal int GetHandshakeTimeout()
		{
			int result = FServer.HandshakeTimeout;
			return result;
		}
		
		protected internal void SetHandshakeTimeout(int Value)
		{
			FServer.HandshakeTimeout = Value;
		}
		
		protected internal TElSSLRemoteSigningParams GetRemoteSigningParams()
		{
			TElSSLRemoteSigningParams result = FServer.RemoteSigningParams;
			return result;
		}
		
		protected internal int GetIncomingSpeedLimit()
		{
			int result = FServer.IncomingSpeedLimit;
			return result;
		}
		
		protected internal void SetIncomingSpeedLimit(int Value)
		{
			FServer.IncomingSpeedLimit = Value;
		}
		
		protected internal int GetOutgoingSpeedLimit()
		{
			int result = FServer.OutgoingSpeedLimit;
			return result;
		}
		
		protected internal void SetOutgoingSpeedLimit(int Value)
		{
			FServer.OutgoingSpeedLimit = Value;
		}
		
		protected internal bool GetUseIPv6()
		{
			bool result = FServer.UseIPv6;
			return result;
		}
		
		protected internal void SetUseIPv6(bool Value)
		{
			FServer.UseIPv6 = Value;
		}
		
		/// <summary>
		/// Dual-stack mode is kept in the server's SocketSettings rather than on the server itself.
		/// </summary>
		protected internal bool GetDualStack()
		{
			bool result = FServer.SocketSettings.DualStack;
			return result;
		}
		
		protected internal void SetDualStack(bool Value)
		{
			FServer.SocketSettings.DualStack = Value;
		}
		
		protected internal int GetTimeout()
		{
			int result = FServer.SocketTimeout;
			return result;
		}
		
		protected internal void SetTimeout(int Value)
		{
			FServer.SocketTimeout = Value;
		}

		protected internal string GetHost()
		{
			string result = FServer.Host;
			return result;
		}

		protected internal void SetHost(string Value)
		{
			FServer.Host = Value;
		}

		/// <summary>
		/// Shares one underlying setting with GetSSLSessionPool and SetSSLSessionPool: both pairs
		/// read and write FServer.SessionPool.
		/// </summary>
		protected internal TElSessionPool GetSessionPool()
		{
			TElSessionPool result = FServer.SessionPool;
			return result;
		}
		
		protected internal void SetSessionPool(TElSessionPool Value)
		{
			FServer.SessionPool = Value;
		}
		
		protected internal bool GetUseTLS()
		{
			bool result = FServer.UseTLS;
			return result;
		}
		
		protected internal void SetUseTLS(bool Value)
		{
			FServer.UseTLS = Value;
		}
		
		protected internal bool GetSSLClientAuthentication()
		{
			bool result = FServer.ClientAuthentication;
			return result;
		}
		
		protected internal void SetSSLClientAuthentication(bool Value)
		{
			FServer.ClientAuthentication = Value;
		}

		protected internal TSBAuthenticationLevel GetSSLAuthenticationLevel()
		{
			TSBAuthenticationLevel result = FServer.AuthenticationLevel;
			return result;
		}
		
		protected internal void SetSSLAuthenticationLevel(TSBAuthenticationLevel Value)
		{
			FServer.AuthenticationLevel = Value;
		}
		
		protected internal bool GetSSLForceCertificateChain()
		{
			bool result = FServer.ForceCertificateChain;
			return result;
		}
		
		protected internal void SetSSLForceCertificateChain(bool Value)
		{
			FServer.ForceCertificateChain = Value;
		}
		
		protected internal TElSessionPool GetSSLSessionPool()
		{
			TElSessionPool result = FServer.SessionPool;
			return result;
		}
		
		protected internal void SetSSLSessionPool(TElSessionPool Value)
		{
			FServer.SessionPool = Value;
		}
		
		protected internal TElCustomCertStorage GetCertStorage()
		{
			TElCustomCertStorage result = FServer.CertStorage;
			return result;
		}
		
		protected internal void SetCertStorage(TElCustomCertStorage Value)
		{
			FServer.CertStorage = Value;
		}
		
		protected internal TElCustomCertStorage GetClientCertStorage()
		{
			TElCustomCertStorage result = FServer.ClientCertStorage;
			return result;
		}
		
		protected internal void SetClientCertStorage(TElCustomCertStorage Value)
		{
			FServer.ClientCertStorage = Value;
		}
		
		protected internal short GetSSLVersions()
		{
			short result = FServer.Versions;
			return result;
		}
		
		protected internal void SetSSLVersions(short Value)
		{
			FServer.Versions = Value;
		}
		
		protected internal TElServerSSLExtensions GetSSLExtensions()
		{
			TElServerSSLExtensions result = FServer.Extensions;
			return result;
		}
		
		/// <summary>
		/// Index selects a cipher suite in the server's own numbering; the flag tells whether that
		/// suite is enabled.
		/// </summary>
		protected internal bool GetSSLCipherSuite(short Index)
		{
			bool result = FServer[Index];
			return result;
		}
		
		protected internal void SetSSLCipherSuite(short Index, bool Value)
		{
			FServer[Index] = Value;
		}
		
		protected internal int GetSSLCipherSuitePriority(short Index)
		{
			int result = FServer.get_CipherSuitePriorities(Index);
			return result;
		}
		
		protected internal void SetSSLCipherSuitePriority(short Index, int Value)
		{
			FServer.set_CipherSuitePriorities(Index, Value);
		}
		
		protected internal bool GetSSLCompressionAlgorithm(short Index)
		{
			bool result = FServer.get_CompressionAlgorithms(Index);
			return result;
		}
		
		protected internal void SetSSLCompressionAlgorithm(short Index, bool Value)
		{
			FServer.set_CompressionAlgorithms(Index, Value);
		}
		
		protected internal bool GetECCurves(int Index)
		{
			bool result = FServer.get_ECCurves(Index);
			return result;
		}
		
		protected internal void SetECCurves(int Index, bool Value)
		{
			FServer.set_ECCurves(Index, Value);
		}
		
		/// <summary>
		/// Options is narrowed to short on read, matching the short value accepted by
		/// SetSSLOptions.
		/// </summary>
		protected internal short GetSSLOptions()
		{
			short result = (short)FServer.Options;
			return result;
		}
		
		protected internal void SetSSLOptions(short Value)
		{
			FServer.Options = Value;
		}
		
		protected internal TSBRenegotiationAttackPreventionMode GetRenegotiationAttackPreventionMode()
		{
			TSBRenegotiationAttackPreventionMode result = FServer.RenegotiationAttackPreventionMode;
			return result;
		}
		
		protected internal void SetRenegotiationAttackPreventionMode(TSBRenegotiationAttackPreventionMode Value)
		{
			FServer.RenegotiationAttackPreventionMode = Value;
		}

		/// <summary>
		/// The byte manager is created first so it already exists when the server's data handler is
		/// attached and can fire.
		/// </summary>
		public TElKMIPTLSServerTransport() : base()
		{
			FClientBytesManager = new TKMIPByteArrayManager();

			// Because CreateServer is virtual and called here, a subclass override runs before the
			// subclass's own constructor body and cannot rely on fields that body initialises.
			FServer = CreateServer();

			FServer.OnAccept += DoAccept;
			FServer.OnConnect += DoConnect;
			FServer.OnDisconnect += DoDisconnect;
			FServer.OnOpenConnection += DoOpenConnection;
			FServer.OnCloseConnection += DoCloseConnection;
			FServer.OnSSLError += DoSSLError;
			FServer.OnCertificateValidate += DoCertificateValidate;
			FServer.OnException += DoException;
			FServer.OnKeyNeeded += DoKeyNeeded;
			FServer.OnExtensionsReceived += DoExtensionsReceived;
			FServer.OnExtensionsPrepared += DoExtensionsPrepared;
			FServer.OnListeningStarted += DoListeningStarted;
			FServer.OnListeningStopped += DoListeningStopped;
			FServer.OnRenegotiationStart += DoRenegotiationStart;
			// This subscription is what drives KMIP request handling; the other subscriptions only
			// relay events to the public ones.
			FServer.OnDataFromClient += DoDataFromClient;
		}

		/// <summary>
		/// Frees the server before the byte manager that DoDataFromClient uses, and leaves both
		/// fields null through the FreeAndNil round trip.
		/// </summary>
		public override void Destroy()
		{
			object tmpObject = FServer;

			SBUtils.__Global.FreeAndNil(ref tmpObject);

			FServer = (TElSimpleSSLServer) tmpObject;

			tmpObject = FClientBytesManager;

			SBUtils.__Global.FreeAndNil(ref tmpObject);

			FClientBytesManager = (TKMIPByteArrayManager) tmpObject;
		}

		/// <summary>
		/// Tells the server to start listening for the client connections on the specified port.
		/// </summary>
		/// <param name="ListenPort"> specifies the port to listen for client connections on. </param>
		public void Start(int ListenPort)
		{
			// The port must be set before Active becomes true, because activation starts listening
			// on the currently configured port.
			this.FServer.Port = ListenPort;
			FServer.Active = true;
		}

		/// <summary>
		/// Tells the server to stop listening for new client connections.
		/// </summary>
		public void Stop()
		{
			// Deactivating the server comes first; then every connection's partial buffer is
			// dropped, and the null check covers a call made after Destroy has cleared the
			// manager.
			this.FServer.Active = false;

			if (this.FClientBytesManager != null)
				this.FClientBytesManager.ReleaseAll();
		}

		public void ListClients(TElStringList SL)
		{
			FServer.ListClients(SL);
		}

		public void GetConnectionInfo(int ConnectionID, TElSimpleSSLServerConnectionInfo Info, TElMemoryCertStorage CertChain)
		{
			FServer.GetConnectionInfo(ConnectionID, Info, CertChain);
		}

		/// <summary>
		/// Always returns true; the result of closing is not examined, and Forced is passed
		/// straight through to the server.
		/// </summary>
		public bool CloseClient(int ConnectionId, bool Forced)
		{
			FServer.CloseClient(ConnectionId, Forced);
			bool result = true;
			return result;
		}

		/// <summary>
		/// Applies one of the server's predefined TLS configurations in a single call; later
		/// property writes can still change individual settings.
		/// </summary>
		public void ConfigureTLS(TSBSSLPredefinedConfiguration Configuration)
		{
			FServer.Configure(Configuration);
		}

		/// <summary>
		/// Read-only; listening is switched on and off only through Start and Stop.
		/// </summary>
		public bool Active
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetActive();
			}
		}
		
		/// <summary>
		/// Reports the port the server actually bound, which can differ from the value passed to
		/// Start when the server chooses one itself.
		/// </summary>
		public int BoundPort
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetBoundPort();
			}
		}

		public string Host 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetHost();
			}
			set
			{
				TElKMIPTLSServerTransport _this = this;
				_this.SetHost(value);
			}
		}
		
		public bool DualStack
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetDualStack();
			}
			set
			{
				TElKMIPTLSServerTransport _this = this;
				_this.SetDualStack(value);
			}
		}

		/// <summary>
		/// Same value as SSLSessionPool, since both end up at FServer.SessionPool; setting either
		/// replaces the other.
		/// </summary>
		public TElSessionPool SessionPool 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetSessionPool();
			}
			set
			{
				TElKMIPTLSServerTransport _this = this;
				_this.SetSessionPool(value);
			}
		}

		/// <summary>
		/// Maps to the server's SocketTimeout, separate from SessionTimeout and HandshakeTimeout.
		/// </summary>
		public int Timeout 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetTimeout();
			}
			set
			{
				TElKMIPTLSServerTransport _this = this;
				_this.SetTimeout(value);
			}
		}
		
		public int SessionTimeout 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetSessionTimeout();
			}
			set
			{
				TElKMIPTLSServerTransport _this = this;
				_this.SetSessionTimeout(value);
			}
		}
		
		public int HandshakeTimeout 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetHandshakeTimeout();
			}
			set
			{
				TElKMIPTLSServerTransport _this = this;
				_this.SetHandshakeTimeout(value);
			}
		}
		
		/// <summary>
		/// Read-only, but returns the server's own parameters object, so callers configure remote
		/// signing by changing that object's members.
		/// </summary>
		public TElSSLRemoteSigningParams RemoteSigningParams 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetRemoteSigningParams();
			}
		}
		
		public int IncomingSpeedLimit 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetIncomingSpeedLimit();
			}
			set
			{
				TElKMIPTLSServerTransport _this = this;
				_this.SetIncomingSpeedLimit(value);
			}
		}
		
		public int OutgoingSpeedLimit 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetOutgoingSpeedLimit();
			}
			set
			{
				TElKMIPTLSServerTransport _this = this;
				_this.SetOutgoingSpeedLimit(value);
			}
		}
		
		public bool UseIPv6 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetUseIPv6();
			}
			set
			{
				TElKMIPTLSServerTransport _this = this;
				_this.SetUseIPv6(value);
			}
		}

		/// <summary>
		/// Toggles TLS on the wrapped server; the KMIP framing in DoDataFromClient works the same
		/// either way.
		/// </summary>
		public bool UseTLS 
		{
			get
			{
				var _this = this;
				return _this.GetUseTLS();
			}
			set
			{
				var _this = this;
				_this.SetUseTLS(value);
			}
		}
		
		public bool SSLClientAuthentication 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetSSLClientAuthentication();
			}
			set
			{
				TElKMIPTLSServerTransport _this = this;
				_this.SetSSLClientAuthentication(value);
			}
		}
		
		public TSBAuthenticationLevel SSLAuthenticationLevel 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetSSLAuthenticationLevel();
			}
			set
			{
				TElKMIPTLSServerTransport _this = this;
				_this.SetSSLAuthenticationLevel(value);
			}
		}
		
		public bool SSLForceCertificateChain 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetSSLForceCertificateChain();
			}
			set
			{
				TElKMIPTLSServerTransport _this = this;
				_this.SetSSLForceCertificateChain(value);
			}
		}
		
		/// <summary>
		/// Alias of SessionPool kept under an SSL-prefixed name; both read and write the same
		/// server field.
		/// </summary>
		public TElSessionPool SSLSessionPool 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetSSLSessionPool();
			}
			set
			{
				TElKMIPTLSServerTransport _this = this;
				_this.SetSSLSessionPool(value);
			}
		}
		
		public TElCustomCertStorage CertStorage 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetCertStorage();
			}
			set
			{
				TElKMIPTLSServerTransport _this = this;
				_this.SetCertStorage(value);
			}
		}
		
		public TElCustomCertStorage ClientCertStorage 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetClientCertStorage();
			}
			set
			{
				TElKMIPTLSServerTransport _this = this;
				_this.SetClientCertStorage(value);
			}
		}
		
		public short SSLVersions 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetSSLVersions();
			}
			set
			{
				TElKMIPTLSServerTransport _this = this;
				_this.SetSSLVersions(value);
			}
		}
		
		/// <summary>
		/// Read-only reference to the server's extension set; subscribers to OnExtensionsReceived
		/// inspect and adjust it there.
		/// </summary>
		public TElServerSSLExtensions SSLExtensions 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetSSLExtensions();
			}
		}

		/// <summary>
		/// The IndexerName attribute exposes this indexer under the name SSLCipherSuites, so
		/// transport[index] enables or disables one suite on the server.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("SSLCipherSuites")]
		public bool this[short Index]
		{
			get {
				TElKMIPTLSServerTransport _this = this;
				return _this.GetSSLCipherSuite(Index);
			}
			set {
				TElKMIPTLSServerTransport _this = this;
				_this.SetSSLCipherSuite(Index, value);
			}
		}
		
		/// <summary>
		/// SpecialName marks this and the paired setter as accessors of an indexed
		/// SSLCipherSuitePriorities property, which C# cannot declare by name; the same holds for
		/// the compression and EC curve pairs below.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int get_SSLCipherSuitePriorities(short Index)
		{
			TElKMIPTLSServerTransport _this = this;
			return _this.GetSSLCipherSuitePriority(Index);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void set_SSLCipherSuitePriorities(short Index, int value)
		{
			TElKMIPTLSServerTransport _this = this;
			_this.SetSSLCipherSuitePriority(Index, value);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool get_SSLCompressionAlgorithms(short Index)
		{
			TElKMIPTLSServerTransport _this = this;
			return _this.GetSSLCompressionAlgorithm(Index);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void set_SSLCompressionAlgorithms(short Index, bool value)
		{
			TElKMIPTLSServerTransport _this = this;
			_this.SetSSLCompressionAlgorithm(Index, value);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool get_ECCurves(int Index)
		{
			TElKMIPTLSServerTransport _this = this;
			return _this.GetECCurves(Index);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void set_ECCurves(int Index, bool value)
		{
			TElKMIPTLSServerTransport _this = this;
			_this.SetECCurves(Index, value);
		}
		
		/// <summary>
		/// Passed through as a short value; its bits are interpreted by the server.
		/// </summary>
		public short SSLOptions 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetSSLOptions();
			}
			set
			{
				TElKMIPTLSServerTransport _this = this;
				_this.SetSSLOptions(value);
			}
		}
		
		public TSBRenegotiationAttackPreventionMode RenegotiationAttackPreventionMode 
		{
			get
			{
				TElKMIPTLSServerTransport _this = this;
				return _this.GetRenegotiationAttackPreventionMode();
			}
			set
			{
				TElKMIPTLSServerTransport _this = this;
				_this.SetRenegotiationAttackPreventionMode(value);
			}
		}
		/// <summary>
		/// Raised when the client connection has been accepted by the server but not as yet established.
		/// </summary>
		public event TSBTCPServerAcceptEvent OnAccept
		{
			// Every event below uses the same pattern: add combines the handler into the backing
			// delegate and remove takes it out, with no locking around the field.
			add
			{
				FOnAccept = (TSBTCPServerAcceptEvent) Delegate.Combine(FOnAccept, value);
			}
			remove
			{
				FOnAccept = (TSBTCPServerAcceptEvent) Delegate.Remove(FOnAccept, value);
			}
		}
		
		/// <summary>
		/// Raised when a client connection has been sucessfully established.
		/// </summary>
		public event TSBTCPServerConnectEvent OnConnect
		{
			add
			{
				FOnConnect = (TSBTCPServerConnectEvent) Delegate.Combine(FOnConnect, value);
			}
			remove
			{
				FOnConnect = (TSBTCPServerConnectEvent) Delegate.Remove(FOnConnect, value);
			}
		}
		
		/// <summary>
		/// Raised when the client connection has been closed.
		/// </summary>
		public event TSBTCPServerDisconnectEvent OnDisconnect
		{
			add
			{
				FOnDisconnect = (TSBTCPServerDisconnectEvent) Delegate.Combine(FOnDisconnect, value);
			}
			remove
			{
				FOnDisconnect = (TSBTCPServerDisconnectEvent) Delegate.Remove(FOnDisconnect, value);
			}
		}

		/// <summary>
		/// This event is raised right after the connection had been opened.
		/// Further communication with the peer is possible.
		/// </summary>
		public event TSBOpenConnectionEvent OnOpenConnection
		{
			add
			{
				FOnOpenConnection = (TSBOpenConnectionEvent) Delegate.Combine(FOnOpenConnection, value);
			}
			remove
			{
				FOnOpenConnection = (TSBOpenConnectionEvent) Delegate.Remove(FOnOpenConnection, value);
			}
		}
		
		/// <summary>
		/// Raised when the connection with the peer has been fully closed.
		/// </summary>
		public event TSBCloseConnectionEvent OnCloseConnection
		{
			add
			{
				FOnCloseConnection = (TSBCloseConnectionEvent) Delegate.Combine(FOnCloseConnection, value);
			}
			remove
			{
				FOnCloseConnection = (TSBCloseConnectionEvent) Delegate.Remove(FOnCloseConnection, value);
			}
		}
		
		/// <summary>
		/// Raised if the session has failed to initialize.
		/// </summary>
		public event TSBErrorEvent OnSSLError
		{
			add
			{
				FOnSSLError = (TSBErrorEvent) Delegate.Combine(FOnSSLError, value);
			}
			remove
			{
				FOnSSLError = (TSBErrorEvent) Delegate.Remove(FOnSSLError, value);
			}
		}
		
		/// <summary>
		/// Raised when a client provides a certificate (either in response to certificate request or in the Certificate message)
		/// and requires the certificate to be validated.
		/// </summary>
		public event TSBCertificateValidateEvent OnCertificateValidate
		{
			add
			{
				FOnCertificateValidate = (TSBCertificateValidateEvent) Delegate.Combine(FOnCertificateValidate, value);
			}
			remove
			{
				FOnCertificateValidate = (TSBCertificateValidateEvent) Delegate.Remove(FOnCertificateValidate, value);
			}
		}
		
		/// <summary>
		/// Raised when an exception occurs inside the connection thread handler.
		/// </summary>
		public event TSBTCPServerInternalExceptionEvent OnException
		{
			add
			{
				FOnException = (TSBTCPServerInternalExceptionEvent) Delegate.Combine(FOnException, value);
			}
			remove
			{
				FOnException = (TSBTCPServerInternalExceptionEvent) Delegate.Remove(FOnException, value);
			}
		}
		
		/// <summary>
		/// Raised only when PSK authentication is being used.
		/// </summary>
		public event TSBServerKeyNeededEvent OnKeyNeeded
		{
			add
			{
				FOnKeyNeeded = (TSBServerKeyNeededEvent) Delegate.Combine(FOnKeyNeeded, value);
			}
			remove
			{
				FOnKeyNeeded = (TSBServerKeyNeededEvent) Delegate.Remove(FOnKeyNeeded, value);
			}
		}
		
		/// <summary>
		/// Raised when the TLS client provides TLS extensions in its client hello message.
		/// The extensions available for the server to handle can be retrieved using the SSLExtensions
		/// property and the server configured to accept or decline the extension request from the client.
		/// </summary>
		public event TSBExtensionsReceivedEvent OnExtensionsReceived
		{
			add
			{
				FOnExtensionsReceived = (TSBExtensionsReceivedEvent) Delegate.Combine(FOnExtensionsReceived, value);
			}
			remove
			{
				FOnExtensionsReceived = (TSBExtensionsReceivedEvent) Delegate.Remove(FOnExtensionsReceived, value);
			}
		}
		
		/// <summary>
		/// Raised when the server sends TLS extensions over TLS server hello.
		/// </summary>
		public event TSBExtensionsPreparedEvent OnExtensionsPrepared
		{
			add
			{
				FOnExtensionsPrepared = (TSBExtensionsPreparedEvent) Delegate.Combine(FOnExtensionsPrepared, value);
			}
			remove
			{
				FOnExtensionsPrepared = (TSBExtensionsPreparedEvent) Delegate.Remove(FOnExtensionsPrepared, value);
			}
		}
		
		/// <summary>
		/// Raised when the server starts listening for clients.
		/// </summary>
		public event TSBTCPServerListeningStartedEvent OnListeningStarted
		{
			add
			{
				FOnListeningStarted = (TSBTCPServerListeningStartedEvent) Delegate.Combine(FOnListeningStarted, value);
			}
			remove
			{
				FOnListeningStarted = (TSBTCPServerListeningStartedEvent) Delegate.Remove(FOnListeningStarted, value);
			}
		}
		
		/// <summary>
		/// Raised when the server stops listening for clients.
		/// </summary>
		public event TSBTCPServerListeningStoppedEvent OnListeningStopped
		{
			add
			{
				FOnListeningStopped = (TSBTCPServerListeningStoppedEvent) Delegate.Combine(FOnListeningStopped, value);
			}
			remove
			{
				FOnListeningStopped = (TSBTCPServerListeningStoppedEvent) Delegate.Remove(FOnListeningStopped, value);
			}
		}
		
		/// <summary>
		/// Raised before the session renegotiation begins.
		/// </summary>
		public event TSBRenegotiationStartEvent OnRenegotiationStart
		{
			add
			{
				FOnRenegotiationStart = (TSBRenegotiationStartEvent) Delegate.Combine(FOnRenegotiationStart, value);
			}
			remove
			{
				FOnRenegotiationStart = (TSBRenegotiationStartEvent) Delegate.Remove(FOnRenegotiationStart, value);
			}
		}

		/// <summary>
		/// Raised from DoDataFromClient whenever reassembly, dispatch or sending fails, with the
		/// connection ID and the exception message.
		/// </summary>
		public event TSBKMIPErrorEvent OnKMIPError
		{
			add
			{
				FOnKMIPError = (TSBKMIPErrorEvent) Delegate.Combine(FOnKMIPError, value);
			}
			remove
			{
				FOnKMIPError = (TSBKMIPErrorEvent) Delegate.Remove(FOnKMIPError, value);
			}
		}

		/// <summary>
		/// The subscriber receives each complete request and must fill the response stream and set
		/// Completed, since DoDataFromClient waits on that flag before replying.
		/// </summary>
		public event TSBRequestReceived OnRequestReceived
		{
			add
			{
				FOnRequestReceived = (TSBRequestReceived) Delegate.Combine(FOnRequestReceived, value);
			}
			remove
			{
				FOnRequestReceived = (TSBRequestReceived) Delegate.Remove(FOnRequestReceived, value);
			}
		}
		
		/// <summary>
		/// Internal relay for KMIP-level failures; with no subscriber the error is still sent to
		/// the client by DoDataFromClient.
		/// </summary>
		internal void RaiseKMIPError(long ConnectionId, string Mes)
		{
			if (FOnKMIPError != null)
				FOnKMIPError(ConnectionId, Mes);
		}

		/// <summary>
		/// Adds the encoder's content type to each request so the handler knows which encoding the
		/// bytes use; with no subscriber the response object is left untouched.
		/// </summary>
		internal void RaiseRequestReceived(long ConnectionId, byte[] RequestData, TKMIPResponseData Response)
		{
			if (FOnRequestReceived != null)
				FOnRequestReceived(ConnectionId, TElKMIPTTLVEncoder.GetContentType(), RequestData, Response);
		}
	}
}
