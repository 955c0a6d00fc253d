/*
 * Finds and checks the revocation data used while validating a certificate. FindMatchingOCSP picks
 * an OCSP response by searching sources in a fixed order of preference: client-supplied responses,
 * then the validator's cached and used lists, then the shared environment list, then the global
 * response cache. RetrieveCRLs walks a certificate's CRL distribution points, plus an optional
 * implicit one built from the issuer name. For each point it takes a CRL from the cache or
 * downloads it, and keeps Storage and the CertifiedTimes array the same length. ValidateOCSP
 * checks an OCSP response's signer and signer chain, using the shared ValidationStack to detect
 * loops, and ORs failure bits into the caller's Reason.
 */
using System;
using System.Collections.Generic;
using SBX509;
using SBUtils;
using SBCustomCertStorage;
using SBPKICommon;
using SBX509Ext;
using SBCRL;
using SBCRLStorage;
using SBOCSPClient;
using SBDateUtils;
using SBOCSPStorage;
using SBLists;
using SBRDN;
using SBCertRetriever;
using static SBUtils.__Global;
using static SBDateUtils.__Global;
using static SBPKICommon.__Global;
using static SBStrUtils.__Global;
using static SBBaseClasses.__Global;
using static SBRDN.__Global;
using static SBBufferUtils.__Global;
using static SBCustomCertStorage.__Global;
using static SBOCSPStorage.__Global;
#pragma warning disable 0219


namespace SBCertValidator
{
public partial class TElX509CertificateValidator
{

	/// <summary>
	/// Returns the first acceptable response from the earliest source that has one, or null.
	/// CertifiedTime is filled only for client-supplied responses; a response from any later source
	/// comes back with an empty CertifiedTime.
	/// </summary>
	protected internal TElOCSPResponse FindMatchingOCSP(TElX509Certificate Certificate, TElX509Certificate CACertificate,
		DateTime ValidityMoment, DateTime ValidationStartTime, bool LogRejectedOCSPs, ref DateTime CertifiedTime)
	 {
		// The context bundles the search inputs and is passed by ref to every IsCachedOcspAccepted
		// call, so all sources are judged against the same certificate pair and moment.
		OcspSearchContext searchContext = default(OcspSearchContext);
		searchContext.Certificate = Certificate;
		searchContext.CACertificate = CACertificate;
		searchContext.Validator = this;
		searchContext.ValidityMoment = ValidityMoment;
	    searchContext.LogRejectedOCSPs = LogRejectedOCSPs;
		TElOCSPResponse Result = null;
		CertifiedTime = EmptyDateTime();
		TElOCSPResponse OCSPResponse;
		int i;
	    int j;
		// Among individual client responses, the first accepted one wins and the loop stops.
		for (i = 0; i <= FKnownOCSPResponses.Count - 1; i++)
		{
			OCSPResponse = FKnownOCSPResponses[i];
			if (IsCachedOcspAccepted(ref searchContext, OCSPResponse, TSBPKISource.psSuppliedByClient, false))
			{
				Result = OCSPResponse;
				Result.Source = ChooseBestPKISource(Result.Source, TSBPKISource.psSuppliedByClient);
				// FKnownOCSPResponsesCertifiedTime is indexed in step with FKnownOCSPResponses.
				CertifiedTime = FKnownOCSPResponsesCertifiedTime[i];
				break;
			}
		}
		// Each client storage adds at most one candidate, its first accepted response, which may
		// replace the response chosen so far.
		for (i = 0; i <= FKnownOCSPs.Count - 1; i++)
		{
			TElOCSPResponseStorage Storage = (TElOCSPResponseStorage)FKnownOCSPs[i];
			for (j = 0; j <= Storage.Count - 1; j++)
			{
				OCSPResponse = Storage[j];
				if (IsCachedOcspAccepted(ref searchContext, OCSPResponse, TSBPKISource.psSuppliedByClient, false))
				{
                    // A candidate replaces the current choice when there is none, when the current
                    // one has no certified time, or when the storage's time is earlier. Example:
                    // current time 10:00 and storage time 09:00 means DateTimeAfter is true, so it
                    // replaces; an empty storage time never replaces a dated choice.
                    if (!IsAlive(Result) || IsEmptyDateTime(CertifiedTime) || (!IsEmptyDateTime(FKnownOCSPsCertifiedTime[i]) && DateTimeAfter(CertifiedTime, FKnownOCSPsCertifiedTime[i])))
                    {
    					Result = OCSPResponse;
    					Result.Source = ChooseBestPKISource(Result.Source, TSBPKISource.psSuppliedByClient);
                        CertifiedTime = FKnownOCSPsCertifiedTime[i];
                    }
					// This break leaves only the inner loop, so later storages are still examined.
					break;
				}
			}
		}
		// A client-supplied match ends the search; the cached and environment sources are
		// consulted only when none matched.
		if (IsAlive(Result) ) return Result;
		for (i = 0; i <= FCachedOCSPResponses.Count - 1; i++)
		{
			OCSPResponse = FCachedOCSPResponses[i];
			// Responses already cached by this validator are returned as they are, with no source
			// change.
			if (IsCachedOcspAccepted(ref searchContext, OCSPResponse, TSBPKISource.psNone, false))
			{
				Result = OCSPResponse;
				return Result;
			}
		}
		for (i = 0; i <= FUsedOCSPResponses.Count - 1; i++)
		{
			OCSPResponse = (TElOCSPResponse)FUsedOCSPResponses[i];
			if (IsCachedOcspAccepted(ref searchContext, OCSPResponse, TSBPKISource.psNone, false))
			{
				Result = OCSPResponse;
				return Result;
			}
		}
        if (FUseEnvStorages)
		{
            // The shared environment list is read under its read lock, which the finally block
            // always releases.
            __Global.GetEnvKnownOCSPs().BeginRead();
            try
            {
                for (i = 0; i <= __Global.GetEnvKnownOCSPs().Count - 1; i++)
                {
                    OCSPResponse = __Global.GetEnvKnownOCSPs()[i];
                    if (IsCachedOcspAccepted(ref searchContext, OCSPResponse, TSBPKISource.psAutomaticOCSPClient, false))
                    {
						int index;
					    // An accepted environment response is added to FCachedOCSPResponses once
					    // (IndexOf prevents duplicates), so a later call finds it in the cached
					    // loop above.
					    index = FCachedOCSPResponses.IndexOf(OCSPResponse);
					    if (index < 0)
					    {
					        index = FCachedOCSPResponses.Count;
					        FCachedOCSPResponses.Add(OCSPResponse);
					    }

   						var tmp2 = FCachedOCSPResponses[index];
						// The source is set only when it is still psNone, so an earlier
						// classification is kept.
						if (tmp2.Source == TSBPKISource.psNone)
						{
							tmp2.Source = TSBPKISource.psAutomaticOCSPClient;
						}

						var tmp3 = tmp2;

	                    Result = tmp3;
                        return Result;
                    }
                }
            }
            finally
            {
				__Global.GetEnvKnownOCSPs().EndRead();
            }

		}

		// Expired entries are purged before the lock is taken and the search begins.
		OCSPResponseCache().PurgeExpired();

        ArrayList storages;
        storages = new ArrayList();
		// The write lock covers both the lookup and the acceptance checks, and is released in the
		// finally block.
		OCSPResponseCache().BeginWrite();
		try
        {

            OCSPResponseCache().FindMatchingOCSPs(searchContext.Certificate, searchContext.CACertificate, storages);

            for (i = 0; i <= storages.Count - 1; i++)
            {
                OCSPResponse = storages[i] as TElOCSPResponse;
                // Unlike the earlier sources, the final argument here is true.
                if (IsCachedOcspAccepted(ref searchContext, OCSPResponse, TSBPKISource.psAutomaticOCSPClient, true))
                {
                    // When FindResponse returns a negative position, the freshness test is skipped
                    // and the response is accepted as it is.
                    var pos = OCSPResponse.FindResponse(searchContext.Certificate, searchContext.CACertificate);
                    // Freshness is judged from the time the response entered the cache, the
                    // entry's NextUpdate, the validation start time, and the configured maximum
                    // age and age ratio.
                    if ((pos < 0) || this.IsCachedRevocationInfoFresh(OCSPResponseCache().GetCachedTime(OCSPResponse), OCSPResponse[pos].NextUpdate,
                        ValidationStartTime, FCachedOCSPResponseMaxAge, FCachedOCSPResponseMaxAgeRatio, "OCSP response"))
                    {

                        int index;
                        index = FCachedOCSPResponses.IndexOf(OCSPResponse);
                        if (index < 0)
                        {
                            index = FCachedOCSPResponses.Count;
                            FCachedOCSPResponses.Add(OCSPResponse);
                        }

                        // As with environment responses, the accepted response is registered in
                        // FCachedOCSPResponses and given psAutomaticOCSPClient if it had no
                        // source.
                        var tmp2 = FCachedOCSPResponses[index];
						if (tmp2.Source == TSBPKISource.psNone)
						{
							tmp2.Source = TSBPKISource.psAutomaticOCSPClient;
						}

						var tmp3 = tmp2;

                        Result = tmp3;
                        return Result;
                    }
                }
            }
        }
		finally
		{
			// The temporary result list is freed after the lock is released, on both the return
			// and the fall-through paths.
			OCSPResponseCache().EndWrite();
			object storagesObject = storages;
			FreeAndNil(ref storagesObject);
			storages = (ArrayList)storagesObject;
		}

		// Reached only when no source produced an accepted response, so Result is null here.
		return Result;
	}

	// creates a fictional CDP extension containing just one DP, built from the certificate's issuer RDN and
	// issuer alt name (if present)
	protected internal void SetupImplicitDP(TElX509Certificate Certificate, TElDistributionPoint DP)
	{
		DP.Included = 1;
		// Clearing first means names from an earlier use of DP are not carried over; slot 0 always
		// holds the issuer directory name.
		DP.Name.Clear();
		DP.Name.Add();
		DP.Name[0].NameType = TSBGeneralName.gnDirectoryName;
		DP.Name[0].DirectoryName.Assign(Certificate.IssuerRDN);
		// This bit of Extensions.Included gates reading IssuerAlternativeName; without it the DP
		// has only the directory name.
		if ((Certificate.Extensions.Included & 128) == 128)
		{
			for (int i = 0; i <= Certificate.Extensions.IssuerAlternativeName.Content.Count - 1; i++)
			{
				DP.Name.Add();
				// Alternative names go to index i + 1 because index 0 is the directory name.
				DP.Name[i + 1].Assign(Certificate.Extensions.IssuerAlternativeName.Content[i]);
			}
		}

	}


	/// <summary>
	/// Adds the CRLs found for each distribution point to Storage, and records each CRL's cache
	/// time at the same index in CertifiedTimes. Result is set to the access point before each
	/// download and cleared when that download yields no CRL; cache hits leave it untouched.
	/// </summary>
	protected internal string RetrieveCRLs(TElX509Certificate Certificate, TElX509Certificate CACertificate, TElCRLDistributionPointsExtension DistributionPoints,
	  TSBCRLType CRLType, TElCustomCRLStorage Storage,
	  DateTime ValidityMoment, DateTime ValidationStartTime, ArrayList ValidationStack, ref DateTime[] CertifiedTimes, ref int Reason)
	{
		string Result;
		TElCustomCRLRetriever Retriever;
		TElDistributionPoint DP, DefaultDP;
		TElGeneralName Name;

		int i, DPCount, DefDPRes;

		Result = "";
		string AccessPoint = null;

		TElCustomCRLStorage missingCRLs = null;

		// Holds Reason as it was before an unusable delta distribution point was processed, so the
		// flags raised while trying that point can be dropped afterwards.
		int OrigReason = 0;
		bool OwnsRetrievedCRL = false;
		TElAbstractCRL CRL = null;
		TElGeneralNames Names;

		DateTime CachedTime;

		// Becomes true once a CRL is obtained or a delta point is found unusable; after that the
		// implicit distribution point is no longer tried.
		bool LowActivityMode = false;

		object freedObject;

		CrlRetrievalContext retrievalContext = default(CrlRetrievalContext);
		retrievalContext.Validator = this;
		retrievalContext.ValidationStartTime = ValidationStartTime;
		retrievalContext.Certificate = Certificate;

		missingCRLs = new TElMemoryCRLStorage();

		DefaultDP = new TElDistributionPoint();

		try
		{
            TElCustomCRLRetriever origRetriever = null;
            try
            {
                if (IsAlive(DistributionPoints)) DPCount = DistributionPoints.Count;
                else DPCount = 0;
                // The implicit point applies only to complete CRLs when name lookup is enabled. It
                // adds one extra pass: with 2 real points, i runs 0..2 and pass 2 uses DefaultDP.
                if ((CRLType == TSBCRLType.crtComplete) && FLookupCRLByNameIfDPNotPresent)
                {
                    SetupImplicitDP(retrievalContext.Certificate, DefaultDP);
                    DefDPRes = 1;
                }
                else DefDPRes = 0;
                for (i = 0; i <= (DPCount - 1 + DefDPRes); i++)
                {
                    GetDefaultLogger().AddLogEntry("Processing distribution point #" + IntToStr(i + 1));
                    // Real points are always processed; the extra implicit pass breaks out when
                    // LowActivityMode is already set.
                    if (i < DPCount) DP = DistributionPoints[i];
                    else if (!LowActivityMode)
                    {
                        DP = DefaultDP;
                    }
                    else break;
                    if (IsAlive(DP))
                    {
                        // The point's own name list is preferred, with CRLIssuer as the fallback;
                        // a point with neither is logged as unsupported.
                        if (IsAlive(DP.Name) && (DP.Name.Count > 0)) Names = DP.Name;
                        else if (IsAlive(DP.CRLIssuer) && (DP.CRLIssuer.Count > 0)) Names = DP.CRLIssuer;
                        else Names = null;
                        if (IsAlive(Names))
                        {
                            bool crlRetrieved = false;
                            bool deltaCRLUnusable = false;
                            int j = 0;

                            if ( CRLType == TSBCRLType.crtDelta)
                            {
                                // Delta CRLs are first gathered by CollectMatchingCrls; a true
                                // result switches to LowActivityMode and saves Reason for
                                // restoring later.
                                deltaCRLUnusable = CollectMatchingCrls(ref retrievalContext, DP, CRLType, Storage, ValidityMoment, ref CertifiedTimes);
                                if (deltaCRLUnusable)
                                {
                                    LowActivityMode = true;
                                    OrigReason = Reason;
                                }
                            }

                            // Names are tried in order until one yields a CRL.
                            while (!crlRetrieved && j < Names.Count)
                            {
                                Name = Names[j];
                                if (IsAlive(Name))
                                {
                                    CachedTime = EmptyDateTime();
                                    // no delta CRL cache search here
                                    if (CRLType == TSBCRLType.crtDelta)
                                    {
                                        CRL = null;
                                    }
                                    else
                                    {                                    
                                        GetDefaultLogger().AddLogEntry("Looking for the CRL in the cache");
                                        CRL = FindMatchingCRL(retrievalContext.Certificate, DP, ValidityMoment, retrievalContext.ValidationStartTime, CRLType, ref CachedTime);
                                    }
                                    // A cached CRL is used only if its NextUpdate is not before
                                    // ValidityMoment; otherwise, and always for delta CRLs, a
                                    // download is attempted.
                                    if (!IsAlive(CRL) || DateTimeCompare(CRL.NextUpdate, ValidityMoment) < 0)
                                    {
                                        // A URI is used as the access point as it is, and a
                                        // directory name becomes a comma-separated DN string; any
                                        // other name type gives an empty access point and is
                                        // skipped.
                                        switch (Name.NameType)
                                        {
                                            case TSBGeneralName.gnUniformResourceIdentifier:
                                            {
                                                AccessPoint = Name.UniformResourceIdentifier;
                                                break;
                                            }
                                            case TSBGeneralName.gnDirectoryName:
                                            {
                                                TElRDNConverter Converter = new TElRDNConverter();
                                              try
                                              {
                                              Converter.Separator = new String(',', 1);
                                              Converter.InsertSeparatorPrefix = false;
                                              AccessPoint = Converter.SaveToDNString(Name.DirectoryName);
                                              }
                                              finally
                                              {
                                                  freedObject = Converter;
                                                  FreeAndNil(ref freedObject);
                                                  Converter = (TElRDNConverter)freedObject;
                                              }
                                              break;
                                            }
                                            default:
                                            {
                                                AccessPoint = "";
                                                break;
                                            }
                                        }
                                        GetDefaultLogger().AddLogEntry("No suitable CRL found in the cache, using access point: " + AccessPoint);
                                        if (AccessPoint != "")
                                        {
                                            Result = AccessPoint;
                                            // The handler may swap or clear the retriever through
                                            // origRetriever. The finally block registers the
                                            // retriever obtained from GetCrlRetriever, not the
                                            // replacement.
                                            Retriever = GetCrlRetriever(ref retrievalContext, Name.NameType, AccessPoint);
                                            try
                                            {
                                                origRetriever = Retriever;
                                                TriggerBeforeCRLRetrieverUse(retrievalContext.Certificate, CACertificate, Name.NameType, AccessPoint, ref origRetriever);
                                                if (IsAlive(origRetriever))
                                                {
                                                    GetDefaultLogger().AddLogEntry("Retrieving CRL from " + AccessPoint);
                                                    try
                                                    {
                                                        // The validation stack is exposed through
                                                        // FCurrentValidationStack only for the duration of
                                                        // GetCRL.
                                                        FCurrentValidationStack = ValidationStack;
                                                        try
                                                        {
                                                            CRL = origRetriever.GetCRL(retrievalContext.Certificate, CACertificate,
                                                                Name.NameType, AccessPoint);
                                                            if (IsAlive(CRL))
                                                            {
                                                                GetDefaultLogger().AddLogEntry("CRL retrieved");
                                                                // A downloaded CRL of the wrong type, or one whose
                                                                // NextUpdate is before ValidityMoment, is freed and
                                                                // treated as not obtained.
                                                                if (CRL.CRLType != CRLType)
                                                                {
                                                                    GetDefaultLogger().AddLogEntry("Retrieved CRL type does not match the expected type: CRL will be rejected");
                                                                    freedObject = CRL;
                                                                    FreeAndNil(ref freedObject);
                                                                    CRL = (TElAbstractCRL)freedObject;
                                                                }
                                                                else if ( DateTimeCompare(CRL.NextUpdate, ValidityMoment) < 0 )
                                                                {
                                                                    GetDefaultLogger().AddLogEntry("CRL's next update is before the validation moment (CRL is effectively expired): CRL will be rejected");
                                                                    freedObject = CRL;
                                                                    FreeAndNil(ref freedObject);
                                                                    CRL = (TElAbstractCRL)freedObject;
                                                                }
                                                            }

                                                            // Ownership is recorded only when the downloaded CRL
                                                            // passed both checks; the local instance is freed
                                                            // after it has been handed to the cache and to
                                                            // Storage.
                                                            OwnsRetrievedCRL = IsAlive(CRL);
                                                        }
                                                        finally
                                                        {
                                                            FCurrentValidationStack = null;
                                                        }
                                                    }
                                                    catch(Exception E)
                                                    {
                                                    // When DefaultExceptionHandler returns true the
                                                    // exception propagates. Otherwise the failure raises
                                                    // error 1003, sets bit 128 in Reason, and the next
                                                    // name is tried.
                                                    if (DefaultExceptionHandler(E, InternalObjectID))
                                                    throw;
                                                        GetDefaultLogger().AddLogEntry("Failed to retrieve CRL from " + AccessPoint + ": " + E.Message);
                                                        CRL = null;
                                                        TriggerCRLError(retrievalContext.Certificate, AccessPoint, origRetriever, 1003);
                                                        Reason = Reason | 128;

                                                    }
                                                }
                                                else
                                                {
                                                    if (FOfflineMode)
                                                        GetDefaultLogger().AddLogEntry("Access point type not supported/disabled, offline mode is enabled");
                                                    else
                                                        GetDefaultLogger().AddLogEntry("Access point type not supported/disabled, no suitable CRL retrievers found for " +
                                                        AccessPoint);
                                                    //no CRL retriever found
                                                    CRL = null;
                                                    // With no usable retriever, error 1002 is reported
                                                    // and bit 128 is set in Reason.
                                                    TriggerCRLError(retrievalContext.Certificate, AccessPoint, null, 1002);
                                                    Reason = Reason | 128;
                                                }
                                            }
                                            finally
                                            {
                                                if (IsAlive(Retriever)) FCRLRetrievers.Add(Retriever);
                                            }
                                            if (IsAlive(CRL))
                                            {
                                                GetDefaultLogger().AddLogEntry("CRL obtained");
                                                // An obtained CRL goes to the shared CRL cache, with
                                                // its cached time refreshed, and then to Storage.
                                                // CertifiedTimes grows to match, storing CachedTime,
                                                // which is still empty for a download.
                                                TriggerCRLRetrieved(Certificate, CACertificate, Name.NameType, AccessPoint, CRL);
                                                FCRLManager.CRLCache.Add(CRL);
                                                FCRLManager.CRLCache.RefreshCachedTime(CRL);

                                                Storage.Add(CRL);
                                                SetLength(ref CertifiedTimes, Storage.Count);
                                                CertifiedTimes[Storage.Count - 1] = CachedTime;
                                                if (OwnsRetrievedCRL)
                                                {
                                                    freedObject = CRL;
                                                    FreeAndNil(ref freedObject);
                                                    CRL = (TElAbstractCRL)freedObject;
                                                    OwnsRetrievedCRL = false;
                                                }
                                                crlRetrieved = true;
                                                LowActivityMode = true;
                                                // Leaves the name loop; the outer loop still moves
                                                // on to the next distribution point.
                                                break;
                                            }
                                            // A download that produced no CRL clears Result again.
                                            Result = "";
                                        }
                                    }
                                    else
                                    {
                                        // A cache hit stores the cache time reported by
                                        // FindMatchingCRL as this CRL's certified time.
                                        GetDefaultLogger().AddLogEntry("CRL found in the cache");
                                        Storage.Add(CRL);
                                        SetLength(ref CertifiedTimes, Storage.Count);
                                        CertifiedTimes[Storage.Count - 1] = CachedTime;
                                        crlRetrieved = true;
                                        LowActivityMode = true;
                                        break;
                                    }
                                    j += 1;
                                }
                            }
                            if (deltaCRLUnusable)
                            {
                                // For an unusable delta point, the flags raised while trying its
                                // names are discarded.
                                Reason = OrigReason;
                            }
                            // Failure is fatal only for real points when the CRL check is
                            // mandatory; the implicit point never throws. The message names the
                            // last access point tried.
                            if ((!crlRetrieved && !deltaCRLUnusable && MandatoryCRLCheck) && (i < DPCount))
                            {
                                Result = "";
                                TriggerCRLError(retrievalContext.Certificate, "", null, 1004);
                                // return error
                                throw new EElValidationFailedInternalError(1004, "CRL Retrieval failed from " + AccessPoint);
                            }
                        }
                        else
                        {
                            GetDefaultLogger().AddLogEntry("Unsupported/disabled CRL source");
                        }
                    }
                }
                // If no complete CRL was found at all, the CRLNeeded event may supply some. Only
                // those of the requested type are kept, and CertifiedTimes is resized to match
                // Storage.
                if ((CRLType == TSBCRLType.crtComplete) && (Storage.Count == 0))
                {
                    missingCRLs.Clear();
                    TriggerCRLNeeded(retrievalContext.Certificate, CACertificate, ref missingCRLs);
                    for (i = 0; i <= missingCRLs.Count - 1; i++)
                    {
                        if (missingCRLs[i].CRLType == CRLType) Storage.Add(missingCRLs[i]);
                    }
                    SetLength(ref CertifiedTimes, Storage.Count);
                }
            }
            finally
            {
                // The event's temporary storage is freed on every path, including the exception
                // thrown for a mandatory failure.
                freedObject = missingCRLs;
                FreeAndNil(ref freedObject);
                missingCRLs = (TElCustomCRLStorage)freedObject;
            }

		}
		finally
		{
			// DefaultDP is freed in the outer finally, so it is released even when an exception is
			// thrown.
			freedObject = DefaultDP;
			FreeAndNil(ref freedObject);
			DefaultDP = (TElDistributionPoint)freedObject;
		}
		return Result;
	}

	/// <summary>
	/// Returns true when the response is signed by an authorised signer whose certificate is
	/// trusted or validates, and which passes the key-usage checks. The response stays on
	/// ValidationStack only for the duration of the call.
	/// </summary>
	protected internal bool ValidateOCSP(TElCustomCertStorage AdditionalCertificates, TElX509Certificate Certificate, TElX509Certificate CACertificate,
                                TElOCSPResponse Response, DateTime ValidityMoment, DateTime OCSPCertifiedTime,
	                            DateTime CACertifiedTime, DateTime LastValidityMoment, DateTime ValidationStartTime,
	                            ArrayList ValidationStack, ref int Reason)
	{
		bool Result = false;
		TElX509Certificate OCSPSigner;
		TSBCertificateValidity OCSPValidity = TSBCertificateValidity.cvInvalid;
		bool OCSPSignerIsTrusted = false;
		bool CheckTrusted = false;
		// Meeting the same response again means validation has looped. The loop is accepted only
		// when FIgnoreChainLoops is set, and bit 8192 is added to Reason in both cases.
		if (OCSPResponsePresentInStack(Response, ValidationStack))
		{
			GetDefaultLogger().AddLogEntry("OCSP response found on stack: chain loop detected, exiting");

			if (FIgnoreChainLoops)
			{
				GetDefaultLogger().AddLogEntry("Chain loop ignored, skipping validation");
				OCSPValidity = TSBCertificateValidity.cvOk;
				Result = true;
			}
			else
			{
				OCSPValidity = TSBCertificateValidity.cvChainUnvalidated;
			}

			Reason = Reason | 8192;
			return Result;
		}
		// The response is pushed so that nested validations can detect it; the finally block
		// removes it.
		ValidationStack.Add(Response);
		try
		{
			bool CARightsRedefinitionAllowed;

			TElX509Certificate additionalChainCert = null;

			// A response signed by the CA itself skips the key-usage checks, because
			// CARightsRedefinitionAllowed stays false.
			if (Response.IsSignerCertificate(CACertificate))
			{
				GetDefaultLogger().AddLogEntry("OCSP response is signed with the CA certificate");
				OCSPSigner = CACertificate;
				CARightsRedefinitionAllowed = false;
			}
			else
			{
				GetDefaultLogger().AddLogEntry("OCSP response is signed with a dedicated certificate");
				OCSPSigner = FindOCSPSigner(Response, ValidityMoment);

				if (IsAlive(OCSPSigner))
				{
					bool OCSPSignerNameMatches, OCSPSignerKeyIdMatches, signerIsInAuthCA;
					// A signer issued by the CA's subject counts as
					// authorised by name. Only when the names do not match are the key comparison
					// and the key identifier check tried.
					OCSPSignerNameMatches = CompareRDN(OCSPSigner.IssuerRDN, CACertificate.SubjectRDN);
					OCSPSignerKeyIdMatches = false;
					signerIsInAuthCA = false;

					if (!OCSPSignerNameMatches)
					{
						// The by-value CACertifiedTime is reset and then filled by FindCA, and
						// later feeds AdjustValidityMoment.
						CACertifiedTime = EmptyDateTime();
						additionalChainCert = FindCA(AdditionalCertificates, OCSPSigner, ValidityMoment, ValidationStack, ref CheckTrusted, ref CACertifiedTime);
						// The response's own certificates are searched only when it carries more
						// than one.
						if (!IsAlive(additionalChainCert) && (Response.Certificates.Count > 1))
						{
							additionalChainCert = FindCA(Response.Certificates, OCSPSigner, ValidityMoment, ValidationStack, ref CheckTrusted, ref CACertifiedTime);
						}
						// The signer counts as issued by the CA when the issuer found for it has
						// the same public key blob as CACertificate.
						if (IsAlive(additionalChainCert) && IsAlive(CACertificate))
						{
							byte[] keyBlobA;
							byte[] keyBlobB;
							additionalChainCert.GetPublicKeyBlob(out keyBlobA);
							CACertificate.GetPublicKeyBlob(out keyBlobB);
							signerIsInAuthCA = CompareMem(keyBlobA, keyBlobB);
							ReleaseArray(ref keyBlobA);
							ReleaseArray(ref keyBlobB);
						}

						if (!signerIsInAuthCA)
						{
							// As a last test, the signer's authority key identifier must equal the
							// CA's subject key identifier; each extension is read only if its
							// Included bit is set.
							OCSPSignerKeyIdMatches = ((OCSPSigner.Extensions.Included & 1) == 1) &&
								((CACertificate.Extensions.Included & 2) == 2) &&
								CompareContent(OCSPSigner.Extensions.AuthorityKeyIdentifier.Value, CACertificate.Extensions.SubjectKeyIdentifier.Value);
						}
					}

					if (!(OCSPSignerNameMatches || OCSPSignerKeyIdMatches || signerIsInAuthCA))
					{
						GetDefaultLogger().AddLogEntry("The credentials of the OCSP signing certificate are wrong and require explicit confirmation from user");

						bool OCSPSignerAuthorized = false;

						// With no matching name, key or key identifier, the event handler must set
						// OCSPSignerAuthorized to true; otherwise the signer is dropped and the
						// method returns false.
						TriggerOCSPResponseSignerValid(Certificate, CACertificate, Response, OCSPSigner, ref OCSPSignerAuthorized);

						if (!OCSPSignerAuthorized)
						{
							OCSPSigner = null;
						}
					}
				}
				CARightsRedefinitionAllowed = true;
			}
			if (IsAlive(OCSPSigner))
			{
				GetDefaultLogger().AddLogEntry("Checking OCSP response signature");
				// A signature that does not verify leaves Result false.
				if (Response.Validate(OCSPSigner) == TSBCMSSignatureValidity.csvValid)
				{
					GetDefaultLogger().AddLogEntry("OCSP signature is OK");
					// A signer is recorded once in FUsedCertificates and in the certificate cache.
					if (FUsedCertificates.IndexOf(OCSPSigner) < 0)
					{
						FUsedCertificates.Add(OCSPSigner, false, (SBCryptoProv.TElCustomCryptoProvider)null);
						CertificateCache().Add(OCSPSigner);
					}
					if (!CheckIfTrusted(OCSPSigner, ValidityMoment, ref OCSPSignerIsTrusted))
					{
						// Chain validation is skipped when the signer is already on the stack, or
						// when it carries ocsp-no-check and that extension is honoured.
						if (!CertificatePresentInStack(OCSPSigner, ValidationStack)
							&& (IgnoreOCSPNoCheckExtension || !HasOCSPNoCheckExtension(OCSPSigner, ValidityMoment)))
						{
							DateTime ValMoment;
							// The inner validity moment is ProducedAt when the moment is fixed.
							// Otherwise it is adjusted for client-supplied or automatically
							// fetched responses, or set to the start time for server-supplied or
							// unknown ones, but never earlier than ProducedAt. Example: start
							// 12:00 and ProducedAt 12:05 give 12:05.
							if (FFixedValidityMoment)
							{
								ValMoment = Response.ProducedAt;
							}
							else
							{
								if (!((Response.Source == TSBPKISource.psSuppliedByServer) || (Response.Source == TSBPKISource.psNone)))
								{
									ValMoment = AdjustValidityMoment(ValidityMoment, OCSPCertifiedTime,
										CACertifiedTime, LastValidityMoment);
								}
								else
								{
									ValMoment = ValidationStartTime;
									GetDefaultLogger().AddLogEntry("Using the validation start time for the inner validation (" +
										DateTimeToString(ValMoment) + ")");
								}
								if (DateTimeBefore(ValMoment, Response.ProducedAt))
								{
									ValMoment = Response.ProducedAt;
									GetDefaultLogger().AddLogEntry("Overriding validity moment with OCSP's ProduceAt time for the inner validation (" +
										DateTimeToString(ValMoment) + ")");
								}
							}

							GetDefaultLogger().AddLogEntry("Validating OCSP signer chain");
							int SignerReason;
							// SignerReason starts as a copy of Reason, so the signer chain's flags
							// can either replace Reason or be merged into it.
							SignerReason = Reason;
							try
							{
								// Without additional certificates only the response's own
								// certificates are offered. Otherwise both sets are copied into a
								// temporary storage that is freed afterwards.
								if (!IsAlive(AdditionalCertificates))
									InternalValidate(OCSPSigner, Response.Certificates, false, ValMoment, LastValidityMoment, ValidationStartTime,
										ValidationStack, ref OCSPValidity, ref SignerReason);
								else
								{
									TElCustomCertStorage total = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
									try
									{
										AdditionalCertificates.ExportTo(total);
										Response.Certificates.ExportTo(total);

										InternalValidate(OCSPSigner, total, false, ValMoment,
											LastValidityMoment, ValidationStartTime, ValidationStack, ref OCSPValidity, ref SignerReason);
									}
									finally
									{
										object totalObject = total;
										FreeAndNil(ref totalObject);
										total = (TElCustomCertStorage)totalObject;
									}
                                }

							}
							finally
							{
								// When ocsp-no-check is ignored but present, a failed signer
								// validation is turned into cvOk and its flags are ORed in;
								// otherwise Reason takes SignerReason as it stands.
								if (IgnoreOCSPNoCheckExtension && HasOCSPNoCheckExtension(OCSPSigner, ValidityMoment))
								{
									if (OCSPValidity != TSBCertificateValidity.cvOk)
									{
										OCSPValidity = TSBCertificateValidity.cvOk;
										GetDefaultLogger().AddLogEntry("OCSP signing certificate has ocsp-no-check extension, skipped an invalid validity");
									}

									Reason = Reason | SignerReason;
								}
								else
								{
									Reason = SignerReason;
								}
							}
						}
						else
						{
							OCSPValidity = TSBCertificateValidity.cvOk;
							GetDefaultLogger().AddLogEntry("OCSP signing certificate is already present in the validation stack or has ocsp-no-check extension, skipping further processing");
						}

						Result = OCSPValidity == TSBCertificateValidity.cvOk;

						if (Result)
						{
							GetDefaultLogger().AddLogEntry("OCSP response validated successfully, just performing a couple of further policy checks");

							// For dedicated signers, a present KeyUsage must allow
							// digitalSignature or nonRepudiation, and a present ExtendedKeyUsage
							// must include OCSPSigning. A failure sets bit 1024, unless
							// FIgnoreRevocationKeyUsage is set.
							if (CARightsRedefinitionAllowed)
							{
								if ((OCSPSigner.Extensions.Included & 4) == 4)
								{
									if (!(OCSPSigner.Extensions.KeyUsage.DigitalSignature || OCSPSigner.Extensions.KeyUsage.NonRepudiation) && !FIgnoreRevocationKeyUsage)
									{
										OCSPValidity = TSBCertificateValidity.cvInvalid;
										Reason = Reason | 1024;
										Result = false;
									}
								}

								if ((OCSPSigner.Extensions.Included & 2048) == 2048)
								{
									if (!OCSPSigner.Extensions.ExtendedKeyUsage.OCSPSigning && !FIgnoreRevocationKeyUsage)
									{
										OCSPValidity = TSBCertificateValidity.cvInvalid;
										Reason = Reason | 1024;
										Result = false;
									}
								}
							}

							if (!Result)
							{
								GetDefaultLogger().AddLogEntry("Policy checks failed");
							}
						}
					}
					else
					{
						// A trusted signer needs no chain validation or key-usage checks.
						GetDefaultLogger().AddLogEntry("OCSP response signed by a trusted certificate, skipping further validation");
						Result = true;
					}
				}
			}
		}
		finally
		{
			// The response is popped on every exit path, including exceptions from the nested
			// validation.
			ValidationStack.Remove(Response);
		}
		return Result;
	}

}
}
