/*
 * Forwards session events to the listener and returns without doing anything when no listener is
 * set; the two Fire methods without a token parameter pass CurrentCancellationToken() instead.
 * Transfer events add a percentage that the Segments entry for the file index computes from the
 * offset. The private helpers send a server command, then parse ResponseText, and cache what they
 * find in timestamp, messageIndex and lastResponse so that later calls can reuse it without
 * another round trip.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
	internal partial class Pop3Session : TransferSession, IMailSession {
      public async Task FireMessageList(int index, string message) {
         if (listener == null) {
            return;
         }
         await listener.FireMessageList(index, message, 0, CurrentCancellationToken()).ConfigureAwait(false);
      }

      public async Task FireError(int errorCode, string errorText, CancellationToken token) {
         if (listener == null) {
            return;
         }
         await listener.FireError(errorCode, errorText, token).ConfigureAwait(false);
      }

      public async Task FireLaunchBrowser(string[] executables, string[] arguments, CancellationToken token) {
         if (listener == null) {
            return;
         }
         await listener.FireLaunchBrowser(executables, arguments, token).ConfigureAwait(false);
      }

      public async Task FireLog(int logKind, string message, string detail, CancellationToken token) {
         if (listener == null) {
            return;
         }
         await listener.FireLog(logKind, message, detail, token).ConfigureAwait(false);
      }

      public async Task FireSSLServerAuthentication(byte[] certificate, string hostName, string subject, string issuer, bool[] flags, CancellationToken token) {
         if (listener == null) {
            return;
         }
         await listener.FireSSLServerAuthentication(certificate, hostName, subject, issuer, flags, token).ConfigureAwait(false);
      }

      public async Task FireSSLStatus(string status, CancellationToken token) {
         if (listener == null) {
            return;
         }
         await listener.FireSSLStatus(status, token).ConfigureAwait(false);
      }

      public async Task FirePITrail(int trailIndex, string trail, CancellationToken token) {
         if (listener == null) {
            return;
         }
         await listener.FirePITrail(trailIndex, trail, token).ConfigureAwait(false);
      }

      public async Task FireStartTransfer(int transferId, CancellationToken token) {
         if (listener == null) {
            return;
         }
         await listener.FireStartTransfer(transferId, token).ConfigureAwait(false);
      }

      public async Task FireTransfer(int fileIndex, long offset, byte[] data, bool overwrite) {
         if (listener == null) {
            return;
         }
         // fileIndex must be a valid index into Segments, or the indexer throws before the
         // listener is reached; the overwrite flag is passed on unchanged.
         await listener.FireTransfer(fileIndex, offset, Segments[fileIndex].PercentOf(offset), data, overwrite, CurrentCancellationToken()).ConfigureAwait(false);
      }

      public async Task FireTransfer(int fileIndex, long offset, byte[] payload, CancellationToken token) {
         if (listener == null) {
            return;
         }
         // The overload that takes a token always reports overwrite as false.
         await listener.FireTransfer(fileIndex, offset, Segments[fileIndex].PercentOf(offset), payload, false, token).ConfigureAwait(false);
      }

      private async Task ExtractTag() {
         await SendAuthAsync(null).ConfigureAwait(false);
         // If ResponseText contains no '<', timestamp keeps its earlier value.
         int index = ResponseText.IndexOf("<", StringComparison.Ordinal);
         if (index > -1) {
            timestamp = StringUtil.Rest(ResponseText, index);
         }
      }

      private async Task<int> ParseCode() {
         // When disconnected, this returns 0 without fetching and leaves the cached value alone.
         if (!IsConnected()) {
            return 0;
         }
         // Zero means the value has not been fetched yet, so a parsed value of 0 leads to another
         // fetch on every call.
         if (messageIndex == 0) {
            try {
               await RetrieveMessageAsync(MessageKind10).ConfigureAwait(false);
               // The search for a space starts at position 4, past the leading status token. For
               // the text "+OK 3 120", it finds the space at 5, so "120" is parsed. If no space is
               // found, -1 + 1 gives 0 and the whole text is parsed.
               messageIndex = int.Parse(StringUtil.Rest(ResponseText, ResponseText.IndexOf(' ', 4) + 1));
            }
            catch (Exception ex) {
               // After an error, messageIndex stays 0 and 0 is returned.
               await HandleErrorAsync(new MailException(ex)).ConfigureAwait(false);
            }
         }
         return messageIndex;
      }

      private async Task<string> ParseText() {
         if (!IsConnected()) {
            return "";
         }
         // Null marks the value as not fetched yet; an empty string that was parsed is cached like
         // any other value.
         if (lastResponse == null) {
            try {
               await RetrieveMessageAsync(MessageKind11).ConfigureAwait(false);
               lastResponse = StringUtil.Rest(ResponseText, ResponseText.IndexOf(' ', 4) + 1);
            }
            catch (Exception ex) {
               await HandleErrorAsync(new MailException(ex)).ConfigureAwait(false);
               // lastResponse stays null here, so the next call tries the fetch again.
               return "";
            }
         }
         return lastResponse;
      }
	}
}
