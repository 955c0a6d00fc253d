/*
 * Builds the outgoing handshake messages for the client handshake. Most Send methods start a
 * record with BuildEmptyRecord and a message type, append fields in wire order, pass the buffer to
 * ReadRecordAsync and then report a status string through NotifyCloseAsync. Several of them also
 * update shared state: connectionState, the write IV fields, pskIdentity,
 * handshakeState.keyAgreement and context.helloRetrySent. SendHandshakeRecordAsync copies a
 * finished record into outputBuffer and sends it with content type 22.
 */
using System;
using System.Numerics;
using System.Threading.Tasks;
using TlsHandshake;

namespace TlsHandshake {
#pragma warning disable CA1707
#pragma warning disable CA1066
#pragma warning disable CS1591

  internal partial class ClientHandshake : HandshakeBase, ITlsConnection {
    private async Task SendCloseNotifyAsync() {
      // This check runs without the lock, so calls made after closing return without waiting on
      // handshakeLock.
      if (connectionState == ClosingState)
        return;

      try {
        await handshakeLock.WaitAsync().ConfigureAwait(false);
        // The state is checked again under the lock because another caller may have set
        // ClosingState between the first check and taking the lock. It is set only after
        // ScheduleAsync completes, so if ScheduleAsync throws the state is unchanged.
        if (connectionState != ClosingState) {
          await ScheduleAsync(1, 0).ConfigureAwait(false);
          connectionState = ClosingState;
        }
      } finally {
        handshakeLock.Release();
      }
    }

    private async Task SendFinishedAsync(HandshakeState context) {
      // The handshake hash is taken before this message is built and is passed to
      // ComputeFinishedAsync.
      byte[] handshakeHash = context.GetHandshakeHash(true);
      ByteBuffer2 message = BuildEmptyRecord(ClosingState);
      // IsStrictChecking only decides which IV field keeps the computed value. The same bytes go
      // into the message either way.
      if (IsStrictChecking()) {
        clientWriteIv = await ComputeFinishedAsync(context, handshakeHash, true).ConfigureAwait(false);
         message.WriteBytes(clientWriteIv);
      } else {
        serverWriteIv = await ComputeFinishedAsync(context, handshakeHash, true).ConfigureAwait(false);
         message.WriteBytes(serverWriteIv);
      }

      await ReadRecordAsync(message).ConfigureAwait(false);
      await NotifyCloseAsync("Finished message sent").ConfigureAwait(false);
    }

    private async Task SendClientKeyExchangeAsync() {
      ByteBuffer2 message = null;

      byte[] preMasterSecret = CryptoProvider.GenerateRandomBytes(SignatureMask);
      // The first two random bytes are replaced by clientVersion in big-endian order, so 0x0303
      // gives 0x03, 0x03.
      preMasterSecret[0] = (byte) (handshakeState.clientVersion >> 8);
      preMasterSecret[1] = (byte) (handshakeState.clientVersion & 0xff);

      message = BuildEmptyRecord(16);

      byte[] encrypted = handshakeState.EncryptPreMasterSecret(preMasterSecret);
      // The 2-byte length goes in only when RequiresLengthPrefix is true. Otherwise the encrypted
      // bytes follow the header directly.
      if (handshakeState.RequiresLengthPrefix())
        message.WriteUInt16(encrypted.Length);

      message.WriteBytes(encrypted);

      await ReadRecordAsync(message).ConfigureAwait(false);
      await NotifyCloseAsync("ClientKeyExchange message with encrypted pre-master-secret sent").ConfigureAwait(false);

      // The master secret is derived from the plaintext pre-master secret, and ClearSecret is
      // called only after that.
      await DeriveMasterSecretAsync(preMasterSecret).ConfigureAwait(false);
      ClearSecret(preMasterSecret);
    }

    private async Task SendDhServerKeyExchangeAsync() {
      KeyAgreement keyAgreement = KeyAgreement.CreateReversed();
      keyAgreement.ConfigureGroup(handshakeState.CipherSuite.KeyExchange.IsExport(), recordSizeLimit, false);
      // Leading zeros are trimmed from the prime and the public value but not from the generator.
      byte[] prime = HandshakeState.TrimLeadingZeros(keyAgreement.GetPrime());
      byte[] generator = keyAgreement.GetGenerator();
      byte[] publicKey = HandshakeState.TrimLeadingZeros(keyAgreement.GetPublicPart());
      // The capacity is the three lengths plus 6 for three 2-byte length prefixes. A 256-byte
      // prime, a 1-byte generator and a 256-byte key give 519.
      ByteBuffer2 parameters = new ByteBuffer2(prime.Length + generator.Length + publicKey.Length + 6);

      parameters.WriteUInt16(prime.Length);
      parameters.WriteBytes(prime);
      parameters.WriteUInt16(generator.Length);
      parameters.WriteBytes(generator);
      parameters.WriteUInt16(publicKey.Length);
      parameters.WriteBytes(publicKey);

      // These bytes are kept apart because they are exactly what Sign covers.
      byte[] paramBytes = parameters.ToArray();// save bytes to hash
      ByteBuffer2 message = BuildEmptyRecord(CipherTypeMask);
      message.WriteBytes(paramBytes);

      // Append the server's RSA or DSA Signature
      if (!handshakeState.CipherSuite.KeyExchange.IsAnonymous()) {   // make sure not anon
        bool isRsa = handshakeState.CipherSuite.KeyExchange.IsRsa();
        string hashName = isRsa ? "MD5SHA1" : "SHA1";
        // Outside TLS 1.2, RSA uses MD5SHA1 and DSA uses SHA1, with no identifier. Under TLS 1.2
        // the hash is SHA1 by default, and only RSA moves to SHA256 or SHA384 when hashAlgorithm
        // is 1 or 2. The identifier is written before the signature.
        if (handshakeState.IsTls12()) {
          string algorithm = "sha1";
          hashName = "SHA1";
          if (isRsa && handshakeState.hashAlgorithm == 1) {
            algorithm = "sha256";
            hashName = "SHA256";
          }
          if (isRsa && handshakeState.hashAlgorithm == 2) {
            algorithm = "sha384";
            hashName = "SHA384";
          }
          message.WriteBytes(EncodeSignatureAlgorithm(algorithm + (isRsa ? "-rsa" : "-dsa")));   // RSA or DSA identifier
        }

        byte[] signature = Sign(paramBytes, hashName);
        message.WriteUInt16(signature.Length);
        message.WriteBytes(signature);

        // pskIdentity is hashed over the messages gathered so far, using the same hash name.
        // Anonymous suites leave it unchanged.
        pskIdentity = HashMessages(handshakeState.messages, hashName, false);
      }

      // The key agreement is stored on handshakeState after any signing and before the message is
      // passed on.
      handshakeState.keyAgreement = keyAgreement;

      await ReadRecordAsync(message).ConfigureAwait(false);
      await NotifyCloseAsync("ServerKeyExchange message with Diffie-Hellman keys sent").ConfigureAwait(false);
    }

    private async Task SendEcdhServerKeyExchangeAsync() {
      // This path reuses the existing keyAgreement rather than creating one. The cast throws
      // InvalidCastException if it holds another type.
      EcdhKeyExchange ecdh = (EcdhKeyExchange)handshakeState.keyAgreement;
      ecdh.GeneratePeerKeyPair();
      byte[] publicKey = ecdh.GetPublicPart();
      ByteBuffer2 parameters = new ByteBuffer2();
      // The parameters are a byte 3, a 2-byte curve id, a 1-byte key length and then the key, so
      // the length must fit in one byte.
      parameters.WriteByte(3);
      parameters.WriteUInt16(ecdh.GetCurveId());
      parameters.WriteByte(publicKey.Length);
      parameters.WriteBytes(publicKey);

      byte[] paramBytes = parameters.ToArray();
      ByteBuffer2 message = BuildEmptyRecord(CipherTypeMask);
      message.WriteBytes(paramBytes);

      // Append the server's DH Signature
      if (!handshakeState.CipherSuite.KeyExchange.IsAnonymous()) {   // make sure not anon
        string hashName = "MD5SHA1";
        // Under TLS 1.2 two bytes come before the signature. The hash id is 4 when hashAlgorithm
        // is 1, 5 when it is 2 and 2 otherwise. The signature id is 3 when GetSignatureAlgorithm
        // returns 11 and 1 otherwise.
        if (handshakeState.IsTls12()) {
          int hashId;
          if (handshakeState.hashAlgorithm == 1) {
            hashId = 4;   // Sha256
            hashName = "sha256";
          } else if (handshakeState.hashAlgorithm == 2) {
            hashId = 5;   // Sha384
            hashName = "sha384";
          }
          else {
            hashId = 2;   // Sha1
            hashName = "sha1";
          }

          int signatureId;
          if (handshakeState.CipherSuite.KeyExchange.GetSignatureAlgorithm() == 11)
            signatureId = 3;
          else
            signatureId = 1;
          message.WriteByte(hashId);
          message.WriteByte(signatureId);
        }

        byte[] signature = Sign(paramBytes, hashName);

        message.WriteUInt16(signature.Length);
        message.WriteBytes(signature);

        pskIdentity = HashMessages(handshakeState.messages, hashName, false);
      }


      await ReadRecordAsync(message).ConfigureAwait(false);
      await NotifyCloseAsync("ServerKeyExchange message with Elliptic Curve Diffie-Hellman keys sent").ConfigureAwait(false);
    }

    private async Task SendEncryptedExtensionsAsync() {
      ByteBuffer2 message = BuildEmptyRecord(8);
      ExtensionList2 extensions = new ExtensionList2();
      // Extension 42 is added only when useTls13 is set. Otherwise an empty list is still written.
      if (useTls13)
        extensions.Add(new TlsExtension(42, LicenseChecker.Empty));
      message.WriteBytes(extensions.WriteExtensions());

      await ReadRecordAsync(message).ConfigureAwait(false);
      await NotifyCloseAsync("Encrypted Extensions message sent").ConfigureAwait(false);
    }

    private async Task SendHelloRetryRequestAsync(HandshakeState context, int cipherSuite, int namedGroup) {
      ByteBuffer2 message = null;
      message = BuildEmptyRecord(2);
      message.WriteUInt16(771);
      message.WriteBytes(TlsConstants.HelloRetryRandom);
      message.WriteByte(context.sessionId.Length);
      message.WriteBytes(context.sessionId);
      message.WriteUInt16(cipherSuite);
      message.WriteByte(context.CipherSuite.GetCompressionMethod());

      // Two entries, each with a type, a length of 2 and a 2-byte value: 51 carries namedGroup and
      // 43 carries context.version. The block's length, 12 here, is written before it.
      ByteBuffer2 extensions = new ByteBuffer2();
      extensions.WriteUInt16(51);
      extensions.WriteUInt16(2);
      extensions.WriteUInt16(namedGroup);
      extensions.WriteUInt16(43);
      extensions.WriteUInt16(2);
      extensions.WriteInt16(context.version);

      message.WriteUInt16(extensions.GetLength());
      message.WriteBytes(extensions.ToArray());
      await ReadRecordAsync(message).ConfigureAwait(false);
      await NotifyCloseAsync("HelloRetryRequest message sent").ConfigureAwait(false);
      // The flag is set only after both awaits finish, so an exception leaves it unset.
      context.helloRetrySent = true;
    }

    private async Task SendHandshakeRecordAsync(ByteBuffer2 record) {
      // TrimPadding runs before both the copy into outputBuffer and the send, so both use the
      // trimmed buffer.
      TrimPadding(record);
      outputBuffer.WriteBytes(record.GetData());

      await SendCompressedRecordAsync(22, handshakeState.version, record).ConfigureAwait(false);
    }
  }

#pragma warning restore CA1707
#pragma warning restore CA1066
#pragma warning restore CS1591
}
