/*
 * Drives the proxy side of a tunnelled connection: it sends the HTTP CONNECT request, reads the
 * proxy's status line, and steps through SOCKS replies using the shared pendingState field. SOCKS
 * replies go through a state machine: method choice (1), user authentication (2), connect result
 * (3) and record writing (4). Bound addresses are parsed into LocalHost/ConnectionState on first
 * use and into remoteAddress/localPort after that. Outgoing bytes are buffered and sent in
 * cacheMisses-sized blocks.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake {
  internal partial class ProxyTunnel : ExpectSession, ISslEvents {
    // Negotiate firewall method.
    protected virtual async Task HandleFirewallReplyAsync(byte[] reply) {
      string errorDetail = "";

      // Any pendingState other than 1 to 4 ignores the reply. Every branch reads reply[1], the
      // status byte, so a reply shorter than two bytes throws.
      switch (pendingState) {
        // Receive the server's reply to the offered authentication methods.
        case 1: {
          if (reply[1] == 2) {
            pendingState = 2;
            await LogoutAsync().ConfigureAwait(false);
          }
          else if (reply[1] == 0) {
            pendingState = 3;
            await InitAsync().ConfigureAwait(false);
          }
          else if (reply[1] == 255) {
            pendingState = 0;
            throw new MailException(FirewallErrorCode, "Firewall error. Authentication method not accepted by server.");
          }
          else  {
            throw new MailException(FirewallErrorCode, "Firewall error. Authentication method not accepted by server.");
          }
          break;
        }
        // Receive response from user authentication method.
        case 2: {
          if (reply[1] == 0) {
            pendingState = 3;
            await InitAsync().ConfigureAwait(false);
          }
          else  {
            throw new MailException(FirewallErrorCode, "Firewall error. User "
+ Proxy.GetUser() + " not accepted.");
          }
          break;
        }
        // Receive response from SOCKS firewall connect method.
        case 3: {
          if (reply[1] == 0) {
            SendRecordHeader(reply[3], reply[4]);
            break;
          }
          else {
            try {
              // A reply code outside the socksReplyMessages table throws here and is reported as
              // Unassigned.
              errorDetail = reply[1].ToString() + ": " + socksReplyMessages[reply[1]];
            }
            catch (Exception) {
              errorDetail = reply[1].ToString() + ": Unassigned";
            }

            throw new MailException(FirewallErrorCode, "Firewall error." + errorDetail + ".");
          }
        }
        case 4: {
          await WriteRecordAsync(reply).ConfigureAwait(false);
          break;
        }
      }
    }

    protected virtual async Task ParseBoundAddressAsync(byte[] address) {
      // pendingLogMessage holds a prefix that selects the address format, and null means there is
      // no address to parse. Trailing dot: three bytes are added in dotted decimal and the port is
      // at index 3. Empty: the port is in the last two bytes. Anything else: 15 colon-separated
      // bytes, with the port at index 15.
      if (pendingLogMessage != null) {
        int portIndex;
        int port;
        try {
          if (pendingLogMessage.EndsWith(".", StringComparison.Ordinal)) {
            portIndex = 3;
            pendingLogMessage = pendingLogMessage + (address[0] & 255).ToString() + "." + (address[1] & 255).ToString() + "." + (address[2] & 255).ToString();
          } else if (pendingLogMessage.Length == 0) {
            portIndex = address.Length - 2;
            pendingLogMessage = StringUtil._eBe(address, 0, portIndex);
          } else {
            for (portIndex = 0; portIndex < 15; portIndex++) {
              pendingLogMessage = pendingLogMessage + StringUtil._Y2B(address[portIndex]);
              if (portIndex < 14) {
                pendingLogMessage = pendingLogMessage + ":";
              }
            }
          }
          // The port is big-endian. For example, bytes 0x1F and 0x90 give 31 << 8 | 144 = 8080.
          port = (((address[portIndex]) & 255) << 8) | address[portIndex + 1] & 255;
        } catch (Exception)  {
          throw new MailException(FirewallErrorCode, "Firewall error. " +
StringUtil._myi(pendingData) + ".");
        }
        // An empty LocalHost marks the first bound address. It is stored, and pendingState goes
        // back to 3 to wait for the next reply.
        if (LocalHost.Length == 0) {
          LocalHost = pendingLogMessage;
          ConnectionState = port;
          pendingState = 3;
        } else  {
          remoteAddress = pendingLogMessage;
          localPort = port;
          await NegotiateAsync().ConfigureAwait(false);
        }
        // Clearing the prefix sends later calls straight to NegotiateAsync.
        pendingLogMessage = null;
      }
      else {
        await NegotiateAsync().ConfigureAwait(false);
      }
    }

    public virtual async Task HandleProxyResponseAsync(byte[] buffer, bool readToEnd)  {
      int length = buffer.Length;
      if (pendingData == null)  {
        // Without the end of the response, the bytes are only passed to receiveLog and processing
        // waits. A trailing carriage return (13) is dropped from both count and length.
        if (readToEnd) {
          receiveLog._TZB(buffer, 0, buffer.Length);
          int count = receiveLog._JzF();
          if (receiveLog._5Xd(count - 1) == 13) {
            count--;
            length--;
          }
          pendingData = receiveLog._7SH(0, count);
        }
        else {
          receiveLog._Nnc(buffer);
          return;
        }
      }
      else if (readToEnd == true && (buffer.Length == 0 || buffer[0] == 13)) {
        receiveLog._Nnc(buffer);
        return;
      }
      try {
        // Index 9 of an HTTP status line such as "HTTP/1.1 200" is the first status digit. ASCII
        // 50 is 2xx (success), and 52 or 53 is 4xx or 5xx. Other classes fall through.
        if (pendingData[9] == 50) {
          await NegotiateAsync().ConfigureAwait(false);
        }
        else if ((pendingData[9] == 52) || (pendingData[9] == 53)) {
          string message = "Firewall error. " + StringUtil._wf(pendingData, encodingName) + ".";
          await OpenTunnelAsync(FirewallErrorCode, message, _NRH()).ConfigureAwait(false);
          throw new MailException(FirewallErrorCode, message);
        }
      }
      catch {
        throw new MailException(FirewallErrorCode, "Firewall error. " + StringUtil._wf(pendingData, encodingName)
+ ".");
      }

      // length differs from buffer.Length only when a trailing CR was dropped.
      if (length == buffer.Length) {
        await ProcessRecordAsync(buffer).ConfigureAwait(false);
      }
      else {
        await ProcessRecordAsync(StringUtil._z0j(buffer, 0, length)).ConfigureAwait(false);
      }

    }

    public virtual async Task NotifyDoneAsync() {
    }

    public async Task RenegotiateAsync() {
      // The flag is set before the await, so it is already true while ReadGreetingAsync runs.
      RenegotiationPending = true;
      await ReadGreetingAsync().ConfigureAwait(false);
    }

    public async Task SendBufferedAsync(byte[] chunk, int offset, int count, bool flush) {
      isReady = true;
      try {
        if (chunk != null && count > 0)
          _NfH._TZB(chunk, offset, offset + count);
        // With cacheMisses above zero, blocks of that size are sent unflushed until less remains.
        // With zero, everything buffered goes out in one call that honours flush.
        while ((_NfH._JzF() >= cacheMisses && _NfH._JzF() > 0)) {
          if (cacheMisses > 0) {
            byte[] block = _NfH._7SH(0, cacheMisses);
            _NfH = _NfH._dph(0, cacheMisses);
            if (logEnabled == true) {
              sessionTimeout = block.Length;
            }
            await SendPayloadAsync(block, false).ConfigureAwait(false);
          }
          else {
            chunk = _NfH._yoC();
            _NfH._ZdF();
            if (logEnabled == true) {
              sessionTimeout = chunk.Length;
            }
            await SendPayloadAsync(chunk, flush).ConfigureAwait(false);
          }
        }
      } finally {
        // The finally resets isReady even if a send throws.
        isReady = false;
      }
    }

    protected async Task SendConnectRequestAsync()  {
      // The request ends with an empty line after the headers, as HTTP requires. Host and port
      // appear in both the request line and the Host header, e.g. "CONNECT h:443".
      string request = "CONNECT " + remoteAddress + ":" + localPort.ToString() + " " +
httpVersion + "\r\nHost: " + remoteAddress + ":" + localPort.ToString() +
"\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\n" + BuildUserAgentHeader() + "\r\n";
      await OnDataReceivedAsync(StringUtil._1wG(request)).ConfigureAwait(false);
      if (payload.Length > 0) {
        await OnDataReceivedAsync(payload).ConfigureAwait(false);
      }

      // State 1 is set only after the request and any payload have been sent.
      pendingState = 1;
    }

    public virtual async Task OnDataReceivedAsync(byte[] data) {
      // Despite its name, this method sends outgoing data through Transport2.
      await Transport2.SendAsync(data).ConfigureAwait(false);
    }
  }
}
