/*
 * Verifies ASiC containers. Ia opens the container from a path, a byte buffer or a stream and
 * builds one record for each CAdES entry, XAdES entry or standalone timestamp. It then walks the
 * signatures again in the same order, validating each entry into its record, and finally extracts
 * the selected files. ValidateCAdESEntry, ValidateXAdESEntry and an inline timestamp branch share
 * basicValidator, signingCert and signatureValidity as scratch state, and each entry resets that
 * state first. Progress reaches eventSink through direct Fire calls and through the Handle*
 * forwarders wired into basicValidator in the constructor.
 */
using System;
using System.Collections;
using System.IO;
using SBASiCContainer;
using SBArcZip;
using SBCAdES;
using SBCertValidator;
using SBCMS;
using SBCRLStorage;
using SBCustomCertStorage;
using SBOCSPClient;
using SBOCSPStorage;
using SBPKCS7Utils;
using SBStringList;
using SBTSPClient;
using SBX509;
using SBXMLAdESIntf;
using SBXMLSec;

namespace sbx200N
{
/// <summary>
/// Owns a validator, per-message storages and the list of signature records for its whole lifetime;
/// oh releases them.
/// </summary>
[fW("ASiCVerifier", 8194, "")]
public class ASiCVerifier : fl
{
	/// <summary>
	/// Set in the constructor only when the owner is a vrB. While it is null, every Fire call and
	/// every Handle* forwarder is skipped, and validation runs with both decision flags left true.
	/// </summary>
	protected vrB eventSink;
	protected string inputPath;
	protected string extractionPath;
	protected string tempPath;
	/// <summary>
	/// Used by Ia only when inputPath is empty. A non-empty buffer takes precedence over
	/// inputStream.
	/// </summary>
	protected byte[] inputBytes;
	/// <summary>
	/// Refilled on each finished extraction while extractToMemory is set, so it holds the latest
	/// entry read into memory.
	/// </summary>
	protected byte[] extractedData;
	protected bool extractToMemory;
	protected Stream inputStream;
	/// <summary>
	/// 0 extracts nothing, 1 every file, 2 names collected from all signature entries, 3 names
	/// collected only from entries whose validity is 0.
	/// </summary>
	protected int extractionMode;
	/// <summary>
	/// False only inside Ia's extraction loop; the extraction handlers use it to ignore extraction
	/// the container performs on its own.
	/// </summary>
	protected bool notExtracting;
	/// <summary>
	/// Stays the caller's: HandleExtractionFinished releases every extraction stream except this
	/// one.
	/// </summary>
	protected Stream outputStream;
	protected int asicLevel;
	protected string hashAlgorithm;
	protected string contentType;
	protected bool useUTF8Filenames;
	protected vXm basicValidator;
	/// <summary>
	/// These three storages are filled per CAdES signature by LoadValidationElements, and
	/// FindSignerCertificate searches messageCerts first.
	/// </summary>
	protected TElMemoryCertStorage messageCerts;
	protected TElMemoryCRLStorage messageCRLs;
	protected TElOCSPResponseStorage messageOCSPResponses;
	protected vrH signatures;
	/// <summary>
	/// Record of the entry being validated, fetched from signatures by index in Ia; the validate
	/// methods write their results into it.
	/// </summary>
	protected vrv currentSignature;
	/// <summary>
	/// Outcome of the current entry: 0 valid, 1 the value each entry starts from, 2 to 4 from the
	/// conversion methods.
	/// </summary>
	protected int signatureValidity;
	/// <summary>
	/// Owned clone of the current entry's signer or TSA certificate, released and replaced per
	/// entry; null when none was found.
	/// </summary>
	protected mA signingCert;
	/// <summary>
	/// Overall Verify result, returned by ww.
	/// </summary>
	protected bool valid;
	protected string extraValue;

	/// <summary>
	/// A ref T argument cannot be passed to a ref object parameter, so the value goes through an
	/// object local and is cast back; whatever Di.L leaves in the local is written back to obj.
	/// </summary>
	private static void Release<T>(ref T obj) where T : class
	{
		object tmp = obj;
		Di.L(ref tmp);
		obj = (T)tmp;
	}

	// ASiC container support..
	protected TElASiCContainer CreateContainer()
	{
		// The caller owns the returned container, and Ia closes and releases it in its outer
		// finally. Subscribing the extraction handlers here is what lets notExtracting and the
		// extraction settings take effect.
		TElASiCContainer container = new TElASiCContainer((SBBaseClasses.TSBComponentBase)null);
		container.UseUTF8Filenames = useUTF8Filenames;
		container.OnExtractionStart += HandleExtractionStart;
		container.OnExtractionFinished += HandleExtractionFinished;
		// The same basicValidator calls are repeated at the start of every CAdES entry and every
		// standalone timestamp.
		basicValidator.c();
		basicValidator.LL();
		basicValidator.LQ().E();
		((ll)basicValidator).O();
		return container;
	}

	/// <summary>
	/// Maps container-level results: svValid to 0; broken, indeterminate and not-signed to 2; any
	/// other value to 1, the value each entry starts with.
	/// </summary>
	protected int ConvertASiCValidity(TSBASiCSignatureValidity validity)
	{
		switch (validity)
		{
			case TSBASiCSignatureValidity.svValid:
				return 0;
			case TSBASiCSignatureValidity.svBroken:
			case TSBASiCSignatureValidity.svIndeterminate:
			case TSBASiCSignatureValidity.svNotSigned:
				return 2;
			default:
				return 1;
		}
	}

	/// <summary>
	/// Maps CMS results onto the same scale: valid 0, corrupted 2, signer not found 3, and general
	/// failure or any unlisted value 4. For example, csvSignerNotFound yields 3, the same code used
	/// when validation is declined and no signer certificate exists.
	/// </summary>
	protected int ConvertCMSValidity(SBPKICommon.TSBCMSSignatureValidity validity)
	{
		switch (validity)
		{
			case SBPKICommon.TSBCMSSignatureValidity.csvValid:
				return 0;
			case SBPKICommon.TSBCMSSignatureValidity.csvSignatureCorrupted:
				return 2;
			case SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound:
				return 3;
			case SBPKICommon.TSBCMSSignatureValidity.csvGeneralFailure:
				return 4;
			default:
				return 4;
		}
	}

	// CAdES-related
	protected void LoadValidationElements(TElSignedCMSMessage message)
	{
		// The storages are cleared first so certificates and revocation data from a previous CAdES
		// signature cannot be picked as signer candidates for this one.
		messageCerts.Clear();
		messageCRLs.Clear();
		messageOCSPResponses.Clear();
		// OCSP responses come back as a plain list and are copied one by one into the typed
		// storage. The list is released even if extraction throws.
		ArrayList responses = new ArrayList();
		try {
			message.ExtractAllValidationElements(messageCerts, messageCRLs, responses);
			for (int idx = 0; idx < responses.Count; idx++)
			{
				messageOCSPResponses.Add(responses[idx] as TElOCSPResponse);
			}
		} finally {
			Release(ref responses);
		}
		// The message's own certificates, CRLs and OCSP responses are then passed to lm together
		// with the matching basicValidator collections.
		lm.V(message.Certificates, basicValidator.LV(), true);
		lm.Q(message.CRLs, basicValidator.Ln(), true);
		lm.D(message.OCSPResponses, basicValidator.Lb(), true);
	}

	/// <summary>
	/// Searches by issuer and serial number when the signer is identified that way, otherwise by
	/// subject key identifier. messageCerts is searched first, and basicValidator.cc() only when
	/// nothing matched and that storage exists. The returned certificate stays in its storage,
	/// which is why callers clone it into signingCert.
	/// </summary>
	protected TElX509Certificate FindSignerCertificate(TElPKCS7Issuer issuer)
	{
		TElX509Certificate result = null;
		TElCertificateLookup lookup = new TElCertificateLookup((System.ComponentModel.Component)null);
		try {
			if (issuer.IssuerType == TSBPKCS7IssuerType.itIssuerAndSerialNumber)
			{
				lookup.SerialNumber = issuer.SerialNumber;
				lookup.IssuerRDN.Assign(issuer.Issuer);
				lookup.Criteria = 1025;
			}
			else
			{
				lookup.SubjectKeyIdentifier = issuer.SubjectKeyIdentifier;
				lookup.Criteria = 128;
			}
			int index = messageCerts.FindFirst(lookup);
			if (index >= 0)
			{
				result = messageCerts[index];
			}
			if ((result == null) && (basicValidator.cc() != null))
			{
				index = basicValidator.cc().K(issuer);
				if (index >= 0)
				{
					result = basicValidator.cc().x(index).at_;
				}
			}
		} finally {
			Release(ref lookup);
		}
		return result;
	}

	/// <summary>
	/// Returns the TSA certificate of a standalone container timestamp; the timestamp branch of Ia
	/// clones it into signingCert.
	/// </summary>
	protected TElX509Certificate GetTimestampSigner(TElClientTSPInfo info)
	{
		return info.GetSignerCertificate();
	}

	/// <summary>
	/// Validates one CAdES entry into currentSignature and basicValidator. Ia must set
	/// currentSignature first and must already have run LoadValidationElements for the entry's CMS
	/// message. The steps run in this order: reset state, find the signer, record policy and level,
	/// ask the sink, check the signature, optionally check the chain, then validate every embedded
	/// timestamp.
	/// </summary>
	protected void ValidateCAdESEntry(TElASiCCAdESSignatureEntry entry)
	{
		bool[] validateFlag = null;
		bool[] validateChainFlag = null;
		TElX509CertificateValidator timestampValidator = null;

		// Each entry starts at 1, so a skipped or aborted validation never reports the previous
		// entry's 0.
		signatureValidity = 1;
		basicValidator.T();
		basicValidator.LC();
		basicValidator.c();
		basicValidator.LL();
		basicValidator.LQ().E();
		((ll)basicValidator).O();
		// Releasing before the lookup matters because later checks test signingCert against null;
		// a leftover certificate would make a signer-less entry look found.
		Release(ref signingCert);
		TElCMSSignature signature = entry.Signature;
		TElCAdESSignatureProcessor processor = new TElCAdESSignatureProcessor(signature);
		try {
			processor.TrustedCertificates = ((ll)basicValidator).b();

			Release(ref signingCert);
			TElX509Certificate signer = FindSignerCertificate(signature.Signer);
			if (signer != null)
			{
				signingCert = new mA();
				signer.Clone(signingCert.at_, false);
			}
			// Hash algorithm and content type are recorded before any validation, so they are set
			// even when the event sink declines validation.
			hashAlgorithm = ZX.xj(signature.DigestAlgorithm);
			contentType = SBStrUtils.__Global.OIDToStr(signature.ContentType);

			basicValidator.JJ(true);
			basicValidator.Jc(signature.TimestampCount > 0);
			basicValidator.Jt(Di.g(signature.SigningTime));
			basicValidator.JO(Di.g(signature.SigningTime));

			// Policy details are copied only when the signature carries an explicit policy. CPS
			// URI and user notice are the two qualifier types handled, and a later qualifier of
			// the same type overwrites the earlier values.
			if (signature.SignaturePolicy.Included)
			{
				basicValidator.JN(SBStrUtils.__Global.OIDToStr(signature.SignaturePolicy.PolicyIdentifier));
				basicValidator.Ja(signature.SignaturePolicy.PolicyHash.HashValue);
				basicValidator.Jr(ZX.xj(signature.SignaturePolicy.PolicyHash.HashAlgorithm));
				for (int idx = 0; idx < signature.SignaturePolicy.QualifierCount; idx++)
				{
					if (signature.SignaturePolicy[idx].QualifierType == TSBSPQualifierType.spqtCPSURI)
					{
						basicValidator.JQ(signature.SignaturePolicy[idx].URI);
					}
					else if (signature.SignaturePolicy[idx].QualifierType == TSBSPQualifierType.spqtUserNotice)
					{
						// The array from PJ goes through Di.F with this qualifier's count and is
						// then filled index by index. A notice with numbers 1 and 3 writes 1 at
						// position 0 and 3 at position 1.
						int[] noticeNumbers = basicValidator.PJ();
						noticeNumbers = Di.F(noticeNumbers, signature.SignaturePolicy[idx].NoticeNumberCount);
						for (int pos = 0; pos < signature.SignaturePolicy[idx].NoticeNumberCount; pos++)
						{
							noticeNumbers[pos] = signature.SignaturePolicy[idx][pos];
						}
						basicValidator.JI(noticeNumbers);
						basicValidator.Jg(signature.SignaturePolicy[idx].Organization);
						basicValidator.JP(signature.SignaturePolicy[idx].ExplicitText);
					}
				}
			}

			// Forms are tested from the most complete downwards, and the first match wins, because
			// a richer signature also passes the simpler tests. A signature passing both
			// IsBaselineT and IsT gets 10, not 3; no match leaves 0.
			if (processor.IsBaselineLTA(false)) asicLevel = 12;
			else if (processor.IsExtendedA(false)) asicLevel = 21;
			else if (processor.IsBaselineLT(false)) asicLevel = 11;
			else if (processor.IsExtendedXLType2(false)) asicLevel = 20;
			else if (processor.IsExtendedXLType1(false)) asicLevel = 19;
			else if (processor.IsXLType2(false)) asicLevel = 8;
			else if (processor.IsXLType1(false)) asicLevel = 7;
			else if (processor.IsExtendedXType2(false)) asicLevel = 18;
			else if (processor.IsExtendedXType1(false)) asicLevel = 17;
			else if (processor.IsXType2(false)) asicLevel = 6;
			else if (processor.IsXType1(false)) asicLevel = 5;
			else if (processor.IsExtendedC(false)) asicLevel = 16;
			else if (processor.IsC(false)) asicLevel = 4;
			else if (processor.IsBaselineT()) asicLevel = 10;
			else if (processor.IsExtendedT()) asicLevel = 15;
			else if (processor.IsT()) asicLevel = 3;
			else if (processor.IsExtendedEPES()) asicLevel = 14;
			else if (processor.IsEPES()) asicLevel = 2;
			else if (processor.IsBaselineB()) asicLevel = 9;
			else if (processor.IsExtendedBES()) asicLevel = 13;
			else if (processor.IsBES()) asicLevel = 1;
			else asicLevel = 0;

			// Both default to true. With an event sink, the handler's answers are read back from
			// the flag arrays after FireSignatureFound. The arrays are declared at method scope
			// because ValidateTimestamp later receives them by ref.
			bool validateSignature = true;
			bool validateChain = true;
			if (eventSink != null)
			{
				validateFlag = Di.xx(true);
				validateChainFlag = Di.xx(true);
				eventSink.FireSignatureFound(currentSignature.vy(), currentSignature.vJ(), currentSignature.vf(), signingCert != null, validateFlag, validateChainFlag);
				validateSignature = Di.xp(validateFlag);
				validateChain = Di.xp(validateChainFlag);
			}

			if (validateSignature)
			{
				O(0, "CASiCVerifier.BeforeSignatureValidate.CMSSignature", signature);
				O(0, "CASiCVerifier.BeforeSignatureValidate.SignatureProcessor", processor);
				// The CMS result is converted before it is reported, so the sink sees the
				// component's numeric scale.
				SBPKICommon.TSBCMSSignatureValidity cmsValidity = signature.Validate();
				signatureValidity = ConvertCMSValidity(cmsValidity);
				if (eventSink != null)
				{
					eventSink.FireSignatureValidated(currentSignature.vy(), currentSignature.vJ(), currentSignature.vf(), signatureValidity);
				}

				if (validateChain)
				{
					// The processor takes its chain settings from the component: forced complete
					// validation, ignored chain errors, revocation checking whenever the
					// revocation option is not 0, offline mode and grace period p. A validation
					// moment is applied only when LW() is not empty.
					processor.ForceCompleteChainValidation = gy_;
					processor.IgnoreChainValidationErrors = Kn();
					processor.PerformRevocationCheck = ha_ != 0;
					processor.OfflineMode = Iz();
					processor.GracePeriod = p;
					if (!SBUtils.__Global.IsEmptyDateTime(basicValidator.LW()))
					{
						processor.ValidationMoment = basicValidator.LW();
					}
					((ll)basicValidator).O();
					// Validation elements embedded in the signed message are moved into
					// basicValidator's collections before processor.Validate, so chain building
					// can use them.
					ArrayList responses = new ArrayList();
					try {
						signature.GetSignedCMSMessage().ExtractAllValidationElements(basicValidator.M(), ((ll)basicValidator).I(), responses);
						for (int idx = 0; idx < responses.Count; idx++)
						{
							basicValidator.E().Add(responses[idx] as TElOCSPResponse);
						}
					} finally {
						Release(ref responses);
					}
					processor.TrustedCertificates = ((ll)basicValidator).b();
					// These handlers let the processor's internal certificate validators take
					// basicValidator's setup and record the signer's chain result. They are
					// subscribed on a processor that this method releases.
					processor.OnCertValidatorPrepared += HandleCertValidatorPrepared;
					processor.OnCertValidatorFinished += HandleCertValidatorFinished;
					O(0, "CAdESVerifier.BeforeChainValidate.CMSSignature", signature);
					O(0, "CAdESVerifier.BeforeChainValidate.SignatureProcessor", processor);
					processor.Validate();
					if (eventSink != null)
					{
						string certName;
						if (signingCert != null)
						{
							certName = signingCert.Hc();
						}
						else
						{
							certName = "";
						}
						// A missing signer is reported with an empty name. The reason passed is
						// always 0, while the chain result comes from cf().
						eventSink.FireChainValidated(certName, basicValidator.cf(), 0);
					}
					if (signingCert != null)
					{
						basicValidator.E(signingCert.at_);
					}
					currentSignature.e = basicValidator.LQ().N();
				}
			}
			else
			{
				// Declining validation without a signer certificate yields 3; with a signer, the
				// value stays 1.
				if (signingCert == null)
				{
					signatureValidity = 3;
				}
			}

			// Timestamps are processed even when signature validation was declined. Signature
			// timestamps, content timestamps and validation timestamps run in that order, each
			// with its own type code.
			for (int idx = 0; idx < signature.TimestampCount; idx++)
			{
				ValidateTimestamp(signature.get_Timestamps(idx), 12, ref validateFlag, ref validateChainFlag, ref timestampValidator);
			}

			for (int idx = 0; idx < signature.ContentTimestampCount; idx++)
			{
				ValidateTimestamp(signature.get_ContentTimestamps(idx), 5, ref validateFlag, ref validateChainFlag, ref timestampValidator);
			}

			for (int idx = 0; idx < signature.ValidationTimestampCount; idx++)
			{
				ValidateTimestamp(signature.get_ValidationTimestamps(idx), 0, ref validateFlag, ref validateChainFlag, ref timestampValidator);
			}
		} finally {
			// The processor is released on every path, while signingCert survives for the caller.
			Release(ref processor);
		}
	}

	// XAdES-based ASiC containers support..
	protected void ValidateXAdESEntry(TElASiCXAdESSignatureEntry entry)
	{
		// Starts at 1 like the CAdES path. Unlike that path, this method returns early when
		// validation is declined, and it processes no timestamps.
		signatureValidity = 1;
		// Resetting the validator and the embedded BES cert
		basicValidator.LI();
		Release(ref signingCert);
		// basicValidator is bound to the entry's own XAdES processor, and the level comes from
		// that processor's form through vrN.F.
		basicValidator.b((TElXAdESVerifier)(object)entry.XAdESProcessor);

		basicValidator.Ls();
		((ll)basicValidator).O();
		asicLevel = vrN.F(basicValidator.Le().XAdESForm);
		hashAlgorithm = ZX.xj(entry.HashAlgorithm);
		O(0, "CASiCVerifier.BeforeValidateSignature.XMLVerifier", entry.Verifier);
		O(0, "CASiCVerifier.BeforeValidateSignature.XAdESVerifier", entry.XAdESProcessor);

		// The signer comes from the first X509Data KeyInfo item that yields a certificate. Its
		// single certificate is tried first, then the certificate at the index returned for chain
		// 0, then the storage's first certificate. x509Data keeps the last item examined, and its
		// storage is reused for chain validation below.
		TElXMLKeyInfoX509Data x509Data = null;
		for (int idx = 0; idx < entry.Verifier.Signature.KeyInfo.Count; idx++)
		{
			if (entry.Verifier.Signature.KeyInfo[idx] is TElXMLKeyInfoX509Data)
			{
				x509Data = entry.Verifier.Signature.KeyInfo[idx] as TElXMLKeyInfoX509Data;
				TElX509Certificate cert = null;
				if (x509Data.Certificate != null)
				{
					cert = x509Data.Certificate;
				}
				else if ((x509Data.CertStorage != null) && (x509Data.CertStorage.Count > 0))
				{
					if (x509Data.CertStorage.ChainCount > 0)
					{
						cert = x509Data.CertStorage[x509Data.CertStorage.get_Chains(0)];
					}
					else
					{
						cert = x509Data.CertStorage[0];
					}
				}
				if (cert != null)
				{
					signingCert = new mA();
					cert.Clone(signingCert.at_, true);
					break;
				}
			}
		}

		bool validateSignature = true;
		bool validateChain = true;
		if (eventSink != null)
		{
			bool[] validateFlag = Di.xx(true);
			bool[] validateChainFlag = Di.xx(true);
			eventSink.FireSignatureFound(currentSignature.vy(), currentSignature.vJ(), currentSignature.vf(), signingCert != null, validateFlag, validateChainFlag);
			validateSignature = Di.xp(validateFlag);
			validateChain = Di.xp(validateChainFlag);
		}

		if (!validateSignature)
		{
			if (signingCert == null)
			{
				signatureValidity = 3;
			}
			else
			{
				signatureValidity = 1;
			}
			return;
		}

		// The container-level result is the starting point. A 0 can still drop to 2 when Lk() is
		// true and the extra check x(false, false) fails.
		signatureValidity = ConvertASiCValidity(entry.Validity);
		if (basicValidator.Le() != null)
		{
			O(0, "ASiCVerifier.AfterPrepareVerifier.XAdESVerifier", basicValidator.Le());
			if ((signatureValidity == 0) && basicValidator.Lk())
			{
				basicValidator.Ls();
				if (!basicValidator.x(false, false))
				{
					signatureValidity = 2;
				}
			}
		}

		if (eventSink != null)
		{
			eventSink.FireSignatureValidated(currentSignature.vy(), currentSignature.vJ(), currentSignature.vf(), signatureValidity);
		}

		// Chain work happens only for a valid signature. When Lk() is true, the validator handles
		// it through x(validateChain, true); otherwise the signer is validated together with its
		// X509Data certificates when present.
		if (signatureValidity == 0)
		{
			if (basicValidator.Lk())
			{
				O(0, "ASiCVerifier.BeforeVerifyXAdES.XAdESVerifier", basicValidator.Le());
				((ll)basicValidator).O();
				basicValidator.x(validateChain, true);
			}
			else if (validateChain)
			{
				((ll)basicValidator).O();
				if (signingCert != null)
				{
					if (x509Data != null)
					{
						basicValidator.E(signingCert.at_, x509Data.CertStorage);
					}
					else
					{
						basicValidator.E(signingCert.at_, (TElCustomCertStorage)null);
					}
				}
			}

			// D and e of the record are set only here; Ia afterwards rewrites enu, env and d.
			currentSignature.env = basicValidator.cf();
			currentSignature.d = basicValidator.cy();
			currentSignature.D = basicValidator.cb();
			if (signingCert != null)
			{
				basicValidator.E(signingCert.at_);
			}
			currentSignature.e = basicValidator.LQ().N();
		}
	}

	/// <summary>
	/// Appends in order without removing duplicates. A name covered by two entries is listed twice,
	/// which does not change the IndexOf checks during extraction.
	/// </summary>
	protected void AppendStrings(TElStringList source, TElStringList target)
	{
		for (int idx = 0; idx < source.Count; idx++)
		{
			target.Add(source[idx]);
		}
	}

	/// <summary>
	/// Called by the CAdES processor for each certificate validator it creates, so basicValidator
	/// applies its settings and attaches the validator before chain validation starts.
	/// </summary>
	protected void HandleCertValidatorPrepared(object sender, ref TElX509CertificateValidator certValidator, TElX509Certificate certificate)
	{
		basicValidator.y(certValidator);
		basicValidator.D().M(certValidator);
	}

	protected void HandleCertValidatorFinished(object sender, TElX509CertificateValidator certValidator, TElX509Certificate certificate, TSBCertificateValidity validity, int reason)
	{
		// Only the signing certificate's result is recorded, so chain results for intermediate
		// certificates do not overwrite it. Nothing is recorded when no signer certificate was
		// found.
		if ((signingCert != null) && certificate.SameCertificate(signingCert.at_))
		{
			// The validator's log is concatenated after cb()'s current text before being passed to
			// dn.
			basicValidator.dn(basicValidator.cb() + certValidator.InternalLogger.Log.Text);
			basicValidator.ds(ZX.A(validity));
			basicValidator.dV(ZX.N(reason));
			basicValidator.D().F(certValidator);
		}
	}

	/// <summary>
	/// Extraction is approved by default. With an event sink, the target the handler chooses
	/// decides: a returned path wins, then outputStream, then a new memory stream when
	/// extractToMemory is set; otherwise the entry is skipped. Without an event sink, the
	/// container's own target is used unchanged.
	/// </summary>
	protected void HandleExtractionStart(object sender, TElZipArchiveDirectoryEntry entry, ref bool extract)
	{
		extract = true;
		if (notExtracting) // If not extracting, but enumerating contents (happens with built-in extraction in raw ZIP files),...
		{
			return;
		}
		if (eventSink != null)
		{
			// Preserving the original path for 'dumb' event handlers
			string[] path = Di.xf(entry.ExtractionPath);
			// Cleared before the event, so memory extraction happens only when something sets the
			// flag again during the event.
			extractToMemory = false;
			eventSink.FireFileExtractionStart(entry.FileName, entry.FileSize, Di.g(entry.FileDateModified), path);
			// It is crucial not to process ExtractionDir or essentially any properties except
			// ExtractionPath and ExtractionStream. Both values can be made invalid if we try
			// to open the container as ASiCX and iterate through its directory, but there's nothing
			// wrong with the container per se. Therefore, acting only based on the explicitly provided
			// extraction info.
			string newPath = Di.xR(path);
			if (!SBStrUtils.__Global.StringIsEmpty(newPath))
			{
				entry.ExtractionPath = newPath;
			}
			else if (outputStream != null)
			{
				entry.ExtractionStream = outputStream;
			}
			else if (extractToMemory)
			{
				// The memory stream becomes the entry's extraction stream;
				// HandleExtractionFinished reads it into extractedData and then releases it.
				Stream memory = new MemoryStream();
				entry.ExtractionStream = memory;
			}
			else
			{
				extract = false;
			}
		}
	}

	/// <summary>
	/// Reads data back only while Ia's extraction loop runs. For memory extraction, extractedData
	/// is sized from the stream length and read from position 0. Every attached stream is released
	/// except the caller's outputStream.
	/// </summary>
	protected void HandleExtractionFinished(object sender, TElZipArchiveDirectoryEntry entry)
	{
		extractedData = Di.M(extractedData, 0);
		Stream stream = null;
		if (!notExtracting && (entry.ExtractionStream is Stream))
		{
			try {
				stream = entry.ExtractionStream;
				if (extractToMemory)
				{
					extractedData = Di.M(extractedData, (int)stream.Length);
					stream.Position = 0L;
					stream.Read(extractedData, 0, extractedData != null ? extractedData.Length : 0);
				}
			} finally {
				if (stream != outputStream)
				{
					Release(ref stream);
				}
			}
		}
	}

	// ------------------ Events
	protected void HandleChainValidated(string certName, int validity, int reason)
	{
		// Each of these forwarders is wired into basicValidator in the constructor; it passes its
		// arguments to the sink unchanged and does nothing when there is no sink.
		if (eventSink != null)
		{
			eventSink.FireChainValidated(certName, validity, reason);
		}
	}

	protected void HandleTimestampFound(string issuer, byte[] serialNumber, byte[] keyIdentifier, bool certFound, bool[] validateTimestamp, bool[] validateChain)
	{
		if (eventSink != null)
		{
			eventSink.FireTimestampFound(issuer, serialNumber, keyIdentifier, certFound, validateTimestamp, validateChain);
		}
	}

	protected void HandleTimestampValidated(string issuer, byte[] serialNumber, byte[] keyIdentifier, string time, int validity, int chainValidity, int reason)
	{
		if (eventSink != null)
		{
			eventSink.FireTimestampValidated(issuer, serialNumber, keyIdentifier, time, validity, chainValidity, reason);
		}
	}

	protected void HandleStoreCertificate(byte[] data, string[] uri)
	{
		if (eventSink != null)
		{
			eventSink.FireStoreCertificate(data, uri);
		}
	}

	protected void HandleStoreCRL(byte[] data, string[] uri)
	{
		if (eventSink != null)
		{
			eventSink.FireStoreCRL(data, uri);
		}
	}

	protected void HandleStoreOCSPResponse(byte[] data, string[] uri)
	{
		if (eventSink != null)
		{
			eventSink.FireStoreOCSPResponse(data, uri);
		}
	}

	protected void HandleRetrieveCertificate(string uri)
	{
		if (eventSink != null)
		{
			eventSink.FireRetrieveCertificate(uri);
		}
	}

	protected void HandleRetrieveCRL(string uri)
	{
		if (eventSink != null)
		{
			eventSink.FireRetrieveCRL(uri);
		}
	}

	protected void HandleRetrieveOCSPResponse(string uri)
	{
		if (eventSink != null)
		{
			eventSink.FireRetrieveOCSPResponse(uri);
		}
	}

	protected void HandleTimestampRequest(DU request, string data)
	{
		// The request object is not forwarded; only the data text reaches the sink, as a
		// TimestampRequest notification.
		if (eventSink != null)
		{
			eventSink.FireNotification("TimestampRequest", data);
		}
	}

	// ------------------ PROPERTIES

	/// <summary>
	/// The path of the ASiC container to process.
	/// </summary>
	public string I()
	{
		return inputPath;
	}

	/// <summary>
	/// The path of the ASiC container to process.
	/// </summary>
	public void P(string value)
	{
		// Ia rejects a path together with an input stream. A byte buffer set alongside a path goes
		// unused, because the path is tried first.
		inputPath = value;
	}

	/// <summary>
	/// Input stream that holds the ASiC container data.
	/// </summary>
	public Stream K()
	{
		return inputStream;
	}

	/// <summary>
	/// Input stream that holds the ASiC container data.
	/// </summary>
	public void H(Stream value)
	{
		// Used only when the path is empty and the byte buffer is empty.
		inputStream = value;
	}

	/// <summary>
	/// Stream that receives the extracted data.
	/// </summary>
	public Stream F()
	{
		return outputStream;
	}

	/// <summary>
	/// Stream that receives the extracted data.
	/// </summary>
	public void q(Stream value)
	{
		// Assigned to every entry the event handler leaves without a path, so several extracted
		// files are written one after another into this stream.
		outputStream = value;
	}

	/// <summary>
	/// The path to extract the files to, if the extraction is enabled.
	/// </summary>
	public string V()
	{
		return extractionPath;
	}

	/// <summary>
	/// The path to extract the files to, if the extraction is enabled.
	/// </summary>
	public void V(string value)
	{
		// Passed to container.Extract for each selected entry.
		extractionPath = value;
	}

	/// <summary>
	/// Buffer that holds the input ASiC container in the form of a byte string.
	/// </summary>
	public byte[] j()
	{
		return inputBytes;
	}

	/// <summary>
	/// Buffer that holds the input ASiC container in the form of a byte string.
	/// </summary>
	public void E(byte[] value)
	{
		inputBytes = Di.xE(value);
	}

	/// <summary>
	/// Data extracted from the container.
	/// </summary>
	public byte[] S()
	{
		return extractedData;
	}

	/// <summary>
	/// Temporary path setting.
	/// </summary>
	public string c()
	{
		return tempPath;
	}

	/// <summary>
	/// Temporary path setting.
	/// </summary>
	public void j(string value)
	{
		tempPath = value;
	}

	public int q()
	{
		// Values outside 0 to 3 read back as 0.
		switch (extractionMode)
		{
			case 1:
				return 1;
			case 2:
				return 2;
			case 3:
				return 3;
			default:
				return 0;
		}
	}

	public void x([DX("ASiCExtractionMode")] int mode)
	{
		// Any other mode is passed to Di.w with an error message, and extractionMode keeps its
		// previous value.
		switch (mode)
		{
			case 1:
				extractionMode = 1;
				break;
			case 2:
				extractionMode = 2;
				break;
			case 3:
				extractionMode = 3;
				break;
			case 0:
				extractionMode = 0;
				break;
			default:
				Di.w(16777220, "Unsupported extraction mode");
				break;
		}
	}

	/// <summary>
	/// The level of the ASiC container as obtained during processing.
	/// </summary>
	public int U()
	{
		// 0 when no form test matched or nothing was processed; otherwise the code from the last
		// entry validated.
		return asicLevel;
	}

	public string r()
	{
		return hashAlgorithm;
	}

	public string b()
	{
		return contentType;
	}

	public vrH T()
	{
		return signatures;
	}

	public vrv M()
	{
		return currentSignature;
	}

	/// <summary>
	/// Main validation outcome value.
	/// </summary>
	public int E()
	{
		// Reflects the last entry processed rather than the container as a whole; ww gives the
		// overall outcome.
		return signatureValidity;
	}

	/// <summary>
	/// Contains the signing certificate for which the latest signature has been validated. If the signature
	/// and the signer certificate are not found, this will be empty.
	/// </summary>
	public mA wn()
	{
		return signingCert;
	}

	public bool ww()
	{
		// Initially false. Verify sets it true, then clears it on any exception or when
		// signatureValidity is nonzero after the validation loop.
		return valid;
	}

	public string wI()
	{
		// These accessors pass straight through to basicValidator, so the values they return
		// change whenever Verify resets or refills it.
		return basicValidator.LT();
	}

	public void c(string value)
	{
		basicValidator.JM(value);
	}

	public bool wK()
	{
		return basicValidator.cA();
	}

	public void IU(bool value)
	{
		basicValidator.dd(value);
	}

	public int wp()
	{
		return basicValidator.cW();
	}

	public void II(int value)
	{
		basicValidator.dr(value);
	}

	public bool wh()
	{
		return basicValidator.cH();
	}

	public void IK(bool value)
	{
		basicValidator.dm(value);
	}

	public int wG()
	{
		return basicValidator.cq();
	}

	public void IS([DX("RevocationCheckOption")] int value)
	{
		basicValidator.dh(value);
	}

	public bool wl()
	{
		return basicValidator.cl();
	}

	public void Iy(bool value)
	{
		basicValidator.dt(value);
	}

	/// <summary>
	/// Whether the extracted data is kept in memory.
	/// </summary>
	public bool wF()
	{
		return extractToMemory;
	}

	/// <summary>
	/// Whether the extracted data is kept in memory.
	/// </summary>
	public void IM(bool value)
	{
		extractToMemory = value;
	}

	public lX wV()
	{
		return basicValidator.S();
	}

	public void Ir(lX value)
	{
		basicValidator.O(value);
	}

	public lX wj()
	{
		return basicValidator.cc();
	}

	public void IO(lX value)
	{
		basicValidator.j(value);
	}

	public lX wS()
	{
		return basicValidator.ct();
	}

	public void IG(lX value)
	{
		basicValidator.x(value);
	}

	public lN wc()
	{
		return basicValidator.cO();
	}

	public void Iw(lN value)
	{
		basicValidator.I(value);
	}

	public lU wa()
	{
		return basicValidator.cJ();
	}

	public void In(lU value)
	{
		basicValidator.Z(value);
	}

	public string wY()
	{
		return basicValidator.LO();
	}

	public string wq()
	{
		return basicValidator.LF();
	}

	public string wU()
	{
		return basicValidator.cb();
	}

	public int wr()
	{
		return basicValidator.cf();
	}

	public int wb()
	{
		return basicValidator.cy();
	}

	public int wT()
	{
		return basicValidator.LQ().N();
	}

	public lX wM()
	{
		return basicValidator.LV();
	}

	public lN wX()
	{
		return basicValidator.Ln();
	}

	public lU wd()
	{
		return basicValidator.Lb();
	}

	public mA wo()
	{
		return basicValidator.LH();
	}

	public bool wE()
	{
		return basicValidator.Lx();
	}

	public lW wz()
	{
		return basicValidator.LU();
	}

	public string In()
	{
		return basicValidator.Lz();
	}

	public string Iw()
	{
		return basicValidator.PC();
	}

	public string II()
	{
		byte[] hash = basicValidator.PP();
		// A null hash is passed with length 0.
		return Di.Q(hash, 0, hash != null ? hash.Length : 0);
	}

	public string IK()
	{
		return basicValidator.PI();
	}

	public string Ip()
	{
		return basicValidator.Ps();
	}

	public string Ih()
	{
		return basicValidator.Pd();
	}

	public string IG()
	{
		return basicValidator.Pg();
	}

	public string Il()
	{
		return basicValidator.Pe();
	}

	public WE IF()
	{
		return basicValidator.cR();
	}

	public Wf IV()
	{
		return basicValidator.cp();
	}

	public lX Ij()
	{
		return basicValidator.N();
	}

	public void Il(lX value)
	{
		basicValidator.g(value);
	}

	public lX IS()
	{
		return ((ls)basicValidator).x();
	}

	public string Ic()
	{
		return extraValue;
	}

	public void IT(string value)
	{
		extraValue = value;
	}

	// -- Protected members..

	protected override string td(string name)
	{
		// basicValidator's setting names are tried first, so a name it knows is never answered
		// here. The local names follow, and unknown names go to the base class.
		if (basicValidator.tQ(name))
		{
			return basicValidator.tX(name);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "PolicyUNOrganization", true))
		{
			return oB().oi(i);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "PolicyUNNumbers", true))
		{
			return oB().oi(basicValidator.PJ());
		}
		else if (SBStrUtils.__Global.StringEquals(name, "PolicyExplicitText", true))
		{
			return oB().oi(d);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "IgnoreChainValidationErrors", true))
		{
			return oB().oi(Kn());
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ExtractToMemory", true))
		{
			return oB().oi(Kw());
		}
		else if (SBStrUtils.__Global.StringEquals(name, "UseUTF8Filenames", true))
		{
			return oB().oi(useUTF8Filenames);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
		{
			return oB().oi(e);
		}
		else
		{
			return base.td(name);
		}
	}

	protected override void s(string name, string value)
	{
		// Mirrors td, except that the Policy* names are readable only; writing one falls through
		// to base.s.
		if (basicValidator.tQ(name))
		{
			basicValidator.to(name, value);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "IgnoreChainValidationErrors", true))
		{
			IV(oB().b(value, Kn()));
		}
		else if (SBStrUtils.__Global.StringEquals(name, "ExtractToMemory", true))
		{
			Ia(oB().b(value, Kw()));
		}
		else if (SBStrUtils.__Global.StringEquals(name, "UseUTF8Filenames", true))
		{
			useUTF8Filenames = oB().b(value, useUTF8Filenames);
		}
		else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
		{
			e = oB().A(value);
		}
		else
		{
			base.s(name, value);
		}
	}

	public ASiCVerifier(object owner, object context) : base(owner, context)
	{
		// Any other owner leaves eventSink null, which disables all events.
		if (owner is vrB)
			eventSink = (vrB)owner;
		inputPath = "";
		inputStream = null;
		inputBytes = Di.w();
		extractionMode = 0;
		// Stays true outside Ia's extraction loop, so the extraction handlers ignore extraction
		// the container does during opening and validation.
		notExtracting = true;
		messageCerts = new TElMemoryCertStorage();
		messageCRLs = new TElMemoryCRLStorage();
		messageOCSPResponses = new TElOCSPResponseStorage();
		asicLevel = 0;
		hashAlgorithm = "Unknown";
		contentType = "";
		signatures = new vrH();
		currentSignature = null;
		signatureValidity = 1;
		valid = false;
		signingCert = null;

		tempPath = "";
		extractionPath = "";
		extraValue = "";

		basicValidator = new vXm();
		// Every basicValidator callback routes to a Handle* forwarder, which then reaches
		// eventSink.
		basicValidator.Jv(new vXQ(HandleTimestampFound));
		basicValidator.Jl(new vXi(HandleTimestampValidated));
		basicValidator.Jw(new vXE(HandleChainValidated));
		basicValidator.Js(new vXD(HandleStoreCertificate));
		basicValidator.JD(new vXA(HandleStoreCRL));
		basicValidator.Jz(new vXZ(HandleStoreOCSPResponse));
		basicValidator.Xc(new vXg(HandleRetrieveCertificate));
		basicValidator.XJ(new vXT(HandleRetrieveCRL));
		basicValidator.XX(new vXJ(HandleRetrieveOCSPResponse));
		basicValidator.XO(new vNc(HandleTimestampRequest));

		useUTF8Filenames = true;
		AZ.D().x();
	}

	// --------------------
	public override void oh()
	{
		// Releases everything the verifier created. eventSink and the caller's streams are not
		// touched.
		Release(ref signatures);
		Release(ref messageCerts);
		Release(ref messageCRLs);
		Release(ref messageOCSPResponses);
		Release(ref signingCert);
		Release(ref basicValidator);
		base.oh();
	}

	/*
	 * 
	 * VERIFICATION
	 * 
	 */
	/// <summary>
	/// Performs the validation of the container.
	/// </summary>
	[fZ("Verify")]
	public void Ia()
	{
		TSBCertificateValidity validity = default(TSBCertificateValidity);
		int reason = 0;
		Stream bufferStream = null;

		// Input is taken from the path, else from a non-empty byte buffer, else from inputStream.
		// For example, with an empty path, a 10-byte buffer and a stream set, the buffer is
		// wrapped in a memory stream and the stream is ignored.
		bool noInput = SBStrUtils.__Global.StringIsEmpty(inputPath) && (inputStream == null) && ((inputBytes != null ? inputBytes.Length : 0) == 0);
		if (noInput)
		{
			Di.w(1048578, "Neither input filename nor an input stream have been provided");
		}
		if (!SBStrUtils.__Global.StringIsEmpty(inputPath) && (inputStream != null))
		{
			Di.w(1048578, "Either input filename or input stream should be specified, but not both");
		}
		if (!SBStrUtils.__Global.StringIsEmpty(inputPath) && !File.Exists(inputPath))
		{
			Di.w(16777221, "The input file does not exist");
		}
		// Starts true and is cleared by a nonzero final validity or by any exception.
		valid = true;
		TElASiCContainer container = CreateContainer();
		TElStringList allFiles = new TElStringList();
		TElStringList validFiles = new TElStringList();

		try {
			try {
				O(0, "CASiCVerifier.BeforeOpenContainer.ASiCContainer", container);

				if (SBStrUtils.__Global.StringIsEmpty(inputPath))
				{
					if ((inputBytes != null ? inputBytes.Length : 0) > 0)
					{
						// The buffer is copied into a memory stream rewound to 0 before opening.
						// The inner finally releases that stream once processing ends.
						bufferStream = new MemoryStream();
						bufferStream.Write(inputBytes, 0, inputBytes != null ? inputBytes.Length : 0);
						bufferStream.Position = 0L;
						container.Open(bufferStream);
					}
					else
					{
						container.Open(inputStream);
					}
				}
				else
				{
					container.Open(inputPath, true);
				}

				try {
					string signedFileName;
					// Only ASiC-S containers have a single signed entry name, and every record
					// receives it. For other forms, records get an empty name.
					if (container.SignatureForm == TSBASiCSignatureForm.sffASiCS)
					{
						signedFileName = container.ASiCSSignedEntry().FileName;
					}
					else
					{
						signedFileName = "";
					}
					// The first pass builds records in container order. The second pass walks the
					// same order with infoIndex, so the two loops must stay in step or records
					// pair with the wrong entries.
					currentSignature = null;
					signatures.Clear();
					for (int sigIndex = 0; sigIndex < container.ASiCSignatureCount; sigIndex++)
					{
						TElASiCSignature asicSignature = container.get_ASiCSignatures(sigIndex);

						if (asicSignature is TElASiCCAdESSignature)
						{
							// CAdES
							TElASiCCAdESSignature cadesSignature = asicSignature as TElASiCCAdESSignature;
							for (int entryIndex = 0; entryIndex < cadesSignature.SignatureEntryCount; entryIndex++)
							{
								vrv info = new vrv();
								try {
									// A record whose fill fails is released before the exception
									// propagates, so it is never added to signatures.
									info.g(cadesSignature, cadesSignature[entryIndex], signedFileName);
								} catch (Exception) {
									Release(ref info);
									throw;
								}
								signatures.L(info);
							}
						}
						else if (asicSignature is TElASiCXAdESSignature)
						{
							// XAdES
							TElASiCXAdESSignature xadesSignature = asicSignature as TElASiCXAdESSignature;
							for (int entryIndex = 0; entryIndex < xadesSignature.SignatureEntryCount; entryIndex++)
							{
								vrv info = new vrv();
								try {
									info.M(xadesSignature, xadesSignature[entryIndex], signedFileName);
								} catch (Exception) {
									Release(ref info);
									throw;
								}
								signatures.L(info);
							}
						}
						else if (asicSignature is TElASiCTimestamp)
						{
							TElASiCTimestamp timestamp = asicSignature as TElASiCTimestamp;
							vrv info = new vrv();
							try {
								info.w(timestamp, signedFileName);
							} catch (Exception) {
								Release(ref info);
								throw;
							}
							signatures.L(info);
						}
					}

					// Starts at -1 and is incremented before each use, so the first entry uses
					// record 0.
					int infoIndex = -1;

					// let's validate the supported types of containers
					for (int sigIndex = 0; sigIndex < container.ASiCSignatureCount; sigIndex++)
					{
						TElASiCSignature asicSignature = container.get_ASiCSignatures(sigIndex);

						if (asicSignature is TElASiCCAdESSignature)
						{
							// CAdES
							TElASiCCAdESSignature cadesSignature = asicSignature as TElASiCCAdESSignature;
							// Container-level validation errors are swallowed; the per-entry
							// results carry the outcome.
							try {
								container.Validate(cadesSignature);
							}
							catch (Exception)
							{
							}
							// Must run before the entries, so FindSignerCertificate sees this
							// message's certificates.
							LoadValidationElements(cadesSignature.CMSMessage);
							for (int entryIndex = 0; entryIndex < cadesSignature.SignatureEntryCount; entryIndex++)
							{
								infoIndex++;
								currentSignature = signatures.H(infoIndex);
								ValidateCAdESEntry(cadesSignature[entryIndex]);

								// allFiles collects the strings of every entry, and validFiles
								// only those of entries with validity 0. These lists feed
								// extraction modes 2 and 3.
								currentSignature.enu = signatureValidity;
								currentSignature.env = basicValidator.cf();
								currentSignature.d = basicValidator.cy();
								AppendStrings(currentSignature.s, allFiles);
								if (currentSignature.enu == 0)
								{
									AppendStrings(currentSignature.s, validFiles);
								}
							}
						}
						else if (asicSignature is TElASiCXAdESSignature)
						{
							// XAdES
							TElASiCXAdESSignature xadesSignature = asicSignature as TElASiCXAdESSignature;
							try {
								container.Validate(xadesSignature);
							}
							catch (Exception)
							{
							}

							for (int entryIndex = 0; entryIndex < xadesSignature.SignatureEntryCount; entryIndex++)
							{
								infoIndex++;
								currentSignature = signatures.H(infoIndex);
								ValidateXAdESEntry(xadesSignature[entryIndex]);

								currentSignature.enu = signatureValidity;
								currentSignature.env = basicValidator.cf();
								currentSignature.d = basicValidator.cy();
								AppendStrings(currentSignature.s, allFiles);
								if (currentSignature.enu == 0)
								{
									AppendStrings(currentSignature.s, validFiles);
								}
							}
						}
						// CAdES-T
						else if (asicSignature is TElASiCTimestamp)
						{
							// A timestamp gets the same reset as a CAdES entry and uses its TSA
							// certificate as signingCert.
							signatureValidity = 1;
							basicValidator.c();
							basicValidator.LL();
							basicValidator.LQ().E();
							Release(ref signingCert);
							infoIndex++;
							currentSignature = signatures.H(infoIndex);
							TElASiCTimestamp timestamp = asicSignature as TElASiCTimestamp;
							TElX509Certificate tsaCert = GetTimestampSigner(timestamp.TSPInfo);
							if (tsaCert != null)
							{
								signingCert = new mA();
								tsaCert.Clone(signingCert.at_, true);
							}
							bool validateSignature = true;
							bool validateChain = true;
							if (eventSink != null)
							{
								bool[] validateFlag = Di.xx(true);
								bool[] validateChainFlag = Di.xx(true);
								// The sink receives the timestamp's own issuer, serial number and
								// key identifier.
								eventSink.FireSignatureFound(timestamp.TSPInfo.GetSignerIssuerRDN(), timestamp.TSPInfo.GetSignerSerialNumber(), timestamp.TSPInfo.GetSignerSubjectKeyIdentifier(), signingCert != null, validateFlag, validateChainFlag);
								validateSignature = Di.xp(validateFlag);
								validateChain = Di.xp(validateChainFlag);
							}
							if (validateSignature)
							{
								try {
									// A Validate call that throws maps to 4, the general-failure
									// code.
									TSBASiCSignatureValidity timestampValidity = container.Validate(timestamp);
									signatureValidity = ConvertASiCValidity(timestampValidity);
								} catch (Exception)
								{
									signatureValidity = 4;
								}
							}

							if (validateChain)
							{
								// A new validator takes basicValidator's setup, the timestamp's
								// certificates and basicValidator's blocked list, and validates at
								// the timestamp's time. Without signingCert, the signer is looked
								// up in basicValidator.M() only when cc() exists. If neither
								// yields a certificate, validity and reason keep whatever values
								// they already held.
								TElX509CertificateValidator certValidator = new TElX509CertificateValidator();
								try {
									((ll)basicValidator).O();
									basicValidator.y(certValidator);
									basicValidator.D().M(certValidator);
									certValidator.AddKnownCertificates(timestamp.TSPInfo.Certificates);
									certValidator.AddBlockedCertificates(((ll)basicValidator).H());
									O(0, "ASiCVerifier.BeforeValidateTimestamp.Validator", certValidator);
									if (signingCert != null)
									{
										certValidator.Validate(IE().at_, (TElCustomCertStorage)null, gy_, timestamp.TSPInfo.Time, ref validity, ref reason);
									}
									else if (basicValidator.cc() != null)
									{
										tsaCert = timestamp.TSPInfo.GetSignerCertificate((TElCustomCertStorage)basicValidator.M());
										if (tsaCert != null)
										{
											certValidator.Validate(tsaCert, (TElCustomCertStorage)null, gy_, timestamp.TSPInfo.Time, ref validity, ref reason);
										}
									}
									basicValidator.ds(ZX.A(validity));
									basicValidator.dV(ZX.N(reason));
									basicValidator.dn(certValidator.InternalLogger.Log.Text);
								} finally {
									// The validator is detached and released even when validation
									// throws.
									basicValidator.D().F(certValidator);
									Release(ref certValidator);
								}

								if (signingCert != null)
								{
									basicValidator.E(signingCert.at_);
								}
							}
							// Unlike the CAdES and XAdES paths, the timestamp record gets all five
							// results here.
							currentSignature.enu = signatureValidity;
							currentSignature.env = basicValidator.cf();
							currentSignature.d = basicValidator.cy();
							currentSignature.D = basicValidator.cb();
							currentSignature.e = basicValidator.LQ().N();
							if (eventSink != null)
							{
								eventSink.FireTimestampValidated(timestamp.TSPInfo.GetSignerIssuerRDN(), timestamp.TSPInfo.GetSignerSerialNumber(), timestamp.TSPInfo.GetSignerSubjectKeyIdentifier(), Di.g(timestamp.TSPInfo.Time), signatureValidity, basicValidator.cf(), basicValidator.cy());
							}
						}
					}

					// signatureValidity still holds the outcome of the last entry processed in the
					// loop above.
					if (signatureValidity != 0)
					{
						valid = false;
					}

					// Extraction runs only after all validation, so mode 3 knows which entries
					// were valid. Directories and the mimetype entry are never extracted.
					if (extractionMode != 0)
					{
						notExtracting = false;
						try {
							for (int fileIndex = 0; fileIndex < container.Directory.EntriesCount; fileIndex++)
							{
								TElZipArchiveDirectoryEntry zipEntry = container.Directory[fileIndex];
								if (!zipEntry.IsDirectory && !SBStrUtils.__Global.StringEquals(zipEntry.FileName, "mimetype"))
								{
									if ((extractionMode == 1) || ((extractionMode == 2) && (allFiles.IndexOf(zipEntry.FileName) >= 0)) || ((extractionMode == 3) && (validFiles.IndexOf(zipEntry.FileName) >= 0)))
									{
										container.Extract(zipEntry, extractionPath);
									}
								}
							}
						} finally {
							notExtracting = true;
						}
					}
				} finally {
					// Only the memory stream built from inputBytes is released; a caller's
					// inputStream is left alone.
					if (SBStrUtils.__Global.StringIsEmpty(inputPath))
					{
						if ((inputBytes != null ? inputBytes.Length : 0) > 0)
						{
							Release(ref bufferStream);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure during opening, validation or extraction marks the result invalid
				// and goes to fQ.tH.
				valid = false;
				fQ.tH(ex);
			}
		} finally {
			// Runs in every case: basicValidator is reset, and the container is closed and
			// released together with both file lists.
			basicValidator.K(true);
			basicValidator.LI();
			((ls)basicValidator).oz();
			container.Close();
			Release(ref container);
			Release(ref allFiles);
			Release(ref validFiles);
		}
	}

	[Dv]
	protected string B
	{
		get {
			return In();
		}
	}

	[Dv]
	protected string i
	{
		get {
			return Il();
		}
	}

	[Dv]
	protected string gx_
	{
		get {
			return IG();
		}
	}

	[Dv]
	protected string d
	{
		get {
			return Ih();
		}
	}

	/// <summary>
	/// p, gy_ and ha_ supply the CAdES processor's grace period, complete-validation and revocation
	/// settings; e backs the TempPath name in td and s.
	/// </summary>
	[Dv]
	protected int p
	{
		get {
			return wp();
		}
		set {
			II(value);
		}
	}

	[Dv]
	protected bool gy_
	{
		get {
			return wh();
		}
		set {
			IK(value);
		}
	}

	[Dv]
	protected string e
	{
		get {
			return c();
		}
		set {
			j(value);
		}
	}

	/// <summary>
	/// Routes through x, so invalid modes are refused the same way.
	/// </summary>
	[DX("ASiCExtractionMode")]
	public int gz_
	{
		get {
			return q();
		}
		set {
			x(value);
		}
	}

	[DX("ASiCLevel")]
	public int D
	{
		get {
			return U();
		}
	}

	[DX("SignatureValidity")]
	public int A
	{
		get {
			return E();
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public mA IE()
	{
		// Returns signingCert itself, which Verify replaces for each entry.
		return wn();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool Iz()
	{
		return wK();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool Kn()
	{
		return wl();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void IV(bool value)
	{
		Iy(value);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool Kw()
	{
		return wF();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void Ia(bool value)
	{
		IM(value);
	}

	[DX("RevocationCheckOption")]
	public int ha_
	{
		get {
			return wG();
		}
		set {
			IS(value);
		}
	}

	[DX("ChainValidity")]
	public int G
	{
		get {
			return wr();
		}
	}

	[DX("QualifiedStatus")]
	public string QualifiedStatus
	{
		get {
			return wU();
		}
	}

	/// <summary>
	/// Every instance shares the single ComponentInfo; td and s use it for value conversion.
	/// </summary>
	public override Dr.Az oB()
	{
		return ComponentInfo.Instance;
	}

	/// <summary>
	/// Loads one CMS timestamp into basicValidator and handles it only when LU() is non-null
	/// afterwards. A timestamp failing its own Validate gets 2; otherwise its first signature's CMS
	/// result is converted. Chain validation needs both the chain flag and a TSA certificate.
	/// Without them the chain value is 3, and reason 32 is set when no certificate exists.
	/// </summary>
	private void ValidateTimestamp(TElCMSTimestamp timestamp, int timestampType, ref bool[] validateFlag, ref bool[] validateChainFlag, ref TElX509CertificateValidator certValidator)
	{
		TSBCertificateValidity validity = default(TSBCertificateValidity);
		int reason = 0;
		basicValidator.w(timestamp);
		if (basicValidator.LU() != null)
		{
			bool validateTimestamp = true;
			bool validateChain = true;
			// New flag arrays are written into the caller's variables before the sink is asked.
			validateFlag = Di.xx(validateTimestamp);
			validateChainFlag = Di.xx(validateChain);
			HandleTimestampFound(basicValidator.LU().dt(), basicValidator.LU().ds(), basicValidator.LU().dV(), basicValidator.LH() != null, validateFlag, validateChainFlag);
			validateTimestamp = Di.xp(validateFlag);
			validateChain = Di.xp(validateChainFlag);
			if (validateTimestamp)
			{
				if (timestamp.Validate())
				{
					basicValidator.LU().D = ConvertCMSValidity(timestamp[0].Validate());
				}
				else
				{
					basicValidator.LU().D = 2;
				}
				TElX509Certificate tsaCert = timestamp.Info.GetSignerCertificate();
				if (validateChain && (tsaCert != null))
				{
					// The caller's certValidator variable receives the new validator, which is
					// released before this block ends.
					certValidator = new TElX509CertificateValidator();
					try {
						basicValidator.D().M(certValidator);
						basicValidator.y(certValidator);
						certValidator.LookupCRLByNameIfDPNotPresent = true;
						// Chain building also uses the certificates carried in the timestamp, with
						// the timestamp's time as the validation moment.
						certValidator.Validate(tsaCert, timestamp.Info.Certificates, basicValidator.cH(), timestamp.Info.Time, ref validity, ref reason);
						basicValidator.LU().bi_ = ZX.A(validity);
						basicValidator.LU().Ur(ZX.N(reason));
						basicValidator.LU().UU(certValidator.InternalLogger.Log.Text);
						basicValidator.D().F(certValidator);
					} finally {
						Release(ref certValidator);
					}
				}
				else
				{
					basicValidator.LU().bi_ = 3;
					if (tsaCert == null)
					{
						basicValidator.LU().Ur(32);
					}
				}
				// The sink hears the result whether or not chain validation ran.
				HandleTimestampValidated(basicValidator.LU().dt(), basicValidator.LU().ds(), basicValidator.LU().dV(), basicValidator.LU().dd(), basicValidator.LU().D, basicValidator.LU().bi_, basicValidator.LU().dw());
			}
		}
	}

	/// <summary>
	/// Type descriptor and factory for ASiCVerifier; Instance is the object the verifier returns
	/// from oB.
	/// </summary>
	public class ComponentInfo : fl.Ay
	{
		internal static readonly ComponentInfo Instance = new ComponentInfo();

		public ComponentInfo()
		{
		}

		static ComponentInfo()
		{
		}

		public override Type oR()
		{
			return typeof(ASiCVerifier);
		}

		/// <summary>
		/// Creates a verifier, so the owner and context rules of the constructor apply.
		/// </summary>
		public override object C(object owner, object context)
		{
			return new ASiCVerifier(owner, context);
		}

		public override void on()
		{
			base.on();
		}

		public override void ov()
		{
			base.ov();
		}
	}
}

}
