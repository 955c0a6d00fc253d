/*
 * Parses one handshake message from the reader and hands its body to the matching handler. It
 * saves the start position, reads a one-byte type and a three-byte body length, then switches on
 * the type; each handler reads the body from the reader's current position. Most cases also pass
 * the whole message span to WriteHeartbeat and, when compressionEnabled is set, log that span
 * under a label, but the order of these calls differs per case. Some cases choose between two
 * handlers using HasAeadFlag or the TLS 1.3 check on handshakeState.Version. The type 20 case
 * moves session state forward using the shared flags sessionResumed, strictChecking and
 * closeNotified.
 */
namespace TlsHandshake {
  partial class ClientHandshake {
    private async global::System.Threading.Tasks.Task ProcessHandshakeMessageAsync(ByteBuffer2 Reader) {
      int fieldA;
      byte fieldB;
      int fieldC;
      int fieldD;
      // The start is saved before the header is read, so GetRange and WriteHeartbeat cover the
      // header bytes as well as the body.
      fieldA = Reader.GetPosition();
      fieldB = Reader.ReadUInt8();
      fieldC = Reader.ReadUInt24();
      // Span including the four header bytes (one type byte plus three length bytes); for example,
      // a body length of 40 gives 44.
      fieldD = fieldC + 4;

      switch (fieldB) {
        case 0:
          await FlushPendingAsync(Reader, fieldC).ConfigureAwait(false);
          break;
        case 1:
          await NotifyCloseAsync("ClientHello message received").ConfigureAwait(false);
          // A new output buffer is created unless the session is resumed and handshakeState is
          // non-null with RetryRequested set; only in that case is the existing buffer kept.
          if (!sessionResumed || (handshakeState == null || !handshakeState.RetryRequested)) {
            outputBuffer = new ByteBuffer2();
          }
          WriteHeartbeat(fieldB, Reader, fieldA, fieldD);
          if (compressionEnabled) {
            await LogMessageAsync("ClientHello", Reader.GetRange(fieldA, fieldD)).ConfigureAwait(false);
          }
          if (HasAeadFlag()) {
            await ApplyOptionAsync(Reader, fieldC).ConfigureAwait(false);
          } else {
            await ProcessChunkAsync(Reader, fieldC).ConfigureAwait(false);
          }
          break;
        case 2:
          if (compressionEnabled) {
            await LogMessageAsync("ServerHello", Reader.GetRange(fieldA, fieldD)).ConfigureAwait(false);
          }
          WriteHeartbeat(fieldB, Reader, fieldA, fieldD);
          if (HasAeadFlag()) {
            await WriteBlockAsync(Reader, fieldC).ConfigureAwait(false);
          } else {
            await ReadBlockAsync(Reader, fieldC).ConfigureAwait(false);
          }
          break;
        case 4:
          if (compressionEnabled) {
            await LogMessageAsync("NEW_SESSION_TICKET", Reader.GetRange(fieldA, fieldD)).ConfigureAwait(false);
          }
          // When sessionResumed is set, this message's span is not passed to WriteHeartbeat.
          if (!sessionResumed) {
            WriteHeartbeat(fieldB, Reader, fieldA, fieldD);
          }
          // The value returned is compared with the declared body length, and any mismatch sends
          // alert 50. No exception is thrown here, so the case still ends normally.
          if (ProcessFinishedMessage(Reader, sessionResumed) != fieldC)
            await SendAlertAsync(50, "Invalid NEW_SESSION_TICKET length.").ConfigureAwait(false);
          break;
        case 8:
          if (compressionEnabled) {
            await LogMessageAsync("EncryptedExtensions", Reader.GetRange(fieldA, fieldD)).ConfigureAwait(false);
          }
          WriteHeartbeat(fieldB, Reader, fieldA, fieldD);
          // Same length check as the ticket case: the awaited count must equal the declared body
          // length.
          if (await ReadLengthAsync(Reader).ConfigureAwait(false) != fieldC)
            await SendAlertAsync(50, "Invalid Encrypted Extensions length.").ConfigureAwait(false);
          break;
        case 11:
          if (compressionEnabled) {
            await LogMessageAsync("CERTIFICATE", Reader.GetRange(fieldA, fieldD)).ConfigureAwait(false);
          }
          WriteHeartbeat(fieldB, Reader, fieldA, fieldD);
          // handshakeState must already be non-null when this case runs, as it must for types 13,
          // 15 and 20.
          if (HandshakeState.IsTls13(handshakeState.Version))
            await HandleErrorAsync(Reader, fieldC).ConfigureAwait(false);
          else
            await HandleResultAsync(Reader, fieldC).ConfigureAwait(false);
          break;
        case 12:
          WriteHeartbeat(fieldB, Reader, fieldA, fieldD);
          await ReplyAsync(Reader, fieldC).ConfigureAwait(false);
          break;
        case 13:
          WriteHeartbeat(fieldB, Reader, fieldA, fieldD);
          if (HandshakeState.IsTls13(handshakeState.Version))
            await DispatchAsync(Reader, fieldC).ConfigureAwait(false);
          else
            await ResetAsync(Reader, fieldC).ConfigureAwait(false);
          break;
        case 15:
          if (compressionEnabled) {
            await LogMessageAsync("CERTIFICATE_VERIFY", Reader.GetRange(fieldA, fieldD)).ConfigureAwait(false);
          }
          if (HandshakeState.IsTls13(handshakeState.Version))
            await CloseAsync(Reader, fieldC).ConfigureAwait(false);
          else
            await NegotiateAsync(Reader, fieldC).ConfigureAwait(false);
          // Unlike most cases, the span goes to WriteHeartbeat only after the handler has read the
          // body.
          WriteHeartbeat(fieldB, Reader, fieldA, fieldD);
          break;
        case 14:
          WriteHeartbeat(fieldB, Reader, fieldA, fieldD);
          await DelayAsync(fieldC).ConfigureAwait(false);
          break;
        case 16:
          WriteHeartbeat(fieldB, Reader, fieldA, fieldD);
          await SendFrameAsync(Reader, fieldC).ConfigureAwait(false);
          // The key exchange is completed only after SendFrameAsync has read this message's body.
          await FinishKeyExchangeAsync(handshakeState).ConfigureAwait(false);
          break;
        case 5:
          if (compressionEnabled) {
            await LogMessageAsync("EndOfEarlyData", Reader.GetRange(fieldA, fieldD)).ConfigureAwait(false);
          }
          WriteHeartbeat(fieldB, Reader, fieldA, fieldD);
          await SendBufferAsync(Reader).ConfigureAwait(false);
          break;
        case 20:
          if (compressionEnabled) {
            await LogMessageAsync("FINISHED", Reader.GetRange(fieldA, fieldD)).ConfigureAwait(false);
          }
          // As with type 15, the handler reads the body before the span goes to WriteHeartbeat.
          await SendChannelAsync(Reader, fieldC).ConfigureAwait(false);
          WriteHeartbeat(fieldB, Reader, fieldA, fieldD);
          if (sessionResumed) {
            // For an abbreviated resumed handshake, SetFlagAsync(false) runs first, then the
            // ticket steps if required, then UpdateStateAsync. SyncState runs for every resumed
            // session.
            if (handshakeState.IsAbbreviated) {
              await SetFlagAsync(false).ConfigureAwait(false);
              if (handshakeState.RequiresTicket) {
                await StartSessionAsync().ConfigureAwait(false);
                await RefreshAsync().ConfigureAwait(false);
              }
              await UpdateStateAsync(handshakeState).ConfigureAwait(false);
            }
            SyncState(handshakeState);
          } else if (strictChecking && closeNotified || !strictChecking && !closeNotified) {
            await ResumeAsync().ConfigureAwait(false);
            await UpdateStateAsync(handshakeState).ConfigureAwait(false);
          }
          // Runs for every message of this type, whichever branch was taken above.
          await KeepAliveAsync().ConfigureAwait(false);
          // Only resumed sessions whose handshake is not abbreviated send
          // SendKeyUpdateAsync(true).
          if (sessionResumed && !handshakeState.IsAbbreviated) {
            await SendKeyUpdateAsync(true).ConfigureAwait(false);
          }
          break;
        default:
          // An unknown type only triggers NotifyCloseAsync with the numeric type; the body is not
          // read here and nothing is thrown.
          await NotifyCloseAsync("Unexpected Handshake message: " + fieldB.ToString()).ConfigureAwait(false);
          break;
      }
    }
  }
}
