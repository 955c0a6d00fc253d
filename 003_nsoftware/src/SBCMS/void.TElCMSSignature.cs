/*
 * Builds and extends a CMS signature: it adds validation timestamps from a TSP client, attaches
 * certificate and revocation references and values, removes or clears countersignatures and
 * timestamps, saves the signer info, signs (locally, remotely or asynchronously) and validates.
 * The members share the signature's collections (FValidationTimestamps, FCertificateRefs,
 * FRevocationRefs, FCertificateValues, FRevocationValues) and the underlying FPKCS7Signer.
 * AddValidationTimestamp needs a signature whose State is cssSigned. AddCompleteValidationDataItem
 * needs its first call to pass a null certificate. The advanced Validate puts temporary storages
 * in FInternalCertStorage and FInternalTrustedCertStorage for the length of the call, and
 * FindSigningCertificate searches that storage while it is set.
 */
using System;
using SBASN1Tree;
using SBBaseClasses;
using SBBufferUtils;
using SBCertValidator;
using SBCMSUtils;
using SBConstants;
using SBCRL;
using SBCRLStorage;
using SBCustomCertStorage;
using SBDateUtils;
using SBDC;
using SBDCSec;
using SBLists;
using TSBDCAsyncSignMethod = Messaging.TSBDCAsyncSignMethod;
using SBOCSPClient;
using SBPKICommon;
using SBPKCS7;
using SBPKCS7Utils;
using SBRDN;
using SBTSPClient;
using SBUtils;
using SBX509;

namespace SBCMS
{
	public partial class TElCMSSignature : TSBDisposableBase
	{
		/// <summary>
		/// Hashes the signature into an imprint chosen by TimestampType and sends it to TSPClient.
		/// The reply is wrapped in a TElCMSTimestamp marked new and appended to
		/// FValidationTimestamps. Returns the new index, or -1 when the server returns an empty
		/// reply. Throws if the signature is unsigned or the type is cvtGeneric. It also throws
		/// when a non-archival type is added while the signature holds loaded (not new) Archive2
		/// timestamps.
		/// </summary>
		public int AddValidationTimestamp(TElCustomTSPClient TSPClient, TSBCMSTimestampType TimestampType)
		{
			int serverResult = 0;
			int failureInfo = 0;
			byte[] reply = null;
			byte[] plainImprint = null;
			byte[] v2Imprint = null;
			byte[] imprint = null;
			byte[] atsHashIndex = null;
			int index;

			// atsHashIndex starts empty and is filled by CalculateValidationTimestampImprint; only
			// the Archive3 branch reads it afterwards.
			SBUtils.__Global.SetLength(ref atsHashIndex, 0);
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
			{
				__Global.TickCounter();
			}

			if (State != TSBCMSSignatureState.cssSigned)
			{
				throw new EElCMSError(9251, "No signed data found");
			}
			if (TimestampType == TSBCMSTimestampType.cvtGeneric)
			{
				throw new EElCMSError(9228, "Invalid timestamp type");
			}

			// Archive2 and Archive3 count as archival here; plain cvtArchive does not.
			bool isArchival = TimestampType == TSBCMSTimestampType.cvtArchive2 || TimestampType == TSBCMSTimestampType.cvtArchive3;
			if (!isArchival)
			{
				// Only Archive2 timestamps that were loaded with the signature block the call;
				// Archive2 timestamps added earlier in this session have FNew set and are ignored.
				for (int i = 0; i < ValidationTimestampCount; i++)
				{
					TElCMSTimestamp existing = get_ValidationTimestamps(i);
					if (existing.TimestampType == TSBCMSTimestampType.cvtArchive2 && !existing.FNew)
					{
						throw new EElCMSError(9228, "Only validation timestamps of archival timestamp V2 type can be added to a signature that already contains archival timestamp(s) V2");
					}
				}
			}

			try
			{
				// For archival types the signer and message are brought to their saved form first,
				// so the imprint covers the bytes that will be written. PreSerialize is told
				// whether the message is new and whether any Archive or Archive2 timestamp already
				// exists.
				if (isArchival)
				{
					BeforeSave();
					FPKCS7Signer.Recalculate();
					GetMessage().BeforeSave();
					bool isNewMessage = GetMessage().FNew;
					bool noArchivalTimestamps = true;
					for (int i = 0; i < ValidationTimestampCount; i++)
					{
						TSBCMSTimestampType existingType = get_ValidationTimestamps(i).TimestampType;
						if (existingType == TSBCMSTimestampType.cvtArchive || existingType == TSBCMSTimestampType.cvtArchive2)
						{
							noArchivalTimestamps = false;
							break;
						}
					}
					IElPKCS7SignedDataCommon signedData = GetSignedData();
					if (signedData is TElPKCS7SignedData)
					{
						(signedData as TElPKCS7SignedData).PreSerialize(isNewMessage, noArchivalTimestamps);
					}
				}

				// These three types select the legacy imprint calculation, and by default they
				// also send plainImprint instead of the main imprint.
				bool legacyImprintType = TimestampType == TSBCMSTimestampType.cvtArchive2 ||
					TimestampType == TSBCMSTimestampType.cvtESC ||
					TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs;

				// Returns the main imprint and fills plainImprint, v2Imprint and atsHashIndex
				// through ref. It uses the TSP client's hash algorithm, and the last argument is
				// true when bit 262144 of SigningOptions is set.
				imprint = CalculateValidationTimestampImprint(TimestampType, TSPClient.HashAlgorithm, -1, legacyImprintType,
					ref plainImprint, ref v2Imprint, SBDateUtils.__Global.DateTimeFromOADate(0d), ref atsHashIndex,
					(262144 & SigningOptions) == 262144);

				// Example: cvtESC with SigningOptions 0 sends plainImprint; setting bit 256 keeps
				// the main imprint.
				if (legacyImprintType && (256 & SigningOptions) == 0)
				{
					imprint = SBBufferUtils.__Global.CloneArray(plainImprint);
				}
				// This runs after the previous step, so it wins. Archive2 with SigningOptions 2048
				// first takes plainImprint (bit 256 is clear), then v2Imprint replaces it.
				if (TimestampType == TSBCMSTimestampType.cvtArchive2 && (2048 & SigningOptions) == 2048)
				{
					imprint = SBBufferUtils.__Global.CloneArray(v2Imprint);
				}

				// Stays -1 when the reply is empty, and that value is returned.
				index = -1;
				// A non-zero result is raised with its code; serverResult and failureInfo are
				// filled but not examined here.
				int timestampResult = TSPClient.Timestamp(imprint, ref serverResult, ref failureInfo, ref reply);
				if (timestampResult != 0)
				{
					throw new EElCMSError(9265, timestampResult, "Failed to timestamp signature (error {0})", timestampResult);
				}

				if (reply != null && reply.Length > 0)
				{
					// For Archive3 the reply is parsed as a PKCS#7 message. The hash index is
					// added to its first signer as an unsigned attribute, and the message is
					// re-serialized back into reply.
					if (TimestampType == TSBCMSTimestampType.cvtArchive3)
					{
						TElPKCS7Message tsMessage = new TElPKCS7Message();
						try
						{
							int loadResult = tsMessage.LoadFromBuffer(reply);
							if (loadResult != 0)
							{
								throw new EElCMSError(9229, loadResult, "Invalid timestamp");
							}

							// Bit 32768 takes precedence over bit 262144; when neither is set, the
							// V2 OID is used.
							byte[] hashIndexOid;
							if ((32768 & SigningOptions) == 32768)
							{
								hashIndexOid = (byte[])SBConstants.__Global.SB_OID_ATSHASHINDEX;
							}
							else if ((262144 & SigningOptions) == 262144)
							{
								hashIndexOid = (byte[])SBConstants.__Global.SB_OID_ATSHASHINDEXV3;
							}
							else
							{
								hashIndexOid = (byte[])SBConstants.__Global.SB_OID_ATSHASHINDEXV2;
							}

							TElPKCS7Signer tsSigner;
							// Only signed or signed-and-enveloped content with at least one signer
							// is accepted; the first signer receives the attribute.
							if (tsMessage.ContentType == TSBPKCS7ContentType.ctSignedData && tsMessage.SignedData.SignerCount > 0)
							{
								tsSigner = tsMessage.SignedData.get_Signers(0);
							}
							else if (tsMessage.ContentType == TSBPKCS7ContentType.ctSignedAndEnvelopedData && tsMessage.SignedAndEnvelopedData.SignerCount > 0)
							{
								tsSigner = tsMessage.SignedAndEnvelopedData.get_Signers(0);
							}
							else
							{
								throw new EElCMSError(9229, "Invalid timestamp");
							}

							// Grows the attribute list by one, sets the new slot's type to the
							// chosen OID and adds atsHashIndex as its single value.
							int attrIndex = tsSigner.UbribemexatedAttributes.Count;
							tsSigner.UbribemexatedAttributes.Count = attrIndex + 1;
							tsSigner.UbribemexatedAttributes[attrIndex] = hashIndexOid;
							tsSigner.UbribemexatedAttributes.get_Values(attrIndex).Add(atsHashIndex);

							// SaveToBuffer is called twice: the first call with size 0 reports the
							// needed size, and after SetLength the second call writes the bytes
							// and sets the final length.
							int size = 0;
							tsMessage.SaveToBuffer(ref reply, ref size);
							SBUtils.__Global.SetLength(ref reply, size);
							tsMessage.SaveToBuffer(ref reply, ref size);
							SBUtils.__Global.SetLength(ref reply, size);
						}
						finally
						{
							// tsMessage is freed even when loading, signer lookup or saving
							// throws.
							object toFree = tsMessage;
							SBUtils.__Global.FreeAndNil(ref toFree);
						}
					}

					// Built from the possibly rewritten reply. FNew = true lets the check above
					// and RemoveValidationTimestamp tell it from loaded timestamps.
					TElCMSTimestamp timestamp = new TElCMSTimestamp((object)this, reply);
					timestamp.FTimestampType = TimestampType;
					timestamp.FNew = true;
					index = FValidationTimestamps.Add(timestamp);
				}
			}
			finally
			{
				// The working buffers, including reply, are passed to ReleaseArray on every exit,
				// after the timestamp object has been built from them.
				SBUtils.__Global.ReleaseArray(ref imprint);
				SBUtils.__Global.ReleaseArray(ref reply);
				SBUtils.__Global.ReleaseArray(ref plainImprint);
				SBUtils.__Global.ReleaseArray(ref v2Imprint);
			}
			return index;
		}

		/// <summary>
		/// Clears revocation refs and values and walks Chain from the signer's issuer up to a
		/// self-signed certificate, gathering CRLs and OCSP responses per step. Group 0 belongs to
		/// the signer itself, and group i + 1 belongs to chainCerts[i]. Throws if the walk hits a
		/// missing issuer or repeats a certificate.
		/// </summary>
		public void AddCompleteValidationData(TElCustomCertStorage Chain, TElMemoryCRLStorage CRLs, ArrayList OCSPResponses, bool ReferencesOnly = true)
		{
			FRevocationRefs.Clear();
			FRevocationValues.Clear();
			FRevocationRefs.Included = false;
			FRevocationValues.Included = false;

			ArrayList chainCerts = new ArrayList();
			ArrayList crlGroups = new ArrayList();
			ArrayList ocspGroups = new ArrayList();
			ArrayList group;
			object toFree;
			try
			{
				int certIndex;
				// The lookup gets the signer's issuer name as its subject RDN, and FindFirst's hit
				// becomes the first chain certificate.
				TElCertificateLookup lookup = new TElCertificateLookup((TSBComponentBase)null);
				try
				{
					lookup.Options = 2;
					lookup.SubjectRDN.Assign(Signer.Issuer);
					lookup.Criteria = 2;
					certIndex = Chain.FindFirst(lookup);
				}
				finally
				{
					toFree = lookup;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}

				if (certIndex < 0)
				{
					throw new EElCMSError(9284, "Certificate chain is not complete");
				}

				// Signer's group: CRLs issued by the signer's issuer, and OCSP responses that
				// answer for Signer with the found issuer certificate.
				group = new ArrayList();
				for (int i = 0; i < CRLs.Count; i++)
				{
					if (SBRDN.__Global.CompareRDN(CRLs[i].Issuer, Signer.Issuer))
					{
						group.Add(CRLs[i]);
					}
				}
				crlGroups.Add(group);

				group = new ArrayList();
				for (int i = 0; i < OCSPResponses.Count; i++)
				{
					if ((OCSPResponses[i] as TElOCSPResponse).FindResponse(Signer, Chain[certIndex]) >= 0)
					{
						group.Add(OCSPResponses[i]);
					}
				}
				ocspGroups.Add(group);

				// visited catches loops: a certificate seen twice throws "Bad certificate chain".
				// An issuer absent from Chain makes certIndex -1 and throws on the next pass.
				ArrayList visited = new ArrayList();
				try
				{
					while (true)
					{
						if (certIndex < 0)
						{
							throw new EElCMSError(9284, "Certificate chain is not complete");
						}
						TElX509Certificate current = Chain[certIndex];
						if (visited.IndexOf(current) >= 0)
						{
							throw new EElCMSError(9283, "Bad certificate chain");
						}
						chainCerts.Add(current);
						visited.Add(current);

						// CRLs whose issuer equals current's issuer are the ones that can cover
						// current.
						group = new ArrayList();
						for (int i = 0; i < CRLs.Count; i++)
						{
							if (SBRDN.__Global.CompareRDN(CRLs[i].Issuer, current.IssuerRDN))
							{
								group.Add(CRLs[i]);
							}
						}
						crlGroups.Add(group);

						// issuer is null when Chain lacks current's issuer; FindResponse then
						// receives null.
						int issuerIndex = Chain.GetIssuerCertificate(current);
						TElX509Certificate issuer = issuerIndex >= 0 ? Chain[issuerIndex] : null;

						group = new ArrayList();
						for (int i = 0; i < OCSPResponses.Count; i++)
						{
							if ((OCSPResponses[i] as TElOCSPResponse).FindResponse(current, issuer) >= 0)
							{
								group.Add(OCSPResponses[i]);
							}
						}
						ocspGroups.Add(group);

						// The self-signed certificate is still added to chainCerts before the loop
						// ends.
						if (current.SelfSigned)
						{
							break;
						}
						certIndex = issuerIndex;
					}
				}
				finally
				{
					toFree = visited;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}

				FCertificateRefs.Included = true;
				FRevocationRefs.Included = true;
				int refIndex = FRevocationRefs.Add();
				FRevocationRefs[refIndex].Import(crlGroups[0] as ArrayList, ocspGroups[0] as ArrayList);
				for (int i = 0; i < chainCerts.Count; i++)
				{
					refIndex = FCertificateRefs.Add();
					FCertificateRefs[refIndex].Import(chainCerts[i] as TElX509Certificate, 28929);
					refIndex = FRevocationRefs.Add();
					FRevocationRefs[refIndex].Import(crlGroups[i + 1] as ArrayList, ocspGroups[i + 1] as ArrayList);
				}

				// Each chain certificate goes into FCertificateValues together with the CRLs and
				// OCSP responses of group i, so the first chain certificate carries the signer's
				// group 0.
				if (!ReferencesOnly)
				{
					FRevocationValues.Included = true;
					for (int i = 0; i < chainCerts.Count; i++)
					{
						FCertificateValues.Add(chainCerts[i] as TElX509Certificate, true);

						group = crlGroups[i] as ArrayList;
						for (int j = 0; j < group.Count; j++)
						{
							int valueIndex = FRevocationValues.AddCRL();
							FRevocationValues[valueIndex].Assign(group[j] as TElAbstractCRL);
						}

						group = ocspGroups[i] as ArrayList;
						for (int j = 0; j < group.Count; j++)
						{
							int valueIndex = FRevocationValues.AddOCSPResponse();
							FRevocationValues.get_OCSPResponses(valueIndex).Assign(group[j] as TElOCSPResponse);
						}
					}
				}
			}
			finally
			{
				toFree = chainCerts;
				SBUtils.__Global.FreeAndNil(ref toFree);
				toFree = crlGroups;
				SBUtils.__Global.FreeAndNil(ref toFree);
				toFree = ocspGroups;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
		}

		/// <summary>
		/// Incremental form of AddCompleteValidationData: each call adds one revocation ref, plus a
		/// cert ref when Cert is given. Example: call (null, signer CRLs), then (I, …), then (R, …)
		/// yields three revocation refs and two cert refs.
		/// </summary>
		public void AddCompleteValidationDataItem(TElX509Certificate Cert, TElMemoryCRLStorage CRLs, ArrayList OCSPResponses, bool ReferencesOnly = true)
		{
			FCertificateRefs.Included = true;
			FRevocationRefs.Included = true;
			// Included for revocation values follows the latest call's ReferencesOnly.
			FRevocationValues.Included = !ReferencesOnly;

			// Before any refs exist, a non-null Cert throws, so the first revocation ref always
			// stands for the signer without a cert ref.
			if (FCertificateRefs.CertIDCount == 0 && FRevocationRefs.RefCount == 0 && Cert != null)
			{
				throw new EElCMSError(9224, "Empty certificate object is expected on the first call to this method");
			}

			int index = FRevocationRefs.Add();
			FRevocationRefs[index].Import2(CRLs, OCSPResponses);
			if (Cert != null)
			{
				index = FCertificateRefs.Add();
				FCertificateRefs[index].Import(Cert, 28929);
			}

			if (!ReferencesOnly)
			{
				FRevocationValues.Included = true;
				if (Cert != null)
				{
					FCertificateValues.Add(Cert, true);
				}
				for (int i = 0; i < CRLs.Count; i++)
				{
					index = FRevocationValues.AddCRL();
					FRevocationValues[index].Assign(CRLs[i]);
				}
				for (int i = 0; i < OCSPResponses.Count; i++)
				{
					index = FRevocationValues.AddOCSPResponse();
					FRevocationValues.get_OCSPResponses(index).Assign(OCSPResponses[i] as TElOCSPResponse);
				}
			}
		}

		/// <summary>
		/// The Remove and Clear methods free each item before taking it out of its list; Index must
		/// be a valid position.
		/// </summary>
		public void RemoveCountersignature(int Index)
		{
			(FCountersignatures[Index] as TElCMSSignature).Free();
			FCountersignatures.RemoveAt(Index);
		}

		public void RemoveTimestamp(int Index)
		{
			(FTimestamps[Index] as TElCMSTimestamp).Free();
			FTimestamps.RemoveAt(Index);
		}

		public void RemoveContentTimestamp(int Index)
		{
			(FContentTimestamps[Index] as TElCMSTimestamp).Free();
			FContentTimestamps.RemoveAt(Index);
		}

		public void RemoveValidationTimestamp(int Index)
		{
			// Removing a loaded (not new) validation timestamp clears FPreserveUnsignedAttributes;
			// removing one added in this session leaves it unchanged.
			if (!(FValidationTimestamps[Index] as TElCMSTimestamp).FNew)
			{
				FPreserveUnsignedAttributes = false;
			}
			(FValidationTimestamps[Index] as TElCMSTimestamp).Free();
			FValidationTimestamps.RemoveAt(Index);
		}

		public void ClearCountersignatures()
		{
			for (int i = 0; i < FCountersignatures.Count; i++)
			{
				(FCountersignatures[i] as TElCMSSignature).Free();
			}
			FCountersignatures.Clear();
		}

		public void ClearContentTimestamps()
		{
			for (int i = 0; i < FContentTimestamps.Count; i++)
			{
				(FContentTimestamps[i] as TElCMSTimestamp).Free();
			}
			FContentTimestamps.Clear();
		}

		public void ClearTimestamps()
		{
			for (int i = 0; i < FTimestamps.Count; i++)
			{
				(FTimestamps[i] as TElCMSTimestamp).Free();
			}
			FTimestamps.Clear();
		}

		public void ClearValidationTimestamps()
		{
			// Clearing always resets FPreserveUnsignedAttributes, even when the list is empty.
			FPreserveUnsignedAttributes = false;
			for (int i = 0; i < FValidationTimestamps.Count; i++)
			{
				(FValidationTimestamps[i] as TElCMSTimestamp).Free();
			}
			FValidationTimestamps.Clear();
		}

		/// <summary>
		/// Serializes only this signer's SignerInfo, not the whole message, using the same two-pass
		/// size-then-write pattern as AddValidationTimestamp.
		/// </summary>
		public byte[] Save()
		{
			TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
			byte[] result = null;
			try
			{
				SBPKCS7.__Global.SaveSignerInfo(tag, FPKCS7Signer);
				int size = 0;
				tag.SaveToBuffer(ref result, ref size);
				SBUtils.__Global.SetLength(ref result, size);
				tag.SaveToBuffer(ref result, ref size);
				SBUtils.__Global.SetLength(ref result, size);
			}
			finally
			{
				object toFree = tag;
				SBUtils.__Global.FreeAndNil(ref toFree);
			}
			return result;
		}

		public void Sign(TElX509Certificate Cert, TElCustomCertStorage Chain = null)
		{
			// Local signing passes no callback, no external hash calculation and no parameter to
			// InternalSign.
			InternalSign(Cert, Chain, false, null, false, null);
		}

		public void SignRemote(TElX509Certificate Cert, TSBCMSRemoteSignCallback SignCallback, object Param, TElCustomCertStorage Chain = null)
		{
			// The overload without ExternalHashCalculation passes false.
			SignRemote(Cert, SignCallback, false, Param, Chain);
		}

		public void SignRemote(TElX509Certificate Cert, TSBCMSRemoteSignCallback SignCallback, bool ExternalHashCalculation, object Param, TElCustomCertStorage Chain = null)
		{
			InternalSign(Cert, Chain, true, SignCallback, ExternalHashCalculation, Param);
		}

		/// <summary>
		/// Uses FOnCertificateNeeded for lookups and mirrors the four handled results into
		/// FLastValidationResult; any other result leaves FLastValidationResult unchanged.
		/// </summary>
		public TSBCMSSignatureValidity Validate()
		{
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
			{
				__Global.TickCounter();
			}
			TSBCMSSignatureValidity result = InternalValidate(FOnCertificateNeeded);
			switch (result)
			{
				case TSBCMSSignatureValidity.csvValid:
					FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvValid;
					break;
				case TSBCMSSignatureValidity.csvSignatureCorrupted:
					FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvSignatureCorrupted;
					break;
				case TSBCMSSignatureValidity.csvSignerNotFound:
					FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvSignerNotFound;
					break;
				case TSBCMSSignatureValidity.csvGeneralFailure:
					FLastValidationResult = TSBCMSAdvancedSignatureValidity.casvFailure;
					break;
			}
			return result;
		}

		/// <summary>
		/// Creates two temporary storages and publishes them as FInternalCertStorage and
		/// FInternalTrustedCertStorage for the call. Both are freed and reset to null in finally,
		/// so FindSigningCertificate searches them only during validation.
		/// </summary>
		public TSBCMSAdvancedSignatureValidity Validate(TElX509CertificateValidator Validator, short Options)
		{
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
			{
				__Global.TickCounter();
			}
			TElSignedCMSMessage message = GetMessage();
			if (message == null)
			{
				throw new EElCMSError(9251, "No signed message found");
			}

			TSBCMSAdvancedSignatureValidity result;
			object toFree;
			TElMemoryCertStorage certStorage = new TElMemoryCertStorage((TSBComponentBase)null);
			try
			{
				TElMemoryCertStorage trustedStorage = new TElMemoryCertStorage((TSBComponentBase)null);
				try
				{
					FInternalCertStorage = certStorage;
					FInternalTrustedCertStorage = trustedStorage;
					// All certificates of the message are copied into certStorage before
					// validation, and PrepareValidator runs only when a validator is given.
					message.ExtractAllCertificates(certStorage);
					if (Validator != null)
					{
						PrepareValidator(message, Validator, Options);
					}
					result = InternalValidate(certStorage, trustedStorage,
						new TSBCMSCertificateNeededEvent(HandleChildrenCertificateNeeded),
						new TSBCMSCertificateTrustedEvent(HandleChildrenIsCertificateTrusted),
						new TSBCMSCRLNeededEvent(HandleChildrenCRLNeeded),
						new TSBCMSOCSPResponseNeededEvent(HandleChildrenOCSPResponseNeeded),
						new TSBCMSItemValidatedEvent(HandleChildrenItemValidated),
						Options, Validator);
				}
				finally
				{
					toFree = trustedStorage;
					SBUtils.__Global.FreeAndNil(ref toFree);
					FInternalTrustedCertStorage = null;
				}
			}
			finally
			{
				toFree = certStorage;
				SBUtils.__Global.FreeAndNil(ref toFree);
				FInternalCertStorage = null;
			}
			return result;
		}

		public TSBCMSAdvancedSignatureValidity Validate(short Options)
		{
			return Validate((TElX509CertificateValidator)null, Options);
		}

		public TElSignedCMSMessage GetSignedCMSMessage()
		{
			return GetMessage();
		}

		public TElX509Certificate FindSigningCertificate()
		{
			// Uses HandleCertNeededEmpty as the fallback handler.
			return FindSigningCertificate(new TSBCMSCertificateNeededEvent(HandleCertNeededEmpty));
		}

		/// <summary>
		/// Walks up from this signature. A signature checks its certificate values, then
		/// FInternalCertStorage, then moves to FSubject. A timestamp checks its certificates, then
		/// moves to FSubject. A message checks Certificates and then CertStorage, and any other
		/// object ends the walk. If nothing is found, CertNeededHandler is asked.
		/// </summary>
		public TElX509Certificate FindSigningCertificate(TSBCMSCertificateNeededEvent CertNeededHandler)
		{
			TElX509Certificate result = null;
			object current = this;
			while (true)
			{
				if (current is TElCMSSignature)
				{
					TElCMSSignature signature = (TElCMSSignature)current;
					result = FindSignerCertificate(signature.CertificateValues);
					if (result != null)
					{
						break;
					}
					if (FInternalCertStorage != null)
					{
						result = FindSignerCertificate(FInternalCertStorage);
						if (result != null)
						{
							break;
						}
					}
					current = signature.FSubject;
				}
				else if (current is TElCMSTimestamp)
				{
					TElCMSTimestamp timestamp = (TElCMSTimestamp)current;
					result = FindSignerCertificate(timestamp.Certificates);
					if (result != null)
					{
						break;
					}
					current = timestamp.FSubject;
				}
				else
				{
					if (current is TElSignedCMSMessage)
					{
						TElSignedCMSMessage message = (TElSignedCMSMessage)current;
						result = FindSignerCertificate(message.Certificates);
						if (result == null)
						{
							result = FindSignerCertificate(message.CertStorage);
						}
					}
					break;
				}
			}

			if (result == null && CertNeededHandler != null)
			{
				TElCertificateLookup lookup = new TElCertificateLookup((TSBComponentBase)null);
				try
				{
					lookup.Options = 2;
					// Bit 1024 of FSigningOptions adds option 4 to the lookup.
					if ((1024 & FSigningOptions) == 1024)
					{
						lookup.Options = (short)(lookup.Options | 4);
					}
					// The lookup is keyed by issuer name and serial number, or otherwise by the
					// subject key identifier, matching how the signer identifies its certificate.
					if (FPKCS7Signer.Issuer.IssuerType == TSBPKCS7IssuerType.itIssuerAndSerialNumber)
					{
						lookup.Criteria = 1025;
						lookup.IssuerRDN.Assign(FPKCS7Signer.Issuer.Issuer);
						lookup.SerialNumber = FPKCS7Signer.Issuer.SerialNumber;
					}
					else
					{
						lookup.Criteria = 128;
						lookup.SubjectKeyIdentifier = FPKCS7Signer.Issuer.SubjectKeyIdentifier;
					}
					CertNeededHandler(this, lookup, ref result);
				}
				finally
				{
					object toFree = lookup;
					SBUtils.__Global.FreeAndNil(ref toFree);
				}
			}
			return result;
		}

		public void InitiateAsyncSign(
			TElX509Certificate Cert,
			TElCustomCertStorage Chain,
			ref TElDCAsyncState State)
		{
			// The overloads that take no AdditionalData pass an empty array; PKCS1 is the default
			// method.
			InitiateAsyncSignPKCS1(Cert, Chain, null, SBUtils.__Global.EmptyArray(), ref State);
		}

		public void InitiateAsyncSign(
			TElX509Certificate Cert,
			TElCustomCertStorage Chain,
			TElDCParameters Pars,
			ref TElDCAsyncState State)
		{
			// Pars must not be null here; its AsyncSignMethod chooses the path, and the PKCS7 path
			// does not use Cert or Chain.
			if (Pars.AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS1)
			{
				InitiateAsyncSignPKCS1(Cert, Chain, Pars, SBUtils.__Global.EmptyArray(), ref State);
			}
			else if (Pars.AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS7)
			{
				InitiateAsyncSignPKCS7(Pars, SBUtils.__Global.EmptyArray(), ref State);
			}
			else
			{
				throw new EElCMSError("Unsupported async signing method");
			}
		}

		public void InitiateAsyncSign(ref TElDCAsyncState State)
		{
			InitiateAsyncSign((TElX509Certificate)null, (TElCustomCertStorage)null, ref State);
		}

		public void InitiateAsyncSign(TSBDCAsyncSignMethod AsyncSignMethod,  ref TElDCAsyncState State)
		{
			// The PKCS1 path is called with a null certificate, chain and parameters.
			if (AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS1)
			{
				InitiateAsyncSignPKCS1(null, null, null, SBUtils.__Global.EmptyArray(), ref State);
			}
			else if (AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS7)
			{
				InitiateAsyncSignPKCS7(null, SBUtils.__Global.EmptyArray(), ref State);
			}
			else
			{
				throw new EElCMSError("Unsupported async signing method");
			}
		}

		public void InitiateAsyncSign(TElDCParameters Pars, ref TElDCAsyncState State)
		{
			InitiateAsyncSign((TElX509Certificate)null, (TElCustomCertStorage)null, Pars, ref State);
		}

		public void InitiateAsyncSign(
			TElDCParameters Pars,
			TSBDCAsyncSignMethod AsyncSignMethod,
			byte[] AdditionalData,
			ref TElDCAsyncState State)
		{
			InitiateAsyncSign((TElX509Certificate)null, (TElCustomCertStorage)null, Pars, AsyncSignMethod, AdditionalData, ref State);
		}

		public void InitiateAsyncSign(
			TElX509Certificate Cert,
			TElCustomCertStorage Chain,
			TElDCParameters Pars,
			TSBDCAsyncSignMethod AsyncSignMethod,
			byte[] AdditionalData,
			ref TElDCAsyncState State)
		{
			// A non-null Pars overrides the AsyncSignMethod argument; the argument counts only
			// when Pars is null.
			if (Pars != null)
			{
				AsyncSignMethod = Pars.AsyncSignMethod;
			}
			if (AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS1)
			{
				InitiateAsyncSignPKCS1(Cert, Chain, Pars, AdditionalData, ref State);
			}
			else if (AsyncSignMethod == TSBDCAsyncSignMethod.asmPKCS7)
			{
				InitiateAsyncSignPKCS7(Pars, AdditionalData, ref State);
			}
			else
			{
				throw new EElCMSError("Unsupported async signing method");
			}
		}
	}
}
