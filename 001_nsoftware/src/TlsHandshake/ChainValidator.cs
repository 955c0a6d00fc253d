/*
 * Validates an X.509 certificate chain and checks its certificates for revocation.
 * ValidateChainAsync builds a chain from the certificate's own chain and extends it from three
 * cached certificate lists. EvaluateChainPolicyAsync then ORs problem bits into a shared
 * one-element status array, runs CheckRevocationAsync and turns the bits into a result code and a
 * message. Revocation uses CRL and OCSP lookups whose downloads go to the IChainHandler when one
 * is set, or else go out as a direct HTTP request. The certificate lists parsed from the
 * configured paths are cached in fields, and the setters that change their inputs clear them so
 * the next lookup reloads.
 */
namespace TlsHandshake {
    using System;
    using System.Threading;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;
    using Common;

    /// <summary>
    /// Holds validation settings as getter/setter pairs plus the lazily built certificate caches.
    /// Callers pass one-element arrays (status, errors, messages) that the methods fill in, instead
    /// of getting several return values.
    /// </summary>
    internal class ChainValidator {
        /// <summary>
        /// Supplies the cancellation token for handler downloads. It is set directly or through
        /// SetHandler when the handler is itself a HandshakeBase.
        /// </summary>
        internal HandshakeBase _context;
        public const string CrlUrlType  = "CRL";
        public const string OcspIssuerUrlType   = "OCSP_ISSUER";
        public const string OcspUrlType  = "OCSP";
        /// <summary>
        /// Bits ORed into status[0] by EvaluateChainPolicyAsync. Their use differs from their
        /// names: FlagCrlCheck marks a certificate failing CompareDate, FlagTrustedRoot a usage
        /// problem, and FlagOcspCheck an untrusted last certificate.
        /// </summary>
        public const int FlagCrlCheck  = (int)1;
        public const int FlagTrustedRoot  = (int)0x10;
        public const int FlagOcspCheck  = (int)0x20;
        public const int FlagOcspRevoked  = (int)0x400;
        public const int FlagChainInvalid  = (int)0x10000;
        public const int FlagChainFailed  = (int)0x100000;
        /// <summary>
        /// Bits tested in _revocationFlags. PolicyCheckOne clears the date bit, and
        /// PolicyCheckSixteen clears the untrusted-root bit when the last certificate is self-same.
        /// </summary>
        public const int PolicyCheckOne  = (int)1;
        public const int PolicyCheckSixteen  = (int)0x10;
        /// <summary>
        /// Values of _revocationMode that pick the revocation strategy in CheckRevocationAsync.
        /// ChainStatusNone turns revocation checking off, and values outside 0..7 are read as a
        /// bitmask of the Flag*Required/Optional constants below.
        /// </summary>
        public const int ChainStatusNone  = (int)0x0;
        public const int ChainStatusOne  = (int)0x1;
        public const int ChainStatusTwo  = (int)0x2;
        public const int ChainStatusThree  = (int)0x3;
        public const int ChainStatusFour  = (int)0x4;
        public const int ChainStatusFive  = (int)0x5;
        public const int ChainStatusSix  = (int)0x6;
        public const int ChainStatusSeven  = (int)0x7;
        public const int FlagCrlRequired  = (int)0x100;
        public const int FlagCrlOptional  = (int)0x200;
        public const int FlagOcspRequired  = (int)0x400;
        public const int FlagOcspOptional  = (int)0x800;
        /// <summary>
        /// Bits ORed into per-certificate certStatus entries, one entry per chain position, when
        /// the caller passes a certStatus array.
        /// </summary>
        public const int RevocationFlagEntire  = (int)1;
        public const int RevocationFlagExclude  = (int)2;
        public const int RevocationFlagRoot  = (int)4;
        public const int RevocationFlagIgnore  = (int)8;
        public const int RevocationFlagStrict  = (int)0x10;
        public const int RevocationFlagNone  = (int)0x20;
        /// <summary>
        /// CRL modes for CheckCrlForCertificateAsync. Single stops after the first URL that passes.
        /// Any tries every URL and tolerates failures unless the certificate is revoked or the code
        /// is 301. Strict rethrows the first failure.
        /// </summary>
        private const int CrlModeSingle = (int)1;
        private const int CrlModeAny = (int)2;
        private const int CrlModeStrict = (int)3;
        /// <summary>
        /// Thrown when a certificate is found in a CRL or OCSP revocation entry.
        /// CheckRevocationAsync turns it into code 280 but records it in certStatus as
        /// RevocationFlagEntire rather than RevocationFlagStrict.
        /// </summary>
        private const int RevokedErrorCode = (int)900;
        private int _revocationFlags;
        private int _revocationMode;
        private bool _checkPolicies;
        private bool _skipChainBuild = false;
        /// <summary>
        /// Lazily filled caches. Null means "load on next use", so each setter of an input path or
        /// of the store choice resets the matching field.
        /// </summary>
        private List<Certificate2> _crlPathCertificates;
        private List<Certificate2> _ocspPathCertificates;
        private List<Certificate2> _rootCertificates;
        private IChainHandler _handler;
        private string _crlPath = "";
        private string _ocspPath = "";
        /// <summary>
        /// Comma-separated issuer names. Any cached or built certificate whose issuer text matches
        /// one of them is removed.
        /// </summary>
        private string _excludedIssuers = "";
        private string _rootPath = "";
        private bool _useSystemStore = true;
        /// <summary>
        /// Used by the code as the check date string: it is passed to CompareDate and as checkDate
        /// to the CRL and OCSP checks.
        /// </summary>
        private string _applicationPolicy = "";
        private bool _checkTime = true;
        private bool _checkIssuers = true;
        private string _requiredUsage = "";
        /// <summary>
        /// Despite the name, this value is passed to OcspRequest.SetHashAlgorithm when it is set.
        /// </summary>
        private string _ocspResponderUrl = "";

        public void SetContext(HandshakeBase context) {
            _context = context;
        }

        /// <summary>
        /// Falls back to CancellationToken.None so handler downloads still work before any context
        /// is attached.
        /// </summary>
        public CancellationToken GetCancellationToken() {
            HandshakeBase context = _context;
            if (context == null) {
                return CancellationToken.None;
            }
            return context.GetCancellationToken();
        }

        public IChainHandler GetHandler() {
            return _handler;
        }

        /// <summary>
        /// A handler that is also a HandshakeBase becomes the context too, so its cancellation
        /// token flows into the downloads it serves.
        /// </summary>
        public void SetHandler(IChainHandler handler) {
            _handler = handler;
            if (handler is HandshakeBase) {
                SetContext((HandshakeBase)handler);
            }
        }

        /// <summary>
        /// Parses the CRL-path bundle once and appends Windows intermediate CAs, which depend on
        /// _useSystemStore. It then drops excluded issuers. It returns null while StringUtil._Hch
        /// reports true for _crlPath and nothing is cached.
        /// </summary>
        private List<Certificate2> GetCrlPathCertificates() {
            if (_crlPathCertificates == null && !StringUtil._Hch(_crlPath)) {
                _crlPathCertificates = CertificateHelper.SplitCertificateBundle(_crlPath);
                _crlPathCertificates.AddRange(CertificateHelper.GetWindowsIntermediateCas(_useSystemStore));
                RemoveExcludedIssuers(_crlPathCertificates, _excludedIssuers);
            }

            return _crlPathCertificates;
        }

        public void SetCrlPath(string path) {
            _crlPath = path;
            _crlPathCertificates = null;
        }

        /// <summary>
        /// Parses the OCSP-path bundle once, without adding system intermediates. The result
        /// doubles as a trust-anchor list in IsTrustedRoot.
        /// </summary>
        private List<Certificate2> GetOcspPathCertificates() {
            if (_ocspPathCertificates == null && !StringUtil._Hch(_ocspPath)) {
                _ocspPathCertificates = CertificateHelper.SplitCertificateBundle(_ocspPath);
                RemoveExcludedIssuers(_ocspPathCertificates, _excludedIssuers);
            }

            return _ocspPathCertificates;
        }

        public void SetOcspPath(string path) {
            _ocspPath = path;
            _ocspPathCertificates = null;
        }

        /// <summary>
        /// Changing the exclusion list invalidates all three caches, because each one was filtered
        /// with the old list.
        /// </summary>
        public void ResetCaches(string excludedIssuers) {
            _excludedIssuers = excludedIssuers;
            _ocspPathCertificates = null;
            _crlPathCertificates = null;
            _rootCertificates = null;
        }

        /// <summary>
        /// Unlike the two path caches, this loads whenever the cache is empty, whatever _rootPath
        /// holds. It reads the root entries from _rootPath and from the system store when
        /// _useSystemStore is true.
        /// </summary>
        public List<Certificate2> LoadCustomCache() {
            if (_rootCertificates == null) {
                _rootCertificates = CertificateHelper.LoadSystemStoreEntries(_rootPath, _useSystemStore);
                RemoveExcludedIssuers(_rootCertificates, _excludedIssuers);
            }

            return _rootCertificates;
        }

        public string GetRootPath() {
            return _rootPath;
        }

        public void SetRootPath(string path) {
            _rootPath = path;
            _rootCertificates = null;
        }

        public bool GetUseSystemStore() {
            return _useSystemStore;
        }

        public void SetUseSystemStore(bool value) {
            _useSystemStore = value;
            _rootCertificates = null;
        }

        public int GetRevocationFlags() {
            return _revocationFlags;
        }

        public void SetRevocationFlags(int value) {
            _revocationFlags = value;
        }

        public string GetApplicationPolicy() {
            return _applicationPolicy;
        }

        public void SetApplicationPolicy(string value) {
            _applicationPolicy = value;
        }

        public int GetRevocationMode(int value) {
            return _revocationMode;
        }

        public void SetRevocationMode(int value) {
            _revocationMode = value;
        }

        public bool GetCheckTime() {
            return _checkTime;
        }

        public void SetCheckTime(bool value) {
            _checkTime = value;
        }

        public bool GetCheckIssuers() {
            return _checkIssuers;
        }

        public void SetCheckIssuers(bool value) {
            _checkIssuers = value;
        }

        public void SetCheckPolicies(bool value) {
            _checkPolicies = value;
        }

        public bool GetCheckPolicies() {
            return _checkPolicies;
        }

        public void SetRequiredUsage(string value) {
            _requiredUsage = value;
        }

        public string GetRequiredUsage() {
            return _requiredUsage;
        }

        public string GetOcspResponderUrl() {
            return _ocspResponderUrl;
        }

        public void SetOcspResponderUrl(string value) {
            _ocspResponderUrl = value;
        }

        public void SetSkipChainBuild(bool value) {
            _skipChainBuild = value;
        }

        public bool GetSkipChainBuild() {
            return _skipChainBuild;
        }

        /// <summary>
        /// Returns a result code, with messages[0] set by evaluation and errors[0] set only when an
        /// exception escapes. In that case the result is 275. If the first evaluation leaves
        /// exactly the untrusted-root or chain-invalid status, it retries with shorter candidate
        /// sets.
        /// </summary>
        public async Task<uint> ValidateChainAsync(Certificate2 certificate, string[] errors, string[] messages) {
            uint result = TlsConstants._vvd;

            try {
                int[] status = new int[1];
                List<Certificate2> candidates = GetCrlPathCertificates();
                // Copies the cached list, because the retry loop below removes entries and must
                // not shrink the shared cache.
                if (candidates != null) candidates = new List<Certificate2>(candidates);
                List<Certificate2> chain = BuildChain(certificate, candidates);

                result = await EvaluateChainPolicyAsync(chain, status, messages, null).ConfigureAwait(false);

                // Each pass runs only while the chain's last certificate came from the candidates.
                // It removes that certificate from both lists, rebuilds without it and
                // re-evaluates, stopping at the first retry that returns 0. For example, with a
                // chain of leaf, A, B where B is a candidate, the next build cannot pick B and may
                // end at another issuer.
                while ((status[0] == FlagOcspCheck || status[0] == FlagChainInvalid) && candidates != null && candidates.Count > 0 && chain.Count > 1 && candidates.Contains(ArrayHelper.GetLastElement<Certificate2>(chain))) {
                    candidates.Remove(chain[chain.Count - 1]);
                    chain.RemoveAt(chain.Count - 1);

                    List<Certificate2> retryChain = BuildChain(certificate, candidates);
                    string[] retryMessages = new string[] {""};
                    // EvaluateChainPolicyAsync only ORs bits into status[0], so the bits from the
                    // previous attempt must be cleared first.
                    status[0] = 0;

                    uint retryResult = await EvaluateChainPolicyAsync(retryChain, status, retryMessages, null).ConfigureAwait(false);

                    if (retryResult == 0) {
                        result = retryResult;
                        // Only a successful retry replaces the message. A failed retry leaves the
                        // first evaluation's result and message in place.
                        messages[0] = retryMessages[0];
                        break;
                    }
                }
            } catch (Exception ex) {
                errors[0] = "Error verifying certificate chain: " + MailException.GetMessage(ex);
                result = 275u;
            }

            return result;
        }

        public List<Certificate2> BuildChainCertificates(Certificate2 certificate) {
            return BuildChain(certificate, GetCrlPathCertificates());
        }

        /// <summary>
        /// Copies each certificate from its raw bytes, so the list and later removals never touch
        /// the certificate's own chain objects. It then extends from the end of the chain in this
        /// order: candidates, the OCSP-path bundle, and the root cache. The root cache is used only
        /// when issuer checking is on and the OCSP-path step did not report an extension.
        /// </summary>
        private List<Certificate2> BuildChain(Certificate2 certificate, List<Certificate2> candidates) {
            List<Certificate2> chain = new List<Certificate2>();
            Certificate2[] chainCertificates = certificate.GetChain();
            for (int i = 0; i < chainCertificates.Length; i++) {
                chain.Add(new Certificate2(chainCertificates[i].GetRawCertificate()));
            }

            RemoveExcludedIssuers(chain, _excludedIssuers);
            bool extended = false;

            if (candidates != null && candidates.Count > 0) {
                // The return value of this first extension is not kept, so it does not stop the
                // later steps from running.
                CertificateHelper.TryExtendChainFromEnd(chain, candidates);
            }

            if (!StringUtil._Hch(_ocspPath)) {
                extended = CertificateHelper.TryExtendChainFromEnd(chain, GetOcspPathCertificates());
            }

            if (_checkIssuers && !extended) {
                CertificateHelper.TryExtendChainFromEnd(chain, LoadCustomCache());
            }

            return chain;
        }

        /// <summary>
        /// Evaluates the chain and adds problem bits into status[0] without clearing it first.
        /// certStatus may be null; when present it needs at least as many entries as the chain,
        /// because entries are indexed by chain position.
        /// </summary>
        public async Task<uint> EvaluateChainPolicyAsync(List<Certificate2> chain, int[] status, string[] messages, int[] certStatus) {
            uint result = TlsConstants._vvd;

            // Cuts the chain just after the first trusted root, so certificates above a trust
            // anchor are not checked.
            if (!_skipChainBuild) {
                List<Certificate2> truncated = new List<Certificate2>();

                for (int i = 0; i < chain.Count; i++) {
                    truncated.Add(chain[i]);

                    if (IsTrustedRoot(chain[i])) {
                        break;
                    }
                }

                chain = truncated;
            }

            for (int i = 0; i < chain.Count; i++) {
                // Every certificate that CompareDate reports as nonzero against _applicationPolicy
                // sets the date bit for the whole chain and marks its own entry.
                if (chain[i].CompareDate(_applicationPolicy) != 0) {
                    status[0] |= FlagCrlCheck;

                    if (certStatus != null) {
                        certStatus[i] |= RevocationFlagExclude;
                    }
                }
            }

            if (_checkPolicies) {
                // Starts at index 1 because only issuers are checked. An issuer whose basic
                // constraints report _p3E false, or whose key-usage text lacks "Certificate
                // Signing", gets flagged.
                for (int i = 1; i < chain.Count; i++) {
                    Certificate2 issuer = chain[i];

                    if (!issuer.GetBasicConstraints()._p3E) {
                        status[0] |= FlagOcspRevoked;

                        if (certStatus != null) {
                            certStatus[i] |= RevocationFlagIgnore;
                        }
                    }

                    if (!issuer.GetKeyUsageText().Contains("Certificate Signing")) {
                        status[0] |= FlagTrustedRoot;

                        if (certStatus != null) {
                            certStatus[i] |= RevocationFlagIgnore;
                        }
                    }
                }
            }

            // Every comma-separated entry of _requiredUsage must appear among the leaf's policies.
            // For example, required "a,b" against policies "a" misses "b", which sets
            // FlagTrustedRoot and marks entry 0.
            if (!StringUtil._Hch(_requiredUsage)) {
                string[] requiredUsages = StringUtil._Ptj(_requiredUsage, ",");
                string[] policies = StringUtil._Ptj(chain[0].GetPolicies(), ",");

                for (int i = 0; i < requiredUsages.Length; i++) {
                    object[] policyList = policies;

                    if (!StringUtil._ymA(policyList, requiredUsages[i])) {
                        status[0] |= FlagTrustedRoot;

                        if (certStatus != null) {
                            certStatus[0] |= RevocationFlagIgnore;
                        }
                    }
                }
            }

            // The last certificate decides trust. If it is not in the OCSP-path bundle or, with
            // issuer checking on, the root cache, the untrusted bit is set.
            bool trustedRoot = IsTrustedRoot(chain[chain.Count - 1]);
            if (!trustedRoot) {
                status[0] |= FlagOcspCheck;

                if (certStatus != null) {
                    certStatus[chain.Count - 1] |= RevocationFlagRoot;
                }
            }

            // Platform trust evaluation runs only when issuers are checked, the chain is untrusted
            // locally, and StringUtil._Hch reports true for _applicationPolicy. Each of the two
            // branches replaces the untrusted bit with the platform's own outcome.
            if (_checkIssuers && !trustedRoot && StringUtil._Hch(_applicationPolicy)) {
                if (LicenseChecker._Q0H() && _checkTime) {
                    int trustStatus = 0;
                    int trustInfo = 0;
                    CertificateHelper._xOI(chain[chain.Count - 1].GetHandle(), ref trustStatus, ref trustInfo);
                    status[0] = (status[0] & ~FlagOcspCheck) | trustStatus;
                } else if (!LicenseChecker._Q0H() && CertificateHelper.IsCfAvailable()) {
                    byte[][] rawChain = new byte[chain.Count][];

                    for (int i = 0; i < chain.Count; i++) {
                        rawChain[i] = chain[i].GetRawCertificate();
                    }

                    int trustResult = CertificateHelper.EvaluateClientTrust(rawChain);
                    // A trust result of 1 or 4 counts as success and clears the bit. Any other
                    // value is ORed in as it is, so a result of 2 leaves status[0] with bit 2 set.
                    status[0] = (status[0] & ~FlagOcspCheck) | ((trustResult == 1 || trustResult == 4) ? 0 : trustResult);
                }
            }

            // With PolicyCheckOne set, date failures are ignored both for the chain and for each
            // certificate entry.
            if ((_revocationFlags & PolicyCheckOne) != 0) {
                status[0] &= ~FlagCrlCheck;

                if (certStatus != null) {
                    for (int i = 0; i < certStatus.Length; i++) {
                        certStatus[i] &= ~RevocationFlagExclude;
                    }
                }
            }

            // With PolicyCheckSixteen set and a self-same last certificate, the untrusted-root bit
            // is cleared chain-wide and per certificate.
            if ((_revocationFlags & PolicyCheckSixteen) != 0 && chain[chain.Count - 1].IsSameCertificate()) {
                status[0] &= ~FlagOcspCheck;

                if (certStatus != null) {
                    for (int i = 0; i < certStatus.Length; i++) {
                        certStatus[i] &= ~RevocationFlagRoot;
                    }
                }
            }

            // Only a MailException is caught here. It sets FlagChainFailed and carries its code
            // and message out as the result unless the date check below overrides them.
            try {
                await CheckRevocationAsync(chain, certStatus).ConfigureAwait(false);
            } catch (MailException ex) {
                status[0] |= FlagChainFailed;
                result = (uint)ex.GetErrorCode();
                messages[0] = ex.GetErrorMessage();
            }


            // The date bit has the highest precedence and overwrites even a revocation failure.
            // Without a revocation failure, any remaining bit gives _Rtc with the untrusted-root
            // message, and a zero status gives _vvd with "OK".
            if ((status[0] & FlagCrlCheck) != 0) {
                result = TlsConstants._X4c;
                messages[0] = "A required certificate is not within its validity period.";
            } else if ((status[0] & FlagChainFailed) == 0) {
                if (status[0] != 0) {
                    result = TlsConstants._Rtc;
                    messages[0] = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
                } else if ((status[0] & FlagOcspRevoked) != 0) {
                    result = TlsConstants._Rtc;
                    messages[0] = "The certificate or one of the certificates in the certificate chain has a policy constraints extension, and one of the issued certificates has a disallowed policy mapping extension or does not have a required issuance policies extension.";
                } else if ((status[0] & FlagTrustedRoot) != 0) {
                    result = TlsConstants._Rtc;
                    messages[0] = "The certificate or certificate chain is not valid for its proposed usage.";
                } else {
                    result = TlsConstants._vvd;
                    messages[0] = "OK";
                }
            }

            return result;
        }

        /// <summary>
        /// Walks the list backwards so that RemoveAt does not shift unvisited entries. The inner
        /// break stops after the first matching issuer name, so no certificate is removed twice.
        /// </summary>
        private void RemoveExcludedIssuers(List<Certificate2> certificates, string excludedIssuers) {
            if (StringUtil._Hch(excludedIssuers)) {
                return;
            }

            if (certificates == null) {
                return;
            }

            string[] issuers = StringUtil._F2g(excludedIssuers, ",", true, false);

            for (int i = certificates.Count - 1; i >= 0; i--) {
                for (int j = 0; j < issuers.Length; j++) {
                    if (StringUtil._f4b(issuers[j], certificates[i].GetIssuerText())) {
                        certificates.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Counts a certificate as trusted when CertificatesMatch finds it in the OCSP-path bundle
        /// or, with issuer checking on, in the root cache.
        /// </summary>
        private bool IsTrustedRoot(Certificate2 certificate) {
            List<Certificate2> roots = GetOcspPathCertificates();

            if (roots != null) {
                for (int i = 0; i < roots.Count; i++) {
                    if (CertificateHelper.CertificatesMatch(certificate, roots[i])) {
                        return true;
                    }
                }
            }

            if (_checkIssuers) {
                roots = LoadCustomCache();

                if (roots != null) {
                    for (int i = 0; i < roots.Count; i++) {
                        if (CertificateHelper.CertificatesMatch(certificate, roots[i])) {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks OCSP for chain[0] only. It returns true after a completed check and false when
        /// the check is skipped. It throws when OCSP is required but the certificate has no OCSP
        /// URL.
        /// </summary>
        public async Task<bool> CheckOcspAsync(List<Certificate2> chain, bool required, string checkDate) {
            Certificate2 certificate = chain[0];

            if (certificate.HasOcspUrl()) {
                return false;
            }

            if (certificate.GetOcspUrl().Length == 0) {
                if (required) {
                    throw new MailException(280, "OCSP check failed: OCSP is not supported by the certificate.");
                }

                return false;
            }

            // The next chain entry serves as issuer. A one-element chain passes null, which makes
            // the per-certificate check look for the issuer through the certificate's CA-issuer
            // URL.
            Certificate2 issuer = (chain.Count > 1) ? chain[1] : null;

            try {
                await CheckOcspForCertificateAsync(certificate, issuer, checkDate).ConfigureAwait(false);
            } catch (MailException ex) {
                // Re-wraps every failure as code 280, so a revoked certificate surfaces here as
                // 280 with the revocation message.
                throw new MailException(280, ex.GetErrorMessage());
            }

            return true;
        }

        /// <summary>
        /// Builds an OCSP request from the certificate and its issuer, posts it to the
        /// certificate's OCSP URL, and interprets the single response. A missing URL, a missing
        /// issuer, an empty or mismatched response, and an unknown status throw code 280; a revoked
        /// status throws RevokedErrorCode.
        /// </summary>
        public async Task CheckOcspForCertificateAsync(Certificate2 certificate, Certificate2 issuer, string checkDate) {
            if (certificate.HasOcspUrl()) {
                return;
            }

            string ocspUrl = certificate.GetOcspUrl();

            if (ocspUrl.Length == 0) {
                throw new MailException(280, "OCSP check failed: OCSP is not supported by the certificate.");
            }

            string issuerName = CertificateHelper.NormalizeDistinguishedName(certificate.GetIssuer());
            string issuerUrl = certificate.GetCaIssuerUrl();

            // Downloads the issuer only when none was supplied. The first certificate in the
            // download whose normalized name equals this certificate's normalized issuer name is
            // used.
            if (issuer == null && issuerUrl.Length > 0) {
                byte[] issuerData = await FetchAsync(certificate, issuer, OcspIssuerUrlType, issuerUrl, null, null).ConfigureAwait(false);

                if (issuerData == null || issuerData.Length == 0) {
                    throw new MailException(280, "Failed to get the issuer from the URL: " + issuerUrl);
                }

                CertificateCollection collection = new CertificateCollection();

                try {
                    CertificateHelper.ImportEntry(collection, issuerData, "");
                } catch (Exception) {
                    throw new MailException(280, "Failed to decode the issuer certificate");
                }

                ObjectList entries = collection.GetCertificates();

                for (int i = 0; i < entries.Count; i++) {
                    Certificate2 candidate = new Certificate2(((CertificateData)entries[i])._jSj());
                    string candidateName = CertificateHelper.NormalizeDistinguishedName(candidate.GetKeyName());

                    // When no entry matches, issuer stays null and the check below throws.
                    if (issuerName.Equals(candidateName)) {
                        issuer = candidate;
                        break;
                    }
                }
            }

            if (issuer == null) {
                throw new MailException(280, "Failed to find the issuer of the certificate: " + certificate.GetKeyName());
            }

            OcspRequest request = new OcspRequest();
            request.SetIssuerCertificate(issuer.GetRawCertificate());
            request.AddRequestCertificate(certificate.GetRawCertificate());

            if (!StringUtil._Hch(_ocspResponderUrl)) {
                request.SetHashAlgorithm(_ocspResponderUrl);
            }

            byte[] requestData = request.Encode();

            // Headers travel as a flat name/value list, which HttpDownloadAsync reads two entries
            // at a time.
            List<string> headers = new List<string>();
            headers.Add("Content-Type");
            headers.Add("application/ocsp-request");

            byte[] responseData = await FetchAsync(certificate, issuer, OcspUrlType, ocspUrl, headers, requestData).ConfigureAwait(false);

            if (responseData == null || responseData.Length == 0) {
                throw new MailException(280, "Failed to get a valid response from the OCSP endpoint: " + ocspUrl);
            }

            request.ParseResponse(responseData);
            List<OcspSingleResponse> responses = request.GetSingleResponses();

            // One certificate was requested, so exactly one single response is expected. Zero or
            // several responses are rejected.
            if (responses.Count != 1) {
                throw new MailException(280, "OCSP response doesn't match request");
            }

            OcspSingleResponse response = responses[0];

            // A _soI of 0 passes, 1 goes to revocation handling, 2 throws "Unknown certificate",
            // and any other value returns without error.
            if (response._soI != 0) {
                if (response._soI == 1) {
                    // When checkDate is given and the revocation time (_JFi._K5E as
                    // yyyyMMddHHmmss) is later than it, the certificate was still good at
                    // checkDate and the method returns. Otherwise the revocation is thrown.
                    if (!StringUtil._Hch(checkDate)) {
                        DateTime limit = DateTimeValue.ParseDate(checkDate);

                        if (DateTimeValue.ParseWithFormats(response._JFi._K5E, new string[] {"yyyyMMddHHmmss"}, true).CompareTo(limit) > 0) {
                            return;
                        }
                    }

                    throw new MailException(RevokedErrorCode, "The certificate was revoked. The revocation date is: " + response._JFi._K5E + ". Reason: " + response._JFi._jTD.ToString());
                } else if (response._soI == 2) {
                    throw new MailException(280, "Unknown certificate");
                }
            }
        }

        /// <summary>
        /// Runs a Single-mode CRL check for each certificate, skipping a self-same last certificate
        /// when the chain has more than one entry. Certificates without HTTP CRL URLs throw only
        /// when required is true, and every failure is re-wrapped as 280.
        /// </summary>
        public async Task CheckCrlAsync(List<Certificate2> chain, bool required, string checkDate) {
            int count = chain.Count;

            if (count > 1 && chain[count - 1].IsSameCertificate()) {
                count--;
            }

            for (int i = 0; i < count; i++) {
                Certificate2 certificate = chain[i];
                // The last checked certificate may have no following entry, in which case issuer
                // is null and the CRL signature check is skipped.
                Certificate2 issuer = i + 1 < chain.Count ? chain[i + 1] : null;

                if (certificate.GetCrlHttpUrls().Count == 0) {
                    if (required) {
                        throw new MailException(280, "CRL check failed: CRL is not supported by the certificate.");
                    }

                    continue;
                }

                try {
                    await CheckCrlForCertificateAsync(certificate, issuer, checkDate, CrlModeSingle).ConfigureAwait(false);
                } catch (MailException ex) {
                    throw new MailException(280, ex.GetErrorMessage());
                }
            }
        }

        /// <summary>
        /// Passes the request to the handler's _HMj together with the context's cancellation token.
        /// Without a handler it does nothing and leaves results empty.
        /// </summary>
        public async Task ValidateProxyAsync(Certificate2 certificate, Certificate2 issuer, string urlType, string url, List<string> headers, byte[] body, List<byte[]> results) {
            if (_handler != null) {
                await _handler._HMj(certificate, issuer, urlType, url, headers, body, results, GetCancellationToken()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// With a handler, the first array the handler placed in results is the response. Without
        /// one, the URL is fetched directly.
        /// </summary>
        private async Task<byte[]> FetchAsync(Certificate2 certificate, Certificate2 issuer, string urlType, string url, List<string> headers, byte[] body) {
            if (_handler != null) {
                List<byte[]> results = new List<byte[]>();
                await ValidateProxyAsync(certificate, issuer, urlType, url, headers, body, results).ConfigureAwait(false);
                return results[0];
            } else {
                return await HttpDownloadAsync(url, headers, body).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Sends a GET when body is null and a POST otherwise, following redirects. A non-OK status
        /// or any exception leaves output as it stands, so callers usually get an empty array,
        /// which every caller treats as a failed download.
        /// </summary>
        private static async Task<byte[]> HttpDownloadAsync(string url, List<string> headers, byte[] body) {
            HttpWebResponse response = null;
            MemoryStream output = new MemoryStream();

            try {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = (body == null ? "GET" : "POST");
                request.AllowAutoRedirect = true;

                if (headers != null) {
                    for (int i = 0; i < headers.Count; i += 2) {
                        // Content-Type is set through the property, because HttpWebRequest rejects
                        // it as a restricted header when it is added through the Headers
                        // collection.
                        if (StringUtil._f4b(headers[i], "Content-Type")) {
                            request.ContentType = headers[i + 1];
                        } else {
                            request.Headers.Add(headers[i], headers[i + 1]);
                        }
                    }
                }

                if (body != null) {
                    request.GetRequestStream().Write(body, 0, body.Length);
                }

                WebResponse webResponse = await request.GetResponseAsync();
                response = (HttpWebResponse)webResponse;

                if (response.StatusCode == HttpStatusCode.OK) {
                    using (Stream stream = response.GetResponseStream()) {
                        byte[] buffer = new byte[4096];
                        int read;

                        while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0) {
                            output.Write(buffer, 0, read);
                        }
                    }
                }
            } catch {
            } finally {
                if (response != null) {
                    response.Close();
                }
            }

            return output.ToArray();
        }

        /// <summary>
        /// Returns at once when revocation checking is off or the chain is empty. A self-same last
        /// certificate (with more than one entry) or a trusted last certificate is not checked.
        /// Without certStatus the first failure is thrown at once; with it, every failing position
        /// is marked, checking continues, and the first failure is thrown at the end.
        /// </summary>
        private async Task CheckRevocationAsync(List<Certificate2> chain, int[] certStatus) {
            if (_revocationMode == ChainStatusNone || chain.Count == 0) {
                return;
            }

            int count = chain.Count;
            Certificate2 last = chain[count - 1];

            if ((count > 1 && last.IsSameCertificate()) || IsTrustedRoot(last)) {
                count--;
            }

            MailException firstError = null;

            for (int i = 0; i < count; i++) {
                try {
                    Certificate2 certificate = chain[i];
                    Certificate2 issuer = i + 1 < chain.Count ? chain[i + 1] : null;
                    bool hasOcsp = !StringUtil._Hch(certificate.GetOcspUrl());
                    bool hasCrl = (certificate.GetCrlHttpUrls().Count > 0);

                    // Modes 1, 2 and 4 check one source and skip certificates that lack it: 1 CRL
                    // in Strict mode, 2 OCSP, 4 CRL in Any mode. Mode 3 runs CRL and OCSP on the
                    // same certificate, and mode 5 behaves like mode 2.
                    if (_revocationMode == ChainStatusOne) {
                        if (!hasCrl) {
                            continue;
                        }

                        await CheckCrlForCertificateAsync(certificate, issuer, _applicationPolicy, CrlModeStrict).ConfigureAwait(false);
                    } else if (_revocationMode == ChainStatusTwo) {
                        if (!hasOcsp) {
                            continue;
                        }

                        await CheckOcspForCertificateAsync(certificate, issuer, _applicationPolicy).ConfigureAwait(false);
                    } else if (_revocationMode == ChainStatusThree) {
                        if (hasCrl) {
                            await CheckCrlForCertificateAsync(certificate, issuer, _applicationPolicy, CrlModeStrict).ConfigureAwait(false);
                        }

                        if (hasOcsp) {
                            await CheckOcspForCertificateAsync(certificate, issuer, _applicationPolicy).ConfigureAwait(false);
                        }
                    } else if (_revocationMode == ChainStatusFour) {
                        if (!hasCrl) {
                            continue;
                        }

                        await CheckCrlForCertificateAsync(certificate, issuer, _applicationPolicy, CrlModeAny).ConfigureAwait(false);
                    } else if (_revocationMode == ChainStatusFive) {
                        if (!hasOcsp) {
                            continue;
                        }

                        await CheckOcspForCertificateAsync(certificate, issuer, _applicationPolicy).ConfigureAwait(false);
                    } else if (_revocationMode == ChainStatusSix) {
                        if (!(hasCrl || hasOcsp)) {
                            continue;
                        }

                        if (hasCrl) {
                            try {
                                await CheckCrlForCertificateAsync(certificate, issuer, _applicationPolicy, CrlModeAny).ConfigureAwait(false);
                                continue;
                            } catch (MailException checkError) {
                                if (checkError.GetErrorCode() == RevokedErrorCode) {
                                    throw;
                                } else if (checkError.GetErrorCode() == 301) {
                                    throw;
                                }
                            }
                        }

                        if (hasOcsp) {
                            try {
                                await CheckOcspForCertificateAsync(certificate, issuer, _applicationPolicy).ConfigureAwait(false);
                                continue;
                            } catch (MailException checkError) {
                                if (checkError.GetErrorCode() == RevokedErrorCode) {
                                    throw;
                                } else if (checkError.GetErrorCode() == 301) {
                                    throw;
                                }
                            }
                        }

                        throw new MailException(280, "CRL/OCSP check failed for the certificate [" + certificate.GetKeyName() + "]");
                    } else if (_revocationMode == ChainStatusSeven) {
                        if (!(hasCrl || hasOcsp)) {
                            continue;
                        }

                        if (hasOcsp) {
                            try {
                                await CheckOcspForCertificateAsync(certificate, issuer, _applicationPolicy).ConfigureAwait(false);
                                continue;
                            } catch (MailException checkError) {
                                if (checkError.GetErrorCode() == RevokedErrorCode) {
                                    throw;
                                } else if (checkError.GetErrorCode() == 301) {
                                    throw;
                                }
                            }
                        }

                        if (hasCrl) {
                            try {
                                await CheckCrlForCertificateAsync(certificate, issuer, _applicationPolicy, CrlModeAny).ConfigureAwait(false);
                                continue;
                            } catch (MailException checkError) {
                                if (checkError.GetErrorCode() == RevokedErrorCode) {
                                    throw;
                                } else if (checkError.GetErrorCode() == 301) {
                                    throw;
                                }
                            }
                        }

                        throw new MailException(280, "CRL/OCSP check failed for the certificate [" + certificate.GetKeyName() + "]");
                    } else {
                        // In the bitmask form, a missing CRL throws only when FlagCrlOptional is
                        // set. With FlagCrlRequired alone the certificate's CRL step is skipped,
                        // and an available CRL is checked in Single mode.
                        if ((_revocationMode & FlagCrlRequired) != 0 || (_revocationMode & FlagCrlOptional) != 0) {
                            if (!hasCrl) {
                                if ((_revocationMode & FlagCrlOptional) != 0) {
                                    throw new MailException(280, "CRL is not available for the certificate [" + certificate.GetKeyName() + "]");
                                }
                            } else {
                                await CheckCrlForCertificateAsync(certificate, issuer, _applicationPolicy, CrlModeSingle).ConfigureAwait(false);
                            }
                        }

                        // The OCSP step follows the same rule with FlagOcspOptional and
                        // FlagOcspRequired, and it runs after the CRL step for the same
                        // certificate.
                        if ((_revocationMode & FlagOcspRequired) != 0 || (_revocationMode & FlagOcspOptional) != 0) {
                            if (!hasOcsp) {
                                if ((_revocationMode & FlagOcspOptional) != 0) {
                                    throw new MailException(280, "OCSP is not available for the certificate [" + certificate.GetKeyName() + "]");
                                }
                            } else {
                                await CheckOcspForCertificateAsync(certificate, issuer, _applicationPolicy).ConfigureAwait(false);
                            }
                        }
                    }
                } catch (MailException error) {
                    // A revocation is reported as code 280 but marked RevocationFlagEntire. Every
                    // other failure is marked RevocationFlagStrict.
                    bool revoked = error.GetErrorCode() == RevokedErrorCode;

                    if (revoked) {
                        error = new MailException(280, error.GetErrorMessage());
                    }

                    if (certStatus == null) {
                        throw error;
                    }

                    if (firstError == null) {
                        firstError = error;
                    }

                    certStatus[i] |= revoked ? RevocationFlagEntire : RevocationFlagStrict;
                }
            }

            if (firstError != null) {
                throw firstError;
            }
        }

        /// <summary>
        /// Tries the certificate's HTTP CRL URLs in order. For each it downloads and parses the
        /// CRL, verifies its signature against the issuer when one is known, and looks up the
        /// serial number. A URL counts as succeeded when it was parsed and checked without finding
        /// a revocation. In Any mode with two URLs where the first download is empty and the second
        /// passes, succeeded ends at 1 and nothing is thrown.
        /// </summary>
        private async Task CheckCrlForCertificateAsync(Certificate2 certificate, Certificate2 issuer, string checkDate, int mode) {
            List<string> urls = certificate.GetCrlHttpUrls();
            string triedUrls = "";
            int succeeded = 0;

            for (int i = 0; i < urls.Count; i++) {
                string url = urls[i];
                triedUrls += (i > 0 ? ", " : "") + url;

                try {
                    byte[] crlData = await FetchAsync(certificate, issuer, CrlUrlType, url, null, null).ConfigureAwait(false);

                    if (crlData == null || crlData.Length == 0) {
                        throw new MailException(280, "Failed to get a valid response from the CRL endpoint: " + url);
                    }

                    CrlParser crl = new CrlParser();
                    crl._Jag(crlData);

                    // A signature check that throws counts as invalid, so with a known issuer
                    // every unverifiable CRL is rejected.
                    if (issuer != null) {
                        bool validSignature = false;

                        try {
                            validSignature = CertificateHelper.VerifySignedData(issuer, crl._Hid, crl._YLF, crl._2nc);
                        } catch (Exception) {
                        }

                        if (!validSignature) {
                            throw new MailException(280, "Invalid signature over the CRL.");
                        }
                    }

                    // The serial number is turned into bytes by StringUtil._58C and compared
                    // numerically with each revoked entry in crl._KQd.
                    byte[] serialNumber = StringUtil._58C(certificate.GetSerialNumber());

                    for (int j = 0; j < crl._KQd.Count; j++) {
                        if (CertificateHelper.AreByteNumbersEqual((byte[])crl._KQd[j], serialNumber)) {
                            // A revocation dated later than checkDate does not count. The break
                            // leaves the serial loop and the CRL counts as passed.
                            if (!StringUtil._Hch(checkDate)) {
                                DateTime limit = DateTimeValue.ParseDate(checkDate);

                                if (DateTimeValue.ParseWithFormats((string)crl._jb[j], new string[] {"yyyyMMddHHmmss"}, true).CompareTo(limit) > 0) {
                                    break;
                                }
                            }

                            throw new MailException(RevokedErrorCode, "The certificate was revoked. The revocation date is: " + crl._jb[j]);
                        }
                    }

                    succeeded++;

                    // Single mode stops after the first passing URL. The URLs before it may have
                    // failed silently.
                    if (mode == CrlModeSingle) {
                        break;
                    }
                } catch (MailException error) {
                    // Strict mode rethrows any MailException, including empty downloads and bad
                    // signatures. The other modes rethrow only a revocation or code 301 and move
                    // on to the next URL.
                    if (mode == CrlModeStrict) {
                        throw;
                    }

                    if (error.GetErrorCode() == RevokedErrorCode) {
                        throw;
                    }

                    if (error.GetErrorCode() == 301) {
                        throw;
                    }
                } catch (Exception error) {
                    if (mode == CrlModeStrict) {
                        throw new MailException(280, MailException.GetMessage(error));
                    }
                }
            }

            // When no URL passed, all attempted URLs are reported, for example "url1, url2". A
            // certificate without HTTP CRL URLs also ends here, with an empty list.
            if (succeeded == 0) {
                throw new MailException(280, "Failed to get a valid response from the CRL endpoint: " + triedUrls);
            }
        }
    }
}
