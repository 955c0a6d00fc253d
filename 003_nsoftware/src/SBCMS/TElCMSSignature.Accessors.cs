/*
 * Computes the hash imprint that a CMS validation timestamp (ESC, certs-and-CRLs, archive, archive
 * v2 or v3) must cover for this signature. The same partial class also holds accessors and the
 * entry points for asynchronous signing. The imprint method fills an AtsHashState with the main
 * hash, a second hash, the owner and a working attribute list, and passes it to
 * UpdateHashWithAttribute in the order each timestamp type needs; every hash object is freed in a
 * finally block. Both async-signing methods require a parent countersigned signature to be signed
 * already, adjust attributes, issue a signing request and then set FState to cssUnsigned.
 */
using System;

namespace SBCMS
{
	public partial class TElCMSSignature
	{
		/// <summary>
		/// Returns the main imprint for TimestampType. When CalcBuggyValue is set, it also returns
		/// the second hash in BuggyValue and, if an extra clone was made, a third in
		/// AnotherBuggyValue; otherwise that one stays empty. IgnoreTimestampsAfter equal to the
		/// zero OA date turns off time filtering of signature timestamps. Index limits which
		/// archive timestamps are included, and -1 means all of them. For cvtArchive3, an empty
		/// ATSHashIndex is built and returned through the ref; a non-empty one is hashed as given.
		/// </summary>
		protected internal byte[] CalculateValidationTimestampImprint(TSBCMSTimestampType TimestampType, int HashAlgorithm, int Index, bool CalcBuggyValue, ref byte[] BuggyValue, ref byte[] AnotherBuggyValue, DateTime IgnoreTimestampsAfter, ref byte[] ATSHashIndex, bool ATSHashIndexV3)
		{
			AtsHashState state = default(AtsHashState);
			state.CalcBuggyValue = CalcBuggyValue;
			state.HashAlgorithm = HashAlgorithm;
			state.Owner = this;
			state.ATSHashIndexV3 = ATSHashIndexV3;
			byte[] data = null;
			// Preset so that branches that never create altFunc (cvtArchive, cvtArchive3, and
			// cvtArchive2 without CalcBuggyValue) return an empty third value instead of leaving
			// the caller's array.
			AnotherBuggyValue = SBUtils.__Global.EmptyArray();
			SBHashFunction.TElHashFunction altFunc = null;
			SBHashFunction.TElHashFunction swap;
			object subject;
			object obj;
			byte[] result;
			// Both hashes are created up front even if CalcBuggyValue is false, because
			// cvtArchive2 updates BuggyFunc unconditionally and the finally block frees both.
			state.Func = new SBHashFunction.TElHashFunction(state.HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			state.BuggyFunc = new SBHashFunction.TElHashFunction(state.HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				if (TimestampType == TSBCMSTimestampType.cvtESC)
				{
					// ESC imprint: the signature value comes first, then signature timestamps and
					// the reference attributes.
					data = FPKCS7Signer.EncryptedDigest;
					state.Func.Update(data);
					if (state.CalcBuggyValue)
					{
						state.BuggyFunc.Update(data);
					}
					// The clone taken after the signature value starts a parallel hash. It
					// receives the signature timestamps and the CertificateRefs/RevocationRefs
					// objects through UpdateHashWithAttribute, while the loop over unsigned
					// attributes further down feeds the raw stored attributes into state.Func.
					altFunc = state.Func.Clone();
					int timestampCount = TimestampCount;
					for (int i = 0; i < timestampCount; i++)
					{
						// A timestamp is included when filtering is off or its time is not later
						// than IgnoreTimestampsAfter; the same test is repeated for timestamp
						// tokens found among the unsigned attributes.
						if (IgnoreTimestampsAfter == SBDateUtils.__Global.DateTimeFromOADate(0d) || get_Timestamps(i).Info.Time <= IgnoreTimestampsAfter)
						{
							data = get_Timestamps(i).Save();
							UpdateHashWithAttribute(ref state, null, (byte[])SBMessages.__Global.SB_OID_TIMESTAMP_TOKEN, data, "01-signature-timestamp", altFunc, true);
							SBUtils.__Global.ReleaseArray(ref data);
						}
					}
					// With bit 512 of FSigningOptions set, revocation references are written with
					// explicit tags for empty records and OCSP data when present. This must happen
					// before RevocationRefs is hashed, or the hashed encoding would differ.
					if ((512 & FSigningOptions) == 512)
					{
						FRevocationRefs.AddASN1ExplicitTagsForEmptyRecords = true;
						FRevocationRefs.WriteMode = TSBCMSRevocationRefsWriteMode.rrwmWriteOCSPIfPresent;
					}
					UpdateHashWithAttribute(ref state, CertificateRefs, SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), "02-certificate-references", altFunc, true);
					UpdateHashWithAttribute(ref state, RevocationRefs, SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), "03-revocation-references", altFunc, true);
					state.TmpAttrs = new SBPKCS7Utils.TElPKCS7Attributes();
					try
					{
						if (!FPreserveUnsignedAttributes)
						{
							// The working list comes either from the attributes as this object
							// would save them or, when FPreserveUnsignedAttributes is true, from a
							// copy of the signer's stored list. The copy is freed in the finally
							// block, so the signer's own list is never altered.
							SaveUnsignedAttributes(state.TmpAttrs);
						}
						else
						{
							FPKCS7Signer.UbribemexatedAttributes.Copy(state.TmpAttrs);
						}
						// Attributes are sorted unless bit 2048 of SigningOptions is set, so that
						// hash order does not depend on the order in which attributes were stored.
						if ((2048 & SigningOptions) != 2048)
						{
							state.TmpAttrs.SortLexicographically();
						}
						int attrCount = state.TmpAttrs.Count;
						for (int i = 0; i < attrCount; i++)
						{
							if (SBBufferUtils.__Global.CompareContent(state.TmpAttrs[i], SBMessages.__Global.SB_OID_TIMESTAMP_TOKEN))
							{
								SBTSPClient.TElClientTSPInfo info = new SBTSPClient.TElClientTSPInfo();
								try
								{
									// A token attribute with no values leaves info unparsed; its
									// Time is then compared as it stands. The value at index 0 is
									// still passed to the hash call below.
									if (state.TmpAttrs.get_Values(i).Count > 0)
									{
										info.ParseCMS(state.TmpAttrs.get_Values(i)[0], false);
									}
									if (IgnoreTimestampsAfter == SBDateUtils.__Global.DateTimeFromOADate(0d) || info.Time <= IgnoreTimestampsAfter)
									{
										UpdateHashWithAttribute(ref state, null, (byte[])SBMessages.__Global.SB_OID_TIMESTAMP_TOKEN, state.TmpAttrs.get_Values(i)[0], "101-signature-timestamp", state.Func, false);
									}
								}
								finally
								{
									obj = info;
									SBUtils.__Global.FreeAndNil(ref obj);
									info = (SBTSPClient.TElClientTSPInfo)obj;
								}
							}
							else if (SBBufferUtils.__Global.CompareContent(state.TmpAttrs[i], SBConstants.__Global.SB_OID_CERTIFICATE_REFS))
							{
								UpdateHashWithAttribute(ref state, null, (byte[])SBConstants.__Global.SB_OID_CERTIFICATE_REFS, state.TmpAttrs.get_Values(i)[0], "xxx", state.Func, false);
							}
							else if (SBBufferUtils.__Global.CompareContent(state.TmpAttrs[i], SBConstants.__Global.SB_OID_REVOCATION_REFS))
							{
								UpdateHashWithAttribute(ref state, null, (byte[])SBConstants.__Global.SB_OID_REVOCATION_REFS, state.TmpAttrs.get_Values(i)[0], "yyy", state.Func, false);
							}
						}
					}
					finally
					{
						obj = state.TmpAttrs;
						SBUtils.__Global.FreeAndNil(ref obj);
						state.TmpAttrs = (SBPKCS7Utils.TElPKCS7Attributes)obj;
					}
					// Swaps the roles of the hashes: after this, BuggyValue comes from the clone
					// fed with the timestamps and reference objects, and AnotherBuggyValue comes
					// from the second hash started in parallel with the signature value.
					swap = altFunc;
					altFunc = state.BuggyFunc;
					state.BuggyFunc = swap;
				}
				else if (TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs)
				{
					// Certs-and-CRLs imprint: it covers only the certificate and revocation
					// references, with no signature value or timestamps. The parallel clone
					// therefore starts from an empty hash.
					if ((512 & FSigningOptions) == 512)
					{
						FRevocationRefs.AddASN1ExplicitTagsForEmptyRecords = true;
						FRevocationRefs.WriteMode = TSBCMSRevocationRefsWriteMode.rrwmWriteOCSPIfPresent;
					}
					altFunc = state.Func.Clone();
					UpdateHashWithAttribute(ref state, CertificateRefs, SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), "", altFunc, true);
					UpdateHashWithAttribute(ref state, RevocationRefs, SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), "", altFunc, true);
					state.TmpAttrs = new SBPKCS7Utils.TElPKCS7Attributes();
					try
					{
						if (!FPreserveUnsignedAttributes)
						{
							SaveUnsignedAttributes(state.TmpAttrs);
						}
						else
						{
							FPKCS7Signer.UbribemexatedAttributes.Copy(state.TmpAttrs);
						}
						if ((2048 & SigningOptions) != 2048)
						{
							state.TmpAttrs.SortLexicographically();
						}
						// Only complete-certificate-refs and complete-revocation-refs attributes
						// are hashed, in list order, each using its first value.
						int attrCount = state.TmpAttrs.Count;
						for (int i = 0; i < attrCount; i++)
						{
							if (SBBufferUtils.__Global.CompareContent(state.TmpAttrs[i], SBConstants.__Global.SB_OID_CERTIFICATE_REFS))
							{
								UpdateHashWithAttribute(ref state, null, (byte[])SBConstants.__Global.SB_OID_CERTIFICATE_REFS, state.TmpAttrs.get_Values(i)[0], "xxx", state.Func, false);
							}
							else if (SBBufferUtils.__Global.CompareContent(state.TmpAttrs[i], SBConstants.__Global.SB_OID_REVOCATION_REFS))
							{
								UpdateHashWithAttribute(ref state, null, (byte[])SBConstants.__Global.SB_OID_REVOCATION_REFS, state.TmpAttrs.get_Values(i)[0], "yyy", state.Func, false);
							}
						}
					}
					finally
					{
						obj = state.TmpAttrs;
						SBUtils.__Global.FreeAndNil(ref obj);
						state.TmpAttrs = (SBPKCS7Utils.TElPKCS7Attributes)obj;
					}
					swap = altFunc;
					altFunc = state.BuggyFunc;
					state.BuggyFunc = swap;
				}
				else if (TimestampType == TSBCMSTimestampType.cvtArchive)
				{
					// Walks up the FSubject chain through nested signatures (countersignatures) to
					// the enclosing signed message. If it hits anything else, it stops with null
					// and the error below is raised.
					subject = FSubject;
					while (!(subject is TElSignedCMSMessage || subject is TElSignedAndEnvelopedCMSMessage))
					{
						if (subject is TElCMSSignature)
						{
							subject = (subject as TElCMSSignature).FSubject;
						}
						else
						{
							subject = null;
						}
						if (subject == null)
						{
							break;
						}
					}
					if (subject == null)
					{
						throw new EElCMSError(9251, "No signed data found");
					}
					// Archive (v1) imprint order: content, signed attributes, signature value,
					// signature timestamps, references, certificate and revocation values, then
					// ESC, certs-and-CRLs and earlier archive timestamps. Bit 16384 of
					// SigningOptions is passed through to AddToDigest.
					AddToDigest(state.Func, (subject as TElSignedCMSMessage).FContent, (16384 & SigningOptions) == 16384);
					if (state.CalcBuggyValue)
					{
						AddToDigest(state.BuggyFunc, (subject as TElSignedCMSMessage).FContent, (16384 & SigningOptions) == 16384);
					}
					data = FPKCS7Signer.AuthenticatedAttributesPlain;
					state.Func.Update(data);
					if (state.CalcBuggyValue)
					{
						state.BuggyFunc.Update(data);
					}
					SBUtils.__Global.ReleaseArray(ref data);
					data = FPKCS7Signer.EncryptedDigest;
					state.Func.Update(data);
					if (state.CalcBuggyValue)
					{
						state.BuggyFunc.Update(data);
					}
					SBUtils.__Global.ReleaseArray(ref data);
					int timestampCount = TimestampCount;
					for (int i = 0; i < timestampCount; i++)
					{
						data = get_Timestamps(i).Save();
						UpdateHashWithAttribute(ref state, null, (byte[])SBMessages.__Global.SB_OID_TIMESTAMP_TOKEN, data, "", null, true);
						SBUtils.__Global.ReleaseArray(ref data);
					}
					UpdateHashWithAttribute(ref state, CertificateRefs, SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), "", null, true);
					if ((512 & FSigningOptions) == 512)
					{
						FRevocationRefs.AddASN1ExplicitTagsForEmptyRecords = true;
						FRevocationRefs.WriteMode = TSBCMSRevocationRefsWriteMode.rrwmWriteOCSPIfPresent;
					}
					UpdateHashWithAttribute(ref state, RevocationRefs, SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), "", null, true);
					data = SaveCertValuesAttribute(CertificateValues);
					UpdateHashWithAttribute(ref state, null, (byte[])SBConstants.__Global.SB_OID_CERTIFICATE_VALUES, data, "", null, true);
					SBUtils.__Global.ReleaseArray(ref data);
					UpdateHashWithAttribute(ref state, RevocationValues, SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), "", null, true);
					// Validation timestamps are scanned three times so that every ESC one is
					// hashed before every certs-and-CRLs one, and those before archive ones,
					// whatever their stored order.
					int validationCount = ValidationTimestampCount;
					for (int i = 0; i < validationCount; i++)
					{
						if (get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtESC)
						{
							data = get_ValidationTimestamps(i).Save();
							UpdateHashWithAttribute(ref state, null, (byte[])SBConstants.__Global.SB_OID_ESCTIMESTAMP, data, "", null, true);
							SBUtils.__Global.ReleaseArray(ref data);
						}
					}
					validationCount = ValidationTimestampCount;
					for (int i = 0; i < validationCount; i++)
					{
						if (get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtCertsAndCRLs)
						{
							data = get_ValidationTimestamps(i).Save();
							UpdateHashWithAttribute(ref state, null, (byte[])SBConstants.__Global.SB_OID_CERTCRLTIMESTAMP, data, "", null, true);
							SBUtils.__Global.ReleaseArray(ref data);
						}
					}
					validationCount = ValidationTimestampCount;
					for (int i = 0; i < validationCount; i++)
					{
						// Only archive timestamps stored before position Index are covered. For
						// example, Index = 2 considers positions 0 and 1, so an archive timestamp
						// at position 1 is hashed and one at position 2 is not.
						if (Index != -1 && i >= Index)
						{
							break;
						}
						if (get_ValidationTimestamps(i).TimestampType == TSBCMSTimestampType.cvtArchive)
						{
							data = get_ValidationTimestamps(i).Save();
							UpdateHashWithAttribute(ref state, null, (byte[])SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP, data, "", null, true);
							SBUtils.__Global.ReleaseArray(ref data);
						}
					}
				}
				else if (TimestampType == TSBCMSTimestampType.cvtArchive2)
				{
					// Archive v2 imprint: enveloped-content prefix, content, postfix, encoded
					// certificates, CRLs, the signer's archival encoding, then unsigned
					// attributes. Unlike the other branches, BuggyFunc is updated here whether or
					// not CalcBuggyValue is set.
					SBPKCS7.IElPKCS7SignedDataCommon signedData = GetSignedData();
					if (signedData == null)
					{
						throw new EElCMSError(9251, "No signed data found");
					}
					subject = FSubject;
					while (!(subject is TElSignedCMSMessage || subject is TElSignedAndEnvelopedCMSMessage))
					{
						if (subject is TElCMSSignature)
						{
							subject = (subject as TElCMSSignature).FSubject;
						}
						else
						{
							subject = null;
						}
						if (subject == null)
						{
							break;
						}
					}
					if (subject == null)
					{
						throw new EElCMSError(9251, "No signed data found");
					}
					// The prefix is skipped when bit 4096 of SigningOptions is set; bit 131072
					// selects its DER form. The postfix is added only when both bits are clear.
					if ((4096 & SigningOptions) == 0)
					{
						if ((131072 & SigningOptions) == 131072)
						{
							data = signedData.GetEnvelopedContentPrefixDER();
						}
						else
						{
							data = signedData.GetEnvelopedContentPrefix();
						}
						state.Func.Update(data);
						state.BuggyFunc.Update(data);
						SBUtils.__Global.ReleaseArray(ref data);
					}
					AddToDigest(state.Func, (subject as TElSignedCMSMessage).FContent, false);
					AddToDigest(state.BuggyFunc, (subject as TElSignedCMSMessage).FContent, false);
					if ((4096 & SigningOptions) == 0 && (131072 & SigningOptions) == 0)
					{
						data = signedData.GetEnvelopedContentPostfix();
						state.Func.Update(data);
						state.BuggyFunc.Update(data);
						SBUtils.__Global.ReleaseArray(ref data);
					}
					state.Func.Update(signedData.GetEncodedCertificates());
					state.BuggyFunc.Update(signedData.GetEncodedCertificates());
					state.Func.Update(signedData.GetEncodedCRLs());
					state.BuggyFunc.Update(signedData.GetEncodedCRLs());
					state.Func.Update(FPKCS7Signer.ArchivalEncodedValue);
					state.BuggyFunc.Update(FPKCS7Signer.ArchivalEncodedValue);
					state.TmpAttrs = new SBPKCS7Utils.TElPKCS7Attributes();
					try
					{
						FPKCS7Signer.UbribemexatedAttributes.Copy(state.TmpAttrs);
						// When an index is given, any archive v2/v3 attribute whose paired
						// validation timestamp is not older than timestamp Index is dropped. The
						// k-th such attribute is paired with the k-th cvtArchive2/cvtArchive3
						// validation timestamp. For example, if pairs 0 and 1 have times T0 < T1
						// and Index points to pair 1, attribute 0 stays and attribute 1 is
						// removed, since T1 >= T1.
						if (Index >= 0)
						{
							int archiveIndex = 0;
							int i = 0;
							while (i < state.TmpAttrs.Count)
							{
								if (SBBufferUtils.__Global.CompareContent(state.TmpAttrs[i], SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP2) || SBBufferUtils.__Global.CompareContent(state.TmpAttrs[i], SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP3))
								{
									bool remove = false;
									int found = 0;
									int validationCount = ValidationTimestampCount;
									for (int j = 0; j < validationCount; j++)
									{
										if (get_ValidationTimestamps(j).TimestampType == TSBCMSTimestampType.cvtArchive2 || get_ValidationTimestamps(j).TimestampType == TSBCMSTimestampType.cvtArchive3)
										{
											if (found == archiveIndex)
											{
												if (SBDateUtils.__Global.DateTimeCompare(get_ValidationTimestamps(j).Info.Time, get_ValidationTimestamps(Index).Info.Time) >= 0)
												{
													remove = true;
												}
												break;
											}
											found++;
										}
									}
									// i advances only when nothing is removed, because Remove
									// shifts the next attribute into slot i. archiveIndex advances
									// in both cases so the pairing stays aligned.
									if (remove)
									{
										state.TmpAttrs.Remove(i);
									}
									else
									{
										i++;
									}
									archiveIndex++;
								}
								else
								{
									i++;
								}
							}
						}
						if (state.CalcBuggyValue)
						{
							int size = 0;
							// The list is saved twice with SetLength in between, so the buffer is
							// sized to the reported length before the final write.
							state.TmpAttrs.SaveToBuffer(ref data, ref size);
							SBUtils.__Global.SetLength(ref data, size);
							state.TmpAttrs.SaveToBuffer(ref data, ref size);
							SBUtils.__Global.SetLength(ref data, size);
							// Overwrites the first byte, the outer tag of the saved attribute
							// block, with 161 before it is hashed into BuggyFunc.
							data[0] = 161;
							state.BuggyFunc.Update(data);
							SBUtils.__Global.ReleaseArray(ref data);
						}
						if (state.CalcBuggyValue)
						{
							// The clone made here hashes the raw attribute sequences in unsorted
							// list order, while state.Func below hashes them after lexicographic
							// sorting.
							state.TmpAttrs.RecalculateRawAttributeSequences();
							altFunc = state.Func.Clone();
							int attrCount = state.TmpAttrs.Count;
							for (int i = 0; i < attrCount; i++)
							{
								altFunc.Update(state.TmpAttrs.get_RawAttributeSequences(i));
							}
						}
						state.TmpAttrs.SortLexicographically();
						int sortedCount = state.TmpAttrs.Count;
						for (int i = 0; i < sortedCount; i++)
						{
							state.Func.Update(state.TmpAttrs.get_RawAttributeSequences(i));
						}
					}
					finally
					{
						obj = state.TmpAttrs;
						SBUtils.__Global.FreeAndNil(ref obj);
						state.TmpAttrs = (SBPKCS7Utils.TElPKCS7Attributes)obj;
					}
				}
				else if (TimestampType == TSBCMSTimestampType.cvtArchive3)
				{
					SBPKCS7.IElPKCS7SignedDataCommon signedData = GetSignedData();
					if (signedData == null)
					{
						throw new EElCMSError(9251, "No signed data found");
					}
					// Unlike the other archive walks, this one stops only at a
					// TElSignedCMSMessage.
					subject = FSubject;
					while (!(subject is TElSignedCMSMessage))
					{
						if (subject is TElCMSSignature)
						{
							subject = (subject as TElCMSSignature).FSubject;
						}
						else
						{
							subject = null;
						}
						if (subject == null)
						{
							break;
						}
					}
					if (subject == null)
					{
						throw new EElCMSError(9251, "No signed data found");
					}
					// Archive v3 imprint: the content type encoded as an OBJECT IDENTIFIER (tag
					// 6), the content hash, the archival encoding and then the ATS hash index.
					data = SBASN1Tree.__Global.FormatAttributeValue(6, signedData.GetContentType());
					state.Func.Update(data);
					// A hash of the content already known for this algorithm is used when present.
					// Otherwise a temporary hash is run over the content and freed right away.
					data = (subject as TElSignedCMSMessage).FContent.GetKnownHashByAlg(state.HashAlgorithm);
					if ((data != null ? data.Length : 0) == 0)
					{
						SBHashFunction.TElHashFunction contentFunc = new SBHashFunction.TElHashFunction(state.HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
						try
						{
							AddToDigest(contentFunc, (subject as TElSignedCMSMessage).FContent, true);
							data = contentFunc.Finish();
						}
						finally
						{
							obj = contentFunc;
							SBUtils.__Global.FreeAndNil(ref obj);
							contentFunc = (SBHashFunction.TElHashFunction)obj;
						}
					}
					state.Func.Update(data);
					state.Func.Update(FPKCS7Signer.ArchivalEncodedValue);
					if ((ATSHashIndex != null ? ATSHashIndex.Length : 0) == 0)
					{
						ATSHashIndex = BuildSignatureEnvelope(ref state, subject as TElSignedCMSMessage, FPKCS7Signer);
					}
					else if ((65536 & SigningOptions) == 65536 && !VerifyAtsHashIndex(ref state, subject as TElSignedCMSMessage, FPKCS7Signer, ATSHashIndex))
					{
						SBUtils.__Global.SetLength(ref data, 32);
						SBRandom.__Global.SBRndGenerate(data, 0, data != null ? data.Length : 0);
						state.Func.Update(data, 0, data != null ? data.Length : 0);
					}
					state.Func.Update(ATSHashIndex);
				}
				// Common finish for all types; BuggyFunc and altFunc are finished only on request,
				// and altFunc only if a branch created it.
				result = state.Func.Finish();
				if (state.CalcBuggyValue)
				{
					BuggyValue = state.BuggyFunc.Finish();
					if (altFunc != null)
					{
						AnotherBuggyValue = altFunc.Finish();
					}
				}
			}
			finally
			{
				obj = state.Func;
				SBUtils.__Global.FreeAndNil(ref obj);
				state.Func = (SBHashFunction.TElHashFunction)obj;
				obj = state.BuggyFunc;
				SBUtils.__Global.FreeAndNil(ref obj);
				state.BuggyFunc = (SBHashFunction.TElHashFunction)obj;
				obj = altFunc;
				SBUtils.__Global.FreeAndNil(ref obj);
				altFunc = (SBHashFunction.TElHashFunction)obj;
			}
			return result;
		}

		/// <summary>
		/// Clears the three validation caches, refills them with every certificate, CRL and OCSP
		/// response Msg can extract, and registers them with Validator as known items. The same
		/// empty time and flag value 1 are used for each kind.
		/// </summary>
		protected internal void PrepareValidator(TElSignedCMSMessage Msg, SBCertValidator.TElX509CertificateValidator Validator, short Options)
		{
			FValCertificates.Clear();
			FValCRLs.Clear();
			FValOCSPs.Clear();
			Msg.ExtractAllValidationElements(FValCertificates, FValCRLs, FValOCSPs);
			Validator.AddKnownCertificates(FValCertificates, SBDateUtils.__Global.EmptyDateTime(), (short)1);
			Validator.AddKnownCRLs((SBCRLStorage.TElCustomCRLStorage)FValCRLs, SBDateUtils.__Global.EmptyDateTime(), (short)1);
			int ocspCount = FValOCSPs.Count;
			for (int i = 0; i < ocspCount; i++)
			{
				Validator.AddKnownOCSPResponses(FValOCSPs[i] as SBOCSPClient.TElOCSPResponse, SBDateUtils.__Global.EmptyDateTime(), (short)1);
			}
		}

		protected internal int GetCountersignatureCount()
		{
			return FCountersignatures.Count;
		}

		protected internal int GetTimestampCount()
		{
			return FTimestamps.Count;
		}

		protected internal int GetContentTimestampCount()
		{
			return FContentTimestamps.Count;
		}

		protected internal int GetValidationTimestampCount()
		{
			return FValidationTimestamps.Count;
		}

		protected internal SBPKCS7Utils.TElPKCS7Issuer GetSigner()
		{
			return FPKCS7Signer.Issuer;
		}

		protected internal byte[] GetContent()
		{
			return FPKCS7Signer.Content;
		}

		protected internal int GetDigestAlgorithm()
		{
			// First reads the OID as a hash algorithm. If that lookup gives 32767, it is read as a
			// signature algorithm and mapped to its hash. If both lookups fail, 32767 is returned.
			int algorithm = SBConstants.__Global.GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm);
			if (algorithm == 32767)
			{
				algorithm = SBConstants.__Global.GetSigAlgorithmByOID(FPKCS7Signer.DigestAlgorithm);
				if (algorithm != 32767)
				{
					algorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(algorithm);
				}
			}
			return algorithm;
		}

		protected internal byte[] GetEncryptedDigest()
		{
			return FPKCS7Signer.EncryptedDigest;
		}

		protected internal void SetDigestAlgorithm(int Value)
		{
			FPKCS7Signer.DigestAlgorithm = SBConstants.__Global.GetOIDByHashAlgorithm(Value);
		}

		protected internal int GetSignatureAlgorithm()
		{
			return SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestEncryptionAlgorithm, false);
		}

		protected internal bool GetSignedAttributesPresent()
		{
			return FPKCS7Signer.AuthenticatedAttributes.Count > 0;
		}

		protected internal void SetContentType(byte[] V)
		{
			// A copy is stored, so later changes to the caller's array do not affect this
			// signature.
			FContentType = SBBufferUtils.__Global.CloneArray(V);
		}

		protected internal void SetContentIdentifier(byte[] V)
		{
			FContentIdentifier = SBBufferUtils.__Global.CloneArray(V);
		}

		/// <summary>
		/// Starts an asynchronous PKCS#1 signature through SignSubject in async mode. Before
		/// signing, it can add the signing certificate (bit 16) and any chain certificates not yet
		/// present to the signed data, and it rebuilds the signing-certificate attribute when bit
		/// 32 is set.
		/// </summary>
		protected internal void InitiateAsyncSignPKCS1(SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Chain, SBDCSec.TElDCParameters Pars, byte[] AdditionalData, ref SBDC.TElDCAsyncState State)
		{
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
			{
				__Global.TickCounter();
			}
			// A countersignature can be started only once the signature it countersigns is in the
			// cssSigned state.
			if (FSubject is TElCMSSignature && (FSubject as TElCMSSignature).FState != TSBCMSSignatureState.cssSigned)
			{
				throw new EElCMSError(9251, "No signed data found");
			}
			SBPKCS7.IElPKCS7SignedDataCommon signedData = GetSignedData();
			if (signedData != null && Cert != null)
			{
				if ((16 & SigningOptions) == 16 && signedData.GetCertificates().IndexOf(Cert) < 0)
				{
					signedData.GetCertificates().Add(Cert, true);
				}
				// Chain certificates are added whenever Chain is given, independent of bit 16.
				// Like the certificate itself, they are added only when both signed data and Cert
				// exist.
				if (Chain != null)
				{
					int chainCount = Chain.Count;
					for (int i = 0; i < chainCount; i++)
					{
						if (signedData.GetCertificates().IndexOf(Chain[i]) < 0)
						{
							signedData.GetCertificates().Add(Chain[i], true);
						}
					}
				}
			}
			if (Cert != null && (32 & SigningOptions) == 32)
			{
				FSigningCertificate.Clear();
				AddSigningCertificateAttribute(Cert);
			}
			AdjustAttributes();
			SignSubject(Cert, false, null, false, null, true, Pars, AdditionalData, ref State);
			// FState is set to cssUnsigned after the request is issued.
			FState = TSBCMSSignatureState.cssUnsigned;
		}

		/// <summary>
		/// Builds a PKCS#7 signing request from this signature's digest and options and returns it
		/// in State. It then records a generated identifier as an unsigned attribute of this
		/// signature.
		/// </summary>
		protected internal void InitiateAsyncSignPKCS7(SBDCSec.TElDCParameters Pars, byte[] AdditionalData, ref SBDC.TElDCAsyncState State)
		{
			SBDCDef.TElDCPKCS7SignParameters parameters;
			byte[] digest = null;
			int contentVersion;
			bool useUndefSize;
			byte[] signatureId;
			int attrIndex;
			string errorText = null;
			if (1u - SBUtils.__Global.GetTimeLen() != 0u)
			{
				__Global.TickCounter();
			}
			if (FSubject is TElCMSSignature && (FSubject as TElCMSSignature).FState != TSBCMSSignatureState.cssSigned)
			{
				throw new EElCMSError(9251, "No signed data found");
			}
			AdjustAttributes();
			contentVersion = 0;
			useUndefSize = true;
			// For a countersignature, the digest covers the parent's signature value. For a signed
			// message, it covers the content, using the cached hash when FUseCachedDigests is set.
			if (FSubject is TElCMSSignature)
			{
				digest = CalculateDigest(FPKCS7Signer.DigestAlgorithm, (FSubject as TElCMSSignature).FPKCS7Signer.EncryptedDigest);
			}
			else if (FSubject is TElSignedCMSMessage)
			{
				if (FUseCachedDigests)
				{
					digest = (FSubject as TElSignedCMSMessage).FContentHash.GetHash(SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false));
				}
				else
				{
					SBUtils.__Global.SetLength(ref digest, 0);
				}
				if ((digest != null ? digest.Length : 0) == 0)
				{
					digest = CalculateDigest((FSubject as TElSignedCMSMessage).FContent);
					// A freshly computed non-empty digest is stored in the message's hash cache
					// under the signer's algorithm for reuse.
					if ((digest != null ? digest.Length : 0) > 0)
					{
						(FSubject as TElSignedCMSMessage).FContentHash.SetHash(SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false), digest);
					}
				}
				contentVersion = (FSubject as TElSignedCMSMessage).FContentVersion;
			}
			parameters = new SBDCDef.TElDCPKCS7SignParameters();
			try
			{
				// Each bit of SigningOptions maps to one request flag: 1 message digests, 2
				// signing time, 4 content type, 8 GeneralizedTime, 16 include certificates, 32
				// signing-certificate attribute, 128 its v2 form.
				parameters.IncludeCertsToSgnData = (16 & SigningOptions) == 16;
				parameters.IncludeCertChain = true;
				parameters.InsertSigningCertificateAttr = (32 & SigningOptions) == 32;
				parameters.ForceSigningCertificateV2Usage = (128 & SigningOptions) == 128;
				parameters.InsertMessageDigests = (SigningOptions & 1) == 1;
				parameters.IgnoreTimestampFailure = true;
				parameters.InsertSigningTime = (SigningOptions & 2) == 2;
				parameters.InsertContentType = (SigningOptions & 4) == 4;
				parameters.UseGeneralizedTimeFormat = (SigningOptions & 8) == 8;
				parameters.SgnDataVersion = contentVersion;
				parameters.SigningTime = FSigningTime;
				// An empty or null FContentType falls back to the PKCS#7 data OID. Either way, a
				// copy is passed.
				if ((FContentType != null ? FContentType.Length : 0) > 0)
				{
					parameters.ContentType = SBBufferUtils.__Global.CloneArray(FContentType);
				}
				else
				{
					parameters.ContentType = SBBufferUtils.__Global.CloneArray(SBPKCS7.__Global.SB_OID_PKCS7_DATA);
				}
				parameters.Timestamp = false;
				parameters.UseUndefSize = useUndefSize;
				parameters.UsePSS = UsePSS;
				FCustomSignedAttributes.Copy(parameters.CustomSignedAttributes);
				FCustomUnsignedAttributes.Copy(parameters.CustomUnsignedAttributes);
				// A fresh GUID string, as bytes, identifies this request. It goes into the async
				// data and into the attribute added below.
				signatureId = SBUtils.__Global.BytesOfString(SBUtils.__Global.GenerateGUID());
				byte[] asyncData = EncodeAsyncData(signatureId, AdditionalData);
				State = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS7SignRequest("MainOperation", digest, SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false), parameters, asyncData, Pars, ref errorText);
			}
			finally
			{
				object obj = parameters;
				SBUtils.__Global.FreeAndNil(ref obj);
				parameters = (SBDCDef.TElDCPKCS7SignParameters)obj;
			}
			// The identifier attribute is appended after the custom unsigned attributes were
			// copied into the request, so it is not part of that request. Its value is encoded
			// with tag 19, PrintableString.
			attrIndex = FCustomUnsignedAttributes.Count;
			FCustomUnsignedAttributes.Count = attrIndex + 1;
			FCustomUnsignedAttributes[attrIndex] = (byte[])__Global.SB_OID_MIVAZO_PKI_CMS_ASYNCID;
			FCustomUnsignedAttributes.get_Values(attrIndex).Add(SBASN1Tree.__Global.FormatAttributeValue(19, signatureId));
			FState = TSBCMSSignatureState.cssUnsigned;
		}

		/// <summary>
		/// Encodes SEQUENCE { OCTET STRING SigID, OCTET STRING ExternalData } using ASN.1 tags 48
		/// and 4. Both inputs are copied before encoding.
		/// </summary>
		protected internal static byte[] EncodeAsyncData(byte[] SigID, byte[] ExternalData)
		{
			SBASN1Tree.TElASN1ConstrainedTag sequence = new SBASN1Tree.TElASN1ConstrainedTag();
			SBASN1Tree.TElASN1SimpleTag field;
			int size;
			byte[] result = null;
			try
			{
				sequence.TagId = 48;
				field = (SBASN1Tree.TElASN1SimpleTag)sequence.GetField(sequence.AddField(false));
				field.TagId = 4;
				field.Content = SBBufferUtils.__Global.CloneArray(SigID);
				field = (SBASN1Tree.TElASN1SimpleTag)sequence.GetField(sequence.AddField(false));
				field.TagId = 4;
				field.Content = SBBufferUtils.__Global.CloneArray(ExternalData);
				size = 0;
				// The first save reports the needed size, the buffer is resized, then the second
				// save writes the encoding, which is trimmed to the final size.
				sequence.SaveToBuffer(ref result, 0, ref size);
				SBUtils.__Global.SetLength(ref result, size);
				sequence.SaveToBuffer(ref result, 0, ref size);
				SBUtils.__Global.SetLength(ref result, size);
			}
			finally
			{
				object obj = sequence;
				SBUtils.__Global.FreeAndNil(ref obj);
				sequence = (SBASN1Tree.TElASN1ConstrainedTag)obj;
			}
			return result;
		}
	}
}
