/*
 * Builds and sends the client-side handshake messages: a certificate request, two certificate
 * verify variants, the change cipher spec, and Diffie-Hellman or elliptic-curve key exchange. Most
 * builders start a record with BuildEmptyRecord, append fields with ByteBuffer2 writes, and hand
 * the record to ReadRecordAsync. NotifyCloseAsync then receives a status text. All of them read
 * and update the shared handshakeState, and the key exchange senders feed the computed shared
 * secret into ComputeMasterSecretAsync and SetPreMasterSecret after the message goes out.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TlsHandshake
{
    internal partial class ClientHandshake : HandshakeBase, ITlsConnection
    {
        private async Task CertificateRequestSender()
        {
            ByteBuffer2 record = BuildEmptyRecord((byte)13);
            CertificateRequest request = new CertificateRequest();
            // Falls back to LicenseChecker.Empty when no request context has been stored, so
            // Serialize never sees a null context.
            request.RequestContext = handshakeState.CertificateRequestContext != null ? handshakeState.CertificateRequestContext : LicenseChecker.Empty;
            TlsExtension extension = new TlsExtension();
            extension.SetSignatureAlgorithms(signatureSchemes);
            request.Extensions.Add(extension);
            record.WriteBytes(request.Serialize());
            await ReadRecordAsync(record).ConfigureAwait(false);
            await NotifyCloseAsync("CertificateRequest message sent").ConfigureAwait(false);
        }

        private async Task CertificateRequestBuilder()
        {
            ByteBuffer2 record = BuildEmptyRecord((byte)13);
            // Three fixed bytes are written ahead of the optional algorithm list and the authority
            // list.
            record.WriteByte((byte)2);
            record.WriteByte((byte)1);
            record.WriteByte((byte)2);
            byte[] algorithms;
            // The signature algorithm block is written only when IsTls12 is true; otherwise the
            // authority list follows the fixed bytes directly.
            if (handshakeState.IsTls12())
            {
                algorithms = EncodeSignatureAlgorithms("sha256-rsa,sha1-dsa");
                record.WriteShort((short)algorithms.Length);
                record.WriteBytes(algorithms);
            }
            List<Certificate2> authorities = CertificateHelper.LoadSystemStoreEntries("/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem", true);
            // Reserves a two-byte placeholder for the authority list length, which SetLengthAt
            // patches once the loop knows the total.
            int lengthPosition = record.GetPosition();
            record.WriteShort(0);
            int listLength = 0;
            for (int index = 0; index < authorities.Count; index++)
            {
                byte[] encodedName = CertificateEncoder.EncodeDistinguishedName(authorities[index].GetKeyName());
                // Stops before a name plus its two-byte prefix would push the record past
                // FragmentBufferSize, so later authorities are dropped rather than split.
                if (record.GetPosition() + encodedName.Length + 2 > FragmentBufferSize)
                {
                    await NotifyCloseAsync("CA certificates list exceeds 16K. The list will be truncated.").ConfigureAwait(false);
                    break;
                }
                record.WriteShort((short)encodedName.Length);
                record.WriteBytes(encodedName);
                // Counts each name with its prefix; two 100-byte names give listLength 204.
                listLength += encodedName.Length + 2;
            }
            record.SetLengthAt(lengthPosition, listLength);
            await ReadRecordAsync(record).ConfigureAwait(false);
            connectionState = 3;
            await NotifyCloseAsync("CertificateRequest message sent").ConfigureAwait(false);
        }

        private async Task CertificateVerifyLegacyBuilder()
        {
            // Skips the message entirely when there is no key provider, or when a resumed session
            // accepted a PSK and no signature scheme was set.
            if (keyProvider == null || (handshakeState.IsResumption && handshakeState.PskAccepted && handshakeState.SignatureScheme == 0))
            {
                return;
            }
            ByteBuffer2 record = BuildEmptyRecord((byte)15);
            byte[] handshakeMessages = GetBufferBytes();
            await DeriveSecretAsync("Calc certificate verify, hsMessages:", handshakeMessages).ConfigureAwait(false);
            // The signed content is built from the raw transcript by handshakeState rather than
            // signing the transcript bytes directly.
            byte[] toVerify = handshakeState.BuildCertificateVerifyContent(handshakeMessages, true);
            await DeriveSecretAsync("Calc certificate verify, toVerify:", toVerify).ConfigureAwait(false);
            string hashName = TlsConstants.GetHashAlgorithmName(handshakeState.SignatureScheme);
            bool isPss = handshakeState.IsPssScheme(handshakeState.SignatureScheme);
            byte[] signature = handshakeState.Sign(toVerify, hashName, isPss);
            await DeriveSecretAsync("Calc certificate verify, signature:", signature).ConfigureAwait(false);
            PreSharedKeyIdentity verify = new PreSharedKeyIdentity(true);
            verify.ObfuscatedTicketAge = handshakeState.SignatureScheme;
            verify.Identity = signature;
            record.WriteBytes(verify.Serialize());
            await ReadRecordAsync(record).ConfigureAwait(false);
        }

        private async Task CertificateVerifyBuilder()
        {
            if (keyProvider == null)
            {
                return;
            }
            ByteBuffer2 record = BuildEmptyRecord((byte)15);
            byte[] handshakeMessages = GetBufferBytes();
            await DeriveSecretAsync("Calc certificate verify, hsMessages:", handshakeMessages).ConfigureAwait(false);
            // SHA1 stays the hash unless GetKeyAlgorithm returns 1. In that case HashAlgorithm 0,
            // 1 or 2 selects MD5SHA1, SHA256 or SHA384, and any other value keeps SHA1.
            string hashName = "SHA1";
            if (handshakeState.Certificate.GetKeyAlgorithm() == 1)
            {
                if (handshakeState.HashAlgorithm == (byte)0)
                {
                    hashName = "MD5SHA1";
                }
                if (handshakeState.HashAlgorithm == (byte)1)
                {
                    hashName = "SHA256";
                }
                if (handshakeState.HashAlgorithm == (byte)2)
                {
                    hashName = "SHA384";
                }
            }
            // Unlike the legacy builder, this signs the whole transcript returned by
            // GetBufferBytes.
            byte[] signature = handshakeState.Sign(handshakeMessages, hashName, false);
            await DeriveSecretAsync("Calc certificate verify, signature:", signature).ConfigureAwait(false);
            // Under TLS 1.2 the signature is preceded by an encoded algorithm label, for example
            // "sha256-rsa" for an RSA key with HashAlgorithm 1. Non-RSA keys always get
            // "sha1-dsa".
            if (handshakeState.IsTls12())
            {
                bool isRsa = handshakeState.Certificate.GetKeyAlgorithm() == 1;
                string hash = "sha1";
                if (isRsa && handshakeState.HashAlgorithm == (byte)1)
                {
                    hash = "sha256";
                }
                if (isRsa && handshakeState.HashAlgorithm == (byte)2)
                {
                    hash = "sha384";
                }
                record.WriteBytes(EncodeSignatureAlgorithms(hash + (isRsa ? "-rsa" : "-dsa")));
                pskIdentity = SelectSignatureScheme(handshakeState.Certificate, hash, false);
            }
            // The signature is length-prefixed with two bytes for every version.
            record.WriteShort((short)signature.Length);
            record.WriteBytes(signature);
            await ReadRecordAsync(record).ConfigureAwait(false);
        }

        private async Task ChangeCipherSpecSender()
        {
            ByteBuffer2 payload = new ByteBuffer2();
            payload.WriteByte((byte)1);
            // The single-byte payload is sent before the write cipher is switched, so this record
            // goes out under the previous write state.
            await SendCompressedRecordAsync(ClosingState, handshakeState.Version, payload).ConfigureAwait(false);
            if (strictChecking)
            {
                applicationHandler = new ChangeCipherSpecMessage(handshakeState.CipherSuite, handshakeState.KeyMaterial);
                applicationHandler.SetServerName(serverName);
            }
            else
            {
                SetApplicationHandler(new ChangeCipherSpecMessage(handshakeState.CipherSuite, handshakeState.KeyMaterial));
            }
            // With strictChecking, an existing securityParameters object is kept and only its
            // WriteCipher is replaced; otherwise handshakeState becomes the security parameters.
            if (!strictChecking || securityParameters == null)
            {
                securityParameters = handshakeState;
            }
            securityParameters.WriteCipher = handshakeState.WriteCipher;
            securityParameters.WriteCipher.Activate();
            await NotifyCloseAsync("ChangeCipherSpec message sent. Switching write context").ConfigureAwait(false);
        }

        private async Task DhClientKeyExchangeSender()
        {
            // The key pair must be generated before GetPublicKey is read.
            handshakeState.KeyExchange.GenerateKeyPair();
            byte[] publicKey = handshakeState.KeyExchange.GetPublicKey();
            ByteBuffer2 record = BuildEmptyRecord((byte)16);
            // An odd-length public key loses its first byte; a 257-byte key is written as 256
            // bytes starting at index 1 with prefix 256.
            if ((publicKey.Length & 1) == 1)
            {
                record.WriteShort((short)(publicKey.Length - 1));
                record.WriteBytesRange(publicKey, 1, publicKey.Length - 1);
            }
            else
            {
                record.WriteShort((short)publicKey.Length);
                record.WriteBytes(publicKey);
            }
            await ReadRecordAsync(record).ConfigureAwait(false);
            await NotifyCloseAsync("ClientKeyExchange message with Diffie-Hellman public key sent").ConfigureAwait(false);
            // The master secret is derived from the shared secret with leading zeros trimmed,
            // while SetPreMasterSecret receives the untrimmed bytes.
            byte[] keyExchangeData = handshakeState.KeyExchange.ComputeSharedSecret();
            await ComputeMasterSecretAsync(HandshakeState.TrimLeadingZeros(keyExchangeData)).ConfigureAwait(false);
            SetPreMasterSecret(keyExchangeData);
        }

        private async Task EcdhClientKeyExchangeSender()
        {
            handshakeState.KeyExchange.GenerateKeyPair();
            byte[] point = handshakeState.KeyExchange.GetPublicPoint();
            int pointLength = point.Length;
            ByteBuffer2 record = BuildEmptyRecord((byte)16);
            // The point length is written as a single byte, so the cast keeps only the low eight
            // bits; a 65-byte point gets prefix 65.
            record.WriteByte((byte)pointLength);
            record.WriteBytes(point);
            await ReadRecordAsync(record).ConfigureAwait(false);
            await NotifyCloseAsync("ClientKeyExchange message with Elliptic Curve Diffie-Hellman public key sent").ConfigureAwait(false);
            // The same shared secret value goes to both ComputeMasterSecretAsync and
            // SetPreMasterSecret, with no trimming here.
            byte[] publicPoint = handshakeState.KeyExchange.ComputeSharedSecret();
            await ComputeMasterSecretAsync(publicPoint).ConfigureAwait(false);
            SetPreMasterSecret(publicPoint);
        }
    }
}
