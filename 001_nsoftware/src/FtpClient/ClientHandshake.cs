/*
 * Holds the settings and per-connection state of one side of a TLS connection, and drives its
 * handshake and record traffic. Public methods configure it and start asynchronous work. Each
 * Task-returning method seeds a state-machine struct and runs it, while the synchronous helpers do
 * the framing and parsing. Incoming bytes are cut into whole records by ParseRecordHeader, which
 * keeps any partial tail in pendingInput. Decrypted data waits in outputBuffer until Read drains
 * it. Key material lives in currentContext until SwitchReadContext moves it into context, and
 * sessions and tickets are stored through the SessionState given to SetTag, which must be set
 * before any ticket is processed.
 */
using FtpLogging;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.IO;
using System;
using System.Collections;
using System.Threading;
using System.Globalization;
namespace FtpClient {
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    internal partial class ClientHandshake : ISocketClient {
        /// <summary>
        /// Progress values held in connectionState. IsConnected2 compares against StateConnected
        /// (10) and ChangeCipherSpecType (20), so those two values are the ones that change its
        /// answer.
        /// </summary>
        public const int StateNone = 0;
        public const int StateHello = 1;
        public const int StateKeyExchange = 2;
        public const int StateFinished = 3;
        public const int StateAppData = 4;
        public const int FlagSessionReuse = 8;
        public const int StateConnected = 10;
        public const int ChangeCipherSpecType = 20;
        public const int FlagRenegotiate = 30;
        public const int FlagEncrypted = 31;
        public const int AsciiPrintableStart = 32;
        /// <summary>
        /// Capacity that InitReadBuffer gives readBuffer.
        /// </summary>
        public const int MaxPacketSize = 16384;
        public const int MaxHandshakeSize = 19456;
        // The content of the SSL packet received was not recognized
        public const int ErrorCodeInvalidPacket = 276;
        /// <summary>
        /// Error codes carried by OAuthException. ParseRecordHeader throws ErrorCodeInvalidPacket
        /// when a client receives bytes that start no known record type.
        /// </summary>
        public const int ErrorCodeHandshake = 278;
        public const int ErrorCodeAlert = 279;
        public const int ErrorCodeInternal = 280;
        public const int ErrorCodeDecode = 286;
        /// <summary>
        /// Bit masks tested against cipherFlags by the Has*Mask methods. Each covers two adjacent
        /// bits: 12 is bits 2-3, 48 is bits 4-5, 192 is bits 6-7, 768 is bits 8-9, 3072 is bits
        /// 10-11 and 12288 is bits 12-13.
        /// </summary>
        public const int MaskCompression = 12;
        public const int MaskHashAlgorithm = 48;
        public const int MaskCipherMode = 192;
        public const int MaskKeyExchange = 768;
        public const int MaskSignature = 3072;
        public const int MaskProtocol = 12288;
        // Default signature algorithms for TLS 1.0 - 1.2
        public const string DefaultSignatureAlgorithmsLegacy = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
        // Default signature algorithms for TLS 1.3
        public const string DefaultSignatureSchemes = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
        // Default key exchange groups for TLS 1.0 - 1.2
        public const string DefaultCurvesLegacy = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
        // Default key exchange groups for TLS 1.3
        public const string DefaultNamedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192,x25519_mlkem_768,secp256r1_mlkem_768,secp384r1_mlkem_1024,mlkem_512,mlkem_768,mlkem_1024";
        public const string DefaultKeyShareGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
        public const string DefaultKeyShareGroupsLite = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
        private const long MaxRecordLength = 1073741824L;
        /// <summary>
        /// Received bytes that did not yet make up a whole record. StoreFragment sets this, or sets
        /// it to null when no bytes remain after the last whole record.
        /// </summary>
        byte[] pendingInput;
        /// <summary>
        /// context is the read context in use, and currentContext carries the newly negotiated
        /// cipher and keys. SwitchReadContext copies the second into the first, and if context is
        /// still null it adopts the currentContext object itself.
        /// </summary>
        VersionPolicy
            context,
            currentContext;
        /// <summary>
        /// Declared volatile so that IsConnected2, called from any thread, reads the most recent
        /// state written by the handshake tasks.
        /// </summary>
        volatile int connectionState = 0;
        /// <summary>
        /// Decrypted bytes waiting for Read. It is null when nothing is pending, which is exactly
        /// what IsConnected tests.
        /// </summary>
        private byte[] outputBuffer = null;
        private byte[] writeBuffer = null;
        private int protocolVersion = 0;
        private bool allowRenegotiation = false;
        private bool DebugEnabled = false;
        private bool RecordLogEnabled = false;
        private bool isServer = false;
        /// <summary>
        /// Running transcript of handshake messages, appended to by WriteKeyExchange.
        /// </summary>
        private ByteBuffer2 handshakeBuffer;
        private bool resumingSession = false;
        private long pskTicketTimestamp;
        private SessionTicketInfo alertState;
        private bool earlyDataEnabled = false;
        private bool extendedMasterSecret = false;
        private ClientHelloMessage cipherSuite;
        private bool allowUnsafeLegacy = false;
        private bool verifyPeer = false;
        private bool useSni;
        private bool handshakeDone;
        private byte[] clientHandshakeTrafficSecret = null;
        private byte[] serverHandshakeTrafficSecret = null;
        private byte[] clientFinished = null;
        private byte[] serverFinished = null;
        protected internal OAuthException errorHandler = null;
        private StoredCertificate certificateInfo;
        private SessionState keyExchange;
        private IAsyncTransport exceptionSink;
        private ConnectionSettings clientCertificate;
        private ICommonEvents statusEvents;
        private ISslEvents clientEvents;
        private string serverName;
        private ByteBuffer2 readBuffer = null;
        private byte[] applicationSettings = null;

        /// <summary>
        /// Starts the SendWithLock machine with this instance as owner and returns its task.
        /// Builder.Start runs the first step on the calling thread before the task is handed back.
        /// </summary>
        [AsyncStateMachine(typeof(SendWithLock))]
        private Task StartAsyncSetup() {
            SendWithLock stateMachine = new SendWithLock();
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        private bool alpnEnabled = false;
        /// <summary>
        /// A semaphore with one slot, so at most one holder at a time can own the write path.
        /// </summary>
        private SemaphoreSlim writeLock = new SemaphoreSlim(1, 1);

        private bool isClientSide = true;
        private object syncRoot = new object();
        private object stateLock = new object();
        private bool checkRevocation = true;
        /// <summary>
        /// All 16 low bits are set by default, so every Has*Mask check is true until SetPort stores
        /// a narrower value.
        /// </summary>
        private int cipherFlags = 65535;
        /// <summary>
        /// Normalized host name for SNI. "*" stands for no host, as SetHost does for null or empty
        /// input.
        /// </summary>
        private string serverNameIndication = "*";
        private bool enableClientAuth = true;
        /// <summary>
        /// Starts out equal to DefaultSignatureAlgorithmsLegacy. GetSignatureAlgorithms and
        /// SetSignatureAlgorithms read and replace it.
        /// </summary>
        private string signatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
        private string applicationProtocol = "";
        private string alpnProtocols = "";
        private int dhKeySize = 2048;
        /// <summary>
        /// Starts out equal to DefaultCurvesLegacy.
        /// </summary>
        private string namedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
        private bool enableSessionTickets = true;
        private string clientCertPassword = "";
        private string clientCertPath = "";
        private string caFile = "";
        private string crlFile = "";
        private string psk = "";
        private ExtensionFlags extensionFlags = new ExtensionFlags();
        private int[] preferredGroups = new int[0];
        /// <summary>
        /// Holds the signature scheme list, starting at DefaultSignatureSchemes. It is exposed
        /// through GetSignatureSchemes and SetSignatureSchemes.
        /// </summary>
        private string protocolVersions = DefaultSignatureSchemes;
        /// <summary>
        /// Starts out equal to DefaultNamedGroups, and GetKeyShareGroups returns it.
        /// keyShareGroupsLite below starts equal to DefaultKeyShareGroupsLite.
        /// </summary>
        private string keyShareGroupNames = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192,x25519_mlkem_768,secp256r1_mlkem_768,secp384r1_mlkem_1024,mlkem_512,mlkem_768,mlkem_1024";
        private string keyShareGroupsLite = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
        private FtpLogging.ObjectList keyShares = new FtpLogging.ObjectList();
        private FtpLogging.ObjectList groupIds = new FtpLogging.ObjectList();
        private byte[] emptyBytes = Defaults.Standard;
        private int recordVersion = -1;
        private byte[] resumptionSecret = Defaults.Standard;
        private byte[] keyBlock = Defaults.Standard;
        private byte[] rawExtensions = Defaults.Standard;
        private string sessionKey = "";
        /// <summary>
        /// Negotiated properties that callers read through GetProperties. FireServerAuthentication
        /// writes SSLNegotiatedKeyExchange here.
        /// </summary>
        private Hashtable handshakeInfo = new Hashtable(6);
        private byte[] clientKeyShare = Defaults.Standard;
        private byte[] serverKeyShare = Defaults.Standard;
        private bool useDefaultCertStore = true;

        /// <summary>
        /// clientSide decides how ParseRecordHeader treats bytes that begin with no known content
        /// type. version is kept in protocolVersion.
        /// </summary>
        public ClientHandshake(bool clientSide, int version) {
            isClientSide = clientSide;
            protocolVersion = version;
        }
        public void SetUseDefaultCertStore(bool value) { useDefaultCertStore = value; }
        public bool IsClientSide() { return isClientSide; }
        /// <summary>
        /// The value goes into DebugEnabled. No other field is touched.
        /// </summary>
        public void SetSendCertificate(bool value) { DebugEnabled = value; }
        public void SetAddress(StoredCertificate value) { certificateInfo = value; }
        public void SetSecure(bool value) { verifyPeer = value; }
        /// <summary>
        /// Returns the SessionState given to SetTag, which ProcessCertificateVerify uses to store
        /// tickets and sessions.
        /// </summary>
        public object GetState() { return keyExchange; }
        /// <summary>
        /// Only a SessionState is accepted. Any other object, or null, leaves the current
        /// keyExchange unchanged.
        /// </summary>
        public void SetTag(Object value) {
            if (value is SessionState) {
                keyExchange = (SessionState)value;
            }
        }
        public void SetProxy(ConnectionSettings value) { clientCertificate = value; }
        /// <summary>
        /// The value becomes cipherFlags, the field that every Has*Mask method tests. For example,
        /// SetPort(12) makes HasHashAlgorithmMask return false, because 12 &amp; 48 = 0.
        /// </summary>
        public void SetPort(int value) {
            cipherFlags = value;
        }
        public void SetEnableSessionTickets(bool value) { enableSessionTickets = value; }
        public void SetCaFile(string value) {
            caFile = value;
        }
        public bool GetEnableSessionTickets() {
            return enableSessionTickets;
        }
        public string GetNamedGroups() { return namedGroups; }
        public void SetNamedGroups(string value) {
            namedGroups = value;
        }
        public string GetSignatureAlgorithms() { return signatureAlgorithms; }
        public void SetSignatureAlgorithms(string value) { signatureAlgorithms = value; }
        public string GetSignatureSchemes() { return protocolVersions; }
        public void SetSignatureSchemes(string value) { protocolVersions = value; }
        public string GetKeyShareGroups() { return keyShareGroupNames; }
        public void SetKeyShareGroups(string value) { keyShareGroupNames = value; }
        public string GetKeyShareGroupsLite() { return keyShareGroupsLite; }
        public void SetKeyShareGroupsLite(string value) { keyShareGroupsLite = value; }
        /// <summary>
        /// The value goes into RecordLogEnabled.
        /// </summary>
        public void SetUseExtendedMasterSecret(bool value) { RecordLogEnabled = value; }
        public void SetClientCertPassword(string value) {
            clientCertPassword = value;
        }
        /// <summary>
        /// The value goes into clientCertPath. The certificate password is set separately through
        /// SetClientCertPassword.
        /// </summary>
        public void SetPassword(string value) {
            clientCertPath = value;
        }
        public void SetOptions(ExtensionFlags value) { extensionFlags = value; }
        public string GetApplicationProtocol() { return applicationProtocol; }
        public void SetApplicationProtocol(string value) { applicationProtocol = value; }
        public string GetNegotiatedProtocol() { return alpnProtocols; }
        public bool GetAllowRenegotiation() { return allowRenegotiation; }
        public void SetAllowRenegotiation(bool value) { allowRenegotiation = value; }
        public int GetDhKeySize() { return dhKeySize; }
        public void SetDhKeySize(int value) { dhKeySize = value; }
        public string GetSessionKey() { return sessionKey; }
        public void SetSessionKey(string value) { sessionKey = value; }
        /// <summary>
        /// Each test is true when any bit of its mask is set. With the default 65535, 65535 &amp;
        /// 48 = 48, which is not zero, so HasHashAlgorithmMask is true.
        /// </summary>
        public bool HasHashAlgorithmMask() { return (((cipherFlags) & MaskHashAlgorithm) != 0); }
        public bool HasCipherModeMask() { return (((cipherFlags) & MaskCipherMode) != 0); }
        public bool HasKeyExchangeMask() { return (((cipherFlags) & MaskKeyExchange) != 0); }
        public bool HasSignatureMask() { return (((cipherFlags) & MaskSignature) != 0); }
        public bool HasProtocolMask() { return (((cipherFlags) & MaskProtocol) != 0); }
        public void SetUser(string value) {
            serverName = value;
        }
        public string GetServerName(){
			return serverName;
        }
        public string GetServerNameIndication() { return serverNameIndication; }
        /// <summary>
        /// Null or empty input becomes "*". The host is then upper-cased with the invariant
        /// culture, so "Host1" is stored as "HOST1" whatever the current culture is.
        /// </summary>
        public void SetHost(string host) {
            if (host == null || host.Length == 0) {
                host = "*";
            }
            serverNameIndication = host.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        }
        public bool GetCheckRevocation() { return checkRevocation; }
        /// <summary>
        /// The value goes into checkRevocation, which GetCheckRevocation returns.
        /// </summary>
        public void SetPassive(bool value) { checkRevocation = value; }
        public bool GetUseSni() { return useSni; }
        /// <summary>
        /// The value goes into useSni, which GetUseSni returns.
        /// </summary>
        public void SetVerbose(bool value) { useSni = value; }
        /// <summary>
        /// The value goes into enableClientAuth, which GetEnableClientAuth returns.
        /// </summary>
        public void SetKeepAlive(bool value) { enableClientAuth = value; }
        public bool GetEnableClientAuth() { return enableClientAuth; }
        public byte[] GetSessionTicket() { return rawExtensions; }
        public void SetSessionTicket(byte[] value) { rawExtensions = value; }
        public bool IsHandshakeDone() { return handshakeDone; }
        /// <summary>
        /// Returns false only while connectionState is 10 or 20. Every other value, including the
        /// initial 0, gives true.
        /// </summary>
        public bool IsConnected2() { return connectionState != StateConnected && connectionState != ChangeCipherSpecType; }
        public object GetContext() { return null; }
        public Hashtable GetProperties() { return handshakeInfo; }
        /// <summary>
        /// Reads through context, so it needs a context that SwitchReadContext or other handshake
        /// code has already set.
        /// </summary>
        public CipherSuiteNames GetDigest() {
            return context.Cipher.Suite;
        }
        public byte[] GetNullBytes() { return null; }
        /// <summary>
        /// These return the stored traffic secrets and Finished data, or null if the handshake has
        /// not filled them.
        /// </summary>
        public byte[] GetClientRandom() { return clientHandshakeTrafficSecret; }
        public byte[] GetServerRandom() { return serverHandshakeTrafficSecret; }
        public byte[] GetClientFinished() { return clientFinished; }
        public byte[] GetServerFinished() { return serverFinished; }
        /// <summary>
        /// The value goes into alpnEnabled.
        /// </summary>
        public void SetLastPacketFlag(bool value) { alpnEnabled = value; }
        public byte[] GetSessionId() { return applicationSettings; }
        public void SetSessionId(byte[] value) { applicationSettings = value; }

        [AsyncStateMachine(typeof(EmptyAsyncStateMachine))]
        public Task Authenticate(IAsyncTransport transport) {
            EmptyAsyncStateMachine stateMachine = new EmptyAsyncStateMachine();
            stateMachine._builder = AsyncTaskMethodBuilder.Create();
            stateMachine.client = this;
            stateMachine.context = transport;
            stateMachine.state = -1;
            stateMachine._builder.Start(ref stateMachine);
            return stateMachine._builder.Task;
        }

        [AsyncStateMachine(typeof(ResetSessionState))]
        public Task ConnectAsync() {
            ResetSessionState stateMachine = new ResetSessionState();
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        /// <summary>
        /// True while outputBuffer still holds decrypted bytes that Read has not taken.
        /// </summary>
        public bool IsConnected() {
            return outputBuffer != null;
        }
        // Returns how many bytes read
        public int Read(byte[] buffer, int offset, int count) {
            // The first clamp keeps the copy inside the caller's buffer after offset, and the
            // second clamps it to what is pending. For example, with an 8-byte buffer, offset 2,
            // count 100 and 10 pending bytes, count becomes min(6, 100) = 6 and then min(10, 6) =
            // 6.
            count = Math.Min(buffer.Length - offset, count);
            count = Math.Min(outputBuffer.Length, count);
            Array.Copy(outputBuffer, 0, buffer, offset, count);
            // In the example above, 6 < 10, so the last 4 bytes stay pending for the next Read. A
            // copy that takes everything sets outputBuffer to null.
            if (count < outputBuffer.Length) {
                // couldn't fit the entire output buffer in buffer.
                outputBuffer = StringUtil.SubArray(outputBuffer, count, outputBuffer.Length - count);
            } else {
                // could fit the entire output buffer.
                outputBuffer = null;
            }
            return count;
        }

        [AsyncStateMachine(typeof(WriteRecordState))]
        public Task ReadAsync(byte[] buffer, int offset, int count) {
            WriteRecordState stateMachine = new WriteRecordState();
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Data = buffer;
            stateMachine.Offset = offset;
            stateMachine.Length = count;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        [AsyncStateMachine(typeof(FlushRecordState))]
        public Task WriteAsync(byte[] buffer, int offset, int length, int count) {
            FlushRecordState stateMachine = new FlushRecordState();
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Buffer = buffer;
            stateMachine.Offset = offset;
            stateMachine.Length = length;
            stateMachine.Count = count;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        /// <summary>
        /// An object that implements both interfaces is stored in both fields. Objects implementing
        /// neither are ignored.
        /// </summary>
        public void SetValue(object value) {
            if (value is ICommonEvents) statusEvents = (ICommonEvents)value;
            if (value is ISslEvents) clientEvents = (ISslEvents)value;
        }
        /// <summary>
        /// Reports the error in two independent ways: as an exception body on exceptionSink, and as
        /// an error event. Either path is skipped when its target is missing.
        /// </summary>
        private void RaiseError(int code, string message) {
            if (exceptionSink != null) {
                exceptionSink.SetBody(new OAuthException(code, message));
            }
            if (statusEvents != null) {
                // FireError is only reachable when the event sink is also a Defaults instance. A
                // plain ICommonEvents gets no error event from here.
                if ((object)statusEvents is Defaults) {
                    Defaults events = (Defaults)(object)statusEvents;
                    if (events != null) {
                        events.FireError(code, message);
                    }
                }
            }
        }

        [AsyncStateMachine(typeof(HandleErrorStateMachine))]
        private Task HandleExceptionAsync(Exception error) {
            HandleErrorStateMachine stateMachine = new HandleErrorStateMachine();
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.exception = error;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }
        private void FireStatus(string message) {
            if (statusEvents != null) {
                statusEvents.FireSSLStatus(message);
            }
        }
        /// <summary>
        /// Lets the status-event handler accept or reject the server certificate. With no handler,
        /// the certificate is accepted whatever the status is.
        /// </summary>
        private bool FireServerAuthentication(byte[] certEncoded, StoredCertificate cert, uint status, string message) {
            if (statusEvents != null) {
                // A resumed session takes the key exchange recorded in the session on context. A
                // full handshake takes it from the suite negotiated on currentContext.
                string keyExchangeName = resumingSession ? TlsConstants.KeyExchangeToName(context.Session.GetKeyExchange()) : currentContext.Cipher.Suite.GetKeyExchangeName();
                ArrayUtil.Put(handshakeInfo, "SSLNegotiatedKeyExchange", keyExchangeName);
                // The single-element array is how the handler returns its decision. It starts true
                // only for StatusOk, and whatever the handler leaves in it is returned.
                bool[] accept = { (status == TlsConstants.StatusOk) };
                if (status != TlsConstants.StatusOk) {
                    // A failing status is prefixed in brackets as hex, so the handler sees the
                    // code ahead of the text.
                    message = "[" + StringUtil.ToHex((int)status) + "] " + message;
                }
                statusEvents.FireSSLServerAuthentication(certEncoded, cert.GetDistinguishedName(),
                    cert.GetFormattedDistinguishedName(),
                    message, accept);
                return accept[0];
            }
            return true;
        }

        [AsyncStateMachine(typeof(NotifyFailureStateMachine))]
        private Task HandleTlsErrorAsync(OAuthException error) {
            NotifyFailureStateMachine stateMachine = new NotifyFailureStateMachine();
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.error = error;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }
        // Fires SSLConnectionRequest 
        private void FireConnectionRequest(string host, string protocol, int[] cipherIds, string[] cipherNames, string[] signatureNames, string[] groupNames) {
            // The first argument is always an empty string here.
            if (clientEvents != null) {
                clientEvents.FireSSLConnectionRequest("", host, protocol, cipherIds, cipherNames, signatureNames, groupNames);
            }
        }
        /// <summary>
        /// Works like FireServerAuthentication, but through clientEvents. It records no key
        /// exchange, upper-cases the hex status, and accepts when no handler is set.
        /// </summary>
        private bool FireClientAuthentication(byte[] certEncoded, StoredCertificate cert, uint status, string message) {
            if (clientEvents != null) {
                bool[] accept = { (status == TlsConstants.StatusOk) };
                if (status != TlsConstants.StatusOk) {
                    message = "[" + StringUtil.ToHex((int)status).ToUpper(CultureInfo.InvariantCulture) + "] " + message;
                }
                clientEvents.FireSSLClientAuthentication("", certEncoded, cert.GetDistinguishedName(), cert.GetFormattedDistinguishedName(), message, accept);
                return accept[0];
            }
            return true;
        }

        [AsyncStateMachine(typeof(CloseStateMachine))]
        private Task ProcessHandshakeAsync() {
            CloseStateMachine stateMachine = new CloseStateMachine();
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        [AsyncStateMachine(typeof(SendAsyncStateMachine))]
        public Task ConnectAsync(string subject, string detail, string[] items) {
            SendAsyncStateMachine stateMachine = new SendAsyncStateMachine();
            stateMachine._builder = AsyncTaskMethodBuilder.Create();
            stateMachine._handshake = this;
            stateMachine._subject = subject;
            stateMachine._detail = detail;
            stateMachine._items = items;
            stateMachine._state = -1;
            stateMachine._builder.Start(ref stateMachine);
            return stateMachine._builder.Task;
        }

        /// <summary>
        /// Replaces any earlier readBuffer with a new one of MaxPacketSize capacity.
        /// </summary>
        private void InitReadBuffer() {
            readBuffer = new ByteBuffer2(MaxPacketSize);
        }

        [AsyncStateMachine(typeof(FlushQueueStateMachine))]
        private Task ReceiveAsync() {
            FlushQueueStateMachine stateMachine = new FlushQueueStateMachine();
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        [AsyncStateMachine(typeof(SendFragmentStateMachine))]
        private Task SendRecordAsync(byte[] data, int offset, int totalLength, int recordType) {
            SendFragmentStateMachine stateMachine = new SendFragmentStateMachine();
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Data = data;
            stateMachine.Offset = offset;
            stateMachine.TotalLength = totalLength;
            stateMachine.RecordType = recordType;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        [AsyncStateMachine(typeof(RecordSender))]
        private Task SendAlertAsync(byte contentType, short version, ByteBuffer2 message) {
            RecordSender stateMachine = new RecordSender();
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.contentType = contentType;
            stateMachine.protocolVersion = version;
            stateMachine.message = message;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        [AsyncStateMachine(typeof(EncryptedRecordSender))]
        private Task SendEncryptedAlertAsync(byte contentType, short legacyVersion, byte[] payload, int offset, int length) {
            EncryptedRecordSender stateMachine = new EncryptedRecordSender();
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.contentType = contentType;
            stateMachine.legacyVersion = legacyVersion;
            stateMachine.payload = payload;
            stateMachine.offset = offset;
            stateMachine.length = length;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        [AsyncStateMachine(typeof(HandshakeRecordSender))]
        private Task SendFinishedAsync(ByteBuffer2 message) {
            HandshakeRecordSender stateMachine = new HandshakeRecordSender();
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.message = message;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        /// <summary>
        /// A handshake header is one type byte followed by a 24-bit length, so the body length is
        /// the total minus 4. For a 40-byte message, 36 is written at offset 1, over the zero
        /// placeholder that CreateSingleByteBuffer wrote.
        /// </summary>
        private void TrimRecordHeader(ByteBuffer2 message) {
            // Fix the header to have the right message size.
            int length = message.GetLength() - 4;
            message.SetInt24(1, length);
        }

        [AsyncStateMachine(typeof(RaiseAlertState))]
        private Task SendChangeCipherAsync(int contentType, string message) {
            RaiseAlertState stateMachine = new RaiseAlertState();
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.ContentType = contentType;
            stateMachine.Message = message;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        [AsyncStateMachine(typeof(EncryptPacketStateMachine))]
        private Task ProcessServerHelloAsync(ByteBuffer2 packet) {
            EncryptPacketStateMachine stateMachine = new EncryptPacketStateMachine();
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.packet = packet;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }
        [AsyncStateMachine(typeof(TranscriptUpdater))]
        private Task ProcessCertificateAsync(ByteBuffer2 transcript) {
            TranscriptUpdater stateMachine = new TranscriptUpdater();
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.transcript = transcript;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        /// <summary>
        /// Starts a buffer with a type byte and a 16-bit version, 3 bytes in all.
        /// </summary>
        private ByteBuffer2 CreateBuffer(byte type, short version) {
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.WriteByte(type);
            buffer.WriteShort(version);
            return buffer;
        }
        /// <summary>
        /// Writes the type byte and a 3-byte zero length. TrimRecordHeader patches that length once
        /// the body has been appended.
        /// </summary>
        private ByteBuffer2 CreateSingleByteBuffer(byte type) {
            ByteBuffer2 buffer = new ByteBuffer2();
            buffer.WriteByte(type);
            buffer.WriteInt24(0);
            return buffer;
        }
        /// <summary>
        /// Reads a list made of a length prefix of sizeBytes bytes and fixed-width integers of
        /// intSize bytes, and adds each value to items. It returns the bytes consumed including the
        /// prefix. For example, with sizeBytes 2, intSize 2 and a prefix of 6, three values are
        /// read and 8 is returned.
        /// </summary>
        private static int ReadIntList(ByteBuffer2 input, int sizeBytes, int intSize, ObjectList items) {
            int read = 0;
            int total = 0;
            switch (sizeBytes) {
            case 1:
                total = input.ReadByte();
                break;
            case 2:
                total = input.ReadUInt16();
                break;
            case 3:
                total = input.ReadUInt24();
                break;
            case 4:
                total = input.ReadInt32();
                break;
            default:
                break;
            }
            // The prefix switch has already run by this point, so an unsupported sizeBytes reads
            // nothing before this throws.
            if (sizeBytes != 1 && sizeBytes != 2 && sizeBytes != 3 && sizeBytes != 4) {
                throw new OAuthException("Invalid sizeBytes=" + sizeBytes);
            }
            // The loop runs until read reaches or passes total. With 2-byte items and a total of
            // 5, three items (6 bytes) are read and 8 is returned.
            while (read < total) {
                switch (intSize) {
                case 1:
                    int value1 = input.ReadByte();
                    items.Add(value1);
                    read += intSize;
                    break;
                case 2:
                    int value2 = input.ReadUInt16();
                    items.Add(value2);
                    read += intSize;
                    break;
                case 3:
                    int value3 = input.ReadUInt24();
                    items.Add(value3);
                    read += intSize;
                    break;
                case 4:
                    int value4 = input.ReadInt32();
                    items.Add(value4);
                    read += intSize;
                    break;
                default:
                    read += intSize;
                    throw new OAuthException("Invalid intSize=" + intSize);
                }
            }
            return read + sizeBytes;
        }
        /// <summary>
        /// Reads a length-prefixed list of entries. Each entry is an optional type of typeSize
        /// bytes (0 means no type), a length of itemLenSize bytes, and that many raw bytes. Types
        /// go to types and byte arrays to items, and the return value counts the prefix.
        /// </summary>
        private static int ReadNestedIntList(ByteBuffer2 input, int sizeBytes, int typeSize, int itemLenSize, ObjectList types, ObjectList items) {
            int read = 0;
            int total = 0;
            switch (sizeBytes) {
            case 1:
                total = input.ReadByte();
                break;
            case 2:
                total = input.ReadUInt16();
                break;
            case 3:
                total = input.ReadUInt24();
                break;
            case 4:
                total = input.ReadInt32();
                break;
            default:
                throw new OAuthException("Invalid sizeBytes=" + sizeBytes);
            }
            read += sizeBytes;
            // read already includes the prefix, so the bound adds it back. For example, with
            // sizeBytes 2 and total 7, one entry of 2-byte type, 2-byte length and 3 data bytes
            // brings read to 9, which equals 7 + 2, so the loop stops and returns 9.
            while (read < total + sizeBytes) {
                int type = 0;
                switch (typeSize) {
                case 1:
                    type = input.ReadByte();
                    types.Add(type);
                    break;
                case 2:
                    type = input.ReadUInt16();
                    types.Add(type);
                    break;
                case 3:
                    type = input.ReadUInt24();
                    types.Add(type);
                    break;
                case 4:
                    type = input.ReadInt32();
                    types.Add(type);
                    break;
                default:
                    throw new OAuthException("Invalid typeSize=" + typeSize);
                // typeSize 0 records no type, and the read += typeSize that follows adds nothing.
                case 0:
                    break;
                }
                read += typeSize;
                int itemLength = 0;
                switch (itemLenSize) {
                case 1:
                    itemLength = input.ReadByte();
                    break;
                case 2:
                    itemLength = input.ReadUInt16();
                    break;
                case 3:
                    itemLength = input.ReadUInt24();
                    break;
                case 4:
                    itemLength = input.ReadInt32();
                    break;
                default:
                    throw new OAuthException("Invalid itemLenSize=" + itemLenSize);
                }
                read += itemLenSize;
                // The byte array is added whole to items. A zero length still adds an entry.
                byte[] item = input.ReadBytes(itemLength);
                read += itemLength;
                items.Add(item);
            }
            return read;
        }

        [AsyncStateMachine(typeof(ParseExtensionsState))]
        private Task<int> ReadHandshakeAsync(ByteBuffer2 input) {
            ParseExtensionsState stateMachine = new ParseExtensionsState();
            stateMachine.Builder = AsyncTaskMethodBuilder<int>.Create();
            stateMachine.Owner = this;
            stateMachine.Input = input;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Stores a session ticket received from the server and returns how many bytes of message
        /// it covers. keyExchange must already be set through SetTag.
        /// </summary>
        private int ProcessCertificateVerify(ByteBuffer2 message, bool isTicket) {
            int start = message.GetPosition();
            // In ticket form, the message is parsed from the buffer at the current position. The
            // ticket is stored with the session id, resumption secret and suite hash from context,
            // and the size comes from how far the parser moved position[0].
            if(isTicket){
                SessionTicketMessage ticket = new SessionTicketMessage(true);
                int[] position = { message.GetPosition() };
                ticket.Parse(message.GetBuffer(), position);
                keyExchange.StoreTicket(context.SessionId, context.ResumptionSecret, ticket.Lifetime, ticket.AgeAdd, ticket.Nonce, ticket.Ticket, serverName, context.Cipher.Suite.GetHashName());
                return position[0] - start;
            }
            // In the other form, a 4-byte lifetime and a 16-bit length-prefixed ticket are read
            // directly, and these reads advance the message position.
            long lifetime = message.ReadLong(4);
            byte[] sessionTicket = message.ReadBytes(message.ReadUInt16());

            // When the server gave no session id, a freshly generated random value serves as the
            // key for storing the session.
            byte[] sessionId = (currentContext.SessionId == null || currentContext.SessionId.Length == 0) ? GenerateClientRandom() : currentContext.SessionId;
            keyExchange.StoreSession(sessionId, currentContext.MasterSecret, sessionTicket, lifetime, serverName);
            // The size comes from the message's own position, measured from where parsing began.
            return message.GetPosition() - start;
        }

        [AsyncStateMachine(typeof(NewSessionTicketSender))]
        private Task ProcessKeyExchangeAsync(bool hasTicket) {
            NewSessionTicketSender stateMachine = new NewSessionTicketSender();
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.hasTicket = hasTicket;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }
        [AsyncStateMachine(typeof(ProcessRecordState))]
        private Task ProcessFinishedAsync(ByteBuffer2 record) {
            ProcessRecordState stateMachine = new ProcessRecordState();
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Record = record;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        [AsyncStateMachine(typeof(RejectLegacySslStateMachine))]
        private Task ProcessCertificateRequestAsync(ByteBuffer2 buffer) {
            RejectLegacySslStateMachine stateMachine = new RejectLegacySslStateMachine();
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.client = this;
            stateMachine.buffer = buffer;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        /// <summary>
        /// Adds a handshake message slice to the transcript. Type 0 is never appended, so those
        /// messages do not affect anything computed from handshakeBuffer.
        /// </summary>
        private void WriteKeyExchange(byte type, ByteBuffer2 message, int offset, int length) {
            if (type == 0) {
                return;
            }
            handshakeBuffer.Append(message.GetData(), offset, length);
        }
        /// <summary>
        /// Builds a per-record nonce by XORing the 64-bit sequence number, big-endian, into the
        /// last 8 bytes of a copy of iv, leaving iv itself unchanged. iv needs at least 8 bytes.
        /// For example, with a 12-byte zero iv and sequence 0x0102, the last byte becomes 0x02 and
        /// the one before it becomes 0x01.
        /// </summary>
        internal byte[] ApplyIvXor(byte[] iv, long sequence) {
            byte[] result = (byte[])StringUtil.Clone(iv);
            for (int i = 0; i < 8; i++) {
                int index = i;
                // Byte i of the sequence, counted from its low end, lands at position Length-1-i,
                // so the lowest byte goes last.
                result[result.Length - index - 1] ^= (byte)((sequence >> i * 8) & 0xFF);
            }
            return result;
        }
        [AsyncStateMachine(typeof(DecryptPacketStateMachine))]
        private Task<ByteBuffer2> ReadRecordAsync(ByteBuffer2 packetSource) {
            DecryptPacketStateMachine stateMachine = new DecryptPacketStateMachine();
            stateMachine.builder = AsyncTaskMethodBuilder<ByteBuffer2>.Create();
            stateMachine.owner = this;
            stateMachine.packetSource = packetSource;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        /// <summary>
        /// Keeps everything from start on for the next call. An empty tail sets pendingInput to
        /// null rather than to an empty array.
        /// </summary>
        private void StoreFragment(ByteBuffer2 input, int start) {
            if (input.GetLength() - start == 0) {
                pendingInput = null;
            } else {
                pendingInput = input.ToArrayFrom(start);
            }
        }

        /// <summary>
        /// Returns the next whole record that begins at start, or null after stashing the tail when
        /// too few bytes have arrived. Callers treat null as a cue to wait for more input and to
        /// join pendingInput to it.
        /// </summary>
        private ByteBuffer2 ParseRecordHeader(ByteBuffer2 input, int start) {
            int remaining = input.GetLength() - start;            // The remaining size
            // Check if we have at least 5 bytes remaining, bytes necessary to know the packet size (1=type, 2=version, 2=length)
            if (remaining < 5) {
                // Save the buffer, abort, and wait for more data to come in later
                StoreFragment(input, start);
                return null;
            }
            int length;
            int recordSize;
            // A known content type means a 5-byte header: type, 2-byte version and 2-byte length.
            // If bytes 3-4 hold 48, the record needs 53 bytes, and anything shorter is stashed.
            if (TlsConstants.IsKnownContentType(input.GetByteAt(start))) {
                // The returned buffer spans the header plus the body.
                length = input.GetUInt16At(start + 3); // Extract length (skips type and protoVersion).
                if (remaining < length + 5) {
                    // Save the buffer, abort, and wait for more data to come in later.
                    StoreFragment(input, start);
                    return null;
                } else {
                    recordSize = length + 5;
                    // We've got the SSL packet. Copy it.
                    return new ByteBuffer2(input.GetData(), start, recordSize);
                }
            }
            else if (!(isClientSide)) {
                // The first two bytes are the length, with the msb bit set.
                length = input.GetUInt16At(0);
                // Only a server accepts this two-byte header, whose top bit is masked off the
                // length. For example, 0x802E gives 46, so the record needs 48 bytes.
                length &= 0x7fff;
                if (remaining < length + 2) {
                    // Save the buffer, abort, and wait for more data to come in later.
                    StoreFragment(input, start);
                    return null;
                } else {
                    recordSize = length + 2;
                    // We've got the SSL record. Copy it.
                    return new ByteBuffer2(input.GetData(), start, recordSize);
                }
            } else {
                // A client that sees an unknown first byte fails at once instead of waiting for
                // more data.
                throw new OAuthException(
                  ErrorCodeInvalidPacket,
                  "Unrecognized SSL packet data received."
                );
            }
        }

        [AsyncStateMachine(typeof(ReadFragmentsState))]
        private Task ProcessRecordAsync(ByteBuffer2 input) {
            ReadFragmentsState stateMachine = new ReadFragmentsState();
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Input = input;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        [AsyncStateMachine(typeof(ReceiveFragmentStateMachine))]
        private Task ProcessFragmentAsync(ByteBuffer2 reader, int count) {
            ReceiveFragmentStateMachine stateMachine = new ReceiveFragmentStateMachine();
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Reader = reader;
            stateMachine.Count = count;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        [AsyncStateMachine(typeof(ReadDataStateMachine))]
        private Task<int> ReadBytesAsync(byte[] buffer, int offset, int count) {
            ReadDataStateMachine stateMachine = new ReadDataStateMachine();
            stateMachine.Builder = AsyncTaskMethodBuilder<int>.Create();
            stateMachine.Owner = this;
            stateMachine.Buffer = buffer;
            stateMachine.Offset = offset;
            stateMachine.Count = count;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        [AsyncStateMachine(typeof(PendingStateMachine))]
        private Task FlushAsync() {
            PendingStateMachine stateMachine = new PendingStateMachine();
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        [AsyncStateMachine(typeof(EndOfEarlyDataStateMachine))]
        private Task ProcessAlertAsync(ByteBuffer2 message) {
            EndOfEarlyDataStateMachine stateMachine = new EndOfEarlyDataStateMachine();
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        [AsyncStateMachine(typeof(AlertHandlingStateMachine))]
        private Task ProcessChangeCipherAsync(ByteBuffer2 reader) {
            AlertHandlingStateMachine stateMachine = new AlertHandlingStateMachine();
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Reader = reader;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// Moves incoming traffic onto the newly negotiated keys after a ChangeCipherSpec message.
        /// </summary>
        private void SwitchReadContext() {
            // On the first switch, context becomes the same object as currentContext, so the
            // copies below then act on that shared object.
            if (context == null) {
                context = currentContext;
            }
            context.Cipher = currentContext.Cipher;
            // The cipher is reset before the new keys are copied in, so no state from earlier
            // records carries over to the new keys.
            context.Cipher.Reset();
            FireStatus("ChangeCipherSpec message received. Switching read context");
            context.CopyKeysFrom(currentContext);
            // Record sequence numbers restart at zero under new keys. Without this, nonces built
            // by ApplyIvXor would not match the sender's.
            context.ResetSequenceNumber();
        }
    }
}
