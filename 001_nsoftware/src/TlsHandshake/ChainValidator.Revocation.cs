/*
 * Checks whether a certificate has been revoked, either by downloading each CRL it lists and
 * searching it for the certificate's serial, or by building an OCSP request and reading the single
 * status in the reply; it also orders chain links by matching issuer and subject names and turns
 * chain status bits into text. Each revocation check has a blocking method that passes the fetch
 * task to TaskRunner._uJE and an async twin that awaits the same ReadKeyBytesAsync call, with
 * otherwise matching steps. Both checks look for the signer first in the chain returned by
 * issuer._uhe() and then in the extraCerts text, and the OCSP check finally downloads it. With
 * throwOnError false, missing data gives false, but a bad CRL signature, a revoked serial, a
 * missing OCSP issuer or a bad OCSP reply still throws HandshakeException 280.
 */
using System;
using Buffers;

namespace TlsHandshake
{
  internal partial class ChainValidator
  {
    // CRL Check Result:
    //  True: Good
    public static bool CheckCrl(Certificate certificate, int startIndex, Certificate issuer, ObjectList certificates, String extraCerts, bool throwOnError)
    {
      // Returns true only after every http or https CRL URL from certificate._0i() has been
      // fetched, signature-checked and searched without finding the serial. An empty URL list
      // gives false, or an exception when throwOnError is set.
      ObjectList crlUrls = certificate._0i();
      if (crlUrls.Count == 0)
      {
        if (throwOnError)
          throw (new HandshakeException(280, "CRL check failed: CRL is not supported by the certificate."));
        return false;
      }
  
      for (int i=0; i<crlUrls.Count; i++)
      {
        String url = ((String)crlUrls[i]).Trim();
        if (url.StartsWith("http://", StringComparison.Ordinal) || url.StartsWith("https://", StringComparison.Ordinal))
        {
          Crl crl = new Crl();
          // The blocking variant hands the fetch task to TaskRunner._uJE and uses the byte[] it
          // returns; null or empty data counts as a failed download.
          byte[] data = TaskRunner._uJE<byte[]>(ReadKeyBytesAsync(url, null, null));
          if (data == null || data.Length == 0)
          {
            if (throwOnError)
              throw (new HandshakeException(280, "Failed to get a valid response from the CRL server: " + url));
            return false;
          }
          crl._5Pc(data);

          Certificate crlIssuer = null;

          // The chain is searched only when the caller's certificates list holds more than one
          // entry, and the scan starts at startIndex, so earlier chain positions are never tried
          // as the CRL signer. A candidate matches when crl._rqD equals _kUB applied to its _off()
          // value, and the match is rebuilt as a new Certificate from its _fne() data.
          if (certificates.Count > 1)
          {
            Certificate[] chain = issuer._uhe();
            for (int k = startIndex; k < chain.Length; k++)
            {
              Certificate candidate = chain[k];
              String name = _kUB(candidate._off());
              if (crl._rqD.Equals(name))
              {
                crlIssuer = new Certificate(7, candidate._fne(), "", "*");
                break;
              }
            }
          }

          // extraCerts is split and searched only when the chain gave no match and
          // ByteArrayUtil._w4h reports false for it; the first item whose _kUB name equals
          // crl._rqD is used as loaded.
          if (crlIssuer == null && !ByteArrayUtil._w4h(extraCerts))
          {
            string[] items = SplitCertificateChain(extraCerts);
            for (int j = 0; j < items.Length; j++)
            {
              Certificate trusted = new Certificate(7, items[j], "", "*");
              String trustedName = _kUB(trusted._off());
              if (crl._rqD.Equals(trustedName))
              {
                crlIssuer = trusted;
                break;
              }
            }
          }

          // Verify CRL signature before using the response
          if (crlIssuer == null)
          {
            if (throwOnError)
              throw (new HandshakeException(280, "CRL check failed: the issuer of the CRL could not be found: " + url));
            return false;
          }
          // _HBH must accept crl._WLc, crl._ZT and crl._ixe against the found signer before the
          // entry list is read. A mismatch throws even when throwOnError is false, so revocation
          // entries are never read from a CRL that failed this test.
          if (!_HBH(crl._WLc, crl._ZT, crl._ixe, crlIssuer))
            throw (new HandshakeException(280, "Server CRL cert signature mismatched."));

          if (crl._jjH.Count != 0)
          {
            // The serial from certificate._oGE() goes through ByteArrayUtil._1Lc once, outside the
            // loop, and each entry of crl._jjH is compared to it with _BWA. crl._4QH is read with
            // the same index, so the two lists must stay aligned: a match at index 2 reports
            // crl._4QH[2] as the date.
            byte[] serial = ByteArrayUtil._1Lc(certificate._oGE());
            for (int l = 0; l < crl._jjH.Count; l++)
            {
              if (_BWA((byte[])crl._jjH[l], serial))
                throw (new HandshakeException(280, "The certificate was revoked. The revocation date is: " + crl._4QH[l]));
            }
          }
        }
      }

      return true;
    }

    // CRL Check Result:
    //  True: Good
    public static async System.Threading.Tasks.Task<bool> CheckCrlAsync(Certificate certificate, int startIndex, Certificate issuer, ObjectList certificates, String extraCerts, bool throwOnError)
    {
      // Same steps as CheckCrl, but the download is awaited instead of blocking on
      // TaskRunner._uJE; a rule changed in one method has to be repeated in the other to keep
      // their results equal.
      ObjectList crlUrls = certificate._0i();
      if (crlUrls.Count == 0)
      {
        if (throwOnError)
          throw (new HandshakeException(280, "CRL check failed: CRL is not supported by the certificate."));
        return false;
      }
  
      for (int i=0; i<crlUrls.Count; i++)
      {
        String url = ((String)crlUrls[i]).Trim();
        if (url.StartsWith("http://", StringComparison.Ordinal) || url.StartsWith("https://", StringComparison.Ordinal))
        {
          Crl crl = new Crl();
          byte[] data = await ReadKeyBytesAsync(url, null, null);
          if (data == null || data.Length == 0)
          {
            if (throwOnError)
              throw (new HandshakeException(280, "Failed to get a valid response from the CRL server: " + url));
            return false;
          }
          crl._5Pc(data);

          Certificate crlIssuer = null;

          if (certificates.Count > 1)
          {
            Certificate[] chain = issuer._uhe();
            for (int k = startIndex; k < chain.Length; k++)
            {
              Certificate candidate = chain[k];
              String name = _kUB(candidate._off());
              if (crl._rqD.Equals(name))
              {
                crlIssuer = new Certificate(7, candidate._fne(), "", "*");
                break;
              }
            }
          }

          if (crlIssuer == null && !ByteArrayUtil._w4h(extraCerts))
          {
            string[] items = SplitCertificateChain(extraCerts);
            for (int j = 0; j < items.Length; j++)
            {
              Certificate trusted = new Certificate(7, items[j], "", "*");
              String trustedName = _kUB(trusted._off());
              if (crl._rqD.Equals(trustedName))
              {
                crlIssuer = trusted;
                break;
              }
            }
          }

          // Verify CRL signature before using the response
          if (crlIssuer == null)
          {
            if (throwOnError)
              throw (new HandshakeException(280, "CRL check failed: the issuer of the CRL could not be found: " + url));
            return false;
          }
          if (!_HBH(crl._WLc, crl._ZT, crl._ixe, crlIssuer))
            throw (new HandshakeException(280, "Server CRL cert signature mismatched."));

          if (crl._jjH.Count != 0)
          {
            byte[] serial = ByteArrayUtil._1Lc(certificate._oGE());
            for (int l = 0; l < crl._jjH.Count; l++)
            {
              if (_BWA((byte[])crl._jjH[l], serial))
                throw (new HandshakeException(280, "The certificate was revoked. The revocation date is: " + crl._4QH[l]));
            }
          }
        }
      }

      return true;
    }

    private static bool MatchesAlgorithmPolicy(String policy, String hashAlgorithm, String keyAlgorithm)
    {
      // The policy is broken up by ByteArrayUtil._MAh at "," and each piece again at "-"; only
      // pieces that yield exactly two parts are examined, and others are ignored.
      string[] s = ByteArrayUtil._MAh(policy, ",", true, true);
      bool hashMatched = false;
      bool keyMatched = false;

      for (int i = 0; i < s.Length; i++)
      {
        string[] pair = ByteArrayUtil._MAh(s[i], "-", true, true);
        if (pair.Length == 2)
        {
          // Only the policy side is lower-cased. hashAlgorithm and keyAlgorithm are compared with
          // ordinal Equals exactly as given, so a caller passing "SHA256" never matches "sha256".
          string hashName = pair[0].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
          string keyName = pair[1].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
          // Hash and key must both match within the same entry.
          hashMatched = false;
          keyMatched = false;
          if (!hashMatched)
          {
            // A hash part matches when it is one of the listed names and equals hashAlgorithm, or
            // when it is "all"; a name outside this list never matches, even if it equals
            // hashAlgorithm.
            if (hashName.Equals("none") && hashName.Equals(hashAlgorithm))
              hashMatched = true;
            else if (hashName.Equals("md5") && hashName.Equals(hashAlgorithm))
              hashMatched = true;
            else if (hashName.Equals("sha1") && hashName.Equals(hashAlgorithm))
              hashMatched = true;
            else if (hashName.Equals("sha224") && hashName.Equals(hashAlgorithm))
              hashMatched = true;
            else if (hashName.Equals("sha256") && hashName.Equals(hashAlgorithm))
              hashMatched = true;
            else if (hashName.Equals("sha384") && hashName.Equals(hashAlgorithm))
              hashMatched = true;
            else if (hashName.Equals("sha512") && hashName.Equals(hashAlgorithm))
              hashMatched = true;
            else if (hashName.Equals("all"))
              hashMatched = true;
          }

          if (!keyMatched)
          {
            // The key side follows the same rule with its own names and the same "all" wildcard.
            if (keyName.Equals("anonymous") && keyName.Equals(keyAlgorithm))
              keyMatched = true;
            else if (keyName.Equals("rsa") && keyName.Equals(keyAlgorithm))
              keyMatched = true;
            else if (keyName.Equals("dsa") && keyName.Equals(keyAlgorithm))
              keyMatched = true;
            else if (keyName.Equals("ecdsa") && keyName.Equals(keyAlgorithm))
              keyMatched = true;
            else if (keyName.Equals("all"))
              keyMatched = true;
          }

          // The first entry where both sides match ends the search. Example: policy "sha256-rsa,
          // all-ecdsa" with hash "sha1" and key "ecdsa" fails the first entry on the hash, while
          // the second matches through "all" and "ecdsa", so the result is true.
          if (hashMatched && keyMatched)
            break;
        }
      }

      return (hashMatched) && (keyMatched);
    }

    // OCSP Check Result: 
    //  True: Good
    public static bool CheckOcsp(Certificate certificate, Certificate issuer, ObjectList certificates, String extraCerts, bool throwOnError)
    {
      // The value from certificate._NfD() is read as flat pairs: an OID string at each even index,
      // followed by its AccessDescription. A reply status of 0 leads to true.
      ObjectList accessInfo = certificate._NfD();
      if (accessInfo.Count == 0)
      {
        if (throwOnError)
          throw (new HandshakeException(280, "OCSP check failed: OCSP is not supported by the certificate."));
        return false;
      }

      String ocspUrl = "";
      String issuerUrl = "";
      // Only http or https locations are kept. A later entry with the same OID replaces an earlier
      // one until both URLs are known: for the pairs OCSP a, OCSP b, CA issuers c, ocspUrl ends as
      // b and the loop stops at c.
      for (int j = 0; j < accessInfo.Count; j += 2)
      {
        String oid = (String)accessInfo[j];
        AccessDescription description = (AccessDescription)accessInfo[j + 1];

        if (oid.Equals("1.3.6.1.5.5.7.48.1")) // OCSP URL
        {
          if (description._imd.StartsWith("http://", StringComparison.Ordinal) || description._imd.StartsWith("https://", StringComparison.Ordinal))
          {
            ocspUrl = description._imd;
            if (ocspUrl.Length > 0 && issuerUrl.Length > 0)
              break;
          }
        }

        if (oid.Equals("1.3.6.1.5.5.7.48.2")) // CA Issuers
        {
          if (description._imd.StartsWith("http://", StringComparison.Ordinal) || description._imd.StartsWith("https://", StringComparison.Ordinal))
          {
            issuerUrl = description._imd;
            if (ocspUrl.Length > 0 && issuerUrl.Length > 0)
              break;
          }
        }
      }

      // A missing CA issuers URL is allowed here; only a missing OCSP URL stops the check.
      if (ocspUrl.Length == 0) // no OCSP url
      {
        if (throwOnError)
          throw (new HandshakeException(280, "OCSP check failed: OCSP is not supported by the certificate."));
        return false;
      }

      // The certificate's _Roc() value, run through _kUB, is the name that a signer candidate's
      // _kUB(_off()) must equal.
      String issuerName = _kUB(certificate._Roc());

      Certificate ocspIssuer = null;
      // Unlike the CRL search, the chain scan starts at index 0, and a matching chain candidate is
      // used as is rather than rebuilt.
      if (certificates.Count > 1)
      {
        Certificate[] chain = issuer._uhe();
        for (int k = 0; k < chain.Length; k++)
        {
          Certificate candidate = chain[k];
          String subjectName = _kUB(candidate._off());
          if (issuerName.Equals(subjectName))
          {
            ocspIssuer = candidate;
            break;
          }
        }
      }

      if (ocspIssuer == null && !ByteArrayUtil._w4h(extraCerts))
      {
        string[] items = SplitCertificateChain(extraCerts);
        for (int i = 0; i < items.Length; i++)
        {
          Certificate trusted = new Certificate(7, items[i], "", "*");
          String trustedName = _kUB(trusted._off());
          if (issuerName.Equals(trustedName))
          {
            ocspIssuer = trusted;
            break;
          }
        }
      }

      // As a last resort, the certificate at the CA issuers URL is downloaded and loaded; an empty
      // reply counts as a failure.
      if (ocspIssuer == null && issuerUrl.Length > 0)
      {
        byte[] issuerData = TaskRunner._uJE<byte[]>(ReadKeyBytesAsync(issuerUrl, null, null));
        if (issuerData == null || issuerData.Length == 0)
        {
          if (throwOnError)
            throw (new HandshakeException(280, "Failed to get the Issuer from the url: " + issuerUrl));
          return false;
        }
        ocspIssuer = new Certificate(7, issuerData, "", "*");
      }

      // Reached when no source produced a signer; this throws regardless of throwOnError.
      if (ocspIssuer == null)
        throw (new HandshakeException(280, "Failed to find the Issuer of the certificate: " + certificate._off()));

      // The request is built from the _6Pc() data of the signer and of the checked certificate and
      // then encoded, and the same object is kept to parse the reply at ParseResponse.
      OcspRequest request = new OcspRequest();
      request.SetIssuerCertificate(ocspIssuer._6Pc());
      request.AddSerialNumber(certificate._6Pc());

      byte[] requestData = request.EncodeRequest();

      // Headers travel as a flat list of a name followed by its value, here one Content-Type pair
      // that marks the body as an OCSP request.
      ObjectList headers = new ObjectList();
      headers.Add("Content-Type");
      headers.Add("application/ocsp-request");

      byte[] responseData = TaskRunner._uJE<byte[]>(ReadKeyBytesAsync(ocspUrl, headers, requestData));
      if (responseData == null || responseData.Length == 0)
      {
        if (throwOnError)
          throw (new HandshakeException(280, "Failed to get a valid response from the OCSP server: " + ocspUrl));
        return false;
      }

      request.ParseResponse(responseData);

      // Exactly one single response is expected because the request carries one serial; zero or
      // several throw even with throwOnError false. Status 1 throws with the revocation time and
      // reason, status 2 throws as unknown, and status 0 falls through to true.
      ObjectList responses = request.GetSingleResponses();
      if (responses.Count != 1)
        throw (new HandshakeException(280, "OCSP response doesn't match request"));

      SingleResponse response = (SingleResponse)responses[0];
      if (response.status != 0)
      {
        if (response.status == 1)
          throw (new HandshakeException(280, "The certificate was revoked. The revocation date is: " + response.revocationTime + ". Reason: " + response.revocationReason));
        else if (response.status == 2)
          throw (new HandshakeException(280, "Unknown certificate"));
      }

      return true;
    }

    // OCSP Check Result: 
    //  True: Good
    public static async System.Threading.Tasks.Task<bool> CheckOcspAsync(Certificate certificate, Certificate issuer, ObjectList certificates, String extraCerts, bool throwOnError)
    {
      // Same steps as CheckOcsp, with both the issuer download and the OCSP exchange awaited
      // rather than run through TaskRunner._uJE.
      ObjectList accessInfo = certificate._NfD();
      if (accessInfo.Count == 0)
      {
        if (throwOnError)
          throw (new HandshakeException(280, "OCSP check failed: OCSP is not supported by the certificate."));
        return false;
      }

      String ocspUrl = "";
      String issuerUrl = "";
      for (int j = 0; j < accessInfo.Count; j += 2)
      {
        String oid = (String)accessInfo[j];
        AccessDescription description = (AccessDescription)accessInfo[j + 1];

        if (oid.Equals("1.3.6.1.5.5.7.48.1")) // OCSP URL
        {
          if (description._imd.StartsWith("http://", StringComparison.Ordinal) || description._imd.StartsWith("https://", StringComparison.Ordinal))
          {
            ocspUrl = description._imd;
            if (ocspUrl.Length > 0 && issuerUrl.Length > 0)
              break;
          }
        }

        if (oid.Equals("1.3.6.1.5.5.7.48.2")) // CA Issuers
        {
          if (description._imd.StartsWith("http://", StringComparison.Ordinal) || description._imd.StartsWith("https://", StringComparison.Ordinal))
          {
            issuerUrl = description._imd;
            if (ocspUrl.Length > 0 && issuerUrl.Length > 0)
              break;
          }
        }
      }

      if (ocspUrl.Length == 0) // no OCSP url
      {
        if (throwOnError)
          throw (new HandshakeException(280, "OCSP check failed: OCSP is not supported by the certificate."));
        return false;
      }

      String issuerName = _kUB(certificate._Roc());

      Certificate ocspIssuer = null;
      if (certificates.Count > 1)
      {
        Certificate[] chain = issuer._uhe();
        for (int k = 0; k < chain.Length; k++)
        {
          Certificate candidate = chain[k];
          String subjectName = _kUB(candidate._off());
          if (issuerName.Equals(subjectName))
          {
            ocspIssuer = candidate;
            break;
          }
        }
      }

      if (ocspIssuer == null && !ByteArrayUtil._w4h(extraCerts))
      {
        string[] items = SplitCertificateChain(extraCerts);
        for (int i = 0; i < items.Length; i++)
        {
          Certificate trusted = new Certificate(7, items[i], "", "*");
          String trustedName = _kUB(trusted._off());
          if (issuerName.Equals(trustedName))
          {
            ocspIssuer = trusted;
            break;
          }
        }
      }

      if (ocspIssuer == null && issuerUrl.Length > 0)
      {
        byte[] issuerData = await ReadKeyBytesAsync(issuerUrl, null, null);
        if (issuerData == null || issuerData.Length == 0)
        {
          if (throwOnError)
            throw (new HandshakeException(280, "Failed to get the Issuer from the url: " + issuerUrl));
          return false;
        }
        ocspIssuer = new Certificate(7, issuerData, "", "*");
      }

      if (ocspIssuer == null)
        throw (new HandshakeException(280, "Failed to find the Issuer of the certificate: " + certificate._off()));

      OcspRequest request = new OcspRequest();
      request.SetIssuerCertificate(ocspIssuer._6Pc());
      request.AddSerialNumber(certificate._6Pc());

      byte[] requestData = request.EncodeRequest();

      ObjectList headers = new ObjectList();
      headers.Add("Content-Type");
      headers.Add("application/ocsp-request");

      byte[] responseData = await ReadKeyBytesAsync(ocspUrl, headers, requestData);
      if (responseData == null || responseData.Length == 0)
      {
        if (throwOnError)
          throw (new HandshakeException(280, "Failed to get a valid response from the OCSP server: " + ocspUrl));
        return false;
      }

      request.ParseResponse(responseData);

      ObjectList responses = request.GetSingleResponses();
      if (responses.Count != 1)
        throw (new HandshakeException(280, "OCSP response doesn't match request"));

      SingleResponse response = (SingleResponse)responses[0];
      if (response.status != 0)
      {
        if (response.status == 1)
          throw (new HandshakeException(280, "The certificate was revoked. The revocation date is: " + response.revocationTime + ". Reason: " + response.revocationReason));
        else if (response.status == 2)
          throw (new HandshakeException(280, "Unknown certificate"));
      }

      return true;
    }

    public static string DescribeChainStatus(int status)
    {
      string message = "";
      // Bit value 1 adds the expiry message and bit value 32 adds the untrusted-root message,
      // joined by CRLF. For example, 33 yields both lines, 32 yields only the root line, and 0
      // yields an empty string.
      if ((status & 1) == 1)
        message += "The certificate or one of the certificates in the certificate chain has expired.";

      if ((status & 32) == 32)
      {
        if (message.Length > 0)
          message += "\r\n";
        message += "The certificate or certificate chain is based on an untrusted root.";
      }

      return message;
    }

    public static void SortCertificates(ObjectList entries)
    {
      // original keeps each entry in its starting order, and links holds each entry's _CcG in the
      // same order. After OrderChain reorders links, each original entry is passed to entries._Ob
      // together with the index its link now has, found by IndexOf.
      ObjectList original = new ObjectList();
      ObjectList links = new ObjectList();
      for (int i = 0; i < entries.Count; i++)
      {
        links.Add(((SortEntry)entries[i])._CcG);
        original.Add(entries[i]);
      }
      OrderChain(links);
      for (int j = 0; j < entries.Count; j++)
      {
        int position = links.IndexOf(((SortEntry)original[j])._CcG);
        entries._Ob(original[j], position);
      }
    }

    public static void OrderChain(ObjectList links)
    {
      // Zero or one link is already in order. Otherwise the first link seeds sortedList, and the
      // first loop takes links whose issuer name equals the current link's subject name, passing
      // each to sortedList._WSg with position 0. The second loop starts from sortedList's last
      // item and appends links whose subject name equals the current link's issuer name.
      if (links.Count <= 1)
        return;

      ObjectList sortedList = new ObjectList();

      ChainLink current = (ChainLink)links[0];
      links._Nif(0);
      sortedList.Add(current);
      while (true)
      {
        ChainLink child = FindChainLink(current, links, true);
        if (child == null)
        {
          break;
        }
        else
        {
          current = child;
          sortedList._WSg(current, 0);
          links.Remove(child);
        }
      }

      current = (ChainLink)sortedList[sortedList.Count-1];
      while (true)
      {
        ChainLink parent = FindChainLink(current, links, false);
        if (parent == null)
        {
          break;
        }
        else
        {
          current = parent;
          sortedList.Add(current);
          links.Remove(parent);
        }
      }

      // Links that joined neither walk are appended in their remaining order, so none is dropped.
      // links is then cleared and refilled, so the caller's own list object holds the result.
      for (int i = 0; i < links.Count; i++)
      {
        sortedList.Add(links[i]);
      }

      links.Clear();

      for (int i = 0; i < sortedList.Count; i++)
      {
        links.Add(sortedList[i]);
      }
    }

    private static ChainLink FindChainLink(ChainLink cert, ObjectList candidates, bool findChild)
    {
      // Both names come from _vIh applied to the _HRe value under _lrC and _8FH, and names are
      // compared with ordinal Equals. With findChild true the method looks for a candidate whose
      // issuerName equals this link's subjectName; with false, for one whose subjectName equals
      // this link's issuerName. The first match in list order is taken out of candidates with _Nif
      // before being returned, and null means no match. For example, a link with subject B finds
      // as its child the first candidate issued by B.
      string issuerName = _vIh(cert._FfA._ykg._lrC._HRe);
      string subjectName = _vIh(cert._FfA._ykg._8FH._HRe);

      if (findChild)
      {
        for (int i = 0; i < candidates.Count; i++)
        {
          ChainLink candidate = (ChainLink)candidates[i];
          string candidateName = _vIh(candidate._FfA._ykg._lrC._HRe);
          if (subjectName.Equals(candidateName))
          {
            candidates._Nif(i);
            return candidate;
          }
        }
      }
      else
      {
        for (int i = 0; i < candidates.Count; i++)
        {
          ChainLink candidate = (ChainLink)candidates[i];
          string candidateName = _vIh(candidate._FfA._ykg._8FH._HRe);
          if (issuerName.Equals(candidateName))
          {
            candidates._Nif(i);
            return candidate;
          }
        }
      }

      return null;
    }
  }
}
