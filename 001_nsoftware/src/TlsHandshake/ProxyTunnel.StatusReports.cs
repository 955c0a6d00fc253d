/*
 * Passes connection status, errors, disconnects and incoming data from the tunnel to an optional
 * event sink. Calls made off the worker thread are not handled on the spot: the error is stored on
 * the watchdog and RenegotiateAsync is awaited instead. On the worker thread, state becomes 2 on
 * success or 0 on failure, and the proxy's connected flag follows it. The sink's events then fire.
 * Shutdown closes or reconnects the transport, reports if the tunnel was connected or has failed,
 * and then sets HandshakeState to 3.
 */
namespace TlsHandshake {
  internal partial class ProxyTunnel : ExpectSession, ISslEvents {
    internal async System.Threading.Tasks.Task RaiseDataInAsync(byte[] data, bool complete) {
      if (this.EventSink != null) {
        await this.EventSink.FireDataIn(data, complete, this.GetCancellationToken()).ConfigureAwait(false);
      }
    }

    internal async System.Threading.Tasks.Task ReportStatusAsync(string connectionEvent, MailException error) {
      // This method defers only when isDirty is also set. Otherwise it fires the status event
      // directly, even from another thread.
      if (this.isDirty && this.WorkerThread != null && !object.ReferenceEquals(NetworkHelpers.GetCurrentThread(), this.WorkerThread)) {
        this.Watchdog.SetNamedError(connectionEvent, error);
        await this.RenegotiateAsync().ConfigureAwait(false);
        return;
      }
      if (error == null) {
        // A null error is reported as code 0 with "OK", and the extra argument is always empty.
        await this.ConnectThroughProxyAsync(connectionEvent, 0, "OK", "", this.GetCancellationToken()).ConfigureAwait(false);
      } else {
        await this.ConnectThroughProxyAsync(connectionEvent, error.GetErrorCode(), error.GetErrorMessage(), "", this.GetCancellationToken()).ConfigureAwait(false);
      }
    }

    internal async System.Threading.Tasks.Task ReportExceptionAsync(MailException error) {
      if (this.WorkerThread != null && !object.ReferenceEquals(NetworkHelpers.GetCurrentThread(), this.WorkerThread)) {
        this.Watchdog.SetError(error);
        await this.RenegotiateAsync().ConfigureAwait(false);
        return;
      }
      // A failure that arrives while the transport is shutting down is dropped, but a success is
      // still processed.
      if (error != null && this.Transport2 != null && this.Transport2.IsShuttingDown()) {
        return;
      }
      this.state = error == null ? 2 : 0;
      if (this.Proxy != null) {
        this.Proxy.SetConnected(this.state == 2);
      }
      if (error != null) {
        await this.SendReplyAsync(error.GetErrorCode(), error.GetErrorMessage()).ConfigureAwait(false);
      } else {
        await this.SendReplyAsync(0, "OK").ConfigureAwait(false);
        // CleanupAsync runs only after a success reply, and only when a proxy is configured.
        if (this.HasProxyConfigured()) {
          await this.CleanupAsync().ConfigureAwait(false);
        }
      }
    }

    internal virtual async System.Threading.Tasks.Task HandleRemoteDisconnectAsync(MailException error) {
      if (this.WorkerThread != null && !object.ReferenceEquals(NetworkHelpers.GetCurrentThread(), this.WorkerThread)) {
        this.Watchdog.SetCancelled(error);
        await this.RenegotiateAsync().ConfigureAwait(false);
        return;
      }
      // A disconnect during shutdown is ignored whatever the error is.
      if (this.Transport2 != null && this.Transport2.IsShuttingDown()) {
        return;
      }
      // Both states are reset before the status report, so listeners see the tunnel as down.
      this.HandshakeState = 0;
      this.state = 0;
      if (this.Proxy != null) {
        this.Proxy.SetConnected(false);
      }
      await this.ReportStatusAsync("Remote host disconnected.", error).ConfigureAwait(false);
      if (error != null) {
        await this.SendAuthenticationAsync(error.GetErrorCode(), error.GetErrorMessage()).ConfigureAwait(false);
      } else {
        await this.SendAuthenticationAsync(0, "OK").ConfigureAwait(false);
      }
    }

    internal virtual async System.Threading.Tasks.Task ShutdownAsync(MailException failure) {
      if (this.Transport2.GetActiveReader() == null) {
        this.Transport2.SetAborted(true);
        await this.Transport2.CloseAsync();
      } else {
        // A MailException is swallowed here so that shutdown still reaches the report and the
        // final state.
        try {
          await this.ConnectInternalAsync(false, false).ConfigureAwait(false);
        } catch (MailException) {
        }
      }
      if (this.Transport2.GetActiveReader() == null) {
        this.Transport2.SetAborted(true);
        await this.Transport2.CloseAsync();
      } else {
        try {
          await this.ConnectInternalAsync(false, false).ConfigureAwait(false);
        } catch (MailException) {
        }
      }
      // With a null failure while state is 2, ReportExceptionAsync takes its success path: it
      // sends 0 and "OK" and keeps state at 2.
      if (this.state == 2 || failure != null) {
        await this.ReportExceptionAsync(failure).ConfigureAwait(false);
      }
      // HandshakeState is set last, after any report has finished.
      this.HandshakeState = 3;
    }

    protected internal override async System.Threading.Tasks.Task RunAsync() {
      await this.ReceiveAsync().ConfigureAwait(false);
    }

    public virtual async System.Threading.Tasks.Task ConnectThroughProxyAsync(string connectionEvent, int statusCode, string description, string extra, System.Threading.CancellationToken cancel) {
      if (this.EventSink != null) {
        await this.EventSink.FireConnectionStatus(connectionEvent, statusCode, description, cancel).ConfigureAwait(false);
      }
    }

    public virtual async System.Threading.Tasks.Task SendReplyAsync(int statusCode, string description) {
      if (this.EventSink != null) {
        await this.EventSink.FireConnected(statusCode, description, this.GetCancellationToken()).ConfigureAwait(false);
      }
    }

    internal virtual async System.Threading.Tasks.Task ReceiveReplyAsync() {
    }
  }
}
