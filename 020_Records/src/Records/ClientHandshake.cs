/*
 * Holds the state of one side of a TLS-style record connection: negotiation settings, the current
 * and active session contexts, the handshake transcript, and the secrets derived from it. Public
 * setters store configuration in fields. ExtractRecord cuts whole records out of a byte buffer and
 * keeps any partial tail in pendingBytes. Decrypted data waits in pendingPlaintext until
 * ReadPendingPlaintext drains it. Each async method creates a nested state machine, sets its state
 * to -1, starts it through an AsyncTaskMethodBuilder and returns the builder's task, so the work
 * runs in that machine type. Certificate results and log text go to an optional logger and
 * verifier.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Records
{
	internal sealed partial class ClientHandshake : IRecordChannel
	{
		/// <summary>
		/// Starts the lock-acquiring state machine and returns its task; callers await it before
		/// touching state guarded by handshakeLock.
		/// </summary>
		private Task AcquireLockAsync()
		{
			AcquireLockStateMachine machine = new AcquireLockStateMachine();
			machine.builder = AsyncTaskMethodBuilder.Create();
			machine.owner = this;
			machine.state = -1;
			machine.builder.Start<AcquireLockStateMachine>(ref machine);
			return machine.builder.Task;
		}

		/// <summary>
		/// Initial count 1 and maximum 1, so at most one holder at a time; a second waiter stays
		/// suspended until the first releases it.
		/// </summary>
		private SemaphoreSlim handshakeLock = new SemaphoreSlim(1, 1);
		/// <summary>
		/// Chooses client or server behaviour; ExtractRecord accepts the two-byte legacy header
		/// only when this is false.
		/// </summary>
		private bool isClient = true;
		private object stateLock = new object();
		private object connectionContext = new object();
		/// <summary>
		/// Unconsumed tail of the last buffer that did not yet form a whole record; null when
		/// nothing is left over.
		/// </summary>
		private byte[] pendingBytes = null;
		/// <summary>
		/// Context whose keys are in use; ActivateReadContext fills it from currentState if it is
		/// still null.
		/// </summary>
		private HelloParameters activeContext = null;
		/// <summary>
		/// Context being negotiated; its cipher state is copied into activeContext when the read
		/// side switches.
		/// </summary>
		private HelloParameters currentState = null;
		/// <summary>
		/// Volatile so IsConnected can read it without taking stateLock; the values 10 and 20 are
		/// the ones IsConnected treats as not connected.
		/// </summary>
		private volatile int connectionState = 0;
		private bool handshakeActive = false;
		/// <summary>
		/// Collects handshake message bytes through WriteHandshakeFragment; it must be non-null
		/// before the first fragment is written.
		/// </summary>
		private ByteBuffer handshakeLog = null;
		private bool forceFlush = false;
		private CertificateData keyCredentials = null;
		private TlsCredentials authenticationHandler = null;
		private bool allowLegacy = true;
		private bool useExtendedMaster = false;
		private bool isRenegotiating = false;
		private ConnectionSettings connectionConfig = null;
		/// <summary>
		/// Bit set tested by the HasCipherFlag methods; the default 65535 sets all low 16 bits, so
		/// every one of those checks starts out true.
		/// </summary>
		private int protocolFlags = 65535;
		private string hostName = null;
		private ByteBuffer applicationBuffer = null;
		/// <summary>
		/// Always stored upper-case and never empty once set through SetExpectedHost; "*" is also
		/// the default.
		/// </summary>
		private string expectedHost = "*";
		/// <summary>
		/// Decrypted bytes not yet handed to the caller; null means none, which HasPendingPlaintext
		/// reports.
		/// </summary>
		private byte[] pendingPlaintext = null;
		private byte[] receivedData = null;
		private int protocolVersion = 0;
		private bool earlyDataEnabled = true;
		/// <summary>
		/// Comma-separated names; replaced as a whole by SetSignatureHashList.
		/// </summary>
		private string signatureAlgorithmList = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
		private string applicationProtocols = "";
		private string negotiatedProtocol = "";
		private bool allowSrp = false;
		private int dhKeySize = 2048;
		private string namedCurves = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
		private bool enableServerName = true;
		private bool allowEncryptThenMac = false;
		private bool allowOcsp = false;
		private string pskIdentity = "";
		private string pskPassword = "";
		private string keyLogFile = "";
		private string ecPointFormats = "";
		private string alpnProtocols = "";
		private ClientExtensions clientExtensions = new ClientExtensions();
		private bool isResumingSession = false;
		private int[] cipherSuites = new int[0];
		/// <summary>
		/// Despite the field name, this holds the comma-separated scheme list written by
		/// SetSignatureSchemes.
		/// </summary>
		private string serverName = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
		/// <summary>
		/// Group list written by SetKeyExchangeGroups13.
		/// </summary>
		private string cipherSuiteNames = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
		private string keyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
		private CertificateCollection clientCipherSuites = new CertificateCollection();
		private CertificateCollection serverCipherSuites = new CertificateCollection();
		/// <summary>
		/// Starts as the shared empty array rather than null, so length checks work before any
		/// handshake data arrives.
		/// </summary>
		private byte[] clientRandom = EmptyArrays.a;
		private long sequenceNumber = 0;
		private int lastHandshakeType = -1;
		private byte[] resumptionSalt = EmptyArrays.a;
		private byte[] resumptionContext = EmptyArrays.a;
		private RecordCipherContext resumeSession = null;
		private bool earlyDataRequested = false;
		private bool isRenegotiation = false;
		private ClientHelloMessage helloRecord = null;
		private byte[] extraExtensionData = EmptyArrays.a;
		private string peerName = "";
		/// <summary>
		/// Initial capacity 6; ValidateServerCertificate adds the negotiated key exchange name
		/// under "SSLNegotiatedKeyExchange".
		/// </summary>
		private Hashtable negotiationInfo = new Hashtable(6);
		private bool earlyDataAccepted = false;
		private byte[] clientFinishedVerify = EmptyArrays.a;
		private byte[] serverFinishedVerify = EmptyArrays.a;
		/// <summary>
		/// Exposed to derived and same-assembly code; null until an alert is recorded.
		/// </summary>
		protected internal TlsException LastAlert = null;
		private HandshakeMessage2 handshakeListener = null;
		private IClient logger = null;
		private ICertificateVerifier verifier = null;
		private bool awaitingClose = true;
		private bool isReadOnly = false;
		/// <summary>
		/// Handshake and traffic secrets; DeriveTls13Secrets fills clientTrafficSecret and
		/// serverTrafficSecret from the active context.
		/// </summary>
		private byte[] clientHandshakeSecret = null;
		private byte[] handshakeHash = null;
		private byte[] clientTrafficSecret = null;
		private byte[] serverTrafficSecret = null;
		private byte[] quicParameters = null;

		/// <summary>
		/// Only the role and protocol version are taken here; every other setting keeps its field
		/// default until a setter changes it.
		/// </summary>
		public ClientHandshake(bool isClient, int protocolVersion)
		{
			this.isClient = isClient;
			this.protocolVersion = protocolVersion;
		}

		public void SetAwaitingClose(bool value)
		{
			this.awaitingClose = value;
		}

		public bool IsClient()
		{
			return isClient;
		}

		public void SetKeyCredentials(CertificateData credentials)
		{
			this.keyCredentials = credentials;
		}

		public void SetForceFlush(bool value)
		{
			this.forceFlush = value;
		}

		public object GetAuthenticationHandler()
		{
			return authenticationHandler;
		}

		/// <summary>
		/// Only a TlsCredentials instance is stored; any other object, including null, leaves the
		/// current handler unchanged.
		/// </summary>
		public void SetAuthenticationHandler(object handler)
		{
			if (handler is TlsCredentials)
				this.authenticationHandler = (TlsCredentials)handler;
		}

		public void SetConnectionConfig(ConnectionSettings config)
		{
			this.connectionConfig = config;
		}

		public void SetProtocolFlags(int flags)
		{
			this.protocolFlags = flags;
		}

		public void SetEnableServerName(bool value)
		{
			this.enableServerName = value;
		}

		public void SetKeyLogFile(string path)
		{
			this.keyLogFile = path;
		}

		public void SetNamedCurves(string curves)
		{
			this.namedCurves = curves;
		}

		public void SetSignatureHashList(string signatures)
		{
			this.signatureAlgorithmList = signatures;
		}

		/// <summary>
		/// Stores the list in the serverName field, which holds comma-separated scheme names like
		/// its default.
		/// </summary>
		public void SetSignatureSchemes(string schemes)
		{
			this.serverName = schemes;
		}

		public void SetKeyExchangeGroups13(string groups)
		{
			this.cipherSuiteNames = groups;
		}

		public void SetKeyShareGroups(string groups)
		{
			this.keyShareGroups = groups;
		}

		public void SetAllowOcsp(bool value)
		{
			this.allowOcsp = value;
		}

		public void SetPskIdentity(string identity)
		{
			this.pskIdentity = identity;
		}

		public void SetPskPassword(string password)
		{
			this.pskPassword = password;
		}

		public void SetClientHelloExtensions(ClientExtensions extensions)
		{
			this.clientExtensions = extensions;
		}

		/// <summary>
		/// The value lands in applicationProtocols.
		/// </summary>
		public void SetUserName(string protocols)
		{
			this.applicationProtocols = protocols;
		}

		/// <summary>
		/// Returns negotiatedProtocol, which starts as an empty string.
		/// </summary>
		public string GetUserPassword()
		{
			return negotiatedProtocol;
		}

		public void SetAllowSrp(bool value)
		{
			this.allowSrp = value;
		}

		public void SetDhKeySize(int size)
		{
			this.dhKeySize = size;
		}

		public void SetPeerName(string name)
		{
			this.peerName = name;
		}

		/// <summary>
		/// Each HasCipherFlag method tests one adjacent pair of bits in protocolFlags: 48 covers
		/// bits 4 and 5, 192 bits 6 and 7, and so on up to 12288 for bits 12 and 13. Either bit of
		/// the pair is enough, so flags 16 make this return true.
		/// </summary>
		public bool HasCipherFlagA()
		{
			return (protocolFlags & 48) != 0;
		}

		public bool HasCipherFlagB()
		{
			return (protocolFlags & 192) != 0;
		}

		public bool HasCipherFlagC()
		{
			return (protocolFlags & 768) != 0;
		}

		public bool HasCipherFlagD()
		{
			return (protocolFlags & 3072) != 0;
		}

		public bool HasCipherFlagE()
		{
			return (protocolFlags & 12288) != 0;
		}

		public void SetHostName(string name)
		{
			this.hostName = name;
		}

		public string GetExpectedHost()
		{
			return expectedHost;
		}

		/// <summary>
		/// Null or empty input becomes the wildcard "*". The result is upper-cased with the
		/// invariant culture, so "example.com" is kept as "EXAMPLE.COM" whatever the thread
		/// culture; comparisons against it need the same casing.
		/// </summary>
		public void SetExpectedHost(string host)
		{
			if (host == null || host.Length == 0)
				host = "*";
			this.expectedHost = host.ToUpper(CultureInfo.InvariantCulture);
		}

		public void SetAllowLegacy(bool value)
		{
			this.allowLegacy = value;
		}

		public bool GetUseExtendedMaster()
		{
			return useExtendedMaster;
		}

		public void SetUseExtendedMaster(bool value)
		{
			this.useExtendedMaster = value;
		}

		/// <summary>
		/// Stores into earlyDataEnabled, and GetVerifyPeer reads the same field back.
		/// </summary>
		public void SetVerifyPeer(bool value)
		{
			this.earlyDataEnabled = value;
		}

		public bool GetVerifyPeer()
		{
			return this.earlyDataEnabled;
		}

		/// <summary>
		/// Keeps the array reference in extraExtensionData.
		/// </summary>
		public void SetMasterSecret(byte[] data)
		{
			this.extraExtensionData = data;
		}

		/// <summary>
		/// True for every connectionState except 10 and 20, including the initial 0.
		/// </summary>
		public bool IsConnected()
		{
			return connectionState != 10 && connectionState != 20;
		}

		public object GetSessionContext()
		{
			return null;
		}

		public Hashtable GetNegotiationInfo()
		{
			return negotiationInfo;
		}

		public Task StartHandshakeAsync(HandshakeMessage2 message)
		{
			HandshakeRunnerStateMachine machine = new HandshakeRunnerStateMachine();
			machine.builder = AsyncTaskMethodBuilder.Create();
			machine.owner = this;
			machine.message = message;
			machine.state = -1;
			machine.builder.Start<HandshakeRunnerStateMachine>(ref machine);
			return machine.builder.Task;
		}

		public Task FlushAsync()
		{
			ResetStateMachine machine = new ResetStateMachine();
			machine.builder = AsyncTaskMethodBuilder.Create();
			machine.owner = this;
			machine.state = -1;
			machine.builder.Start<ResetStateMachine>(ref machine);
			return machine.builder.Task;
		}

		public bool HasPendingPlaintext()
		{
			return pendingPlaintext != null;
		}

		/// <summary>
		/// Requires pendingPlaintext to be non-null, so check HasPendingPlaintext first. The count
		/// is clamped to the space left in buffer after offset and to the bytes pending, then
		/// copied. Any remainder is kept for the next call. For example, with 10 bytes pending and
		/// 4 free slots, 4 are copied, 6 stay pending, and 4 is returned. When everything is taken
		/// the field goes back to null.
		/// </summary>
		public int ReadPendingPlaintext(byte[] buffer, int offset, int count)
		{
			count = Math.Min(buffer.Length - offset, count);
			count = Math.Min(pendingPlaintext.Length, count);
			Array.Copy(pendingPlaintext, 0, buffer, offset, count);
			if (count < pendingPlaintext.Length)
			{
				// Keeps the bytes after the ones just copied, so the next read starts where this
				// one stopped.
				pendingPlaintext = TextHelper.M(pendingPlaintext, count, pendingPlaintext.Length - count);
			}
			else
			{
				pendingPlaintext = null;
			}
			return count;
		}

		public Task SendApplicationDataAsync(byte[] data, int offset, int count)
		{
			AppendAndFlushState machine = new AppendAndFlushState();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Data = data;
			machine.Offset = offset;
			machine.Count = count;
			machine.State = -1;
			machine.Builder.Start<AppendAndFlushState>(ref machine);
			return machine.Builder.Task;
		}

		public Task ReceiveApplicationDataAsync(byte[] data, int offset, int count, int length)
		{
			EncryptAndSendState machine = new EncryptAndSendState();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Data = data;
			machine.Offset = offset;
			machine.Count = count;
			machine.Length = length;
			machine.State = -1;
			machine.Builder.Start<EncryptAndSendState>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// One object may fill both roles; each interface is checked separately, and an object
		/// implementing neither changes nothing.
		/// </summary>
		public void SetLoggerAndVerifier(object target)
		{
			if (target is IClient)
				logger = (IClient)target;
			if (target is ICertificateVerifier)
				verifier = (ICertificateVerifier)target;
		}

		/// <summary>
		/// The listener, if present, gets a new TlsException built from the code and message. The
		/// logger is also notified, but only when it is an EmptyArrays instance as well; otherwise
		/// the alert is not logged.
		/// </summary>
		private void RaiseAlert(int code, string message)
		{
			if (handshakeListener != null)
			{
				handshakeListener.yc(new TlsException(code, message));
			}
			if (logger != null)
			{
				EmptyArrays sink = (object)logger as EmptyArrays;
				if (sink != null)
				{
					sink.o(code, message);
				}
			}
		}

		private Task HandleFailureAsync(Exception error)
		{
			ReportErrorState machine = new ReportErrorState();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.InnerError = error;
			machine.State = -1;
			machine.Builder.Start<ReportErrorState>(ref machine);
			return machine.Builder.Task;
		}

		private void LogMessage(string message)
		{
			if (logger != null)
			{
				logger.yo(message);
			}
		}

		/// <summary>
		/// Without a logger the certificate passes only when status equals ChainResultCodes.dae.
		/// With a logger, the key exchange name is recorded first, taken from activeContext when
		/// resuming and from currentState otherwise. A non-passing status is prefixed to the
		/// message, for example "[code] text". The logger gets a one-element array seeded with the
		/// default verdict; whatever it leaves in element 0 is the result, so it can accept or
		/// reject regardless of status.
		/// </summary>
		private bool ValidateServerCertificate(byte[] certificate, CertificateData chain, uint status, string errorText)
		{
			if (logger != null)
			{
				string keyExchange = isResumingSession ? ChainResultCodes.Q(activeContext.dao.M()) : currentState.v.W.GetKeyExchangeName();
				AddressResolver.k(negotiationInfo, "SSLNegotiatedKeyExchange", keyExchange);
				bool[] accepted = new bool[] { status == ChainResultCodes.dae };
				if (status != ChainResultCodes.dae)
				{
					errorText = "[" + TextHelper.UV((int)status) + "] " + errorText;
				}
				logger.b(certificate, chain.it(), chain.iu(), errorText, accepted);
				return accepted[0];
			}
			return status == ChainResultCodes.dae;
		}

		private Task SendAlertAsync(TlsException alert)
		{
			NotifyHandlerState machine = new NotifyHandlerState();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Error = alert;
			machine.State = -1;
			machine.Builder.Start<NotifyHandlerState>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Passed through only when a verifier is set; otherwise the parameters are dropped.
		/// </summary>
		private void ReportHandshakeParams(string first, string second, int[] values, string[] names, string[] types, string[] details)
		{
			if (verifier != null)
				verifier.c("", first, second, values, names, types, details);
		}

		/// <summary>
		/// Same decision rule as ValidateServerCertificate, but routed to the verifier and without
		/// recording the key exchange name.
		/// </summary>
		private bool ValidateCertificateWithVerifier(byte[] certificate, CertificateData chain, uint status, string errorText)
		{
			if (verifier != null)
			{
				bool[] accepted = new bool[] { status == ChainResultCodes.dae };
				if (status != ChainResultCodes.dae)
				{
					errorText = "[" + TextHelper.UV((int)status) + "] " + errorText;
				}
				verifier.o("", certificate, chain.it(), chain.iu(), errorText, accepted);
				return accepted[0];
			}
			return status == ChainResultCodes.dae;
		}

		private Task ProcessHandshakeAsync()
		{
			FlushOutputState machine = new FlushOutputState();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.State = -1;
			machine.Builder.Start<FlushOutputState>(ref machine);
			return machine.Builder.Task;
		}

		private void CreateApplicationBuffer()
		{
			// 16384 bytes is the largest plaintext fragment a TLS record carries.
			applicationBuffer = new ByteBuffer(16384);
		}

		private Task InitializeConnectionAsync()
		{
			ProcessQueuedState machine = new ProcessQueuedState();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.State = -1;
			machine.Builder.Start<ProcessQueuedState>(ref machine);
			return machine.Builder.Task;
		}

		private Task SendRecordAsync(byte[] data, int offset, int length, int mode)
		{
			FragmentWriteState machine = new FragmentWriteState();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Data = data;
			machine.Offset = offset;
			machine.Length = length;
			machine.Mode = mode;
			machine.State = -1;
			machine.Builder.Start<FragmentWriteState>(ref machine);
			return machine.Builder.Task;
		}

		private Task SendHandshakeMessageAsync(byte recordType, short version, ByteBuffer payload)
		{
			SendRecordState machine = new SendRecordState();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.RecordType = recordType;
			machine.Version = version;
			machine.Payload = payload;
			machine.State = -1;
			machine.Builder.Start<SendRecordState>(ref machine);
			return machine.Builder.Task;
		}

		private Task SendCipherMessageAsync(byte recordType, short version, byte[] data, int offset, int length)
		{
			SendPlainRecordState machine = new SendPlainRecordState();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.RecordType = recordType;
			machine.Version = version;
			machine.Data = data;
			machine.Offset = offset;
			machine.Length = length;
			machine.State = -1;
			machine.Builder.Start<SendPlainRecordState>(ref machine);
			return machine.Builder.Task;
		}

		private Task ProcessRecordAsync(ByteBuffer buffer)
		{
			WriteBufferState machine = new WriteBufferState();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Buffer = buffer;
			machine.State = -1;
			machine.Builder.Start<WriteBufferState>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Writes the message body length at offset 1, leaving out the 4 header bytes before the
		/// body: a 40-byte buffer gets 36. Call it only after the whole body has been appended, or
		/// the length will be short.
		/// </summary>
		private void PadRecord(ByteBuffer record)
		{
			int length = record.X() - 4;
			record.P(1, length);
		}

		private Task SendWarningAsync(int code, string message)
		{
			RaiseErrorState machine = new RaiseErrorState();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Code = code;
			machine.Message = message;
			machine.State = -1;
			machine.Builder.Start<RaiseErrorState>(ref machine);
			return machine.Builder.Task;
		}

		private Task HandleClientHelloAsync(ByteBuffer packet)
		{
			EncryptRecordState machine = new EncryptRecordState();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Packet = packet;
			machine.State = -1;
			machine.Builder.Start<EncryptRecordState>(ref machine);
			return machine.Builder.Task;
		}

		private Task HandleServerHelloAsync(ByteBuffer packet)
		{
			HashAndAppendState machine = new HashAndAppendState();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Packet = packet;
			machine.State = -1;
			machine.Builder.Start<HashAndAppendState>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Starts a buffer with a one-byte type followed by a version field; callers append the
		/// body after it.
		/// </summary>
		private ByteBuffer CreateHandshakeMessage(byte type, short version)
		{
			ByteBuffer message = new ByteBuffer();
			message.j(type);
			message.kk(version);
			return message;
		}

		/// <summary>
		/// Writes the type and a zero placeholder; PadRecord later writes the real body length at
		/// offset 1.
		/// </summary>
		private ByteBuffer CreateSimpleMessage(byte type)
		{
			ByteBuffer message = new ByteBuffer();
			message.j(type);
			message.kv(0);
			return message;
		}

		/// <summary>
		/// Reads a length prefix of sizeBytes bytes, then reads fixed-size integers of intSize
		/// bytes into values until the prefix's byte total is consumed. It returns the bytes used,
		/// prefix included. For example, sizeBytes 2 with total 6 and intSize 2 adds three values
		/// and returns 8. An empty vector returns sizeBytes, and sizes outside 1 to 4 throw
		/// TlsException.
		/// </summary>
		private static int ReadVector(ByteBuffer buffer, int sizeBytes, int intSize, CertificateCollection values)
		{
			int read = 0;
			int total = 0;
			switch (sizeBytes)
			{
				case 1:
					total = buffer.V();
					break;
				case 2:
					total = buffer.l();
					break;
				case 3:
					total = buffer.T();
					break;
				case 4:
					total = buffer.yX();
					break;
				default:
					throw new TlsException("Invalid sizeBytes=" + sizeBytes.ToString());
			}
			while (read < total)
			{
				switch (intSize)
				{
					case 1:
						values.Add(buffer.V());
						read += intSize;
						break;
					case 2:
						values.Add(buffer.l());
						read += intSize;
						break;
					case 3:
						values.Add(buffer.T());
						read += intSize;
						break;
					case 4:
						values.Add(buffer.yX());
						read += intSize;
						break;
					default:
						throw new TlsException("Invalid intSize=" + intSize.ToString());
				}
			}
			return read + sizeBytes;
		}

		/// <summary>
		/// Reads a length-prefixed list of entries. Each entry has an optional type of typeSize
		/// bytes (0 means no type and nothing added to types), then an itemLenSize-byte length and
		/// that many bytes added to items. read starts at sizeBytes, so the loop runs until read
		/// reaches total + sizeBytes. For example, sizeBytes 2, total 7, typeSize 2, itemLenSize 2
		/// and a 3-byte item give 2+2+2+3 = 9, one entry, and a return of 9.
		/// </summary>
		private static int ReadPairedVector(ByteBuffer buffer, int sizeBytes, int typeSize, int itemLenSize, CertificateCollection types, CertificateCollection items)
		{
			int read = 0;
			int total = 0;
			switch (sizeBytes)
			{
				case 1:
					total = buffer.V();
					break;
				case 2:
					total = buffer.l();
					break;
				case 3:
					total = buffer.T();
					break;
				case 4:
					total = buffer.yX();
					break;
				default:
					throw new TlsException("Invalid sizeBytes=" + sizeBytes.ToString());
			}
			read += sizeBytes;
			while (read < total + sizeBytes)
			{
				int type = 0;
				switch (typeSize)
				{
					case 0:
						break;
					case 1:
						type = buffer.V();
						types.Add(type);
						break;
					case 2:
						type = buffer.l();
						types.Add(type);
						break;
					case 3:
						type = buffer.T();
						types.Add(type);
						break;
					case 4:
						type = buffer.yX();
						types.Add(type);
						break;
					default:
						throw new TlsException("Invalid typeSize=" + typeSize.ToString());
				}
				read += typeSize;
				int itemLength = 0;
				switch (itemLenSize)
				{
					case 1:
						itemLength = buffer.V();
						break;
					case 2:
						itemLength = buffer.l();
						break;
					case 3:
						itemLength = buffer.T();
						break;
					case 4:
						itemLength = buffer.yX();
						break;
					default:
						throw new TlsException("Invalid itemLenSize=" + itemLenSize.ToString());
				}
				read += itemLenSize;
				byte[] item = buffer.kN(itemLength);
				read += itemLength;
				items.Add(item);
			}
			return read;
		}

		private Task<int> ReadExtensionsAsync(ByteBuffer packet)
		{
			ServerExtensionsParser machine = new ServerExtensionsParser();
			machine.Builder = AsyncTaskMethodBuilder<int>.Create();
			machine.Owner = this;
			machine.Packet = packet;
			machine.State = -1;
			machine.Builder.Start<ServerExtensionsParser>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Returns how many bytes were consumed, measured from the buffer position at entry. For a
		/// new ticket, a HandshakeMessage parses from that position, and the one-element array
		/// carries the end position back out. Otherwise it reads a 4-byte lifetime and a ticket
		/// with a 2-byte length. It uses currentState.dai as the random value when non-empty, or
		/// else a newly generated one. Both paths require authenticationHandler to be set.
		/// </summary>
		private int ProcessSessionTicket(ByteBuffer buffer, bool isNewTicket)
		{
			int start = buffer.s();
			if (isNewTicket)
			{
				HandshakeMessage ticket = new HandshakeMessage(true);
				int[] position = new int[] { buffer.s() };
				ticket.O(buffer.g(), position);
				authenticationHandler.O(activeContext.dai, activeContext.l, ticket.P, ticket.dbr, ticket.c, ticket.n, hostName, activeContext.v.W.GetSuiteId());
				return position[0] - start;
			}
			else
			{
				long lifetime = buffer.kH(4);
				byte[] ticketData = buffer.kN(buffer.l());
				byte[] random;
				if (currentState.dai != null && currentState.dai.Length != 0)
				{
					random = currentState.dai;
				}
				else
				{
					random = GenerateRandomValue();
				}
				authenticationHandler.h(random, currentState.P, ticketData, lifetime, hostName);
				return buffer.s() - start;
			}
		}

		private Task SendFinishedAsync(bool sent)
		{
			NewSessionTicketSender machine = new NewSessionTicketSender();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Sent = sent;
			machine.State = -1;
			machine.Builder.Start<NewSessionTicketSender>(ref machine);
			return machine.Builder.Task;
		}

		private Task HandleCertificateAsync(ByteBuffer record)
		{
			RecordReader machine = new RecordReader();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Record = record;
			machine.State = -1;
			machine.Builder.Start<RecordReader>(ref machine);
			return machine.Builder.Task;
		}

		private Task HandleServerKeyExchangeAsync(ByteBuffer packet)
		{
			ProtocolVersionChecker machine = new ProtocolVersionChecker();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Packet = packet;
			machine.State = -1;
			machine.Builder.Start<ProtocolVersionChecker>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Type 0 is never added to the transcript; all other fragments are appended to
		/// handshakeLog, so it must exist first.
		/// </summary>
		private void WriteHandshakeFragment(byte type, ByteBuffer buffer, int offset, int length)
		{
			if (type == 0)
				return;
			handshakeLog.s(buffer.B(), offset, length);
		}

		/// <summary>
		/// XORs the sequence number, big-endian, into the last 8 bytes of the value obtained from
		/// iv, as in the TLS 1.3 per-record nonce. For example, sequence 1 flips only the lowest
		/// bit of the final byte, and sequence 256 the lowest bit of the byte before it. iv must be
		/// at least 8 bytes long.
		/// </summary>
		internal byte[] ComputeMac2(byte[] iv, long sequence)
		{
			byte[] nonce = TextHelper.Q(iv);
			for (int i = 0; i < 8; i++)
			{
				nonce[nonce.Length - i - 1] ^= (byte)(sequence >> i * 8 & 255L);
			}
			return nonce;
		}

		private Task<ByteBuffer> ReadMessageAsync(ByteBuffer packet)
		{
			AeadRecordDecryptor machine = new AeadRecordDecryptor();
			machine.Builder = AsyncTaskMethodBuilder<ByteBuffer>.Create();
			machine.Owner = this;
			machine.Packet = packet;
			machine.State = -1;
			machine.Builder.Start<AeadRecordDecryptor>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Keeps the bytes from offset to the end for the next call, or clears pendingBytes when
		/// the buffer was consumed exactly.
		/// </summary>
		private void StoreLeftoverBytes(ByteBuffer buffer, int offset)
		{
			int remaining = buffer.X() - offset;
			if (remaining == 0)
			{
				pendingBytes = null;
			}
			else
			{
				pendingBytes = buffer.Y(offset);
			}
		}

		/// <summary>
		/// Returns one whole record starting at offset, or null after saving the tail when more
		/// bytes are needed. A record needs a 5-byte header whose bytes 3 and 4 give the body
		/// length, so a length of 20 needs 25 bytes present. Content types not accepted by
		/// ChainResultCodes.A throw on a client. A server instead reads a two-byte legacy header,
		/// masks off its top bit with 32767, and needs that length plus 2 bytes.
		/// </summary>
		private ByteBuffer ExtractRecord(ByteBuffer buffer, int offset)
		{
			int remaining = buffer.X() - offset;
			if (remaining < 5)
			{
				StoreLeftoverBytes(buffer, offset);
				return null;
			}
			byte contentType = buffer.s(offset);
			if (ChainResultCodes.A(contentType))
			{
				int length = buffer.l(offset + 3);
				if (remaining < length + 5)
				{
					StoreLeftoverBytes(buffer, offset);
					return null;
				}
				// The returned record covers the header and body together.
				return new ByteBuffer(buffer.B(), offset, length + 5);
			}
			if (isClient)
			{
				throw new TlsException(276, "Unrecognized SSL packet data received.");
			}
			int legacyLength = buffer.l(0) & 32767;
			if (remaining < legacyLength + 2)
			{
				StoreLeftoverBytes(buffer, offset);
				return null;
			}
			return new ByteBuffer(buffer.B(), offset, legacyLength + 2);
		}

		private Task HandleHelloRequestAsync(ByteBuffer packet)
		{
			PayloadWriter machine = new PayloadWriter();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Packet = packet;
			machine.State = -1;
			machine.Builder.Start<PayloadWriter>(ref machine);
			return machine.Builder.Task;
		}

		private Task SendPacketAsync(ByteBuffer packet, int offset)
		{
			ApplicationDataSender machine = new ApplicationDataSender();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Packet = packet;
			machine.Offset = offset;
			machine.State = -1;
			machine.Builder.Start<ApplicationDataSender>(ref machine);
			return machine.Builder.Task;
		}

		private Task<int> ReadPlaintextAsync(byte[] buffer, int offset, int length)
		{
			PlaintextStateMachine machine = new PlaintextStateMachine();
			machine.Builder = AsyncTaskMethodBuilder<int>.Create();
			machine.Owner = this;
			machine.Buffer = buffer;
			machine.Offset = offset;
			machine.Length = length;
			machine.State = -1;
			machine.Builder.Start<PlaintextStateMachine>(ref machine);
			return machine.Builder.Task;
		}

		private Task CloseConnectionAsync()
		{
			CloseStateMachine machine = new CloseStateMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.State = -1;
			machine.Builder.Start<CloseStateMachine>(ref machine);
			return machine.Builder.Task;
		}

		private Task HandleNewSessionTicketAsync(ByteBuffer message)
		{
			EarlyDataEndMachine machine = new EarlyDataEndMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Message = message;
			machine.State = -1;
			machine.Builder.Start<EarlyDataEndMachine>(ref machine);
			return machine.Builder.Task;
		}

		private Task HandleEncryptedExtensionsAsync(ByteBuffer message)
		{
			AlertHandlerMachine machine = new AlertHandlerMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Message = message;
			machine.State = -1;
			machine.Builder.Start<AlertHandlerMachine>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Adopts currentState as the active context if none exists yet. It then copies the
		/// negotiated cipher state across and calls p on it. Only after that does it merge
		/// currentState in and call d. The order matters because the later calls act on
		/// activeContext.
		/// </summary>
		private void ActivateReadContext()
		{
			if (activeContext == null)
			{
				activeContext = currentState;
			}

			activeContext.v = currentState.v;
			activeContext.v.p();

			LogMessage("ChangeCipherSpec message received. Switching read context");
			activeContext.n(currentState);
			activeContext.d();
		}

		private Task SendPendingDataAsync(ByteBuffer input, int remaining)
		{
			HandshakeReaderMachine machine = new HandshakeReaderMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Input = input;
			machine.Remaining = remaining;
			machine.State = -1;
			machine.Builder.Start<HandshakeReaderMachine>(ref machine);
			return machine.Builder.Task;
		}

		public Task WriteDataAsync(byte[] data)
		{
			ReceiveBufferMachine machine = new ReceiveBufferMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Data = data;
			machine.State = -1;
			machine.Builder.Start<ReceiveBufferMachine>(ref machine);
			return machine.Builder.Task;
		}

		public Task WriteRecordAsync(ByteBuffer message)
		{
			HandshakeMessageMachine machine = new HandshakeMessageMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Message = message;
			machine.State = -1;
			machine.Builder.Start<HandshakeMessageMachine>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Hashes the handshake messages collected so far, then derives the client and server
		/// traffic secrets and the exporter secret from activeContext.P with that hash. Each is
		/// written to the key log when keyLogFile is non-empty. Per-direction keys and IVs are then
		/// expanded from the traffic secrets with the "key" and "iv" labels, sized by the suite.
		/// The secrets must be derived before the keys, since the keys are computed from them.
		/// </summary>
		private void DeriveTls13Secrets(bool selector)
		{
			byte[] messages = GetHandshakeMessages();
			LogHexDump("data for h4, hsMessages", messages);
			byte[] transcriptHash = activeContext.U(messages);
			LogHexDump("h4", transcriptHash);
			CipherSuite suite = activeContext.M(selector);
			clientTrafficSecret = CipherSuite.ComputePrf(suite.GetHashId(), activeContext.P, ChainResultCodes.k, transcriptHash, ChainResultCodes.yc);
			if (keyLogFile.Length > 0)
				WriteKeyLogEntry("CLIENT_TRAFFIC_SECRET_0", activeContext.daj, clientTrafficSecret);
			LogHexDump("context.Tls13_ClientTrafficSecret", clientTrafficSecret);
			serverTrafficSecret = CipherSuite.ComputePrf(suite.GetHashId(), activeContext.P, ChainResultCodes.dag, transcriptHash, ChainResultCodes.yc);
			if (keyLogFile.Length > 0)
				WriteKeyLogEntry("SERVER_TRAFFIC_SECRET_0", activeContext.daj, serverTrafficSecret);
			LogHexDump("context.Tls13_ServerTrafficSecret", serverTrafficSecret);
			activeContext.dar = CipherSuite.ComputePrf(suite.GetHashId(), activeContext.P, ChainResultCodes.j, transcriptHash, ChainResultCodes.yc);
			if (keyLogFile.Length > 0)
				WriteKeyLogEntry("EXPORTER_SECRET", activeContext.daj, activeContext.dar);
			LogHexDump("context.Tls13_ExportSecret", activeContext.dar);
			// The key length comes from suite.GetKeySize() and the IV length from
			// suite.GetNonceLength(), with an empty context for both.
			activeContext.W = CipherSuite.ComputeTlsPrf(suite.GetHashId(), clientTrafficSecret, TextHelper.UO("key"), EmptyArrays.a, suite.GetKeySize(), ChainResultCodes.yc);
			LogHexDump("context.Tls13_ClientTrafficKey", activeContext.W);
			activeContext.b = CipherSuite.ComputeTlsPrf(suite.GetHashId(), clientTrafficSecret, TextHelper.UO("iv"), EmptyArrays.a, suite.GetNonceLength(), ChainResultCodes.yc);
			LogHexDump("context.Tls13_ClientTrafficIV", activeContext.b);
			activeContext.dau = CipherSuite.ComputeTlsPrf(suite.GetHashId(), serverTrafficSecret, TextHelper.UO("key"), EmptyArrays.a, suite.GetKeySize(), ChainResultCodes.yc);
			LogHexDump("context.Tls13_ServerTrafficKey", activeContext.dau);
			activeContext.V = CipherSuite.ComputeTlsPrf(suite.GetHashId(), serverTrafficSecret, TextHelper.UO("iv"), EmptyArrays.a, suite.GetNonceLength(), ChainResultCodes.yc);
			LogHexDump("context.Tls13_ServerTrafficIV", activeContext.V);
		}

		private Task ProcessFinishedAsync(ByteBuffer reader, int messageLength)
		{
			HelloRequestMachine machine = new HelloRequestMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Reader = reader;
			machine.MessageLength = messageLength;
			machine.State = -1;
			machine.Builder.Start<HelloRequestMachine>(ref machine);
			return machine.Builder.Task;
		}

		private Task ProcessCertificateRequestAsync(ByteBuffer reader, int endPosition)
		{
			CertRequestStateMachine machine = new CertRequestStateMachine();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Reader = reader;
			machine.EndPosition = endPosition;
			machine.State = -1;
			machine.Builder.Start<CertRequestStateMachine>(ref machine);
			return machine.Builder.Task;
		}

		private Task ProcessServerHelloDoneAsync(ByteBuffer input, int bodyOffset)
		{
			ServerHelloAsync machine = new ServerHelloAsync();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Input = input;
			machine.BodyOffset = bodyOffset;
			machine.State = -1;
			machine.Builder.Start<ServerHelloAsync>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Splits the comma list into names, maps each to a numeric scheme code, and keeps only
		/// codes that fit the certificate's key type. Type 1 keeps three codes, type 3 keeps one
		/// code chosen by the key's curve index 0, 1 or 2, and type 4 keeps one code for curve 3 or
		/// 4. A null certificate or any other type gives an empty collection. For example, a type-3
		/// key with curve 1 keeps 1283 only if the list names it.
		/// </summary>
		private static CertificateCollection FilterCipherSuites(CertificateData certificate, string list)
		{
			string[] names = TextHelper.Q(list, ",", true, false);
			int[] schemes = new int[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				schemes[i] = ChainResultCodes.i(names[i]);
			}
			CertificateCollection result = new CertificateCollection();
			int keyType = 0;
			if (certificate != null)
			{
				keyType = certificate.pM();
			}
			if (keyType == 1)
			{
				for (int j = 0; j < schemes.Length; j++)
				{
					int scheme = schemes[j];
					if (scheme == 2052 || scheme == 2053 || scheme == 2054)
					{
						result.Add(scheme);
					}
				}
			}
			else if (keyType == 3)
			{
				// The curve index selects which single code may pass; list entries for other
				// curves are skipped.
				int curve = ((CertificateEntry3)CertificateUtil.h(certificate)).ahi;
				for (int j = 0; j < schemes.Length; j++)
				{
					int scheme = schemes[j];
					if (curve == 0 && scheme == 1027)
					{
						result.Add(scheme);
					}
					else if (curve == 1 && scheme == 1283)
					{
						result.Add(scheme);
					}
					else if (curve == 2 && scheme == 1539)
					{
						result.Add(scheme);
					}
				}
			}
			else if (keyType == 4)
			{
				int curve = ((CertificateEntry3)CertificateUtil.Q(certificate)).ahi;
				for (int j = 0; j < schemes.Length; j++)
				{
					int scheme = schemes[j];
					if (curve == 3 && scheme == 2055)
					{
						result.Add(scheme);
					}
					else if (curve == 4 && scheme == 2056)
					{
						result.Add(scheme);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Starts the state machine with the context, suite and key share group and returns its
		/// task.
		/// </summary>
		private Task ProcessSessionResumptionAsync(HelloParameters context, int cipherSuite, int keyShareGroup)
		{
			HelloRetryRequestSender machine = new HelloRetryRequestSender();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Context = context;
			machine.CipherSuite = cipherSuite;
			machine.KeyShareGroup = keyShareGroup;
			machine.State = -1;
			machine.Builder.Start<HelloRetryRequestSender>(ref machine);
			return machine.Builder.Task;
		}

		private Task HandleKeyUpdateAsync(ByteBuffer reader)
		{
			Sslv2ClientHelloReader machine = new Sslv2ClientHelloReader();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Reader = reader;
			machine.State = -1;
			machine.Builder.Start<Sslv2ClientHelloReader>(ref machine);
			return machine.Builder.Task;
		}

		/// <summary>
		/// Starts the state machine for the given context and returns its task; the context is held
		/// in the machine until it finishes.
		/// </summary>
		private Task HandleFinishedAsync(HelloParameters context)
		{
			EncryptedExtensionsSender machine = new EncryptedExtensionsSender();
			machine.Builder = AsyncTaskMethodBuilder.Create();
			machine.Owner = this;
			machine.Context = context;
			machine.State = -1;
			machine.Builder.Start<EncryptedExtensionsSender>(ref machine);
			return machine.Builder.Task;
		}
	}
}
