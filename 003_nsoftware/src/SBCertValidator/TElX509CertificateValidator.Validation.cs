using SBCRL;
using SBCRLStorage;
using SBCustomCertStorage;
using SBLists;
using SBOCSPClient;
using SBOCSPStorage;
using SBX509;
using System;

// Absent from the first commit, written from the callers of the first-commit validator files: its constructor and
// destructor (the fields SBCertValidator.pas.cs declares and DeleteStorages frees), the public Validate entry points (they run the
// first-commit InternalValidate), the trusted/known/blocked storage lists, the stack checks, the per-level result filter and the
// walk state InternalValidate keeps.
namespace SBCertValidator
{
	public partial class TElX509CertificateValidator
	{
		/// <summary>The state of one InternalValidate walk, handed by reference to the static helpers.</summary>
		public struct CertificateValidationState
		{
			public TElX509CertificateValidator Validator;
			public TElX509CertificateValidator Validator2;
			public TElX509Certificate CurrentCertificate;
			public int CurrPathLen;
			public SBX509Ext.TElGeneralNames AltName;
		}

		public TElX509CertificateValidator() : base()
		{
			FCRLRetrievers = new ArrayList();
			FOCSPClients = new ArrayList();
			FCertificateRetrievers = new ArrayList();
			FChainCertificates = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			FCachedCACertificates = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			FCachedCRLs = new TElMemoryCRLStorage();
			FCachedOCSPResponses = new TElOCSPResponseStorage();
			FTrustedCertificates = new ArrayList();
			FBlockedCertificates = new ArrayList();
			FKnownCertificates = new ArrayList();
			FKnownCertificatesCertifiedTime = new DateTime[0];
			FKnownCRLs = new ArrayList();
			FKnownCRLsCertifiedTime = new DateTime[0];
			FKnownOCSPResponses = new TElOCSPResponseStorage();
			FKnownOCSPs = new ArrayList();
			FKnownOCSPResponsesCertifiedTime = new DateTime[0];
			FKnownOCSPsCertifiedTime = new DateTime[0];
			FUsedCertificates = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			FUsedCRLs = new TElMemoryCRLStorage();
			FUsedOCSPResponses = new ArrayList();
			FAcquiredTrustedCertificates = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			FIgnoredCAURLList = new SBStringList.TElStringList();
			FCustomTrustedLists = new SBStringList.TElStringList();
			FKnownCTLs = new SBStringList.TElStringList();
			FAllowedNestedSubdomainRoots = new SBStringList.TElStringList();
			FPinnedMSCTLCert = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			FCurrentValidationStack = new ArrayList();
			// The system stores start empty; Initialize*Storages (the shared template's) would load them.
			FWinStorageTrust = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			FWinStorageCA = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			FWinStorageBlocked = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			FAppleStorageCA = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			FAppleStorageTrust = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			FNetStdStorageTrust = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			FNetStdStorageCA = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			FNetStdStorageBlocked = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			FCRLManager = SBCRLStorage.__Global.CRLManagerAddRef();
			FOCSPClientManager = SBOCSPClient.__Global.OCSPClientManagerAddRef();
			FCertRetrieverManager = SBCertRetriever.TElCertificateRetrieverManager.Instance;
			FInternalLogger = new TElX509CertificateValidatorLogger();
			FTLSSessionGroup = "";
			FCheckCRL = true;
			FCheckOCSP = true;
			FMandatoryRevocationCheck = true;
		}

		public override void Destroy()
		{
			DeleteStorages();
			base.Destroy();
		}

		public void Validate(TElX509Certificate Certificate, TElCustomCertStorage AdditionalCertificates, bool CompleteChainValidation,
			DateTime ValidityMoment, ref TSBCertificateValidity Validity, ref int Reason)
		{
			Validate(Certificate, AdditionalCertificates, CompleteChainValidation, ValidityMoment, SBDateUtils.__Global.EmptyDateTime(), ref Validity, ref Reason);
		}

		/// <summary>InternalValidityMoment is the moment the chain's own revocation information is checked at (empty: now).</summary>
		public void Validate(TElX509Certificate Certificate, TElCustomCertStorage AdditionalCertificates, bool CompleteChainValidation,
			DateTime ValidityMoment, DateTime InternalValidityMoment, ref TSBCertificateValidity Validity, ref int Reason)
		{
			Validity = TSBCertificateValidity.cvChainUnvalidated;
			Reason = 0;
			FValidationStart = SBDateUtils.__Global.GetTickCount();
			FCurrentValidationStack = new ArrayList();
			InternalValidate(Certificate, AdditionalCertificates, CompleteChainValidation, ValidityMoment, InternalValidityMoment,
				SBDateUtils.__Global.EmptyDateTime(), FCurrentValidationStack, ref Validity, ref Reason);
		}

		public void AddTrustedCertificates(TElCustomCertStorage Storage)
		{
			if (SBUtils.__Global.IsAlive(Storage) && FTrustedCertificates.IndexOf(Storage) < 0)
				FTrustedCertificates.Add(Storage);
		}

		public void RemoveTrustedCertificates(TElCustomCertStorage Storage)
		{
			FTrustedCertificates.Remove(Storage);
		}

		public void ClearTrustedCertificates()
		{
			FTrustedCertificates.Clear();
		}

		public void AddBlockedCertificates(TElCustomCertStorage Storage)
		{
			if (SBUtils.__Global.IsAlive(Storage) && FBlockedCertificates.IndexOf(Storage) < 0)
				FBlockedCertificates.Add(Storage);
		}

		public void ClearBlockedCertificates()
		{
			FBlockedCertificates.Clear();
		}

		public void AddKnownCertificates(TElCustomCertStorage Storage)
		{
			AddKnownCertificates(Storage, SBDateUtils.__Global.EmptyDateTime(), 0);
		}

		/// <summary>As AddKnownOCSPResponses: a storage added again keeps the earliest non-empty certified time.</summary>
		public void AddKnownCertificates(TElCustomCertStorage Storage, DateTime CertifiedTime, short Source)
		{
			if (!SBUtils.__Global.IsAlive(Storage))
				return;
			int idx = FKnownCertificates.IndexOf(Storage);
			if (idx < 0)
			{
				idx = FKnownCertificates.Add(Storage);
				SBUtils.__Global.SetLength(ref FKnownCertificatesCertifiedTime, FKnownCertificates.Count);
				FKnownCertificatesCertifiedTime[idx] = CertifiedTime;
			}
			else if (!SBDateUtils.__Global.IsEmptyDateTime(CertifiedTime) && (SBDateUtils.__Global.IsEmptyDateTime(FKnownCertificatesCertifiedTime[idx])
				|| SBDateUtils.__Global.DateTimeBefore(CertifiedTime, FKnownCertificatesCertifiedTime[idx])))
				FKnownCertificatesCertifiedTime[idx] = CertifiedTime;
		}

		public void ClearKnownCertificates()
		{
			FKnownCertificates.Clear();
			SBUtils.__Global.SetLength(ref FKnownCertificatesCertifiedTime, 0);
		}

		public void AddKnownCRLs(TElCustomCRLStorage Storage)
		{
			AddKnownCRLs(Storage, SBDateUtils.__Global.EmptyDateTime(), 0);
		}

		public void AddKnownCRLs(TElCustomCRLStorage Storage, DateTime CertifiedTime, short Source)
		{
			if (!SBUtils.__Global.IsAlive(Storage))
				return;
			int idx = FKnownCRLs.IndexOf(Storage);
			if (idx < 0)
			{
				idx = FKnownCRLs.Add(Storage);
				SBUtils.__Global.SetLength(ref FKnownCRLsCertifiedTime, FKnownCRLs.Count);
				FKnownCRLsCertifiedTime[idx] = CertifiedTime;
			}
			else if (!SBDateUtils.__Global.IsEmptyDateTime(CertifiedTime) && (SBDateUtils.__Global.IsEmptyDateTime(FKnownCRLsCertifiedTime[idx])
				|| SBDateUtils.__Global.DateTimeBefore(CertifiedTime, FKnownCRLsCertifiedTime[idx])))
				FKnownCRLsCertifiedTime[idx] = CertifiedTime;
		}

		public void ClearKnownCRLs()
		{
			FKnownCRLs.Clear();
			SBUtils.__Global.SetLength(ref FKnownCRLsCertifiedTime, 0);
		}

		public void AddKnownOCSPResponses(TElOCSPResponseStorage Storage)
		{
			AddKnownOCSPResponses(Storage, SBDateUtils.__Global.EmptyDateTime(), 0);
		}

		public void AddKnownOCSPResponses(TElOCSPResponse Response)
		{
			AddKnownOCSPResponses(Response, SBDateUtils.__Global.EmptyDateTime(), 0);
		}

		/// <summary>A single response (SBCMS hands over the message's ones): a copy goes to the validator's own known responses, with
		/// its certified time kept in the parallel array; ResponseSource 1 or 2 becomes its source.</summary>
		public void AddKnownOCSPResponses(TElOCSPResponse Response, DateTime CertifiedTime, short ResponseSource)
		{
			if (!SBUtils.__Global.IsAlive(Response))
				return;
			TElOCSPResponse r = new TElOCSPResponse();
			r.Assign(Response);
			if (ResponseSource == 1 || ResponseSource == 2)
				r.Source = ResponseSource;
			int idx = FKnownOCSPResponses.Add(r);
			SBUtils.__Global.SetLength(ref FKnownOCSPResponsesCertifiedTime, FKnownOCSPResponses.Count);
			FKnownOCSPResponsesCertifiedTime[idx] = CertifiedTime;
		}

		protected internal bool CertificatePresentInStack(TElX509Certificate Certificate, ArrayList ValidationStack)
		{
			for (int i = 0; i < ValidationStack.Count; i++)
			{
				TElX509Certificate c = ValidationStack[i] as TElX509Certificate;
				if (c != null && (ReferenceEquals(c, Certificate) || c.Equals(Certificate)))
					return true;
			}
			return false;
		}

		protected internal bool CRLPresentInStack(TElAbstractCRL CRL, ArrayList ValidationStack)
		{
			for (int i = 0; i < ValidationStack.Count; i++)
			{
				TElAbstractCRL c = ValidationStack[i] as TElAbstractCRL;
				if (c != null && (ReferenceEquals(c, CRL) || c.SameCRL(CRL)))
					return true;
			}
			return false;
		}

		protected internal bool OCSPResponsePresentInStack(TElOCSPResponse Response, ArrayList ValidationStack)
		{
			for (int i = 0; i < ValidationStack.Count; i++)
				if (ReferenceEquals(ValidationStack[i], Response))
					return true;
			return false;
		}

		/// <summary>The OCSP signer carries id-pkix-ocsp-nocheck (RFC 6960 4.2.2.2.1) and is valid at the moment.</summary>
		protected internal bool HasOCSPNoCheckExtension(TElX509Certificate Certificate, DateTime ValidityMoment)
		{
			if (!SBUtils.__Global.IsAlive(Certificate) || Certificate.Version < 3)
				return false;
			if (!SBDateUtils.__Global.IsEmptyDateTime(ValidityMoment) && (SBDateUtils.__Global.DateTimeBefore(ValidityMoment, Certificate.ValidFrom)
				|| SBDateUtils.__Global.DateTimeAfter(ValidityMoment, Certificate.ValidTo)))
				return false;
			for (int i = 0; i < Certificate.Extensions.OtherCount; i++)
				if (SBBufferUtils.__Global.CompareContent(Certificate.Extensions.GetOtherExtensions(i).OID, SBX509Ext.__Global.SB_CERT_OID_OCSP_NO_CHECK))
					return true;
			return false;
		}

		/// <summary>
		/// Collapses the per-CA (or per-level) results into one verdict. A valid entry wins: the failing entries are dropped, so only
		/// the valid branches go on to the next level. Without one, the worst validity and all reasons are reported and every branch
		/// is kept; it is followed further only for a complete chain validation.
		/// </summary>
		protected internal void FilterResults(TElX509ChainEntryValidationResultList Results, TElX509Certificate Certificate, bool CompleteChainValidation,
			ref TSBCertificateValidity Validity, ref int Reason, ref bool Trusted, ref bool DoContinue)
		{
			int best = -1;
			for (int i = 0; i < Results.Count; i++)
			{
				if (Results[i].Validity == TSBCertificateValidity.cvOk || Results[i].Validity == TSBCertificateValidity.cvSelfSigned)
				{
					if (best < 0 || (Results[i].Trusted && !Results[best].Trusted))
						best = i;
				}
			}

			if (best >= 0)
			{
				TElX509ChainEntryValidationResult keep = Results[best];
				for (int i = Results.Count - 1; i >= 0; i--)
					if (Results[i].Validity != TSBCertificateValidity.cvOk && Results[i].Validity != TSBCertificateValidity.cvSelfSigned)
						Results.Remove(i);
				Validity = keep.Validity;
				Reason = keep.Reason;
				Trusted = keep.Trusted;
				DoContinue = false;
				for (int i = 0; i < Results.Count; i++)
					DoContinue = DoContinue || Results[i].DoContinue;
				return;
			}

			if (Results.Count == 0)
			{
				Validity = TSBCertificateValidity.cvChainUnvalidated;
				Reason = 0;
				Trusted = false;
				DoContinue = false;
				return;
			}

			TSBCertificateValidity v = Results[0].Validity;
			int r = 0;
			bool t = false, c = false;
			for (int i = 0; i < Results.Count; i++)
			{
				if (Results[i].Validity == TSBCertificateValidity.cvInvalid)
					v = TSBCertificateValidity.cvInvalid;
				else if (v != TSBCertificateValidity.cvInvalid && Results[i].Validity == TSBCertificateValidity.cvChainUnvalidated)
					v = TSBCertificateValidity.cvChainUnvalidated;
				r |= Results[i].Reason;
				t = t || Results[i].Trusted;
				c = c || Results[i].DoContinue;
			}
			Validity = v;
			Reason = r;
			Trusted = t;
			DoContinue = CompleteChainValidation && c;
		}

		// The outcome of an Apple system-trust evaluation, which the polling loop waits for.
		protected internal void AppleStorageEvResult(object Sender, int Result, string ResultString)
		{
			FLastEvResultStr = ResultString;
			FLastEvResult = Result;
		}

		// The system stores (Windows, Apple keychain, the platform's root store) are declarations here: loading them raises, which the
		// shared template's creator catches.
		protected internal void InitializeWinStorages()
		{
			throw new EElValidationFailedInternalError("The Windows system certificate stores are not supported");
		}

		protected internal void InitializeAppleStorages()
		{
			throw new EElValidationFailedInternalError("The Apple keychain is not supported");
		}

		protected internal void InitializeNetStandardStorages()
		{
			throw new EElValidationFailedInternalError("The platform certificate stores are not supported");
		}
	}
}
