/*
 * Handles the client side's handshake event callbacks, the sending of application data and the
 * derivation of session keys. Server-authentication and status events go to keyShareState only
 * when it is set. Without it, authentication counts as accepted and status is dropped.
 * GenerateMasterSecretAsync stores the master secret on handshakeState, and ExpandKeysAsync reads
 * it from there to cut a PRF key block into keys and IVs. SendApplicationDataAsync and
 * DrainPendingPlaintextAsync may both call FinishHandshakeAsync while they move data.
 */
using System;
namespace TlsHandshake {

    internal partial class ClientHandshake : HandshakeBase, ITlsConnection {

        /// <summary>
        /// Returns whatever verdict the handler leaves in authorizations[0]. With no keyShareState
        /// it accepts without raising the event.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> FireServerAuthenticationAsync(uint alertCode, string message, byte[] certificate, Certificate2 certificateContext) {
            if (keyShareState == null)
                return true;
            // A resumed session reports the group name from the existing security parameters. A
            // fresh session reports the key exchange of the pending cipher suite.
            NetworkHelpers.SyncSet(extensionsTable, "SSLNegotiatedKeyExchange", sessionResumed ? TlsConstants.GroupName(securityParameters.KeyExchange.GetId()) : handshakeState.PendingCipher.Suite.KeyExchangeName());

            // The one-element array lets the handler overwrite the verdict. It starts true only
            // when the alert code equals NoError.
            bool[] authorizations = { alertCode == TlsConstants.NoError };
            // A nonzero code is put in brackets in front of the message, so the handler sees both.
            if (alertCode != TlsConstants.NoError)
                message = "[" + StringUtil.FormatCode((int)alertCode) + "] " + message;
            await keyShareState.FireSSLServerAuthentication(certificate, certificateContext.GetKeyName(), certificateContext.GetIssuer(), message, authorizations, GetCancellationToken()).ConfigureAwait(false);
            return authorizations[0];
        }

        private async System.Threading.Tasks.Task FireStatusAsync(string status) {
            if(keyShareState != null)
                await keyShareState.FireSSLStatus(status, GetCancellationToken()).ConfigureAwait(false);
        }

        private async System.Threading.Tasks.Task DrainPendingPlaintextAsync() {
            if (handshakeMessage != null && pendingPlaintext != null) {
                // Loops until pendingPlaintext is full. A zero-byte read triggers
                // FinishHandshakeAsync before the next read.
                for (int written = 0; written < pendingPlaintext.Length;) {
                    int read = await ReadApplicationDataAsync(pendingPlaintext, written, pendingPlaintext.Length - written).ConfigureAwait(false);
                    written += read;
                    if (read == 0)
                        await FinishHandshakeAsync().ConfigureAwait(false);
                }
            }
        }
        private async System.Threading.Tasks.Task SendApplicationDataAsync(byte[] payload, int offset, int messageType, int totalLength) {
            int remaining = totalLength;
            while (remaining > 0) {
                // Data is sent in fragments of at most FragmentBufferSize. For example, with 16384
                // and a totalLength of 40000, the chunks are 16384, 16384 and 7232.
                int chunkLength = System.Math.Min(FragmentBufferSize, remaining);
                // Every chunk waits for the handshake to complete, but the wait stops once the
                // connection is no longer open.
                while (IsConnectionOpen() && !handshakeDone)
                    await FinishHandshakeAsync().ConfigureAwait(false);
                // Content type 23 is the TLS application_data record type.
                await SendEncryptedRecordAsync(23, securityParameters.Version, payload, offset, chunkLength).ConfigureAwait(false);
                // For type 2, a copy of each sent chunk is also written to handshakeMessage. For
                // type 3, null is written instead.
                if(messageType == 2 && handshakeMessage != null) {
                    byte[] chunk = StringUtil.Copy(payload, offset, chunkLength);
                    handshakeMessage.Write(chunk);
                }
                else if(messageType == 3 && handshakeMessage != null) {
                    handshakeMessage.Write(null);
                }

                offset += chunkLength;
                remaining -= chunkLength;
            }
        }
        private async System.Threading.Tasks.Task ExpandKeysAsync(HandshakeState context) {
            byte[] masterSecret = context.MasterSecret;
            var cipherSpec = context.PendingCipher.Suite;
            // For SSL 3.0 the label differs. The seed puts the server random before the client
            // random.
            var label = context.IsSsl3() ? LicenseChecker.Empty : TlsConstants.KeyExpansionLabel;
            var seed = TlsConstants.Concat(context.ServerRandom, context.ClientRandom);
            byte[] keyBlock;
            if (cipherSpec.IsAead()) {
                // Each side gets four bytes of fixed IV. For example, a KeyLength of 16 gives a
                // 40-byte block, read as client key, server key, client IV and server IV, in that
                // order.
                keyBlock = context.Prf(masterSecret, label, seed, 2 * (cipherSpec.KeyLength() + 4));
                await LogSecretAsync("Key Block", keyBlock).ConfigureAwait(false);
                ByteBuffer2 aeadReader = new ByteBuffer2(keyBlock);
                byte[] clientKey = aeadReader.Read(cipherSpec.KeyLength());
                byte[] serverKey = aeadReader.Read(cipherSpec.KeyLength());
                byte[] clientFixedIv = aeadReader.Read(4);
                byte[] serverFixedIv = aeadReader.Read(4);
                context.SetClientWriteKeys(clientKey, LicenseChecker.Empty);
                context.SetServerWriteKeys(serverKey, LicenseChecker.Empty);
                context.SetFixedIvs(clientFixedIv, serverFixedIv);
            }
            else {
                // The fixed 256 bytes cover the reads below. For example, a 20-byte MAC, 16-byte
                // key and 16-byte IV use 104 bytes. The reads must stay in order: MAC keys, then
                // encryption keys, then IVs.
                keyBlock = context.Prf(masterSecret, label, seed, 256);
                await LogSecretAsync("Key Block", keyBlock).ConfigureAwait(false);
                ByteBuffer2 reader = new ByteBuffer2(keyBlock);
                byte[] clientMacKey = reader.Read(cipherSpec.MacLength());
                byte[] serverMacKey = reader.Read(cipherSpec.MacLength());
                await LogSecretAsync("Client MAC Key", clientMacKey).ConfigureAwait(false);
                await LogSecretAsync("Server MAC Key", serverMacKey).ConfigureAwait(false);

                byte[] clientEncKey = reader.Read(cipherSpec.KeyLength());
                byte[] serverEncKey = reader.Read(cipherSpec.KeyLength());
                // Export suites shorten each key by PRF with a seed that puts the client random
                // first. They also take IVs from a separate PRF block, which is why reader is
                // replaced.
                if (cipherSpec.IsExport()) {
                    var exportSeed = TlsConstants.Concat(context.ClientRandom, context.ServerRandom);
                    clientEncKey = context.Prf(clientEncKey, TlsConstants.ClientWriteKeyLabel, exportSeed, cipherSpec.ExportKeyLength());
                    serverEncKey = context.Prf(serverEncKey, TlsConstants.ServerWriteKeyLabel, exportSeed, cipherSpec.ExportKeyLength());
                    reader = new ByteBuffer2(context.Prf(LicenseChecker.Empty, TlsConstants.IvBlockLabel, exportSeed, 2 * cipherSpec.IvLength()));
                }
                byte[] clientIv = reader.Read(cipherSpec.IvLength());
                byte[] serverIv = reader.Read(cipherSpec.IvLength());

                await LogSecretAsync("Client Encryption Key", clientEncKey).ConfigureAwait(false);
                await LogSecretAsync("Server Encryption Key", serverEncKey).ConfigureAwait(false);
                await LogSecretAsync("Client IV", clientIv).ConfigureAwait(false);
                await LogSecretAsync("server IV", serverIv).ConfigureAwait(false);
                context.SetMacKeys(clientMacKey, serverMacKey);
                context.SetClientWriteKeys(clientEncKey, clientIv);
                context.SetServerWriteKeys(serverEncKey, serverIv);
            }
        }

        private async System.Threading.Tasks.Task GenerateMasterSecretAsync(byte[] preMasterSecret) {
            await LogSecretAsync("pre-master-secret", preMasterSecret).ConfigureAwait(false);

            var context = handshakeState;
            // Uses the extended derivation when it was negotiated, else the standard one.
            // ExpandKeysAsync later reads this MasterSecret from the context.
            context.MasterSecret = handshakeState.UsesExtendedMasterSecret() ? await DeriveExtendedMasterSecretAsync(preMasterSecret).ConfigureAwait(false) : await DeriveMasterSecretAsync(preMasterSecret).ConfigureAwait(false);
            // A key-log line pairing the client random with the master secret is written only when
            // trustedCaPath is non-empty.
            if (trustedCaPath.Length > 0)
                WriteKeyLog("CLIENT_RANDOM", handshakeState.ClientRandom, handshakeState.MasterSecret);
            await LogSecretAsync("master-secret", handshakeState.MasterSecret).ConfigureAwait(false);
            await NotifyCloseAsync("Master Secret Key generated").ConfigureAwait(false);
        }
    }
}
