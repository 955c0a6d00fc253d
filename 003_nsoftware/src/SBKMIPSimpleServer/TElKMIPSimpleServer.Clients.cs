/*
 * Exposes the public face of a KMIP simple server as thin wrappers, with no logic of its own
 * beyond one type check. Most properties forward both reads and writes to matching Get/Set methods
 * of the same class, so any validation or side effect of a value happens in those methods.
 * Connection management and TLS setup are passed straight to the shared FKMIPTransport object.
 * Events only add or remove handlers on their private delegate fields. FKMIPTransport must be
 * assigned before ListClients, GetConnectionInfo, CloseClient or ConfigureTLS is called, because
 * each dereferences it without a null check and would throw NullReferenceException.
 */
using System;
using SBUtils;
using SBBaseClasses;
using SBSSLCommon;
using SBSSLServer;
using SBTCPServer;
using SBHTTPSServer;
using SBSessionPool;
using SBX509;
using SBPublicKeyCrypto;
using SBCustomCertStorage;
using SBKMIPServerTransports;
using SBKMIPServer;
using SBKMIPBuiltInServer;

#pragma warning disable

namespace SBKMIPSimpleServer {
	public partial class TElKMIPSimpleServer : TSBComponentBase {

		/// <summary>
		/// Read-only; the state comes entirely from GetActive, and nothing here can change it.
		/// </summary>
		public bool Active {
			get {
				var I = this;
				return I.GetActive();
			}
		}

		/// <summary>
		/// Read-only and taken from GetBoundPort, so it reports what that method returns rather
		/// than any value stored here.
		/// </summary>
		public int BoundPort {
			get {
				var I = this;
				return I.GetBoundPort();
			}
		}

		/// <summary>
		/// Only an HTTP transport can process a raw request; with any other transport, or with
		/// none, the caller gets an empty array instead of an exception.
		/// </summary>
		public byte[] ProcessGenericRequest(long ConnectionId, byte[] RequestData){
			// This initial empty array is always replaced by one of the two branches below.
			var result = new byte[] { };

			// Example: if FKMIPTransport is a TElKMIPHTTPServerTransport, the request bytes and
			// connection id go to it and its reply is returned. Otherwise, including when
			// FKMIPTransport is null (the is test is then false), the result is
			// SBUtils.__Global.EmptyArray<byte>().
			if (FKMIPTransport is TElKMIPHTTPServerTransport)
				result = ((TElKMIPHTTPServerTransport)FKMIPTransport).ProcessGenericRequest(ConnectionId, RequestData);
			else
				result = SBUtils.__Global.EmptyArray<byte>();
			return result;
		}
		
		/// <summary>
		/// SL is owned by the caller, and the transport writes the client list into it; this method
		/// creates no list of its own.
		/// </summary>
		public void ListClients(SBStringList.TElStringList SL){
			FKMIPTransport.ListClients(SL);
		}

		public string StoreFileName {
			get {
				return FStoreFileName;
			}
		}

		/// <summary>
		/// Nothing is returned, so results reach the caller only through the Info and CertChain
		/// objects it passes in for the transport to use.
		/// </summary>
		public void GetConnectionInfo(int ConnectionID, SBSSLServer.TElSimpleSSLServerConnectionInfo Info, TElMemoryCertStorage CertChain){
			FKMIPTransport.GetConnectionInfo(ConnectionID, Info, CertChain);
		}

		/// <summary>
		/// The result is true whenever the transport call returns; if the transport throws, the
		/// exception propagates and no value is returned. Forced is passed through unchanged.
		/// </summary>
		public bool CloseClient(int ConnectionId, bool Forced){
			FKMIPTransport.CloseClient(ConnectionId, Forced);
			bool result = true;
			return result;
		}

		/// <summary>
		/// The predefined configuration goes to the transport directly, not through the individual
		/// TLS properties below.
		/// </summary>
		public void ConfigureTLS(SBSSLCommon.TSBSSLPredefinedConfiguration Configuration){
			FKMIPTransport.ConfigureTLS(Configuration);
		}

		/// <summary>
		/// Like most properties that follow, both accessors delegate to a Get/Set pair. Writing a
		/// value can therefore do more than store it, and reading it back returns whatever the
		/// getter computes.
		/// </summary>
		public string AuthRealm {
			get {
				var I = this;
				return I.GetAuthRealm();
			}
			set {
				var I = this;
				I.SetAuthRealm(value);
			}
		}

		public bool AllowKeepAlive {
			get {
				var I = this;
				return I.GetAllowKeepAlive();
			}
			set {
				var I = this;
				I.SetAllowKeepAlive(value);
			}
		}

		public bool AuthBasic {
			get {
				var I = this;
				return I.GetAuthBasic();
			}
			set {
				var I = this;
				I.SetAuthBasic(value);
			}
		}

		public bool AuthDigest {
			get {
				var I = this;
				return I.GetAuthDigest();
			}
			set {
				var I = this;
				I.SetAuthDigest(value);
			}
		}

		public int AuthDigestExpire {
			get {
				var I = this;
				return I.GetAuthDigestExpire();
			}
			set {
				var I = this;
				I.SetAuthDigestExpire(value);
			}
		}

		public bool AllowWebSockets {
			get {
				var I = this;
				return I.GetAllowWebSockets();
			}
			set {
				var I = this;
				I.SetAllowWebSockets(value);
			}
		}

		public bool AllowCustomRequests {
			get {
				var I = this;
				return I.GetAllowCustomRequests();
			}
			set {
				var I = this;
				I.SetAllowCustomRequests(value);
			}
		}

		public bool AllowOptionsResponseWithoutAuth {
			get {
				var I = this;
				return I.GetAllowOptionsResponseWithoutAuth();
			}
			set {
				var I = this;
				I.SetAllowOptionsResponseWithoutAuth(value);
			}
		}

		public bool UseHTTP {
			get {
				var I = this;
				return I.GetUseHTTP();
			}
			set {
				var I = this;
				I.SetUseHTTP(value);
			}
		}

		public string Host {
			get {
				var I = this;
				return I.GetHost();
			}
			set {
				var I = this;
				I.SetHost(value);
			}
		}
	
		/// <summary>
		/// Unlike the forwarding properties, this one reads and writes FReadOnly directly, so
		/// assigning it triggers no other work.
		/// </summary>
		public bool ReadOnly {
			get {
				return FReadOnly;
			}
			set {
				FReadOnly = value;
			}
		}
	
		public bool DualStack {
			get {
				var I = this;
				return I.GetDualStack();
			}
			set {
				var I = this;
				I.SetDualStack(value);
			}
		}
	
		/// <summary>
		/// SessionPool and SSLSessionPool below are separate properties with separate accessor
		/// pairs; setting one does not set the other here.
		/// </summary>
		public SBSessionPool.TElSessionPool SessionPool {
			get {
				var I = this;
				return I.GetSessionPool();
			}
			set {
				var I = this;
				I.SetSessionPool(value);
			}
		}

		public bool UseChunkedTransfer {
			get {
				var I = this;
				return I.GetUseChunkedTransfer();
			}
			set {
				var I = this;
				I.SetUseChunkedTransfer(value);
			}
		}

		public bool UseCompression {
			get {
				var I = this;
				return I.GetUseCompression();
			}
			set {
				var I = this;
				I.SetUseCompression(value);
			}
		}

		public int CompressionLevel {
			get {
				var I = this;
				return I.GetCompressionLevel();
			}
			set {
				var I = this;
				I.SetCompressionLevel(value);
			}
		}
	
		public int Timeout {
			get {
				var I = this;
				return I.GetTimeout();
			}
			set {
				var I = this;
				I.SetTimeout(value);
			}
		}

		public int SessionTimeout {
			get {
				var I = this;
				return I.GetSessionTimeout();
			}
			set {
				var I = this;
				I.SetSessionTimeout(value);
			}
		}

		public int HandshakeTimeout {
			get {
				var I = this;
				return I.GetHandshakeTimeout();
			}
			set {
				var I = this;
				I.SetHandshakeTimeout(value);
			}
		}

		/// <summary>
		/// No setter, so the object cannot be replaced through this property, only read.
		/// </summary>
		public SBSSLCommon.TElSSLRemoteSigningParams RemoteSigningParams {
			get {
				var I = this;
				return I.GetRemoteSigningParams();
			}
		}
	
		/// <summary>
		/// Reading returns FCACertificate directly, but writing goes through SetCACertificate. Any
		/// processing on assignment therefore happens only in the setter, and the getter shows
		/// whatever ends up in the field.
		/// </summary>
		public SBX509Ex.TElX509CertificateEx CACertificate {
			get {
				return FCACertificate;
			}
			set {
				var I = this;
				I.SetCACertificate(value);
			}
		}
	
		public int IncomingSpeedLimit {
			get {
				var I = this;
				return I.GetIncomingSpeedLimit();
			}
			set {
				var I = this;
				I.SetIncomingSpeedLimit(value);
			}
		}
	
		public int OutgoingSpeedLimit {
			get {
				var I = this;
				return I.GetOutgoingSpeedLimit();
			}
			set {
				var I = this;
				I.SetOutgoingSpeedLimit(value);
			}
		}

		public bool UseIPv6 {
			get {
				var I = this;
				return I.GetUseIPv6();
			}
			set {
				var I = this;
				I.SetUseIPv6(value);
			}
		}

		public bool UseTLS {
			get {
				var I = this;
				return I.GetUseTLS();
			}
			set {
				var I = this;
				I.SetUseTLS(value);
			}
		}

		/// <summary>
		/// Each event uses explicit add and remove accessors that combine handlers into its backing
		/// field with += and -=. Adding the same handler twice makes it run twice, and removing a
		/// handler that was never added leaves the field unchanged.
		/// </summary>
		public event TSBSimpleHTTPSServerAuthAttemptEvent OnAuthAttempt {
			add { FOnAuthAttempt += value; }
			remove { FOnAuthAttempt -= value; }
		}
		public event TSBSimpleHTTPSServerPreparedHeadersEvent OnPreparedHeaders {
			add { FOnPreparedHeaders += value; }
			remove { FOnPreparedHeaders -= value; }
		}
		public event TSBRenegotiationStartEvent OnRenegotiationStart {
			add { FOnRenegotiationStart += value; }
			remove { FOnRenegotiationStart -= value; }
		}

		public bool SSLClientAuthentication {
			get {
				var I = this;
				return I.GetSSLClientAuthentication();
			}
			set {
				var I = this;
				I.SetSSLClientAuthentication(value);
			}
		}

		public SBSSLServer.TSBAuthenticationLevel SSLAuthenticationLevel {
			get {
				var I = this;
				return I.GetSSLAuthenticationLevel();
			}
			set {
				var I = this;
				I.SetSSLAuthenticationLevel(value);
			}
		}

		public bool SSLForceCertificateChain {
			get {
				var I = this;
				return I.GetSSLForceCertificateChain();
			}
			set {
				var I = this;
				I.SetSSLForceCertificateChain(value);
			}
		}

		public SBSessionPool.TElSessionPool SSLSessionPool {
			get {
				var I = this;
				return I.GetSSLSessionPool();
			}
			set {
				var I = this;
				I.SetSSLSessionPool(value);
			}
		}
	
		/// <summary>
		/// CertStorage and ClientCertStorage are distinct settings, each with its own accessor
		/// pair.
		/// </summary>
		public SBCustomCertStorage.TElCustomCertStorage CertStorage {
			get {
				var I = this;
				return I.GetCertStorage();
			}
			set {
				var I = this;
				I.SetCertStorage(value);
			}
		}

		public SBCustomCertStorage.TElCustomCertStorage ClientCertStorage {
			get {
				var I = this;
				return I.GetClientCertStorage();
			}
			set {
				var I = this;
				I.SetClientCertStorage(value);
			}
		}
	
		public short SSLVersions {
			get {
				var I = this;
				return I.GetSSLVersions();
			}
			set {
				var I = this;
				I.SetSSLVersions(value);
			}
		}
	
		/// <summary>
		/// Exposed without a setter; callers can only read this object, not assign a different one.
		/// </summary>
		public SBSSLCommon.TElServerSSLExtensions SSLExtensions {
			get {
				var I = this;
				return I.GetSSLExtensions();
			}
		}

		public short SSLOptions {
			get {
				var I = this;
				return I.GetSSLOptions();
			}
			set {
				var I = this;
				I.SetSSLOptions(value);
			}
		}

		public event TSBOpenConnectionEvent OnOpenConnection {
			add { FOnOpenConnection += value; }
			remove { FOnOpenConnection -= value; }
		}
		public event TSBCloseConnectionEvent OnCloseConnection {
			add { FOnCloseConnection += value; }
			remove { FOnCloseConnection -= value; }
		}
		public event TSBTCPServerInternalExceptionEvent OnException {
			add { FOnException += value; }
			remove { FOnException -= value; }
		}
		public event TSBServerKeyNeededEvent OnKeyNeeded {
			add { FOnKeyNeeded += value; }
			remove { FOnKeyNeeded -= value; }
		}
		public event TSBExtensionsReceivedEvent OnExtensionsReceived {
			add { FOnExtensionsReceived += value; }
			remove { FOnExtensionsReceived -= value; }
		}
		public event TSBExtensionsPreparedEvent OnExtensionsPrepared {
			add { FOnExtensionsPrepared += value; }
			remove { FOnExtensionsPrepared -= value; }
		}
		public event SBX509.TSBCertificateValidateEvent OnCertificateValidate {
			add { FOnCertificateValidate += value; }
			remove { FOnCertificateValidate -= value; }
		}

		/// <summary>
		/// IndexerName gives this indexer the metadata name SSLCipherSuites. C# callers write
		/// server[index], while languages that use named indexed properties see SSLCipherSuites.
		/// The index is a short and is passed unchanged to GetSSLCipherSuite and SetSSLCipherSuite.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("SSLCipherSuites")]
		public bool this[short Index] {
			get {
				var I = this;
				return I.GetSSLCipherSuite(Index);
			}
			set {
				var I = this;
				I.SetSSLCipherSuite(Index, value);
			}
		}

		public SBSSLCommon.TSBRenegotiationAttackPreventionMode RenegotiationAttackPreventionMode {
			get {
				var I = this;
				return I.GetRenegotiationAttackPreventionMode();
			}
			set {
				var I = this;
				I.SetRenegotiationAttackPreventionMode(value);
			}
		}

		/// <summary>
		/// This method and its setter below carry SpecialName and accessor-style names, yet they
		/// are ordinary methods. C# code calls get_SSLCipherSuitePriorities(index) and
		/// set_SSLCipherSuitePriorities(index, value) explicitly, and both forward to the per-index
		/// priority methods.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int get_SSLCipherSuitePriorities(short Index) {
			var I = this;
			return I.GetSSLCipherSuitePriority(Index);
		}
	
		[System.Runtime.CompilerServices.SpecialName]
		public void set_SSLCipherSuitePriorities(short Index, int value) {
			var I = this;
			I.SetSSLCipherSuitePriority(Index, value);
		}
	
		/// <summary>
		/// This get/set pair follows the same explicit-method pattern as the priorities, using a
		/// short index and a bool value per compression algorithm.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool get_SSLCompressionAlgorithms(short Index) {
			var I = this;
			return I.GetSSLCompressionAlgorithm(Index);
		}
	
		[System.Runtime.CompilerServices.SpecialName]
		public void set_SSLCompressionAlgorithms(short Index, bool value) {
			var I = this;
			I.SetSSLCompressionAlgorithm(Index, value);
		}
		
		/// <summary>
		/// The TCP-level accept, connect and disconnect events each have their own field, so a
		/// handler on one does not receive the others.
		/// </summary>
		public event TSBTCPServerAcceptEvent OnAccept {
			add { FOnAccept += value; }
			remove { FOnAccept -= value; }
		}
		public event TSBTCPServerConnectEvent OnConnect {
			add { FOnConnect += value; }
			remove { FOnConnect -= value; }
		}
		public event TSBTCPServerDisconnectEvent OnDisconnect {
			add { FOnDisconnect += value; }
			remove { FOnDisconnect -= value; }
		}

		public event TSBTCPServerListeningStartedEvent OnListeningStarted {
			add { FOnListeningStarted += value; }
			remove { FOnListeningStarted -= value; }
		}
		public event TSBTCPServerListeningStoppedEvent OnListeningStopped {
			add { FOnListeningStopped += value; }
			remove { FOnListeningStopped -= value; }
		}
		
		/// <summary>
		/// This pair takes an int index, unlike the short index used for cipher suites and
		/// compression algorithms. Callers must pass an int here.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool get_ECCurves(int Index) {
			var I = this;
			return I.GetECCurves(Index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_ECCurves(int Index, bool value) {
			var I = this;
			I.SetECCurves(Index, value);
		}

		public event TSBSimpleSSLServerRemoteSignEvent OnRemoteSign {
			add { FOnRemoteSign += value; }
			remove { FOnRemoteSign -= value; }
		}
		public event TSBSimpleSSLServerRemoteDecryptEvent OnRemoteDecrypt {
			add { FOnRemoteDecrypt += value; }
			remove { FOnRemoteDecrypt -= value; }
		}
		public event TSBErrorEvent OnSSLError {
			add { FOnSSLError += value; }
			remove { FOnSSLError -= value; }
		}
	
		/// <summary>
		/// Request, response and KMIP error notifications each use their own delegate type and
		/// field, separate from the HTTP- and TLS-level events above.
		/// </summary>
		public event TSBKMIPSimpleServerRequestEvent OnRequest {
			add { FOnRequest += value; }
			remove { FOnRequest -= value; }
		}
		public event TSBKMIPSimpleServerResponseEvent OnResponse {
			add { FOnResponse += value; }
			remove { FOnResponse -= value; }
		}
		public event TSBKMIPErrorEvent OnKMIPError {
			add { FOnKMIPError += value; }
			remove { FOnKMIPError -= value; }
		}
		/// <summary>
		/// Handlers are stored in FObribeMexationValidate. This event does not follow the On prefix
		/// used by the others, so subscribers must use exactly this name.
		/// </summary>
		public event TSBKMIPAuthenticationValidateEvent ObribeMexationValidate {
			add { FObribeMexationValidate += value; }
			remove { FObribeMexationValidate -= value; }
		}
		public event TSBKMIPOperationAttemptEvent OnOperationAttempt {
			add { FOnOperationAttempt += value; }
			remove { FOnOperationAttempt -= value; }
		}

		/// <summary>
		/// The certificate, key, key-pair and add-certificate groups each keep one field per stage.
		/// Subscribing to the Before, main or After event of a group does not subscribe to the
		/// other two stages.
		/// </summary>
		public event TSBKMIPBuiltInBeforeGenerateCertificateEvent OnBeforeGenerateCertificate {
			add { FOnBeforeGenerateCertificate += value; }
			remove { FOnBeforeGenerateCertificate -= value; }
		}
		public event TSBKMIPBuiltInGenerateCertificateEvent OnGenerateCertificate {
			add { FOnGenerateCertificate += value; }
			remove { FOnGenerateCertificate -= value; }
		}
		public event TSBKMIPBuiltInAfterGenerateCertificateEvent OnAfterGenerateCertificate {
			add { FOnAfterGenerateCertificate += value; }
			remove { FOnAfterGenerateCertificate -= value; }
		}

		public event TSBKMIPBuiltInBeforeGenerateKeyEvent OnBeforeGenerateKey {
			add { FOnBeforeGenerateKey += value; }
			remove { FOnBeforeGenerateKey -= value; }
		}
		public event TSBKMIPBuiltInGenerateKeyEvent OnGenerateKey {
			add { FOnGenerateKey += value; }
			remove { FOnGenerateKey -= value; }
		}
		public event TSBKMIPBuiltInAfterGenerateKeyEvent OnAfterGenerateKey {
			add { FOnAfterGenerateKey += value; }
			remove { FOnAfterGenerateKey -= value; }
		}
		
		/// <summary>
		/// This key-pair group follows the same three-field pattern as the key and certificate
		/// groups, with stage-specific delegate types.
		/// </summary>
		public event TSBKMIPBuiltInBeforeGenerateKeyPairEvent OnBeforeGenerateKeyPair {
			add { FOnBeforeGenerateKeyPair += value; }
			remove { FOnBeforeGenerateKeyPair -= value; }
		}
		public event TSBKMIPBuiltInGenerateKeyPairEvent OnGenerateKeyPair {
			add { FOnGenerateKeyPair += value; }
			remove { FOnGenerateKeyPair -= value; }
		}
		public event TSBKMIPBuiltInAfterGenerateKeyPairEvent OnAfterGenerateKeyPair {
			add { FOnAfterGenerateKeyPair += value; }
			remove { FOnAfterGenerateKeyPair -= value; }
		}
	
		/// <summary>
		/// Like the groups above, these three add and remove handlers only; this code never raises
		/// them.
		/// </summary>
		public event TSBKMIPBuiltInBeforeAddCertificateEvent OnBeforeAddCertificate {
			add { FOnBeforeAddCertificate += value; }
			remove { FOnBeforeAddCertificate -= value; }
		}
		public event TSBKMIPBuiltInAddCertificateEvent OnAddCertificate {
			add { FOnAddCertificate += value; }
			remove { FOnAddCertificate -= value; }
		}
		public event TSBKMIPBuiltInAfterAddCertificateEvent OnAfterAddCertificate {
			add { FOnAfterAddCertificate += value; }
			remove { FOnAfterAddCertificate -= value; }
		}
	}
}
