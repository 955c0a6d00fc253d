/*
 * Handles a proxy's reply to a CONNECT request as a numbered state machine, with one handler for
 * Digest authentication and one for NTLM, plus a status check on a binary reply. Each handler
 * appends the incoming bytes to sendLog. While the transport's auto-adjust setting is on and the
 * call is not final, it only buffers and waits for more. pendingState, readCount, writeCount and
 * isReading persist between calls, so each call resumes where the last one stopped: status line,
 * headers, body (by Content-Length or chunks), authenticated CONNECT, its status, then
 * NegotiateAsync. Body bytes are read with an empty delimiter and auto-adjust off, and
 * savedSettings and writeBuffer are put back just before NegotiateAsync.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace TlsHandshake {
  internal partial class ProxyTunnel : ExpectSession, ISslEvents {
    /// <summary>
    /// Digest states are 1 for the first status line, 2 for headers, 7 for a chunk-size line, 3 for
    /// counting body bytes, 4 for sending the authenticated CONNECT and 5 for checking its status.
    /// State 6 is set when negotiation begins.
    /// </summary>
    private async Task HandleDigestAuthAsync(byte[] body, bool isFinal)
    {
      this.sendLog.Append(body);
      // With auto-adjust on, a non-final call only buffers, and parsing waits for a final call or
      // for auto-adjust to be turned off to read a body.
      if (!isFinal && this.Transport2.GetAutoAdjust())
        return;

      if (this.pendingState == 1)
      {
        string line = this.sendLog.ReadLine();
        // The code is the text between the first and second space. For "HTTP/1.1 407 Proxy
        // Authentication Required", first is 8 and second is 12, so code is "407" and reason is
        // "Proxy Authentication Required".
        int first = line.IndexOf(" ", StringComparison.Ordinal);
        int second = line.IndexOf(" ", first + 1, StringComparison.Ordinal);
        string code = StringUtil.Slice(line, first + 1, second);
        string reason = StringUtil.Tail(line, second + 1);
        int status = int.Parse(code.Trim());
        // Only 401, 407 or a code starting with 2 go on. Any other code runs ConnectInternalAsync,
        // passes the line to OpenTunnelAsync and then throws.
        if (status != 401 && status != 407 && code[0] != '2')
        {
          await this.ConnectInternalAsync(false, false).ConfigureAwait(false);
          await this.OpenTunnelAsync(FirewallErrorCode, line, this.GetCancellationToken()).ConfigureAwait(false);
          throw new MailException(FirewallErrorCode, "Firewall error while attempting digest authentication. Expected 401 or 407 but got: " + status.ToString() + " " + reason);
        }
        this.sendLog.Compact();
        // A 2xx reply needs no authentication, so the saved transport settings are restored and
        // negotiation starts at once.
        if (code[0] == '2')
        {
          this.pendingState = 6;
          this.Transport2.SetAutoAdjust(this.savedSettings);
          this.Transport2.SetDelimiter(this.writeBuffer);
          await this.NegotiateAsync().ConfigureAwait(false);
        }
        else
        {
          this.pendingState = 2;
        }
      }
      else if (this.pendingState == 2)
      {
        string line = this.sendLog.ReadLine();
        // The blank line ends the headers. With chunked encoding the next line is a hex chunk size
        // (state 7); otherwise the body is skipped by byte count (state 3).
        if (line.Length == 0 && this.isReading)
        {
          this.pendingState = 7;
        }
        else
        {
          if (line.Length == 0)
          {
            this.pendingState = 3;
            this.Transport2.SetAutoAdjust(false);
            this.Transport2.SetDelimiter(LicenseChecker.Empty);
            // When there are no body bytes to skip, the method calls itself with an empty final
            // chunk in state 4, so the authenticated CONNECT goes out at once.
            if (this.readCount == 0)
            {
              this.pendingState = 4;
              await this.HandleDigestAuthAsync(LicenseChecker.Empty, true).ConfigureAwait(false);
              return;
            }
          }
          string name = CertificateTools.HeaderParser.GetHeaderName(line);
          string value = CertificateTools.HeaderParser.GetHeaderValue(line);
          if (StringUtil.EqualsIgnoreCase(name, "Content-Length"))
          {
            // Content-Length sets how many body bytes state 3 must skip and resets the count of
            // bytes seen.
            this.readCount = int.Parse(value.Trim());
            this.writeCount = 0;
            this.isReading = false;
          }
          else if (StringUtil.EqualsIgnoreCase(name, "Proxy-Authenticate"))
          {
            // Only Digest challenges are handed to cookieJar, and challenges for other schemes are
            // ignored.
            if (value.ToLower(CultureInfo.InvariantCulture).Trim().StartsWith("digest", StringComparison.Ordinal))
              this.cookieJar.ParseChallenge(value);
          }
          else if (StringUtil.EqualsIgnoreCase(name, "Transfer-Encoding") && value.Length > 0 && StringUtil.EqualsIgnoreCase(value, "Chunked"))
          {
            this.isReading = true;
          }
        }
      }
      else if (this.pendingState == 7)
      {
        try
        {
          // Chunk sizes are hex, so "1a" gives a readCount of 26. A size of 0 marks the last chunk
          // and moves to state 4, and a parse failure becomes a MailException with
          // FirewallErrorCode.
          this.readCount = int.Parse(this.sendLog.ReadLine().Trim(), NumberStyles.HexNumber);
          this.writeCount = 0;
          if (this.readCount == 0)
          {
            this.Transport2.SetAutoAdjust(false);
            this.Transport2.SetDelimiter(LicenseChecker.Empty);
            this.pendingState = 4;
          }
          else
          {
            this.pendingState = 3;
          }
        }
        catch (Exception ex)
        {
          throw new MailException(FirewallErrorCode, "Failed to parse trunked length: " + MailException.GetMessage(ex));
        }
      }
      else if (this.pendingState == 3 || this.pendingState == 4)
      {
        if (this.pendingState == 3)
        {
          // In chunked mode, 2 is added while the count is still below the chunk size. Once the
          // count reaches the size, the next line is read as a chunk size (state 7).
          this.writeCount += body.Length;
          if (this.isReading)
          {
            if (this.writeCount < this.readCount)
              this.writeCount += 2;
            else
              this.pendingState = 7;
          }
          else if (this.writeCount >= this.readCount)
          {
            // For a non-chunked body with readCount 120, calls carrying 100 and then 20 bytes
            // reach 120 and move to state 4 in the same call.
            this.pendingState = 4;
          }
        }

        if (this.pendingState == 4)
        {
          // cookieJar.SetRequest gets the proxy's exceptions value when it is set, and host:port
          // otherwise, while the request line always uses host:port.
          string target = StringUtil.IsEmpty(this.Proxy.GetExceptions()) ? this.GetRemoteHost() + ":" + this.GetRemotePort().ToString() : this.Proxy.GetExceptions();
          this.cookieJar.SetCredentials(this.Proxy.GetUser(), this.Proxy.GetPassword());
          this.cookieJar.SetRequest("CONNECT", target, LicenseChecker.Empty);
          string authorization = this.cookieJar.BuildAuthorization();

          // The Host header is left out only for HTTP/1.0, and an extra CRLF follows the output of
          // BuildUserAgentHeader.
          string request = "CONNECT " + this.GetRemoteHost() + ":" + this.GetRemotePort().ToString() + " " + this.httpVersion
            + "\r\n"
            + (!StringUtil.EqualsIgnoreCase(this.httpVersion, "HTTP/1.0") ? "Host: " + this.GetRemoteHost() + ":" + this.GetRemotePort().ToString() + "\r\n" : "")
            + "Content-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\nProxy-Authorization: "
            + authorization + "\r\n" + this.BuildUserAgentHeader() + "\r\n";
          // The request bytes go to OnDataReceivedAsync, and state 5 then reads the proxy's
          // answer.
          await this.OnDataReceivedAsync(StringUtil.ToBytes(request)).ConfigureAwait(false);
          this.pendingState = 5;
        }
      }
      else if (this.pendingState == 5)
      {
        string line = this.sendLog.ReadLine();
        int first = line.IndexOf(" ", StringComparison.Ordinal);
        int second = line.IndexOf(" ", first + 1, StringComparison.Ordinal);
        string code = StringUtil.Slice(line, first + 1, second);
        string reason = StringUtil.Tail(line, second + 1);
        // After authentication only a code starting with 2 is accepted, so 401 or 407 now counts
        // as failure, and the detail for OpenTunnelAsync comes from receiveLog.
        if (code[0] != '2')
        {
          await this.ConnectInternalAsync(false, false).ConfigureAwait(false);
          await this.OpenTunnelAsync(FirewallErrorCode, this.receiveLog.ReadLine(), this.GetCancellationToken()).ConfigureAwait(false);
          throw new MailException(FirewallErrorCode, "Firewall error after digest authentication. Expected a status code beginning with 2 but got: " + code + " " + reason);
        }
        this.sendLog.Compact();
        this.pendingState = 6;
        this.Transport2.SetAutoAdjust(this.savedSettings);
        this.Transport2.SetDelimiter(this.writeBuffer);
        await this.NegotiateAsync().ConfigureAwait(false);
      }

      // Text already read is dropped from sendLog on each pass that reaches this line, and any
      // unread rest stays for the next call.
      this.sendLog.Compact();
    }

    /// <summary>
    /// NTLM states are 1 for the status line, 2 for headers, 6 for a chunk-size line, 3 for body
    /// bytes and then the token-bearing CONNECT, and 4 for its status. State 5 waits for the end of
    /// the headers before negotiating.
    /// </summary>
    private async Task HandleNtlmAuthAsync(byte[] body, bool isFinal)
    {
      this.sendLog.Append(body);
      if (!isFinal && this.Transport2.GetAutoAdjust())
        return;

      if (this.pendingState == 1)
      {
        string line = this.sendLog.ReadLine();
        int first = line.IndexOf(" ", StringComparison.Ordinal);
        int second = line.IndexOf(" ", first + 1, StringComparison.Ordinal);
        string code = StringUtil.Slice(line, first + 1, second);
        string reason = StringUtil.Tail(line, second + 1);
        int status = int.Parse(code.Trim());
        if (status != 401 && status != 407 && code[0] != '2')
        {
          await this.ConnectInternalAsync(false, false).ConfigureAwait(false);
          await this.OpenTunnelAsync(FirewallErrorCode, line, this.GetCancellationToken()).ConfigureAwait(false);
          throw new MailException(FirewallErrorCode, "Firewall error while attempting NTLM authentication. Expected 401 or 407 but got: " + status.ToString() + " " + reason);
        }
        this.sendLog.Compact();
        // A 2xx reply skips authentication but still waits in state 5 for the headers to end.
        this.pendingState = code[0] == '2' ? 5 : 2;
      }
      else if (this.pendingState == 2 || this.pendingState == 3)
      {
        if (this.pendingState == 2)
        {
          string line = this.sendLog.ReadLine();
          string name = CertificateTools.HeaderParser.GetHeaderName(line);
          string value = CertificateTools.HeaderParser.GetHeaderValue(line);
          if (StringUtil.EqualsIgnoreCase(name, "Content-Length"))
          {
            this.readCount = int.Parse(value.Trim());
            this.writeCount = 0;
          }
          else if (StringUtil.EqualsIgnoreCase(name, "Proxy-Authenticate"))
          {
            // The challenge is whatever follows the scheme name and one space, and it is queued in
            // receiveLog for GenerateNtlmToken. A value no longer than the scheme plus one
            // character adds nothing.
            string scheme = this.GetAuthScheme();
            if (value.Length > scheme.Length + 1)
              this.receiveLog.Append(StringUtil.Tail(value, scheme.Length + 1));
          }
          else if (StringUtil.EqualsIgnoreCase(name, "Transfer-Encoding") && value.Length > 0 && StringUtil.EqualsIgnoreCase(value, "Chunked"))
          {
            this.isReading = true;
          }

          // An empty final call marks the end of the headers. Chunked replies go to state 6 for a
          // chunk size, and others go to state 3 with the transport reading raw bytes.
          if (isFinal && body.Length == 0)
          {
            this.pendingState = this.isReading ? 6 : 3;
            if (this.pendingState == 3)
            {
              this.Transport2.SetDelimiter(LicenseChecker.Empty);
              this.Transport2.SetAutoAdjust(false);
            }
          }

          this.sendLog.Compact();

          // Only a non-chunked reply with no body falls through here, so the token request is sent
          // without waiting for more data.
          if (this.pendingState != 3 || this.readCount != 0)
            return;
        }

        // Body bytes are counted and thrown away, and nothing more happens until at least
        // readCount bytes have arrived.
        this.writeCount += this.sendLog.Available();
        this.sendLog.Compact();
        if (this.writeCount < this.readCount)
          return;

        this.Transport2.SetDelimiter(LicenseChecker.Empty);
        this.Transport2.SetAutoAdjust(true);

        // A nonzero chunk has been used up, so the next chunk size is read. A zero-size chunk
        // arrives here with readCount 0 and goes on to send the token.
        if (this.isReading && this.readCount > 0)
        {
          this.pendingState = 6;
          return;
        }

        // The token is built from the scheme, the proxy user and password, the remote host and the
        // challenge read back from receiveLog.
        string token = this.GenerateNtlmToken(this.GetAuthScheme(), this.Proxy.GetUser(), this.Proxy.GetPassword(), this.GetRemoteHost(), this.receiveLog.ReadLine());
        string host = this.GetRemoteHost();
        // IPv6 literals are put in brackets so the port colon stays separate, so ::1 with port 443
        // becomes [::1]:443.
        if (NetworkHelpers.IsIPv6String(host))
        {
          host = "[" + host + "]";
        }
        string request = "CONNECT " + host + ":" + this.GetRemotePort().ToString() + " " + this.httpVersion
          + "\r\n"
          + (!StringUtil.EqualsIgnoreCase(this.httpVersion, "HTTP/1.0") ? "Host: " + host + ":" + this.GetRemotePort().ToString() + "\r\n" : "")
          + "Proxy-Authorization: " + this.GetAuthScheme() + " " + token + "\r\nProxy-Connection: Keep-Alive\r\n" + this.BuildUserAgentHeader()
          + "\r\n";
        await this.OnDataReceivedAsync(StringUtil.ToBytes(request)).ConfigureAwait(false);
        // The counters and chunk mode are reset so the reply to the authenticated CONNECT is
        // parsed fresh from state 4.
        this.isReading = false;
        this.readCount = 0;
        this.writeCount = 0;
        this.pendingState = 4;
      }
      else if (this.pendingState == 6)
      {
        // With nothing buffered the state stays the same. Otherwise the hex chunk size, such as
        // "400" for 1024, sets how many bytes state 3 must skip.
        if (this.sendLog.Available() > 0)
        {
          this.readCount = int.Parse(this.sendLog.ReadLine().Trim(), NumberStyles.HexNumber);
          this.writeCount = 0;
          this.pendingState = 3;
          this.Transport2.SetDelimiter(LicenseChecker.Empty);
          this.Transport2.SetAutoAdjust(false);
        }
        this.sendLog.Compact();
      }
      else if (this.pendingState == 4)
      {
        string line = this.sendLog.ReadLine();
        int first = line.IndexOf(" ", StringComparison.Ordinal);
        int second = line.IndexOf(" ", first + 1, StringComparison.Ordinal);
        string code = StringUtil.Slice(line, first + 1, second);
        string reason = StringUtil.Tail(line, second + 1);
        // Only a code starting with 2 is accepted now, and the failure detail is the next line of
        // receiveLog.
        if (code[0] != '2')
        {
          await this.ConnectInternalAsync(false, false).ConfigureAwait(false);
          await this.OpenTunnelAsync(FirewallErrorCode, this.receiveLog.ReadLine(), this.GetCancellationToken()).ConfigureAwait(false);
          throw new MailException(FirewallErrorCode, "Firewall error after NTLM authentication. Expected a status code beginning with 2 but got: " + code + " " + reason);
        }
        this.sendLog.Compact();
        this.pendingState = 5;
      }
      else if (this.pendingState == 5)
      {
        this.sendLog.Compact();
        // Negotiation starts only on an empty final call at the end of the headers, and earlier
        // header lines are thrown away.
        if (!isFinal || body.Length != 0)
          return;
        this.Transport2.SetAutoAdjust(this.savedSettings);
        this.Transport2.SetDelimiter(this.writeBuffer);
        await this.NegotiateAsync().ConfigureAwait(false);
      }
    }

    private async Task CheckProxyStatusAsync(byte[] response)
    {
      // The second byte is the status. A value equal to ConfigValue90 leads to negotiation, and
      // any other value picks a message from identdErrorMessages by its offset from ConfigValue90.
      if (response[1] == ConfigValue90)
      {
        await this.NegotiateAsync().ConfigureAwait(false);
      }
      else
      {
        string detail;
        try
        {
          detail = response[1].ToString() + ": " + ProxyTunnel.identdErrorMessages[response[1] - ConfigValue90];
        }
        catch (Exception)
        {
          detail = response[1].ToString() + ": <not known>";
        }

        throw new MailException(FirewallErrorCode, "Firewall error. " + detail + ".");
      }
    }
  }
}
