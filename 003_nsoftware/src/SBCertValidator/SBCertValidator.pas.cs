/*
 * Part of an X.509 certificate validator class: the fields hold its settings, caches, retriever
 * lists and event handlers, and the methods shown do setup, teardown and bookkeeping around
 * validation. DeleteStorages, DeleteCRLRetrievers, DeleteOCSPClients and
 * DeleteCertificateRetrievers free the owned collections, and ClearUsedValidationInfo resets the
 * per-run record of used certificates, CRLs and OCSP responses. The two AdjustValidityMoment
 * overloads pick the moment at which an issuer or revocation source is validated, from the outer
 * moment, certified times and a last-moment ceiling. Validation outcomes go either straight into
 * the shared certificate cache or into an interim cache, and PersistentiateInterimCache later
 * merges the interim entries into the shared cache.
 */
using System;
using SBUtils;
using SBPEM;
using SBPKCS10;
using SBX509;
using SBX509Ext;
using SBASN1;
using SBASN1Tree;
using SBTypes;
using SBStringList;
using SBLists;
using SBSymmetricCrypto;
using SBRSA;
using SBDSA;
using SBWinCertStorage;
using SBCryptoProv;
using SBCertRetriever;
using SBHashFunction;
using SBConstants;
using SBHTTPSCommon;
using SBRandom;
using SBCustomCertStorage;
using SBPGPKeys;
using SBSharedResource;
using SBCRLStorage;
using SBOCSPCommon;
using SBOCSPClient;
using SBOCSPStorage;
using SBBaseClasses;
namespace SBCertValidator
{
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElX509CertificateValidator : TSBControlBase
	{
		protected internal bool FCacheValidationResults;

		/// <summary>
		/// Each entry is cast to TElCustomCRLRetriever and freed by DeleteCRLRetrievers before the
		/// list itself is freed.
		/// </summary>
		protected internal ArrayList FCRLRetrievers;

		/// <summary>
		/// Each entry is cast to TElOCSPClient and freed by DeleteOCSPClients before the list
		/// itself is freed.
		/// </summary>
		protected internal ArrayList FOCSPClients;

		/// <summary>
		/// Each entry is cast to TElCustomCertificateRetriever and freed by
		/// DeleteCertificateRetrievers before the list itself is freed.
		/// </summary>
		protected internal ArrayList FCertificateRetrievers;

		/// <summary>
		/// Freed, together with the other cache storages, by DeleteStorages.
		/// </summary>
		protected internal TElMemoryCertStorage FChainCertificates;

		protected internal TElMemoryCertStorage FCachedCACertificates;

		protected internal TElMemoryCRLStorage FCachedCRLs;

		protected internal TElOCSPResponseStorage FCachedOCSPResponses;

		protected internal ArrayList FTrustedCertificates;

		protected internal ArrayList FBlockedCertificates;

		protected internal ArrayList FKnownCertificates;

		protected internal DateTime[] FKnownCertificatesCertifiedTime;

		protected internal ArrayList FKnownCRLs;

		protected internal DateTime[] FKnownCRLsCertifiedTime;

		protected internal TElOCSPResponseStorage FKnownOCSPResponses;

		protected internal ArrayList FKnownOCSPs;

		protected internal DateTime[] FKnownOCSPResponsesCertifiedTime;

		protected internal DateTime[] FKnownOCSPsCertifiedTime;

		protected internal TElMemoryCertStorage FUsedCertificates;

		protected internal TElMemoryCRLStorage FUsedCRLs;

		/// <summary>
		/// Holds TElOCSPResponse objects that ClearUsedValidationInfo frees one by one before
		/// clearing the list.
		/// </summary>
		protected internal ArrayList FUsedOCSPResponses;

		protected internal TElMemoryCertStorage FAcquiredTrustedCertificates;

		protected internal TElStringList FIgnoredCAURLList;

		protected internal bool FUseEnvStorages;

		protected internal bool FCheckTrustedLists;

		protected internal bool FUseDefaultTrustedLists;

		protected internal TElStringList FCustomTrustedLists;

		protected internal TElCustomCertStorage FWinStorageTrust;

		protected internal TElCustomCertStorage FWinStorageCA;

		protected internal TElCustomCertStorage FWinStorageBlocked;

		protected internal bool FUseSystemStorages;

		protected internal bool FIgnoreSystemTrust;

		protected internal int FSystemStoreFlags;

		protected internal bool FEvaluateSystemTrust;

		protected internal bool FEvaluateSystemTrustForSSL;

		protected internal bool FEvaluateSystemTrustForSelfSignedCertificates;

		protected internal TElCustomCertStorage FAppleStorageCA;

		protected internal TElCustomCertStorage FAppleStorageTrust;

		protected internal int FLastEvResult;

		protected internal string FLastEvResultStr;

		protected internal int FIsAppleKeychainIOSFlag;

		protected internal TElCustomCertStorage FNetStdStorageTrust;

		protected internal TElCustomCertStorage FNetStdStorageCA;

		protected internal TElCustomCertStorage FNetStdStorageBlocked;

		protected internal TElCRLManager FCRLManager;

		protected internal TElOCSPClientManager FOCSPClientManager;

		protected internal TElCertificateRetrieverManager FCertRetrieverManager;

		protected internal bool FCheckOCSP;

		protected internal bool FCheckCRL;

		protected internal TSBCACertificateRetrievedEvent FOnCACertificateRetrieved;

		protected internal TSBCRLRetrievedEvent FOnCRLRetrieved;

		protected internal TSBCRLNeededEvent FOnCRLNeeded;

		protected internal TSBBeforeCertificateRetrieverUseEvent FOnBeforeCertificateRetrieverUse;

		protected internal TSBBeforeCRLRetrieverUseEvent FOnBeforeCRLRetrieverUse;

		protected internal TSBBeforeOCSPClientUseEvent FOnBeforeOCSPClientUse;

		protected internal TSBBeforeCertificateProcessingEvent FOnBeforeCertificateProcessing;

		protected internal TSBAfterCertificateProcessingEvent FOnAfterCertificateProcessing;

		protected internal TSBBeforeCertificateValidationEvent FOnBeforeCertificateValidation;

		protected internal TSBAfterCertificateValidationEvent FOnAfterCertificateValidation;

		protected internal TSBCACertificateNeededEvent FOnCACertificateNeeded;

		protected internal TSBCACertificateFoundEvent FOnCACertificateFound;

		protected internal TSBAfterCRLUseEvent FOnAfterCRLUse;

		protected internal TSBAfterOCSPResponseUseEvent FOnAfterOCSPResponseUse;

		protected internal TSBOCSPResponseSignerValidEvent FOnOCSPResponseSignerValid;

		protected internal TSBCertificateValidatorCRLErrorEvent FOnCRLError;

		protected internal TSBCertificateValidatorOCSPErrorEvent FOnOCSPError;

		protected internal TSBCertificateFoundInCacheEvent FOnCertificateFoundInCache;

		protected internal TSBCertificateRevocationInfoEvent FOnCertificateRevocationInfo;

		protected internal TSBWeakAlgorithmHandlingMode FWeakAlgorithmHandlingMode;

		protected internal bool FCheckStrongAlgorithmForTrusted;

		protected internal bool FValidateInvalidCertificates;

		protected internal bool FCheckValidityPeriodForTrusted;

		protected internal bool FIgnoreCAKeyUsage;

		protected internal bool FIgnoreRevocationKeyUsage;

		protected internal bool FIgnoreSSLKeyUsage;

		protected internal bool FIgnoreBadOCSPChains;

		protected internal bool FIgnoreCABasicConstraints;

		protected internal bool FIgnoreCANameConstraints;

		protected internal bool FIgnoreCRLIssuerKeyID;

		protected internal bool FIgnoreCertIssuerKeyID;

		protected internal bool FIgnoreOCSPNoCheckExtension;

		protected internal bool FIgnoreChainLoops;

		protected internal bool FDislikeOpenEndedOCSPs;

		protected internal bool FMandatoryCRLCheck;

		protected internal bool FMandatoryOCSPCheck;

		protected internal bool FMandatoryRevocationCheck;

		protected internal bool FForceCompleteChainValidationForTrusted;

		protected internal bool FForceRevocationCheckForRoot;

		protected internal bool FOfflineMode;

		protected internal int FRevocationMomentGracePeriod;

		protected internal int FCachedCRLOverlapTime;

		protected internal int FCachedOCSPResponseOverlapTime;

		protected internal int FCachedCRLMaxAge;

		protected internal int FCachedOCSPResponseMaxAge;

		protected internal int FCachedCRLMaxAgeRatio;

		protected internal int FCachedOCSPResponseMaxAgeRatio;

		protected internal bool FImplicitlyTrustSelfSignedCertificates;

		protected internal bool FPromoteLongOCSPResponses;

		protected internal ArrayList FCurrentValidationStack;

		protected internal TSBX509RevocationCheckPreference FRevocationCheckPreference;

		protected internal TSBDeltaCRLPreference FDeltaCRLPreference;

		protected internal bool FLookupCRLByNameIfDPNotPresent;

		protected internal bool FSkipSubjectNameIfAltNameExists;

		/// <summary>
		/// When true, both AdjustValidityMoment overloads return the passed validity moment
		/// unchanged and skip all clamping and comparison.
		/// </summary>
		protected internal bool FFixedValidityMoment;

		protected internal bool FIgnoreEmbeddedRevInfo;

		/// <summary>
		/// Logger supplied from outside; GetDefaultLogger prefers it over FInternalLogger only
		/// while IsAlive reports it alive.
		/// </summary>
		protected internal TElX509CertificateValidatorLogger FLogger;

		protected internal TElX509CertificateValidatorLogger FInternalLogger;

		protected internal TSBX509CrossCertificationValidationStrategy FCrossCertificationValidationStrategy;

		protected internal int FMaxValidationTime;

		protected internal uint FValidationStart;

		protected internal int FCacheValidityTime;

		protected internal TElStringList FKnownCTLs;

		protected internal bool FUseMicrosoftCTL;

		/// <summary>
		/// Filled by LoadPinnedMSCTLCert with the single certificate parsed from its embedded PEM
		/// text.
		/// </summary>
		protected internal TElMemoryCertStorage FPinnedMSCTLCert;

		protected internal TElStringList FAllowedNestedSubdomainRoots;

		protected internal bool FUseOCSPAlgorithmFallback;

		protected internal string FTLSSessionGroup;

		protected internal int FTLSSessionLifetime;

		protected internal bool FUseTLSSessionResumption;

		/// <summary>
		/// Frees the cache and list storages the validator owns. Each list of certificates, CRLs or
		/// OCSP responses is first emptied through its Clear method, and only then is the list
		/// object freed.
		/// </summary>
		protected internal void DeleteStorages()
		{
			// FreeAndNil takes its argument by ref as object, so the typed field is copied to a
			// local, and the finally block writes the local back so the field holds whatever
			// FreeAndNil leaves there, even if freeing throws.
			object localFChainCertificates = FChainCertificates;
			try
			{
				SBUtils.__Global.FreeAndNil(ref localFChainCertificates);
			}
			finally
			{
				FChainCertificates = (TElMemoryCertStorage)localFChainCertificates;
			}
			object localFCachedCACertificates = FCachedCACertificates;
			try
			{
				SBUtils.__Global.FreeAndNil(ref localFCachedCACertificates);
			}
			finally
			{
				FCachedCACertificates = (TElMemoryCertStorage)localFCachedCACertificates;
			}
			object localFCachedCRLs = FCachedCRLs;
			try
			{
				SBUtils.__Global.FreeAndNil(ref localFCachedCRLs);
			}
			finally
			{
				FCachedCRLs = (TElMemoryCRLStorage)localFCachedCRLs;
			}
			object localFCachedOCSPResponses = FCachedOCSPResponses;
			try
			{
				SBUtils.__Global.FreeAndNil(ref localFCachedOCSPResponses);
			}
			finally
			{
				FCachedOCSPResponses = (TElOCSPResponseStorage)localFCachedOCSPResponses;
			}
			// The trusted list is emptied before the list object is freed; the same
			// clear-then-free order is repeated for the known, blocked, CRL and OCSP collections
			// below.
			ClearTrustedCertificates();
			object localFTrustedCertificates = FTrustedCertificates;
			try
			{
				SBUtils.__Global.FreeAndNil(ref localFTrustedCertificates);
			}
			finally
			{
				FTrustedCertificates = (ArrayList)localFTrustedCertificates;
			}
			ClearKnownCertificates();
			object localFKnownCertificates = FKnownCertificates;
			try
			{
				SBUtils.__Global.FreeAndNil(ref localFKnownCertificates);
			}
			finally
			{
				FKnownCertificates = (ArrayList)localFKnownCertificates;
			}
			ClearBlockedCertificates();
			object localFBlockedCertificates = FBlockedCertificates;
			try
			{
				SBUtils.__Global.FreeAndNil(ref localFBlockedCertificates);
			}
			finally
			{
				FBlockedCertificates = (ArrayList)localFBlockedCertificates;
			}
			ClearKnownCRLs();
			object localFKnownCRLs = FKnownCRLs;
			try
			{
				SBUtils.__Global.FreeAndNil(ref localFKnownCRLs);
			}
			finally
			{
				FKnownCRLs = (ArrayList)localFKnownCRLs;
			}
			ClearKnownOCSPResponses();
			object localFKnownOCSPResponses = FKnownOCSPResponses;
			try
			{
				SBUtils.__Global.FreeAndNil(ref localFKnownOCSPResponses);
			}
			finally
			{
				FKnownOCSPResponses = (TElOCSPResponseStorage)localFKnownOCSPResponses;
			}
			object localFKnownOCSPs = FKnownOCSPs;
			try
			{
				SBUtils.__Global.FreeAndNil(ref localFKnownOCSPs);
			}
			finally
			{
				FKnownOCSPs = (ArrayList)localFKnownOCSPs;
			}
		}

		/*<summary>
      Removes all previously created CRL retrievers.
            </summary>
    <returns>None</returns>*/
		protected internal void DeleteCRLRetrievers()
		{
			int i;
			int stop;

			// The count-minus-one, increment and do-while form visits indexes 0 to Count-1; with
			// an empty list stop is -1, the guard fails and no Free is called. For example, Count
			// 3 gives stop 2, then 3, and the loop runs for i = 0, 1, 2.
			stop = FCRLRetrievers.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop ++;
				do
				{
					((TElCustomCRLRetriever)(FCRLRetrievers[i])).Free();
					i++;
				} while (!(i == stop));
			}

			// The list is freed only after every retriever in it has been freed, so no retriever
			// object outlives the list that referenced it.
			object localFCRLRetrievers = FCRLRetrievers;
			try
			{
				SBUtils.__Global.FreeAndNil(ref localFCRLRetrievers);
			}
			finally
			{
				FCRLRetrievers = (ArrayList)localFCRLRetrievers;
			}
		}

		/*<summary>
      Removes previously created OCSP clients.
            </summary>
    <returns>None</returns>*/
		protected internal void DeleteOCSPClients()
		{
			int i;
			int stop;

			// Same index walk as in DeleteCRLRetrievers: an empty list skips the loop, otherwise
			// every client from index 0 to Count-1 is freed.
			stop = FOCSPClients.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop ++;
				do
				{
					((TElOCSPClient)(FOCSPClients[i])).Free();
					i++;
				} while (!(i == stop));
			}

			object localFOCSPClients = FOCSPClients;
			try
			{
				SBUtils.__Global.FreeAndNil(ref localFOCSPClients);
			}
			finally
			{
				FOCSPClients = (ArrayList)localFOCSPClients;
			}
		}

		/*<summary>
      Removes all previously created certificate retrievers.
            </summary>
    <returns>None</returns>*/
		protected internal void DeleteCertificateRetrievers()
		{
			int i;
			int stop;

			// Same index walk as the other Delete methods; every retriever is freed before the
			// list holding them.
			stop = FCertificateRetrievers.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop ++;
				do
				{
					((TElCustomCertificateRetriever)(FCertificateRetrievers[i])).Free();
					i++;
				} while (!(i == stop));
			}

			object localFCertificateRetrievers = FCertificateRetrievers;
			try
			{
				SBUtils.__Global.FreeAndNil(ref localFCertificateRetrievers);
			}
			finally
			{
				FCertificateRetrievers = (ArrayList)localFCertificateRetrievers;
			}
		}

		/// <summary>
		/// Resets the per-run record of validation material: the used certificate and CRL storages
		/// are cleared, and every stored OCSP response object is freed before the list is emptied.
		/// </summary>
		protected internal void ClearUsedValidationInfo()
		{
			FUsedCertificates.Clear();
			FUsedCRLs.Clear();
			TElOCSPResponse cur;
			int i;
			int stop;

			stop = FUsedOCSPResponses.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop ++;
				do
				{
					cur = (TElOCSPResponse)(FUsedOCSPResponses[i]);
					// The slot is set to null before the response is freed, so the list never
					// holds a reference to a freed object, even if freeing throws.
					FUsedOCSPResponses[i] = null;
					object localcur = cur;
					try
					{
						SBUtils.__Global.FreeAndNil(ref localcur);
					}
					finally
					{
						cur = (TElOCSPResponse)localcur;
					}
					i++;
				} while (!(i == stop));
			}

			// Clear runs only after every element has been freed, because clearing first would
			// drop the references needed to free them.
			FUsedOCSPResponses.Clear();
		}

		/// <summary>
		/// Returns true when ValidationParametersChanged does, or when any revocation-related
		/// setting (CRL and OCSP checking, mandatory checks, offline mode, cache overlap and age
		/// limits, preferences) differs from the value stored in Res. The || chain stops at the
		/// first difference found.
		/// </summary>
		protected internal bool RevocationBasedValidationParametersChanged(TElX509CertificateValidationResult Res)
		{
			bool result;
			result = ValidationParametersChanged(Res)
				|| CheckCRL != Res.CheckCRL
				|| CheckOCSP != Res.CheckOCSP
				|| IgnoreBadOCSPChains != Res.IgnoreBadOCSPChains
				|| MandatoryCRLCheck != Res.MandatoryCRLCheck
				|| MandatoryOCSPCheck != Res.MandatoryOCSPCheck
				|| MandatoryRevocationCheck != Res.MandatoryRevocationCheck
				|| ForceRevocationCheckForRoot != Res.ForceRevocationCheckForRoot
				|| OfflineMode != Res.OfflineMode
				|| CachedCRLOverlapTime != Res.CachedCRLOverlapTime
				|| CachedOCSPResponseOverlapTime != Res.CachedOCSPResponseOverlapTime
				|| CachedCRLMaxAge != Res.CachedCRLMaxAge
				|| CachedOCSPResponseMaxAge != Res.CachedOCSPResponseMaxAge
				|| CachedCRLMaxAgeRatio != Res.CachedCRLMaxAgeRatio
				|| CachedOCSPResponseMaxAgeRatio != Res.CachedOCSPResponseMaxAgeRatio
				|| RevocationCheckPreference != Res.RevocationCheckPreference
				|| DeltaCRLPreference != Res.DeltaCRLPreference
				|| IgnoreOCSPNoCheckExtension != Res.IgnoreOCSPNoCheckExtension
				|| DislikeOpenEndedOCSPs != Res.DislikeOpenEndedOCSPs;
			return result;
		}

		/// <summary>
		/// Returns true if any of the listed general validation settings of this validator differs
		/// from the copy stored in Res; it returns false only when every one of them matches.
		/// </summary>
		protected internal bool ValidationParametersChanged(TElX509CertificateValidationResult Res)
		{
			bool result;
			result = Res.IgnoreSystemTrust != IgnoreSystemTrust
				|| Res.UseSystemStorages != UseSystemStorages
				|| Res.SystemStoreFlags != SystemStoreFlags
				|| Res.CheckValidityPeriodForTrusted != CheckValidityPeriodForTrusted
				|| Res.IgnoreCAKeyUsage != IgnoreCAKeyUsage
				|| Res.IgnoreRevocationKeyUsage != IgnoreRevocationKeyUsage
				|| Res.IgnoreCABasicConstraints != IgnoreCABasicConstraints
				|| Res.IgnoreCANameConstraints != IgnoreCANameConstraints
				|| Res.IgnoreChainLoops != IgnoreChainLoops
				|| Res.ValidateInvalidCertificates != ValidateInvalidCertificates
				|| Res.ForceCompleteChainValidationForTrusted != ForceCompleteChainValidationForTrusted
				|| Res.RevocationMomentGracePeriod != RevocationMomentGracePeriod
				|| Res.ImplicitlyTrustSelfSignedCertificates != ImplicitlyTrustSelfSignedCertificates
				|| Res.LookupCRLByNameIfDPNotPresent != LookupCRLByNameIfDPNotPresent
				|| Res.SkipSubjectNameIfAltNameExists != SkipSubjectNameIfAltNameExists
				|| Res.IgnoreSSLKeyUsage != IgnoreSSLKeyUsage;
			return result;
		}

		/// <summary>
		/// Returns the externally supplied logger while IsAlive reports it alive, and the internal
		/// logger otherwise, so callers can log without checking for a missing logger.
		/// </summary>
		protected internal TElX509CertificateValidatorLogger GetDefaultLogger()
		{
			TElX509CertificateValidatorLogger result;
			if (SBUtils.__Global.IsAlive(FLogger))
			{
				result = FLogger;
			}
			else
			{
				result = FInternalLogger;
			}

			return result;
		}

		/// <summary>
		/// Parses the certificate embedded as PEM text (no password) and adds it to
		/// FPinnedMSCTLCert, setting Source to 4 first. The local object is freed in the finally
		/// block whether or not the add succeeds. Any exception is swallowed, which leaves
		/// FPinnedMSCTLCert without the certificate.
		/// </summary>
		protected internal void LoadPinnedMSCTLCert()
		{
			try
			{
				TElX509Certificate cert = null;
				try
				{
					cert = new TElX509Certificate();
					byte[] pem = SBStrUtils.__Global.StrToUTF8("-----BEGIN CERTIFICATE-----\r\nMIIF7TCCA9WgAwIBAgIQKMw6Jb+6RKxEmptYa0M5qjANBgkqhkiG9w0BAQsFADCB\r\niDELMAkGA1UEBhMCVVMxEzARBgNVBAgTCldhc2hpbmd0b24xEDAOBgNVBAcTB1Jl\r\nZG1vbmQxHjAcBgNVBAoTFU1pY3Jvc29mdCBDb3Jwb3JhdGlvbjEyMDAGA1UEAxMp\r\nTWljcm9zb2Z0IFJvb3QgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IDIwMTAwHhcNMTAw\r\nNjIzMjE1NzI0WhcNMzUwNjIzMjIwNDAxWjCBiDELMAkGA1UEBhMCVVMxEzARBgNV\r\nBAgTCldhc2hpbmd0b24xEDAOBgNVBAcTB1JlZG1vbmQxHjAcBgNVBAoTFU1pY3Jv\r\nc29mdCBDb3Jwb3JhdGlvbjEyMDAGA1UEAxMpTWljcm9zb2Z0IFJvb3QgQ2VydGlm\r\naWNhdGUgQXV0aG9yaXR5IDIwMTAwggIiMA0GCSqGSIb3DQEBAQUAA4ICDwAwggIK\r\nAoICAQC5CJ4o5OTsBk5QaLNBxXvrrraOr4G6IkQfZTRpTL5wQBfyFnvief2G7Q05\r\n9BuorZKQHss9do9a2bWREC48BY2KbSRU5x/tVq2DtFCcFaUXdIhZIPwIxYR202jU\r\nbyh4zly481CQRP/jY1++oZoslhUE1gf+HoQh4EIxEcQoNpTPUKRinsnWq3EAslsM\r\n5pbUCiSW9f/G1bcb18u3IWKvEtyhXTfjGvsaRpjAm8DnYx8qCJMCfh5qjvKfGInk\r\nIoWisYRXQP/1DthvnO3iRTEBzRfpf7CBReOqIUAmoXKqp088AQV+7oNYsV4GY5li\r\nkXiCtw2TDCRqtBvbJ+xflQQ/k0ow9ZcYs6f5GaeTMx0ByNsiUlzXJclG+aL7h1lD\r\nvptisY0thkQaRqx4YX4wCfquicRBKiJmA5E5RZzHiwyoyg0v+1LqDPdjMyOd/rAf\r\nrWfWp1ADxgRwY7UssYZaQ7f7rvluKW4hIUEmBozJw+6wwoWTobmF2eYybEtMP9Zd\r\no+W1nXfDnMBVt3QA47g4q4OXUOGaQiQdxsCjMNEaWshSNPdz8ccYHzOteuzLQWDz\r\nI5QgwkhFrFxRxi6AwuJ3Fb2Fh+02nZaR7gC1o3Dsn+ONgGiDdrqvXXBSIhbiZvu6\r\ns8XC9z4vd6bK3sGmxkhMwzdRI9Mn17hOcJbwoUR2r3jPmuFmEwIDAQABo1EwTzAL\r\nBgNVHQ8EBAMCAYYwDwYDVR0TAQH/BAUwAwEB/zAdBgNVHQ4EFgQU1fZWy4/oolxi\r\naNE9lJBb186aGMQwEAYJKwYBBAGCNxUBBAMCAQAwDQYJKoZIhvcNAQELBQADggIB\r\nAKylloy/u66m9tdxh0MxVoj9HDJxWzW31PCR8q834hTx8wImBT4WFH8UurhP+4my\r\nsufUCcxtuVs7ZGVwZrfysVrfGgLz9VG4Z215879We+SEuSsem0CcJjT5RxiYadgc\r\n17bRv49hwmfEte9gQ44QGzZJ5CDKrafBsSdlCfjN9Vsq0IQz8+8f8vWcC1iTN6B1\r\noN5y3mx1KmYi9YwGMFafQLkwqkB3FYLXi+zA07K9g8V3DB6urxlToE15cZ8PrzDO\r\nZ/nWLMwiQXoH8pdCGM5ZeRBV3m8Q5Ljag2ZAFgloI1uXLiaaArtXjMW4umliMoCJ\r\nnqH9wJJ8eyszGYQqY8UAaGL6n0eNmXpFOqfp7e5pQrXzgZtHVhB7/HA2hBhz6u/5\r\nl02eMyPdJgu6Krc/RNyDJ/+9YVkrEbfKT9vFiwwcMa4y+Pi5Qvd/3GGadrFaBOER\r\nPWZFtxhxvskkhdbz1LpBNF0SLSW5jaYTSG1LsAd9mZMJYYF0VyaKq2nj5NnHiMwk\r\n2OxSJFwevJEU4pbe6wrant1fs1vb1ILsxiBQhyVAOvvH7s3+M+Vuw4QJVQMlOcDp\r\nNV1lMaj2v6AJzSnHszYyLtyV84PBWs+LjfbqsyH4pO0eMQ62TBGrYAukEiMiF6M2\r\nZIKRBBLgq28ey1AFYbRA/1mGcdHVM2l8qXOKONdkDPFp\r\n-----END CERTIFICATE-----\r\n");
					cert.LoadFromBufferPEM(pem, 0, pem != null ? pem.Length : 0, "");
					cert.Source = 4;
					FPinnedMSCTLCert.Add(cert, false);
				}
				finally
				{
					object localcert = cert;
					try
					{
						SBUtils.__Global.FreeAndNil(ref localcert);
					}
					finally
					{
						cert = (TElX509Certificate)localcert;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Chooses the moment for validating an issuer. A fixed validity moment is returned
		/// unchanged. If the validity moment or the CA certified time is empty, LastValidityMoment
		/// is used. Otherwise both are capped at LastValidityMoment and the later of the two is
		/// returned, with a tie going to the CA certified time. Example: validity 10 June, CA
		/// certified 1 June, last 5 June; validity is capped to 5 June, which is after 1 June, so 5
		/// June is returned.
		/// </summary>
		protected internal DateTime AdjustValidityMoment(DateTime ValidityMoment, DateTime CACertifiedTime, DateTime LastValidityMoment)
		{
			DateTime result = default(DateTime);
			// This check comes before any emptiness test, so a fixed moment is returned even when
			// it is empty.
			if (FFixedValidityMoment)
			{
				result = ValidityMoment;
			}
			else if (!SBDateUtils.__Global.IsEmptyDateTime(ValidityMoment) ? SBDateUtils.__Global.IsEmptyDateTime(CACertifiedTime) : true)
			{
				result = LastValidityMoment;
				GetDefaultLogger().AddLogEntry("Using the last validity moment for the inner validation (" + SBDateUtils.__Global.DateTimeToString(result) + ")");
			}
			else
			{
				// Capping at LastValidityMoment ensures the chosen moment can never be later than
				// the moment used by the enclosing validation.
				if (SBDateUtils.__Global.DateTimeAfter(ValidityMoment, LastValidityMoment))
				{
					ValidityMoment = LastValidityMoment;
				}

				if (SBDateUtils.__Global.DateTimeAfter(CACertifiedTime, LastValidityMoment))
				{
					CACertifiedTime = LastValidityMoment;
				}

				// DateTimeAfter is a strict comparison, so equal times fall through to
				// CACertifiedTime; in that case both values are the same anyway.
				if (SBDateUtils.__Global.DateTimeAfter(ValidityMoment, CACertifiedTime))
				{
					result = ValidityMoment;
					GetDefaultLogger().AddLogEntry("Using current validity moment for the inner validation (" + SBDateUtils.__Global.DateTimeToString(result) + ")");
				}
				else
				{
					result = CACertifiedTime;
					GetDefaultLogger().AddLogEntry("Using CA certified time for the inner validation (" + SBDateUtils.__Global.DateTimeToString(result) + ")");
				}
			}

			return result;
		}

		/// <summary>
		/// Same choice as the three-argument overload, with a CRL or OCSP certified time added. If
		/// any of RevCertifiedTime, CACertifiedTime or ValidityMoment is empty, LastValidityMoment
		/// is used. Otherwise all three are capped at it, and the validity moment is returned only
		/// if it is strictly after both other times; if not, the later of RevCertifiedTime and
		/// CACertifiedTime is returned. Example: validity 3, rev 7, CA 5, last 6 gives rev capped
		/// to 6; validity is not after 6, CA 5 is before 6, so 6 is returned.
		/// </summary>
		protected internal DateTime AdjustValidityMoment(DateTime ValidityMoment, DateTime RevCertifiedTime, DateTime CACertifiedTime, DateTime LastValidityMoment)
		{
			DateTime result = default(DateTime);
			if (FFixedValidityMoment)
			{
				result = ValidityMoment;
			}
			else if (!(!SBDateUtils.__Global.IsEmptyDateTime(RevCertifiedTime) ? SBDateUtils.__Global.IsEmptyDateTime(CACertifiedTime) : true) ? SBDateUtils.__Global.IsEmptyDateTime(ValidityMoment) : true)
			{
				result = LastValidityMoment;
				GetDefaultLogger().AddLogEntry("Using the last validity moment for the inner validation (" + SBDateUtils.__Global.DateTimeToString(result) + ")");
			}
			else
			{
				if (SBDateUtils.__Global.DateTimeAfter(ValidityMoment, LastValidityMoment))
				{
					ValidityMoment = LastValidityMoment;
				}

				if (SBDateUtils.__Global.DateTimeAfter(CACertifiedTime, LastValidityMoment))
				{
					CACertifiedTime = LastValidityMoment;
				}

				if (SBDateUtils.__Global.DateTimeAfter(RevCertifiedTime, LastValidityMoment))
				{
					RevCertifiedTime = LastValidityMoment;
				}

				if (SBDateUtils.__Global.DateTimeAfter(ValidityMoment, RevCertifiedTime) ? SBDateUtils.__Global.DateTimeAfter(ValidityMoment, CACertifiedTime) : false)
				{
					result = ValidityMoment;
					GetDefaultLogger().AddLogEntry("Using current validity moment for the inner validation (" + SBDateUtils.__Global.DateTimeToString(result) + ")");
				}
				else
				{
					// A tie between CACertifiedTime and RevCertifiedTime is not strictly before,
					// so it picks CACertifiedTime; the value is the same either way.
					if (SBDateUtils.__Global.DateTimeBefore(CACertifiedTime, RevCertifiedTime))
					{
						result = RevCertifiedTime;
						GetDefaultLogger().AddLogEntry("Using CRL/OCSP certified time for the inner validation (" + SBDateUtils.__Global.DateTimeToString(result) + ")");
					}
					else
					{
						result = CACertifiedTime;
						GetDefaultLogger().AddLogEntry("Using CA certified time for the inner validation (" + SBDateUtils.__Global.DateTimeToString(result) + ")");
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Records a validation outcome in the shared certificate cache under its write lock.
		/// Storage errors and unvalidated chains are not cached. A certificate already in the cache
		/// gets an extra result entry; otherwise a new cache entry is created from the outcome.
		/// </summary>
		protected internal void AddCertificateToCache(TElX509Certificate Certificate, DateTime ValidityMoment, TSBCertificateValidity Validity, int Reason)
		{
			if (Validity == TSBCertificateValidity.cvStorageError ? true : Validity == TSBCertificateValidity.cvChainUnvalidated)
			{
				return;
			}

			TElCacheCertStorage cache;
			// A new validation result object is only created when the certificate is already
			// present; the cache's own Add builds the entry in the other branch.
			cache = __Global.GetCertificateCache();

			cache.BeginWrite();
			try
			{
				TElX509CachedCertificate cached;
				TElX509CertificateValidationResult cvr;
				int i;

				i = cache.IndexOf(Certificate);
				if (i >= 0)
				{
					cached = cache[i] as TElX509CachedCertificate;
					cvr = new TElX509CertificateValidationResult(this);
					cvr.LastValidatedTime = ValidityMoment;
					cvr.Validity = Validity;
					cvr.Reason = Reason;
					// A negative return means the cached entry did not take the new result, so the
					// result object is freed here; otherwise the cached entry keeps it.
					if (cached.AddValidationResult(cvr) < 0)
					{
						object localcvr = cvr;
						try
						{
							SBUtils.__Global.FreeAndNil(ref localcvr);
						}
						finally
						{
							cvr = (TElX509CertificateValidationResult)localcvr;
						}
					}
				}
				else
				{
					cache.Add(Certificate, ValidityMoment, Validity, Reason, this);
				}
			}
			finally
			{
				// EndWrite sits in finally so the shared cache's write lock is released even when
				// adding throws.
				cache.EndWrite();
			}
		}

		/// <summary>
		/// Works like AddCertificateToCache but writes to the given cache instead of the shared
		/// one. It returns without doing anything when Cache is not alive, so callers may pass a
		/// missing interim cache.
		/// </summary>
		protected internal void AddCertificateToInterimCache(TElCacheCertStorage Cache, TElX509Certificate Certificate, DateTime ValidityMoment, TSBCertificateValidity Validity, int Reason)
		{
			if (Validity == TSBCertificateValidity.cvStorageError ? true : Validity == TSBCertificateValidity.cvChainUnvalidated)
			{
				return;
			}

			if (!SBUtils.__Global.IsAlive(Cache))
			{
				return;
			}

			Cache.BeginWrite();
			try
			{
				TElX509CachedCertificate cached;
				TElX509CertificateValidationResult cvr;
				int i;

				i = Cache.IndexOf(Certificate);
				if (i >= 0)
				{
					cached = Cache[i] as TElX509CachedCertificate;
					cvr = new TElX509CertificateValidationResult(this);
					cvr.LastValidatedTime = ValidityMoment;
					cvr.Validity = Validity;
					cvr.Reason = Reason;
					// As in AddCertificateToCache, a result that AddValidationResult rejects
					// (negative index) is freed here rather than leaked.
					if (cached.AddValidationResult(cvr) < 0)
					{
						object localcvr = cvr;
						try
						{
							SBUtils.__Global.FreeAndNil(ref localcvr);
						}
						finally
						{
							cvr = (TElX509CertificateValidationResult)localcvr;
						}
					}
				}
				else
				{
					Cache.Add(Certificate, ValidityMoment, Validity, Reason, this);
				}
			}
			finally
			{
				Cache.EndWrite();
			}
		}

		/// <summary>
		/// Merges an interim cache into the shared certificate cache. The shared cache's write lock
		/// is taken before the interim cache's read lock, and both are released in reverse order.
		/// Only the first stored result (index 0) of each interim entry is carried over; entries
		/// with no results are skipped.
		/// </summary>
		protected internal void PersistentiateInterimCache(TElCacheCertStorage Cache)
		{
			TElCacheCertStorage permcache;
			permcache = __Global.GetCertificateCache();

			permcache.BeginWrite();
			try
			{
				Cache.BeginRead();
				try
				{
					TElX509CachedCertificate cached1;
					TElX509CachedCertificate cached2;
					TElX509CertificateValidationResult cvr;
					int i;
					int pi;
					int stop;

					stop = Cache.Count - 1;
					i = 0;
					if (i <= stop)
					{
						stop ++;
						do
						{
							cached1 = Cache[i] as TElX509CachedCertificate;
							// Entries without any validation result are skipped, because the code
							// below reads cached1[0]. The continue in a do-while jumps to the i ==
							// stop test, so i is advanced first to keep the loop moving.
							if (cached1.ValidationResultCount < 1)
							{
								i++;
								continue;

							}

							// Lookup is by the interim entry itself. A match gets a fresh result
							// object copied from the interim entry's first result, so the
							// permanent cache never shares that result object with the interim
							// cache.
							pi = permcache.IndexOf(cached1);
							if (pi >= 0)
							{
								cached2 = permcache[pi] as TElX509CachedCertificate;
								cvr = new TElX509CertificateValidationResult(this);
								cvr.LastValidatedTime = cached1[0].LastValidatedTime;
								cvr.Validity = cached1[0].Validity;
								cvr.Reason = cached1[0].Reason;
								// A result the permanent entry rejects (negative index) is freed
								// here so it is not leaked.
								if (cached2.AddValidationResult(cvr) < 0)
								{
									object localcvr = cvr;
									try
									{
										SBUtils.__Global.FreeAndNil(ref localcvr);
									}
									finally
									{
										cvr = (TElX509CertificateValidationResult)localcvr;
									}
								}
							}
							else
							{
								// For a certificate not yet in the permanent cache, a new entry is
								// built from the interim entry's first result.
								permcache.Add(cached1, cached1[0].LastValidatedTime, cached1[0].Validity, cached1[0].Reason, this);
							}

							i++;
						} while (!(i == stop));
					}
				}
				finally
				{
					Cache.EndRead();
				}
			}
			finally
			{
				permcache.EndWrite();
			}
		}
	}
}
