/*
 * Part of the X.509 certificate validator that keeps the registry of known OCSP response storages
 * and when each was certified, prunes or empties the process-wide certificate cache, and exposes
 * the validator's settings and event accessors. It also supplies the lookup helpers used while
 * building chains. FindValidCRL picks the freshest usable CRL, and AddMatchingCertificates and
 * AddIssuerCertificates put candidate certificates into a search state's result list.
 * TakeCertificateRetriever and TakeOCSPClient hand out network helpers, first from the validator's
 * own pools and then from the managers. Both cache methods do all their work between BeginWrite
 * and EndWrite on the shared cache. The two Take methods remove a pooled item from its list when
 * they return it.
 */
namespace SBCertValidator
{
    using System;

    using SBBaseClasses;
    using SBCMSUtils;
    using SBCertRetriever;
    using SBCRL;
    using SBCRLStorage;
    using SBUtils;
    using SBX509;
    using SBX509Ext;
    using SBCustomCertStorage;
    using SBStringList;

    #region TSBControlBase-based classes
    #region TElX509CertificateValidator

    public partial class TElX509CertificateValidator : TSBControlBase
    {
        /// <summary>
        /// Registers an OCSP response storage. FKnownOCSPs and FKnownOCSPsCertifiedTime are
        /// parallel, so the time for storage k sits at index k. Adding the same storage again keeps
        /// one entry and may only move its certified time earlier. When ResponseSource is 1 or 2,
        /// the source of each response in the storage is also overwritten, except for responses
        /// whose source is already 1.
        /// </summary>
        public void AddKnownOCSPResponses(SBOCSPStorage.TElOCSPResponseStorage Storage, DateTime CertifiedTime, short ResponseSource)
        {
            // A dead or null storage is ignored: the registry and the response sources stay
            // unchanged.
            if (!SBUtils.__Global.IsAlive(Storage))
                return;

            int i;
            int idx = FKnownOCSPs.IndexOf(Storage);
            if (idx < 0)
            {
                // Add returns the new index. The time array is then grown to the list's new count,
                // so that index is valid and the two arrays stay aligned.
                idx = FKnownOCSPs.Add(Storage);
                SBUtils.__Global.SetLength(ref FKnownOCSPsCertifiedTime, FKnownOCSPs.Count);
                FKnownOCSPsCertifiedTime[idx] = CertifiedTime;
            }
            else if ((!SBDateUtils.__Global.IsEmptyDateTime(CertifiedTime)) &&
                (SBDateUtils.__Global.IsEmptyDateTime(FKnownOCSPsCertifiedTime[idx]) || (SBDateUtils.__Global.DateTimeBefore(CertifiedTime, FKnownOCSPsCertifiedTime[idx]))))
            {
                // Reached only when the new time is non-empty and either no time was stored or the
                // new time is earlier. For example, stored 12:00 and new 10:00 gives 10:00. Stored
                // 12:00 and new 14:00 leaves 12:00. An empty new time never replaces a stored one.
                FKnownOCSPsCertifiedTime[idx] = CertifiedTime;
            }

            // Only values 1 and 2 trigger the overwrite; any other value leaves every response's
            // source as it was. With ResponseSource 2, responses marked 1 stay 1 and all others,
            // whatever their value, become 2.
            if ((ResponseSource == 1) || (ResponseSource == 2))
            {
                for (i = 0; i <= Storage.Count - 1; i++)
                    if (Storage[i].Source != 1)
                    {
                        Storage[i].Source = ResponseSource;
                    }
            }
        }

        /// <summary>
        /// Empties both registries, the known response list and the known storage list, together
        /// with their parallel certified-time arrays. Each list and its array are reset as a pair
        /// so their indices cannot drift apart.
        /// </summary>
        public void ClearKnownOCSPResponses()
        {
            FKnownOCSPResponses.Clear();
            SBUtils.__Global.SetLength(ref FKnownOCSPResponsesCertifiedTime, 0);

            FKnownOCSPs.Clear();
            SBUtils.__Global.SetLength(ref FKnownOCSPsCertifiedTime, 0);
        }

        /// <summary>
        /// Static, and it acts on the single cache returned by the global accessor, so it drops
        /// cached certificates and their validation results for every validator in the process.
        /// Clear runs under the write lock, and the finally block releases the lock even if Clear
        /// throws.
        /// </summary>
        public static void ResetCertificateCache()
        {
            TElCacheCertStorage cache = __Global.GetCertificateCache();
            cache.BeginWrite();
            try
            {
                ((SBCustomCertStorage.TElMemoryCertStorage) cache).Clear();
            }
            finally
            {
                cache.EndWrite();
            }
        }

        /// <summary>
        /// Removes each cached validation result whose LastValidatedTime plus CacheValidityTime
        /// milliseconds lies strictly before ClearMoment. It then drops every certificate left with
        /// no results. Example: LastValidatedTime 10:00:00 with CacheValidityTime 60000 expires at
        /// 10:01:00. A ClearMoment of 10:01:01 removes that result, while exactly 10:01:00 keeps
        /// it, because the comparison needs a result greater than zero.
        /// </summary>
        public static void ClearOutdatedCacheRecords(DateTime ClearMoment, int CacheValidityTime)
        {
            TElCacheCertStorage cache = __Global.GetCertificateCache();
            cache.BeginWrite();
            try
            {
                // This early return sits inside try, so the finally block still calls EndWrite and
                // the lock is not left held.
                if (cache.Count == 0)
                    return;

                int i, j;
                TElX509CachedCertificate cachedCert;
                TElX509CertificateValidationResult validationResult;
                // Both loops run from the last index down. Remove(i) and RemoveValidationResult(j)
                // then shift only entries that were already visited, and none are skipped.
                for (i = cache.Count - 1; i >= 0; i--)
                {
                    cachedCert = cache[i] as TElX509CachedCertificate;
                    if (cachedCert.ValidationResultCount > 0)
                    {
                        for (j = cachedCert.ValidationResultCount - 1; j >= 0; j--)
                        {
                            validationResult = cachedCert[j];
                            if (SBDateUtils.__Global.DateTimeCompare(ClearMoment, SBDateUtils.__Global.DateTimeAddMillis(validationResult.LastValidatedTime, CacheValidityTime)) > 0)
                            {
                                cachedCert.RemoveValidationResult(j);
                            }
                        }
                    }

                    // This check also removes certificates that held no validation results at all
                    // before pruning, not only those emptied by the loop above.
                    if (cachedCert.GetValidationResultCount() == 0)
                    {
                        ((SBCustomCertStorage.TElMemoryCertStorage) cache).Remove(i);
                    }
                }
            }
            finally
            {
                cache.EndWrite();
            }
        }

        /// <summary>
        /// Certificates gathered into this validator's used-certificate store; the property returns
        /// the live store object and not a copy.
        /// </summary>
        public SBCustomCertStorage.TElMemoryCertStorage UsedCertificates
        {
            get
            {
                return FUsedCertificates;
            }
        }

        public SBCRLStorage.TElMemoryCRLStorage UsedCRLs
        {
            get
            {
                return FUsedCRLs;
            }
        }

        /// <summary>
        /// List of OCSP responses filled by AddUsedOCSPResponse. Each entry is a private copy made
        /// with Assign, not the caller's response object.
        /// </summary>
        public SBLists.ArrayList UsedOCSPResponses
        {
            get
            {
                return FUsedOCSPResponses;
            }
        }

        public TElCustomCertStorage WinStorageTrust
        {
            get
            {
                return FWinStorageTrust;
            }
        }

        public TElCustomCertStorage WinStorageCA
        {
            get
            {
                return FWinStorageCA;
            }
        }

        public TElCustomCertStorage WinStorageBlocked
        {
            get
            {
                return FWinStorageBlocked;
            }
        }

        /// <summary>
        /// The setter only swaps the reference; it does not touch InternalLogger, which has no
        /// setter.
        /// </summary>
        public TElX509CertificateValidatorLogger Logger
        {
            get
            {
                return FLogger;
            }

            set
            {
                FLogger = value;
            }
        }

        public TElX509CertificateValidatorLogger InternalLogger
        {
            get
            {
                return FInternalLogger;
            }
        }

        public TElCustomCertStorage AppleStorageCA
        {
            get
            {
                return FAppleStorageCA;
            }
        }

        public TElCustomCertStorage AppleStorageTrust
        {
            get
            {
                return FAppleStorageTrust;
            }
        }

        public TElCustomCertStorage NetStdStorageTrust
        {
            get
            {
                return FNetStdStorageTrust;
            }
        }

        public TElCustomCertStorage NetStdStorageCA
        {
            get
            {
                return FNetStdStorageCA;
            }
        }

        public TElCustomCertStorage NetStdStorageBlocked
        {
            get
            {
                return FNetStdStorageBlocked;
            }
        }

        public TElStringList KnownCTLs
        {
            get
            {
                return FKnownCTLs;
            }
        }

        public bool UseMicrosoftCTL
        {
            get
            {
                return this.FUseMicrosoftCTL;
            }
        
            set
            {
                this.FUseMicrosoftCTL = value;
            }
        }

        public TElStringList IgnoredCAURLList
        {
            get
            {
                return FIgnoredCAURLList;
            }
        }

        public bool UseOCSPAlgorithmFallback
        {
            get
            {
                return this.FUseOCSPAlgorithmFallback;
            }
        
            set
            {
                this.FUseOCSPAlgorithmFallback = value;
            }
        }

        public TElStringList AllowedNestedSubdomainRoots
        {
            get
            {
                return FAllowedNestedSubdomainRoots;
            }
        }

        public bool UseEnvStorages
        {
            get
            {
                return FUseEnvStorages;
            }

            set
            {
                FUseEnvStorages = value;
            }
        }

        public bool CheckTrustedLists
        {
            get
            {
                return FCheckTrustedLists;
            }

            set
            {
                FCheckTrustedLists = value;
            }
        }

        public bool UseDefaultTrustedLists
        {
            get
            {
                return FUseDefaultTrustedLists;
            }

            set
            {
                FUseDefaultTrustedLists = value;
            }
        }

        public TElStringList CustomTrustedLists
        {
            get
            {
                return FCustomTrustedLists;
            }
        }

        public bool IgnoreSystemTrust
        {
            get
            {
                return FIgnoreSystemTrust;
            }

            set
            {
                FIgnoreSystemTrust = value;
            }
        }

        public bool UseSystemStorages
        {
            get
            {
                return FUseSystemStorages;
            }

            set
            {
                FUseSystemStorages = value;
            }
        }

        public int SystemStoreFlags
        {
            get
            {
                return FSystemStoreFlags;
            }

            set
            {
                FSystemStoreFlags = value;
            }
        }

        public bool EvaluateSystemTrust
        {
            get
            {
                return FEvaluateSystemTrust;
            }

            set
            {
                FEvaluateSystemTrust = value;
            }
        }

        public bool EvaluateSystemTrustForSSL
        {
            get
            {
                return FEvaluateSystemTrustForSSL;
            }

            set
            {
                FEvaluateSystemTrustForSSL = value;
            }
        }

        public bool EvaluateSystemTrustForSelfSignedCertificates
        {
            get
            {
                return FEvaluateSystemTrustForSelfSignedCertificates;
            }

            set
            {
                FEvaluateSystemTrustForSelfSignedCertificates = value;
            }
        }

        public bool CheckCRL
        {
            get
            {
                return FCheckCRL;
            }

            set
            {
                FCheckCRL = value;
            }
        }

        public bool CheckOCSP
        {
            get
            {
                return FCheckOCSP;
            }

            set
            {
                FCheckOCSP = value;
            }
        }

        public bool CheckStrongAlgorithmForTrusted
        {
            get
            {
                return FCheckStrongAlgorithmForTrusted;
            }

            set
            {
                FCheckStrongAlgorithmForTrusted = value;
            }
        }

        public bool CheckValidityPeriodForTrusted
        {
            get
            {
                return FCheckValidityPeriodForTrusted;
            }

            set
            {
                FCheckValidityPeriodForTrusted = value;
            }
        }

        public bool IgnoreCAKeyUsage
        {
            get
            {
                return FIgnoreCAKeyUsage;
            }

            set
            {
                FIgnoreCAKeyUsage = value;
            }
        }

        public bool IgnoreRevocationKeyUsage
        {
            get
            {
                return FIgnoreRevocationKeyUsage;
            }

            set
            {
                FIgnoreRevocationKeyUsage = value;
            }
        }

        public bool IgnoreSSLKeyUsage
        {
            get
            {
                return FIgnoreSSLKeyUsage;
            }

            set
            {
                FIgnoreSSLKeyUsage = value;
            }
        }

        public bool IgnoreBadOCSPChains
        {
            get
            {
                return FIgnoreBadOCSPChains;
            }

            set
            {
                FIgnoreBadOCSPChains = value;
            }
        }

        public bool IgnoreCABasicConstraints
        {
            get
            {
                return FIgnoreCABasicConstraints;
            }

            set
            {
                FIgnoreCABasicConstraints = value;
            }
        }

        public bool IgnoreCANameConstraints
        {
            get
            {
                return FIgnoreCANameConstraints;
            }

            set
            {
                FIgnoreCANameConstraints = value;
            }
        }

        public bool IgnoreCRLIssuerKeyID
        {
            get
            {
                return FIgnoreCRLIssuerKeyID;
            }

            set
            {
                FIgnoreCRLIssuerKeyID = value;
            }
        }

        /// <summary>
        /// Read by AddIssuerCertificates. When true, the issuer test is called with its
        /// key-identifier argument set to false.
        /// </summary>
        public bool IgnoreCertIssuerKeyID
        {
            get
            {
                return FIgnoreCertIssuerKeyID;
            }

            set
            {
                FIgnoreCertIssuerKeyID = value;
            }
        }

        public bool IgnoreOCSPNoCheckExtension
        {
            get
            {
                return FIgnoreOCSPNoCheckExtension;
            }

            set
            {
                FIgnoreOCSPNoCheckExtension = value;
            }
        }

        public bool IgnoreChainLoops
        {
            get
            {
                return FIgnoreChainLoops;
            }

            set
            {
                FIgnoreChainLoops = value;
            }
        }

        public bool DislikeOpenEndedOCSPs
        {
            get
            {
                return FDislikeOpenEndedOCSPs;
            }

            set
            {
                FDislikeOpenEndedOCSPs = value;
            }
        }

        public bool MandatoryCRLCheck
        {
            get
            {
                return FMandatoryCRLCheck;
            }

            set
            {
                FMandatoryCRLCheck = value;
            }
        }

        public bool MandatoryOCSPCheck
        {
            get
            {
                return FMandatoryOCSPCheck;
            }

            set
            {
                FMandatoryOCSPCheck = value;
            }
        }

        public bool MandatoryRevocationCheck
        {
            get
            {
                return FMandatoryRevocationCheck;
            }

            set
            {
                FMandatoryRevocationCheck = value;
            }
        }

        public bool ValidateInvalidCertificates
        {
            get
            {
                return FValidateInvalidCertificates;
            }

            set
            {
                FValidateInvalidCertificates = value;
            }
        }

        public bool ForceCompleteChainValidationForTrusted
        {
            get
            {
                return FForceCompleteChainValidationForTrusted;
            }

            set
            {
                FForceCompleteChainValidationForTrusted = value;
            }
        }

        public bool ForceRevocationCheckForRoot
        {
            get
            {
                return FForceRevocationCheckForRoot;
            }

            set
            {
                FForceRevocationCheckForRoot = value;
            }
        }

        /// <summary>
        /// When true, TakeCertificateRetriever and TakeOCSPClient return null straight away and
        /// neither pools nor managers are consulted.
        /// </summary>
        public bool OfflineMode
        {
            get
            {
                return FOfflineMode;
            }

            set
            {
                FOfflineMode = value;
            }
        }

        public int RevocationMomentGracePeriod
        {
            get
            {
                return FRevocationMomentGracePeriod;
            }

            set
            {
                FRevocationMomentGracePeriod = value;
            }
        }

        public int CachedCRLOverlapTime
        {
            get
            {
                return FCachedCRLOverlapTime;
            }

            set
            {
                FCachedCRLOverlapTime = value;
            }
        }

        public int CachedOCSPResponseOverlapTime
        {
            get
            {
                return FCachedOCSPResponseOverlapTime;
            }

            set
            {
                FCachedOCSPResponseOverlapTime = value;
            }
        }

        public int CachedCRLMaxAge
        {
            get
            {
                return FCachedCRLMaxAge;
            }

            set
            {
                FCachedCRLMaxAge = value;
            }
        }

        public int CachedOCSPResponseMaxAge
        {
            get
            {
                return FCachedOCSPResponseMaxAge;
            }

            set
            {
                FCachedOCSPResponseMaxAge = value;
            }
        }

        public int CachedCRLMaxAgeRatio
        {
            get
            {
                return FCachedCRLMaxAgeRatio;
            }

            set
            {
                FCachedCRLMaxAgeRatio = value;
            }
        }

        public int CachedOCSPResponseMaxAgeRatio
        {
            get
            {
                return FCachedOCSPResponseMaxAgeRatio;
            }

            set
            {
                FCachedOCSPResponseMaxAgeRatio = value;
            }
        }

        public bool ImplicitlyTrustSelfSignedCertificates
        {
            get
            {
                return FImplicitlyTrustSelfSignedCertificates;
            }

            set
            {
                FImplicitlyTrustSelfSignedCertificates = value;
            }
        }

        public bool PromoteLongOCSPResponses
        {
            get
            {
                return FPromoteLongOCSPResponses;
            }

            set
            {
                FPromoteLongOCSPResponses = value;
            }
        }

        public TSBX509RevocationCheckPreference RevocationCheckPreference
        {
            get
            {
                return FRevocationCheckPreference;
            }

            set
            {
                FRevocationCheckPreference = value;
            }
        }

        public TSBDeltaCRLPreference DeltaCRLPreference
        {
            get
            {
                return FDeltaCRLPreference;
            }

            set
            {
                FDeltaCRLPreference = value;
            }
        }

        public bool LookupCRLByNameIfDPNotPresent
        {
            get
            {
                return FLookupCRLByNameIfDPNotPresent;
            }

            set
            {
                FLookupCRLByNameIfDPNotPresent = value;
            }
        }

        public bool SkipSubjectNameIfAltNameExists
        {
            get
            {
                return FSkipSubjectNameIfAltNameExists;
            }

            set
            {
                FSkipSubjectNameIfAltNameExists = value;
            }
        }

        public TSBWeakAlgorithmHandlingMode WeakAlgorithmHandlingMode
        {
            get
            {
                return FWeakAlgorithmHandlingMode;
            }

            set
            {
                FWeakAlgorithmHandlingMode = value;
            }
        }

        /// <summary>
        /// Read by AddMatchingCertificates. The value csvsNoCrossCertification makes it stop after
        /// the first matching certificate in each storage.
        /// </summary>
        public TSBX509CrossCertificationValidationStrategy CrossCertificationValidationStrategy
        {
            get
            {
                return FCrossCertificationValidationStrategy;
            }

            set
            {
                FCrossCertificationValidationStrategy = value;
            }
        }

        public bool FixedValidityMoment
        {
            get
            {
                return FFixedValidityMoment;
            }

            set
            {
                FFixedValidityMoment = value;
            }
        }

        public int CacheValidityTime
        {
            get
            {
                return FCacheValidityTime;
            }

            set
            {
                FCacheValidityTime = value;
            }
        }

        public bool CacheValidationResults
        {
            get
            {
                return FCacheValidationResults;
            }

            set
            {
                FCacheValidationResults = value;
            }
        }

        public int MaxValidationTime
        {
            get
            {
                return FMaxValidationTime;
            }

            set
            {
                FMaxValidationTime = value;
            }
        }

        public string TLSSessionGroup
        {
            get
            {
                return FTLSSessionGroup;
            }

            set
            {
                FTLSSessionGroup = value;
            }
        }

        public int TLSSessionLifetime
        {
            get
            {
                return FTLSSessionLifetime;
            }

            set
            {
                FTLSSessionLifetime = value;
            }
        }

        public bool UseTLSSessionResumption
        {
            get
            {
                return FUseTLSSessionResumption;
            }

            set
            {
                FUseTLSSessionResumption = value;
            }
        }

        /// <summary>
        /// The setter replaces the list reference; the getter returns the same list object, so
        /// changes made by the caller are seen by the validator.
        /// </summary>
        public SBLists.ArrayList CurrentValidationStack
        {
            get
            {
                return FCurrentValidationStack;
            }

            set
            {
                FCurrentValidationStack = value;
            }
        }

        /// <summary>
        /// Each event here keeps its handlers in one multicast delegate field. Delegate.Combine
        /// appends the handler and Delegate.Remove takes out its last occurrence. Removing a
        /// handler that was never added leaves the field unchanged, and removing the last handler
        /// sets it to null.
        /// </summary>
        public event TSBCRLNeededEvent OnCRLNeeded
        {
            add
            {
                FOnCRLNeeded = (TSBCRLNeededEvent) Delegate.Combine(FOnCRLNeeded, value);
            }

            remove
            {
                FOnCRLNeeded = (TSBCRLNeededEvent) Delegate.Remove(FOnCRLNeeded, value);
            }
        }

        public event TSBCRLRetrievedEvent OnCRLRetrieved
        {
            add
            {
                FOnCRLRetrieved = (TSBCRLRetrievedEvent) Delegate.Combine(FOnCRLRetrieved, value);
            }

            remove
            {
                FOnCRLRetrieved = (TSBCRLRetrievedEvent) Delegate.Remove(FOnCRLRetrieved, value);
            }
        }

        public event TSBBeforeCRLRetrieverUseEvent OnBeforeCRLRetrieverUse
        {
            add
            {
                FOnBeforeCRLRetrieverUse = (TSBBeforeCRLRetrieverUseEvent) Delegate.Combine(FOnBeforeCRLRetrieverUse, value);
            }

            remove
            {
                FOnBeforeCRLRetrieverUse = (TSBBeforeCRLRetrieverUseEvent) Delegate.Remove(FOnBeforeCRLRetrieverUse, value);
            }
        }

        public event TSBBeforeCertificateRetrieverUseEvent OnBeforeCertificateRetrieverUse
        {
            add
            {
                FOnBeforeCertificateRetrieverUse = (TSBBeforeCertificateRetrieverUseEvent) Delegate.Combine(FOnBeforeCertificateRetrieverUse, value);
            }

            remove
            {
                FOnBeforeCertificateRetrieverUse = (TSBBeforeCertificateRetrieverUseEvent) Delegate.Remove(FOnBeforeCertificateRetrieverUse, value);
            }
        }

        public event TSBCACertificateRetrievedEvent OnCACertificateRetrieved
        {
            add
            {
                FOnCACertificateRetrieved = (TSBCACertificateRetrievedEvent) Delegate.Combine(FOnCACertificateRetrieved, value);
            }

            remove
            {
                FOnCACertificateRetrieved = (TSBCACertificateRetrievedEvent) Delegate.Remove(FOnCACertificateRetrieved, value);
            }
        }

        public event TSBBeforeOCSPClientUseEvent OnBeforeOCSPClientUse
        {
            add
            {
                FOnBeforeOCSPClientUse = (TSBBeforeOCSPClientUseEvent) Delegate.Combine(FOnBeforeOCSPClientUse, value);
            }

            remove
            {
                FOnBeforeOCSPClientUse = (TSBBeforeOCSPClientUseEvent) Delegate.Remove(FOnBeforeOCSPClientUse, value);
            }
        }

        public event TSBBeforeCertificateProcessingEvent OnBeforeCertificateProcessing
        {
            add
            {
                FOnBeforeCertificateProcessing = (TSBBeforeCertificateProcessingEvent) Delegate.Combine(FOnBeforeCertificateProcessing, value);
            }

            remove
            {
                FOnBeforeCertificateProcessing = (TSBBeforeCertificateProcessingEvent) Delegate.Remove(FOnBeforeCertificateProcessing, value);
            }
        }

        public event TSBAfterCertificateProcessingEvent OnAfterCertificateProcessing
        {
            add
            {
                FOnAfterCertificateProcessing = (TSBAfterCertificateProcessingEvent) Delegate.Combine(FOnAfterCertificateProcessing, value);
            }

            remove
            {
                FOnAfterCertificateProcessing = (TSBAfterCertificateProcessingEvent) Delegate.Remove(FOnAfterCertificateProcessing, value);
            }
        }

        public event TSBBeforeCertificateValidationEvent OnBeforeCertificateValidation
        {
            add
            {
                FOnBeforeCertificateValidation = (TSBBeforeCertificateValidationEvent) Delegate.Combine(FOnBeforeCertificateValidation, value);
            }

            remove
            {
                FOnBeforeCertificateValidation = (TSBBeforeCertificateValidationEvent) Delegate.Remove(FOnBeforeCertificateValidation, value);
            }
        }

        public event TSBAfterCertificateValidationEvent OnAfterCertificateValidation
        {
            add
            {
                FOnAfterCertificateValidation = (TSBAfterCertificateValidationEvent) Delegate.Combine(FOnAfterCertificateValidation, value);
            }

            remove
            {
                FOnAfterCertificateValidation = (TSBAfterCertificateValidationEvent) Delegate.Remove(FOnAfterCertificateValidation, value);
            }
        }

        public event TSBCACertificateNeededEvent OnCACertificateNeeded
        {
            add
            {
                FOnCACertificateNeeded = (TSBCACertificateNeededEvent) Delegate.Combine(FOnCACertificateNeeded, value);
            }

            remove
            {
                FOnCACertificateNeeded = (TSBCACertificateNeededEvent) Delegate.Remove(FOnCACertificateNeeded, value);
            }
        }

        public event TSBCACertificateFoundEvent OnCACertificateFound
        {
            add
            {
                FOnCACertificateFound = (TSBCACertificateFoundEvent) Delegate.Combine(FOnCACertificateFound, value);
            }

            remove
            {
                FOnCACertificateFound = (TSBCACertificateFoundEvent) Delegate.Remove(FOnCACertificateFound, value);
            }
        }

        public event TSBAfterCRLUseEvent OnAfterCRLUse
        {
            add
            {
                FOnAfterCRLUse = (TSBAfterCRLUseEvent) Delegate.Combine(FOnAfterCRLUse, value);
            }

            remove
            {
                FOnAfterCRLUse = (TSBAfterCRLUseEvent) Delegate.Remove(FOnAfterCRLUse, value);
            }
        }

        public event TSBAfterOCSPResponseUseEvent OnAfterOCSPResponseUse
        {
            add
            {
                FOnAfterOCSPResponseUse = (TSBAfterOCSPResponseUseEvent) Delegate.Combine(FOnAfterOCSPResponseUse, value);
            }

            remove
            {
                FOnAfterOCSPResponseUse = (TSBAfterOCSPResponseUseEvent) Delegate.Remove(FOnAfterOCSPResponseUse, value);
            }
        }

        public event TSBOCSPResponseSignerValidEvent OnOCSPResponseSignerValid
        {
            add
            {
                FOnOCSPResponseSignerValid = (TSBOCSPResponseSignerValidEvent) Delegate.Combine(FOnOCSPResponseSignerValid, value);
            }

            remove
            {
                FOnOCSPResponseSignerValid = (TSBOCSPResponseSignerValidEvent) Delegate.Remove(FOnOCSPResponseSignerValid, value);
            }
        }

        public event TSBCertificateRevocationInfoEvent OnCertificateRevocationInfo
        {
            add
            {
                FOnCertificateRevocationInfo = (TSBCertificateRevocationInfoEvent) Delegate.Combine(FOnCertificateRevocationInfo, value);
            }

            remove
            {
                FOnCertificateRevocationInfo = (TSBCertificateRevocationInfoEvent) Delegate.Remove(FOnCertificateRevocationInfo, value);
            }
        }

        public event TSBCertificateValidatorCRLErrorEvent OnCRLError
        {
            add
            {
                FOnCRLError = (TSBCertificateValidatorCRLErrorEvent) Delegate.Combine(FOnCRLError, value);
            }

            remove
            {
                FOnCRLError = (TSBCertificateValidatorCRLErrorEvent) Delegate.Remove(FOnCRLError, value);
            }
        }

        public event TSBCertificateValidatorOCSPErrorEvent OnOCSPError
        {
            add
            {
                FOnOCSPError = (TSBCertificateValidatorOCSPErrorEvent) Delegate.Combine(FOnOCSPError, value);
            }

            remove
            {
                FOnOCSPError = (TSBCertificateValidatorOCSPErrorEvent) Delegate.Remove(FOnOCSPError, value);
            }
        }

        public event TSBCertificateFoundInCacheEvent OnCertificateFoundInCache
        {
            add
            {
                FOnCertificateFoundInCache = (TSBCertificateFoundInCacheEvent) Delegate.Combine(FOnCertificateFoundInCache, value);
            }

            remove
            {
                FOnCertificateFoundInCache = (TSBCertificateFoundInCacheEvent) Delegate.Remove(FOnCertificateFoundInCache, value);
            }
        }

        /// <summary>
        /// Returns, from the CRLs that the storage matches to the certificate and distribution
        /// point, the one that has the requested type, no critical extension in its Other range,
        /// and a NextUpdate at or after ValidityMoment. Among those it picks the newest ThisUpdate,
        /// and it returns null when none qualifies.
        /// </summary>
        internal static TElAbstractCRL FindValidCRL(TElX509Certificate Certificate, TElDistributionPoint DistributionPoint, TElCustomCRLStorage Storage, TSBCRLType CRLType, DateTime ValidityMoment)
        {
            int i, j;
            bool critMatch;
            SBLists.ArrayList CRLs = new SBLists.ArrayList();
            TElAbstractCRL Result, tmpCRL;
            try
            {
                Result = null;

                // FindMatchingCRLs fills the local list, which this method owns and frees below;
                // the storage decides which CRLs count as matching.
                Storage.FindMatchingCRLs(Certificate, DistributionPoint, CRLs);
                for (i = 0; i <= CRLs.Count - 1; i++)
                {
                    tmpCRL = CRLs[i] as TElAbstractCRL;
                    // A CRL of the wrong type, for example a delta CRL when a full CRL was
                    // requested, is skipped before any other test.
                    if (tmpCRL.CRLType != CRLType)
                    {

                        continue;
                    }

                    critMatch = true;

                    // A single critical extension among the Other extensions disqualifies the CRL;
                    // non-critical ones are ignored.
                    for (j = 0; j <= tmpCRL.Extensions.OtherCount - 1; j++)
                        if (tmpCRL.Extensions[j].Critical)
                        {
                            critMatch = false;
                            break;
                        }

                    if (!critMatch)
                    {

                        continue;
                    }

                    // A NextUpdate equal to ValidityMoment still qualifies. Example: CRL A with
                    // ThisUpdate at hour 1 and NextUpdate at hour 10, and CRL B with ThisUpdate at
                    // hour 3 and NextUpdate at hour 12, checked at hour 9. Both pass, and B is
                    // chosen for its later ThisUpdate. Checked at hour 11, only B passes.
                    if (SBDateUtils.__Global.DateTimeCompare(tmpCRL.NextUpdate, ValidityMoment) >= 0)
                    {
                        // The comparison is strict, so with equal ThisUpdate values the CRL found
                        // first is kept.
                        if (!SBUtils.__Global.IsAlive(Result) || (SBDateUtils.__Global.DateTimeCompare(Result.ThisUpdate, tmpCRL.ThisUpdate) < 0))
                        {
                            Result = tmpCRL;
                        }
                    }
                }

            }
            finally
            {
                // FreeAndNil takes a ref object, so the list is passed through a temporary and
                // cast back. Doing this in finally frees the list even when the lookup throws.
                object tmp = CRLs;
                SBUtils.__Global.FreeAndNil(ref tmp);
                CRLs = (SBLists.ArrayList) tmp;
            }

            return Result;
        }

        /// <summary>
        /// Walks the storage with FindFirst and FindNext on the shared state.Lookup. Each hit goes
        /// into state.Res with the given trust flag, certified time and source. Because the cursor
        /// lives in the lookup, these calls must run in this order and must not be interleaved with
        /// other searches that use the same lookup.
        /// </summary>
        internal static void AddMatchingCertificates(ref LookupState state, TElCustomCertStorage Storage, bool Trusted, DateTime CertifiedTime, short Source)
        {
            if (!SBUtils.__Global.IsAlive(Storage))
                return;
            int ndx = Storage.FindFirst(state.Lookup);
            while (ndx != -1)
            {
                state.Res.Add(Storage[ndx], Trusted, CertifiedTime, Source, true);
                // The break comes after Add, so even under the no-cross-certification strategy the
                // first match is recorded; only further matches from this storage are skipped.
                if (state.Validator.FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification)
                    break;

                ndx = Storage.FindNext(state.Lookup);
            }
        }

        /// <summary>
        /// Same as the overload above, with an empty certified time recorded for every added
        /// certificate.
        /// </summary>
        internal static void AddMatchingCertificates(ref LookupState state, TElCustomCertStorage Storage, bool Trusted, short Source)
        {
            AddMatchingCertificates(ref state, Storage, Trusted, SBDateUtils.__Global.EmptyDateTime(), Source);
        }

        /// <summary>
        /// Hands out a certificate retriever for the name type and location. It prefers one from
        /// the validator's pool and removes it from the pool so it is not given out twice.
        /// Otherwise it asks the retriever manager. It returns null in offline mode, and it can
        /// return null when neither source supplies one.
        /// </summary>
        internal static TElCustomCertificateRetriever TakeCertificateRetriever(ref CaListSearchState state, TSBGeneralName NameType, string Location)
        {
            int i;
            TElCustomCertificateRetriever Result = null;

            if (state.Validator.FOfflineMode)
            {
                return Result;
            }

            for (i = 0; i <= state.Validator.FCertificateRetrievers.Count - 1; i++)
            {
                if ((state.Validator.FCertificateRetrievers[i] as TElCustomCertificateRetriever).SupportsLocation(NameType, Location))
                {
                    Result = (TElCustomCertificateRetriever) state.Validator.FCertificateRetrievers[i];
                    // The loop breaks right after RemoveAt, so the index shift it causes never
                    // affects the iteration.
                    state.Validator.FCertificateRetrievers.RemoveAt(i);
                    break;
                }
            }

            if (!SBUtils.__Global.IsAlive(Result))
            {
                // Reached only when no pooled retriever supports the location; the validator
                // itself is passed to the manager.
                Result = state.Validator.FCertRetrieverManager.FindCertificateRetrieverByLocation(NameType, Location, state.Validator);
            }

            return Result;
        }

        /// <summary>
        /// Scans every certificate in the storage and adds each one that the issuer test accepts as
        /// an issuer of state.Certificate. Unlike AddMatchingCertificates, it does not read the
        /// cross-certification strategy, so all accepted issuers are added. A self-signed subject
        /// gets no candidates from here.
        /// </summary>
        internal static void AddIssuerCertificates(ref CaListSearchState state, TElCustomCertStorage Storage, bool Trusted, DateTime CertifiedTime, short Source)
        {
            if (!SBUtils.__Global.IsAlive(Storage))
                return;
            if (state.Certificate.SelfSigned)
                return;

            int i;
            // The third argument turns key-identifier matching on unless IgnoreCertIssuerKeyID is
            // set.
            for (i = 0; i <= Storage.Count - 1; i++)
                if (SBCustomCertStorage.__Global.IsIssuerCertificate(state.Certificate, Storage[i], !state.Validator.FIgnoreCertIssuerKeyID))
                {
                    state.Res.Add(Storage[i], Trusted, CertifiedTime, Source, true);
                }
        }

        internal static void AddIssuerCertificates(ref CaListSearchState state, TElCustomCertStorage Storage, bool Trusted, short Source)
        {
            AddIssuerCertificates(ref state, Storage, Trusted, SBDateUtils.__Global.EmptyDateTime(), Source);
        }

        /// <summary>
        /// Records an OCSP response as used unless an equal one is already listed. Equality is
        /// decided by EqualsTo, not by reference. A new response is copied with Assign, and that
        /// one copy is added to both this validator's used list and the global OCSP response cache.
        /// </summary>
        internal void AddUsedOCSPResponse(SBOCSPClient.TElOCSPResponse OcspResp)
        {
            int i;
            SBOCSPClient.TElOCSPResponse cachedResp;
            bool found = false;
            for (i = 0; i <= FUsedOCSPResponses.Count - 1; i++)
                if ((FUsedOCSPResponses[i] as SBOCSPClient.TElOCSPResponse).EqualsTo(OcspResp))
                {
                    found = true;
                    break;
                }

            if (!found)
            {
                cachedResp = new SBOCSPClient.TElOCSPResponse();
                cachedResp.Assign(OcspResp);

                FUsedOCSPResponses.Add(cachedResp);
                SBOCSPStorage.__Global.OCSPResponseCache().Add(cachedResp);
            }
        }

        /// <summary>
        /// Hands out an OCSP client for the location. It prefers a pooled client and removes it
        /// from FOCSPClients, then falls back to the manager. It returns null in offline mode, and
        /// it can return null when neither source supplies one.
        /// </summary>
        internal SBOCSPClient.TElOCSPClient TakeOCSPClient(string Location)
        {
            int i;

            SBOCSPClient.TElOCSPClient Result = null;

            if (FOfflineMode)
            {
                return Result;
            }

            for (i = 0; i <= FOCSPClients.Count - 1; i++)
            {
                if ((FOCSPClients[i] as SBOCSPClient.TElOCSPClient).SupportsLocation(Location))
                {
                    Result = (SBOCSPClient.TElOCSPClient)FOCSPClients[i];
                    // Breaking right after RemoveAt keeps the shifted indices from affecting the
                    // loop.
                    FOCSPClients.RemoveAt(i);
                    break;
                }
            }

            if (!SBUtils.__Global.IsAlive(Result))
            {

                Result = FOCSPClientManager.FindOCSPClientByLocation(Location, this);
                if (SBUtils.__Global.IsAlive(Result))
                {

                    // The certificate-needed handler is attached here only to clients obtained
                    // from the manager; pooled clients are returned without this step.
                    Result.OnCertificateNeededEx += new TSBCMSCertificateNeededEvent(HandleOCSPCertNeeded);
                }
            }

            return Result;
        }
    }
    #endregion
    #endregion
}
