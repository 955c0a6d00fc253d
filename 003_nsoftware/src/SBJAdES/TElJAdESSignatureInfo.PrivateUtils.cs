/*
 * Gathers CRLs, OCSP responses and their certificates from a signature's unprotected parameters
 * into per-signature caches, validates timestamp tokens against hashes recomputed from the
 * signature's parts, and hands HTTP, storage and certificate-validation requests to event handlers
 * on the owner. Extraction ends by recording how many cache entries it produced, and the Remove
 * methods use those counts to strip exactly those entries from outside storages, so extraction
 * must run first. Timestamp validation runs from ValidateTimestamps2 through EnsureHashFunctions,
 * CloneHashFunction, VerifyTimestamp and UpdateCertifiedRevocationTimes. All of these share one
 * TimestampContext passed by reference, so reason flags, the validation moment and collected items
 * build up across calls.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 219

namespace SBJAdES
{
	public partial class TElJAdESSignatureInfo
	{
		/// <summary>
		/// Walks every unprotected parameter and caches the CRLs found in revocation values, in the
		/// revocation values nested inside validation data, and those fetched for revocation
		/// references. CacheIndex restarts at -1 for each parameter, and each call's result is
		/// passed into the next call for that same parameter.
		/// </summary>
		internal void ExtractCRLs()
		{
			SBJAdESCore.TElJAdESCustomRevocationValues RV;
			SBJAdESCore.TElJAdESCustomRevocationReferences RR;
			SBCRL.TElAbstractCRL CRL = null;
			int CacheIndex;
			int j;
			int i;

			{
				int stop = (this.FUnprotectedEtsiParams.Count) - (1);
				i = 0;
				if (i <= stop)
				do
				{
					if (this.FUnprotectedEtsiParams[i] is SBJAdESCore.TElJAdESCustomRevocationValues)
					{
						CacheIndex = -1;
						RV = (this.FUnprotectedEtsiParams[i] as SBJAdESCore.TElJAdESCustomRevocationValues);
						{
							int stop1 = (RV.CRLValues.Count) - (1);
							j = 0;
							if (j <= stop1)
							do
							{
								// Empty value slots are skipped, so a parameter made only of empty
								// slots adds nothing to the cache.
								if (!RV.CRLValues[j].IsEmpty())
								{
									CRL = RV.CRLValues[j].GetCRL();
									try
									{
										CacheIndex = this.CacheCrl(CRL, CacheIndex, i);
										this.RegisterCrl(CRL, 1);
									}
									finally
									{
										// The decoded CRL is released even when caching or
										// registering throws, so each loop pass starts with no
										// leftover object.
										object __o = CRL;
										SBUtils.__Global.FreeAndNil(ref __o);
										CRL = (SBCRL.TElAbstractCRL)__o;
									}
								}
							}
							while (++j <= stop1);
						}
					}
					else if (this.FUnprotectedEtsiParams[i] is SBJAdESCore.TElJAdESCustomValidationData)
					{
						CacheIndex = -1;
						RV = (this.FUnprotectedEtsiParams[i] as SBJAdESCore.TElJAdESCustomValidationData).RevocationValues;
						{
							int stop2 = (RV.CRLValues.Count) - (1);
							j = 0;
							if (j <= stop2)
							do
							{
								if (!RV.CRLValues[j].IsEmpty())
								{
									CRL = RV.CRLValues[j].GetCRL();
									try
									{
										CacheIndex = this.CacheCrl(CRL, CacheIndex, i);
										this.RegisterCrl(CRL, 1);
									}
									finally
									{
										object __o = CRL;
										SBUtils.__Global.FreeAndNil(ref __o);
										CRL = (SBCRL.TElAbstractCRL)__o;
									}
								}
							}
							while (++j <= stop2);
						}
					}
					else if (this.FUnprotectedEtsiParams[i] is SBJAdESCore.TElJAdESCustomRevocationReferences)
					{
						CacheIndex = -1;
						RR = (this.FUnprotectedEtsiParams[i] as SBJAdESCore.TElJAdESCustomRevocationReferences);
						{
							int stop3 = (RR.CRLReferences.Count) - (1);
							j = 0;
							if (j <= stop3)
							do
							{
								// RetrieveCrl fills CRL from the reference and its URI, and the
								// result is cached under the same parameter index i.
								this.RetrieveCrl(RR.CRLReferences[j].CRLId.URI, RR.CRLReferences[j], ref CRL);
								CacheIndex = this.CacheCrl(CRL, CacheIndex, i);
							}
							while (++j <= stop3);
						}
					}
				}
				while (++i <= stop);
			}
			// Everything in the CRL cache at this point counts as extracted, so
			// RemoveExtractedCRLs and RemoveExtractedCRLEntries treat positions below this count
			// as coming from the signature.
			this.FExtractedCRLCount = this.FCachedCRLs.Count;
		}

		/// <summary>
		/// Adds the response only when no equal response is already cached and stamps the stored
		/// entry with Source. For a duplicate, the existing entry and its Source stay unchanged.
		/// </summary>
		internal void CacheOCSPResponse(SBOCSPClient.TElOCSPResponse OCSPResponse, short Source)
		{
			if (this.FCachedOCSPResponses.IndexOfSameResponse(OCSPResponse) == -1)
			{
				int Index = this.FCachedOCSPResponses.Add(OCSPResponse);
				this.FCachedOCSPResponses[Index].Source = Source;
			}
		}

		/// <summary>
		/// Resolves a reference in two stages: first a cached response that the reference matches,
		/// then the owner's retrieval event. OCSPResponse stays null when neither produces one, and
		/// callers check for that.
		/// </summary>
		internal void RetrieveOCSPResponse(string URI, SBJAdESCore.TElJAdESOCSPReference OCSPRef, ref SBOCSPClient.TElOCSPResponse OCSPResponse)
		{
			OCSPResponse = null;
			// The cache is loaded before the search, so responses it brings in can satisfy the
			// reference without raising the event.
			this.LoadPKICache();
			SBOCSPClient.TElOCSPResponse response;
			int i;
			int Index;
			bool NeedFree;
			{
				int stop = (this.FCachedOCSPResponses.Count) - (1);
				i = 0;
				if (i <= stop)
				do
				{
					if (OCSPRef.IsMatch(this.FCachedOCSPResponses[i]))
					{
						OCSPResponse = this.FCachedOCSPResponses[i];
						return;
					}
				}
				while (++i <= stop);
			}
			if (this.FOwner.FOnRetrieveOCSPResponse != null)
			{
				response = null;
				NeedFree = false;
				this.FOwner.FOnRetrieveOCSPResponse(this.FOwner, this, URI, OCSPRef, ref response, ref NeedFree);
				if (response != null)
				{
					try
					{
						// A handler-supplied response that does not match the reference is
						// rejected with an exception rather than cached.
						if (!OCSPRef.IsMatch(response))
							throw new SBJAdESCore.EElJAdESError(738575, "Retrieved OCSP response does not match specified OCSPRef.");
						// When an equal response is already cached, the caller gets that cached
						// instance, not the one the handler supplied.
						Index = this.FCachedOCSPResponses.IndexOfSameResponse(response);
						if (Index < 0)
						{
							Index = this.FCachedOCSPResponses.Count;
							this.FCachedOCSPResponses.Add(response);
						}
						OCSPResponse = this.FCachedOCSPResponses[Index];
					}
					finally
					{
						// NeedFree is set by the handler, and when it is true the handler's object
						// is released here, whether or not matching and caching succeeded.
						if (NeedFree)
						{
							object __o = response;
							SBUtils.__Global.FreeAndNil(ref __o);
							response = (SBOCSPClient.TElOCSPResponse)__o;
						}
					}
				}
			}
		}

		/// <summary>
		/// Works like ExtractCRLs but for OCSP responses, and it also caches every certificate
		/// carried inside each response. OCSPIndex and CertIndex both restart at -1 per parameter
		/// and are passed from call to call within that parameter.
		/// </summary>
		internal void ExtractOCSPResponses()
		{
			SBJAdESCore.TElJAdESCustomRevocationValues RV;
			SBJAdESCore.TElJAdESCustomRevocationReferences RR;
			SBOCSPClient.TElOCSPResponse OCSPResponse = null;
			SBX509.TElX509Certificate Cert;
			int Index;
			int OCSPIndex;
			int CertIndex;
			int j;
			int i;

			{
				int stop = (this.FUnprotectedEtsiParams.Count) - (1);
				i = 0;
				if (i <= stop)
				do
				{
					if (this.FUnprotectedEtsiParams[i] is SBJAdESCore.TElJAdESCustomRevocationValues)
					{
						OCSPIndex = -1;
						CertIndex = -1;
						RV = (this.FUnprotectedEtsiParams[i] as SBJAdESCore.TElJAdESCustomRevocationValues);
						{
							int stop1 = (RV.OCSPValues.Count) - (1);
							Index = 0;
							if (Index <= stop1)
							do
							{
								if (!RV.OCSPValues[Index].IsEmpty())
								{
									OCSPResponse = RV.OCSPValues[Index].GetOCSPResponse();
									try
									{
										OCSPIndex = this.CacheOcspResponse(OCSPResponse, OCSPIndex, i);
										// Besides the per-parameter cache entry, the response also
										// goes into the shared response cache with Source 1.
										this.CacheOCSPResponse(OCSPResponse, 1);
										{
											int stop2 = (OCSPResponse.Certificates.Count) - (1);
											j = 0;
											if (j <= stop2)
											do
											{
												Cert = OCSPResponse.Certificates[j];
												CertIndex = this.CacheCertificate(Cert, CertIndex, i);
												this.RegisterCertificate(Cert, 2);
											}
											while (++j <= stop2);
										}
									}
									finally
									{
										// The decoded response is released even if caching one of
										// its certificates throws.
										object __o = OCSPResponse;
										SBUtils.__Global.FreeAndNil(ref __o);
										OCSPResponse = (SBOCSPClient.TElOCSPResponse)__o;
									}
								}
							}
							while (++Index <= stop1);
						}
					}
					else if (this.FUnprotectedEtsiParams[i] is SBJAdESCore.TElJAdESCustomValidationData)
					{
						OCSPIndex = -1;
						CertIndex = -1;
						RV = (this.FUnprotectedEtsiParams[i] as SBJAdESCore.TElJAdESCustomValidationData).RevocationValues;
						{
							int stop3 = (RV.OCSPValues.Count) - (1);
							Index = 0;
							if (Index <= stop3)
							do
							{
								if (!RV.OCSPValues[Index].IsEmpty())
								{
									OCSPResponse = RV.OCSPValues[Index].GetOCSPResponse();
									try
									{
										OCSPIndex = this.CacheOcspResponse(OCSPResponse, OCSPIndex, i);
										this.CacheOCSPResponse(OCSPResponse, 1);
										{
											int stop4 = (OCSPResponse.Certificates.Count) - (1);
											j = 0;
											if (j <= stop4)
											do
											{
												Cert = OCSPResponse.Certificates[j];
												CertIndex = this.CacheCertificate(Cert, CertIndex, i);
												this.RegisterCertificate(Cert, 2);
											}
											while (++j <= stop4);
										}
									}
									finally
									{
										object __o = OCSPResponse;
										SBUtils.__Global.FreeAndNil(ref __o);
										OCSPResponse = (SBOCSPClient.TElOCSPResponse)__o;
									}
								}
							}
							while (++Index <= stop3);
						}
					}
					else if (this.FUnprotectedEtsiParams[i] is SBJAdESCore.TElJAdESCustomRevocationReferences)
					{
						OCSPIndex = -1;
						CertIndex = -1;
						RR = (this.FUnprotectedEtsiParams[i] as SBJAdESCore.TElJAdESCustomRevocationReferences);
						{
							int stop5 = (RR.OCSPReferences.Count) - (1);
							Index = 0;
							if (Index <= stop5)
							do
							{
								// For references, the response comes from RetrieveOCSPResponse,
								// which returns a cached instance. That is why this branch has no
								// release step and adds nothing to the shared cache.
								this.RetrieveOCSPResponse(RR.OCSPReferences[Index].OCSPId.URI, RR.OCSPReferences[Index], ref OCSPResponse);
								// RetrieveOCSPResponse leaves null when nothing matched, so an
								// unresolved reference is passed over.
								if (SBUtils.__Global.IsAlive(OCSPResponse))
								{
									OCSPIndex = this.CacheOcspResponse(OCSPResponse, OCSPIndex, i);
									{
										int stop6 = (OCSPResponse.Certificates.Count) - (1);
										j = 0;
										if (j <= stop6)
										do
										{
											Cert = OCSPResponse.Certificates[j];
											CertIndex = this.CacheCertificate(Cert, CertIndex, i);
											this.RegisterCertificate(Cert, 2);
										}
										while (++j <= stop6);
									}
								}
							}
							while (++Index <= stop5);
						}
					}
				}
				while (++i <= stop);
			}
			// Like the CRL count, this marks how many leading cache entries the Remove methods
			// count as extracted.
			this.FExtractedOCSPResponseCount = this.FCachedOCSPResponses.Count;
		}

		/// <summary>
		/// Makes HashFuncs hold one hash function for each distinct algorithm used by the
		/// timestamps. For example, timestamps using algorithms A, A and B add two entries, and
		/// entries already present for A are reused. The list owns the new objects, which
		/// ValidateTimestamps2 clears in its finally block.
		/// </summary>
		internal static void EnsureHashFunctions(ref TElJAdESSignatureInfo.TimestampContext Context, SBLists.ArrayList TSPInfos, SBLists.ArrayList HashFuncs)
		{
			SBTSPClient.TElClientTSPInfo TSPInfo;
			int i;
			int j;
			bool Found;
			{
				int stop = (TSPInfos.Count) - (1);
				i = 0;
				if (i <= stop)
				do
				{
					TSPInfo = (SBTSPClient.TElClientTSPInfo)(TSPInfos[i]);
					Found = false;
					{
						int stop1 = (HashFuncs.Count) - (1);
						j = 0;
						if (j <= stop1)
						do
						{
							if ((HashFuncs[j] as SBHashFunction.TElHashFunction).Algorithm == TSPInfo.HashAlgorithm)
							{
								Found = true;
								break;
							}
						}
						while (++j <= stop1);
					}
					if (!Found)
					{
						HashFuncs.Add(new SBHashFunction.TElHashFunction(TSPInfo.HashAlgorithm, null, Context.Signature.FOwner.CryptoProviderManager, null));
					}
				}
				while (++i <= stop);
			}
		}

		/// <summary>
		/// Returns a clone of the first hash function with the requested algorithm, or null if none
		/// has it. The clone lets one timestamp add its own unsigned data without changing the
		/// shared function, which already holds the common data.
		/// </summary>
		internal static SBHashFunction.TElHashFunction CloneHashFunction(ref TElJAdESSignatureInfo.TimestampContext Context, SBLists.ArrayList HashFuncs, int HashAlgorithm)
		{
			int i;
			SBHashFunction.TElHashFunction Result = null;
			{
				int stop = (HashFuncs.Count) - (1);
				i = 0;
				if (i <= stop)
				do
				{
					if ((HashFuncs[i] as SBHashFunction.TElHashFunction).Algorithm == HashAlgorithm)
					{
						Result = (HashFuncs[i] as SBHashFunction.TElHashFunction).Clone();
						return Result;
					}
				}
				while (++i <= stop);
			}
			return Result;
		}

		/// <summary>
		/// Lowers cached certified revocation times to CertifiedTime wherever the stored time is
		/// empty or later, so each entry keeps the earliest time that certifies it. Type 1 and an
		/// empty time change nothing. Type 5 covers entries whose parameter index is below
		/// LastIndex, type 2 covers entries with index -1, type 3 covers entries tied to
		/// certificate-id or revocation-reference parameters before LastIndex, and type 4 does both
		/// 2 and 3.
		/// </summary>
		internal static void UpdateCertifiedRevocationTimes(ref TElJAdESSignatureInfo.TimestampContext Context, System.DateTime CertifiedTime, int TimestampType, int LastIndex)
		{
			if ((TimestampType == 1) || (SBDateUtils.__Global.IsEmptyDateTime(CertifiedTime)))
			{
				return;
			}
			// Clamping stops the type 3 and 4 loop from indexing past the parameter list.
			if (LastIndex > Context.Signature.FUnprotectedEtsiParams.Count)
			{
				LastIndex = Context.Signature.FUnprotectedEtsiParams.Count;
			}
			int i;
			int j;
			if (TimestampType == 5)
			{
				int stop = (((Context.Signature.FCachedCertifiedRevIndexes != null) ? ((System.Array)(Context.Signature.FCachedCertifiedRevIndexes)).Length : (int)(0))) - (1);
				i = 0;
				if (i <= stop)
				do
				{
					if ((Context.Signature.FCachedCertifiedRevIndexes[i]) < LastIndex)
					{
						if ((SBDateUtils.__Global.IsEmptyDateTime(Context.Signature.FCachedCertifiedRevTimes[i])) || (SBDateUtils.__Global.DateTimeAfter(Context.Signature.FCachedCertifiedRevTimes[i], CertifiedTime)))
						{
							Context.Signature.FCachedCertifiedRevTimes[i] = CertifiedTime;
						}
					}
				}
				while (++i <= stop);
			}
			else
			{
				if ((TimestampType == 2) || (TimestampType == 4))
				{
					int stop1 = (((Context.Signature.FCachedCertifiedRevIndexes != null) ? ((System.Array)(Context.Signature.FCachedCertifiedRevIndexes)).Length : (int)(0))) - (1);
					i = 0;
					if (i <= stop1)
					do
					{
						if ((Context.Signature.FCachedCertifiedRevIndexes[i]) == -1)
						{
							if ((SBDateUtils.__Global.IsEmptyDateTime(Context.Signature.FCachedCertifiedRevTimes[i])) || (SBDateUtils.__Global.DateTimeAfter(Context.Signature.FCachedCertifiedRevTimes[i], CertifiedTime)))
							{
								Context.Signature.FCachedCertifiedRevTimes[i] = CertifiedTime;
							}
						}
					}
					while (++i <= stop1);
				}
				if ((TimestampType == 3) || (TimestampType == 4))
				{
					// When LastIndex is -1, as for a timestamp without a parameter index, stop2 is
					// -2 and this loop does nothing. With LastIndex 3, only parameters 0 to 2 are
					// checked.
					int stop2 = (LastIndex) - (1);
					i = 0;
					if (i <= stop2)
					do
					{
						if ((Context.Signature.FUnprotectedEtsiParams[i] is SBJAdESCore.TElJAdESCustomCertificateIds) || (Context.Signature.FUnprotectedEtsiParams[i] is SBJAdESCore.TElJAdESCustomRevocationReferences))
						{
							int stop3 = (((Context.Signature.FCachedCertifiedRevIndexes != null) ? ((System.Array)(Context.Signature.FCachedCertifiedRevIndexes)).Length : (int)(0))) - (1);
							j = 0;
							if (j <= stop3)
							do
							{
								if ((Context.Signature.FCachedCertifiedRevIndexes[j]) == i)
								{
									if ((SBDateUtils.__Global.IsEmptyDateTime(Context.Signature.FCachedCertifiedRevTimes[j])) || (SBDateUtils.__Global.DateTimeAfter(Context.Signature.FCachedCertifiedRevTimes[j], CertifiedTime)))
									{
										Context.Signature.FCachedCertifiedRevTimes[j] = CertifiedTime;
									}
								}
							}
							while (++j <= stop3);
						}
					}
					while (++i <= stop2);
				}
			}
		}

		/// <summary>
		/// Returns 0 for success. A stored LastValidationResult of 0 is returned at once, without
		/// verifying again.
		/// </summary>
		internal static int VerifyTimestamp(ref TElJAdESSignatureInfo.TimestampContext Context, SBTSPClient.TElClientTSPInfo TSPInfo)
		{
			SBX509.TElX509Certificate Cert = null;
			SBCustomCertStorage.TElCertificateLookup CertLookup;
			int Result;

			Result = TSPInfo.LastValidationResult;
			if (Result == 0)
			{
				return Result;
			}
			// If the signer certificate is not among the cached certificates, the
			// certificate-needed event gets a lookup built from the timestamp before verification.
			// The lookup is released afterwards.
			if (TSPInfo.GetSignerCertificate(Context.Signature.FCachedCertificates) == null)
			{
				CertLookup = TSPInfo.CreateSignerCertificateLookup();
				if (CertLookup != null)
				{
					try
					{
						Context.Signature.DoCertificateNeeded(CertLookup, ref Cert);
					}
					finally
					{
						object __o = CertLookup;
						SBUtils.__Global.FreeAndNil(ref __o);
						CertLookup = (SBCustomCertStorage.TElCertificateLookup)__o;
					}
				}
			}
			Result = TSPInfo.Verify(Context.Signature.FCachedCertificates);
			return Result;
		}

		/// <summary>
		/// Checks each timestamp of one type and merges the outcome into Validity and
		/// Context.Reasons: invalid always wins, and incomplete only replaces valid. FirstTime and
		/// LastTime widen to the earliest and latest time of timestamps that fully pass.
		/// </summary>
		internal static void ValidateTimestamps2(ref TElJAdESSignatureInfo.TimestampContext Context, SBLists.ArrayList TSPInfos, int[] TSPParamIndexes, int TimestampType, ref TSBJAdESValidity Validity, ref System.DateTime FirstTime, ref System.DateTime LastTime, int InvalidReason, int IncompleteReason)
		{
			// An empty list returns before any hash functions are built, leaving Validity and the
			// times untouched.
			if (TSPInfos.Count == 0)
			{
				return;
			}
			SBLists.ArrayList HashFuncs;
			SBHashFunction.TElHashFunction Hash = null;
			HashFuncs = new SBLists.ArrayList();
			SBTSPClient.TElClientTSPInfo TSPInfo;
			SBX509.TElX509Certificate Cert;
			int j;
			TSBJAdESValidity CertValidity;
			bool Validate;
			bool CertOk;
			int i;
			object __o;
			try
			{
				EnsureHashFunctions(ref Context, TSPInfos, HashFuncs);
				// The data covered depends on TimestampType. Type 1 covers the signed data, types
				// 2 and 4 cover the signature (4 adds a dot), and type 5 covers data, protected
				// header and signature, each followed by a dot. Type 3 feeds nothing common here.
				if (TimestampType == 1)
				{
					Context.Signature.FeedSignedData(HashFuncs, Context.Signature.FSignedDataType, Context.Signature.FSignedData, Context.Signature.FDataBase64);
				}
				else if (TimestampType == 2)
				{
					Context.Signature.FeedSignature(HashFuncs);
				}
				else if (TimestampType == 4)
				{
					Context.Signature.FeedSignature(HashFuncs);
					Context.Signature.FeedDot(HashFuncs);
				}
				else if (TimestampType == 5)
				{
					Context.Signature.FeedSignedData(HashFuncs, Context.Signature.FSignedDataType, Context.Signature.FSignedData, Context.Signature.FDataBase64);
					Context.Signature.FeedDot(HashFuncs);
					Context.Signature.FeedProtectedHeader(HashFuncs);
					Context.Signature.FeedDot(HashFuncs);
					Context.Signature.FeedSignature(HashFuncs);
					Context.Signature.FeedDot(HashFuncs);
				}
				{
					// Timestamps are processed from last to first. A continue in this do-while
					// still runs the decrement test, so it moves to the previous timestamp.
					int stop = 0;
					i = (TSPInfos.Count) - (1);
					if (i >= stop)
					do
					{
						TSPInfo = (SBTSPClient.TElClientTSPInfo)(TSPInfos[i]);
						Validate = true;
						CertOk = true;
						if (Context.Signature.FOwner.FOnTimestampValidationStart != null)
						{
							Context.Signature.FOwner.FOnTimestampValidationStart(Context.Signature.FOwner, Context.Signature, TSPInfo, TimestampType, ref Validate, ref CertOk);
						}
						// A handler that clears Validate skips this timestamp and reports it as
						// not valid without changing Validity or Reasons.
						if (!Validate)
						{
							if (Context.Signature.FOwner.FOnTimestampValidationResult != null)
							{
								Context.Signature.FOwner.FOnTimestampValidationResult(Context.Signature.FOwner, Context.Signature, TSPInfo, TimestampType, false, SBX509.TSBCertificateValidity.cvChainUnvalidated, 0);
							}
							continue;
						}
						if (TSPInfo == null)
						{
							Context.Reasons |= InvalidReason;
							Validity = TSBJAdESValidity.jasvInvalid;
							if (Context.Signature.FOwner.FOnTimestampValidationResult != null)
							{
								Context.Signature.FOwner.FOnTimestampValidationResult(Context.Signature.FOwner, Context.Signature, TSPInfo, TimestampType, false, SBX509.TSBCertificateValidity.cvChainUnvalidated, 0);
							}
							continue;
						}
						// A timestamp later than a set validation moment is reported as not valid
						// and skipped, but it does not make the signature invalid.
						if ((!SBDateUtils.__Global.IsEmptyDateTime(Context.Signature.FOwner.ValidationMoment)) && (SBDateUtils.__Global.DateTimeAfter(TSPInfo.Time, Context.Signature.FOwner.ValidationMoment)))
						{
							if (Context.Signature.FOwner.FOnTimestampValidationResult != null)
							{
								Context.Signature.FOwner.FOnTimestampValidationResult(Context.Signature.FOwner, Context.Signature, TSPInfo, TimestampType, false, SBX509.TSBCertificateValidity.cvChainUnvalidated, 0);
							}
							continue;
						}
						// The clone from the previous pass is released before the next one
						// replaces it. The last clone is released in the finally block.
						__o = Hash;
						SBUtils.__Global.FreeAndNil(ref __o);
						Hash = (SBHashFunction.TElHashFunction)__o;
						Hash = CloneHashFunction(ref Context, HashFuncs, TSPInfo.HashAlgorithm);
						// Only timestamps that have a parameter index get that parameter's
						// unsigned data fed into their own clone. Later ones hash only the common
						// data.
						if (i < ((TSPParamIndexes != null) ? ((System.Array)(TSPParamIndexes)).Length : (int)(0)))
						{
							SBLists.ArrayList HashList = new SBLists.ArrayList();
							try
							{
								HashList.Add(Hash);
								Context.Signature.FeedUnsignedData(HashList, TimestampType == 5, TSPParamIndexes[i]);
							}
							finally
							{
								__o = HashList;
								SBUtils.__Global.FreeAndNil(ref __o);
								HashList = (SBLists.ArrayList)__o;
							}
						}
						// Either a failed token verification or a digest that differs from the
						// token's hashed data makes the result invalid.
						if ((VerifyTimestamp(ref Context, TSPInfo) != 0) || (!SBBufferUtils.__Global.CompareContent(TSPInfo.HashedData, Hash.Finish())))
						{
							Context.Reasons |= InvalidReason;
							Validity = TSBJAdESValidity.jasvInvalid;
							if (Context.Signature.FOwner.FOnTimestampValidationResult != null)
							{
								Context.Signature.FOwner.FOnTimestampValidationResult(Context.Signature.FOwner, Context.Signature, TSPInfo, TimestampType, false, SBX509.TSBCertificateValidity.cvChainUnvalidated, 0);
							}
							continue;
						}
						// CertOk comes from the start event. When it is false, the signer chain is
						// not validated and counts as valid, with unvalidated status reported.
						if (CertOk)
						{
							Cert = TSPInfo.GetSignerCertificate(Context.Signature.FCachedCertificates);
							CertValidity = Context.Signature.ValidateCertificateAndCollectRevocationInfo(Cert, Context.ValidationMoment, Context.CollectedCerts, Context.CollectedCRLs, Context.CollectedOCSPResponses);
							if (Context.CollectedCerts != null)
							{
								// The timestamp signer's own certificate is taken back out of the
								// collected certificates after validation.
								j = Context.CollectedCerts.IndexOf(Cert);
								if (j >= 0)
								{
									Context.CollectedCerts.Remove(j);
								}
							}
						}
						else
						{
							Context.Signature.FLastCertificateValidity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
							Context.Signature.FLastCertificateValidityReason = 0;
							CertValidity = TSBJAdESValidity.jasvValid;
						}
						if (Context.Signature.FOwner.FOnTimestampValidationResult != null)
						{
							Context.Signature.FOwner.FOnTimestampValidationResult(Context.Signature.FOwner, Context.Signature, TSPInfo, TimestampType, true, Context.Signature.FLastCertificateValidity, Context.Signature.FLastCertificateValidityReason);
						}
						if (CertValidity == TSBJAdESValidity.jasvIncomplete)
						{
							Context.Reasons |= IncompleteReason;
							if (Validity == TSBJAdESValidity.jasvValid)
							{
								Validity = TSBJAdESValidity.jasvIncomplete;
							}
							continue;
						}
						if (CertValidity == TSBJAdESValidity.jasvInvalid)
						{
							Context.Reasons |= InvalidReason;
							Validity = TSBJAdESValidity.jasvInvalid;
							continue;
						}
						if ((SBDateUtils.__Global.IsEmptyDateTime(FirstTime)) || (SBDateUtils.__Global.DateTimeCompare(FirstTime, TSPInfo.Time) > 0))
						{
							FirstTime = TSPInfo.Time;
						}
						if ((SBDateUtils.__Global.IsEmptyDateTime(LastTime)) || (SBDateUtils.__Global.DateTimeCompare(LastTime, TSPInfo.Time) < 0))
						{
							LastTime = TSPInfo.Time;
						}
						// For type 5, the context validation moment moves back to the earliest
						// valid timestamp time, which later validations in the same context use.
						if (TimestampType == 5)
						{
							if ((!SBDateUtils.__Global.IsEmptyDateTime(TSPInfo.Time)) && (SBDateUtils.__Global.DateTimeAfter(Context.ValidationMoment, TSPInfo.Time)))
							{
								Context.ValidationMoment = TSPInfo.Time;
							}
						}
						if (i < ((TSPParamIndexes != null) ? ((System.Array)(TSPParamIndexes)).Length : (int)(0)))
						{
							UpdateCertifiedRevocationTimes(ref Context, TSPInfo.Time, TimestampType, TSPParamIndexes[i]);
						}
						else
						{
							UpdateCertifiedRevocationTimes(ref Context, TSPInfo.Time, TimestampType, -1);
						}
					}
					while (--i >= stop);
				}
			}
			finally
			{
				__Global.ClearHashFuncs(HashFuncs);
				__o = HashFuncs;
				SBUtils.__Global.FreeAndNil(ref __o);
				HashFuncs = (SBLists.ArrayList)__o;
				__o = Hash;
				SBUtils.__Global.FreeAndNil(ref __o);
				Hash = (SBHashFunction.TElHashFunction)__o;
			}
		}

		/// <summary>
		/// Forwards to the owner's handler when one is assigned, and otherwise does nothing,
		/// leaving FieldValues unchanged.
		/// </summary>
		internal void RaiseHTTPHeaderFieldNeeded(string FieldName, SBStringList.TElStringList FieldValues)
		{
			if (this.FOwner.FOnHTTPHeaderFieldNeeded != null)
			{
				this.FOwner.FOnHTTPHeaderFieldNeeded(this.FOwner, this, FieldName, FieldValues);
			}
		}

		/// <summary>
		/// With no handler, RequestMethod and RequestURI come back as the caller passed them.
		/// </summary>
		internal void RaiseHTTPRequestTargetNeeded(ref string RequestMethod, ref string RequestURI)
		{
			if (this.FOwner.FOnHTTPHeaderRequestTargetNeeded != null)
			{
				this.FOwner.FOnHTTPHeaderRequestTargetNeeded(this.FOwner, this, ref RequestMethod, ref RequestURI);
			}
		}

		/// <summary>
		/// URI is cleared first, so with no handler, or a handler that sets nothing, the caller
		/// gets the empty string.
		/// </summary>
		internal void StoreCertificate(SBX509.TElX509Certificate Cert, ref string URI)
		{
			URI = SBStrUtils.__Global.EmptyString;
			if (this.FOwner.FOnStoreCertificate != null)
			{
				this.FOwner.FOnStoreCertificate(this.FOwner, this, Cert, ref URI);
			}
		}

		internal void StoreCRL(SBCRL.TElAbstractCRL CRL, ref string URI)
		{
			URI = SBStrUtils.__Global.EmptyString;
			if (this.FOwner.FOnStoreCRL != null)
			{
				this.FOwner.FOnStoreCRL(this.FOwner, this, CRL, ref URI);
			}
		}

		internal void StoreOCSPResponse(SBOCSPClient.TElOCSPResponse OCSPResponse, ref string URI)
		{
			URI = SBStrUtils.__Global.EmptyString;
			if (this.FOwner.FOnStoreOCSPResponse != null)
			{
				this.FOwner.FOnStoreOCSPResponse(this.FOwner, this, OCSPResponse, ref URI);
			}
		}

		internal void RaiseAfterCertificateValidate(SBX509.TElX509Certificate Cert, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TSBCertificateValidity Validity, int Reason)
		{
			if (this.FOwner.FOnAfterCertificateValidate != null)
			{
				this.FOwner.FOnAfterCertificateValidate(this.FOwner, this, Cert, CertValidator, Validity, Reason);
			}
		}

		internal void RaiseBeforeCertificateValidate(SBX509.TElX509Certificate Cert, SBCertValidator.TElX509CertificateValidator CertValidator)
		{
			if (this.FOwner.FOnBeforeCertificateValidate != null)
			{
				this.FOwner.FOnBeforeCertificateValidate(this.FOwner, this, Cert, CertValidator);
			}
		}

		/// <summary>
		/// Builds an object holding the algorithm name and the base64url certificate digest. The
		/// caller owns the result. On failure the partly built object is released and the exception
		/// is thrown again.
		/// </summary>
		internal static SBJSON.TElJsonObject BuildCertificateHashObject(SBX509.TElX509Certificate Cert, int HashAlgorithm)
		{
			SBJSON.TElJsonObject Result = new SBJSON.TElJsonObject();
			try
			{
				Result.SetStringValue("digAlg", SBJAdESCore.__Global.JAdESHashAlgorithmToString(HashAlgorithm));
				Result.SetStringValue("digVal", SBJWCrypto.__Global.Base64UrlEncodeBytes(Cert.GetCertificateHash(HashAlgorithm)));
			}
			catch (Exception)
			{
				object __o = Result;
				SBUtils.__Global.FreeAndNil(ref __o);
				Result = (SBJSON.TElJsonObject)__o;
				throw;
			}
			return Result;
		}

		/// <summary>
		/// Two algorithm values map to fixed header fields filled from the certificate's SHA-1 and
		/// SHA-256 hashes. Any other algorithm is written as an object under "x5t#o", and that name
		/// is added to Critical.
		/// </summary>
		internal void AddCertificateThumbprint(SBJSON.TElJsonObject Header, SBJSON.TElJsonArray Critical, SBX509.TElX509Certificate Cert, int HashAlgorithm)
		{
			if (HashAlgorithm == 28929)
			{
				Header.SetStringValue("x5t", SBJWCrypto.__Global.Base64UrlEncodeBytes(SBBufferUtils.__Global.DigestToByteArray160(Cert.GetHashSHA1())));
			}
			else if (HashAlgorithm == 28932)
			{
				Header.SetStringValue("x5t#S256", SBJWCrypto.__Global.Base64UrlEncodeBytes(SBBufferUtils.__Global.DigestToByteArray256(Cert.GetHashSHA256())));
			}
			else
			{
				Header.SetValue("x5t#o", BuildCertificateHashObject(Cert, HashAlgorithm));
				Critical.Append("x5t#o");
			}
		}

		/// <summary>
		/// Compares the year, month and day against a fixed cutoff and returns true only for dates
		/// strictly before it. The time of day plays no part.
		/// </summary>
		internal static bool IsBeforeCutoffDate(System.DateTime Value)
		{

			ushort Year, Month, Day, Hour, Min, Sec, MSec;
			SBDateUtils.__Global.DecodeDateTime(Value, out Year, out Month, out Day, out Hour, out Min, out Sec, out MSec);
			bool Result = (Year < 2025) || ((Year == 2025) && (Month < 7)) || ((Year == 2025) && (Month == 7) && (Day < 15));
			return Result;
		}

		/// <summary>
		/// Goes backwards so that removing item i does not shift the items still to be visited. For
		/// example, with three items, removing index 2 and then index 0 leaves index 1 valid. Only
		/// certificates found at cache positions below FExtractedCertificateCount are removed.
		/// </summary>
		internal void RemoveExtractedCertificates(SBCustomCertStorage.TElCustomCertStorage CertStorage)
		{
			int i;
			int j;
			{
				int stop = 0;
				i = (CertStorage.Count) - (1);
				if (i >= stop)
				do
				{
					j = this.FCachedCertificates.IndexOf(CertStorage[i]);
					if ((j >= 0) && (j < this.FExtractedCertificateCount))
					{
						CertStorage.Remove(i);
					}
				}
				while (--i >= stop);
			}
		}

		/// <summary>
		/// Removes from CRLStorage the CRLs whose cache position is below FExtractedCRLCount, going
		/// backwards so removals do not move the items still to be visited.
		/// </summary>
		internal void RemoveExtractedCRLs(SBCRLStorage.TElCustomCRLStorage CRLStorage)
		{
			int i;
			int j;
			{
				int stop = 0;
				i = (CRLStorage.Count) - (1);
				if (i >= stop)
				do
				{
					j = this.FCachedCRLs.IndexOf(CRLStorage[i]);
					if ((j >= 0) && (j < this.FExtractedCRLCount))
					{
						CRLStorage.Remove(i);
					}
				}
				while (--i >= stop);
			}
		}

		/// <summary>
		/// Matches by equal response rather than by reference, so an equal copy of an extracted
		/// response is removed too.
		/// </summary>
		internal void RemoveExtractedOCSPResponses(SBOCSPStorage.TElOCSPResponseStorage OCSPResponseStorage)
		{
			int i;
			int j;
			{
				int stop = 0;
				i = (OCSPResponseStorage.Count) - (1);
				if (i >= stop)
				do
				{
					j = this.FCachedOCSPResponses.IndexOfSameResponse(OCSPResponseStorage[i]);
					if ((j >= 0) && (j < this.FExtractedOCSPResponseCount))
					{
						OCSPResponseStorage.Remove(i);
					}
				}
				while (--i >= stop);
			}
		}

		/// <summary>
		/// Same logic as RemoveExtractedCertificates: backward pass, removing entries whose cache
		/// position is below the extracted count.
		/// </summary>
		internal void RemoveExtractedCertificateEntries(SBCustomCertStorage.TElCustomCertStorage CertStorage)
		{
			int i;
			int j;
			{
				int stop = 0;
				i = (CertStorage.Count) - (1);
				if (i >= stop)
				do
				{
					j = this.FCachedCertificates.IndexOf(CertStorage[i]);
					if ((j >= 0) && (j < this.FExtractedCertificateCount))
					{
						CertStorage.Remove(i);
					}
				}
				while (--i >= stop);
			}
		}

		/// <summary>
		/// Same logic as RemoveExtractedCRLs.
		/// </summary>
		internal void RemoveExtractedCRLEntries(SBCRLStorage.TElCustomCRLStorage CRLStorage)
		{
			int i;
			int j;
			{
				int stop = 0;
				i = (CRLStorage.Count) - (1);
				if (i >= stop)
				do
				{
					j = this.FCachedCRLs.IndexOf(CRLStorage[i]);
					if ((j >= 0) && (j < this.FExtractedCRLCount))
					{
						CRLStorage.Remove(i);
					}
				}
				while (--i >= stop);
			}
		}

		/// <summary>
		/// Same logic as RemoveExtractedOCSPResponses, matching by equal response.
		/// </summary>
		internal void RemoveExtractedOCSPEntries(SBOCSPStorage.TElOCSPResponseStorage OCSPResponseStorage)
		{
			int i;
			int j;
			{
				int stop = 0;
				i = (OCSPResponseStorage.Count) - (1);
				if (i >= stop)
				do
				{
					j = this.FCachedOCSPResponses.IndexOfSameResponse(OCSPResponseStorage[i]);
					if ((j >= 0) && (j < this.FExtractedOCSPResponseCount))
					{
						OCSPResponseStorage.Remove(i);
					}
				}
				while (--i >= stop);
			}
		}

		/// <summary>
		/// Adds each timestamp's signer certificate to TSPCerts once. Missing signers and
		/// certificates already present are skipped, so repeated calls add no duplicates.
		/// </summary>
		internal void CollectTimestampSignerCertificates(SBCustomCertStorage.TElMemoryCertStorage TSPCerts, SBLists.ArrayList TSPInfos)
		{
			SBX509.TElX509Certificate Cert;
			int i;
			{
				int stop = (TSPInfos.Count) - (1);
				i = 0;
				if (i <= stop)
				do
				{
					Cert = (TSPInfos[i] as SBTSPClient.TElClientTSPInfo).GetSignerCertificate();
					if ((SBUtils.__Global.IsAlive(Cert)) && (!TSPCerts.Contains(Cert)))
					{
						TSPCerts.Add(Cert, true);
					}
				}
				while (++i <= stop);
			}
		}
	}
}
