/*
 * Holds one connection's settings (host, address, label, epoch, timeout) and forwards each send or
 * notify call to an IConnectionOps, passing itself as the connection. Outgoing datagrams go
 * through SendOrQueueAsync: while the connected flag is set they go straight to the
 * DtlsConnection2 sender, otherwise they are queued. SetConnectionAsync toggles that flag and
 * flushes the queue on reconnect. Reset restores the defaults, drops the queue and creates a new
 * sender, keeping the ops object and the session.
 */
namespace TlsHandshake {
  using System;
  using System.Collections.Generic;
  using System.Net.Security;
  using System.Net.Sockets;
  using System.Security.Cryptography.X509Certificates;
  using System.Threading;
  using System.Threading.Tasks;

  class DtlsConnection : ICloneable, IAsyncSender {
    /// <summary>
    /// Set by the constructor when the ops object is also a HandshakeBase, or later by SetSession;
    /// used here only to get a cancellation token.
    /// </summary>
    internal HandshakeBase Session;
    private int _epoch;
    private String _host = "";
    private String _label = "";
    private int _timeout;
    private String _address = "";
    private object _owner;
    private DtlsConnection2 _sender;
    private IConnectionOps _ops;

    /// <summary>
    /// Starts true, so datagrams go directly to the sender until SetConnectionAsync(false)
    /// succeeds.
    /// </summary>
    private bool _connected = true;

    /// <summary>
    /// Datagrams kept in arrival order while the flag is false.
    /// </summary>
    private System.Collections.Generic.List<byte[]> _pending = new System.Collections.Generic.List<byte[]>();

    public void SetSession(HandshakeBase e) {Session = e;}
    /// <summary>
    /// Falls back to CancellationToken.None when no session has been set.
    /// </summary>
    public System.Threading.CancellationToken GetCancellationToken() {
      // Reads the field once so the null check and the call use the same reference.
      HandshakeBase e = Session;
      if (e!=null) {
        return e.GetCancellationToken();
      }
      else {
        return System.Threading.CancellationToken.None;
      }
    }

    public DtlsConnection(IConnectionOps e, object o) {
      _ops = e;
      _owner = o;
      _sender = new DtlsConnection2(this,o);
        if (e is HandshakeBase) {SetSession((HandshakeBase)e);}
    }

    /// <summary>
    /// Queued datagrams are discarded, not sent, and any sender handed out earlier by GetSender is
    /// replaced.
    /// </summary>
    public void Reset() {

      _host = "";
      _label = "";
      _epoch = 0;
      _address = "";
      _timeout = 0;
      _connected = true;

      _pending = new System.Collections.Generic.List<byte[]>();

      _sender = new DtlsConnection2(this,_owner);
    }

    public void SetHost(String e) {_host = e; }
    public void SetAddress(String e) {_address = e; }
    public void SetTimeout(int e) {_timeout = e; }
    public void SetLabel(String e) {_label = e; }
    public void SetEpoch(int e) {_epoch = e; }

    public DtlsConnection2 GetSender() { return _sender; }
    public String GetHost() { return _host; }
    public String GetAddress() { return _address; }
    public int GetTimeout() { return _timeout; }
    public String GetLabel() { return _label; }
    public int GetEpoch() { return _epoch; }

    /// <summary>
    /// Each of these wrappers awaits the matching IConnectionOps call with this connection as its
    /// first argument; the method names on the two sides differ, for example SendCommand calls
    /// SendResponse.
    /// </summary>
    public async System.Threading.Tasks.Task SendCommand(int e, string o, CancellationToken cancellationToken) {
      await _ops.SendResponse(this, e, o, cancellationToken).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task SendReply(int e, string o, CancellationToken cancellationToken) {
      await _ops.SendStatusLine(this, e, o, cancellationToken).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task SendData(byte[] e, CancellationToken cancellationToken) {
      await _ops.SendData(this, e, cancellationToken).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task SendRaw(byte[] e, CancellationToken cancellationToken) {
      await _ops.SendBinary(this, e, cancellationToken).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task Disconnect(CancellationToken cancellationToken) {
      await _ops.Shutdown(cancellationToken).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task SendStatus(int e, string o, string s, CancellationToken cancellationToken) {
      await _ops.NotifyStatus(this, e, o, s, cancellationToken).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task SendText(string e, CancellationToken cancellationToken) {
      await _ops.NotifyName(this, e, cancellationToken).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task SendMessage(byte[] e, string o, string s1, string s2, bool[] b, CancellationToken cancellationToken) {
      await _ops.NotifySslAuthentication(this, e, o, s1, s2, b, cancellationToken).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task SendOrQueueAsync(byte[] e) {
      if (_connected) {
        await _sender.ProcessDatagramAsync(e).ConfigureAwait(false);
      }
      else {
        _pending.Add(e);
      }
    }

    /// <summary>
    /// Does nothing when the value equals the current flag.
    /// </summary>
    public async System.Threading.Tasks.Task SetConnectionAsync(bool e) {
      if (e != _connected) {
        if (e) {
          _connected = true;
          // The sender's state is checked before each datagram; with three queued and the sender
          // stopping after the first, only one is sent.
          for (int i = 0; i < _pending.Count && _sender.IsConnected(); i++) {
            await _sender.ProcessDatagramAsync(_pending[i]).ConfigureAwait(false);
          }
          // Runs even if the loop stopped early, so unsent datagrams are lost.
          _pending.Clear();
        }
        else if (!_sender.IsConnected()) {
          // The flag stays true here, so later datagrams are still passed straight to the sender.
          await _ops.NotifyError(this, 402, "Not connect", GetCancellationToken()).ConfigureAwait(false);
        }
        else {
          _connected = false;
        }
      }
    }

    public bool IsConnected() { return _connected; }

    /// <summary>
    /// Always throws, whatever the state.
    /// </summary>
    public virtual object Clone() { throw new MailException(702, "Clone is not supported by DTLSConnection."); }
  } // class DTLSConnection
} // namespace TlsHandshake
