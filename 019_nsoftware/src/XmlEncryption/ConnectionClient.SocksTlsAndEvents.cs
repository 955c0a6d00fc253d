/*
 * Holds the SOCKS address helpers, SSL provider and protocol checks, and event relaying for the
 * connection client. Log, certificate, handshake and status events raised outside the owner
 * context are posted through RelayHandler. The calling thread then blocks in WaitForEvents until
 * an error is pending or the relay stops. Inside the owner context, the same events go straight to
 * eventSink or events. The static constructor fills the error text tables and marks TLS 1.3
 * support as unknown, so ApplySslProvider can check it once and cache the result.
 */
using System;

namespace XmlEncryption
{
	internal sealed partial class ConnectionClient : BaseEncoder, ISocksHandler
	{
    #region Static constructor

    static ConnectionClient()
    {
      // Index 0 is empty, so a nonzero reply code n finds its text at index n in both tables.
      Socks5Errors = new string[]{"", "General SOCKS server failure.", "Connection not allowed by ruleset.", "Network unreachable.", "Host unreachable.", "Connection refused.", "TTL expired.", "Command not supported.", "Address type not supported."};
      Socks4Errors = new string[]{"", "Request rejected or failed.", "Request rejected because SOCKS server cannot connect to identd on the client.", "Request rejected because the client program and identd report different user-ids."};
      // -1 means not yet checked; ApplySslProvider replaces it with 1 or 0 the first time the
      // check is needed.
      tls13Supported = -1;
    }

    #endregion
    #region Private methods

    private byte[] EncodeAddress(string host)
    {
      DelimitedList parts = new DelimitedList(host, ".");
      byte[] address = new byte[5];
      address[0] = 1;
      int index = 1;
      while (parts.HasMore())
      {
        try
        {
          // A fifth dotted part makes the host too long for the four octet slots, so it falls back
          // to the domain-name form.
          if (index > 4)
          {
            index = 6;
            break;
          }
          address[index++] = (byte)int.Parse(parts.Next().Trim());
        }
        catch (FormatException)
        {
          // A non-numeric part marks the host as a name; the next pass breaks because index 6 is
          // above 4.
          index = 6;
        }
      }
      // Index 1 means no part was stored, and 6 means the numeric parse was abandoned; either case
      // uses the type 3 length-prefixed form.
      if (index == 1 || index == 6)
      {
        byte length = (byte)host.Length;
        address = new byte[length + 2];
        address[0] = 3;
        address[1] = length;
        Array.Copy(StringUtils.ToBytes(host), 0, address, 2, length);
      }
      return address;
    }

    /// <summary>
    /// firstByte is the byte that follows the address type in the reply, so the read length set
    /// here covers the rest of the address plus the 2 port bytes.
    /// </summary>
    private void ReadBoundAddressType(byte addressType, byte firstByte)
    {
      int remaining;
      string prefix;
      switch (addressType)
      {
        case 1:
          prefix = (firstByte & 255).ToString() + ".";
          // One octet is already in firstByte: 3 more octets plus 2 port bytes gives 5.
          remaining = 5;
          break;
        case 3:
          prefix = "";
          // For a name, firstByte is its length, so a 9-byte name needs 9 + 2 = 11 more bytes.
          remaining = (byte)(firstByte + 2);
          break;
        case 4:
          prefix = StringUtils.ByteToHex(firstByte) + ":";
          // 15 remaining address bytes plus 2 port bytes gives 17.
          remaining = 17;
          break;
        default:
          throw new ArchiveException(118, "Firewall error. " + StringUtils.BytesToHex(lastReply) + ".");
      }
      if (captureBoundAddress)
      {
        // Only the first piece is stored here; the rest arrives with the read that readState 4
        // sets up.
        boundAddress = prefix;
      }
      readState = 4;
      transport.SetReadLength(remaining);
    }

    private void RestoreReadState()
    {
      transport.SetReadMode(savedReadMode);
      transport.SetReadLength(savedReadLength);
      transport.SetActivityTime(lastActivityTime);
    }

    #endregion
    #region Protected methods

    protected internal void HandleEvent(object value)
    {
    }

    protected internal void HandleData(byte[] data)
    {
    }

    #endregion
    #region Internal methods

    /// <summary>
    /// Errors are raised only while handshakeState is 2; in any other state they are dropped.
    /// </summary>
    internal void ReportErrorIfActive(ArchiveException error)
    {
      if (handshakeState == 2)
      {
        RaiseError(error);
      }
    }

    internal void ClearBusy()
    {
      Busy = false;
    }

    #endregion
    #region Public methods

    public void ApplySslProvider()
    {
      // Provider 1 needs system security; it is rejected outright when that is unavailable.
      if(!Constants.SystemSecurityAvailable && sslProvider==1)throw new ArchiveException(202,"The value set for SSLProvider is not compatible with the value set for UseInternalSecurityAPI");
      bool disableTls13 = false;
      // The OS check runs only for provider 1 when both bits of 12288 are set in the protocol
      // flags. Its result is cached in tls13Supported, so later calls skip it.
      if (sslProvider == 1 && (GetProtocolFlags()& 12288)==12288)
      {
        if (tls13Supported < 0)
        {
          tls13Supported=IsTls13Supported()?1:0;
        }
        if (tls13Supported ==1)
        {
          disableTls13 = true;
        }
        else
        {
          // When the OS check fails, this throws unless tls13Optional is set; with the flag set,
          // the flags pass unchanged.
          if(!tls13Optional)throw new ArchiveException(202,"TLS1.3 is not supported on the current version of Windows.");
        }
      }
      // Each provider adjusts sslFlags: 0 clears bit 8, 1 clears bits 1 and 8 and turns security
      // mode off, and 2 sets bit 8.
      if (sslProvider == 0)
      {
        if ((sslFlags & 8)!=0)
        {
          sslFlags &= ~8;
        }
      }
      else if (sslProvider == 1)
      {
        SetSecurityMode(false);
        sslFlags &= ~9;
        if(disableTls13)SetTlsVersion(0);
      }
      else if (sslProvider == 2)
      {
        sslFlags |= 8;
      }
    }

    public bool IsTls13Supported()
    {
      if (!Constants.IsWindows())return false;
      bool isServer = OsVersionInfo.IsServer();
      int[] version = OsVersionInfo.GetVersion();
      // Needs Windows major version 10 or later and a third version element of at least 20348 on
      // servers or 22000 otherwise. For example, a client at 19045 returns false.
      return version[0] >= 10 && ((isServer && version[2] >= 20348) || (!isServer && version[2] >= 22000));
    }

    protected internal void CheckSslProtocols()
    {
      // The provider is applied first, so provider errors surface before the protocol mask is
      // checked.
      ApplySslProvider();
      if (sslStartMode == 1 && UsesSsl())
      {
        // The messages tie mask 48 to SSL 3.0 and mask 12 to SSL 2.0; when both are enabled, one
        // combined message is thrown.
        if ((enabledProtocols & 48)!=0 && (enabledProtocols & 12)!=0)
        {
          throw new ArchiveException(278,"Unsupported SSL protocols enabled: SSL 3.0, SSL 2.0");
        }
        if ((enabledProtocols & 48)!=0)
        {
          throw new ArchiveException(278,"Unsupported SSL protocol enabled: SSL 3.0");
        }
        if ((enabledProtocols & 12)!=0)
        {
          throw new ArchiveException(278,"Unsupported SSL protocol enabled: SSL 2.0");
        }
      }
    }

    public static void ValidateCipherSuites(bool internalApi, string suites)
    {
      // "*" accepts every suite. Any other value must name only recognised suites, separated by
      // ';'.
      if (StringUtils.AreEqual(suites.Trim(),"*"))return;
      string[] names=StringUtils.Split(suites,";",true);
      for (int i=0;i<names.Length;i++)
      {
        bool valid=true;
        if (internalApi)
        {
          // With the internal API, a name is valid only when the table lookup returns a positive
          // id.
          valid=CipherSuiteTable.Lookup(names[i],Constants.CipherSuites)>0;
        }
        else
        {
          if (!Constants.IsWindows())
          {
            throw new ArchiveException(702,"Functionality not available on "+EmptyBytes.GetPlatformName()+".");
          }
          uint id = 0;
          valid = TryResolveAddress(names[i].ToUpper(),ref id);
        }
        // Validation stops at the first invalid name, and the error names that suite.
        if (!valid)throw new ArchiveException(202,"Invalid SSLEnabledCipherSuites Value: "+names[i]+".");
      }
    }

    #endregion
    #region Event relay

    protected internal void WaitForEvents()
    {
      while (base.PendingError == null && !RelayHandler.IsStopped())
      {
        // Polls every 20 ms until the relayed handler finishes or an error has been recorded.
        ResultChecker.Wait(DictionaryHelper.Delay(waitSource, 20));
      }
    }

    internal void Log(string message)
    {
      WriteLog(message);
    }

    public void Release()
    {
    }

    public void WriteLog(string message)
    {
      // When an owner context exists and the caller runs elsewhere, the message is posted and the
      // caller blocks. Otherwise it goes to eventSink, or nowhere if there is none.
      if (ownerContext != null && !ReferenceEquals(DictionaryHelper.CurrentContext(), ownerContext))
      {
        RelayHandler.PostLog(message);
        WaitForEvents();
      }
      else if (eventSink != null)
      {
        eventSink.WriteLog(message);
      }
    }

    internal void CheckServerCertificate(byte[] certificate, string issuer, string subject, string status, bool[] accept)
    {
      VerifyServerCertificate(certificate, issuer, subject, status, accept);
    }

    /// <summary>
    /// accept is a one-element in/out flag. Acceptance is decided in this order: accept-any, then
    /// the certificate from GetCertificateForAuth, then AcceptedServerCert, and finally eventSink,
    /// which may override all of them.
    /// </summary>
    public void VerifyServerCertificate(byte[] certificate, string issuer, string subject, string status, bool[] accept)
    {
      if (ownerContext != null && !ReferenceEquals(DictionaryHelper.CurrentContext(), ownerContext))
      {
        RelayHandler.PostCertificate(certificate, issuer, subject, status, accept);
        WaitForEvents();
      }
      else
      {
        CertificateRef expected = GetCertificateForAuth();
        CertificateRef received = new CertificateRef(certificate);
        if (acceptAnyCertificate)
        {
          accept[0] = true;
        }
        else if (expected != null)
        {
          byte[] expectedBytes = expected.GetEncoded();
          // This check is skipped if the flag is already true or the expected certificate encodes
          // to no bytes. The AnyCertificate marker accepts any server certificate.
          if (!accept[0] && expectedBytes.Length != 0)
          {
            if (StringUtils.SameBytes(expectedBytes, EmptyMarker.AnyCertificate))
            {
              accept[0] = true;
            }
            else
            {
              accept[0] = StringUtils.MatchBytes(expectedBytes, received.GetEncoded());
            }
          }
        }
        if (!accept[0] && AcceptedServerCert != null)
        {
          byte[] acceptedBytes = AcceptedServerCert.GetEncoded();
          if (acceptedBytes.Length != 0)
          {
            if (StringUtils.SameBytes(acceptedBytes, EmptyMarker.AnyCertificate))
            {
              accept[0] = true;
            }
            else
            {
              accept[0] = StringUtils.MatchBytes(acceptedBytes, received.GetEncoded());
            }
          }
        }
        // The received certificate is stored whether or not it was accepted.
        serverCertificate = received;
        if (eventSink != null)
        {
          eventSink.VerifyServerCertificate(certificate, issuer, subject, status, accept);
        }
      }
    }

    public void OnHandshakeComplete(ArchiveException error)
    {
      if (ownerContext != null && !ReferenceEquals(DictionaryHelper.CurrentContext(), ownerContext))
      {
        RelayHandler.PostHandshake(error);
        WaitForEvents();
      }
      else
      {
        if (error == null)
        {
          // PendingError is passed through, so an earlier error still appears in this success
          // status.
          ReportStatus("SSL handshake complete.", base.PendingError);
          if (transport.GetSecurityContext() != null)
          {
            object session = transport.GetSecurityContext().GetSession();
            // The cached session is replaced only when a different session arrives; the old cache
            // is disposed first if it is disposable.
            if (session != null && !session.Equals(lastSession))
            {
              if (sessionCache is IDisposable)
              {
                ((IDisposable)sessionCache).Dispose();
              }
              sessionCache = session;
            }
            lastSession = session;
          }
        }
        else
        {
          SetError(error);
          ReportStatus("SSL connection broken.", base.PendingError);
          try
          {
            // Failures from NegotiateAsync are swallowed here, so the error recorded by SetError
            // stays the one reported.
            ResultChecker.Wait(NegotiateAsync(false, false));
          }
          catch (ArchiveException)
          {
          }
        }
        if (handshakeState == 2 || error != null)
        {
          ResultChecker.Wait(ClosePendingAsync(error));
        }
        // State becomes 3 after both success and failure.
        State = 3;
      }
    }

    public void ReportStatus(string message, ArchiveException error)
    {
      // Status is marshalled only when marshalStatus is set. A null error is reported as code 0
      // with "OK".
      if (marshalStatus && ownerContext != null && !ReferenceEquals(DictionaryHelper.CurrentContext(), ownerContext))
      {
        RelayHandler.PostStatus(message, error);
        WaitForEvents();
      }
      else if (error == null)
      {
        FireStatus(message, 0, "OK", "");
      }
      else
      {
        FireStatus(message, error.GetCode(), error.GetDescription(), "");
      }
    }

    public void FireStatus(string message, int code, string description, string detail)
    {
      // The detail argument is not forwarded, and nothing happens when no events handler is
      // attached.
      if (events != null)
      {
        events.OnStatus(message, code, description);
      }
    }

    public override void FireError(int code, string description)
    {
      if (events != null) events.OnError(code, description);
    }

    public void ReportStatus(int code, string message, string detail)
    {
    }

    #endregion
  }
}
