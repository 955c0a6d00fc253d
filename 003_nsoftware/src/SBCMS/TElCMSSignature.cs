/*
 * Rebuilds the parsed view of one CMS signer from the attribute lists of its PKCS#7 signer record
 * (FPKCS7Signer). AdjustSignerInfo first empties every collection and field it fills, so calling
 * it again never adds to earlier results. It then walks FPKCS7Signer.UbribemexatedAttributes, then
 * resets the fields taken from signed attributes and walks FPKCS7Signer.AuthenticatedAttributes.
 * In each walk it matches every attribute's OID to a known type and hands the value to a helper
 * object, a timestamp or a nested TElCMSSignature. Any attribute it does not match is copied into
 * FCustomUnsignedAttributes or FCustomSignedAttributes.
 */
using System;

using SBStrUtils;

using SBBufferUtils;

using SBConstants;

using SBUtils;


namespace SBCMS
{
	//----------------------------------------------------------------------------
	// COMPONENT IMPLEMENTATION                                                   
	//----------------------------------------------------------------------------

	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElCMSSignature : SBBaseClasses.TSBDisposableBase
	{
		
		// Private signer part of the data.
		protected internal SBPKCS7.TElPKCS7Signer FPKCS7Signer;
		/// <summary>
		/// When true, freeing this object also frees FPKCS7Signer, the record whose two attribute
		/// lists AdjustSignerInfo reads.
		/// </summary>
		protected internal bool FDestroyPKCS7Signer; // also destroy PKCS7 signer when freeing
		
		// Countersignatures and timestamps.
		protected internal SBLists.ArrayList FCountersignatures; // of TElCMSSignature
		/// <summary>
		/// Filled by AdjustSignerInfo with one TElCMSTimestamp per value of each timestamp-token
		/// attribute found in FPKCS7Signer.UbribemexatedAttributes.
		/// </summary>
		protected internal SBLists.ArrayList FTimestamps; // of TElCMSTimestamp
		/// <summary>
		/// Filled from content-timestamp attributes in AuthenticatedAttributes; AdjustSignerInfo
		/// marks each entry as cvtContent.
		/// </summary>
		protected internal SBLists.ArrayList FContentTimestamps; /* of TElCMSTimestamp */
		/// <summary>
		/// Holds the TElCMSTimestamp objects built from the ESC, cert-and-CRL and three archive
		/// timestamp OIDs; their FTimestampType is set right after construction to tell them apart
		/// in this one list.
		/// </summary>
		protected internal SBLists.ArrayList FValidationTimestamps;
		
		/// <summary>
		/// Receives a clone of each AuthenticatedAttributes entry that AdjustSignerInfo does not
		/// recognize, with its OID and every value.
		/// </summary>
		protected internal SBPKCS7Utils.TElPKCS7Attributes FCustomSignedAttributes;
		/// <summary>
		/// Receives a clone of each UbribemexatedAttributes entry that AdjustSignerInfo does not
		/// recognize, with its OID and every value.
		/// </summary>
		protected internal SBPKCS7Utils.TElPKCS7Attributes FCustomUnsignedAttributes;
		
		protected internal object FSubject;


		protected internal TSBCMSSignatureState FState;
		protected internal int FPublicKeyAlgorithm;
		protected internal int FSigningOptions;
		/// <summary>
		/// Raw content bytes of the OBJECT IDENTIFIER from the content-type attribute; an empty
		/// array when that attribute is missing or is not tagged as an OID.
		/// </summary>
		protected internal byte[] FContentType;
		protected internal string FMimeType;
		
		/// <summary>
		/// Set from a UTCTime or a GeneralizedTime value; AdjustSignerInfo first resets it to
		/// DateTimeFromOADate(0.0).
		/// </summary>
		protected internal DateTime FSigningTime;
		protected internal TElCMSSignaturePolicy FSignaturePolicy;
		/// <summary>
		/// One object serves both signing-certificate attribute forms; SigningCertificateType
		/// records which OID was matched.
		/// </summary>
		protected internal TElCMSSigningCertificate FSigningCertificate;
		protected internal TElCMSContentHints FContentHints;
		protected internal byte[] FContentIdentifier;
		protected internal TElCMSContentReference FContentReference;
		protected internal TElCMSCommitmentTypeIndication FCommitmentTypeIndication;
		protected internal TElCMSSignerLocation FSignerLocation;

		
		/// <summary>
		/// Loaded from the first value of the certificate-refs attribute, with Included set when
		/// parsing succeeds.
		/// </summary>
		protected internal TElCMSCertificateRefs FCertificateRefs;
		/// <summary>
		/// Gets one certificate for each element of the SEQUENCE held in the certificate-values
		/// attribute.
		/// </summary>
		protected internal SBCustomCertStorage.TElCustomCertStorage FCertificateValues;
		
		protected internal TElCMSRevocationRefs FRevocationRefs;
		protected internal TElCMSRevocationValues FRevocationValues;
		
		/// <summary>
		/// Content of the message-digest attribute as returned by UnformatAttributeValue; an empty
		/// array when that attribute is missing.
		/// </summary>
		protected internal byte[] FMessageDigest;
		/// <summary>
		/// Version is set to saVersion2 or saVersion1 according to which signer-attributes OID is
		/// present.
		/// </summary>
		protected internal TElCMSSignerAttributes FSignerAttributes;
		
		/// <summary>
		/// Cleared at the start of AdjustSignerInfo and loaded again only when the
		/// signature-policy-store attribute is present.
		/// </summary>
		protected internal TElCMSSignaturePolicyStore FSignaturePolicyStore;
		
		protected internal TSBCMSBeforeSignEvent FOnBeforeSign;
		protected internal TSBCMSBeforeVerifyEvent FOnBeforeVerify;
		protected internal SBCMSUtils.TSBCMSCertificateNeededEvent FOnCertificateNeeded;
		protected internal TSBCMSCertificateTrustedEvent FOnIsCertificateTrusted;
		protected internal SBTypes.TSBProgressEvent FOnProgress;
		protected internal TSBCMSCRLNeededEvent FOnCRLNeeded;
		protected internal TSBCMSOCSPResponseNeededEvent FOnOCSPResponseNeeded;
		protected internal TSBCMSItemValidatedEvent FOnItemValidated;

		protected internal bool FUsePSS;
		
		protected internal bool FUseCachedDigests;
		
		protected internal int FFingerprintAlgorithm;

		protected internal SBPKICommon.TSBCMSAdvancedSignatureValidity FLastValidationResult;
		
		protected internal SBCustomCertStorage.TElCustomCertStorage FInternalCertStorage;
		protected internal SBCustomCertStorage.TElCustomCertStorage FInternalTrustedCertStorage;
		
		protected internal bool FAuthenticodeMode;
		protected internal bool FLiberalMode;

		/// <summary>
		/// Set to true by AdjustSignerInfo when an archive timestamp of type cvtArchive2 or
		/// cvtArchive3 is parsed; AdjustSignerInfo itself never sets it back to false.
		/// </summary>
		protected internal bool FPreserveUnsignedAttributes;

		protected internal SBCustomCertStorage.TElCustomCertStorage FValCertificates;
		protected internal SBCRLStorage.TElMemoryCRLStorage FValCRLs;
		protected internal SBLists.ArrayList FValOCSPs;
		protected internal SBX509.TSBCertificateValidity FValLastValidity;
		protected internal int FValLastReason;
		protected internal string FValLastLog;

		/// <summary>
		/// Fills the fields and lists of this object from FPKCS7Signer, unsigned attributes first
		/// and signed attributes second. A value that fails to parse is dropped unless
		/// DefaultExceptionHandler returns true, in which case the exception is rethrown and the
		/// rest of the method is skipped.
		/// </summary>
		protected internal void AdjustSignerInfo()
		{
			int i;
			byte[] attr = null;
			int attLength;
			TElCMSSignature s;
			TElCMSTimestamp t;
			bool recognized;
			SBASN1Tree.TElASN1ConstrainedTag tagSet;
			SBASN1Tree.TElASN1ConstrainedTag tagItem;
			int attTagType = 0;
			// Empty everything the unsigned-attribute walk fills, so that a second call does not
			// keep countersignatures, timestamps or certificates from the first one.
			ClearCountersignatures();
			ClearTimestamps();
			FCertificateRefs.Clear();
			FCertificateValues.Clear();
			FSignaturePolicyStore.Clear();
			// Clear alone is not taken to reset the Included flag, so it is reset here; it becomes
			// true again only if the policy-store attribute parses.
			FSignaturePolicyStore.Included = false;
			ClearValidationTimestamps();
			int __tmp0, __tmp1;
			// The count is read once into __tmp0 at the start; each entry is compared against a
			// chain of OIDs and at most one branch runs for it.
			for (
				i = 0, __tmp0 = FPKCS7Signer.UbribemexatedAttributes.Count; i < __tmp0; i ++)
			{
				// Stays false unless a branch stores a value, and a false value sends the entry to
				// FCustomUnsignedAttributes at the end of the loop body.
				recognized = false;
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.UbribemexatedAttributes[i], SBMessages.__Global.SB_OID_COUNTER_SIGNATURE))
				{
					// An attribute can carry several values, and each one becomes its own nested
					// signature with this object as its owner.
					for (var j = 0; j < FPKCS7Signer.UbribemexatedAttributes.get_Values(i).Count; j ++)
					{
						// A clone is parsed and then released, so ReleaseArray acts only on the
						// copy and not on the buffer held by FPKCS7Signer.
						attr = SBBufferUtils.__Global.CloneArray(FPKCS7Signer.UbribemexatedAttributes.get_Values(i)[j]);
						try
						{
							s = new TElCMSSignature(this, attr);
							FCountersignatures.Add(s);
							recognized = true;
						}
						catch (Exception __exception0)
						{
							Exception E = __exception0;
							// The exception is rethrown only when the handler returns true;
							// otherwise this value is skipped and the loop moves on to the next
							// one. If no value of the attribute parses, recognized stays false and
							// the attribute falls through to the custom list.
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw;
						}
						SBUtils.__Global.ReleaseArray(ref attr);
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.UbribemexatedAttributes[i], SBMessages.__Global.SB_OID_TIMESTAMP_TOKEN))
				{
					for (var j = 0; j < FPKCS7Signer.UbribemexatedAttributes.get_Values(i).Count; j ++)
					{
						attr = SBBufferUtils.__Global.CloneArray(FPKCS7Signer.UbribemexatedAttributes.get_Values(i)[j]);
						try
						{
							t = new TElCMSTimestamp(this, attr);
							FTimestamps.Add(t);
							recognized = true;
						}
						catch (Exception __exception1)
						{
							Exception E = __exception1;
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw;
						}
						SBUtils.__Global.ReleaseArray(ref attr);
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.UbribemexatedAttributes[i], SBConstants.__Global.SB_OID_CERTIFICATE_REFS))
				{
					try
					{
						// Only the first value is read for the certificate-refs attribute; any
						// further values are ignored.
						attr = SBBufferUtils.__Global.CloneArray(FPKCS7Signer.UbribemexatedAttributes.get_Values(i)[0]);
						try
						{
							FCertificateRefs.SetValue(attr);
							FCertificateRefs.Included = true;
							recognized = true;
						}
						finally
						{
							SBUtils.__Global.ReleaseArray(ref attr);
						}
					}
					catch (Exception __exception2)
					{
						Exception E = __exception2;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.UbribemexatedAttributes[i], SBConstants.__Global.SB_OID_CERTIFICATE_VALUES))
				{
					try
					{
						attr = SBBufferUtils.__Global.CloneArray(FPKCS7Signer.UbribemexatedAttributes.get_Values(i)[0]);
						// The attribute value is parsed as an ASN.1 tree so that each certificate
						// inside it can be read out on its own.
						tagSet = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
						try
						{
							if (tagSet.LoadFromBuffer(attr))
							{
								// Exactly one top-level element is accepted, and it must be
								// constructed tag 48 (0x30, an ASN.1 SEQUENCE); any other shape
								// adds no certificates.
								if ((tagSet.Count == 1) && (tagSet.GetField(0).CheckType(48, true)))
								{
									tagItem = (SBASN1Tree.TElASN1ConstrainedTag)tagSet.GetField(0);
									for (var j = 0; j < tagItem.Count; j ++)
									{
										// attr is reused as a scratch buffer; each element of the
										// SEQUENCE is written back into it as DER and trimmed to
										// the length reported in attLength.
										attLength = 0;
										tagItem.GetField(j).SaveToBuffer(ref attr, ref attLength);
										SBUtils.__Global.SetLength(ref attr, attLength);
										tagItem.GetField(j).SaveToBuffer(ref attr, ref attLength);
										SBUtils.__Global.SetLength(ref attr, attLength);
										// A temporary certificate object is used for each element
										// and freed in the finally block whether or not it loads.
										SBX509.TElX509Certificate cert = new SBX509.TElX509Certificate(null);
										try
										{
											try
											{
												// A certificate that fails to load is dropped on its
												// own, unless the handler rethrows, so later
												// certificates in the same SEQUENCE are still read.
												cert.LoadFromBuffer(attr);
												FCertificateValues.Add(cert, true);
											}
											catch(Exception __exception3)
											{
												Exception E = __exception3;
												if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
													throw;
											}
										}
										finally
										{
											object __tempObj0 = cert;
											SBUtils.__Global.FreeAndNil(ref __tempObj0);
											cert = (SBX509.TElX509Certificate)__tempObj0;
										}
									}
								}
							}
							recognized = true;
						}
						finally
						{
							// Frees the ASN.1 tree and releases the scratch buffer on every path,
							// including when LoadFromBuffer returns false.
							object __tempObj1 = tagSet;
							SBUtils.__Global.FreeAndNil(ref __tempObj1);
							tagSet = (SBASN1Tree.TElASN1ConstrainedTag)__tempObj1;
							SBUtils.__Global.ReleaseArray(ref attr);
						}
					}
					catch (Exception __exception4)
					{
						Exception E = __exception4;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.UbribemexatedAttributes[i], SBConstants.__Global.SB_OID_REVOCATION_REFS))
				{
					try
					{
						// Only the first value of the revocation-refs attribute is read; its clone
						// is released in the finally block even when SetValue throws.
						attr = SBBufferUtils.__Global.CloneArray(FPKCS7Signer.UbribemexatedAttributes.get_Values(i)[0]);
						try
						{
							FRevocationRefs.SetValue(attr);
							FRevocationRefs.Included = true;
							recognized = true;
						}
						finally
						{
							SBUtils.__Global.ReleaseArray(ref attr);
						}
					}
					catch (Exception __exception5)
					{
						Exception E = __exception5;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.UbribemexatedAttributes[i], SBConstants.__Global.SB_OID_REVOCATION_VALUES))
				{
					try
					{
						// Only the first value is read; if SetValue throws, ReleaseArray below is
						// skipped and control goes straight to the handler.
						attr = SBBufferUtils.__Global.CloneArray(FPKCS7Signer.UbribemexatedAttributes.get_Values(i)[0]);
						FRevocationValues.SetValue(attr);
						FRevocationValues.Included = true;
						recognized = true;
						SBUtils.__Global.ReleaseArray(ref attr);
					}
					catch (Exception __exception6)
					{
						Exception E = __exception6;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.UbribemexatedAttributes[i], SBConstants.__Global.SB_OID_ESCTIMESTAMP))
				{
					// Each ESC timestamp value becomes a separate entry in FValidationTimestamps.
					for (var j = 0; j < FPKCS7Signer.UbribemexatedAttributes.get_Values(i).Count; j ++)
					{
						attr = SBBufferUtils.__Global.CloneArray(FPKCS7Signer.UbribemexatedAttributes.get_Values(i)[j]);
						try
						{
							t = new TElCMSTimestamp(this, attr);
							// The type is set after construction, so the TElCMSTimestamp
							// constructor does not see it.
							t.FTimestampType = TSBCMSTimestampType.cvtESC;
							FValidationTimestamps.Add(t);
							recognized = true;
						}
						catch (Exception __exception7)
						{
							Exception E = __exception7;
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw;
						}
						SBUtils.__Global.ReleaseArray(ref attr);
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.UbribemexatedAttributes[i], SBConstants.__Global.SB_OID_CERTCRLTIMESTAMP))
				{
					// Each cert-and-CRL timestamp value becomes a separate entry in
					// FValidationTimestamps, typed cvtCertsAndCRLs.
					for (var j = 0; j < FPKCS7Signer.UbribemexatedAttributes.get_Values(i).Count; j ++)
					{
						attr = SBBufferUtils.__Global.CloneArray(FPKCS7Signer.UbribemexatedAttributes.get_Values(i)[j]);
						try
						{
							t = new TElCMSTimestamp(this, attr);
							t.FTimestampType = TSBCMSTimestampType.cvtCertsAndCRLs;
							FValidationTimestamps.Add(t);
							recognized = true;
						}
						catch (Exception __exception8)
						{
							Exception E = __exception8;
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw;
						}
						SBUtils.__Global.ReleaseArray(ref attr);
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.UbribemexatedAttributes[i], SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP))
				{
					// Each archive timestamp value becomes a separate entry in
					// FValidationTimestamps, typed cvtArchive.
					for (var j = 0; j < FPKCS7Signer.UbribemexatedAttributes.get_Values(i).Count; j ++)
					{
						attr = SBBufferUtils.__Global.CloneArray(FPKCS7Signer.UbribemexatedAttributes.get_Values(i)[j]);
						try
						{
							t = new TElCMSTimestamp(this, attr);
							t.FTimestampType = TSBCMSTimestampType.cvtArchive;
							FValidationTimestamps.Add(t);
							recognized = true;
						}
						catch (Exception __exception9)
						{
							Exception E = __exception9;
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw;
						}
						SBUtils.__Global.ReleaseArray(ref attr);
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.UbribemexatedAttributes[i], SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP2))
				{
					for (var j = 0; j < FPKCS7Signer.UbribemexatedAttributes.get_Values(i).Count; j ++)
					{
						attr = SBBufferUtils.__Global.CloneArray(FPKCS7Signer.UbribemexatedAttributes.get_Values(i)[j]);
						try
						{
							t = new TElCMSTimestamp(this, attr);
							t.FTimestampType = TSBCMSTimestampType.cvtArchive2;
							FValidationTimestamps.Add(t);
							recognized = true;
							// The flag is set only after the timestamp has parsed, so a value that
							// fails to parse leaves the flag unchanged.
							FPreserveUnsignedAttributes = true;
						}
						catch (Exception __exception10)
						{
							Exception E = __exception10;
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw;
						}
						SBUtils.__Global.ReleaseArray(ref attr);
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.UbribemexatedAttributes[i], SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP3))
				{
					for (var j = 0; j < FPKCS7Signer.UbribemexatedAttributes.get_Values(i).Count; j ++)
					{
						attr = SBBufferUtils.__Global.CloneArray(FPKCS7Signer.UbribemexatedAttributes.get_Values(i)[j]);
						try
						{
							t = new TElCMSTimestamp(this, attr);
							t.FTimestampType = TSBCMSTimestampType.cvtArchive3;
							FValidationTimestamps.Add(t);
							recognized = true;
							// Same as the archive v2 branch: a cvtArchive3 timestamp that parses
							// also sets FPreserveUnsignedAttributes.
							FPreserveUnsignedAttributes = true;
						}
						catch (Exception __exception11)
						{
							Exception E = __exception11;
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw;
						}
						SBUtils.__Global.ReleaseArray(ref attr);
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.UbribemexatedAttributes[i], SBConstants.__Global.SB_OID_SIGNATURE_POLICY_STORE))
				{
					try
					{
						// Only the first value is read; Included is set only if SetValue returns
						// without throwing.
						attr = SBBufferUtils.__Global.CloneArray(FPKCS7Signer.UbribemexatedAttributes.get_Values(i)[0]);
						try
						{
							FSignaturePolicyStore.SetValue(attr);
							FSignaturePolicyStore.Included = true;
							recognized = true;
						}
						finally
						{
							SBUtils.__Global.ReleaseArray(ref attr);
						}
					}
					catch (Exception __exception12)
					{
						Exception E = __exception12;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
					}
				}
				// Adds one slot by raising Count and fills the last index. For example, Count 2
				// becomes 3 and the new entry goes to index 2. Its values list is emptied before
				// each source value is cloned into it, so nothing in it is shared with
				// FPKCS7Signer.
				if (!recognized)
				{
					FCustomUnsignedAttributes.Count ++;
					attLength = FCustomUnsignedAttributes.Count - 1;
					FCustomUnsignedAttributes[attLength] = SBBufferUtils.__Global.CloneArray(FPKCS7Signer.UbribemexatedAttributes[i]);
					FCustomUnsignedAttributes.get_Values(attLength).Clear();
					for (var j = 0; j < FPKCS7Signer.UbribemexatedAttributes.get_Values(i).Count; j ++)
					{
						FCustomUnsignedAttributes.get_Values(attLength).Add(SBBufferUtils.__Global.CloneArray(FPKCS7Signer.UbribemexatedAttributes.get_Values(i)[j]));
					}
				}
			}

			// Reset every field taken from signed attributes before the second walk, so a field
			// whose attribute is missing ends up empty and not left over from an earlier call.
			FSigningCertificate.Clear();
			FSigningTime = SBDateUtils.__Global.DateTimeFromOADate(0.0);
			FContentType = SBUtils.__Global.EmptyArray();
			FContentHints.Included = false;
			FContentReference.Included = false;
			FContentIdentifier = SBUtils.__Global.EmptyArray();
			FCommitmentTypeIndication.Clear();
			FSignerLocation.Clear();
			FSignerAttributes.Clear();
			FMessageDigest = SBUtils.__Global.EmptyArray();
			ClearContentTimestamps();
			
			
			// Walks the signed attributes in the same way as the first loop, matching each OID and
			// falling back to FCustomSignedAttributes.
			for (
				i = 0, __tmp1 = FPKCS7Signer.AuthenticatedAttributes.Count; i < __tmp1; i ++)
			{
				recognized = false;
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SBConstants.__Global.SB_OID_CONTENT_TYPE))
				{
					try
					{
						// The value is not cloned here; ASN1ReadSimpleValue returns the inner
						// content and puts the tag number into attTagType.
						attr = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
						attr = SBASN1Tree.__Global.ASN1ReadSimpleValue(attr, ref attTagType);
						// A value with any other tag is not recognized, so the attribute ends up
						// in FCustomSignedAttributes.
						if (attTagType == 6) // OBJECT IDENTIFIER
						{
							FContentType = SBBufferUtils.__Global.CloneArray(attr);
							recognized = true;
						}
					}
					catch (Exception __exception13)
					{
						Exception E = __exception13;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
					}
					SBUtils.__Global.ReleaseArray(ref attr);
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SBMessages.__Global.SB_OID_SIGNING_TIME))
				{
					try
					{
						attr = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
						attr = SBASN1Tree.__Global.ASN1ReadSimpleValue(attr, ref attTagType);
						if (attTagType == 23) // UTCTime
						{
							// The time bytes are read as a character string before conversion; a
							// value with any other tag leaves FSigningTime at the reset value.
							FSigningTime = SBDateUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(attr), false);
						}
						else
						if (attTagType == 24) // GeneralizedTime
						{
							FSigningTime = SBDateUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(attr));
						}
						recognized = true;
					}
					catch (Exception __exception14)
					{
						Exception E = __exception14;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
					}
					SBUtils.__Global.ReleaseArray(ref attr);
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SBConstants.__Global.SB_OID_SIGNING_CERTIFICATE))
				{
					try
					{
						attr = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
						// The type is chosen by the matched OID and set before SetValue parses the
						// value.
						FSigningCertificate.SigningCertificateType = TSBCMSSigningCertificateType.sctESSSigningCertificate;
						FSigningCertificate.SetValue(attr);
						FSigningCertificate.Included = true;
						FSigningCertificate.Signed = true;
						recognized = true;
					}
					catch (Exception __exception15)
					{
						Exception E = __exception15;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
						// Runs only when the handler swallows the exception, so a value that fails
						// part way through does not leave a partly filled signing certificate.
						FSigningCertificate.Clear();
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SBConstants.__Global.SB_OID_SIGNING_CERTIFICATEV2))
				{
					try
					{
						attr = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
						// Same as the branch above but for the V2 OID, which sets the
						// sctESSSigningCertificateV2 type.
						FSigningCertificate.SigningCertificateType = TSBCMSSigningCertificateType.sctESSSigningCertificateV2;
						FSigningCertificate.SetValue(attr);
						FSigningCertificate.Included = true;
						FSigningCertificate.Signed = true;
						recognized = true;
					}
					catch (Exception __exception16)
					{
						Exception E = __exception16;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
						FSigningCertificate.Clear();
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SBConstants.__Global.SB_OID_CONTENT_HINTS))
				{
					try
					{
						// Only the first value is parsed; Included and Signed are set only when
						// SetValue returns without throwing.
						attr = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
						FContentHints.SetValue(attr);
						FContentHints.Included = true;
						FContentHints.Signed = true;
						recognized = true;
					}
					catch (Exception __exception17)
					{
						Exception E = __exception17;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SBConstants.__Global.SB_OID_MIME_TYPE))
				{
					try
					{
						attr = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
						attr = SBASN1Tree.__Global.ASN1ReadSimpleValue(attr, ref attTagType);
						// Only a UTF8String value is taken; a value with any other tag leaves
						// FMimeType unchanged and the attribute unrecognized.
						if (attTagType == 12) // UTF8String
						{
							FMimeType = SBStrUtils.__Global.UTF8ToStr(attr);
							recognized = true;
						}
					}
					catch (Exception __exception18)
					{
						Exception E = __exception18;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SBConstants.__Global.SB_OID_CONTENT_IDENTIFIER))
				{
					// This branch has no try block, so an exception from ASN1ReadSimpleValue
					// leaves AdjustSignerInfo at once.
					attr = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
					attr = SBASN1Tree.__Global.ASN1ReadSimpleValue(attr, ref attTagType);
					if (attTagType == 4) // OCTET STRING
					{
						FContentIdentifier = SBBufferUtils.__Global.CloneArray(attr);
						recognized = true;
					}
					SBUtils.__Global.ReleaseArray(ref attr);
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SBConstants.__Global.SB_OID_CONTENT_REFERENCE))
				{
					try
					{
						// Only the first value is parsed; a parse failure leaves Included false,
						// as set during the reset.
						attr = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
						FContentReference.SetValue(attr);
						FContentReference.Included = true;
						FContentReference.Signed = true;
						recognized = true;
					}
					catch (Exception __exception19)
					{
						Exception E = __exception19;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SBConstants.__Global.SB_OID_SIGNATURE_POLICY))
				{
					try
					{
						// Only the first value is parsed into FSignaturePolicy, and Included and
						// Signed are set only when it parses.
						attr = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
						FSignaturePolicy.SetValue(attr);
						FSignaturePolicy.Included = true;
						FSignaturePolicy.Signed = true;
						recognized = true;
					}
					catch (Exception __exception20)
					{
						Exception E = __exception20;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SBConstants.__Global.SB_OID_COMMITMENT_TYPE))
				{
					try
					{
						// Unlike the other branches, the whole values list is passed in, because a
						// commitment-type attribute can hold several indications.
						FCommitmentTypeIndication.SetValues(FPKCS7Signer.AuthenticatedAttributes.get_Values(i));
						FCommitmentTypeIndication.Included = true;
						FCommitmentTypeIndication.Signed = true;
						recognized = true;
					}
					catch (Exception __exception21)
					{
						Exception E = __exception21;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SBConstants.__Global.SB_OID_SIGNER_LOCATION))
				{
					try
					{
						// Only the first value is parsed into FSignerLocation; a failure leaves it
						// as cleared during the reset.
						attr = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
						FSignerLocation.SetValue(attr);
						FSignerLocation.Included = true;
						FSignerLocation.Signed = true;
						recognized = true;
					}
					catch (Exception __exception22)
					{
						Exception E = __exception22;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SBConstants.__Global.SB_OID_SIGNER_ATTRIBUTES) || SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SBConstants.__Global.SB_OID_SIGNER_ATTRIBUTESV2))
				{
					// Both signer-attributes OIDs share this branch; comparing against the V2 OID
					// again picks the version before the value is parsed.
					try
					{
						if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SBConstants.__Global.SB_OID_SIGNER_ATTRIBUTESV2))
						{
							FSignerAttributes.Version = TSBCMSSignerAttributesVersion.saVersion2;
						}
						else
						{
							FSignerAttributes.Version = TSBCMSSignerAttributesVersion.saVersion1;
						}
						attr = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0];
						FSignerAttributes.SetValue(attr);
						FSignerAttributes.Included = true;
						FSignerAttributes.Signed = true;
						recognized = true;
					}
					catch (Exception __exception23)
					{
						Exception E = __exception23;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SBConstants.__Global.SB_OID_CONTENT_TIMESTAMP))
				{
					// Each value becomes its own content timestamp; values are passed as they are,
					// without cloning, to the TElCMSTimestamp constructor.
					for (var j = 0; j < FPKCS7Signer.AuthenticatedAttributes.get_Values(i).Count; j ++)
					{
						attr = FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[j];
						try
						{
							t = new TElCMSTimestamp(this, attr);
							t.FTimestampType = TSBCMSTimestampType.cvtContent;
							FContentTimestamps.Add(t);
							recognized = true;
						}
						catch (Exception __exception24)
						{
							Exception E = __exception24;
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
								throw;
						}
					}
				}
				else
				if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[i], SBMessages.__Global.SB_OID_MESSAGE_DIGEST))
				{
					try
					{
						// UnformatAttributeValue strips the ASN.1 wrapping and returns the
						// content; the tag it reports is not checked.
						FMessageDigest = SBASN1Tree.__Global.UnformatAttributeValue(FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[0], out attTagType);
					}
					catch (Exception __exception25)
					{
						Exception E = __exception25;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
					}
				}
				// Same fallback as for unsigned attributes: an unrecognized signed attribute is
				// appended to FCustomSignedAttributes with its OID and each of its values cloned.
				if (!recognized)
				{
					FCustomSignedAttributes.Count ++;
					attLength = FCustomSignedAttributes.Count - 1;
					FCustomSignedAttributes[attLength] = SBBufferUtils.__Global.CloneArray(FPKCS7Signer.AuthenticatedAttributes[i]);
					FCustomSignedAttributes.get_Values(attLength).Clear();
					for (var j = 0; j < FPKCS7Signer.AuthenticatedAttributes.get_Values(i).Count; j ++)
					{
						FCustomSignedAttributes.get_Values(attLength).Add(SBBufferUtils.__Global.CloneArray(FPKCS7Signer.AuthenticatedAttributes.get_Values(i)[j]));
					}
				}
			}


		}
	}
}
