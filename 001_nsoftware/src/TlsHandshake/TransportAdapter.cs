/*
 * Connects a ManagementSession to ProxyTunnel by overriding its callbacks, each of which forwards
 * to one session method. Follow the calls rather than the names: SendReplyAsync calls
 * NotifyConnectedAsync, and SendAuthenticationAsync calls NotifyDisconnectedAsync.
 */
using System;
using Common;

namespace TlsHandshake {
  internal class TransportAdapter : ProxyTunnel {
    private ManagementSession session;

    public TransportAdapter(Object owner, Object context, ManagementSession managementSession) : base(owner, context) {
      session = managementSession;
    }

    public override async System.Threading.Tasks.Task SendReplyAsync(int code, String text) {
      // ConfigureAwait(false) lets the continuation run off the caller's synchronization context.
      await session.NotifyConnectedAsync(code, text).ConfigureAwait(false);
    }

    public override async System.Threading.Tasks.Task ConnectThroughProxyAsync(String host, int port, String message, String detail, System.Threading.CancellationToken cancellationToken) {
      await session.NotifyConnectionStatusAsync(host, port, message).ConfigureAwait(false);
    }

    public override async System.Threading.Tasks.Task SendPayloadAsync(byte[] data, bool last) {
      await session.SendControlDataAsync(data, last).ConfigureAwait(false);
    }

    public override async System.Threading.Tasks.Task SendAuthenticationAsync(int code, String text) {
      await session.NotifyDisconnectedAsync(code, text).ConfigureAwait(false);
    }

    public override async System.Threading.Tasks.Task OpenTunnelAsync(int code, String text, System.Threading.CancellationToken cancellationToken) {
      await session.LogMessageAsync(code, text).ConfigureAwait(false);
    }

    /// <summary>
    /// This override is synchronous, so it blocks until the session has logged the error.
    /// </summary>
    public override void OnProxyError(int code, String text) {
      SyncExtensions.WaitSync(
        session.LogMessageAsync(code, text)
      );
    }

    /// <summary>
    /// Resets the session directly and awaits nothing, so the returned task is finished once the
    /// reset returns.
    /// </summary>
    public override async System.Threading.Tasks.Task ReadGreetingAsync() {
      session.ResetState();
    }

    public override async System.Threading.Tasks.Task FireSSLStatus(String message, System.Threading.CancellationToken cancellationToken) {
      await session.ReportStatusAsync(message).ConfigureAwait(false);
    }

    public override async System.Threading.Tasks.Task FireSSLServerAuthentication(byte[] certEncoded, String certSubject, String certIssuer, String status, bool[] accept, System.Threading.CancellationToken cancellationToken) {
      // The accept array is passed by reference, so changes the session makes to its elements are
      // seen by the caller.
      await session.AuthenticateServerAsync(certEncoded, certSubject, certIssuer, status, accept).ConfigureAwait(false);
    }
  }

}
