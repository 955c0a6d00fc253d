/*
 * Verifies a certificate chain against configurable certificate lists and optional revocation
 * checks, and reports the outcome as a numeric result code plus a message. Callers set string
 * filters, store settings and flags through the setters. The certificate lists derived from those
 * settings are built lazily on first use and cached until a setter that affects them clears the
 * cache. VerifyChainAsync copies the chain through CopyFilteredChain, then
 * ValidateChainPolicyAsync trims it, gathers problem bits in status[0], may ask a native or
 * operating-system check, and runs CheckRevocationAsync. Revocation uses CRL and OCSP lookups
 * whose downloads go through FetchResponseAsync, which prefers a custom validator over a plain
 * HTTP request.
 */
using System;
using System.Security.Permissions;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Threading.Tasks;


namespace XmlEncryption {
  /// <summary>
  /// Configuration fields are spread between the methods; the three list fields act as caches that
  /// the setters reset to null.
  /// </summary>
  internal sealed class CertificateChainVerifier
  {
    /// <summary>
    /// Builds the included list once from two sources: the certificates from KeyFormatter.ul for
    /// includeFilter, then those from KeyFormatter.J for useSystemStore. Entries whose kM value
    /// matches excludedNames are then removed. When StringUtils.ny holds for includeFilter nothing
    /// is built, and the cached value, possibly null, is returned.
    /// </summary>
    private List<CertificateRef> GetIncludedCerts()
    {
      if (includedCerts == null && !StringUtils.ny(includeFilter))
      {
        includedCerts = KeyFormatter.ul(includeFilter);
        includedCerts.AddRange(KeyFormatter.J(useSystemStore));
        RemoveExcluded(includedCerts, excludedNames);
      }
      return includedCerts;
    }

    public void SetIncludeFilter(string value)
    {
      // Clearing includedCerts makes GetIncludedCerts rebuild from the new filter on its next
      // call.
      includeFilter = value;
      includedCerts = null;
    }

    private List<CertificateRef> GetExcludeFilterCerts()
    {
      // Built like the included list, but only from KeyFormatter.ul on excludeFilter, with
      // excluded names removed.
      if (excludeFilterCerts == null && !StringUtils.ny(excludeFilter))
      {
        excludeFilterCerts = KeyFormatter.ul(excludeFilter);
        RemoveExcluded(excludeFilterCerts, excludedNames);
      }
      return excludeFilterCerts;
    }

    public void SetExcludeFilter(string value)
    {
      excludeFilter = value;
      excludeFilterCerts = null;
    }

    public void SetExcludedNames(string value)
    {
      // excludedNames is applied to all three cached lists, so all three are cleared and each is
      // filtered again when next requested.
      excludedNames = value;
      excludeFilterCerts = null;
      includedCerts = null;
      storeCerts = null;
    }

    public List<CertificateRef> GetStoreList()
    {
      // The store list is built from storeName and useSystemStore, then excluded names are
      // removed. It stays cached until the store name, the system-store flag or the excluded names
      // change.
      if (storeCerts == null)
      {
        storeCerts = KeyFormatter.YA(storeName, useSystemStore);
        RemoveExcluded(storeCerts, excludedNames);
      }
      return storeCerts;
    }

    public void SetStoreName(string value)
    {
      storeName = value;
      storeCerts = null;
    }

    public void SetUseSystemStore(bool value)
    {
      useSystemStore = value;
      storeCerts = null;
    }

    public void SetValidationFlags(int value)
    {
      validationFlags = value;
    }

    public void SetExpectedName(string value)
    {
      expectedName = value;
    }

    public void SetRevocationMode(int value)
    {
      revocationMode = value;
    }

    public void SetAllowNativeVerify(bool value)
    {
      this.allowNativeVerify = value;
    }

    /// <summary>
    /// Passes a null elementStatus, so a revocation failure is thrown inside
    /// ValidateChainPolicyAsync and recorded there as bit 0x100000, not per element. The status
    /// bits themselves are dropped here; only the result code and messages[0] reach the caller. Any
    /// other exception writes a message into errors[0] and returns 275. errors and messages need at
    /// least one slot each.
    /// </summary>
    public async Task<uint> VerifyChainAsync(CertificateRef cert, string[] errors, string[] messages)
    {
      uint result;
      int[] status;
      List<CertificateRef> chain;

      result = EmptyMarker.I;
      try
      {
        status = new int[1];
        chain = CopyFilteredChain(cert);
        result = await ValidateChainPolicyAsync(chain, status, messages, null);
      }
      catch (Exception ex)
      {
        errors[0] = "Error verifying certificate chain: " + ArchiveException.k(ex);
        result = 275u;
      }

      return result;
    }

    /// <summary>
    /// The string filters start empty and the list caches below start null.
    /// </summary>
    private string includeFilter = "";
    private string excludeFilter = "";
    private string excludedNames = "";
    private string storeName = "";
    private int validationFlags = 0;
    private bool useSystemStore = true;

    /// <summary>
    /// Builds a new list by wrapping each element's nP() data from cert.nn() in a fresh
    /// CertificateRef. Excluded names are dropped first. KeyFormatter.YH is then called with the
    /// include list and then with the exclude-filter list; the boolean from the second call decides
    /// whether the store list is applied too.
    /// </summary>
    public List<CertificateRef> CopyFilteredChain(CertificateRef cert)
    {
      List<CertificateRef> chain;
      CertificateRef[] elements;
      int index;
      bool found;

      chain = new List<CertificateRef>();
      elements = cert.nn();
      for (index = 0; index < elements.Length; index++) chain.Add(new CertificateRef(elements[index].nP()));
      RemoveExcluded(chain, excludedNames);
      found = false;
      if (!StringUtils.ny(includeFilter))
      {
        KeyFormatter.YH(chain, GetIncludedCerts());
      }

      if (!StringUtils.ny(excludeFilter))
      {
        found = KeyFormatter.YH(chain, GetExcludeFilterCerts());
      }

      // The store list is used only when store trust checking is on and the exclude-filter call
      // returned false; with no exclude filter, found stays false.
      if (checkStoreTrust && !found)
      {
        KeyFormatter.YH(chain, GetStoreList());
      }

      return chain;
    }

    private string expectedName = "";
    private int revocationMode = 0;
    private bool allowNativeVerify = true;
    /// <summary>
    /// No setter in this class assigns checkStoreTrust, checkCaConstraints, requiredUsages,
    /// ocspRequestOption or keepFullChain, so these keep their initial values here.
    /// </summary>
    private bool checkStoreTrust = true;
    private bool checkCaConstraints = false;
    private string requiredUsages = "";
    private string ocspRequestOption = "";
    private bool keepFullChain = false;
    private List<CertificateRef> includedCerts = null;
    private List<CertificateRef> excludeFilterCerts = null;
    private List<CertificateRef> storeCerts = null;
    /// <summary>
    /// When non-null, all CRL and OCSP downloads go to it instead of HTTP; nothing in this class
    /// assigns it.
    /// </summary>
    private CustomChainValidator customValidator = null;

    /// <summary>
    /// Sets problem bits in status[0], and per-element bits in elementStatus when it is non-null
    /// (indexed like the trimmed chain). It then maps the bits to a result code and messages[0].
    /// status[0] is only OR-ed into, so callers pass it zeroed. The chain must be non-empty,
    /// because its last element is read without a guard.
    /// </summary>
    public async Task<uint> ValidateChainPolicyAsync(List<CertificateRef> chain, int[] status, string[] messages, int[] elementStatus)
    {
      uint result;
      int index;
      CertificateRef cert;
      string[] required, present;
      int nativeStatus, nativeInfo;
      byte[][] encoded;
      int osStatus;
      bool trusted;
      ArchiveException error;

      result = EmptyMarker.I;
      
      // Unless keepFullChain is set, the chain is cut just after the first element that IsTrusted
      // accepts. For example, with elements A, B, C, D and B trusted, the checks below see only A
      // and B. The local list replaces the parameter, so the caller's list is left as it was.
      if (!this.keepFullChain) {
        List<CertificateRef> certs;
        certs = new List<CertificateRef>();

        for (int i0 = 0; i0 < chain.Count; i0++) {
          certs.Add(chain[i0]);
          if (IsTrusted(chain[i0])) {
            break;
          }
        }

        chain = certs;
      }

      // Any element whose kk result for expectedName is nonzero sets bit 0x1 overall and bit 0x2
      // on that element; bit 0x1 later selects the validity-period message.
      for (index = 0; index < chain.Count; index++) {
        if (chain[index].kk(expectedName) != 0) {
          status[0] |= 0x00000001;
          if (elementStatus != null) elementStatus[index] |= 0x00000002;
        }
      }

      // Index 0 is skipped; each later element must have nA().e true (else bit 0x400) and a kr()
      // value containing "Certificate Signing" (else bit 0x10). Either failure marks that element
      // with 0x8.
      if (checkCaConstraints) {
        for (index = 1; index < chain.Count; index++) {
          cert = chain[index];
          if (!cert.nA().e) {
            status[0] |= 0x00000400;
            if (elementStatus != null) elementStatus[index] |= 0x00000008;
          }

          if (!cert.kr().Contains("Certificate Signing")) {
            status[0] |= 0x00000010;
            if (elementStatus != null) elementStatus[index] |= 0x00000008;
          }
        }
      }

      // Every comma-separated entry of requiredUsages must appear, as tested by StringUtils.T, in
      // the comma-split nC() value of the first element. Each missing entry sets 0x10; repeating
      // the OR does no harm.
      if (!StringUtils.ny(requiredUsages)) {
        required = StringUtils.e(requiredUsages, ",");
        present = StringUtils.e(chain[0].nC(), ",");
        for (index = 0; index < required.Length; index++) {
          if (!StringUtils.T(present, required[index])) {
            status[0] |= 0x00000010;
            if (elementStatus != null) elementStatus[0] |= 0x00000008;
          }
        }
      }

      // Trust is judged on the last element of the possibly trimmed chain; if it is untrusted, bit
      // 0x20 is set and that element gets 0x4.
      trusted = IsTrusted(chain[chain.Count - 1]);

      if (!trusted) {
        status[0] |= 0x00000020;
        if (elementStatus != null) elementStatus[chain.Count - 1] |= 0x00000004;
      }

      // A second check runs only when store trust is on, the last element is untrusted and
      // StringUtils.ny holds for expectedName. The native path replaces bit 0x20 with the bits
      // KeyFormatter.A reports for the last element's kd() data. Otherwise, when KeyFormatter.H()
      // holds, the encoded chain goes to KeyFormatter.PP and bit 0x20 is cleared; the returned
      // code is OR-ed in unless it is 1 or 4. For example, a return of 4 clears 0x20 and adds
      // nothing.
      if (checkStoreTrust && !trusted && StringUtils.ny(expectedName)) {
        if (Constants.j() && allowNativeVerify) {
          nativeStatus = 0;
          nativeInfo = 0;
          KeyFormatter.A(chain[chain.Count - 1].kd(), ref nativeStatus, ref nativeInfo);
          status[0] = (status[0] & ~0x00000020) | nativeStatus;
        }

        else if (KeyFormatter.H()) {
          encoded = new byte[chain.Count][];
          for (index = 0; index < chain.Count; index++) {
            encoded[index] = chain[index].nP();
          }

          osStatus = KeyFormatter.PP(encoded);
          status[0] = (status[0] & ~0x00000020) | ((osStatus == 1 || osStatus == 4) ? 0 : osStatus);
        }
      }

      // validationFlags bit 0x1 clears status bit 0x1 and every element's 0x2 bit.
      if ((validationFlags & 0x00000001) != 0) {
        status[0] &= ~0x00000001;
        if (elementStatus != null) {
          for (index = 0; index < elementStatus.Length; index++) elementStatus[index] &= ~0x00000002;
        }
      }

      // validationFlags bit 0x10 clears the untrusted-root bits, but only when ss() holds for the
      // last element.
      if ((validationFlags & 0x00000010) != 0 && chain[chain.Count - 1].ss()) {
        status[0] &= ~0x00000020;
        if (elementStatus != null) {
          for (index = 0; index < elementStatus.Length; index++) elementStatus[index] &= ~0x00000004;
        }
      }

      // A revocation failure becomes bit 0x100000, with the exception's H() code as the result and
      // its Y() text as the message. Exceptions of other types propagate to the caller.
      try
      {
        await CheckRevocationAsync(chain, elementStatus);
      }
      catch (ArchiveException ex)
      {
        error = ex;
        status[0] |= 0x00100000;
        result = (uint)error.H();
        messages[0] = error.Y();
      }

      // Bits are mapped in priority order. Bit 0x1 wins over everything, and a revocation error
      // keeps the code and message set in the catch. Any other nonzero status yields
      // EmptyMarker.dui with the untrusted-root message. For example, status 0x20 gives dui and
      // that message, while status 0 gives EmptyMarker.I and "OK".
      if ((status[0] & 0x00000001) != 0) {
        result = EmptyMarker.u;
        messages[0] = "A required certificate is not within its validity period.";
      }

      else if ((status[0] & 0x00100000) != 0)
      {
        /* leave a certificate checking error alone */
      }

      else if (status[0] != 0) {
        result = EmptyMarker.dui;
        messages[0] = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
      }

      else if ((status[0] & 0x00000400) != 0) {
        result = EmptyMarker.dui;
        messages[0] = "The certificate or one of the certificates in the certificate chain has a policy constraints extension, and one of the issued certificates has a disallowed policy mapping extension or does not have a required issuance policies extension.";
      } else if ((status[0] & 0x00000010) != 0) {
        result = EmptyMarker.dui;
        messages[0] = "The certificate or certificate chain is not valid for its proposed usage.";
      }

      else {
        result = EmptyMarker.I;
        messages[0] = "OK";
      }

      return result;
    }

    /// <summary>
    /// Walks backward so RemoveAt does not shift entries still to be visited. names is split on
    /// commas by StringUtils.S, and each element's kM() value is compared with StringUtils.si; the
    /// break removes an element at most once. A null list, or names for which ny holds, leaves the
    /// list unchanged.
    /// </summary>
    private void RemoveExcluded(List<CertificateRef> certs, string names)
    {
      string[] excluded;
      int x, y;

      if (StringUtils.ny(names)) return;
      if (certs == null) return;
      excluded = StringUtils.S(names, ",", true, false);
      for (x = certs.Count - 1; x >= 0; x--) {
        for (y = 0; y < excluded.Length; y++) {
          if (StringUtils.si(excluded[y], certs[x].kM())) {
            certs.RemoveAt(x);
            break;
          }
        }
      }
    }

    /// <summary>
    /// A certificate counts as trusted when KeyFormatter.YY matches it with any exclude-filter
    /// entry or, with checkStoreTrust on, any store entry. Calling this may build and cache those
    /// lists.
    /// </summary>
    private bool IsTrusted(CertificateRef cert)
    {
      List<CertificateRef> certs;
      int index;

      certs = GetExcludeFilterCerts();
      if (certs != null) {
        for (index = 0; index < certs.Count; index++) {
          if (KeyFormatter.YY(cert, certs[index])) return true;
        }
      }

      if (checkStoreTrust) {
        certs = GetStoreList();
        if (certs != null) {
          for (index = 0; index < certs.Count; index++) {
            if (KeyFormatter.YY(cert, certs[index])) return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Checks only the first element, with the second element as issuer when there is one. Returns
    /// false when nM() holds, or when there is no nT() URL and throwOnMissing is false. Any
    /// ArchiveException from the status check is rethrown as code 280 with the same text, so a
    /// revocation (900) surfaces here as 280.
    /// </summary>
    public async Task<bool> CheckOcspAsync(List<CertificateRef> chain, bool throwOnMissing, string cutoff)
    {
      CertificateRef cert, issuer;
      string url;
      ArchiveException error;

      cert = chain[0];
      if (cert.nM()) {
        return false;
      }

      url = cert.nT();
      if (url.Length == 0) {
        if (throwOnMissing) throw new ArchiveException(280, "OCSP check failed: OCSP is not supported by the certificate.");
        return false;
      }

      issuer = (chain.Count > 1) ? chain[1] : null;
      try
      {
        await CheckOcspStatusAsync(cert, issuer, cutoff);
      }
      catch (ArchiveException ex)
      {
        error = ex;
        throw new ArchiveException(280, error.Y());
      }

      return true;
    }

    /// <summary>
    /// Returns at once when nM() holds. If no issuer was passed but nf() gives a URL, that data is
    /// downloaded and read as a certificate collection. The first entry whose PS-formatted nB()
    /// equals the PS-formatted ne() of the certificate becomes the issuer. With still no issuer,
    /// code 280 is thrown.
    /// </summary>
    public async Task CheckOcspStatusAsync(CertificateRef cert, CertificateRef issuer, string cutoff)
    {
      string issuerName, issuerUrl, url;
      OcspRequestBuilder builder;
      byte[] request;
      List<string> headers;
      byte[] response;
      List<SingleOcspResponse> responses;
      SingleOcspResponse single;

      if (cert.nM()) return;

      url = cert.nT();
      if (url.Length == 0) {
        throw new ArchiveException(280, "OCSP check failed: OCSP is not supported by the certificate.");
      }

      issuerName = KeyFormatter.PS(cert.ne());
      issuerUrl = cert.nf();
      if (issuer == null && issuerUrl.Length > 0) {
        byte[] issuerData;
        CertificateCollectionReader reader;
        EntryList entries;
        int index;
        CertificateRef candidate;
        string candidateName;

        issuerData = await FetchResponseAsync(cert, issuer, "OCSP_ISSUER", issuerUrl, null, null);
        if (issuerData == null || issuerData.Length == 0) {
          throw new ArchiveException(280, "Failed to get the issuer from the URL: " + issuerUrl);
        }

        reader = new CertificateCollectionReader();
        try {
          KeyFormatter.Ac(reader, issuerData, "");
        }
        catch (Exception) {
          throw new ArchiveException(280, "Failed to decode the issuer certificate");
        }

        entries = reader.QN();
        for (index = 0; index < entries.Count; index++) {
          candidate = new CertificateRef(((CertificateEntry2)entries[index]).Y());
          candidateName = KeyFormatter.PS(candidate.nB());
          if (issuerName.Equals(candidateName)) {
            issuer = candidate;
            break;
          }
        }
      }

      if (issuer == null) {
        throw new ArchiveException(280, "Failed to find the issuer of the certificate: " + cert.nB());
      }

      // The request is built from the issuer's and the certificate's nP() data, plus
      // ocspRequestOption when it is set. headers alternates name and value, which is the layout
      // HttpPostAsync reads.
      builder = new OcspRequestBuilder();
      builder.S(issuer.nP());
      builder.a(cert.nP());
      if (!StringUtils.ny(ocspRequestOption)) builder.X(ocspRequestOption);
      request = builder.G();
      headers = new List<string>();
      headers.Add("Content-Type");
      headers.Add("application/ocsp-request");

      response = await FetchResponseAsync(cert, issuer, "OCSP", url, headers, request);
      if (response == null || response.Length == 0) {
        throw new ArchiveException(280, "Failed to get a valid response from the OCSP endpoint: " + url);
      }
      builder.W(response);
      responses = builder.S();
      // Exactly one single response is required. A Y of 0 passes, 1 is handled as revoked, 2 as
      // unknown; any other value returns without an exception.
      if (responses.Count != 1) throw new ArchiveException(280, "OCSP response doesn't match request");
      single = responses[0];
      if (single.Y == 0) {
        /* good */
      }

      else if (single.Y == 1) {
        // With a cutoff, a revocation dated after the cutoff is ignored. One at or before it
        // raises code 900 with the date and reason text.
        if (!StringUtils.ny(cutoff)) {
          DateTime cutoffDate, revocationDate;
          cutoffDate = DateUtil.d(cutoff);
          revocationDate = DateUtil.c(single.B.S, new string[] { "yyyyMMddHHmmss" }, true);
          if (revocationDate.CompareTo(cutoffDate) > 0) {
            return;
          }
        }

        throw new ArchiveException(900, "The certificate was revoked. The revocation date is: " + single.B.S + ". Reason: " + single.B.cqb.ToString());
      }

      else if (single.Y == 2) {
        throw new ArchiveException(280, "Unknown certificate");
      }
    }

    /// <summary>
    /// Skips the last element when the chain has more than one and ss() holds for that element. For
    /// example, with three elements and ss() true on the last, only indexes 0 and 1 are checked,
    /// each against the next element as issuer. An element without nr() URLs is skipped, or fails
    /// when throwOnMissing is set. Each check uses mode 1, and any ArchiveException is rethrown as
    /// 280 with its text.
    /// </summary>
    public async Task CheckCrlAsync(List<CertificateRef> chain, bool throwOnMissing, string cutoff)
    {
      int count, index;
      CertificateRef cert, issuer;
      List<string> urls;
      ArchiveException error;

      count = chain.Count;
      if (count > 1 && chain[count - 1].ss()) { count--; }

      for (index = 0; index < count; index++) {
        cert = chain[index];
        issuer = (index + 1 < chain.Count) ? chain[index + 1] : null;
        urls = cert.nr();
        if (urls.Count == 0) {
          if (throwOnMissing) throw new ArchiveException(280, "CRL check failed: CRL is not supported by the certificate.");
          continue;
        }

        try
        {
          await CheckCrlStatusAsync(cert, issuer, cutoff, 1);
        }
        catch (ArchiveException ex) {
          error = ex;
          throw new ArchiveException(280, error.Y());
        }
      }
    }

    /// <summary>
    /// Tries each nr() URL in order and records them all in tried for the final message. After the
    /// response is passed to CrlData.S, a known issuer must pass KeyFormatter.A with the CRL's c,
    /// cvl and B values; if that call throws, the signature counts as invalid. The certificate's
    /// kx() value, converted by StringUtils.nE, is then compared with each crl.F entry.
    /// </summary>
    private async Task CheckCrlStatusAsync(CertificateRef cert, CertificateRef issuer, string cutoff, int mode)
    {
      List<string> urls;
      byte[] response;
      string tried, url;
      int succeeded, index, entry;
      CrlData crl;
      byte[] serial;
      bool validSignature;
      DateTime cutoffDate, revocationDate;

      urls = cert.nr();
      response = null;
      tried = "";
      succeeded = 0;
      for (index = 0; index < urls.Count; index++) {
        try
        {
          url = urls[index];
          tried = tried + (index > 0 ? ", " : "") + url;
          response = await FetchResponseAsync(cert, issuer, "CRL", url, null, null);
          if (response == null || response.Length == 0) {
            throw new ArchiveException(280, "Failed to get a valid response from the CRL endpoint: " + url);
          }

          crl = new CrlData();
          crl.S(response);
          if (issuer != null) {
            validSignature = false;
            try {
              validSignature = KeyFormatter.A(issuer, crl.c, crl.cvl, crl.B);
            }
            catch (Exception) {
            }

            if (!validSignature) {
              throw new ArchiveException(280, "Invalid signature over the CRL.");
            }
          }

          serial = StringUtils.nE(cert.kx());
          for (entry = 0; entry < crl.F.Count; entry++) {
            if (KeyFormatter.Yu((byte[])crl.F[entry], serial)) {
              if (!StringUtils.ny(cutoff)) {
                cutoffDate = DateUtil.d(cutoff);
                revocationDate = DateUtil.c((string)crl.cvk[entry], new string[] { "yyyyMMddHHmmss" }, true);
                // A revocation after the cutoff ends the entry scan and the URL still counts as a
                // success.
                if (revocationDate.CompareTo(cutoffDate) > 0) {
                  break;
                }
              }

              throw new ArchiveException(900, "The certificate was revoked. The revocation date is: " + crl.cvk[entry]);
            }
          }

          // Mode 1 stops after the first URL that succeeds; modes 2 and 3 go on through every URL.
          succeeded++;
          if (mode == 1) break;
        }
        catch (ArchiveException ex) {
          // Mode 3 rethrows every failure, wrapping other exception types as 280. Other modes let
          // only codes 900 and 301 through and move on to the next URL. For example, in mode 2
          // with two URLs, if the first returns nothing and the second is clean, succeeded ends at
          // 1 and no error is raised.
          if (mode == 3) throw;
          if (ex.H() == 900) throw;
          if (ex.H() == 301) throw;
        }
        catch (Exception ex) {
          if (mode == 3) throw new ArchiveException(280, ArchiveException.k(ex));
        }
      }

      // The method fails only when no URL succeeded, and the message lists every URL tried.
      if (succeeded == 0) throw new ArchiveException(280, "Failed to get a valid response from the CRL endpoint: " + tried);
    }

    /// <summary>
    /// Does nothing when revocationMode is 0 or the chain is empty. The last element is skipped
    /// when it is trusted, or when ss() holds for it in a chain longer than one. Values 1 to 7
    /// choose CRL, OCSP or both per element. Other values are read as bits: 0x100 or 0x200 runs CRL
    /// in mode 1, with 0x200 also failing when no CRL URL exists, and 0x400 or 0x800 do the same
    /// for OCSP. expectedName is passed as the cutoff argument.
    /// </summary>
    private async Task CheckRevocationAsync(List<CertificateRef> chain, int[] elementStatus)
    {
      int count, index;
      CertificateRef last, cert, issuer;
      bool hasOcsp, hasCrl, revoked;
      ArchiveException firstError, error;

      if (revocationMode == 0 || chain.Count == 0) return;

      count = chain.Count;
      last = chain[count - 1];
      if ((count > 1 && last.ss()) || IsTrusted(last)) {
        count--;
      }

      firstError = null;
      for (index = 0; index < count; index++) {
        try {
          cert = chain[index];
          issuer = (index + 1 < chain.Count) ? chain[index + 1] : null;
          hasOcsp = !StringUtils.ny(cert.nT());
          hasCrl = cert.nr().Count > 0;

          // Modes 1 and 2 run only CRL or only OCSP, skipping elements that lack it. Mode 3 runs
          // every available check, with CRL in strict mode 3. Mode 4 runs CRL in mode 2 and mode 5
          // runs OCSP, each only where available.
          if (revocationMode == 1) {
            if (!hasCrl) { continue; }
            await CheckCrlStatusAsync(cert, issuer, expectedName, 3);
          }

          else if (revocationMode == 2) {
            if (!hasOcsp) { continue; }
            await CheckOcspStatusAsync(cert, issuer, expectedName);
          }

          else if (revocationMode == 3) {
            if (hasCrl) {
              await CheckCrlStatusAsync(cert, issuer, expectedName, 3);
            }
            if (hasOcsp) {
              await CheckOcspStatusAsync(cert, issuer, expectedName);
            }
          }

          else if (revocationMode == 4) {
            if (hasCrl) {
              await CheckCrlStatusAsync(cert, issuer, expectedName, 2);
            }
          }

          else if (revocationMode == 5) {
            if (hasOcsp) {
              await CheckOcspStatusAsync(cert, issuer, expectedName);
            }
          }

          else if (revocationMode == 6) {
            // Mode 6 tries CRL first and falls back to OCSP, and success moves on to the next
            // element. A 900 or 301 failure propagates. Any other failure of every available check
            // becomes a 280 error naming the certificate.
            if (!hasCrl && !hasOcsp) { continue; }

            if (hasCrl) {
              try
              {
                await CheckCrlStatusAsync(cert, issuer, expectedName, 2);
                continue;
              }
              catch (ArchiveException ex)
              {
                if (ex.H() == 900) throw;
                if (ex.H() == 301) throw;
              }
            }

            if (hasOcsp) {
              try
              {
                await CheckOcspStatusAsync(cert, issuer, expectedName);
                continue;
              }
              catch (ArchiveException ex)
              {
                if (ex.H() == 900) throw;
                if (ex.H() == 301) throw;
              }
            }

            throw new ArchiveException(280, "CRL/OCSP check failed for the certificate [" + cert.nB() + "]");
          }

          else if (revocationMode == 7) {
            if (!hasCrl && !hasOcsp) { continue; }

            // Mode 7 behaves like mode 6 but tries OCSP before CRL.
            if (hasOcsp) {
              try
              {
                await CheckOcspStatusAsync(cert, issuer, expectedName);
                continue;
              }
              catch (ArchiveException ex)
              {
                if (ex.H() == 900) throw;
                if (ex.H() == 301) throw;
              }
            }

            if (hasCrl) {
              try
              {
                await CheckCrlStatusAsync(cert, issuer, expectedName, 2);
                continue;
              }
              catch (ArchiveException ex)
              {
                if (ex.H() == 900) throw;
                if (ex.H() == 301) throw;
              }
            }

            throw new ArchiveException(280, "CRL/OCSP check failed for the certificate [" + cert.nB() + "]");
          }

          else {
            if ((revocationMode & 0x100) != 0 || (revocationMode & 0x200) != 0) {
              if (hasCrl) {
                await CheckCrlStatusAsync(cert, issuer, expectedName, 1);
              }

              else if ((revocationMode & 0x200) != 0) {
                throw new ArchiveException(280, "CRL is not available for the certificate [" + cert.nB() + "]");
              }
            }

            if ((revocationMode & 0x400) != 0 || (revocationMode & 0x800) != 0) {
              if (hasOcsp) {
                await CheckOcspStatusAsync(cert, issuer, expectedName);
              }

              else if ((revocationMode & 0x800) != 0) {
                throw new ArchiveException(280, "OCSP is not available for the certificate [" + cert.nB() + "]");
              }
            }
          }
        }
        catch (ArchiveException ex) {
          // A revocation (900) is re-coded as 280 and marks the element with 0x1; other failures
          // mark it with 0x10. Without elementStatus the first failure is thrown at once. With it,
          // every element is checked and the first failure is thrown after the loop.
          error = ex;
          revoked = error.H() == 900;
          if (revoked) error = new ArchiveException(280, error.Y());
          if (elementStatus == null) throw error;
          if (firstError == null) firstError = error;
          elementStatus[index] |= revoked ? 0x00000001 : 0x00000010;
        }
      }

      if (firstError != null) throw firstError;
    }

    private async Task<byte[]> FetchResponseAsync(CertificateRef cert, CertificateRef issuer, string purpose, string url, List<string> headers, byte[] body)
    {
      List<byte[]> responses;

      // With a custom validator, the first entry it adds to responses is returned; if it adds
      // none, the list indexer throws ArgumentOutOfRangeException.
      if (customValidator != null) {
        responses = new List<byte[]>();
        await CustomValidationAsync(cert, issuer, purpose, url, headers, body, responses);
        return responses[0];
      }

      return await HttpPostAsync(url, headers, body);
    }

    /// <summary>
    /// Sends GET when body is null and POST otherwise, following redirects. headers holds names at
    /// even positions and values at odd ones. A Content-Type name, matched by StringUtils.si, sets
    /// ContentType, since HttpWebRequest rejects that header through Headers.
    /// </summary>
    private static async Task<byte[]> HttpPostAsync(string url, List<string> headers, byte[] body)
    {
      HttpWebRequest request;
      HttpWebResponse response;
      MemoryStream output;
      Stream stream;
      byte[] buffer;
      int index, read;
      string name;

      request = null;
      response = null;
      output = new MemoryStream();
      try {
        try {
          request = (HttpWebRequest)WebRequest.Create(url);
          request.Method = body == null ? "GET" : "POST";
          request.AllowAutoRedirect = true;
          if (headers != null) {
            for (index = 0; index < headers.Count; index += 2) {
              name = headers[index];
              if (StringUtils.si(name, "Content-Type")) {
                request.ContentType = headers[index + 1];
              } else {
                request.Headers.Add(headers[index], headers[index + 1]);
              }
            }
          }

          if (body != null) {
            stream = request.GetRequestStream();
            stream.Write(body, 0, body.Length);
          }

          // Only a 200 response body is read, in 4096-byte chunks. Every exception is caught, so
          // any failure, including a WebException from GetResponseAsync, returns the bytes
          // gathered so far. Callers treat an empty array as a failed download.
          response = (HttpWebResponse)await request.GetResponseAsync();
          if (response.StatusCode == HttpStatusCode.OK) {
            stream = response.GetResponseStream();
            buffer = new byte[4096];
            read = await stream.ReadAsync(buffer, 0, buffer.Length);
            while (read > 0) {
              output.Write(buffer, 0, read);
              read = await stream.ReadAsync(buffer, 0, buffer.Length);
            }
          }
        }
        catch {
        }
      }
      finally {
        if (response != null) response.Close();
      }

      return output.ToArray();
    }

    public async Task CustomValidationAsync(CertificateRef cert, CertificateRef issuer, string purpose, string url, List<string> headers, byte[] body, List<byte[]> responses)
    {
      // Does nothing without a custom validator; otherwise every argument is forwarded to
      // customValidator.S, including the responses list that FetchResponseAsync reads back.
      if (customValidator != null) {
        await customValidator.S(cert, issuer, purpose, url, headers, body, responses);
      }
    }
  }
}
