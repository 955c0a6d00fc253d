/*
 * Validates a JAdES signature, exposes its parsed properties, loads countersignatures and
 * unprotected parameters, and gathers certificates, CRLs and OCSP responses into per-signature
 * caches. Validate clears the certificate-validity state, and the timestamp-derived times when
 * timestamps are validated, then resolves the signing certificate and raises the owner's start
 * callback. It then checks the signature value and folds timestamp, chain and countersignature
 * outcomes into one validity plus a Reasons bit mask. The Cache methods put objects into storages
 * listed in FCachedCertifiedRevs, with a parallel FCachedCertifiedRevIndexes array recording which
 * parameter each storage came from. ExtractCertificates fills those storages and
 * FCachedCertificates, while RetrieveCrl searches FCachedCRLs before asking the owner's CRL
 * handler.
 */
using System;

using SBBaseClasses;
using SBBufferUtils;
using SBCRL;
using SBCRLStorage;
using SBCustomCertStorage;
using SBDateUtils;
using SBJAdESCore;
using SBJSON;
using SBJWCrypto;
using SBLists;
using SBOCSPClient;
using SBOCSPStorage;
using SBStringList;
using SBStrUtils;
using SBTSPClient;
using SBUtils;
using SBX509;

namespace SBJAdES
{


	public partial class TElJAdESSignatureInfo : TSBDisposableBase
	{
		/// <summary>
		/// Reasons is a bit mask whose bits are set in this method as follows: 1 exception, 2
		/// rejected claimed time or failed signature check, 4 no signing certificate, 16 invalid
		/// chain, 32 incomplete chain, 64 certificate mismatch, 128 invalid countersignature, 256
		/// incomplete countersignature. Timestamp bits come from InternalValidateTimestamps only
		/// when IncludeTimestampsValidity is set. Early exits assign Reasons outright instead of
		/// OR-ing. For example, an incomplete chain plus an invalid countersignature gives Reasons
		/// 32 | 128 = 160 and an invalid result.
		/// </summary>
		public TSBJAdESValidity Validate(TElX509Certificate SigningCertificate, bool ValidateChain, bool ValidateCountersignatures, bool ValidateTimestamps,
			bool IncludeTimestampsValidity, ref int Reasons)
		{
			// Set to true just before the start callback, so a handler rejects the claimed signing
			// time by clearing it.
			var HaveClaimedTime = default(bool);
			ValidationContext Context = default(ValidationContext);
			SBJWCrypto.TSBJWValidationResult SigValResult;
			TSBJAdESValidity Result;
			TSBJAdESValidity ChainResult;
			int TimestampTemp;
			int CountersigTemp;
			HaveClaimedTime = false;
			SigValResult = SBJWCrypto.TSBJWValidationResult.jwvrFailure;
			Result = TSBJAdESValidity.jasvInvalid;

			Context.Signature = this;
			Context.ValidateChain = ValidateChain;
			Context.ValidateCountersignatures = ValidateCountersignatures;
			Context.ValidateTimestamps = ValidateTimestamps;
			Context.IncludeTimestampsValidity = IncludeTimestampsValidity;

			TimestampTemp = 0;
			CountersigTemp = 0;
			// The times are cleared only when timestamps will be validated again. Otherwise
			// FCertifiedSigningTime keeps its earlier value, and the chain check below uses it.
			if (Context.ValidateTimestamps)
			{
				FCertifiedSigningTime = SBDateUtils.__Global.EmptyDateTime();
				FLastArchivalTime = SBDateUtils.__Global.EmptyDateTime();
				if (FCachedCertifiedRevTimes != null)
				{
					// Resets every cached certified revocation time. A zero-length array skips the
					// loop.
					var stmp1 = (FCachedCertifiedRevTimes).Length - 1;
					int index = 0;
					if (index <= stmp1)
						do
						{
							FCachedCertifiedRevTimes[index] = SBDateUtils.__Global.EmptyDateTime();
							index++;
						} while (index != stmp1 + 1);
				}
			}

			// Cleared so that an early return never leaves the certificate validity from an
			// earlier call visible through LastCertificateValidity.
			FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
			FLastCertificateValidityReason = 0;
			FLastSignatureValidationResult = SBJWCrypto.TSBJWValidationResult.jwvrFailure;
			try
			{
				// Runs inside the try, so any exception it raises ends up in the catch below as
				// Reasons 1.
				LoadPKICache();
				if (SigningCertificate == null)
				{
					// A null argument means the certificate named by the signature is used. If
					// there is none, the method returns before any callback is raised.
					SigningCertificate = GetSigningCertificate();

					if (SigningCertificate == null)
					{
						Reasons = 4;
						Result = TSBJAdESValidity.jasvInvalid;
						FLastValidity = Result;
						return Result;
					}
				}
				// check at signature level
				HaveClaimedTime = true;
				// Context.ValidateChain is passed by ref, so the handler can switch chain
				// validation on or off for the check further down.
				if (FOwner.FOnSignatureValidationStart != null)
					FOwner.FOnSignatureValidationStart(FOwner, this, FOwnerSignature, ref HaveClaimedTime, ref Context.ValidateChain);
				if (!HaveClaimedTime)
				{
					Reasons = 2;
					Result = TSBJAdESValidity.jasvInvalid;
					FLastValidity = Result;
					if (FOwner.FOnSignatureValidationResult != null)
						FOwner.FOnSignatureValidationResult(FOwner, this, FOwnerSignature, false, TSBCertificateValidity.cvChainUnvalidated, 0);

					return Result;
				}
				// On failure the result callback is raised with false and the chain status is
				// reported as unvalidated.
				SigValResult = ValidateSignature(ref Context, SigningCertificate);
				if (SigValResult != SBJWCrypto.TSBJWValidationResult.jwvrSuccess)
				{
					FCachedSigningCertificate = null;
					Reasons = 2;
					Result = TSBJAdESValidity.jasvInvalid;
					FLastValidity = Result;
					if (FOwner.FOnSignatureValidationResult != null)
						FOwner.FOnSignatureValidationResult(FOwner, this, FOwnerSignature, false, TSBCertificateValidity.cvChainUnvalidated, 0);

					return Result;
				}
				// The certificate that verified the signature must be the one the signature itself
				// names. When they differ, Reasons is set to 64, FLastValidity is set to invalid
				// and the method returns early, so the result callback is not raised.
				if (GetSigningCertificate() != null && (SigningCertificate != GetSigningCertificate()) &&
					!SigningCertificate.Equals(GetSigningCertificate()))
				{
					Reasons = 64;
					Result = TSBJAdESValidity.jasvInvalid;
					FLastValidity = Result;
					return Result;
				}

				// From here the result starts as valid and is only ever downgraded.
				Result = TSBJAdESValidity.jasvValid;
				Reasons = 0;
				if (Context.ValidateTimestamps)
				{
					// Without IncludeTimestampsValidity the timestamps are still checked, but
					// their result is ignored and their reasons go into TimestampTemp, which is
					// never read.
					if (Context.IncludeTimestampsValidity)
						Result = InternalValidateTimestamps(null, null, null, ref Reasons);
					else
						InternalValidateTimestamps(null, null, null, ref TimestampTemp);
				}
				if (Context.ValidateChain)
					ChainResult = ValidateCertificate(SigningCertificate, FCertifiedSigningTime);
				else
				{
					FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
					FLastCertificateValidityReason = 0;
					ChainResult = TSBJAdESValidity.jasvValid;
				}
				// The callback gets true because the signature value verified; the chain outcome
				// reaches it only through the last two arguments.
				if (FOwner.FOnSignatureValidationResult != null)
					FOwner.FOnSignatureValidationResult(FOwner, this, FOwnerSignature, true, FLastCertificateValidity, FLastCertificateValidityReason);

				// Incomplete downgrades only a valid result, while invalid overrides anything. An
				// invalid timestamp result therefore stays invalid even when the chain is only
				// incomplete.
				if (ChainResult == TSBJAdESValidity.jasvIncomplete)
				{
					Reasons = Reasons | 32;
					if (Result == TSBJAdESValidity.jasvValid)
						Result = TSBJAdESValidity.jasvIncomplete;
				}
				else if (ChainResult == TSBJAdESValidity.jasvInvalid)
				{
					Reasons = Reasons | 16;
					Result = TSBJAdESValidity.jasvInvalid;
				}
				if (Context.ValidateCountersignatures)
				{
					// ChainResult is reused for the combined countersignature outcome. The
					// countersignature reason bits gathered in CountersigTemp are not merged into
					// Reasons.
					ChainResult = AggregateCountersignatureValidity(ref Context, ref CountersigTemp);
					if (ChainResult == TSBJAdESValidity.jasvIncomplete)
					{
						Reasons = Reasons | 256;
						if (Result == TSBJAdESValidity.jasvValid)
							Result = TSBJAdESValidity.jasvIncomplete;
					}
					else if (ChainResult == TSBJAdESValidity.jasvInvalid)
					{
						Reasons = Reasons | 128;
						Result = TSBJAdESValidity.jasvInvalid;
					}
				}
				FLastValidity = Result;
			}
			catch (Exception E)
			{
				// When the default handler asks for a rethrow the exception propagates. Otherwise
				// all accumulated reasons are replaced by 1 and the result is invalid.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, FOwner.InternalObjectID))
					throw;
				FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
				FLastCertificateValidityReason = 0;
				Reasons = 1;
				Result = TSBJAdESValidity.jasvInvalid;
				FLastValidity = Result;
			}
			return Result;
		}

		public DateTime ClaimedSigningTime
		{
			get { return FClaimedSigningTime; }
		}

		public DateTime CertifiedSigningTime
		{
			get { return FCertifiedSigningTime; }
		}

		public DateTime LastArchivalTime
		{
			get { return FLastArchivalTime; }
		}

		public TElJAdESSigningCertInfo SigningCertificateInfo
		{
			get { return FSigningCertificateInfo; }
		}

		public int CountersignatureCount
		{
			get
			{
				return GetCountersignatureCount();
			}
		}

		/// <summary>
		/// Gives the indexer the name Countersignatures for .NET languages that see indexers as
		/// named properties.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Countersignatures")]
		public TElJAdESSignatureInfo this[int Index]
		{
			get
			{
				return GetCountersignature(Index);
			}
		}

		public int SignedDataTimestampCount
		{
			get
			{
				return GetSignedDataTimestampCount();
			}
		}

		public int SignatureTimestampCount
		{
			get
			{
				return GetSignatureTimestampCount();
			}
		}

		public int RefsOnlyTimestampCount
		{
			get
			{
				return GetRefsOnlyTimestampCount();
			}
		}

		public int SigAndRefsTimestampCount
		{
			get
			{
				return GetSigAndRefsTimestampCount();
			}
		}
		public int ArchiveTimestampCount
		{
			get
			{
				return GetArchiveTimestampCount();
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TElClientTSPInfo get_SignedDataTimestamps(int Index)
		{
			return GetSignedDataTimestamp(Index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TElClientTSPInfo get_SignatureTimestamps(int Index)
		{
			return GetSignatureTimestamp(Index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TElClientTSPInfo get_RefsOnlyTimestamps(int Index)
		{
			return GetRefsOnlyTimestamp(Index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TElClientTSPInfo get_SigAndRefsTimestamps(int Index)
		{
			return GetSigAndRefsTimestamp(Index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TElClientTSPInfo get_ArchiveTimestamps(int Index)
		{
			return GetArchiveTimestamp(Index);
		}

		public TSBJWSignAlgorithm Algorithm
		{
			get { return FAlgorithm; }
		}

		public short JAdESVersion
		{
			get { return FJAdESVersion; }
		}

		public int HashAlgorithm
		{
			get
			{
				return GetHashAlgorithm();
			}
		}

		public bool PSSUsed
		{
			get
			{
				return GetPSSUsed();
			}
		}

		public string ContentType
		{
			get { return FContentType; }
		}

		public string ObjectType
		{
			get { return FObjectType; }
		}

		public TSBJAdESSignedDataType SignedDataType
		{
			get { return FSignedDataType; }
		}

		public bool DataBase64
		{
			get { return FDataBase64; }
		}

		public TElJAdESSignerCommitments SignerCommitments
		{
			get { return FSignerCommitments; }
		}

		public TElJAdESSigProductionPlace ProductionPlace
		{
			get { return FProductionPlace; }
		}

		public TElJAdESSignerAttrs SignerAttrs
		{
			get { return FSignerAttrs; }
		}

		public TElJAdESSigPolicyId PolicyId
		{
			get { return FPolicyId; }
		}

		public TElJAdESSigData SignedData
		{
			get { return FSignedData; }
		}

		public string EncodedSignature
		{
			get { return FEncodedSignature; }
		}

		public TElJsonObject ProtectedHeader
		{
			get { return FProtectedHeader; }
		}

		public TElJsonObject UnprotectedHeader
		{
			get { return FUnprotectedHeader; }
		}

		public ArrayList UnprotectedEtsiParams
		{
			get { return FUnprotectedEtsiParams; }
		}


		public TSBCertificateValidity LastCertificateValidity
		{
			get { return FLastCertificateValidity; }
		}

		public int LastCertificateValidityReason
		{
			get { return FLastCertificateValidityReason; }
		}

		public TSBJWValidationResult LastSignatureValidationResult
		{
			get { return FLastSignatureValidationResult; }
		}

		public TElJAdESSignatureInfo OwnerSignature
		{
			get { return FOwnerSignature; }
		}

		/// <summary>
		/// Only FCountersignatures is emptied. AddCountersignature also places the same objects in
		/// FUnprotectedEtsiParams, and they stay there.
		/// </summary>
		internal void ClearCountersignatures()
		{
			FCountersignatures.Clear();
		}

		/// <summary>
		/// Each slot is set to null before its object is freed, so the list never holds a freed
		/// reference, and the list is cleared at the end. An empty list skips the loop and is only
		/// cleared.
		/// </summary>
		internal void FreeTspInfos(ArrayList TSPInfos)
		{
			TElClientTSPInfo TSPInfo;
			object TSPInfoObj;
			int Index;
			Index = 0;
			var stmp1 = TSPInfos.Count - 1;
			int index = Index;
			if (index <= stmp1)
				do
				{
					TSPInfo = TSPInfos[Index] as TElClientTSPInfo;
					TSPInfos[Index] = null;
					TSPInfoObj = TSPInfo;
					SBUtils.__Global.FreeAndNil(ref TSPInfoObj);
					TSPInfo = (TElClientTSPInfo)TSPInfoObj;
					Index++;
				} while (Index != stmp1 + 1);
			TSPInfos.Clear();
		}

		/// <summary>
		/// Obj joins FUnprotectedEtsiParams only after it loads successfully. If loading throws,
		/// Obj is freed and the exception is rethrown, so the caller must not free it again.
		/// </summary>
		internal void LoadUnprotectedObject(TElJsonEntity Ent, TElJAdESBaseObject Obj)
		{
			if (!(Ent is TElJsonObject))
				throw new EElJAdESError(738583, "Invalid type of the JSON value");
			try
			{
				Obj.LoadFromJSON(Ent as TElJsonObject, FJAdESVersion);
				FUnprotectedEtsiParams.Add(Obj);
			}
			catch (Exception)
			{
				object tempRefParam16 = Obj;
				SBUtils.__Global.FreeAndNil(ref tempRefParam16);
				Obj = (TElJAdESBaseObject)tempRefParam16;
				throw;
			}
		}

		/// <summary>
		/// Follows the same ownership rule as LoadUnprotectedObject, but for JSON arrays.
		/// </summary>
		internal void LoadUnprotectedArray(TElJsonEntity Ent, TElJAdESBaseArray Arr)
		{
			if (!(Ent is TElJsonArray))
				throw new EElJAdESError(738583, "Invalid type of the JSON value");
			try
			{
				Arr.LoadFromJSON(Ent as TElJsonArray, FJAdESVersion);
				FUnprotectedEtsiParams.Add(Arr);
			}
			catch (Exception)
			{
				object tempRefParam17 = Arr;
				SBUtils.__Global.FreeAndNil(ref tempRefParam17);
				Arr = (TElJAdESBaseArray)tempRefParam17;
				throw;
			}
		}

		/// <summary>
		/// The first part goes to Load as the header. Everything after the second dot goes to Load
		/// in the slot LoadSignatureFromJson uses for the signature value. The middle part must
		/// equal this signature's FEncodedSignature.
		/// </summary>
		internal void LoadCompactCountersignature(TElJAdESSignatureInfo Sig, string Source)
		{
			TElStringTokenizer St;
			string Hdr = default(string); string SigVal = default(string); string Payld = default(string);
			St = new TElStringTokenizer();
			try
			{
				St.Delimiters = new string('.', 1);
				St.TrimSpaces = true;
				// Empty parts are returned as tokens, so "a..c" still gives three parts. GetRest
				// keeps any further dots inside the last part.
				St.ReturnEmptyTokens = true;
				St.SourceString = Source;
				if (!((St.GetNext(ref Hdr) && St.GetNext(ref SigVal)) && St.GetRest(ref Payld)))
					throw new EElJAdESError(738579, "Invalid compact encoded countersignature");
				Sig.Load(Hdr, Payld, null);
				// A mismatch does not throw; it marks the countersignature with FInvalidPayload so
				// that the problem shows up during validation.
				if (SigVal != FEncodedSignature)
					Sig.FInvalidPayload = true;
				SBUtils.__Global.ReleaseString(ref Hdr); SBUtils.__Global.ReleaseString(ref SigVal); SBUtils.__Global.ReleaseString(ref Payld);
			}
			finally
			{
				object tempRefParamSt = St;
				SBUtils.__Global.FreeAndNil(ref tempRefParamSt);
				St = (TElStringTokenizer)tempRefParamSt;
			}
		}

		internal void LoadSignatureFromJson(TElJAdESSignatureInfo Sig, TElJsonObject JSON)
		{
			string Protected = default(string); string Signature = default(string);

			// Missing members fall back to the empty string, so a partial object still reaches
			// Load.
			Protected = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "protected", SBStrUtils.__Global.EmptyString);
			Signature = SBJWCrypto.__Global.GetJSONValueIfExists(JSON, "signature", SBStrUtils.__Global.EmptyString);
			Sig.Load(Protected, Signature, JSON.GetObjectIfExists("header"));
			SBUtils.__Global.ReleaseString(ref Protected); SBUtils.__Global.ReleaseString(ref Signature);
		}

		internal void LoadSignaturesFromJson(TElJAdESSignatureInfo Sig, TElJsonObject Source)
		{
			TElJsonArray Arr;
			string Val = default(string);

			// A missing "payload" yields the empty string, and it is compared against
			// FEncodedSignature like any other value.
			Val = SBJWCrypto.__Global.GetJSONValueIfExists(Source, "payload", SBStrUtils.__Global.EmptyString);
			if (Val != FEncodedSignature)
				Sig.FInvalidPayload = true;
			SBUtils.__Global.ReleaseString(ref Val);
			Arr = Source.GetArrayIfExists("signatures");
			if (Arr != null)
			{
				// Only the first entry of "signatures" is loaded. An empty array leaves Sig
				// unloaded, and without the array the object is read as a single signature.
				if (Arr.Length > 0)
					LoadSignatureFromJson(Sig, Arr.GetObject(0));
			}
			else
				LoadSignatureFromJson(Sig, Source);
		}

		internal void LoadCountersignatureText(TElJAdESSignatureInfo Sig, string Source)
		{
			TElJsonObject JSON;
			// Any '{' in the text makes it be parsed as JSON; everything else is treated as the
			// compact dot-separated form. The parsed object is freed afterwards.
			if (SBStrUtils.__Global.StringIndexOf(Source, '{') >= 0)
			{
				JSON = SBJWCrypto.__Global.GetJSONObject(TElJsonEntity.Read(Source), true);
				try
				{
					LoadSignaturesFromJson(Sig, JSON);
				}
				finally
				{
					object tempRefParamJSON = JSON;
					SBUtils.__Global.FreeAndNil(ref tempRefParamJSON);
					JSON = (TElJsonObject)tempRefParamJSON;
				}
			}
			else
				LoadCompactCountersignature(Sig, Source);
		}

		internal void AddCountersignature(TElJsonEntity Ent)
		{
			TElJAdESSignatureInfo Sig;

			if (!(Ent is TElJsonObject || Ent is TElJsonValue))
				throw new EElJAdESError(738583, "Invalid type of the JSON value");
			Sig = new TElJAdESSignatureInfo(FOwner);
			try
			{
				// The parent link is set before loading, so it is already in place while Load
				// runs.
				Sig.FOwnerSignature = this;
				if (Ent is TElJsonValue)
					LoadCountersignatureText(Sig, (Ent as TElJsonValue).AsString);
				else
					LoadSignaturesFromJson(Sig, Ent as TElJsonObject);
				// The countersignature goes into both lists only after a successful load. On
				// failure it is freed and the exception rethrown.
				FUnprotectedEtsiParams.Add(Sig);
				FCountersignatures.Add(Sig);
			}
			catch (Exception)
			{
				object tempRefParam18 = Sig;
				SBUtils.__Global.FreeAndNil(ref tempRefParam18);
				Sig = (TElJAdESSignatureInfo)tempRefParam18;
				throw;
			}
		}

		/// <summary>
		/// The index array is grown to match the storage list, keeping the two aligned. For
		/// example, a third storage gets index 2, the array grows to length 3, and element 2
		/// receives ObjIndex.
		/// </summary>
		internal int AddCertifiedRevocation(object RevObj, int ObjIndex)
		{
			int Result;
			Result = FCachedCertifiedRevs.Add(RevObj);
			SBUtils.__Global.SetLength(ref FCachedCertifiedRevIndexes, FCachedCertifiedRevs.Count);
			FCachedCertifiedRevIndexes[Result] = ObjIndex;
			return Result;
		}

		/// <summary>
		/// A negative StorageIndex creates a new memory storage, but only once a live certificate
		/// arrives. A dead certificate returns StorageIndex unchanged, so -1 stays -1 and no empty
		/// storage appears. Callers pass the returned index back in, so a run of certificates
		/// shares one storage.
		/// </summary>
		internal int CacheCertificate(TElX509Certificate Cert, int StorageIndex, int ObjIndex)
		{
			object ObjTmp;

			int Result = StorageIndex;
			if (!SBUtils.__Global.IsAlive(Cert))
				return Result;
			if (Result < 0)
				Result = AddCertifiedRevocation(new TElMemoryCertStorage((TSBComponentBase)null), ObjIndex);

			ObjTmp = FCachedCertifiedRevs[Result];
			// The index must point at a certificate storage. Reusing an index that holds a CRL or
			// OCSP storage raises error 738561.
			if (!(ObjTmp is TElMemoryCertStorage))
				throw new EElJAdESError(738561, "Invalid object type");
			TElMemoryCertStorage CertStorage = ObjTmp as TElMemoryCertStorage;
			CertStorage.Add(Cert, true);
			return Result;
		}

		/// <summary>
		/// Follows the same lazy-creation and index-reuse rule as CacheCertificate, but for CRLs.
		/// </summary>
		internal int CacheCrl(TElAbstractCRL CRL, int StorageIndex, int ObjIndex)
		{
			object ObjTmp;

			int Result = StorageIndex;
			if (!SBUtils.__Global.IsAlive(CRL))
				return Result;
			if (Result < 0)
				Result = AddCertifiedRevocation(new TElMemoryCRLStorage((TSBComponentBase)null), ObjIndex);

			ObjTmp = FCachedCertifiedRevs[Result];
			if (!(ObjTmp is TElMemoryCRLStorage))
				throw new EElJAdESError(738561, "Invalid object type");
			TElMemoryCRLStorage CRLStorage = ObjTmp as TElMemoryCRLStorage;
			CRLStorage.Add(CRL);
			return Result;
		}

		/// <summary>
		/// Follows the same lazy-creation and index-reuse rule as CacheCertificate, but for OCSP
		/// responses.
		/// </summary>
		internal int CacheOcspResponse(TElOCSPResponse OCSPResponse, int StorageIndex, int ObjIndex)
		{
			object ObjTmp;

			int Result = StorageIndex;
			if (!SBUtils.__Global.IsAlive(OCSPResponse))
				return Result;
			if (Result < 0)
				Result = AddCertifiedRevocation(new TElOCSPResponseStorage(), ObjIndex);

			ObjTmp = FCachedCertifiedRevs[Result];
			if (!(ObjTmp is TElOCSPResponseStorage))
				throw new EElJAdESError(738561, "Invalid object type");
			TElOCSPResponseStorage OCSPResponseStorage = ObjTmp as TElOCSPResponseStorage;
			OCSPResponseStorage.Add(OCSPResponse);
			return Result;
		}

		internal void RegisterCertificate(TElX509Certificate Cert, short Source)
		{
			int Index;

			// Certificates already in the list, or no longer alive, are skipped. The Source tag is
			// set on the entry at the old Count, which is the new one. This file passes 1 for
			// certificates from the signature and 2 for those from timestamps.
			if (SBUtils.__Global.IsAlive(Cert) && FCachedCertificates.IndexOf(Cert) < 0)
			{
				Index = FCachedCertificates.Count;
				FCachedCertificates.Add(Cert, true);
				FCachedCertificates[Index].Source = Source;
			}
		}

		internal void ExtractTspCertificates(ArrayList TSPInfos, int[] TSPParamIndexes)
		{
			TElClientTSPInfo TSPInfo;
			TElX509Certificate Cert;
			int I;
			int J;
			int TSPOrder;
			int Index;

			Index = 0;
			var stmp1 = TSPInfos.Count - 1;
			int index = Index;
			if (index <= stmp1)
				do
				{
					TSPInfo = (TElClientTSPInfo)TSPInfos[Index];
					if (TSPInfo != null)
					{
						// TSPOrder comes from the parallel index array. It is -1 when that array
						// is null or shorter than the list, as it is for signed-data timestamps.
						if (Index < (TSPParamIndexes != null ? (TSPParamIndexes).Length : 0))
							TSPOrder = TSPParamIndexes[Index];
						else
							TSPOrder = -1;
						Cert = TSPInfo.GetSignerCertificate();
						// The signer certificate opens a storage, and its index J is then passed
						// for the token's other certificates.
						J = CacheCertificate(Cert, -1, TSPOrder);
						RegisterCertificate(Cert, 2);
						var stmp2 = TSPInfo.Certificates.Count - 1;
						I = 0;
						if (I <= stmp2)
							do
							{
								Cert = TSPInfo.Certificates[I];
								CacheCertificate(Cert, J, TSPOrder);
								RegisterCertificate(Cert, 2);
								I++;
							} while (I != stmp2 + 1);
					}
					Index++;
				} while (Index != stmp1 + 1);
		}

		internal void ExtractCertificates()
		{
			TElJAdESCustomCertificateValues CertVals;
			TElJAdESCustomCertificateIds CertIds;
			TElX509Certificate Cert = default(TElX509Certificate);
			TElCertificateLookup Lk;
			int StorageIndex;
			int StorageIndex2;
			int I;
			int J;
			object TmpL8;

			// Certificates embedded in the signing-certificate info share one storage tagged with
			// parameter index -1.
			if (FSigningCertificateInfo != null)
			{
				if (FSigningCertificateInfo.Certificates != null)
				{
					StorageIndex = -1;
					StorageIndex2 = FSigningCertificateInfo.Certificates.Count - 1;
					I = 0;
					if (I <= StorageIndex2)
						do
						{
							Cert = FSigningCertificateInfo.Certificates[I];
							StorageIndex = CacheCertificate(Cert, StorageIndex, -1);
							RegisterCertificate(Cert, 1);
							I++;
						} while (I != StorageIndex2 + 1);
				}
				StorageIndex2 = FSigningCertificateInfo.DigestCount - 1;
				I = 0;
				if (I <= StorageIndex2)
					do
					{
						// For each signing-certificate digest, a lookup by hash and hash algorithm
						// is handed to DoCertificateNeeded. The lookup is freed whether or not
						// that call throws.
						Lk = new TElCertificateLookup((TSBComponentBase)null);
						try
						{
							Lk.Criteria = 4096;
							Lk.Options = 7;
							Lk.CertificateHash = FSigningCertificateInfo[I];
							Lk.CertificateHashAlgorithm = FSigningCertificateInfo.get_DigestAlgorithms(I);
							DoCertificateNeeded(Lk, ref Cert);
						}
						finally
						{
							TmpL8 = Lk;
							SBUtils.__Global.FreeAndNil(ref TmpL8);
							Lk = (TElCertificateLookup)TmpL8;
						}
						I++;
					} while (I != StorageIndex2 + 1);
				// Bit 4 of Included adds one more lookup, by issuer name and serial number. The
				// serial number is given to the lookup as a cloned array.
				if ((FSigningCertificateInfo.Included & 4) > 0)
				{
					Lk = new TElCertificateLookup((TSBComponentBase)null);
					try
					{
						Lk.Criteria = 1025;
						Lk.Options = 7;
						Lk.IssuerRDN.Assign(FSigningCertificateInfo.IssuerRDN);
						Lk.SerialNumber = SBBufferUtils.__Global.CloneArray(FSigningCertificateInfo.SerialNumber);
						DoCertificateNeeded(Lk, ref Cert);
					}
					finally
					{
						TmpL8 = Lk;
						SBUtils.__Global.FreeAndNil(ref TmpL8);
						Lk = (TElCertificateLookup)TmpL8;
					}
				}
				if (!SBStrUtils.__Global.StringIsEmpty(FSigningCertificateInfo.URL))
					DoRetrieveCertificate(FSigningCertificateInfo.URL, null, ref Cert);
			}

			// Certificates from certified signer attributes are converted, cached, registered and
			// then freed in finally, even if caching fails.
			if (FSignerAttrs != null && !FSignerAttrs.Certified.IsEmpty())
			{
				StorageIndex = -1;
				StorageIndex2 = FSignerAttrs.Certified.Count - 1;
				I = 0;
				if (I <= StorageIndex2)
					do
					{
						if (!FSignerAttrs.Certified[I].X509AttrCert.IsEmpty())
						{
							Cert = FSignerAttrs.Certified[I].X509AttrCert.GetX509Certificate();
							try
							{
								StorageIndex = CacheCertificate(Cert, StorageIndex, -1);
								RegisterCertificate(Cert, 1);
							}
							finally
							{
								TmpL8 = Cert;
								SBUtils.__Global.FreeAndNil(ref TmpL8);
								Cert = (TElX509Certificate)TmpL8;
							}
						}
						I++;
					} while (I != StorageIndex2 + 1);
			}

			// StorageIndex resets for each unprotected parameter, so each parameter gets its own
			// storage tagged with its position I.
			StorageIndex2 = FUnprotectedEtsiParams.Count - 1;
			I = 0;
			if (I <= StorageIndex2)
				do
				{
					if (FUnprotectedEtsiParams[I] is TElJAdESCustomCertificateValues)
					{
						StorageIndex = -1;
						CertVals = FUnprotectedEtsiParams[I] as TElJAdESCustomCertificateValues;
						var stmp2 = CertVals.Count - 1;
						J = 0;
						if (J <= stmp2)
							do
							{
								if (!CertVals[J].X509Cert.IsEmpty())
								{
									Cert = CertVals[J].X509Cert.GetX509Certificate();
									try
									{
										StorageIndex = CacheCertificate(Cert, StorageIndex, I);
										RegisterCertificate(Cert, 1);
									}
									finally
									{
										TmpL8 = Cert;
										SBUtils.__Global.FreeAndNil(ref TmpL8);
										Cert = (TElX509Certificate)TmpL8;
									}
								}
								J++;
							} while (J != stmp2 + 1);
					}
					else if (FUnprotectedEtsiParams[I] is TElJAdESCustomValidationData)
					{
						StorageIndex = -1;
						CertVals = (FUnprotectedEtsiParams[I] as TElJAdESCustomValidationData).CertificateValues;
						var stmp3 = CertVals.Count - 1;
						J = 0;
						if (J <= stmp3)
							do
							{
								if (!CertVals[J].X509Cert.IsEmpty())
								{
									Cert = CertVals[J].X509Cert.GetX509Certificate();
									try
									{
										StorageIndex = CacheCertificate(Cert, StorageIndex, I);
										RegisterCertificate(Cert, 1);
									}
									finally
									{
										TmpL8 = Cert;
										SBUtils.__Global.FreeAndNil(ref TmpL8);
										Cert = (TElX509Certificate)TmpL8;
									}
								}
								J++;
							} while (J != stmp3 + 1);
					}
					else if (FUnprotectedEtsiParams[I] is TElJAdESCustomCertificateIds)
					{
						StorageIndex = -1;
						CertIds = FUnprotectedEtsiParams[I] as TElJAdESCustomCertificateIds;
						var stmp4 = CertIds.Count - 1;
						J = 0;
						if (J <= stmp4)
							do
							{
								// Certificates named only by identifiers are fetched through
								// DoRetrieveCertificate and cached, but they are not registered in
								// FCachedCertificates.
								DoRetrieveCertificate(CertIds[J].URI, CertIds[J], ref Cert);
								StorageIndex = CacheCertificate(Cert, StorageIndex, I);
								J++;
							} while (J != stmp4 + 1);
					}
					I++;
				} while (I != StorageIndex2 + 1);

			// These two counts split FCachedCertificates into certificates from the signature and
			// those added from timestamps. For example, 3 signature certificates and 2 timestamp
			// certificates give 3 and 2.
			FExtractedCertificateCount = FCachedCertificates.Count;
			ExtractTspCertificates(FSignedDataTSPInfos, null);
			ExtractTspCertificates(FSignatureTSPInfos, FSignatureTSPParamIndexes);
			ExtractTspCertificates(FRefsOnlyTSPInfos, FRefsOnlyTSPParamIndexes);
			ExtractTspCertificates(FSigAndRefsTSPInfos, FRefsOnlyTSPParamIndexes);
			ExtractTspCertificates(FArchiveTSPInfos, FRefsOnlyTSPParamIndexes);
			FExtractedCertificateTSPCount = FCachedCertificates.Count - FExtractedCertificateCount;
		}

		internal void RegisterCrl(TElAbstractCRL CRL, short Source)
		{
			int Index;
			// Duplicates are ignored. Source is set only when the CRL is first added.
			if (FCachedCRLs.IndexOf(CRL) < 0)
			{
				Index = FCachedCRLs.Add(CRL);
				FCachedCRLs[Index].Source = Source;
			}
		}

		internal void RetrieveCrl(string URI, TElJAdESCRLReference CRLRef, ref TElAbstractCRL CRL)
		{
			TElAbstractCRL LocCRL;
			int I;
			int Index;
			bool UseCRL;
			// CRL is null unless the cache or the handler produces a match. CRLRef is
			// dereferenced, so it must not be null.
			CRL = null;
			LoadPKICache();
			var stmp1 = FCachedCRLs.Count - 1;
			I = 0;
			if (I <= stmp1)
				do
				{
					// The first cached CRL that matches is returned, and the handler is not
					// called.
					if (CRLRef.IsMatch(FCachedCRLs[I]))
					{
						CRL = FCachedCRLs[I];
						return;
					}
					I++;
				} while (I != stmp1 + 1);
			if (FOwner.FOnRetrieveCRL != null)
			{
				LocCRL = null;
				UseCRL = false;
				FOwner.FOnRetrieveCRL(FOwner, this, URI, CRLRef, ref LocCRL, ref UseCRL);
				if (LocCRL != null)
				{
					try
					{
						// A CRL supplied by the handler that does not match the reference raises
						// error 738574 instead of being used. A matching one is added to the cache
						// unless it is already there.
						if (!CRLRef.IsMatch(LocCRL))
							throw new EElJAdESError(738574, "Retrieved CRL does not match specified CRLRef.");
						Index = FCachedCRLs.IndexOf(LocCRL);
						if (Index < 0)
						{
							Index = FCachedCRLs.Count;
							FCachedCRLs.Add(LocCRL);
						}
						CRL = FCachedCRLs[Index];

					}
					finally
					{
						if (UseCRL)
						{
							object tempRefParamCRL = LocCRL;
							SBUtils.__Global.FreeAndNil(ref tempRefParamCRL);
							LocCRL = (TElAbstractCRL)tempRefParamCRL;
						}
					}
				}
			}
		}

	}
}
