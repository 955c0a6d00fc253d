/*
 * Adds leveled logging and lifecycle helpers to the connection. The log methods check the
 * configured level before passing a message on. The other methods prepare the connection, tear it
 * down, and apply the peer's transport parameters to flow control, the idle timeout (stored in
 * lastAckedPacket) and stream limits.
 */
using System.Threading.Tasks;

namespace TlsHandshake {
   internal partial class QuicConnection : AsyncDataChannel {

      internal async Task LogDebugAsync(string message) {
         // Debug needs level 3 or more, verbose 2 and info 1, so level 0 silences all three.
         if (GetLogLevel() < 3) {
            return;
         }
         await SendTextAsync(3, message, "DEBUG").ConfigureAwait(false);
      }

      /// <summary>
      /// Errors skip the level check and go out through two calls, the second with an ERROR prefix.
      /// </summary>
      internal async Task LogErrorAsync(int level, string message) {
         await SendPageAsync(level, message, GetCancellationToken()).ConfigureAwait(false);
         await SendNewConnectionIdAsync("ERROR: " + message).ConfigureAwait(false);
      }

      internal async Task LogInfoAsync(string message) {
         if (GetLogLevel() < 1) {
            return;
         }
         await SendTextAsync(1, message, "INFO").ConfigureAwait(false);
      }

      internal async Task LogVerboseAsync(string message) {
         if (GetLogLevel() < 2) {
            return;
         }
         await SendTextAsync(2, message, "VERB").ConfigureAwait(false);
      }

      internal async Task EnsureReadyAsync() {
         await SendAsync(2).ConfigureAwait(false);
         if (!IsBidiStreamAllowed()) {
            await DrainAsync().ConfigureAwait(false);
         }
      }

      internal async Task ShutdownAsync() {
         // The flag and the empty queues are set before the awaited close begins.
         handshakeComplete = true;
         sendQueue.Clear();
         receiveQueue.Clear();
         await CloseAsync(1).ConfigureAwait(false);
      }

      internal async Task ExchangeParametersAsync() {
         frameReader = connectionIds.GetPeerParameters();
         await SendHandshakeDoneAsync("Transport Parameter (Peer): " + frameReader.ToString()).ConfigureAwait(false);
         await flowController.SetPeerMaxDataAsync(frameReader.InitialMaxData).ConfigureAwait(false);

         // When either side is nonzero the smaller value wins, so 30000 and 60000 give 30000; both
         // zero gives 0.
         if (frameReader.MaxIdleTimeout != 0 || peerSettings.MaxIdleTimeout != 0) {
            lastAckedPacket = frameReader.MaxIdleTimeout < peerSettings.MaxIdleTimeout ? frameReader.MaxIdleTimeout : peerSettings.MaxIdleTimeout;
         } else {
            lastAckedPacket = 0L;
         }

         // Local limits come from peerSettings, and peer limits from the parameters read above.
         requestTracker.SetLocalMaxBidiStreams(peerSettings.InitialMaxStreamsBidi);
         requestTracker.SetLocalMaxUniStreams(peerSettings.InitialMaxStreamsUni);
         requestTracker.SetPeerMaxBidiStreams(frameReader.InitialMaxStreamsBidi);
         requestTracker.SetPeerMaxUniStreams(frameReader.InitialMaxStreamsUni);
      }
   }
}
