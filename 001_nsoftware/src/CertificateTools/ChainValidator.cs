/*
 * Builds a certificate chain for a leaf certificate, evaluates it, then checks its members for
 * revocation through CRL and OCSP. Settings held in fields (paths, exclude filter, flags,
 * revocation mode) drive three lazily loaded certificate pools. Setters null these pools so the
 * next read reloads them. VerifyChain builds a chain with BuildChainFrom and scores it with
 * EvaluateChain, which records problems as status bits and then calls CheckRevocation.
 * CheckRevocation sends each certificate to CheckCrl and CheckOcspRevocation, and both download
 * through FetchData, either via the proxy from SetProxy or directly over HTTP. Failures travel as
 * NativeException with a code and a message, which EvaluateChain turns into its result code and
 * text.
 */
namespace CertificateTools {
    internal class ChainValidator {
        public const string CrlTag = "CRL";
        public const string OcspIssuerTag = "OCSP_ISSUER";
        public const string OcspTag = "OCSP";
        /// <summary>
        /// Bits OR-ed into status[0] by EvaluateChain. VerifyChain retries only when the status
        /// equals exactly UntrustedRootFlag or exactly IncompleteChainFlag.
        /// </summary>
        public const int TimeInvalidFlag = 1;
        public const int UsageInvalidFlag = 16;
        public const int UntrustedRootFlag = 32;
        public const int PolicyFlag = 1024;
        public const int IncompleteChainFlag = 65536;
        public const int ProcessingErrorFlag = 1048576;

        /// <summary>
        /// Bits tested in validationFlags. IgnoreTimeFlag clears the time bit and
        /// NameMismatchItemFlag. IgnoreUsageFlag clears the untrusted-root marks, but only when the
        /// last chain certificate MatchesSelf.
        /// </summary>
        public const int IgnoreTimeFlag = 1;
        public const int IgnoreUsageFlag = 16;
        /// <summary>
        /// Values of revocationMode that CheckRevocation handles one by one. Any other value is
        /// read as a combination of the bit flags that follow.
        /// </summary>
        public const int RevokeNone = 0;
        public const int RevokeCrlStrict = 1;
        public const int RevokeOcspStrict = 2;
        public const int RevokeCrlAndOcsp = 3;
        public const int RevokeCrlBestEffort = 4;
        public const int RevokeOcspBestEffort = 5;
        public const int RevokeEitherRequired = 6;
        public const int RevokeEitherBestEffort = 7;
        /// <summary>
        /// Bit flags for revocationMode, used only when it equals none of 0 to 7. An Available bit
        /// checks that source when the certificate has one. A MustExist bit also throws when the
        /// certificate has none.
        /// </summary>
        public const int CrlAvailableFlag = 256;
        public const int CrlMustExistFlag = 512;
        public const int OcspAvailableFlag = 1024;
        public const int OcspMustExistFlag = 2048;

        /// <summary>
        /// Per-certificate bits written into itemFlags, at the same index as the certificate in the
        /// evaluated chain.
        /// </summary>
        public const int RevokedItemFlag = 1;
        public const int NameMismatchItemFlag = 2;
        public const int RootItemFlag = 4;
        public const int NotCaItemFlag = 8;
        public const int RevocationErrorItemFlag = 16;
        public const int UnverifiedItemFlag = 32;

        /// <summary>
        /// StatusRevoked and StatusUnknown are compared with an OCSP single-response status, and
        /// they are also passed as the mode argument of CheckCrl.
        /// </summary>
        const int StatusRevoked = 1;
        const int StatusUnknown = 2;
        const int StatusOther = 3;
        /// <summary>
        /// Exception code for a confirmed revocation. Several catch blocks rethrow it rather than
        /// treating it as a failed lookup.
        /// </summary>
        const int RevokedErrorCode = 900;

        /// <summary>
        /// Inputs to the lazy pools trustedRoots, crlCerts and extraCerts. Each setter for these
        /// nulls the matching cache so the next read reloads it.
        /// </summary>
        string trustedRootsPath = "", crlCertsPath = "", excludeFilter = "", extraCertsPath = "";
        bool loadExtraCerts = true;
        string expectedHost = "";
        bool useSystemChain = true, useExtraCertificates = true;
        string requiredUsages = "";
        string ocspRequestorName = "";
        int validationFlags, revocationMode;
        bool requireCaBasic, keepFullChain;
        /// <summary>
        /// Null means not yet loaded. trustedRoots and crlCerts also stay null while their path
        /// fails the StringUtil._jEb test.
        /// </summary>
        System.Collections.Generic.List<Certificate2> trustedRoots, crlCerts, extraCerts;
        /// <summary>
        /// When set, every CRL and OCSP download goes to its SendMail instead of a direct HTTP
        /// request.
        /// </summary>
        IMailSender proxy;

        public IMailSender GetProxy() {
            return proxy;
        }

        public void SetProxy(IMailSender value) {
            proxy = value;
        }

        /// <summary>
        /// Loads once from trustedRootsPath, appends the KeyCodec.GetWindowsIntermediateCas result
        /// and removes excluded certificates. The list is kept until a setter nulls it. Returns
        /// null while StringUtil._jEb holds for the path.
        /// </summary>
        System.Collections.Generic.List<Certificate2> GetTrustedRoots() {
            if (trustedRoots == null && !StringUtil._jEb(trustedRootsPath)) {
                trustedRoots = KeyCodec.SplitPemCertificates(trustedRootsPath);
                trustedRoots.AddRange(KeyCodec.GetWindowsIntermediateCas(loadExtraCerts));
                ApplyExcludeFilter(trustedRoots, excludeFilter);
            }
            return trustedRoots;
        }
        public void SetTrustedRootsPath(string value) {
            trustedRootsPath = value;
            trustedRoots = null;
        }
        /// <summary>
        /// Loaded once from crlCertsPath and filtered. The same list serves as a chain pool in
        /// BuildChainFrom and as a trust source in IsTrusted.
        /// </summary>
        System.Collections.Generic.List<Certificate2> GetCrlCerts() {
            if (crlCerts == null && !StringUtil._jEb(crlCertsPath)) {
                crlCerts = KeyCodec.SplitPemCertificates(crlCertsPath);
                ApplyExcludeFilter(crlCerts, excludeFilter);
            }
            return crlCerts;
        }
        public void SetCrlCertsPath(string value) {
            crlCertsPath = value;
            crlCerts = null;
        }
        /// <summary>
        /// Clears all three caches because each pool is filtered only when it loads. Without this,
        /// pools already loaded would keep certificates the new filter removes.
        /// </summary>
        public void SetExcludeFilter(string value) {
            excludeFilter = value;
            crlCerts = null;
            trustedRoots = null;
            extraCerts = null;
        }
        /// <summary>
        /// Unlike the other pools, this loads even when extraCertsPath is empty, passing
        /// loadExtraCerts to KeyCodec.LoadSystemCertificates.
        /// </summary>
        public System.Collections.Generic.List<Certificate2> LoadExtraCertificates() {
            if (extraCerts == null) {
                extraCerts = KeyCodec.LoadSystemCertificates(extraCertsPath, loadExtraCerts);
                ApplyExcludeFilter(extraCerts, excludeFilter);
            }
            return extraCerts;
        }
        public string GetExtraCertsPath() {
            return extraCertsPath;
        }

        public void SetExtraCertsPath(string value) {
            extraCertsPath = value;
            extraCerts = null;
        }

        public bool GetLoadExtraCerts() {
            return loadExtraCerts;
        }

        /// <summary>
        /// Clears extraCerts because loadExtraCerts is an argument to its loader.
        /// </summary>
        public void SetLoadExtraCerts(bool value) {
            loadExtraCerts = value;
            extraCerts = null;
        }

        public int GetValidationFlags() {
            return validationFlags;
        }

        public void SetValidationFlags(int value) {
            validationFlags = value;
        }

        public string GetExpectedHost() {
            return expectedHost;
        }

        public void SetExpectedHost(string value) {
            expectedHost = value;
        }

        public int GetRevocationMode(int value) {
            return revocationMode;
        }

        public void SetRevocationMode(int value) {
            revocationMode = value;
        }

        public bool GetUseSystemChain() {
            return useSystemChain;
        }

        public void SetUseSystemChain(bool value) {
            useSystemChain = value;
        }

        public bool GetUseExtraCertificates() {
            return useExtraCertificates;
        }

        public void SetUseExtraCertificates(bool value) {
            useExtraCertificates = value;
        }
        public void SetRequireCaBasic(bool value) {
            requireCaBasic = value;
        }
        public bool GetRequireCaBasic() {
            return requireCaBasic;
        }
        public void SetRequiredUsages(string value) {
            requiredUsages = value;
        }
        public string GetRequiredUsages() {
            return requiredUsages;
        }
        public string GetOcspRequestorName() {
            return ocspRequestorName;
        }
        public void SetOcspRequestorName(string value) {
            ocspRequestorName = value;
        }
        public void SetKeepFullChain(bool value) {
            keepFullChain = value;
        }
        public bool GetKeepFullChain() {
            return keepFullChain;
        }

        /// <summary>
        /// Works on a copy of the trusted roots so the retry loop can remove entries. Returns the
        /// EvaluateChain result, or 275 with text in error[0] if anything throws.
        /// </summary>
        public uint VerifyChain(Certificate2 cert, string[] error, string[] message) {
            uint result = BitLength._gME;
            try {
                int[] status = new int[1];
                System.Collections.Generic.List<Certificate2> roots = GetTrustedRoots();
                // Copying keeps the Remove calls below from altering the cached trustedRoots list.
                if (roots != null) roots = new System.Collections.Generic.List<Certificate2>(roots);
                System.Collections.Generic.List<Certificate2> chain = BuildChainFrom(cert, roots);
                result = EvaluateChain(chain, status, message, null);
                // Retries while the status is exactly untrusted or incomplete and the chain still
                // ends in a certificate taken from the roots. Example: chain [leaf, A, R1] is
                // untrusted with R1 in roots. R1 is removed from the copy and from the chain, a
                // new chain is built and evaluated, and a 0 result replaces the first result and
                // message. Each pass shrinks the original chain by one, so the loop ends once it
                // holds a single certificate. A retry that fails leaves the first result in place.
                while ((status[0] == UntrustedRootFlag || status[0] == IncompleteChainFlag) && roots != null && roots.Count > 0 && chain.Count > 1 && roots.Contains(Asn1Support.ArrayHelpers.LastElementOrDefault(chain))) {
                    roots.Remove(chain[chain.Count - 1]);
                    chain.RemoveAt(chain.Count - 1);

                    System.Collections.Generic.List<Certificate2> retryChain = BuildChainFrom(cert, roots);
                    string[] retryMessage = new string[] { "" };
                    status[0] = 0;
                    uint retryResult = EvaluateChain(retryChain, status, retryMessage, null);
                    if (retryResult == 0) {
                        result = retryResult;
                        message[0] = retryMessage[0];
                        break;
                    }
                }
            } catch (System.Exception ex) {
                error[0] = "Error verifying certificate chain: " + NativeException._9NG(ex);
                result = 275;
            }

            return result;
        }

        /// <summary>
        /// Uses the cached roots directly, without the retry loop VerifyChain adds.
        /// </summary>
        public System.Collections.Generic.List<Certificate2> BuildChain(Certificate2 cert) {
            return BuildChainFrom(cert, GetTrustedRoots());
        }

        /// <summary>
        /// Starts from copies, re-created from bytes, of the certificates in cert.GetStoreChain and
        /// removes excluded ones. KeyCodec.ExtendChainFromPool then extends the chain from the
        /// given pool, the CRL pool and the extra pool, in that order.
        /// </summary>
        System.Collections.Generic.List<Certificate2> BuildChainFrom(Certificate2 cert, System.Collections.Generic.List<Certificate2> pool) {
            System.Collections.Generic.List<Certificate2> chain = new System.Collections.Generic.List<Certificate2>();
            Certificate2[] storeChain = cert.GetStoreChain();
            for (int i = 0; i < storeChain.Length; i++) {
                chain.Add(new Certificate2(storeChain[i].GetCertificateBytes()));
            }
            ApplyExcludeFilter(chain, excludeFilter);

            bool extended = false;
            if (pool != null && pool.Count > 0) {
                KeyCodec.ExtendChainFromPool(chain, pool);
            }
            if (!StringUtil._jEb(crlCertsPath)) {
                // Only this call's return value is kept. When it reports the chain extended, the
                // extra-certificate pool is skipped.
                extended = KeyCodec.ExtendChainFromPool(chain, GetCrlCerts());
            }
            if (useExtraCertificates && !extended) {
                KeyCodec.ExtendChainFromPool(chain, LoadExtraCertificates());
            }
            return chain;
        }

        /// <summary>
        /// Collects problems as bits in status[0] and, when itemFlags is given, as per-certificate
        /// bits at the same index, then maps them to a result code and message[0]. The chain must
        /// be non-empty and itemFlags at least as long as the chain. Bits are OR-ed onto whatever
        /// status[0] already holds.
        /// </summary>
        public uint EvaluateChain(System.Collections.Generic.List<Certificate2> chain, int[] status, string[] message, int[] itemFlags) {
            uint result = BitLength._gME;

            // Unless keepFullChain is set, the chain is cut after the first certificate IsTrusted
            // accepts. For example, [leaf, A, B, C] with A trusted becomes [leaf, A], and B and C
            // are never checked.
            if (!keepFullChain) {
                System.Collections.Generic.List<Certificate2> trimmed = new System.Collections.Generic.List<Certificate2>();
                for (int i = 0; i < chain.Count; i++) {
                    trimmed.Add(chain[i]);
                    if (IsTrusted(chain[i])) {
                        break;
                    }
                }
                chain = trimmed;
            }

            for (int i = 0; i < chain.Count; i++) {
                // A non-zero CompareValidityAt result against expectedHost sets TimeInvalidFlag
                // and that item's NameMismatchItemFlag.
                if (chain[i].CompareValidityAt(expectedHost) != 0) {
                    status[0] |= TimeInvalidFlag;
                    if (itemFlags != null) {
                        itemFlags[i] |= NameMismatchItemFlag;
                    }
                }
            }

            // Index 0, the leaf, is skipped. Every later certificate needs the CA basic constraint
            // and a key usage text containing "Certificate Signing".
            if (requireCaBasic) {
                for (int i = 1; i < chain.Count; i++) {
                    Certificate2 key = chain[i];
                    if (!key.GetBasicConstraints()._1Ag) {
                        status[0] |= PolicyFlag;
                        if (itemFlags != null) {
                            itemFlags[i] |= NotCaItemFlag;
                        }
                    }
                    if (!key.GetKeyUsageText().Contains("Certificate Signing")) {
                        status[0] |= UsageInvalidFlag;
                        if (itemFlags != null) {
                            itemFlags[i] |= NotCaItemFlag;
                        }
                    }
                }
            }

            // Each comma-separated name in requiredUsages must be found by StringUtil._1ni among
            // the leaf's enhanced key usages. Each missing name ORs UsageInvalidFlag and marks
            // item 0.
            if (!StringUtil._jEb(requiredUsages)) {
                string[] required = StringUtil._JUe(requiredUsages, ",");
                string[] present = StringUtil._JUe(chain[0].GetEnhancedKeyUsage(), ",");
                for (int i = 0; i < required.Length; ++i) {
                    object[] presentItems = present;
                    if (!StringUtil._1ni(presentItems, required[i])) {
                        status[0] |= UsageInvalidFlag;
                        if (itemFlags != null) {
                            itemFlags[0] |= NotCaItemFlag;
                        }
                    }
                }
            }

            // The final certificate counts as trusted only if IsTrusted matches it against the CRL
            // pool or the extra pool.
            bool trusted = IsTrusted(chain[chain.Count - 1]);
            if (!trusted) {
                status[0] |= UntrustedRootFlag;
                if (itemFlags != null) {
                    itemFlags[chain.Count - 1] |= RootItemFlag;
                }
            }

            // Only for a still-untrusted chain with expectedHost unset, a platform check may
            // replace the untrusted bit. ByteConstants._bzf chooses the path: KeyCodec._h3D on the
            // last certificate's native handle (only when useSystemChain is set), or
            // KeyCodec.EvaluateClientTrust over the encoded chain when KeyCodec.IsCfAvailable.
            if (useExtraCertificates && !trusted && StringUtil._jEb(expectedHost)) {
                if (ByteConstants._bzf() && useSystemChain) {
                    int chainStatus = 0, chainInfo = 0;
                    KeyCodec._h3D(chain[chain.Count - 1].GetNativeHandle(), ref chainStatus, ref chainInfo);
                    status[0] = (status[0] & ~UntrustedRootFlag) | chainStatus;
                } else if (!ByteConstants._bzf() && KeyCodec.IsCfAvailable()) {
                    byte[][] encoded = new byte[chain.Count][];
                    for (int i = 0; i < chain.Count; i++) {
                        encoded[i] = chain[i].GetCertificateBytes();
                    }
                    int trustResult = KeyCodec.EvaluateClientTrust(encoded);
                    int[] target = status;
                    int index = 0;
                    int value;
                    // Trust results 1 and 4 map to 0, which leaves only the untrusted bit cleared.
                    // Any other result is OR-ed into the status unchanged.
                    switch (trustResult) {
                        case 1:
                        case 4:
                            value = 0;
                            break;
                        default:
                            value = trustResult;
                            break;
                    }
                    target[index] = (target[index] & ~UntrustedRootFlag) | value;
                }
            }

            // Applied after the platform check, so the time bit is cleared whatever produced it.
            if ((validationFlags & IgnoreTimeFlag) != 0) {
                status[0] &= ~TimeInvalidFlag;
                if (itemFlags != null) {
                    for (int i = 0; i < itemFlags.Length; i++) {
                        itemFlags[i] &= ~NameMismatchItemFlag;
                    }
                }
            }

            if ((validationFlags & IgnoreUsageFlag) != 0 && chain[chain.Count - 1].MatchesSelf()) {
                status[0] &= ~UntrustedRootFlag;
                if (itemFlags != null) {
                    for (int i = 0; i < itemFlags.Length; i++) {
                        itemFlags[i] &= ~RootItemFlag;
                    }
                }
            }

            // Revocation runs after every other check. A NativeException sets ProcessingErrorFlag
            // and supplies the result code and message, but the time branch below still overrides
            // them.
            try {
                CheckRevocation(chain, itemFlags);
            } catch (NativeException ex) {
                status[0] |= ProcessingErrorFlag;
                result = (uint)ex._DpE();
                message[0] = ex._UFE();
            }

            // A time problem takes precedence over everything, including a revocation error.
            // Without a processing error, any remaining bit gives BitLength._78i with the
            // untrusted-root text, and a zero status gives BitLength._gME and "OK". A processing
            // error without the time bit keeps the revocation code and message.
            if ((status[0] & TimeInvalidFlag) != 0) {
                result = BitLength._g7g;
                message[0] = "A required certificate is not within its validity period.";
            } else if ((status[0] & ProcessingErrorFlag) == 0) {
                if (status[0] != 0) {
                    result = BitLength._78i;
                    message[0] = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
                } else if ((status[0] & PolicyFlag) != 0) {
                    result = BitLength._78i;
                    message[0] = "The certificate or one of the certificates in the certificate chain has " +
                        "a policy constraints extension, and one of the issued certificates has " +
                        "a disallowed policy mapping extension or does not have a required issuance policies extension.";
                } else if ((status[0] & UsageInvalidFlag) != 0) {
                    result = BitLength._78i;
                    message[0] = "The certificate or certificate chain is not valid for its proposed usage.";
                } else {
                    result = BitLength._gME;
                    message[0] = "OK";
                }
            }

            return result;
        }

        /// <summary>
        /// Removes in place every certificate whose GetNotBeforeText matches a comma-separated
        /// pattern under StringUtil._8pC. It walks backwards so RemoveAt leaves unvisited indexes
        /// valid. A null list, or a filter for which StringUtil._jEb holds, changes nothing.
        /// </summary>
        void ApplyExcludeFilter(System.Collections.Generic.List<Certificate2> certs, string filter) {
            if (StringUtil._jEb(filter)) return;
            if (certs == null) return;

            string[] patterns = StringUtil._Eee(filter, ",", true, false);
            for (int i = certs.Count - 1; i >= 0; i--) {
                for (int j = 0; j < patterns.Length; j++) {
                    if (StringUtil._8pC(patterns[j], certs[i].GetNotBeforeText())) {
                        certs.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A certificate counts as trusted when KeyCodec.IsSameCertificate matches it with an entry
        /// of the CRL pool, or of the extra pool when useExtraCertificates is set. A call may load
        /// either pool.
        /// </summary>
        bool IsTrusted(Certificate2 cert) {
            System.Collections.Generic.List<Certificate2> pool = GetCrlCerts();
            if (pool != null) {
                for (int i = 0; i < pool.Count; i++) {
                    if (KeyCodec.IsSameCertificate(cert, pool[i])) {
                       return true;
                    }
                }
            }
            if (useExtraCertificates) {
                pool = LoadExtraCertificates();
                if (pool != null) {
                    for (int i = 0; i < pool.Count; i++) {
                        if (KeyCodec.IsSameCertificate(cert, pool[i])) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks only chain[0], with chain[1] as issuer when present. Returns false when the leaf
        /// HasOcspNoCheck or has no OCSP URL (the latter throws if required), and true after a
        /// passing check. Any NativeException, a revocation included, is rethrown with code 280 and
        /// the same message.
        /// </summary>
        public bool CheckOcspIfSupported(System.Collections.Generic.List<Certificate2> chain, bool required, string date) {
            Certificate2 cert = chain[0];
            if (cert.HasOcspNoCheck()) return false;
            if (cert.GetOcspUrl().Length == 0) {
                if (required) {throw new NativeException(280, "OCSP check failed: OCSP is not supported by the certificate.");}
                return false;
            }

            Certificate2 issuer = chain.Count > 1 ? chain[1] : null;
            try {
                CheckOcspRevocation(cert, issuer, date);
            } catch (NativeException ex) {
                throw new NativeException(280, ex._UFE());
            }

            return true;
        }

        /// <summary>
        /// Returns normally unless the responder reports the certificate revoked (RevokedErrorCode)
        /// or unknown, or a step fails (code 280). A certificate marked OCSP-no-check is accepted
        /// without a request.
        /// </summary>
        public void CheckOcspRevocation(Certificate2 cert, Certificate2 issuer, string date) {
            if (cert.HasOcspNoCheck()) return;
            string ocspUrl = cert.GetOcspUrl();
            if (ocspUrl.Length == 0) {
                throw new NativeException(280, "OCSP check failed: OCSP is not supported by the certificate.");
            }

            string issuerName = KeyCodec.NormalizeDistinguishedName(cert.GetDistinguishedName());
            string issuerUrl = cert.GetCaIssuersUrl();
            // With no issuer given, downloads the CA issuers URL and decodes it into a
            // CertificateBundle. The issuer is the first entry whose normalised identifier equals
            // the certificate's normalised distinguished name.
            if (issuer == null && issuerUrl.Length > 0) {
                byte[] issuerData = FetchData(cert, issuer, OcspIssuerTag, issuerUrl, null, null);
                if (issuerData == null || issuerData.Length == 0) {
                    throw new NativeException(280, "Failed to get the issuer from the URL: " + issuerUrl);
                }

                CertificateBundle bundle = new CertificateBundle();
                try {
                    KeyCodec.WriteKey(bundle, issuerData, "");
                } catch (System.Exception) {
                    throw new NativeException(280, "Failed to decode the issuer certificate");
                }

                Asn1Support.ObjectList entries = bundle._2ee();
                for (int i = 0; i < entries.Count; i++) {
                    Certificate2 candidate = new Certificate2(((CertificateEntry)entries[i])._oy());
                    string candidateName = KeyCodec.NormalizeDistinguishedName(candidate.GetIdentifier());
                    if (issuerName.Equals(candidateName)) {
                        issuer = candidate;
                        break;
                    }
                }
            }

            // Reached with no issuer when none was passed and the CA issuers URL was empty or held
            // no matching entry.
            if (issuer == null) {
                throw new NativeException(280, "Failed to find the issuer of the certificate: " + cert.GetIdentifier());
            }

            OcspRequestor request = new OcspRequestor();
            request.SetResponderKey(issuer.GetCertificateBytes());
            request.AddSerialNumber(cert.GetCertificateBytes());

            if (!StringUtil._jEb(ocspRequestorName)) {
                request.SetHashAlgorithm(ocspRequestorName);
            }

            byte[] requestData = request.Encode();

            // Headers are a flat list of names and values, which Download reads in pairs.
            System.Collections.Generic.List<string> headers = new System.Collections.Generic.List<string>();
            headers.Add("Content-Type");
            headers.Add("application/ocsp-request");

            byte[] responseData = FetchData(cert, issuer, OcspTag, ocspUrl, headers, requestData);
            if (responseData == null || responseData.Length == 0) {
                throw new NativeException(280, "Failed to get a valid response from the OCSP endpoint: " + ocspUrl);
            }

            request.ParseResponse(responseData);
            System.Collections.Generic.List<OcspSingleResponse> responses = request.GetSingleResponses();
            // Exactly one single response is expected, because the request carries one
            // certificate.
            if (responses.Count != 1) {
                throw new NativeException(280, "OCSP response doesn't match request");
            }

            OcspSingleResponse single = responses[0];
            // A revocation time, parsed as yyyyMMddHHmmss, that falls after a non-empty date
            // counts as not yet revoked and returns normally. Any status other than revoked or
            // unknown passes.
            if (single._COh == StatusRevoked) {
                if (!StringUtil._jEb(date)) {
                    System.DateTime checkDate = Asn1DateTime.ParseDate(date);
                    if (Asn1DateTime.ParseDateWithCandidates(single._FMB._3XI, new string[] { "yyyyMMddHHmmss" }, true).CompareTo(checkDate) > 0) {
                        return;
                    }
                }
                throw new NativeException(RevokedErrorCode, "The certificate was revoked. The revocation date is: " + single._FMB._3XI + ". Reason: " + single._FMB._BtE.ToString());
            } else if (single._COh == StatusUnknown) {
                throw new NativeException(280, "Unknown certificate");
            }
        }

        /// <summary>
        /// Checks every member except a final self-matching certificate in a chain longer than one,
        /// each against its successor as issuer. Members with no CRL URLs are skipped, or throw
        /// when required. It passes StatusRevoked (1), equal to RevokeCrlStrict, so CheckCrl stops
        /// at the first URL that checks out. Every error, a revocation included, is rethrown as
        /// code 280.
        /// </summary>
        public void CheckCrlRevocation(System.Collections.Generic.List<Certificate2> chain, bool required, string date) {
            int count = chain.Count;
            if (count > 1 && chain[count - 1].MatchesSelf()) {
                count--;
            }
            for (int i = 0; i < count; i++) {
                Certificate2 cert = chain[i];
                Certificate2 issuer = (i + 1 < chain.Count ? chain[i + 1] : null);
                if (cert.GetCrlUrls().Count == 0) {
                    if (required) {throw new NativeException(280, "CRL check failed: CRL is not supported by the certificate.");}
                    continue;
                }

                try {
                    CheckCrl(cert, issuer, date, StatusRevoked);
                } catch (NativeException ex) {
                    throw new NativeException(280, ex._UFE());
                }
            }
        }

        /// <summary>
        /// Tries the CRL URLs in order. Each is downloaded, parsed, signature-checked against
        /// issuer when one is known, then scanned for the certificate. mode sets failure handling:
        /// RevokeCrlAndOcsp lets the first error out, and other modes skip failing URLs.
        /// RevokeCrlStrict stops after the first URL that checks out.
        /// </summary>
        void CheckCrl(Certificate2 cert, Certificate2 issuer, string date, int mode) {
            System.Collections.Generic.List<string> urls = cert.GetCrlUrls();
            byte[] data = null;
            string triedUrls = "";
            int checkedCount = 0;
            for (int i = 0; i < urls.Count; i++) {
                try {
                    string url = urls[i];
                    triedUrls += (i > 0 ? ", " : "") + url;
                    data = FetchData(cert, issuer, CrlTag, url, null, null);
                    if (data == null || data.Length == 0) {
                        throw new NativeException(280, "Failed to get a valid response from the CRL endpoint: " + url);
                    }

                    CrlResponse crl = new CrlResponse();
                    crl._O1b(data);
                    if (issuer != null) {
                        bool valid = false;
                        try {
                            valid = KeyCodec.VerifySignature(issuer, crl._TDE, crl._jBA, crl._tJi);
                        } catch (System.Exception) {
                        }

                        if (!valid) {
                            throw new NativeException(280, "Invalid signature over the CRL.");
                        }
                    }

                    // The value matched against each revoked entry comes from StringUtil._ZTi
                    // applied to cert.GetSignatureAlgorithm().
                    byte[] serial = StringUtil._ZTi(cert.GetSignatureAlgorithm());
                    for (int j = 0; j < crl._jbf.Count; j++) {
                        if (KeyCodec.BytesEqual((byte[])crl._jbf[j], serial)) {
                            // A revocation time after a non-empty date ends the scan without
                            // throwing, and the URL still counts as checked.
                            if (!StringUtil._jEb(date)) {
                                System.DateTime checkDate = Asn1DateTime.ParseDate(date);
                                if (Asn1DateTime.ParseDateWithCandidates((string)crl._kNi[j], new string[] { "yyyyMMddHHmmss" }, true).CompareTo(checkDate) > 0) {
                                    break;
                                }
                            }
                            throw new NativeException(RevokedErrorCode, "The certificate was revoked. The revocation date is: " + crl._kNi[j]?.ToString());
                        }
                    }
                    checkedCount++;
                    if (mode == RevokeCrlStrict) break;
                } catch (NativeException ex) {
                    if (mode == RevokeCrlAndOcsp) throw ex;
                    if (ex._DpE() == RevokedErrorCode) throw ex;
                    if (ex._DpE() == 301) throw ex;
                } catch (System.Exception ex) {
                    if (mode == RevokeCrlAndOcsp) throw new NativeException(280, NativeException._9NG(ex));
                }
            }

            // Compared with RevokeNone (0). It throws when no URL was fully checked, which
            // includes an empty URL list.
            if (checkedCount == RevokeNone) {
                throw new NativeException(280, "Failed to get a valid response from the CRL endpoint: " + triedUrls);
            }
        }

        /// <summary>
        /// Applies revocationMode to each member, pairing chain[i] with chain[i+1] as issuer (null
        /// for the last). The last certificate is skipped when it MatchesSelf in a chain longer
        /// than one, or when IsTrusted accepts it. Without itemFlags the first failure throws at
        /// once. With itemFlags every failing index is marked and the first error is thrown after
        /// the loop.
        /// </summary>
        void CheckRevocation(System.Collections.Generic.List<Certificate2> chain, int[] itemFlags) {
            if (revocationMode == RevokeNone || chain.Count == 0) {
                return;
            }

            int count = chain.Count;
            Certificate2 last = chain[count - 1];
            if ((count > 1 && last.MatchesSelf()) || IsTrusted(last)) {
                count--;
            }

            NativeException firstError = null;
            for (int i = 0; i < count; i++) {
                try {
                    Certificate2 cert = chain[i];
                    Certificate2 issuer = (i + 1 < chain.Count ? chain[i + 1] : null);
                    bool hasOcsp = !StringUtil._jEb(cert.GetOcspUrl());
                    bool hasCrl = (cert.GetCrlUrls().Count > 0);
                    // Strict modes skip a certificate that lacks the chosen source. CheckCrl
                    // receives RevokeCrlAndOcsp as mode, so an error on any URL fails the
                    // certificate.
                    if (revocationMode == RevokeCrlStrict) {
                        if (!hasCrl) {
                            continue;
                        }
                        CheckCrl(cert, issuer, expectedHost, RevokeCrlAndOcsp);
                    } else if (revocationMode == RevokeOcspStrict) {
                        if (!hasOcsp) {
                            continue;
                        }
                        CheckOcspRevocation(cert, issuer, expectedHost);
                    } else if (revocationMode == RevokeCrlAndOcsp) {
                        if (hasCrl) {
                            CheckCrl(cert, issuer, expectedHost, RevokeCrlAndOcsp);
                        }
                        if (hasOcsp) {
                            CheckOcspRevocation(cert, issuer, expectedHost);
                        }
                    } else if (revocationMode == RevokeCrlBestEffort) {
                        // StatusUnknown (2) as mode matches neither RevokeCrlStrict nor
                        // RevokeCrlAndOcsp. CheckCrl then tries every URL and fails only on a
                        // revocation, code 301, or when no URL checks out.
                        if (hasCrl) {
                            CheckCrl(cert, issuer, expectedHost, StatusUnknown);
                        }
                    } else if (revocationMode == RevokeOcspBestEffort) {
                        if (hasOcsp) {
                            CheckOcspRevocation(cert, issuer, expectedHost);
                        }
                    } else if (revocationMode == RevokeEitherRequired) {
                        // CRL is tried before OCSP, and the first one that passes ends work on
                        // this certificate. A revocation or code 301 propagates, and if both
                        // sources fail a generic error names the certificate.
                        if (!hasCrl && !hasOcsp) {
                            continue;
                        }
                        if (hasCrl) {
                            try {
                                CheckCrl(cert, issuer, expectedHost, StatusUnknown);
                                continue;
                            } catch (NativeException ex) {
                                if (ex._DpE() == RevokedErrorCode) {throw ex;}
                                if (ex._DpE() == 301) {throw ex;}
                            }
                        }
                        if (hasOcsp) {
                            try {
                                CheckOcspRevocation(cert, issuer, expectedHost);
                                continue;
                            } catch (NativeException ex) {
                                if (ex._DpE() == RevokedErrorCode) {throw ex;}
                                if (ex._DpE() == 301) {throw ex;}
                            }
                        }
                        throw new NativeException(280, "CRL/OCSP check failed for the certificate [" + cert.GetIdentifier() + "]");
                    } else if (revocationMode == RevokeEitherBestEffort) {
                        // Same rule as the previous mode, except OCSP is tried before CRL.
                        if (!hasCrl && !hasOcsp) {
                            continue;
                        }
                        if (hasOcsp) {
                            try {
                                CheckOcspRevocation(cert, issuer, expectedHost);
                                continue;
                            } catch (NativeException ex) {
                                if (ex._DpE() == RevokedErrorCode) {throw ex;}
                                if (ex._DpE() == 301) {throw ex;}
                            }
                        }
                        if (hasCrl) {
                            try {
                                CheckCrl(cert, issuer, expectedHost, StatusUnknown);
                                continue;
                            } catch (NativeException ex) {
                                if (ex._DpE() == RevokedErrorCode) {throw ex;}
                                if (ex._DpE() == 301) {throw ex;}
                            }
                        }
                        throw new NativeException(280, "CRL/OCSP check failed for the certificate [" + cert.GetIdentifier() + "]");
                    } else {
                        // The value is read as bits. For example, CrlAvailableFlag |
                        // OcspMustExistFlag (256 | 2048) checks CRL when present and throws when
                        // the certificate has no OCSP URL.
                        if ((revocationMode & CrlAvailableFlag) != 0 || (revocationMode & CrlMustExistFlag) != 0) {
                            if (!hasCrl) {
                                if ((revocationMode & CrlMustExistFlag) != 0) {
                                    throw new NativeException(280, "CRL is not available for the certificate [" + cert.GetIdentifier() + "]");
                                }
                            } else {
                                CheckCrl(cert, issuer, expectedHost, RevokeCrlStrict);
                            }
                        }
                        if ((revocationMode & OcspAvailableFlag) != 0 || (revocationMode & OcspMustExistFlag) != 0) {
                            if (!hasOcsp) {
                                if ((revocationMode & OcspMustExistFlag) != 0) {
                                    throw new NativeException(280, "OCSP is not available for the certificate [" + cert.GetIdentifier() + "]");
                                }
                            } else {
                                CheckOcspRevocation(cert, issuer, expectedHost);
                            }
                        }
                    }
                } catch (NativeException ex) {
                    // A revocation is rewrapped as code 280 but still marked RevokedItemFlag.
                    // Other failures set UsageInvalidFlag, which has the same value, 16, as
                    // RevocationErrorItemFlag.
                    bool revoked = (ex._DpE() == RevokedErrorCode);
                    if (revoked) {
                        ex = new NativeException(280, ex._UFE());
                    }
                    if (itemFlags == null) {
                        throw ex;
                    }
                    if (firstError == null) {
                        firstError = ex;
                    }
                    itemFlags[i] |= revoked ? RevokedItemFlag : UsageInvalidFlag;
                }
            }

            if (firstError != null) {
                throw firstError;
            }
        }

        /// <summary>
        /// Uses FetchViaProxy when a proxy is set and returns the first entry the proxy added, so
        /// the proxy must add one. Otherwise calls Download. type is CrlTag, OcspIssuerTag or
        /// OcspTag and reaches only the proxy.
        /// </summary>
        byte[] FetchData(Certificate2 cert, Certificate2 issuer, string type, string url, System.Collections.Generic.List<string> headers, byte[] body) {
            if (proxy != null) {
                System.Collections.Generic.List<byte[]> response = new System.Collections.Generic.List<byte[]>();
                FetchViaProxy(cert, issuer, type, url, headers, body, response);
                return response[0];
            } else {
                return Download(url, headers, body);
            }
        }

        /// <summary>
        /// Sends GET, or POST when body is non-null, and sets Content-Type through ContentType. Any
        /// exception is swallowed and a non-OK status reads nothing, so callers get an empty array
        /// and report their own failure.
        /// </summary>
        static byte[] Download(string url, System.Collections.Generic.List<string> headers, byte[] body) {
            System.Net.HttpWebRequest request = null;
            System.Net.HttpWebResponse response = null;

            System.IO.MemoryStream output = new System.IO.MemoryStream();

            try {
                request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                request.Method = (body == null ? "GET" : "POST");
                request.AllowAutoRedirect = true;

                if (headers != null) {
                    for (int i = 0; i < headers.Count; i += 2) {
                        if (StringUtil._8pC(headers[i], "Content-Type")) {
                            request.ContentType = headers[i + 1];
                        } else {
                            request.Headers.Add(headers[i], headers[i + 1]);
                        }
                    }
                }

                if (body != null) {
                    request.GetRequestStream().Write(body, 0, body.Length);
                }

                response = (System.Net.HttpWebResponse)request.GetResponse();
                if (response.StatusCode == System.Net.HttpStatusCode.OK) {
                    System.IO.Stream stream = response.GetResponseStream();
                    // Copies the response in 4096-byte chunks until Read returns 0.
                    byte[] chunk = new byte[4096];
                    int read = stream.Read(chunk, 0, chunk.Length);
                    while (read > 0) {
                        output.Write(chunk, 0, read);
                        read = stream.Read(chunk, 0, chunk.Length);
                    }
                }
            } catch {
                // Ignore
            } finally {
                if (response != null) {
                    response.Close();
                }
            }

            return output.ToArray();
        }

        /// <summary>
        /// With no proxy set it does nothing and leaves response empty.
        /// </summary>
        public void FetchViaProxy(Certificate2 cert, Certificate2 issuer, string type, string url, System.Collections.Generic.List<string> headers, byte[] body, System.Collections.Generic.List<byte[]> response) {
            if (proxy != null) {
                proxy.SendMail(cert, issuer, type, url, headers, body, response);
            }
        }
    }
}
