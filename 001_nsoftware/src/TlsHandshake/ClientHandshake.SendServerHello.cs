/*
 * Builds and sends the server's handshake messages: NewSessionTicket, two forms of ServerHello,
 * ServerKeyExchange with ephemeral RSA parameters, and ServerHelloDone. Each sender starts from
 * BuildEmptyRecord with the handshake type. It then fills in the body, passes it to
 * ReadRecordAsync or SendCompressedRecordAsync, and reports a status text through
 * NotifyCloseAsync. The send helpers choose their path from the shared fields hasExtensionData,
 * extendedMasterSecret, sessionResumed and securityParameters. EncryptedWriteAsync either collects
 * bytes in fragmentBuffer or forwards them to handshakeMessage.
 */
namespace TlsHandshake
{
	using System;
	using System.Security.Cryptography.X509Certificates;
	using System.Security.Cryptography;
	using System.Threading.Tasks;

	internal partial class ClientHandshake : HandshakeBase, ITlsConnection
	{
        private async Task SendNewSessionTicketAsync(bool sendTicket)
        {
            // With sendTicket false, nothing is built, sent or reported.
            if (!sendTicket)
            {
                return;
            }

            ByteBuffer2 ticketRecord = BuildEmptyRecord(4);
            SessionTicketMessage ticketMessage = new SessionTicketMessage(true);
            // 772 is the TLS 1.3 wire version; the key also takes the negotiated cipher suite
            // value from securityParameters.
            SessionTicketKey ticketKey = new SessionTicketKey(772, securityParameters._fqf._PsG._o0C(), securityParameters._9EF);
            ticketKey.Flags = featureFlags._CQb;
            ticketMessage.Ticket = ticketKey.Encrypt();
            // Flags always carries the value, but the early-data limit is only written into the
            // message when it is positive.
            if (featureFlags._CQb > 0)
            {
                ticketMessage.SetMaxEarlyData(featureFlags._CQb);
            }
            ticketRecord._IhC(ticketMessage.Serialize());
            TrimPadding(ticketRecord);

            // 22 is the TLS handshake content type; the version comes from handshakeState.
            await SendCompressedRecordAsync(22, handshakeState._4fG, ticketRecord).ConfigureAwait(false);

            await NotifyCloseAsync("NewSessionTicket message sent").ConfigureAwait(false);
        }

        private async Task SendCompressedRecordAsync(byte contentType, short version, ByteBuffer2 message)
        {
            // On this branch, contentType and version go unused: the buffer goes to
            // ProcessCertificateAsync, then to _4jj only when extendedMasterSecret is set.
            if (hasExtensionData)
            {
                await ProcessCertificateAsync(message).ConfigureAwait(false);

                if (extendedMasterSecret)
                {
                    await _4jj(message, null, true).ConfigureAwait(false);
                }
            }
            else
            {
                // Otherwise the buffer's whole contents are sent, from offset 0 up to the length
                // the buffer reports.
                await SendEncryptedRecordAsync(contentType, version, message._jJG(), 0, message._8yC()).ConfigureAwait(false);
            }
        }

        private async Task SendEncryptedRecordAsync(
            byte contentType,
            short version,
            byte[] payload,
            int offset,
            int length)
        {
            ByteBuffer2 record;

            // A resumed session forces the version to 771, the TLS 1.2 wire value, whatever the
            // caller passed.
            if (sessionResumed)
            {
                version = (short)771;
            }

            record = BuildRecord(contentType, version);
            record._AeF(length);
            record._NuA(payload, offset, length);

			// A null securityParameters takes the else branch, as does a false result from _VTA.
			if (securityParameters != null && securityParameters._VTA())
            {
                record._4gH();
                
                await ProcessServerHelloAsync(record).ConfigureAwait(false);
            }
            else
            {
                
                await ProcessCertificateAsync(record).ConfigureAwait(false);

                if (extendedMasterSecret)
                {
                    
                    await _4jj(record, null, true).ConfigureAwait(false);
                }
            }
        }


        private async Task EncryptedWriteAsync(ByteBuffer2 buffer)
        {
            byte[] data = buffer._jJG();
            int length = buffer._8yC();

            // With no fragmentBuffer, the data is written through handshakeMessage, and nothing
            // happens if that is null too; otherwise the data is only appended to fragmentBuffer.
            if(fragmentBuffer == null)
            {
                if (handshakeMessage != null)
                {
                    await handshakeMessage._wvi(data, 0, length, 1, length).ConfigureAwait(false);
				}
			}
            else
            {
                fragmentBuffer._NuA(data, 0, length);
            }
        }


        private async Task SendEphemeralRsaKeyExchangeAsync()
        {
			// New RSA parameters are stored on handshakeState before the message is built; the
			// modulus and exponent are passed through _kgE first.
			System.Security.Cryptography.RSAParameters rsaParameters = HandshakeState._qJd();
            byte[] modulus = HandshakeState._kgE(rsaParameters.Modulus);
            byte[] exponent = HandshakeState._kgE(rsaParameters.Exponent);

            handshakeState._75e(rsaParameters);

            // The capacity is both arrays plus 4 bytes for their two length prefixes, e.g. a
            // 128-byte modulus and a 3-byte exponent give 135.
            ByteBuffer2 keyBuffer = new ByteBuffer2(modulus.Length + exponent.Length + 4);
            keyBuffer._AeF(modulus.Length);
            keyBuffer._IhC(modulus);
            keyBuffer._AeF(exponent.Length);
            keyBuffer._IhC(exponent);

            byte[] keyParams = keyBuffer._9RC();
            ByteBuffer2 record = BuildEmptyRecord(CipherTypeMask);

            record._IhC(keyParams);

			// The signature covers exactly the serialized key parameters and follows them with its
			// own length prefix.
			byte[] signature = _ihf(keyParams, "MD5SHA1");
            record._AeF(signature.Length);
            record._IhC(signature);
            
            await ReadRecordAsync(record).ConfigureAwait(false);

            await NotifyCloseAsync("ServerKeyExchange message with ephemeral RSA keys sent").ConfigureAwait(false);

            // pskIdentity is set only after the message is handed off and its status reported.
            pskIdentity = _KSD(handshakeState._rng, "MD5SHA1", false);            
        }

        private async Task SendServerHelloAsync(HandshakeState context)
        {
            ByteBuffer2 helloRecord = BuildEmptyRecord(2);
            ServerHello serverHello = new ServerHello();
            // The legacy field stays 771; the chosen version travels in the selected-version
            // extension from context._4fG.
            serverHello.LegacyVersion = 771;
            serverHello.ServerRandom = context._D5g;
            serverHello.SessionId = context._6yH;
            serverHello.SelectedCipherSuite = context._fqf._PsG._o0C();

            TlsExtension keyShare = new TlsExtension();
            keyShare.SetKeyShareEntry(context._tlA._OQI(), context._tlA._F5H());
            serverHello.Extensions._p2g(keyShare);

            TlsExtension supportedVersion = new TlsExtension();
            supportedVersion.SetSelectedVersion(context._4fG);
            serverHello.Extensions._p2g(supportedVersion);

            
            // A negative negotiatedVersionIndex leaves out the pre-shared-key extension; zero or
            // more is sent as the selected identity index.
            if (negotiatedVersionIndex >= 0)
            {
                TlsExtension preSharedKey = new TlsExtension();
                preSharedKey.SetSelectedPskIdentity(negotiatedVersionIndex);
                serverHello.Extensions._p2g(preSharedKey);
            }
            

            helloRecord._IhC(serverHello.Serialize());
            await ReadRecordAsync(helloRecord).ConfigureAwait(false);
            

            // With compressionEnabled, the finished hello bytes are also given to _26e under the
            // name ServerHello.
            if (compressionEnabled)
            {
                await _26e("ServerHello", helloRecord._9RC()).ConfigureAwait(false);
            }

            await NotifyCloseAsync("ServerHello message sent").ConfigureAwait(false);
        }

        private async Task SendServerHelloExtendedAsync(HandshakeState context)
        {
            ByteBuffer2 helloRecord = BuildEmptyRecord(2);

            // Field order: version, server random, the session id with a one-value length before
            // it, the cipher suite, then the value from _PmF.
            helloRecord._4sE(context._4fG);
            helloRecord._IhC(context._D5g);
            helloRecord._1Ed(context._6yH.Length);
            helloRecord._IhC(context._6yH);

            int cipherSuite = context._fqf._PsG._o0C();
            helloRecord._AeF(cipherSuite);

            ByteBuffer2 extensions = new ByteBuffer2();
            helloRecord._1Ed(context._fqf._PmF());
            
            
            // Extension 0x000B is added only for suites that _79B accepts, and it lists every
            // entry of defaultCodes.
            if (CipherSuite._79B(cipherSuite))
            {
                ByteBuffer2 codes = new ByteBuffer2();

                for (int index = 0; index < defaultCodes.Length; index++)
                {
                    codes._1Ed(defaultCodes[index]);
                }

                WriteExtensionEntry(extensions, 0x000B, codes._9RC(), 1);
            }

            if (handshakeFinished)
            {
                // Extension 0xff01 is only written once handshakeFinished is set; an empty
                // clientWriteIv takes LicenseChecker.Empty as its body, otherwise the body is what
                // StringUtil._ugJ returns for both IVs.
                if (clientWriteIv.Length == 0)
                {
                    WriteExtensionEntry(extensions, 0xff01, LicenseChecker.Empty, 1);
                }
                else
                {
                    WriteExtensionEntry(extensions, 0xff01, StringUtil._ugJ(clientWriteIv, serverWriteIv), 1);
                }
            }
            

            if (clientAuthRequested)
            {
                // These four bytes are appended directly rather than through WriteExtensionEntry.
                extensions._IhC(new byte[]{0x00, 0x17, 0x00, 0x00});
            }
            
            int extensionsLength = extensions._8yC();

            // When no extension was written, the length and the block are both left out.
            if (extensionsLength > 0)
            {
                helloRecord._AeF(extensionsLength);
                helloRecord._IhC(extensions._9RC());
            }

            await ReadRecordAsync(helloRecord).ConfigureAwait(false);
            

            if (compressionEnabled)
            {
                await _26e("ServerHello", helloRecord._9RC()).ConfigureAwait(false);
            }

            await NotifyCloseAsync("ServerHello message sent").ConfigureAwait(false);
        }

        private async Task SendServerHelloDoneAsync()
        {
            // Nothing is added after BuildEmptyRecord, since ServerHelloDone has no body.
            ByteBuffer2 doneRecord = BuildEmptyRecord(14);

            await ReadRecordAsync(doneRecord).ConfigureAwait(false);
            

            await NotifyCloseAsync("ServerHelloDone message sent").ConfigureAwait(false);
        }
    }
}
