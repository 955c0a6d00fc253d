/*
 * Validates one X.509 certificate by walking its issuer graph one level at a time, and reports the
 * result through the Validity and Reason out-parameters. Each level is a list of entries, each
 * holding a certificate, the validity and reason inherited from the certificate below it, and a
 * stack of the certificates already on its path. Each entry is either answered from the main or
 * interim result cache or fully checked: blocking, trust, signature algorithm, validity period, CA
 * lookup, signature and CA constraints, and CRL/OCSP revocation. The per-CA results for an entry
 * are folded by FilterResults, and the CA entries become the next level. The level results are
 * also folded into Validity/Reason until a level is empty or an early exit occurs. Trusted
 * intermediate results, the time limit measured from FValidationStart, and the caches held in
 * validator fields then shape and store the final answer.
 */
using SBBaseClasses;
using SBCustomCertStorage;
using SBLists;
using SBX509;
using System;

namespace SBCertValidator
{
    public partial class TElX509CertificateValidator : TSBControlBase
    {
        /// <summary>
        /// Validity and Reason are ref outputs: Reason is ORed on the chain-loop path but assigned
        /// on the cache and timeout paths, so callers keep its bits only in some cases.
        /// ValidationStack lists certificates already being validated by an outer call and is used
        /// for loop detection. CompleteChainValidation keeps the walk going after a non-OK level.
        /// The three date parameters fill each other in when empty.
        /// </summary>
        protected internal void InternalValidate(TElX509Certificate Certificate, TElCustomCertStorage AdditionalCertificates,
            bool CompleteChainValidation, DateTime ValidityMoment, DateTime LastValidityMoment, DateTime ValidationStartTime,
            ArrayList ValidationStack, ref TSBCertificateValidity Validity, ref int Reason)
        {
            // recursionData is passed by ref to helpers such as CombineValidity,
            // IsAllowedSignatureAlgorithm, CheckCaConstraints and AddUsedCertificate, carrying the
            // current certificate and the level counter CurrPathLen to them.
            CertificateValidationState recursionData = new CertificateValidationState();
            recursionData.Validator2 = this;

            // currentValidity and currentReason are reused: first as the running per-entry result,
            // then overwritten by the per-level fold after each level.
            TSBCertificateValidity currentValidity = default(TSBCertificateValidity);
            int currentReason = 0;
            // caTrusted and continueValidation are written back by FilterResults. ocspOpenEnded is
            // declared once for the whole call and passed by ref to every PerformOCSPCheck call.
            bool caTrusted = false;
            bool continueValidation = false;
            bool ocspOpenEnded = false;

            // Level 0 is the certificate being validated; the counter is increased each time the
            // walk moves to the issuers' level.
            recursionData.CurrPathLen = 0;
            // A dead or null certificate ends the call at once with cvStorageError; Reason is left
            // as the caller passed it.
            if (!SBUtils.__Global.IsAlive(Certificate))
            {
                Validity = TSBCertificateValidity.cvStorageError;
                return;
            }

            // Empty dates cascade: the start time defaults to the current UTC time, the last
            // validity moment to the start time, and the validity moment to the last validity
            // moment. For example, with all three empty, all three end up equal to the current UTC
            // time.
            if (SBDateUtils.__Global.IsEmptyDateTime(ValidationStartTime))
            {
                ValidationStartTime = SBDateUtils.__Global.DateTimeUtcNow();
            }

            if (SBDateUtils.__Global.IsEmptyDateTime(LastValidityMoment))
            {
                LastValidityMoment = ValidationStartTime;
            }

            if (SBDateUtils.__Global.IsEmptyDateTime(ValidityMoment))
            {
                ValidityMoment = LastValidityMoment;
            }

            // A hit here means an outer validation of this same certificate is already in progress
            // further up the caller's stack, so recursing would never end.
            if (this.CertificatePresentInStack(Certificate, ValidationStack))
            {
                this.GetDefaultLogger().AddLogEntry("Certificate entry found on stack: chain loop detected, exiting");
                // With FIgnoreChainLoops the loop counts as cvOk, otherwise as cvChainUnvalidated.
                // Both cases add bit 0x2000, the same value the per-entry loop check below
                // records.
                if (FIgnoreChainLoops)
                {
                    this.GetDefaultLogger().AddLogEntry("Chain loop ignored, skipping validation");
                    Validity = TSBCertificateValidity.cvOk;
                }
                else
                {
                    Validity = TSBCertificateValidity.cvChainUnvalidated;
                }

                // OR keeps whatever bits the caller already had in Reason.
                Reason |= 0x2000;
                return;
            }


		// check in the cache first
            TSBCertificateValidity cacheValidity = default(TSBCertificateValidity);
            // cacheValidity and cacheReason are reused by the per-entry cache checks inside the
            // loop, so their values here do not survive past the first cached entry.
            int cacheReason = 0;
            // The main cache is looked up by certificate and ValidityMoment. Because of the
            // short-circuit, the TriggerCertificateFoundInCache handler only runs on a hit, and
            // returning false makes the method ignore the cached result and run the full
            // validation.
            if (FCacheValidationResults && this.IsCertificateInCache(Certificate, ValidityMoment, ref cacheValidity, ref cacheReason) 
                && TriggerCertificateFoundInCache(Certificate, cacheValidity, cacheReason))
            {
                this.GetDefaultLogger().AddLogEntry("Certificate " + Certificate.SubjectRDN.SaveToDNString() + " found in the cache (validity: " 
                    + this.GetDefaultLogger().GetValidityString(cacheValidity) + ", reason: " + this.GetDefaultLogger().GetValidityReasonString(cacheReason) + "), skipping the validation routine");

                Validity = cacheValidity;
                Reason = cacheReason;
                return;
            }

            // whilst not in the cache, check max validation time exceed condition
            if (FMaxValidationTime > 0 && SBDateUtils.__Global.TickDiff(FValidationStart, SBDateUtils.__Global.GetTickCount()) > (uint)FMaxValidationTime)
            {
                // The limit is in milliseconds and counts from FValidationStart, which this method
                // reads but does not set. A value of zero or less disables the check. Exceeding it
                // gives cvInvalid with Reason replaced by 0x1000.
                this.GetDefaultLogger().AddLogEntry("Maximum validation time (" + SBStrUtils.__Global.IntToStr(FMaxValidationTime) + "ms) exceeded, exiting");
                Validity = TSBCertificateValidity.cvInvalid;
                Reason = 0x1000;
                return;
            }


            // newCert is a private clone, so its Chain can be cleared without touching the
            // caller's object. Its identity is later used to recognize the top level and is the
            // key written into the main cache.
            TElX509Certificate newCert = new TElX509Certificate(null);
            // inlineStorage gathers the extra certificates and the input's own chain, and is
            // passed as an additional search source to FindCA, PerformCRLCheck and
            // PerformOCSPCheck.
            TElMemoryCertStorage inlineStorage = new TElMemoryCertStorage(null);

            try
            {
                // load all intermediate certificates and CRLs that might have been
                // shipped directly under this certificate
                // (conforms CMS semantics)
                Certificate.Clone(newCert, false);
                // The clone carries no chain; the chain members are copied into inlineStorage
                // instead, each with its own Chain cleared as well.
                newCert.Chain = null;
                if (SBUtils.__Global.IsAlive(AdditionalCertificates))
                {
                    int i1 = AdditionalCertificates.Count - 1;
                    for (int i = 0; i <= i1; i++)
                    {
                        inlineStorage.Add(AdditionalCertificates[i], false);
                        // Indexing by i relies on inlineStorage starting empty so that the i-th
                        // Add lands at index i. The chain loop below appends after these, so it
                        // addresses the last item with Count - 1.
                        inlineStorage[i].Chain = null;
                    }
                }
                if (SBUtils.__Global.IsAlive(Certificate.Chain))
                {
                    int n1 = Certificate.Chain.Count - 1;
                    for (int n = 0; n <= n1; n++)
                    {
                        inlineStorage.Add(Certificate.Chain[n], false);
                        inlineStorage[inlineStorage.Count - 1].Chain = null;
                    }
                    // FChainCertificates is a validator field, so the chain is also imported into
                    // state that outlives this call.
                    FChainCertificates.ImportFrom(Certificate.Chain, false);
                }
                // caCertificates holds the CA candidates for one entry. validationChain is the
                // level being processed and currentValidationChainLevel collects the next level.
                // currentCertificateValidationResults holds one entry's per-CA results, and
                // levelValidationResults holds one result per entry of the level.
                TElX509CACertificateList caCertificates = new TElX509CACertificateList();
                TElX509ChainEntryValidationResultList validationChain = new TElX509ChainEntryValidationResultList();
                TElX509ChainEntryValidationResultList currentValidationChainLevel = new TElX509ChainEntryValidationResultList();
                TElX509ChainEntryValidationResultList currentCertificateValidationResults = new TElX509ChainEntryValidationResultList();
                TElX509ChainEntryValidationResultList levelValidationResults = new TElX509ChainEntryValidationResultList();
                // The interim cache holds per-certificate results from this call only; they are
                // moved to the main cache only if the final validity is cvOk.
                TElCacheCertStorage interimCertificateCache = new TElCacheCertStorage(null);
                try
                {
                    // create the first object in the validation chain
                    validationChain.Add(newCert, ValidityMoment, TSBCertificateValidity.cvOk, 0, false, true, false);

                    // copy the validation stack to the new object
                    if (SBUtils.__Global.IsAlive(ValidationStack))
                    {
                        // The caller's stack is copied into the first entry so that the per-entry
                        // loop check sees certificates from outer validations too.
                        int j1 = ValidationStack.Count - 1;
                        for (int j = 0; j <= j1; j++)
                        {
                            validationChain[0].ValidationStack.Add(ValidationStack[j]);
                        }
                    }

                    // earlyExit breaks both the entry loop and the level loop.
                    // lastTrustedCertValidity starts at cvInvalid, meaning no trusted cvOk result
                    // has been seen; only a cvOk value triggers the override after the loop.
                    bool earlyExit = false;
                    TSBCertificateValidity lastTrustedCertValidity = TSBCertificateValidity.cvInvalid;
                    int lastTrustedCertReason = 0;
                    // The loop runs while the previous level appended results for a next level.
                    // Cache hits and loop entries append nothing, so their subpaths end at that
                    // level.
                    while (validationChain.Count != 0)
                    {
                        // check max validation time exceed condition
                        if (FMaxValidationTime > 0 && SBDateUtils.__Global.TickDiff(FValidationStart, SBDateUtils.__Global.GetTickCount()) > (uint)FMaxValidationTime)
                        {
                            // The same time limit is checked again at each level. Returning here
                            // still runs both finally blocks.
                            this.GetDefaultLogger().AddLogEntry("Maximum validation time (" + SBStrUtils.__Global.IntToStr(FMaxValidationTime) + "ms) exceeded, exiting");
                            Validity = TSBCertificateValidity.cvInvalid;
                            Reason = 0x1000;
                            return;
                        }

                        this.GetDefaultLogger().AddLogEntry("Starting validation of certificate tree level #" + SBStrUtils.__Global.IntToStr(recursionData.CurrPathLen) + " (total entries: " + SBStrUtils.__Global.IntToStr(validationChain.Count) + ")");
                        // clear the per-level results and the next level of the chain
                        levelValidationResults.Clear();
                        // Both lists are cleared at the start of every level, because
                        // currentValidationChainLevel is the list that served as the previous
                        // level after the swap at the end of the loop.
                        currentValidationChainLevel.Clear();

                        int k1 = validationChain.Count - 1;
                        // Each entry is processed on its own. An early exit inside stops the
                        // remaining entries of this level from being processed.
                        for (int k = 0; k <= k1; k++)
                        {
                            this.GetDefaultLogger().AddLogEntry("Processing tree level #" + SBStrUtils.__Global.IntToStr(recursionData.CurrPathLen) + " entry #" + SBStrUtils.__Global.IntToStr(k + 1));
                            // The entry's stored validity and reason are the values carried up
                            // from the child certificate's per-CA result. They seed
                            // currentValidity and currentReason for this entry.
                            recursionData.CurrentCertificate = validationChain[k].Certificate;
                            currentValidity = validationChain[k].Validity;
                            currentReason = validationChain[k].Reason;

                            // now there comes the decision-making part on what to do for the current
                            // certificate subchain. This will certainly depend on whether the certificate
                            // is self-signed, trusted or "normal"

                            // first, check if this cert is contained in its own chain
                            if (this.CertificatePresentInStack(recursionData.CurrentCertificate, validationChain[k].ValidationStack))
                            {
                                // Each entry's stack holds the path from the leaf to here, so a
                                // hit means the certificate repeats on this path. The entry gets
                                // 0x2000 with cvOk or cvChainUnvalidated, as at the top, and is
                                // not passed to the next level.
                                this.GetDefaultLogger().AddLogEntry(
                                    "Certificate entry found in the validation stack, indicating a cycle in the certificate chain (graph). "
                                   + "Proceeding with this subchain will result in an infinite loop. Exiting with Storage Error/Failure sub-result.");
                                if (FIgnoreChainLoops)
                                {
                                    this.GetDefaultLogger().AddLogEntry("Chain loop ignored, skipping validation");
                                    levelValidationResults.Add(recursionData.CurrentCertificate, ValidityMoment, TSBCertificateValidity.cvOk,
                                        0x2000, false, true, false);
                                }
                                else
                                {
                                    levelValidationResults.Add(recursionData.CurrentCertificate, ValidityMoment, TSBCertificateValidity.cvChainUnvalidated,
                                        0x2000, false, true, false);
                                }

                                // we terminate the whole process for the current subchain here, so we will not go another level deeper
                            }
                            else
                            {
                                // persistentCache tells a main-cache hit from an interim one; only
                                // main-cache hits can set the trusted result used after the loop.
                                bool inCache = false;
                                bool persistentCache = false;
                                string cacheType = null;
                                if (FCacheValidationResults)
                                {
                                    // The main cache is checked first and the interim cache of
                                    // this call second, both keyed by certificate and
                                    // ValidityMoment.
                                    if (this.IsCertificateInCache(recursionData.CurrentCertificate, ValidityMoment,
                                        ref cacheValidity, ref cacheReason))
                                    {
                                        cacheType = "main";
                                        inCache = true;
                                        persistentCache = true;
                                    }
                                    else if (this.IsCertificateInInterimCache(interimCertificateCache, recursionData.CurrentCertificate,
                                        ValidityMoment, ref cacheValidity, ref cacheReason))
                                    {
                                        cacheType = "interim";
                                        inCache = true;
                                    }

                                    if (inCache)
                                    {
                                        // The handler can reject the cached result, in which case
                                        // the entry goes through the full validation below.
                                        inCache = TriggerCertificateFoundInCache(recursionData.CurrentCertificate, cacheValidity, cacheReason);
                                    }
                                }

                                if (inCache)
                                {
                                    this.GetDefaultLogger().AddLogEntry("Certificate " + recursionData.CurrentCertificate.SubjectRDN.SaveToDNString() + " found in the " + cacheType 
                                        + " cache with validity " + this.GetDefaultLogger().GetValidityString(cacheValidity) + " and reason " + this.GetDefaultLogger().GetValidityReasonString(cacheReason));

                                    this.GetDefaultLogger().AddLogEntry("Using the cached validation result for the current subpath and jumping over to the next subpath");
                                    // now let's calculate the 'virtual cache validity' - i.e. what would be in validity and reason variables if we
                                    // really validated the current row. 
                                    CombineValidity(ref recursionData, currentValidity, currentReason, cacheValidity, cacheReason, ref cacheValidity, ref cacheReason);

                                    // CombineValidity writes its output back into cacheValidity
                                    // and cacheReason, so from here on they hold the entry's
                                    // inherited values merged with the cached ones rather than the
                                    // raw cache entry.
                                    this.GetDefaultLogger().AddLogEntry("Cumulative validity (current + cached) is " + this.GetDefaultLogger().GetValidityString(cacheValidity)
                                        + ", reason is " + this.GetDefaultLogger().GetValidityReasonString(cacheReason));

                                    // we haven't stored the CA trusted flag into the cache, we'll think it's OK, because it was.
                                    if (persistentCache && cacheValidity == TSBCertificateValidity.cvOk)
                                    {
                                        // A main-cache entry that combines to cvOk is treated like
                                        // a trusted certificate's result for the override after
                                        // the loop.
                                        lastTrustedCertValidity = cacheValidity;
                                        lastTrustedCertReason = cacheReason;
                                    }

                                    // The cached result stands in for the whole subtree above this
                                    // certificate; nothing is appended to the next level for it.
                                    levelValidationResults.Add(recursionData.CurrentCertificate, ValidityMoment, cacheValidity, cacheReason, false, true, false);
                                    // The certificate is recorded as used on both the cached and
                                    // the full path.
                                    AddUsedCertificate(ref recursionData, recursionData.CurrentCertificate);
                                }
                                else
                                {
                                    // The full path pushes this certificate onto the entry's stack
                                    // before the CA results copy that stack, so the next level
                                    // sees it on its path.
                                    this.GetDefaultLogger().AddLogEntry("Certificate " + recursionData.CurrentCertificate.SubjectRDN.SaveToDNString() + " not present in the cache, or validation result caching is turned off. Running the full validation procedure.");
                                    // add the certificate to the stack
                                    validationChain[k].ValidationStack.Add(recursionData.CurrentCertificate);

                                    // delete certificates in the intermediate chain first
                                    currentCertificateValidationResults.Clear();

                                    // caTrusted is reset here so that a value from the previous
                                    // entry does not carry over; the CA loop sets it per
                                    // candidate.
                                    bool currentIsTrusted = false;
                                    bool trustedExpired = false;
                                    caTrusted = false;

                                    // we're starting the processing of a single Certificate.
                                    this.TriggerBeforeProcessing(recursionData.CurrentCertificate, validationChain[k].Validity, validationChain[k].Reason);
                                    // This logger call pairs with CertificateProcessingEnd after
                                    // the entry's result is settled.
                                    this.GetDefaultLogger().CertificateProcessingBegin(recursionData.CurrentCertificate, validationChain[k].Validity, validationChain[k].Reason);

                                    AddUsedCertificate(ref recursionData, recursionData.CurrentCertificate);

                                    bool skipValidation = false; // skip "per-CA" validation, always perform "common" validation

                                    // FIRST OF ALL, check whether the certificate is blocked
                                    if (this.CertificateIsBlocked(recursionData.CurrentCertificate, ValidityMoment))
                                    {
                                        // A blocked certificate becomes cvInvalid with bit 0x800.
                                        // Per-CA checks are skipped unless
                                        // FValidateInvalidCertificates is set.
                                        this.GetDefaultLogger().AddLogEntry("Certificate is blocked");
                                        currentValidity = TSBCertificateValidity.cvInvalid;
                                        currentReason |= 0x800;
                                        if (!FValidateInvalidCertificates)
                                        {
                                            skipValidation = true;
                                        }
                                    }

                                    if (!skipValidation)
                                    {
                                        // trustedExpired is an out flag from the trust lookup; it
                                        // is used below to decide whether a trusted certificate
                                        // still gets the validity-period check.
                                        currentIsTrusted = this.CheckIfTrusted(recursionData.CurrentCertificate, ValidityMoment, ref trustedExpired);
                                    }

                                    if (currentIsTrusted)
                                    {
                                        this.GetDefaultLogger().AddLogEntry("Certificate is explicitly trusted");
                                    }

                                    // The algorithm check runs for untrusted certificates, or for
                                    // trusted ones when CheckStrongAlgorithmForTrusted is set,
                                    // unless the mode is wahIgnore. Any other mode sets bit
                                    // 0x4000, but only wahError also makes the certificate
                                    // cvInvalid.
                                    if (!skipValidation && (!currentIsTrusted || CheckStrongAlgorithmForTrusted) && FWeakAlgorithmHandlingMode != TSBWeakAlgorithmHandlingMode.wahIgnore
                                        && !IsAllowedSignatureAlgorithm(ref recursionData, recursionData.CurrentCertificate))
                                    {
                                        currentReason |= 0x4000;
                                        if (FWeakAlgorithmHandlingMode == TSBWeakAlgorithmHandlingMode.wahError)
                                        {
                                            currentValidity = TSBCertificateValidity.cvInvalid;
                                            if (!FValidateInvalidCertificates)
                                            {
                                                skipValidation = true;
                                            }
                                        }
                                    }

                                    // The period is checked for untrusted certificates, and for
                                    // trusted ones only when CheckValidityPeriodForTrusted is set
                                    // and the trust entry has not expired. The else branch is
                                    // taken when validation is already skipped or a trusted
                                    // certificate is exempt from the period check. In that case
                                    // per-CA checks are skipped unless
                                    // FForceCompleteChainValidationForTrusted is set.
                                    if (!skipValidation && (!currentIsTrusted || CheckValidityPeriodForTrusted && !trustedExpired))
                                    {
                                        this.GetDefaultLogger().AddLogEntry("Checking validity period (should be valid on " + SBDateUtils.__Global.DateTimeToString(ValidityMoment) + ")");
                                        // CheckValidityPeriod updates currentValidity and
                                        // currentReason itself; its return value only selects the
                                        // log line.
                                        if (this.CheckValidityPeriod(recursionData.CurrentCertificate, ValidityMoment, ref currentValidity, ref currentReason))
                                        {
                                            this.GetDefaultLogger().AddLogEntry("  validity period is good");
                                        }
                                        else
                                        {
                                            this.GetDefaultLogger().AddLogEntry("  validity period requirement is violated");
                                        }

                                        // if we're only interested in the validity period, then skip the rest of the validation
                                        if (currentIsTrusted && currentValidity == TSBCertificateValidity.cvOk && !FForceCompleteChainValidationForTrusted)
                                        {
                                            // A trusted certificate with a good period needs
                                            // nothing more unless complete validation of trusted
                                            // certificates is forced.
                                            skipValidation = true;
                                        }
                                    }
                                    else if (!FForceCompleteChainValidationForTrusted)
                                    {
                                        skipValidation = true;
                                    }

                                    if (currentValidity == TSBCertificateValidity.cvInvalid && !FValidateInvalidCertificates)
                                    {
                                        // An invalid result at this point, from blocking,
                                        // algorithm or period, suppresses the per-CA checks unless
                                        // FValidateInvalidCertificates is set.
                                        skipValidation = true;
                                    }

                                    caCertificates.Clear();

                                    // CAs are looked up unless the certificate is self-signed, or
                                    // is trusted without forced complete validation. Otherwise a
                                    // single null placeholder stands for "no issuer".
                                    if (!(recursionData.CurrentCertificate.SelfSigned || (currentIsTrusted && !FForceCompleteChainValidationForTrusted)))
                                    {
                                        this.GetDefaultLogger().AddLogEntry("Certificate is not self-signed, so looking for its CA(s)");
                                        // FindCA receives the entry's stack along with
                                        // inlineStorage and fills caCertificates.
                                        this.FindCA(inlineStorage, recursionData.CurrentCertificate, ValidityMoment, validationChain[k].ValidationStack, caCertificates);

                                        int idx = 0;
                                        // The TriggerCACertificateFound handler can veto each
                                        // candidate. A removed item shifts the list down, so idx
                                        // only advances when a candidate is kept.
                                        while (idx < caCertificates.Count)
                                        {
                                            if (!this.TriggerCACertificateFound(recursionData.CurrentCertificate, caCertificates[idx].Certificate, caCertificates[idx].Trusted))
                                            {
                                                caCertificates.Remove(idx);
                                            }
                                            else
                                            {
                                                idx++;
                                            }
                                        }

                                        // if no CA certificate found, ask the user to provide it and cache it
                                        if (caCertificates.Count == 0)
                                        {
                                            this.GetDefaultLogger().AddLogEntry("No CA certificates have been found");
                                            TElX509Certificate dummyCert = null;
                                            // When no candidate is left, the handler may supply a
                                            // CA. It is stored once in FCachedCACertificates, with
                                            // IndexOf preventing duplicates, and the candidate
                                            // list then refers to the instance held there.
                                            TriggerCACertificateNeeded(recursionData.CurrentCertificate, ref dummyCert);
                                            if (SBUtils.__Global.IsAlive(dummyCert))
                                            {
                                                int dummy = FCachedCACertificates.IndexOf(dummyCert);
                                                if (dummy < 0)
                                                {
                                                    dummy = FCachedCACertificates.Count;
                                                    FCachedCACertificates.Add(dummyCert, false, null);
                                                }

                                                caCertificates.Add(FCachedCACertificates[dummy], false, true);
                                            }
                                            else
                                            {
                                                // The null placeholder makes the CA loop run once
                                                // and record the missing issuer (0x20), unless the
                                                // system trust check below marks the certificate
                                                // trusted. That check skips further validation even
                                                // when complete validation of trusted certificates
                                                // is forced.
                                                caCertificates.Add(null, false, false);
                                                if (FEvaluateSystemTrust && !FIgnoreSystemTrust && this.IntCheckAppleSystemTrust(recursionData.CurrentCertificate, ValidityMoment))
                                                {
                                                    currentIsTrusted = true;
                                                    skipValidation = true;
                                                    this.GetDefaultLogger().AddLogEntry("Certificate is trusted by Apple System Trust (SecTrustEvaluate), skipping further chain validation.");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // wow, some CA certificates have been found.
                                            this.GetDefaultLogger().AddLogEntry(SBStrUtils.__Global.IntToStr(caCertificates.Count) + " CA certificate(s) have been found:");
                                            int lastListIndex = caCertificates.Count - 1;
                                            for (int listIndex = 0; listIndex <= lastListIndex; listIndex++)
                                            {
                                                string trustedStr;
                                                if (caCertificates[listIndex].Trusted)
                                                {
                                                    trustedStr = " (trusted)";
                                                }
                                                else
                                                {
                                                    trustedStr = "";
                                                }

                                                this.GetDefaultLogger().AddLogEntry("  - " + __Global.GetCertIdentifierForLogger(caCertificates[listIndex].Certificate, false) + trustedStr);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // For self-signed or trusted certificates the null
                                        // placeholder gives exactly one CA iteration. The system
                                        // trust check here also applies to self-signed
                                        // certificates under
                                        // FEvaluateSystemTrustForSelfSignedCertificates, and
                                        // respects FForceCompleteChainValidationForTrusted when
                                        // deciding to skip.
                                        caCertificates.Add(null, false, false);
                                        this.GetDefaultLogger().AddLogEntry("Certificate is self-signed or trusted, no chain validation will be performed");
                                        if (!currentIsTrusted && (FEvaluateSystemTrust || FEvaluateSystemTrustForSelfSignedCertificates) && !FIgnoreSystemTrust
                                            && this.IntCheckAppleSystemTrust(recursionData.CurrentCertificate, ValidityMoment))
                                        {
                                            currentIsTrusted = true;
                                            if (!FForceCompleteChainValidationForTrusted)
                                            {
                                                skipValidation = true;
                                            }
                                            this.GetDefaultLogger().AddLogEntry("Certificate is trusted by Apple System Trust (SecTrustEvaluate), skipping further chain validation.");
                                        }
                                    }

                                    if (caCertificates.Count == 0)
                                    {
                                        this.GetDefaultLogger().AddLogEntry("WARNING: Inconsistent state reached. CA list is empty while it shouldn't.");
                                    }

                                    // iterate the CA list and validate the cert against each of those CAs
                                    int i = 0;
                                    // Each candidate CA produces one per-CA result, starting from
                                    // the entry's values, so a bad candidate does not lower
                                    // another candidate's result.
                                    int i1 = caCertificates.Count - 1;
                                    for (i = 0; i <= i1; i++)
                                    {
                                        TElX509Certificate CA = caCertificates[i].Certificate;
                                        DateTime CATime = caCertificates[i].CertifiedTime;

                                        this.GetDefaultLogger().AddLogEntry("Processing CA certificate " + SBStrUtils.__Global.IntToStr(i + 1) + " of "
                                            + SBStrUtils.__Global.IntToStr(caCertificates.Count) + " (" + __Global.GetCertIdentifierForLogger(CA, true) + ")");

                                        // fill-in the initial values in the certValidity and certReason variables - they can
                                        // only grow on a per-CA basis, not shrink.
                                        TSBCertificateValidity certValidity = currentValidity;
                                        // certValidity and certReason are local to this candidate
                                        // and are what gets stored in the per-CA result.
                                        int certReason = currentReason;

                                        // TriggerBeforeValidation and the logger see the candidate
                                        // CA, which is null on the self-signed and missing-issuer
                                        // paths.
                                        TriggerBeforeValidation(recursionData.CurrentCertificate, CA);
                                        this.GetDefaultLogger().CertificateValidationBegin(recursionData.CurrentCertificate, CA, certValidity, certReason);


                                        // check whether we're at the end of the road, analyze the resulting chain
                                        if (SBUtils.__Global.IsAlive(CA))
                                        {
                                            // caTrusted reflects the candidate's Trusted flag.
                                            // With a null CA it is only set when the certificate
                                            // is self-signed and itself trusted.
                                            caTrusted = caCertificates[i].Trusted;
                                            if (caTrusted)
                                            {
                                                this.GetDefaultLogger().AddLogEntry("The processed CA certificate is explicitly trusted");
                                            }
                                            else
                                            {
                                                this.GetDefaultLogger().AddLogEntry("The processed CA certificate is not explicitly trusted");
                                            }
                                        }
                                        else
                                        {
                                            this.GetDefaultLogger().AddLogEntry(
                                                "CA entry is NULL, meaning this certificate is either self-signed (OK), "
                                               + "or we were unable to retrieve a CA certificate for it (not that good)");
                                            if (recursionData.CurrentCertificate.SelfSigned)
                                            {
                                                this.GetDefaultLogger().AddLogEntry("This certificate is self-signed");
                                                if (currentIsTrusted)
                                                {
                                                    caTrusted = true;
                                                }
                                            }
                                        }

                                        if (!skipValidation)
                                        {
                                            // we're at the stage of certificate validation when the current CA certificate is at hand and
                                            // we should check if the certificate is properly signed by the CA.
                                            // if the CA's NULL and a certificate is self-signed, run special action.
                                            if (recursionData.CurrentCertificate.SelfSigned)
                                            {
                                                this.GetDefaultLogger().AddLogEntry("Certificate is self-signed and is a CA for itself");
                                                CA = recursionData.CurrentCertificate;
                                                currentIsTrusted = caTrusted;


                                                // this will check if the certificate is properly self-signed, i.e. we're certain that it's not tampered with
                                                if (!recursionData.CurrentCertificate.Validate())
                                                {
                                                    this.GetDefaultLogger().AddLogEntry("Certificate signature is invalid");
                                                    certReason |= 0x10;
                                                    certValidity = TSBCertificateValidity.cvInvalid;
                                                }
                                                else
                                                {
                                                    this.GetDefaultLogger().AddLogEntry("Certificate signature is OK");
                                                    if (currentIsTrusted)
                                                    {
                                                        certValidity = TSBCertificateValidity.cvOk;
                                                    }
                                                    else
                                                    {
                                                        certValidity = TSBCertificateValidity.cvSelfSigned;
                                                    }
                                                }

                                                // With FImplicitlyTrustSelfSignedCertificates, a
                                                // correctly self-signed but untrusted certificate is
                                                // accepted as cvOk.
                                                if (FImplicitlyTrustSelfSignedCertificates && certValidity == TSBCertificateValidity.cvSelfSigned)
                                                {
                                                    certValidity = TSBCertificateValidity.cvOk;
                                                }
                                            }
                                            else if (!SBUtils.__Global.IsAlive(CA))
                                            {
                                                // No issuer was found or supplied: the result is
                                                // cvInvalid with bit 0x20.
                                                this.GetDefaultLogger().AddLogEntry("CA certificate not found for this certificate, can't proceed with chain validation");
                                                this.GetDefaultLogger().AddLogEntry("(certificate expected: " + recursionData.CurrentCertificate.IssuerRDN.SaveToDNString() + ")");
                                                certValidity = TSBCertificateValidity.cvInvalid;
                                                certReason |= 0x20;
                                            }
                                            else
                                            {
                                                // A real CA is at hand, so bit 0x20, which may have
                                                // been inherited through currentReason, is cleared
                                                // for this candidate.
                                                certReason &= ~0x20;

                                                this.GetDefaultLogger().AddLogEntry("Checking CA certificate extensions");
                                                // The signature is only verified when the CA passes
                                                // CheckCaConstraints. A constraint failure sets
                                                // 0x40; a bad signature sets 0x10. Both make the
                                                // result cvInvalid.
                                                bool cext = CheckCaConstraints(ref recursionData, recursionData.CurrentCertificate, CA);
                                                if (!cext)
                                                {
                                                    certValidity = TSBCertificateValidity.cvInvalid;
                                                    certReason |= 0x40;
                                                }
                                                else if (!recursionData.CurrentCertificate.ValidateWithCA(CA))
                                                {
                                                    this.GetDefaultLogger().AddLogEntry("Certificate signature is invalid");
                                                    certReason |= 0x10;
                                                    certValidity = TSBCertificateValidity.cvInvalid;
                                                }
                                            }

                                            // cm and crlUsedByDefault are filled by
                                            // PerformCRLCheck, and rc and ocspUsedByDefault by
                                            // PerformOCSPCheck. They drive the fallback between
                                            // the two methods and the mandatory revocation rule
                                            // below.
                                            bool cm = false;
                                            bool rc = false;
                                            bool crlUsedByDefault = false;
                                            bool ocspUsedByDefault = false;

                                            // we've checked the certificate itself, now let's check whether it's
                                            // been revoked for some reason.
                                            if (recursionData.CurrentCertificate.SelfSigned && !FForceRevocationCheckForRoot)
                                            {
                                                // self-signed root certificates are not checked for revocation
                                            }
                                            else
                                            {
                                                // Reached when the certificate is not self-signed,
                                                // or FForceRevocationCheckForRoot is set. Every
                                                // check below runs only if the result is not yet
                                                // cvInvalid or FValidateInvalidCertificates is set;
                                                // the repeated condition reduces to that.
                                                this.GetDefaultLogger().AddLogEntry("Running revocation check");
                                                if (FRevocationCheckPreference == TSBX509RevocationCheckPreference.rcpCheckBoth)
                                                {
                                                    // rcpCheckBoth runs CRL and then OCSP, each under
                                                    // the same validity gate and its own CheckCRL /
                                                    // CheckOCSP switch.
                                                    this.GetDefaultLogger().AddLogEntry("Revocation check preference: CRL and OCSP");
                                                    // CRL
                                                    if (this.CheckCRL && (certValidity == TSBCertificateValidity.cvInvalid && FValidateInvalidCertificates || certValidity != TSBCertificateValidity.cvInvalid))
                                                    {
                                                        this.PerformCRLCheck(inlineStorage, recursionData.CurrentCertificate, CA, ValidityMoment, LastValidityMoment, ValidationStartTime,
                                                            validationChain[k].ValidationStack, ref certValidity, ref certReason, ref cm, ref crlUsedByDefault);
                                                    }
                                                    // OCSP
                                                    if (this.CheckOCSP && (certValidity == TSBCertificateValidity.cvInvalid && FValidateInvalidCertificates || certValidity != TSBCertificateValidity.cvInvalid))
                                                    {
                                                        this.PerformOCSPCheck(inlineStorage, recursionData.CurrentCertificate, CA, ValidityMoment, CATime, LastValidityMoment, 
                                                            ValidationStartTime, validationChain[k].ValidationStack, ref certValidity, ref certReason, ref rc, ref ocspOpenEnded, ref ocspUsedByDefault);
                                                    }
                                                }
                                                else if (FRevocationCheckPreference == TSBX509RevocationCheckPreference.rcpPreferOCSP)
                                                {
                                                    // rcpPreferOCSP tries OCSP first. CRL follows if
                                                    // OCSP left rc false, if the response was open-ended
                                                    // and FDislikeOpenEndedOCSPs is set, or if bit 0x100
                                                    // is set afterwards.
                                                    this.GetDefaultLogger().AddLogEntry("Revocation check preference: OCSP then CRL");
                                                    // OCSP first
                                                    if (this.CheckOCSP && (certValidity == TSBCertificateValidity.cvInvalid && FValidateInvalidCertificates || certValidity != TSBCertificateValidity.cvInvalid))
                                                    {
                                                        this.PerformOCSPCheck(inlineStorage, recursionData.CurrentCertificate, CA, ValidityMoment, CATime, LastValidityMoment,
                                                            ValidationStartTime, validationChain[k].ValidationStack, ref certValidity, ref certReason, ref rc, ref ocspOpenEnded, ref ocspUsedByDefault);
                                                    }
                                                    if (!rc || FDislikeOpenEndedOCSPs && ocspOpenEnded || (certReason & 0x100) == 0x100)
                                                    {
                                                        // This only picks the log message: the open-ended
                                                        // wording is used when open-endedness is the sole
                                                        // reason for the fallback.
                                                        if (rc && !((certReason & 0x100) == 0x100) && FDislikeOpenEndedOCSPs && ocspOpenEnded)
                                                        {
                                                            this.GetDefaultLogger().AddLogEntry("OCSP response is open ended, proceeding with CRL check");
                                                        }
                                                        else
                                                        {
                                                            this.GetDefaultLogger().AddLogEntry("OCSP check was not possible or unsuccessful, proceeding with CRL check");
                                                        }
                                                        // no OCSP, check CRL
                                                        if (this.CheckCRL && (certValidity == TSBCertificateValidity.cvInvalid && FValidateInvalidCertificates || certValidity != TSBCertificateValidity.cvInvalid))
                                                        {
                                                            this.PerformCRLCheck(inlineStorage, recursionData.CurrentCertificate, CA, ValidityMoment, LastValidityMoment, ValidationStartTime,
                                                                validationChain[k].ValidationStack, ref certValidity, ref certReason, ref cm, ref crlUsedByDefault);
                                                            // If the CRL ran only because of an open-ended OCSP
                                                            // answer, bit 0x80 from the CRL step is removed. For
                                                            // example, with rc true, 0x100 clear,
                                                            // FDislikeOpenEndedOCSPs and ocspOpenEnded set, and
                                                            // the CRL step adding 0x80, that bit is cleared
                                                            // again.
                                                            if (rc && !((certReason & 0x100) == 0x100) && FDislikeOpenEndedOCSPs && ocspOpenEnded && (certReason & 0x80) == 0x80)
                                                            {
                                                                certReason &= ~0x80;
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (FRevocationCheckPreference == TSBX509RevocationCheckPreference.rcpPreferCRL)
                                                {
                                                    // rcpPreferCRL tries the CRL first, and falls back
                                                    // to OCSP when cm stays false or bit 0x80 is set
                                                    // after the CRL step.
                                                    this.GetDefaultLogger().AddLogEntry("Revocation check preference: CRL then OCSP");
                                                    // CRL first
                                                    if (CheckCRL && (certValidity == TSBCertificateValidity.cvInvalid && FValidateInvalidCertificates || certValidity != TSBCertificateValidity.cvInvalid))
                                                    {
                                                        this.PerformCRLCheck(inlineStorage, recursionData.CurrentCertificate, CA, ValidityMoment, LastValidityMoment, ValidationStartTime,
                                                            validationChain[k].ValidationStack, ref certValidity, ref certReason, ref cm, ref crlUsedByDefault);
                                                    }
                                                    if (!cm || (certReason & 0x80) == 0x80)
                                                    {
                                                        this.GetDefaultLogger().AddLogEntry("CRL check was not possible or unsuccessful, proceeding with OCSP check");
                                                        // no CRL, check OCSP

                                                        if (this.CheckOCSP && (certValidity == TSBCertificateValidity.cvInvalid && FValidateInvalidCertificates || certValidity != TSBCertificateValidity.cvInvalid))
                                                        {
                                                            this.PerformOCSPCheck(inlineStorage, recursionData.CurrentCertificate, CA, ValidityMoment, CATime, LastValidityMoment,
                                                                ValidationStartTime, validationChain[k].ValidationStack, ref certValidity, ref certReason, ref rc, ref ocspOpenEnded, ref ocspUsedByDefault);
                                                        }
                                                    }
                                                }

                                                // The generic mandatory rule only applies when
                                                // neither the CRL-specific nor the OCSP-specific
                                                // mandatory flag is set. It fails the candidate when
                                                // none of the four flags was set by the checks,
                                                // which includes the case where no preference branch
                                                // ran. It changes validity only and adds no reason
                                                // bit.
                                                if (!FMandatoryCRLCheck && !FMandatoryOCSPCheck && FMandatoryRevocationCheck)
                                                {
                                                    if (!cm && !rc && !crlUsedByDefault && !ocspUsedByDefault)
                                                    {
                                                        certValidity = TSBCertificateValidity.cvInvalid;
                                                        this.GetDefaultLogger().AddLogEntry("Failed to retrieve adequate revocation information");
                                                    }
                                                }

                                                this.GetDefaultLogger().AddLogEntry("Revocation check completed");
                                            }
                                        }


                                        // the check against this CA is over

                                        bool validateMore = certValidity == TSBCertificateValidity.cvOk || CompleteChainValidation;

                                        // This reference comparison is only true on the
                                        // self-signed path, where CA was replaced by the
                                        // certificate itself. validateMore, computed just above as
                                        // cvOk or CompleteChainValidation, tells later steps
                                        // whether this branch is worth following further.
                                        if ((object)CA == (object)recursionData.CurrentCertificate)
                                        {
                                            // in the case of self-signed cert, don't include CA into the chain twice
                                            CA = null;
                                        }

                                        this.GetDefaultLogger().CertificateValidationEnd(recursionData.CurrentCertificate, CA, certValidity, certReason);

                                        // The handler may change the validity, the reason and
                                        // validateMore before they are stored, so the stored
                                        // per-CA result reflects its decision.
                                        this.TriggerAfterValidation(recursionData.CurrentCertificate, CA, ref certValidity, ref certReason, ref validateMore);

                                        // add to the chain
                                        int j = currentCertificateValidationResults.Add(CA, this.AdjustValidityMoment(ValidityMoment, CATime, LastValidityMoment),
                                                certValidity, certReason, caTrusted, validateMore, true);

                                        // copy stack from the previous validation subline
                                        int j1 = validationChain[k].ValidationStack.Count - 1;
                                        // Each per-CA result gets a copy of the entry's stack,
                                        // which already contains the current certificate. The next
                                        // level's loop check therefore sees the full path, and
                                        // sibling branches keep separate stacks. j is the index
                                        // returned by Add.
                                        for (int j2 = 0; j2 <= j1; j2++)
                                        {
                                            currentCertificateValidationResults[j].ValidationStack.Add(validationChain[k].ValidationStack[j2]);
                                        }
                                    }

                                    // FilterResults folds the candidates' results into one result
                                    // for this certificate, and also returns caTrusted and
                                    // continueValidation.
                                    this.FilterResults(currentCertificateValidationResults, recursionData.CurrentCertificate, CompleteChainValidation,
                                        ref currentValidity, ref currentReason, ref caTrusted, ref continueValidation);
                                    // This per-entry result is what the level fold combines later;
                                    // unlike the cache and loop entries, it carries the caTrusted
                                    // flag from the fold.
                                    levelValidationResults.Add(recursionData.CurrentCertificate, ValidityMoment, currentValidity, currentReason, caTrusted, continueValidation, false);

                                    bool returnIgnoringTrustedFlag = false;
                                        
                                    if (currentValidity != TSBCertificateValidity.cvOk)
                                    {
                                        // A non-OK certificate ends validation under
                                        // csvsPessimistic and csvsNoCrossCertification.
                                        // csvsOptimistic and csvsSmart keep exploring other paths.
                                        switch (FCrossCertificationValidationStrategy)
                                        {
                                            case TSBX509CrossCertificationValidationStrategy.csvsPessimistic:
                                            case TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification:
                                                // if invalid, terminate
                                                returnIgnoringTrustedFlag = true;
                                                break;
                                            case TSBX509CrossCertificationValidationStrategy.csvsOptimistic:
                                            case TSBX509CrossCertificationValidationStrategy.csvsSmart:
                                                // keep validating
                                                break;
                                        }
                                    }

                                    // The termination is ignored when CompleteChainValidation is
                                    // set. Clearing the next level ensures nothing further is
                                    // processed after the break.
                                    if (returnIgnoringTrustedFlag && !CompleteChainValidation)
                                    {
                                        this.GetDefaultLogger().AddLogEntry("Current level CA validity is not OK. Current processing strategy instructs us to terminate the validation process.");
                                        Validity = currentValidity;
                                        Reason = currentReason;
                                        currentValidationChainLevel.Clear();
                                        earlyExit = true;
                                    }
                                    // if we're in partial validation mode, if the value becomes cvOk just stop
                                    else if (currentValidity == TSBCertificateValidity.cvOk && currentIsTrusted)
                                    {
                                        this.GetDefaultLogger().AddLogEntry("At least one CA certificate is trusted");
                                        bool stopOnTrusted = false;
                                        // Stopping at a trusted certificate needs neither
                                        // forced-completion flag and a strategy other than
                                        // csvsPessimistic. Otherwise the walk continues and this
                                        // result is kept for the override after the loop.
                                        if (!FForceCompleteChainValidationForTrusted && !CompleteChainValidation)
                                        {
                                            switch (FCrossCertificationValidationStrategy)
                                            {
                                                case TSBX509CrossCertificationValidationStrategy.csvsOptimistic:
                                                case TSBX509CrossCertificationValidationStrategy.csvsSmart:
                                                case TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification:
                                                    stopOnTrusted = true;
                                                    break;
                                            }
                                        }

                                        if (stopOnTrusted)
                                        {
                                            // we're instructed not to validate the chain
                                            this.GetDefaultLogger().AddLogEntry("We are instructed not to perform chain validation for it");
                                            Validity = currentValidity;
                                            Reason = currentReason;
                                            currentValidationChainLevel.Clear();
                                            earlyExit = true;
                                        }
                                        else
                                        {
                                            this.GetDefaultLogger().AddLogEntry("But we are instructed to continue the validation until the whole chain is processed");

                                            if (currentIsTrusted)
                                            {
                                                // This becomes the trusted cvOk result considered
                                                // after the loop, replacing any earlier one.
                                                lastTrustedCertValidity = currentValidity;
                                                lastTrustedCertReason = currentReason;
                                            }
                                        }
                                    }

                                    this.GetDefaultLogger().CertificateProcessingEnd(recursionData.CurrentCertificate, currentValidity, currentReason);

                                    // The TriggerAfterProcessing handler sees whether processing
                                    // would continue and can flip it either way; its answer
                                    // decides earlyExit.
                                    continueValidation = !earlyExit;
                                    this.TriggerAfterProcessing(recursionData.CurrentCertificate, ref currentValidity, ref currentReason, ref continueValidation);
                                    earlyExit = !continueValidation;

                                    if (this.FCacheValidationResults)
                                    {
                                        this.GetDefaultLogger().AddLogEntry("Adding certificate " + recursionData.CurrentCertificate.SubjectRDN.SaveToDNString() + " to the interim cache");
                                        // The interim cache receives this certificate's result so
                                        // that later entries in this call can reuse it.
                                        this.AddCertificateToInterimCache(interimCertificateCache, recursionData.CurrentCertificate, ValidityMoment, currentValidity, currentReason);
                                    }

                                    if (earlyExit)
                                    {
                                        this.GetDefaultLogger().AddLogEntry("Terminating CA validation loop");
                                        // This leaves only the entry loop; the level fold still
                                        // runs, and the level loop then breaks on the same flag.
                                        break;
                                    }

                                    // Only fully validated entries feed the next level, through
                                    // their per-CA results.
                                    __Global.AppendResults(currentCertificateValidationResults, currentValidationChainLevel);
                                }
                            }
                        }

                        this.GetDefaultLogger().AddLogEntry("Finished processing tree level #" + SBStrUtils.__Global.IntToStr(recursionData.CurrPathLen));
                        this.GetDefaultLogger().AddLogEntry("Generating cumulative 'per-level' results out of " + SBStrUtils.__Global.IntToStr(levelValidationResults.Count) + " individual results");
                        // With a null certificate, FilterResults folds all entry results of this
                        // level into currentValidity and currentReason.
                        this.FilterResults(levelValidationResults, null, CompleteChainValidation, ref currentValidity, ref currentReason, ref caTrusted, ref continueValidation);
                        this.GetDefaultLogger().AddLogEntry("Level validity is " + this.GetDefaultLogger().GetValidityString(currentValidity) + ", reason is " 
                            + this.GetDefaultLogger().GetValidityReasonString(currentReason) + "; flagging that as interim final validity.");

                        // At level 0 the only entry is newCert, so the level result becomes the
                        // final result as is.
                        if ((object)recursionData.CurrentCertificate == (object)newCert)
                        {
                            // on the top level, take the level result as is
                            Validity = currentValidity;
                            Reason = currentReason;
                        }
                        else
                        {
                            // on deeper levels, degrade the final result if the level result is degraded,
                            // and add the level reason to the final one
                            if (Validity == TSBCertificateValidity.cvOk && currentValidity != TSBCertificateValidity.cvOk)
                            {
                                Validity = TSBCertificateValidity.cvChainUnvalidated;
                            }

                            if (currentReason != 0)
                            {
                                Reason |= currentReason;
                            }
                        }


                        if (earlyExit)
                        {
                            this.GetDefaultLogger().AddLogEntry("Terminating main validation loop");
                            break;
                        }

                        // ok, process the next in the chain
                        TElX509ChainEntryValidationResultList temp = validationChain;
                        validationChain = currentValidationChainLevel;
                        currentValidationChainLevel = temp;
                        recursionData.CurrPathLen = recursionData.CurrPathLen + 1;
                        this.GetDefaultLogger().AddLogEntry("Proceeding to tree level #" + SBStrUtils.__Global.IntToStr(recursionData.CurrPathLen) + " with " + SBStrUtils.__Global.IntToStr(validationChain.Count) + " certificates");
                    }

                    // if one of the intermediate CAs is trusted, the effective result depends on the cross-certification validation strategy:
                    // - csvsOptimistic, csvsSmart and csvsNoCrossCertification accept the result provided by the trusted certificate
                    // - other strategies accept it only if the final validity is cvOk or cvChainUnvalidated

                    if (lastTrustedCertValidity == TSBCertificateValidity.cvOk)
                    {
                        // This runs only when some trusted certificate, or a persistent cache hit,
                        // produced cvOk. It can replace a worse final result, even after an early
                        // exit.
                        this.GetDefaultLogger().AddLogEntry("One of intermediary CA certificates is trusted, checking if we can pass that as the final validation result");
                        // The strategy is read through the CrossCertificationValidationStrategy
                        // property here, while the loop reads the field.
                        switch (this.CrossCertificationValidationStrategy)
                        {
                            case TSBX509CrossCertificationValidationStrategy.csvsOptimistic:
                            case TSBX509CrossCertificationValidationStrategy.csvsSmart:
                            case TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification:
                                // accept 'em anyway
                                Validity = lastTrustedCertValidity;
                                Reason = lastTrustedCertReason;
                                this.GetDefaultLogger().AddLogEntry("Yes, the chosen strategy allows us to do that");
                                break;
                            default:
                                // The default branch covers csvsPessimistic among the values used
                                // in this method. There, cvOk or cvChainUnvalidated is replaced by
                                // the trusted result, and anything worse is kept. For example,
                                // cvChainUnvalidated becomes cvOk with the trusted reason, while
                                // cvInvalid stays.
                                if (Validity == TSBCertificateValidity.cvOk || Validity == TSBCertificateValidity.cvChainUnvalidated)
                                {
                                    Validity = lastTrustedCertValidity;
                                    Reason = lastTrustedCertReason;
                                    this.GetDefaultLogger().AddLogEntry("Yes, the chosen strategy and final validity allow us to do that");
                                }
                                break;
                        }
                    }

                    // lastly, add certificate to the storage, if we are asked to
                    if (this.FCacheValidationResults)
                    {
                        this.GetDefaultLogger().AddLogEntry("Adding checked certificate to the main cache with validity " + this.GetDefaultLogger().GetValidityString(Validity) + " and reason " + this.GetDefaultLogger().GetValidityReasonString(Reason));
                        // The final result is stored under newCert and ValidityMoment, matching
                        // the key used by the cache check at the start.
                        this.AddCertificateToCache(newCert, ValidityMoment, Validity, Reason);
                        if (Validity == TSBCertificateValidity.cvOk)
                        {
                            this.GetDefaultLogger().AddLogEntry("As the validation was successful, adding the contents of the interim cache to the main cache");
                            // Interim results of intermediate certificates become persistent only
                            // when the whole validation succeeded.
                            this.PersistentiateInterimCache(interimCertificateCache);
                        }
                    }
                }
                finally
                {
                    // Freeing happens even on the timeout return. After the swaps, validationChain
                    // and currentValidationChainLevel point at the two original lists in some
                    // order, so each list is freed once.
                    object freed = interimCertificateCache;
                    SBUtils.__Global.FreeAndNil(ref freed);
                    freed = validationChain;
                    SBUtils.__Global.FreeAndNil(ref freed);
                    freed = levelValidationResults;
                    SBUtils.__Global.FreeAndNil(ref freed);
                    freed = currentCertificateValidationResults;
                    SBUtils.__Global.FreeAndNil(ref freed);
                    freed = currentValidationChainLevel;
                    SBUtils.__Global.FreeAndNil(ref freed);
                    freed = caCertificates;
                    SBUtils.__Global.FreeAndNil(ref freed);
                }
            }
            finally
            {
                // The clone and the inline storage are released last, after the inner lists that
                // may refer to them.
                object freedOuter = newCert;
                SBUtils.__Global.FreeAndNil(ref freedOuter);
                freedOuter = inlineStorage;
                SBUtils.__Global.FreeAndNil(ref freedOuter);
			}
        }
    }
}
