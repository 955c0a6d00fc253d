/*
 * Builds TLS handshake messages for both the client and server roles and sends them. Each sender
 * fills a buffer from CreateHandshakeMessage, and most then go through SendHandshakeRecord, which
 * adds the message to the transcript and HandshakeLog before SendRecord sends it. SendRecord
 * either writes the buffer raw or passes it to SendEncryptedRecord, which adds a record header and
 * protects the record once Connection protects records. The senders share Session state, and some
 * also store values for later steps, such as SignatureHash, the verify data and HelloRetrySent.
 */
using System;
using System.Security.Cryptography;
namespace FtpClient {
internal partial class ClientHandshake : ISocketClient {
	private async System.Threading.Tasks.Task SendServerKeyExchangeEcdh() {
	// The cast requires the session's key exchange to be an EcParameters, and the key pair must be
	// generated before its public key is read.
	EcParameters ecParameters = (EcParameters)Session.KeyExchange;
	ecParameters.GenerateKeyPair();
	byte [] publicKey = ecParameters.GetPublicKey();
	ByteBuffer2 curveParameters = new ByteBuffer2();
	curveParameters.WriteByte(3); // named_curve
	curveParameters.WriteUInt16(ecParameters.GetNamedCurve());
	// The point length is written as a single byte, so the public key must be under 256 bytes.
	curveParameters.WriteByte(publicKey.Length);
	curveParameters.WriteBytes(publicKey);
	byte [] parameterBytes = curveParameters.ToArray();
	ByteBuffer2 message = CreateHandshakeMessage(ServerKeyExchangeType);
	message.WriteBytes(parameterBytes);
	// For anonymous suites the message carries only the curve parameters, with no signature and no
	// SignatureHash.
	if (!Session.Parameters.Suite.IsAnonymous()) {
	string hashName = "MD5SHA1";
	if (Session.UsesSignatureAlgorithms()) {
	int hashAlgorithm, signatureAlgorithm;
	// Session.HashAlgorithm 1 or 2 selects SHA-256 or SHA-384, and any other value falls back to
	// SHA-1. The byte written on the wire and the name passed to SignData change together.
	if (Session.HashAlgorithm == 1) {hashAlgorithm = 4; hashName = "sha256";}
	else if (Session.HashAlgorithm == 2) {hashAlgorithm = 5; hashName = "sha384";}
	else {hashAlgorithm = 2; hashName = "sha1";}
	
	if (Session.Parameters.Suite.GetSignatureAlgorithm() == KeyAlgorithm.Ecdsa) {
	signatureAlgorithm = 3; // Ecdsa
	} else {
	signatureAlgorithm = 1; // Rsa
	}
	// The hash and signature algorithm bytes appear only when the session uses signature
	// algorithms; without them the signature uses the MD5SHA1 hash.
	message.WriteByte(hashAlgorithm);
	message.WriteByte(signatureAlgorithm);
	}
	byte [] signature = SignData (parameterBytes, hashName);
	message.WriteUInt16(signature.Length);
	message.WriteBytes(signature);
	// SignatureHash is taken from Session.HandshakeMessages before SendHandshakeRecord adds this
	// message to the transcript.
	SignatureHash = CreateSignatureHash (Session.HandshakeMessages, hashName, false);
	}
	await (SendHandshakeRecord(message));
	Log("ServerKeyExchange message with Elliptic Curve Diffie-Hellman keys sent");
	}

	private async System.Threading.Tasks.Task SendEncryptedExtensions() {
	ByteBuffer2 message = CreateHandshakeMessage(8);
	ExtensionCollection extensions = new ExtensionCollection();
	if (EarlyDataAccepted) {
	// When early data was accepted, an extension of type 42 with an empty body tells the client
	// so; otherwise the extension list is empty.
	extensions.Add (new CertificateRequestBody(42, Defaults.EmptyBytes)); // early_data
	}
	
	message.WriteBytes(extensions.ToBytes());
	await (SendHandshakeRecord(message));
	Log("Encrypted Extensions message sent");
	}

	private async System.Threading.Tasks.Task SendClientKeyExchange() {
	byte [] preMasterSecret = BlockPadding.RandomBytes(PreMasterSecretLength);
	// The first two bytes of the random secret are overwritten with the client version, so 0x0303
	// gives bytes 0x03 0x03.
	preMasterSecret[0] = (byte)(Session.ClientVersion >> 8);
	preMasterSecret[1] = (byte)(Session.ClientVersion & 0xFF);
	ByteBuffer2 message = CreateHandshakeMessage(16);
	byte [] encryptedSecret = Session.EncryptPreMasterSecret(preMasterSecret);
	// Only TLS puts a two-byte length before the encrypted secret; on other versions the bytes
	// follow the header directly.
	if (Session.IsTls()) {
	message.WriteUInt16(encryptedSecret.Length);
	}
	
	message.WriteBytes(encryptedSecret);
	await (SendHandshakeRecord(message));
	Log("ClientKeyExchange message with encrypted pre-master-secret sent");
	// The master secret is derived only after the message is sent, and it is derived from the same
	// plaintext secret that was encrypted.
	DeriveMasterSecret(preMasterSecret);
	HandlePreMasterSecret(preMasterSecret);
	}

	private async System.Threading.Tasks.Task SendFinished(VersionPolicy identity) {
	// The transcript hash is taken before SendHandshakeRecord appends this Finished message, so
	// the hash does not include the message itself.
	byte [] transcriptHash = identity.GetTranscriptHash(true);
	ByteBuffer2 message = CreateHandshakeMessage(FinishedType);
	// Both roles compute the verify data the same way; the role decides only which field stores it
	// for later checks.
	if (IsClientSide()) {
	ClientVerifyData = ComputeVerifyData(identity, transcriptHash, true);
	message.WriteBytes(ClientVerifyData);
	} else {
	ServerVerifyData  = ComputeVerifyData(identity, transcriptHash, true);
	message.WriteBytes(ServerVerifyData);
	}
	await (SendHandshakeRecord(message));
	Log("Finished message sent");
	}

	private async System.Threading.Tasks.Task SendHandshakeRecord(ByteBuffer2 message) {
	AppendTranscript(message);
	HandshakeLog.WriteBytes(message.ToArray());
	// Content type 22 marks these as handshake records.
	await (SendRecord(22, Session.Version, message));
	}

	private async System.Threading.Tasks.Task SendHelloRetryRequest(VersionPolicy identity, int selectedGroup, int keyGroup) {
	// hrr
	ByteBuffer2 message = null;
	message = CreateHandshakeMessage(2);
	// The HelloRetryRequest shape is a server hello with the fixed HelloRetryRandom in place of a
	// fresh random.
	message.WriteUInt16(771); // version
	message.WriteBytes(TlsConstants.HelloRetryRandom);

	message.WriteByte(identity.SessionId.Length);
	message.WriteBytes(identity.SessionId);
	message.WriteUInt16(selectedGroup);
	message.WriteByte(identity.Parameters.GetCompressionMethod());
	// key_share and supported_versions
	ByteBuffer2 extensions = new ByteBuffer2();
	// Each extension is a type, a two-byte length of 2, and a two-byte value, so the extension
	// block is 12 bytes long.
	extensions.WriteUInt16(0x33);
	extensions.WriteUInt16(0x02);
	extensions.WriteUInt16(keyGroup);
	extensions.WriteUInt16(0x2b);
	extensions.WriteUInt16(0x02);
	extensions.WriteInt16(identity.Version);

	message.WriteUInt16(extensions.GetLength());
	message.WriteBytes(extensions.ToArray());
	await (SendHandshakeRecord(message));
	Log("HelloRetryRequest message sent");
	// The flag is set only after the send completes, so it stays false if the send throws.
	identity.HelloRetrySent = true;
	}

	private async System.Threading.Tasks.Task SendNewSessionTicket(bool hasTicket) {
	// When hasTicket is false nothing is sent and the transcript is left as it is.
	if (hasTicket) {
	ByteBuffer2 message = CreateHandshakeMessage(4);
	SessionTicketMessage ticketMessage = new SessionTicketMessage(true);
	SessionTicketInfo ticketInfo = new SessionTicketInfo(772, Connection.Parameters.Suite.GetId(), Connection.ResumptionSecret);
	// The ticket records MaxEarlyDataSize, and the message adds an early-data indication only when
	// that size is above zero.
	ticketInfo.MaxEarlyDataSize = Options.MaxEarlyDataSize;
	ticketMessage.Ticket = ticketInfo.Seal();

	if (Options.MaxEarlyDataSize > 0) {
	ticketMessage.AddEarlyDataIndication(Options.MaxEarlyDataSize);
	}
	
	message.WriteBytes(ticketMessage.ToBytes());
	// The ticket is added to the transcript here without going through SendHandshakeRecord, so it
	// never enters HandshakeLog.
	AppendTranscript(message);
	await (SendRecord(22, Session.Version, message));
	Log("NewSessionTicket message sent");
	}
	}

	private async System.Threading.Tasks.Task SendRecord(byte contentType, short protocolVersion, ByteBuffer2 message) {
	// In raw mode the buffer is sent as it is, and content type and version are ignored.
	if (UseRawRecords) {
	await (SendRawRecord(message));
	if (TraceRecords) {
	TraceRecord(message, null, true);
	}
	} else {
	await (SendEncryptedRecord(contentType, protocolVersion, message.GetBuffer(), 0, message.GetLength()));
	}
	}

	private async System.Threading.Tasks.Task SendEncryptedRecord(byte contentType, short legacyVersion, byte [] payload, int offset, int length) {
	// Forcing the legacy version writes 771 in the record header, whatever version the caller
	// passed.
	if (ForceLegacyRecordVersion) {
	legacyVersion = 771;
	}
	
	ByteBuffer2 record = CreateRecord(contentType, legacyVersion);
	record.WriteUInt16(length);
	record.Write(payload, offset, length);
	// Records are protected only when a Connection exists and it protects records; otherwise the
	// plaintext record is sent and may be traced.
	if (Connection != null && Connection.ProtectsRecords()) {
	record.MarkForEncryption();
	await (SendProtectedRecord(record));
	} else {
	await (SendRawRecord(record));
	if (TraceRecords) {
	TraceRecord(record, null, true);
	}
	
	}
	}

	private async System.Threading.Tasks.Task UpdateTranscript(ByteBuffer2 transcript) {
	byte [] data = transcript.GetBuffer();
	int length = transcript.GetLength();
	// TranscriptBuffer takes priority over Forwarder, and when both are null the data is dropped.
	if (TranscriptBuffer != null) {
	TranscriptBuffer.Write(data, 0, length);
	}
	else if (Forwarder != null) {
	await (Forwarder.ForwardAsync(data, 0, length, 1, length));
	}
	
	}
	
	private async System.Threading.Tasks.Task SendServerKeyExchangeRsa() {
        RSAParameters rsaParameters = VersionPolicy.GenerateRsaParameters();
	byte [] modulus = VersionPolicy.StripLeadingZeros(rsaParameters.Modulus);
	byte [] exponent= VersionPolicy.StripLeadingZeros(rsaParameters.Exponent);
	Session.SetEphemeralRsaKey(rsaParameters);
	// The buffer capacity covers both values plus their two two-byte length prefixes.
	ByteBuffer2 keyParameters = new ByteBuffer2(modulus.Length + exponent.Length + 4);
	keyParameters.WriteUInt16(modulus.Length);
	keyParameters.WriteBytes(modulus);
	keyParameters.WriteUInt16(exponent.Length);
	keyParameters.WriteBytes(exponent);

	byte [] parameterBytes = keyParameters.ToArray();

	// always use MD5SHA1 for signature
	ByteBuffer2 message = CreateHandshakeMessage(ServerKeyExchangeType);
	message.WriteBytes(parameterBytes);
	// This path always signs with MD5SHA1, whatever signature algorithms the session supports.
	byte [] signature = SignData (parameterBytes, "MD5SHA1");
	message.WriteUInt16(signature.Length);
	message.WriteBytes(signature);
	await (SendHandshakeRecord(message));
	Log("ServerKeyExchange message with ephemeral RSA keys sent");
	SignatureHash = CreateSignatureHash (Session.HandshakeMessages, "MD5SHA1", false);
	}

	private async System.Threading.Tasks.Task SendServerHello(VersionPolicy identity) {
	// server_hello
	ByteBuffer2 message = CreateHandshakeMessage(2);
	ServerHelloMessage serverHello = new ServerHelloMessage();
	// 0x0303 is only the legacy version field; the negotiated version is sent in the
	// supported_versions extension.
	serverHello.LegacyVersion = 0x0303;    // TLS1.2 to start
	serverHello.Random = identity.Random;
	serverHello.SessionId = identity.SessionId;
	serverHello.CipherSuite = identity.Parameters.Suite.GetId();
	CertificateRequestBody keyShare = new CertificateRequestBody();
	keyShare.SetKeyShare(identity.KeyExchange.GetGroup(), identity.KeyExchange.GetKeyShare());
	serverHello.Extensions.Add(keyShare);
	CertificateRequestBody supportedVersion = new CertificateRequestBody();
	supportedVersion.SetSupportedVersion(identity.Version);
	serverHello.Extensions.Add(supportedVersion);

	// A negative SelectedPskIdentity means no pre-shared key was chosen, so the extension is left
	// out.
	if (SelectedPskIdentity >= 0) {
	CertificateRequestBody preSharedKey= new CertificateRequestBody();
	preSharedKey.SetPreSharedKey(SelectedPskIdentity);
	serverHello.Extensions.Add(preSharedKey);
	}
	message.WriteBytes(serverHello.ToBytes());
	await (SendHandshakeRecord(message));
	// The message is dumped after it has been sent.
	if (DumpMessages) {
	DumpMessage("ServerHello", message.ToArray());
	}

	Log("ServerHello message sent");
	}
}


}
