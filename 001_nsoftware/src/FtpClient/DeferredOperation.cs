/*
 * Holds one deferred request to disconnect, connect, send or close a connection on an FtpSession,
 * keeping its arguments until StartAsync runs it. A Request method fills the fields and sets the
 * pending kind. StartAsync reads and clears that kind, calls the matching session method, then
 * passes the signal object to ArrayUtil.Signal.
 */
using System.Threading.Tasks;

namespace FtpClient {
internal class DeferredOperation {
  private const int NoOperation = 0;
  private const int DisconnectOperation = 1;
  private const int ConnectOperation = 2;
  private const int SendOperation = 3;
  private const int CloseOperation = 4;
  private FtpSession session;
  private object signal;
  /// <summary>
  /// There is only one slot, so a later Request call made before StartAsync replaces the earlier
  /// request. Disconnect, send and close also share connectionId.
  /// </summary>
  private int pendingOperation;
  private int connectionId;
  private string remoteHost = "";
  private string localAddress = "";
  private bool connectFlag;
  private long remotePort;
  private long sendPosition;
  private byte[] sendData = Defaults.EmptyBytes;
  private string connectTag = "";
  internal DeferredOperation(FtpSession session, object signal) {
    this.session = session;
    this.signal = signal;
  }

  internal async Task StartAsync() {
    int operation = this.pendingOperation;
    // This is cleared before the session call, so IsIdle already reports true while the operation
    // is running.
    this.pendingOperation = NoOperation;
    if (operation == DisconnectOperation) {
      this.session.DisconnectConnection(this.connectionId);
    } else if (operation == ConnectOperation) {
      this.session.ConnectConnection(this.remoteHost, this.localAddress, this.connectFlag, this.remotePort, this.connectTag);
    } else if (operation == SendOperation) {
      await this.session.SendDataAsync(this.connectionId, this.sendPosition, this.sendData);
    } else if (operation == CloseOperation) {
      this.session.CloseConnection(this.connectionId);
    }
    // This is reached for every kind, including when nothing was pending.
    ArrayUtil.Signal(this.signal);
  }

  internal bool IsIdle() {
    return this.pendingOperation == NoOperation;
  }

  internal void RequestDisconnect(int connectionId) {
    this.connectionId = connectionId;
    this.pendingOperation = DisconnectOperation;
  }

  internal void RequestConnect(string remoteHost, string localAddress, bool connectFlag, long remotePort, string connectTag) {
    this.remoteHost = remoteHost;
    this.localAddress = localAddress;
    this.connectFlag = connectFlag;
    this.remotePort = remotePort;
    this.connectTag = connectTag;
    this.pendingOperation = ConnectOperation;
  }

  internal void RequestSend(int connectionId, long sendPosition, byte[] sendData) {
    this.connectionId = connectionId;
    this.sendPosition = sendPosition;
    // The caller's array reference is stored, so changes to that array before StartAsync affect
    // what is sent.
    this.sendData = sendData;
    this.pendingOperation = SendOperation;
  }

  internal void RequestClose(int connectionId) {
    this.connectionId = connectionId;
    this.pendingOperation = CloseOperation;
  }
}
}
