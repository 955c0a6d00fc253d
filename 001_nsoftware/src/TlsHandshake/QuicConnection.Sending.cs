/*
 * Sends packets and drives the loop that decides what to send next. SendPacketAsync writes a frame
 * into the shared sendBuffer and records it with packetNumbers. It then passes the bytes to
 * ReadAsync, or to SendCoreAsync with a retry on one error code. WritePacketAsync builds a
 * RetryPacket carrying a token and sends it the same way. RunLoopAsync runs timers, acks and
 * per-level sends until connectionState is zero. StopSenderThreadAsync zeroes that state, then
 * awaits StartAsync until the loop's finally block clears receiveThread and closing.
 */
using System;

namespace TlsHandshake{
  internal partial class QuicConnection{
    private async System.Threading.Tasks.Task SendPacketAsync(PacketFrame packet) {
      try {
        // Reset first so the buffer holds only this packet's bytes, because sendBuffer is reused
        // by every call.
        sendBuffer.Reset();
        packet.WriteContent(sendBuffer, connectionIds);
        // The packet is recorded after its bytes are written but before they are transmitted.
        await packetNumbers.AddAsync(packet).ConfigureAwait(continueOnCapturedContext: false);

        if (GetLogLevel() >= 2) {
          await SendHandshakeDoneAsync("==>" + packet.ToString()).ConfigureAwait(continueOnCapturedContext: false);
        }

        // In this mode the bytes are copied out with ToArray and passed to ReadAsync instead of
        // SendCoreAsync.
        if (IsUniStreamAllowed()) {
          byte[] data = sendBuffer.ToArray();
          await ReadAsync(data, 0, data.Length).ConfigureAwait(continueOnCapturedContext: false);
        }
        else {
          while (true) {
            try {
              // Keeps awaiting StartAsync until migrationEnabled is true, then sends the first
              // GetLength bytes of the underlying buffer.
              while (!migrationEnabled) {
                await StartAsync();
              }
              await SendCoreAsync(sendBuffer.GetBuffer(), 0, sendBuffer.GetLength());
              break;
            }
            catch (MailException ex) {
              // This code clears migrationEnabled, so the next pass waits again and then resends.
              // Any other code is rethrown to the outer catch.
              if (ex.GetErrorCode() == ReservedFrameType) {
                migrationEnabled = false;
              }
              else {
                throw;
              }
            }
          }
        }

        // Only when lastAckSequence is positive and the packet is ack-eliciting is the send time
        // stored and the counter zeroed.
        if (lastAckSequence > 0 && packet.ContainsAckEliciting()) {
          lastReceivedPacket = Common.Clock.GetTickCount();
          lastAckSequence = 0;
        }
      }
      catch (System.Exception) {
        // Failures end here and are reported with code 508, so callers never see an exception.
        await SendPageAsync(508, "Failed to send packet.", GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
      }
    }

    private async System.Threading.Tasks.Task WritePacketAsync() {
      if (!IsUniStreamAllowed()) {
        return;
      }
      var retry = new RetryPacket(maxStreamsBidi);
      retry.SetDestinationConnectionId(bufferPool.GetDestinationId());
      retry.SetSourceConnectionId(bufferPool.GetSourceId());
      // The token combines the remote host address, the original destination id and the source id.
      byte[] token = Codec.SerializeRecord(true, GetRemoteHostAddress(), bufferPool.GetOriginalDestinationId(), bufferPool.GetSourceId());
      retry.SetToken(token);
      await SendPacketAsync(retry).ConfigureAwait(continueOnCapturedContext: false);
    }

    private async System.Threading.Tasks.Task RunLoopAsync() {
      try {
        while (connectionState != 0) {
          FlushPendingFrames();
          await ProcessTimersAsync().ConfigureAwait(continueOnCapturedContext: false);
          await ProcessAckAsync().ConfigureAwait(continueOnCapturedContext: false);

          bool sent = false;
          // Code 0 tries levels 0, 1, then 2 or the handshake step, stopping at the first send.
          // Codes 1 to 3 select levels 0 to 2 with the flag set. Other values send nothing.
          switch (closeErrorCode) {
            case 0:
              sent = await WaitForPacketAsync(0, false).ConfigureAwait(continueOnCapturedContext: false);
              if (!sent) {
                sent = await WaitForPacketAsync(1, false).ConfigureAwait(continueOnCapturedContext: false);
              }
              if (handshakeComplete) {
                if (!sent) {
                  sent = await WaitForPacketAsync(2, false).ConfigureAwait(continueOnCapturedContext: false);
                }
              }
              else {
                if (!sent) {
                  sent = await WaitForHandshakeAsync().ConfigureAwait(continueOnCapturedContext: false);
                }
              }
              break;
            case 1:
              sent = await WaitForPacketAsync(0, true).ConfigureAwait(continueOnCapturedContext: false);
              break;
            case 2:
              sent = await WaitForPacketAsync(1, true).ConfigureAwait(continueOnCapturedContext: false);
              break;
            case 3:
              sent = await WaitForPacketAsync(2, true).ConfigureAwait(continueOnCapturedContext: false);
              break;
          }
          // Cleared on every pass, so a close code affects only one iteration.
          closeErrorCode = 0;

          if (!sent && lastAckedPacket > 0 && lastReceivedPacket > 0 && keepAliveEnabled) {
            // Example: 5000 + 10000 - 14500 gives 500, which lies between 0 and 1000, so a level-2
            // packet is sent.
            long remaining = lastAckedPacket + lastReceivedPacket - Common.Clock.GetTickCount();
            if (remaining > 0 && remaining < 1000) {
              sent = await WaitForPacketAsync(2, true).ConfigureAwait(continueOnCapturedContext: false);
            }
          }

          if (!sent) {
            // With nothing sent, the loop pauses for the ack delay, or only yields when that delay
            // is zero.
            int delay = GetAckDelayMs();
            if (delay > 0) {
              await NetworkHelpers.DelayAsync(delayHandle, delay).ConfigureAwait(continueOnCapturedContext: false);
            }
            else {
              await System.Threading.Tasks.Task.Yield();
            }
          }
        }

        await SendPingAsync("Sender thread exited.").ConfigureAwait(continueOnCapturedContext: false);
      }
      catch (Exception ex) {
        // Errors are turned into an error code and close the connection instead of propagating.
        await CloseWithErrorAsync(MailException.ErrorCodeOf(ex), "Sender loop failed: " + MailException.GetMessage(ex)).ConfigureAwait(continueOnCapturedContext: false);
      }
      finally {
        // Clearing both fields ends the wait loops in StopSenderThreadAsync.
        receiveThread = null;
        closing = false;
      }
    }

    private async System.Threading.Tasks.Task FlushAsync(bool hasPending) {
      if (hasPending) {
        await SendCloseAsync(GetRequestedRemoteHost(), GetRemotePort()).ConfigureAwait(continueOnCapturedContext: false);
      }
      else {
        await StartSendLoopAsync().ConfigureAwait(continueOnCapturedContext: false);
      }
    }

    private async System.Threading.Tasks.Task StopSenderThreadAsync() {
      // A zero state makes RunLoopAsync leave its loop on its next check.
      connectionState = 0;
      while (receiveThread != null) {
        await StartAsync().ConfigureAwait(continueOnCapturedContext: false);
      }
      while (closing) {
        await StartAsync();
      }
    }
  }
}
