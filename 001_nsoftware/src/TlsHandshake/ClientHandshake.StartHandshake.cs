using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
   internal partial class ClientHandshake : HandshakeBase, ITlsConnection
   {
      #region Connection and Session Management

      /// <summary>
      /// Joins any bytes left over from the previous call with the new payload, then cuts the
      /// result into whole handshake messages of a four-byte header plus body and hands each one,
      /// header included, to SendMessageAsync in arrival order. A trailing partial message is kept
      /// for the next call.
      /// </summary>
      private async Task ReadRecordsAsync(byte[] payload) {
         ByteBuffer2 buffer;
         // The leftover bytes and the copy into the new buffer are handled under writeLock, so the
         // leftover field is never read while another caller is replacing it.
         lock (writeLock) {
            int leftover = leftoverInput != null ? leftoverInput.Length : 0;
            buffer = new ByteBuffer2(leftover + payload.Length);
            if (leftover > 0) buffer.WriteBytes(leftoverInput);
            buffer.WriteBytes(payload);
         }
         buffer.Rewind();

         // The header is one type byte followed by a three-byte length, so fewer than four
         // remaining bytes cannot yet be parsed.
         while (buffer.GetRemaining() >= 4) {
            // The length is peeked from the three bytes after the type byte without moving the
            // position. If it reads as 42, the message needs 46 bytes; with only 30 remaining, the
            // loop stops and those 30 bytes wait for more input.
            int length = StringUtil.ReadInt(buffer.PeekBytes(buffer.GetPosition() + 1, 3), 0, 3);
            if (buffer.GetRemaining() < length + 4) break;

            ByteBuffer2 message = new ByteBuffer2(buffer.ReadBytes(length + 4));
            await SendMessageAsync(message).ConfigureAwait(false);
         }
         // Whatever the loop could not consume, possibly zero bytes, replaces the stored leftover.
         // The buffer itself is not locked during the awaits above.
         lock (writeLock) leftoverInput = buffer.ReadBytes(buffer.GetRemaining());
      }


      /// <summary>
      /// Skips the first two bytes and branches on the third. Both branches end in a MailException
      /// with ErrorProtocolVersion. When that byte is 1, a handshake state is first built, its
      /// version is taken from the next two bytes, and ScheduleAsync(2, 40) is awaited before
      /// throwing.
      /// </summary>
      private async Task CheckProtocolVersionAsync(ByteBuffer2 request) {
         request.Rewind();
         request.ReadUInt16();
         if (request.ReadByte() == 1) {
            handshakeState = await ResumeSessionAsync().ConfigureAwait(false);
            handshakeState.Version = request.ReadUInt16();
            await ScheduleAsync(2, 40).ConfigureAwait(false);
            throw new MailException(ErrorProtocolVersion, "SSL 3.0 and SSL 2.0 are not supported");
         }
         else
            throw new MailException(ErrorProtocolVersion, "SSL 2.0 not supported");
      }

      /// <summary>
      /// Builds a fresh HandshakeState that starts at version 769 and copies session id, cipher
      /// suite and master secret from securityParameters when present.
      /// </summary>
      private async Task<HandshakeState> ResumeSessionAsync() {
          HandshakeState state = new HandshakeState();
          state.StrictChecking = strictChecking;
          state.Version = 769; // TLS 1.0
          state.KeyProvider = keyProvider;

          if (securityParameters != null)
          {
              state.SessionId = securityParameters.SessionId;
              state.CipherSuite = securityParameters.CipherSuite;
              state.MasterSecret = securityParameters.MasterSecret;
          }

          // Session id and master secret from the application handler take precedence over
          // securityParameters. This needs all four conditions: a handler, a stored session,
          // checkPeerCertificate set and a match with serverName.
          if (applicationHandler != null && applicationHandler.HasSession() && checkPeerCertificate && applicationHandler.MatchesHost(serverName))
          {
              state.SessionId = applicationHandler.GetSessionId();
              state.MasterSecret = applicationHandler.GetMasterSecret();
              await NotifyCloseAsync("Resuming previous SSL session.").ConfigureAwait(false);
          }

          // The 32-byte random is a four-byte count of whole seconds from Clock.CurrentTimeMillis
          // followed by 28 random bytes. strictChecking decides whether it is stored as
          // ClientRandom or ServerRandom.
          ByteBuffer2 random = new ByteBuffer2();
          random.WriteUInt32(Clock.CurrentTimeMillis() / 1000L);
          random.WriteRandom(28);
          if (strictChecking) state.ClientRandom = random.ToArray();
          else state.ServerRandom = random.ToArray();

          return state;
      }

      /// <summary>
      /// Clears the per-handshake fields before a new handshake. With strictChecking,
      /// handshakeFinished takes allowResumption and PingAsync runs. Otherwise handshakeFinished is
      /// cleared and connectionState is set to 2.
      /// </summary>
      private async Task StartHandshakeAsync(HandshakeMessage2 version) {
         handshakeMessage = version;
         try {
            securityParameters = handshakeState = null;
            resolvedNames = "";
            clientAuthRequested = false;
            handshakeDone = false;
            ocspResponse = pskIdentity = "";
            if (strictChecking) {
               handshakeFinished = allowResumption;
               await PingAsync().ConfigureAwait(false);
            }else{
               handshakeFinished = false;
               connectionState = 2;
            }
         }catch (Exception ex) {
            await HandleExceptionAsync(ex).ConfigureAwait(false);
            throw new MailException(ex);
         }
      }

      /// <summary>
      /// Does nothing unless keyShareState is a ProxyTunnel, in which case host, alias and
      /// protocols are forwarded to its OpenSessionAsync.
      /// </summary>
      private async Task LoadCertificateAsync(string host, string alias, string[] protocols) {
         if (keyShareState is ProxyTunnel) {
            await ((ProxyTunnel)keyShareState).OpenSessionAsync(host, alias, protocols).ConfigureAwait(false);
         }
      }

      /// <summary>
      /// Assembles the ClientHello from handshakeState and instance settings. The extensions are
      /// added in a fixed order: versions, groups, key shares, optional cookie, extension 45,
      /// optional server name, signature algorithms, optional ALPN, optional 23 and 57, and finally
      /// 41 or 35.
      /// </summary>
      private async Task<ByteBuffer2> BuildClientHelloAsync() {
         ByteBuffer2 output = BuildEmptyRecord(1);

         ClientHello hello = new ClientHello();
         hello.LegacyVersion = handshakeState.ClientVersion;
         hello.ClientRandom = handshakeState.ClientRandom;
         hello.SessionId = handshakeState.SessionId;
         hello.CipherSuites = clientCertTypes;
         hello.CompressionMethods = new byte[1];

         // The version list always begins with 772. Each of the four flag checks can append one
         // more entry after it.
         ObjectList versions = new ObjectList();
         versions.Add(772);
         if (HasCipherFlag()) versions.Add(771);
         if (HasKeyExchangeFlag()) versions.Add(770);
         if (HasHashFlag()) versions.Add(769);
         if (HasSignatureFlag()) versions.Add(KeyExchangeMask);
         TlsExtension supportedVersions = new TlsExtension();
         supportedVersions.SetSupportedVersions(versions);
         hello.Extensions.Add(supportedVersions);

         if ((sendSequence.Count == 0) || (receiveSequence.Count == 0)) {
            // Only populate the list the first time
            foreach (string groupName in StringUtil.Split(namedGroupsAll, ",", true, false)) {
               // Under LicenseChecker.IsRestricted, groups outside ClassicNamedGroups are skipped
               // entirely and appear in neither list.
               if (LicenseChecker.IsRestricted && !ClassicNamedGroups.Contains(groupName)) continue;
               int groupId = TlsConstants.GetNamedGroupId(groupName);
               receiveSequence.Add(groupId);
               
               // Every allowed group is advertised, but a key pair is only generated for groups in
               // namedGroupsShort. On a retry, it is generated only for the group in
               // handshakeState.SelectedGroup.
               bool sendKeyShare = namedGroupsShort.Contains(groupName);
               if (handshakeState.IsRetry) sendKeyShare = groupId == handshakeState.SelectedGroup;
               if (sendKeyShare) {
                  KeyAgreement agreement;
                  // The group id picks one of four agreement kinds: ECDH, ML-KEM, hybrid, or a
                  // direct agreement configured through ConfigureGroup. Each one generates its key
                  // material here.
                  if (ClientHandshake.IsEcdhGroup(groupId)) {
                      agreement = KeyAgreement.CreateGroup();
                      EcdhKeyExchange ecdh = (EcdhKeyExchange)agreement;
                      ecdh.SetNamedGroup(groupId, true);
                      ecdh.GeneratePeerKeyPair();
                  } else if (ClientHandshake.IsMlKemGroup(groupId)) {
                      agreement = KeyAgreement.CreateStandard();
                      MlKemKeyExchange mlKem = (MlKemKeyExchange)agreement;
                      mlKem.SetNamedGroup(groupId);
                      mlKem.GenerateKeyPair();
                  } else if (ClientHandshake.IsHybridGroup(groupId)) {
                      agreement = KeyAgreement.CreateAlternate();
                      HybridKeyExchange hybrid = (HybridKeyExchange)agreement;
                      hybrid.SetNamedGroup(groupId);
                      hybrid.GenerateKeyPairs();
                  } else {
                      agreement = KeyAgreement.CreateDirect();
                      agreement.ConfigureGroup(false, groupId, true);
                  }
                  sendSequence.Add(agreement);
               }
            }
         }

         TlsExtension supportedGroups = new TlsExtension();
         supportedGroups.SetSupportedGroups(receiveSequence);
         hello.Extensions.Add(supportedGroups);

         ObjectList keyShareIds = new ObjectList();
         ObjectList keyShareValues = new ObjectList();

         // Key share ids and public values are added pairwise in sendSequence order, so position n
         // in both lists describes the same agreement. Each public part is also passed to
         // DeriveSecretAsync with the "send keyshare pbk" label.
         for (int index = 0; index < sendSequence.Count; ++index) {
            KeyAgreement agreement = (KeyAgreement)sendSequence[index];
            byte[] publicPart = agreement.GetPaddedPublicPart();

            keyShareIds.Add(agreement.GetRequestedSize());
            keyShareValues.Add(publicPart);

            await DeriveSecretAsync("send keyshare pbk", publicPart).ConfigureAwait(false);
         }
         TlsExtension keyShare = new TlsExtension();
         keyShare.SetKeyShareList(keyShareIds, keyShareValues);
         hello.Extensions.Add(keyShare);

         // The cookie is echoed only on a retry that recorded one.
         if (handshakeState.IsRetry && handshakeState.Cookie != null) {
            TlsExtension cookie = new TlsExtension();
            cookie.SetCookie(handshakeState.Cookie);
            hello.Extensions.Add(cookie);
         }

         hello.Extensions.Add(new TlsExtension(45, new byte[]{1}, 1));

         // The server name extension is omitted when serverName fails IsValidHostName.
         if (ClientHandshake.IsValidHostName(serverName)) {
            TlsExtension serverNameExtension = new TlsExtension();
            serverNameExtension.SetServerName(serverName);
            hello.Extensions.Add(serverNameExtension);
         }

         TlsExtension signatureAlgorithms = new TlsExtension();
         signatureAlgorithms.SetSignatureAlgorithms(signatureSchemes);
         hello.Extensions.Add(signatureAlgorithms);

         if (!StringUtil.IsNullOrEmpty(applicationProtocol)) {
         TlsExtension alpn = new TlsExtension();
         alpn.SetAlpnProtocols(applicationProtocol);

         hello.Extensions.Add(alpn);
      }

         if (featureFlags.ExtendedMasterSecret) {
            hello.Extensions.Add(new TlsExtension(23, LicenseChecker.Empty));
         }

         if (hasExtensionData && exporterSecret != null) {
             hello.Extensions.Add(new TlsExtension(57, exporterSecret));
         }

         // The pre-shared-key body is written as the identities length, ticket length, ticket,
         // four-byte sequenceNumber, binders length, hash length byte and sendHash. For a 100-byte
         // ticket and a 32-byte hash, the lengths written are 106, 100, 33 and 32. Without a valid
         // ticket, extension 35 is sent with empty data instead.
         if (CanSendTicket() && applicationHandler.GetTicket().Length != 0 && applicationHandler.IsTicketValid()) {
             byte[] ticket = applicationHandler.GetTicket();
             ByteBuffer2 pskData = new ByteBuffer2();
             pskData.WriteUInt16(2+ticket.Length+4);
             pskData.WriteUInt16(ticket.Length);
             pskData.WriteBytes(ticket);
             pskData.WriteUInt32(sequenceNumber);
             pskData.WriteUInt16(1+sendHash.Length);
             pskData.WriteByte(sendHash.Length);
             pskData.WriteBytes(sendHash);
             hello.Extensions.Add(new TlsExtension(41, pskData.ToArray()));
         } else hello.Extensions.Add(new TlsExtension(35, LicenseChecker.Empty));

         output.WriteBytes(hello.ToBytes());

         return output;
      }

      /// <summary>
      /// Writes a text trace of one record only when extendedMasterSecret is set, and passes it to
      /// NotifyCloseAsync.
      /// </summary>
      private async Task LogRecordAsync(ByteBuffer2 record, ByteBuffer2 decrypted, bool outgoing) {
         if (extendedMasterSecret) {
            TextBuffer text = new TextBuffer();
            TextBuffer description = new TextBuffer();

            byte[] recordBytes = record.ToArray();
            byte[] decryptedBytes = decrypted != null ? decrypted.ToArray() : LicenseChecker.Empty;

            int contentType = recordBytes[0];

            if (contentType == 0x16) { // handshake
               // Byte 5 follows the five-byte record header, so for handshake records it is the
               // first handshake message's type byte.
               int messageType = recordBytes[5];

               switch (messageType) {
                  case 1:
                     description.Append("Handshake Protocol: Client Hello");
                     break;
                  case 2:
                     description.Append("Handshake Protocol: Server Hello");
                     break;
                  case 4:
                     description.Append("Handshake Protocol: New Session Ticket");
                     break;
                  case 5:
                     description.Append("Handshake Protocol: End of Early Data");
                     break;
                  case 8:
                     description.Append("Handshake Protocol: Encrypted Extensions");
                     break;
                  case 11:
                     description.Append("Handshake Protocol: Certificate");
                     break;
                  case 13:
                     description.Append("Handshake Protocol: Certificate Request");
                     break;
                  case 12:
                     description.Append("Handshake Protocol: Server Key Exchange");
                     break;
                  case 15:
                     description.Append("Handshake Protocol: Certificate Verify");
                     break;
                  case 14:
                     description.Append("Handshake Protocol: Server Hello Done");
                     break;
                  case 16:
                     description.Append("Handshake Protocol: Client Key Exchange");
                     break;
                  case 20:
                     description.Append("Handshake Protocol: Finished");
                     break;
                  case 0:
                     description.Append("Handshake Protocol: Hello Request");
                     break;
                  default:
                     description.Format("Handshake Protocol: Unknown (%d)", messageType);
                     break;
               }
            }else if (contentType == ClosingState) { // ccs
               description.Append("ChangeCipherSpecProtocol: ChangeCipherSpec");
            }else if (contentType == 0x15) { // alert
               description.Append("Alert");
            }else if (contentType == 0x17) { // app data
               description.Append("Application Data Protocol: Application Data");
            }else{
               description.Format("Unknown SSL Content Type (%d)", contentType);
            }

            // The size shown is the decrypted length when decrypted bytes exist, otherwise the raw
            // record length.
            text.Format("[TLS] %s %s (%d bytes)\r\n", outgoing ? "Outgoing" : "Incoming", description.GetText(), (decryptedBytes.Length != 0) ? decryptedBytes.Length : recordBytes.Length);

            // When decrypted data is given, its hex dump comes first, then a separator line, then
            // the raw record's hex dump.
            if (decrypted != null) {
               text.AppendHex(decryptedBytes);
               text.AppendFormat("\r\n-----Decrypted (%d bytes)-----\r\n", recordBytes.Length);
            }
            text.AppendHex(recordBytes);
            await NotifyCloseAsync(text.GetText()).ConfigureAwait(false);
         }
      }
      #endregion
   }
}
