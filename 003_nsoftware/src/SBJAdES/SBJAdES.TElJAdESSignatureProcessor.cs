using System;

using SBBaseClasses;
using SBBufferUtils;
using SBCertValidator;
using SBCryptoProv;
using SBCustomCertStorage;
using SBDC;
using SBJAdESCore;
using SBJSON;
using SBJWCrypto;
using SBLists;
using SBStringList;
using SBStrUtils;
using SBUtils;
using SBX509;

using Utils = SBUtils.__Global;
using StrUtils = SBStrUtils.__Global;
using BufferUtils = SBBufferUtils.__Global;
using DateTimeUtils = SBDateUtils.__Global;
using JWCrypto = SBJWCrypto.__Global;

namespace SBJAdES
{
	/// <summary>
	/// Represents a signed JAdES object (compacted or JSON serialization).
	/// </summary>
	public class TElJAdESSignatureProcessor : TSBComponentBase
	{
		internal TElJWSignature FJWS;
		internal ArrayList FSignatures;
		internal byte[] FPayload;
		internal String FContentType;
		internal bool FDetached;
		internal bool FFlattenedSignature;
		internal bool FDataBase64;
		internal bool FUseFeedObjectEvent;
		internal int FJAdESOptions;
		internal bool FOfflineMode;
		internal bool FIgnoreTimestampFailure;
		internal bool FForceCompleteChainValidation;
		internal bool FIgnoreChainValidationErrors;
		internal DateTime FValidationMoment;
		internal TElX509CertificateValidator FCertificateValidator;
		internal TElCustomCertStorage FTrustedCertificates;
		internal TElCustomCertStorage FCertStorage;
		internal TSBJAdESRemoteSignEvent FOnRemoteSign;
		internal TSBJAdESBeforeCertificateValidateEvent FOnBeforeCertificateValidate;
		internal TSBJAdESAfterCertificateValidateEvent FOnAfterCertificateValidate;
		internal TSBJAdESCertificateNeededEvent FOnCertificateNeeded;
		internal TSBJAdESStoreCertificateEvent FOnStoreCertificate;
		internal TSBJAdESStoreCRLEvent FOnStoreCRL;
		internal TSBJAdESStoreOCSPResponseEvent FOnStoreOCSPResponse;
		internal TSBJAdESRetrieveCertificateEvent FOnRetrieveCertificate;
		internal TSBJAdESRetrieveCRLEvent FOnRetrieveCRL;
		internal TSBJAdESRetrieveOCSPResponseEvent FOnRetrieveOCSPResponse;
		internal TSBJAdESSignatureValidationStartEvent FOnSignatureValidationStart;
		internal TSBJAdESSignatureValidationResultEvent FOnSignatureValidationResult;
		internal TSBJAdESTimestampValidationStartEvent FOnTimestampValidationStart;
		internal TSBJAdESTimestampValidationResultEvent FOnTimestampValidationResult;
		internal TSBJAdESHTTPHeaderRequestTargetNeededEvent FOnHTTPHeaderRequestTargetNeeded;
		internal TSBJAdESHTTPHeaderFieldNeededEvent FOnHTTPHeaderFieldNeeded;
		internal TSBJAdESObjectNeededEvent FOnObjectNeeded;
		internal TSBJAdESFeedObjectEvent FOnFeedObject;
		internal TSBJAdESObjectValidateEvent FOnObjectValidate;

		internal TElCustomCryptoProviderManager GetCryptoProviderManager()
		{
			TElCustomCryptoProviderManager result;
			result = FJWS.CryptoProviderManager;
			return result;
		}

		internal void SetCryptoProviderManager(TElCustomCryptoProviderManager Value)
		{
			FJWS.CryptoProviderManager = Value;
		}

		internal void SetCertificateValidator(TElX509CertificateValidator Value)
		{
			FCertificateValidator = Value;
		}

		internal void SetTrustedCertificates(TElCustomCertStorage Value)
		{
			FTrustedCertificates = Value;
		}

		internal TElJsonObject GetPayloadAsJSON()
		{
			TElJsonObject result;
			// The payload must parse as a JSON object. Other JSON values or invalid text cannot be
			// returned from here.
			result = JWCrypto.GetJSONObject(TElJsonEntity.Read(FPayload), true);
			return result;
		}

		internal String GetPayloadAsString()
		{
			String result;
			result = StrUtils.UTF8ToStr(FPayload);
			return result;
		}

		internal void SetPayloadAsJSON(TElJsonObject Value)
		{
			FPayload = StrUtils.StrToUTF8(Value.Write());
		}

		internal void SetPayloadAsString(String Value)
		{
			FPayload = StrUtils.StrToUTF8(Value);
		}

		internal int GetSignatureCount()
		{
			int result;
			result = FSignatures.Count;
			return result;
		}

		/// <summary>
		/// Copies the encoding flag and content type from the first signature that signs the
		/// payload, then returns true. Other signature types are skipped. If none match, it returns
		/// false and FDataBase64 and FContentType keep their current values.
		/// </summary>
		internal bool DetectDataBase64AndContent()
		{
			TElJAdESSignatureInfo Sig;
			bool result;
			int i;
			result = false;
			for (i = 0; i <= (FSignatures.Count - 1); i++)
			{
				Sig = (FSignatures[i] as TElJAdESSignatureInfo);
				if (Sig.SignedDataType == TSBJAdESSignedDataType.jasdtPayload)
				{
					FDataBase64 = Sig.DataBase64;
					FContentType = Sig.ContentType;
					result = true;
					return result;
				}
			}
			return result;
		}

		internal String GetEncodedPayload(bool b64)
		{
			String result;
			if (b64)
				result = JWCrypto.Base64UrlEncodeBytes(FPayload);
			else
				result = StrUtils.UTF8ToStr(FPayload);
			return result;
		}

		internal byte[] GetEncodedPayloadBytes(bool b64)
		{
			byte[] result;
			// Encoding gives four characters for every three bytes, so for example a 6-byte
			// payload becomes 8 ASCII bytes. The unencoded branch returns a copy, so callers
			// cannot change FPayload through the result.
			if (b64)
				result = Utils.BytesOfString(JWCrypto.Base64UrlEncodeBytes(FPayload));
			else
				result = BufferUtils.CloneArray(FPayload);
			return result;
		}

		internal void LoadSignature(String EncodedHeader, String EncodedSignature, TElJsonObject UnprotectedHeader)
		{
			// The info is added to the list only after Load succeeds. A malformed header or
			// signature leaves the list unchanged.
			TElJAdESSignatureInfo SigInfo = new TElJAdESSignatureInfo(this);
			try
			{
				SigInfo.Load(EncodedHeader, EncodedSignature, UnprotectedHeader);
				FSignatures.Add(SigInfo);
			}
			catch (Exception)
			{
				Object tempObject;
				tempObject = SigInfo;
				Utils.FreeAndNil(ref tempObject);
				SigInfo = (TElJAdESSignatureInfo)tempObject;
				throw;
			}
		}

		/// <summary>
		/// An empty or null payload marks the object as detached. FPayload is then left unchanged,
		/// so the data to verify must be supplied separately.
		/// </summary>
		internal void LoadPayload(String EncodedPayload)
		{
			String tempString = EncodedPayload;
			int tempLength = (tempString != null) ? tempString.Length : 0;
			if (tempLength == 0)
				FDetached = true;
			else
			{
				FDetached = false;
				if (FDataBase64)
					FPayload = JWCrypto.Base64UrlDecodeBytes(EncodedPayload);
				else
					FPayload = StrUtils.StrToUTF8(EncodedPayload);
			}
		}
		/// <summary>
		/// Retrieves individual signatures contained in an instance.
		/// </summary>
		public TElJAdESSignatureInfo GetSignature(int Index)
		{
			TElJAdESSignatureInfo result;
			// Valid indexes run from 0 to SignatureCount - 1. Anything outside that range throws
			// instead of returning null.
			if ((Index >= 0) && (Index < FSignatures.Count))
				result = (FSignatures[Index] as TElJAdESSignatureInfo);
			else
				throw new EElJAdESError(738563, "Index out of bounds ({0}).", Index);
			return result;
		}



		public TElJAdESSignatureProcessor() : base()
		{
			FJWS = new TElJWSignatureEx();
			FSignatures = new ArrayList();
			FPayload = Utils.EmptyArray();
			FContentType = StrUtils.EmptyString;
			FDetached = false;
			// Defaults are flattened output, base64url payload encoding and full chain validation,
			// matching Reset.
			FFlattenedSignature = true;
			FDataBase64 = true;
			FUseFeedObjectEvent = false;
			FJAdESOptions = 0;
			FOfflineMode = false;
			FIgnoreTimestampFailure = false;
			FForceCompleteChainValidation = true;
			FIgnoreChainValidationErrors = false;
			FValidationMoment = DateTimeUtils.EmptyDateTime();
			FCertificateValidator = null;
			FTrustedCertificates = null;
			FCertStorage = null;
		}



		public override void Destroy()
		{
			// Signatures are freed before the list that holds them. The validator and storages are
			// only dereferenced here, not freed, because they are set from outside.
			ClearSignatures();
			Object tempObject;
			tempObject = FSignatures;
			Utils.FreeAndNil(ref tempObject);
			FSignatures = (ArrayList)tempObject;
			tempObject = FJWS;
			Utils.FreeAndNil(ref tempObject);
			FJWS = (TElJWSignature)tempObject;
			Utils.ReleaseArray(ref FPayload);
			Utils.ReleaseString(ref FContentType);
			FCertificateValidator = null;
			FTrustedCertificates = null;
			FCertStorage = null;
			base.Destroy();
		}
		/// <summary>
		/// Resets an instance back to the initial state.
		/// </summary>
		public void Reset()
		{
			ClearSignatures();
			FPayload = Utils.EmptyArray();
			FContentType = StrUtils.EmptyString;
			FDetached = false;
			FFlattenedSignature = true;
			FDataBase64 = true;
			FUseFeedObjectEvent = false;
			FJAdESOptions = 0;
			FOfflineMode = false;
			FIgnoreTimestampFailure = false;
			FForceCompleteChainValidation = true;
			FIgnoreChainValidationErrors = false;
			FValidationMoment = DateTimeUtils.EmptyDateTime();
			FCertificateValidator = null;
			FTrustedCertificates = null;
			FCertStorage = null;
		}
		/// <summary>
		/// Restores a signature from a string representation.
		/// </summary>
		public void LoadFromString(String Source)
		{
			// LoadFromJSON resets again. The reset here also covers the compact path.
			Reset();
			// Any '{' in the input selects the JSON path. Compact form is base64url segments
			// joined by dots and never contains braces.
			if (StrUtils.StringIndexOf(Source, '{') >= 0)
			{
				TElJsonObject json = JWCrypto.GetJSONObject(TElJsonEntity.Read(Source), true);
				try
				{
					LoadFromJSON(json);
				}
				finally
				{
					Object tempObject;
					tempObject = json;
					Utils.FreeAndNil(ref tempObject);
					json = (TElJsonObject)tempObject;
				}
			}
			else
				LoadFromCompactString(Source);
		}
		/// <summary>
		/// Loads a signature object from its JSON representation.
		/// </summary>
		public void LoadFromJSON(TElJsonObject Source)
		{
			TElJsonArray signatures;
			int i;
			String payload;
			Reset();
			// A "signatures" array means general serialization. Without one, the top-level object
			// itself is read as a single flattened signature.
			signatures = Source.GetArrayIfExists("signatures");
			if (signatures != null)
				for (i = 0; i <= (signatures.Length - 1); i++)
					LoadSignatureFromJSON(signatures.GetObject(i));
			else
				LoadSignatureFromJSON(Source);
			payload = JWCrypto.GetJSONValueIfExists(Source, "payload", StrUtils.EmptyString);
			// The order here is required. DetectDataBase64AndContent sets FDataBase64 from the
			// loaded signatures, and LoadPayload uses that flag to decide whether to decode
			// base64url or read UTF-8. Swapping the two calls would decode the payload using the
			// previous or default flag.
			DetectDataBase64AndContent();
			LoadPayload(payload);
			Utils.ReleaseString(ref payload);
		}
		/// <summary>
		/// Creates a compact (JWS) representation of the signature object.
		/// </summary>
		public String SaveToCompact()
		{
			String result;
			String payload;
			TElJAdESSignatureInfo Sig;
			String tempString;
			// Compact form holds exactly one signature with a non-empty value. Zero signatures or
			// an unsigned entry are both rejected.
			if (FSignatures.Count == 0)
				throw new EElJAdESError(738578, "Failed to save signature: not signed");
			if (FSignatures.Count > 1)
				throw new EElJAdESError(738584, "Failed to save signature in compact form: contains more than one signature");
			Sig = (FSignatures[0] as TElJAdESSignatureInfo);
			tempString = Sig.FEncodedSignature;
			int tempLength = (tempString != null) ? tempString.Length : 0;
			if (tempLength == 0)
				throw new EElJAdESError(738578, "Failed to save signature: not signed");
			// Compact form has no place for an unprotected header, so a signature that carries one
			// must be saved as JSON.
			if ((Sig.UnprotectedHeader != null) && (Sig.UnprotectedHeader.Count > 0))
				throw new EElJAdESError(738584, "Failed to save signature in compact form: signature contains an unprotected header");
			// In detached mode the payload part is left empty, which gives two adjacent dots.
			if (FDetached)
				result = Sig.FEncodedHeader + ".." + Sig.FEncodedSignature;
			else {
				payload = GetEncodedPayload(FDataBase64);
				if (!(FDataBase64))
				{
					// An unencoded payload containing a dot would be split into extra parts on
					// reload, so it cannot be written in compact form.
					if (StrUtils.StringIndexOf(payload, '.') >= 0)
						throw new EElJAdESError(738584, "Failed to save signature in compact form: payload is not Base64 encoded and contains dot character(s)");
				}
				result = Sig.FEncodedHeader + "." + payload + "." + Sig.FEncodedSignature;
				Utils.ReleaseString(ref payload);
			}
			return result;
		}
		/// <summary>
		/// Creates a JSON representation of the signature object (flattened or general JSON serialization).
		/// </summary>
		public TElJsonObject SaveToJSON()
		{
			TElJsonObject result;
			TElJAdESSignatureInfo Sig;
			TElJsonArray signatures;
			TElJsonObject obj;
			int i;
			if (FSignatures.Count == 0)
				throw new EElJAdESError(738578, "Failed to save signature: not signed");
			result = new TElJsonObject();
			try
			{
				if (!(FDetached))
					result.SetStringValue("payload", GetEncodedPayload(FDataBase64));
				// The flattened form is used only when there is exactly one signature and
				// FlattenedSignature is true. Otherwise even a single signature goes into a
				// "signatures" array.
				if ((FSignatures.Count == 1) && FFlattenedSignature)
				{
					Sig = (FSignatures[0] as TElJAdESSignatureInfo);
					Sig.SaveToJSON(result);
				}
				else
				{
					signatures = new TElJsonArray();
					try
					{
						for (i = 0; i <= (FSignatures.Count - 1); i++)
						{
							Sig = (FSignatures[i] as TElJAdESSignatureInfo);
							obj = new TElJsonObject();
							try
							{
								Sig.SaveToJSON(obj);
								signatures.Append(obj);
							}
							catch (Exception)
							{
								Object tempObject;
								tempObject = obj;
								Utils.FreeAndNil(ref tempObject);
								obj = (TElJsonObject)tempObject;
								throw;
							}
						}
						result.SetValue("signatures", signatures);
					}
					catch (Exception)
					{
						Object tempObject;
						tempObject = signatures;
						Utils.FreeAndNil(ref tempObject);
						signatures = (TElJsonArray)tempObject;
						throw;
					}
				}
			}
			catch (Exception)
			{
				Object tempObject;
				tempObject = result;
				Utils.FreeAndNil(ref tempObject);
				result = (TElJsonObject)tempObject;
				throw;
			}
			return result;
		}
		/// <summary>
		/// Returns a string version of a signature in a JSON form.
		/// </summary>
		public String SaveToJSONString()
		{
			String result;
			TElJsonObject json;
			json = SaveToJSON();
			try
			{
				result = json.GetText();
			}
			finally
			{
				Object tempObject;
				tempObject = json;
				Utils.FreeAndNil(ref tempObject);
				json = (TElJsonObject)tempObject;
			}
			return result;
		}
		/// <summary>
		/// Using Sign, the calling application may pass a signing certificate along with the (potentially) relevant
		/// parts of a certificate chain.
		/// </summary>
		public int Sign(TElX509Certificate SigningCert, TElCustomCertStorage SigningChain, TElJAdESSignatureSettings Settings)
		{
			int result;
			// The signature info is added only after InternalSign succeeds. On failure it is freed
			// and the list is left unchanged.
			TElJAdESSignatureInfo signatureInfo = new TElJAdESSignatureInfo(this);
			try
			{
				signatureInfo.InternalSign(SigningCert, SigningChain, Settings);
				// The returned value is the index of the new signature in the signature list.
				result = FSignatures.Add(signatureInfo);
				DetectDataBase64AndContent();
			}
			catch (Exception)
			{
				Object tempObject;
				tempObject = signatureInfo;
				Utils.FreeAndNil(ref tempObject);
				signatureInfo = (TElJAdESSignatureInfo)tempObject;
				throw;
			}
			return result;
		}
		/// <summary>
		/// A wide variation of the Sign method intended to implement a delegated signing scheme. A client signer application should
		/// call it to generate a signing initiation message. InitiateAsyncSign should use the same set of parameters as the synchronous
		/// Sign method.
		/// </summary>
		public TElDCAsyncState InitiateAsyncSign(TElX509Certificate SigningCert, TElCustomCertStorage SigningChain, TElJAdESSignatureSettings Settings)
		{
			TElDCAsyncState result;
			TElJAdESSignatureInfo signatureInfo;
			Object tempObject;
			// Async mode makes InternalSign build a placeholder signature and create the state
			// object in Settings instead of producing a signature value. The state is cleared
			// first so that a leftover state from an earlier call cannot be returned.
			Settings.FAsyncSigningMode = true;
			Settings.FAsyncState = null;
			signatureInfo = new TElJAdESSignatureInfo(this);
			try
			{
				signatureInfo.InternalSign(SigningCert, SigningChain, Settings);
				FSignatures.Add(signatureInfo);
				DetectDataBase64AndContent();
			}
			catch (Exception)
			{
				tempObject = signatureInfo;
				Utils.FreeAndNil(ref tempObject);
				signatureInfo = (TElJAdESSignatureInfo)tempObject;
				// If signing fails, any partially built state is freed together with the signature
				// info, so nothing half-initialised reaches the caller.
				tempObject = Settings.FAsyncState;
				Utils.FreeAndNil(ref tempObject);
				Settings.FAsyncState = (TElDCAsyncState)tempObject;
				throw;
			}
			// Ownership of the state passes to the caller. The field is cleared so that Settings
			// no longer holds a reference to the returned object.
			result = Settings.FAsyncState;
			Settings.FAsyncState = null;
			return result;
		}
		/// <summary>
		/// CompleteAsyncSign is called by a signer program after the signature part of an operation has been added into the async state.
		/// It locates the pre-signed signature (including countersignatures) and inserts the signature value received in the state.
		/// </summary>
		public TElJAdESSignatureInfo CompleteAsyncSign(TElDCAsyncState State)
		{
			TElJAdESSignatureInfo result;
			TElJAdESSignatureInfo SigInfo;
			TElDCBaseMessage Message;
			byte[] signature;
			int i;
			result = null;
			int tempInt;
			// Only an operation response message carries the remote signature value. A missing
			// message or an empty value is rejected before the signatures are touched.
			Message = State.FindMessageByType(TElDCOperationResponseMessage.MetaClass.Instance);
			if (Message == null)
				throw new EElJAdESError(738586, "Bad asynchronous operation state");
			signature = (Message as TElDCOperationResponseMessage).OperationResult;
			byte[] tempArray = signature;
			tempInt = (tempArray != null) ? tempArray.Length : 0;
			if (tempInt == 0)
				throw new EElJAdESError(738586, "Bad asynchronous operation state");
			try
			{
				// Signatures are searched in list order. Each top-level signature is checked
				// before its countersignatures, and the first placeholder found receives the
				// value. If several placeholders exist, the remaining ones stay unfilled until
				// later calls.
				for (i = 0; i <= (FSignatures.Count - 1); i++)
				{
					SigInfo = GetSignature(i);
					// A signature whose encoded value equals this fixed marker is a pre-signed
					// placeholder left by InitiateAsyncSign. The marker is compared as an exact
					// string, so any change to how placeholders are written must also be made here
					// and in FindPlaceholderSignature.
					if (SigInfo.FEncodedSignature == "aA==")
					{
						result = SigInfo;
						break;
					}
					// When the top-level signature is not a placeholder, its countersignature tree
					// is searched depth-first.
					result = FindPlaceholderSignature(SigInfo);
					if (result != null)
						break;
				}
				if (result == null)
					throw new EElJAdESError(738587, "Pre-signed Signature object not found");
				// The raw signature bytes are stored in base64url form, the same encoding as the
				// other serialized signature values.
				result.FEncodedSignature = JWCrypto.Base64UrlEncodeBytes(signature);
			}
			finally
			{
				Utils.ReleaseArray(ref signature);
			}
			return result;
		}

		public int SignBaselineB(TElX509Certificate SigningCert)
		{
			int result;
			result = SignBaselineB(SigningCert, null, StrUtils.EmptyString);
			return result;
		}

		public int SignBaselineB(TElX509Certificate SigningCert, TElCustomCertStorage SigningChain)
		{
			int result;
			result = SignBaselineB(SigningCert, SigningChain, StrUtils.EmptyString);
			return result;
		}

		public int SignBaselineB(TElX509Certificate SigningCert, TElCustomCertStorage SigningChain, String ObjectType)
		{
			int result;
			TElJAdESSignatureSettings Settings;
			Settings = new TElJAdESSignatureSettings();
			try
			{
				Settings.SignedDataType = TSBJAdESSignedDataType.jasdtPayload;
				// The content type comes from the processor, so it must be set before signing to
				// end up in the signature.
				Settings.ContentType = FContentType;
				Settings.ObjectType = ObjectType;
				// The claimed signing time is taken in UTC at the moment of the call. SignJWS does
				// not set one.
				Settings.ClaimedSigningTime = DateTimeUtils.DateTimeUtcNow();
				result = Sign(SigningCert, SigningChain, Settings);
			}
			finally
			{
				Object tempObject;
				tempObject = Settings;
				Utils.FreeAndNil(ref tempObject);
				Settings = (TElJAdESSignatureSettings)tempObject;
			}
			return result;
		}

		public int SignBaselineB(TElX509Certificate SigningCert, TElCustomCertStorage SigningChain, String ObjectType, String PolicyID, int PolicyHashAlg, byte[] PolicyHash, String URI, String UNOrganization, int[] UNNumbers, String ExplicitText)
		{
			int result;
			TElJAdESSignatureSettings Settings;
			Settings = new TElJAdESSignatureSettings();
			try
			{
				Settings.SignedDataType = TSBJAdESSignedDataType.jasdtPayload;
				Settings.ContentType = FContentType;
				Settings.ObjectType = ObjectType;
				Settings.ClaimedSigningTime = DateTimeUtils.DateTimeUtcNow();
				// Only the policy identifier and its digest are used. URI, UNOrganization,
				// UNNumbers and ExplicitText are accepted but not applied to Settings.
				Settings.PolicyId.Id.Id = PolicyID;
				Settings.PolicyId.DigestAlgorithm = PolicyHashAlg;
				Settings.PolicyId.DigestValue = PolicyHash;
				result = Sign(SigningCert, SigningChain, Settings);
			}
			finally
			{
				Object tempObject;
				tempObject = Settings;
				Utils.FreeAndNil(ref tempObject);
				Settings = (TElJAdESSignatureSettings)tempObject;
			}
			return result;
		}

		public int SignJWS(TElX509Certificate SigningCert)
		{
			int result;
			result = SignJWS(SigningCert, null, StrUtils.EmptyString);
			return result;
		}

		public int SignJWS(TElX509Certificate SigningCert, TElCustomCertStorage SigningChain, String ObjectType)
		{
			int result;
			TElJAdESSignatureSettings Settings;
			Settings = new TElJAdESSignatureSettings();
			try
			{
				Settings.SignedDataType = TSBJAdESSignedDataType.jasdtPayload;
				Settings.ContentType = FContentType;
				Settings.ObjectType = ObjectType;
				result = Sign(SigningCert, SigningChain, Settings);
			}
			finally
			{
				Object tempObject;
				tempObject = Settings;
				Utils.FreeAndNil(ref tempObject);
				Settings = (TElJAdESSignatureSettings)tempObject;
			}
			return result;
		}
		/// <summary>
		/// Removes a signature with the given index from the signature object.
		/// </summary>
		public void RemoveSignature(int Index)
		{
			TElJAdESSignatureInfo p;
			if ((Index < 0) || (Index >= FSignatures.Count))
				throw new EElJAdESError(738563, "Index out of bounds ({0}).", Index);
			p = (FSignatures[Index] as TElJAdESSignatureInfo);
			// The slot is cleared before the object is freed, so the list never holds a freed
			// instance, even briefly.
			FSignatures[Index] = null;
			Object tempObject;
			tempObject = p;
			Utils.FreeAndNil(ref tempObject);
			p = (TElJAdESSignatureInfo)tempObject;
			FSignatures.RemoveAt(Index);
		}
		/// <summary>
		/// Clears the signature object.
		/// </summary>
		public void ClearSignatures()
		{
			TElJAdESSignatureInfo SigInfo;
			int i;
			for (i = 0; i <= (FSignatures.Count - 1); i++)
			{
				SigInfo = (FSignatures[i] as TElJAdESSignatureInfo);
				// Each slot is cleared before its object is freed. The list is emptied only after
				// every element has been released.
				FSignatures[i] = null;
				Object tempObject;
				tempObject = SigInfo;
				Utils.FreeAndNil(ref tempObject);
				SigInfo = (TElJAdESSignatureInfo)tempObject;
			}
			FSignatures.Clear();
		}
		/// <summary>
		/// Validates the signature object.
		/// </summary>
		public TSBJAdESValidity Validate(ref int Reasons)
		{
			TElJAdESSignatureInfo SigInfo;
			int VReasons;
			TSBJAdESValidity SigValidity;
			int i;
			// VReasons is passed by ref and set by each call, so it starts at zero only for the
			// first call.
			VReasons = 0;
			TSBJAdESValidity result = TSBJAdESValidity.jasvValid;
			Reasons = 0;
			for (i = 0; i <= (FSignatures.Count - 1); i++)
			{
				SigInfo = (FSignatures[i] as TElJAdESSignatureInfo);
				SigValidity = SigInfo.Validate(ref VReasons);
				// Reasons from every signature are OR-ed together. Validity is combined so that
				// Invalid always wins, and Incomplete replaces only Valid. For example, Valid,
				// Incomplete, Invalid gives Invalid. With no signatures the result is Valid and
				// Reasons is 0.
				Reasons = Reasons | VReasons;
				if (SigValidity == TSBJAdESValidity.jasvIncomplete)
				{
					if (result == TSBJAdESValidity.jasvValid)
						result = TSBJAdESValidity.jasvIncomplete;
				}
				else if (SigValidity == TSBJAdESValidity.jasvInvalid)
					result = TSBJAdESValidity.jasvInvalid;
			}
			return result;
		}
		/// <summary>
		/// The number of signatures contained in the signature object.
		/// </summary>
		public int SignatureCount { get{ return GetSignatureCount(); } }
		/// <summary>
		/// Individual signatures.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Signatures")]
		public TElJAdESSignatureInfo this[int Index] { get{ return GetSignature(Index); } }
		/// <summary>
		/// Binary data to be signed.
		/// </summary>
		public byte[] Payload { get{ return FPayload; } set{ FPayload = value; } }
		/// <summary>
		/// A JSON object. Used in the payload field for JSON encoded payloads.
		/// </summary>
		public TElJsonObject PayloadAsJSON { get{ return GetPayloadAsJSON(); } set{ SetPayloadAsJSON(value); } }
		/// <summary>
		/// Payload as string.
		/// </summary>
		public String PayloadAsString { get{ return GetPayloadAsString(); } set{ SetPayloadAsString(value); } }
		/// <summary>
		/// This option controls whether a binary document as set by the payload property is Base64URL encoded or
		/// not. If true, Base64URL encoding is applied and the payload is added as a string.
		/// </summary>
		public bool DataBase64 { get{ return FDataBase64; } set{ FDataBase64 = value; } }
		/// <summary>
		/// Data that has to be detached from signature JSON.
		/// </summary>
		public bool Detached { get{ return FDetached; } set{ FDetached = value; } }
		/// <summary>
		/// By default, signature created by the component take the flattened format. This behavior can be overriden
		/// by setting this property to false. This will include single signatures into the collection of signatures
		/// contained in a signature object.
		/// </summary>
		public bool FlattenedSignature { get{ return FFlattenedSignature; } set{ FFlattenedSignature = value; } }
		/// <summary>
		/// Where a document being signed includes embedded content, indicate here the media type of the included
		/// content in order to indicate media content.
		/// </summary>
		public String ContentType { get{ return FContentType; } set{ FContentType = value; } }
		/// <summary>
		/// If set, the entity will call an OnFeedObject event for each encountered signature signed
		/// sub-element.
		/// </summary>
		public bool UseFeedObjectEvent { get{ return FUseFeedObjectEvent; } set{ FUseFeedObjectEvent = value; } }
		/// <summary>
		/// The current JAdES validation options.
		/// </summary>
		public int JAdESOptions { get{ return FJAdESOptions; } set{ FJAdESOptions = value; } }
		/// <summary>
		/// When ValidationMoment is set, it is used in place of current date/time for certificate chain building
		/// and revocation data processing.
		/// </summary>
		public DateTime ValidationMoment { get{ return FValidationMoment; } set{ FValidationMoment = value; } }
		public bool OfflineMode { get{ return FOfflineMode; } set{ FOfflineMode = value; } }
		/// <summary>
		/// This option allows ignoring timestamp attributes that fail validation.
		/// </summary>
		public bool IgnoreTimestampFailure { get{ return FIgnoreTimestampFailure; } set{ FIgnoreTimestampFailure = value; } }
		/// <summary>
		/// Indicates whether a complete chain, reaching a self-signed certificate, must be available in order to
		/// succeed validation.
		/// </summary>
		public bool ForceCompleteChainValidation { get{ return FForceCompleteChainValidation; } set{ FForceCompleteChainValidation = value; } }
		/// <summary>
		/// On some occasions, certificate validation may not be possible due to reasons such as incomplete
		/// validation data, or a root certificate cannot be located in trusted storage. Setting this option overrides
		/// such failures and let validation process continue.
		/// </summary>
		public bool IgnoreChainValidationErrors { get{ return FIgnoreChainValidationErrors; } set{ FIgnoreChainValidationErrors = value; } }
		/// <summary>
		/// Contains a list of TSA certificates which are allowed to serve as timestamping authority's signers
		/// (usually in case there is no certificate validator object available).
		/// </summary>
		public TElCustomCertStorage TrustedCertificates { get{ return FTrustedCertificates; } set{ SetTrustedCertificates(value); } }
		public TElCustomCryptoProviderManager CryptoProviderManager { get{ return GetCryptoProviderManager(); } set{ SetCryptoProviderManager(value); } }
		public TElX509CertificateValidator CertificateValidator { get{ return FCertificateValidator; } set{ SetCertificateValidator(value); } }
		public event TSBJAdESRemoteSignEvent OnRemoteSign
		{
			add { FOnRemoteSign += value; }
			remove { FOnRemoteSign -= value; }
		}

		/// <summary>
		/// Occurs before an instance wants to validate an arbitrary certificate.
		/// </summary>
		public event TSBJAdESBeforeCertificateValidateEvent OnBeforeCertificateValidate
		{
			add { FOnBeforeCertificateValidate += value; }
			remove { FOnBeforeCertificateValidate -= value; }
		}

		public event TSBJAdESAfterCertificateValidateEvent OnAfterCertificateValidate
		{
			add { FOnAfterCertificateValidate += value; }
			remove { FOnAfterCertificateValidate -= value; }
		}

		public event TSBJAdESCertificateNeededEvent OnCertificateNeeded
		{
			add { FOnCertificateNeeded += value; }
			remove { FOnCertificateNeeded -= value; }
		}

		public event TSBJAdESStoreCertificateEvent OnStoreCertificate
		{
			add { FOnStoreCertificate += value; }
			remove { FOnStoreCertificate -= value; }
		}

		public event TSBJAdESStoreCRLEvent OnStoreCRL
		{
			add { FOnStoreCRL += value; }
			remove { FOnStoreCRL -= value; }
		}

		public event TSBJAdESStoreOCSPResponseEvent OnStoreOCSPResponse
		{
			add { FOnStoreOCSPResponse += value; }
			remove { FOnStoreOCSPResponse -= value; }
		}

		public event TSBJAdESRetrieveCertificateEvent OnRetrieveCertificate
		{
			add { FOnRetrieveCertificate += value; }
			remove { FOnRetrieveCertificate -= value; }
		}

		public event TSBJAdESRetrieveCRLEvent OnRetrieveCRL
		{
			add { FOnRetrieveCRL += value; }
			remove { FOnRetrieveCRL -= value; }
		}

		public event TSBJAdESRetrieveOCSPResponseEvent OnRetrieveOCSPResponse
		{
			add { FOnRetrieveOCSPResponse += value; }
			remove { FOnRetrieveOCSPResponse -= value; }
		}

		/// <summary>
		/// Occurs when signature validation has started.
		/// </summary>
		public event TSBJAdESSignatureValidationStartEvent OnSignatureValidationStart
		{
			add { FOnSignatureValidationStart += value; }
			remove { FOnSignatureValidationStart -= value; }
		}

		/// <summary>
		/// Occurs when signature validation has finished.
		/// </summary>
		public event TSBJAdESSignatureValidationResultEvent OnSignatureValidationResult
		{
			add { FOnSignatureValidationResult += value; }
			remove { FOnSignatureValidationResult -= value; }
		}

		/// <summary>
		/// Occurs when timestamp validation has started.
		/// </summary>
		public event TSBJAdESTimestampValidationStartEvent OnTimestampValidationStart
		{
			add { FOnTimestampValidationStart += value; }
			remove { FOnTimestampValidationStart -= value; }
		}

		/// <summary>
		/// Occurs when timestamp validation has finished.
		/// </summary>
		public event TSBJAdESTimestampValidationResultEvent OnTimestampValidationResult
		{
			add { FOnTimestampValidationResult += value; }
			remove { FOnTimestampValidationResult -= value; }
		}

		/// <summary>
		/// Occurs when the target address of the HTTP header is needed to complete HTTP header objects validation.
		/// </summary>
		public event TSBJAdESHTTPHeaderRequestTargetNeededEvent OnHTTPHeaderRequestTargetNeeded
		{
			add { FOnHTTPHeaderRequestTargetNeeded += value; }
			remove { FOnHTTPHeaderRequestTargetNeeded -= value; }
		}

		/// <summary>
		/// Occurs when the particular header field value is needed to complete HTTP header object validation.
		/// </summary>
		public event TSBJAdESHTTPHeaderFieldNeededEvent OnHTTPHeaderFieldNeeded
		{
			add { FOnHTTPHeaderFieldNeeded += value; }
			remove { FOnHTTPHeaderFieldNeeded -= value; }
		}

		public event TSBJAdESObjectNeededEvent OnObjectNeeded
		{
			add { FOnObjectNeeded += value; }
			remove { FOnObjectNeeded -= value; }
		}

		/// <summary>
		/// Occurs when a sub-element of a signed structure is encountered and UseFeedObjectEvent is
		/// true.
		/// </summary>
		public event TSBJAdESFeedObjectEvent OnFeedObject
		{
			add { FOnFeedObject += value; }
			remove { FOnFeedObject -= value; }
		}

		/// <summary>
		/// Occurs when a signed object validation is encountered.
		/// </summary>
		public event TSBJAdESObjectValidateEvent OnObjectValidate
		{
			add { FOnObjectValidate += value; }
			remove { FOnObjectValidate -= value; }
		}

		internal void LoadFromCompactString(String Source)
		{
			TElStringTokenizer tok;
			String header;
			String payload;
			String signature;

			header = "";
			payload = "";
			signature = "";
			tok = new TElStringTokenizer();
			try
			{
				tok.Delimiters = new String('.', 1);
				tok.TrimSpaces = true;
				tok.ReturnEmptyTokens = true;
				tok.SourceString = Source;
				// GetRest takes everything after the second dot as the signature. With empty
				// tokens enabled, a detached form such as "header..sig" still yields three parts,
				// with an empty payload. Fewer than two dots fails.
				if (!(tok.GetNext(ref header)) || !tok.GetNext(ref payload) || !tok.GetRest(ref signature))
					throw new EElJAdESError(738579, "Invalid compact encoded signed JSON");
				LoadSignature(header, signature, null);
				// As in LoadFromJSON, the encoding flag must be known before the payload is
				// decoded.
				DetectDataBase64AndContent();
				LoadPayload(payload);
				Utils.ReleaseString(ref header);
				Utils.ReleaseString(ref payload);
				Utils.ReleaseString(ref signature);
			}
			finally
			{
				Object tempObject;
				tempObject = tok;
				Utils.FreeAndNil(ref tempObject);
				tok = (TElStringTokenizer)tempObject;
			}
		}

		internal void LoadSignatureFromJSON(TElJsonObject JSON)
		{
			String h;
			String s;

			h = JWCrypto.GetJSONValueIfExists(JSON, "protected", StrUtils.EmptyString);
			s = JWCrypto.GetJSONValueIfExists(JSON, "signature", StrUtils.EmptyString);
			LoadSignature(h, s, JSON.GetObjectIfExists("header"));
			Utils.ReleaseString(ref h);
			Utils.ReleaseString(ref s);
		}

		/// <summary>
		/// Depth-first search through nested countersignatures for the placeholder marker. It
		/// returns the first match, or null when the tree holds none. A signature without
		/// countersignatures returns null right away.
		/// </summary>
		internal TElJAdESSignatureInfo FindPlaceholderSignature(TElJAdESSignatureInfo Sig)
		{
			TElJAdESSignatureInfo result;
			TElJAdESSignatureInfo CountersigInfo;
			TElJAdESSignatureInfo Result1;
			int i;

			result = null;
			for (i = 0; i <= (Sig.CountersignatureCount - 1); i++)
			{
				CountersigInfo = Sig[i];
				if (CountersigInfo.FEncodedSignature == "aA==")
				{
					result = CountersigInfo;
					return result;
				}
				// The recursion goes as deep as the countersignature nesting, and a match at any
				// depth stops the whole search.
				Result1 = FindPlaceholderSignature(CountersigInfo);
				if (Result1 != null)
				{
					result = Result1;
					return result;
				}
			}
			return result;
		}
	}
}
