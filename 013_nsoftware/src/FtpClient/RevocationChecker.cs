/*
 * Checks a server certificate for an FTP connection: its validity period, chain trust, OCSP and
 * CRL revocation, host name and signature algorithm, folding the outcome into one status code plus
 * a message. VerifyChainAsync is the entry point and goes through these checks in order. It hands
 * revocation work to CheckOcsp(Async) and CheckCrlAsync, which both use DownloadAsync for HTTP
 * traffic and search the chain and then the caller's extra certificates for an issuer. SortChain
 * and SortChainLinks put a set of chain links into issuer order by matching subject and issuer
 * names, with FindLink as the shared matcher.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace FtpClient
{
    internal sealed partial class RevocationChecker
    {
        public RevocationChecker() { }

        /// <summary>
        /// Returns true only when a single comma-separated "hash-key" entry in allowedAlgorithms
        /// matches both hashName and keyName, because both flags are reset for every entry. Each
        /// side matches either its exact lowercase name or "all". Example: "sha256-rsa, all-ecdsa"
        /// with ("sha1","ecdsa") fails the first entry on the hash, then passes the second through
        /// "all" and "ecdsa", giving true. If the list is empty or has no well-formed entry, the
        /// result is false.
        /// </summary>
        static bool IsAlgorithmAllowed(String allowedAlgorithms, String hashName, String keyName)
        {
            String[] entries = ByteSlicer.Split(allowedAlgorithms, ",", true, true);
            Boolean hashAllowed = false;
            Boolean keyAllowed = false;

            for (int index = 0; index < entries.Length; index++)
            {
                // An entry that does not split into exactly two dash-separated parts is ignored
                // rather than rejected.
                String[] parts = ByteSlicer.Split(entries[index], "-", true, true);
                if (parts.Length != 2)
                    continue;

                // Entries are lowercased with the invariant culture, but hashName and keyName are
                // compared as given, so callers must pass lowercase names.
                String hash = parts[0].Trim().ToLower(CultureInfo.InvariantCulture);
                String key = parts[1].Trim().ToLower(CultureInfo.InvariantCulture);
                hashAllowed = false;
                keyAllowed = false;

                if (!hashAllowed)
                {
                    if (hash.Equals("none") && hash.Equals(hashName)) hashAllowed = true;
                    else if (hash.Equals("md5") && hash.Equals(hashName)) hashAllowed = true;
                    else if (hash.Equals("sha1") && hash.Equals(hashName)) hashAllowed = true;
                    else if (hash.Equals("sha224") && hash.Equals(hashName)) hashAllowed = true;
                    else if (hash.Equals("sha256") && hash.Equals(hashName)) hashAllowed = true;
                    else if (hash.Equals("sha384") && hash.Equals(hashName)) hashAllowed = true;
                    else if (hash.Equals("sha512") && hash.Equals(hashName)) hashAllowed = true;
                    else if (hash.Equals("all")) hashAllowed = true;
                }
                if (!keyAllowed)
                {
                    if (key.Equals("anonymous") && key.Equals(keyName)) keyAllowed = true;
                    else if (key.Equals("rsa") && key.Equals(keyName)) keyAllowed = true;
                    else if (key.Equals("dsa") && key.Equals(keyName)) keyAllowed = true;
                    else if (key.Equals("ecdsa") && key.Equals(keyName)) keyAllowed = true;
                    else if (key.Equals("all")) keyAllowed = true;
                }
                // Stops at the first entry that satisfies both sides; a later entry would
                // otherwise reset the flags.
                if (hashAllowed && keyAllowed)
                    break;
            }

            return hashAllowed && keyAllowed;
        }
        /// <summary>
        /// Builds an OCSP request for certificate and returns true unless the responder says
        /// revoked or unknown, which always throw. A missing OCSP URL or a download failure throws
        /// only when throwOnError is set and returns false otherwise. A missing issuer always
        /// throws. Network calls block through CommandSender.WaitResult.
        /// </summary>
        static public bool CheckOcsp(CertificateHandle2 certificate, CertificateHandle2 chainCertificate, ObjectList chain, String extraCertificates, Boolean throwOnError)
        {
            // The list is read as pairs: an access-method string at even indexes and its
            // AccessLocation at the following odd index.
            ObjectList accessInfo = certificate.GetAuthorityInfoAccess();
            if (accessInfo.Count == 0)
            {
                if (throwOnError)
                    throw new EngineException(280, "OCSP check failed: OCSP is not supported by the certificate.");

                return false;
            }

            String ocspUrl = "";
            String issuerUrl = "";

            for (int index = 0; index < accessInfo.Count; index += 2)
            {
                String method = (String)accessInfo[index];
                AccessLocation location = (AccessLocation)accessInfo[index + 1];
                // Only http and https locations are used. URIs for the first method fill ocspUrl
                // and URIs for the second fill issuerUrl, and a later pair of the same method
                // overwrites an earlier one until both are found.
                if (method.Equals("1.3.6.1.5.5.7.48.1") && (location.Uri.StartsWith("http://", StringComparison.Ordinal) || location.Uri.StartsWith("https://", StringComparison.Ordinal)))
                {
                    ocspUrl = location.Uri;
                }
                else if (method.Equals("1.3.6.1.5.5.7.48.2") && (location.Uri.StartsWith("http://", StringComparison.Ordinal) || location.Uri.StartsWith("https://", StringComparison.Ordinal)))
                {
                    issuerUrl = location.Uri;
                }
                if (ocspUrl.Length > 0 && issuerUrl.Length > 0)
                    break;
            }

            if (ocspUrl.Length == 0)
            {
                if (throwOnError)
                    throw new EngineException(280, "OCSP check failed: OCSP is not supported by the certificate.");
                return false;
            }

            // The issuer is searched for in order: chain certificates, then the caller's extra
            // certificates, then a download from issuerUrl. Names are normalized on both sides so
            // that formatting differences do not prevent a match.
            String issuerName = NormalizeName(certificate.GetIssuer());
            CertificateHandle2 issuer = null;
            // The chain is searched only when it has more than one entry, because with a single
            // entry chainCertificate is just the certificate itself.
            if (chain.Count > 1)
            {
                CertificateHandle2[] candidates = chainCertificate.GetCertificates();
                for (int candidateIndex = 0; candidateIndex < candidates.Length; candidateIndex++)
                {
                    CertificateHandle2 candidate = candidates[candidateIndex];
                    String candidateName = NormalizeName(candidate.GetSubject());
                    if (issuerName.Equals(candidateName))
                    {
                        issuer = candidate;
                        break;
                    }
                }
            }
            if (issuer == null && !ByteSlicer.IsNullOrEmpty(extraCertificates))
            {
                String[] extras = SplitCertificates(extraCertificates);
                for (int extraIndex = 0; extraIndex < extras.Length; extraIndex++)
                {
                    CertificateHandle2 extra = new CertificateHandle2(7, extras[extraIndex], "", "*");
                    String extraName = NormalizeName(extra.GetSubject());
                    if (issuerName.Equals(extraName))
                    {
                        issuer = extra;
                        break;
                    }
                }
            }
            if (issuer == null && issuerUrl.Length > 0)
            {
                // An empty download counts as failure because DownloadAsync returns an empty array
                // instead of throwing.
                byte[] issuerData = CommandSender.WaitResult<byte[]>(DownloadAsync(issuerUrl, null, null));
                if (issuerData == null || issuerData.Length == 0)
                {
                    if (throwOnError)
                        throw new EngineException(280, "Failed to get the Issuer from the url: " + issuerUrl);

                    return false;
                }

                issuer = new CertificateHandle2(7, issuerData, "", "*");
            }

            // This throw ignores throwOnError, so a caller gets an exception even when it asked
            // for a plain false.
            if (issuer == null)
                throw new EngineException(280, "Failed to find the Issuer of the certificate: " + certificate.GetSubject());

            OcspRequestBuilder request = new OcspRequestBuilder();
            request.SetIssuerCertificate(issuer.GetEncoded());
            request.AddCertificate(certificate.GetEncoded());
            byte[] requestData = request.Build();

            ObjectList headers = new ObjectList();
            // Headers are passed as alternating name and value entries, which DownloadAsync reads
            // two at a time.
            headers.Add("Content-Type");
            headers.Add("application/ocsp-request");
            byte[] responseData = CommandSender.WaitResult<byte[]>(DownloadAsync(ocspUrl, headers, requestData));
            if (responseData == null || responseData.Length == 0)
            {
                if (throwOnError)
                    throw new EngineException(280, "Failed to get a valid response from the OCSP server: " + ocspUrl);

                return false;
            }

            request.ParseResponse(responseData);
            ObjectList responses = request.GetSingleResponses();
            // The request carries exactly one certificate, so any other number of single responses
            // is treated as a mismatch.
            if (responses.Count != 1)
                throw new EngineException(280, "OCSP response doesn't match request");

            OcspSingleResponse response = (OcspSingleResponse)responses[0];
            // Status 1 throws with the revocation time and reason and status 2 throws as unknown;
            // every other status falls through to success.
            switch (response.Status)
            {
                case 1:
                    throw new EngineException(280, "The certificate was revoked. The revocation date is: " + response.RevocationTime + ". Reason: " + response.RevocationReason);
                case 2:
                    throw new EngineException(280, "Unknown certificate");
            }

            return true;
        }

        /// <summary>
        /// Fetches url over HTTP and returns the body bytes, following redirects. It sends GET when
        /// body is null and POST with body otherwise. Every exception is swallowed and a non-OK
        /// status skips the read, so the result may be empty or partial; callers treat an empty
        /// array as failure. The response is always closed in the finally block.
        /// </summary>
        static public async Task<byte[]> DownloadAsync(String url, ObjectList headers, byte[] body)
        {
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            MemoryStream result = new MemoryStream();
            try
            {
                try
                {
                    request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = (body == null) ? "GET" : "POST";
                    request.AllowAutoRedirect = true;
                    if (headers != null)
                    {
                        String name = default(String);
                        for (int index = 0; index < headers.Size(); name = null, index += 2)
                        {
                            name = (String)(headers.Get(index));
                            // Content-Type is set through the ContentType property because
                            // WebHeaderCollection rejects it as a restricted header in
                            // Headers.Add.
                            if (ByteSlicer.EqualsIgnoreCase(name, "Content-Type"))
                            {
                                request.ContentType = (String)(headers.Get(index + 1));
                            }
                            else
                            {
                                // Every name other than Content-Type goes into the general header
                                // collection with the value found at the next index.
                                request.Headers.Add((String)(headers.Get(index)), (String)(headers.Get(index + 1)));
                            }
                        }
                    }
                    if (body != null)
                    {
                        // The body has to be written before GetResponseAsync, which sends the
                        // request.
                        System.IO.Stream requestStream = request.GetRequestStream();
                        requestStream.Write(body, 0, body.Length);
                        requestStream = null;
                    }

                    WebResponse webResponse = await request.GetResponseAsync();
                    response = (HttpWebResponse)webResponse;

                    // GetResponseAsync throws for error statuses, and that exception lands in the
                    // empty catch, so only a 200 response ever produces data.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        Stream responseStream = response.GetResponseStream();
                        byte[] buffer = new byte[4096];
                        int count = default(int);
                        // Reads 4096-byte blocks until ReadAsync returns 0, appending each block
                        // to the memory stream.
                        int firstCount = await responseStream.ReadAsync(buffer, 0, buffer.Length); count = firstCount;
                        while (count > 0)
                        {
                            result.Write(buffer, 0, count);
                            int nextCount = await responseStream.ReadAsync(buffer, 0, buffer.Length); count = nextCount;
                        }
                        responseStream = null;
                        buffer = null;
                    }
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                if (response != null)
                    response.Close();
            }

            return result.ToArray();
        }

        /// <summary>
        /// Convenience overload that forwards to the full VerifyChainAsync, passing its arguments
        /// in the order shown, an empty string in the second string slot and trustSystem set to
        /// true.
        /// </summary>
        static public async Task<uint> VerifyChainAsync(CertificateHandle2 certificate, ObjectList chain, String policy, String oid, int flags, String usage, String identity, String[] usages, String[] names, int options)
        {
            uint status = await VerifyChainAsync(certificate, chain, policy, "", oid, flags, usage, identity, usages, names, options, true);
            return status;
        }

        /// <summary>
        /// Runs the checks in order: validity, chain trust, revocation, host name, then signature
        /// algorithm, recording the first failure in status and messages[0]. messages and
        /// errorMessages must have at least one element because index 0 is written. Trust or
        /// revocation failures do not stop the host name check from being skipped, and the
        /// algorithm check runs whatever the status and can replace it with 280.
        /// </summary>
        static public async Task<uint> VerifyChainAsync(CertificateHandle2 certificate, ObjectList chain, String extraCertificates, String allowedUsages, String policyOid, int flags, String serverName, String allowedAlgorithms, String[] errorMessages, String[] messages, int revocationFlags, bool trustSystem = false)
        {
            uint status = HostnameMatcher.StatusOk;
            messages[0] = "OK";
            // Bit 1 of flags turns off the validity-period check; in every other case a nonzero
            // CheckValidity result marks the certificate invalid.
            if ((flags & 1) == 0)
            {
                int validity = certificate.CheckValidity();
                if (validity != 0)
                {
                    messages[0] = "A required certificate is not within its validity period.";
                    status = HostnameMatcher.StatusInvalid;
                }
            }

            String chainText = "";
            Boolean skipLast = false;
            // When the thumbprint of the last chain entry matches one of the comma-separated
            // tokens in allowedUsages, that last entry is left out of the combined chain text.
            if (chain.Count > 0 && !ByteSlicer.IsNullOrEmpty(allowedUsages))
            {
                String[] allowed = ByteSlicer.Tokenize(allowedUsages, ",");
                CertificateHandle2 lastCertificate = new CertificateHandle2(9, (String)(chain[chain.Count - 1]), "", "*");
                for (int allowedIndex = 0; allowedIndex < allowed.Length; allowedIndex++)
                {
                    if (lastCertificate.GetThumbprint().Equals(allowed[allowedIndex]))
                    {
                        skipLast = true;
                        break;
                    }
                }
            }
            // Joins the chain entries with CRLF into one text block. For example, three entries
            // with skipLast set give "c0\r\nc1".
            for (int chainIndex = 0; chainIndex < chain.Count; chainIndex++)
            {
                if (chainIndex == chain.Count - 1 && skipLast)
                {
                    break;
                }
                if (chainText.Length > 0)
                {
                    chainText += "\r\n";
                }
                chainText += (String)chain[chainIndex];
            }
            try
            {
                CaCertificateSource source = new CaCertificateSource();
                source.SetTrustSystem(trustSystem);

                CertificateHandle2 chainCertificate = certificate;
                // A combined chain handle is built only when there are intermediate entries;
                // otherwise the certificate itself is validated as the chain.
                if (chain.Count > 1 && chainText.Length > 0)
                {
                    chainCertificate = new CertificateHandle2(9, chainText, "", certificate.GetSubject());
                }
                // Trust and revocation checks run only when the validity check passed.
                if (status == HostnameMatcher.StatusOk)
                {
                    // The caller's extra certificates are loaded as additional trusted
                    // certificates before chain validation.
                    if (!ByteSlicer.IsNullOrEmpty(extraCertificates))
                    {
                        String[] extras = RevocationChecker.SplitCertificates(extraCertificates);
                        ObjectList trusted = new ObjectList();
                        for (int extraIndex = 0; extraIndex < extras.Length; extraIndex++)
                        {
                            CertificateHandle2 extra = new CertificateHandle2(7, extras[extraIndex], "", "*");
                            trusted.Add(extra);
                        }
                        source.AddTrustedCertificates(trusted);
                        extras = null;
                        trusted = null;
                    }
                    // A nonzero validation result sets the untrusted-root status but does not skip
                    // the revocation checks below.
                    if (source.ValidateChain(chainCertificate, policyOid, flags) != 0)
                    {
                        status = HostnameMatcher.StatusUntrustedRoot;
                        messages[0] = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
                    }
                    try
                    {
                        // revocationFlags bits 4 and 8 turn on OCSP, and bit 8 also makes failure
                        // to check throw. Bits 1 and 2 do the same for CRL. Only exceptions matter
                        // here; the boolean results are discarded.
                        if ((revocationFlags & 4) != 0 || (revocationFlags & 8) != 0)
                        {
                            Boolean ocspRequired = (revocationFlags & 8) != 0;
                            await CheckOcspAsync(certificate, chainCertificate, chain, extraCertificates, ocspRequired);
                        }
                        if ((revocationFlags & 1) != 0 || (revocationFlags & 2) != 0)
                        {
                            Boolean crlRequired = (revocationFlags & 2) != 0;
                            // The server certificate is checked first with startIndex 0. Each
                            // chain entry from index 1 is then checked with its own index as
                            // startIndex, so the issuer search for it begins at that position, and
                            // failure to check is never fatal for these.
                            await CheckCrlAsync(certificate, 0, chainCertificate, chain, extraCertificates, crlRequired);

                            int index = default(int);
                            for (index = 1; index < chain.Count; index++)
                            {
                                CertificateHandle2 chainItem = new CertificateHandle2(9, (String)(chain[index]), "", "*");
                                await CheckCrlAsync(chainItem, index, chainCertificate, chain, extraCertificates, false);
                            }
                            if (!ByteSlicer.IsNullOrEmpty(extraCertificates))
                            {
                                String[] extraList = RevocationChecker.SplitCertificates(extraCertificates);
                                int extraPosition = default(int);
                                // Extra certificates are CRL-checked from position 1, so the first
                                // one in the list is not checked here.
                                for (extraPosition = 1; extraPosition < extraList.Length; extraPosition++)
                                {
                                    CertificateHandle2 extraItem = new CertificateHandle2(9, extraList[extraPosition], "", "*");
                                    await CheckCrlAsync(extraItem, extraPosition, chainCertificate, chain, extraCertificates, false);
                                }
                            }
                        }
                    }
                    catch (EngineException ex)
                    {
                        // A revocation exception supplies both the status code and the message,
                        // replacing any earlier untrusted-root result.
                        status = (UInt32)ex.GetCode();
                        messages[0] = ex.GetMessage();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other exception during trust or revocation work produces status 275, and its
                // text goes to errorMessages instead of messages.
                errorMessages[0] = "Error verifying certificate chain: " + EngineException.GetErrorText(ex);
                status = 275u;
            }
            if (status == HostnameMatcher.StatusOk)
            {
                // The host name is checked only when nothing has failed so far. It passes if
                // serverName is empty or matches the subject or any subject alternative name.
                if (!ByteSlicer.IsNullOrEmpty(serverName) && !HostnameMatcher.MatchesSubject(certificate.GetSubject(), serverName) && !HostnameMatcher.MatchesAltNames(certificate.GetSubjectAltNames(), serverName))
                {
                    status = 275u;
                    messages[0] = "Server name does not match server certificate";
                }
            }

            // Each known algorithm name is mapped to a hash and key pair for IsAlgorithmAllowed,
            // compared case-insensitively. An unknown name returns 280 at once, whatever the
            // earlier status.
            if (!ByteSlicer.IsNullOrEmpty(allowedAlgorithms) && certificate != null && certificate.GetSignatureAlgorithm() != null)
            {
                String algorithm = certificate.GetSignatureAlgorithm().Trim();
                Boolean supported = true;

                if (ByteSlicer.EqualsIgnoreCase(algorithm, "sha1RSA"))
                    supported = RevocationChecker.IsAlgorithmAllowed(allowedAlgorithms, "sha1", "rsa");
                else if (ByteSlicer.EqualsIgnoreCase(algorithm, "DATA_STRUCTURE"))
                    supported = RevocationChecker.IsAlgorithmAllowed(allowedAlgorithms, "sha1", "dsa");
                else if (ByteSlicer.EqualsIgnoreCase(algorithm, "dsa-with-sha256"))
                    supported = RevocationChecker.IsAlgorithmAllowed(allowedAlgorithms, "sha256", "dsa");
                else if (ByteSlicer.EqualsIgnoreCase(algorithm, "RSA_MD5"))
                    supported = RevocationChecker.IsAlgorithmAllowed(allowedAlgorithms, "md5", "rsa");
                else if (ByteSlicer.EqualsIgnoreCase(algorithm, "RSA_MD5RSA"))
                    supported = RevocationChecker.IsAlgorithmAllowed(allowedAlgorithms, "md5", "rsa");
                else if (ByteSlicer.EqualsIgnoreCase(algorithm, "RSA_SHA1RSA"))
                    supported = RevocationChecker.IsAlgorithmAllowed(allowedAlgorithms, "sha1", "rsa");
                else if (ByteSlicer.EqualsIgnoreCase(algorithm, "RSA_SHA256RSA"))
                    supported = RevocationChecker.IsAlgorithmAllowed(allowedAlgorithms, "sha256", "rsa");
                else if (ByteSlicer.EqualsIgnoreCase(algorithm, "RSA_SHA384RSA"))
                    supported = RevocationChecker.IsAlgorithmAllowed(allowedAlgorithms, "sha384", "rsa");
                else if (ByteSlicer.EqualsIgnoreCase(algorithm, "RSA_SHA512RSA"))
                    supported = RevocationChecker.IsAlgorithmAllowed(allowedAlgorithms, "sha512", "rsa");
                else if (ByteSlicer.EqualsIgnoreCase(algorithm, "RSA_SHA224RSA"))
                    supported = RevocationChecker.IsAlgorithmAllowed(allowedAlgorithms, "sha224", "rsa");
                else if (ByteSlicer.EqualsIgnoreCase(algorithm, "ECDSA_SHA1"))
                    supported = RevocationChecker.IsAlgorithmAllowed(allowedAlgorithms, "sha1", "ecdsa");
                else if (ByteSlicer.EqualsIgnoreCase(algorithm, "ECDSA_SHA224"))
                    supported = RevocationChecker.IsAlgorithmAllowed(allowedAlgorithms, "sha224", "ecdsa");
                else if (ByteSlicer.EqualsIgnoreCase(algorithm, "ECDSA_SHA256"))
                    supported = RevocationChecker.IsAlgorithmAllowed(allowedAlgorithms, "sha256", "ecdsa");
                else if (ByteSlicer.EqualsIgnoreCase(algorithm, "ECDSA_SHA384"))
                    supported = RevocationChecker.IsAlgorithmAllowed(allowedAlgorithms, "sha384", "ecdsa");
                else if (ByteSlicer.EqualsIgnoreCase(algorithm, "ECDSA_SHA512"))
                    supported = RevocationChecker.IsAlgorithmAllowed(allowedAlgorithms, "sha512", "ecdsa");
                else
                {
                    messages[0] = "Unrecognized server certificate signature algorithm (" + algorithm + ").";
                    return 280;
                }

                if (!supported)
                {
                    messages[0] = "Unsupported certificate signature algorithm (" + algorithm + "). Supported signature algorithms: " + allowedAlgorithms;
                    return 280;
                }

                algorithm = null;
            }

            return status;
        }

        /// <summary>
        /// Checks certificate against every http or https CRL distribution point and throws if its
        /// serial number is listed. It returns true when nothing is revoked, including when no
        /// point uses HTTP. A missing distribution point, a failed download or an unknown CRL
        /// issuer throws only with throwOnError. A signature mismatch or a revoked serial always
        /// throws.
        /// </summary>
        static public async Task<bool> CheckCrlAsync(CertificateHandle2 certificate, int startIndex, CertificateHandle2 parentCert, ObjectList chain, String crlUrlList, bool throwOnError)
        {
            ObjectList distributionPoints = certificate.GetCrlDistributionPoints();

            if (distributionPoints.Count == 0)
            {
                if (throwOnError)
                    throw new EngineException(280, "CRL check failed: CRL is not supported by the certificate.");

                return false;
            }
            for (int pointIndex = 0; pointIndex < distributionPoints.Count; pointIndex++)
            {
                // Non-HTTP distribution points are skipped silently, so they never cause failure.
                String crlUrl = ((String)distributionPoints[pointIndex]).Trim();
                if (crlUrl.StartsWith("http://", StringComparison.Ordinal) || crlUrl.StartsWith("https://", StringComparison.Ordinal))
                {
                    CrlRecord crl = new CrlRecord();
                    byte[] crlData = await RevocationChecker.DownloadAsync(crlUrl, null, null);
                    if (crlData == null || crlData.Length == 0)
                    {
                        if (throwOnError)
                            throw new EngineException(280, "Failed to get a valid response from the CRL server: " + crlUrl);

                        return false;
                    }
                    // The CRL is parsed before the issuer search because the search compares
                    // candidates against crl.Issuer.
                    crl.Parse(crlData);
                    CertificateHandle2 crlIssuer = null;
                    if (chain.Count > 1)
                    {
                        CertificateHandle2[] candidates = parentCert.GetCertificates();
                        // Chain candidates are searched starting at startIndex, which lets the
                        // caller skip entries earlier than the certificate being checked.
                        for (int candidateIndex = startIndex; candidateIndex < candidates.Length; candidateIndex++)
                        {
                            CertificateHandle2 candidate = candidates[candidateIndex];
                            String candidateName = RevocationChecker.NormalizeName(candidate.GetSubject());
                            if (crl.Issuer.Equals(candidateName))
                            {
                                // The matching candidate is rebuilt from its encoded data as a
                                // standalone handle for signature verification.
                                crlIssuer = new CertificateHandle2(7, candidate.GetEncodedData(), "", "*");
                                break;
                            }
                        }
                    }
                    if (crlIssuer == null && !ByteSlicer.IsNullOrEmpty(crlUrlList))
                    {
                        // crlUrlList is split with SplitCertificates and each part is loaded as a
                        // certificate, the same way extra certificates are handled elsewhere.
                        String[] extras = RevocationChecker.SplitCertificates(crlUrlList);
                        for (int extraIndex = 0; extraIndex < extras.Length; extraIndex++)
                        {
                            CertificateHandle2 extra = new CertificateHandle2(7, extras[extraIndex], "", "*");
                            String extraName = RevocationChecker.NormalizeName(extra.GetSubject());
                            if (crl.Issuer.Equals(extraName))
                            {
                                crlIssuer = extra;
                                break;
                            }
                        }
                    }
                    if (crlIssuer == null)
                    {
                        if (throwOnError)
                            throw new EngineException(280, "Failed to find the Issuer of the CRL: " + crlUrl);

                        return false;
                    }
                    // The signed portion of the CRL is verified against the found issuer before
                    // any serial in it is trusted.
                    if (!RevocationChecker.VerifySignature(crl.TbsData, crl.SignatureAlgorithm, crl.Signature, crlIssuer))
                    {
                        throw new EngineException(280, "Server CRL cert signature mismatched.");
                    }
                    if (crl.RevokedSerials.Count > 0)
                    {
                        // The hex serial number is turned into bytes and compared byte for byte
                        // with each revoked serial. RevocationDates is read at the same index, so
                        // the two lists must stay parallel.
                        byte[] serial = ByteSlicer.HexToBytes(certificate.GetSerialNumber());

                        for (int revokedIndex = 0; revokedIndex < crl.RevokedSerials.Count; revokedIndex++)
                        {
                            if (RevocationChecker.BytesEqual((byte[])crl.RevokedSerials[revokedIndex], serial))
                            {
                                throw new EngineException(280, "The certificate was revoked. The revocation date is: " + crl.RevocationDates[revokedIndex]);
                            }
                        }
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Reorders entries in place to follow the order that SortChainLinks gives their Link
        /// values. It keeps an untouched copy, sorts the links, then stores each original entry at
        /// the position its link ended up in. Two entries that share the same Link object would
        /// both resolve to the same position through IndexOf.
        /// </summary>
        static public void SortChain(ObjectList entries)
        {
            ObjectList originals = new ObjectList();
            ObjectList links = new ObjectList();

            for (int i = 0; i < entries.Count; i++)
            {
                links.Add(((ChainEntry)entries[i]).Link);
                originals.Add(entries[i]);
            }

            SortChainLinks(links);

            for (int i = 0; i < entries.Count; i++)
            {
                int position = links.IndexOf(((ChainEntry)originals[i]).Link);
                entries.SetAt(originals[i], position);
            }
        }
        /// <summary>
        /// Sorts links in place into a run going from the leaf toward the root. It starts at the
        /// first link, prepends every child, meaning a link issued by the current one, and then
        /// appends every parent of the starting link. Links that do not connect are kept at the end
        /// in their existing order. Example: [B, Leaf, Root], where Leaf is issued by B and B by
        /// Root, gives sorted [B], then [Leaf, B], then [Leaf, B, Root].
        /// </summary>
        static public void SortChainLinks(ObjectList links)
        {
            if (links.Count <= 1)
            {
                return;
            }

            ObjectList sorted = new ObjectList();
            ChainLink current = (ChainLink)(links[0]);
            links.RemoveAt(0);
            sorted.Add(current);

            while (true)
            {
                ChainLink child = FindLink(current, links, true);
                if (child != null)
                {
                    current = child;
                    sorted.InsertAt(current, 0);
                    links.Remove(child);
                }
                else
                    break;
            }

            // The last element is still the starting link, because children were only ever
            // inserted at the front.
            current = (ChainLink)sorted[sorted.Count - 1];

            while (true)
            {
                ChainLink parent = FindLink(current, links, false);
                if (parent != null)
                {
                    current = parent;
                    sorted.Add(current);
                    links.Remove(parent);
                }
                else
                    break;
            }

            for (int remainingIndex = 0; remainingIndex < links.Count; remainingIndex++)
                sorted.Add(links[remainingIndex]);

            // The sorted result is copied back into the caller's list instead of returning a new
            // one; SortChain relies on this.
            links.Clear();
            for (int sortedIndex = 0; sortedIndex < sorted.Count; sortedIndex++)
                links.Add(sorted[sortedIndex]);
        }
        /// <summary>
        /// Finds the first link in links whose issuer equals this link's subject (findChild) or
        /// whose subject equals this link's issuer, and removes it from links before returning it.
        /// It returns null when none matches. Names are compared after FormatName, so both sides
        /// use the same format.
        /// </summary>
        static ChainLink FindLink(ChainLink link, ObjectList links, Boolean findChild)
        {
            String issuer = FormatName(link.Certificate.Tbs.Issuer.Value);
            String subject = FormatName(link.Certificate.Tbs.Subject.Value);

            if (findChild)
            {
                for (int index = 0; index < links.Count; index++)
                {
                    ChainLink candidate = (ChainLink)(links[index]);
                    String candidateIssuer = FormatName(candidate.Certificate.Tbs.Issuer.Value);
                    if (subject.Equals(candidateIssuer))
                    {
                        links.RemoveAt(index);
                        return candidate;
                    }
                }
            }
            else
            {
                for (int index = 0; index < links.Count; index++)
                {
                    ChainLink candidate = (ChainLink)links[index];
                    String candidateSubject = FormatName(candidate.Certificate.Tbs.Subject.Value);
                    if (issuer.Equals(candidateSubject))
                    {
                        links.RemoveAt(index);
                        return candidate;
                    }
                }
            }

            return null;
        }
    }
}
