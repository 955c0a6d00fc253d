// Absent from the first commit, written from its callers (Core.CadesSigner, Core.CadesDocument, Core.MailWriter2):
// the CAdES processor over one SBCMS.TElCMSSignature. It makes BES/EPES/T-level (and baseline/extended B and T) signatures
// with the first-commit TElCMSSignature, tells the level of a signature from its attributes, and validates it, raising the
// events the engines handle. The levels that embed validation data (C, X type 1/2, XL type 1/2 and their extended forms,
// baseline LT; made or upgraded to) validate the signer's chain with the first-commit certificate validator (SBCertValidator,
// set up by the OnCertValidatorPrepared handler) and add the certificates, CRLs and OCSP responses it used through the
// first-commit TElCMSSignature.AddCompleteValidationData (C/X: complete references, XL and C with values: also the values,
// baseline LT: the values only), X adding a CAdES-C or certificates-and-CRLs timestamp (TElCMSSignature.AddValidationTimestamp);
// a chain that does not validate raises 9283 unless IgnoreChainValidationErrors. Archive timestamps (A, extended A, baseline
// LTA, Archive*) are added after the values they cover by the first-commit TElCMSSignature.AddValidationTimestamp. The remote
// (DC) asynchronous forms (BES/EPES, baseline/extended B) go over the first-commit TElCMSSignature.InitiateAsyncSign.
using System;
using SBCMS;
using SBX509;
using SBCustomCertStorage;

namespace SBCAdES
{
	public class TElCAdESSignatureProcessor : SBBaseClasses.TSBDisposableBase
	{
		public class TRemoteSigningParams
		{
			public bool ExternalHashCalculation;
			public SBPublicKeyCrypto.TSBRemoteSignatureType SignatureType;
		}

		public class TSignature
		{
			public bool UsePSS;
			/// <summary>Signing option bits added to those of the level (the ASiC engine sets 262144).</summary>
			public int SigningOptions;
		}

		/// <summary>Adds option bit 128 (signing-certificate v2 whatever the fingerprint algorithm) when set.</summary>
		public bool ForceSigningCertificateV2;

		// Signing options of TElCMSSignature: 1 signed attributes, 2 signing time, 4 content type, 16 include the signing
		// certificate, 32 signing-certificate attribute, 128 signing-certificate v2.
		const int OptionsBES = 1 | 2 | 4 | 16 | 32;
		const int OptionsV2 = OptionsBES | 128;
		static readonly byte[] OID_SPURI = { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x05, 0x01 };
		static readonly byte[] OID_SPUSERNOTICE = { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x05, 0x02 };

		protected internal TElCMSSignature FCMSSignature;

		public event TSBCAdESRemoteSignEvent OnRemoteSign;
		public event TSBCAdESCertValidatorPreparedEvent OnCertValidatorPrepared;
		public event TSBCAdESCertValidatorFinishedEvent OnCertValidatorFinished;
		public event TSBCAdESBeforeSignEvent OnBeforeSign;
		public event TSBCAdESBeforeAddValidationTimestampEvent OnBeforeAddValidationTimestamp;
		public event TSBCAdESBeforeSignatureValidateEvent OnBeforeSignatureValidate;
		public event TSBCAdESAfterSignatureValidateEvent OnAfterSignatureValidate;
		public event TSBCAdESBeforeChainValidateEvent OnBeforeChainValidate;
		public event TSBCAdESAfterChainValidateEvent OnAfterChainValidate;
		public event TSBCAdESBeforeTimestampValidateEvent OnBeforeTimestampValidate;
		public event TSBCAdESAfterTimestampValidateEvent OnAfterTimestampValidate;
		public event TSBCAdESSignatureValidationResultEvent OnSignatureValidationResult;
		public event TSBCAdESTimestampValidationResultEvent OnTimestampValidationResult;

		public bool RemoteSigningMode;
		public readonly TRemoteSigningParams RemoteSigningParams = new TRemoteSigningParams();
		public readonly TSignature Signature = new TSignature();

		public bool ForceCompleteChainValidation, IgnoreChainValidationErrors, DeepTimestampValidation, DeepCountersignatureValidation,
			AllowPartialValidationInfo, SkipValidationTimestampedSignatures, ReportInvalidTimestamps, AddReferenceToSigningCert,
			AddReferencesToIrrevocableCerts, AddReferencesToAllUsedCertsAndRevInfo, UseArchivalTimestampV3, PerformRevocationCheck, OfflineMode;
		public int GracePeriod;
		public DateTime ValidationMoment = DateTime.MinValue;
		public TElCustomCertStorage TrustedCertificates;
		/// <summary>Compatibility problems found by the last level check (flag bits; none are detected).</summary>
		public int CompatibilityErrors;

		public TElCAdESSignatureProcessor(TElCMSSignature Signature) : base()
		{
			FCMSSignature = Signature;
		}

		/// <summary>MailWriter2's form: the signature this processor was made for, baseline B, no chain.</summary>
		public void CreateBaselineB(TElX509Certificate Certificate)
		{
			CreateBaselineB(Certificate, null, null);
		}

		public void CreateBES(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType)
		{
			Sign(Certificate, Chain, ContentType, OptionsBES);
		}

		public void CreateExtendedBES(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType)
		{
			Sign(Certificate, Chain, ContentType, OptionsV2);
		}

		public void CreateBaselineB(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType)
		{
			Sign(Certificate, Chain, ContentType, OptionsV2);
		}

		public void CreateEPES(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, byte[] PolicyID, int PolicyHashAlgorithm,
			byte[] PolicyHash, string PolicyURI, string NoticeOrganization, int[] NoticeNumbers, string ExplicitText)
		{
			SetPolicy(PolicyID, PolicyHashAlgorithm, PolicyHash, PolicyURI, NoticeOrganization, NoticeNumbers, ExplicitText);
			Sign(Certificate, Chain, ContentType, OptionsBES);
		}

		public void CreateExtendedEPES(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, byte[] PolicyID, int PolicyHashAlgorithm,
			byte[] PolicyHash, string PolicyURI, string NoticeOrganization, int[] NoticeNumbers, string ExplicitText)
		{
			SetPolicy(PolicyID, PolicyHashAlgorithm, PolicyHash, PolicyURI, NoticeOrganization, NoticeNumbers, ExplicitText);
			Sign(Certificate, Chain, ContentType, OptionsV2);
		}

		public void CreateT(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, SBTSPClient.TElCustomTSPClient TSPClient)
		{
			CreateBES(Certificate, Chain, ContentType);
			UpgradeToT(TSPClient);
		}

		public void CreateExtendedT(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, SBTSPClient.TElCustomTSPClient TSPClient)
		{
			CreateExtendedBES(Certificate, Chain, ContentType);
			UpgradeToT(TSPClient);
		}

		public void CreateBaselineT(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, SBTSPClient.TElCustomTSPClient TSPClient)
		{
			CreateBaselineB(Certificate, Chain, ContentType);
			UpgradeToT(TSPClient);
		}

		public void CreateC(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, SBTSPClient.TElCustomTSPClient TSPClient, bool IncludeValues)
		{
			CreateBES(Certificate, Chain, ContentType);
			UpgradeToC(TSPClient, IncludeValues);
		}

		public void CreateExtendedC(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, SBTSPClient.TElCustomTSPClient TSPClient, bool IncludeValues)
		{
			CreateExtendedBES(Certificate, Chain, ContentType);
			UpgradeToC(TSPClient, IncludeValues);
		}

		public void CreateXType1(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, SBTSPClient.TElCustomTSPClient TSPClient, SBTSPClient.TElCustomTSPClient ValidationTSPClient)
		{
			CreateBES(Certificate, Chain, ContentType);
			UpgradeToXType1(TSPClient, ValidationTSPClient);
		}

		public void CreateXType2(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, SBTSPClient.TElCustomTSPClient TSPClient, SBTSPClient.TElCustomTSPClient ValidationTSPClient)
		{
			CreateBES(Certificate, Chain, ContentType);
			UpgradeToXType2(TSPClient, ValidationTSPClient);
		}

		public void CreateXLType1(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, SBTSPClient.TElCustomTSPClient TSPClient, SBTSPClient.TElCustomTSPClient ValidationTSPClient)
		{
			CreateBES(Certificate, Chain, ContentType);
			UpgradeToXLType1(TSPClient, ValidationTSPClient);
		}

		public void CreateXLType2(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, SBTSPClient.TElCustomTSPClient TSPClient, SBTSPClient.TElCustomTSPClient ValidationTSPClient)
		{
			CreateBES(Certificate, Chain, ContentType);
			UpgradeToXLType2(TSPClient, ValidationTSPClient);
		}

		public void CreateA(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, SBTSPClient.TElCustomTSPClient TSPClient, SBTSPClient.TElCustomTSPClient ValidationTSPClient)
		{
			CreateXLType1(Certificate, Chain, ContentType, TSPClient, ValidationTSPClient);
			ArchiveExtended(ValidationTSPClient);
		}

		public void CreateExtendedXType1(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, SBTSPClient.TElCustomTSPClient TSPClient, SBTSPClient.TElCustomTSPClient ValidationTSPClient)
		{
			CreateExtendedBES(Certificate, Chain, ContentType);
			UpgradeToXType1(TSPClient, ValidationTSPClient);
		}

		public void CreateExtendedXType2(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, SBTSPClient.TElCustomTSPClient TSPClient, SBTSPClient.TElCustomTSPClient ValidationTSPClient)
		{
			CreateExtendedBES(Certificate, Chain, ContentType);
			UpgradeToXType2(TSPClient, ValidationTSPClient);
		}

		public void CreateExtendedXLType1(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, SBTSPClient.TElCustomTSPClient TSPClient, SBTSPClient.TElCustomTSPClient ValidationTSPClient)
		{
			CreateExtendedBES(Certificate, Chain, ContentType);
			UpgradeToXLType1(TSPClient, ValidationTSPClient);
		}

		public void CreateExtendedXLType2(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, SBTSPClient.TElCustomTSPClient TSPClient, SBTSPClient.TElCustomTSPClient ValidationTSPClient)
		{
			CreateExtendedBES(Certificate, Chain, ContentType);
			UpgradeToXLType2(TSPClient, ValidationTSPClient);
		}

		public void CreateBaselineLT(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, SBTSPClient.TElCustomTSPClient TSPClient)
		{
			CreateBaselineB(Certificate, Chain, ContentType);
			UpgradeToBaselineLT(TSPClient);
		}

		public void CreateBaselineLTA(TElX509Certificate Certificate, TElCustomCertStorage Chain, SBTSPClient.TElCustomTSPClient TSPClient, SBTSPClient.TElCustomTSPClient ValidationTSPClient)
		{
			CreateBaselineB(Certificate, Chain, null);
			UpgradeToBaselineLTA(TSPClient, ValidationTSPClient);
		}

		public void CreateExtendedA(TElX509Certificate Certificate, TElCustomCertStorage Chain, SBTSPClient.TElCustomTSPClient TSPClient, SBTSPClient.TElCustomTSPClient ValidationTSPClient)
		{
			CreateExtendedBES(Certificate, Chain, null);
			UpgradeToExtendedA(TSPClient, ValidationTSPClient);
		}

		// Upgrades: TSPClient timestamps the signature when it has no signature timestamp yet (the callers pass null when it
		// has), ValidationTSPClient makes the CAdES-X timestamp.
		public void UpgradeToC(SBTSPClient.TElCustomTSPClient TSPClient, bool IncludeValues) { AddValidationData(TSPClient, true, IncludeValues); }
		public void UpgradeToXType1(SBTSPClient.TElCustomTSPClient TSPClient, SBTSPClient.TElCustomTSPClient ValidationTSPClient) { UpgradeToX(TSPClient, false, ValidationTSPClient, TSBCMSTimestampType.cvtESC); }
		public void UpgradeToXType2(SBTSPClient.TElCustomTSPClient TSPClient, SBTSPClient.TElCustomTSPClient ValidationTSPClient) { UpgradeToX(TSPClient, false, ValidationTSPClient, TSBCMSTimestampType.cvtCertsAndCRLs); }
		public void UpgradeToXLType1(SBTSPClient.TElCustomTSPClient TSPClient, SBTSPClient.TElCustomTSPClient ValidationTSPClient) { UpgradeToX(TSPClient, true, ValidationTSPClient, TSBCMSTimestampType.cvtESC); }
		public void UpgradeToXLType2(SBTSPClient.TElCustomTSPClient TSPClient, SBTSPClient.TElCustomTSPClient ValidationTSPClient) { UpgradeToX(TSPClient, true, ValidationTSPClient, TSBCMSTimestampType.cvtCertsAndCRLs); }
		public void UpgradeToBaselineLT(SBTSPClient.TElCustomTSPClient TSPClient) { AddValidationData(TSPClient, false, true); }

		// Archive timestamps (the first-commit TElCMSSignature.AddValidationTimestamp): baseline LTA adds an archive-time-stamp-v3,
		// CAdES-A an archive-time-stamp-v2 (v3 with UseArchivalTimestampV3), after the values they cover.
		public void UpgradeToBaselineLTA(SBTSPClient.TElCustomTSPClient TSPClient, SBTSPClient.TElCustomTSPClient ValidationTSPClient)
		{
			UpgradeToBaselineLT(TSPClient);
			ArchiveBaseline(ValidationTSPClient);
		}

		public void UpgradeToExtendedA(SBTSPClient.TElCustomTSPClient TSPClient, SBTSPClient.TElCustomTSPClient ValidationTSPClient)
		{
			UpgradeToXLType1(TSPClient, ValidationTSPClient);
			ArchiveExtended(ValidationTSPClient);
		}

		public void UpgradeToA(SBTSPClient.TElCustomTSPClient TSPClient) { UpgradeToExtendedA(TSPClient, TSPClient); }
		public void ArchiveBaseline(SBTSPClient.TElCustomTSPClient TSPClient) { AddValidationTimestamp(TSPClient, TSBCMSTimestampType.cvtArchive3); }
		public void ArchiveExtended(SBTSPClient.TElCustomTSPClient TSPClient) { AddValidationTimestamp(TSPClient, UseArchivalTimestampV3 ? TSBCMSTimestampType.cvtArchive3 : TSBCMSTimestampType.cvtArchive2); }

		void UpgradeToX(SBTSPClient.TElCustomTSPClient TSPClient, bool Values, SBTSPClient.TElCustomTSPClient ValidationTSPClient, TSBCMSTimestampType Type)
		{
			AddValidationData(TSPClient, true, Values);
			if (!HasValidationTimestamp(Type))
				AddValidationTimestamp(ValidationTSPClient, Type);
		}

		/// <summary>
		/// Timestamps the signature when it has none, validates the signer's chain (ValidateChain) and adds the certificates, CRLs
		/// and OCSP responses the validator used with the first-commit TElCMSSignature.AddCompleteValidationData: complete
		/// references (Refs; references present are kept as they are, as CAdES-X timestamps cover them) and values (Values).
		/// </summary>
		void AddValidationData(SBTSPClient.TElCustomTSPClient TSPClient, bool Refs, bool Values)
		{
			if (S.TimestampCount == 0)
				UpgradeToT(TSPClient);
			if ((!Refs || HasRefs) && (!Values || HasValues))
				return;
			byte[] certRefs = HasRefs ? S.CertificateRefs.GetValue() : null, revRefs = HasRefs ? S.RevocationRefs.GetValue() : null;
			TSBCertificateValidity validity = TSBCertificateValidity.cvChainUnvalidated;
			int reason = 0;
			SBCertValidator.TElX509CertificateValidator validator = ValidateChain(S.FindSigningCertificate(), true, ref validity, ref reason);
			try
			{
				if (validity != TSBCertificateValidity.cvOk && validity != TSBCertificateValidity.cvSelfSigned && !IgnoreChainValidationErrors)
					throw new EElCMSError(9283, "Signing certificate chain is not valid (validity {0}, reason {1})", (int)validity, reason);
				S.AddCompleteValidationData(validator.UsedCertificates, validator.UsedCRLs, validator.UsedOCSPResponses, !Values);
			}
			finally
			{
				object o = validator;
				SBUtils.__Global.FreeAndNil(ref o);
			}
			if (certRefs != null)
			{
				S.CertificateRefs.SetValue(certRefs);
				S.RevocationRefs.SetValue(revRefs);
			}
			S.CertificateRefs.Included = S.RevocationRefs.Included = Refs || certRefs != null;
		}

		void AddValidationTimestamp(SBTSPClient.TElCustomTSPClient TSPClient, TSBCMSTimestampType Type)
		{
			if (TSPClient == null)
				throw new EElCMSError(9228, "No timestamping client");
			if (OnBeforeAddValidationTimestamp != null)
				OnBeforeAddValidationTimestamp(this, S, Type, TSPClient);
			if (S.AddValidationTimestamp(TSPClient, Type) < 0)
				throw new EElCMSError(9265, "Failed to timestamp signature");
		}

		/// <summary>Adds a signature timestamp (the first-commit TElCMSSignature.AddTimestamp) over the signed signature.</summary>
		public void UpgradeToT(SBTSPClient.TElCustomTSPClient TSPClient)
		{
			if (TSPClient == null)
				throw new EElCMSError(9228, "No timestamping client");
			if (FCMSSignature.AddTimestamp(TSPClient) < 0)
				throw new EElCMSError(9265, "Failed to timestamp signature");
		}

		public Messaging.TElDCAsyncState CreateBESAsync(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, SBDCSec.TElDCParameters Pars, byte[] AdditionalData)
		{
			return SignAsync(Certificate, Chain, ContentType, OptionsBES, Pars, AdditionalData);
		}

		public Messaging.TElDCAsyncState CreateBaselineBAsync(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, SBDCSec.TElDCParameters Pars, byte[] AdditionalData)
		{
			return SignAsync(Certificate, Chain, ContentType, OptionsV2, Pars, AdditionalData);
		}

		public Messaging.TElDCAsyncState CreateExtendedBESAsync(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, SBDCSec.TElDCParameters Pars, byte[] AdditionalData)
		{
			return SignAsync(Certificate, Chain, ContentType, OptionsV2, Pars, AdditionalData);
		}

		public Messaging.TElDCAsyncState CreateEPESAsync(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] PolicyID, int PolicyHashAlgorithm, byte[] PolicyHash, string PolicyURI,
			string NoticeOrganization, int[] NoticeNumbers, string ExplicitText, byte[] ContentType, SBDCSec.TElDCParameters Pars, byte[] AdditionalData)
		{
			SetPolicy(PolicyID, PolicyHashAlgorithm, PolicyHash, PolicyURI, NoticeOrganization, NoticeNumbers, ExplicitText);
			return SignAsync(Certificate, Chain, ContentType, OptionsBES, Pars, AdditionalData);
		}

		public Messaging.TElDCAsyncState CreateExtendedEPESAsync(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] PolicyID, int PolicyHashAlgorithm, byte[] PolicyHash, string PolicyURI,
			string NoticeOrganization, int[] NoticeNumbers, string ExplicitText, byte[] ContentType, SBDCSec.TElDCParameters Pars, byte[] AdditionalData)
		{
			SetPolicy(PolicyID, PolicyHashAlgorithm, PolicyHash, PolicyURI, NoticeOrganization, NoticeNumbers, ExplicitText);
			return SignAsync(Certificate, Chain, ContentType, OptionsV2, Pars, AdditionalData);
		}

		TElCMSSignature Prepare(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, int Options)
		{
			TElCMSSignature sig = FCMSSignature;
			sig.SigningOptions = sig.SigningOptions | Options | Signature.SigningOptions | (ForceSigningCertificateV2 ? 128 : 0);
			sig.UsePSS = Signature.UsePSS;
			if (ContentType != null && ContentType.Length > 0)
				sig.ContentType = ContentType;
			if (OnBeforeSign != null)
				OnBeforeSign(this, sig, Certificate, Chain);
			return sig;
		}

		/// <summary>
		/// The signed attributes of the level, signed by a DC server: the first-commit TElCMSSignature.InitiateAsyncSign makes
		/// the request (the method Pars names; PKCS #1 without Pars) and marks the signature with its async ID; the state is
		/// returned as the engines' Messaging state.
		/// </summary>
		Messaging.TElDCAsyncState SignAsync(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, int Options, SBDCSec.TElDCParameters Pars, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState state = null;
			Prepare(Certificate, Chain, ContentType, Options).InitiateAsyncSign(Certificate, Chain, Pars, Messaging.TSBDCAsyncSignMethod.asmPKCS1, AdditionalData, ref state);
			Messaging.TElDCAsyncState result = new Messaging.TElDCAsyncState();
			result.Assign(state, true);
			state.Free();
			return result;
		}

		void Sign(TElX509Certificate Certificate, TElCustomCertStorage Chain, byte[] ContentType, int Options)
		{
			TElCMSSignature sig = Prepare(Certificate, Chain, ContentType, Options);
			if (RemoteSigningMode)
			{
				if (OnRemoteSign == null)
					throw new EElCMSError(9266, "Remote signing failed");
				sig.SignRemote(Certificate, RemoteCallback, RemoteSigningParams.ExternalHashCalculation, null, Chain);
			}
			else
				sig.Sign(Certificate, Chain);
		}

		bool RemoteCallback(object Sender, object Param, byte[] Hash, ref byte[] SignedHash)
		{
			OnRemoteSign(this, Hash, ref SignedHash);
			return SignedHash != null && SignedHash.Length > 0;
		}

		/// <summary>The signature-policy-identifier attribute: policy OID, its hash, and the URI and user-notice qualifiers given.</summary>
		void SetPolicy(byte[] PolicyID, int PolicyHashAlgorithm, byte[] PolicyHash, string PolicyURI, string NoticeOrganization, int[] NoticeNumbers, string ExplicitText)
		{
			if (PolicyID == null || PolicyID.Length == 0)
				throw new EElCMSError(9228, "No signature policy identifier");
			byte[] hashAlg = SBASN1.__Global.WritePrimitive(48, SBASN1.__Global.WritePrimitive(6, SBConstants.__Global.GetOIDByHashAlgorithm(PolicyHashAlgorithm)));
			byte[] body = SBBufferUtils.__Global.SBConcatArrays(SBASN1.__Global.WritePrimitive(6, PolicyID),
				SBASN1.__Global.WritePrimitive(48, SBBufferUtils.__Global.SBConcatArrays(hashAlg, SBASN1.__Global.WriteOctetString(PolicyHash ?? new byte[0]))));
			byte[] qualifiers = new byte[0];
			if (!string.IsNullOrEmpty(PolicyURI))
				qualifiers = SBBufferUtils.__Global.SBConcatArrays(qualifiers, SBASN1.__Global.WritePrimitive(48, SBBufferUtils.__Global.SBConcatArrays(
					SBASN1.__Global.WritePrimitive(6, OID_SPURI), SBASN1.__Global.WritePrimitive(0x16, SBUtils.__Global.BytesOfString(PolicyURI)))));
			if (!string.IsNullOrEmpty(NoticeOrganization) || !string.IsNullOrEmpty(ExplicitText))
			{
				byte[] notice = new byte[0];
				if (!string.IsNullOrEmpty(NoticeOrganization))
				{
					byte[] numbers = new byte[0];
					for (int i = 0; NoticeNumbers != null && i < NoticeNumbers.Length; i++)
						numbers = SBBufferUtils.__Global.SBConcatArrays(numbers, SBASN1.__Global.WritePrimitive(2, IntegerContent(NoticeNumbers[i])));
					notice = SBASN1.__Global.WritePrimitive(48, SBBufferUtils.__Global.SBConcatArrays(
						SBASN1.__Global.WritePrimitive(12, SBStrUtils.__Global.StrToUTF8(NoticeOrganization)), SBASN1.__Global.WritePrimitive(48, numbers)));
				}
				if (!string.IsNullOrEmpty(ExplicitText))
					notice = SBBufferUtils.__Global.SBConcatArrays(notice, SBASN1.__Global.WritePrimitive(12, SBStrUtils.__Global.StrToUTF8(ExplicitText)));
				qualifiers = SBBufferUtils.__Global.SBConcatArrays(qualifiers, SBASN1.__Global.WritePrimitive(48, SBBufferUtils.__Global.SBConcatArrays(
					SBASN1.__Global.WritePrimitive(6, OID_SPUSERNOTICE), SBASN1.__Global.WritePrimitive(48, notice))));
			}
			if (qualifiers.Length > 0)
				body = SBBufferUtils.__Global.SBConcatArrays(body, SBASN1.__Global.WritePrimitive(48, qualifiers));
			FCMSSignature.SignaturePolicy.SetValue(SBASN1.__Global.WritePrimitive(48, body));
			FCMSSignature.SignaturePolicy.Included = true;
			FCMSSignature.SignaturePolicy.Signed = true;
		}

		static byte[] IntegerContent(int Value)
		{
			byte[] be = BitConverter.GetBytes(Value);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(be);
			int start = 0;
			while (start < 3 && ((be[start] == 0 && (be[start + 1] & 0x80) == 0) || (be[start] == 0xff && (be[start + 1] & 0x80) != 0)))
				start++;
			return SBBufferUtils.__Global.CloneArray(be, start, 4 - start);
		}

		// Level checks, from the attributes the signature carries.
		TElCMSSignature S { get { return FCMSSignature; } }
		bool HasSigningCertificate { get { return S.SigningCertificate.Included; } }
		bool HasSigningCertificateV2 { get { return S.SigningCertificate.Included && S.SigningCertificate.SigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificateV2; } }
		bool HasValidationTimestamp(TSBCMSTimestampType Type)
		{
			for (int i = 0; i < S.ValidationTimestampCount; i++)
				if (S.get_ValidationTimestamps(i).TimestampType == Type)
					return true;
			return false;
		}
		bool HasRefs { get { return S.CertificateRefs.Included && S.RevocationRefs.Included; } }
		bool HasValues { get { return S.CertificateValues.Count > 0 || S.RevocationValues.Included; } }
		bool HasArchive { get { return HasValidationTimestamp(TSBCMSTimestampType.cvtArchive) || HasValidationTimestamp(TSBCMSTimestampType.cvtArchive2) || HasValidationTimestamp(TSBCMSTimestampType.cvtArchive3); } }

		public bool IsBES() { return S.Signer != null && HasSigningCertificate; }
		public bool IsEPES() { return IsBES() && S.SignaturePolicy.Included; }
		public bool IsT() { return IsBES() && S.TimestampCount > 0; }
		public bool IsC(bool Strict) { return IsT() && HasRefs; }
		public bool IsXType1(bool Strict) { return IsC(Strict) && HasValidationTimestamp(TSBCMSTimestampType.cvtESC); }
		public bool IsXType2(bool Strict) { return IsC(Strict) && HasValidationTimestamp(TSBCMSTimestampType.cvtCertsAndCRLs); }
		public bool IsXLType1(bool Strict) { return IsXType1(Strict) && HasValues; }
		public bool IsXLType2(bool Strict) { return IsXType2(Strict) && HasValues; }
		public bool IsA(bool Strict) { return (IsXLType1(Strict) || IsXLType2(Strict)) && HasArchive; }
		public bool IsBaselineB() { return HasSigningCertificateV2 && !SBDateUtils.__Global.IsEmptyDateTime(S.SigningTime); }
		public bool IsBaselineT() { return IsBaselineB() && S.TimestampCount > 0; }
		/// <summary>Baseline LT carries values, never complete references (ETSI EN 319 122-1): those make it C/X/XL.</summary>
		public bool IsBaselineLT(bool Strict) { return IsBaselineT() && HasValues && !HasRefs; }
		public bool IsBaselineLTA(bool Strict) { return IsBaselineLT(Strict) && HasArchive; }
		public bool IsExtendedBES() { return IsBES() && HasSigningCertificateV2; }
		public bool IsExtendedEPES() { return IsExtendedBES() && S.SignaturePolicy.Included; }
		public bool IsExtendedT() { return IsExtendedBES() && S.TimestampCount > 0; }
		public bool IsExtendedC(bool Strict) { return IsExtendedT() && HasRefs; }
		public bool IsExtendedXType1(bool Strict) { return IsExtendedC(Strict) && HasValidationTimestamp(TSBCMSTimestampType.cvtESC); }
		public bool IsExtendedXType2(bool Strict) { return IsExtendedC(Strict) && HasValidationTimestamp(TSBCMSTimestampType.cvtCertsAndCRLs); }
		public bool IsExtendedXLType1(bool Strict) { return IsExtendedXType1(Strict) && HasValues; }
		public bool IsExtendedXLType2(bool Strict) { return IsExtendedXType2(Strict) && HasValues; }
		public bool IsExtendedA(bool Strict) { return (IsExtendedXLType1(Strict) || IsExtendedXLType2(Strict)) && HasArchive; }

		/// <summary>Validates Cert's chain with a certificate validator the OnCertValidatorPrepared handler sets up (or swaps), over the
		/// message's certificates at ValidationMoment (empty: now); the caller frees the validator, which holds what it used.</summary>
		SBCertValidator.TElX509CertificateValidator ValidateChain(TElX509Certificate Cert, bool Complete, ref TSBCertificateValidity Validity, ref int Reason)
		{
			SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
			if (OnCertValidatorPrepared != null)
				OnCertValidatorPrepared(this, ref validator, Cert);
			validator.Validate(Cert, S.GetSignedCMSMessage().Certificates, Complete, ValidationMoment == DateTime.MinValue ? DateTime.UtcNow : ValidationMoment, ref Validity, ref Reason);
			if (OnCertValidatorFinished != null)
				OnCertValidatorFinished(this, validator, Cert, Validity, Reason);
			return validator;
		}

		/// <summary>A countersignature, or a main signature.</summary>
		TSBCAdESSignatureType SignatureType
		{
			get { return FCMSSignature.IsCountersignature() ? TSBCAdESSignatureType.cstCountersignature : TSBCAdESSignatureType.cstMain; }
		}

		/// <summary>
		/// Validates the signature value (the first-commit TElCMSSignature.Validate), then, unless the BeforeSignatureValidate
		/// handler turns it off, the signer's chain with a certificate validator, then the signature timestamps.
		/// </summary>
		public void Validate()
		{
			TElCMSSignature sig = FCMSSignature;
			TSBCAdESSignatureType type = SignatureType;
			TElX509Certificate cert = sig.FindSigningCertificate();
			bool validateSignature = true, validateChain = true;
			if (OnBeforeSignatureValidate != null)
				OnBeforeSignatureValidate(this, sig, type, true, cert != null, ref validateSignature, ref validateChain);
			SBPKICommon.TSBCMSSignatureValidity result = SBPKICommon.TSBCMSSignatureValidity.csvValid;
			if (validateSignature)
			{
				result = sig.Validate();
				if (OnAfterSignatureValidate != null)
					OnAfterSignatureValidate(this, sig, type, true, result);
			}
			TSBCertificateValidity chainValidity = TSBCertificateValidity.cvChainUnvalidated;
			int chainReason = 0;
			if (validateChain && cert != null)
			{
				if (OnBeforeChainValidate != null)
					OnBeforeChainValidate(this, sig, type, true, cert);
				object o = ValidateChain(cert, ForceCompleteChainValidation, ref chainValidity, ref chainReason);
				SBUtils.__Global.FreeAndNil(ref o);
				if (OnAfterChainValidate != null)
					OnAfterChainValidate(this, sig, type, true, cert, chainValidity, chainReason);
			}
			if (OnSignatureValidationResult != null)
				OnSignatureValidationResult(this, sig, type, true, result == SBPKICommon.TSBCMSSignatureValidity.csvValid, chainValidity, chainReason);
			for (int i = 0; i < sig.TimestampCount; i++)
			{
				TElCMSTimestamp ts = sig.get_Timestamps(i);
				bool validateTs = true, validateTsChain = false;
				if (OnBeforeTimestampValidate != null)
					OnBeforeTimestampValidate(this, sig, ts, i == sig.TimestampCount - 1, ref validateTs, ref validateTsChain);
				if (!validateTs)
					continue;
				bool valid = ts.Validate();
				if (OnAfterTimestampValidate != null)
					OnAfterTimestampValidate(this, sig, ts, i == sig.TimestampCount - 1, valid);
				if (OnTimestampValidationResult != null)
					OnTimestampValidationResult(this, ts, i == sig.TimestampCount - 1, valid, TSBCertificateValidity.cvChainUnvalidated, 0);
			}
		}
	}
}
