/*
 * Forwards connection, transfer, security, logging and error notifications to errorSink, awaiting
 * each Fire call with ConfigureAwait(false) so the continuation does not resume on a captured
 * context. Every handler is virtual and does nothing when errorSink is null, so events raised
 * before a sink is attached are dropped. DisconnectAsync instead turns a phase number into a
 * progress notice or an error report, and OnTransferAsync records the payload before reporting it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
  internal partial class ActionRunner : TransferSession, IMailSession {
    internal virtual async Task OnConnectionStatusAsync(string host, int code, string detail, CancellationToken token) {
      // The null check makes a missing sink a silent no-op rather than an exception; the same
      // guard repeats in each sink-forwarding handler below.
      if (errorSink != null)
        await errorSink.FireConnectionStatus(host, code, detail, token).ConfigureAwait(false);
    }

    /// <summary>
    /// Phase 0 is treated as an orderly close and reported as progress with code 2; any other
    /// value, negatives included, becomes a MailException with ErrorSendTimeout.
    /// </summary>
    internal virtual async Task DisconnectAsync(int phase) {
      string message = "Disconnected.";
      if (phase == 0) {
        await NotifyProgressAsync(2, message, _NRH()).ConfigureAwait(false);
      }
      else {
        await ReportErrorAsync(new MailException(ErrorSendTimeout, "Error communicating with server.")).ConfigureAwait(false);
      }
    }

    internal virtual async Task OnEndTransferAsync(int transferId, CancellationToken token) {
      if (errorSink != null)
        await errorSink.FireEndTransfer(transferId, token).ConfigureAwait(false);
    }

    internal virtual async Task OnErrorAsync(int errorCode, string errorMessage, CancellationToken token) {
      if (errorSink != null)
        await errorSink.FireError(errorCode, errorMessage, token).ConfigureAwait(false);
    }

    /// <summary>
    /// Unlike the other sink handlers, this one takes no token and passes _NRH() to the sink
    /// instead.
    /// </summary>
    internal virtual async Task OnExpandAsync(string path) {
      if (errorSink != null)
        await errorSink.FireExpand(path, _NRH()).ConfigureAwait(false);
    }

    /// <summary>
    /// Reaches the same FireError call as OnErrorAsync.
    /// </summary>
    internal virtual async Task NotifyErrorAsync(int errorCode, string errorMessage, CancellationToken token) {
      if (errorSink != null)
        await errorSink.FireError(errorCode, errorMessage, token).ConfigureAwait(false);
    }

    internal virtual async Task OnLaunchBrowserAsync(string[] arguments, string[] urls, CancellationToken token) {
      if (errorSink != null)
        await errorSink.FireLaunchBrowser(arguments, urls, token).ConfigureAwait(false);
    }

    internal virtual async Task OnLogAsync(int logLevel, string category, string message, CancellationToken token) {
      if (errorSink != null)
        await errorSink.FireLog(logLevel, category, message, token).ConfigureAwait(false);
    }

    internal virtual async Task OnSslServerAuthenticationAsync(byte[] certificate, string targetHost, string protocol, string issuer, bool[] flags, CancellationToken token) {
      if (errorSink != null)
        await errorSink.FireSSLServerAuthentication(certificate, targetHost, protocol, issuer, flags, token).ConfigureAwait(false);
    }

    internal virtual async Task OnSslStatusAsync(string status, CancellationToken token) {
      if (errorSink != null)
        await errorSink.FireSSLStatus(status, token).ConfigureAwait(false);
    }

    internal virtual async Task OnPiTrailAsync(int step, string trail, CancellationToken token) {
      if (errorSink != null)
        await errorSink.FirePITrail(step, trail, token).ConfigureAwait(false);
    }

    internal virtual async Task OnStartTransferAsync(int transferId, CancellationToken token) {
      if (errorSink != null)
        await errorSink.FireStartTransfer(transferId, token).ConfigureAwait(false);
    }

    internal virtual async Task OnTransferAsync(byte[] payload, int index, long offset, CancellationToken token) {
      // contentBytes is updated even with no sink attached, so the latest payload is kept either
      // way.
      contentBytes = payload;
      // When a sink is attached, the percentage comes from Segments[index].ComputePercent(offset),
      // so index must refer to an existing entry in Segments.
      if (errorSink != null)
        await errorSink.FireTransfer(index, offset, Segments[index].ComputePercent(offset), payload, token).ConfigureAwait(false);
    }
  }
}
