/*
 * Sends data over the tunnel's transport in bounded chunks, completes the handshake step that
 * follows connecting, and runs a periodic poll. FinishHandshakeAsync turns transport auto-receive
 * off while it waits, then either takes an early exit to the next handshake stage or applies
 * engine settings and restores auto-receive from keepAlive. Errors are reported through
 * ReportExceptionAsync.
 */
using System;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
  internal partial class ProxyTunnel : ExpectSession, ISslEvents {
    private async Task ReadRangeAsync(byte[] buffer, int offset, int count, int chunkSize, int flags) {
      // The connection state is checked before every chunk, so a drop mid-send throws between
      // chunks. For example, count 10 with chunkSize 4 sends 4, 4, then 2.
      while(count > 0) {
      if (state != 2) {
        throw new MailException(ErrorCode1117, "Action impossible while not connected.");

      }

      int chunk = count > chunkSize ? chunkSize : count;
      await Transport2.SendTrackedAsync(buffer, offset, chunk, flags).ConfigureAwait(false);
      offset += chunk;

      count -= chunk;
      } 
    }

    internal async Task FinishHandshakeAsync() {
      try {
      try {
      await Transport2.ApplyAutoReceiveAsync(false).ConfigureAwait(false);
          bool ready = true;
          // Uses 20 when no activity has been recorded yet. A positive GetRetryCount2() overrides
          // either value.
          int timeout = (LastActivityTicks == 0) ? 20 : Timeout;
          if ((GetRetryCount2() > 0))
            timeout = GetRetryCount2();

        switch (SecurityMode) {
          case 1:
            ready = await WaitForDataAsync(timeout).ConfigureAwait(false);
            break;
          case 2:
            switch (HandshakeState) {
              case 0:
                break;

              case 2:
                ready = await WaitForDataAsync(timeout).ConfigureAwait(false);
                break;
              case 1:
                // Advances to stage 2 and re-enables auto-receive. The return skips the settings
                // and report below, but the finally still clears isVerified.
                HandshakeState = 2;
                Transport2.SetDelimiter(LicenseChecker.Empty);
                await Transport2.ApplyAutoReceiveAsync(true).ConfigureAwait(false);
                return;

            }

            break;
          case 3:
            break;
        }
        if(ready)
          {
            ApplyEngineSettings();
            // A null report signals success. The catch reports LastError, or the wrapped exception
            // if that is null.
            await ReportExceptionAsync(null).ConfigureAwait(false);
            await Transport2.ApplyAutoReceiveAsync(keepAlive).ConfigureAwait(false);
          }

      } catch (Exception ex) {
        OnError(ex);
        MailException error = LastError;
        await ReportExceptionAsync((error != null) ? error : new MailException(ex)).ConfigureAwait(false);
        // Failures from this call are swallowed so the original error stays the one reported.
        try{
          await Transport2.ConnectInternalAsync(false, false).ConfigureAwait(false);
        } catch (MailException) {
        }
      }

      }
      finally {
        isVerified = false;
      }

    }

    internal async Task PollAsync(int timeout) {
      await DelayAsync3(timeout).ConfigureAwait(false);
      if(BufferTimeout > 0) {
      if (LastBufferTicks > 0) {
        if (IsConnected3()) {
          // Fires once BufferTimeout, scaled to ticks, has passed since LastBufferTicks.
          if (LastBufferTicks + BufferTimeout * TimeoutInMilliseconds - Clock.GetTicks() <= 0) {
            await ConnectInternalAsync(false, false).ConfigureAwait(false);

          }

        }

      }

      }


      if (Transport2 != null)
      await Transport2.WaitForReplyAsync(timeout).ConfigureAwait(false);

    }

    internal async Task PrepareWindowAsync(int size) {
      await SetWindowAsync(size).ConfigureAwait(false);
      // Issues a zero-count write when not ready.
      if (!isReady)
      await WriteBufferAsync(LicenseChecker.Empty, 0, 0, false).ConfigureAwait(false);
    }

  }

}
