/*
 * Holds the option values and per-connection state of a TLS endpoint, along with the low-level
 * helpers its handshake code relies on. Setters and getters store options as they are given, and
 * the Has*Flags checks test securityFlags against fixed bit masks. Event helpers forward status
 * text, alerts and certificate decisions to whichever sinks SetState attached. ExtractRecord cuts
 * whole records from incoming bytes and, through StoreLeftoverBytes, parks any incomplete tail in
 * pendingInput, while bytes queued in pendingOutput are handed out by ReadBytes. ChangeCipherSpec
 * promotes pendingCipher into activeCipher, and CreateHashAlgorithm inspects both of them to pick
 * a hash factory.
 */
namespace TlsHandshake {
using System;
using System.Globalization;
using Buffers;

internal partial class TlsClientHandshake: IAsyncStream
{
    public const int FlagNone = 0;
    public const int FlagOne = 1;
    public const int FlagTwo = 2;
    public const int FlagThree = 3;
    public const int FlagFour = 4;
    public const int FlagEight = 8;
    public const int LineFeed = 10;
    public const int ChangeCipherSpecType = 20;
    public const int StateHandshakeDone = 30;
    public const int StateClosed = 31;

    public const int MaxPlaintextLength = 16384;
    /// <summary>
    /// 19 * 1024 evaluates to 19456 bytes.
    /// </summary>
    public const int MaxCiphertextLength = 19 * 1024;

    public const int ErrorNoClientCertificate = 276;
    public const int ErrorUnsupportedCertificate = 278;
    public const int ProtocolErrorSecond = 279;
    public const int ProtocolErrorThird = 280;

    public const int ProtocolErrorFourth = 286;

    /// <summary>
    /// Each mask below covers two adjacent bits: 12 is bits 2-3, 48 bits 4-5, 192 bits 6-7, 768
    /// bits 8-9, 3072 bits 10-11 and 12288 bits 12-13.
    /// </summary>
    public const int LowFlagsMask12 = 12;
    public const int CertFlagsMask48 = 48;
    public const int SessionFlagsMask192 = 192;
    public const int ProtocolFlagsMask768 = 768;
    public const int HandshakeFlagsMask3072 = 3072;
    public const int AlertFlagsMask12288 = 12288;
    public const string DefaultSignatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
    // RFC 8446 (TLS 1.3): default signature schemes, ordered by preference.
    public const string Tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
    public const string DefaultNamedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
    public const string Tls13NamedGroupsList = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
    public const string DefaultTls13GroupList = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
    /// <summary>
    /// 1024 * 1024 * 1024 is 1073741824 (2^30), which still fits in an int before being widened to
    /// long.
    /// </summary>
    private const long MaxLengthLimit = 1024 * 1024 * 1024;

    /// <summary>
    /// Holds the unconsumed tail of incoming data when ExtractRecord finds fewer bytes than a full
    /// record; set to null when nothing is left over.
    /// </summary>
    private byte[] pendingInput;

    private CipherSuitePolicy activeCipher;
    /// <summary>
    /// ChangeCipherSpec copies state from this object into activeCipher, so it must be non-null
    /// before that call.
    /// </summary>
    private CipherSuitePolicy pendingCipher;

    /// <summary>
    /// Declared volatile so that IsOpen, which may run on another thread, sees the latest value
    /// written.
    /// </summary>
    private volatile int connectionState;
    private HandshakeReader handshakeBuffer;

    private bool expectRenegotiation;
    private Certificate clientCertificate;
    private KeyMaterialSource resumableSession;

    private bool allowRenegotiation;
    private bool isConnected;
    private HandshakeOptions handshakeOptions;
    private string hostName;

    /// <summary>
    /// Created with an initial and maximum count of 1, so at most one caller can hold it at a time.
    /// </summary>
    private System.Threading.SemaphoreSlim writeLock = new System.Threading.SemaphoreSlim(1, 1);
    private HandshakeReader inputBuffer;
    private byte[] pendingOutput;
    private byte[] sendBuffer;
    private int bufferLimit;

    private bool isClient = true;
    private bool isResumed;
    private bool debugLogging;
    private bool traceEnabled;
    private bool isInitialized;
    protected internal HandshakeException lastAlert;

    private IAsyncByteStream handshakeListener;
    private ISslEvents eventSink;
    private ISslServerEvents requestSink;

    private Object readLock = new Object();
    private Object handshakeLock = new Object();
    private bool canResume = true;
    /// <summary>
    /// 65535 sets all low 16 bits, so by default every Has*Flags check below returns true.
    /// </summary>
    private int securityFlags = 65535;
    /// <summary>
    /// SetName stores this value in upper case; "*" is also what an empty or null name becomes.
    /// </summary>
    private string expectedHost = "*";
    private bool renegotiationInfoEnabled = true;
    /// <summary>
    /// Starts with the same comma-separated text as DefaultSignatureAlgorithms;
    /// SetSignatureAlgorithms replaces the whole string without parsing it.
    /// </summary>
    private string signatureAlgorithmNames = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
    private string applicationProtocols = "";
    private string negotiatedProtocols = "";
    private int dhKeySize = 2048;
    private bool extraExtensionEnabled;
    private byte[] serverHandshakeSecret;
    private byte[] clientTrafficSecret;
    private byte[] clientHandshakeSecret;
    /// <summary>
    /// Starts with the same text as DefaultNamedGroups and is replaced as a whole by
    /// SetNamedGroups.
    /// </summary>
    private string namedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
    private byte[] preMasterSecret;
    private byte[] customExtensionData;
    private bool enableSni = true;
    private string clientCertFile = "";
    private string serverCertFile = "";
    private string certificatePassword = "";
    private TrustSettings trustSettings = new TrustSettings();
    private ObjectList negotiatedSuites = new ObjectList();
    private int[] cipherSuiteIds = new int[0];
    // TLS 1.3
    private string activeTls13Signatures = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
    private string activeTls13Groups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
    private string activeReducedGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
    private ObjectList clientHelloExtensions = new ObjectList();
    private ObjectList keyShareGroupIds = new ObjectList();
    private byte[] extraHandshakeData = ByteArrays._Gyf;
    private string serverNameIndication = "";
    /// <summary>
    /// Created with an initial capacity of 6. GetHeaders returns this same instance, so changes a
    /// caller makes are visible here.
    /// </summary>
    private System.Collections.Hashtable extensionTable = new System.Collections.Hashtable(6);
    private byte[] earlyData = ByteArrays._Gyf;
    private bool useHelloRetry = true;

    public TlsClientHandshake(bool client, int limit) : base()
    {
        isClient = client;
        bufferLimit = limit;
    }

    public void SetUseHelloRetry(bool value)
    {
        useHelloRetry = value;
    }

    /// <summary>
    /// Returns the client flag given to the constructor, which defaults to true.
    /// </summary>
    public bool IsServer()
    {
        return isClient;
    }

    public void SetRequireClientCert(bool value)
    {
        debugLogging = value;
    }

    public void SetEndpoint(Certificate certificate)
    {
        clientCertificate = certificate;
    }

    public void SetBlocking(bool value)
    {
        expectRenegotiation = value;
    }

    public object GetTag()
    {
        return resumableSession;
    }

    public void SetTag(object tag)
    {
        // Any object that is not a KeyMaterialSource is ignored, and the previously stored session
        // is kept.
        if (tag is KeyMaterialSource)
            resumableSession = (KeyMaterialSource)tag;
    }

    public void ApplyConnectionOptions(HandshakeOptions options)
    {
        handshakeOptions = options;
    }

    public void SetTimeout(int value)
    {
        // The value replaces all of securityFlags, so it decides the result of every Has*Flags
        // check below.
        securityFlags = value;
    }

    public void SetEnableSni(bool value)
    {
        enableSni = value;
    }

    public void SetCertificatePassword(string password)
    {
        certificatePassword = password;
    }

    public bool IsSniEnabled()
    {
        return enableSni;
    }

    public string GetNamedGroups()
    {
        return namedGroups;
    }

    public void SetNamedGroups(string groups)
    {
        namedGroups = groups;
    }

    public string GetSignatureAlgorithms()
    {
        return signatureAlgorithmNames;
    }

    public void SetSignatureAlgorithms(string algorithms)
    {
        signatureAlgorithmNames = algorithms;
    }

    public string GetTls13SignatureSchemes()
    {
        return activeTls13Signatures;
    }

    public void SetTls13SignatureSchemes(string schemes)
    {
        activeTls13Signatures = schemes;
    }

    public string GetTls13Groups()
    {
        return activeTls13Groups;
    }

    public void SetTls13Groups(string groups)
    {
        activeTls13Groups = groups;
    }

    public string GetDefaultTls13Groups()
    {
        return activeReducedGroups;
    }

    public void SetDefaultTls13Groups(string groups)
    {
        activeReducedGroups = groups;
    }

    public void SetUseCompression(bool value)
    {
        traceEnabled = value;
    }

    public void SetClientCertFile(string path)
    {
        clientCertFile = path;
    }

    public void SetHost(string path)
    {
        serverCertFile = path;
    }

    public void SetTrustSettings(TrustSettings settings)
    {
        trustSettings = settings;
    }

    public string GetClientCertPath()
    {
        return applicationProtocols;
    }

    public void SetClientCertPath(string value)
    {
        applicationProtocols = value;
    }

    public string GetTrustedCaPath()
    {
        return negotiatedProtocols;
    }

    public bool IsResumed()
    {
        return isResumed;
    }

    public void SetResumed(bool value)
    {
        isResumed = value;
    }

    public int GetDhKeySize()
    {
        return dhKeySize;
    }

    public void SetDhKeySize(int size)
    {
        dhKeySize = size;
    }

    public string GetServerNameIndication()
    {
        return serverNameIndication;
    }

    public void SetServerNameIndication(string name)
    {
        serverNameIndication = name;
    }

    public bool HasCertFlags()
    {
        // Each check is true when either bit under its mask is set; for example, a securityFlags
        // value of 16 passes HasCertFlags but fails HasSessionFlags.
        return (securityFlags & CertFlagsMask48) != 0;
    }

    public bool HasSessionFlags()
    {
        return (securityFlags & SessionFlagsMask192) != 0;
    }

    public bool HasProtocolFlags()
    {
        return (securityFlags & ProtocolFlagsMask768) != 0;
    }

    public bool HasHandshakeFlags()
    {
        return (securityFlags & HandshakeFlagsMask3072) != 0;
    }

    public bool HasAlertFlags()
    {
        return (securityFlags & AlertFlagsMask12288) != 0;
    }
    public void SetLabel(string label)
    {
        hostName = label;
    }
    public string GetHostName()
    {
        return hostName;
    }
    public string GetExpectedHost()
    {
        return expectedHost;
    }

    public void SetName(string name)
    {
        // A null or empty name falls back to the wildcard before it is upper-cased.
        if (name == null || name.Length == 0)
            name = "*";
        // Uses the invariant culture so the result is the same in every locale; for example,
        // "host" becomes "HOST".
        expectedHost = name.ToUpper(CultureInfo.InvariantCulture);
    }

    public bool GetCheckRevocation()
    {
        return canResume;
    }

    public void SetKeepAlive(bool value)
    {
        canResume = value;
    }

    public bool IsRenegotiating()
    {
        return allowRenegotiation;
    }

    public void SetNoDelay(bool value)
    {
        allowRenegotiation = value;
    }

    public void SetVerbose(bool value)
    {
        renegotiationInfoEnabled = value;
    }

    public bool IsVerifyHostname()
    {
        return renegotiationInfoEnabled;
    }

    public byte[] GetSessionTicket()
    {
        return extraHandshakeData;
    }

    public void SetSessionTicket(byte[] ticket)
    {
        extraHandshakeData = ticket;
    }

    public bool IsConnected()
    {
        return isConnected;
    }

    public bool IsOpen()
    {
        // Open means the state equals neither 10 nor 20. Every other value counts as open,
        // including the 30 and 31 state constants.
        return (connectionState != LineFeed && connectionState != ChangeCipherSpecType);
    }

    public object GetState()
    {
        return null;
    }

    public System.Collections.Hashtable GetHeaders()
    {
        return extensionTable;
    }

    public CipherSuiteNames GetSecurityParameters()
    {
        // Needs a non-null activeCipher, which is first set by ChangeCipherSpec.
        return activeCipher._gs._qSg;
    }

    public byte[] GetEmptyKey()
    {
        return null;
    }

    public byte[] GetClientRandom()
    {
        return clientHandshakeSecret;
    }

    public byte[] GetServerRandom()
    {
        return serverHandshakeSecret;
    }

    public byte[] GetMasterSecret()
    {
        return clientTrafficSecret;
    }

    public byte[] GetPreMasterSecret()
    {
        return preMasterSecret;
    }

    public void SetSecureRenegotiation(bool value)
    {
        extraExtensionEnabled = value;
    }

    public byte[] GetSessionId()
    {
        return customExtensionData;
    }

    public void SetSessionId(byte[] sessionId)
    {
        customExtensionData = sessionId;
    }

    public bool IsReadable()
    {
        // True while ReadBytes still has bytes to hand out; ReadBytes sets the field to null once
        // all of them are consumed.
        return (pendingOutput != null);
    }

    public int ReadBytes(byte[] buffer, int offset, int count)
    {
        // Caps count at both the space left in the caller's buffer and the bytes pending.
        // pendingOutput must be non-null here, so callers should check IsReadable first.
        count = Math.Min(buffer.Length - offset, count);
        count = Math.Min(pendingOutput.Length, count);
        Array.Copy(pendingOutput, 0, buffer, offset, count);
        // When only part is read, the rest is kept for the next call. For example, with 10 pending
        // bytes and a count of 4, this returns 4 and keeps the 6 bytes starting at index 4.
        if (count < pendingOutput.Length)
        {
            pendingOutput = ByteArrayUtil._1gA(pendingOutput, count, pendingOutput.Length - count);
        }
        else
        {
            pendingOutput = null;
        }
        return count;
    }

    public void SetState(object state)
    {
        if (state is ISslEvents)
        {
            eventSink = (ISslEvents)state;
        }
        if (state is ISslServerEvents)
        {
            requestSink = (ISslServerEvents)state;
        }
    }

    private System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm(string name)
    {
        // The active cipher is checked first; the pending cipher is consulted only if the active
        // one does not meet all three conditions.
        bool useShared = activeCipher != null && activeCipher._MNA() && !activeCipher._Rlh() && !activeCipher._5pD();
        if (!useShared)
            useShared = pendingCipher != null && pendingCipher._MNA() && !pendingCipher._Rlh() && !pendingCipher._5pD();
        if (useShared)
            return HmacFactory._t7b(name);
        return HmacFactory._g7(name);
    }

    private void RaiseAlert(int code, string message)
    {
        // An alert can go to both targets: the listener receives it as a HandshakeException, and
        // the event sink receives it only if that sink is also a ByteArrays instance.
        if (handshakeListener != null)
        {
            handshakeListener.AttachFilter(new HandshakeException(code, message));
        }
        if (eventSink != null)
        {
            var logger = eventSink as ByteArrays;
            if (logger != null)
            {
                logger._jdf(code, message);
            }
        }
    }

    private void FireStatus(string message)
    {
        if (eventSink != null)
        {
            eventSink.FireSSLStatus(message);
        }
    }

    private bool ValidateServerCertificate(byte[] certificateData, Certificate certificate, uint status, string message)
    {
        if (eventSink != null)
        {
            // The one-element array carries the handler's decision back: it starts as true only
            // for the _ceh status, and the handler may overwrite it.
            bool[] accept = new bool[] { status == ChainStatusCodes._ceh };
            if (status != ChainStatusCodes._ceh)
            {
                // When the chain status is not clean, the text form of the status code is placed
                // in square brackets ahead of the message the handler sees.
                message = "[" + ByteArrayUtil._kHe((int)status) + "] " + message;
            }
            eventSink.FireSSLServerAuthentication(certificateData, certificate._off(), certificate._Roc(), message, accept);
            return accept[0];
        }
        // With no sink attached, only the _ceh status is accepted.
        return status == ChainStatusCodes._ceh;
    }

    private void FireConnectionRequest(string localAddress, string remoteAddress, int[] ports, string[] protocols, string[] ciphers, string[] extensions)
    {
        if (requestSink != null)
        {
            requestSink.FireSSLConnectionRequest("", localAddress, remoteAddress, ports, protocols, ciphers, extensions);
        }
    }

    private bool ValidateClientCertificate(byte[] certificateData, Certificate certificate, uint status, string message)
    {
        if (requestSink != null)
        {
            // Mirrors ValidateServerCertificate, but reports through requestSink and passes an
            // empty string as the first argument.
            bool[] accept = new bool[] { status == ChainStatusCodes._ceh };
            if (status != ChainStatusCodes._ceh)
            {
                message = "[" + ByteArrayUtil._kHe((int)status) + "] " + message;
            }
            requestSink.FireSSLClientAuthentication("", certificateData, certificate._off(), certificate._Roc(), message, accept);
            return accept[0];
        }
        return status == ChainStatusCodes._ceh;
    }

    private void InitializeInputBuffer()
    {
        inputBuffer = new HandshakeReader(MaxPlaintextLength);
    }

    private void TrimRecord(HandshakeReader record)
    {
        // Passes 1 and the record's _qME() value minus 4 to _CfD; for example, a value of 10 gives
        // 6.
        int length = record._qME() - 4;
        record._CfD(1, length);
    }

    private HandshakeReader BuildRecordWithSize(byte type, short size)
    {
        HandshakeReader record = new HandshakeReader();
        record._jNF(type);
        record._Uib((short)size);
        return record;
    }

    private HandshakeReader BuildRecord(byte type)
    {
        HandshakeReader record = new HandshakeReader();
        record._jNF(type);
        record._n7c(0);
        return record;
    }

    /// <summary>
    /// Reads a count of bytes, sizeBytes wide, then reads intSize-wide integers into values until
    /// that count is reached or passed, and returns the bytes consumed, including the prefix. For
    /// example, with sizeBytes 2, intSize 2 and a count of 6, it adds three values and returns 8. A
    /// count of 5 also reads three values, because the loop stops only once read reaches the count.
    /// </summary>
    private static int ReadLengthPrefixedInts(HandshakeReader reader, int sizeBytes, int intSize, ObjectList values)
    {
        int read = 0;
        int total = 0;
        switch (sizeBytes)
        {
        case 1:
            total = reader._cSF();
            break;
        case 2:
            total = reader._CYe();
            break;
        case 3:
            total = reader._EJE();
            break;
        case 4:
            total = reader._XsC();
            break;
        default:
            throw new HandshakeException("Invalid sizeBytes=" + sizeBytes.ToString());
        }
        // With a count of 0 the loop never runs, so an invalid intSize is not reported and the
        // method returns sizeBytes.
        while (read < total)
        {
            switch (intSize)
            {
            case 1:
                int value1 = reader._cSF();
                values.Add(value1);
                read += intSize;
                break;
            case 2:
                int value2 = reader._CYe();
                values.Add(value2);
                read += intSize;
                break;
            case 3:
                int value3 = reader._EJE();
                values.Add(value3);
                read += intSize;
                break;
            case 4:
                int value4 = reader._XsC();
                values.Add(value4);
                read += intSize;
                break;
            default:
                read += intSize;
                throw new HandshakeException("Invalid intSize=" + intSize.ToString());
            }
        }
        return read + sizeBytes;
    }

    /// <summary>
    /// Reads a sizeBytes-wide byte count, then repeats typed items until that many bytes are
    /// consumed. Each item is an optional type field of typeSize bytes (0 means no type and nothing
    /// is added to types), an itemLenSize-wide length, and that many data bytes. For example, sizes
    /// 2, 2 and 2 with a count of 7 hold one item with 3 data bytes, and the method returns 9.
    /// </summary>
    private static int ReadVectorOfVectors(HandshakeReader reader, int sizeBytes, int typeSize, int itemLenSize, ObjectList types, ObjectList items)
    {
        int read = 0;
        int total = 0;
        switch (sizeBytes)
        {
        case 1:
            total = reader._cSF();
            break;
        case 2:
            total = reader._CYe();
            break;
        case 3:
            total = reader._EJE();
            break;
        case 4:
            total = reader._XsC();
            break;
        default:
            throw new HandshakeException("Invalid sizeBytes=" + sizeBytes.ToString());
        }
        // read includes the prefix, so the loop bound adds sizeBytes back to the count read.
        read += sizeBytes;
        while (read < total + sizeBytes)
        {
            int itemType = 0;
            switch (typeSize)
            {
            case 1:
                itemType = reader._cSF();
                types.Add(itemType);
                break;
            case 2:
                itemType = reader._CYe();
                types.Add(itemType);
                break;
            case 3:
                itemType = reader._EJE();
                types.Add(itemType);
                break;
            case 4:
                itemType = reader._XsC();
                types.Add(itemType);
                break;
            default:
                throw new HandshakeException("Invalid typeSize=" + typeSize.ToString());
            case 0:
                break;
            }
            read += typeSize;
            int itemLength = 0;
            switch (itemLenSize)
            {
            case 1:
                itemLength = reader._cSF();
                break;
            case 2:
                itemLength = reader._CYe();
                break;
            case 3:
                itemLength = reader._EJE();
                break;
            case 4:
                itemLength = reader._XsC();
                break;
            default:
                throw new HandshakeException("Invalid itemLenSize=" + itemLenSize.ToString());
            }
            read += itemLenSize;
            byte[] item = reader._RdC(itemLength);
            read += itemLength;
            items.Add(item);
        }
        return read;
    }

    /// <summary>
    /// Returns the bytes taken up by the fixed fields it skips plus the following vector. For
    /// example, with a 32-byte random and an empty session id, the fixed part is 4 + 4 + 1 + 32 + 2
    /// + 0 = 43, and the value from ReadVectorOfVectors is added to it.
    /// </summary>
    private int ComputeMessageSize(HandshakeReader reader)
    {
        // skip handshake header
        int size = 0;
        reader._XsC();
        size += 4;
        // skip version
        reader._XsC();
        size += 4;
        // skip random
        int randomLength = reader._cSF();
        size += 1;
        reader._RdC(randomLength);
        size += randomLength;
        // skip session id
        int sessionIdLength = reader._CYe();
        size += 2;
        byte[] sessionId = reader._RdC(sessionIdLength);
        size += sessionId.Length;
        // skip cipher suites
        ObjectList types = new ObjectList();
        ObjectList items = new ObjectList();
        return size + ReadVectorOfVectors(reader, 2, 2, 2, types, items);
    }

    private void SendRecord(byte type, HandshakeReader record, int offset, int length)
    {
        // A type of 0 writes nothing. Any other type appends the record's bytes to
        // handshakeBuffer, which must already exist.
        if (type == 0)
            return;
        handshakeBuffer._eQC(record._FYD(), offset, length);
    }

    /// <summary>
    /// XORs the eight bytes of sequence, most significant byte first, into the last eight bytes of
    /// the array returned by ByteArrayUtil._ygE(iv). For example, sequence 1 flips only the lowest
    /// bit of the final byte. An iv shorter than 8 bytes would index out of range.
    /// </summary>
    internal byte[] XorSequenceNumber(byte[] iv, long sequence)
    {
        byte[] result = ByteArrayUtil._ygE(iv);
        for (int i = 0; i < sizeof(long); ++i)
        {
            result[result.Length - i - 1] ^= (byte)((sequence >> (i * 8)) & 0xff);
        }
        return result;
    }

    private void StoreLeftoverBytes(HandshakeReader source, int offset)
    {
        // If no bytes remain after offset, the leftover buffer is cleared rather than set to an
        // empty array.
        if (source._qME() - offset == 0)
        {
            pendingInput = null;
            return;
        }
        pendingInput = source._Hcd(offset);
    }

    /// <summary>
    /// Returns one complete record starting at offset, or null after saving the partial bytes for
    /// the next round. At least 5 bytes are needed to read a header.
    /// </summary>
    private HandshakeReader ExtractRecord(HandshakeReader source, int offset)
    {
        int available = source._qME() - offset;
        if (available < 5)
        {
            StoreLeftoverBytes(source, offset);
            return null;
        }
        if (ChainStatusCodes._Hmf(source._Zvb(offset)))
        {
            // A record that passes _Hmf needs its 5-byte header plus the length read at offset +
            // 3. For example, 10 available bytes and a length of 20 are fewer than 25, so the
            // bytes are parked and null is returned.
            int length = source._SsD(offset + 3);
            if (available < length + 5)
            {
                StoreLeftoverBytes(source, offset);
                return null;
            }
            return new HandshakeReader(source._FYD(), offset, length + 5);
        }
        // Data that fails the _Hmf check is rejected outright on the client side; only the other
        // side goes on to the two-byte length form below.
        if (isClient)
        {
            throw new HandshakeException(ErrorNoClientCertificate, "Unrecognized SSL packet data received.");
        }
        // Takes the value at position 0 with its top bit cleared; for example, 0x8040 gives 64, so
        // 66 bytes must be available.
        int v2Length = source._SsD(0) & 0x7FFF;
        if (available < v2Length + 2)
        {
            StoreLeftoverBytes(source, offset);
            return null;
        }
        return new HandshakeReader(source._FYD(), offset, v2Length + 2);
    }

    private void SendCloseNotify(HandshakeReader record)
    {
        // Sends the record under type 21, which is non-zero, so SendRecord always writes it.
        SendRecord(21, record, 0, record._qME());
    }

    private void ChangeCipherSpec()
    {
        // On the first switch there is no active cipher yet, so the pending object itself becomes
        // active before its state is copied onto it.
        if (activeCipher == null)
        {
            activeCipher = pendingCipher;
        }
        // pendingCipher must be non-null here. _LDA is called on the copied state before the
        // status event fires and before the rest of the pending cipher is merged in by _9TB.
        activeCipher._gs = pendingCipher._gs;
        activeCipher._gs._LDA();
        FireStatus("ChangeCipherSpec message received. Switching read context");
        activeCipher._9TB(pendingCipher);
        activeCipher._ZtB();
    }
}
}
