/*
 * Sends and receives messages that carry a two-byte big-endian length prefix over the base tunnel
 * connection. Outgoing payloads get the prefix. Incoming chunks are read first into the length and
 * then into a pending buffer until the frame is complete. The complete message goes to the client
 * together with the remote host and port. Errors are forwarded to the client, and the remaining
 * overrides do nothing.
 */
using System;
using System.Threading.Tasks;
using System.Threading;




namespace TlsHandshake {
  internal class FramedTlsSession : ProxyTunnel {

    public FramedTlsSession(object owner, DnsQueryClient client)
      : base(null, owner) {
      _client = client;
      _frameRemaining = 0;
      _headerBytesRead = 0;
    }

    
    DnsQueryClient _client;
    /// <summary>
    /// Body bytes still expected for the current incoming frame; built up from the two prefix
    /// bytes.
    /// </summary>
    int _frameRemaining;
    /// <summary>
    /// Number of length-prefix bytes read so far, from 0 to 2.
    /// </summary>
    int _headerBytesRead;
    ByteBuffer _pending = new ByteBuffer();

    public async Task SendFramedAsync(byte[] payload) {
      // Clears receive state so the reply to this payload is parsed from a fresh prefix.
      _frameRemaining = 0;
      _headerBytesRead = 0;
      _pending.Clear();
      ByteBuffer buffer = new ByteBuffer();
      // For a 300-byte payload the prefix is 0x01 then 0x2C.
      buffer.AppendByte((byte)((int)payload.Length >> 8 & 0xFF));
      buffer.AppendByte((byte)(payload.Length & 0xFF));
      buffer.AppendBytes(payload);
      await WriteAsync2(buffer.ToArray()).ConfigureAwait(false);
    }

    public async override Task SendReplyAsync(int code, string desc) {
      await Task.CompletedTask;
      return;
    }

    public void LogTrace(string message, int level, string source) {
    }

    public async override Task FireSSLStatus(string message, CancellationToken cancellationToken) {
      await Task.CompletedTask;
      return;
    }

    public async override Task FireSSLServerAuthentication(byte[] certEncoded, string certSubject,
            string certIssuer, string status, bool[] accept, CancellationToken cancellationToken) {
      await Task.CompletedTask;
      return;
    }

    public async override Task SendPayloadAsync(byte[] data, bool endOfData) {
      int offset = 0;
      // The prefix may be split across chunks: byte one is shifted by 8 and byte two by 0, so
      // 0x01, 0x2C gives 300.
      for (;(_headerBytesRead < 2) && (offset < data.Length);offset++) {
        _headerBytesRead++;
        _frameRemaining = _frameRemaining | (0xFF & data[offset]) << 8 * (2 - _headerBytesRead);
      }
      if ((_headerBytesRead == 2) && (offset < data.Length)) {
        byte[] body;
        // Drops the prefix bytes that were consumed from the front of this chunk.
        if (offset > 0) {
          body = new byte[data.Length - offset];
          Buffer.BlockCopy(data, offset, body, 0, body.Length);
          data = body;
        }
        _pending.AppendBytes(data);
        _frameRemaining -= data.Length;
        // The whole body is handed to the client once it has arrived, and the connection is shut
        // down; a MailException from that is ignored.
        if (_frameRemaining <= 0) {
          byte[] message = _pending.ToArray();
          _pending.Clear();
          await _client.OnDatagramReceivedAsync(message, GetRemoteHost(), GetRemotePort(), GetCancellationToken()).ConfigureAwait(false);
          try {
            await ConnectInternalAsync(false, false).ConfigureAwait(false);
          } catch (MailException) {
            // continue
          }
        }
      }
    }

    public async override Task SendAuthenticationAsync(int errorCode, string description) {
      await Task.CompletedTask;
      return;
    }

    /// <summary>
    /// Passes the error code and description on to the client's async error handler.
    /// </summary>
    public async override Task OpenTunnelAsync(int errorCode, string description, CancellationToken cancellationToken) {
      await _client.RaiseErrorAsync(errorCode, description, cancellationToken).ConfigureAwait(false);
    }

    public override void OnProxyError(int code, string description) {
      _client.OnError(code, description);
    }

    public async override Task ReadGreetingAsync() {
      await Task.CompletedTask;
      return;
    }
  }
}
