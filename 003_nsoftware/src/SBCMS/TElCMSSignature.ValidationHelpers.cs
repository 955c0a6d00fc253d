/*
 * Validates the certificate chains behind a CMS signature and builds the hashed data used for
 * archive timestamps. ValidateCertificateChain either hands the whole job to an external validator
 * or walks from a certificate up to a self-signed root. At each level it checks revocation through
 * CheckCrlRevocation and CheckOcspRevocation, which draw on FindMatchingCrl and
 * FindMatchingOcspResponse. CheckOcspRevocation can call ValidateCertificateChain again for the
 * responder's own chain. All of these share the ValidationContext, which is passed by ref and
 * carries the owner, the option bits and the callbacks. UpdateHashWithAttribute, ComputeHash and
 * BuildSignatureEnvelope turn attributes, certificates, CRLs and OCSP responses into DER bytes and
 * digests, driven by an AtsHashState.
 */
using System;
using SBSharedResource;
using SBStreams;
using SBStrUtils;
using SBUtils;
using SBConstants;
using SBTypes;
using SBASN1Tree;
using SBBufferUtils;
using SBCryptoProv;
using SBPKCS7;
using SBPKCS7Utils;
using SBCustomCertStorage;
using SBMessages;
using SBCMSUtils;
using SBRDN;
using SBOCSPClient;
using SBOCSPCommon;
using SBCRL;
using SBLists;
using SBPKICommon;
using SBTSPClient;
using SBASN1;
using SBHashFunction;
using SBPDFCore;
using SBPublicKeyCrypto;
using SBRandom;
using SBMIME;
using SBSHA2;
using SBX509;
using SBDateUtils;
using SBSHA;
using SBSymmetricCrypto;

namespace SBCMS
{

public partial class TElCMSSignature
{
	/// <summary>
	/// Returns the first CRL in the owner's RevocationValues that ID matches. If none matches, it
	/// asks CRLNeededHandler. A CRL from the handler that ID does not match is discarded, so the
	/// result is always either null or a CRL that matches ID.
	/// </summary>
	internal static TElAbstractCRL FindMatchingCrl(ref ValidationContext context, TElCMSCRLValidatedID ID, TElX509Certificate CheckedCert)
	{
		TElAbstractCRL crl = null;
		for (int i = 0; i < context.Owner.RevocationValues.CRLCount; i++)
		{
			if (ID.CRLMatches(context.Owner.RevocationValues[i]))
			{
				crl = context.Owner.RevocationValues[i];
				break;
			}
		}
		if (crl == null && context.CRLNeededHandler != null)
		{
			context.CRLNeededHandler(context.Owner, ID, CheckedCert, ref crl);
			if (crl != null && !ID.CRLMatches(crl))
			{
				crl = null;
			}
		}
		return crl;
	}

	/// <summary>
	/// Works like FindMatchingCrl but for OCSP responses. A stored response is preferred; a
	/// response from the handler is kept only if ID matches it.
	/// </summary>
	internal static TElOCSPResponse FindMatchingOcspResponse(ref ValidationContext context, TElCMSOCSPResponsesID ID, TElX509Certificate CheckedCert)
	{
		TElOCSPResponse response = null;
		for (int i = 0; i < context.Owner.RevocationValues.OCSPResponseCount; i++)
		{
			if (ID.OCSPResponseMatches(context.Owner.RevocationValues.get_OCSPResponses(i)))
			{
				response = context.Owner.RevocationValues.get_OCSPResponses(i);
				break;
			}
		}
		if (response == null && context.OCSPResponseNeededHandler != null)
		{
			context.OCSPResponseNeededHandler(context.Owner, ID, CheckedCert, ref response);
			if (response != null && !ID.OCSPResponseMatches(response))
			{
				response = null;
			}
		}
		return response;
	}

	/// <summary>
	/// Returns casvValid either when the walk reaches a trusted certificate or when it reaches a
	/// self-signed root that validates and passes the trust rule. Any failing step ends the walk
	/// with a specific status. CheckOcspRevocation calls this recursively for responder chains with
	/// CmsSignatureChain false.
	/// </summary>
	internal static TSBCMSAdvancedSignatureValidity ValidateCertificateChain(ref ValidationContext context, TElX509Certificate EndEntityCert, bool CmsSignatureChain, int RevRefIndex, DateTime TimeToCheck)
	{
		TSBCMSAdvancedSignatureValidity result;
		// When an external validator is set, it decides everything. The remaining parameters,
		// including the check time, are not used on that path.
		if (context.Validator != null)
		{
			return ValidateWithValidator(ref context, EndEntityCert);
		}
		result = TSBCMSAdvancedSignatureValidity.casvValid;
		bool stopped = false;
		TElX509Certificate cert = EndEntityCert;
		TElX509Certificate issuer;
		int refIndex;
		DateTime checkTime;
		bool trusted;
		bool valid;
		// Signer chain: checkTime is the earliest of the timestamp times and, unless bit 32 is
		// set, the signing time, capped by a fixed starting value. Example: signing time T0 < T1 <
		// T2, where T1 and T2 are timestamp times, gives T0; with bit 32 set it gives T1. With no
		// timestamps and bit 32 set, the fixed value itself is used.
		if (CmsSignatureChain)
		{
			DateTime earliestTime = SBDateUtils.__Global.DateTimeFromOADate(182623d);
			for (int i = 0; i < context.Owner.TimestampCount; i++)
			{
				if (context.Owner.get_Timestamps(i).FInfo.Time < earliestTime)
				{
					earliestTime = context.Owner.get_Timestamps(i).FInfo.Time;
				}
			}
			if ((32 & context.Options) == 0 && context.Owner.SigningTime < earliestTime)
			{
				earliestTime = context.Owner.SigningTime;
			}
			checkTime = earliestTime;
			refIndex = 0;
		}
		else
		{
			// Any other chain, such as an OCSP responder's, uses the caller's reference index and
			// time, and refIndex is not advanced per level.
			refIndex = RevRefIndex;
			checkTime = TimeToCheck;
		}
		// Holds every certificate already stepped through, so an issuer cycle stops the walk
		// instead of looping forever.
		SBLists.ArrayList visited = new SBLists.ArrayList();
		object tmp;
		try
		{
			while (!cert.SelfSigned)
			{
				if (visited.IndexOf(cert) >= 0)
				{
					result = TSBCMSAdvancedSignatureValidity.casvFailure;
					stopped = true;
					break;
				}
				visited.Add(cert);
				// With option bit 4 set, each non-root certificate must be within its validity
				// period at checkTime.
				if ((4 & context.Options) == 4 && (checkTime < cert.ValidFrom || checkTime > cert.ValidTo))
				{
					result = TSBCMSAdvancedSignatureValidity.casvCertificateExpired;
					stopped = true;
					break;
				}
				// With bit 64 set, reaching a certificate in the trusted storage, or one the
				// handler approves, ends the walk early with result still casvValid. Such a
				// certificate is not checked against its issuer or for revocation.
				if ((64 & context.Options) == 64)
				{
					trusted = false;
					if (context.Owner.FInternalTrustedCertStorage != null && context.Owner.FInternalTrustedCertStorage.IndexOf(cert) >= 0)
					{
						trusted = true;
					}
					else if (context.CertTrustHandler != null)
					{
						context.CertTrustHandler(context.Owner, cert, ref trusted);
					}
					if (trusted)
					{
						stopped = true;
						break;
					}
				}
				// Issuers come from the owner's internal storage first. CertNeededHandler is
				// consulted only when none is found there.
				int issuerIndex = context.Owner.FInternalCertStorage.GetIssuerCertificate(cert);
				if (issuerIndex < 0)
				{
					issuer = null;
					if (context.CertNeededHandler != null)
					{
						TElCertificateLookup lookup = new TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
						try
						{
							// The lookup matches the issuer's RDN as subject. When extension bit 1
							// is included, criterion 128 is added and the authority key identifier
							// is used as the subject key identifier to search for.
							lookup.Options = 2;
							lookup.Criteria = 2;
							lookup.SubjectRDN.Assign(cert.IssuerRDN);
							if ((1 & cert.Extensions.Included) == 1)
							{
								lookup.Criteria = lookup.Criteria + 128;
								lookup.SubjectKeyIdentifier = cert.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
							}
							context.CertNeededHandler(context.Owner, lookup, ref issuer);
						}
						finally
						{
							tmp = lookup;
							SBUtils.__Global.FreeAndNil(ref tmp);
						}
					}
				}
				else
				{
					issuer = context.Owner.FInternalCertStorage[issuerIndex];
				}
				if (issuer == null)
				{
					result = TSBCMSAdvancedSignatureValidity.casvIncompleteChain;
					stopped = true;
					break;
				}
				// The issuer signature check can be overridden by NotifyItemValidation before it
				// decides the result.
				valid = cert.ValidateWithCA(issuer);
				NotifyItemValidation(ref context, TSBCMSItemType.citCertificate, cert, ref valid);
				if (!valid)
				{
					result = TSBCMSAdvancedSignatureValidity.casvCertificateCorrupted;
					stopped = true;
					break;
				}
				// With option bit 8 set, revocation is looked up in this order: referenced CRLs,
				// the CRL handler with a null ID, referenced OCSP responses, then the OCSP handler
				// with a null ID. The first source that yields either a verdict or a revocation
				// stops the search. If refIndex is past RefCount, no source is tried and the
				// result is casvRevInfoNotFound.
				if ((8 & context.Options) == 8)
				{
					bool found = false;
					bool revoked = false;
					if (refIndex < context.Owner.RevocationRefs.RefCount)
					{
						for (int i = 0; i < context.Owner.RevocationRefs[refIndex].CRLIDCount; i++)
						{
							TElAbstractCRL crl = FindMatchingCrl(ref context, context.Owner.RevocationRefs[refIndex][i], cert);
							if (SBUtils.__Global.IsAlive(crl))
							{
								found = CheckCrlRevocation(ref context, cert, issuer, crl, ref checkTime, ref revoked);
							}
							if (revoked || found)
							{
								break;
							}
						}
						if (!found && !revoked && context.CRLNeededHandler != null)
						{
							TElAbstractCRL crl = null;
							// A null ID tells the handler there is no specific reference to match,
							// so whatever CRL it returns is checked directly.
							context.CRLNeededHandler(context.Owner, null, cert, ref crl);
							if (SBUtils.__Global.IsAlive(crl) && CheckCrlRevocation(ref context, cert, issuer, crl, ref checkTime, ref revoked))
							{
								found = true;
							}
						}
						if (!found && !revoked)
						{
							for (int i = 0; i < context.Owner.RevocationRefs[refIndex].OCSPIDCount; i++)
							{
								TElOCSPResponse response = FindMatchingOcspResponse(ref context, context.Owner.RevocationRefs[refIndex].get_OCSPIDs(i), cert);
								if (SBUtils.__Global.IsAlive(response))
								{
									found = CheckOcspRevocation(ref context, cert, issuer, response, refIndex, ref checkTime, ref revoked);
								}
								if (found || revoked)
								{
									break;
								}
							}
							if (!found && !revoked && context.OCSPResponseNeededHandler != null)
							{
								TElOCSPResponse response = null;
								context.OCSPResponseNeededHandler(context.Owner, null, cert, ref response);
								if (SBUtils.__Global.IsAlive(response) && CheckOcspRevocation(ref context, cert, issuer, response, refIndex, ref checkTime, ref revoked))
								{
									found = true;
								}
							}
						}
					}
					// A found, non-revoked status lets the walk continue. Note that checkTime may
					// have been moved by CheckCrlRevocation, which affects the levels above.
					if (!found && !revoked)
					{
						result = TSBCMSAdvancedSignatureValidity.casvRevInfoNotFound;
						stopped = true;
						break;
					}
					if (revoked)
					{
						result = TSBCMSAdvancedSignatureValidity.casvCertificateRevoked;
						stopped = true;
						break;
					}
				}
				// Each step moves one level toward the root. For the signer chain, refIndex
				// follows the level, so RevocationRefs[n] must describe the certificate n steps
				// above the end entity.
				cert = issuer;
				if (CmsSignatureChain)
				{
					refIndex++;
				}
			}
		}
		finally
		{
			tmp = visited;
			SBUtils.__Global.FreeAndNil(ref tmp);
		}
		// Runs only when the loop ended by reaching a self-signed certificate. A self-signed
		// EndEntityCert skips the loop and comes straight here.
		if (!stopped && cert != null && cert.SelfSigned)
		{
			valid = cert.Validate();
			NotifyItemValidation(ref context, TSBCMSItemType.citCertificate, cert, ref valid);
			if (valid)
			{
				// Without bit 64, any self-signed root that validates is accepted. With bit 64,
				// the root must be in the trusted storage or approved by the handler, otherwise
				// the result is casvUntrustedCA.
				if ((64 & context.Options) == 64)
				{
					trusted = false;
					if (context.Owner.FInternalTrustedCertStorage != null && context.Owner.FInternalTrustedCertStorage.IndexOf(cert) >= 0)
					{
						trusted = true;
					}
					else if (context.CertTrustHandler != null)
					{
						context.CertTrustHandler(context.Owner, cert, ref trusted);
					}
				}
				else
				{
					trusted = true;
				}
				if (trusted)
				{
					result = TSBCMSAdvancedSignatureValidity.casvValid;
				}
				else
				{
					result = TSBCMSAdvancedSignatureValidity.casvUntrustedCA;
				}
			}
			else
			{
				result = TSBCMSAdvancedSignatureValidity.casvCertificateCorrupted;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns true when a valid CRL gives a not-revoked verdict. Sets Revoked when the certificate
	/// is listed with a revocation date at or before TimeToCheck. In both cases TimeToCheck is
	/// moved to the CRL's ThisUpdate. Example with bit 4 set: if ThisUpdate is at or before
	/// TimeToCheck and the certificate is unlisted, both outputs stay false and the caller tries
	/// the next source.
	/// </summary>
	internal static bool CheckCrlRevocation(ref ValidationContext context, TElX509Certificate CheckedCert, TElX509Certificate IssuerCert, TElAbstractCRL Crl, ref DateTime TimeToCheck, ref bool Revoked)
	{
		bool result = false;
		Revoked = false;
		bool valid = Crl.Validate(IssuerCert) == 0;
		// With bit 4 set, the CRL's issue time must fall strictly inside the issuer's validity
		// period.
		if (valid && (4 & context.Options) == 4)
		{
			valid = Crl.ThisUpdate > IssuerCert.ValidFrom && Crl.ThisUpdate < IssuerCert.ValidTo;
		}
		NotifyItemValidation(ref context, TSBCMSItemType.citCRL, Crl, ref valid);
		if (valid)
		{
			// A listed certificate whose revocation date is after TimeToCheck yields neither a
			// verdict nor Revoked.
			TElRevocationItem item = Crl.GetCertItem(CheckedCert);
			if ((Crl.ThisUpdate > TimeToCheck || (4 & context.Options) == 0) && item == null)
			{
				result = true;
				TimeToCheck = Crl.ThisUpdate;
			}
			else if (item != null)
			{
				Revoked = item.RevocationDate <= TimeToCheck;
				if (Revoked)
				{
					TimeToCheck = Crl.ThisUpdate;
				}
				object tmp = item;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
		}
		return result;
	}

	/// <summary>
	/// Returns true only when the response covers the certificate, meets the time rules, and its
	/// responder certificate is found and accepted. Unlike the CRL check, TimeToCheck is never
	/// changed here. The response's OnCertificateNeeded is swapped for the context handler during
	/// Validate and restored in the finally block, even on exceptions.
	/// </summary>
	internal static bool CheckOcspRevocation(ref ValidationContext context, TElX509Certificate CheckedCert, TElX509Certificate IssuerCert, TElOCSPResponse Ocsp, int RevRefIndex, ref DateTime TimeToCheck, ref bool Revoked)
	{
		byte[] responderHash = SBUtils.__Global.EmptyArray();
		byte[] issuerHash = SBUtils.__Global.EmptyArray();
		bool result = false;
		Revoked = false;
		TSBCMSCertificateNeededEvent savedHandler = Ocsp.OnCertificateNeeded;
		try
		{
			Ocsp.OnCertificateNeeded = context.CertNeededHandler;
			bool valid = Ocsp.Validate() == TSBCMSSignatureValidity.csvValid;
			if (valid && (4 & context.Options) == 4)
			{
				// With bit 4 set, the response's ProducedAt must lie strictly inside the issuer's
				// validity period.
				valid = Ocsp.ProducedAt > IssuerCert.ValidFrom && Ocsp.ProducedAt < IssuerCert.ValidTo;
			}
			NotifyItemValidation(ref context, TSBCMSItemType.citOCSPResponse, Ocsp, ref valid);
			if (valid)
			{
				int index = Ocsp.FindResponse(CheckedCert, IssuerCert);
				if (index >= 0)
				{
					TElOCSPSingleResponse single = Ocsp[index];
					// A zero NextUpdate never counts as within the period. Example: ThisUpdate 10,
					// NextUpdate 20. A time of 15 is within the period, and a time of 5 still
					// counts as good because it is not after ThisUpdate. A time of 25 counts as
					// good only when bit 4 is clear.
					bool withinPeriod = TimeToCheck > single.ThisUpdate && single.NextUpdate != SBDateUtils.__Global.DateTimeFromOADate(0d) && TimeToCheck < single.NextUpdate;
					bool good = single.CertStatus == 0 && (withinPeriod || TimeToCheck <= single.ThisUpdate || (4 & context.Options) == 0);
					bool revokedLater = single.CertStatus == 1 && single.RevocationTime > TimeToCheck;
					bool revokedBefore = single.CertStatus == 1 && single.RevocationTime <= TimeToCheck;
					// revokedLater and revokedBefore together cover every status 1 response. The
					// responder lookup therefore runs for any status 1 response, and for status 0
					// only when the time rule holds.
					if (good || revokedLater || revokedBefore)
					{
						TElX509Certificate responder = null;
						TElCertificateLookup lookup = new TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
						try
						{
							lookup.Criteria = 0;
							lookup.Options = 2;
							// The responder is searched for by key hash and/or by name, whichever
							// the ResponderID carries. If it carries neither, the criteria stay 0.
							byte[] keyHash = Ocsp.ResponderID.SHA1KeyHash;
							if (keyHash != null && keyHash.Length > 0)
							{
								lookup.Criteria = lookup.Criteria | 2048;
								lookup.PublicKeyHash = Ocsp.ResponderID.SHA1KeyHash;
								lookup.PublicKeyHashAlgorithm = 28929;
							}
							if (Ocsp.ResponderID.Name.Count > 0)
							{
								lookup.Criteria = lookup.Criteria | 2;
								lookup.SubjectRDN.Assign(Ocsp.ResponderID.Name);
							}
							// The owner's certificate storage is searched before the certificates
							// embedded in the response.
							int certIndex = context.Owner.FInternalCertStorage.FindFirst(lookup);
							if (certIndex >= 0)
							{
								responder = context.Owner.FInternalCertStorage[certIndex];
							}
							else
							{
								certIndex = Ocsp.Certificates.FindFirst(lookup);
								if (certIndex >= 0)
								{
									responder = Ocsp.Certificates[certIndex];
								}
							}
						}
						finally
						{
							object tmp = lookup;
							SBUtils.__Global.FreeAndNil(ref tmp);
						}
						if (SBUtils.__Global.IsAlive(responder))
						{
							responderHash = SBBufferUtils.__Global.DigestToByteArray160(responder.GetHashSHA1());
							issuerHash = SBBufferUtils.__Global.DigestToByteArray160(IssuerCert.GetHashSHA1());
							// A responder with the same size and SHA-1 digest as the issuer is
							// treated as the issuer itself and needs no further chain check.
							if (responder.CertificateSize == IssuerCert.CertificateSize && SBBufferUtils.__Global.CompareContent(responderHash, issuerHash))
							{
								result = true;
							}
							else
							{
								// Any other responder must have its own chain validate at
								// ProducedAt, using the same revocation reference index as the
								// checked certificate.
								result = ValidateCertificateChain(ref context, responder, false, RevRefIndex, Ocsp.ProducedAt) == TSBCMSAdvancedSignatureValidity.casvValid;
							}
							SBUtils.__Global.ReleaseArrays(ref responderHash, ref issuerHash);
							// Revoked is set only after the responder has been accepted, so an
							// unaccepted response never reports a revocation.
							if (result && single.CertStatus == 1 && single.RevocationTime <= TimeToCheck)
							{
								result = true;
								Revoked = true;
							}
						}
					}
				}
			}
		}
		finally
		{
			Ocsp.OnCertificateNeeded = savedHandler;
		}
		return result;
	}

	/// <summary>
	/// Validates at the current time with no extra storage. Reason bits are checked in a fixed
	/// priority order and the first set bit wins; for example, a reason with bits 2 and 8 maps to
	/// casvCertificateRevoked. The raw validity, reason and log text are stored on the owner for
	/// later inspection.
	/// </summary>
	internal static TSBCMSAdvancedSignatureValidity ValidateWithValidator(ref ValidationContext context, TElX509Certificate EndEntityCert)
	{
		TSBCertificateValidity validity = default(TSBCertificateValidity);
		int reason = 0;
		context.Validator.Validate(EndEntityCert, (TElCustomCertStorage)null, true, DateTime.Now, ref validity, ref reason);
		TSBCMSAdvancedSignatureValidity result;
		if (validity == TSBCertificateValidity.cvOk)
		{
			result = TSBCMSAdvancedSignatureValidity.casvValid;
		}
		else if (validity == TSBCertificateValidity.cvSelfSigned)
		{
			result = TSBCMSAdvancedSignatureValidity.casvUntrustedCA;
		}
		else if (validity == TSBCertificateValidity.cvInvalid || validity == TSBCertificateValidity.cvChainUnvalidated)
		{
			if ((1 & reason) == 1)
			{
				result = TSBCMSAdvancedSignatureValidity.casvCertificateCorrupted;
			}
			else if ((2 & reason) == 2)
			{
				result = TSBCMSAdvancedSignatureValidity.casvCertificateRevoked;
			}
			else if ((8 & reason) == 8)
			{
				result = TSBCMSAdvancedSignatureValidity.casvCertificateExpired;
			}
			else if ((16 & reason) == 16)
			{
				result = TSBCMSAdvancedSignatureValidity.casvSignatureCorrupted;
			}
			else if ((32 & reason) == 32)
			{
				result = TSBCMSAdvancedSignatureValidity.casvIncompleteChain;
			}
			else if ((64 & reason) == 64)
			{
				result = TSBCMSAdvancedSignatureValidity.casvUntrustedCA;
			}
			else if ((128 & reason) == 128)
			{
				result = TSBCMSAdvancedSignatureValidity.casvRevInfoNotFound;
			}
			else if ((1024 & reason) == 1024)
			{
				result = TSBCMSAdvancedSignatureValidity.casvCertificateMalformed;
			}
			else if ((2048 & reason) == 2048)
			{
				result = TSBCMSAdvancedSignatureValidity.casvCertificateRevoked;
			}
			else if (validity == TSBCertificateValidity.cvChainUnvalidated)
			{
				result = TSBCMSAdvancedSignatureValidity.casvIncompleteChain;
			}
			else
			{
				result = TSBCMSAdvancedSignatureValidity.casvUnknown;
			}
		}
		else
		{
			result = TSBCMSAdvancedSignatureValidity.casvFailure;
		}
		context.Owner.FValLastValidity = validity;
		context.Owner.FValLastReason = reason;
		context.Owner.FValLastLog = context.Validator.InternalLogger.Log.Text;
		return result;
	}

	/// <summary>
	/// Feeds the DER encoding of the attribute OID, as an OBJECT IDENTIFIER, and then of its value
	/// wrapped in a SET into HashFunc, or into state.Func when HashFunc is null. A non-null
	/// Attribute takes precedence over OID and Value.
	/// </summary>
	internal static void UpdateHashWithAttribute(ref AtsHashState state, TElCMSProperty Attribute, byte[] OID, byte[] Value, string DumpFName = "", TElHashFunction HashFunc = null, bool IncludeInBuggyHashCalculation = true)
	{
		byte[] buffer = null;
		TElASN1SimpleTag tag = TElASN1SimpleTag.CreateInstance();
		try
		{
			if (Attribute != null)
			{
				tag.Content = Attribute.GetObjectID();
			}
			else
			{
				tag.Content = OID;
			}
			tag.TagId = 6;
			int size = 0;
			// The first save with size 0 reports the needed length. The buffer is then sized and
			// the save repeated to fill it; the same two-pass pattern is used throughout this
			// file.
			tag.SaveToBuffer(ref buffer, ref size);
			SBUtils.__Global.SetLength(ref buffer, size);
			tag.SaveToBuffer(ref buffer, ref size);
			SBUtils.__Global.SetLength(ref buffer, size);
			if (HashFunc != null)
			{
				HashFunc.Update(buffer, 0, size);
			}
			else
			{
				state.Func.Update(buffer, 0, size);
			}
			if (Attribute != null)
			{
				tag.Content = Attribute.GetValue();
			}
			else
			{
				tag.Content = SBBufferUtils.__Global.CloneArray(Value);
			}
			tag.TagId = 49;
			size = 0;
			tag.SaveToBuffer(ref buffer, ref size);
			SBUtils.__Global.SetLength(ref buffer, size);
			tag.SaveToBuffer(ref buffer, ref size);
			SBUtils.__Global.SetLength(ref buffer, size);
			if (HashFunc != null)
			{
				HashFunc.Update(buffer, 0, size);
			}
			else
			{
				state.Func.Update(buffer, 0, size);
			}
			// Only the value content, without the SET header, goes into state.BuggyFunc, and only
			// when both flags allow it.
			if (state.CalcBuggyValue && IncludeInBuggyHashCalculation)
			{
				byte[] content = tag.Content;
				state.BuggyFunc.Update(content, 0, content != null ? content.Length : 0);
			}
		}
		finally
		{
			object tmp = tag;
			SBUtils.__Global.FreeAndNil(ref tmp);
			SBUtils.__Global.ReleaseArray(ref buffer);
		}
	}

	/// <summary>
	/// Returns a one-shot digest of Buffer[StartIndex .. StartIndex+Count) using a fresh hash
	/// object of algorithm Alg, which is freed after Finish.
	/// </summary>
	internal static byte[] ComputeHash(ref AtsHashState state, byte[] Buffer, int StartIndex, int Count, int Alg)
	{
		TElHashFunction hashFunction = new TElHashFunction(Alg, (TElCustomCryptoProvider)null);
		try
		{
			hashFunction.Update(Buffer, StartIndex, Count);
			return hashFunction.Finish();
		}
		finally
		{
			hashFunction.Free();
		}
	}

	/// <summary>
	/// Encodes a SEQUENCE of four parts in order: the AlgorithmIdentifier of state.HashAlgorithm,
	/// then sequences of OCTET STRING digests of each certificate, of each CRL and OCSP response,
	/// and of the unsigned attributes. The encoded bytes are returned.
	/// </summary>
	internal static byte[] BuildSignatureEnvelope(ref AtsHashState state, TElSignedCMSMessage Msg, TElPKCS7Signer Signer)
	{
		byte[] buffer = null;
		byte[] digest;
		byte[] result = null;
		int size;
		object tmp;
		TElASN1SimpleTag hashTag;
		TElASN1ConstrainedTag root = TElASN1ConstrainedTag.CreateInstance();
		try
		{
			root.TagId = 48;
			TElASN1ConstrainedTag algorithmTag = (TElASN1ConstrainedTag)root.GetField(root.AddField(true));
			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(algorithmTag, SBConstants.__Global.GetOIDByAlgorithm(state.HashAlgorithm), SBUtils.__Global.EmptyArray(), 0, false);
			TElASN1ConstrainedTag certsTag = (TElASN1ConstrainedTag)root.GetField(root.AddField(true));
			certsTag.TagId = 48;
			for (int i = 0; i < Msg.Certificates.Count; i++)
			{
				size = 0;
				Msg.Certificates[i].SaveToBuffer(ref buffer, ref size);
				SBUtils.__Global.SetLength(ref buffer, size);
				Msg.Certificates[i].SaveToBuffer(ref buffer, ref size);
				SBUtils.__Global.SetLength(ref buffer, size);
				digest = ComputeHash(ref state, buffer, 0, size, state.HashAlgorithm);
				SBUtils.__Global.ReleaseArray(ref buffer);
				hashTag = (TElASN1SimpleTag)certsTag.GetField(certsTag.AddField(false));
				hashTag.TagId = 4;
				hashTag.Content = digest;
				SBUtils.__Global.ReleaseArray(ref digest);
			}
			TElASN1ConstrainedTag crlsTag = (TElASN1ConstrainedTag)root.GetField(root.AddField(true));
			crlsTag.TagId = 48;
			for (int i = 0; i < Msg.CRLs.Count; i++)
			{
				size = 0;
				Msg.CRLs[i].SaveToBuffer(ref buffer, ref size);
				SBUtils.__Global.SetLength(ref buffer, size);
				Msg.CRLs[i].SaveToBuffer(ref buffer, ref size);
				SBUtils.__Global.SetLength(ref buffer, size);
				digest = ComputeHash(ref state, buffer, 0, size, state.HashAlgorithm);
				SBUtils.__Global.ReleaseArray(ref buffer);
				hashTag = (TElASN1SimpleTag)crlsTag.GetField(crlsTag.AddField(false));
				hashTag.TagId = 4;
				hashTag.Content = digest;
				SBUtils.__Global.ReleaseArray(ref digest);
			}
			// Each OCSP response is wrapped in a context [1] constructed tag holding its OID and
			// its raw bytes, and that wrapper is what gets hashed. The digests are appended to
			// crlsTag, after the CRL digests.
			TElASN1ConstrainedTag ocspTag = new TElASN1ConstrainedTag();
			try
			{
				ocspTag.TagId = 161;
				TElASN1SimpleTag oidTag = (TElASN1SimpleTag)ocspTag.GetField(ocspTag.AddField(false));
				oidTag.TagId = 6;
				TElASN1SimpleTag valueTag = (TElASN1SimpleTag)ocspTag.GetField(ocspTag.AddField(false));
				// The saved response is already DER, so the value tag emits its content without
				// adding its own header.
				valueTag.WriteHeader = false;
				for (int i = 0; i < Msg.OCSPResponses.Count; i++)
				{
					byte[] originalOid = Msg.OCSPResponses[i].OriginalOID;
					if (originalOid != null && originalOid.Length > 0)
					{
						oidTag.Content = Msg.OCSPResponses[i].OriginalOID;
					}
					else
					{
						oidTag.Content = (byte[])SBOCSPCommon.__Global.SB_OID_OCSP_RESPONSE;
					}
					size = 0;
					Msg.OCSPResponses[i].Save(ref buffer, 0, ref size);
					SBUtils.__Global.SetLength(ref buffer, size);
					Msg.OCSPResponses[i].Save(ref buffer, 0, ref size);
					SBUtils.__Global.SetLength(ref buffer, size);
					valueTag.Content = buffer;
					SBUtils.__Global.ReleaseArray(ref buffer);
					size = 0;
					ocspTag.SaveToBuffer(ref buffer, ref size);
					SBUtils.__Global.SetLength(ref buffer, size);
					ocspTag.SaveToBuffer(ref buffer, ref size);
					SBUtils.__Global.SetLength(ref buffer, size);
					digest = ComputeHash(ref state, buffer, 0, size, state.HashAlgorithm);
					SBUtils.__Global.ReleaseArray(ref buffer);
					hashTag = (TElASN1SimpleTag)crlsTag.GetField(crlsTag.AddField(false));
					hashTag.TagId = 4;
					hashTag.Content = digest;
					SBUtils.__Global.ReleaseArray(ref digest);
				}
			}
			finally
			{
				tmp = ocspTag;
				SBUtils.__Global.FreeAndNil(ref tmp);
			}
			TElASN1ConstrainedTag attrsTag = (TElASN1ConstrainedTag)root.GetField(root.AddField(true));
			attrsTag.TagId = 48;
			// The unsigned attributes come either freshly from the owner or as a copy of the
			// signer's UbribemexatedAttributes. The temporary list is freed and state.TmpAttrs
			// reset in the finally block.
			state.TmpAttrs = new TElPKCS7Attributes();
			try
			{
				if (!state.Owner.FPreserveUnsignedAttributes)
				{
					state.Owner.SaveUnsignedAttributes(state.TmpAttrs);
				}
				else
				{
					state.Owner.FPKCS7Signer.UbribemexatedAttributes.Copy(state.TmpAttrs);
				}
				// With bit 262144 clear, each attribute's raw sequence yields one digest. With it
				// set, each value yields one digest over an OID tag header, the OID and the value.
				// An attribute with two values therefore gives 1 digest in the first case and 2 in
				// the second.
				if ((262144 & state.Owner.SigningOptions) == 0)
				{
					state.TmpAttrs.RecalculateRawAttributeSequences();
					for (int i = 0; i < state.TmpAttrs.Count; i++)
					{
						buffer = state.TmpAttrs.get_RawAttributeSequences(i);
						digest = ComputeHash(ref state, buffer, 0, buffer != null ? buffer.Length : 0, state.HashAlgorithm);
						hashTag = (TElASN1SimpleTag)attrsTag.GetField(attrsTag.AddField(false));
						hashTag.TagId = 4;
						hashTag.Content = digest;
						SBUtils.__Global.ReleaseArray(ref digest);
					}
				}
				else
				{
					for (int i = 0; i < state.TmpAttrs.Count; i++)
					{
						for (int k = 0; k < state.TmpAttrs.get_Values(i).Count; k++)
						{
							byte[] attrOid = state.TmpAttrs[i];
							buffer = SBBufferUtils.__Global.SBConcatArrays(SBASN1Tree.__Global.ASN1WriteTagAndLength(6, attrOid != null ? attrOid.Length : 0), state.TmpAttrs[i], state.TmpAttrs.get_Values(i)[k]);
							digest = ComputeHash(ref state, buffer, 0, buffer != null ? buffer.Length : 0, state.HashAlgorithm);
							hashTag = (TElASN1SimpleTag)attrsTag.GetField(attrsTag.AddField(false));
							hashTag.TagId = 4;
							hashTag.Content = digest;
							SBUtils.__Global.ReleaseArray(ref digest);
						}
					}
				}
			}
			finally
			{
				tmp = state.TmpAttrs;
				SBUtils.__Global.FreeAndNil(ref tmp);
				state.TmpAttrs = (TElPKCS7Attributes)tmp;
			}
			size = 0;
			root.SaveToBuffer(ref result, ref size);
			SBUtils.__Global.SetLength(ref result, size);
			root.SaveToBuffer(ref result, ref size);
			SBUtils.__Global.SetLength(ref result, size);
		}
		finally
		{
			tmp = root;
			SBUtils.__Global.FreeAndNil(ref tmp);
		}
		return result;
	}
}
}
