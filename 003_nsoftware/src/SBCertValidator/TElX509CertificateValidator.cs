using System;
using SBUtils;
using SBStrUtils;
using SBX509Ext;
using SBX509;
using SBCustomCertStorage;
using SBRDN;
using SBDateUtils;
using SBBaseClasses;
using SBOCSPClient;
using SBCRL;
using SBCRLStorage;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBDateUtils.__Global;
using static SBBaseClasses.__Global;
using static SBPKICommon.__Global;
using static SBTrustedList.__Global;

namespace SBCertValidator
{
	public partial class TElX509CertificateValidator : TSBControlBase
	{
		/*
		    Determines if a certificate is a member of the certificate cache.
		*/
		protected internal bool IsCertificateInCache(TElX509Certificate Certificate, DateTime ValidityMoment,
			ref TSBCertificateValidity Validity, ref int Reason)
		{
			bool Result = false;

			TElCacheCertStorage Cache = __Global.GetCertificateCache();
			Cache.BeginRead();
			try
			{
				int i = Cache.IndexOf(Certificate);
				if (i >= 0)
				{
					TElX509CachedCertificate cc = Cache[i] as TElX509CachedCertificate;
					// The cached entry counts only if the moment lies within its
					// ValidFrom..ValidTo range, both ends inclusive.
					Result = DateTimeCompare(cc.ValidFrom, ValidityMoment) <= 0 && DateTimeCompare(ValidityMoment, cc.ValidTo) <= 0;

					if (Result)
					{
						// A revoked or permanently invalid entry is reported from its first stored
						// result and returns true, whether or not validation parameters changed
						// since.
						if (cc.IsPermanentlyInvalid() || cc.IsRevoked(ValidityMoment))
						{
							Validity = cc[0].Validity;
							Reason = cc[0].Reason;
							Result = true;
							return Result;
						}

						int j = -1;
						// Picks the first stored result whose validation parameters match the
						// current settings. If none matches, the cache is not used.
						for (int k1 = cc.ValidationResultCount - 1, i1 = 0; i1 <= k1; i1++)
						{
							if (!ValidationParametersChanged(cc[i1]))
							{
								j = i1;
								break;
							}
						}

						if (j < 0)
						{
							Result = false;
							return Result;
						}

						 var cr = cc[j];
						 // Validity and Reason are written even when the result later proves stale
						 // and false is returned, so callers should read them only on true.
						 Validity = cr.Validity;
						 Reason = cr.Reason;

						// When the current settings ask for revocation checking, a result produced
						// without it is never reused.
						if (CheckCRL || CheckOCSP || MandatoryRevocationCheck)
						{
							if (cr.CheckCRL || cr.CheckOCSP || cr.MandatoryRevocationCheck)
							{
								// A cached result is reused only if the moment falls before
								// LastValidatedTime, or before LastValidatedTime plus
								// FCacheValidityTime milliseconds. It must also have been produced
								// with revocation checking, and its revocation parameters must be
								// unchanged. For example, a result validated at 12:00:00 with
								// 60000 ms serves moments up to 12:00:59.999. An empty
								// LastValidatedTime always forces revalidation.
								Result = !IsEmptyDateTime(cr.LastValidatedTime) &&
									(DateTimeCompare(ValidityMoment, cr.LastValidatedTime) < 0 ||
									 DateTimeCompare(ValidityMoment, DateTimeAddMillis(cr.LastValidatedTime, FCacheValidityTime)) < 0) &&
								    !RevocationBasedValidationParametersChanged(cr);
							}
							else
							{
								Result = false;
							}
						}
						else
						{
							// Without revocation checking, only the age of the result matters.
							Result = !IsEmptyDateTime(cr.LastValidatedTime) &&
								(DateTimeCompare(ValidityMoment, cr.LastValidatedTime) < 0 ||
								 DateTimeCompare(ValidityMoment, DateTimeAddMillis(cr.LastValidatedTime, FCacheValidityTime)) < 0);
						}
						
					}
				}
			}
			finally
			{
				// EndRead runs in finally, so the early returns above also release the read lock.
				Cache.EndRead();
			}

			return Result;
		}

		/*
		    Determines if a certificate is a member of the given interim cache.
		*/
		protected internal bool IsCertificateInInterimCache(TElCacheCertStorage Cache, TElX509Certificate Certificate, DateTime ValidityMoment,
			ref TSBCertificateValidity Validity, ref int Reason)
		{
			bool Result = false;

			// Same rules as IsCertificateInCache, applied to the given cache. A missing cache
			// simply means no hit.
			if (!IsAlive(Cache))
				return Result;

			Cache.BeginRead();
			try
			{
				int i = Cache.IndexOf(Certificate);
				if (i >= 0)
				{
					TElX509CachedCertificate cc = Cache[i] as TElX509CachedCertificate;
					Result = DateTimeCompare(cc.ValidFrom, ValidityMoment) <= 0 && DateTimeCompare(ValidityMoment, cc.ValidTo) <= 0;

					if (Result)
					{
						if (cc.IsPermanentlyInvalid() || cc.IsRevoked(ValidityMoment))
						{
							Validity = cc[0].Validity;
							Reason = cc[0].Reason;
							Result = true;
							return Result;
						}

						int j = -1;
						for (int k1 = cc.ValidationResultCount - 1, i1 = 0; i1 <= k1; i1++)
						{
							if (!ValidationParametersChanged(cc[i1]))
							{
								j = i1;
								break;
							}
						}

						if (j < 0)
						{
							Result = false;
							return Result;
						}

						var cr = cc[j];
						Validity = cr.Validity;
						Reason = cr.Reason;

						if (CheckCRL || CheckOCSP || MandatoryRevocationCheck)
						{
							if (cr.CheckCRL || cr.CheckOCSP || cr.MandatoryRevocationCheck)
							{
								Result = !IsEmptyDateTime(cr.LastValidatedTime) &&
									(DateTimeCompare(ValidityMoment, cr.LastValidatedTime) < 0 ||
									 DateTimeCompare(ValidityMoment, DateTimeAddMillis(cr.LastValidatedTime, FCacheValidityTime)) < 0) &&
									!RevocationBasedValidationParametersChanged(cr);
							}
							else
							{
								Result = false;
							}
						}
						else
						{
							Result = !IsEmptyDateTime(cr.LastValidatedTime) &&
								(DateTimeCompare(ValidityMoment, cr.LastValidatedTime) < 0 ||
								 DateTimeCompare(ValidityMoment, DateTimeAddMillis(cr.LastValidatedTime, FCacheValidityTime)) < 0);
						}
					}
				}
			}
			finally
			{
				Cache.EndRead();
			}

			return Result;
		}

		/// <summary>
		/// Returns false only when a positive age limit applies and the entry is older than it, or
		/// when a limit may apply but the insertion time is unknown. MaxAge is in seconds.
		/// MaxAgeRatio is a percentage of the span from CachedTime to NextUpdate.
		/// </summary>
		protected internal bool IsCachedRevocationInfoFresh(DateTime CachedTime, DateTime NextUpdate, DateTime ValidationStartTime,
			int MaxAge, int MaxAgeRatio, string InfoKind)
		{
			bool Result = true;

			// Out-of-range ratios are clamped to 0..100 rather than rejected.
			int ratio = MaxAgeRatio;
			if (ratio < 0)
				ratio = 0;
			else if (ratio > 100)
				ratio = 100;

			if (MaxAge <= 0 && ratio <= 0)
				return Result;
			// Only the ratio rule is configured, and it needs NextUpdate, so nothing can be
			// enforced.
			if (MaxAge <= 0 && ratio > 0 && IsEmptyDateTime(NextUpdate))
			{
				GetDefaultLogger().AddLogEntry("Cached " + InfoKind + " age ratio policy is ignored because NextUpdate is not available");
				return Result;
			}
			// This check comes after the no-limit cases, so a missing insertion time rejects an
			// entry only when some limit may apply.
			if (IsEmptyDateTime(CachedTime))
			{
				GetDefaultLogger().AddLogEntry("Rejected cached " + InfoKind + ": cache insertion time is not available");
				Result = false;
				return Result;
			}

			long maxAge = -1;
			if (MaxAge > 0)
				maxAge = MaxAge;

			long cachedTimeSecs = DateTimeToUnixTimeSecs(CachedTime);

			if (ratio > 0)
			{
				if (!IsEmptyDateTime(NextUpdate) && DateTimeAfter(NextUpdate, CachedTime))
				{
					long nextUpdateSecs = DateTimeToUnixTimeSecs(NextUpdate);
					long lifeSecs = nextUpdateSecs - cachedTimeSecs;
					// Worked example: cached at T with NextUpdate at T+604800 s (7 days). A ratio
					// of 50 gives 302400 s. If MaxAge is 3600, the smaller limit, 3600 s, is the
					// one enforced.
					long ratioSecs = lifeSecs * ratio / 100;

					if (maxAge < 0 || ratioSecs < maxAge)
						maxAge = ratioSecs;
				}
				else
				{
					GetDefaultLogger().AddLogEntry("Cached " + InfoKind + " age ratio policy is ignored because NextUpdate is not available");
				}
			}

			// No limit could be derived, for example when only a ratio is set and NextUpdate is
			// not after CachedTime. The entry is then accepted.
			if (maxAge < 0)
				return Result;

			// An empty start time measures age against the current UTC time.
			if (IsEmptyDateTime(ValidationStartTime))
				ValidationStartTime = DateTimeUtcNow();

			long validationStartSecs = DateTimeToUnixTimeSecs(ValidationStartTime);
			long ageSecs = validationStartSecs - cachedTimeSecs;
			// A negative age, meaning the entry was cached after validation started, is treated as
			// zero, so such an entry is never rejected for age.
			if (ageSecs < 0)
				ageSecs = 0;

			if (ageSecs > maxAge)
			{
				GetDefaultLogger().AddLogEntry("Rejected cached " + InfoKind + ": cache age " +
					IntToStr(ageSecs) + " seconds exceeds " + IntToStr(maxAge) + " seconds");
				Result = false;
			}

			return Result;
		}

		/*
		    This function attempts to locate a CRL corresponding to the given distribution point.
		    The CRL cache is searched first, with the validity moment shifted by FCachedCRLOverlapTime seconds;
		    cached CRLs that are not fresh enough are rejected.
		    If the CRL cache is disabled, the internal storages are searched instead.
		    After that, the custom CRL storages and the environment storages are searched.
		    A CRL found in a custom CRL storage with a known certification time takes precedence.
		*/
		protected internal TElAbstractCRL FindMatchingCRL(TElX509Certificate Certificate, TElDistributionPoint DistributionPoint,
			DateTime ValidityMoment, DateTime ValidationStartTime, TSBCRLType CRLType, ref DateTime CertifiedTime)
		{
			CertifiedTime = EmptyDateTime();


			TElAbstractCRL Result = null;
			TElAbstractCRL crl2 = null;

			/* first, try to find the CRL in our CRL cache */
			FCRLManager.PurgeExpiredCRLs();
			FCRLManager.CRLCache.BeginWrite();
			try
			{
				// A negative FCachedCRLOverlapTime is treated as zero, so the cache lookup moment
				// is never moved backward.
				Result = FindValidCRL(Certificate, DistributionPoint, FCRLManager.CRLCache, CRLType,
					DateTimeAddSeconds(ValidityMoment, (int)Max(FCachedCRLOverlapTime, 0)));
				if (IsAlive(Result) &&
					!IsCachedRevocationInfoFresh(FCRLManager.CRLCache.GetCachedTime(Result), Result.NextUpdate,
							ValidationStartTime, FCachedCRLMaxAge, FCachedCRLMaxAgeRatio, "CRL"))
				{
					Result = null;
				}
				if (IsAlive(Result))
				{
					// The cached CRL is swapped for the instance already held in FCachedCRLs, or
					// added there, so repeated lookups hand back one shared object. Source is set
					// only when still unset.
					int i = FCachedCRLs.IndexOf(Result);
					if (i < 0)
					{
						i = FCachedCRLs.Count;
						FCachedCRLs.Add(Result);
					}
					Result = FCachedCRLs[i];
					if (Result.Source == 0)
						Result.Source = 4;
				}
			}
			finally
			{
				FCRLManager.CRLCache.EndWrite();
			}

			// The internal lists are consulted only when the CRL cache is disabled. With the cache
			// enabled, a rejected or missing cache entry is not replaced from them.
			if (!IsAlive(Result) && !FCRLManager.CRLCache.Enabled)
				Result = FindValidCRL(Certificate, DistributionPoint, FCachedCRLs, CRLType, ValidityMoment);

			if (!IsAlive(Result) && !FCRLManager.CRLCache.Enabled)
				Result = FindValidCRL(Certificate, DistributionPoint, FUsedCRLs, CRLType, ValidityMoment);

			/* second, attempt to find it in the collected storages */
			for (int k1 = FKnownCRLs.Count - 1, i1 = 0; i1 <= k1; i1++)
			{
				crl2 = FindValidCRL(Certificate, DistributionPoint, FKnownCRLs[i1] as TElCustomCRLStorage, CRLType, ValidityMoment);
				if (IsAlive(crl2))
				{
					// FKnownCRLsCertifiedTime is indexed in step with FKnownCRLs, so both lists
					// must keep the same length and order. The first storage with a match wins.
					CertifiedTime = FKnownCRLsCertifiedTime[i1];
					crl2.Source = ChooseBestPKISource(crl2.Source, 3);
					break;
				}
			}

			/* third, attempt to find it in the environment */
			if (!IsAlive(crl2) && FUseEnvStorages)
			{
				__Global.GetEnvKnownCRLs().BeginRead();
				try
				{
					crl2 = FindValidCRL(Certificate, DistributionPoint, __Global.GetEnvKnownCRLs(), CRLType, ValidityMoment);
					if (IsAlive(crl2))
					{
						int i = FCachedCRLs.IndexOf(crl2);
						if (i < 0)
						{
							i = FCachedCRLs.Count;
							FCachedCRLs.Add(crl2);
						}
						crl2 = FCachedCRLs[i];
						if (crl2.Source == 0)
							crl2.Source = 4;
					}
				}
				finally
				{
					__Global.GetEnvKnownCRLs().EndRead();
				}
			}
			// A collected or environment CRL replaces a cache result only when it came with a
			// known certification time. Environment CRLs never set CertifiedTime, so they are used
			// only when no cache result exists.
			if (!IsAlive(Result))
				Result = crl2;
			else if (IsAlive(crl2) && !IsEmptyDateTime(CertifiedTime))
				Result = crl2;

			return Result;
		}

		/*
		    Determines whether the certificate passed is in the trusted certificates storage.
		    Trusted certificates, in contrast to the certificates in the known storages,
		    do not require validation and are always treated as valid.
		    The following is the storage search sequence:
		    - Environment storage of trusted certificates (if applicable);
		    - Custom storages of trusted certificates;
		    - Acquired trusted certificates;
		    - Windows system Trusted Certificates (if applicable);
		    - Apple system Trusted Certificates (if applicable);
		    - .NET system Trusted Certificates (if applicable);
		    - Trusted lists (if applicable);

		    This function returns true if the certificate is trusted.
		    It sets the UnconditionallyTrusted parameter to true if the certificate
		    does not need further validation.
		*/
		protected internal bool CheckIfTrusted(TElX509Certificate Certificate, DateTime ValidityMoment, ref bool UnconditionallyTrusted)
		{
			bool Result = false;
			// Only a trusted-list hit sets UnconditionallyTrusted. Hits in any certificate storage
			// return true with it left false.
			UnconditionallyTrusted = false;
			int i;

			// check known storages list.
			if (FUseEnvStorages)
			{
				__Global.GetEnvTrustedCertificates().BeginRead();
				try
				{
					i = FindCertificateInStorage(Certificate, __Global.GetEnvTrustedCertificates());
				}
				finally
				{
					__Global.GetEnvTrustedCertificates().EndRead();
				}

				if (i > -1)
				{
					Result = true;
					return Result;
				}
			}

			for (int k1 = FTrustedCertificates.Count - 1, i1 = 0; i1 <= k1; i1++)
			{
				i = FindCertificateInStorage(Certificate, FTrustedCertificates[i1] as TElCustomCertStorage);
				if (i > -1)
				{
					Result = true;
					return Result;
				}
			}

			i = FindCertificateInStorage(Certificate, FAcquiredTrustedCertificates);
			if (i > -1)
			{
				Result = true;
				return Result;
			}

			// The Windows and Apple trust stores are skipped when FIgnoreSystemTrust is set. Each
			// is consulted only when its FSystemStoreFlags bit is set.
			if (FUseSystemStorages && ((FSystemStoreFlags & 1) == 1) && !FIgnoreSystemTrust)
			{
				i = FindCertificateInStorage(Certificate, FWinStorageTrust);
				if (i > -1)
				{
					Result = true;
					return Result;
				}
			}

			if (FUseSystemStorages && ((FSystemStoreFlags & 2) == 2) && !FIgnoreSystemTrust)
			{
				i = FindCertificateInStorage(Certificate, FAppleStorageTrust);
				if (i > -1)
				{
					Result = true;
					return Result;
				}
			}

			if (FUseSystemStorages && !FIgnoreSystemTrust)
			{
				i = FindCertificateInStorage(Certificate, FNetStdStorageTrust);
				if (i > -1)
				{
					Result = true;
					return Result;
				}
			}


			if (FCheckTrustedLists)
			{
				try
				{
					if (TSLManager().IsTrustedCertificate(Certificate, FUseDefaultTrustedLists, FCustomTrustedLists, FOfflineMode,
						null, null, ValidityMoment))
					{
						Result = true;
						UnconditionallyTrusted = true;
						return Result;
					}
				}
				catch (Exception E)
				{
					// When DefaultExceptionHandler returns false, the exception is swallowed and
					// the certificate is reported as not trusted.
					if (DefaultExceptionHandler(E, InternalObjectID))
						throw;
				}
			}

			return Result;
		}

		/// <summary>
		/// Both checks always run, so a certificate can get both reason bits. Bits are OR-ed into
		/// Reason, so earlier bits are kept, and Validity is changed only on failure. Returns true
		/// only when neither check fails.
		/// </summary>
		protected internal bool CheckValidityPeriod(TElX509Certificate Certificate, DateTime ValidityMoment, ref TSBCertificateValidity Validity, ref int Reason)
		{
			bool Result = true;

			DateTime Validity2 = ValidityMoment;
			if (IsEmptyDateTime(Validity2))
				Validity2 = DateTimeUtcNow();

			if (DateTimeAfter(Certificate.ValidFrom, Validity2))
			{
				this.GetDefaultLogger().AddLogEntry("  certificate is not yet valid (valid from " + DateTimeToString(Certificate.ValidFrom) +
					", should be valid on " + DateTimeToString(Validity2) + ")");
				Reason |= 4;
				Validity = TSBCertificateValidity.cvInvalid;
				Result = false;
			}
			if (DateTimeBefore(Certificate.ValidTo, Validity2))
			{
				this.GetDefaultLogger().AddLogEntry("  certificate is expired (valid to " + DateTimeToString(Certificate.ValidTo) +
					", should be valid on " + DateTimeToString(Validity2) + ")");
				Reason |= 8;
				Validity = TSBCertificateValidity.cvInvalid;
				Result = false;
			}

			return Result;
		}

		/*
		    This is a wrapper for the FindCertificates procedures that attempts to locate
		    a certificate corresponding to the presented lookup
		    and returns the certificate object, or null, if no certificate is found.
		*/
		protected internal TElX509Certificate FindSignerCertificate(TElCustomCertStorage AdditionalCertificates, TElRelativeDistinguishedName Signer, byte[] SignerKeyIdentifier, DateTime ValidityMoment, ref bool Trusted, ref DateTime CertifiedTime)
		{
			// Reset first, so they stay false and empty when nothing is found.
			Trusted = false;
			CertifiedTime = EmptyDateTime();
			TElCertificateLookup Data = null;
			try
			{
				Data = new TElCertificateLookup(null);
				Data.SubjectRDN.Assign(Signer);

				Data.Criteria = 2;
				Data.Options = 1;
				// A null or empty identifier leaves the key identifier out of the lookup, so the
				// match uses the name alone.
				if (SignerKeyIdentifier != null && SignerKeyIdentifier.Length > 0)
				{
					Data.SubjectKeyIdentifier = SignerKeyIdentifier;
					Data.Criteria |= 128;
					Data.Options |= 2;
				}
				return FindCertificate(AdditionalCertificates, Data, ValidityMoment, ref Trusted, ref CertifiedTime);
			}
			finally
			{
				// The lookup is freed on the return path too. The certificate returned comes from
				// the searched storages, not from the lookup.
				object tempObject = Data;
				FreeAndNil(ref tempObject);
				Data = (TElCertificateLookup)tempObject;
			}
		}

		/*
		    This is a wrapper for the FindCertificates procedures that attempts to locate
		    all certificates corresponding to the presented lookup.
		*/
		protected internal void FindSignerCertificates(TElCustomCertStorage AdditionalCertificates, TElRelativeDistinguishedName Signer,
			byte[] SignerKeyIdentifier, DateTime ValidityMoment, TElX509CACertificateList Res)
		{
			TElCertificateLookup Data = null;

			try
			{
				Data = new TElCertificateLookup(null);
				Data.SubjectRDN.Assign(Signer);

				Data.Criteria = 2;
				Data.Options = 1;
				if (SignerKeyIdentifier != null && SignerKeyIdentifier.Length > 0)
				{
					Data.SubjectKeyIdentifier = SignerKeyIdentifier;
					Data.Criteria |= 128;
					Data.Options |= 2;
				}
				FindCertificates(AdditionalCertificates, Data, ValidityMoment, Res);
			}
			finally
			{
				object tempObject = Data;
				FreeAndNil(ref tempObject);
				Data = (TElCertificateLookup)tempObject;
			}
		}

		/*
		    This function attempts to find the certificate used by the OCSP responder
		    to sign a response.
		    It searches the certificates stored inside the OCSP response first.
		    If this fails, it attempts to find the certificate by its public key hash or name
		    in all collected storages.
		*/
		protected internal TElX509Certificate FindOCSPSigner(TElOCSPResponse Response, DateTime ValidityMoment)
		{
			bool trustedIgnore;
			DateTime ignore = new DateTime();
			/* first, attempt to find among certificates distributed with the response */
			TElX509Certificate Result = Response.GetSignerCertificate();
			if (!IsAlive(Result))
			{
				/* second, attempt to find among collected storages */
				TElCertificateLookup lkp = null;
				try
				{
					lkp = new TElCertificateLookup(null);
					lkp.Criteria = 0;
					lkp.Options = 2;
					// Each responder ID part is added only when present, so an ID carrying only a
					// key hash or only a name still builds a lookup.
					if (Response.ResponderID.SHA1KeyHash != null && Response.ResponderID.SHA1KeyHash.Length > 0)
					{
						lkp.Criteria |= 2048;
						lkp.PublicKeyHash = Response.ResponderID.SHA1KeyHash;
						lkp.PublicKeyHashAlgorithm = 28929; // SHA-1
					}
					if (Response.ResponderID.Name.Count > 0)
					{
						lkp.Criteria |= 2;
						lkp.SubjectRDN.Assign(Response.ResponderID.Name);
					}
					trustedIgnore = false;
					// Trust status and certification time of the found signer are discarded; the
					// caller gets only the certificate.
					Result = FindCertificate(null, lkp, ValidityMoment, ref trustedIgnore, ref ignore);
				}
				finally
				{
					object tempObject = lkp;
					FreeAndNil(ref tempObject);
					lkp = (TElCertificateLookup)tempObject;
				}
			}
			return Result;
		}

		/*
		    This function locates a certificate corresponding to the presented lookup in
		    all storages of trusted and known certificates (see FindCertificates).
		    The validity moment is used to prioritize the search so that certificates
		    with validity periods enveloping this moment are used.
		    A trusted certificate is preferred; otherwise the first certificate found is returned.

		    If the certificate is found in the storage of trusted certificates, the Trusted parameter is set to true.
		    The function returns nil if the certificate is not found in the storages.
		*/
		protected internal TElX509Certificate FindCertificate(TElCustomCertStorage AdditionalCertificates, TElCertificateLookup Lookup, DateTime ValidityMoment, ref bool Trusted, ref DateTime CertifiedTime)
		{
			TElX509CACertificateList a = new TElX509CACertificateList();
			try
			{
				FindCertificates(AdditionalCertificates, Lookup, ValidityMoment, a);

				if (a.Count > 0)
				{
					// The first trusted entry in search order is preferred. Otherwise the first
					// entry overall is returned, whatever its source.
					for (int k1 = a.Count - 1, i1 = 0; i1 <= k1; i1++)
					{
						if (a[i1].Trusted)
						{
							Trusted = a[i1].Trusted;
							CertifiedTime = a[i1].CertifiedTime;
							return a[i1].Certificate;
						}
					}
					Trusted = a[0].Trusted;
					CertifiedTime = a[0].CertifiedTime;
					return a[0].Certificate;
				}
			}
			finally
			{
				object tempObject_f1 = a;
				FreeAndNil(ref tempObject_f1);
				a = (TElX509CACertificateList)tempObject_f1;
			}

			// Reached only when nothing matched. Trusted and CertifiedTime are reset so values
			// passed in by the caller never survive.
			Trusted = false;
			CertifiedTime = EmptyDateTime();
			return null;
		}

		/*
		    This function locates all certificates corresponding to the presented lookup in
		    all storages of trusted and known certificates.
		    The validity moment is used to prioritize the search so that certificates
		    with validity periods enveloping this moment are used.
		    The following search sequence is performed:
		    - Additional certificates;
		    - Environment storages of trusted certificates (if applicable);
		    - Environment storages of known certificates (if applicable);
		    - Validated certificate cache;
		    - Global certificate cache;
		    - Internal storage of chain certificates;
		    - Internal storage of cached CA certificates;
		    - Custom storages of trusted certificates;
		    - Trusted lists (if applicable);
		    - Acquired trusted certificates;
		    - System storages (if applicable);
		    - Custom storages of known certificates;

		    If cross-certification is not allowed, the search stops as soon as a certificate is found.
		    If a certificate is found in the storage of trusted certificates, it is marked as trusted.
		*/
		protected internal void FindCertificates(TElCustomCertStorage AdditionalCertificates, TElCertificateLookup Lookup, DateTime ValidityMoment, TElX509CACertificateList Res)
		{
			// state is passed by reference to every search, so all sources accumulate into the
			// same Res.
			LookupState state = default(LookupState);
			state.Lookup = Lookup;
			state.Res = Res;
			state.Validator = this;

			/*
			    These little local functions are added for readability.
			*/
			void InternalSearch(TElCustomCertStorage Store, bool Trust, short Source)
			{
				AddMatchingCertificates(ref state, Store, Trust, Source);
			}

			void InternalSearch2(TElCustomCertStorage Store, bool Trust, DateTime CertifiedTime, short Source)
			{
				AddMatchingCertificates(ref state, Store, Trust, CertifiedTime, Source);
			}

			if (IsAlive(AdditionalCertificates))
				InternalSearch(AdditionalCertificates, false, 3);
			
			// With csvsNoCrossCertification the search stops after the first source that adds
			// anything. With other strategies every source below is searched, and candidates from
			// several sources are collected together.
			if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification &&
				Res.Count > 0)
				return;
			
			if (FUseEnvStorages)
			{
				__Global.GetEnvTrustedCertificates().BeginRead();
				try
				{
					InternalSearch(__Global.GetEnvTrustedCertificates(), true, 3);

					if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification &&
						Res.Count > 0)
						return;
				}
				finally
				{
					__Global.GetEnvTrustedCertificates().EndRead();
				}

				__Global.GetEnvKnownCertificates().BeginRead();
				try
				{
					InternalSearch(__Global.GetEnvKnownCertificates(), false, 3);

					if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification &&
						Res.Count > 0)
						return;
				}
				finally
				{
					__Global.GetEnvKnownCertificates().EndRead();
				}
			}

			TElCustomCertStorage CertCache = __Global.GetCertificateCache();
			CertCache.BeginRead();
			try
			{
				int i = CertCache.FindFirst(Lookup);
				while (i != -1)
				{
					TElX509CachedCertificate cc = CertCache[i] as TElX509CachedCertificate;
					var tempVar_f4 = cc.FindResultByValidityMoment(ValidityMoment, FCacheValidityTime);

					// A cached certificate is added, as trusted, only if its stored result for
					// this moment is cvOk with no reason bits.
					if (IsAlive(tempVar_f4) &&
						tempVar_f4.Validity == TSBCertificateValidity.cvOk &&
						tempVar_f4.Reason == 0)
						Res.Add(CertCache[i], true, true);
					
					// Under csvsNoCrossCertification the loop ends after the first cached match that
					// was added.
					if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification &&
						Res.Count > 0)
						return;

					i = CertCache.FindNext(Lookup);
				}
			}
			finally
			{
				CertCache.EndRead();
			}

			if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification &&
				Res.Count > 0)
				return;

			/* Internal storages. */

			SBLists.ArrayList ss = new SBLists.ArrayList();
			SBCustomCertStorage.__Global.CertificateCache().BeginWrite();
			try
			{
				// Matches from this cache are added as untrusted.
				SBCustomCertStorage.__Global.CertificateCache().GetMatchCertificates(Lookup, ss);
				for (int k1 = ss.Count - 1, i1 = 0; i1 <= k1; i1++)
				{
					Res.Add(ss[i1] as TElX509Certificate, false, EmptyDateTime(), (short)3, true);
				}
			}
			finally
			{
				SBCustomCertStorage.__Global.CertificateCache().EndWrite();
				object tempObject = ss;
				FreeAndNil(ref tempObject);
				ss = (SBLists.ArrayList)tempObject;
			}

			if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification && Res.Count > 0)
				return;
			
			// Chain certificates are added as trusted, cached CA certificates as untrusted.
			InternalSearch(FChainCertificates, true, 3);
			if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification && Res.Count > 0)
				return;

			InternalSearch(FCachedCACertificates, false, 0);
			if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification &&
				Res.Count > 0)
				return;

			for (int k1 = FTrustedCertificates.Count - 1, i1 = 0; i1 <= k1; i1++)
			{
				InternalSearch(FTrustedCertificates[i1] as TElCustomCertStorage, true, 4);

				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification &&
					Res.Count > 0)
					return;
			}

			if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification &&
				Res.Count > 0)
			{
				return;
			}

			if (FCheckTrustedLists)
			{
				try
				{
					bool trusted = false;
					TElX509Certificate cert = TSLManager().FindCertificate(Lookup, FUseDefaultTrustedLists, FCustomTrustedLists, FOfflineMode, null, null, ValidityMoment, ref trusted);
					if (IsAlive(cert))
						Res.Add(cert, trusted, EmptyDateTime(), (short)5, true);
				}

				catch (Exception E)
				{
					if (DefaultExceptionHandler(E, InternalObjectID))
						throw;
				}
			}

			if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification &&
				Res.Count > 0)
				return;

			InternalSearch(FAcquiredTrustedCertificates, true, 5);

			if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification &&
				Res.Count > 0)
				return;

			if (FUseSystemStorages && ((FSystemStoreFlags & 1) == 1))
			{
				// System trust stores mark matches trusted unless FIgnoreSystemTrust is set. CA
				// stores never do.
				InternalSearch(FWinStorageTrust, !FIgnoreSystemTrust, 4);
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification &&
					Res.Count > 0)
					return;

				InternalSearch(FWinStorageCA, false, 4);

				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification &&
					Res.Count > 0)
					return;
			}

			if (FUseSystemStorages && ((FSystemStoreFlags & 2) == 2))
			{
				InternalSearch(FAppleStorageTrust, !FIgnoreSystemTrust, 4);
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification &&
					Res.Count > 0)
					return;

				// The Apple CA store is not searched on iOS keychains.
				if (!IntIsAppleKeychainIOS())
				{
					InternalSearch(FAppleStorageCA, false, 4);

					if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification &&
						Res.Count > 0)
						return;
				}
			}

			if (FUseSystemStorages)
			{
				InternalSearch(FNetStdStorageTrust, !FIgnoreSystemTrust, 4);
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification &&
					Res.Count > 0)
					return;

				InternalSearch(FNetStdStorageCA, false, 4);

				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification &&
					Res.Count > 0)
					return;
			}

			for (int k1 = FKnownCertificates.Count - 1, i1 = 0; i1 <= k1; i1++)
			{
				// FKnownCertificatesCertifiedTime is indexed in step with FKnownCertificates and
				// must stay aligned with it.
				InternalSearch2(FKnownCertificates[i1] as TElCustomCertStorage, false, FKnownCertificatesCertifiedTime[i1], 3);
				if (FCrossCertificationValidationStrategy == TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification &&
					Res.Count > 0)
					return;
			}
		}
	}
}
