/*
 * Represents one JAdES signature as held by a signature processor: its headers, the ETSI
 * unprotected parameters parsed from the "etsiU" array, its countersignatures, its timestamp infos
 * and a lazily built cache of embedded certificates, CRLs and OCSP responses. Certificate requests
 * go to that cache first and then to the owner's events, and any certificate an event returns is
 * added to the cache. LoadUnprotectedEtsiParams rebuilds the typed parameter list and the per-kind
 * timestamp lists from the header, and AppendUnprotectedEtsiParam and UpdateCountersignatures
 * write back into the header. The timestamp helpers feed hash functions, request tokens from TSP
 * clients and validate the collected timestamps layer by layer.
 */
using SBBaseClasses;
using SBCRLStorage;
using SBCustomCertStorage;
using SBHashFunction;
using SBJAdESCore;
using SBJSON;
using SBJWCrypto;
using SBLists;
using SBOCSPStorage;
using SBTSPClient;
using SBX509;
using System;

namespace SBJAdES
{
	public partial class TElJAdESSignatureInfo : TSBDisposableBase
    {
		/// <summary>
		/// Processor whose events, options, validation moment and crypto provider manager this
		/// signature uses; it must be set before any Do* or timestamping method is called.
		/// </summary>
		internal TElJAdESSignatureProcessor FOwner;
		internal TElJAdESSignatureInfo FOwnerSignature;
		internal TSBJWSignAlgorithm FAlgorithm;
		internal TSBJAdESSignedDataType FSignedDataType;
		internal bool FDataBase64;
		internal short FJAdESVersion;
		internal bool FEtsiUClearInstance;
		internal bool FUpdated;
		internal string FObjectType;
		internal string FContentType;
		internal TElJsonObject FProtectedHeader;
		internal TElJsonObject FUnprotectedHeader;
		/// <summary>
		/// Typed objects parsed from the "etsiU" array, in array order; UpdateCountersignatures
		/// uses an object's position here as its position in the JSON array.
		/// </summary>
		internal ArrayList FUnprotectedEtsiParams;
		internal TElJAdESSignerCommitments FSignerCommitments;
		internal TElJAdESSigProductionPlace FProductionPlace;
		internal TElJAdESSignerAttrs FSignerAttrs;
		internal TElJAdESSignedDataTimestamps FSignedDataTimestamps;
		internal TElJAdESSigPolicyId FPolicyId;
		internal TElJAdESSigData FSignedData;
		internal DateTime FClaimedSigningTime;
		internal TElX509Certificate FSigningCertificate;
		internal TElJAdESSigningCertInfo FSigningCertificateInfo;
		internal ArrayList FCountersignatures;
		/// <summary>
		/// Each Xxx TSPInfos list has a matching Xxx TSPParamIndexes array of the same length,
		/// where entry k is the FUnprotectedEtsiParams index of the container that supplied info k.
		/// </summary>
		internal ArrayList FSignedDataTSPInfos;
		internal ArrayList FSignatureTSPInfos;
		internal ArrayList FRefsOnlyTSPInfos;
		internal ArrayList FSigAndRefsTSPInfos;
		internal ArrayList FArchiveTSPInfos;
		internal int[] FSignatureTSPParamIndexes;
		internal int[] FRefsOnlyTSPParamIndexes;
		internal int[] FSigAndRefsTSPParamIndexes;
		internal int[] FArchiveTSPParamIndexes;
		internal TElX509Certificate FCachedSigningCertificate;
		internal TElMemoryCertStorage FCachedCertificates;
		internal TElMemoryCRLStorage FCachedCRLs;
		internal TElOCSPResponseStorage FCachedOCSPResponses;
		/// <summary>
		/// Set at the start of LoadPKICache so extraction runs at most once until the cache is
		/// cleared.
		/// </summary>
		internal bool FCacheLoaded;
		internal ArrayList FCachedCertifiedRevs;
		internal int[] FCachedCertifiedRevIndexes;
		/// <summary>
		/// Kept at the length of FCachedCertifiedRevs by LoadPKICache and reset to empty dates at
		/// the start of each timestamp validation.
		/// </summary>
		internal DateTime[] FCachedCertifiedRevTimes;
		internal int FExtractedCertificateCount;
		internal int FExtractedCertificateTSPCount;
		/// <summary>
		/// Derived rather than counted: whatever the cache holds beyond the certificates extracted
		/// directly and from timestamps.
		/// </summary>
		internal int FExtractedCertificateOCSPCount;
		internal int FExtractedCRLCount;
		internal int FExtractedOCSPResponseCount;
		internal DateTime FCertifiedSigningTime;
		internal DateTime FLastArchivalTime;
		internal TSBCertificateValidity FLastCertificateValidity;
		internal int FLastCertificateValidityReason;
		internal TSBJWValidationResult FLastSignatureValidationResult;
		internal TSBJAdESValidity FLastValidity;
		internal bool FInvalidPayload;
		protected internal string FEncodedHeader;
		protected internal string FEncodedSignature;

		/// <summary>
		/// Indexes a global table by the ordinal of FAlgorithm, so the table's order must follow
		/// the declaration order of the enum.
		/// </summary>
		internal int GetHashAlgorithm()
		{
			int Result = __Global.SignAlgHashAlg[(int)FAlgorithm];
			return Result;
		}

		/// <summary>
		/// True only for the three RSA-PSS JWS algorithms; every other algorithm, RS* included,
		/// gives false.
		/// </summary>
		internal bool GetPSSUsed()
		{
			bool Result = (((FAlgorithm == TSBJWSignAlgorithm.jwsalPS256) || (FAlgorithm == TSBJWSignAlgorithm.jwsalPS384)) || (FAlgorithm == TSBJWSignAlgorithm.jwsalPS512));
			return Result;
		}

		internal int GetCountersignatureCount()
		{
			int Result = FCountersignatures.Count;
			return Result;
		}

		internal int GetSignedDataTimestampCount()
		{
			int Result = FSignedDataTSPInfos.Count;
			return Result;
		}

		/// <summary>
		/// This and the next three counts cover only tokens that passed the RFC 3161 check during
		/// loading, not every entry in the containers.
		/// </summary>
		internal int GetSignatureTimestampCount()
		{
			int Result = FSignatureTSPInfos.Count;
			return Result;
		}

		internal int GetRefsOnlyTimestampCount()
		{
			int Result = FRefsOnlyTSPInfos.Count;
			return Result;
		}

		internal int GetSigAndRefsTimestampCount()
		{
			int Result = FSigAndRefsTSPInfos.Count;
			return Result;
		}

		internal int GetArchiveTimestampCount()
		{
			int Result = FArchiveTSPInfos.Count;
			return Result;
		}

		/// <summary>
		/// Resolves a certificate in three stages: a digest lookup in the cache when CertId is
		/// present and non-empty, then the OnRetrieveCertificate event, then DoCertificateNeeded
		/// with the same lookup. Cert is nulled first, so the caller gets null when every stage
		/// fails; with no usable CertId the third stage is skipped.
		/// </summary>
		internal void DoRetrieveCertificate(string URI, TElJAdESCertificateId CertId, ref TElX509Certificate Cert)
		{
			Cert = null;
			// Embedded certificates are loaded before anything is searched, so a certificate
			// carried in the signature is found without asking the application.
			LoadPKICache();
			TElCertificateLookup StorageLookup = new TElCertificateLookup(null);
			try
			{
				if ((SBUtils.__Global.IsAlive(CertId) && !CertId.IsEmpty()))
				{
					// Configures the lookup to match on the CertId digest and its algorithm; the
					// same object is handed to the fallback stage at the end.
					StorageLookup.Criteria = 4096;
					StorageLookup.Options = 7;
					StorageLookup.CertificateHash = CertId.DigestValue;
					StorageLookup.CertificateHashAlgorithm = CertId.DigestAlgorithm;
					int Position;
					Position = FCachedCertificates.FindFirst(StorageLookup);
					if (Position >= 0)
					{
						{
							Cert = FCachedCertificates[Position];
							return;
						}
					}
				}
				if (FOwner.FOnRetrieveCertificate != null)
				{
					TElX509Certificate RetrievedCert = null;
					bool IsRetrievedCertOwn = false;
					FOwner.FOnRetrieveCertificate(FOwner, this, URI, CertId, ref RetrievedCert, ref IsRetrievedCertOwn);
					if ((RetrievedCert != null))
					{
						try
						{
							// A certificate that does not match CertId raises an error, and the
							// finally block still frees it when the handler passed ownership.
							if ((SBUtils.__Global.IsAlive(CertId) && !CertId.IsMatch(RetrievedCert)))
							{
								throw new EElJAdESError(738573, "Retrieved certificate does not match specified CertId.");
							}
							int Position;
							// Searches the cache before adding, so a certificate returned twice
							// gets one entry; new entries get Source 3 and existing ones keep
							// theirs.
							Position = FCachedCertificates.IndexOf(RetrievedCert);
							if (Position < 0)
							{
								Position = FCachedCertificates.Count;
								FCachedCertificates.Add(RetrievedCert, true);
								FCachedCertificates[Position].Source = 3;
							}
							// Cert is taken from the cache entry rather than from RetrievedCert,
							// which the finally block may free.
							Cert = FCachedCertificates[Position];
							return;
						}
						finally
						{
							if (IsRetrievedCertOwn)
							{
								Object TempObj = RetrievedCert;
								SBUtils.__Global.FreeAndNil(ref TempObj);
								RetrievedCert = (TElX509Certificate)TempObj;
							}
						}
					}
				}
				if ((SBUtils.__Global.IsAlive(CertId) && !CertId.IsEmpty()))
				{
					DoCertificateNeeded(StorageLookup, ref Cert);
				}
			}
			finally
			{
				// The lookup is freed on every path, including the early returns above.
				Object TempObj1 = StorageLookup;
				SBUtils.__Global.FreeAndNil(ref TempObj1);
				StorageLookup = (TElCertificateLookup)TempObj1;
			}
		}

		/// <summary>
		/// b64 is the form the caller wants, and the handler reports the form it actually returned
		/// through ResultB64. When the two differ Data is converted: for example, if the caller
		/// wants base64url (b64 true) and the handler returns raw bytes, Data is base64url-encoded.
		/// With no handler Data is returned unchanged.
		/// </summary>
		internal void DoObjectNeeded(string URI, string AContentType, bool b64, ref byte[] Data)
		{
			bool ResultB64 = b64;
			if (FOwner.FOnObjectNeeded != null)
			{
				FOwner.FOnObjectNeeded(FOwner, this, URI, AContentType, ref ResultB64, ref Data);
			}
			if (b64 != ResultB64)
			{
				if (b64)
				{
					Data = SBUtils.__Global.BytesOfString(SBJWCrypto.__Global.Base64UrlEncodeBytes(Data));
				}
				else
				{
					if (ResultB64)
					{
						Data = SBJWCrypto.__Global.Base64UrlDecodeBytes(SBUtils.__Global.StringOfBytes(Data));
					}
				}
			}
		}

		/// <summary>
		/// Detached content is hashed by the application, which writes it into the given hash
		/// functions; with no handler nothing is fed.
		/// </summary>
		internal void DoFeedObject(string URI, string AContentType, bool b64, ArrayList HashFuncs)
		{
			if (FOwner.FOnFeedObject != null)
			{
				FOwner.FOnFeedObject(FOwner, this, URI, AContentType, b64, HashFuncs);
			}
		}

		/// <summary>
		/// Cache-then-event resolution for an arbitrary lookup. A null Lookup skips the cache
		/// search. Unlike DoRetrieveCertificate, the returned certificate is not checked against
		/// the lookup.
		/// </summary>
		internal void DoCertificateNeeded(TElCertificateLookup Lookup, ref TElX509Certificate Cert)
		{
			Cert = null;
			LoadPKICache();
			if ((Lookup != null))
			{
				int Position;
				Position = FCachedCertificates.FindFirst(Lookup);
				if (Position >= 0)
				{
					{
						Cert = FCachedCertificates[Position];
						return;
					}
				}
			}
			if (FOwner.FOnCertificateNeeded != null)
			{
				TElX509Certificate RetrievedCert = null;
				bool IsRetrievedCertOwn = false;
				FOwner.FOnCertificateNeeded(FOwner, this, Lookup, ref RetrievedCert, ref IsRetrievedCertOwn);
				if ((RetrievedCert != null))
				{
					int Position;
					Position = FCachedCertificates.IndexOf(RetrievedCert);
					if (Position < 0)
					{
						Position = FCachedCertificates.Count;
						FCachedCertificates.Add(RetrievedCert, true);
						FCachedCertificates[Position].Source = 3;
					}
					Cert = FCachedCertificates[Position];
					if (IsRetrievedCertOwn)
					{
						Object TempObj = RetrievedCert;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						RetrievedCert = (TElX509Certificate)TempObj;
					}
				}
			}
		}

		/// <summary>
		/// Answers a chain builder's request for an issuer by searching on the issuer's RDN as
		/// subject. When bit 1 of Extensions.Included is set, the authority key identifier is also
		/// required as the candidate's subject key identifier. Sender is not used.
		/// </summary>
		internal void HandleCACertificateNeeded(object Sender, TElX509Certificate Certificate, ref TElX509Certificate CACertificate)
		{
			TElCertificateLookup StorageLookup = new TElCertificateLookup(null);
			try
			{
				StorageLookup.Criteria = 2;
				StorageLookup.Options = 3;
				StorageLookup.SubjectRDN.Assign(Certificate.IssuerRDN);
				if ((1 & Certificate.Extensions.Included) == 1)
				{
					StorageLookup.Criteria = StorageLookup.Criteria + 128;
					StorageLookup.SubjectKeyIdentifier = Certificate.Extensions.AuthorityKeyIdentifier.KeyIdentifier;
				}
				DoCertificateNeeded(StorageLookup, ref CACertificate);
			}
			finally
			{
				Object TempObj = StorageLookup;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				StorageLookup = (TElCertificateLookup)TempObj;
			}
		}

		/// <summary>
		/// Also clears the PKI cache, which is built from these parameters, and resets the
		/// certified and archival times derived from them. FSignedDataTSPInfos is left as it is.
		/// </summary>
		internal void ClearUnprotectedEtsiParams()
		{
			ClearPKICache();
			for (int I = 0, loopTo = FUnprotectedEtsiParams.Count - 1; I <= loopTo; I++)
			{
				Object DataObj = FUnprotectedEtsiParams[I];
				// The slot is nulled before the object is freed, so the list never refers to a
				// freed object.
				FUnprotectedEtsiParams[I] = null;
				SBUtils.__Global.FreeAndNil(ref DataObj);
			}
			FUnprotectedEtsiParams.Clear();
			ClearCountersignatures();
			FreeTspInfos(FSignatureTSPInfos);
			FreeTspInfos(FRefsOnlyTSPInfos);
			FreeTspInfos(FSigAndRefsTSPInfos);
			FreeTspInfos(FArchiveTSPInfos);
			SBUtils.__Global.SetLength(ref FSignatureTSPParamIndexes, 0);
			SBUtils.__Global.SetLength(ref FRefsOnlyTSPParamIndexes, 0);
			SBUtils.__Global.SetLength(ref FSigAndRefsTSPParamIndexes, 0);
			SBUtils.__Global.SetLength(ref FArchiveTSPParamIndexes, 0);
			FCertifiedSigningTime = SBDateUtils.__Global.EmptyDateTime();
			FLastArchivalTime = SBDateUtils.__Global.EmptyDateTime();
		}

		/// <summary>
		/// Rebuilds FUnprotectedEtsiParams and the four timestamp info lists from the header's
		/// "etsiU" array, clearing everything first. Entries must be all base64url strings or all
		/// plain JSON objects; the first entry fixes the form in FEtsiUClearInstance. For example,
		/// [{"sigTst":...}, "eyJ..."] fails at the second entry. A missing header or an empty array
		/// leaves everything cleared.
		/// </summary>
		internal void LoadUnprotectedEtsiParams()
		{
			ClearUnprotectedEtsiParams();
			FEtsiUClearInstance = false;
			if (FUnprotectedHeader == null)
			{
				return;
			}
			TElJsonArray EtsiUParams;
			EtsiUParams = FUnprotectedHeader.GetArrayIfExists("etsiU");
			if (((EtsiUParams == null) || (EtsiUParams.Length == 0)))
			{
				return;
			}
			TElJsonObject ParamsObj;
			TElJsonEntity ParamValue;
			TElJAdESTimestampContainer TimestampContainer;
			string ParamName;
			int J;
			bool FreeParamsObj;
			for (int I1 = 0, loopTo = EtsiUParams.Length - 1; I1 <= loopTo; I1++)
			{
				FreeParamsObj = false;
				if ((EtsiUParams[I1] is TElJsonValue))
				{
					if ((I1 == 0))
					{
						FEtsiUClearInstance = false;
					}
					else if (FEtsiUClearInstance)
					{
						throw new EElJAdESError(738582, "Failed to load unprotected etsiU header");
					}
					// A string entry is decoded into a new object owned here and freed in the
					// finally block; object entries stay owned by the array.
					ParamsObj = SBJWCrypto.__Global.GetJSONObject(TElJsonEntity.Read(SBJWCrypto.__Global.Base64UrlDecodeBytes(EtsiUParams.GetStringValue(I1))), true);
					FreeParamsObj = true;
				}
				else if ((EtsiUParams[I1] is TElJsonObject))
				{
					if ((I1 == 0))
					{
						FEtsiUClearInstance = true;
					}
					else if (!FEtsiUClearInstance)
					{
						throw new EElJAdESError(738582, "Failed to load unprotected etsiU header");
					}
					ParamsObj = EtsiUParams.GetObject(I1);
				}
				else
				{
					throw new EElJAdESError(738582, "Failed to load unprotected etsiU header");
				}
				try
				{
					// Each entry must wrap exactly one named parameter; empty or multi-member
					// objects are rejected.
					if ((ParamsObj.Count != 1))
					{
						throw new EElJAdESError(738582, "Failed to load unprotected etsiU header");
					}
					ParamName = ParamsObj.NameAtIndex(0);
					ParamValue = ParamsObj.ValueAtIndex(0);
					// Each known name is loaded into a fresh typed container. An unknown name
					// raises an error that includes the entry's JSON text.
					if ((ParamName == "sigPSt"))
					{
						LoadUnprotectedObject(ParamValue, new TElJAdESSigPolicyStore());
					}
					else if ((ParamName == "sigTst"))
					{
						LoadUnprotectedObject(ParamValue, new TElJAdESSignatureTimestamps());
					}
					else if ((ParamName == "xVals"))
					{
						LoadUnprotectedArray(ParamValue, new TElJAdESCertificateValues());
					}
					else if ((ParamName == "rVals"))
					{
						LoadUnprotectedObject(ParamValue, new TElJAdESRevocationValues());
					}
					else if ((ParamName == "axVals"))
					{
						LoadUnprotectedArray(ParamValue, new TElJAdESAttrCertificateValues());
					}
					else if ((ParamName == "arVals"))
					{
						LoadUnprotectedObject(ParamValue, new TElJAdESAttrRevocationValues());
					}
					else if ((ParamName == "anyValData"))
					{
						LoadUnprotectedObject(ParamValue, new TElJAdESAnyValidationData());
					}
					else if ((ParamName == "tstVD"))
					{
						LoadUnprotectedObject(ParamValue, new TElJAdESTimestampValidationData());
					}
					else if ((ParamName == "arcTst"))
					{
						LoadUnprotectedObject(ParamValue, new TElJAdESArchiveTimestamps());
					}
					else if ((ParamName == "xRefs"))
					{
						LoadUnprotectedArray(ParamValue, new TElJAdESCertificateIds());
					}
					else if ((ParamName == "rRefs"))
					{
						LoadUnprotectedObject(ParamValue, new TElJAdESRevocationReferences());
					}
					else if ((ParamName == "axRefs"))
					{
						LoadUnprotectedArray(ParamValue, new TElJAdESAttrCertificateIds());
					}
					else if ((ParamName == "arRefs"))
					{
						LoadUnprotectedObject(ParamValue, new TElJAdESAttrRevocationReferences());
					}
					else if ((ParamName == "sigRTst"))
					{
						LoadUnprotectedObject(ParamValue, new TElJAdESSigAndRefsTimestamps());
					}
					else if ((ParamName == "rfsTst"))
					{
						LoadUnprotectedObject(ParamValue, new TElJAdESRefsOnlyTimestamps());
					}
					else if ((ParamName == "cSig"))
					{
						AddCountersignature(ParamValue);
					}
					else
					{
						throw new EElJAdESError(738582, "Failed to load unprotected etsiU header (unknown object: {0})", ParamsObj.Write());
					}
				}
				finally
				{
					if (FreeParamsObj)
					{
						Object TempObj = ParamsObj;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						ParamsObj = (TElJsonObject)TempObj;
					}
				}
			}
			// Second pass over the typed containers collects the RFC 3161 tokens of each timestamp
			// kind. For example, a sigTst at index 1 with two tokens and another at index 4 with
			// one token give FSignatureTSPInfos [a, b, c] and FSignatureTSPParamIndexes [1, 1, 4].
			for (int I2 = 0, loopTo1 = FUnprotectedEtsiParams.Count - 1; I2 <= loopTo1; I2++)
			{
				if ((FUnprotectedEtsiParams[I2] is TElJAdESSignatureTimestamps))
				{
					TimestampContainer = FUnprotectedEtsiParams[I2] as TElJAdESSignatureTimestamps;
					for (int I3 = 0, loopTo2 = TimestampContainer.Count - 1; I3 <= loopTo2; I3++)
					{
						if (TimestampContainer[I3].IsRFC3161TimestampToken())
						{
							FSignatureTSPInfos.Add(TimestampContainer[I3].GetTimestampInfo());
						}
					}
					// J is the length before this container's tokens were added, so only the new
					// slots receive I2.
					J = (FSignatureTSPParamIndexes == null ? 0 : ((Array)FSignatureTSPParamIndexes).Length);
					SBUtils.__Global.SetLength(ref FSignatureTSPParamIndexes, FSignatureTSPInfos.Count);
					for (int I4 = J, loopTo3 = (FSignatureTSPParamIndexes == null ? 0 : ((Array)FSignatureTSPParamIndexes).Length) - 1; I4 <= loopTo3; I4++)
					{
						FSignatureTSPParamIndexes[I4] = I2;
					}
				}
				else if ((FUnprotectedEtsiParams[I2] is TElJAdESRefsOnlyTimestamps))
				{
					TimestampContainer = FUnprotectedEtsiParams[I2] as TElJAdESRefsOnlyTimestamps;
					for (int I5 = 0, loopTo4 = TimestampContainer.Count - 1; I5 <= loopTo4; I5++)
					{
						if (TimestampContainer[I5].IsRFC3161TimestampToken())
						{
							FRefsOnlyTSPInfos.Add(TimestampContainer[I5].GetTimestampInfo());
						}
					}
					J = (FRefsOnlyTSPParamIndexes == null ? 0 : ((Array)FRefsOnlyTSPParamIndexes).Length);
					SBUtils.__Global.SetLength(ref FRefsOnlyTSPParamIndexes, FRefsOnlyTSPInfos.Count);
					for (int I6 = J, loopTo5 = (FRefsOnlyTSPParamIndexes == null ? 0 : ((Array)FRefsOnlyTSPParamIndexes).Length) - 1; I6 <= loopTo5; I6++)
					{
						FRefsOnlyTSPParamIndexes[I6] = I2;
					}
				}
				else if ((FUnprotectedEtsiParams[I2] is TElJAdESSigAndRefsTimestamps))
				{
					TimestampContainer = FUnprotectedEtsiParams[I2] as TElJAdESSigAndRefsTimestamps;
					for (int I7 = 0, loopTo6 = TimestampContainer.Count - 1; I7 <= loopTo6; I7++)
					{
						if (TimestampContainer[I7].IsRFC3161TimestampToken())
						{
							FSigAndRefsTSPInfos.Add(TimestampContainer[I7].GetTimestampInfo());
						}
					}
					J = (FSigAndRefsTSPParamIndexes == null ? 0 : ((Array)FSigAndRefsTSPParamIndexes).Length);
					SBUtils.__Global.SetLength(ref FSigAndRefsTSPParamIndexes, FSigAndRefsTSPInfos.Count);
					for (int I8 = J, loopTo7 = (FSigAndRefsTSPParamIndexes == null ? 0 : ((Array)FSigAndRefsTSPParamIndexes).Length) - 1; I8 <= loopTo7; I8++)
					{
						FSigAndRefsTSPParamIndexes[I8] = I2;
					}
				}
				else if ((FUnprotectedEtsiParams[I2] is TElJAdESArchiveTimestamps))
				{
					TimestampContainer = FUnprotectedEtsiParams[I2] as TElJAdESArchiveTimestamps;
					for (int I9 = 0, loopTo8 = TimestampContainer.Count - 1; I9 <= loopTo8; I9++)
					{
						if (TimestampContainer[I9].IsRFC3161TimestampToken())
						{
							FArchiveTSPInfos.Add(TimestampContainer[I9].GetTimestampInfo());
						}
					}
					J = (FArchiveTSPParamIndexes == null ? 0 : ((Array)FArchiveTSPParamIndexes).Length);
					SBUtils.__Global.SetLength(ref FArchiveTSPParamIndexes, FArchiveTSPInfos.Count);
					for (int I10 = J, loopTo9 = (FArchiveTSPParamIndexes == null ? 0 : ((Array)FArchiveTSPParamIndexes).Length) - 1; I10 <= loopTo9; I10++)
					{
						FArchiveTSPParamIndexes[I10] = I2;
					}
				}
			}
		}

		/// <summary>
		/// Wraps Name/Value as a one-member object and appends it to "etsiU", creating the header
		/// and array if needed. The entry is written as a plain object when the array already uses
		/// that form, or when the array is empty and bit value 2 of the owner's JAdESOptions is
		/// set; otherwise it is written as a base64url string. The whole parameter list is then
		/// reloaded.
		/// </summary>
		internal void AppendUnprotectedEtsiParam(string Name, TElJsonEntity Value)
		{
			if (FUnprotectedHeader == null)
			{
				FUnprotectedHeader = new TElJsonObject();
			}
			TElJsonObject AdESContainerObj;
			TElJsonArray ContainerArray = FUnprotectedHeader.GetArrayIfExists("etsiU");
			if (ContainerArray == null)
			{
				ContainerArray = new TElJsonArray();
				FUnprotectedHeader.SetValue("etsiU", ContainerArray);
			}
			AdESContainerObj = new TElJsonObject();
			try
			{
				AdESContainerObj.SetValue(Name, Value);
				// && binds tighter than ||, so the option bit matters only when the array is
				// empty.
				if ((FEtsiUClearInstance) || (ContainerArray.Length == 0) && ((FOwner.JAdESOptions & 2) > 0))
				{
					ContainerArray.Append(AdESContainerObj);
					// Nulled because the array now owns the object; in the string branch the
					// wrapper is freed after its text is written.
					AdESContainerObj = null;
				}
				else
				{
					ContainerArray.Append(SBJWCrypto.__Global.Base64UrlEncode(AdESContainerObj.Write()));
				}
				FUpdated = true;
			}
			finally
			{
				Object TempObj = AdESContainerObj;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				AdESContainerObj = (TElJsonObject)TempObj;
			}
			// Reloading keeps the typed list, the timestamp lists and FEtsiUClearInstance in step
			// with the changed header, and clears the PKI cache.
			LoadUnprotectedEtsiParams();
		}

		/// <summary>
		/// Recurses first so deeper countersignatures are written into each child's header before
		/// the child is serialized. Each child flagged FUpdated is located by reference in
		/// FUnprotectedEtsiParams and written back to the same position of "etsiU" as {"cSig":
		/// ...}, in the array's current form. The child's flag is then cleared.
		/// </summary>
		internal void UpdateCountersignatures()
		{
			TElJAdESSignatureInfo Countersignature;
			TElJsonObject ContainerObj, CountersignatureObj;
			TElJsonArray ContainerArray;
			int SignatureIndex;
			for (int I1 = 0, loopTo = FCountersignatures.Count - 1; I1 <= loopTo; I1++)
			{
				Countersignature = FCountersignatures[I1] as TElJAdESSignatureInfo;
				Countersignature.UpdateCountersignatures();
				if (Countersignature.FUpdated)
				{
					if (FUnprotectedHeader == null)
					{
						throw new EElJAdESError(738561, "Internal Error. Please contact SecureBlackbox support for details.");
					}
					ContainerArray = FUnprotectedHeader.GetArray("etsiU");
					SignatureIndex = -1;
					for (int I2 = 0, loopTo1 = FUnprotectedEtsiParams.Count - 1; I2 <= loopTo1; I2++)
					{
						if (FUnprotectedEtsiParams[I2] == (object)Countersignature)
						{
							SignatureIndex = I2;
							break;
						}
					}
					// A child missing from the list, or a position beyond the JSON array, breaks
					// the index correspondence and is reported as an internal error.
					if ((SignatureIndex < 0) || (SignatureIndex >= ContainerArray.Length))
					{
						throw new EElJAdESError(738561, "Internal Error. Please contact SecureBlackbox support for details.");
					}
					ContainerObj = new TElJsonObject();
					CountersignatureObj = new TElJsonObject();
					try
					{
						// The countersignature's payload is set to this signature's encoded
						// signature before the child saves its own members.
						CountersignatureObj.SetStringValue("payload", FEncodedSignature);
						Countersignature.SaveToJSON(CountersignatureObj);
						ContainerObj.SetValue("cSig", CountersignatureObj);
						// Ownership has passed to ContainerObj, so the finally block must not free
						// it.
						CountersignatureObj = null;
						if (FEtsiUClearInstance)
						{
							ContainerArray[SignatureIndex] = ContainerObj;
							ContainerObj = null;
						}
						else
						{
							ContainerArray[SignatureIndex] = new TElJsonValue(SBJWCrypto.__Global.Base64UrlEncode(ContainerObj.Write()));
						}
					}
					finally
					{
						Object TempObj = ContainerObj;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						ContainerObj = (TElJsonObject)TempObj;
						Object TempObj1 = CountersignatureObj;
						SBUtils.__Global.FreeAndNil(ref TempObj1);
						CountersignatureObj = (TElJsonObject)TempObj1;
					}
					Countersignature.FUpdated = false;
				}
			}
		}

		/// <summary>
		/// Extracts embedded certificates, CRLs and OCSP responses once. The flag is set before
		/// extraction, so an extraction that throws is not retried. The finally block still sets
		/// the OCSP certificate count: for example, with 10 cached certificates, 6 extracted
		/// directly and 2 from timestamps, the count is 2.
		/// </summary>
		internal void LoadPKICache()
		{
			if (FCacheLoaded)
			{
				return;
			}
			FCacheLoaded = true;
			try
			{
				ExtractCertificates();
				ExtractCRLs();
				ExtractOCSPResponses();
			}
			finally
			{
				FExtractedCertificateOCSPCount = FCachedCertificates.Count - (FExtractedCertificateCount + FExtractedCertificateTSPCount);
				SBUtils.__Global.SetLength(ref FCachedCertifiedRevTimes, FCachedCertifiedRevs.Count);
			}
		}

		/// <summary>
		/// Frees every certified revocation entry and empties both parallel arrays so their lengths
		/// stay equal.
		/// </summary>
		internal void ClearCertifiedCache()
		{
			for (int I = 0, loopTo = FCachedCertifiedRevs.Count - 1; I <= loopTo; I++)
			{
				Object CertifiedRevObj = FCachedCertifiedRevs[I];
				FCachedCertifiedRevs[I] = null;
				SBUtils.__Global.FreeAndNil(ref CertifiedRevObj);
			}
			FCachedCertifiedRevs.Clear();
			SBUtils.__Global.SetLength(ref FCachedCertifiedRevIndexes, 0);
			SBUtils.__Global.SetLength(ref FCachedCertifiedRevTimes, 0);
		}
		/// <summary>
		/// Bundles the data the timestamp validation passes share by reference: the signature, the
		/// accumulated reason flags, the validation moment and the storages collecting PKI data.
		/// </summary>
		internal struct TimestampContext
		{
			public TElJAdESSignatureInfo Signature;
			public int Reasons;
			public DateTime ValidationMoment;
			public TElCustomCertStorage CollectedCerts;
			public TElCustomCRLStorage CollectedCRLs;
			public TElOCSPResponseStorage CollectedOCSPResponses;
		}

		/// <summary>
		/// Validates the timestamp layers from outermost to innermost: archive, sig-and-refs,
		/// refs-only, signature, then signed data. Each layer receives its own pair of reason flag
		/// values. Archive, sig-and-refs and signature timestamps can update FCertifiedSigningTime,
		/// archive ones set FLastArchivalTime, and the rest write to a local time only. The last
		/// two passes receive an empty index array. The result starts as valid and is passed to
		/// every pass.
		/// </summary>
		internal TSBJAdESValidity InternalValidateTimestamps(TElCustomCertStorage CollectedCerts, TElCustomCRLStorage CollectedCRLs, TElOCSPResponseStorage CollectedOCSPResponses, ref int Reasons)
		{
			TimestampContext InitialContext;
			InitialContext = default(TimestampContext);
			TimestampContext Context;
			Context = InitialContext;
			Context.Signature = this;
			Context.Reasons = Reasons;
			Context.CollectedCerts = CollectedCerts;
			Context.CollectedCRLs = CollectedCRLs;
			Context.CollectedOCSPResponses = CollectedOCSPResponses;
			DateTime RefsTimestampTimeImpl;
			int[] TimestampIndexes;
			TimestampIndexes = null;
			TSBJAdESValidity Result = TSBJAdESValidity.jasvValid;
			FCertifiedSigningTime = SBDateUtils.__Global.EmptyDateTime();
			FLastArchivalTime = SBDateUtils.__Global.EmptyDateTime();
			for (int I1 = 0, loopTo = (FCachedCertifiedRevTimes == null ? 0 : ((Array)FCachedCertifiedRevTimes).Length) - 1; I1 <= loopTo; I1++)
			{
				FCachedCertifiedRevTimes[I1] = SBDateUtils.__Global.EmptyDateTime();
			}
			RefsTimestampTimeImpl = SBDateUtils.__Global.EmptyDateTime();
			SBUtils.__Global.SetLength(ref TimestampIndexes, 0);
			try
			{
				// The owner's ValidationMoment is used when set; otherwise the current UTC time is
				// used.
				if ((!SBDateUtils.__Global.IsEmptyDateTime(FOwner.ValidationMoment)))
				{
					Context.ValidationMoment = FOwner.ValidationMoment;
				}
				else
				{
					Context.ValidationMoment = SBDateUtils.__Global.DateTimeUtcNow();
				}
				ValidateTimestamps2(ref Context, FArchiveTSPInfos, FArchiveTSPParamIndexes, 5, ref Result, ref FCertifiedSigningTime, ref FLastArchivalTime, 67108864, 134217728);
				ValidateTimestamps2(ref Context, FSigAndRefsTSPInfos, FSigAndRefsTSPParamIndexes, 4, ref Result, ref FCertifiedSigningTime, ref RefsTimestampTimeImpl, 16777216, 33554432);
				ValidateTimestamps2(ref Context, FRefsOnlyTSPInfos, FRefsOnlyTSPParamIndexes, 3, ref Result, ref RefsTimestampTimeImpl, ref RefsTimestampTimeImpl, 4194304, 8388608);
				ValidateTimestamps2(ref Context, FSignatureTSPInfos, TimestampIndexes, 2, ref Result, ref FCertifiedSigningTime, ref RefsTimestampTimeImpl, 1048576, 2097152);
				ValidateTimestamps2(ref Context, FSignedDataTSPInfos, TimestampIndexes, 1, ref Result, ref RefsTimestampTimeImpl, ref RefsTimestampTimeImpl, 65536, 131072);
			}
			finally
			{
				// Reasons is copied back even when a pass throws, so the caller sees the flags
				// gathered so far.
				Reasons = Context.Reasons;
			}
			return Result;
		}

		/// <summary>
		/// Adds one hash function for each hash algorithm used by the clients that is not already
		/// in HashFuncs. For example, clients using SHA-256, SHA-256 and SHA-384 with an empty list
		/// give two functions.
		/// </summary>
		internal void AddUniqueHashFuncs(ArrayList TSPClients, ArrayList HashFuncs)
		{
			TElCustomTSPClient TSPClient;
			int J;
			bool DupFound;
			for (int I = 0, loopTo = TSPClients.Count - 1; I <= loopTo; I++)
			{
				TSPClient = TSPClients[I] as TElCustomTSPClient;
				DupFound = false;
				for (J = 0; J < HashFuncs.Count; J++)
				{
					if ((HashFuncs[J] as TElHashFunction).Algorithm == TSPClient.HashAlgorithm)
					{
						DupFound = true;
						break;
					}
				}
				if (!DupFound)
				{
					HashFuncs.Add(new TElHashFunction(TSPClient.HashAlgorithm, null, FOwner.CryptoProviderManager, null));
				}
			}
		}

		/// <summary>
		/// Finishes every hash function once, then has each TSP client timestamp the digest that
		/// matches its algorithm and adds a token for each success. The hash functions must already
		/// have been fed the data to be stamped.
		/// </summary>
		internal int PerformTimestamping(ArrayList TSPClients, ArrayList HashFuncs, TElJAdESTimestampContainer TSPContainer)
		{
			TElCustomTSPClient TSPClient;
			TElJAdESTimestampToken TSPToken;
			TElByteArrayList HashesValues;
			byte[] HashValue;
			int TempStatus, J, I;
			byte[] CanonicalizedData = null;
			int Timestamp = 0;
			int Precision = 0;
			int Result = 0;
			// Only an empty canonicalization algorithm is accepted; any named one is rejected.
			if (!SBStrUtils.__Global.StringIsEmpty(TSPContainer.CanonicalizationAlgorithm))
			{
				throw new EElJAdESError(738581, "Unknown canonicalization algorithm");
			}
			HashesValues = new TElByteArrayList();
			try
			{
				for (I = 0; I < HashFuncs.Count; I++)
				{
					// Digests are computed once up front and shared by every client that uses the
					// same algorithm.
					HashesValues.Add((HashFuncs[I] as TElHashFunction).Finish());
				}
				for (I = 0; I < TSPClients.Count; I++)
				{
					TSPClient = TSPClients[I] as TElCustomTSPClient;
					// A client whose algorithm has no matching hash function is sent an empty
					// array.
					HashValue = SBUtils.__Global.EmptyArray();
					for (J = 0; J < HashFuncs.Count; J++)
					{
						if ((HashFuncs[J] as TElHashFunction).Algorithm == TSPClient.HashAlgorithm)
						{
							HashValue = HashesValues[J];
							break;
						}
					}
					TempStatus = TSPClient.Timestamp(HashValue, ref Timestamp, ref Precision, ref CanonicalizedData);
					if (TempStatus == 0)
					{
						TSPToken = new TElJAdESTimestampToken();
						TSPContainer.Add(TSPToken);
						TSPToken.Value = CanonicalizedData;
					}
					else
					{
						if (!FOwner.IgnoreTimestampFailure)
						{
							throw new EElJAdESError(738571, TempStatus, "Timestamp failed ({0}).", TempStatus);
						}
						// When failures are ignored, the first nonzero status is returned even if
						// later clients succeed.
						if (Result == 0)
						{
							Result = TempStatus;
						}
					}
				}
			}
			finally
			{
				Object TempObj = HashesValues;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				HashesValues = (TElByteArrayList)TempObj;
			}
			return Result;
		}

		/// <summary>
		/// Feeds a single '.' byte into every hash function; in the JWS signing input this
		/// character joins the encoded header and the payload.
		/// </summary>
		internal void FeedDot(ArrayList HashFuncs)
		{
			byte[] DotBytes;
			DotBytes = SBUtils.__Global.BytesOfString(new string('.', 1));
			for (int I = 0, loopTo = HashFuncs.Count - 1; I <= loopTo; I++)
			{
				(HashFuncs[I] as TElHashFunction).Update(DotBytes, 0, (DotBytes == null ? 0 : ((Array)DotBytes).Length));
			}
			SBUtils.__Global.ReleaseArray(ref DotBytes);
		}
    }
}
