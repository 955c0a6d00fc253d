using System;

namespace Records
{
    internal sealed class CertificateChainValidator
    {
        /// <summary>
        /// trustedIntermediateCerts
        /// </summary>
        private System.Collections.Generic.List<Certificate2> GetIntermediateCertificates()
        {
            // Loads only when an intermediate source is configured and nothing is cached. The list
            // combines the configured certificates with system intermediates, with
            // includeSystemRoots passed through, and then drops excluded entries. With an empty
            // source it returns whatever is cached, which is null after SetIntermediateFilePath or
            // SetExcludedSubjects.
            if (intermediateCertificates == null && !ByteArrayHelper.IsNullOrEmpty(trustedIntermediateCerts))
            {
                intermediateCertificates = CertificateHelper.LoadCertificates(trustedIntermediateCerts);
                intermediateCertificates.AddRange(CertificateHelper.GetSystemIntermediateCertificates(includeSystemRoots));
                RemoveExcluded(intermediateCertificates, excludedCerts);
            }
            return intermediateCertificates;
        }

        /// <summary>
        /// trustedCACerts
        /// </summary>
        public void SetRootFilePath(string value)
        {
            // Clearing the cache makes GetTrustedCaCertificates reload from the new value on its
            // next call.
            trustedCaCerts = value;
            caCertificates = null;
        }

        /// <summary>
        /// trustedCACerts
        /// </summary>
        private System.Collections.Generic.List<Certificate2> GetTrustedCaCertificates()
        {
            // Follows the same lazy pattern as the intermediate list, but without system
            // certificates. It returns null when no CA source is set, and IsTrustedRoot treats
            // that as having no configured CAs.
            if (caCertificates == null && !ByteArrayHelper.IsNullOrEmpty(trustedCaCerts))
            {
                caCertificates = CertificateHelper.LoadCertificates(trustedCaCerts);
                RemoveExcluded(caCertificates, excludedCerts);
            }
            return caCertificates;
        }

        /// <summary>
        /// trustedIntermediateCerts
        /// </summary>
        public void SetIntermediateFilePath(string value)
        {
            trustedIntermediateCerts = value;
            intermediateCertificates = null;
        }

        /// <summary>
        /// trustedCertsExclude
        /// </summary>
        public void SetExcludedSubjects(string value)
        {
            // Exclusions are applied while each cached list is built, so all three caches must be
            // rebuilt before a new exclusion list takes effect.
            excludedCerts = value;
            caCertificates = null;
            intermediateCertificates = null;
            systemCertificates = null;
        }

        /// <summary>
        /// trustedSystemCerts - use the getter so that certs are only fetched when required.
        /// </summary>
        public System.Collections.Generic.List<Certificate2> GetSystemRootCertificates()
        {
            // Loads regardless of whether a store name was set; the result stays cached until
            // SetSystemRootStoreName, SetIncludeSystemRoots or SetExcludedSubjects clears it.
            if (systemCertificates == null)
            {
                systemCertificates = CertificateHelper.GetSystemRootCertificates(systemStoreName, includeSystemRoots);
                RemoveExcluded(systemCertificates, excludedCerts);
            }
            return systemCertificates;
        }

        /// <summary>
        /// trustedSystemCertsLocation
        /// </summary>
        public void SetSystemRootStoreName(string value)
        {
            systemStoreName = value;
            systemCertificates = null;
        }

        /// <summary>
        /// trustedSystemCertsLocationRequired
        /// </summary>
        public void SetIncludeSystemRoots(bool value)
        {
            includeSystemRoots = value;
            systemCertificates = null;
        }

        /// <summary>
        /// Verification failure flags to ignore
        /// </summary>
        public void SetVerificationFlags(int value)
        {
            // ValidateChain reads only two bits here: bit 1 clears the expiry result, and bit 16
            // clears the untrusted-root result when the last certificate is self-signed.
            this.verificationFlags = value;
        }

        /// <summary>
        /// revocationCheckAtTime
        /// </summary>
        public void SetValidationTime(string value)
        {
            // An empty value skips the atTime comparison in revocation checks and allows the
            // native verifier branch in ValidateChain. A non-empty value is passed to
            // CheckValidity and is parsed with DateHelper.Parse when a revocation entry is found.
            this.validationTime = value;
        }

        /// <summary>
        /// revocationCheckScope
        /// </summary>
        public void SetRevocationMode(int value)
        {
            // 0 disables revocation checking. 1 to 7 select fixed CRL/OCSP strategies in
            // CheckRevocation, and any other value is read as bits 256/512 (CRL) and 1024/2048
            // (OCSP).
            this.revocationMode = value;
        }

        /// <summary>
        /// useNativeVerifier
        /// </summary>
        public void SetUseNativeVerifier(bool value)
        {
            // Read only on Windows, and only when ValidateChain reaches its native verification
            // branch.
            this.useNativeVerifier = value;
        }

        /// <summary>
        /// Verifies the certificate and its chain.
        /// </summary>
        public uint VerifyCertificate(Certificate2 certificate, string[] errors, string[] messages)
        {
            // errors and messages must each have at least one slot. flags is a one-element
            // accumulator whose final value is not returned, and passing null means no
            // per-certificate flags are collected.
            uint status = ChainStatusCodes.Ok;
            try
            {
                int[] flags = new int[1];
                System.Collections.Generic.List<Certificate2> chain = BuildChain(certificate);
                status = ValidateChain(chain, flags, messages, null);
            }
            catch (System.Exception error)
            {
                // Any exception from building or validating ends here with status 275; in that
                // case messages[0] keeps whatever it held before.
                errors[0] = "Error verifying certificate chain: " + EngineException.GetErrorMessage(error);
                status = 275;
            }

            return status;
        }

        /// <summary>
        /// Builds and returns the certificate chain for cert
        /// </summary>
        public System.Collections.Generic.List<Certificate2> BuildChain(Certificate2 certificate)
        {
            System.Collections.Generic.List<Certificate2> chain = new System.Collections.Generic.List<Certificate2>();
            Certificate2[] certificates = certificate.GetCertificates();
            for (int index = 0; index < certificates.Length; index++)
            {
                // Each chain entry is a new Certificate2 built from the encoded bytes of the
                // certificate's own chain.
                chain.Add(new Certificate2(certificates[index].GetEncoded()));
            }

            // Exclusions also apply to the certificate's own chain, so an excluded leaf or
            // intermediate is dropped before any issuers are added. If every entry is dropped and
            // nothing is added, ValidateChain throws on the empty list and VerifyCertificate
            // reports 275.
            RemoveExcluded(chain, excludedCerts);

            // include system and user CA certs
            bool hasTrustedRoot = false;

            // Intermediates are added before CAs, and only the return value of the CA step feeds
            // hasTrustedRoot.
            if (!ByteArrayHelper.IsNullOrEmpty(trustedIntermediateCerts))
            {
                // Add the trusted intermediate certs to the cert chain before using the system certificates.
                CertificateHelper.AddIssuers(chain, GetIntermediateCertificates());
            }

            if (!ByteArrayHelper.IsNullOrEmpty(trustedCaCerts))
            {
                // Add the trusted CA certs to the cert chain before using the system certificates.
                hasTrustedRoot = CertificateHelper.AddIssuers(chain, GetTrustedCaCertificates());
            }

            // With no CA source configured, hasTrustedRoot stays false, so the system roots are
            // always added while searchSystemTrustStore is on.
            if (searchSystemTrustStore && !hasTrustedRoot)
            {
                // Add the system certificates to the chain. The certs are retrieved only when required.
                // If a user defined root is present, the system certs are not required.
                CertificateHelper.AddIssuers(chain, GetSystemRootCertificates());
            }

            return chain;
        }

        /// <summary>
        /// Verifies the certificate chain.
        /// Returns errors as bitwise flags to give the user the opportunity to ignore certain errors in case a trusted and a revoked certificate belong to the same chain.
        /// </summary>
        public uint ValidateChain(System.Collections.Generic.List<Certificate2> chain, int[] flags, string[] messages, int[] certificateFlags)
        {
            uint status = ChainStatusCodes.Ok;
            // examineFullChain defaults to false, so the chain is normally cut right after the
            // first trusted certificate. Example: for [leaf, intermediate, root, extra] with root
            // trusted, only the first three are checked, and root becomes the last element for the
            // trust test below. If nothing is trusted, the whole chain is kept.
            if (!examineFullChain)
            {
                // Only examine up to the first trusted certificate in the list of certificates
                // so that the verify result can be that another source is responsible for this.
                System.Collections.Generic.List<Certificate2> examined = new System.Collections.Generic.List<Certificate2>();
                for (int index = 0; index < chain.Count; index++)
                {
                    examined.Add(chain[index]);
                    if (IsTrustedRoot(chain[index]))
                    {
                        break;
                    }
                }

                chain = examined;
            }

            // Expiry is tested on every examined certificate against validationTime and sets
            // global bit 1 and per-certificate bit 2. When certificateFlags is given, it must have
            // at least chain.Count entries.
            for (int index = 0; index < chain.Count; index++)
            {
                // Determine if the certificate is expired:
                if (chain[index].CheckValidity(this.validationTime) != 0)
                {
                    flags[0] |= 1;
                    if (certificateFlags != null) certificateFlags[index] |= 2;
                }
            }

            // Issuer certificates must be allowed to sign certificates:
            if (verifyKeyUsage)
            {
                // Starts at index 1 because only issuers are checked; the leaf at index 0 need not
                // be a CA. A non-CA issuer sets bit 1024, and a missing certificate-signing usage
                // sets bit 16. Both mark that issuer with per-certificate bit 8.
                for (int index = 1; index < chain.Count; index++)
                {
                    Certificate2 issuer = chain[index];

                    // certificate must have a basic constraints extension, and the cA field must be TRUE
                    if (!issuer.GetBasicConstraints().IsCA)
                    {
                        flags[0] |= 1024;
                        if (certificateFlags != null) certificateFlags[index] |= 8;
                    }

                    // key usage must indicate that the public key may be used for certificate signing.
                    if (!issuer.GetKeyUsage().Contains("Certificate Signing"))
                    {
                        flags[0] |= 16;
                        if (certificateFlags != null) certificateFlags[index] |= 8;
                    }
                }
            }

            // Check the issuer name of the first certificate against the expected issuer subject name.
            if (!ByteArrayHelper.IsNullOrEmpty(expectedIssuerName))
            {
                // Each comma-separated expected field is looked up among the fields of the leaf's
                // issuer DN, so field order does not matter. Example: expected "O=test,OU=unit
                // test" against issuer "CN=ca,O=test" finds O=test but not OU=unit test, which
                // sets bit 16. Several misses set the same bit, so one miss and many misses give
                // the same result.
                string[] expectedFields = ByteArrayHelper.Split(expectedIssuerName, ",");
                string[] issuerFields = ByteArrayHelper.Split(chain[0].GetIssuerDn(), ",");
                // split the fields in a generic dn, such as O=test,OU=unit test.
                for (int index = 0; index < expectedFields.Length; index++)
                {
                    object[] fields = issuerFields;
                    if (!ByteArrayHelper.Contains(fields, expectedFields[index]))
                    {
                        flags[0] |= 16;
                        if (certificateFlags != null) certificateFlags[0] |= 8;
                    }
                }
            }

            // The last certificate in the chain must be a trusted root.
            bool trusted = IsTrustedRoot(chain[chain.Count - 1]);
            // The last examined element decides trust; after the cut above, this is the first
            // trusted certificate if one was found. An untrusted end sets bit 32 and
            // per-certificate bit 4.
            if (!trusted)
            {
                flags[0] |= 32;
                if (certificateFlags != null) certificateFlags[chain.Count - 1] |= 4;
            }

            // The native verifiers run only for an untrusted chain, with the system store enabled
            // and no fixed validation time. Their result replaces flags[0] outright, discarding
            // every bit set so far, including expiry.
            if (searchSystemTrustStore && !trusted && ByteArrayHelper.IsNullOrEmpty(validationTime))
            {
                if (ComponentSettings.IsWindows() && this.useNativeVerifier)
                {
                    int result = 0;
                    int extra = 0;
                    CertificateHelper.VerifyNative(chain[chain.Count - 1].GetHandle(), ref result, ref extra);
                    flags[0] = result;
                }
                else if (CertificateHelper.IsNativeVerifierAvailable())
                {
                    // The encoded chain is passed in chain order. Results 1 and 4 clear all flags;
                    // any other result becomes the flag set and goes through the ignore and status
                    // logic below.
                    byte[][] encoded = new byte[chain.Count][];
                    for (int index = 0; index < chain.Count; index++)
                    {
                        encoded[index] = chain[index].GetEncoded();
                    }

                    int result = CertificateHelper.VerifyChainNative(encoded);

                    switch (result)
                    {
                        case 1:
                        case 4:
                            flags[0] = 0;
                            break;
                        default:
                            flags[0] = result;
                            break;
                    }
                }
            }

            // These types of errors in the chain can be ignored by the user:
            if ((verificationFlags & 1) != 0)
            {
                flags[0] &= ~1;
                if (certificateFlags != null)
                {
                    for (int index = 0; index < certificateFlags.Length; index++) certificateFlags[index] &= ~2;
                }
            }

            // verificationFlags bit 16 clears flag bit 32, not 16, and does so only when the
            // examined chain ends in a self-signed certificate. An untrusted chain ending in a
            // non-self-signed certificate stays untrusted.
            if ((verificationFlags & 16) != 0 && chain[chain.Count - 1].IsSelfSigned())
            {
                flags[0] &= ~32;
                if (certificateFlags != null)
                {
                    for (int index = 0; index < certificateFlags.Length; index++) certificateFlags[index] &= ~4;
                }
            }

            // Perform OCSP and/or CRL checks, but not on root certificates.
            try
            {
                // Revocation runs whatever the earlier results were. Only EngineException is
                // caught: it sets bit 1048576, and its code and description become the status and
                // message. A revocation therefore reports code 280, because CheckRevocation
                // rewraps 900. Other exception types propagate to the caller.
                CheckRevocation(chain, certificateFlags);
            }
            catch (EngineException error)
            {
                flags[0] |= 1048576;
                status = (uint)error.GetCode();
                messages[0] = error.GetDescription();
            }

            // The order of these tests sets precedence: expiry overrides everything, including a
            // revocation status already set; then revocation; then any remaining bit other than
            // 1024 and 16; then 1024; then 16. Example: flags 48 (16 | 32) masked with ~(1024 |
            // 16) leaves 32, which gives the untrusted-root message.
            if ((flags[0] & 1) != 0)
            {
                status = ChainStatusCodes.NotTimeValid;
                messages[0] = "A required certificate is not within its validity period.";
            }
            else if ((flags[0] & 1048576) != 0)
            {
                // Already has a value set
            }
            else if ((flags[0] & ~(1024 | 16)) != 0)
            {
                status = ChainStatusCodes.Untrusted;
                messages[0] = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
            }
            else if ((flags[0] & 1024) != 0)
            {
                status = ChainStatusCodes.Untrusted;
                messages[0] = "The certificate or one of the certificates in the certificate chain has a policy constraints extension, and one of the issued certificates has a disallowed policy mapping extension or does not have a required issuance policies extension.";
            }
            else if ((flags[0] & 16) != 0)
            {
                status = ChainStatusCodes.Untrusted;
                messages[0] = "The certificate or certificate chain is not valid for its proposed usage.";
            }
            else
            {
                status = ChainStatusCodes.Ok;
                messages[0] = "OK";
            }

            return status;
        }

        /// <summary>
        /// Removes the excluded certificates from the certificate list (usually the certificate chain).
        /// </summary>
        private void RemoveExcluded(System.Collections.Generic.List<Certificate2> certificates, string excludedList)
        {
            if (ByteArrayHelper.IsNullOrEmpty(excludedList))
                return;

            if (certificates == null)
                return;

            string[] excluded = ByteArrayHelper.SplitList(excludedList, ",", true, false);

            // Iterates backward so RemoveAt does not shift entries not yet visited. Identifiers
            // are compared case-insensitively, and every certificate matching any listed entry is
            // removed, duplicates included.
            for (int index = certificates.Count - 1; index >= 0; index--)
            {
                for (int item = 0; item < excluded.Length; item++)
                {
                    if (ByteArrayHelper.EqualsIgnoreCase(excluded[item], certificates[index].GetIdentifier()))
                    {
                        certificates.RemoveAt(index);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Determines if the cert is among the trusted CA (root) certificates collected from the trustedCACerts and trustedSystemCerts properties.
        /// </summary>
        private bool IsTrustedRoot(Certificate2 certificate)
        {
            // May trigger the lazy load of the CA list and, when searchSystemTrustStore is on, of
            // the system store. Configured CAs are searched first, and a match in either list
            // counts as trusted.
            System.Collections.Generic.List<Certificate2> roots = GetTrustedCaCertificates();
            if (roots != null)
            {
                for (int index = 0; index < roots.Count; index++)
                {
                    if (CertificateHelper.IsSameCertificate(certificate, roots[index]))
                    {
                        return true;
                    }
                }
            }

            if (searchSystemTrustStore)
            {
                roots = GetSystemRootCertificates();
                if (roots != null)
                {
                    for (int index = 0; index < roots.Count; index++)
                    {
                        if (CertificateHelper.IsSameCertificate(certificate, roots[index]))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks only the leaf at chain[0], using chain[1] as its issuer when present. Returns
        /// false without checking when the leaf has the OCSP no-check marker, or has no OCSP URL
        /// while required is false; with required true, a missing URL throws code 280. Any
        /// EngineException from CheckOcspResponse, a revocation (900) included, comes back as code
        /// 280, and true means the response raised nothing.
        /// </summary>
        public bool TryCheckOcsp(System.Collections.Generic.List<Certificate2> chain, bool required, string atTime)
        {
            Certificate2 certificate = chain[0];
            if (certificate.HasOcspNoCheck())
            {
                return false;
            }

            string ocspUrl = certificate.GetOcspUrl();
            if (ocspUrl.Length == 0)
            {
                if (required)
                    throw new EngineException(280, "OCSP check failed: OCSP is not supported by the certificate.");
                return false;
            }

            Certificate2 issuer = chain.Count > 1 ? chain[1] : null;
            try
            {
                this.CheckOcspResponse(certificate, issuer, atTime);
            }
            catch (EngineException error)
            {
                throw new EngineException(280, error.GetDescription());
            }

            return true;
        }

        /// <summary>
        /// Perform one OCSP check
        /// </summary>
        public void CheckOcspResponse(Certificate2 certificate, Certificate2 issuer, string atTime)
        {
            // A certificate with the OCSP no-check marker counts as good without sending any
            // request.
            if (certificate.HasOcspNoCheck())
            {
                return;
            }

            string ocspUrl = certificate.GetOcspUrl();
            if (ocspUrl.Length == 0)
            {
                throw new EngineException(280, "OCSP check failed: OCSP is not supported by the certificate.");
            }

            // Only the issuer's common name is kept, and an AIA candidate is matched on that name
            // alone.
            string issuerName = CertificateHelper.GetCommonName(certificate.GetIssuer());
            string issuerUrl = certificate.GetIssuerUrl();

            // When no explicit OCSP issuer is given, the one in the chain can/should be used 
            // according to PKIX, but in reality this is not reliable, and it is better to
            // rely on a certificate retrieved via AIA, if present, and the one in the chain otherwise.
            if (issuer == null && issuerUrl.Length > 0)
            {
                // Look for the issuer in the AIA
                byte[] issuerData = FetchRevocationData(certificate, issuer, "OCSP_ISSUER", issuerUrl, null, null);
                if (issuerData == null || issuerData.Length == 0)
                {
                    throw new EngineException(280, "Failed to get the issuer from the URL: " + issuerUrl);
                }

                // The fetched data may hold several certificates. The first one whose subject
                // common name equals issuerName is taken; if none matches, issuer stays null and
                // the check below fails.
                CertificateCollection2 collection = new CertificateCollection2();
                ConnectionList entries;
                try
                {
                    CertificateHelper.ImportCertificates(collection, issuerData, "");
                }
                catch (System.Exception)
                {
                    // A decoding error of any type becomes code 280.
                    throw new EngineException(280, "Failed to decode the issuer certificate");
                }

                entries = collection.GetEntries();
                for (int index = 0; index < entries.Count; index++) {
                    CertificateEntry2 entry = (CertificateEntry2)entries[index];
                    Certificate2 candidate = new Certificate2(entry.GetEncoded());
                    string candidateName = CertificateHelper.GetCommonName(candidate.GetSubject());
                    if (issuerName.Equals(candidateName)) {
                        issuer = candidate;
                        break;
                    }
                }
            }

            // Reached with a null issuer when the chain had no next element and either no AIA URL
            // existed or no fetched candidate matched.
            if (issuer == null)
            {
                throw new EngineException(280, "Failed to find the issuer of the certificate: " + certificate.GetSubject());
            }

            // Create the OCSP request
            OcspRequest request = new OcspRequest();
            request.SetIssuer(issuer.GetEncoded());
            request.SetCertificate(certificate.GetEncoded());
            if (!ByteArrayHelper.IsNullOrEmpty(ocspSignatureAlgorithm)) request.SetSignatureAlgorithm(ocspSignatureAlgorithm);
            byte[] requestData = request.Encode();

            // Retrieve the OCSP response
            System.Collections.Generic.List<string> headers = new System.Collections.Generic.List<string>();
            // HttpFetch reads headers as a flat list of name/value pairs, two at a time, so they
            // must always be added in pairs.
            headers.Add("Content-Type");
            headers.Add("application/ocsp-request");
            byte[] responseData = FetchRevocationData(certificate, issuer, "OCSP", ocspUrl, headers, requestData);
            if (responseData == null || responseData.Length == 0)
            {
                throw new EngineException(280, "Failed to get a valid response from the OCSP endpoint: " + ocspUrl);
            }

            request.ParseResponse(responseData);

            System.Collections.Generic.List<OcspCertStatus> statuses = request.GetStatuses();
            // Exactly one status must come back, since the request names a single certificate.
            if (!(statuses.Count == 1))
                throw new EngineException(280, "OCSP response doesn't match request");

            OcspCertStatus status = statuses[0];
            // Status 0 returns normally; 1 is treated as revoked and 2 as unknown.
            if (status.Status != 0)
            {
                if (status.Status == 1)
                {
                    // With atTime set, a revocation dated after atTime counts as good at that
                    // time; without it, any revocation throws code 900. The revocation time is
                    // parsed with the yyyyMMddHHmmss pattern.
                    if (!ByteArrayHelper.IsNullOrEmpty(atTime))
                    {
                        System.DateTime checkTime = DateHelper.Parse(atTime);
                        if (DateHelper.ParseExact(status.RevokedInfo.RevocationTime, new string[]{"yyyyMMddHHmmss"}, true).CompareTo(checkTime) > 0) // revocation date is later
                        {
                            return;
                        }
                    }

                    throw new EngineException(900, "The certificate was revoked. The revocation date is: " + status.RevokedInfo.RevocationTime + ". Reason: " + status.RevokedInfo.Reason.ToString());
                }

                if (status.Status == 2)
                {
                    throw new EngineException(280, "Unknown certificate");
                }
            }
        }

        /// <summary>
        /// Convenience method to perform the CRL check on a collection of certificates
        /// </summary>
        public void CheckCrlChain(System.Collections.Generic.List<Certificate2> chain, bool required, string atTime)
        {
            int count = chain.Count;
            // A trailing self-signed certificate is skipped only when the chain has more than one
            // element; a single self-signed certificate is still checked. Example: [leaf,
            // intermediate, self-signed root] checks indices 0 and 1, each against the next
            // element as its issuer.
            if (count > 1 && chain[count - 1].IsSelfSigned()) count--; // if the root is self signed, exclude it from checks

            for (int index = 0; index < count; index++)
            {
                Certificate2 certificate = chain[index];
                Certificate2 issuer = index + 1 < chain.Count ? chain[index + 1] : null;
                System.Collections.Generic.List<string> crlUrls = certificate.GetCrlUrls();
                // Certificates without CRL URLs are skipped unless required is true; in that case
                // the first such certificate stops the loop with code 280.
                if (crlUrls.Count == 0)
                {
                    if (required)
                        throw new EngineException(280, "CRL check failed: CRL is not supported by the certificate.");
                    continue;
                }

                try
                {
                    // Policy 1 accepts the first CRL that checks out. Every failure, a revocation
                    // (900) included, is rewrapped as code 280.
                    CheckCrl(certificate, issuer, atTime, 1);
                }
                catch (EngineException error)
                {
                    throw new EngineException(280, error.GetDescription());
                }
            }
        }

        /// <summary>
        /// Performs one CRL check. Policy: 
        /// 1= stop at the first CRL that could be checked. 
        /// 2= check as many CRLs as possible, throw an error only if none could be checked. 
        /// 3= throw an error on any failure.
        /// A revoked certificate always throws an error.
        /// </summary>
        private void CheckCrl(Certificate2 certificate, Certificate2 issuer, string atTime, int policy)
        {
            // endpoints collects every URL tried for the final error message. crlCount counts CRLs
            // that were fetched, verified and did not revoke the certificate as of atTime.
            System.Collections.Generic.List<string> crlUrls = certificate.GetCrlUrls();
            byte[] crlData = null;
            string endpoints = ""; // CRL endpoints for the error message
            int crlCount = 0;
            for (int index = 0; index < crlUrls.Count; index++)
            {
                try
                {
                    string url = crlUrls[index];
                    endpoints = endpoints + (index > 0 ? ", " : "") + url;
                    crlData = FetchRevocationData(certificate, issuer, "CRL", url, null, null);
                    if (crlData == null || crlData.Length == 0)
                    {
                        throw new EngineException(280, "Failed to get a valid response from the CRL endpoint: " + url);
                    }

                    CertificateRevocationList crl = new CertificateRevocationList();
                    crl.Load(crlData);
                    // The issuer is needed to verify the CRL signature, so with a null issuer
                    // every URL fails after it has been fetched.
                    if (issuer == null)
                    {
                        throw new EngineException(280, "Failed to find the issuer of the certificate: " + certificate.GetSubject());
                    }

                    bool signatureValid = false;
                    try
                    {
                        // Any exception from signature verification counts as an invalid
                        // signature.
                        signatureValid = CertificateHelper.VerifySignature(issuer, crl.TbsData, crl.SignatureAlgorithm, crl.Signature);
                    }
                    catch (System.Exception)
                    {
                    }

                    if (!signatureValid)
                    {
                        throw new EngineException(280, "Invalid signature over the CRL.");
                    }

                    // Serials are compared as bytes after decoding the certificate's hex serial.
                    byte[] serial = ByteArrayHelper.HexToBytes(certificate.GetSerialNumberHex());
                    for (int entry = 0; entry < crl.RevokedSerials.Count; entry++)
                    {
                        // With atTime set, an entry revoked after that time ends the scan of this
                        // CRL as if the certificate were not listed, and the CRL still counts as
                        // checked.
                        if (CertificateHelper.SerialEquals((byte[])crl.RevokedSerials[entry], serial))
                        {
                            // CRL revoked date can be explicity defined.
                            if (!ByteArrayHelper.IsNullOrEmpty(atTime))
                            {
                                System.DateTime checkTime = DateHelper.Parse(atTime);
                                if (DateHelper.ParseExact((string)crl.RevocationDates[entry], new string[]{"yyyyMMddHHmmss"}, true).CompareTo(checkTime) > 0) // revoked after the check time
                                {
                                    break;
                                }
                            }

                            throw new EngineException(900, "The certificate was revoked. The revocation date is: " + crl.RevocationDates[entry]?.ToString());
                        }
                    }

                    // Under policy 1 the first good CRL ends the loop; policies 2 and 3 go on
                    // through every URL.
                    crlCount++;
                    if (policy == 1)
                    {
                        break;
                    }
                }
                catch (EngineException error)
                {
                    // Policy 3 rethrows every EngineException. Under the other policies,
                    // revocation (900) and code 301 still propagate, while other failures move on
                    // to the next URL.
                    if (policy == 3) throw error;
                    if (error.GetCode() == 900) throw error;
                    if (error.GetCode() == 301) throw error;
                }
                catch (System.Exception error)
                {
                    // continue
                    if (policy == 3) throw new EngineException(280, EngineException.GetErrorMessage(error));
                }
            }

            // No URL succeeded, or there were none. Example: under policy 2 with URLs A and B, an
            // unreachable A and a valid B give crlCount 1 and no error; if both fail, the message
            // ends with "A, B".
            if (crlCount == 0)
                throw new EngineException(280, "Failed to get a valid response from the CRL endpoint: " + endpoints);
        }

        /// <summary>
        /// High level method to perform checks against a collection of certificates.
        /// Every cert has an issuer except the last; check all but skip the last
        /// Exclude any self signed certs at the end.
        /// </summary>
        private void CheckRevocation(System.Collections.Generic.List<Certificate2> chain, int[] certificateFlags)
        {
            if (this.revocationMode == 0 || chain.Count == 0)
            {
                return;
            }

            int count = chain.Count;
            Certificate2 last = chain[count - 1];
            // The last certificate is dropped when it is self-signed in a chain of two or more, or
            // when it is a trusted root. The second test applies even to a one-element chain, so a
            // chain made of a single trusted root checks nothing.
            if ((count > 1 && last.IsSelfSigned()) || IsTrustedRoot(last))
                count--;

            // When certificateFlags is given, failures are recorded per certificate and the loop
            // continues; only the first error is thrown once the loop ends.
            EngineException firstError = null;

            for (int index = 0; index < count; index++)
            {
                try
                {
                    Certificate2 current = chain[index];
                    // The issuer is always the next element, even for the last checked certificate
                    // whose successor was left out of count; it is null only for the final chain
                    // element.
                    Certificate2 issuer = index + 1 < chain.Count ? chain[index + 1] : null;

                    bool hasOcsp = !ByteArrayHelper.IsNullOrEmpty(current.GetOcspUrl());
                    bool hasCrl = current.GetCrlUrls().Count > 0;

                    // Fixed modes: 1 checks CRL only with policy 3, 2 OCSP only, 3 both when
                    // available, 4 CRL with policy 2, 5 OCSP, 6 CRL with OCSP as fallback, 7 OCSP
                    // with CRL as fallback. In modes 1 to 5, a certificate without the matching
                    // data is skipped without error.
                    if (this.revocationMode == 1)
                    {
                        if (!hasCrl)
                            continue;
                        CheckCrl(current, issuer, this.validationTime, 3);
                    }
                    else if (this.revocationMode == 2)
                    {
                        if (!hasOcsp)
                            continue;
                        this.CheckOcspResponse(current, issuer, this.validationTime);
                    }
                    else if (this.revocationMode == 3)
                    {
                        if (hasCrl)
                        {
                            CheckCrl(current, issuer, this.validationTime, 3);
                        }

                        if (hasOcsp)
                        {
                            this.CheckOcspResponse(current, issuer, this.validationTime);
                        }
                    }
                    else if (this.revocationMode == 4)
                    {
                        if (hasCrl)
                        {
                            CheckCrl(current, issuer, this.validationTime, 2);
                        }
                    }
                    else if (this.revocationMode == 5)
                    {
                        if (hasOcsp)
                        {
                            this.CheckOcspResponse(current, issuer, this.validationTime);
                        }
                    }
                    else if (this.revocationMode == 6)
                    {
                        if (!hasCrl && !hasOcsp)
                            continue;
                        // A success in either method moves on to the next certificate. Revocation
                        // (900) and 301 propagate at once, other failures fall through to the next
                        // method, and if neither succeeds, code 280 names the subject.
                        if (hasCrl)
                        {
                            try
                            {
                                CheckCrl(current, issuer, this.validationTime, 2);
                                continue;
                            }
                            catch (EngineException failure)
                            {
                                if (failure.GetCode() == 900) throw failure;
                                if (failure.GetCode() == 301) throw failure;
                            }
                        }

                        if (hasOcsp)
                        {
                            try
                            {
                                this.CheckOcspResponse(current, issuer, this.validationTime);
                                continue;
                            }
                            catch (EngineException failure)
                            {
                                if (failure.GetCode() == 900) throw failure;
                                if (failure.GetCode() == 301) throw failure;
                            }
                        }

                        throw new EngineException(280, "CRL/OCSP check failed for the certificate [" + current.GetSubject() + "]");
                    }
                    else if (this.revocationMode == 7)
                    {
                        if (!hasCrl && !hasOcsp)
                            continue;
                        // Same fallback as mode 6, but with OCSP tried before CRL.
                        if (hasOcsp)
                        {
                            try
                            {
                                this.CheckOcspResponse(current, issuer, this.validationTime);
                                continue;
                            }
                            catch (EngineException failure)
                            {
                                if (failure.GetCode() == 900) throw failure; // Revoked exception
                                if (failure.GetCode() == 301) throw failure;
                            }
                        }

                        if (hasCrl)
                        {
                            try
                            {
                                CheckCrl(current, issuer, this.validationTime, 2);
                                continue;
                            }
                            catch (EngineException failure)
                            {
                                if (failure.GetCode() == 900) throw failure;
                                if (failure.GetCode() == 301) throw failure;
                            }
                        }

                        throw new EngineException(280, "CRL/OCSP check failed for the certificate [" + current.GetSubject() + "]");
                    }

                    // perform the individual checks
                    else if ((this.revocationMode & 256) != 0 || (this.revocationMode & 512) != 0)
                    {
                        // Values made of bits, such as 256 | 1024 = 1280, match none of the fixed
                        // modes and reach this branch. 256 checks the CRL when URLs are present,
                        // and 512 also requires them.
                        if (!hasCrl)
                        {
                            if ((this.revocationMode & 512) != 0)
                            {
                                throw new EngineException(280, "CRL is not available for the certificate [" + current.GetSubject() + "]");
                            }
                        }
                        else
                        {
                            CheckCrl(current, issuer, this.validationTime, 1);
                        }
                    }

                    // This is a separate if, so a CRL and an OCSP check can both run for one
                    // certificate. The fixed modes 1 to 7 contain neither bit.
                    if ((this.revocationMode & 1024) != 0 || (this.revocationMode & 2048) != 0)
                    {
                        // 1024 checks OCSP when a URL is present, and 2048 also requires one.
                        if (!hasOcsp)
                        {
                            if ((this.revocationMode & 2048) != 0)
                            {
                                throw new EngineException(280, "OCSP is not available for the certificate [" + current.GetSubject() + "]");
                            }
                        }
                        else
                        {
                            this.CheckOcspResponse(current, issuer, this.validationTime);
                        }
                    }
                }
                catch (EngineException error)
                {
                    // A revocation is rewrapped as code 280 and keeps only its description.
                    // Per-certificate bit 1 marks a revocation, and bit 16 marks any other
                    // failure.
                    bool revoked = error.GetCode() == 900;
                    if (revoked)
                        error = new EngineException(280, error.GetDescription());
                    if (certificateFlags == null)
                    {
                        throw error;
                    }
                    else
                    {
                        if (firstError == null)
                            firstError = error;
                        certificateFlags[index] |= revoked ? 1 : 16;
                    }
                }
            }

            if (firstError != null) throw firstError;
        }

        /// <summary>
        /// Retrieves revocation data through the revocation data provider if one is set, otherwise over HTTP.
        /// </summary>
        private byte[] FetchRevocationData(Certificate2 certificate, Certificate2 issuer, string kind, string url, System.Collections.Generic.List<string> headers, byte[] body)
        {
            // The provider must add at least one entry to results, because results[0] is read
            // unconditionally; an empty list throws ArgumentOutOfRangeException rather than an
            // EngineException.
            if (revocationDataProvider != null)
            {
                System.Collections.Generic.List<byte[]> results = new System.Collections.Generic.List<byte[]>();
                FetchThroughProvider(certificate, issuer, kind, url, headers, body, results);
                return results[0];
            }

            // HttpFetch swallows errors raised during the request and returns an empty array
            // instead, which callers treat as a failed fetch.
            return HttpFetch(url, headers, body);
        }

        /// <summary>
        /// HTTP Client: performs a GET or POST to the specified URL expecting a result.
        /// </summary>
        private static byte[] HttpFetch(string url, System.Collections.Generic.List<string> headers, byte[] body)
        {
            System.Net.HttpWebRequest request = null;
            System.Net.HttpWebResponse response = null;
            System.IO.MemoryStream output = new System.IO.MemoryStream();
            try
            {
                request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                // A body switches the request to POST, as the OCSP request uses; CRL and issuer
                // downloads pass no body and use GET.
                request.Method = body == null ? "GET" : "POST";
                request.AllowAutoRedirect = true;
                if (headers != null)
                {
                    // Content-Type goes through the ContentType property because HttpWebRequest
                    // does not accept it through Headers.Add.
                    for (int index = 0; index < headers.Count; index += 2)
                    {
                        string name = headers[index];
                        if (ByteArrayHelper.EqualsIgnoreCase(name, "Content-Type"))
                        {
                            request.ContentType = headers[index + 1];
                        }
                        else
                        {
                            request.Headers.Add(headers[index], headers[index + 1]);
                        }
                    }
                }

                if (body != null)
                {
                    System.IO.Stream requestStream = request.GetRequestStream();
                    requestStream.Write(body, 0, body.Length);
                }

                response = (System.Net.HttpWebResponse)request.GetResponse();
                // Only a 200 response is read. Any other status, or an exception caught below,
                // leaves output empty or holding what was read before the failure.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    System.IO.Stream responseStream = response.GetResponseStream();
                    byte[] buffer = new byte[4096];
                    int read = responseStream.Read(buffer, 0, buffer.Length);
                    while (read > 0)
                    {
                        output.Write(buffer, 0, read);
                        read = responseStream.Read(buffer, 0, buffer.Length);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (response != null) response.Close();
            }

            return output.ToArray();
        }

        /// <summary>
        /// Passes the request to the revocation data provider, which adds the result to the given list.
        /// </summary>
        public void FetchThroughProvider(Certificate2 certificate, Certificate2 issuer, string kind, string url, System.Collections.Generic.List<string> headers, byte[] body, System.Collections.Generic.List<byte[]> results)
        {
            // With no provider set, results is left unchanged.
            if (revocationDataProvider != null)
            {
                revocationDataProvider.Fetch(certificate, issuer, kind, url, headers, body, results);
            }
        }

        /// <summary>
        /// Certificate sources and the exclusion list are strings handed to CertificateHelper and
        /// RemoveExcluded; an empty string means not configured.
        /// </summary>
        private string trustedIntermediateCerts = "";
        private string trustedCaCerts = "";
        private string excludedCerts = "";
        private string systemStoreName = "";
        private int verificationFlags = 0;
        private bool includeSystemRoots = true;

        private string validationTime = "";
        private int revocationMode = 0;
        private bool useNativeVerifier = true;
        /// <summary>
        /// searchSystemTrustStore lets the system store take part in chain building, trust
        /// decisions and native verification.
        /// </summary>
        private bool searchSystemTrustStore = true;

        /// <summary>
        /// verifyKeyUsage and expectedIssuerName turn on the optional issuer checks in
        /// ValidateChain; both are off by default.
        /// </summary>
        private bool verifyKeyUsage = false;
        private string expectedIssuerName = "";

        private string ocspSignatureAlgorithm = "";
        /// <summary>
        /// When false, ValidateChain stops examining at the first trusted certificate.
        /// </summary>
        private bool examineFullChain = false;

        /// <summary>
        /// Lazily built caches; null means the list is reloaded on next use.
        /// </summary>
        private System.Collections.Generic.List<Certificate2> intermediateCertificates = null;

        private System.Collections.Generic.List<Certificate2> caCertificates = null;

        private System.Collections.Generic.List<Certificate2> systemCertificates = null;

        private RevocationDataProvider revocationDataProvider = null;
    }
}
