/*
 * Holds the client-side state of a TLS connection: configuration set through plain setters,
 * negotiated secrets and keys, and plaintext waiting for the caller. Incoming bytes are cut into
 * whole records by ExtractRecord. If a record is not yet complete, the unread tail is kept in
 * leftoverInput through SaveLeftover for a later call. Handshake vectors are decoded by
 * ReadVectorItems and ReadVectorBlock, and ProcessFinishedMessage forwards parsed session tickets
 * or session state to the application handler. Cancellation comes from the parent context when one
 * is set, and ReadPlaintextBuffer drains pendingPlaintext piece by piece.
 */
namespace TlsHandshake
{
using System;
using System.Threading;
using System.Globalization;
using System.Collections;
using Common;
using System.Net.Sockets;
#pragma warning disable CS0067
#pragma warning disable CS1591
#pragma warning disable CS0168

internal partial class ClientHandshake : HandshakeBase, ITlsConnection
{
	// constants
	public const int StateNew = 0;
	
	public const int StateNegotiating = 1;
	
	public const int StateHandshake = 2;
	
	public const int StateConnected = 3;
	
	public const int StateClosed = 4;
	
	public const int SendBufferFlag = 8;
	
	public const int ConnectedState = 10;
	
	public const int ClosingState = 20;
	
	public const int WaitingState = 30;
	
	public const int ReadingState = 31;
	
	public const int WritingState = 32;
	
	/// <summary>
	/// InitFragmentBuffer uses this value as the capacity of fragmentBuffer.
	/// </summary>
	public const int FragmentBufferSize = 16384;
	
	public const int ExtensionsMask = 19456;
	
	/// <summary>
	/// ExtractRecord throws with this code in strict mode when the first byte of a record is not a
	/// TLS content type.
	/// </summary>
	public const int ErrorUnrecognizedSsl = 276;
	
	public const int ErrorProtocolVersion = 278;
	
	public const int ErrorHandshakeFailure = 279;
	
	public const int ErrorBadRecord = 280;
	
	public const int ErrorInternal = 286;
	
	/// <summary>
	/// Bit groups within cipherOptions; each Has*Flag method reports whether any bit of its group
	/// is set.
	/// </summary>
	public const int CipherTypeMask = 12;
	
	public const int SignatureMask = 48;
	
	public const int HashMask = 192;
	
	public const int KeyExchangeMask = 768;
	
	public const int CipherMask = 3072;
	
	public const int AeadMask = 12288;
	
	/// <summary>
	/// This list matches the initial value of domainName, which GetSignatureAlgorithms returns.
	/// </summary>
	public const string DefaultSignatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
	
	public const string DefaultSignatureSchemes = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
	
	public const string DefaultNamedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
	
	public const string AllNamedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192,x25519_mlkem_768,secp256r1_mlkem_768,secp384r1_mlkem_1024,mlkem_512,mlkem_768,mlkem_1024";
	
	public const string ClassicNamedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
	
	public const string ShortNamedGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
	

private const long GigabyteLimit = 1073741824;
/// <summary>
/// Bytes after the last complete record that ExtractRecord could not yet use; null when nothing
/// remains.
/// </summary>
private byte[] leftoverInput;

	/// <summary>
	/// Set through SetParentContext; GetCancellationToken asks this context for its token.
	/// </summary>
	internal HandshakeBase parentContext;

	public void SetParentContext(HandshakeBase context)
	{
		parentContext = context;
	}

	public CancellationToken GetCancellationToken()
	{
		// The field is read once into a local so the null check and the call use the same
		// reference.
		HandshakeBase parent = parentContext;
		if (parent == null)
		{
			// With no parent, the token can never be cancelled.
			return CancellationToken.None;
		}
		return parent.GetCancellationToken();
	}

	/// <summary>
	/// The ticket path of ProcessFinishedMessage and GetSecurityCipher read from this state, so
	/// both need it assigned first.
	/// </summary>
	private HandshakeState securityParameters;

	/// <summary>
	/// The session-state path of ProcessFinishedMessage reads the session hash and peer key from
	/// here.
	/// </summary>
	private HandshakeState handshakeState;

	// State vars for state machine
	private volatile int connectionState = StateNew;
	private bool handshakeDone;
	private ByteBuffer2 outputBuffer;
	private bool serverMode;
	private Certificate2 keyProvider;
	private ChangeCipherSpecMessage applicationHandler = null;
	private bool secureRenegotiation = false;

	private bool closeNotified = false;
	private ConnectionSettings3 certificateProvider = null;

	/// <summary>
	/// Initial and maximum count of one, so only one holder at a time.
	/// </summary>
	private SemaphoreSlim handshakeLock = new SemaphoreSlim(1, 1);

	private bool strictChecking = true;

	private object readLock = new object();
	private object writeLock = new object();

	// Common options
	private bool checkPeerCertificate = true;
	/// <summary>
	/// 65535 sets all of the low 16 bits, so every Has*Flag check returns true until
	/// SetCipherOptions changes this value.
	/// </summary>
	private int cipherOptions = 65535;
	private string serverName;
	private string wildcardHostPattern = "*";
	private bool allowResumption = true;
	private string domainName = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
	private string applicationProtocol = "";
	private string resolvedNames = "";
	private ByteBuffer2 fragmentBuffer = null;
	private int recordSizeLimit = 2048;
	/// <summary>
	/// Starts equal to DefaultNamedGroups; GetSupportedGroups and SetSupportedGroups read and
	/// replace it.
	/// </summary>
	private string categoryIds = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
	private bool offerSessionTicket = true;
	private string certificateChainPem = "";
	private string privateKeyPem = "";
	private string trustedCaPath = "";
	private string ocspResponse = "";
	private string pskIdentity = "";
	private ModeOptions featureFlags = new ModeOptions();
	private int[] clientCertTypes = new int[0];
	private string signatureSchemes = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
	private string namedGroupsAll = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192,x25519_mlkem_768,secp256r1_mlkem_768,secp384r1_mlkem_1024,mlkem_512,mlkem_768,mlkem_1024";
	private string namedGroupsShort = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";

	// state information:
	private byte[] pendingPlaintext = null;
	private byte[] writeBuffer = null;
	private int protocolVersion;
	private ObjectList sendSequence = new ObjectList();
	private ObjectList receiveSequence = new ObjectList();
	private byte[] sendHash = LicenseChecker.Empty;
	private int negotiatedVersionIndex = -1;
	private byte[] clientWriteKey = LicenseChecker.Empty;
	private byte[] serverWriteKey = LicenseChecker.Empty;
	private byte[] exportedKeyingMaterial = LicenseChecker.Empty;
	private bool allowLegacyVersion;
	private bool compressionEnabled;
	private string sniHostName = "";
	private bool extendedMasterSecret = false;
	private bool sessionResumed;
	private long sequenceNumber;
	private SessionTicketKey cipherSuiteInfo;
	private bool useTls13;
	private bool clientAuthRequested;
	private ClientHello keyExchangeContext = null;
	private System.Collections.Hashtable extensionsTable = new System.Collections.Hashtable(6);
	private bool handshakeFinished;

	protected internal MailException pendingAlert;

	private HandshakeMessage2 handshakeMessage = null;

	private byte[] clientWriteIv = LicenseChecker.Empty;
	private byte[] serverWriteIv = LicenseChecker.Empty;

	private ISslEvents keyShareState;
	private IConnectionEventSink pskState;
	private bool hasExtensionData = false;

	/// <summary>
	/// These stay null until assigned; their getters return them as they are.
	/// </summary>
	private byte[] clientRandom = null;
	private byte[] serverRandom = null;
	private byte[] preMasterSecret = null;
	private byte[] sessionIdBytes = null;

	private byte[] exporterSecret;

	private bool earlyDataAllowed = true;

	/// <summary>
	/// strict decides how ExtractRecord treats a first byte that is not a TLS content type: it
	/// throws when true and reads a two-byte length header when false.
	/// </summary>
	public ClientHandshake(bool strict, int version)
	{
		strictChecking = strict;
		protocolVersion = version;
	}

	public void SetEarlyDataAllowed(bool value)
	{
		earlyDataAllowed = value;
	}

	public bool IsStrictChecking()
	{
		return strictChecking;
	}

	public void SetCompressionEnabled(bool value)
	{
		this.compressionEnabled = value;
	}

	public void SetKeyProvider(Certificate2 value)
	{
		keyProvider = value;
	}

	public void SetServerMode(bool value)
	{
		serverMode = value;
	}

	public object GetApplicationHandler()
	{
		return applicationHandler;
	}

	/// <summary>
	/// A value that is not a ChangeCipherSpecMessage is ignored and the previous handler stays.
	/// ProcessFinishedMessage calls into this handler, so it must be set before that runs.
	/// </summary>
	public void SetApplicationHandler(object value)
	{

		if (value is ChangeCipherSpecMessage handler)
		{
			applicationHandler = handler;
		}
	}

	public void SetCertificateProvider(ConnectionSettings3 value)
	{
		certificateProvider = value;
	}

	public void SetCipherOptions(int value)
	{
		cipherOptions = value;
	}

	public void SetOfferSessionTicket(bool value)
	{
		offerSessionTicket = value;
	}

	public void SetTrustedCaPath(string value)
	{
		trustedCaPath = value;
	}

	public bool IsOfferSessionTicket()
	{
		return offerSessionTicket;
	}

	public string GetSupportedGroups()
	{
		return categoryIds;
	}

	public void SetSupportedGroups(string value)
	{
		categoryIds = value;
	}

	public string GetSignatureAlgorithms()
	{
		return domainName;
	}

	public void SetSignatureAlgorithms(string value)
	{
		domainName = value;
	}

	public string GetSignatureSchemes()
	{
		return signatureSchemes;
	}

	public void SetSignatureSchemes(string value)
	{
		signatureSchemes = value;
	}

	public string GetNamedGroupsAll()
	{
		return namedGroupsAll;
	}

	public void SetNamedGroupsAll(string value)
	{
		namedGroupsAll = value;
	}

	public string GetNamedGroupsShort()
	{
		return namedGroupsShort;
	}

	public void SetNamedGroupsShort(string value)
	{
		namedGroupsShort = value;
	}

	public void SetExtendedMasterSecret(bool value)
	{
		extendedMasterSecret = value;
	}

	public void SetCertificateChainPem(string value)
	{
		certificateChainPem = value;
	}

	public void SetPrivateKeyPem(string value)
	{
		privateKeyPem = value;
	}

	public void SetPeerCertificateRequest(ModeOptions value)
	{
		featureFlags = value;
	}

	public string GetApplicationProtocol()
	{
		return applicationProtocol;
	}

	public void SetApplicationProtocol(string value)
	{
		applicationProtocol = value;
	}

	public string GetSelectedProtocol()
	{
		return resolvedNames;
	}

	public bool IsAllowLegacyVersion()
	{
		return allowLegacyVersion;
	}

	public void SetAllowLegacyVersion(bool value)
	{
		allowLegacyVersion = value;
	}

	public int GetRecordSizeLimit()
	{
		return recordSizeLimit;
	}

	public void SetRecordSizeLimit(int value)
	{
		recordSizeLimit = value;
	}

	public string GetSniHostName()
	{
		return sniHostName;
	}

	public void SetSniHostName(string value)
	{
		sniHostName = value;
	}

	/// <summary>
	/// Example: with cipherOptions 64, 64 &amp; 48 is 0, so this returns false, while HasHashFlag
	/// returns true because 64 &amp; 192 is 64.
	/// </summary>
	public bool HasSignatureFlag()
	{
		return (cipherOptions & SignatureMask) != 0;
	}

	public bool HasHashFlag()
	{
		return (cipherOptions & HashMask) != 0;
	}

	public bool HasKeyExchangeFlag()
	{
		return (cipherOptions & KeyExchangeMask) != 0;
	}

	public bool HasCipherFlag()
	{
		return (cipherOptions & CipherMask) != 0;
	}

	public bool HasAeadFlag()
	{
		return (cipherOptions & AeadMask) != 0;
	}

	public void SetServerName(string value)
	{
		serverName = value;
	}

	public string GetServerName()
	{
		return serverName;
	}

	public string GetExpectedHostName()
	{
		return wildcardHostPattern;
	}

	/// <summary>
	/// A null or empty value becomes "*". Every value is stored in upper case with the invariant
	/// culture, so "host.local" is stored as "HOST.LOCAL".
	/// </summary>
	public void SetExpectedHostName(string value)
	{
		if (value == null || value.Length == 0)
		{
			value = "*";
		}

		wildcardHostPattern = value.ToUpper(CultureInfo.InvariantCulture);
	}

	public bool IsCheckPeerCertificate()
	{
		return checkPeerCertificate;
	}

	public void SetCheckPeerCertificate(bool value)
	{
		checkPeerCertificate = value;
	}

	public bool IsSecureRenegotiation()
	{
		return secureRenegotiation;
	}

	public void SetSecureRenegotiation(bool value)
	{
		secureRenegotiation = value;
	}

	public void SetAllowResumption(bool value)
	{
		allowResumption = value;
	}

	public bool IsAllowResumption()
	{
		return allowResumption;
	}

	public byte[] GetExportedKeyingMaterial()
	{
		return exportedKeyingMaterial;
	}

	public void SetExportedKeyingMaterial(byte[] value)
	{
		exportedKeyingMaterial = value;
	}

	public bool IsCloseNotified()
	{
		return closeNotified;
	}

	public bool IsConnectionOpen()
	{
		return connectionState != ConnectedState && connectionState != ClosingState;
	}

	public object GetNoneValue()
	{
		return null;
	}

	public System.Collections.Hashtable GetExtensionsTable()
	{
		return extensionsTable;
	}

	/// <summary>
	/// This reads through securityParameters, so it needs the negotiated parameters assigned first.
	/// </summary>
	public CipherSuite GetSecurityCipher()
	{
		return securityParameters.Parameters.Suite;
	}

	public byte[] GetEmptyBytes()
	{
		return null;
	}

	public byte[] GetClientRandom()
	{
		return clientRandom;
	}

	public byte[] GetServerRandom()
	{
		return serverRandom;
	}

	public byte[] GetPreMasterSecret()
	{
		return preMasterSecret;
	}

	public byte[] GetSessionIdBytes()
	{
		return sessionIdBytes;
	}

	public void SetHeartbeatEnabled(bool value)
	{
		hasExtensionData = value;
	}

	public byte[] GetExporterSecret()
	{
		return exporterSecret;
	}

	public void SetExporterSecret(byte[] value)
	{
		exporterSecret = value;
	}

	public bool HasPendingPlaintext()
	{
		return (pendingPlaintext != null);
	}

	/// <summary>
	/// Call only while HasPendingPlaintext is true. The count is clamped to the space left in
	/// buffer and then to the pending length. Example: 10 bytes pending, a buffer of length 8,
	/// offset 2 and count 10 gives min(6, 10) = 6, then min(10, 6) = 6. Six bytes are copied and
	/// four stay pending.
	/// </summary>
	public int ReadPlaintextBuffer(byte[] buffer, int offset, int count)
	{
		count = Math.Min(buffer.Length - offset, count);
		count = Math.Min(pendingPlaintext.Length, count);

		Array.Copy(pendingPlaintext, 0, buffer, offset, count);

		// Only the unread rest is kept, so the next call starts where this one stopped.
		if (count < pendingPlaintext.Length)
		{
			pendingPlaintext = StringUtil.SubArray(pendingPlaintext, count, pendingPlaintext.Length - count);
		}

		else
		{
			// Once all bytes are consumed the field is cleared, so HasPendingPlaintext returns
			// false.
			pendingPlaintext = null;
		}

		return count;
	}

	/// <summary>
	/// One object may implement both interfaces and fill both fields. An object that implements
	/// neither leaves both fields unchanged.
	/// </summary>
	public void SetHandlerState(object handler)
	{
		if (handler is ISslEvents events)
		{
			keyShareState = events;
		}

		if (handler is IConnectionEventSink sink)
		{
			pskState = sink;
		}
	}

	private void InitFragmentBuffer()
	{
		fragmentBuffer = new ByteBuffer2(FragmentBufferSize);
	}

	/// <summary>
	/// The 24-bit length at offset 1 is set to the total length minus the 4-byte header (type byte
	/// plus 24-bit length). Example: a 40-byte message gets length 36.
	/// </summary>
	private void TrimPadding(ByteBuffer2 message)
	{
		int length = message.GetLength() - 4;

		message.SetInt24At(1, length);
	}

	/// <summary>
	/// Only the content type and version are written here; the caller appends the rest of the
	/// record.
	/// </summary>
	private ByteBuffer2 BuildRecord(byte contentType, short version)
	{
		ByteBuffer2 record = new ByteBuffer2();
		record.WriteByte(contentType);
		record.WriteInt16(version);

		return record;
	}

	/// <summary>
	/// The 24-bit length starts at zero as a placeholder, which TrimPadding can overwrite once the
	/// body has been appended.
	/// </summary>
	private ByteBuffer2 BuildEmptyRecord(byte messageType)
	{
		ByteBuffer2 message = new ByteBuffer2();
		message.WriteByte(messageType);
		message.WriteInt24(0);

		return message;
	}

	/// <summary>
	/// Reads a length prefix of sizeBytes bytes, then unsigned values of intSize bytes until the
	/// prefix length is used up, and adds each value to list. It returns the bytes consumed
	/// including the prefix. Example: sizeBytes 2, intSize 2 and a prefix of 6 give three values
	/// and a return of 8. Any size outside 1 to 4 throws MailException.
	/// </summary>
	private static int ReadVectorItems(ByteBuffer2 buffer, int sizeBytes, int intSize, ObjectList list)
	{
		int bytesRead = 0;
		int listLen = 0;
		switch (sizeBytes)
		{
			case 1:
				listLen = buffer.ReadByte();
				break;
			case 2:
				listLen = buffer.ReadInt16();
				break;
			case 3:
				listLen = buffer.ReadInt24();
				break;
			case 4:
				listLen = buffer.ReadInt32();
				break;
			default:
				throw new MailException("Invalid sizeBytes=" + sizeBytes.ToString());
		}

		while (bytesRead < listLen)
		{
			switch (intSize)
			{
				case 1:
					int b = buffer.ReadByte();
					list.Add(b);
					bytesRead += intSize;
					break;
				case 2:
					int s = buffer.ReadInt16();
					list.Add(s);
					bytesRead += intSize;
					break;
				case 3:
					int t = buffer.ReadInt24();
					list.Add(t);
					bytesRead += intSize;
					break;
				case 4:
					int w = buffer.ReadInt32();
					list.Add(w);
					bytesRead += intSize;
					break;
				default:
					bytesRead += intSize;
					throw new MailException("Invalid intSize=" + intSize.ToString());
			}
		}

		return bytesRead + sizeBytes;
	}

	/// <summary>
	/// Reads a length-prefixed list of entries. Each entry is an optional type of typeSize bytes (0
	/// means no type) followed by item data with a length prefix of itemLenSize bytes. Types go
	/// into list and data into dataList, and the return value includes the outer prefix. Example:
	/// sizeBytes 2, typeSize 2, itemLenSize 2, outer length 9 and one entry with 5 data bytes gives
	/// 2 + 2 + 2 + 5 = 11.
	/// </summary>
	private static int ReadVectorBlock(ByteBuffer2 buffer, int sizeBytes, int typeSize, int itemLenSize, ObjectList list, ObjectList dataList)
	{
		int bytesRead = 0;
		int listLen = 0;
		switch (sizeBytes)
		{
			case 1:
				listLen = buffer.ReadByte();
				break;
			case 2:
				listLen = buffer.ReadInt16();
				break;
			case 3:
				listLen = buffer.ReadInt24();
				break;
			case 4:
				listLen = buffer.ReadInt32();
				break;
			default:
				throw new MailException("Invalid sizeBytes=" + sizeBytes.ToString());
		}

		bytesRead += sizeBytes;

		// bytesRead already includes the prefix, so the loop bound adds sizeBytes to the list
		// length.
		while (bytesRead < listLen + sizeBytes)
		{
			int b = 0;
			switch (typeSize)
			{
				case 1:
					b = buffer.ReadByte();
					list.Add(b);
					break;
				case 2:
					b = buffer.ReadInt16();
					list.Add(b);
					break;
				case 3:
					b = buffer.ReadInt24();
					list.Add(b);
					break;
				case 4:
					b = buffer.ReadInt32();
					list.Add(b);
					break;
				default:
					throw new MailException("Invalid typeSize=" + typeSize.ToString());
				// With no type field nothing is added to list, and the typeSize added below is
				// zero.
				case 0:
					break;
			}
			bytesRead += typeSize;

			int itemLen = 0;
			switch (itemLenSize)
			{
				case 1:
					itemLen = buffer.ReadByte();
					break;
				case 2:
					itemLen = buffer.ReadInt16();
					break;
				case 3:
					itemLen = buffer.ReadInt24();
					break;
				case 4:
					itemLen = buffer.ReadInt32();
					break;
				default:
					throw new MailException("Invalid itemLenSize=" + itemLenSize.ToString());
			}
			bytesRead += itemLenSize;

			byte[] data = buffer.ReadBytes(itemLen);
			bytesRead += itemLen;
			dataList.Add(data);
		}
		return bytesRead;
	}

	/// <summary>
	/// With isTicket true, a session ticket is parsed from the current position and passed,
	/// together with the session hash, master secret, server name and suite name, to
	/// OnNewSessionTicket. Otherwise a 4-byte timestamp and a random with a 2-byte length prefix
	/// are read and passed to OnSessionState. Both paths return the number of bytes consumed from
	/// the starting position.
	/// </summary>
	private int ProcessFinishedMessage(ByteBuffer2 buffer, bool isTicket)
	{
		int origPosition = buffer.GetPosition();

		if (isTicket)
		{
			SessionTicketMessage ticket = new SessionTicketMessage(true);
			// Parse receives the start position in a one-element array, and the consumed count is
			// taken from that element after the call.
			int[] consumed = {buffer.GetPosition()};
			ticket.Parse(buffer.GetData(), consumed);
			applicationHandler.OnNewSessionTicket(securityParameters.SessionHash, securityParameters.MasterSecret, ticket.Ticket, ticket.TicketLifetime, ticket.TicketAgeAdd, ticket.TicketNonce, serverName, securityParameters.Parameters.Suite.GetName());
			return consumed[0] - origPosition;
		}
		else
		{
			long clientTimestamp = buffer.ReadNumber(4);
			byte[] clientRandomBytes = buffer.ReadBytes(buffer.ReadInt16());

			// A session hash that is null or empty is replaced by a freshly computed one.
			byte[] exchangeHash = handshakeState.SessionHash == null || handshakeState.SessionHash.Length == 0 ? ComputeSessionHash() : handshakeState.SessionHash;

			this.applicationHandler.OnSessionState(exchangeHash, handshakeState.PeerKey, clientRandomBytes, clientTimestamp, serverName);

			return buffer.GetPosition() - origPosition;
		}
	}

	/// <summary>
	/// A content type of 0 appends nothing; any other type copies len bytes from start in rec to
	/// outputBuffer.
	/// </summary>
	private void WriteHeartbeat(byte contentType, ByteBuffer2 rec, int start, int len)
	{
		if (contentType == 0)
		{
			return;
		}
		outputBuffer.Append(rec.GetBuffer(), start, len);
	}

	/// <summary>
	/// XORs the 64-bit sequence number into the last eight bytes of a copy of iv, most significant
	/// byte first, so iv needs at least eight bytes. Example: sequence 0x0102 changes the last byte
	/// by 0x02 and the byte before it by 0x01.
	/// </summary>
	internal byte[] XorSequenceNumber(byte[] iv, long sequence)
	{
		byte[] nonce = StringUtil.CloneBytes(iv);
		nonce[nonce.Length - 1] ^= (byte)(sequence & 0xFF);
		nonce[nonce.Length - 2] ^= (byte)((sequence >> 8) & 0xFF);
		nonce[nonce.Length - 3] ^= (byte)((sequence >> 16) & 0xFF);
		nonce[nonce.Length - 4] ^= (byte)((sequence >> 24) & 0xFF);
		nonce[nonce.Length - 5] ^= (byte)((sequence >> 32) & 0xFF);
		nonce[nonce.Length - 6] ^= (byte)((sequence >> 40) & 0xFF);
		nonce[nonce.Length - 7] ^= (byte)((sequence >> 48) & 0xFF);
		nonce[nonce.Length - 8] ^= (byte)((sequence >> 56) & 0xFF);
		return nonce;
	}

	private void SaveLeftover(ByteBuffer2 buffer, int offset)
	{
		// An empty tail leaves leftoverInput null instead of a zero-length copy.
		if (buffer.GetLength() - offset == 0)
		{
			leftoverInput = null;
			return;
		}

		leftoverInput = buffer.CopyFrom(offset);

	}

	// Returns only full valid TLS record or starts building new record
	private ByteBuffer2 ExtractRecord(ByteBuffer2 buffer, int offset)
	{

		// A record header needs five bytes; with fewer available, the tail is saved and no record
		// is returned.
		int avail = buffer.GetLength() - offset;
		if (avail < 5)
		{
			SaveLeftover(buffer, offset);
			return null;
		}
		byte firstByte = buffer.PeekByte(offset);

		int payloadLength;
		int recordLength;
		if (TlsConstants.IsContentType(firstByte))
		{
			// Full TLS header byte (0x14-0x18)
			payloadLength = buffer.PeekInt16(offset + 3);

			// Example: with 50 bytes available and a payload length of 90, the 95-byte record is
			// not complete, so the tail is saved for later.
			if (avail < payloadLength + 5)
			{
				SaveLeftover(buffer, offset);
				return null;
			}

			// With 100 bytes available and a payload length of 90, a 95-byte record starting at
			// offset is returned over the same underlying buffer.
			recordLength = payloadLength + 5;
			return new ByteBuffer2(buffer.GetBuffer(), offset, recordLength);
		}
		else
		{
			// It is not a standard TLS1.x byte
			if (strictChecking)
			{
				// Strict mode accepts only standard TLS record headers.
				throw new MailException(ErrorUnrecognizedSsl, "Unrecognized SSL packet data received.");
			}
			else
			{
				// SSL2 or SSL3 - expect a SSL2-compat CLIENT-HELLO (SSL3 and TLS send standard format)
				payloadLength = buffer.PeekInt16(0) & 0x7fff;
				// The top bit of the two-byte header is masked off. Example: 0x802E gives a
				// payload of 46 and a record of 48 bytes.
				if (avail < payloadLength + 2)
				{
					SaveLeftover(buffer, offset);
					return null;
				}
				return new ByteBuffer2(buffer.GetBuffer(), offset, payloadLength + 2);
			}
		}
	}

}

}
