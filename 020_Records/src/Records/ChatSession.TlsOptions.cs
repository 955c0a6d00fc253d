/*
 * Implements the client's TLS, proxy-address, authentication and certificate callbacks as a
 * partial class that keeps its own fields and forwards most options to the shared state object.
 * Setters take the aer lock before touching state, while getters read without it. Incoming data,
 * window size and server flag are also kept locally so RestoreSessionState can reapply them later.
 * Callbacks for certificate checks, handshake results, messages and logs check base.q against
 * AddressResolver.X(); on a mismatch they queue their arguments in messageQueue and block in
 * WaitForMessages, and otherwise they handle the event directly and pass it on to innerHandler.
 */
using System;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

#pragma warning disable 1591

namespace Records
{
  internal partial class ChatSession : ClientBase, IClient
  {
    public bool IsAuthenticated()
    {
      return isAuthenticated;
    }

    /// <summary>
    /// The processed bytes are always kept, but they reach state only while connectionState is 2;
    /// RestoreSessionState replays them otherwise.
    /// </summary>
    public void ReceiveData(byte[] w)
    {
      lock (aer)
      {
        processedData = TextHelper.Q(w);
        if (connectionState == 2)
        {
          state.T(processedData);
        }
      }
    }

    public bool HasValidCredentials()
    {
      // All three must hold: authInfo set, a non-zero firewall type and auto-authorize enabled.
      return authInfo != null && authInfo.GetFirewallType() != 0 && authInfo.GetAutoAuthorize();
    }

    public virtual void SetCurrentRequest(ProxyStream w)
    {
      currentRequest = w;
    }

    public virtual int GetAvailableBytes()
    {
      // Returns 0 unless connectionState is 2; a cached count wins over the live query, and a
      // non-zero h() also forces 0.
      int w;
      lock (aer)
      {
        if (!(connectionState == 2))
        {
          return 0;
        }
        if (hasCachedCount)
        {
          w = cachedCount;
        }
        else if (h() != 0)
        {
          w = 0;
        }
        else
        {
          w = ((ConnectionBase)state).n();
        }
      }
      return w;
    }

    public virtual bool HasPendingOutput()
    {
      return hasPendingOutput;
    }

    public int GetWindowSize()
    {
      return windowSize;
    }

    public void SetWindowSize(int w)
    {
      lock (aer)
      {
        // The value is stored locally before it goes to state so RestoreSessionState can resend
        // it.
        windowSize = w;
        state.s(w);
      }
    }

    public int GetCompressionMethod()
    {
      return state.GetKeepAliveTime();
    }

    public bool CanRenegotiate()
    {
      return ((ConnectionBase)state).M();
    }

    public void SetRenegotiate(bool w)
    {
      lock (aer)
      {
        ((ConnectionBase)state).l(w);
      }
    }

    public void SetVerifyPeer(bool w)
    {
      lock (aer)
      {
        state.SetLingerEnabled(w);
      }
    }

    public bool IsCertificateRequested()
    {
      return state.IsLingerEnabled();
    }

    public void SetProtocolVersion(int w)
    {
      lock (aer)
      {
        state.SetLingerTime(w);
      }
    }

    public int GetCipherSuite()
    {
      return state.GetLingerTime();
    }

    public void SetSessionResume(bool w)
    {
      lock (aer)
      {
        state.SetDebug(w);
      }
    }

    public bool IsSessionResumed()
    {
      return state.IsDebug();
    }

    public virtual void SetAlertOnClose(bool w)
    {
      lock (aer)
      {
        state.SetKeepAlive(w);
      }
    }

    public virtual bool HasAlert()
    {
      return state.IsKeepAlive();
    }

    public void SetCompressionMethod(int w)
    {
      lock (aer)
      {
        state.SetKeepAliveTime(w);
      }
    }

    public virtual void SetMaxFragmentLength(int w)
    {
      lock (aer)
      {
        state.SetKeepAliveInterval(w);
      }
    }

    public virtual int GetMaxFragmentLength()
    {
      return state.GetKeepAliveInterval();
    }

    public virtual void SetHeartbeatMode(int w)
    {
      lock (aer)
      {
        state.ApplyReceiveBufferSize(w);
      }
    }

    public virtual void SetSignatureAlgorithm(int w)
    {
      lock (aer)
      {
        state.SetSendBufferSize(w);
      }
    }

    public int GetHeartbeatMode()
    {
      return state.GetRecvBufferSize();
    }

    public int GetSignatureAlgorithm()
    {
      return state.GetSendBufferSize();
    }


    public override void SetNoDelay(int w)
    {
      base.SetNoDelay(w);
      // Only positive values turn state blocking on; zero and negatives turn it off.
      state.SetBlocking((w > 0));
    }

    internal void SetDateTicks(long w)
    {
      lock (aer)
      {
        ((ConnectionBase)state).A(w);
      }
    }

    internal long GetDateTicks()
    {
      return ((ConnectionBase)state).Q();
    }


    private string BuildUserAgentHeader()
    {
      string w = authInfo.GetRealm();
      string x;
      // An empty realm, as judged by TextHelper.NN, yields "" so no User-Agent line is added;
      // otherwise the header ends with CRLF.
      if (!TextHelper.NN(w))
      {
        x = "User-Agent: " + w + "\r\n";
      }
      else
      {
        x = "";
      }
      return x;
    }

    private string GetAuthScheme()
    {
      // Only firewall type 4 selects "NTLM"; every other type falls back to "Negotiate".
      return authInfo.GetFirewallType() == 4 ? "NTLM" : "Negotiate";
    }

    private object GetClientCertificateData()
    {
      return state.Wl() == null ? null : state.Wl().yI();
    }

    internal string GenerateAuthToken(string w, string ab, string ad, string af,
        string ak)
    {
      // The generator is created once and reused, but useCredentials is reapplied on every call so
      // changes take effect on the next token.
      if (authenticator == null)
      {
        authenticator = new AuthTokenGenerator(false, allowInsecure, requireClientAuth);
        authenticator.O(Hf());
        authenticator.K(fl());
      }
      try
      {
        authenticator.M(useCredentials);
        byte[] am = TextHelper.l(TextHelper.UO(ak));
        byte[] an = authenticator.X(w, ab, authTarget, ad, af, am, GetClientCertificateData());
        // A null token from the generator becomes an empty string rather than an error.
        if (an == null)
          return "";
        string ap = TextHelper.Ub(TextHelper.V(an));
        // CRLF pairs are stripped so the encoded token fits on one header line.
        return ap.Replace("\r\n", "");
      }
      catch (Exception e)
      {
        // Any failure, including from the string helpers, is rethrown as a TlsException with code
        // 0.
        throw new TlsException(0, TlsException.K(e));
      }
    }

    private byte[] BuildAddressBlock(string w)
    {
      StringTokenizer ab = new StringTokenizer(w, ".");
      byte[] ad = new byte[5];
      ad[0] = 1;
      int af = 1;
      while (ab.r())
      {
        try
        {
          // A fifth numeric part sets af to 6, so "1.2.3.4.5" is treated as a name, not an
          // address.
          if (af > 4)
          {
            af = 6;
            break;
          }
          ad[af++] = (byte)int.Parse(ab.B().Trim());
        }
        catch (FormatException)
        {
          // A non-numeric part marks the input as a name; the next pass then breaks out through
          // the af > 4 check.
          af = 6;
        }
      }
      // af stays 1 when there were no tokens; both that case and 6 produce a type-3 block of
      // length byte plus raw bytes, e.g. "host" gives {3,4,'h','o','s','t'}.
      if (af == 1 || af == 6)
      {
        byte ap = (byte)w.Length;
        ad = new byte[ap + 2];
        ad[0] = 3;
        ad[1] = ap;
        Array.Copy(TextHelper.ToBytes(w), 0, ad, 2, ap);
      }
      return ad;
    }

    private void ConfigureProxyFrame(byte w, byte ab)
    {
      int ad;
      string af;
      switch (w)
      {
        // Each type picks the byte count passed to state.s and a text prefix for the address; type
        // 3 uses the length byte plus 2.
        case 1:
          af = (ab & 255).ToString() + ".";
          ad = 5;
          break;
        case 3:
          af = "";
          ad = (byte)(ab + 2);
          break;
        case 4:
          af = TextHelper.UA(ab) + ":";
          ad = 17;
          break;
        default:
          // Any other type byte aborts with code 118 and the formatted rawAddress.
          throw new TlsException(118, "Firewall error. " + TextHelper.UJ(rawAddress) + ".");
      }
      if (keepPrefix)
      {
        pendingPrefix = af;
      }
      // The prefix is kept only when keepPrefix is set, but pendingStep always moves to 4.
      pendingStep = 4;
      state.s(ad);
    }

    private void RestoreSessionState()
    {
      state.T(processedData);
      state.s(windowSize);
      state.X(isServer);
    }

    protected internal virtual void OnDataSent(byte[] w)
    {
    }

    protected internal virtual void OnStateChanged(object w)
    {
    }

    internal void FailHandshake(TlsException w)
    {
      if (connectionState == 2)
      {
        e(w);
      }
    }

    internal void ClearOutputFlag()
    {
      hasPendingOutput = false;
    }

    public void ApplyProtocolSettings()
    {
      // Provider mode 1 is rejected at once unless EmptyArrays.K is true.
      if (!EmptyArrays.K && providerMode == 1) throw new TlsException(202, "The value set for SSLProvider is not compatible with the value set for UseInternalSecurityAPI");
      bool w = false;
      if (providerMode == 1 && (fR() & 12288) == 12288)
      {
        // tls13SupportCache is -1 style unknown until first checked, then holds 1 or 0 so the OS
        // probe runs once.
        if (tls13SupportCache < 0)
        {
          tls13SupportCache = IsWindowsTls13Capable() ? 1 : 0;
        }
        if (tls13SupportCache == 1)
        {
          w = true;
        }
        else
        {
          // Without tls13Fallback an unsupported OS is an error; with it the method continues with
          // w left false.
          if (!tls13Fallback) throw new TlsException(202, "TLS1.3 is not supported on the current version of Windows.");
        }
      }
      if (providerMode == 0)
      {
        if ((aes & 8) != 0)
        {
          // Mode 0 clears the 8 bit of aes; mode 1 clears bits 1 and 8 (mask -10) and calls
          // base.W(0) only when TLS 1.3 support was found; mode 2 sets bit 8. Other modes change
          // nothing.
          aes &= -9;
        }
      }
      else if (providerMode == 1)
      {
        base.X(false);
        aes &= -10;
        if (w) base.W(0);
      }
      else if (providerMode == 2)
      {
        aes |= 8;
      }
    }

    public bool IsWindowsTls13Capable()
    {
      if (!EmptyArrays.M())
      {
        return false;
      }
      bool w = OsVersion.F();
      int[] ab = OsVersion.p();
      // The build threshold depends on OsVersion.F(): 20348 when it is true, 22000 when false, and
      // the major version must be at least 10.
      return ab[0] >= 10 && ((w && ab[2] >= 20348) || (!w && ab[2] >= 22000));
    }

    protected internal void ValidateProtocols()
    {
      // Provider settings are applied first, so their errors surface before the protocol check.
      ApplyProtocolSettings();
      if (protocolCheckMode == 1 && ((EmptyArrays)this).r())
      {
        // The combined message is checked first so that enabling both masks reports both at once.
        if ((EnabledProtocols & 48) != 0 && (EnabledProtocols & 12) != 0)
        {
          throw new TlsException(278, "Unsupported SSL protocols enabled: SSL 3.0, SSL 2.0");
        }
        if ((EnabledProtocols & 48) != 0)
        {
          throw new TlsException(278, "Unsupported SSL protocol enabled: SSL 3.0");
        }
        if ((EnabledProtocols & 12) != 0)
        {
          throw new TlsException(278, "Unsupported SSL protocol enabled: SSL 2.0");
        }
      }
    }

    public static void ParseCipherSuites(bool w, string ab)
    {
      // A lone "*" accepts everything and skips validation.
      if (TextHelper.TF(ab.Trim(), "*")) return;
      string[] ad = TextHelper.r(ab, ";", true);
      for (int ak = 0; ak < ad.Length; ak++)
      {
        bool al = true;
        if (w)
        {
          // With w set, a name is valid only if it maps to an id above 0; otherwise the
          // upper-cased name goes through G, which needs EmptyArrays.M().
          al = CipherSuite.GetIdByName(ad[ak], EmptyArrays.c) > 0;
        }
        else
        {
          if (!EmptyArrays.M())
          {
            throw new TlsException(702, "Functionality not available on " + PlatformInfo2.C() + ".");
          }
          uint an = 0u;
          al = G(ad[ak].ToUpper(), ref an);
        }
        // The first invalid entry stops the scan and is named in the error; nothing is stored when
        // all entries pass.
        if (!al) throw new TlsException(202, "Invalid SSLEnabledCipherSuites Value: " + ad[ak] + ".");
      }
    }

    protected internal virtual void WaitForMessages()
    {
      // Blocks in 20-unit waits on aer until aem is set or messageQueue.W() reports true.
      while (aem == null && !messageQueue.W())
      {
        AsyncHelper.W(AddressResolver.H(aer, 20));
      }
    }

    internal void ForwardMessage(string w)
    {
      DeliverMessage(w);
    }

    public virtual void OnConnected()
    {
    }

    public virtual void DeliverMessage(string w)
    {
      // Off the base.q context the message is queued and the caller waits; otherwise it goes to
      // innerHandler, and is dropped when there is none.
      if (base.q != null && !((object)AddressResolver.X() == (object)base.q))
      {
        messageQueue.i(w);
        WaitForMessages();
      }
      else if (innerHandler != null)
      {
        innerHandler.DeliverMessage(w);
      }
    }

    internal void ValidateServerCert(byte[] w, string ab, string ad, string af, bool[] ak)
    {
      CheckCertificateChain(w, ab, ad, af, ak);
    }

    public virtual void CheckCertificateChain(byte[] w, string ab, string ad, string af, bool[] ak)
    {
      if (base.q != null && !((object)AddressResolver.X() == (object)base.q))
      {
        messageQueue.W(w, ab, ad, af, ak);
        WaitForMessages();
      }
      else
      {
        CertificateData al = fH();
        CertificateData am = new CertificateData(w);
        // ak[0] is an in/out accept flag: skipVerification sets it, and each stored chain is
        // consulted only while it is still false and its bytes are non-empty.
        if (skipVerification)
        {
          ak[0] = true;
        }
        else if (al != null)
        {
          byte[] ar = al.A();
          if (!ak[0] && ar.Length != 0)
          {
            // Bytes matching ChainResultCodes.H accept outright; otherwise the stored bytes must
            // match the new certificate's bytes.
            if (TextHelper.n(ar, ChainResultCodes.H))
            {
              ak[0] = true;
            }
            else
            {
              ak[0] = TextHelper.d(ar, am.A());
            }
          }
        }
        if (!ak[0] && serverChain != null)
        {
          byte[] ax = serverChain.A();
          if (ax.Length != 0)
          {
            if (TextHelper.n(ax, ChainResultCodes.H))
            {
              ak[0] = true;
            }
            else
            {
              ak[0] = TextHelper.d(ax, am.A());
            }
          }
        }
        // The new certificate is recorded whether or not it was accepted, and innerHandler still
        // sees and can change ak.
        lastChain = am;
        if (innerHandler != null)
        {
          innerHandler.CheckCertificateChain(w, ab, ad, af, ak);
        }
      }
    }

    public virtual void OnHandshakeComplete(TlsException w)
    {
      if (base.q != null && !((object)AddressResolver.X() == (object)base.q))
      {
        messageQueue.U(w);
        WaitForMessages();
      }
      else
      {
        // A null exception means success; a non-null one means the handshake or connection failed.
        if (w == null)
        {
          LogMessage("SSL handshake complete.", aem);
          if (state.Wl() != null)
          {
            object ak = state.Wl().yR();
            // The previous certificate object is disposed only when a different key arrives, so
            // the same key keeps its instance.
            if (ak != null && !ak.Equals(lastCertificateKey))
            {
              if (lastCertificate is IDisposable)
              {
                ((IDisposable)lastCertificate).Dispose();
              }
              lastCertificate = ak;
            }
            lastCertificateKey = ak;
          }
        }
        else
        {
          Y(w);
          LogMessage("SSL connection broken.", aem);
          try
          {
            // TlsExceptions from the close call are swallowed so the failure in w is the one
            // reported.
            AsyncHelper.W(x(false, false));
          }
          catch (TlsException)
          {
          }
        }
        // Alerts go out after any failure, or on success only while connectionState is 2.
        if (connectionState == 2 || w != null)
        {
          AsyncHelper.W(SendAlertAsync(w));
        }
        handshakeStep = 3;
      }
    }

    public void LogMessage(string w, TlsException ab)
    {
      // Queuing for another context happens only while isLogging is set; otherwise the entry is
      // written here.
      if (isLogging && base.q != null && !((object)AddressResolver.X() == (object)base.q))
      {
        messageQueue.d(w, ab);
        WaitForMessages();
      }
      else if (ab == null)
      {
        // A null exception is logged as code 0 with "OK"; otherwise its code and text are used.
        LogTrace(w, 0, "OK", "");
      }
      else
      {
        LogTrace(w, ab.K(), ab.T(), "");
      }
    }

    public virtual void LogTrace(string w, int ab, string ad, string af)
    {
      // Without a traceSink the entry is discarded.
      if (traceSink != null)
      {
        traceSink.X(w, ab, ad);
      }
    }
  }
}
