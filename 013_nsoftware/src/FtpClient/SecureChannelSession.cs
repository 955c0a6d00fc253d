/*
 * Wraps a byte transport in a Windows-based TLS channel. It obtains or reuses credentials, drives
 * the handshake through SSLSockFilter, checks the peer certificate chain (with optional revocation
 * and extra-CA checks), then encrypts outgoing writes and decrypts incoming records. Incoming
 * bytes enter through ReadAsync, are appended to receiveBuffer, and ProcessReceivedAsync
 * repeatedly calls ProcessHandshakeAsync or DecryptReceived until no complete work remains, then
 * offers the leading plaintext to transport.s. receiveBuffer, bufferedLength and plainLength are
 * shared by all these paths. The setters must run before BeginHandshakeAsync, and WriteAsync only
 * encrypts after ReadStreamSizes has sized sendBuffer at handshake completion.
 */
using System;

using nsoftware.Sys.Internal.Public;

namespace FtpClient {
  internal sealed class SecureChannelSession : ITimeoutProvider, IEncryptionStream
  {
    public static bool IsWindowsXp;

    public static bool IsAlpnSupported;

    /// <summary>
    /// Sets both platform flags once per process. IsAlpnSupported stays false if the version query
    /// throws.
    /// </summary>
    static SecureChannelSession()
    {
      SecureChannelSession.IsWindowsXp = false;
      SecureChannelSession.IsAlpnSupported = false;
      Version oSVersion = Environment.OSVersion.Version;
      // Compares the major and minor numbers reported by Environment.OSVersion, so only version
      // 5.1 sets the flag; DecryptReceived reads it for a special case.
      SecureChannelSession.IsWindowsXp = oSVersion.Major == 5 && oSVersion.Minor == 1;
      try
      {
        // The packed value holds the major version in the high 16 bits and the minor in the low
        // 16. For example, 0x00060003 gives major 6 and minor 3, which enables ALPN; 6.2 does not,
        // and any major above 6 does.
        int win32NTVersion = RtlLib.GetWin32NTVersion();
        int num = win32NTVersion & 65535;
        int num1 = win32NTVersion >> 16;
        SecureChannelSession.IsAlpnSupported = (num1 > 6 ? true : num1 == 6 && num >= 3);
      }
      catch (Exception)
      {
      }
    }

    private bool isSecure = false;

    private bool channelOpen = false;

    private bool remoteClosed = false;

    private bool handshaking = false;

    private bool isClient = true;

    private bool renegotiating = false;

    private bool reuseSession = false;

    private bool mutualAuth = true;

    private bool credentialOption = false;

    private bool reportChain = false;

    private bool allowRenegotiation = true;

    private SessionOptions sessionOptions = new SessionOptions();

    private int credentialFlags = 0;

    private int protocols = 0;

    private int chainPolicyFlags = 0;

    /// <summary>
    /// Count of decrypted bytes at the front of receiveBuffer once the channel is secure. Bytes
    /// from plainLength up to bufferedLength are still undecrypted input.
    /// </summary>
    private int plainLength = 0;

    /// <summary>
    /// Total number of valid bytes in receiveBuffer, covering plaintext and any not-yet-processed
    /// ciphertext or handshake data.
    /// </summary>
    private int bufferedLength = 0;

    /// <summary>
    /// headerSize, maxMessageSize and trailerSize come from ReadStreamSizes and fix the layout of
    /// sendBuffer for each encrypted chunk.
    /// </summary>
    private int headerSize = 0;

    private int maxMessageSize = 0;

    private int trailerSize = 0;

    private int chainFlags = 0;

    private string certStore = "";

    private string remoteHost = "";

    private string certSubject = "";

    private string alpnProtocols = "";

    private string negotiatedProtocol = "";

    /// <summary>
    /// Collects negotiated parameters under string keys such as "SSLNegotiatedVersion", filled
    /// during the handshake and by DescribeConnection.
    /// </summary>
    private System.Collections.Hashtable connectionInfo = new System.Collections.Hashtable(6);

    private string trustedCaCertificates = "";

    private byte[] receiveBuffer = null;

    private byte[] sendBuffer = null;

    private SecureCredentials credentials = null;

    private SecHandle securityContext = null;

    private CertificateHandle2 localCertificate = null;

    private IAsyncStreamWriter transport = null;

    private ISslEvents events = null;

    /// <summary>
    /// The two semaphores each admit one caller, so reads are serialized with reads and writes with
    /// writes, but a read and a write can overlap.
    /// </summary>
    private System.Threading.SemaphoreSlim receiveLock = new System.Threading.SemaphoreSlim(1, 1);

    private System.Threading.SemaphoreSlim sendLock = new System.Threading.SemaphoreSlim(1, 1);

    public SecureChannelSession(bool client, bool option, int flags, string subject, int policyFlags, bool reuse, int engineFlags,
        bool fullChain) : base(new object())
    {
      isClient = client;
      credentialOption = option;
      credentialFlags = flags;
      certSubject = subject;
      chainPolicyFlags = policyFlags;
      reuseSession = reuse;
      chainFlags = engineFlags;
      reportChain = fullChain;
    }

    ~SecureChannelSession()
    {
      try
      {
        ReleaseContext();
      }
      catch
      {
      }
    }

    public void SetSource(string value)
    {
      certStore = value;
    }

    public void SetDestination(string value)
    {
      remoteHost = value;
    }

    public void SetEncrypt(bool value)
    {
      mutualAuth = value;
    }

    public void SetRecord(CertificateHandle2 value)
    {
      localCertificate = value;
    }

    public object GetCredentials()
    {
      return credentials;
    }

    public void SetKey(object value)
    {
      credentials = (SecureCredentials)value;
    }

    public void SetMode(int value)
    {
      protocols = value;
    }

    public void SetRequest(TraceLogger value)
    {
    }

    public void SetStatusListener(object value)
    {
      if (value is ISslEvents)
      {
        events = (ISslEvents)value;
      }
    }

    public void SetFlag(bool value)
    {
      reuseSession = value;
    }

    public void SetPadding(bool value)
    {
      reportChain = value;
    }

    public void SetAllowRenegotiation(bool value)
    {
      allowRenegotiation = value;
    }

    public object GetSecurityContext()
    {
      return securityContext;
    }

    public void SetAlpnProtocols(string value)
    {
      alpnProtocols = value;
    }

    public string GetNegotiatedProtocol()
    {
      return negotiatedProtocol;
    }

    public void SetSessionOptions(SessionOptions value)
    {
      sessionOptions = value;
    }

    public void SetIv(string value)
    {
      trustedCaCertificates = value;
    }

    public System.Collections.Hashtable GetConnectionInfo()
    {
      return connectionInfo;
    }

    /// <summary>
    /// Resets the per-connection receive state and prepares credentials. On the client side it also
    /// emits the first handshake token. A server instance only waits for the peer's first bytes to
    /// arrive through ReadAsync.
    /// </summary>
    public async System.Threading.Tasks.Task BeginHandshakeAsync(IAsyncStreamWriter writer)
    {
      transport = writer;
      // A fresh 64 KiB buffer per handshake. ReadAsync grows it when more space is needed.
      receiveBuffer = new byte[65536];
      bufferedLength = 0;
      remoteClosed = false;
      isSecure = (channelOpen = false);
      negotiatedProtocol = "";
      handshaking = true;
      try
      {
        nint pVClientAuthContext;
        if (localCertificate != null)
        {
          pVClientAuthContext = localCertificate.bW();
        }
        else
        {
          pVClientAuthContext = (nint)IntPtr.Zero;
        }
        nint num = pVClientAuthContext;
        // When reuse is requested, the cached credentials are kept only if credentials.S accepts
        // the current settings; otherwise they are disposed, and the block below builds new ones.
        if (reuseSession && credentials != null)
        {
          bool flag = credentials.S(protocols, isClient, mutualAuth, credentialOption, credentialFlags, certStore, certSubject, num);
          if (!flag)
          {
            credentials.Dispose();
            credentials = null;
          }
        }
        if (!reuseSession || credentials == null)
        {
          try
          {
            SecHandle credential = null;
            if (credentials != null)
            {
              credentials.Dispose();
              credentials = null;
            }
            // New credentials are acquired with the current protocol mask, role, certificate
            // store, subject and optional local certificate context. A platform error becomes
            // EngineException 273; any other failure is wrapped by the outer catch.
            credential = CertLib.AcquireCredentials(protocols, isClient, mutualAuth, credentialOption, credentialFlags, certStore, certSubject, num, (SecHandle)null);
            credentials = new SecureCredentials(credential);
            credentials.g(protocols, isClient, mutualAuth, credentialOption, credentialFlags, certStore, certSubject, num);
            events.FireSSLStatus(DescribeProtocols(protocols));
          }
          catch (NSSystemException nSSystemException)
          {
            throw new EngineException(nSSystemException, 273, nSSystemException.Message);
          }
        }
        else
        {
          events.FireSSLStatus("Resuming previous SSL session.");
        }
        if (isClient)
        {
          events.FireSSLStatus("Starting secure channel handshake.");
          StartHandshake();
        }
        // Both values are zero here, since bufferedLength was reset above and the handshake path
        // consumes nothing from receiveBuffer before this point.
        plainLength = bufferedLength;
      }
      catch (Exception exception)
      {
        throw new EngineException(exception);
      }
    }

    /// <summary>
    /// While secure, only decrypted bytes count as ready. Before any handshake, raw buffered bytes
    /// count. During a handshake nothing is readable.
    /// </summary>
    public bool IsReady()
    {
      if (isSecure)
      {
        return plainLength > 0;
      }
      else if (!handshaking)
      {
        return bufferedLength > 0;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Copies at most the available plaintext (or raw bytes when not secure) to the caller, then
    /// shifts the rest of receiveBuffer down. For example, count 10 with plainLength 4 and
    /// bufferedLength 30 copies 4 bytes and leaves plainLength 0 and bufferedLength 26.
    /// </summary>
    public int ReadData(byte[] buffer, int offset, int count)
    {
      count = Math.Min(buffer.Length - offset, count);
      if (isSecure)
      {
        count = Math.Min(plainLength, count);
      }
      else
      {
        count = Math.Min(bufferedLength, count);
      }
      Array.Copy(receiveBuffer, 0, buffer, offset, count);
      Array.Copy(receiveBuffer, count, receiveBuffer, 0, bufferedLength - count);
      bufferedLength -= count;
      if (isSecure)
      {
        plainLength -= count;
      }
      // Once the peer has ended the session and the buffer is drained, the local side answers with
      // its own close token and signals the transport.
      if (remoteClosed && bufferedLength == 0)
      {
        SendCloseNotify();
        transport.SetFlag(true);
      }
      return count;
    }

    /// <summary>
    /// Appends raw transport bytes to receiveBuffer under receiveLock, then processes them. A count
    /// of zero is passed through and treated as the peer disconnecting.
    /// </summary>
    public async System.Threading.Tasks.Task ReadAsync(byte[] buffer, int offset, int count)
    {
      await receiveLock.WaitAsync();
      try
      {
        // Grows the buffer only when the new bytes do not fit. For example, with length 65536,
        // bufferedLength 65000 and count 1000, 1000 exceeds the 536 free bytes, so the new size is
        // 65000 + 1000 + 1 = 66001.
        if (count > receiveBuffer.Length - bufferedLength)
        {
          byte[] numArray = new byte[bufferedLength + count + 1];
          Array.Copy(receiveBuffer, 0, numArray, 0, receiveBuffer.Length);
          receiveBuffer = numArray;
        }
        Array.Copy(buffer, offset, receiveBuffer, bufferedLength, count);
        await ProcessReceivedAsync(count);
      }
      finally
      {
        receiveLock.Release();
      }
    }

    /// <summary>
    /// Runs the handshake or decryption loop on the newly appended bytes. It then handles a pending
    /// renegotiation and passes any readable prefix to transport.s, which returns how many bytes it
    /// took.
    /// </summary>
    private async System.Threading.Tasks.Task ProcessReceivedAsync(int count)
    {
      if (count == 0)
      {
        // A zero-length read during the handshake ends it without setting isSecure. Later writes
        // then pass through unencrypted because channelOpen stays false.
        if (handshaking)
        {
          string str = "Remote end disconnected during SSL handshake.";
          events.FireSSLStatus(str);
          handshaking = false;
        }
      }
      else
      {
        bufferedLength += count;
        if (handshaking)
        {
          events.FireSSLStatus(string.Concat("Receiving ", count.ToString(), " bytes of handshake data."));
        }
        // The loop runs only while a handshake or secure channel is active. Each helper returns
        // true only when unprocessed bytes remain that it can work on immediately.
        bool flag = isSecure || handshaking;
        while (flag)
        {
          // On the server side, a renegotiation flagged by DecryptReceived switches straight back
          // to handshake processing, so the peer's new hello, already in the buffer, is consumed
          // in the next iteration.
          if (renegotiating && !isClient)
          {
            handshaking = true;
            renegotiating = false;
          }
          if (handshaking)
          {
            flag = await ProcessHandshakeAsync();
          }
          else if (isSecure)
          {
            flag = DecryptReceived();
          }
        }
      }
      // On the client side, renegotiation starts here after the loop by sending a new hello
      // through StartHandshake. Either role then waits in handshake mode.
      if (renegotiating)
      {
        if (isClient)
        {
          StartHandshake();
        }
        handshaking = true;
        renegotiating = false;
      }
      if (!handshaking)
      {
        // Only the plaintext prefix is offered when secure; otherwise all buffered bytes are. For
        // example, plainLength 100, bufferedLength 130 and 60 bytes taken leave plainLength 40 and
        // bufferedLength 70 after the 60-byte shift.
        int num = (isSecure ? plainLength : bufferedLength);
        num = await transport.s(receiveBuffer, 0, num);
        if (isSecure)
        {
          plainLength = plainLength - num;
        }
        bufferedLength = bufferedLength - num;
        Array.Copy(receiveBuffer, num, receiveBuffer, 0, bufferedLength);
      }
      if (remoteClosed && bufferedLength == 0)
      {
        transport.SetFlag(true);
      }
    }

    /// <summary>
    /// Under sendLock, splits the payload into chunks of at most maxMessageSize. Each chunk is
    /// encrypted in place in sendBuffer between the header and trailer areas and passed to
    /// transport.s. Before the channel opens, bytes go to the transport unchanged.
    /// </summary>
    public async System.Threading.Tasks.Task WriteAsync(byte[] buffer, int offset, int count, int mode)
    {
      await sendLock.WaitAsync();
      try
      {
        byte[] numArray;
        ((ILicenseGate)this).V();
        if (handshaking)
        {
          // Writes are refused with a SocketException carrying code 10035 while a handshake is in
          // progress, including during renegotiation.
          throw new System.Net.Sockets.SocketException(10035);
        }
        if (channelOpen)
        {
          while (count > 0)
          {
            // For example, with maxMessageSize 16384, a 40000-byte write is sent as chunks of
            // 16384, 16384 and 7232 bytes, with offset advancing by each chunk.
            int num = Math.Min(count, maxMessageSize);
            Array.Copy(buffer, offset, sendBuffer, headerSize, num);
            int num1 = 0;
            try
            {
              // Encrypt receives the plaintext length and the header and trailer sizes, and
              // returns the total record length to send from the start of sendBuffer.
              num1 = SSLSockFilter.Encrypt(sendBuffer, headerSize, trailerSize, num, securityContext);
            }
            catch (NSSystemException nSSystemException)
            {
              throw new EngineException(nSSystemException, 283, nSSystemException.Message);
            }
            await transport.s(sendBuffer, 0, num1, 1, num);
            // The mode argument selects what transport.SetBuffer receives after each chunk: mode 2
            // passes a new array holding the chunk's plaintext, mode 3 passes null, and other
            // modes leave it untouched.
            if (mode == 2)
            {
              numArray = new byte[count];
              Array.Copy(buffer, offset, numArray, 0, num);
              transport.SetBuffer(numArray);
            }
            else if (mode == 3)
            {
              transport.SetBuffer(null);
            }
            count -= num;
            offset += num;
          }
        }
        else
        {
          await transport.s(buffer, offset, count, mode, count);
        }
      }
      finally
      {
        sendLock.Release();
      }
    }

    /// <summary>
    /// Creates the client's initial security context and sends the first handshake token. An ALPN
    /// extension is attached only when protocols were configured and the platform check in the
    /// static constructor allowed it.
    /// </summary>
    private void StartHandshake()
    {
      SecBuffer secBuffer;
      secBuffer = default(SecBuffer);
      uint num;
      uint num1 = 0;
      ulong num2 = (ulong)0;
      num = 49436;
      int num3 = 0;
      byte[] numArray = BuildAlpnExtension();
      if (numArray != null && !SecureChannelSession.IsAlpnSupported)
      {
        numArray = null;
        if (events != null)
        {
          events.FireSSLStatus("WARNING: The ALPN extension is not supported on this system. The ALPN extension is only supported on Windows 8.1/Windows Server 2012 or later.");
        }
      }
      if (numArray == null)
      {
        num3 = SSLSockFilter.InitalizeSecurityContext(credentials.q(), remoteHost, num, ref num1, ref num2, ref securityContext, (byte[])null, 0, ref secBuffer);
      }
      else
      {
        num3 = SSLSockFilter.InitalizeSecurityContext(credentials.q(), remoteHost, num, ref num1, ref num2, ref securityContext, numArray, 18, ref secBuffer);
      }
      // A negative status ends the handshake and raises EngineException 276 with the system
      // message text.
      if (num3 < 0)
      {
        handshaking = false;
        throw new EngineException(276, string.Format("Error during handshake: {0}", NSSystem.FormatMessage(num3)));
      }
      // A token is sent only for status 590610 with a non-empty, non-null output buffer. The
      // buffer is freed in every case, even if logging or sending throws.
      if (num3 == 590610 && secBuffer.cbBuffer != 0 &&
          SSLSockFilter.GetPVBuffer(secBuffer) !=
          (nint)IntPtr.Zero)
      {
        try
        {
          if (events != null)
          {
            events.FireSSLStatus(
                DescribeCipherSuites(SSLSockFilter.GetBuffer(secBuffer)));
            events.FireSSLStatus(string.Concat("Sending ",
                secBuffer.cbBuffer.ToString(), " bytes of handshake data."));
          }
          SendToken(secBuffer);
          handshaking = true;
        }
        finally
        {
          SSLSockFilter.FreeContextBuffer(secBuffer);
        }
      }
    }

    /// <summary>
    /// Feeds buffered handshake bytes to SSLSockFilter.GetSecurityContext, sends any reply token,
    /// and on completion verifies the peer certificate and opens the channel. It returns true when
    /// the caller should loop again at once, and false when it must wait for more input or has
    /// failed.
    /// </summary>
    private async System.Threading.Tasks.Task<bool> ProcessHandshakeAsync()
    {
      SecBuffer[] secBufferArray = new SecBuffer[2];
      SecBuffer secBuffer = default(SecBuffer);
      uint num1 = 0;
      ulong num2 = (ulong)0;
      int num3 = 0;
      uint num4 = 49436;
      // flag is true for the server role. The server requests a client certificate only when
      // mutualAuth is set, by adding bit 2 to the request flags.
      bool flag = !isClient;
      string peerRole = (flag ? "client" : "server");
      bool o = (flag ? mutualAuth : false);
      if (o)
      {
        num4 = num4 | 2u;
      }
      num3 = SSLSockFilter.GetSecurityContext(receiveBuffer, secBufferArray, num4,
          credentials.q(), flag, bufferedLength, plainLength, ref secBuffer, ref securityContext, ref num1, ref num2);
      // Output is examined for status 0, status 590610, or a failure whose returned attributes
      // have bit 16384 set. In that last case the output token is still sent before the failure is
      // reported below.
      if (num3 == 0L || num3 == 590610L || (num3 < 0 && (num1 & 16384u) != 0u))
      {
        if (flag)
        {
          // On the server side, a first handshake message of type 1 is checked by
          // IsValidClientHello. Only a well-formed one is logged, along with the version and suite
          // parsed from the server's own outgoing token.
          bool flag2 = GetHandshakeType(receiveBuffer) == 1;
          if (flag2)
          {
            int num5 = 0;
            bool num6 = false;
            if (secBuffer.cbBuffer != 0)
            {
              num6 = IsValidClientHello(receiveBuffer, ref num5);
            }
            if (num6)
            {
              events.FireSSLStatus(DescribeCipherSuites(receiveBuffer));
              ServerHelloInfo helloInfo = ParseHello(SSLSockFilter.GetBuffer(secBuffer));
              events.FireSSLStatus(
                  string.Concat("Selected TLS Version: ", helloInfo.o()));
              events.FireSSLStatus(string.Concat("Selected Cipher Suite: ",
                  helloInfo.V()));
              try
              {
                // The suite name is cut before the text " (". Any parsing failure (for example, no
                // "(" in the name) is ignored and leaves connectionInfo unchanged.
                string str1 = helloInfo.V().Substring(0, helloInfo.V().IndexOf("(") - 1);
                ThreadWaiter.c(connectionInfo, "SSLNegotiatedCipherSuite", str1);
              }
              catch (Exception)
              {
              }
            }
          }
        }
        else
        {
          // On the client side, a received message of type 2 is parsed for the chosen version,
          // cipher suite and ALPN protocol. The protocol is stored in negotiatedProtocol for
          // GetNegotiatedProtocol.
          bool flag3 = GetHandshakeType(receiveBuffer) == 2;
          if (flag3)
          {
            ServerHelloInfo str2 = ParseHello(receiveBuffer);
            if (str2 != null)
            {
              events.FireSSLStatus(
                  string.Concat("Selected TLS Version: ", str2.o()));
              events.FireSSLStatus(string.Concat("Selected Cipher Suite: ",
                  str2.V()));
              try
              {
                negotiatedProtocol = str2.L();
                string str3 = str2.V().Substring(0, str2.V().IndexOf("(") - 1);
                ThreadWaiter.c(connectionInfo, "SSLNegotiatedCipherSuite", str3);
              }
              catch (Exception)
              {
              }
            }
          }
        }
        bool flag4 = (secBuffer.cbBuffer == 0 ? false : SSLSockFilter.GetPVBuffer(secBuffer) != System.IntPtr.Zero);
        if (flag4)
        {
          try
          {
            events.FireSSLStatus(string.Concat("Sending ", secBuffer.cbBuffer.ToString(),
                " bytes of handshake data."));
            SendToken(secBuffer);
          }
          finally
          {
            SSLSockFilter.FreeContextBuffer(secBuffer);
          }
        }
      }

      // This status stops the loop without error and leaves the buffered bytes in place, so a
      // later ReadAsync retries with more data appended. DecryptReceived handles the same status
      // the same way.
      if (num3 == -2146893032)
      {
        return false;
      }
      else if (num3 < 0)
      {
        // Any other negative status ends the handshake, reports EngineException 276, and tears the
        // connection down through AbortConnection.
        string str4 = string.Format(
          "Error during handshake: {0}", NSSystem.FormatMessage(num3));
        handshaking = false;
        NotifyHandshakeResult(new EngineException(276, str4));
        AbortConnection();
        return false;
      }
      // Handshake input is consumed, so bufferedLength is cut back to plainLength and SaveExtra
      // then re-adds any trailing bytes the call did not use, such as the first application
      // record.
      bufferedLength = plainLength;
      SSLSockFilter.SaveExtra(receiveBuffer, secBufferArray, ref bufferedLength);
      if (num3 == 0L)
      {
        // The peer certificate is checked on the client side every time, and on the server side
        // only when mutualAuth asked the client for one.
        bool flag5 = (flag ? mutualAuth : true);
        if (flag5)
        {
          int num7 = 0;
          string str5 = null;
          string str6 = null;
          string str7 = null;
          string str8 = null;
          string str9 = "";
          nint num8 = IntPtr.Zero;
          try
          {
            // Failing to obtain the peer certificate is reported but not fatal on its own. num7
            // stays nonzero, so the SSLServerAuthentication handler below decides.
            num7 = SSLSockFilter.QueryContextAttributes(securityContext, ref num8);
            bool flag6 = num7 != 0;
            if (flag6)
            {
              string str10 = string.Concat("Can't find ", peerRole,
                  " certificate. Error ", num7.ToString("X8"));
              events.FireSSLStatus(str10);
              ReportError(new EngineException(280, str10));
            }
            else
            {
              num7 = VerifyCertificateChain(num8, (flag ? "" : remoteHost), (uint)(flag ? 1 : 2), ref str5, ref str6, ref str7, ref str8, ref str9);
              // -2146762481 is the signed form of 2148204815, which VerifyCertificateChain
              // describes as a name mismatch. When the high bit of chainPolicyFlags is clear and
              // ByteSlicer.qm(remoteHost) is false, the certificate's own names are matched
              // against remoteHost through HostnameMatcher.
              bool flag7 = (num7 == -2146762481 && (chainPolicyFlags & 2147483648L) == (long)0 && !ByteSlicer.qm(remoteHost));
              if (flag7)
              {
                try
                {
                  CertificateHandle2 peerCertificate = new CertificateHandle2(ByteSlicer.ci(str8));
                  if (HostnameMatcher.V(peerCertificate.XH(), remoteHost) || HostnameMatcher.T(peerCertificate.Xy(), remoteHost))
                  {
                    // On a match, the chain is verified again with the high policy bit set
                    // temporarily, and that bit is cleared right after, so the stored flags are
                    // unchanged for later handshakes.
                    chainPolicyFlags = (int)((long)chainPolicyFlags | (long)Int32.MinValue);
                    num7 = VerifyCertificateChain(num8, (flag ? "" : remoteHost), (uint)(flag ? 1 : 2), ref str5, ref str6, ref str7, ref str8, ref str9);
                    chainPolicyFlags = (int)(chainPolicyFlags & 2147483647L);
                  }
                }
                catch (Exception)
                {
                }
              }
              // Revocation checking runs only after the chain verified cleanly and when
              // sessionOptions.S or sessionOptions.e is positive. A failed check turns the result
              // into 1359 with the checker's message as status.
              bool flag8 = (num7 == 0 ? (sessionOptions.S > 0 ? true : sessionOptions.e > 0) : false);
              if (flag8)
              {
                int num9 = sessionOptions.u();
                string[] strArrays1 = RevocationChecker.ml(str9);
                CertificateHandle2 rb1 = new CertificateHandle2(7, strArrays1[0], "", str6);
                string[] strArrays2 = new string[1];
                string[] strArrays3 = new string[1];
                uint num10 = RevocationChecker.b(rb1, new ObjectList(), str9, "", 0, "", "", strArrays2,
                    strArrays3, num9);
                bool flag9 = num10 == 0;
                if (flag9)
                {
                  events.FireSSLStatus("OCSP/CRL check OK.");
                  num7 = 0;
                  str5 = "OK";
                }
                else
                {
                  num7 = 1359;
                  str5 = strArrays3[0];
                  events.FireSSLStatus(str5);
                  ReportError(new EngineException(280, "OCSP/CRL check failed"));
                }
              }
              // The extra trusted CA certificates are tried only when verification has failed on an
              // untrusted root or an incomplete chain. They can turn a failure into success but never the reverse.
              bool flag10 = (((uint)num7 == 2148204809u || (uint)num7 == 2148204810u) && !ByteSlicer.qm(trustedCaCertificates));
              if (flag10)
              {
                string[] strArrays = RevocationChecker.ml(str9);
                CertificateHandle2 rb2 = new CertificateHandle2(7, strArrays[0], "", "*");
                ObjectList hbv = new ObjectList();
                for (int i = 1; i < (int)strArrays.Length; i++)
                {
                  hbv.Add(strArrays[i]);
                }
                string[] strArrays4 = new string[1];
                string[] strArrays5 = new string[1];
                uint num11 = RevocationChecker.a(rb2, hbv, trustedCaCertificates, sessionOptions.x, "", 0, "", "",
                    strArrays4, strArrays5, 0, true);
                // On the client side, success with the extra CAs still requires a host match
                // unless the high policy bit is set or ByteSlicer.qm(remoteHost) holds. The server
                // side accepts the chain without a host check.
                bool flag11 = num11 == 0 && (flag || (chainPolicyFlags & 2147483648L) != (long)0 || ByteSlicer.qm(remoteHost) ||
                    HostnameMatcher.V(rb2.XH(), remoteHost) || HostnameMatcher.T(rb2.Xy(), remoteHost));
                if (flag11)
                {
                  events.FireSSLStatus("Verified certificate chain with trusted CA certificates successfully");
                  num7 = 0;
                  str5 = "OK";
                }
                else
                {
                  events.FireSSLStatus("Verification of certificate chain with trusted CA certificates failed");
                }
              }
              // A remaining failure is only reported here; whether the connection survives is
              // decided by the event handler below.
              bool flag12 = (num7 == 0 ? false : true);
              if (flag12)
              {
                string str11 = string.Concat("Error verifying ", peerRole,
                    " certificate: ", num7.ToString("X8"));
                events.FireSSLStatus(str11);
                ReportError(new EngineException(280, str11));
              }
            }
            // The handler gets the verification outcome in a one-element array and may overwrite
            // it. Its final value decides between aborting and continuing, so a handler can accept
            // a failed chain or reject a valid one.
            bool[] flagArray = new bool[] { num7 == 0 };
            events.FireSSLServerAuthentication(ByteSlicer.ci(str8), str6, str7, str5, flagArray);
            bool flag13 = !flagArray[0];
            if (flag13)
            {
              events.FireSSLStatus(string.Concat(peerRole,
                  " certificate verification failed. Aborting connection..."));
              System.SystemException systemException = new
                  System.SystemException(string.Concat(peerRole, " certificate verification failed. Connection aborted."));
              NotifyHandshakeResult(systemException);
              return false;
            }
          }
          finally
          {
            bool flag14 = num8 != (nint)IntPtr.Zero;
            if (flag14)
            {
              WinSSL.CertFreeCertificateContext(num8);
            }
          }
        }
        // Completion opens the channel. ReadStreamSizes must run before any WriteAsync can
        // encrypt, because it allocates sendBuffer.
        handshaking = false;
        isSecure = (channelOpen = true);
        events.FireSSLStatus(DescribeConnection());
        ReadStreamSizes();
        // When sessionOptions.duq is set, the handshake fails with EngineException 293 unless the
        // session-info flags show exactly 1. If the query itself fails, the zero-initialised flags
        // also lead to this failure.
        bool dpq = sessionOptions.duq;
        if (dpq)
        {
          SecPkgContext_SessionInfo spkgContextSessionInfo = default(SecPkgContext_SessionInfo);
          bool flag16 = SSLSockFilter.QueryContextAttributes(securityContext, ref spkgContextSessionInfo) != 0;
          if (flag16)
          {
            events.FireSSLStatus("Failed to query session infomartion");
          }
          bool flag17 = (spkgContextSessionInfo.dwFlags != 1u);
          if (flag17)
          {
            NotifyHandshakeResult(new EngineException(293, "TLS session is not resumed"));
            return false;
          }
        }
        NotifyHandshakeResult(null);
      }
      // Status 590624 logs the server's certificate request and returns true so the loop continues
      // with the remaining buffered bytes.
      if (num3 == 590624)
      {
        events.FireSSLStatus("Client certificate requested from server.");
        if (isClient && localCertificate == null)
        {
          events.FireSSLStatus("Client certificate is not specified.");
        }
        return true;
      }
      // True only when bytes beyond plainLength remain, for example a record that arrived together
      // with the last handshake message.
      return bufferedLength > plainLength;
    }

    /// <summary>
    /// Builds the chain for certContext, applies the chain policy for host with chainPolicyFlags,
    /// and returns the policy error (0 on success). It also fills status text, subject, issuer, a
    /// PEM chain, and either the leaf PEM or the whole chain in encoded.
    /// </summary>
    private int VerifyCertificateChain(nint certContext, string host, uint policy, ref string status, ref string subject,
        ref string issuer, ref string encoded, ref string chain)
    {
      nint chainContext = (nint)IntPtr.Zero;
      encoded = "";
      chain = "";
      int num = 0;
      subject = CertLib.GetSubject(certContext);
      issuer = CertLib.GetIssuer(certContext);
      try
      {
        try
        {
          chainContext = CertMgrLib.GetChainContext(certContext, chainFlags);
        }
        catch (NSSystemException nSSystemException)
        {
          num = 274;
          Throw(new EngineException(nSSystemException));
          return num;
        }
        CERT_CHAIN_POLICY_STATUS cERT_CHAIN_POLICY_STATU = default(CERT_CHAIN_POLICY_STATUS);
        // The status text has the form "host [XXXXXXXX] message"; a success result replaces it
        // with just "OK".
        if (!SSLSockFilter.VerifyCertificateChainPolicy(host, chainContext, policy, chainPolicyFlags, ref cERT_CHAIN_POLICY_STATU))
        {
          num = 275;
          Throw(new EngineException(275,
              "Cannot verify certificate chain: " +
              NSSystem.FormatLastError()));
          return num;
        }
        num = (int)cERT_CHAIN_POLICY_STATU.dwError;
        status = string.Concat(host, " [",
            cERT_CHAIN_POLICY_STATU.dwError.ToString("X8"), "] ");
        uint num1 = cERT_CHAIN_POLICY_STATU.dwError;
        switch (num1)
        {
          case 0u:
            status = "OK";
            break;
          case 2148204801u:
            status = status + "A required certificate is not within its validity period.";
            break;
          case 2148204802u:
            status = status + "The validity periods of the certification chain do not nest correctly.";
            break;
          case 2148204803u:
            status = status + "A certificate that can only be used as an end-entity is being used as a CA or visa versa.";
            break;
          case 2148204806u:
            status = status + "A certificate is being used for a non permitted purpose.";
            break;
          case 2148204809u:
            status = status + "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
            break;
          case 2148204810u:
            status = status + "A chain of certificates was not correctly created.";
            break;
          case 2148204812u:
            status = status + "A certificate in the chain has been explicitly revoked by its issuer.";
            break;
          case 2148204813u:
            status = status + "The root certificate is a testing certificate and policy settings disallow test certificates.";
            break;
          case 2148204814u:
            status = status + "The revocation process could not continue. The certificates could not be checked.";
            break;
          case 2148204815u:
            status = status + "The certificate's CN name does not match the passed value.";
            break;
          case 2148204816u:
            status = status + "The certificate is not valid for the requested usage.";
            break;
          case 2148098052u:
            status = status + "The signature of the certificate cannot be verified.";
            break;
          case 2148098073u:
            status = status + "The certificate's basic constraints are invalid or missing.";
            break;
          case 2148081683u:
            status = status + "Since the revocation server was offline, the called function was not able to complete the revocation check.";
            break;
          case 2148081680u:
            status = status + "The certificate or signature has been revoked.";
            break;
          default:
            status = status + "(unknown status code)";
            break;
        }
        // Walks every simple chain and each element in it, joining the PEM form of each
        // certificate with CRLF. The inner walk stops early at an element without a certificate
        // context.
        if (chainContext != (nint)IntPtr.Zero)
        {
          nint chainPointer = CertMgrLib.GetChain(chainContext);
          int chainCount = CertMgrLib.GetChainCount(chainContext);
          for (int i = 0; i < chainCount; i++)
          {
            nint chainElem = CertMgrLib.GetChainElem(chainPointer);
            int chainElemCount = CertMgrLib.GetChainElemCount(chainPointer);
            for (int j = 0;
             j < chainElemCount &&
            CertMgrLib.GetCertContext(chainElem) !=
                  (nint)IntPtr.Zero;
             j++)
            {
              nint elementContext = CertMgrLib.GetCertContext(chainElem);
              if (chain.Length > 0)
              {
                chain = chain + "\r\n";
              }
              chain = chain + GetCertificatePem(elementContext);
              chainElem = CertMgrLib.GetNextChainElem(chainElem);
            }
            chainPointer = CertMgrLib.GetNextChain(chainPointer);
          }
        }
        // reportChain (set by the constructor or SetPadding) makes the event receive the full
        // chain instead of only the peer's certificate.
        if (!reportChain)
        {
          encoded = GetCertificatePem(certContext);
        }
        else
        {
          encoded = chain;
        }
        return num;
      }
      finally
      {
        // The chain context is released even when building the status or PEM text throws.
        if (chainContext !=
            (nint)IntPtr.Zero)
        {
          WinSSL.CertFreeCertificateChain(chainContext);
        }
      }
    }

    private string GetCertificatePem(nint certContext)
    {
      byte[] dEREncoded = CertLib.GetDEREncoded(certContext);
      // An empty or missing DER encoding raises an exception, which aborts chain reporting in
      // VerifyCertificateChain.
      if (dEREncoded == null || (int)dEREncoded.Length == 0)
      {
        throw new Exception();
      }
      byte[] numArray = ByteSlicer.j(ByteSlicer.T(dEREncoded), "CERTIFICATE");
      return ByteSlicer.cL(numArray);
    }

    /// <summary>
    /// Reads the header, maximum message and trailer sizes of the new context and allocates one
    /// send buffer that fits a full record. For example, sizes 5, 16384 and 36 give 16425 bytes.
    /// </summary>
    private void ReadStreamSizes()
    {
      SecPkgContext_StreamSizes secPkgContextStreamSize;
      secPkgContextStreamSize = default(SecPkgContext_StreamSizes);
      int num = SSLSockFilter.QueryContextAttributes(securityContext, ref secPkgContextStreamSize);
      if (num != 0)
      {
        Throw(new SystemException(string.Concat("Could not retrieve needed SSL parameters from the system: 0x", num.ToString("x"))));
        return;
      }
      headerSize = secPkgContextStreamSize.cbHeader;
      maxMessageSize = secPkgContextStreamSize.cbMaximumMessage;
      trailerSize = secPkgContextStreamSize.cbTrailer;
      try
      {
        sendBuffer = new byte[headerSize + maxMessageSize + trailerSize];
      }
      catch (SystemException systemException)
      {
        Throw(systemException);
      }
    }

    /// <summary>
    /// Decrypts the next record in place between plainLength and bufferedLength, then lets
    /// LocateData move both marks. End-of-session, renegotiation and errors are handled before that
    /// step.
    /// </summary>
    private bool DecryptReceived()
    {
      SecBuffer[] numArray = new SecBuffer[4];
      int num = SSLSockFilter.DecryptData(numArray, securityContext, receiveBuffer, plainLength, bufferedLength);
      bool flag = num == -2146893032;
      if (flag)
      {
        return false;
      }
      bool flag1 = SecureChannelSession.IsWindowsXp;
      if (flag1)
      {
        bool flag2 = num == 0L;
        if (flag2)
        {
          // On the XP path, a successful result that leaves an output buffer of type 1 empty, with
          // byte 21 at plainLength, is treated like status 590615, the end-of-session case handled
          // below.
          for (int i = 1; i < (int)numArray.Length; i++)
          {
            bool flag3 = (numArray[i].BufferType != 1 ? false : numArray[i].cbBuffer == 0);
            if (flag3)
            {
              bool num2 = receiveBuffer[plainLength] == 21;
              if (num2)
              {
                num = 590615;
              }
              break;
            }
          }
        }
      }
      bool flag4 = num == 590615L;
      if (flag4)
      {
        // The peer ended the session. isSecure is cleared, so the loop in ProcessReceivedAsync
        // stops, and a close token is answered once while channelOpen is still true.
        remoteClosed = true;
        isSecure = false;
        events.FireSSLStatus("Remote end signaled end of session.");
        bool flag5 = channelOpen;
        if (flag5)
        {
          SendCloseNotify();
        }
      }
      else
      {
        // Status 590625 starts renegotiation when allowRenegotiation is set; otherwise it sends
        // alert 100 as a non-fatal alert and keeps the channel.
        if (num == 590625L)
        {
          bool flag6 = allowRenegotiation;
          if (flag6)
          {
            renegotiating = true;
          }
          else
          {
            events.FireSSLStatus("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
            SendAlert(false, 100);
          }
        }
        else
        {
          // Any other nonzero status throws EngineException 284. When renegotiation is disabled,
          // the connection is also aborted first.
          if (num != 0L)
          {
            bool flag7 = !allowRenegotiation;
            if (flag7)
            {
              AbortConnection();
            }
            string str = "Error decrypting data: " + NSSystem.FormatMessage(num);
            throw new EngineException(284, str);
          }
        }
      }
      SSLSockFilter.LocateData(receiveBuffer, numArray, ref plainLength, ref bufferedLength);
      bool flag8 = (isSecure ? bufferedLength > plainLength : false);
      return flag8;
    }

    /// <summary>
    /// Sends a close token through FinishAsync and, when the event sink is a DataTransferBase, also
    /// hands its xf task to CommandSender.g.
    /// </summary>
    private void AbortConnection()
    {
      CommandSender.g(FinishAsync());
      if (events != null)
      {
        DataTransferBase transfer = events as DataTransferBase;
        if (transfer != null)
        {
          CommandSender.g(transfer.xf());
        }
      }
    }

    /// <summary>
    /// Errors while sending the close token are passed to s instead of escaping to the caller.
    /// </summary>
    public async System.Threading.Tasks.Task FinishAsync()
    {
      try
      {
        SendCloseNotify();
      }
      catch (Exception exception)
      {
        s(exception);
      }
    }

    /// <summary>
    /// Handshake, alert and close tokens go to transport.s with mode 1 and their full length, the
    /// same mode WriteAsync uses for encrypted chunks.
    /// </summary>
    private void SendToken(SecBuffer token)
    {
      byte[] buffer = SSLSockFilter.GetBuffer(token);
      if (transport != null)
      {
        transport.s(buffer, 0, (int)buffer.Length, 1, (int)buffer.Length);
      }
    }

    private void SendAlert(bool fatal, int alert)
    {
      SecBuffer secBuffer;
      secBuffer = default(SecBuffer);
      uint num = 49436;
      // The alert is built for the current role, so a server instance passes true for the server
      // argument. A negative status throws with the system message text.
      int num1 = SSLSockFilter.BuildAlertMessage(ref secBuffer, credentials.q(), securityContext, num, !isClient, fatal, (uint)alert);
      if (num1 < 0)
      {
        object[] objArray = new object[] { NSSystem.FormatMessage(num1) };
        throw new EngineException(string.Format("Error during build alert message: {0}", objArray));
      }
      if (SSLSockFilter.GetPVBuffer(secBuffer) != System.IntPtr.Zero && secBuffer.cbBuffer != 0)
      {
        try
        {
          SendToken(secBuffer);
        }
        finally
        {
          SSLSockFilter.FreeContextBuffer(secBuffer);
        }
      }
    }

    private void ReleaseContext()
    {
      if (securityContext != null)
      {
        WinSSL.DeleteSecurityContext(securityContext);
        securityContext = null;
      }
    }

    /// <summary>
    /// Produces a shutdown token only while channelOpen is true. If the context is missing or
    /// applying the control token fails, it returns without clearing channelOpen; otherwise
    /// channelOpen is cleared even when no token was produced.
    /// </summary>
    private void SendCloseNotify()
    {
      if (channelOpen)
      {
        SecBuffer secBuffer = default(SecBuffer);
        uint num;
        uint num1 = 0;
        ulong num2 = (ulong)0;
        if (securityContext == null || SSLSockFilter.ApplyControlToken(ref secBuffer, ref securityContext) < (long)0)
        {
          return;
        }
        num = 49436;
        int num3 = SSLSockFilter.InitalizeSecurityContext(credentials.q(), remoteHost, num,
            ref num1, ref num2, ref securityContext, (byte[])null, 0, ref secBuffer);
        if (num3 >= 0)
        {
          bool flag = SSLSockFilter.GetPVBuffer(secBuffer) != (nint)IntPtr.Zero && secBuffer.cbBuffer != 0;
          if (flag)
          {
            try
            {
              SendToken(secBuffer);
            }
            finally
            {
              SSLSockFilter.FreeContextBuffer(secBuffer);
            }
          }
        }
        channelOpen = false;
      }
    }

    private void Throw(Exception exception)
    {
      throw exception;
    }

    /// <summary>
    /// Reports the handshake outcome, where null means success. A failure is wrapped as
    /// EngineException if needed and passed to s; the outcome (success or failure) goes to a
    /// DataTransferBase sink, and the transport is flushed.
    /// </summary>
    private void NotifyHandshakeResult(Exception exception)
    {
      EngineException hbT = null;
      if (exception != null)
      {
        hbT = (exception is EngineException ? (EngineException)exception : new EngineException(exception));
        s((Exception)hbT);
      }
      if (events != null)
      {
        DataTransferBase transfer = events as DataTransferBase;
        if (transfer != null)
        {
          transfer.Gh(hbT);
        }
      }
      if (transport != null)
      {
        transport.FlushAsync();
      }
    }

    /// <summary>
    /// Reports a non-fatal problem to the transport and, when the sink implements ILicenseGate, to
    /// its x method, without stopping the handshake.
    /// </summary>
    private void ReportError(Exception exception)
    {
      EngineException hbT;
      hbT = (exception is EngineException ? (EngineException)exception : new EngineException(exception));
      if (transport != null)
      {
        transport.SetRequest(hbT);
      }
      if (events != null)
      {
        ILicenseGate hr = events as ILicenseGate;
        if (hr != null)
        {
          hr.x(hbT.P(), exception.Message);
        }
      }
    }

    private string DescribeConnection()
    {
      SecPkgContext_ConnectionInfo secPkgContextConnectionInfo;
      secPkgContextConnectionInfo = default(SecPkgContext_ConnectionInfo);
      if (SSLSockFilter.QueryContextAttributes(securityContext, ref secPkgContextConnectionInfo) != 0)
      {
        return "Connection info not available.";
      }
      string str = "Negotiated SSL parameters:";
      uint aiHash = 0u;
      str = string.Concat(str, " Protocol: ");
      string protocol = "";
      // Each protocol has two values, one per role, so for example both 1024 and 2048 show as
      // TLS1.2. Unknown values print as eight hex digits.
      switch (secPkgContextConnectionInfo.dwProtocol)
      {
        case 4096:
        case 8192:
          protocol = "TLS1.3";
          break;
        case 1024:
        case 2048:
          protocol = "TLS1.2";
          break;
        case 256:
        case 512:
          protocol = "TLS1.1";
          break;
        case 64:
        case 128:
          protocol = "TLS1";
          break;
        case 16:
        case 32:
          protocol = "SSL3";
          break;
        case 4:
        case 8:
          protocol = "SSL2";
          break;
        case 1:
        case 2:
          protocol = "PCT1";
          break;
        default:
          protocol = secPkgContextConnectionInfo.dwProtocol.ToString("X8");
          break;
      }
      str = string.Concat(str, protocol, " Cipher: ");
      string cipher = "";
      switch (secPkgContextConnectionInfo.aiCipher)
      {
        case 26625:
          cipher = "RC4";
          break;
        case 26115:
          cipher = "Triple DES";
          break;
        case 26114:
          cipher = "RC2";
          break;
        case 26113:
        case 26124:
          cipher = "DES";
          break;
        case 26122:
          cipher = "Skipjack";
          break;
        case 26126:
        case 26127:
        case 26128:
        case 26129:
          cipher = "AES";
          break;
        default:
          cipher = secPkgContextConnectionInfo.aiCipher.ToString("X4");
          break;
      }
      str = string.Concat(str, cipher, " Cipher strength: ", ((int)secPkgContextConnectionInfo.dwCipherStrength).ToString());
      str = string.Concat(str, " Hash: ");
      switch (secPkgContextConnectionInfo.aiHash)
      {
        case 32771:
          str = string.Concat(str, "MD5");
          aiHash = 128u;
          break;
        case 32772:
          str = string.Concat(str, "SHA");
          aiHash = 160u;
          break;
        case 32780:
          str = string.Concat(str, "SHA256");
          aiHash = 256u;
          break;
        case 32781:
          str = string.Concat(str, "SHA384");
          aiHash = 384u;
          break;
        case 32782:
          str = string.Concat(str, "SHA512");
          aiHash = 512u;
          break;
        default:
          str = string.Concat(str, secPkgContextConnectionInfo.aiHash.ToString("X4"));
          break;
      }
      // A reported hash strength of 0 falls back to the hash's size, so SHA256 with strength 0
      // prints 256.
      str = string.Concat(str, " Hash strength: ",
          (secPkgContextConnectionInfo.dwHashStrength == 0u ? aiHash :
              secPkgContextConnectionInfo.dwHashStrength).ToString());
      str = string.Concat(str, " Key exchange: ");
      string exchange = "";
      switch (secPkgContextConnectionInfo.aiExch)
      {
        case 9216:
        case 41984:
          exchange = "RSA";
          break;
        case 43524:
          exchange = "KEA";
          break;
        case 43522:
          exchange = "DH Ephemeral";
          break;
        case 44550:
          exchange = "ECDH Ephemeral RSA";
          break;
        default:
          exchange = secPkgContextConnectionInfo.aiExch.ToString("X4");
          break;
      }
      str = string.Concat(str, exchange, " Key exchange strength: ", ((int)secPkgContextConnectionInfo.dwExchStrength).ToString());
      // The same names and sizes shown in the status line are stored in connectionInfo.
      ThreadWaiter.c(connectionInfo, "SSLNegotiatedVersion", protocol);
      ThreadWaiter.c(connectionInfo, "SSLNegotiatedCipher", cipher);
      ThreadWaiter.c(connectionInfo, "SSLNegotiatedKeySize", ((int)secPkgContextConnectionInfo.dwCipherStrength).ToString());
      ThreadWaiter.c(connectionInfo, "SSLNegotiatedKeyExchange", exchange);
      ThreadWaiter.c(connectionInfo, "SSLNegotiatedKeyExchangeSize", ((int)secPkgContextConnectionInfo.dwExchStrength).ToString());
      return str;
    }

    /// <summary>
    /// Builds the ALPN extension bytes from the comma-separated alpnProtocols. It returns null when
    /// qm says the setting is absent or the split gives no names.
    /// </summary>
    private byte[] BuildAlpnExtension()
    {
      if (ByteSlicer.qm(alpnProtocols))
      {
        return null;
      }
      ByteWriter2 rv = new ByteWriter2();
      string[] strArrays = ByteSlicer.cm(alpnProtocols, ",");
      if ((int)strArrays.Length == 0)
      {
        return null;
      }
      ByteWriter2 rv1 = new ByteWriter2();
      for (int i = 0; i < (int)strArrays.Length; i++)
      {
        // Names longer than 255 characters are skipped. Each kept name is prefixed by its length
        // cast to a byte, so "h2,http/1.1" yields 1+2 + 1+8 = 12 list bytes.
        if (strArrays[i].Length <= 255)
        {
          rv1.ss((byte)(strArrays[i].Length & 255));
          rv1.B(ByteSlicer.ci(strArrays[i]));
        }
      }
      byte[] numArray = rv1.Jl();
      // The outer values are the list length plus 6, then 2, then the list length. For the 12-byte
      // example, the first value is 18.
      rv.sV((int)numArray.Length + 4 + 2);
      rv.sV(2);
      rv.sj((int)numArray.Length);
      rv.B(numArray);
      return rv.Jl();
    }

    /// <summary>
    /// Reads the record header and the handshake body length, then lets ServerHelloInfo parse the
    /// body. It returns null when the record claims more bytes than data holds, when the body
    /// length exceeds rp.JO(), or on any read failure.
    /// </summary>
    private ServerHelloInfo ParseHello(byte[] data)
    {
      try
      {
        ByteReader rp = new ByteReader();
        rp.j(data);
        rp.bx();
        rp.ba();
        int num = rp.ba();
        if (num + 5 > (int)data.Length)
        {
          return null;
        }
        // A record length of 16384 or more is only logged; parsing continues.
        if (num >= 16384)
        {
          events.FireSSLStatus("Error in response record: The server returned a record larger than the maximum supported size (16K).");
        }
        rp.bx();
        num = rp.bJ();
        if (num > rp.JO())
        {
          return null;
        }
        ServerHelloInfo helloInfo = new ServerHelloInfo();
        helloInfo.xk(rp.sq(num), new int[1]);
        return helloInfo;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Walks a received hello field by field and accepts it only if its extension list ends exactly
    /// at the length stated in the header. length is left holding the handshake body length, and
    /// any read failure returns false.
    /// </summary>
    private bool IsValidClientHello(byte[] data, ref int length)
    {
      try
      {
        ByteReader rp = new ByteReader();
        rp.j(data);
        rp.bx();
        rp.ba();
        length = rp.ba();
        if (length + 5 > (int)data.Length)
        {
          return false;
        }
        if (length >= 16384)
        {
          events.FireSSLStatus("Error in response record: The client returned a record larger than the maximum supported size (16K).");
        }
        rp.bx();
        length = rp.bJ();
        rp.ba();
        rp.sq(32);
        rp.sq(rp.bx());
        rp.sq(rp.ba());
        rp.sq(rp.bx());
        int num = rp.ba();
        // The position after the extension block, rp.Jy() plus its stated length, must equal the
        // body length plus 9, covering the bytes read before the body.
        if (rp.Jy() + num != length + 9)
        {
          return false;
        }
        // Each extension costs 4 bytes plus its data length. A remainder other than zero means the
        // lengths do not add up, and the hello is rejected.
        while (num > 0)
        {
          rp.ba();
          int num2 = rp.ba();
          rp.sq(num2);
          num -= 4 + num2;
        }
        if (num != 0)
        {
          return false;
        }
      }
      catch
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Skips the record header fields and returns the next value, the handshake message type, or -1
    /// if data is too short.
    /// </summary>
    private int GetHandshakeType(byte[] data)
    {
      try
      {
        ByteReader rp = new ByteReader();
        rp.j(data);
        rp.bx();
        rp.ba();
        rp.ba();
        return rp.bx();
      }
      catch
      {
        return -1;
      }
    }

    /// <summary>
    /// Skips to the cipher suite list of a hello and writes one name per two-byte entry, separated
    /// by ";" and indentation. On a read failure, hHQ.q(0) is called before the text is returned.
    /// </summary>
    private string DescribeCipherSuites(byte[] data)
    {
      CipherSuiteWriter hHQ = new CipherSuiteWriter();
      try
      {
        ByteReader rp = new ByteReader();
        rp.j(data);
        rp.bx();
        rp.ba();
        rp.ba();
        rp.bx();
        rp.bJ();
        rp.ba();
        rp.sq(32);
        rp.sq(rp.bx());
        int num = rp.ba() / 2;
        hHQ.sG("Cipher Suites:\r\n    ");
        for (int i = 0; i < num; i++)
        {
          int num1 = rp.ba() & 65535;
          if (i > 0)
          {
            hHQ.sG(";\r\n    ");
          }
          hHQ.sG(CipherNames.q(num1));
        }
      }
      catch
      {
        hHQ.q(0);
      }
      return hHQ.q();
    }

    /// <summary>
    /// Each version is enabled by either of two bits, matching the pairs in DescribeConnection. For
    /// example, flags 3072|768 produce "Enabling TLS versions: TLS1.2 TLS1.1 ".
    /// </summary>
    private string DescribeProtocols(int flags)
    {
      string str = "Enabling TLS versions: ";
      str = (((long)flags & 12288L) == 0L ? str : string.Concat(str, "TLS1.3 "));
      str = (((long)flags & 3072L) == 0L ? str : string.Concat(str, "TLS1.2 "));
      str = (((long)flags & 768L) == 0L ? str : string.Concat(str, "TLS1.1 "));
      str = (((long)flags & 192L) == 0L ? str : string.Concat(str, "TLS1.0 "));
      str = (((long)flags & 48L) == 0L ? str : string.Concat(str, "SSL3.0 "));
      str = (((long)flags & 12L) == 0L ? str : string.Concat(str, "SSL2.0 "));
      str = (((long)flags & (long)-1073741824) == 0L ? str : string.Concat(str, "UNI "));
      str = (((long)flags & 3L) == 0L ? str : string.Concat(str, "PCT1"));
      return str;
    }
  }
}
