/*
 * Opens the FTP data channel through keepAliveTimer and reads control-connection replies.
 * OpenDataConnectionAsync first waits for keepAliveTimer to go idle. It then copies the session's
 * TLS settings onto it, unless the IP version is 3 or binary mode is on. When isLoggedIn is set,
 * it sends EPSV or PASV, parses the host and port from ResponseText and connects. Otherwise it
 * sends PORT or EPRT with a local address. Any exception resets keepAliveTimer with
 * ChangeModeAsync(0) and is rethrown as a MailException. CheckReplyAsync sorts a reply by its
 * first digit and tears down the data side on 4xx/5xx replies.
 */
using System;

namespace TlsHandshake {
  internal partial class FtpSession : TransferSession {
    // Prepares the data channel and negotiates passive or active mode with the server.
    public async System.Threading.Tasks.Task OpenDataConnectionAsync()
    {
    // Clears any suffix left from an earlier connection, then pumps StartAsync with a Phase20
    // delay until keepAliveTimer reports idle, so the new setup does not overlap a connection
    // still in use.
    keepAliveTimer.SetUserAgentSuffix("");
    await keepAliveTimer.ConnectInternalAsync(false, false).ConfigureAwait(false);
    while (!keepAliveTimer.IsIdle()) {
      await StartAsync().ConfigureAwait(false);
      await keepAliveTimer.DelayAsync(Phase20).ConfigureAwait(false);
    }
    keepAliveTimer.ResetSession();

    // TLS settings and the SSLSecurityFlags and SSLAlgorithmList config values are copied onto
    // keepAliveTimer only in the else branch.
    if (GetIpVersion() == 3 || isBinaryMode)
      keepAliveTimer.SetIpVersion(3);
    else {
      keepAliveTimer.SetIpVersion(2);
      keepAliveTimer.SetProviderName(GetProviderName());
      keepAliveTimer.SetSslProvider(GetSslProvider());
      keepAliveTimer.SetTimeout4(GetTimeout2());
      keepAliveTimer.SetSslOptions(GetSslOptions());
      keepAliveTimer.SetServerCertificate(GetDefaultCertificate());
      keepAliveTimer.SetUseInternalApiFlag(GetUseInternalApiFlag());
      keepAliveTimer.SetClientCertificate(GetClientCertificateBase());
      keepAliveTimer.CopySettingsFrom(this);
      await keepAliveTimer.ConfigAsync("SSLSecurityFlags=" + await ConfigAsync("SSLSecurityFlags"));
      await keepAliveTimer.ConfigAsync("SSLAlgorithmList=" + await ConfigAsync("SSLAlgorithmList"));
      keepAliveTimer.SetSignatureAlgorithms(GetSignatureAlgorithms());
      keepAliveTimer.SetKeyExchangeGroups(GetKeyExchangeGroups());
      keepAliveTimer.SetClientCertPath(GetClientCertPath());
      keepAliveTimer.SetAllowTls13(GetAllowTls13());
      keepAliveTimer.SetReceiveBufferSize(GetReceiveBufferSize());
      keepAliveTimer.SetRequireClientCert(GetRequireClientCert());
      keepAliveTimer.SetProxyHost(GetProxyHost());
      keepAliveTimer.SetCredentials(GetCredentials());
    }

    keepAliveTimer.SetUseSni(true);
    keepAliveTimer.SetPendingFlag(HasPendingFlag());

    // EPSV follows isTemporary and EPRT follows isSecureData, but the keep-alive flag forces both
    // extended forms.
    bool useEpsv = isTemporary;
    bool useExtendedPort = isSecureData;
    if (GetKeepAliveFlag()) {
      useEpsv = true;
      useExtendedPort = true;
      keepAliveTimer.SetKeepAliveFlag(true);
    }

    // Set local host
    if (!StringUtil.IsEmpty(LocalHost)) {
      keepAliveTimer.SetLocalHost(GetLocalHost());
    }

    await keepAliveTimer.InitializeAsync(isCanceled, maxRetries).ConfigureAwait(false);
    keepAliveTimer.SetLocalPort(lastReplyCode);
    keepAliveTimer.SetMode(GetTimeout());

    try {
      if (isLoggedIn) {
        await SendAsync(useEpsv ? "EPSV" : "PASV").ConfigureAwait(false);

        // Only a reply whose first two characters are "22" (227 for PASV, 229 for EPSV) is parsed;
        // anything else is reported through SendReplyAsync and no connection is made.
        if (ResponseText[0] != '2' || ResponseText[1] != '2') {
          await SendReplyAsync(ReplyCode141, "Unexpected server reply.", GetCancellationToken()).ConfigureAwait(false);
        }
        else {
          if (Proxy == null)
            keepAliveTimer.SetProxy(null);
          else {
            try {
              keepAliveTimer.SetProxy((FirewallSettings) Proxy.Clone());
            }
            catch (Exception) {
            }
          }

          // If there is no "(", IndexOf gives -1, so start becomes 0; the PASV branch then falls
          // back to index 4, just past the three-digit code and space.
          int start = ResponseText.IndexOf("(", StringComparison.Ordinal) + 1;
          int end = ResponseText.IndexOf(")", start, StringComparison.Ordinal);
          if (!useEpsv) {
            if (start == 0)
              start = 4;
            if (end == -1)
              end = ResponseText.Length;
            // Trims non-digit characters from both ends so only the comma-separated numbers
            // remain.
            while (start < ResponseText.Length && !char.IsDigit(ResponseText[start]))
              start++;
            while (end > start && !char.IsDigit(ResponseText[end - 1]))
              end--;
          }
          string data = StringUtil.Substring(ResponseText, start, end);

          int port = 0;
          string host = "";

          if (useEpsv) {
            // The EPSV text between the parentheses is split on "|". At least four fields are
            // required and the fourth is the port; a non-empty second field makes the third the
            // host, otherwise the control connection's remote host is used.
            string[] parts = StringUtil.SplitEx(data, "|", true, true);
            if (parts.Length < 4) {
              string message = "FTP protocol error: invalid server response to EPSV command.";
              throw new MailException(ReplyCode141, message);
            }

            if (parts[1].Length > 0)
              host = parts[2];
            else host = GetRemoteHost();

            try {
              port = int.Parse(parts[3]);
            }
            catch (System.FormatException e) {
              string message = "FTP protocol error: cannot parse port (" + MailException.GetMessage(e) + ").";
              throw new MailException(ReplyCode141, message);
            }
          }
          else {
            string[] parts = StringUtil.Split(data, ",", true);
            if (parts.Length < 6) // 0-3 is IP, 4-5 is port.
            {
              string message = "FTP protocol error: invalid server response to PASV command.";
              throw new MailException(ReplyCode141, message);
            }

            try {
              for (int i = 0; i < 2; i++) {
                port *= 256;
                port += int.Parse(parts[4 + i]);
              }
            }
            catch (System.FormatException e) {
              string message = "FTP protocol error: cannot parse port (" + MailException.GetMessage(e) + ").";
              throw new MailException(ReplyCode141, message);
            }

            if (isEpsvEnabled)
              host = ResolveAddress(GetRemoteHost(), StringUtil.JoinRange(".", parts, 0, 4));
            else if (isSuspended)
              host = GetRemoteHost();
            else host = StringUtil.JoinRange(".", parts, 0, 4);
          }

          // When IPv6 is enabled, the verbose flag is set, and the server reports this machine's
          // own address while the control host differs, the real remote host is stored as the
          // suffix.
          if (keepAliveTimer.IsIpv6Enabled() && IsVerbose2() && host.Equals(GetLocalAddressText()) && !GetRemoteHost().Equals(GetLocalAddressText()))
            keepAliveTimer.SetUserAgentSuffix(GetRemoteHost());
          keepAliveTimer.SetRemoteHost(host);
          keepAliveTimer.SetRemotePort(port);
          WriteLogLine(port, null, false);

          // If binding to the configured local host fails, the error is reported, LocalHost is
          // cleared and BeginSessionAsync is tried once more; a second failure reaches the outer
          // catch.
          try {
            await keepAliveTimer.BeginSessionAsync().ConfigureAwait(false);
          }
          catch (MailException ex) {
            await SendReplyAsync(ex.GetErrorCode(), "Could not open a connection bound to a specific interface, trying INADDR_ANY.", GetCancellationToken()).ConfigureAwait(false);
            keepAliveTimer.SetLocalHost("");
            await keepAliveTimer.BeginSessionAsync().ConfigureAwait(false);
          }

          // With a transfer active, StartAsync is pumped until keepAliveTimer reports
          // IsConnected3.
          if (isTransferActive) {
            while (!keepAliveTimer.IsConnected3()) {
              await StartAsync().ConfigureAwait(false);
            }
          }
        }
      }
      else {
        await keepAliveTimer.CloseAsync(true).ConfigureAwait(false);

        // A non-empty currentPath is sent as the address unchanged; otherwise one is built from
        // keepAliveTimer's local port and from listingText, or the local host when listingText is
        // empty.
        string address = currentPath;
        if (address == null || address.Length == 0) {
          int localPort = keepAliveTimer.GetLocalPort();

          string localHost = StringUtil.IsEmpty(listingText) ? keepAliveTimer.GetLocalHost() : listingText;
          if (useExtendedPort) {
            int family = 1;
            if (GetKeepAliveFlag()) {
              family = 2;
              // An IPv6 zone suffix is removed, e.g. fe80::1%3 becomes fe80::1.
              int percent = localHost.IndexOf("%", StringComparison.Ordinal);
              if (percent > -1)
                localHost = StringUtil.Substring(localHost, 0, percent);
            }
            address = "|" + family + "|" + localHost + "|" + localPort + "|";
          }
          else {
            string[] octets = StringUtil.Split(localHost, ".", true);
            address = StringUtil.Join(",", octets) + "," + (localPort / 256) + "," + (localPort % 256);
          }
        }

        WriteLogLine(0, address, useExtendedPort);
        if (useExtendedPort) {
          await SendCommandWithArgAsync("EPRT", address).ConfigureAwait(false);
        }
        else {
          await SendCommandWithArgAsync("PORT", address).ConfigureAwait(false);
        }
      }
    }
    catch (Exception e)
    {
      await keepAliveTimer.ChangeModeAsync(0).ConfigureAwait(false);
      throw new MailException(e);
    }
  }

  /// <summary>
  /// Returns acceptEmpty for a 1xx reply after clearing keepAliveTimer's connected state, and true
  /// for 2xx/3xx. Other first digits throw only when throwOnError is set. A 4xx/5xx reply first
  /// drains and reconnects the data side, then throws unless its code is in fileListLines.
  /// </summary>
  public async System.Threading.Tasks.Task<bool> CheckReplyAsync(bool acceptEmpty, bool throwOnError) {
    switch (ResponseText[0]) {
      case '1':
        keepAliveTimer.ClearConnected();
        if (acceptEmpty)
          return true;
        else
          return false;
      case '2': case '3':
        return true;
      case '4': case '5':
        break;
      default:
        if (throwOnError)
          throw new MailException(ReplyCode141, "Unexpected server response: " + ResponseText);
        else return true;
    }

    while (keepAliveTimer.IsConnecting()) {
      await keepAliveTimer.StartAsync().ConfigureAwait(false);
    }
    await keepAliveTimer.ConnectInternalAsync(false, false).ConfigureAwait(false);
    if (!keepAliveTimer.IsConnected3())
      await keepAliveTimer.ChangeModeAsync(0).ConfigureAwait(false);

    // Example: "550 No files" yields "550"; if fileListLines holds it, the error is accepted and
    // true is returned.
    string code = StringUtil.Substring(ResponseText, 0, 3);
    if (StringUtil.ArrayContains(fileListLines, code))
      throwOnError = false;
    if (throwOnError)
      throw new MailException(ReplyCode141, "FTP protocol error: " + ResponseText);
    return true;
  }

  public async System.Threading.Tasks.Task ApplySecureModesAsync(bool useSecure) {
    // Passes true as the second argument to ApplyModesAsync.
    await ApplyModesAsync(useSecure, true).ConfigureAwait(false);
  }
}
}
