/*
 * Static helpers for certificate revocation checking and chain validation. They select CRLs, check
 * whether a delta CRL fits a complete one, read a certificate's revocation entry, and decide
 * whether a stored OCSP response is acceptable. They also test CA constraints, merge validity
 * results and load certificates from a system store. CRL gathering runs CollectMatchingCrls →
 * AddMatchingCrls → AddCrlIfValid, each appending to a target storage while a parallel
 * CertifiedTimes array grows with it. The Retrieve helpers record the storage count before
 * fetching and then look only at entries added after it. Small context structs, passed by ref,
 * carry the validator, the certificate and the moments.
 */
using System;
using SBB = SBBaseClasses;
using SBL = SBLists;
using SBC = SBCustomCertStorage;
using SBR = SBRDN;
using SBX = SBX509;
using SBU = SBUtils;
using SBBuf = SBBufferUtils;
using SBD = SBDateUtils;
using SBCRLStor = SBCRLStorage;
using SBCrl = SBCRL;
using SBPKI = SBPKICommon;
using SBOCSPCli = SBOCSPClient;
using SBCrypt = SBCryptoProv;

#pragma warning disable CS1591

namespace SBCertValidator {

public partial class TElX509CertificateValidator : SBB.TSBControlBase {

	/// <summary>
	/// Records a CRL as used exactly once: if the same CRL is already in FUsedCRLs, neither that
	/// list nor the manager's CRL cache gets a second copy.
	/// </summary>
	static internal void
	AddUsedCrl(ref TElX509CertificateValidator.CrlValidationContext context, SBCrl.TElAbstractCRL Crl)
	{
		if (context.Validator.FUsedCRLs.IndexOf(Crl) < 0)
		{
			context.Validator.FUsedCRLs.Add(Crl);
			context.Validator.FCRLManager.CRLCache.Add(Crl);
		}
	}

    static internal bool 
	HasExtension(ref TElX509CertificateValidator.CrlValidationContext context, SBCrl.TElAbstractCRL CRL, int AExtension) {
		bool result = false;

		// All bits of AExtension must be set in Included, so for the single-bit masks used here
		// this is a plain bit test; a mask of 0 would always return true.
		result = (CRL.Extensions.Included & AExtension) == AExtension;
		return result;
	}

    static internal bool 
	MatchIssuingDistributionPoints(ref TElX509CertificateValidator.CrlValidationContext context, SBCrl.TElAbstractCRL CRL1, SBCrl.TElAbstractCRL CRL2) {
		bool result = false;

		// Two CRLs can only pair when their issuer names compare equal; a mismatch returns false
		// before any extension is read.
		if (SBRDN.__Global.CompareRDN(CRL1.Issuer, CRL2.Issuer) == false)
		{
			return result;
		}

	    bool hasIdp1 = HasExtension(ref context, CRL1, 16);
	    bool hasIdp2 = HasExtension(ref context, CRL2, 16);

		// Both CRLs must either carry or lack the flag tested as 16. When both lack it they match
		// on issuer alone; when both carry it, the extension objects below must agree field by
		// field.
		if (hasIdp1 != hasIdp2)
		{
			return result;
		}

		if (false == hasIdp1)
		{
			result = true;
			return result;
		}

		SBCrl.TElIssuingDistributionPointCRLExtension idpe1 = CRL1.Extensions.IssuingDistributionPoint;
		SBCrl.TElIssuingDistributionPointCRLExtension idpe2 = CRL2.Extensions.IssuingDistributionPoint;

		// The flag can be set while the extension object is missing; that case is treated as no
		// match rather than dereferenced.
		if (idpe1 == null || idpe2 == null)
		{
			return result;
		}
		if ((idpe1.OnlySomeReasons != idpe2.OnlySomeReasons) ||
			(idpe1.OnlyContainsUserCerts != idpe2.OnlyContainsUserCerts) ||
			(idpe1.OnlyContainsCACerts != idpe2.OnlyContainsCACerts) ||
			(idpe1.OnlyContainsAttributeCerts != idpe2.OnlyContainsAttributeCerts) ||
			(idpe1.IndirectCRL != idpe2.IndirectCRL))
		{
			return result;
		}

		result = idpe1.DistributionPoint.Equals(idpe2.DistributionPoint);
		return result;
	}
	
	static internal bool
	MatchAuthorityKeyIdentifiers(ref TElX509CertificateValidator.CrlValidationContext context, SBCrl.TElAbstractCRL CompleteCRL, SBCrl.TElAbstractCRL DeltaCRL)
	{
		bool result = false;

		// Both CRLs must carry flag 1 and a non-empty KeyIdentifier; an absent or zero-length
		// identifier on either side gives false, not a match by default.
		if (false == HasExtension(ref context, CompleteCRL, 1) || 
			false == HasExtension(ref context, DeltaCRL, 1) || 
			CompleteCRL.Extensions.AuthorityKeyIdentifier.KeyIdentifier==null ||
			CompleteCRL.Extensions.AuthorityKeyIdentifier.KeyIdentifier.Length == 0 || 
			DeltaCRL.Extensions.AuthorityKeyIdentifier.KeyIdentifier==null ||
			DeltaCRL.Extensions.AuthorityKeyIdentifier.KeyIdentifier.Length == 0)
		{
			return result;
		}

		result = SBBuf.__Global.CompareContent(CompleteCRL.Extensions.AuthorityKeyIdentifier.KeyIdentifier, DeltaCRL.Extensions.AuthorityKeyIdentifier.KeyIdentifier);
		return result;
	}

	static internal bool 
	IsValidDeltaCrl(ref TElX509CertificateValidator.CrlValidationContext context, SBCrl.TElAbstractCRL CompleteCRL, SBCrl.TElAbstractCRL DeltaCRL) {
		bool result = false;
		
		// Any failed precondition rejects the pair: wrong CRL types, unmatched distribution points
		// or key identifiers, a missing flag 4 on either CRL or flag 8 on the delta, or an empty
		// number field.
		if (CompleteCRL.CRLType != SBCrl.TSBCRLType.crtComplete || 
			DeltaCRL.CRLType != SBCrl.TSBCRLType.crtDelta ||
			false == MatchIssuingDistributionPoints(ref context, CompleteCRL, DeltaCRL) ||
			false == MatchAuthorityKeyIdentifiers(ref context, CompleteCRL, DeltaCRL) ||
			false == HasExtension(ref context, CompleteCRL, 4) ||
			false == HasExtension(ref context, DeltaCRL, 4) ||
			false == HasExtension(ref context, DeltaCRL, 8) ||
			CompleteCRL.Extensions.CRLNumber.BinaryNumber==null ||
			CompleteCRL.Extensions.CRLNumber.BinaryNumber.Length == 0 ||
			DeltaCRL.Extensions.CRLNumber.BinaryNumber==null ||
			DeltaCRL.Extensions.CRLNumber.BinaryNumber.Length == 0 ||
			DeltaCRL.Extensions.DeltaCRLIndicator.BinaryNumber==null ||
			DeltaCRL.Extensions.DeltaCRLIndicator.BinaryNumber.Length == 0)
		{
			return result;
		}

		// The complete CRL's number must be at least the delta's indicator and below the delta's
		// own number. Example: complete 10, indicator 8, delta number 12 gives 10≥8 and 10<12, so
		// valid; a complete CRL numbered 7 fails the first test.
		result = (SBCrl.__Global.CompareCRLNumbers(CompleteCRL.Extensions.CRLNumber.BinaryNumber, DeltaCRL.Extensions.DeltaCRLIndicator.BinaryNumber) >= 0) &&
			(SBCrl.__Global.CompareCRLNumbers(CompleteCRL.Extensions.CRLNumber.BinaryNumber, DeltaCRL.Extensions.CRLNumber.BinaryNumber) < 0);
		return result;
	}
	
	static internal bool
	GetRevocationStatus(ref TElX509CertificateValidator.CrlValidationContext context, SBCrl.TElAbstractCRL CRL, 
		ref bool StatusKnown, ref bool Revoked, ref int ReasonFlag, ref DateTime RevocationDate)
	{
		bool result = false;

		// Defaults returned when no entry applies: ReasonFlag 1 and an empty date. StatusKnown and
		// Revoked are left untouched in that case, so callers must initialise them.
		ReasonFlag = 1;
		RevocationDate = SBDateUtils.__Global.EmptyDateTime();

		SBCrl.TElRevocationItem item = CRL.GetCertItem(context.Certificate);
		try
		{
			// An entry counts when the validity moment is empty, or when the revocation date is
			// not after the moment. A revocation dated after the moment is ignored and result
			// stays false.
			if (SBU.__Global.IsAlive(item) && 
				(SBDateUtils.__Global.IsEmptyDateTime(context.ValidityMoment) ||
				!SBD.__Global.DateTimeAfter(item.RevocationDate, context.ValidityMoment))
				)
			{
				StatusKnown = true;
				Revoked = true;
				RevocationDate = item.RevocationDate;
				// When item flag 1 is set, the entry is not treated as revoking if RemoveFromCRL
				// is set or Reason equals 256. StatusKnown still becomes true, and ReasonFlag
				// keeps its default.
				if ((item.Extensions.Included & 1) == 1)
				{
					Revoked = !item.Extensions.ReasonCode.RemoveFromCRL && 
						item.Extensions.ReasonCode.Reason != 256;
					if (Revoked)
					{
						ReasonFlag = item.Extensions.ReasonCode.Reason;
					}
				}

				
				// True means the CRL held an entry for the certificate that applied at the moment,
				// even if the reason code then cleared Revoked.
				result = true;
			}
		}
		finally
		{
			// The item returned by GetCertItem is released here on every path, including when
			// reading its extensions throws.
			object itemObj = item;
			SBU.__Global.FreeAndNil(ref itemObj);
			item = (SBCrl.TElRevocationItem) itemObj;
		}

		return result;
	}
	
	static internal bool
	ContainsCrlOfType(ref TElX509CertificateValidator.CrlValidationContext context, SBCRLStor.TElCustomCRLStorage Storage, int StartIndex, SBCrl.TSBCRLType CRLType)
	{
		bool result = false;

		int I;

		// A negative start is clamped to 0. Callers pass the storage count taken before a
		// retrieval, so only CRLs appended after it are checked. Example: count 3 before, two
		// added, so only indices 3 and 4 are scanned.
		if (StartIndex < 0)
		{
			StartIndex = 0;
		}

		for (int __I = StartIndex, __stop = Storage.Count - 1; __I <= __stop; __I++)
		{
			I = __I;
			if (Storage[I].CRLType == CRLType)
			{
				result = true;
				return result;
			}
		}

		return result;
	}

	static internal bool
	RetrieveCompleteCrls(ref TElX509CertificateValidator.CrlValidationContext context, SBCRLStor.TElCustomCRLStorage Storage, ref System.DateTime [] CertifiedTimes,
		ref string CRLSource, ref int Reason)
	{
		bool result = false;

		// The count is captured before RetrieveCRLs so the result reflects only complete CRLs this
		// call added, not ones already present in Storage.
		int CSCount = Storage.Count;
		CRLSource = context.Validator.RetrieveCRLs(context.Certificate, context.CACertificate, context.Certificate.Extensions.CRLDistributionPoints, 
			SBCrl.TSBCRLType.crtComplete, Storage, context.ValidityMoment, context.ValidationStartTime, context.ValidationStack, 
			ref CertifiedTimes, ref Reason);

		result = ContainsCrlOfType(ref context, Storage, CSCount, SBCrl.TSBCRLType.crtComplete);
		return result;
	}

	static internal bool
	RetrieveDeltaCrls(ref TElX509CertificateValidator.CrlValidationContext context, SBCRLStor.TElCustomCRLStorage Storage, bool IncludeCertificateFreshestCRL, 
	    bool IncludeCompleteFreshestCRLs, ref System.DateTime [] CertifiedTimes, ref int Reason)
	{
		bool result = false;

	    int CSCount = Storage.Count;

	    // The certificate's own FreshestCRL locations are fetched only when requested and when the
	    // certificate has Extensions with flag 67108864 set.
	    if (IncludeCertificateFreshestCRL && SBU.__Global.IsAlive(context.Certificate.Extensions) &&
			(context.Certificate.Extensions.Included & 67108864) == 67108864)
		{
			context.Validator.RetrieveCRLs(context.Certificate, context.CACertificate, context.Certificate.Extensions.FreshestCRL, 
				SBCrl.TSBCRLType.crtDelta, Storage, context.ValidityMoment, context.ValidationStartTime, 
				context.ValidationStack, ref CertifiedTimes, ref Reason);
		}

	    int stop;
	    if (IncludeCompleteFreshestCRLs)
		{
			// stop is fixed before the loop, so CRLs appended by RetrieveCRLs inside it are not
			// revisited. Each complete CRL carrying flag 32 has its own FreshestCRL locations
			// fetched as delta CRLs.
			stop = Storage.Count - 1;
			for (int I = 0; I <= stop; I++)
			{
				if (Storage[I].CRLType == SBCrl.TSBCRLType.crtComplete && HasExtension(ref context, Storage[I], 32))
				{
					context.Validator.RetrieveCRLs(context.Certificate, context.CACertificate, Storage[I].Extensions.FreshestCRL, SBCrl.TSBCRLType.crtDelta, 
						Storage, context.ValidityMoment, context.ValidationStartTime, context.ValidationStack, ref CertifiedTimes, ref Reason);
				}
			}
		}

		// As with complete CRLs, only deltas appended after CSCount make this true.
		result = ContainsCrlOfType(ref context, Storage, CSCount, SBCrl.TSBCRLType.crtDelta);
		return result;
	}

	static internal bool
	TryRetrieveCompleteCrls(ref TElX509CertificateValidator.CrlValidationContext context, SBCRLStor.TElCustomCRLStorage Storage,
		ref System.DateTime [] CertifiedTimes, ref string CRLSource, ref int Reason, ref bool RetrievalFailed)
	{
		// Reason is saved so a failed or empty retrieval leaves the caller's value as it was.
		// RetrievalFailed separates an exception from "nothing found".
		RetrievalFailed = false;
		int SaveReason = Reason;
		bool result;

		try
		{
			result = RetrieveCompleteCrls(ref context, Storage, ref CertifiedTimes, ref CRLSource, ref Reason);
			if (!result)
			{
				Reason = SaveReason;
			}
		}
		catch (SBCertValidator.EElValidationFailedInternalError E)
		{
			RetrievalFailed = true;
			result = false;
			Reason = SaveReason;
			context.Validator.GetDefaultLogger().AddLogEntry("There was a problem with retrieving complete CRLs: " + E.Message);
		}

		return result;
	}
	
	static internal bool 
	TryRetrieveDeltaCrls(ref TElX509CertificateValidator.CrlValidationContext context, SBCRLStor.TElCustomCRLStorage Storage, bool IncludeCertificateFreshestCRL, bool IncludeCompleteFreshestCRLs,
		ref System.DateTime [] CertifiedTimes, ref int Reason, ref bool RetrievalFailed) {
		// Same contract as TryRetrieveCompleteCrls: Reason is restored unless deltas were added,
		// and RetrievalFailed is set only when the internal error is caught.
		RetrievalFailed = false;
		int SaveReason = Reason;
		bool result;

		try
		{
			result = RetrieveDeltaCrls(ref context, Storage, IncludeCertificateFreshestCRL, IncludeCompleteFreshestCRLs, ref CertifiedTimes, ref Reason);
			if (!result)
			{
				Reason = SaveReason;
			}
		}
		catch (SBCertValidator.EElValidationFailedInternalError E)
		{
			RetrievalFailed = true;
			result = false;
			Reason = SaveReason;
			context.Validator.GetDefaultLogger().AddLogEntry("There was a problem with retrieving delta CRLs: " + E.Message);
		}

		return result;
	}
    
	static internal bool    
	IsCachedOcspAccepted(ref TElX509CertificateValidator.OcspSearchContext context, SBOCSPCli.TElOCSPResponse Response, short DefaultStorageSource, bool UseOverlapTime = false) {
		bool result = false;

		SBX.TElX509Certificate OCSPSigner = null;
		SBOCSPCli.TElOCSPSingleResponse resp = null;

		string SourceStr;
		DateTime ThisUpdate, NextUpdate;

		// A response holding no entry for this certificate/CA pair leaves resp null, and the
		// method returns false without logging.
		int i = Response.FindResponse(context.Certificate, context.CACertificate);
		if (i != -1)
		{
			resp = Response[i];
		}
		else
		{
			resp = null;
		}

		if (SBU.__Global.IsAlive(resp))
		{
			// If the CA signed the response directly it is the signer; otherwise the validator
			// looks for a signing certificate valid at the moment. No signer found means
			// rejection.
			if ( Response.IsSignerCertificate(context.CACertificate)				
			    )
			{
				OCSPSigner = context.CACertificate;
			}
			else
			{
				OCSPSigner = context.Validator.FindOCSPSigner(Response, context.ValidityMoment);
			}

			if (!SBU.__Global.IsAlive(OCSPSigner))
			{
				return result;
			}

			// A signer other than the CA must be issued by the CA (issuer name equals CA subject),
			// unless FIgnoreBadOCSPChains is set. It must also carry flag 2048 with OCSPSigning,
			// and list exactly one usage unless bad chains are ignored.
			if (!SBU.__Global.IsAlive(context.CACertificate) || 
			    (!object.ReferenceEquals(context.CACertificate, OCSPSigner) && 
			    !context.CACertificate.Equals(OCSPSigner))
			    ) 
			{
				if (!(((SBU.__Global.IsAlive(context.CACertificate) && 
					SBR.__Global.CompareRDN(OCSPSigner.IssuerRDN, context.CACertificate.SubjectRDN)) ||
					context.Validator.FIgnoreBadOCSPChains) &&
					(OCSPSigner.Extensions.Included & 2048) == 2048 && 
					OCSPSigner.Extensions.ExtendedKeyUsage.OCSPSigning &&
					(OCSPSigner.Extensions.ExtendedKeyUsage.TotalUsageCount == 1 || context.Validator.FIgnoreBadOCSPChains)))
				{
					return result;
				}
			}

			NextUpdate = resp.NextUpdate;
			
			// With overlap enabled, NextUpdate is pulled earlier by CachedOCSPResponseOverlapTime
			// seconds. A cached response then stops being accepted before its own expiry; an
			// open-ended NextUpdate is not shifted.
			if (UseOverlapTime && context.Validator.CachedOCSPResponseOverlapTime > 0 && 
				!SBD.__Global.IsEmptyDateTime(NextUpdate))
			{
				NextUpdate = SBD.__Global.DateTimeAddSeconds(NextUpdate, (- context.Validator.CachedOCSPResponseOverlapTime));
			}
			
			ThisUpdate = resp.ThisUpdate;

			// Three ways to accept a response. ThisUpdate is later than the moment minus the grace
			// period; or the moment lies in [ThisUpdate, NextUpdate]; or NextUpdate is empty and
			// the moment lies within grace seconds after ThisUpdate. Example: grace 60, moment
			// 12:00:00, ThisUpdate 11:59:30 is after 11:59:00, so accepted.
			if (SBD.__Global.DateTimeCompare(ThisUpdate, SBD.__Global.DateTimeAddSeconds(context.ValidityMoment, (- context.Validator.FRevocationMomentGracePeriod))) > 0 || 
				(!SBD.__Global.IsEmptyDateTime(NextUpdate) && SBD.__Global.DateTimeCompare(context.ValidityMoment, ThisUpdate) >= 0 &&
				SBD.__Global.DateTimeCompare(context.ValidityMoment, NextUpdate) <= 0) ||
				(SBD.__Global.IsEmptyDateTime(NextUpdate) && SBD.__Global.DateTimeCompare(context.ValidityMoment, ThisUpdate) >= 0 && 
				SBD.__Global.DateTimeCompare(context.ValidityMoment, SBD.__Global.DateTimeAddSeconds(ThisUpdate, context.Validator.FRevocationMomentGracePeriod)) <= 0))
			{
				result = true;
				return result;
			}
			else
			{
				if (SBD.__Global.IsEmptyDateTime(NextUpdate))
				{
					SourceStr = "open ended";
				}
				else
				{
					SourceStr = "next update: " + SBD.__Global.DateTimeToString(NextUpdate);
				}
				// The source shown in the log is the response's own source, or else
				// DefaultStorageSource; when both are 0 no source is appended.
				if (Response.Source != 0)
				{
					SourceStr = SourceStr + ", source: " + SBCertValidator.__Global.PKISourceToString(Response.Source);
				}
				else if (DefaultStorageSource != 0)
				{
					SourceStr = SourceStr + ", source: " + SBCertValidator.__Global.PKISourceToString(DefaultStorageSource);
				}

				if (context.LogRejectedOCSPs)
				{
					context.Validator.GetDefaultLogger().AddLogEntry("Rejected matching OCSP response found in local storage (this update: " + 
						SBD.__Global.DateTimeToString(ThisUpdate) + ", " + SourceStr + ")");
				}
			}
		}

		return result;
	}
	
	static internal SBCertRetriever.TElCustomCRLRetriever
	GetCrlRetriever(ref TElX509CertificateValidator.CrlRetrievalContext context, SBX509Ext.TSBGeneralName NameType, string Location)
	{
		SBCertRetriever.TElCustomCRLRetriever Result = null;

		// In offline mode no retriever is returned, and neither the registered list nor the
		// manager is consulted.
		if (context.Validator.FOfflineMode)
		{
			return Result;
		}

		int I;
		for (int __I = 0, __stop = context.Validator.FCRLRetrievers.Count - 1; __I <= __stop; __I++)
		{
			I = __I;
			// The first registered retriever that supports the name type and location is taken and
			// removed from FCRLRetrievers, so it cannot be handed out again from this list.
			if ((context.Validator.FCRLRetrievers[I] as SBCertRetriever.TElCustomCRLRetriever).Supports(NameType, Location))
			{
				Result = context.Validator.FCRLRetrievers[I] as SBCertRetriever.TElCustomCRLRetriever;

				context.Validator.FCRLRetrievers.RemoveAt(I);
				break;
			}
		}

		// When no registered retriever matched, the CRL manager is asked for one; its result,
		// possibly null, is returned as is.
		if (!SBU.__Global.IsAlive(Result))
		{
			Result = context.Validator.FCRLManager.FindCRLRetriever(NameType, Location, context.Validator);
		}


		return Result;
	}

	static internal bool
	AddMatchingCrls(ref TElX509CertificateValidator.CrlRetrievalContext context, SBX509Ext.TElDistributionPoint DistributionPoint,
	    SBCRLStor.TElCustomCRLStorage SourceStorage, SBCrl.TSBCRLType CRLType,
		DateTime ValidityMoment, DateTime CertifiedTime, short Source, bool CacheLocally,
		bool SourceLocked, bool EnforceCachedTime, SBCRLStor.TElCustomCRLStorage Storage,
		ref DateTime [] CertifiedTimes)
	{
		TElX509CertificateValidator.CrlStorageRequest SearchRec = new TElX509CertificateValidator.CrlStorageRequest();

		SearchRec.CRLType = CRLType;
		SearchRec.ValidityMoment = ValidityMoment;
		SearchRec.EnforceCachedTime = EnforceCachedTime;
		SearchRec.CacheLocally = CacheLocally;
		SearchRec.Source = Source;
		SearchRec.Storage = Storage;
		// The request is a struct copy, and AddCrlIfValid may reallocate its CertifiedTimes
		// through SetLength. The array is therefore copied back to the caller in the outer
		// finally, even on early return or exception.
		SearchRec.CertifiedTimes = CertifiedTimes;
		SearchRec.CertifiedTime = CertifiedTime;

		bool result = false;

		try {
			// A null source storage yields false, though the finally block still writes
			// CertifiedTimes back.
			if (!SBU.__Global.IsAlive(SourceStorage)) 
				return result;

			// Delta CRLs are scanned across the whole source storage. SourceLocked means the
			// caller already holds the read lock, so it is neither taken nor released here.
			if (SearchRec.CRLType == SBCrl.TSBCRLType.crtDelta) {
				if (!SourceLocked)
					SourceStorage.BeginRead();

				try {
					for (int i = 0, __stop = SourceStorage.Count - 1; i <= __stop; i++) {
						SBCrl.TElAbstractCRL crl = SourceStorage[i];
						if (!SBU.__Global.IsAlive(crl))
							continue;

						if (AddCrlIfValid(ref context, ref SearchRec, crl))
							result = true;
					}
				} finally {
					if (!SourceLocked)
						SourceStorage.EndRead();
				}
            }
		    else {
		        // Complete CRLs are narrowed first by FindMatchingCRLs against the certificate and
		        // distribution point. The temporary list is freed once the matches are processed.
		        SBL.ArrayList ls = new SBL.ArrayList();
		        try {
		            SourceStorage.FindMatchingCRLs(context.Certificate, DistributionPoint, ls);

		            for (int i = 0, __stop = ls.Count - 1; i <= __stop; i++) {
		                if (AddCrlIfValid(ref context, ref SearchRec, ls[i] as SBCrl.TElAbstractCRL))
		                    result = true;
		            }
		        } finally {
		            object listObj = ls;
		            SBU.__Global.FreeAndNil(ref listObj);
		            ls = (SBL.ArrayList) listObj;
		        }
		    }
		} finally {
			CertifiedTimes = SearchRec.CertifiedTimes;
		}

		return result;
	}

	static internal bool 
	AddCrlIfValid(ref TElX509CertificateValidator.CrlRetrievalContext context, ref TElX509CertificateValidator.CrlStorageRequest request, SBCrl.TElAbstractCRL ACRL)
	{
		int i;
		bool UnknownExtensions = false;

		bool Result = false;

		if (!SBU.__Global.IsAlive(ACRL))
		{
			return Result;
		}

		if (ACRL.CRLType != request.CRLType)
		{
			return Result;
		}

		// The flag ends true only when none of the OtherCount extensions is marked critical. A
		// single critical one sets it false, and the CRL is rejected.
		UnknownExtensions = true;
		for (int __I = 0, __stop = ACRL.Extensions.OtherCount - 1; __I <= __stop; __I++)
		{
			i = __I;
			if (ACRL.Extensions[i].Critical)
			{
				UnknownExtensions = false;
				break;
			}
		}

		if (!UnknownExtensions)
		{
			return Result;
		}

		// The CRL must remain current at the requested moment: a NextUpdate earlier than
		// ValidityMoment rejects it.
		if (SBD.__Global.DateTimeCompare(ACRL.NextUpdate, request.ValidityMoment) >= 0)
		{
			if (request.EnforceCachedTime && !context.Validator.IsCachedRevocationInfoFresh(context.Validator.FCRLManager.CRLCache.GetCachedTime(ACRL), 
				ACRL.NextUpdate, context.ValidationStartTime, context.Validator.FCachedCRLMaxAge, context.Validator.FCachedCRLMaxAgeRatio, "CRL"))
			{
				// CRL (either cached or just downloaded) is already obsolete
				return Result;
			}

			// When caching locally, the instance already held in FCachedCRLs is reused if present;
			// otherwise this CRL is appended. A source of 0 on it is replaced by 4.
			if (request.CacheLocally)
			{
				i = context.Validator.FCachedCRLs.IndexOf(ACRL);
				if (i < 0)
				{
					i = context.Validator.FCachedCRLs.Count;
					context.Validator.FCachedCRLs.Add(ACRL);
				}
				ACRL = context.Validator.FCachedCRLs[i];
				if (ACRL.Source == 0)
				{
					ACRL.Source = 4;
				}
			}

			// A non-zero request source is merged with the CRL's existing source by
			// ChooseBestPKISource instead of overwriting it.
			if (request.Source != 0)
			{
				ACRL.Source = SBPKICommon.__Global.ChooseBestPKISource(ACRL.Source, request.Source);
			}

			// CertifiedTimes is kept index-aligned with Storage. Example: Storage had 2 CRLs, this
			// one makes 3, the array is resized to 3 and element 2 gets CertifiedTime. An already
			// stored CRL is not re-added, yet still returns true.
			if (request.Storage.IndexOf(ACRL) < 0)
			{
				request.Storage.Add(ACRL);
				SBU.__Global.SetLength(ref request.CertifiedTimes, request.Storage.Count);
				request.CertifiedTimes[request.Storage.Count - 1] = request.CertifiedTime;
			}

			Result = true;
		}

		return Result;
	}

	static internal bool 
	CollectMatchingCrls(ref TElX509CertificateValidator.CrlRetrievalContext context, SBX509Ext.TElDistributionPoint DistributionPoint, 
	    SBCrl.TSBCRLType CRLType, 
		SBCRLStor.TElCustomCRLStorage Storage, DateTime ValidityMoment, ref DateTime [] CertifiedTimes) {
		bool Result = false;

		// Expired CRLs are purged before any search so the cache cannot supply them.
		context.Validator.FCRLManager.PurgeExpiredCRLs();

		if (context.Validator.FCRLManager.CRLCache.Enabled) {
			context.Validator.FCRLManager.CRLCache.BeginRead();
			try {
				// The shared cache is searched under a read lock taken here, hence SourceLocked
				// true. The moment is moved forward by max(FCachedCRLOverlapTime, 0) seconds and
				// cached age is enforced. Example: overlap 300 and moment 10:00 require NextUpdate
				// at or after 10:05.
				if (AddMatchingCrls(ref context, DistributionPoint, context.Validator.FCRLManager.CRLCache, CRLType, 
					SBD.__Global.DateTimeAddSeconds(ValidityMoment, (int) SBU.__Global.Max(context.Validator.FCachedCRLOverlapTime, 0)),
					SBD.__Global.EmptyDateTime(), 0, true, true, true,
					Storage, ref CertifiedTimes))
				{
					Result = true;
				}
			} finally {
				context.Validator.FCRLManager.CRLCache.EndRead();
			}
		}

		// Without the shared cache, the validator's own cached and used CRL lists are searched at
		// the plain moment, with no age enforcement and no local caching.
		if (!context.Validator.FCRLManager.CRLCache.Enabled)
		{
			if (AddMatchingCrls(ref context, DistributionPoint, context.Validator.FCachedCRLs, CRLType, ValidityMoment, 
				SBD.__Global.EmptyDateTime(), 0, false, false, false,
				Storage, ref CertifiedTimes))
			{
				Result = true;
			}

			if (AddMatchingCrls(ref context, DistributionPoint, context.Validator.FUsedCRLs, CRLType, ValidityMoment, 
				SBD.__Global.EmptyDateTime(), 0, false, false, false,
				Storage, ref CertifiedTimes))
			{
				Result = true;
			}
		}

		int i;
		// Each user-supplied storage in FKnownCRLs is always searched, whatever the cache state.
		// Its certified time at the same index and source 3 are attached to the CRLs it supplies.
		for (int __I = 0, __stop = context.Validator.FKnownCRLs.Count - 1; __I <= __stop; __I++)
		{
			i = __I;
			if (AddMatchingCrls(ref context, DistributionPoint, context.Validator.FKnownCRLs[i] as SBCRLStor.TElCustomCRLStorage, 
				CRLType, ValidityMoment, context.Validator.FKnownCRLsCertifiedTime[i], 3, false, false, false,
				Storage, ref CertifiedTimes))
			{
				Result = true;
			}
		}

		// Environment CRL storages are consulted only when FUseEnvStorages is set, under a read
		// lock held for the whole search.
		if (context.Validator.FUseEnvStorages)
		{
			SBCertValidator.__Global.GetEnvKnownCRLs().BeginRead();
			try
			{
				if (AddMatchingCrls(ref context, DistributionPoint, 
					SBCertValidator.__Global.GetEnvKnownCRLs(), 
					CRLType, ValidityMoment, SBD.__Global.EmptyDateTime(), 0, true, true, false,
					Storage, ref CertifiedTimes))
				{
					Result = true;
				}
			}
			finally
			{
				SBCertValidator.__Global.GetEnvKnownCRLs().EndRead();
			}
		}

		return Result;
	}

	static internal bool
	IsAllowedSignatureAlgorithm(ref TElX509CertificateValidator.CertificateValidationState state, SBX.TElX509Certificate Cert)
	{
		int AlgoID;
		
		int[] MsCryptoAlgoIDs = new int[] { 28932, 28933,
			28934, 28935, 
			28943, 28946, 28944, 28945,
			28947, 28948, 28949,
			28950, 28951, 28952,
			28953, 28954, 28955, 28956, 28957, 28958 };

		// The algorithm comes from state.CurrentCertificate, and the result is whether it appears
		// in the fixed table below.
		AlgoID = state.CurrentCertificate.SignatureAlgorithmIdentifier.SignatureHashAlgorithm;
		bool result = false;

		// The bound 19 covers exactly the 20 entries of the table; extending the table requires
		// raising it.
		for (int i = 0; i <= 19; i++)
		{
			if (AlgoID == MsCryptoAlgoIDs[i])
			{
				result = true;
				return result;
			}
		}
		return result;
	}

	static internal bool 
	CheckCaConstraints(ref TElX509CertificateValidator.CertificateValidationState state, SBX.TElX509Certificate Cert, SBX.TElX509Certificate CACert) {
		// Starts as acceptable, and each check below can only lower it. All three checks run even
		// after a failure, so every violated constraint gets its own log entry. Certificates below
		// version 3 skip every check.
		bool result = true;

		if (!state.Validator2.IgnoreCABasicConstraints && CACert.Version >= 3)
		{
			// The CA must carry flag 256 with its CA flag set. A PathLenConstraint of -1 means no
			// limit; otherwise state.CurrPathLen above it fails. Example: limit 0 with CurrPathLen
			// 1 is a violation.
			if ((256 & CACert.Extensions.Included) != 256 ||
				!CACert.Extensions.BasicConstraints.CA)
			{
				result = false;
			}
			else
			{
				if (CACert.Extensions.BasicConstraints.PathLenConstraint != -1 && 
					state.CurrPathLen > CACert.Extensions.BasicConstraints.PathLenConstraint)
				{
					result = false;
				}
			}

			if (!result)
			{
				state.Validator2.GetDefaultLogger().AddLogEntry("Basic constraints are violated");
			}

		}

		if (!state.Validator2.FIgnoreCANameConstraints && CACert.Version >= 3 && 
			(512 & CACert.Extensions.Included) == 512)
		{
			// The subject alternative name is taken from the checked certificate only when its
			// flag 64 is set, and is left in state.AltName for later use; otherwise AltName is
			// cleared to null.
			if ((64 & Cert.Extensions.Included) == 64)
			{
				state.AltName = Cert.Extensions.SubjectAlternativeName.Content;
			}
			else
			{
				state.AltName = null;
			}

			if (!CACert.Extensions.NameConstraints.AreNamesAcceptable(Cert.SubjectRDN, state.AltName))
			{
				result = false;
				state.Validator2.GetDefaultLogger().AddLogEntry("Name constraints are violated");
			}

		}

		// Key usage fails only when the CA carries flag 4 and KeyCertSign is off; a CA without
		// flag 4 passes this check.
		if (!state.Validator2.IgnoreCAKeyUsage && CACert.Version >= 3 &&
			(4 & CACert.Extensions.Included) == 4 && 
			!CACert.Extensions.KeyUsage.KeyCertSign)
		{
			result = false;
			state.Validator2.GetDefaultLogger().AddLogEntry("Key usage is violated");
		}

		return result;
	}

	static internal void
	CombineValidity(ref TElX509CertificateValidator.CertificateValidationState state, SBX.TSBCertificateValidity Validity1, int Reason1, 
		SBX.TSBCertificateValidity Validity2, int Reason2, ref SBX.TSBCertificateValidity TotalValidity, 
	    ref int TotalReason) {
		// Precedence, first match wins: any Invalid; both Ok; equal values; StorageError yields to
		// the other; Ok yields to the other; ChainUnvalidated beats the rest; else Validity1.
		// Examples: Ok with ChainUnvalidated gives ChainUnvalidated, and StorageError with Invalid
		// gives Invalid.
		if (Validity1 == SBX.TSBCertificateValidity.cvInvalid || Validity2 == SBX.TSBCertificateValidity.cvInvalid)
		{
			TotalValidity = SBX.TSBCertificateValidity.cvInvalid;
		}
		else if (Validity1 == SBX.TSBCertificateValidity.cvOk && Validity2 == SBX.TSBCertificateValidity.cvOk)
		{
			TotalValidity = SBX.TSBCertificateValidity.cvOk;
		}
		else if (Validity1 == Validity2)
		{
			TotalValidity = Validity1;
		}
		else if (Validity1 == SBX.TSBCertificateValidity.cvStorageError)
		{
			TotalValidity = Validity2;
		}
		else if (Validity2 == SBX.TSBCertificateValidity.cvStorageError)
		{
			TotalValidity = Validity1;
		}
		else if (Validity1 == SBX.TSBCertificateValidity.cvOk)
		{
			TotalValidity = Validity2;
		}
		else if (Validity2 == SBX.TSBCertificateValidity.cvOk)
		{
			TotalValidity = Validity1;
		}
		else if (Validity1 == SBX.TSBCertificateValidity.cvChainUnvalidated || Validity2 == SBX.TSBCertificateValidity.cvChainUnvalidated)
		{
			TotalValidity = SBX.TSBCertificateValidity.cvChainUnvalidated;
		}
		else
		{
			TotalValidity = Validity1;
		}

		// Reasons are never dropped: the bits from both results are combined, even when one
		// validity won outright.
		TotalReason = Reason1 | Reason2;
	}

	static internal void AddUsedCertificate(ref TElX509CertificateValidator.CertificateValidationState state, SBX.TElX509Certificate Cert)
	{
		// A certificate already in FUsedCertificates is skipped, so neither that list nor the
		// global certificate cache gets a duplicate.
		if (state.Validator2.FUsedCertificates.IndexOf(Cert) < 0)
		{
			state.Validator2.FUsedCertificates.Add(Cert, false, (SBCrypt.TElCustomCryptoProvider) null);
			SBC.__Global.CertificateCache().Add(Cert);
		}
	}

	static internal void
	LoadCertificatesFromStore(SBC.TElCustomCertStorage Storage, System.Security.Cryptography.X509Certificates.StoreLocation Location, 
		System.Security.Cryptography.X509Certificates.StoreName Name)
	{
		try
		{
			System.Security.Cryptography.X509Certificates.X509Store ms = new System.Security.Cryptography.X509Certificates.X509Store(Name, Location);
			// OpenExistingOnly stops a missing store from being created. A failure to open, or any
			// later failure outside the per-certificate handler, is swallowed and leaves Storage
			// as it was.
			ms.Open(System.Security.Cryptography.X509Certificates.OpenFlags.OpenExistingOnly);
			try
			{
				System.Security.Cryptography.X509Certificates.X509Certificate2Enumerator enumer = ms.Certificates.GetEnumerator();
				while (enumer.MoveNext())
				{
					SBX.TElX509Certificate Cert = new SBX.TElX509Certificate((SBB.TSBComponentBase) null);
					try
					{
						// Each certificate is parsed from its raw bytes. A parse or add failure
						// skips only that certificate, and the temporary object is freed either
						// way.
						Cert.LoadFromBuffer(enumer.Current.RawData);
						Storage.Add(Cert, false);
					}
					catch (System.Exception)
					{
					}

					object certObj = Cert;
					SBU.__Global.FreeAndNil(ref certObj);
					Cert = (SBX.TElX509Certificate) certObj;
				}
			} 
			finally
			{
				ms.Close();
			}
		}
		catch (System.Exception)
		{
		}
	}

	/// <summary>
	/// Groups a lookup, its result list and the validator into one value that can be passed by ref.
	/// </summary>
	internal struct LookupState
	{
		public SBC.TElCertificateLookup Lookup;
		public TElX509CACertificateList Res;
		public TElX509CertificateValidator Validator;
	}

	/// <summary>
	/// Carries the validator, the certificate being searched for and the list that collects
	/// results.
	/// </summary>
	internal struct CaListSearchState
	{
        public TElX509CertificateValidator Validator;
		public SBX.TElX509Certificate Certificate;
		public TElX509CACertificateList Res;
    }

	/// <summary>
	/// Shared by the CRL validation helpers and passed by ref. An empty ValidityMoment makes
	/// GetRevocationStatus count any listed entry for the certificate.
	/// </summary>
	internal struct CrlValidationContext
	{
        public TElX509CertificateValidator Validator;
		public SBX.TElX509Certificate Certificate;
		public DateTime ValidityMoment;
		public SBX.TElX509Certificate CACertificate;
		public DateTime ValidationStartTime;
		public SBL.ArrayList ValidationStack;
    }

	/// <summary>
	/// Input to IsCachedOcspAccepted; LogRejectedOCSPs controls whether rejected stored responses
	/// are logged.
	/// </summary>
	internal struct OcspSearchContext
	{
		public SBX.TElX509Certificate Certificate;
		public SBX.TElX509Certificate CACertificate;
		public TElX509CertificateValidator Validator;
		public DateTime ValidityMoment;
		public bool LogRejectedOCSPs;
    }

	/// <summary>
	/// Input to the CRL gathering helpers. ValidationStartTime is the reference point for
	/// cached-age checks, and Certificate drives matching of complete CRLs.
	/// </summary>
	internal struct CrlRetrievalContext
	{
		public TElX509CertificateValidator Validator;
		public DateTime ValidationStartTime;
		public SBX.TElX509Certificate Certificate;
    }

	/// <summary>
	/// Options for one AddMatchingCrls call. CertifiedTimes stays index-aligned with Storage, and
	/// CertifiedTime is written for each CRL appended to it.
	/// </summary>
	internal struct CrlStorageRequest
	{
		public SBCrl.TSBCRLType CRLType;
		public DateTime ValidityMoment;
		public bool EnforceCachedTime;
		public bool CacheLocally;
		public short Source;
		public SBCRLStor.TElCustomCRLStorage Storage;
		public DateTime[] CertifiedTimes;
		public DateTime CertifiedTime;
    }


  
}

}
