/*
 * Runs a TLS channel over a byte transport through Windows security-package calls wrapped by
 * SSLSockFilter, CertLib and WinSSL. hh acquires or reuses credentials and, for a client, sends
 * the first handshake token. Incoming bytes then enter through bQ, where ProcessReceived drives
 * ContinueHandshake until the handshake ends and DecryptReceived after that, handing plaintext to
 * the transport. V encrypts outgoing data in chunks sized by QueryStreamSizes, which runs only
 * once a handshake succeeds. receiveBuffer, decryptedLength and receivedLength are shared by every
 * receive path, while the handshaking, encrypting and decrypting flags choose which path runs;
 * negotiated values are recorded in the properties table.
 */
using System;

using System.Windows.Forms;
using System.Collections;

using System.Collections.Generic;
using nsoftware.Sys.Internal.Public;

namespace ipw240x {
	internal sealed class skC : Ny, slR
	{
    /// <summary>
    /// Passed to every InitalizeSecurityContext, GetSecurityContext and BuildAlertMessage call;
    /// ContinueHandshake adds MutualAuthFlag on the server side when authenticatePeer is set.
    /// </summary>
    private const uint RequestFlags = 0xC11C;
    private const uint MutualAuthFlag = 0x2;
    /// <summary>
    /// Checked in the returned context attributes to decide whether a failing handshake call still
    /// produced an output token that must be sent.
    /// </summary>
    private const uint ExtendedErrorFlag = 0x4000;
    private const int SecIContinueNeeded = 0x00090312;
    private const int SecIContextExpired = 0x00090317;
    private const int SecIIncompleteCredentials = 0x00090320;
    private const int SecIRenegotiate = 0x00090321;
    private const int SecEIncompleteMessage = unchecked((int)0x80090318);
    private const int CertECnNoMatch = unchecked((int)0x800B010F);
    /// <summary>
    /// Set in securityFlags only for the length of one repeated VerifyCertificate call, after a
    /// separate host-name check has passed, and cleared again right after.
    /// </summary>
    private const int IgnoreCnInvalidFlag = unchecked((int)0x80000000);
    /// <summary>
    /// Records at or above this size only raise an SSLStatus warning; parsing still continues.
    /// </summary>
    private const int MaxRecordSize = 16384;

    public static bool cyn, cyo;
  	/// <summary>
  	/// cyn is true only when the reported OS version is exactly 5.1, which turns on an extra
  	/// end-of-session check in DecryptReceived. cyo is true for NT version 6.3 or later, and
  	/// without it StartHandshake drops the ALPN extension. The packed NT version keeps the major
  	/// number in the high 16 bits, so 0x00060003 gives major 6 and minor 3. A failing query leaves
  	/// cyo false.
  	/// </summary>
  	static skC() {
    		cyn=false;
    		cyo=false;
    		System.Version version=System.Environment.OSVersion.Version;
    		cyn=(version.Major==5 && version.Minor==1);
    		try{
		      int ntVersion=RtlLib.GetWin32NTVersion();
		      int minor=ntVersion&0xFFFF;
		      int major=ntVersion>>16;
		      cyo=(major>6 || (major==6 && minor>=3));
    		}
    		catch(System.Exception ) {
    		}
  	}
private bool decrypting=false;
private bool encrypting=false;
private bool remoteClosed=false;
private bool handshaking=false;
private bool isClient=true;
/// <summary>
/// Set by DecryptReceived when the peer asks to renegotiate; ProcessReceived turns it back into
/// handshaking.
/// </summary>
private bool renegotiate=false;
private bool reuseCredentials=false;
private bool authenticatePeer=true;
private bool credentialOption=false;
private bool includeChain=false;
private bool allowRenegotiation=true;
private GG sslSettings=new GG();
private int cipherStrength=0;
private int protocols=0;
private int securityFlags=0;
/// <summary>
/// Bytes [0, decryptedLength) of receiveBuffer are plaintext ready for delivery, and
/// [decryptedLength, receivedLength) are received bytes not yet processed. When decryption is off,
/// the whole [0, receivedLength) range is raw data.
/// </summary>
private int decryptedLength=0;
private int receivedLength=0;
private int headerSize=0;
private int maxMessageSize=0;
private int trailerSize=0;
private int chainFlags=0;
private string cipherSuites="";
private string serverName="";
private string certificateStore="";
private string alpnProtocols="";
private string negotiatedAlpn="";
/// <summary>
/// Filled by DescribeConnection and ContinueHandshake with negotiated values; GetNegotiatedVersion
/// reads it back.
/// </summary>
private Hashtable properties=new Hashtable(6);
private string trustedCAs="";
private byte[] receiveBuffer=null;
private byte[] sendBuffer=null;
/// <summary>
/// sendLock serializes V, and receiveLock serializes bQ and with it ProcessReceived.
/// </summary>
private object sendLock=new Object();
private object receiveLock=new Object();
private skw credentials=null;
private SecHandle context=null;
private yF certificate=null;
private Cb transport=null;
private NT events=null;

/// <summary>
/// Only stores settings; no credentials or security context exist until hh runs.
/// </summary>
public skC(bool client, bool option, int strength, string store, int flags, bool reuse, int chainEngineFlags, bool chain) : base(new object()) {
this.isClient = client;
this.credentialOption = option;
this.cipherStrength = strength;
this.certificateStore = store;
this.securityFlags = flags;
this.reuseCredentials = reuse;
this.chainFlags = chainEngineFlags;
this.includeChain = chain;
}

/// <summary>
/// Exceptions are swallowed because an exception escaping a finalizer would end the process.
/// </summary>
~skC() { try { DeleteContext(); } catch { } }

public void hi(string value) {
this.cipherSuites = value;
}

public void hn(string value) {
this.serverName = value;
}

public void hR(bool value) {
this.authenticatePeer = value;
}

public void hQ(yF value) {
this.certificate = value;
}

public Object ib() {
return this.credentials;
}

public void hl(Object value) {
this.credentials = (skw) value;
}

public void hd(int value) {
this.protocols = value;
}

public void hp(sla value) {
}

public void hM(Object value) {
// Values that are not NT are ignored, so events keeps its previous value.
if (value is NT) this.events = (NT) value;
}

public void hF(bool value) {
this.reuseCredentials = value;
}

public void ho(bool value) {
this.includeChain = value;
}

public void hV(bool value) {
this.allowRenegotiation = value;
}

public Object iC() {
return this.context;
}

public void v(string value) {
this.alpnProtocols = value;
}

public string y() {
return this.negotiatedAlpn;
}

public void f(GG value) {
this.sslSettings = value;
}

public void hk(string value) {
this.trustedCAs = value;
}

public Hashtable it() {
return this.properties;
}

/// <summary>
/// Starts a session. The receive buffer is replaced by a fresh 65536-byte array and all state is
/// reset before any credential work. Every exception, including credential failures already wrapped
/// as sMu with code 273, leaves the method wrapped in sMu.
/// </summary>
public void hh(Cb value) {
this.transport = value;
this.receiveBuffer = new byte[65536];
this.receivedLength = 0;
this.remoteClosed = false;
this.decrypting = this.encrypting = false;
this.negotiatedAlpn = "";
this.handshaking = true;
IntPtr certificateHandle;
SecHandle credentialHandle=null;
try {
  certificateHandle = certificate==null?IntPtr.Zero:certificate.da();
  // Cached credentials are kept only when reuse is on and credentials.R accepts the current
  // settings; otherwise they are disposed, so the next block acquires new ones.
  if (reuseCredentials && credentials!=null &&
  !credentials.R(protocols,isClient,authenticatePeer,credentialOption,cipherStrength,cipherSuites,certificateStore,certificateHandle)) { 
    credentials.Dispose();
    credentials=null;
  }
  if ((!reuseCredentials || credentials==null)) {
    try {
       if (credentials!=null) {credentials.Dispose(); credentials=null;}
      credentialHandle=CertLib.AcquireCredentials(protocols,isClient,authenticatePeer,credentialOption,cipherStrength,cipherSuites,certificateStore,certificateHandle,(SecHandle)null);
      credentials = new skw(credentialHandle);
      // credentials.k receives the same settings that were used to acquire the handle, which are
      // the values credentials.R is given when reuse is checked.
      credentials.k(protocols,isClient,authenticatePeer,credentialOption,cipherStrength,cipherSuites,certificateStore,certificateHandle);
      events.FireSSLStatus(DescribeProtocols(protocols));
    }
    catch(NSSystemException e) {
      throw new sMu(e,273,e.Message);
    }
  }
  else {
    events.FireSSLStatus("Resuming previous SSL session.");
  }
  // Only a client sends the first token; a server waits for the peer's hello to arrive through bQ.
  if (isClient) {
    events.FireSSLStatus("Starting secure channel handshake.");
    StartHandshake();
  }
  decryptedLength = receivedLength;
}
catch (System.Exception e) {
  throw new sMu(e);
}
}

/// <summary>
/// While decrypting, only decrypted bytes count as readable. Outside a handshake with decryption
/// off, raw bytes count. During a handshake nothing is readable.
/// </summary>
public bool @is() {
if (decrypting) {
  return (decryptedLength > 0);
}
else if (!handshaking) {
  return (receivedLength > 0);
}
else {
  return false;
}
}

/// <summary>
/// count is clipped to the room in the caller's buffer and to the available bytes, then everything
/// left in receiveBuffer, including unprocessed bytes, moves to the front. Example: decryptedLength
/// 10, receivedLength 30 and count 50 copy 10 bytes, shift 20, and leave the lengths at 0 and 20.
/// </summary>
public int bR(byte[] buffer, int offset, int count) {
count = Math.Min((buffer.Length - offset), count);
if (decrypting) {
  count = Math.Min(decryptedLength, count);
}
else {
  count = Math.Min(receivedLength, count);
}
Array.Copy(receiveBuffer, 0, buffer, offset, count);
Array.Copy(receiveBuffer, count, receiveBuffer, 0, receivedLength - count);
receivedLength -= count;
if (decrypting) {
  decryptedLength -= count;
}
// Once the peer has closed and every buffered byte is consumed, the closing token is sent and
// transport.YA(true) is called.
if (remoteClosed && (receivedLength == 0)) {
  Shutdown();
  transport.YA(true);
}
return count;
}

public void bQ(byte[] buffer, int offset, int count) {
lock(receiveLock) {
  // Grows the buffer only when the chunk does not fit after receivedLength. Example: a 65536-byte
  // buffer holding 60000 bytes and a 10000-byte chunk give a 70001-byte array.
  if (count > (receiveBuffer.Length - receivedLength)) {
    byte[] newBuffer = new byte[receivedLength + count + 1];
    Array.Copy(receiveBuffer, 0, newBuffer, 0, receiveBuffer.Length);
    receiveBuffer=newBuffer;
  }
  Array.Copy(buffer, offset, receiveBuffer, receivedLength, count);
  ProcessReceived(count);
}
}

private void ProcessReceived(int count) {
// A zero count means the remote end closed. During a handshake that ends handshaking, so nothing
// waits for further handshake data.
if (count == 0) {
  if (handshaking) {
    String message = "Remote end disconnected during SSL handshake.";
    events.FireSSLStatus(message);
    handshaking = false;
  }
}
else {
  receivedLength += count;
  if (handshaking) {
    events.FireSSLStatus("Receiving " + count + " bytes of handshake data.");
  }
  // Each pass returns whether more buffered bytes should be processed; ContinueHandshake and
  // DecryptReceived return false when they need more data or have stopped.
  bool more = (decrypting || handshaking);
  while (more) {
    // A renegotiation request found by DecryptReceived in the previous pass sends the remaining
    // bytes to handshake processing.
    if (renegotiate) {
      handshaking = true;
      renegotiate = false;
    }
    if (handshaking) {
      more = ContinueHandshake();
    }
    else if (decrypting) {
      more = DecryptReceived();
    }
  }
}
// A client must send a fresh hello to renegotiate, while a server only waits for the peer's.
if (renegotiate) {
  if (isClient) {
    StartHandshake();
  }
  handshaking=true;
  renegotiate=false;
}
if (!handshaking) {
  // transport.bY returns how many bytes it accepted. Only that many are removed, and the rest move
  // to the front, so undelivered plaintext stays ahead of pending data. Example: decryptedLength
  // 100, receivedLength 150 and 60 accepted leave 40 and 90.
  int delivered = decrypting ? decryptedLength : receivedLength;
  delivered = transport.bY(receiveBuffer, 0, delivered);
  if (decrypting) {
    decryptedLength -= delivered;
  }
  receivedLength -= delivered;
  Array.Copy(receiveBuffer, delivered, receiveBuffer, 0, receivedLength);
}
if (remoteClosed && (receivedLength == 0)) {
  transport.YA(true);
}
}


/// <summary>
/// When encrypting, each chunk of at most maxMessageSize is copied between the header and trailer
/// room of sendBuffer and sent as one record with mode 1. Example: 40000 bytes with a 16384 maximum
/// go out as 16384, 16384 and 7232. Mode 2 also passes a copy of each plaintext chunk to
/// transport.YW, and mode 3 passes null.
/// </summary>
public void V(byte[] buffer, int offset, int count, int mode) {
lock(sendLock) {
  r();
  // Data is not queued during a handshake; the caller gets a socket exception instead.
  if (handshaking) {
    throw new System.Net.Sockets.SocketException(10035);
  }
  if (encrypting) {
    while (count > 0) {
      int chunk = Math.Min(count, maxMessageSize);
      Array.Copy(buffer, offset, sendBuffer, headerSize, chunk);
      int encrypted;
      try {
        encrypted = SSLSockFilter.Encrypt(sendBuffer,headerSize,trailerSize,chunk,context); 
      }
      catch(NSSystemException e) {
        throw new sMu(e,283,e.Message);
      }
      transport.k(sendBuffer, 0, encrypted, 1, chunk);
      if (mode == 2) {
        byte[] sent = new byte[chunk];
        Array.Copy(buffer, offset, sent, 0, chunk);
        transport.YW(sent);
      }
      else if (mode == 3) {
        transport.YW(null);
      }
      count -= chunk;
      offset += chunk;
    }
  }
  else {
    // With encryption off, either before the handshake ends or after Shutdown, data passes through
    // unchanged with the caller's mode.
    transport.k(buffer, offset, count, mode, count);
  }
}
}

private void StartHandshake() {
SecBuffer token = new SecBuffer();
uint contextAttributes = (uint)0;

ulong expiry = (ulong)0;
int retVal = 0;
byte[] appProtos = BuildAlpnExtension();
// ALPN is dropped with a warning on systems where cyo is false.
if (appProtos != null && !cyo) {
    appProtos = null;
    if (events!=null) {events.FireSSLStatus("WARNING: The ALPN extension is not supported on this system. The ALPN extension is only supported on Windows 8.1/Windows Server 2012 or later.");}
}
if (appProtos == null) {
  retVal = SSLSockFilter.InitalizeSecurityContext(credentials.w(), serverName, RequestFlags, ref contextAttributes, ref expiry, ref context, null, 0, ref token);
}
else {
  retVal = SSLSockFilter.InitalizeSecurityContext(credentials.w(), serverName, RequestFlags, ref contextAttributes, ref expiry, ref context, appProtos, 18, ref token);
}
// A negative status is fatal. handshaking is cleared before the throw so the receive path does no
// more handshake processing.
if (retVal < 0) {
  handshaking = false;
  throw new sMu(276, String.Format("Error during handshake: {0}", NSSystem.FormatMessage(retVal)));
}
// The token is sent only for a continue-needed status with a non-empty buffer. The same bytes are
// also parsed to list the offered cipher suites, and the buffer is freed in finally even if
// sending throws.
if ((retVal == SecIContinueNeeded) && (token.cbBuffer != 0) && (SSLSockFilter.GetPVBuffer(token) != IntPtr.Zero)) {
  try 
  {
    if (events != null) {
      events.FireSSLStatus(DescribeCipherSuites(SSLSockFilter.GetBuffer(token)));
      events.FireSSLStatus("Sending " + token.cbBuffer + " bytes of handshake data.");
    }
    SendToken(token);
    handshaking = true;
  }
  finally {
    SSLSockFilter.FreeContextBuffer(token);
  }
}
}

/// <summary>
/// Feeds the buffered handshake bytes to the security package and sends any reply token. Extra
/// unconsumed bytes are kept, and the method returns true when another pass should run.
/// </summary>
private bool ContinueHandshake() {
SecBuffer[] extra = new SecBuffer[2];	
SecBuffer outBuffer = new SecBuffer();
uint flags = RequestFlags;
uint contextAttributes = (uint)0;
ulong expiry = (ulong)0;
int retVal = 0;
bool isServer = !isClient;
string peerSide = isServer? "client" : "server";
bool result;
if (isServer && authenticatePeer) {
  flags |= MutualAuthFlag;
}
retVal = SSLSockFilter.GetSecurityContext(receiveBuffer, extra, flags,
credentials.w(), isServer, receivedLength, decryptedLength, ref outBuffer, ref context, ref contextAttributes, ref expiry);
// Counts as failed unless the call succeeded, needs to continue, or failed with the extended-error
// attribute set; in that last case an output token still exists and must reach the peer. Example:
// SecEIncompleteMessage without the attribute counts as failed, so nothing is sent.
bool failed = (retVal != 0) && (retVal != SecIContinueNeeded) &&
  ((retVal >= 0) || ((contextAttributes & ExtendedErrorFlag) == 0));
if (!failed) 
{
// Server side: only when the buffered record is a complete ClientHello (TLS handshake type 1) is
// the outgoing token parsed as the reply hello to report the chosen version and suite. The client
// side instead parses a received ServerHello (type 2).
if (isServer) {
    if (GetHandshakeType(receiveBuffer)==1) {
        int length = 0;
        if (outBuffer.cbBuffer != 0 && IsCompleteClientHello(receiveBuffer, ref length)) {
            events.FireSSLStatus(DescribeCipherSuites(receiveBuffer));
            slk hello = ParseHello(SSLSockFilter.GetBuffer(outBuffer));
            if (hello != null) {
            events.FireSSLStatus("Selected TLS Version: " + hello.x());
            events.FireSSLStatus("Selected Cipher Suite: " + hello.B());
            try {
                // The suite name is cut before the space and "(" that follow it, so "ABC (1)"
                // becomes "ABC". With no "(" the Substring throws, and the catch keeps a missing
                // property from aborting the handshake.
                String suite = (hello.B()).Substring(0, (hello.B()).IndexOf("(", StringComparison.Ordinal)-1);
                sad.O(properties, "SSLNegotiatedCipherSuite", suite);
            }
            catch (System.Exception){
            }
            }
        }
    }
}
else if (GetHandshakeType(receiveBuffer)==2) {
    slk hello=ParseHello(receiveBuffer);
    if (hello!=null) {
       events.FireSSLStatus("Selected TLS Version: " + hello.x());
       events.FireSSLStatus("Selected Cipher Suite: " + hello.B());
       try {
       // negotiatedAlpn comes from the peer's hello; if parsing throws, it keeps the empty value
       // set by hh.
       negotiatedAlpn=hello.u();
       String suite = (hello.B()).Substring(0, (hello.B()).IndexOf("(", StringComparison.Ordinal)-1);
       sad.O(properties, "SSLNegotiatedCipherSuite", suite);
       }
       catch (System.Exception){
       }
    }
}
if ((outBuffer.cbBuffer != 0) && (SSLSockFilter.GetPVBuffer(outBuffer) != IntPtr.Zero)) {
  try 
  {
       events.FireSSLStatus("Sending " + outBuffer.cbBuffer + " bytes of handshake data.");
    SendToken(outBuffer);
  }
  finally {
    SSLSockFilter.FreeContextBuffer(outBuffer);
  }
}
}

// An incomplete message keeps the bytes and returns false, so ProcessReceived waits for more data.
if (retVal == SecEIncompleteMessage) 
{
  result = false;
}
else 
{
  // Any other negative status ends the handshake, reports the error through CompleteHandshake and
  // closes the connection.
  if (retVal < 0) 
  {
    String message = String.Format("Error during handshake: {0}", NSSystem.FormatMessage(retVal));
    handshaking = false;
    CompleteHandshake(new sMu(276,message));
    CloseConnection();
    return false;
  }
  // The consumed handshake bytes are dropped by resetting receivedLength to decryptedLength.
  // SaveExtra then appends the bytes the call did not consume, such as the start of the next
  // record.
  receivedLength = decryptedLength;
  SSLSockFilter.SaveExtra(receiveBuffer, extra, ref receivedLength);
  if (retVal == (int)0) 
  {
    // A client always checks the server certificate; a server checks the client certificate only
    // when authenticatePeer is set.
    if (!isServer || authenticatePeer)
    {
      IntPtr peerCertificate = IntPtr.Zero;
      string statusText = null;
      string subject = null;
      string issuer = null;
      string certificateText = null;
      string chainText = "";
      try 
      {
       int verifyResult = SSLSockFilter.QueryContextAttributes(context, ref peerCertificate);
       // Failing to fetch the peer certificate is reported but does not stop processing here;
       // verifyResult stays non-zero, so the acceptance decision starts as false.
       if (verifyResult != 0) {
          String message = "Can't find " + peerSide + " certificate. Error " + verifyResult.ToString("X8");
          events.FireSSLStatus(message);
          ReportError(new sMu(280,message));
       }
       else {
       string targetName = isServer? "" : serverName;
       // A server passes an empty target name, so no name matching is applied to client
       // certificates, and each side passes its own usage value.
       uint usage = isServer? 1u : 2u;
       verifyResult =
          VerifyCertificate(peerCertificate, targetName, usage, ref statusText, ref subject, ref issuer, ref certificateText, ref chainText);
       // On a name mismatch with a non-empty serverName, when yd.H returns sll.ceq for serverName
       // and the peer certificate, verification is repeated with IgnoreCnInvalidFlag set, so the
       // other chain checks still apply.
       if (verifyResult==CertECnNoMatch &&
           (securityFlags&IgnoreCnInvalidFlag)==0 && !saE.bT(serverName)) {
          try {
             yF peer = new yF(saE.sz(certificateText));
             if (yd.H(serverName, peer, null)==sll.ceq) {
                 securityFlags |= IgnoreCnInvalidFlag;
                 verifyResult =
                     VerifyCertificate(peerCertificate, targetName, usage, ref statusText, ref subject, ref issuer, ref certificateText, ref chainText);
                 securityFlags &= ~IgnoreCnInvalidFlag;
             }
          }
          catch (System.Exception) {
          }
       }
       // When either sslSettings.Q or sslSettings.h is positive, a chain that already passed is
       // checked once more, starting from chain element 0, and the outcome is reported as an
       // OCSP/CRL check.
       if (verifyResult==0 && (sslSettings.Q > 0 || sslSettings.h > 0)) {
          int depth = sslSettings.P();
          List<yF> chain = yd.Rs(chainText);
          string[] responses = new string[1];
          string[] errors = new string[1];
          if (yd.E(chain[0], "", chainText, "", 0, responses, errors, depth)==0) {
             events.FireSSLStatus("OCSP/CRL check OK.");
             verifyResult = 0;
             statusText = "OK";
          }
          else {
             verifyResult = 1359;
             statusText = errors[0];
             events.FireSSLStatus(statusText);
             ReportError(new sMu(280,"OCSP/CRL check failed"));
          }
       }
       // Trusted CA certificates are tried only as a fallback after an untrusted root or an
       // incomplete chain. Chain element 0 is the peer and the rest are sent as intermediates.
       if (((uint)verifyResult == 2148204809u || (uint)verifyResult == 2148204810u) && !saE.bT(trustedCAs)) { 
          List<yF> chain = yd.Rs(chainText);
          string intermediates = "";
          for (int index = 1;index<chain.Count;index++)
             intermediates += (saE.sV(chain[index].ay())) + "\r\n";
          string[] responses = new string[1];
          string[] errors = new string[1];
          if (yd.r(chain[0], intermediates, trustedCAs, sslSettings.bfq, "", 0, responses, errors, 0, true, "")==0) {
             events.FireSSLStatus("Verified certificate chain with trusted CA certificates successfully");
             verifyResult = 0; 
             statusText = "OK";
          }
          else {
             events.FireSSLStatus("Verification of certificate chain with trusted CA certificates failed");
          }
       }
       // Errors are reported without aborting; the decision is left to the authentication event
       // below.
       if (verifyResult!=0) 
       {
       String message = "Error verifying " + peerSide + " certificate: " + verifyResult.ToString("X8");
       events.FireSSLStatus(message);
       ReportError(new sMu(280,message));
       }
       }
       // The one-element array lets the event handler overwrite the default decision, which is
       // true only when verifyResult is zero.
       bool[] accept = new bool[1];
       accept[0] = (verifyResult==0);
       events.FireSSLServerAuthentication(saE.sz(certificateText), subject, issuer, statusText, accept);
       if (!(accept[0])) 
       {
       events.FireSSLStatus(peerSide + " certificate verification failed. Aborting connection...");
       SystemException failure = new SystemException(peerSide + " certificate verification failed. Connection aborted.");
       CompleteHandshake(failure);
       return false;
       }
      }
      finally 
      {
       // The peer certificate context is freed on every path, including rejection.
       if (peerCertificate!=IntPtr.Zero) WinSSL.CertFreeCertificateContext(peerCertificate);
      }
    }
    // The switch to data mode happens before QueryStreamSizes, so sendBuffer exists before any V
    // call can encrypt.
    handshaking = false;
    encrypting = decrypting = true;
    events.FireSSLStatus(DescribeConnection());
    QueryStreamSizes();
    // When sslSettings.b is set, the handshake fails unless the session info flags equal 1.
    if (sslSettings.b) {
	  SecPkgContext_SessionInfo sessionInfo = new SecPkgContext_SessionInfo();
      if (SSLSockFilter.QueryContextAttributes(context, ref sessionInfo) != 0) {
        events.FireSSLStatus("Failed to query session infomartion");
      }
      if (sessionInfo.dwFlags != 1) {
        CompleteHandshake(new sMu(293, "TLS session is not resumed"));
        return false;
      }
    }
    CompleteHandshake(null);
  }
  // Incomplete credentials return true so another pass runs; a client without a certificate only
  // reports that it is missing.
  if (retVal == SecIIncompleteCredentials) 
  {
    events.FireSSLStatus("Client certificate requested from server.");
    if (isClient && certificate==null) 
    {
      events.FireSSLStatus("Client certificate is not specified.");
    }
    result = true;
  }
  else {
    // true while unprocessed bytes remain past decryptedLength.
    result = receivedLength > decryptedLength;
  }
}
return result;
}

/// <summary>
/// The DER bytes go through saE.a and saE.j with the label CERTIFICATE, and saE.sV turns the result
/// into text; empty DER data throws.
/// </summary>
private string EncodeCertificate(IntPtr certContext) {
byte[] encoded = CertLib.GetDEREncoded(certContext);
if (encoded==null || encoded.Length==0) {throw new System.Exception();}
byte[] pem = saE.j(saE.a(encoded),"CERTIFICATE");
return saE.sV(pem);
}

/// <summary>
/// Decrypts the next record in place and returns whether another record should be tried.
/// </summary>
private bool DecryptReceived() {
SecBuffer[] buffers = new SecBuffer[4];
int retVal = SSLSockFilter.DecryptData(buffers, context, receiveBuffer, decryptedLength, receivedLength);
String message;
bool result;
if (retVal == SecEIncompleteMessage) {
  result=false;
}
else {
  // On the 5.1 system, a successful call that leaves an empty buffer of type 1 while the byte at
  // decryptedLength is 21 is treated as the end of the session.
  if (cyn) {
    if (retVal==0) {
      for (int index = 1; index < buffers.Length; index++) {
        if (buffers[index].BufferType == 1 && buffers[index].cbBuffer == 0) {
          if (receiveBuffer[decryptedLength]==21) {
            retVal = SecIContextExpired;
          }
          break;
        }
      }
    }
  }
  // The peer has closed: decryption stops, and the closing token is sent if encryption is still
  // on.
  if (retVal == SecIContextExpired) {
    remoteClosed = true;
    decrypting=false;
    events.FireSSLStatus("Remote end signaled end of session.");
    if (encrypting) {
      Shutdown();
    }
  }
  else if (retVal == SecIRenegotiate) {
    // Renegotiation goes ahead when it is allowed or the negotiated version is TLS1.3; otherwise
    // an alert is sent and decryption continues.
    if (allowRenegotiation ||
        GetNegotiatedVersion().Equals("TLS1.3",StringComparison.Ordinal)) {
      renegotiate = true;
      events.FireSSLStatus("Renegotiate.");
    }
    else {
      events.FireSSLStatus("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
      SendAlert(false,100);
    }
  }
  else if (retVal != (int)0) {
    // Other errors close the connection only when renegotiation is disallowed, and they always
    // throw sMu with code 284.
    if (!allowRenegotiation)
      CloseConnection();
    message = "Error decrypting data: " + NSSystem.FormatMessage(retVal);
    throw new sMu(284, message);
  }
  // LocateData moves the decrypted plaintext into place and updates both lengths; the loop
  // continues only while still decrypting and unprocessed bytes remain.
  SSLSockFilter.LocateData(receiveBuffer, buffers, ref decryptedLength, ref receivedLength);
  result = decrypting && receivedLength > decryptedLength;
}
return result;
}

/// <summary>
/// Builds the peer chain with chainFlags and applies the policy check with the target name, usage
/// and securityFlags. It returns the policy error code, fills the status, subject, issuer and PEM
/// texts, and always frees the chain.
/// </summary>
private int VerifyCertificate(IntPtr certContext, string targetName, uint acceptedUsage, ref string statusText, ref string subject, ref string issuer, ref string certificateText, ref string chainText) {
IntPtr chainContext = IntPtr.Zero;
certificateText = "";
int result = 0;
subject = CertLib.GetSubject(certContext);
issuer = CertLib.GetIssuer(certContext);
try
{
try
 {
chainContext = CertMgrLib.GetChainContext(certContext,chainFlags);
 }
 catch (NSSystemException e1) {
 // Raise throws, so failing to build or check the chain reaches the caller as an exception rather
 // than through the return value.
 result = 274;
 Raise(new sMu(e1));
 return result;
 }
 CERT_CHAIN_POLICY_STATUS policyStatus = 
       new CERT_CHAIN_POLICY_STATUS();
 if (!SSLSockFilter.VerifyCertificateChainPolicy(targetName, chainContext, acceptedUsage,
        securityFlags, ref policyStatus)) {
 result = 275;
 String message = "Cannot verify certificate chain: " +
        NSSystem.FormatLastError();
 Raise(new sMu(275, message));
 return result;
 }
 result = (int) policyStatus.dwError;
 // The status text is the target name plus the code as 8 hex digits, for example "host [800B0101]
 // A required certificate is not within its validity period."; success is replaced by "OK".
 statusText = targetName + " [" + policyStatus.dwError.ToString("X8") + "] ";
 switch (policyStatus.dwError) {
 case 0:
 statusText = "OK";
 break;
 case 0x80096004:
 statusText += "The signature of the certificate cannot be verified.";
 break;
 case 0x80096019:
 statusText += "The certificate's basic constraints are invalid or missing.";
 break;
 case 0x80092010:
 statusText += "The certificate or signature has been revoked.";
 break;
 case 0x80092013:
 statusText += "Since the revocation server was offline, the called function was not able to complete the revocation check.";
 break;
 case 0x800B0101:
 statusText += "A required certificate is not within its validity period.";
 break;
 case 0x800B0102:
 statusText += "The validity periods of the certification chain do not nest correctly.";
 break;
 case 0x800B0103:
 statusText += "A certificate that can only be used as an end-entity is being used as a CA or visa versa.";
 break;
 case 0x800B0106:
 statusText += "A certificate is being used for a non permitted purpose.";
 break;
 case 0x800B0109:
 statusText += "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
 break;
 case 0x800B010A:
 statusText += "A chain of certificates was not correctly created.";
 break;
 case 0x800B010C:
 statusText += "A certificate in the chain has been explicitly revoked by its issuer.";
 break;
 case 0x800B010D:
 statusText += "The root certificate is a testing certificate and policy settings disallow test certificates.";
 break;
 case 0x800B010E:
 statusText += "The revocation process could not continue. The certificates could not be checked.";
 break;
 case 0x800B010F:
 statusText += "The certificate's CN name does not match the passed value.";
 break;
 case 0x800B0110:
 statusText += "The certificate is not valid for the requested usage.";
 break;
 default:
 statusText += "(unknown status code)";
 break;
 }
 // chainText collects every element of every simple chain as PEM, with the texts joined by CRLF;
 // element 0 of the first chain is the peer.
 if (chainContext!=IntPtr.Zero) {
    var chain = CertMgrLib.GetChain(chainContext);
    var chainCount = CertMgrLib.GetChainCount(chainContext);
    for (int chainIndex = 0;chainIndex<chainCount;chainIndex++) {
       var element = CertMgrLib.GetChainElem(chain);
       var elementCount = CertMgrLib.GetChainElemCount(chain);
       for (int elementIndex = 0;elementIndex<elementCount && CertMgrLib.GetCertContext(element)!=IntPtr.Zero;elementIndex++) {
           var elementCertificate = CertMgrLib.GetCertContext(element);
           if (chainText.Length>0)
              chainText += "\r\n";
           chainText += EncodeCertificate(elementCertificate);
           element = CertMgrLib.GetNextChainElem(element);
       }
       chain = CertMgrLib.GetNextChain(chain);
    }
 }
 // With includeChain set, the event gets the whole chain text; otherwise it gets only the peer
 // certificate.
 if (includeChain) {
    certificateText = chainText;
 }
 else certificateText = EncodeCertificate(certContext);
}
finally {
 if (chainContext!=IntPtr.Zero)
   WinSSL.CertFreeCertificateChain(chainContext);
}
return result;
}

/// <summary>
/// Example: a header of 5, a maximum of 16384 and a trailer of 36 give a 16425-byte sendBuffer,
/// holding one record's header, payload and trailer.
/// </summary>
private void QueryStreamSizes() {
SecPkgContext_StreamSizes sizes = new SecPkgContext_StreamSizes();
int ss = SSLSockFilter.QueryContextAttributes(context, ref sizes);
if (ss != (int)0) {
  Raise(new System.SystemException("Could not retrieve needed SSL parameters from the system: 0x" + ss.ToString("x")));
}
else {
  headerSize = sizes.cbHeader;
  maxMessageSize = sizes.cbMaximumMessage;
  trailerSize = sizes.cbTrailer;
  try 
  {
    sendBuffer = new byte[headerSize + maxMessageSize + trailerSize];
  }
  catch (System.SystemException e) {
    Raise(e);
  }
}
}

/// <summary>
/// Reports without throwing, to transport.YG and to events when it is an NN, so processing
/// continues.
/// </summary>
private void ReportError(System.Exception e) {
sMu error;
if (e is sMu) {
  error = (sMu) e;
}
else {
  error = new sMu(e);
}
if (transport != null) {
  transport.YG(error);
}
if (events != null) {
NN notifier = events as NN;
if (notifier != null) notifier.Q(error.O(),e.Message);
}
}

/// <summary>
/// Tokens always go out with mode 1 and their full length, and are dropped when no transport is
/// set.
/// </summary>
private void SendToken(SecBuffer token) {
byte[] data = SSLSockFilter.GetBuffer(token);
if (transport != null) {
transport.k(data, 0, data.Length, 1, data.Length);
}
}

private void DeleteContext() {
  if (context!=null) {
  	WinSSL.DeleteSecurityContext(context);
  	context=null;
  }
}

/// <summary>
/// Does nothing unless encrypting. ApplyControlToken prepares the context, the following
/// InitalizeSecurityContext call yields the token sent to the peer, and encrypting is then cleared,
/// so later sends pass through unencrypted. An early return leaves encrypting set.
/// </summary>
private void Shutdown() {
  if (encrypting) {
    SecBuffer token = new SecBuffer();
    uint contextAttributes=0;
    ulong expiry=0;
    if (context==null || SSLSockFilter.ApplyControlToken(ref token,ref context)<0) 
    {
      return;
    }
    int ss = SSLSockFilter.InitalizeSecurityContext(credentials.w(), serverName, RequestFlags, ref contextAttributes, ref expiry, ref context, null, 0, ref token); 
    if (ss >= 0) 
    {
      if ((SSLSockFilter.GetPVBuffer(token) != IntPtr.Zero) && (token.cbBuffer != 0)) 
      {
      try 
      {
      SendToken(token);
      }
      finally {
        SSLSockFilter.FreeContextBuffer(token);
      }
      }
    }
    encrypting=false;
  }
}

/// <summary>
/// Exceptions from Shutdown are handed to bo instead of propagating.
/// </summary>
public void iY() {
try {
  Shutdown();
}
catch(System.Exception e) {
this.bo(e);
}
}

private void CloseConnection() {
iY();
if (events!=null) {
 NF listener = events as NF;
 if (listener!=null) listener.CW();
}
}

/// <summary>
/// !isClient marks the server side; a negative build status throws, and the token is freed after
/// sending.
/// </summary>
private void SendAlert(bool fatal, int alert) {
SecBuffer token = new SecBuffer();
  int ss = SSLSockFilter.BuildAlertMessage(ref token, credentials.w(), context, RequestFlags, !isClient, fatal, (uint)alert);
  if (ss < 0) 
  {
    throw new sMu("Error during build alert message: " + NSSystem.FormatMessage(ss));
  }

  if ((SSLSockFilter.GetPVBuffer(token) != IntPtr.Zero) && (token.cbBuffer != 0)) 
  {
  try 
  {
    SendToken(token);
  }
  finally {
    SSLSockFilter.FreeContextBuffer(token);
  }
  }

}

private string DescribeConnection() {
SecPkgContext_ConnectionInfo info = new SecPkgContext_ConnectionInfo();
// When the query fails, only a fixed message is returned and no properties are written.
bool unavailable = (SSLSockFilter.QueryContextAttributes(context, ref info) != 0);
string text;
uint hashBits;
String protocol;
String cipher;
string exchange, description;
if (unavailable)
 description = "Connection info not available.";
else {
    text = "Negotiated SSL parameters:";
    hashBits = 0;

    text = text + " Protocol: ";
    protocol = "";
    switch (info.dwProtocol) {
      case 4096:
      case 8192: protocol = "TLS1.3";
         break;
      case 1024:
      case 2048: protocol = "TLS1.2";
         break;
      case 256:
      case 512: protocol = "TLS1.1";
         break;
      case 64:
      case 128: protocol = "TLS1";
         break;
      case 16:
      case 32: protocol = "SSL3";
         break;
      case 4:
      case 8: protocol = "SSL2";
         break;
      case 1:
      case 2: protocol = "PCT1";
         break;
      default:
         protocol = info.dwProtocol.ToString("X8");
	     break;
    }
    text = text + protocol + " Cipher: ";
    cipher = "";
    switch (info.aiCipher) {
      case 26113:
      case 26124: cipher = "DES";
         break;
      case 26114: cipher = "RC2";
         break;
      case 26115: cipher = "Triple DES";
         break;
      case 26122: cipher = "Skipjack";
	     break;
      case 26625: cipher = "RC4";
	     break;
      case 26126:
      case 26127:
      case 26128:
      case 26129: cipher = "AES";
         break;
      default: cipher = info.aiCipher.ToString("X4");
         break;
    }
    text = text + cipher + " Cipher strength: " + (int)info.dwCipherStrength;
    text = text + " Hash: ";
    switch (info.aiHash) {
      case 32771: 
         text = text + "MD5";
         hashBits = 128;
	     break;
      case 32772: 
         text = text + "SHA";
         hashBits = 160;
	     break;
      case 32780: 
         text = text + "SHA256";
         hashBits = 256;
	     break;
      case 32781: 
         text = text + "SHA384";
         hashBits = 384;
         break;
      case 32782:
         text = text + "SHA512";
         hashBits = 512;
         break;
      default:
         text = text + info.aiHash.ToString("X4");
	     break;
    }
    // A zero reported hash strength falls back to the table value, so aiHash 32780 with strength 0
    // prints "SHA256 Hash strength: 256".
    text = text + " Hash strength: " + (info.dwHashStrength != 0 ? info.dwHashStrength : hashBits);
    text = text + " Key exchange: ";
    exchange = "";
    switch (info.aiExch) {
      case 9216: 
      case 41984: exchange = "RSA";
         break;
      case 43522: exchange = "DH Ephemeral";
         break;
      case 43524: exchange = "KEA";
         break;
      case 44550: exchange = "ECDH Ephemeral RSA";
         break;
      default:
         exchange = info.aiExch.ToString("X4");
         break;
    }
    text = text + exchange + " Key exchange strength: " + (int)info.dwExchStrength;
    // These entries feed GetNegotiatedVersion, which DecryptReceived uses for its TLS1.3
    // renegotiation rule.
    sad.O(properties, "SSLNegotiatedVersion", protocol);
    sad.O(properties, "SSLNegotiatedCipher", cipher);
    sad.O(properties, "SSLNegotiatedKeySize", "" + (int)info.dwCipherStrength);
    sad.O(properties, "SSLNegotiatedKeyExchange", exchange);
    sad.O(properties, "SSLNegotiatedKeyExchangeSize", "" + (int)info.dwExchStrength);
    description=text;
}
return description;
}

/// <summary>
/// Always throws the given exception.
/// </summary>
private void Raise(System.Exception e) {
throw e;
}

/// <summary>
/// Ends a handshake either way. An error is wrapped in sMu and given to bo, the NF listener gets
/// the error or null on success, and transport.hR is called.
/// </summary>
private void CompleteHandshake(System.Exception e) {
sMu error = null;
if (e!=null) {
  if (e is sMu)
    error = (sMu)e;
  else
    error = new sMu(e);
  this.bo(error);
}
if (events!=null) {
  NF listener = events as NF;
  if (listener!=null) listener.Dn(error);
}
if (transport!=null) {
	transport.hR();
}
}

/// <summary>
/// Builds the ALPN extension from the comma-separated names, skipping names longer than 255.
/// Example: "h2,http/1.1" gives a 12-byte list, since 1+2 plus 1+8 is 12; the header values written
/// are 18, 2 and 12.
/// </summary>
private byte[] BuildAlpnExtension() {
 if (saE.bT(alpnProtocols)==false) {
  Td extension = new Td();
  string[] names = saE.ab(alpnProtocols,",");
  if (names.Length == 0) return null;
  Td list = new Td();
  for (int index = 0;index<names.Length;index++) {
     if (names[index].Length>255) continue;
     
     list.xi((byte)(names[index].Length & 0xFF));
     list.xx(saE.sz(names[index]));
  }
  byte[] listBytes = list.w();
  extension.xJ(listBytes.Length+4+2);
  extension.xJ(2);
  extension.xB(listBytes.Length);
  extension.xx(listBytes);
  return extension.w();
 }
 else return null;
}

/// <summary>
/// Parses the first handshake message of a record into slk. The length in the 5-byte record header
/// must fit in the array, and the message length must not exceed the bytes left. Any exception
/// returns null.
/// </summary>
private slk ParseHello(byte[] record) {
try {
   TG reader = new TG();
   reader.L(record);
   reader.a();
   reader.u();
   int length = reader.u();
   if ((length+5)>record.Length) return null;
   if (!(length<MaxRecordSize)) {
      events.FireSSLStatus("Error in response record: The server returned a record larger than the maximum supported size (16K).");
   }
   reader.a();
   length = reader.m();
   if (length>(reader.g())) return null;
   slk hello = new slk();
   byte[] body = reader.xM(length);
   int[] excep = new int[1];
   hello.P(body,excep);
   return hello;
}
catch {
   return null;
}
}

/// <summary>
/// Walks a ClientHello past the 32-byte random, session id, cipher suites and compression methods.
/// The extension block must end exactly at the handshake length plus 9, and the extension entries,
/// each 4 bytes plus data, must consume it exactly. Example: a handshake length of 200 requires the
/// reader position plus the extension length to be 209.
/// </summary>
private bool IsCompleteClientHello(byte[] record, ref int current) {
try {
  TG reader = new TG();
  reader.L(record);
  reader.a();
  reader.u();
  current = reader.u();
  if ((current+5)>record.Length) return false;
  if (!(current<MaxRecordSize)) {
  events.FireSSLStatus("Error in response record: The client returned a record larger than the maximum supported size (16K).");
  }
  reader.a();
  current = reader.m();
  reader.u();
  reader.xM(32);
  reader.xM(reader.a());
  reader.xM(reader.u());
  reader.xM(reader.a());
  int extLen = reader.u();
  if (!(reader.y()+extLen==(current+9))) return false;
  while (extLen>0) {
   reader.u();
   int extDataLen = reader.u();
   reader.xM(extDataLen);
   extLen = extLen - (4+extDataLen);
  }
  if (extLen!=0) return false;
}
catch {
  return false;
}
return true;
}

/// <summary>
/// Returns the handshake type byte that follows the record header, or -1 if the record is too short
/// to read.
/// </summary>
private int GetHandshakeType(byte[] record) {
try {
  TG reader = new TG();
  reader.L(record);
  reader.a();
  reader.u();
  reader.u();
  return reader.a();
}
catch {
  return -1;
}
}

/// <summary>
/// Lists the cipher suites of a hello record; the two-byte length gives the suite count, so a
/// length of 6 lists 3 suites.
/// </summary>
private string DescribeCipherSuites(byte[] record) {
si text=new si();
try {
  TG reader = new TG();
  reader.L(record);
  reader.a();
  reader.u();
  reader.u();
  reader.a();
  reader.m();
  reader.u();
  reader.xM(32);
  reader.xM(reader.a());
  int suiteCount = reader.u()/2;
  text.b("Cipher Suites:\r\n    ");
  for (int index=0;index<suiteCount;index++) {
    int suite = reader.u() & 0xFFFF;
    if (index>0) text.b(";\r\n    ");
    
    text.b(zz.K(suite));
  }
}
catch {
  text.E(0);
}
return text.h();
}

/// <summary>
/// Each protocol owns a two-bit pair matching the pairs in DescribeConnection. Example: 0xC00 gives
/// "Enabling TLS versions: TLS1.2 ".
/// </summary>
private string DescribeProtocols(int enabled) {
string text = "Enabling TLS versions: ";
if ((enabled&0x3000)!=0) text+="TLS1.3 ";
if ((enabled&0xC00)!=0) text+="TLS1.2 ";
if ((enabled&0x300)!=0) text+="TLS1.1 ";
if ((enabled&0xC0)!=0) text+="TLS1.0 ";
if ((enabled&0x30)!=0) text+="SSL3.0 ";
if ((enabled&0xC)!=0) text+="SSL2.0 ";
if ((enabled&0xC0000000L)!=0) text+="UNI ";
if ((enabled&0x3)!=0) text+="PCT1";
return text;
}

private string GetNegotiatedVersion() {
   return (string)sad.a(properties,"SSLNegotiatedVersion");
}
}
}
