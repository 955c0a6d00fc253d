/*
 * Builds certificate chains and validates them against configurable trust lists, then runs
 * optional CRL and OCSP revocation checks. Three certificate lists (explicit, secondary, default)
 * are loaded lazily and cached, each filtered by the exclusion list. Every setter clears the
 * caches it affects, so the next getter reloads them. BuildChain extends a certificate's own chain
 * from those lists, and ValidateChainAsync then trims the chain, accumulates problem bits in a
 * shared flag word, runs revocation checks and maps the bits to a result code and message. Network
 * fetches go through SendRequestAsync, which uses requestSender when one is set and a plain HTTP
 * request otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Records
{
	internal sealed class ChainValidator
    {
        /// <summary>
        /// Source for GetExplicitCerts; while TextHelper.NN reports true for it, no explicit list
        /// is loaded and BuildChain skips that step.
        /// </summary>
        private string explicitPath = "";
        private string secondaryPath = "";
        private string excludeFilter = "";
        private string defaultPath = "";
        private int validationFlags = 0; // A bit mask indicating which security checks to suppress.
        /// <summary>
        /// Passed to CertificateUtil.i and CertificateUtil.Fo when the explicit and default lists
        /// load.
        /// </summary>
        private bool includeSystemRoots = true;
        /// <summary>
        /// Set through SetPurpose; passed to each element's z check, tested before the platform
        /// fallback, and used as the reference time when deciding whether a revocation date counts.
        /// </summary>
        private string referenceTime = "";
        /// <summary>
        /// 0 disables revocation checks; 1 to 7 select fixed CRL/OCSP strategies in
        /// CheckRevocationAsync; any other value is read as bits 256/512 (CRL) and 1024/2048
        /// (OCSP), where the higher bit of each pair makes the check mandatory.
        /// </summary>
        private int revocationMode = 0;
        private bool allowFallback = true;
        private bool useDefaultStore = true; // Whether to check the default certificate store when verifying the certificate chain.
        /// <summary>
        /// When true, ValidateChainAsync checks every element after the leaf for the iK().M value
        /// and the "Certificate Signing" usage.
        /// </summary>
        private bool checkCaConstraints = false;
        /// <summary>
        /// Comma-separated list; each entry must appear in the leaf certificate's ig() usage list.
        /// </summary>
        private string requiredUsages = "";
        /// <summary>
        /// Passed to OcspRequestBuilder.B when TextHelper.NN reports false for it.
        /// </summary>
        private string ocspOption = "";
        /// <summary>
        /// When false, ValidateChainAsync drops every certificate after the first one IsTrusted
        /// accepts.
        /// </summary>
        private bool keepFullChain = false;
        /// <summary>
        /// Caches for the three lists; null means not loaded yet, and the setters reset them to
        /// null to force a reload.
        /// </summary>
        private System.Collections.Generic.List<CertificateData> explicitCerts = null;
        private System.Collections.Generic.List<CertificateData> secondaryCerts = null;
        private System.Collections.Generic.List<CertificateData> defaultCerts = null;
        /// <summary>
        /// When non-null, all CRL, OCSP and issuer fetches are delegated to it instead of
        /// HttpPostAsync.
        /// </summary>
        private IRequestSender requestSender = null;


        public ChainValidator()
        {
            
        }
        
        /// <summary>
        /// Loads the list from explicitPath, appends CertificateUtil.i output and removes excluded
        /// entries. The result is cached until SetExplicitPath or SetExcludeFilter resets it, and
        /// null is returned while the path is unset.
        /// </summary>
        private System.Collections.Generic.List<CertificateData> GetExplicitCerts()
        {
            if (explicitCerts == null && !TextHelper.NN(explicitPath))
            {
                explicitCerts = CertificateUtil.OL(explicitPath);
                explicitCerts.AddRange(CertificateUtil.i(includeSystemRoots));
                RemoveExcluded(explicitCerts, excludeFilter);
            }
	
            return explicitCerts;
        }
	
        
        /// <summary>
        /// Clearing the cache makes the next GetExplicitCerts call reload from the new path.
        /// </summary>
        public void SetExplicitPath(string path)
        {
            explicitPath = path;
            explicitCerts = null;
        }
        
        /// <summary>
        /// Loads and filters like GetExplicitCerts, but without appending CertificateUtil.i output.
        /// This list is also the first trust source consulted by IsTrusted.
        /// </summary>
        private System.Collections.Generic.List<CertificateData> GetSecondaryCerts()
        {
            if (secondaryCerts == null && !TextHelper.NN(secondaryPath))
            {
                secondaryCerts = CertificateUtil.OL(secondaryPath);
                RemoveExcluded(secondaryCerts, excludeFilter);
            }
	
            return secondaryCerts;
        }
	
        
        public void SetSecondaryPath(string path)
        {
            secondaryPath = path;
            secondaryCerts = null;
        }
        
        /// <summary>
        /// The filter applies to all three lists, so all three caches are cleared.
        /// </summary>
        public void SetExcludeFilter(string filter)
        {
            excludeFilter = filter;
            secondaryCerts = null;
            explicitCerts = null;
            defaultCerts = null;
        }

        /// <summary>
        /// Unlike the other two getters, this one loads even when defaultPath is empty, passing the
        /// path and includeSystemRoots to CertificateUtil.Fo.
        /// </summary>
        public System.Collections.Generic.List<CertificateData> BuildDefaultList()
        {
            if (defaultCerts == null)
            {
                defaultCerts = CertificateUtil.Fo(defaultPath, includeSystemRoots);
                RemoveExcluded(defaultCerts, excludeFilter);
            }

            return defaultCerts;
        }

        public void SetDefaultPath(string path)
        {
            defaultPath = path;
            defaultCerts = null;
        }

        /// <summary>
        /// Resets defaultCerts so the next BuildDefaultList call reloads with the new setting.
        /// </summary>
        public void SetIncludeSystemRoots(bool include)
        {
            includeSystemRoots = include;
            defaultCerts = null;
        }

        /// <summary>
        /// Bit 1 clears validity failures in ValidateChainAsync; bit 16 clears the untrusted-root
        /// failure when the last element passes pY().
        /// </summary>
        public void SetValidationFlags(int flags)
        {
            validationFlags = flags;
        }

        /// <summary>
        /// Stores the value in referenceTime, which ValidateChainAsync and the revocation checks
        /// use as their reference time.
        /// </summary>
        public void SetPurpose(string value)
        {
            referenceTime = value;
        }

        public void SetRevocationMode(int mode)
        {
            revocationMode = mode;
        }

        public void SetAllowFallback(bool allow)
        {
            allowFallback = allow;
        }
        

		/// <summary>
		/// Returns the code from ValidateChainAsync, whose message lands in validationMessages[0].
		/// Any exception from building or validating writes its text to statusMessages[0] and
		/// returns 275, so both arrays need at least one slot. Passing null element flags means
		/// revocation failures abort instead of being recorded per element.
		/// </summary>
		public async System.Threading.Tasks.Task<uint> VerifyChainAsync(CertificateData certificate, string[] statusMessages, string[] validationMessages)
    	{
            uint result;
            System.Collections.Generic.List<CertificateData> chain;
            int[] flags;

            result = ChainResultCodes.dae;
            try
            {
                // A one-element array lets ValidateChainAsync accumulate bits that stay visible to
                // the caller.
                flags = new int[1];
                chain = BuildChain(certificate);
                result = await ValidateChainAsync(chain, flags, validationMessages, null);
            }
            catch (Exception ex)
            {
                statusMessages[0] = "Error verifying certificate chain: " + TlsException.K(ex);
                result = 275;
            }

            return result;
    	}

        /// <summary>
        /// Each certificate from W() is rebuilt as a new CertificateData from its ii() encoding
        /// before the excluded names are removed. The chain is then extended with
        /// CertificateUtil.cz using the explicit, secondary and default lists in that order.
        /// </summary>
        public System.Collections.Generic.List<CertificateData> BuildChain(CertificateData certificate)
        {
            System.Collections.Generic.List<CertificateData> chain;
            CertificateData[] certificates;
            int index;
            bool found;

            chain = new System.Collections.Generic.List<CertificateData>();
            certificates = certificate.W();
            for (index = 0; index < certificates.Length; index += 1)
                chain.Add(new CertificateData(certificates[index].ii()));

            RemoveExcluded(chain, excludeFilter);

            found = false;

            // The return value of this extension is ignored; only the secondary list's result
            // decides whether the default list is tried.
            if (!TextHelper.NN(explicitPath))
                CertificateUtil.cz(chain, GetExplicitCerts());

            if (!TextHelper.NN(secondaryPath))
                found = CertificateUtil.cz(chain, GetSecondaryCerts());

            // Skipped when the secondary list reported success or the default store is disabled.
            if (useDefaultStore && !found)
                CertificateUtil.cz(chain, BuildDefaultList());

            return chain;
        }

        /// <summary>
        /// flags[0] collects chain-wide bits: 1 validity, 16 usage, 32 untrusted root, 1024 CA
        /// constraint and 1048576 revocation error. When elementFlags is given, it must be at least
        /// as long as the chain and receives per-element bits 2, 4, 8, plus 1 or 16 from
        /// CheckRevocationAsync. The chain must not be empty, because its last element is read
        /// unconditionally.
        /// </summary>
        public async System.Threading.Tasks.Task<uint> ValidateChainAsync(System.Collections.Generic.List<CertificateData> chain, int[] flags, string[] messages, int[] elementFlags)
        {
            uint result;
            int index;
            CertificateData certificate;
            string[] required;
            string[] usages;
            bool rootTrusted;
            int status;
            int extra;
            byte[][] encoded;
            int code;
            System.Collections.Generic.List<CertificateData> trimmed;

            result = ChainResultCodes.dae;

            // Cut the chain after the first trusted certificate
            if (!keepFullChain)
            {
                // Example: for [leaf, intermediate, root] with the intermediate trusted, the chain
                // becomes [leaf, intermediate]; if nothing is trusted, the whole chain is kept.
                trimmed = new System.Collections.Generic.List<CertificateData>();
                for (index = 0; index < chain.Count; index += 1)
                {
                    trimmed.Add(chain[index]);
                    if (IsTrusted(chain[index]))
                        break;
                }

                chain = trimmed;
                trimmed = null;
            }


            for (index = 0; index < chain.Count; index += 1)
            {
                // A nonzero z result against referenceTime marks the element as outside its
                // validity period.
                if (chain[index].z(referenceTime) != 0)
                {
                    flags[0] |= 1;
                    if (elementFlags != null)
                        elementFlags[index] |= 2;
                }
            }


            if (checkCaConstraints)
            {
                // Index 0 is the leaf, so only issuing certificates are checked. Both failures set
                // per-element bit 8, but they set different chain-wide bits.
                for (index = 1; index < chain.Count; index += 1)
                {
                    certificate = chain[index];
                    if (!certificate.iK().M)
                    {
                        flags[0] |= 1024;
                        if (elementFlags != null)
                            elementFlags[index] |= 8;
                    }

                    if (!certificate.pO().Contains("Certificate Signing"))
                    {
                        flags[0] |= 16;
                        if (elementFlags != null)
                            elementFlags[index] |= 8;
                    }
                }
            }


            // Check required usages
            if (!TextHelper.NN(requiredUsages))
            {
                // Every required usage missing from the leaf's list sets bit 16 and marks the leaf
                // with bit 8.
                required = TextHelper.E(requiredUsages, ",");
                usages = TextHelper.E(chain[0].ig(), ",");
                for (index = 0; index < required.Length; index += 1)
                {
                    // The string array is passed through an object[] reference to match
                    // TextHelper.g's parameter type.
                    object[] usageItems = usages;
                    if (!TextHelper.g(usageItems, required[index]))
                    {
                        flags[0] |= 16;
                        if (elementFlags != null)
                            elementFlags[0] |= 8;
                    }
                }

                required = null;
                usages = null;
            }


            // Check if the root certificate is trusted
            rootTrusted = IsTrusted(chain[chain.Count - 1]);
            // After trimming, the last element is the first trusted certificate whenever one was
            // found, so this fires only when no element was trusted.
            if (!rootTrusted)
            {
                flags[0] |= 32;
                if (elementFlags != null)
                    elementFlags[chain.Count - 1] |= 4;
            }


            // Platform fallback, reached only for an untrusted root. Both branches overwrite
            // flags[0] entirely, discarding bits set above, while elementFlags keeps its marks.
            if (useDefaultStore && !rootTrusted && TextHelper.NN(referenceTime))
            {
                if (EmptyArrays.M() && allowFallback)
                {
                    status = 0;
                    extra = 0;
                    CertificateUtil.C(chain[chain.Count - 1].px(), ref status, ref extra);
                    // The status from CertificateUtil.C for the root's px() value becomes the
                    // whole flag word.
                    flags[0] = status;
                }
                else if (CertificateUtil.r())
                {
                    encoded = new byte[chain.Count][];
                    for (index = 0; index < chain.Count; index += 1)
                        encoded[index] = chain[index].ii();

                    code = CertificateUtil.C(encoded);
                    // Codes 1 and 4 map to zero, so the chain reports "OK" unless revocation
                    // fails; any other code is kept as the flag word.
                    flags[0] = code == 1 || code == 4 ? 0 : code;
                    encoded = null;
                }
            }


            // Runs after the fallback, so the suppression also applies to a flag word that the
            // fallback replaced.
            if ((validationFlags & 1) != 0)
            {
                flags[0] &= ~1;
                if (elementFlags != null)
                {
                    for (index = 0; index < elementFlags.Length; index += 1)
                        elementFlags[index] &= ~2;
                }
            }
            
            
            // Requires both suppression bit 16 and pY() on the last element before the
            // untrusted-root bits are cleared.
            if ((validationFlags & 16) != 0 && chain[chain.Count - 1].pY())
            {
                flags[0] &= ~32;
                if (elementFlags != null)
                {
                    for (index = 0; index < elementFlags.Length; index += 1)
                        elementFlags[index] &= ~4;
                }
            }
            

            // Only TlsException is absorbed here; any other exception propagates to the caller,
            // where VerifyChainAsync turns it into 275.
            try
            {
                await CheckRevocationAsync(chain, elementFlags);
            }
            catch (TlsException ex)
            {
                flags[0] |= 1048576;
                result = (uint)ex.K();
                messages[0] = ex.T();
            }

            // A validity failure takes precedence even over a revocation result. A revocation
            // error keeps the result and message set in the catch block above. Otherwise any bit
            // outside 1024 and 16 reports an untrusted root. Example: 48 (32 and 16) masks to 32,
            // giving the root message; 16 alone gives the usage message.
            if ((flags[0] & 1) != 0)
            {
                result = ChainResultCodes.K;
                messages[0] = "A required certificate is not within its validity period.";
            }
            else if ((flags[0] & 1048576) == 0)
            {
                if ((flags[0] & ~(1024 | 16)) != 0)
                {
                    result = ChainResultCodes.daf;
                    messages[0] = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
                }
                else if ((flags[0] & 1024) != 0)
                {
                    result = ChainResultCodes.daf;
                    messages[0] = "The certificate or one of the certificates in the certificate chain has a policy constraints extension, and one of the issued certificates has a disallowed policy mapping extension or does not have a required issuance policies extension.";
                }
                else if ((flags[0] & 16) != 0)
                {
                    result = ChainResultCodes.daf;
                    messages[0] = "The certificate or certificate chain is not valid for its proposed usage.";
                }
                else
                {
                    result = ChainResultCodes.dae;
                    messages[0] = "OK";
                }
            }

            return result;
		}

        /// <summary>
        /// Removes every certificate whose pn() matches, by TextHelper.TF, any name produced by
        /// TextHelper.Q from the filter. The list is returned unchanged when TextHelper.NN reports
        /// true for the filter or the list is null.
        /// </summary>
        private void RemoveExcluded(System.Collections.Generic.List<CertificateData> certificates, string filter)
        {
            if (TextHelper.NN(filter))
		            return;

            if (certificates == null)
                return;

            string[] names;
            int i;
            int j;
            names = TextHelper.Q(filter, ",", true, false);
            // Iterating backward keeps RemoveAt from shifting unvisited elements; the break stops
            // after the first matching name.
            for (i = certificates.Count - 1; i >= 0; i--)
            {
                for (j = 0; j < names.Length; j++)
                {
                    if (TextHelper.TF(names[j], certificates[i].pn()))
                    {
                        certificates.RemoveAt(i);
                        break;
                    }//if
                }//for j
            }//for i  
        }

        /// <summary>
        /// Returns true when CertificateUtil.Fc matches the certificate against any secondary entry
        /// or, when useDefaultStore is set, any default entry. Calling it loads those lists as a
        /// side effect, and the explicit list is not consulted here.
        /// </summary>
        private bool IsTrusted(CertificateData certificate)
        {
            System.Collections.Generic.List<CertificateData> store;
            int i;
            int j;

            store = GetSecondaryCerts();
            if (store != null)
            {
                for (i = 0; i < store.Count; i += 1)
                {
                    if (CertificateUtil.Fc(certificate, store[i]))
                        return true;
                }
            }
            if (useDefaultStore)
            {
                store = BuildDefaultList();
                if (store != null)
                {
                    for (j = 0; j < store.Count; j += 1)
                    {
                        if (CertificateUtil.Fc(certificate, store[j]))
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks only the leaf, chain[0]. It returns false when iO() is true or the leaf has no
        /// OCSP URL, unless throwOnMissing asks for a 280 error. Every TlsException from the query,
        /// including a 900 revocation, is rethrown as 280 with the same text. purpose is used as
        /// the reference time.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> CheckOcspAsync(System.Collections.Generic.List<CertificateData> chain, bool throwOnMissing, string purpose)
        {
            CertificateData certificate;
            string ocspUrl;
            CertificateData issuer;

            certificate = chain[0];
            if (certificate.iO())
                return false;

            ocspUrl = certificate.iS();
            if (ocspUrl.Length == 0)
            {
                if (throwOnMissing)
                    throw new TlsException(280, "OCSP check failed: OCSP is not supported by the certificate.");

                return false;
            }

            issuer = chain.Count > 1 ? chain[1] : null;

            try
            {
                await QueryOcspAsync(certificate, issuer, purpose);
            }
            catch (TlsException ex)
            {
                throw new TlsException(280, ex.T());
            }

            return true;
        }

        /// <summary>
        /// Resolves the issuer, builds and sends one OCSP request and inspects the single response.
        /// It returns normally when iO() is true, the status is not 1 or 2, or a revocation is
        /// dated after referenceTime. It throws 900 for a revocation and 280 for every other
        /// failure.
        /// </summary>
        public async System.Threading.Tasks.Task QueryOcspAsync(CertificateData certificate, CertificateData issuer, string referenceTime)
        {
            string ocspUrl;
            string issuerName;
            string issuerUrl;
            OcspRequestBuilder builder;
            byte[] request;
            System.Collections.Generic.List<string> headers;
            byte[] response;
            System.Collections.Generic.List<OcspSingleResponse> responses;
            OcspSingleResponse single;
            byte[] issuerData;
            CertificateDecoder decoder;
            CertificateCollection entries;
            int index;
            CertificateEntry entry;
            CertificateData candidate;
            string candidateName;
            DateTime reference;
            DateTime revoked;

            if (certificate.iO())
                return;

            ocspUrl = certificate.iS();
            if (ocspUrl.Length == 0)
                throw new TlsException(280, "OCSP check failed: OCSP is not supported by the certificate.");

            // The issuer name from iu() is compared later against the subjects, it(), of
            // downloaded certificates.
            issuerName = CertificateUtil.PQ(certificate.iu());
            issuerUrl = certificate.ie();

            // Without a known issuer, retrieve it from the issuer URL (CA Issuers)
            if (issuer == null && issuerUrl.Length > 0)
            {
                // An empty or missing download is an error, because the OCSP request cannot be
                // built without the issuer.
                issuerData = await SendRequestAsync(certificate, issuer, "OCSP_ISSUER", issuerUrl, null, null);
                if (issuerData == null || issuerData.Length == 0)
                    throw new TlsException(280, "Failed to get the issuer from the URL: " + issuerUrl);

                // Parse the issuer and extract cert chain
                decoder = new CertificateDecoder();
                // Any decoding failure becomes a 280 error, so callers only have to handle
                // TlsException.
                try
                {
                    CertificateUtil.rB(decoder, issuerData, "");
                }
                catch (Exception)
                {
                    throw new TlsException(280, "Failed to decode the issuer certificate");
                }//try

                // The first decoded certificate whose subject equals issuerName becomes the
                // issuer; if none match, the null check below throws.
                entries = decoder.WM();
                for (index = 0; index < entries.Count; index += 1)
                {
                    entry = (CertificateEntry)entries[index];
                    candidate = new CertificateData(entry.p());

                    // Compare the certificate subject to the expected value
                    candidateName = CertificateUtil.PQ(candidate.it());
                    if (issuerName.Equals(candidateName))
                    {
                        issuer = candidate;
                        break;
                    }
                }//for

                issuerData = null;
                decoder = null;
                entries = null;
            }
            // Reached when no issuer was passed and either there is no issuer URL or no downloaded
            // certificate matched.
            if (issuer == null)
            {
                throw new TlsException(280, "Failed to find the issuer of the certificate: " + certificate.it());
            }


            // Create the request
            builder = new OcspRequestBuilder();
            // The request is built from the issuer's and the certificate's encoded forms, plus
            // ocspOption when set.
            builder.W(issuer.ii());
            builder.X(certificate.ii());
            if (!TextHelper.NN(ocspOption))
                builder.B(ocspOption);

            request = builder.V();

            // Headers are a flat list of name/value pairs that HttpPostAsync consumes two at a
            // time.
            headers = new System.Collections.Generic.List<string>();
            headers.Add("Content-Type");
            headers.Add("application/ocsp-request");

            response = await SendRequestAsync(certificate, issuer, "OCSP", ocspUrl, headers, request);
            if (response == null || response.Length == 0)
                throw new TlsException(280, "Failed to get a valid response from the OCSP endpoint: " + ocspUrl);

            // The same builder parses the response, and exactly one single response is expected
            // because the request names one certificate.
            builder.M(response);
            responses = builder.d();
            if (responses.Count != 1)
                throw new TlsException(280, "OCSP response doesn't match request");

            single = responses[0];
            if (single.p != 0)
            {
                if (single.p == 1)
                {
                    // The revocation timestamp is parsed in yyyyMMddHHmmss form; if it is later
                    // than referenceTime, the certificate is treated as not revoked at that time.
                    if (!TextHelper.NN(referenceTime))
                    {
                        reference = DateUtil.i(referenceTime);
                        revoked = DateUtil.P(single.Q.bwf, new string[]{"yyyyMMddHHmmss"}, true);
                        if (revoked.CompareTo(reference) > 0)
                            return;
                    }
                    throw new TlsException(900, "The certificate was revoked. The revocation date is: " + single.Q.bwf + ". Reason: " + single.Q.M.ToString());
                }

                // Status 2 becomes a 280 error rather than a revocation (900).
                if (single.p == 2)
                    throw new TlsException(280, "Unknown certificate");
            }
        }

        /// <summary>
        /// Runs a CRL check on each chain element except a final pY() element in a
        /// multi-certificate chain, using the next element as issuer. Elements without CRL
        /// endpoints throw 280 when throwOnMissing is set and are skipped otherwise. Mode 1 means
        /// the first usable endpoint suffices, and every TlsException, revocation included, is
        /// rethrown as 280.
        /// </summary>
        public async System.Threading.Tasks.Task CheckCrlAsync(System.Collections.Generic.List<CertificateData> chain, bool throwOnMissing, string revocationTime)
        {
            int count;
            int index;
            CertificateData certificate;
            CertificateData issuer;
            System.Collections.Generic.List<string> endpoints;

            count = chain.Count;
            if (count > 1 && chain[count - 1].pY())
            {
                count--;
            }//if

            for (index = 0; index < count; index += 1)
            {
                certificate = chain[index];
                issuer = index + 1 < chain.Count ? chain[index + 1] : null;

                // Get the list of CRL endpoints
                endpoints = certificate.iC();
		        if (endpoints.Count == 0)
                {
                    if (throwOnMissing)
                        throw new TlsException(280, "CRL check failed: CRL is not supported by the certificate.");

                    continue;
                }

                try
				{
					// Throw if there is no valid CRL
					await CheckCertificateCrlAsync(certificate, issuer, revocationTime, 1);
				}
				catch (TlsException ex)
				{
					throw new TlsException(280, ex.T());
				}
            }//for
        }

        /// <summary>
        /// Tries each CRL endpoint and counts those whose CRL was fetched, parsed,
        /// signature-checked and showed no current revocation. Mode 1 stops at the first such
        /// endpoint, mode 2 tries all of them, and mode 3 rethrows any failure at once. Example:
        /// endpoints A and B in mode 2, A returns nothing and B is clean, so the count is 1 and the
        /// method returns.
        /// </summary>
        private async System.Threading.Tasks.Task CheckCertificateCrlAsync(CertificateData certificate, CertificateData issuer, string revocationTime, int mode)
        {
            System.Collections.Generic.List<string> endpoints;
            byte[] crlData;
            string endpointList;
            int validCount;
            int index;
            string endpoint;
            CrlParser crl;
            byte[] serial;
            bool signatureValid;
            int entry;
            System.DateTime reference;
            System.DateTime revoked;

            endpoints = certificate.iC();
            crlData = null;
            endpointList = "";

            validCount = 0;
            for (index = 0; index < endpoints.Count; index += 1)
            {
                endpoint = endpoints[index];
                // Accumulates "A, B" style text for the final error message.
                endpointList += (index > 0 ? ", " : "") + endpoint;
               
                try
                {
                    // Get CRL from relevant http url 
                    crlData = await SendRequestAsync(certificate, issuer, "CRL", endpoint, null, null);

                    if (crlData == null || crlData.Length == 0)
                        throw new TlsException(280, "Failed to get a valid response from the CRL endpoint: " + endpoint);

                    crl = new CrlParser();
                    crl.r(crlData);


                    // Verify the CRL signature using the provided signer cert (issuer)
                    if (issuer != null)
                    {
                        signatureValid = false;
                        // An exception during signature checking counts as an invalid signature.
                        // When issuer is null, this step does not run.
                        try
                        {
                            signatureValid = CertificateUtil.P(issuer, crl.Y, crl.d, crl.q);
                        }
                        catch (Exception)
                        {
                        }

                        if (!signatureValid)
                            throw new TlsException(280, "Invalid signature over the CRL.");
                    }
                                        

                    // Look for the cert serial number in the CRL
                    serial = TextHelper.UH(certificate.pd());
                    for (entry = 0; entry < crl.bzp.Count; entry += 1)
                    {
                        if (CertificateUtil.FF((byte[])(crl.bzp[entry]), serial))
                        {
                            // A revocation dated after the reference time is not treated as revoked
                            if (!TextHelper.NN(revocationTime))
                            {
                                reference = DateUtil.i(revocationTime);
                                revoked = DateUtil.P((string)(crl.P[entry]), new string[]{"yyyyMMddHHmmss"}, true);
                                // Breaking stops the scan, and the endpoint still counts as valid.
                                if (revoked.CompareTo(reference) > 0)
                                    break;
                            }
                            
                            throw new TlsException(900, "The certificate was revoked. The revocation date is: " + 
                                                (crl.P[entry] == null ? "" : crl.P[entry].ToString()));
                        }//if
                    }//for

                    // Counts endpoints that completed without finding a current revocation.
                    validCount += 1;

                    if (mode == 1)
                        break;

                    endpoint = null;
                    crl = null;
                    serial = null;
                }
                catch (TlsException ex)
                {
                    // Revocation (900) and code 301 always propagate; in mode 3 every TlsException
                    // does, while modes 1 and 2 move on to the next endpoint.
                    if (mode == 3)
                        throw ex;
                    if (ex.K() == 900)
                        throw ex;
                    if (ex.K() == 301)
                        throw ex;
                } 
                catch (Exception ex)
                {
                    // Non-TLS failures are wrapped as 280 in mode 3 and silently skipped in the
                    // other modes.
                    if (mode == 3)
                        throw new TlsException(280, TlsException.K(ex));
                }

            }//for

            // Also reached when the certificate lists no endpoints at all.
            if (validCount == 0)
                throw new TlsException(280, "Failed to get a valid response from the CRL endpoint: " + endpointList);
        }

        /// <summary>
        /// Does nothing when revocationMode is 0 or the chain is empty. Otherwise it checks each
        /// element against the next one as issuer, using the strategy revocationMode selects. With
        /// null elementFlags the first error is thrown immediately. Otherwise each failure is
        /// recorded on its element and the first one is thrown after the loop.
        /// </summary>
        private async System.Threading.Tasks.Task CheckRevocationAsync(System.Collections.Generic.List<CertificateData> chain, int[] elementFlags)
        {
            int count;
            CertificateData last;
            TlsException firstError;
            int index;
            CertificateData certificate;
            CertificateData issuer;
            bool hasOcsp;
            bool hasCrl;
            TlsException error;
            bool revoked;

            if (revocationMode == 0 || chain.Count == 0)
                return;

            // Get the last cert in the chain
            count = chain.Count;
            last = chain[count - 1];
            // The last element is excluded when it passes pY() in a multi-certificate chain or is
            // trusted. Example: for [leaf, intermediate, trusted root], only the leaf and the
            // intermediate are checked.
            if ((count > 1 && last.pY()) || IsTrusted(last))
            {
                count--;
            }//if

            firstError = null;

            for (index = 0; index < count; index += 1)
            {
                try
                {
                    certificate = chain[index];
                    issuer = index + 1 < chain.Count ? chain[index + 1] : null;

                    hasOcsp = !TextHelper.NN(certificate.iS());
                    hasCrl = certificate.iC().Count > 0;

                    // Mode 1 runs a strict CRL check wherever endpoints exist; elements without
                    // them pass.
                    if (revocationMode == 1)
                    {
                        if (!hasCrl)
                            continue;

                        await CheckCertificateCrlAsync(certificate, issuer, referenceTime, 3);
                    }
                    else if (revocationMode == 2)
                    {
                        if (!hasOcsp)
                            continue;

                        await QueryOcspAsync(certificate, issuer, referenceTime);
                    }
                    else if (revocationMode == 3)
                    {
                        if (hasCrl)
                            await CheckCertificateCrlAsync(certificate, issuer, referenceTime, 3);

                        if (hasOcsp)
                            await QueryOcspAsync(certificate, issuer, referenceTime);
                    }
                    else if (revocationMode == 4)
                    {
                        if (hasCrl)
                            await CheckCertificateCrlAsync(certificate, issuer, referenceTime, 2);
                    }
                    else if (revocationMode == 5)
                    {
                        if (hasOcsp)
                            await QueryOcspAsync(certificate, issuer, referenceTime);
                    }

                    // CRL first, then OCSP
                    else if (revocationMode == 6)
                    {
                        if (!hasCrl && !hasOcsp)
                            continue;

                        // A successful CRL check skips OCSP through continue; other failures fall
                        // through to OCSP, while 900 and 301 abort.
                        if (hasCrl)
                        {
                            try
                            {
                                await CheckCertificateCrlAsync(certificate, issuer, referenceTime, 2);
                                continue;
                            }
                            catch (TlsException ex)
                            {
                                if (ex.K() == 900)
                                    throw ex;

                                if (ex.K() == 301)
                                    throw ex;
                            }
                        }

                        if (hasOcsp)
                        {
                            try
                            {
                                await QueryOcspAsync(certificate, issuer, referenceTime);
                                continue;
                            }
                            catch (TlsException ex)
                            {
                                if (ex.K() == 900)
                                    throw ex;

                                if (ex.K() == 301)
                                    throw ex;
                            }
                        }

                        // Reached only when every available method failed with a non-fatal error.
                        throw new TlsException(280, "CRL/OCSP check failed for the certificate [" + certificate.it() + "]");
                    }

                    // OCSP first, then CRL
                    else if (revocationMode == 7)
                    {
                        if (!hasCrl && !hasOcsp)
                            continue;

                        // Same fallback as mode 6, with OCSP tried before CRL.
                        if (hasOcsp)
                        {
                            try
                            {
                                await QueryOcspAsync(certificate, issuer, referenceTime);
                                continue;
                            }
                            catch (TlsException ex)
                            {
                                if (ex.K() == 900)
                                    throw ex;

                                if (ex.K() == 301)
                                    throw ex;
                            }
                        }

                        if (hasCrl)
                        {
                            try
                            {
                                await CheckCertificateCrlAsync(certificate, issuer, referenceTime, 2);
                                continue;
                            }
                            catch (TlsException ex)
                            {
                                if (ex.K() == 900)
                                    throw ex;

                                if (ex.K() == 301)
                                    throw ex;
                            }
                        }

                        // Reached only when both available methods failed non-fatally.
                        throw new TlsException(280, "CRL/OCSP check failed for the certificate [" + certificate.it() + "]");
                    }
                    else
                    {
                        // CRL check, mandatory when 512 is set
                        if ((revocationMode & 256) != 0 || (revocationMode & 512) != 0)
                        {
                            // Example: revocationMode 2304 (256 and 2048) runs CRL only when
                            // endpoints exist, but requires an OCSP URL.
                            if (hasCrl)
                            {
                                await CheckCertificateCrlAsync(certificate, issuer, referenceTime, 1);
                            }
                            else
                            {
                                if ((revocationMode & 512) != 0)
                                    throw new TlsException(280, "CRL is not available for the certificate [" + certificate.it() + "]");
                            }//if
                        }//if

                        // OCSP check, mandatory when 2048 is set
                        if ((revocationMode & 1024) != 0 || (revocationMode & 2048) != 0)
                        {
                            if (hasOcsp)
                            {
                                await QueryOcspAsync(certificate, issuer, referenceTime);
                            }
                            else
                            {
                                if ((revocationMode & 2048) != 0)
                                    throw new TlsException(280, "OCSP is not available for the certificate [" + certificate.it() + "]");
                            }
                        }
                    }
                }
                catch (TlsException ex)
                {
                    // Revocation is reported as 280 to callers, but the element still receives bit
                    // 1 instead of 16.
                    error = ex;
                    revoked = error.K() == 900;
                    if (revoked)
                        error = new TlsException(280, error.T());

                    if (elementFlags == null)
                        throw error;

                    if (firstError == null)
                        firstError = error;

                    // Per-element bits: 1 for a revoked certificate, 16 for any other
                    // revocation-check failure.
                    elementFlags[index] |= (revoked ? 1 : 16);
                }//try
            }//for

            // Only the first error is surfaced; later elements were still checked and flagged.
            if (firstError != null)
                throw firstError;
        }

        /// <summary>
        /// With requestSender set, it returns the first entry the sender added, so the sender must
        /// add at least one. Otherwise it falls back to HttpPostAsync.
        /// </summary>
        private async System.Threading.Tasks.Task<byte[]> SendRequestAsync(CertificateData certificate, CertificateData issuer, string kind, string url, System.Collections.Generic.List<string> headers, byte[] body)
        {
            if (requestSender != null)
            {
                System.Collections.Generic.List<byte[]> responses;
                responses = new System.Collections.Generic.List<byte[]>();
                await FetchAndCheckAsync(certificate, issuer, kind, url, headers, body, responses);
                return responses[0];
            }

            return await HttpPostAsync(url, headers, body);
        }

        /// <summary>
        /// Sends a GET when body is null and a POST otherwise, following redirects. It returns the
        /// body only for a 200 response. Any exception is caught, so callers receive an empty or
        /// partly filled array and treat an empty one as a failed fetch.
        /// </summary>
        private static async System.Threading.Tasks.Task<byte[]> HttpPostAsync(string url, System.Collections.Generic.List<string> headers, byte[] body)
        {
            HttpWebRequest request;
            HttpWebResponse response;
            MemoryStream output;
            byte[] buffer;
            int index;
            Stream responseStream;
            int read;
            string name;
            Stream requestStream;

            request = null;
            response = null;

            output = new MemoryStream();
            try
            {
                // Create the http request
                request = (HttpWebRequest)WebRequest.Create(url);

                request.Method = body == null ? "GET" : "POST";

                request.AllowAutoRedirect = true;

                if (headers != null)
                {
                    index = 0;
                    // Headers must come in name/value pairs, and the index advances by two.
                    while (index < headers.Count)
                    {
                        name = headers[index];
                        // Content-Type goes through the ContentType property because
                        // HttpWebRequest does not accept it through Headers.Add.
                        if (TextHelper.TF(name, "Content-Type"))
                            request.ContentType = headers[index + 1];
                        else
                            request.Headers.Add(headers[index], headers[index + 1]);
                        index = index + 2;
                    }//while
                }//if
               
                if (body != null)
                {
                    requestStream = request.GetRequestStream();
                    requestStream.Write(body, 0, body.Length);
                    requestStream = null;
                }//if

                response = (HttpWebResponse)await request.GetResponseAsync();

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    responseStream = response.GetResponseStream();
                    buffer = new byte[4096];

                    // Reads in 4096-byte blocks until ReadAsync returns 0.
                    read = await responseStream.ReadAsync(buffer, 0, buffer.Length);

                    while (read > 0)
                    {
                        output.Write(buffer, 0, read);

                        read = await responseStream.ReadAsync(buffer, 0, buffer.Length);
                    }//while
                    responseStream = null;
                    buffer = null;
                }
            }
            catch { }
            finally
            {
                // The response is closed whether or not reading succeeded.
                if (response != null)
                    response.Close();
            }

            return output.ToArray();
        }

        /// <summary>
        /// Does nothing when requestSender is null; otherwise the sender is expected to append the
        /// fetched bytes to responses.
        /// </summary>
        public async System.Threading.Tasks.Task FetchAndCheckAsync(CertificateData certificate, CertificateData issuer, string kind, string url, System.Collections.Generic.List<string> headers, byte[] body, System.Collections.Generic.List<byte[]> responses)
        {
            if (requestSender != null)
            { 
                await requestSender.SendRequestAsync(certificate, issuer, kind, url, headers, body, responses);
            }
        }
    }
}
