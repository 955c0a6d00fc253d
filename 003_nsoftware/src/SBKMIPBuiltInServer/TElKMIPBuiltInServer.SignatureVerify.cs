/*
 * Handles two KMIP server requests for the built-in server: verifying a signature with a stored
 * key object, and hashing supplied data, either in one request or across several. Each handler
 * logs the request when a dumper is active, checks its inputs and sends an early FailureResponse
 * on the first problem, then calls a Before hook that can change the correlation value or reject
 * the request. It then does the cryptographic work and calls an After hook that can change the
 * result and the status. The final OperationStatus decides between a success response
 * (SignatureVerify or Hash), FailureResponse and BaseFailureResponse. Multi-part hashing keeps a
 * hash function alive between requests under a correlation value, either in FSavingHashList or
 * through the saving-hash event handlers.
 */
using System;

using SBUtils;
using SBKMIPCommon;


using SBUniversalCertStorage;
using SBKMIPAttributes;
using SBCustomCrypto;
using SBCryptoProv;
using SBHashFunction;
using SBPublicKeyCrypto;
using SBKMIPOperations;
using SBKMIPServer;
using SBDumper;
using SBStrUtils;

namespace SBKMIPBuiltInServer
{
	/// <summary>
	///  The component that performs KMIP server operations using certificate storage as the source for the cryptographic keys.
	/// </summary>
	/// <remarks>
	///  The component that performs KMIP server operations using certificate storage as the source for the cryptographic keys.
	/// </remarks>
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{
		/// <summary>
		/// Verifies SignatureData over Data in one request, using the public key of the stored
		/// object named by the request or by the ID placeholder. The algorithm and digest come from
		/// the request's parameters where set, and otherwise from the object's Cryptographic
		/// Parameters attribute. OperationStatus ends as 0 on success, or as the code of the
		/// failure that was sent.
		/// </summary>
		protected internal override void DoSignatureVerify(TElKMIPSignatureVerifyRequest RequestOperation, ref int OperationStatus)
		{
			TElKMIPBuiltInServer tr = this;
			int I, ObjectState, ObjectCategory, UsageMask, 
				Algorithm, Digest, AlgorithmToUse, DigestToUse;
			string CurrentUniqueIdentifier, ErrorMsg;
			bool Archived = false;
			bool Rejected;
			TSBPublicKeyVerificationResult VRes;
			byte[] UData, VerifyData;
			short ActualStorage;
			TElKMIPAttribute Attribute;
			TElCustomCrypto CryptoProvider;
			// VRes gets a defined value so DoAfterVerify receives one even when verification threw
			// before assigning it.
			VRes = default(TSBPublicKeyVerificationResult);
			ActualStorage = 0;
			// Logging runs only when a dumper exists and its level is not ddlNone. Data and
			// SignatureData are written only at trace level.
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSignatureVerify", "Execution of the request to perform a signature verify operation on the provided data using a Managed Cryptographic Object as the key for the signature verification operation");
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSignatureVerify", String.Concat("UniqueIdentifier: ", RequestOperation.UniqueIdentifier));
				SBKMIPAttributes.__Global.DumperKMIPCryptographicParameters(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSignatureVerify", RequestOperation.CryptographicParameters);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSignatureVerify", "Data:");
				
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSignatureVerify", RequestOperation.Data, 0, RequestOperation.Data == null ? 0 : RequestOperation.Data.Length);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSignatureVerify", "Signature Data:");
				
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSignatureVerify", RequestOperation.SignatureData, 0, RequestOperation.SignatureData == null ? 0 : RequestOperation.SignatureData.Length);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSignatureVerify", "Correlation Value:");
				
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSignatureVerify", RequestOperation.CorrelationValue, 0, RequestOperation.CorrelationValue == null ? 0 : RequestOperation.CorrelationValue.Length);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSignatureVerify", String.Concat("Init Indicator: ", SBUtils.__Global.SBBoolToStr(RequestOperation.InitIndicator)));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSignatureVerify", String.Concat("Final Indicator: ", SBUtils.__Global.SBBoolToStr(RequestOperation.FinalIndicator)));
			}
			OperationStatus = 0;
			ErrorMsg = "";
			CurrentUniqueIdentifier = RequestOperation.UniqueIdentifier;
			// An empty identifier is replaced by FIDPlaceholder only when FCanUseIDPlaceholder is
			// set. Otherwise the next check fails the request with code 1.
			if ((CurrentUniqueIdentifier == "") && FCanUseIDPlaceholder)
				CurrentUniqueIdentifier = FIDPlaceholder;
			if (CurrentUniqueIdentifier == "")
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 1, "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
				return;
			}
			// Returns the object's index, or -1 when it is missing, and reports through the refs
			// which storage holds it and whether it is archived. Every later attribute read uses
			// that storage and index pair.
			I = FindObject(CurrentUniqueIdentifier, ref ActualStorage, ref Archived);
			if (I == -1)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 1, "Object not found", RequestOperation.UniqueID, null);
				return;
			}
			if (Archived)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 13, "Object is archived", RequestOperation.UniqueID, null);
				return;
			}
			try
			{
				ObjectState = tr.GetObjectState(ActualStorage, I);
			}
			catch (Exception E)
			{
				// A failure to read the state becomes 0, which is outside the accepted states, so
				// the request fails with code 12 instead of throwing.
				ObjectState = 0;
			}
			// Only object states 2, 3 and 4 let the operation continue.
			if ((ObjectState != 2) && (ObjectState != 3) && (ObjectState != 4))
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object state is not suitable for performing the operation", RequestOperation.UniqueID, null);
				return;
			}
			try
			{
				UsageMask = GetIntegerAttributeValue(ActualStorage, I, "Cryptographic Usage Mask", 0);
			}
			catch (Exception E)
			{
				// A missing mask counts as 0, so no bit is set and the object is refused below.
				UsageMask = 0;
			}
			// Tests a single mask bit. For example, a mask of 0x0001 gives 0x0001 & 0x0002 = 0 and
			// fails, while 0x0003 passes.
			if ((UsageMask & 0x0002) == 0)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for signature verification", RequestOperation.UniqueID, null);
				return;
			}
			try
			{
				ObjectCategory = GetIntegerAttributeValue(ActualStorage, I, "Object Type", 0);
			}
			catch (Exception E)
			{
				// An unreadable object type becomes 0, which later falls into the default branch
				// of the key-material switch.
				ObjectCategory = 0;
			}
			// Only single-request verification is done, so any request with InitIndicator set is
			// refused with code 8.
			if (RequestOperation.InitIndicator)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 8, "Multi-part signature verify not supported", RequestOperation.UniqueID, null);
				return;
			}
			// In this method 32767 marks "not set". Every later choice between request values and
			// object values compares against it.
			Algorithm = 32767;
			Digest = 32767;
			AlgorithmToUse = 32767;
			DigestToUse = 32767;
			// The attribute is freed in the finally block right after its two values are copied,
			// so only Algorithm and Digest are kept.
			Attribute = GetKMIPAttribute(ActualStorage, I, "Cryptographic Parameters", 0);
			if (Attribute != null)
			{
				try
				{
					Algorithm = SBKMIPCommon.__Global.PublicKeyAlgorithmFromKMIP(((TElKMIPCryptographicParametersAttribute)(Attribute)).CryptographicAlgorithm);
					Digest = SBKMIPCommon.__Global.HashAlgorithmFromKMIP(((TElKMIPCryptographicParametersAttribute)(Attribute)).HashAlgorithm);
				}
				finally
				{
					object inrVar1 = Attribute;
					SBUtils.__Global.FreeAndNil(ref inrVar1);
					Attribute = (TElKMIPAttribute)inrVar1;
				}
			}
			else if (RequestOperation.CryptographicParameters == null)
			{
				// The request fails here only when the object has no Cryptographic Parameters
				// attribute and the request carries none either.
				OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Cryptographic parameters not set", RequestOperation.UniqueID, null);
				return;
			}
			if (RequestOperation.CryptographicParameters != null)
			{
				// A positive DigitalSignatureAlgorithm supplies both the algorithm and the digest,
				// and the separate CryptographicAlgorithm and HashAlgorithm fields are then
				// ignored.
				if (RequestOperation.CryptographicParameters.DigitalSignatureAlgorithm > 0)
					SBKMIPCommon.__Global.PublicAndHashAlgorithmFromKMIP(RequestOperation.CryptographicParameters.DigitalSignatureAlgorithm,
						ref AlgorithmToUse, ref DigestToUse);
				else
				{
					AlgorithmToUse = SBKMIPCommon.__Global.PublicKeyAlgorithmFromKMIP(RequestOperation.CryptographicParameters.CryptographicAlgorithm);
					DigestToUse = SBKMIPCommon.__Global.HashAlgorithmFromKMIP(RequestOperation.CryptographicParameters.HashAlgorithm);
				}
				// A conflict exists only when both sides name an algorithm and they differ. If the
				// object says A and the request says B, the request fails with code 7. If the
				// request leaves the algorithm unset, A is used.
				if ((AlgorithmToUse != 32767) && (Algorithm != 32767) && (Algorithm != AlgorithmToUse))
				{
					OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Illegal crypto algorithm", RequestOperation.UniqueID, null);
					return;
				}
				// The algorithm and the digest fall back to the object's values independently of
				// each other.
				if (AlgorithmToUse == 32767)
					AlgorithmToUse = Algorithm;
				if (DigestToUse == 32767)
					DigestToUse = Digest;
			}
			else
			{
				AlgorithmToUse = Algorithm;
				DigestToUse = Digest;
			}
			// Only three providers exist. 29701 and 29702 both select ECDSA, and any other value,
			// including an unset 32767, fails with code 7.
			if (AlgorithmToUse == 29697)
				CryptoProvider = new TElRSAPublicKeyCrypto();
			else if (AlgorithmToUse == 29698)
				CryptoProvider = new TElDSAPublicKeyCrypto();
			else if ((AlgorithmToUse == 29701)
				|| (AlgorithmToUse == 29702))
				CryptoProvider = new TElECDSAPublicKeyCrypto();
			else
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Illegal crypto algorithm", RequestOperation.UniqueID, null);
				return;
			}
			try
			{
				// An unset digest is not assigned, so the provider keeps its own default.
				if (DigestToUse != 32767)
					((TElPublicKeyCrypto)(CryptoProvider)).HashAlgorithm = DigestToUse;
				Rejected = false;
				// UData starts as the request's correlation value. The Before hook may replace it,
				// and the result is passed on to DoAfterVerify.
				UData = RequestOperation.CorrelationValue;
				// If the hook rejects the request, the return runs inside the try, so the finally
				// below still frees the provider.
				tr.DoBeforeVerify(CurrentUniqueIdentifier, DigestToUse, ref UData, ref Rejected);
				if (Rejected)
				{
					OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Rejected by user", RequestOperation.UniqueID, null);
					return;
				}
				try
				{
					// Where the key material comes from depends on the object's Object Type
					// attribute value read earlier.
					switch (ObjectCategory)
					{

						case 1:
							((TElPublicKeyCrypto)(CryptoProvider)).KeyMaterial = FStorage[I].KeyMaterial;
							break;

						case 3:
							// For type 3 the stored entry must itself be a TElPublicKeyMaterial.
							// Otherwise status 10 is recorded with a message.
							if (FStorage[I] is TElPublicKeyMaterial)
								((TElPublicKeyCrypto)(CryptoProvider)).KeyMaterial = (TElPublicKeyMaterial)(object)(FStorage[I]);
							else
							{
								OperationStatus = 10;
								ErrorMsg = "Object type does not match type of cryptographic object provided";
							}
							break;

						default:

							// Status 12 and the message are recorded here rather than returned at
							// once. They are reported after DoAfterVerify runs.
							OperationStatus = 12;
							ErrorMsg = "Object specified is not able to be used for signature verification";
							break;

					}
					VerifyData = RequestOperation.Data;
					// Null Data or SignatureData is passed with a length of 0.
					VRes = ((TElPublicKeyCrypto)(CryptoProvider)).VerifyDetached(VerifyData, 0, VerifyData == null ? 0 : VerifyData.Length, RequestOperation.SignatureData, 0, RequestOperation.SignatureData == null ? 0 : RequestOperation.SignatureData.Length);
				}
				catch (Exception E)
				{
					// Any exception from assigning the key or from verifying becomes status 10,
					// with the exception message as the error text.
					OperationStatus = 10;
					ErrorMsg = E.Message;
				}
			}
			finally
			{
				// The provider is freed before the After hook, so the hook works only with UData,
				// VRes and the status.
				object inrVar2 = CryptoProvider;
				SBUtils.__Global.FreeAndNil(ref inrVar2);
				CryptoProvider = (TElCustomCrypto)inrVar2;
			}
			// The hook may change VRes and OperationStatus. The response below is chosen from the
			// values left after the hook.
			tr.DoAfterVerify(CurrentUniqueIdentifier, ref UData, ref VRes, ref OperationStatus);
			if (OperationStatus == 0)
			{
				// Maps the verification result to the third argument of SignatureVerify: success
				// gives 1, key not found gives 3, and every other result gives 2.
				switch (VRes)
				{
					case TSBPublicKeyVerificationResult.pkvrSuccess:	tr.SignatureVerify(0, CurrentUniqueIdentifier, 1, SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), RequestOperation.UniqueID, null, null);
						break;
					case TSBPublicKeyVerificationResult.pkvrKeyNotFound:	tr.SignatureVerify(0, CurrentUniqueIdentifier, 3, SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), RequestOperation.UniqueID, null, null);
						break;
					default:	tr.SignatureVerify(0, CurrentUniqueIdentifier, 2, SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), RequestOperation.UniqueID, null, null);
						break;
				}
			}
			else if (!SBStrUtils.__Global.StringIsEmpty(ErrorMsg))
			{
				// A non-zero status with a recorded message is reported with that message.
				tr.FailureResponse(RequestOperation.Operation, OperationStatus, ErrorMsg, RequestOperation.UniqueID, null);
			}
			else
			{
				// A non-zero status with no message, such as one set only by DoAfterVerify, goes
				// to BaseFailureResponse.
				tr.BaseFailureResponse(RequestOperation.Operation, OperationStatus, RequestOperation.UniqueID);
			}
			
		}

		/// <summary>
		/// Hashes Data either in one request or across several requests linked by a correlation
		/// value. A request with InitIndicator creates and saves a hasher under a new correlation
		/// value. Later requests pass that value to add more data. A request with FinalIndicator
		/// finishes the hash, returns the digest and removes the saved entry.
		/// </summary>
		protected internal override void DoHash(TElKMIPHashRequest RequestOperation, ref int OperationStatus)
		{
			TElKMIPBuiltInServer tr = this;
			int AlgorithmToUse;
			string ErrorMsg;
			byte[] CorrelationValue, HashValue = null;
			TElHashFunction Hasher = null;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoHash", "Execution of the request to perform a hash operation on the data provided");
				SBKMIPAttributes.__Global.DumperKMIPCryptographicParameters(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoHash", RequestOperation.CryptographicParameters);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoHash", "Data:");
				
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoHash", RequestOperation.Data, 0, RequestOperation.Data == null ? 0 : RequestOperation.Data.Length);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoHash", "Correlation Value:");
				
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoHash", RequestOperation.CorrelationValue, 0, RequestOperation.CorrelationValue == null ? 0 : RequestOperation.CorrelationValue.Length);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoHash", "Init Indicator: " + SBUtils.__Global.SBBoolToStr(RequestOperation.InitIndicator));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoHash", "Final Indicator: " + SBUtils.__Global.SBBoolToStr(RequestOperation.FinalIndicator));
			}
			// 32767 means no algorithm was chosen. It stays so when a saved hash is continued, so
			// DoBeforeHash then receives 32767.
			AlgorithmToUse = 32767;
			OperationStatus = 0;
			// Refuses with code 4 an Init request that already carries a correlation value, and a
			// Final request that carries none. For example, Init with a 4-byte value fails, and so
			// does Final with an empty value, so a one-shot request must leave FinalIndicator
			// false.
			if (((RequestOperation.CorrelationValue != null) && (RequestOperation.CorrelationValue.Length > 0)) && (RequestOperation.InitIndicator) 
				|| (((RequestOperation.CorrelationValue == null) || (RequestOperation.CorrelationValue.Length == 0)) && (RequestOperation.FinalIndicator)))
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 4, "Incorrect parameters", RequestOperation.UniqueID, null);
				return;
			}
			CorrelationValue = RequestOperation.CorrelationValue;
			if ((CorrelationValue != null) && (CorrelationValue.Length > 0))
			{
				// When a saved hash is continued, the lookup uses the event handler if one is
				// assigned, and FSavingHashList otherwise.
				if (FOnGetSavingHashHashFunc != null)
					FOnGetSavingHashHashFunc(CorrelationValue, ref Hasher);
				else
					Hasher = FSavingHashList.GetHashFuncByCorrelationValue(CorrelationValue);
				if (Hasher == null)
				{
					// An unknown correlation value fails the request with code 1.
					OperationStatus = FailureResponse(RequestOperation.Operation, 1, "No outstanding operation with the specified Correlation Value exists", RequestOperation.UniqueID, null);
					return;
				}
			}
			else
			{
				if (RequestOperation.InitIndicator)
					CorrelationValue = tr.GenerateCorrelationValue();
				// The KMIP hash algorithm must lie between 1 and 13 and map to a known algorithm.
				// Anything else fails with code 7.
				if ((RequestOperation.CryptographicParameters != null) 
					&& (RequestOperation.CryptographicParameters.HashAlgorithm >= 1)
					&& (RequestOperation.CryptographicParameters.HashAlgorithm <= 13))
				{
					AlgorithmToUse = SBKMIPCommon.__Global.HashAlgorithmFromKMIP(RequestOperation.CryptographicParameters.HashAlgorithm);
					if (AlgorithmToUse != 32767)
						Hasher = new TElHashFunction(AlgorithmToUse, (TElCustomCryptoProvider)null);
					else
					{
						OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Illegal hash algorithm", RequestOperation.UniqueID, null);
						return;
					}
				}
				else
				{
					OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Illegal hash algorithm", RequestOperation.UniqueID, null);
					return;
				}
			}
			bool Rejected;
			Rejected = false;
			// The hook may replace the correlation value, and the saved hasher is registered under
			// the replaced value.
			tr.DoBeforeHash(AlgorithmToUse, ref CorrelationValue, ref Rejected);
			if (Rejected)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Rejected by user", RequestOperation.UniqueID, null);
				return;
			}
			ErrorMsg = "";
			try
			{
				try
				{
					if (RequestOperation.InitIndicator)
					{
						// The hasher is registered before any data is added, so the request that
						// continues the hash finds it under this correlation value.
						if (FOnNewSavingHash != null)
							FOnNewSavingHash(CorrelationValue, Hasher);
						else
							FSavingHashList.Add(CorrelationValue, Hasher);
					}
					// With no correlation value, the data is hashed and finished at once. With
					// one, the data is only added and the digest stays pending. Empty Data sets
					// HashValue to an empty array.
					if ((RequestOperation.Data != null) && (RequestOperation.Data.Length > 0))
					{
						if ((CorrelationValue == null) || (CorrelationValue.Length == 0))
						{
							Hasher.Update(RequestOperation.Data, 0, RequestOperation.Data == null ? 0 : RequestOperation.Data.Length);
							HashValue = Hasher.Finish();
						}
						else
							Hasher.Update(RequestOperation.Data, 0, RequestOperation.Data == null ? 0 : RequestOperation.Data.Length);
					}
					else
						HashValue = SBUtils.__Global.EmptyArray();
					if (RequestOperation.FinalIndicator)
					{
						// Finishing replaces any earlier HashValue and then removes the saved
						// entry through the event handler or the list.
						HashValue = Hasher.Finish();
						if (FOnRemoveSavingHash != null)
							FOnRemoveSavingHash(CorrelationValue);
						else
							FSavingHashList.RemoveByCorrelationValue(CorrelationValue);
					}
				}
				catch (Exception E)
				{
					// Any exception during saving, updating or finishing becomes status 10 with
					// the exception message.
					OperationStatus = 10;
					ErrorMsg = E.Message;
				}
			}
			finally
			{
				// Only a one-shot hasher is freed here. A saved hasher stays registered for later
				// requests.
				if ((CorrelationValue == null) || (CorrelationValue.Length == 0))
				{
					object inrVar3 = Hasher;
					SBUtils.__Global.FreeAndNil(ref inrVar3);
					Hasher = (TElHashFunction)inrVar3;
				}
			}
			// DoAfterHash may change the correlation value, the hash value and the status before
			// the response is chosen.
			tr.DoAfterHash(ref CorrelationValue, ref HashValue, ref OperationStatus);
			if (OperationStatus == 0)
			{
				// The digest is returned for one-shot and final requests. Otherwise an empty hash
				// is returned together with the correlation value, which the client needs to
				// continue.
				if ((CorrelationValue == null) || (CorrelationValue.Length == 0) || (RequestOperation.FinalIndicator))
					tr.Hash(0, HashValue, SBUtils.__Global.EmptyArray(), RequestOperation.UniqueID, null, null);
				else
					tr.Hash(0, SBUtils.__Global.EmptyArray(), CorrelationValue, RequestOperation.UniqueID, null, null);
			}
			else if (!SBStrUtils.__Global.StringIsEmpty(ErrorMsg))
			{
				// A non-zero status with a recorded message is reported with that message.
				tr.FailureResponse(RequestOperation.Operation, OperationStatus, ErrorMsg, RequestOperation.UniqueID, null);
			}
			else
			{
				// A non-zero status with no message, such as one set only by DoAfterHash, goes to
				// BaseFailureResponse.
				tr.BaseFailureResponse(RequestOperation.Operation, OperationStatus, RequestOperation.UniqueID);
			}
			
		}
		
	}
}
