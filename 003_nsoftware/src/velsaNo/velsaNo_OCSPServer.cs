/*
 * Runs an OCSP responder over HTTPS and holds record types for IMAP server, mailbox and message
 * data. Jec takes POSTed OCSP requests at a set path, or raw request bytes through El, and gives
 * each queried certificate a status. That status comes from two entry lists built from a
 * certificate list, and an attached event sink can override it. JeT, Jeb and Jel copy capability,
 * mailbox-state and fetch-response data into flat fields. Jeq, JeY and JeG are lists that create
 * those records as their items.
 */
using System;
using nsoftware.async;
using SBASN1Tree;
using SBBaseClasses;
using SBCustomCertStorage;
using SBDateUtils;
using SBHashFunction;
using SBHTTPSServer;
using SBIMAPClient;
using SBMIME;
using SBNamedPipeClient;
using SBOCSPCommon;
using SBOCSPServer;
using SBRDN;
using SBSocket;
using SBSRPCommon;
using SBSSLServer;
using SBStrUtils;
using SBSystem;
using SBSystemTypes;
using SBTCPServer;
using SBUtils;
using SBX509;
#pragma warning disable 1591
#pragma warning disable 0169
#pragma warning disable 0162
#pragma warning disable 0219

namespace velsaNo {

/// <summary>
/// HTTPS-hosted OCSP responder. Each request is answered by a fresh TElOCSPServer whose
/// certificate-check callback is HandleCertificateCheck. That callback searches revokedEntries,
/// then goodEntries, and lets the event sink change the result. The CA and signing certificates
/// must be set before kC starts the server or El builds a response.
/// </summary>
public class Jec : oP {
  /// <summary>
  /// Event sink set by Em. Every Fire call is skipped while it is null, so the server still runs
  /// without one.
  /// </summary>
  protected IOCSPServerEvents component;
  /// <summary>
  /// Private clone made by L. kC and El copy it into signingCertStorage, which is what gets
  /// attached to each TElOCSPServer.
  /// </summary>
  protected JJP signingCert;
  protected TElMemoryCertStorage signingCertStorage;
  protected JJP caCert;
  /// <summary>
  /// Cached from the CA clone in P and copied into every entry built by BuildStatusEntry.
  /// </summary>
  protected byte[] caKeyData;
  /// <summary>
  /// Internal certificate list. Setter e copies into it and never replaces it, and certListRef is
  /// either this same list or null.
  /// </summary>
  protected JJN certList;
  protected JJN certListRef;
  protected TElMemoryCertStorage certStorage;
  /// <summary>
  /// goodEntries and revokedEntries follow the same pattern as certList: each Ref field points at
  /// its internal list, or is null after a null value was assigned.
  /// </summary>
  protected Yf goodEntries;
  protected Yf goodEntriesRef;
  protected Yf revokedEntries;
  protected Yf revokedEntriesRef;
  /// <summary>
  /// Compared exactly with the request URL in C; Reset sets it to "/".
  /// </summary>
  protected string responsePath;
  /// <summary>
  /// Seconds added to the current time to give each built entry's next-update time; Reset sets
  /// 86400, which is one day.
  /// </summary>
  protected int updatePeriod;
  /// <summary>
  /// Returns the component to its defaults. It clears both certificates and the internal lists but
  /// leaves the Ref fields unchanged. The constructor and xN both call it.
  /// </summary>
  private void Reset(){
    Jec self = this;
    self.L(null);
    self.P(null);
    certList.Clear();
    certStorage.Clear();
    signingCertStorage.Clear();
    revokedEntries.Clear();
    goodEntries.Clear();
    responsePath = "/";
    updatePeriod = 86400;
  }// Reset
  /// <summary>
  /// Only targets that implement IOCSPServerEvents are kept; any other target leaves the existing
  /// sink in place.
  /// </summary>
  protected override void Em(object target, object param){
    if (target is IOCSPServerEvents) component = (IOCSPServerEvents)target;
  }// Em
  /// <summary>
  /// Creates an HTTPS server and keeps the typed reference in eri, which C uses for every header
  /// and response call.
  /// </summary>
  protected override TElSimpleSSLServer kA(){
    TElSimpleSSLServer server = new TElSimpleHTTPSServer();
    eri = server as TElSimpleHTTPSServer;
    eri.HomePage = "/";
    return server;
  }// kA
  /// <summary>
  /// Builds one status entry for a certificate. Both this-update times are the current UTC time,
  /// and next-update is that time plus updatePeriod seconds. With the default of 86400, an entry
  /// made at 10:00 UTC expires at 10:00 UTC the next day.
  /// </summary>
  protected YJ BuildStatusEntry(JJP cert){
    Jec self = this;
    YJ entry = new YJ();
    DateTime now = SBDateUtils.__Global.DateTimeUtcNow();
    DateTime next = SBDateUtils.__Global.DateTimeAddSeconds(now, updatePeriod);
    entry.f(aT.U(now));
    entry.n(aT.U(next));
    entry.e(1);
    entry.X(cert.kZ());
    entry.P(caKeyData);
    entry.h(self.EncodeIssuerName(cert));
    entry.s(aT.U(now));
    return entry;
  }// BuildStatusEntry
  /// <summary>
  /// Returns the DER encoding of the certificate's issuer RDN. The tag is passed to aT.j in the
  /// finally block whether or not encoding succeeds.
  /// </summary>
  protected byte[] EncodeIssuerName(JJP cert){
    TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
    int size;
    byte[] buffer = default(byte[]);
    try {
      cert.sT().IssuerRDN.SaveToTag(tag);
      // With size 0, the first SaveToBuffer call reports the length needed. The buffer is rebuilt
      // from that length before the second call writes the encoding, and rebuilt again from the
      // length that call reports.
      size = 0;
      tag.SaveToBuffer(ref buffer, ref size);
      buffer = aT.El(buffer, size);
      tag.SaveToBuffer(ref buffer, ref size);
      buffer = aT.El(buffer, size);
    } finally {
      object tmp = tag;
      aT.j(ref tmp);
      tag = (TElASN1ConstrainedTag)tmp;
    }
    return buffer;
  }// EncodeIssuerName
  /// <summary>
  /// A null input is hashed as zero bytes instead of being passed to Update.
  /// </summary>
  protected byte[] ComputeHash(byte[] data, byte[] algorithmOid){
    TElHashFunction hash = new TElHashFunction(algorithmOid, (SBCryptoProv.TElCustomCryptoProvider)null);
    try {
      hash.Update(data, 0, data != null ? data.Length : 0);
      return hash.Finish();
    } finally {
      object tmp = hash;
      aT.j(ref tmp);
      hash = (TElHashFunction)tmp;
    }
  }// ComputeHash
  /// <summary>
  /// Linear search for an entry whose serial matches and whose stored issuer data, hashed with the
  /// request's own algorithm, matches both request hashes. The stored data is hashed again on every
  /// comparison, so requests with any supported algorithm can match. A list of three gives last =
  /// 2, raised to 3, so indexes 0, 1 and 2 are visited. An empty list skips the loop and returns
  /// null.
  /// </summary>
  protected YJ FindEntry(Yf list, byte[] hashAlgorithmOid, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] serial){
    Jec self = this;
    YJ result = null;
    int last = list.M() - 1;
    int index = 0;
    if (index <= last){
      last++;
      do{
        YJ entry = list.c(index) as YJ;
        // Serials are compared first so that only candidates with a matching serial pay for the
        // two hash computations.
        if (SBBufferUtils.__Global.CompareContent(serial, entry.K())){
          byte[] nameHash = self.ComputeHash(entry.a(), hashAlgorithmOid);
          byte[] keyHash = self.ComputeHash(entry.w(), hashAlgorithmOid);
          if (SBBufferUtils.__Global.CompareContent(nameHash, issuerNameHash) && SBBufferUtils.__Global.CompareContent(keyHash, issuerKeyHash)){
            result = entry;
            return result;
          }
        }
        index++;
      } while (index != last);
    }
    return result;
  }// FindEntry
  public JJP o(){ return signingCert; }
  /// <summary>
  /// The previous signing certificate is passed to aT.j before any replacement. When zq.ka accepts
  /// value, a new JJP gets a clone with the private key included (second Clone argument true).
  /// Later changes to the caller's object therefore do not reach the server.
  /// </summary>
  public void L(JJP value){
    object old = signingCert;
    aT.j(ref old);
    signingCert = (JJP)old;
    if (zq.ka(value)){
      signingCert = new JJP();
      value.sT().Clone((TElX509Certificate)signingCert.sT(), true);
    }
  }// L
  public JJP b(){ return caCert; }
  /// <summary>
  /// Same replacement as L, but for the CA certificate; it also refreshes caKeyData from the new
  /// clone. When value is rejected, caKeyData keeps its previous contents.
  /// </summary>
  public void P(JJP value){
    object old = caCert;
    aT.j(ref old);
    caCert = (JJP)old;
    if (zq.ka(value)){
      caCert = new JJP();
      value.sT().Clone((TElX509Certificate)caCert.sT(), true);
      caKeyData = caCert.kX();
    }
  }// P
  public JJN P(){ return certListRef; }
  /// <summary>
  /// Assigning the current Ref or the internal list itself does nothing. An accepted value has its
  /// contents copied into certList and the Ref points back at certList. Otherwise certList is
  /// emptied and the Ref becomes null.
  /// </summary>
  public void e(JJN value){
    if (value != certListRef && value != certList)
      if (zq.ka(value)){
        certList.Ep((ac)value);
        certListRef = certList;
      } else {
        certList.Clear();
        certListRef = null;
      }
  }// e
  public Yf n(){ return goodEntriesRef; }
  public void f(Yf value){
    if (value != goodEntriesRef && value != goodEntries)
      if (zq.ka(value)){
        goodEntries.Ep((ac)value);
        goodEntriesRef = goodEntries;
      } else {
        goodEntries.Clear();
        goodEntriesRef = null;
      }
  }// f
  public Yf X(){ return revokedEntriesRef; }
  public void M(Yf value){
    if (value != revokedEntriesRef && value != revokedEntries)
      if (zq.ka(value)){
        revokedEntries.Ep((ac)value);
        revokedEntriesRef = revokedEntries;
      } else {
        revokedEntries.Clear();
        revokedEntriesRef = null;
      }
  }// M
  public string R(){ return responsePath; }
  public void w(string value){ responsePath = value; }
  public int Y(){ return updatePeriod; }
  public void U(int value){ updatePeriod = value; }
  /// <summary>
  /// OCSP certificate-check callback. The revoked list is searched first, so a certificate in both
  /// lists is reported with status 2 and its stored reason. A match only in the good list gives
  /// status 1, and no match gives 0 with empty time strings. The event sink receives one-element
  /// arrays and may change status, reason and all three times. The final values are then converted
  /// into the out parameters.
  /// </summary>
  protected void HandleCertificateCheck(object sender, byte[] hashAlgorithmOid, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] serial, ref short certStatus, ref int reason, ref DateTime revocationTime, ref DateTime thisUpdate, ref DateTime nextUpdate){
    Jec self = this;
    int status = 0;
    int reasonCode = 0;
    YJ entry = self.FindEntry(revokedEntries, hashAlgorithmOid, issuerNameHash, issuerKeyHash, serial);
    if (entry != null){
      status = 2;
      reasonCode = entry.b();
    } else {
      entry = self.FindEntry(goodEntries, hashAlgorithmOid, issuerNameHash, issuerKeyHash, serial);
      if (entry != null)
        status = 1;
    }
    string[] revocationTimes;
    string[] thisUpdates;
    string[] nextUpdates;
    if (entry != null){
      revocationTimes = aT.qF(entry.Y());
      thisUpdates = aT.qF(entry.q());
      nextUpdates = aT.qF(entry.I());
    } else {
      revocationTimes = aT.qF("");
      thisUpdates = aT.qF("");
      nextUpdates = aT.qF("");
    }
    // Only these values are exposed to the sink; without a sink, the list lookup result is
    // returned unchanged.
    if (component != null){
      int[] statusRef = aT.z(status);
      int[] reasonRef = aT.z(reasonCode);
      // If the OID lookup returns 32767, the handler receives the OID in its string form instead
      // of a name from JfV.kU.
      int hashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(hashAlgorithmOid);
      string hashAlgorithmName;
      if (hashAlgorithm != 32767)
        hashAlgorithmName = JfV.kU(hashAlgorithm);
      else
        hashAlgorithmName = SBStrUtils.__Global.OIDToStr(hashAlgorithmOid);
      // The sender is cast to TElOCSPServer to read ConnectionId. C sets that to the HTTP
      // connection, and El sets it to 0.
      component.FireStatusRequest((sender as TElOCSPServer).ConnectionId, hashAlgorithmName, issuerNameHash, issuerKeyHash, serial, statusRef, reasonRef, revocationTimes, thisUpdates, nextUpdates);
      status = aT.qa(statusRef);
      reasonCode = aT.qa(reasonRef);
    }
    certStatus = JfV.U(status);
    reason = JfV.Y(reasonCode);
    // The time arrays are read back after the event, so handler changes to the times take effect
    // as well.
    revocationTime = aT.e(aT.qR(revocationTimes));
    thisUpdate = aT.e(aT.qR(thisUpdates));
    nextUpdate = aT.e(aT.qR(nextUpdates));
  }// HandleCertificateCheck
  protected override void xF(object connection){
    Jec self = this;
    if (component != null)
      component.FireTLSEstablished(self.R(connection));
  }// xF
  protected override void EH(object connection, TSBCloseReason closeReason){
    Jec self = this;
    if (component != null)
      component.FireTLSShutdown(self.R(connection));
  }// EH
  /// <summary>
  /// The accept decision is wrapped in a one-element array so the handler can overwrite it; without
  /// a sink, the incoming value stands.
  /// </summary>
  protected override void T(object sender, TElSocket socket, ref bool accept){
    if (component != null){
      bool[] acceptRef = aT.qg(accept);
      component.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
      accept = aT.qm(acceptRef);
    }
  }// T
  protected override void H(object sender, long connectionId, TElSocket socket){
    if (component != null)
      component.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
  }// H
  protected override void xi(object connection){
    Jec self = this;
    if (component != null)
      component.FireDisconnect(self.R(connection));
  }// xi
  protected override void H(object connection, int errorCode, bool fatal, bool remote){
    Jec self = this;
    if (component != null)
      component.FireError(self.R(connection), errorCode, fatal, remote, "");
  }// H
  protected override void d(object sender, long connectionId, byte[] data){
  }// d
  /// <summary>
  /// Only a certificate with no chain, or the first certificate of its chain, is sent to the sink.
  /// The sink starts from a rejecting value, so an unhandled or absent sink marks it invalid. Any
  /// other certificate in a chain is marked valid without asking.
  /// </summary>
  protected override void d(object connection, TElX509Certificate cert, ref TSBCertificateValidity validity, ref int reason){
    Jec self = this;
    if (cert.Chain != null ? cert.Chain[0].Equals(cert) : true){
      bool[] acceptRef = aT.qg(false);
      if (component != null)
        component.FireTLSCertValidate(self.R(connection), acceptRef);
      if (aT.qm(acceptRef))
        validity = TSBCertificateValidity.cvOk;
      else
        validity = TSBCertificateValidity.cvInvalid;
    } else
      validity = TSBCertificateValidity.cvOk;
  }// d
  protected override void T(object sender, long connectionId, string text, int value){
  }// T
  /// <summary>
  /// Unlike most other handlers, this always writes allow back; without a sink, the round trip
  /// through the array keeps it as passed in.
  /// </summary>
  protected override void E(object sender, long connectionId, string method, string uri, string authMethod, string user, string password, ref bool allow){
    bool[] allowRef = aT.qg(allow);
    if (component != null)
      component.FireAuthAttempt(connectionId, method, uri, authMethod, user, password, allowRef);
    allow = aT.qm(allowRef);
  }// E
  /// <summary>
  /// Answers only a POST whose URL exactly equals responsePath, and its Content-Type must be
  /// exactly "application/ocsp-request", otherwise 415. Each accepted request gets its own
  /// TElOCSPServer, so no OCSP state is shared between connections. A non-zero ProcessRequest
  /// result becomes a 500 with the numeric code in the body. Any other method or path gets 405
  /// before the base handler runs, and handled is left unchanged.
  /// </summary>
  protected override void C(object sender, long connectionId, TElHTTPServerRequestParams request, TElHTTPServerResponseParams response, ref bool handled){
    byte[] responseBytes = null;
    if (request.Method == THttpMethod.hmtPost && SBStrUtils.__Global.StringEquals(request.URL, responsePath)){
      handled = true;
      string contentType = eri.GetRequestHeader(connectionId, "Content-Type");
      if (!SBStrUtils.__Global.StringEquals(contentType, "application/ocsp-request")){
        eri.SetResponseStatus(connectionId, 415);
        return;
      }
      TElOCSPServer ocspServer = new TElOCSPServer();
      try {
        ocspServer.OnCertificateCheck += new TSBCertificateOCSPCheckEvent(HandleCertificateCheck);
        ocspServer.ConnectionId = connectionId;
        // The signing storage is attached only when kC put a certificate into it; otherwise it is
        // not assigned.
        if (signingCertStorage.Count > 0)
          ocspServer.SigningCertStorage = signingCertStorage;
        byte[] requestBytes = eri.GetRequestBytes(connectionId);
        int res = ocspServer.ProcessRequest(requestBytes, ref responseBytes);
        if (res != 0){
          eri.SetResponseStatus(connectionId, 500);
          eri.SetResponseString(connectionId, "Internal server error: " + aT.qC(res));
          return;
        }
        eri.SetResponseStatus(connectionId, 200);
        eri.SetResponseHeader(connectionId, "Content-Type", "application/ocsp-response");
        eri.SetResponseBytes(connectionId, responseBytes);
      } finally {
        object tmp = ocspServer;
        aT.j(ref tmp);
        ocspServer = (TElOCSPServer)tmp;
      }
    } else {
      eri.SetResponseStatus(connectionId, 405);
      base.C(sender, connectionId, request, response, ref handled);
    }
  }// C
  protected override void Ed(string address, int port){
    if (component != null)
      component.FireNotification("ListeningStarted", address + ":" + aT.qC(port));
  }// Ed
  protected override void ES(string address, int port){
    if (component != null)
      component.FireNotification("ListeningStopped", address + ":" + aT.qC(port));
  }// ES
  /// <summary>
  /// Server-level errors are reported with connection id -1 and fatal set. The code is taken from a
  /// TCP-server or library error when available; any other exception uses a fixed code.
  /// </summary>
  protected override void xB(Exception error){
    if (component != null){
      int code;
      if (error is EElTCPServerError)
        code = (error as EElTCPServerError).ErrorCode;
      else
        if (error is ESecureBlackboxError)
          code = (error as ESecureBlackboxError).ErrorCode;
        else
          code = 425721857;
      component.FireError(-1L, code, true, false, error.Message);
    }
  }// xB
  /// <summary>
  /// The base stop logic runs before Reset, so the certificates and lists are cleared only after
  /// the base class has finished.
  /// </summary>
  protected override void xN(){
    Jec self = this;
    base.xN();
    self.Reset();
  }// xN
  /// <summary>
  /// Creates the internal lists first and points each Ref at its list. Reset then only has to clear
  /// them and set the defaults.
  /// </summary>
  public Jec(object owner, object context): base(owner, context){
    Jec self = this;
    signingCert = null;
    caCert = null;
    certList = new JJN();
    certListRef = certList;
    certStorage = new TElMemoryCertStorage((TSBComponentBase)null);
    signingCertStorage = new TElMemoryCertStorage((TSBComponentBase)null);
    revokedEntries = new Yf();
    revokedEntriesRef = revokedEntries;
    goodEntries = new Yf();
    goodEntriesRef = goodEntries;
    self.Reset();
  }// Jec
  /// <summary>
  /// Each owned object is passed to aT.j and the field takes back whatever comes out, before the
  /// base class runs its own xC.
  /// </summary>
  public override void xC(){
    object tmp = signingCert;
    aT.j(ref tmp);
    signingCert = (JJP)tmp;
    tmp = caCert;
    aT.j(ref tmp);
    caCert = (JJP)tmp;
    tmp = certList;
    aT.j(ref tmp);
    certList = (JJN)tmp;
    tmp = certStorage;
    aT.j(ref tmp);
    certStorage = (TElMemoryCertStorage)tmp;
    tmp = signingCertStorage;
    aT.j(ref tmp);
    signingCertStorage = (TElMemoryCertStorage)tmp;
    tmp = revokedEntries;
    aT.j(ref tmp);
    revokedEntries = (Yf)tmp;
    tmp = goodEntries;
    aT.j(ref tmp);
    goodEntries = (Yf)tmp;
    base.xC();
  }// xC
  /// <summary>
  /// Before starting, requires a CA certificate and, if a signing certificate is set, a private key
  /// for it; otherwise it calls aT.Ed with the error code. signingCertStorage is rebuilt here, so a
  /// certificate set after start does not reach HTTP requests until the next start.
  /// </summary>
  public override void kC(){
    Jec self = this;
    if (caCert == null)
      aT.Ed(1048578, "No CA certificate provided");
    if (signingCert != null && !signingCert.sT().PrivateKeyExists)
      aT.Ed(1048581, "The certificate does not have an associated private key");
    signingCertStorage.Clear();
    if (signingCert != null)
      signingCertStorage.Add((TElX509Certificate)signingCert.sT(), true);
    self.U(0, "COCSPServer.BeforeStartServer.OCSPServer", fbq);
    base.kC();
  }// kC
  public override void ky(){
    Jec self = this;
    self.U(0, "COCSPServer.BeforeStopServer.OCSPServer", fbq);
    base.ky();
  }// ky
  /// <summary>
  /// Rebuilds revokedEntries from certList, one entry per certificate, with timestamps from the
  /// moment of the call. The previous revoked entries are discarded even if the list is empty. aY
  /// errors propagate as they are, and any other exception goes to zq.Ep with a generic message.
  /// </summary>
  public void v(){
    Jec self = this;
    try {
      revokedEntries.Clear();
      int last = certList.M() - 1;
      int index = 0;
      if (index <= last){
        last++;
        do {
          revokedEntries.h(self.BuildStatusEntry(certList.L(index)));
          index++;
        } while (index != last);
      }
    } catch (aY){
      throw;
    } catch (Exception ex){
      zq.Ep(ex, "Operation failed");
    }
  }// v
  /// <summary>
  /// Same as v, but it fills goodEntries instead. Calling both on the same certificate list puts
  /// every certificate in both lists, and HandleCertificateCheck then reports them as revoked.
  /// </summary>
  public void h(){
    Jec self = this;
    try {
      goodEntries.Clear();
      int last = certList.M() - 1;
      int index = 0;
      if (index <= last){
        last++;
        do {
          goodEntries.h(self.BuildStatusEntry(certList.L(index)));
          index++;
        } while (index != last);
      }
    } catch (aY){
      throw;
    } catch (Exception ex){
      zq.Ep(ex, "Operation failed");
    }
  }// h
  /// <summary>
  /// Builds an OCSP response from raw request bytes without any HTTP connection, using connection
  /// id 0 in the status callback. It repeats kC's certificate checks and rebuilds
  /// signingCertStorage itself, so it works without starting the server. A non-zero ProcessRequest
  /// result is raised as aY carrying that code.
  /// </summary>
  public byte[] El(byte[] request, bool basicResponseOnly){
    if (caCert == null)
      aT.Ed(1048578, "No CA certificate provided");
    if (signingCert != null && !signingCert.sT().PrivateKeyExists)
      aT.Ed(1048581, "The certificate does not have an associated private key");
    byte[] result = aT.P();
    try {
      TElOCSPServer ocspServer = new TElOCSPServer();
      try {
        ocspServer.OnCertificateCheck += new TSBCertificateOCSPCheckEvent(HandleCertificateCheck);
        ocspServer.ConnectionId = 0L;
        signingCertStorage.Clear();
        if (signingCert != null)
          signingCertStorage.Add((TElX509Certificate)signingCert.sT(), true);
        if (signingCertStorage.Count > 0)
          ocspServer.SigningCertStorage = signingCertStorage;
        ocspServer.ProduceBasicRespOnly = basicResponseOnly;
        int res = ocspServer.ProcessRequest(request, ref result);
        if (res != 0)
          throw new aY(res, "Failed to create a response");
      } finally {
        object tmp = ocspServer;
        aT.j(ref tmp);
        ocspServer = (TElOCSPServer)tmp;
      }
    } catch (aY){
      throw;
    } catch (Exception ex){
      zq.Ep(ex, "Operation failed");
    }
    return result;
  }// El
  public byte[] VS(long connectionId){
    Jec self = this;
    return self.s(connectionId, "");
  }// VS
  public string VV(long connectionId){
    Jec self = this;
    return self.e(connectionId, "");
  }// VV
  public override aN.sd xT(){ return sG.C; }
  /// <summary>
  /// Factory descriptor for Jec: xH reports the created type, p builds an instance with the given
  /// owner and context, and C holds the single static instance that xT returns.
  /// </summary>
  public new class sG: oP.ea{
    internal static readonly sG C;
    public sG(){
    }// sG
    public override Type xH(){ return typeof(Jec); }
    static sG() { C = new sG(); }
    public override object p(object owner, object context){ return new Jec(owner, context); }
    public override void xd(){
      base.xd();
    }// xd
    public override void xS(){
      base.xS();
    }// xS
  }// sG
}// Jec
/// <summary>
/// Summarises IMAP server capabilities. J is the space-joined capability list, E the comma-joined
/// authentication mechanisms, and f a bit set.
/// </summary>
public class JeT: aw{
  protected internal string J;
  protected internal long f;
  protected internal string E;
  protected internal void L(){
    J = aT.e();
    f = 0L;
    E = aT.e();
  }// L
  /// <summary>
  /// Fills the record from a client's capabilities after clearing it; a null client leaves the
  /// cleared values. For capabilities "IMAP4rev1", "AUTH=PLAIN" and "AUTH=LOGIN", J becomes
  /// "IMAP4rev1 AUTH=PLAIN AUTH=LOGIN" and E becomes "PLAIN,LOGIN".
  /// </summary>
  protected internal void kJ(TElIMAPClient client){
    JeT self = this;
    self.L();
    if (client == null)
      return;
    int last = client.Capabilities.Count - 1;
    int index = 0;
    if (index <= last){
      last++;
      do {
        string capability = client.Capabilities[index];
        if (aT.a(J))
          J = capability;
        else
          J = J + " " + capability;
        // The prefix test ignores case. The substring then starts five characters past the start
        // offset aT.f(), which drops the "AUTH=" prefix.
        if (SBStrUtils.__Global.StringStartsWith(capability, "AUTH=", true)){
          capability = SBStrUtils.__Global.StringSubstring(capability, aT.f() + 5);
          if (aT.a(E))
            E = capability;
          else
            E = E + "," + capability;
        }
        index++;
      } while (index != last);
    }
    // Bit 1 is set when login is disabled and bit 2 when IDLE is supported; the bits are ORed in,
    // so both can be set.
    if (client.LoginDisabled)
      f |= 1L;
    if (client.IdleSupported)
      f |= 2L;
  }// kJ
  public JeT(){
    JeT self = this;
    self.L();
  }// JeT
  public override void xC(){
    base.xC();
  }// xC
  /// <summary>
  /// A null source resets this record instead of copying. A source of another type triggers aT.c()
  /// before any field is copied.
  /// </summary>
  public override void ES(aw source){
    JeT self = this;
    if (source == null){
      self.L();
      return;
    }
    if (!(source is JeT))
      aT.c();
    base.ES(source);
    J = (source as JeT).J;
    f = (source as JeT).f;
    E = (source as JeT).E;
  }// ES
  public override aw xV(){ return new JeT(); }
  public string q(){ return J; }
  public long I(){ return f; }
  public string Y(){ return E; }
  public long b(){
    JeT self = this;
    return self.I();
  }
  public string K(){
    JeT self = this;
    return self.Y();
  }
}// JeT
/// <summary>
/// List whose new items are JeT records and whose copies are Jeq lists.
/// </summary>
public class Jeq: ac, System.Collections.IList{
  public Jeq(){
  }// Jeq
  public override void xC(){
    base.xC();
  }// xC
  public override ac xy(){ return new Jeq(); }
  public override aw xg(){ return new JeT(); }
}// Jeq
/// <summary>
/// Holds IMAP mailbox state. fia is the mailbox name, and fib is true when the mailbox is
/// read-only, as it is the negation of ReadWrite.
/// </summary>
public class Jeb: aw{
  protected internal int J;
  protected internal string fia;
  protected internal int E;
  protected internal int x;
  protected internal bool fib;
  protected internal int k;
  protected internal int u;
  protected internal int r;
  protected internal int O;
  protected internal void U(){
    J = 0;
    E = 0;
    x = 0;
    fib = false;
    k = 0;
    u = 0;
    r = 0;
    O = 0;
  }// U
  /// <summary>
  /// Full load from a selected mailbox's state, including the flag masks and read-only state. It
  /// does not set the unseen count O. A null state resets every field except the name.
  /// </summary>
  protected internal void a(TElIMAPMailBoxState state){
    Jeb self = this;
    if (state == null){
      self.U();
      return;
    }
    J = JTa.kP(state.Flags);
    E = state.NextUID;
    x = JTa.kP(state.PermanentFlags);
    fib = !state.ReadWrite;
    k = state.RecentMessages;
    u = state.TotalMessages;
    r = state.UIDValidity;
  }// a
  /// <summary>
  /// Partial refresh that leaves the flags, permanent flags and read-only state untouched but also
  /// takes the unseen count. A null state changes nothing, unlike a, which resets on null.
  /// </summary>
  protected internal void q(TElIMAPMailBoxState state){
    if (state == null)
      return;
    E = state.NextUID;
    k = state.RecentMessages;
    u = state.TotalMessages;
    r = state.UIDValidity;
    O = state.UnseenMessages;
  }// q
  protected internal void R(int value){ E = value; }
  protected internal void U(int value){ k = value; }
  protected internal void e(int value){ u = value; }
  protected internal void j(int value){ r = value; }
  protected internal void b(int value){ O = value; }
  public Jeb(){
    Jeb self = this;
    fia = aT.e();
    self.U();
  }// Jeb
  /// <summary>
  /// Runs the parameterless constructor first, so every counter is zero before the name is set.
  /// </summary>
  public Jeb(string name): this(){
    fia = name;
  }// Jeb
  public override void xC(){
    base.xC();
  }// xC
  /// <summary>
  /// Copies every field including the name. A null source resets the counters but keeps the current
  /// name.
  /// </summary>
  public override void ES(aw source){
    Jeb self = this;
    if (source == null){
      self.U();
      return;
    }
    if (!(source is Jeb))
      aT.c();
    base.ES(source);
    J = (source as Jeb).J;
    fia = (source as Jeb).fia;
    E = (source as Jeb).E;
    x = (source as Jeb).x;
    fib = (source as Jeb).fib;
    k = (source as Jeb).k;
    u = (source as Jeb).u;
    r = (source as Jeb).r;
    O = (source as Jeb).O;
  }// ES
  public override aw xV(){ return new Jeb(); }
  public int f(){ return J; }
  public string e(){ return fia; }
  public int s(){ return E; }
  public int M(){ return x; }
  public bool P(){ return fib; }
  public int w(){ return k; }
  public int c(){ return u; }
  public int q(){ return r; }
  public int b(){ return O; }
  /// <summary>
  /// The members from here to the end of the class expose the name and counters under other names.
  /// Each setter writes through the matching internal setter.
  /// </summary>
  public string Y(){
    Jeb self = this;
    return self.e();
  }
  public void I(string value){ fia = value; }
  public void P(int value){
    Jeb self = this;
    self.R(value);
  }
  public int G(){
    Jeb self = this;
    return self.w();
  }
  public void X(int value){
    Jeb self = this;
    self.U(value);
  }
  public int o(){
    Jeb self = this;
    return self.c();
  }
  public void h(int value){
    Jeb self = this;
    self.e(value);
  }
  public void s(int value){
    Jeb self = this;
    self.j(value);
  }
  public int X(){
    Jeb self = this;
    return self.b();
  }
  public void z(int value){
    Jeb self = this;
    self.b(value);
  }
}// Jeb
/// <summary>
/// List whose new items are Jeb records and whose copies are JeY lists.
/// </summary>
public class JeY: ac, System.Collections.IList{
  public JeY(){
  }// JeY
  public override void xC(){
    base.xC();
  }// xC
  public override aw xg(){ return new Jeb(); }
  public override ac xy(){ return new JeY(); }
}// JeY
/// <summary>
/// Holds one message's FETCH data: flags, internal date, size, UID, From, To, Subject, Date, an
/// X-Priority-derived priority and requested extra headers. The extra headers are stored in fid
/// under upper-cased, hyphen-free names.
/// </summary>
public class Jel: aw{
  protected internal DateTime C;
  protected internal int fic;
  protected internal zo fid;
  protected internal string fie;
  protected internal DateTime J;
  protected internal long b;
  protected internal int fif;
  protected internal string O;
  protected internal long fig;
  protected internal string fih;
  protected internal int W;
  /// <summary>
  /// The priority default is 2, the value f(string) gives when X-Priority is missing or
  /// unrecognised. The extra-header store is passed to aT.j and the field takes back whatever comes
  /// out.
  /// </summary>
  protected internal void f(){
    C = aT.a();
    fic = 0;
    fie = aT.e();
    J = aT.a();
    b = 0L;
    fif = 2;
    O = aT.e();
    fig = 0L;
    fih = aT.e();
    W = 0;
    object tmp = fid;
    aT.j(ref tmp);
    fid = (zo)tmp;
  }// f
  /// <summary>
  /// Reports whether a header name is already stored, ignoring case; an absent store means nothing
  /// is stored.
  /// </summary>
  protected internal bool R(string name){
    bool found = false;
    if (fid == null)
      return found;
    int last = fid.get_Count() - 1;
    int index = 0;
    if (index <= last){
      last++;
      do {
        if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, fid.e(index).n())){
          found = true;
          return found;
        }
        index++;
      } while (index != last);
    }
    return found;
  }// R
  /// <summary>
  /// Parses a fetch line with an empty field list, so no extra headers are collected.
  /// </summary>
  protected internal void Y(TElIMAPFetchResponseLine line){
    Jel self = this;
    string[] fields = null;
    SBUtils.__Global.SetLength(ref fields, 0);
    self.e(line, fields);
  }// Y
  /// <summary>
  /// Merges one fetch line into the record. The sequence number b is taken from the line only while
  /// it is still 0, so the first line's ID is kept. Items not listed are ignored. Header items are
  /// parsed with a UTF-8 default charset. A null line resets the whole record instead.
  /// </summary>
  protected internal void e(TElIMAPFetchResponseLine line, string[] fields){
    Jel self = this;
    if (line == null){
      self.f();
      return;
    }
    if (b == 0L)
      b = line.ID;
    int lastItem = line.Count - 1;
    int itemIndex = 0;
    if (itemIndex <= lastItem){
      lastItem++;
      do {
        TElIMAPFetchResponseItem item = line.Get(itemIndex);
        string itemName = item.Name;
        if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "FLAGS"))
          fic = JTa.kP(item.Flags);
        else
          if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "INTERNALDATE"))
            J = item.DateTime;
          else
            if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "RFC822.SIZE"))
              fig = item.Number;
            else
              if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "UID"))
                W = (int)item.Number;
              else
                if (SBStrUtils.__Global.StringStartsWith(itemName, "BODY[HEADER]", true) || SBStrUtils.__Global.StringStartsWith(itemName, "BODY[HEADER.FIELDS", true)){
                  TElMessageHeader header = new TElMessageHeader();
                  try {
                    string charset = "utf-8";
                    header.Parse(SBUtils.__Global.AnsiStringOfString(item.RawValue), ref charset, false);
                    // Address-list fields come first. From and To go into their own fields, and
                    // other requested ones are stored in their rendered form.
                    int last = header.MailAddressListCount - 1;
                    int index = 0;
                    TElMailAddressList addresses;
                    string fieldName;
                    if (index <= last){
                      last++;
                      do {
                        addresses = header.GetMailAddressList(index);
                        fieldName = addresses.FieldName;
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "From"))
                          fie = JTa.kc(addresses);
                        else
                          if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "To"))
                            O = JTa.kc(addresses);
                          else
                            if (self.o(fieldName, fields))
                              self.I(fieldName, JTa.kc(addresses));
                        index++;
                      } while (index != last);
                    }
                    // All header fields are scanned next. Date is parsed as an RFC 822 time,
                    // X-Priority is mapped by f(string), and other requested fields are stored. A
                    // name already stored from the address pass is not stored again, because o
                    // rejects names that R finds.
                    last = header.FieldsCount - 1;
                    index = 0;
                    if (index <= last){
                      last++;
                      do {
                        TElMessageHeaderField field = header.GetField(index);
                        fieldName = field.Name;
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "Date"))
                          self.e(field.Value);
                        else
                          if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "Subject"))
                            fih = field.Value;
                          else
                            if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "X-Priority"))
                              self.f(field.Value);
                            else
                              if (self.o(fieldName, fields))
                                self.I(fieldName, JTa.kL(field));
                        index++;
                      } while (index != last);
                    }
                  } finally {
                    object tmp = header;
                    aT.j(ref tmp);
                    header = (TElMessageHeader)tmp;
                  }
                }
        itemIndex++;
      } while (itemIndex != lastItem);
    }
  }// e
  /// <summary>
  /// Returns true only when a header name was requested and is not yet stored. A single "*" entry
  /// requests every name, and an empty or null list requests none.
  /// </summary>
  protected internal bool o(string name, string[] fields){
    Jel self = this;
    bool result = false;
    int count = fields != null ? fields.Length : 0;
    if (count == 0)
      return result;
    // Names are compared upper-cased with hyphens removed, so "X-Mailer" matches "XMAILER". The
    // candidates are upper-cased with hyphens removed as well.
    string key = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringReplace(name, "-", ""));
    if (count == 1 && fields[0] == "*"){
      result = !self.R(key);
      return result;
    }
    int last = (fields != null ? fields.Length : 0) - 1;
    int index = 0;
    if (index <= last){
      last++;
      do {
        string candidate = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringReplace(fields[index], "-", ""));
        if (SBStrUtils.__Global.StringEquals(candidate, key)){
          result = !self.R(key);
          return result;
        }
        index++;
      } while (index != last);
    }
    return result;
  }// o
  /// <summary>
  /// The store is created on first use. Keys are normalised the same way o normalises names, so
  /// later R lookups match them.
  /// </summary>
  protected internal void I(string name, string value){
    if (fid == null)
      fid = new zo();
    fid.I(SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringReplace(name, "-", "")), value);
  }// I
  public Jel(){
    Jel self = this;
    fid = null;
    self.f();
  }// Jel
  public override void xC(){
    base.xC();
  }// xC
  public override void ES(aw source){
    Jel self = this;
    if (source == null){
      self.f();
      return;
    }
    if (!(source is Jel))
      aT.c();
    base.ES(source);
    // Dates are copied with DateTimeClone, and the other scalar fields are assigned directly.
    C = SBDateUtils.__Global.DateTimeClone((source as Jel).C);
    fic = (source as Jel).fic;
    fie = (source as Jel).fie;
    J = SBDateUtils.__Global.DateTimeClone((source as Jel).J);
    b = (source as Jel).b;
    fif = (source as Jel).fif;
    O = (source as Jel).O;
    fig = (source as Jel).fig;
    fih = (source as Jel).fih;
    W = (source as Jel).W;
    // An existing extra-header store receives the source's entries, and a new one is created only
    // when the source has some. When the source has none, the existing store is passed to aT.j and
    // the field takes back whatever comes out.
    if (fid == null){
      if ((source as Jel).fid != null){
        fid = new zo();
        fid.Ep((source as Jel).fid);
      }
    } else
      if ((source as Jel).fid != null)
        fid.Ep((source as Jel).fid);
      else {
        object tmp = fid;
        aT.j(ref tmp);
        fid = (zo)tmp;
      }
  }// ES
  public override aw xV(){ return new Jel(); }
  /// <summary>
  /// Keeps the sequence number in step when another message is removed. With b = 7, removing 3
  /// gives 6, while removing 7 or 9 leaves 7. A zero b is never changed.
  /// </summary>
  public void L(long removedNumber){
    if (b > 0 && b > removedNumber)
      b--;
  }// L
  /// <summary>
  /// "Priority" in any case returns the numeric priority as text. Other names go to the
  /// extra-header store, and an empty result is returned when that store does not exist.
  /// </summary>
  public string P(string name){
    if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Priority"))
      return SBStrUtils.__Global.IntToStr(fif);
    else
      if (fid == null)
        return aT.e();
      else
        return fid.o(name);
  }// P
  public void e(string value){
    SBDateUtils.__Global.ParseRFC822TimeString(value, ref C);
  }// e
  /// <summary>
  /// Only the first space-separated token of X-Priority counts. "1" gives 4, "2" gives 3, "4" gives
  /// 1 and "5" gives 0; anything else, including "3" or an empty value, leaves 2. For example, "1
  /// (Highest)" yields 4.
  /// </summary>
  public void f(string value){
    fif = 2;
    if (aT.a(value))
      return;
    string[] parts = SBStrUtils.__Global.StringSplit(value, ' ', true);
    int count = parts != null ? parts.Length : 0;
    if (count == 0)
      return;
    string first = parts[0];
    if (first == "1")
      fif = 4;
    else
      if (first == "2")
        fif = 3;
      else
        if (first == "4")
          fif = 1;
        else
          if (first == "5")
            fif = 0;
  }// f
  /// <summary>
  /// The two dates are returned as strings converted by aT.U.
  /// </summary>
  public string s(){ return aT.U(C); }
  public int e(){ return fic; }
  public string P(){ return fie; }
  public string a(){ return aT.U(J); }
  public int U(){ return fif; }
  public string j(){ return O; }
  public long M(){ return fig; }
  public string c(){ return fih; }
  public int L(){ return W; }
  public int X(){
    Jel self = this;
    return self.e();
  }
  public void M(int value){ fic = value; }
  public long h(){ return b; }
  public int v(){
    Jel self = this;
    return self.L();
  }
}// Jel
/// <summary>
/// List of Jel records. L and P return null when the item at an index is not a Jel, because they
/// use an "as" cast.
/// </summary>
public class JeG: ac, System.Collections.IList{
  protected internal Jel L(int index){
    JeG self = this;
    return self.c(index) as Jel;
  }// L
  public JeG(): base(){
  }// JeG
  public override void xC(){
    base.xC();
  }// xC
  public override aw xg(){ return new Jel(); }
  public override ac xy(){ return new JeG(); }
  public Jel P(int index){
    JeG self = this;
    return self.L(index);
  }
}// JeG
}// velsaNo
