/*
 * Runs one server-side signing exchange. kv decodes the request text in fgl, which may be Base64
 * or JSON or XML. It starts a TElDCStandardServer pass and opens a certificate storage through
 * s(): an in-memory certificate, a system store, a file or a PKCS#11 token. It copies the search
 * criteria into the X.509 and CMS operation handlers, then finishes the pass into fgm. When no
 * signing certificate is found and a host is attached, it asks V for fresh criteria, then falls
 * back to A or to remote signing. The handlers' events come back into this class and are passed on
 * to the IDCAuthEvents host. ResetState rebuilds the handlers and clears per-session strings; the
 * constructor and xN both call it.
 */
using System;
using System.IO;

using SBBaseClasses;
using SBCMS;
using SBCryptoProvPKCS11;
using SBCustomCertStorage;
using SBDC;
using SBDCCMS;
using SBDCDef;
using SBDCPKI;
using SBDCServer;
using SBHTTPSClient;
using SBPKCS11Base;
using SBPKCS11CertStorage;
using SBPublicKeyCrypto;
using SBRDN;
using SBSimpleSSL;
using SBStringList;
using SBTSPClient;
using SBWinCertStorage;
using SBX509;
using static SBStrUtils.__Global;

namespace velsaNo
{

/// <summary>
/// The host link is optional. Every Fire call below is guarded by a null check on host, so without
/// a host the events are skipped and the remote-sign paths give up.
/// </summary>
public class JeN : za
{
  /// <summary>
  /// Set only by Z, and only when the owner implements IDCAuthEvents; otherwise it stays null.
  /// </summary>
  private IDCAuthEvents host;
  protected TElDCStandardServer p;
  protected TElDCServerPKCS1RequestSignatureHandler ffm;
  protected TElDCServerPSKRequestSignatureHandler ffn;
  protected TElDCX509SignOperationHandler ffo;
  protected TElDCCMSSignOperationHandler ffp;
  protected Jfe ffq;
  protected TElDCServerRequest ffr;
  /// <summary>
  /// Storage opened for the current request by s(); e() releases it and nulls it after each kv
  /// pass.
  /// </summary>
  protected TElCustomCertStorage ffs;
  /// <summary>
  /// When non-null this storage takes precedence over ffs in xp and U, and it makes s() return
  /// without opening anything.
  /// </summary>
  protected TElCustomCertStorage fft;
  protected bool ffu;
  /// <summary>
  /// Certificate file format returned by DetectCertFileFormat during the last successful kJ load.
  /// </summary>
  protected int ffv;
  protected TElPKCS11CryptoProvider ffw;
  protected string ffx;
  protected string ffy;
  protected string ffz;
  protected string fga;
  protected string fgb;
  protected string fgc;
  protected string fgd;
  protected JJP fge;
  protected JJN fgf;
  protected JJN fgg;
  protected string fgh;
  protected bool fgi;
  protected bool fgj;
  protected bool fgk;
  protected bool u;
  protected string fgl;
  protected string fgm;
  /// <summary>
  /// fgn and fgo select Base64 for input and output when equal to 2; any other value means plain
  /// text.
  /// </summary>
  protected int fgn;
  protected int fgo;
  /// <summary>
  /// Signing time text; when non-empty, L converts it through aT.e into the CMS handler's
  /// SigningTime.
  /// </summary>
  protected string fgp;
  protected string fgq;
  protected string d;
  /// <summary>
  /// Key id reported by the PSK handler; L, J and E prefer it over d when it is non-empty, and kv
  /// clears it at the start of each request.
  /// </summary>
  protected string fgr;
  protected string fgs;
  protected string fgt;
  /// <summary>
  /// H, m, fgu, fgv and fgx are preset criteria (common name, key usage, key id, fingerprint, store
  /// type). kv copies them into the working fields at the start of each request.
  /// </summary>
  protected string H;
  protected string fgu;
  protected string m;
  protected string fgv;
  protected string fgw;
  protected string fgx;
  protected string fgy;
  protected string fgz;
  protected string fha;
  protected string fhb;
  protected string JL;
  protected string fhc;
  /// <summary>
  /// JS, Jq and JI describe the signature for the current request: hash algorithm name,
  /// "InputIsHash=..;Scheme=.." text, and extra PSS settings. kv resets all three.
  /// </summary>
  protected string JS;
  protected string Jq;
  protected string JI;
  /// <summary>
  /// r marks that PSS was chosen, fhd that the request fixed its PSS settings, and fhe that remote
  /// signing mode is on, which lets M derive JI from the certificate.
  /// </summary>
  protected bool r;
  protected bool fhd;
  protected bool fhe;
  protected string JY;
  protected string fhf;
  protected string Jb;
  /// <summary>
  /// Number of timestamp attempts handed to the TSP client; ResetState sets it to 1.
  /// </summary>
  protected int fhg;
  /// <summary>
  /// Bit flags. 1 turns off the request-signature requirement; 2 and 4 refuse X.509 and CMS
  /// operations; 8 forces the default TSP URL JO; 16, 32 and 64 set IgnoreRequestSigningTime,
  /// IgnoreRequestPKCS7Settings and AlwaysTimestampSigs.
  /// </summary>
  protected int fhh;
  protected string JO;
  protected lT fhi;
  protected XM fhj;
  protected Xq fhk;
  protected Xa fhl;
  protected Jff fhm;
  protected JJN fhn;
  protected JJN fho;
  protected JJN fhp;
  protected TElMemoryCertStorage fhq;
  protected JUH fhr;

  /// <summary>
  /// Each library object is handled the same way: an existing one goes through aT.j by reference
  /// and its result is stored back, then a fresh one is built and subscribed. Handlers can only be
  /// added after p exists, so p comes first. Both operation handlers share the L, J, N and M
  /// callbacks, which is why those callbacks branch on the sender's type.
  /// </summary>
  private void ResetState()
  {
    JeN self = this;
    object component;
    if (p != null)
    {
      component = this.p;
      aT.j(ref component);
      p = (TElDCStandardServer)component;
    }
    // A fresh server requires signed requests; kv overrides this per call from bit 1 of fhh.
    p = new TElDCStandardServer();
    p.SecurityParameters.RequireSignature = true;
    p.OnParametersReceived += new TSBDCServerParametersReceivedEvent(I);
    if (ffm != null)
    {
      component = ffm;
      aT.j(ref component);
      ffm = (TElDCServerPKCS1RequestSignatureHandler)component;
    }
    ffm = new TElDCServerPKCS1RequestSignatureHandler();
    // PKCS#1-signed requests are accepted only when S finds the signer certificate valid.
    ffm.OnCertificateValidate += new TSBDCServerCertificateValidateEvent(S);
    p.AddRequestSignatureHandler(ffm);
    if (ffn != null)
    {
      component = ffn;
      aT.j(ref component);
      ffn = (TElDCServerPSKRequestSignatureHandler)component;
    }
    ffn = new TElDCServerPSKRequestSignatureHandler();
    // The PSK handler obtains secrets through W; o then records which key id matched, into fgr.
    ffn.OnKeySecretNeeded += new TSBDCServerPSKRequestSignatureHandlerKeySecretNeededEvent(W);
    ffn.OnKeySecretFound += new TSBDCServerPSKRequestSignatureHandlerKeySecretFoundEvent(this.o);
    p.AddRequestSignatureHandler(ffn);
    if (ffo != null)
    {
      component = ffo;
      aT.j(ref component);
      ffo = (TElDCX509SignOperationHandler)component;
    }
    ffo = new TElDCX509SignOperationHandler();
    ffo.OnBeforeSignRequest += new TSBDCBeforeSignRequestEvent(L);
    ffo.OnSignRequestComplete += new TSBDCSignRequestCompleteEvent(J);
    ffo.OnRemoteSign += new TSBDCRemoteSignEvent(N);
    ffo.OnCertificatesFound += new TSBDCCertificatesFoundEvent(M);
    p.AddOperationHandler(ffo);
    if (ffp != null)
    {
      component = ffp;
      aT.j(ref component);
      ffp = (TElDCCMSSignOperationHandler)component;
    }
    ffp = new TElDCCMSSignOperationHandler();
    ffp.OnBeforeSignRequest += new TSBDCBeforeSignRequestEvent(L);
    ffp.OnSignRequestComplete += new TSBDCSignRequestCompleteEvent(J);
    ffp.OnRemoteSign += new TSBDCRemoteSignEvent(N);
    ffp.OnCertificatesFound += new TSBDCCertificatesFoundEvent(M);
    ffp.OnCMSPrepared += new TSBDCCMSPreparedEvent(j);
    ffp.OnTSPClientNeeded += new TSBDCCMSTSPClientNeededEvent(R);
    p.AddOperationHandler(ffp);
    if (fhi != null)
    {
      component = fhi;
      aT.j(ref component);
      fhi = (lT)component;
    }
    fhi = new lT();
    // kO is registered here; it raises the BeforeTimestamp notification and applies JO, Jb and fhg
    // to the timestamp client.
    fhi.I(new lc(kO));
    fhi.OnTimestampNeeded += new TSBTimestampNeededEvent(Y);
    fhi.OnTSPError += new TSBTSPErrorEvent(L);
    // fhj, fhk and fhl are reset in place rather than recreated, so references handed out by kM,
    // kc and kL stay the same objects; fhm is then rebuilt from them.
    fhj.kF();
    fhk.ki();
    fhl.ki();
    if (fhm != null)
    {
      component = fhm;
      aT.j(ref component);
      fhm = (Jff)component;
    }
    fhm = new Jff(fhk, fhj, fhl, null);
    fgf.Clear();
    ffq.I();
    fhn.Clear();
    fhp.Clear();
    fhq.Clear();
    fhr.la();
    // Passing null to kN lets go of the current fge; kN makes a new one only when zq.ka accepts
    // the value.
    self.kN(null);
    ffr = null;
    // e() and P() let go of any storages left from an earlier session before the flags below are
    // reset.
    self.e();
    self.P();
    fgl = EmptyString;
    fgm = EmptyString;
    fgn = 0;
    fgo = 0;
    // All storage kinds start out allowed until server parameters say otherwise.
    fgi = true;
    fgj = true;
    fgk = true;
    u = true;
    ffx = EmptyString;
    ffy = EmptyString;
    ffz = EmptyString;
    fga = EmptyString;
    fgb = EmptyString;
    fgc = EmptyString;
    fgd = EmptyString;
    fgh = EmptyString;
    fha = "";
    fhb = "";
    JL = "";
    fhc = "";
    fgq = EmptyString;
    d = EmptyString;
    fgs = EmptyString;
    fgt = EmptyString;
    fgw = EmptyString;
    H = EmptyString;
    fgu = EmptyString;
    m = EmptyString;
    fgv = EmptyString;
    fgx = EmptyString;
    fgz = EmptyString;
    ffu = false;
    fhe = false;
    JS = "";
    this.Jq = "";
    JI = "";
    this.r = false;
    fhd = false;
    fhf = "";
    this.Jb = "";
    fhg = 1;
    fgy = "";
    fhh = 0;
  }

  /// <summary>
  /// Loads a certificate file into a new memory storage, branching on the detected format. 1 is a
  /// single certificate, 2 is PEM and 3 is PFX (both ask for a password through e), and 4 is PKCS#7
  /// with no password; any other value goes to aT.Ed. A non-zero load result is also passed to
  /// aT.Ed.
  /// </summary>
  protected void kJ(string fileName)
  {
    JeN self = this;
    ffs = new TElMemoryCertStorage(null);
    int format, result;
    TElX509Certificate cert;
    object obj;
    try
    {
      format = TElX509Certificate.MetaClass.Instance.DetectCertFileFormat(fileName);
      result = 0;
      string password;
      Stream stream;
      switch(format)
      {
        case 1:
          cert = new TElX509Certificate(null);
          try
          {
              // The single-certificate case loads with an empty password, so an encrypted single
              // file gives a non-zero result.
              result = cert.LoadFromFileAuto(fileName, "");
              if (result == 0)
                  ffs.Add(cert, false);
              else
                  aT.Ed(17825796, "Unsupported certificate storage format");
          }
          finally
          {
              obj = cert;
              aT.j(ref obj);
              cert = (TElX509Certificate)obj;
          }
          break;
        case 2:
          password = self.e("Read password for PEM file", fileName);
          stream = aT.qW(fileName);
          try
          {
              result = ffs.LoadFromStreamPEM(stream, password, 0);
          }
          finally
          {
              obj = stream;
              aT.j(ref obj);
              stream = (Stream)obj;
          }
          break;
        case 3:
          password = self.e("Read password for PFX file", fileName);
          stream = aT.qW(fileName);
          try
          {
              result = ffs.LoadFromStreamPFX(stream, password, 0);
          }
          finally
          {
              obj = stream;
              aT.j(ref obj);
              stream = (Stream)obj;
          }
          break;
        case 4:
          stream = aT.qW(fileName);
          try
          {
              result = ffs.LoadFromStreamPKCS7(stream, 0);
          }
          finally
          {
              obj = stream;
              aT.j(ref obj);
              stream = (Stream)obj;
          }
          break;
        default:
          aT.Ed(17825796, "Unsupported certificate storage format");
          break;
      }
      if (result != 0)
          aT.Ed(result, "Failed to load the certificate storage");
      // ffv and fgw are recorded only once loading got this far without an exception.
      ffv = format;
      fgw = "file";
    }
    catch (aY)
    {
      obj = ffs;
      aT.j(ref obj);
      ffs = (TElCustomCertStorage)obj;
      throw;
    }
    catch (Exception ex)
    {
      obj = ffs;
      aT.j(ref obj);
      ffs = (TElCustomCertStorage)obj;
      zq.Ep(ex, "Failed to load the certificate storage");
    }
  }

  protected void kE(string location)
  {
    string protocol = null;
    string userName = null;
    string password = null;
    string host = null;
    string path = null;
    string anchor = null;
    string query = null;
    ushort port = 0;
    string url = "system://" + location;
    ParseURL(url, true, ref protocol, ref userName, ref password, ref host, ref port, ref path, ref anchor, ref query);
    TSBStorageAccessType accessType = TSBStorageAccessType.atCurrentUser;
    if (userName == "" || userName == "currentuser") accessType = TSBStorageAccessType.atCurrentUser;
    else if (userName == "localmachine") accessType = TSBStorageAccessType.atLocalMachine;
    else if (userName == "currentservice") accessType = TSBStorageAccessType.atCurrentService;
    else aT.Ed(17825798, "Unsupported user: " + userName);
    string storeName = "";
    // Query pairs are split on '&'; a pair without '=' becomes a name with an empty value.
    // Example: "store=CA&cn=My%20Key" gives storeName "CA" and fgq "My Key".
    string[] pairs = StringSplit(query, '&', true);
    int last = (pairs != null?((Array)pairs).Length:0) - 1;
    int index = 0;
    if (index <= last)
    {
      // last is raised from count-1 to count, so the do-while visits indexes 0..count-1. With no
      // pairs the block is skipped.
      last++;
      string name, value;
      do
      {
        if (!StringSplitPV(pairs[index], out name, out value, '='))
        {
          name = pairs[index];
          value = "";
        }
        // These values overwrite the criteria kv copied in, so URL parameters win over preset
        // criteria.
        if (name == "store") storeName = value;
        else if (name == "cn") fgq = SBEncoding.__Global.URLDecode(value, false);
        else if (name == "keyid") d = SBEncoding.__Global.URLDecode(value, false);
        else if (name == "keyusage") fgs = SBEncoding.__Global.URLDecode(value, false);
        else if (name == "fingerprint") fgt = SBEncoding.__Global.URLDecode(value, false);
        index++;
      }
      while (index != last);
    }
    // With no store named, the "MY" store is used.
    if ((storeName != null?storeName.Length:0) == 0) storeName = "MY";
    ffs = new TElWinCertStorage(null);
    object obj;
    try
    {
      ((TElWinCertStorage)ffs).AccessType = accessType;
      ((TElWinCertStorage)ffs).SystemStores.Add(storeName);
      fgw = "system";
    }
    catch (aY)
    {
      obj = ffs;
      aT.j(ref obj);
      ffs = (TElCustomCertStorage)obj;
      throw;
    }
    catch (Exception ex)
    {
      obj = ffs;
      aT.j(ref obj);
      ffs = (TElCustomCertStorage)obj;
      zq.Ep(ex, "Failed to load the certificate storage");
    }
  }

  protected void kx(string location)
  {
    JeN self = this;
    string protocol = null;
    string userName = null;
    string password = null;
    string host = null;
    string path = null;
    string anchor = null;
    string query = null;
    ushort port = 0;
    string url = "pkcs11://" + location;
    ParseURL(url, true, ref protocol, ref userName, ref password, ref host, ref port, ref path, ref anchor, ref query);
    int userType = 1;
    if (userName == "" || userName == "user") userType = 1;
    else if (userName == "so" || userName == "admin") userType = 0;
    else aT.Ed(17825798, "Unsupported user: " + userName);
    int requestedSlot = -1;
    bool readOnly = true;
    bool deepKeyLookup = false;
    string parameters = query;
    // Unlike kE, a leading "?" is stripped from the query before the pairs are split.
    if (StringStartsWith(parameters, "?")) parameters = StringSubstring(parameters, 1);
    string[] pairs = StringSplit(parameters, '&', true);
    int last = (pairs != null?((Array)pairs).Length:0) - 1;
    int index = 0;
    if (index <= last)
    {
      last++;
      string name, value;
      do
      {
        if (!StringSplitPV(pairs[index], out name, out value, '='))
        {
          name = pairs[index];
          value = "";
        }
        // slot defaults to -1, meaning the first slot with a token present. readonly and
        // deepkeylookup treat any value that is not an integer as 1, so a bare "readonly" stays
        // true.
        if (name == "slot") requestedSlot = StrToIntDef(value, -1);
        else if (name == "readonly") readOnly = StrToIntDef(value, 1) != 0;
        else if (name == "cn") fgq = SBEncoding.__Global.URLDecode(value, false);
        else if (name == "keyid") d = SBEncoding.__Global.URLDecode(value, false);
        else if (name == "keyusage") fgs = SBEncoding.__Global.URLDecode(value, false);
        else if (name == "fingerprint") fgt = SBEncoding.__Global.URLDecode(value, false);
        else if (name == "deepkeylookup") deepKeyLookup = StrToIntDef(value, 1) != 0;
        index++;
      }
      while (index != last);
    }
    bool isWindows = false;
    try
    {
      // The platform test can throw on some runtimes; it is wrapped so that a failure simply means
      // not Windows.
      isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT || Environment.OSVersion.Platform == PlatformID.Win32S || Environment.OSVersion.Platform == PlatformID.Win32Windows || Environment.OSVersion.Platform == PlatformID.WinCE;
    }
    catch (Exception)
    {
    }
    string libraryName;
    if (isWindows)
    {
      libraryName = path;
      if ((libraryName == null?0:libraryName.Length) > 0)
      {
        libraryName = PathNormalizeSlashes(libraryName);
        // On Windows the path is slash-normalised and a leading separator, at the index aT.f()
        // gives, is removed.
        if (libraryName[aT.f()] == '/' || libraryName[aT.f()] == '\\') libraryName = StringSubstring(libraryName, 1);
      }
    }
    else libraryName = path;
    int libraryNameLength = libraryName == null?0:libraryName.Length;
    // A trailing separator is trimmed by exactly one character, so "lib/" becomes "lib".
    bool trailingSlash = libraryNameLength > 0 && (libraryName[libraryNameLength - aT.s()] == '/' || libraryName[libraryNameLength - aT.s()] == '\\');
    if (trailingSlash)
    {
      libraryName = StringSubstring(libraryName, 0, libraryNameLength - 1);
    }
    if (!aT.qU(libraryName)) libraryName = SBEncoding.__Global.URLDecode(libraryName, false);
    ffw = new TElPKCS11CryptoProvider();
    ffs = new TElPKCS11CertStorage(null);
    int slotIndex;
    TElPKCS11SessionInfo session;
    object obj;
    try
    {
      ((TElPKCS11CertStorage)ffs).CryptoProvider = ffw;
      ((TElPKCS11CertStorage)ffs).DLLName = libraryName;
      // deepkeylookup adds the 2048 option bit to the storage before Open.
      if (deepKeyLookup) ((TElPKCS11CertStorage)ffs).PKCS11Options |= 2048;
      ((TElPKCS11CertStorage)ffs).Open();
      slotIndex = -1;
      // Finds the slot. Example: slot 0 empty and slot 1 holding a token gives slot 1 when no slot
      // was asked for. With slot=0 the loop still picks 0, and the check below then fails because
      // no token is present.
      int lastSlot = ((TElPKCS11CertStorage)ffs).Module.SlotCount - 1;
      int slot = 0;
      if (slot <= lastSlot)
      {
        lastSlot++;
        do
        {
          if (requestedSlot == -1 && ((TElPKCS11CertStorage)ffs).Module.get_Slot(slot).TokenPresent || requestedSlot == slot)
          {
            slotIndex = slot;
            break;
          }
          slot++;
        }
        while (slot != lastSlot);
      }
      if (slotIndex == -1 || !((TElPKCS11CertStorage)ffs).Module.get_Slot(slotIndex).TokenPresent) aT.Ed(17825797, "The slot has not been found or is empty");
      session = ((TElPKCS11CertStorage)ffs).OpenSession(slotIndex, readOnly);
      // A password embedded in the URL is used as is; otherwise e() is asked, with the full URL as
      // target.
      if ((password != null?password.Length:0) == 0) password = self.e("PKCS#11 session", url);
      session.Login(userType, password);
      fgw = "pkcs11";
    }
    catch (aY)
    {
      obj = ffs;
      aT.j(ref obj);
      ffs = (TElCustomCertStorage)obj;
      obj = ffw;
      aT.j(ref obj);
      ffw = (TElPKCS11CryptoProvider)obj;
      throw;
    }
    catch (Exception ex)
    {
      obj = ffs;
      aT.j(ref obj);
      ffs = (TElCustomCertStorage)obj;
      obj = ffw;
      aT.j(ref obj);
      ffw = (TElPKCS11CryptoProvider)obj;
      zq.Ep(ex, "Failed to load the certificate storage");
    }
  }

  /// <summary>
  /// Wraps one certificate in a new memory storage and records "memory" as the store type. It then
  /// adds every non-null certificate from fgg, skipping that step when fgg is null, which kT
  /// allows.
  /// </summary>
  protected void kk(TElX509Certificate cert)
  {
    ffs = new TElMemoryCertStorage(null);
    object obj;
    try
    {
      ffs.Add(cert, true);
      fgw = "memory";
    }
    catch (aY)
    {
      obj = ffs;
      aT.j(ref obj);
      ffs = (TElCustomCertStorage)obj;
      throw;
    }
    catch (Exception ex)
    {
      obj = ffs;
      aT.j(ref obj);
      ffs = (TElCustomCertStorage)obj;
      zq.Ep(ex, "Failed to load the certificate storage");
    }
    if (fgg != null)
    {
      int last = fgg.get_Count() - 1;
      int index = 0;
      if (index <= last)
      {
        last++;
        do
        {
          if (fgg.L(index).sT() != null) ffs.Add(fgg.L(index).sT(), true);
          index++;
        }
        while (index != last);
      }
    }
  }

  protected void s()
  {
    JeN self = this;
    if (fft != null) return;
    if (fge != null && fge.sT() != null)
    {
      ffx = "memory";
      self.kk(fge.sT());
      return;
    }
    int separator = StringIndexOf(ffy, "://");
    string scheme, location;
    if (separator >= 0)
    {
      scheme = StringSubstring(ffy, 0, separator - 0);
      location = StringSubstring(ffy, separator + 3);
    }
    else
    {
      scheme = "file";
      location = ffy;
      if ((location == null?0:location.Length) == 0) scheme = "unspecified";
    }
    if (StringCompareIgnoreCase(scheme, "unspecified") == 0) return;
    // Schemes compare case-insensitively and each one works only while its allow flag is set. A
    // disabled or unknown scheme is passed to aT.Ed.
    if (StringCompareIgnoreCase(scheme, "system") == 0 && fgi) self.kE(location);
    else if (StringCompareIgnoreCase(scheme, "file") == 0 && u) self.kJ(location);
    else if (StringCompareIgnoreCase(scheme, "pkcs11") == 0 && fgk) self.kx(location);
    else aT.Ed(17825795, "Unsupported storage location");
    // ffx records the scheme only after the open call returned.
    ffx = scheme;
  }

  /// <summary>
  /// Lets go of ffs and ffw; the finally block nulls both fields even if aT.j throws.
  /// </summary>
  protected void e()
  {
    try
    {
      object obj;
      if (ffs != null)
      {
        obj = ffs;
        aT.j(ref obj);
        ffs = (TElCustomCertStorage)obj;
      }
      if (ffw != null)
      {
        obj = ffw;
        aT.j(ref obj);
        ffw = (TElPKCS11CryptoProvider)obj;
      }
    }
    finally
    {
      ffs = null;
      ffw = null;
    }
  }

  protected void P()
  {
    try
    {
      if (fft != null)
      {
        object obj = fft;
        aT.j(ref obj);
        fft = (TElCustomCertStorage)obj;
      }
    }
    finally
    {
      fft = null;
    }
  }

  /// <summary>
  /// Both operation handlers must see the same storage; fft overrides ffs when set.
  /// </summary>
  protected virtual void xp()
  {
    if (fft != null)
    {
      ffo.CertStorage = fft;
      ffp.CertStorage = fft;
    }
    else
    {
      ffo.CertStorage = ffs;
      ffp.CertStorage = ffs;
    }
  }

  /// <summary>
  /// Copies the working search criteria and RequireDefinedSignCert into both handlers. kv calls it
  /// after xp and again after V changes the criteria.
  /// </summary>
  protected virtual void a()
  {
    ffo.CertSearchCriteria.CommonName = fgq;
    ffo.CertSearchCriteria.KeyID = d;
    ffo.CertSearchCriteria.KeyUsage = fgs;
    ffo.CertSearchCriteria.Fingerprint = fgt;
    ffo.RequireDefinedSignCert = ffu;
    ffp.CertSearchCriteria.CommonName = fgq;
    ffp.CertSearchCriteria.KeyID = d;
    ffp.CertSearchCriteria.KeyUsage = fgs;
    ffp.CertSearchCriteria.Fingerprint = fgt;
    ffp.RequireDefinedSignCert = ffu;
  }

  /// <summary>
  /// Returns true at the first certificate that has a private key and meets any one criterion. The
  /// criteria are: common name equal to fgq, fingerprint fgt matching its MD5, SHA-1 or SHA-256
  /// digest text (ignoring case), key id d matching its subject key identifier text, or key usage
  /// fgs passing CheckKeyUsage.
  /// </summary>
  protected bool U()
  {
    bool found = false;
    TElCustomCertStorage storage;
    if (fft != null) storage = fft;
    else storage = ffs;
    // No storage at all counts as no match.
    if (storage == null) return found;
    int last = storage.Count - 1;
    int index = 0;
    if (index <= last)
    {
      last++;
      do
      {
        TElX509Certificate cert = storage[index];
        if (cert.PrivateKeyExists)
        {
          // The common-name test runs whenever the certificate has a common name, even if fgq is
          // empty.
          if (!found && StringIsEmpty(cert.SubjectName.CommonName) == false) found = StringEquals(cert.SubjectName.CommonName, fgq);
          if (!found && StringIsEmpty(fgt) == false)
          {
            string md5Fingerprint = SBBufferUtils.__Global.DigestToStr128(cert.GetHashMD5(), true);
            string sha1Fingerprint = SBBufferUtils.__Global.DigestToStr160(cert.GetHashSHA1(), true);
            string sha256Fingerprint = SBBufferUtils.__Global.DigestToStr256(cert.GetHashSHA256(), true);
            found = StringEquals(md5Fingerprint, fgt, true) || StringEquals(sha1Fingerprint, fgt, true) || StringEquals(sha256Fingerprint, fgt, true);
          }
          if (!found && StringIsEmpty(d) == false) found = StringEquals(SBBufferUtils.__Global.BinaryToString(cert.Extensions.SubjectKeyIdentifier.Value), d, true);
          if (!found && StringIsEmpty(fgs) == false) found = SBDCServer.__Global.CheckKeyUsage(cert, fgs);
          if (found) break;
        }
        index++;
      }
      while (index != last);
    }
    return found;
  }

  /// <summary>
  /// Returns the preset password fgh when non-empty. Otherwise, with a host, it calls y, whose base
  /// version does nothing. A cancel always yields an empty password.
  /// </summary>
  protected string e(string caption, string target)
  {
    string password = "";
    bool cancelled = false;
    if ((fgh == null?0:fgh.Length) > 0) password = fgh;
    else if (host != null)
    {
      // One-element arrays act as in/out slots for the virtual callback.
      string[] passwordHolder = new string[] {password};
      bool[] cancelHolder = new bool[] {cancelled};
      y(caption, target, passwordHolder, cancelHolder);
      password = passwordHolder[0];
      cancelled = cancelHolder[0];
    }
    if (cancelled) password = "";
    return password;
  }

  /// <summary>
  /// Returns the shared fhi client, set up with the URL and fhf, for http, https or virtual URLs
  /// compared case-insensitively. Any other URL returns null, so no timestamp client is supplied.
  /// </summary>
  protected TElCustomTSPClient ku(string url)
  {
    if ((StringStartsWith(url, "http://", true) || StringStartsWith(url, "https://", true) || StringStartsWith(url, "virtual://", true)))
    {
      fhi.l(url, fhf, "", 28932);
      return fhi;
    }
    return null;
  }

  /// <summary>
  /// Validates the request signer's certificate at the current UTC time, using the received storage
  /// as extra certificates. Only cvOk counts as valid.
  /// </summary>
  protected void S(object sender, TElX509Certificate cert, TElMemoryCertStorage storage, ref bool valid)
  {
    SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
    TSBCertificateValidity validity = TSBCertificateValidity.cvInvalid;
    int reason = 0;
    try
    {
      validator.Validate(cert, storage, true, DateTime.UtcNow, ref validity, ref reason);
    }
    finally
    {
      object obj = validator;
      aT.j(ref obj);
    }
    valid = validity == TSBCertificateValidity.cvOk;
  }

  /// <summary>
  /// Nothing is supplied without a host; otherwise EJ records the key id and asks the host to fill
  /// in keySecret.
  /// </summary>
  protected void W(object sender, string keyId, ref string keySecret)
  {
    if (host != null)
    {
      string[] secretHolder = new string[] {keySecret};
      EJ(keyId, secretHolder);
      keySecret = secretHolder[0];
    }
  }

  protected void o(object sender, string keyId)
  {
    fgr = keyId;
  }

  /// <summary>
  /// Walks the parameters received with the request. The "neocps" entry goes whole to EF. Known
  /// names fill the session fields, and the allow flags become true only for "true" or "yes". Every
  /// non-neocps entry, known or not, is also forwarded to EE.
  /// </summary>
  protected void I(object sender, TElRelativeDistinguishedName parameters)
  {
    int last = parameters.Count - 1;
    int index = 0;
    if (index <= last)
    {
      last++;
      do
      {
        string value = UTF8ToStr(parameters[index]);
        if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), StrToUTF8("neocps")))
        {
          if (host != null) EF(value);
        }
        else
        {
          if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), StrToUTF8("SessionID"))) fgb = value;
          else if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), StrToUTF8("DataURL"))) ffz = value;
          else if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), StrToUTF8("GoURL"))) fga = value;
          else if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), StrToUTF8("Token"))) fgc = value;
          else if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), StrToUTF8("PKCS11Libraries"))) fgd = value;
          else if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), StrToUTF8("AllowFileStorage"))) u = StringEquals(value, "true") || StringEquals(value, "yes");
          else if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), StrToUTF8("AllowTokenStorage"))) fgk = StringEquals(value, "true") || StringEquals(value, "yes");
          else if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), StrToUTF8("AllowWindowsStorage"))) fgj = StringEquals(value, "true") || StringEquals(value, "yes");
          else if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), StrToUTF8("AllowOSStorage"))) fgi = StringEquals(value, "true") || StringEquals(value, "yes");
          if (host != null) EE(UTF8ToStr(parameters.get_OIDs(index)), value);
        }
        index++;
      }
      while (index != last);
    }
  }

  /// <summary>
  /// Runs before each signing. It sets JS from the hash algorithm OID, then fills Jq and JI by
  /// operation type. Either type can be refused through fhh bits 4 (CMS) or 2 (X.509), which return
  /// before the host is asked. The host may still turn allow off.
  /// </summary>
  protected void L(object sender, byte[] hash, byte[] hashAlgorithm, TSBDCRequestedCertificatesOption certificatesOption, TElRelativeDistinguishedName keyParams, TElRelativeDistinguishedName operationParams, TElRelativeDistinguishedName signedParams, TElRelativeDistinguishedName unsignedParams, ref bool allow)
  {
    try
    {
      JS = JfV.kU(SBConstants.__Global.GetAlgorithmByOID(hashAlgorithm, false));
    }
    catch (Exception ex)
    {
      // DefaultExceptionHandler decides whether a lookup failure is rethrown or ignored, leaving
      // JS unchanged.
      if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) throw;
    }
    int operationType = -1;
    TElDCPKCS7SignParameters pkcs7Params;
    string scheme;
    object obj;
    if (sender is TElDCCMSSignOperationHandler)
    {
      if ((fhh & 4) == 4)
      {
        allow = false;
        return;
      }
      operationType = 1;
      pkcs7Params = new TElDCPKCS7SignParameters();
      try
      {
        pkcs7Params.LoadFromRDN(operationParams);
        // InputIsHash is 0 when the hash is computed externally and 1 otherwise.
        if (((TElDCCMSSignOperationHandler)sender).RemoteSigningParams.ExternalHashCalculation) this.Jq = "InputIsHash=0";
        else this.Jq = "InputIsHash=1";
        if ((fhh & 32) == 32) ((TElDCCMSSignOperationHandler)sender).IgnoreRequestPKCS7Settings = true;
        if ((fhh & 16) == 16) ((TElDCCMSSignOperationHandler)sender).IgnoreRequestSigningTime = true;
        ffp.AlwaysTimestampSigs = (fhh & 64) == 64;
        if ((fhf != null?fhf.Length:0) > 0) ffp.TspHashAlgorithm = JfV.kj(fhf);
        if ((fgp != null?fgp.Length:0) > 0) ((TElDCCMSSignOperationHandler)sender).SigningTime = aT.e(fgp);
        // The scheme from fgz takes priority; only when it names neither PSS nor PKCS1 does the
        // request's UsePSS decide. Example: a fgz giving "PSS" with a local hash yields Jq
        // "InputIsHash=1;Scheme=PSS" and r=true.
        scheme = JfV.kT(fgz);
        if (StringEquals(scheme, "PSS", true))
        {
          this.r = true;
          this.Jq += ";Scheme=PSS";
        }
        else if (StringEquals(scheme, "PKCS1", true)) this.Jq += ";Scheme=PKCS1";
        else if (pkcs7Params.UsePSS)
        {
          this.Jq += ";Scheme=PSS";
          this.r = true;
        }
        else this.Jq += ";Scheme=PKCS1";
      }
      finally
      {
        obj = pkcs7Params;
        aT.j(ref obj);
        pkcs7Params = (TElDCPKCS7SignParameters)obj;
      }
    }
    else if (sender is TElDCX509SignOperationHandler)
    {
      if ((fhh & 2) == 2)
      {
        allow = false;
        return;
      }
      operationType = 0;
      TElDCX509SignParameters x509Params = new TElDCX509SignParameters();
      try
      {
        x509Params.LoadFromRDN(operationParams);
        if (x509Params.ExternalHashCalculation) this.Jq = "InputIsHash=0";
        else this.Jq = "InputIsHash=1";
        if (x509Params.UsePSS)
        {
          this.Jq += ";Scheme=PSS";
          this.r = true;
          fhd = x509Params.FixedPSSParams;
          JI = "";
          // PSS extras are appended only for positive values; an MGF algorithm equal to 32767 is
          // left out.
          if (x509Params.SaltSize > 0) JI += ";SaltSize=" + aT.qC(x509Params.SaltSize);
          if (x509Params.TrailerField > 0) JI += ";TrailerField=" + aT.qC(x509Params.TrailerField);
          if (x509Params.MGFAlgorithm > 0 && x509Params.MGFAlgorithm != 32767) JI += ";MGFAlgorithm=" + aT.qC(x509Params.MGFAlgorithm);
        }
        else this.Jq += ";Scheme=PKCS1";
      }
      finally
      {
        obj = x509Params;
        aT.j(ref obj);
        x509Params = (TElDCX509SignParameters)obj;
      }
    }
    if (host != null)
    {
      bool[] allowHolder = new bool[] {allow};
      // operationType stays -1 for a sender of neither type; the key id reported is fgr when set,
      // else d.
      J(operationType, JS, hash, ((fgr != null?fgr.Length:0) > 0)?fgr:d, Jq + JI, "", allowHolder);
      allow = allowHolder[0];
    }
  }

  /// <summary>
  /// Reports the finished signature with the same JS and Jq+JI that L computed, so L must run first
  /// for them to be current.
  /// </summary>
  protected void J(object sender, byte[] hash, byte[] hashAlgorithm, TSBDCRequestedCertificatesOption certificatesOption, TElRelativeDistinguishedName keyParams, TElRelativeDistinguishedName operationParams, TElRelativeDistinguishedName signedParams, TElRelativeDistinguishedName unsignedParams, byte[] signature)
  {
    int operationType;
    if (sender is TElDCCMSSignOperationHandler) operationType = 1;
    else operationType = 0;
    E(operationType, JS, hash, ((fgr != null?fgr.Length:0) > 0)?fgr:d, Jq + JI, "", signature);
  }

  /// <summary>
  /// Remote signing goes through q with handle -1.
  /// </summary>
  protected virtual void N(object sender, byte[] data, ref byte[] signature)
  {
    JeN self = this;
    signature = self.q(-1L, data);
  }

  /// <summary>
  /// For PSS, unless the request fixed its settings, the certificate, fgz and JS go to JfV.q. In
  /// remote mode JI is filled from the certificate when the settings are not fixed or JI is still
  /// empty.
  /// </summary>
  protected void M(object sender, TElX509Certificate cert, TElCustomCertStorage storage)
  {
    if (cert == null) return;
    if (this.r)
    {
      if (!fhd) JfV.q(cert, fgz, JS);
      if (fhe && (!fhd || (JI == null?0:JI.Length) == 0)) JI = JfV.kz(cert);
    }
  }

  /// <summary>
  /// Adjusts the first signature of the prepared CMS. A policy is added only when fha is set. The
  /// policy hash needs JL, and its algorithm fhb applies only together with that hash. The URI
  /// qualifier is added and written at index 0.
  /// </summary>
  protected void j(object sender, TElSignedCMSMessage message)
  {
    if (message.SignatureCount > 0)
    {
      TElCMSSignature signature = message[0];
      signature.UsePSS = this.r;
      if ((this.JY == null?0:this.JY.Length) > 0) signature.FingerprintAlgorithm = JfV.kj(this.JY);
      if ((fha == null?0:fha.Length) > 0)
      {
        signature.SignaturePolicy.PolicyIdentifier = StrToOID(fha);
        if ((JL == null?0:JL.Length) > 0)
        {
          signature.SignaturePolicy.PolicyHash.HashValue = aT.qs(JL);
          if ((fhb == null?0:fhb.Length) > 0) signature.SignaturePolicy.PolicyHash.HashAlgorithm = JfV.kj(fhb);
        }
        if ((fhc == null?0:fhc.Length) > 0)
        {
          signature.SignaturePolicy.AddQualifier();
          signature.SignaturePolicy[0].QualifierType = TSBSigPolicyQualifierType.spqtURI;
          signature.SignaturePolicy[0].URI = fhc;
        }
        signature.SignaturePolicy.Included = true;
      }
    }
  }

  /// <summary>
  /// Uses JO when fhh bit 8 is set or the request gave no URL. The event is always marked handled,
  /// even when ku returns null.
  /// </summary>
  protected void R(object sender, byte[] tspUrl, ref TElCustomTSPClient client, ref bool handled)
  {
    JeN self = this;
    bool useDefaultUrl;
    if ((fhh & 8) == 8) useDefaultUrl = true;
    else useDefaultUrl = (tspUrl == null?0:((Array)tspUrl).Length) == 0;
    string url;
    if (useDefaultUrl) url = JO;
    else url = UTF8ToStr(tspUrl);
    client = self.ku(url);
    handled = true;
  }

  /// <summary>
  /// Reads the whole timestamp request into memory and asks the host for a reply, using JO as URL.
  /// success turns true only if the reply is non-empty and decodes and writes without an exception.
  /// The host's success slot is not read.
  /// </summary>
  protected void Y(object sender, Stream request, Stream reply, ref bool success)
  {
    byte[] requestBytes = null;
    string replyText = null;
    success = false;
    // The buffer is sized from request.Length and the stream rewound first, so a stream that is
    // already read from still yields all its bytes.
    SBUtils.__Global.SetLength(ref requestBytes, (int)(request.Length));
    request.Position = 0;
    request.Read(requestBytes, 0, (requestBytes != null?((Array)requestBytes).Length:0));
    string requestText = aT.W(requestBytes, 0, (requestBytes != null?((Array)requestBytes).Length:0));
    if (host != null)
    {
      string[] replyHolder = new string[] {""};
      bool[] successHolder = new bool[] {true};
      host.FireTimestampRequest(JO, requestText, replyHolder, successHolder);
      replyText = replyHolder[0];
    }
    if ((replyText == null?0:replyText.Length) > 0)
    {
      try
      {
        byte[] replyBytes = aT.qs(replyText);
        reply.Write(replyBytes, 0, (replyBytes != null?((Array)replyBytes).Length:0));
        success = true;
      }
      catch (Exception)
      {
      }
    }
  }

  /// <summary>
  /// Reports timestamp errors to the host, then sets fhg on the failing client again.
  /// </summary>
  protected void L(object sender, int errorCode, int httpCode, int status, string message)
  {
    if (host != null) host.FireNotification("TimestampError", lT.v(errorCode, httpCode, status, message));
    if (sender is lT) ((lT)sender).q(fhg);
  }

  /// <summary>
  /// Checks the TLS server certificate during timestamp HTTPS for TElCustomSimpleSSLClient senders
  /// only. Only the leaf, with no chain or chain[0] equal to cert, is shown to the host; other
  /// chain members are accepted as cvOk.
  /// </summary>
  protected void L(object sender, TElX509Certificate cert, ref TSBCertificateValidity validity, ref int reason)
  {
    if (!(sender is TElCustomSimpleSSLClient)) return;
    TElCustomSimpleSSLClient client = (TElCustomSimpleSSLClient)sender;
    fhr.T = client.ConnectionInfo.ClientAuthRequested;
    if (cert.Chain != null?cert.Chain[0].Equals(cert):true)
    {
      JfM.d(cert, fhp, true);
      // The host starts from the library's own verdict and can override it either way.
      bool accepted = validity == TSBCertificateValidity.cvOk;
      bool[] acceptHolder = new bool[] {accepted};
      if (host != null) host.FireTLSCertValidate(client.RemoteHost, client.RemoteIP, acceptHolder);
      if (acceptHolder[0])
      {
        validity = TSBCertificateValidity.cvOk;
        // On acceptance the client certificates are taken from fho, or the storage is emptied when
        // fho is null.
        if (fho != null) JfM.f(fho, fhq, true);
        else fhq.Clear();
        client.ClientCertStorage = fhq;
      }
      else validity = TSBCertificateValidity.cvInvalid;
    }
    else validity = TSBCertificateValidity.cvOk;
  }

  /// <summary>
  /// Reads the whole response, decodes it as UTF-8 and passes it to Jfi.I, flagged when mode 4 is
  /// active. It stores the result in fgm, Base64-encoded when fgo is 2.
  /// </summary>
  protected void kr(Stream response)
  {
    byte[] responseBytes = null;
    response.Position = 0;
    responseBytes = aT.El(responseBytes, (int)(response.Length));
    response.Read(responseBytes, 0, (responseBytes != null?((Array)responseBytes).Length:0));
    string responseText = UTF8ToStr(responseBytes);
    Jfi.I(responseText, ffq.Pd() == 4);
    if (fgo == 2) fgm = SBEncoding.__Global.Base64EncodeString(responseText, false);
    else fgm = responseText;
  }

  /// <summary>
  /// Produces a signature through the host. Without a host, in mode 1, or on any exception, it
  /// returns aT.P()'s value. Modes 3 and 4 wrap the input with JfV.K and unwrap the host output
  /// with JfV.D; other modes pass text through directly.
  /// </summary>
  protected byte[] q(long handle, byte[] data)
  {
    byte[] signature;
    if (host == null || ffq.Pd() == 1)
    {
      signature = aT.P();
      return signature;
    }
    try
    {
      string input;
      if (ffq.Pd() == 3 || ffq.Pd() == 4)
      {
        input = JfV.K(ffq, "", JS, this.Jq + JI, aT.W(data, 0, (data != null?((Array)data).Length:0)));
      }
      else input = aT.W(data, 0, (data != null?((Array)data).Length:0));
      string[] output = new string[] {""};
      E(handle, "", JS, this.Jq + JI, input, output);
      if (ffq.Pd() == 3 || ffq.Pd() == 4) signature = aT.qs(JfV.D(ffq, output[0]));
      else signature = aT.qs(output[0]);
    }
    catch (Exception)
    {
      signature = aT.P();
    }
    return signature;
  }

  /// <summary>
  /// Default does nothing, leaving response empty, so kv reports external signing as failed unless
  /// a remote-mode pass fills fgm.
  /// </summary>
  protected virtual void A(string operation, string reserved, string criteria, string request, string[] response)
  {
  }

  protected virtual void E(long handle, string operationId, string hashAlgorithm, string signatureParams, string data, string[] signedData)
  {
    if (host != null) host.FireExternalSign(operationId, hashAlgorithm, signatureParams, "", data, signedData);
  }

  /// <summary>
  /// Default leaves every slot empty, so kv retries with blank criteria.
  /// </summary>
  protected virtual void V(string[] commonName, string[] keyId, string[] keyUsage, string[] fingerprint, string[] storeType)
  {
  }

  /// <summary>
  /// Records the key id before asking, so L and J report it even if the host supplies no secret.
  /// </summary>
  protected virtual void EJ(string keyId, string[] keySecret)
  {
    fgr = keyId;
    if (host != null) host.FireKeySecretNeeded(keyId, keySecret);
  }

  protected virtual void EF(string parameters)
  {
    if (host != null) host.FireCustomParametersReceived(parameters);
  }

  protected virtual void EE(string name, string value)
  {
    if (host != null) host.FireParameterReceived(name, value);
  }

  protected virtual void J(int operationType, string hashAlgorithm, byte[] hash, string keyId, string signatureParams, string reserved, bool[] allow)
  {
    if (host != null) host.FireSignRequest(operationType, hashAlgorithm, hash, keyId, signatureParams, reserved, allow);
  }

  protected virtual void E(int operationType, string hashAlgorithm, byte[] hash, string keyId, string signatureParams, string reserved, byte[] signature)
  {
    if (host != null) host.FireSignRequestCompleted(operationType, hashAlgorithm, hash, keyId, signatureParams, reserved, signature);
  }

  protected virtual void y(string caption, string target, string[] password, bool[] cancel)
  {
  }

  protected virtual void Ex(int code, string message)
  {
    if (host != null) host.FireError(code, message);
  }

  protected virtual void Ek(string name, string details)
  {
    if (host != null) host.FireNotification(name, details);
  }

  /// <summary>
  /// Sets up the timestamp client before a request: attempt count, URL JO when aT.a rejects it as
  /// blank, and policy OID from Jb or an empty policy. When client.f() holds, it resets fhr and
  /// configures the HTTPS client with fhk, fhj and fhl.
  /// </summary>
  protected void kO(object sender)
  {
    if (!(sender is lT)) return;
    lT client = (lT)sender;
    if (host != null) host.FireNotification("BeforeTimestamp", "");
    client.q(fhg);
    if (!aT.a(JO)) client.L(JO);
    if (!aT.a(this.Jb)) client.ReqPolicy = StrToOID(this.Jb);
    else client.ReqPolicy = SBUtils.__Global.EmptyArray();
    if (client.f())
    {
      fhr.la();
      TElHTTPSClient httpClient = client.n();
      httpClient.AutoValidateCertificates = true;
      bH.W(httpClient, fhk, fhj, fhl);
      xu(httpClient);
    }
  }

  protected virtual void Z(object owner, object context)
  {
    if (owner is IDCAuthEvents) host = (IDCAuthEvents)owner;
  }

  /// <summary>
  /// Reads named settings; names not matched here go to the base class.
  /// </summary>
  protected override string EQ(string name)
  {
    if (aT.EW(name, "DataURL")) return xT().xA(ffz);
    else if (aT.EW(name, "GoURL")) return xT().xA(fga);
    else if (aT.EW(name, "SessionID")) return xT().xA(fgb);
    else if (aT.EW(name, "TokenName")) return xT().xA(fgc);
    else if (aT.EW(name, "TokensLibraries")) return xT().xA(fgd);
    else if (aT.EW(name, "RequireDefinedSignCert")) return xT().xA(ffu);
    else if (aT.EW(name, "SchemeParams")) return xT().xA(fgz);
    else if (aT.EW(name, "FingerprintAlgorithm")) return xT().xA(this.JY);
    else if (aT.EW(name, "TspHashAlgorithm")) return xT().xA(fhf);
    else if (aT.EW(name, "TspReqPolicy")) return xT().xA(this.Jb);
    else if (aT.EW(name, "TspAttemptCount")) return xT().xA((long)fhg);
    else if (aT.EW(name, "PolicyID")) return xT().xA(fha);
    else if (aT.EW(name, "PolicyHash")) return xT().xA(JL);
    else if (aT.EW(name, "PolicyHashAlgorithm")) return xT().xA(fhb);
    else if (aT.EW(name, "PolicyURI")) return xT().xA(fhc);
    else if (aT.EW(name, "TLSClientAuthRequested")) return xT().xA(fhr.lw());
    else if (aT.EW(name, "TLSValidationLog")) return xT().xA(fhr.lb());
    else if (aT.EW(name, "TLSChainValidationResult")) return xT().xA((long)fhr.lF());
    else if (aT.EW(name, "TLSChainValidationDetails")) return xT().xA((long)fhr.lZ());
    else return base.EQ(name);
  }

  /// <summary>
  /// Only part of the readable names can be set here; the rest, such as DataURL, go on to the base
  /// setter.
  /// </summary>
  protected override void S(string name, string value)
  {
    if (aT.EW(name, "RequireDefinedSignCert")) ffu = xT().e(value, false);
    else if (aT.EW(name, "SchemeParams")) fgz = xT().L(value);
    else if (aT.EW(name, "FingerprintAlgorithm")) this.JY = xT().L(value);
    else if (aT.EW(name, "TspHashAlgorithm")) fhf = xT().L(value);
    else if (aT.EW(name, "TspReqPolicy")) this.Jb = xT().L(value);
    else if (aT.EW(name, "TspAttemptCount")) fhg = xT().K(value);
    else if (aT.EW(name, "PolicyID")) fha = xT().L(value);
    else if (aT.EW(name, "PolicyHash")) JL = xT().L(value);
    else if (aT.EW(name, "PolicyHashAlgorithm")) fhb = xT().L(value);
    else if (aT.EW(name, "PolicyURI")) fhc = xT().L(value);
    else base.S(name, value);
  }

  /// <summary>
  /// The base reset runs before ResetState, so this class's state is rebuilt last.
  /// </summary>
  protected override void xN()
  {
    JeN self = this;
    base.xN();
    self.ResetState();
  }

  public string j()
  {
    return ffn.KeyID;
  }

  /// <summary>
  /// Writes straight to ffn, which ResetState recreates, so the value is lost on reset.
  /// </summary>
  public void kA(string value)
  {
    ffn.KeyID = value;
  }

  public string M()
  {
    return ffn.KeySecret;
  }

  public void kV(string value)
  {
    ffn.KeySecret = value;
  }

  public string c()
  {
    return ffy;
  }

  public void kC(string value)
  {
    ffy = value;
  }

  public string L()
  {
    return fgl;
  }

  public void ky(string value)
  {
    fgl = value;
  }

  public string X()
  {
    return fgm;
  }

  public int h()
  {
    return fgn;
  }

  public void kg(int value)
  {
    fgn = value;
  }

  public int v()
  {
    return fgo;
  }

  public void km(int value)
  {
    fgo = value;
  }

  public JJP kf()
  {
    return fge;
  }

  /// <summary>
  /// The certificate is cloned into a new JJP, so the caller keeps its own object; the old fge is
  /// passed to aT.j first.
  /// </summary>
  public void kN(JJP value)
  {
    object obj = fge;
    aT.j(ref obj);
    fge = (JJP)obj;
    if (zq.ka(value))
    {
      fge = new JJP();
      value.sT().Clone((TElX509Certificate)fge.sT(), true);
    }
  }

  public JJN ks()
  {
    return fgg;
  }

  /// <summary>
  /// The same list, or fgf itself, is ignored. A value accepted by zq.ka is copied into fgf, which
  /// fgg then points to. Otherwise fgf is emptied and fgg set to null, so kk skips the extra
  /// certificates.
  /// </summary>
  public void kT(JJN value)
  {
    if (value != fgg && value != fgf) if (zq.ka(value))
    {
      fgf.Ep((ac)value);
      fgg = fgf;
    }
    else
    {
      fgf.Clear();
      fgg = null;
    }
  }

  public Jfe ke()
  {
    return ffq;
  }

  public string kP()
  {
    return fgy;
  }

  public void kH(string value)
  {
    fgy = value;
  }

  public int ka()
  {
    return fhh;
  }

  public void kd(int value)
  {
    fhh = value;
  }

  public string kU()
  {
    return JO;
  }

  public void kS(string value)
  {
    JO = value;
  }

  public string kj()
  {
    return fgp;
  }

  public void kp(string value)
  {
    fgp = value;
  }

  public XM kM()
  {
    return fhj;
  }

  public Xq kc()
  {
    return fhk;
  }

  public Xa kL()
  {
    return fhl;
  }

  public JJN kX()
  {
    return fho;
  }

  /// <summary>
  /// Same copy scheme as kT, for the TLS client certificates held in fhn.
  /// </summary>
  public void kW(JJN value)
  {
    if (value != fho) if (zq.ka(value))
    {
      fhn.Ep((ac)value);
      fho = fhn;
    }
    else
    {
      fhn.Clear();
      fho = null;
    }
  }

  public JJN kh()
  {
    return fhp;
  }

  /// <summary>
  /// Z runs first so host is known. The persistent collections and fhj, fhk and fhl must exist
  /// before ResetState, which calls methods on them.
  /// </summary>
  public JeN(object owner, object context) : base(owner, context)
  {
    JeN self = this;
    Z(owner, context);
    p = null;
    ffm = null;
    ffn = null;
    ffo = null;
    ffp = null;
    fhi = null;
    fgf = new JJN();
    fgg = fgf;
    ffq = new Jfe();
    fhj = new XM();
    fhk = new Xq();
    fhl = new Xa();
    fhm = null;
    fhn = new JJN();
    fho = fhn;
    fhp = new JJN();
    fhq = new TElMemoryCertStorage(null);
    fhr = new JUH();
    ffs = null;
    fft = null;
    self.ResetState();
  }

  /// <summary>
  /// Releases every owned object through aT.j, then the storages, then the base.
  /// </summary>
  public override void xC()
  {
    JeN self = this;
    object obj = ffm;
    aT.j(ref obj);
    ffm = (TElDCServerPKCS1RequestSignatureHandler)obj;
    obj = ffn;
    aT.j(ref obj);
    ffn = (TElDCServerPSKRequestSignatureHandler)obj;
    obj = ffo;
    aT.j(ref obj);
    ffo = (TElDCX509SignOperationHandler)obj;
    obj = ffp;
    aT.j(ref obj);
    ffp = (TElDCCMSSignOperationHandler)obj;
    obj = p;
    aT.j(ref obj);
    p = (TElDCStandardServer)obj;
    obj = fge;
    aT.j(ref obj);
    fge = (JJP)obj;
    obj = fgf;
    aT.j(ref obj);
    fgf = (JJN)obj;
    obj = ffq;
    aT.j(ref obj);
    ffq = (Jfe)obj;
    obj = fhi;
    aT.j(ref obj);
    fhi = (lT)obj;
    obj = fhm;
    aT.j(ref obj);
    fhm = (Jff)obj;
    obj = fhn;
    aT.j(ref obj);
    fhn = (JJN)obj;
    obj = fhp;
    aT.j(ref obj);
    fhp = (JJN)obj;
    obj = fhq;
    aT.j(ref obj);
    fhq = (TElMemoryCertStorage)obj;
    obj = fhr;
    aT.j(ref obj);
    fhr = (JUH)obj;
    obj = fhj;
    aT.j(ref obj);
    fhj = (XM)obj;
    obj = fhk;
    aT.j(ref obj);
    fhk = (Xq)obj;
    obj = fhl;
    aT.j(ref obj);
    fhl = (Xa)obj;
    self.e();
    self.P();
    base.xC();
  }

  /// <summary>
  /// Processes the request text in fgl and leaves the response in fgm. An empty fgl goes to aT.Ed.
  /// </summary>
  public void kv()
  {
    JeN self = this;
    if (StringIsEmpty(fgl)) aT.Ed(17825793, "No input data");
    // Clears the PSK key id so a previous request's id is not reported.
    fgr = "";
    try
    {
      string request;
      if (fgn == 2) request = StringTrim(SBEncoding.__Global.Base64DecodeString(fgl));
      else request = StringTrim(fgl);
      bool isJson = false;
      // The format is JSON when the trimmed text starts with "{", otherwise XML; Jfi.P then
      // rewrites the text for that format.
      if (StringStartsWith(request, "{")) isJson = true;
      request = Jfi.P(request, isJson);
      byte[] requestBytes = StrToUTF8(request);
      JS = "";
      this.Jq = "";
      JI = "";
      this.r = false;
      fhd = false;
      fhe = false;
      ffo.RemoteSigningMode = false;
      ffp.RemoteSigningMode = false;
      // Mode 2 turns on remote signing for both handlers, with CMS as the signature type when PI()
      // is 1.
      if (ffq.Pd() == 2)
      {
        fhe = true;
        ffo.RemoteSigningMode = true;
        ffp.RemoteSigningMode = true;
        if (ffq.PI() == 1) ffp.RemoteSigningParams.SignatureType = TSBRemoteSignatureType.rstCMS;
      }
      p.SecurityParameters.RequireSignature = (fhh & 1) != 1;
      Stream input = new MemoryStream();
      Stream output = new MemoryStream();
      bool noCertificate;
      object obj;
      try
      {
        input.Write(requestBytes, 0, (requestBytes != null?((Array)requestBytes).Length:0));
        input.Position = 0;
        // BeginProcess parses the request; EndProcess below produces the response into output.
        if (isJson) ffr = p.BeginProcess(input, SBDCJSONEnc.__Global.DCJSONEncoding());
        else ffr = p.BeginProcess(input, SBDCXMLEnc.__Global.DCXMLEncoding());
        fgq = EmptyString;
        fgs = EmptyString;
        d = EmptyString;
        fgt = EmptyString;
        fgw = EmptyString;
        if (!StringIsEmpty(H)) fgq = H;
        if (!StringIsEmpty(m)) fgs = m;
        if (!StringIsEmpty(fgu)) d = fgu;
        if (!StringIsEmpty(fgv)) fgt = fgv;
        // s() runs after these presets, so criteria in a storage URL override them.
        if (!StringIsEmpty(fgx)) fgw = fgx;
        self.s();
        try
        {
          xp();
          a();
          // The response encoding is JSON only in mode 4, whatever format the input had.
          if (ffq.Pd() == 4) p.EndProcess(ffr, output, SBDCJSONEnc.__Global.DCJSONEncoding());
          else p.EndProcess(ffr, output, SBDCXMLEnc.__Global.DCXMLEncoding());
          noCertificate = ffo.NoSigningCertificate || ffp.NoSigningCertificate;
          // When criteria were preset but no certificate matched, this is reported rather than
          // falling back.
          if (self.HasCertificateCriteria() && noCertificate) aT.Ed(17825802, "Signing certificate not found");
          if (noCertificate && host != null)
          {
            // Fallback: the partial output is dropped and the host asked for new criteria. The
            // storage from s() is not reopened, so the returned store type only changes fgw and
            // the criteria text.
            obj = output;
            aT.j(ref obj);
            output = (Stream)obj;
            output = new MemoryStream();
            string[] commonName = new string[] {""};
            string[] keyId = new string[] {""};
            string[] keyUsage = new string[] {""};
            string[] fingerprint = new string[] {""};
            string[] storeType = new string[] {""};
            V(commonName, keyId, keyUsage, fingerprint, storeType);
            fgq = commonName[0];
            fgs = keyUsage[0];
            d = keyId[0];
            fgt = fingerprint[0];
            fgw = storeType[0];
            xp();
            a();
            if (self.U())
            {
              if (ffq.Pd() == 4) p.EndProcess(ffr, output, SBDCJSONEnc.__Global.DCJSONEncoding());
              else p.EndProcess(ffr, output, SBDCXMLEnc.__Global.DCXMLEncoding());
              self.kr(output);
            }
            else
            {
              // Modes 0 and 1 have no external path, so a missing certificate is reported here.
              if (ffq.Pd() == 0 || ffq.Pd() == 1) aT.Ed(17825802, "Signing certificate not found");
              string criteria = self.DescribeCertificateCriteria();
              string[] response = new string[] {""};
              // A receives the criteria text and the original fgl; a non-empty answer becomes the
              // response directly.
              A("DC sign", "", criteria, fgl, response);
              fgm = response[0];
              if ((fgm == null?0:fgm.Length) == 0)
              {
                JS = "";
                this.Jq = "";
                JI = "";
                this.r = false;
                fhd = false;
                fhe = true;
                ffo.RemoteSigningMode = true;
                ffp.RemoteSigningMode = true;
                // Last attempt: remote signing with the hash location taken from Pq(); kr then
                // fills fgm.
                ffp.RemoteSigningParams.ExternalHashCalculation = ffq.Pq();
                if (ffq.Pd() == 4) p.EndProcess(ffr, output, SBDCJSONEnc.__Global.DCJSONEncoding());
                else p.EndProcess(ffr, output, SBDCXMLEnc.__Global.DCXMLEncoding());
                self.kr(output);
              }
              if ((fgm == null?0:fgm.Length) == 0) aT.Ed(17825802, "External signing failed");
            }
          }
          else self.kr(output);
        }
        finally
        {
          // The storage is released after every request, success or failure.
          self.e();
        }
      }
      finally
      {
        obj = input;
        aT.j(ref obj);
        input = (Stream)obj;
        obj = output;
        aT.j(ref obj);
        output = (Stream)obj;
        obj = ffr;
        aT.j(ref obj);
        ffr = (TElDCServerRequest)obj;
      }
    }
    catch (Exception ex)
    {
      // Any failure, including those raised above, is handed to zq.Ep with a fixed message.
      zq.Ep(ex, "Failed to process the request");
    }
  }

  public override aN.sd xT() => JeN.sl.Instance;

  /// <summary>
  /// Builds five "Name=value" lines (CN, KeyUsage, KeyID, Fingerprint, StoreType) from the working
  /// criteria for A.
  /// </summary>
  private string DescribeCertificateCriteria()
  {
    TElStringList lines = new TElStringList();
    try
    {
      lines.Add("CN=" + fgq);
      lines.Add("KeyUsage=" + fgs);
      lines.Add("KeyID=" + d);
      lines.Add("Fingerprint=" + fgt);
      lines.Add("StoreType=" + fgw);
      return lines.Text;
    }
    finally
    {
      object obj = lines;
      aT.j(ref obj);
      lines = (TElStringList)obj;
    }
  }

  /// <summary>
  /// True when any preset criterion is non-empty; the working copies are not checked.
  /// </summary>
  private bool HasCertificateCriteria() => (!StringIsEmpty(H) || !StringIsEmpty(m) || !StringIsEmpty(fgu) || !StringIsEmpty(fgv) || !StringIsEmpty(fgx));

  /// <summary>
  /// Descriptor that reports JeN as its type and builds instances for an owner and context; xT
  /// returns its single shared Instance.
  /// </summary>
  public class sl : za.se
  {
      internal static readonly JeN.sl Instance = new JeN.sl();
      public sl()
      {
      }

      [System.Runtime.CompilerServices.SpecialName]
      public override Type xH() => typeof(JeN);

      public override object p(object owner, object context) => new JeN(owner, context);
      public override void xd()
      {
          base.xd();
      }

      public override void xS()
      {
          base.xS();
      }
  }
}
}
