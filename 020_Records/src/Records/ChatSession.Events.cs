using System;
using System.Windows.Forms;
using System.Threading.Tasks;
using Records;

namespace Records {
  internal partial class ChatSession : ClientBase, IClient {

    /// <summary>
    /// Fires when a connection attempt has completed.
    /// </summary>
    public async Task OnConnectedAsync(TlsException error) {
      // When q is set and differs from AddressResolver.X(), the event is queued through
      // messageQueue and handled later rather than processed here.
      if (base.q != null && base.q != AddressResolver.X()) {
        this.messageQueue.M(error);
        this.WaitForMessages();
        return;
      }
      // connectionState is 2 only on success and 0 on any error; authInfo.M receives the same
      // success flag.
      this.connectionState = error == null ? 2 : 0;
      if (this.authInfo != null) { this.authInfo.M(this.connectionState == 2);}
      if (error != null) {
        await this.SendCommandAsync(error.K(), error.T());
      } else {
        await this.SendCommandAsync(0, "OK");
        // Credentials are checked only after "OK" has been sent, so WaitAndProcessAsync never runs
        // on a failed attempt.
        if (this.HasValidCredentials()) await this.WaitAndProcessAsync();
      }
    }

    /// <summary>
    /// Fires when a remote host has disconnected.
    /// </summary>
    public async Task OnDisconnectedAsync(TlsException error) {
      if (base.q != null && base.q != AddressResolver.X()) {
        this.messageQueue.A(error);
        this.WaitForMessages();
        return;
      }
      // handshakeStep and connectionState are reset before logging and reporting, so listeners see
      // the session already closed.
      this.handshakeStep = 0;
      this.connectionState = 0;
      if (this.authInfo != null) { this.authInfo.M(false);}
      this.LogMessage("Remote host disconnected.", error);
      if (error != null) {
        await this.ReportAsync(error.K(), error.T());
      } else {
        // A clean disconnect reports code 0 with "OK", matching the connect path.
        await this.ReportAsync(0, "OK");
      }
    }

    /// <summary>
    /// All these helpers skip the call when traceSink is null.
    /// </summary>
    private async Task SendCommandAsync(int code, string text) {
      if (this.traceSink != null) {
        this.traceSink.M(code, text);
      }
    }

    private async Task SendAuthPacketAsync(byte[] data, bool isLast) {
      if (this.traceSink != null) {
        this.traceSink.c(data, isLast);
      }
    }

    private async Task HandleDataAsync(int code, byte[] data) {
    }

    private async Task NotifyCloseAsync() {
      if (this.traceSink != null) {
        this.traceSink.v();
      }
    }

    private async Task ReportAsync(int code, string text) {
      if (this.traceSink != null) {
        this.traceSink.A(code, text);
      }
    }

  }

}
