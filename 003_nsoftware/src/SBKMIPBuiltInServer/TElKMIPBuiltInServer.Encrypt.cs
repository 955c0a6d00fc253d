/*
 * Handles a KMIP Encrypt request against a stored managed object, either in one shot or as a
 * multi-part sequence tied together by a correlation value. It validates the object (identifier,
 * archive flag, state, process dates, usage mask), then either resumes a saved crypto and IV for a
 * correlation value or builds a new symmetric or RSA crypto from merged request and stored
 * cryptographic parameters. The before-encrypt hook runs next, then the encryption itself, then
 * the after-encrypt hook, and finally a success or failure response is sent. Multi-part state
 * lives in FSavingEncryptList unless the FOnNewSavingEncrypt, FOnGetSaving…,
 * FOnModifySavingEncrypt and FOnRemoveSavingEncrypt handlers are assigned, in which case they
 * replace the list.
 */
using System;
using SBKMIPServer;
using SBKMIPOperations;
using SBKMIPAttributes;
using SBSymmetricCrypto;
using SBPublicKeyCrypto;
using SBCustomCrypto;
using SBDumper;
namespace SBKMIPBuiltInServer
{
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{
		/// <summary>
		/// Early validation failures return right away with OperationStatus set to
		/// FailureResponse's result; later failures only set OperationStatus and StatusMessage, and
		/// the response is sent once at the end.
		/// </summary>
		protected internal override void DoEncrypt(TElKMIPEncryptRequest RequestOperation, ref int OperationStatus)
		{
			int IDIndex = 0;
			int ObjectState = 0;
			short CurrentObjectType = 0;
			bool HasEntry = false;
			string UID = "";
			bool ObjectArchived = false;
			byte[] TempData;
			int ObjectType;
			int BlockLength;
			int KeyLength;
			TElKMIPAttribute CPAttr;
			string StatusMessage = "";
			int BlockCipherMode = 0;
			
			int TagLength = 0;
			int PaddingMethod = 0;
			bool RandomIV = false;
			bool RandomIVSet;
			byte[] Data = null;
			byte[] TempCrV;
			byte[] TempIVCtrNonce;
			byte[] OutBuffer = null;
			int OutSize = 0;
			DateTime StartDate;
			DateTime StopDate;
			int CryptoParams;
			TElCustomCrypto CurrentCrypto = null;
			int CurrentAlgorithm;

			TElSymmetricCryptoFactory Factory;
			object TempObject;

			// Diagnostic logging runs only when a dumper exists and its level is not none; the
			// request payload is written at trace level, and the other fields at debug level.
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", "Execution of the request to perform an encryption operation on the provided data using a Managed Cryptographic Object as the key for the encryption operation");
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
				SBKMIPAttributes.__Global.DumperKMIPCryptographicParameters(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", RequestOperation.CryptographicParameters);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", "Data:");
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", RequestOperation.Data, 0, (RequestOperation.Data !=  null ? RequestOperation.Data.Length : 0));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", "IV/Counter/Nonce:");
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", RequestOperation.IVCounterNonce, 0, (RequestOperation.IVCounterNonce !=  null ? RequestOperation.IVCounterNonce.Length : 0));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", "Correlation Value:");
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", RequestOperation.CorrelationValue, 0, (RequestOperation.CorrelationValue !=  null ? RequestOperation.CorrelationValue.Length : 0));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", "Init Indicator: " + SBUtils.__Global.SBBoolToStr(RequestOperation.InitIndicator));
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoEncrypt", "Final Indicator: " + SBUtils.__Global.SBBoolToStr(RequestOperation.FinalIndicator));
			}
			OperationStatus = 0;
			
			StatusMessage = "";
			UID = RequestOperation.UniqueIdentifier;
			// An empty identifier falls back to the ID placeholder only when FCanUseIDPlaceholder
			// allows it, so a request can refer to an object produced earlier in the same batch.
			if (((UID == "")) && (this.FCanUseIDPlaceholder))
				UID = this.FIDPlaceholder;
			
			if (UID == "")
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 1, "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
				return;
			}
			
			// FindObject returns -1 when nothing matches, and it fills CurrentObjectType and
			// ObjectArchived, which the attribute lookups below use.
			IDIndex = this.FindObject(UID, ref CurrentObjectType, ref ObjectArchived);
			
			if (IDIndex == -(1))
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 1, "Object not found", RequestOperation.UniqueID, null);
				return;
			}
			
			if (ObjectArchived)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 13, "Object is archived", RequestOperation.UniqueID, null);
				return;
			}
			
			// Any failure while reading the state becomes 0, which then fails the Active check, so
			// an unreadable state rejects the request.
			try
			{
				ObjectState = this.GetObjectState(CurrentObjectType, IDIndex);
			}
			catch (Exception)
			{
				ObjectState = 0;
			}
			
			// Only a state value of exactly 2 is accepted here; every other value gets the "not in
			// Active state" failure.
			if (ObjectState != 2)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object is not in Active state", RequestOperation.UniqueID, null);
				return;
			}
			// An empty Process Start Date skips this check; a start date later than now rejects
			// the request.
			StartDate = this.GetDateTimeAttributeValue(CurrentObjectType, IDIndex, "Process Start Date", 0);
			if ((!SBDateUtils.__Global.IsEmptyDateTime(StartDate)) && (SBDateUtils.__Global.DateTimeAfter(StartDate, SBDateUtils.__Global.DateTimeNow())))
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object Process Start Date is less than current date", RequestOperation.UniqueID, null);
				return;
			}
			
			// This reads the "Protect Stop Date" attribute, and an empty date skips the check; a
			// stop date already in the past rejects the request.
			StopDate = this.GetDateTimeAttributeValue(CurrentObjectType, IDIndex, "Protect Stop Date", 0);
			if ((!SBDateUtils.__Global.IsEmptyDateTime(StopDate)) && (SBDateUtils.__Global.DateTimeAfter(SBDateUtils.__Global.DateTimeNow(), StopDate)))
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object Process Stop Date is greater than current date", RequestOperation.UniqueID, null);
				return;
			}
			
			// A missing or unreadable usage mask is treated as 0, so it fails the bit-4 test
			// below.
			try
			{
				CryptoParams = this.GetIntegerAttributeValue(CurrentObjectType, IDIndex, "Cryptographic Usage Mask", 0);
			}
			catch (Exception)
			{
				CryptoParams = 0;
			}
			// The mask must have the bit with value 4 set; for example, a mask of 12 passes and a
			// mask of 3 fails.
			if ((CryptoParams & 4) == 0)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for encryption", RequestOperation.UniqueID, null);
				return;
			}
			// An unreadable Object Type becomes 0, which later reaches the default branches and
			// fails as not usable for encryption.
			try
			{
				ObjectType = this.GetIntegerAttributeValue(CurrentObjectType, IDIndex, "Object Type", 0);
			}
			catch (Exception)
			{
				ObjectType = 0;
			}
			// Two combinations are rejected: a correlation value together with InitIndicator (a
			// sequence can't be started twice), and FinalIndicator with no correlation value
			// (there is no sequence to finish).
			if (((RequestOperation.CorrelationValue !=  null ? RequestOperation.CorrelationValue.Length : 0) > 0) && (RequestOperation.InitIndicator) || ((RequestOperation.CorrelationValue !=  null ? RequestOperation.CorrelationValue.Length : 0) == 0) && RequestOperation.FinalIndicator)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 4, "Incorrect parameters", RequestOperation.UniqueID, null);
				return;
			}
			
			// TempData stays empty unless an IV is generated below, and it is sent back as the IV
			// in the response, so a caller-supplied IV or a continued sequence returns no IV.
			TempData = SBUtils.__Global.EmptyArray();
			TempIVCtrNonce = SBUtils.__Global.EmptyArray();
			// A non-empty correlation value means this request continues a sequence: the crypto
			// and IV saved at init are reused, and the request's cryptographic parameters are
			// ignored.
			TempCrV = RequestOperation.CorrelationValue;
			if ((TempCrV !=  null ? TempCrV.Length : 0) > 0)
			{
				// An assigned handler replaces the built-in saved list completely; the same
				// either/or pattern repeats for every saved-state lookup, add, modify and remove
				// below.
				if (FOnGetSavingEncryptCrypto != null)
					FOnGetSavingEncryptCrypto(TempCrV, ref CurrentCrypto);
				else
					CurrentCrypto = this.FSavingEncryptList.GetCryptoByCorrelationValue(TempCrV);
				if (CurrentCrypto ==  null)
				{
					OperationStatus = FailureResponse(RequestOperation.Operation, 1, "No outstanding operation with the specified Correlation Value exists", RequestOperation.UniqueID, null);
					return;
				}
				if (FOnGetSavingEncryptIV != null)
					FOnGetSavingEncryptIV(TempCrV, ref TempIVCtrNonce);
				else
					TempIVCtrNonce = this.FSavingEncryptList.GetIVByCorrelationValue(TempCrV);
			}
			else
			{
				// Only an init request gets a fresh correlation value; a single-shot request keeps
				// TempCrV empty, and that emptiness later decides how the crypto is freed and how
				// the response is formed.
				if (RequestOperation.InitIndicator)
					TempCrV = this.GenerateCorrelationValue();
				RandomIVSet = false;
				// Request parameters take priority, and the stored attribute fills in only the
				// fields the request left at zero or below; RandomIV is taken from the attribute
				// only when the request did not explicitly set it.
				if (RequestOperation.CryptographicParameters != null)
				{
					BlockCipherMode = RequestOperation.CryptographicParameters.BlockCipherMode;
					TagLength = RequestOperation.CryptographicParameters.TagLength;
					PaddingMethod = RequestOperation.CryptographicParameters.PaddingMethod;
					RandomIVSet = RequestOperation.CryptographicParameters.IsSetRandomIV;
					if (RandomIVSet)
						RandomIV = RequestOperation.CryptographicParameters.RandomIV;
					// If the object has no stored Cryptographic Parameters, the request values are
					// used as they are.
					CPAttr = this.GetKMIPAttribute(CurrentObjectType, IDIndex, "Cryptographic Parameters", 0);
					if (CPAttr !=  null)
					{
						try
						{
							if (BlockCipherMode <= 0)
								BlockCipherMode = ((TElKMIPCryptographicParametersAttribute)(CPAttr)).BlockCipherMode;
							if (TagLength <= 0)
								TagLength = ((TElKMIPCryptographicParametersAttribute)(CPAttr)).TagLength;
							if (PaddingMethod <= 0)
								PaddingMethod = ((TElKMIPCryptographicParametersAttribute)(CPAttr)).PaddingMethod;
							if (!RandomIVSet)
								RandomIV = ((TElKMIPCryptographicParametersAttribute)(CPAttr)).RandomIV;
						}
						finally
						{
							// GetKMIPAttribute hands back an object that this method frees once
							// its fields have been copied.
							TempObject = CPAttr;
							SBUtils.__Global.FreeAndNil(ref TempObject);
							CPAttr = (TElKMIPAttribute)TempObject;
						}
					}
				}
				else
				{
					// With no parameters in the request, the stored attribute is required; without
					// it the request fails with the "not set" message.
					CPAttr = this.GetKMIPAttribute(CurrentObjectType, IDIndex, "Cryptographic Parameters", 0);
					if (CPAttr !=  null)
					{
						try
						{
							BlockCipherMode = ((TElKMIPCryptographicParametersAttribute)(CPAttr)).BlockCipherMode;
							TagLength = ((TElKMIPCryptographicParametersAttribute)(CPAttr)).TagLength;
							PaddingMethod = ((TElKMIPCryptographicParametersAttribute)(CPAttr)).PaddingMethod;
							RandomIV = ((TElKMIPCryptographicParametersAttribute)(CPAttr)).RandomIV;
						}
						finally
						{
							TempObject = CPAttr;
							SBUtils.__Global.FreeAndNil(ref TempObject);
							CPAttr = (TElKMIPAttribute)TempObject;
						}
					}
					else
					{
						OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Cryptographic parameters not set", RequestOperation.UniqueID, null);
						return;
					}
				}
				// This branch builds and configures the crypto; object type 2 takes the symmetric
				// path, while types 3 and 1 take RSA only when the Cryptographic Algorithm
				// attribute equals 4.
				switch (ObjectType)
				{
					case 2:
					{
						Factory = new TElSymmetricCryptoFactory();
						try
						{
							// The algorithm comes from the storage entry and the mode from the
							// KMIP block cipher mode; the padding is then converted from the KMIP
							// padding method, keeping the crypto's current padding as the
							// fallback.
							CurrentCrypto = Factory.CreateInstance(this.FStorage[IDIndex].Algorithm, SBKMIPCommon.__Global.SymmetricCryptoModeFromKMIP(BlockCipherMode));
							switch (((TElSymmetricCrypto)CurrentCrypto).Mode)
							{
								case TSBSymmetricCryptoMode.cmCCM:
								case TSBSymmetricCryptoMode.cmGCM:
								{
									// For CCM and GCM a request nonce is used only if present;
									// associated data is turned off, and the tag size comes from
									// the merged TagLength.
									if ((RequestOperation.IVCounterNonce !=  null ? RequestOperation.IVCounterNonce.Length : 0) > 0)
										((TElSymmetricCrypto)(CurrentCrypto)).Nonce = RequestOperation.IVCounterNonce;
									((TElSymmetricCrypto)(CurrentCrypto)).TagSize = TagLength;
									((TElSymmetricCrypto)(CurrentCrypto)).AssociatedData = false;
									// CCM is given the payload length before encrypting, and this
									// is set from the whole request data.
									if (((TElSymmetricCrypto)(CurrentCrypto)).Mode == TSBSymmetricCryptoMode.cmCCM)
										((TElSymmetricCrypto)(CurrentCrypto)).PayloadSize = (RequestOperation.Data !=  null ? RequestOperation.Data.Length : 0);
									break;
								}
								default:
								{
									// For other modes, a request IV is used when present;
									// otherwise an IV of the algorithm's default block length is
									// built, random if RandomIV is set, or all zeros otherwise
									// (for example 16 zero bytes for a 16-byte block).
									KeyLength = 0;
									BlockLength = 0;
									Factory.GetDefaultKeyAndBlockLengths(this.FStorage[IDIndex].Algorithm, ref KeyLength, ref BlockLength);
									if ((RequestOperation.IVCounterNonce !=  null ? RequestOperation.IVCounterNonce.Length : 0) > 0)
										TempIVCtrNonce = RequestOperation.IVCounterNonce;
									else
									{
										SBUtils.__Global.SetLength(ref TempData, BlockLength);
										if (RandomIV)
											SBRandom.__Global.SBRndGenerate(TempData, 0, BlockLength);
										else
											SBBufferUtils.__Global.FillChar(TempData, BlockLength, 0, 0);
										TempIVCtrNonce = TempData;
									}
									break;
								}
							}
							((TElSymmetricCrypto)(CurrentCrypto)).Padding = SBKMIPCommon.__Global.SymmetricCipherPaddingFromKMIP(PaddingMethod, ((TElSymmetricCrypto)(CurrentCrypto)).Padding);
						}
						catch (Exception E)
						{
							// Any failure while creating or configuring the symmetric crypto, such
							// as an unsupported algorithm or mode combination, fails the request
							// with the exception text.
							OperationStatus = FailureResponse(RequestOperation.Operation, 10, E.Message, RequestOperation.UniqueID, null);
							return;
						}
						finally
						{
							// The factory is needed only to create the crypto and look up the
							// lengths, so it is freed on every path, including the early return in
							// the catch.
							TempObject = Factory;
							SBUtils.__Global.FreeAndNil(ref TempObject);
							Factory = (TElSymmetricCryptoFactory)TempObject;
						}
						break;
					}
					case 3:
					{
						try
						{
							CurrentAlgorithm = this.GetIntegerAttributeValue(CurrentObjectType, IDIndex, "Cryptographic Algorithm", 0);
						}
						catch (Exception)
						{
							CurrentAlgorithm = 0;
						}
						// Any algorithm value other than 4 is rejected, including the 0 produced
						// by a failed read.
						if (CurrentAlgorithm != 4)
						{
							OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for encryption", RequestOperation.UniqueID, null);
							return;
						}
						CurrentCrypto = new TElRSAPublicKeyCrypto();
						break;
					}
					// Object type 1 follows the same algorithm check as type 3 but, further down,
					// takes its key material from the storage entry's KeyMaterial property without
					// a type check.
					case 1:
					{
						try
						{
							CurrentAlgorithm = this.GetIntegerAttributeValue(CurrentObjectType, IDIndex, "Cryptographic Algorithm", 0);
						}
						catch (Exception)
						{
							CurrentAlgorithm = 0;
						}
						if (CurrentAlgorithm != 4)
						{
							OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for encryption", RequestOperation.UniqueID, null);
							return;
						}
						CurrentCrypto = new TElRSAPublicKeyCrypto();
						break;
					}
					default:
					{
						OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for encryption", RequestOperation.UniqueID, null);
						return;
					}
				}
			}
			// The before-encrypt hook gets the correlation value by reference and can veto the
			// operation by setting HasEntry to true, which sends a rejection.
			HasEntry = false;
			DoBeforeEncrypt(UID, ref TempCrV, ref HasEntry);
			if (HasEntry)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Rejected by user", RequestOperation.UniqueID, null);
				return;
			}
			try
			{
				switch (ObjectType)
				{
					case 2:
					{
						// The storage entry has to really be symmetric key material; otherwise the
						// status is set and no encryption is attempted.
						if (((object)FStorage[IDIndex]) is TElSymmetricKeyMaterial)
						{
							try
							{
								((TElSymmetricCrypto)(CurrentCrypto)).KeyMaterial = ((TElSymmetricKeyMaterial)((object)FStorage[IDIndex]));
								// A non-empty IV, either saved or newly built, overrides the key
								// material's IV; the CCM/GCM path leaves TempIVCtrNonce empty and
								// uses Nonce instead.
								if ((TempIVCtrNonce !=  null ? TempIVCtrNonce.Length : 0) > 0)
									((TElSymmetricCrypto)(CurrentCrypto)).KeyMaterial.IV = TempIVCtrNonce;
								if (RequestOperation.InitIndicator)
								{
									// Multi-part CCM is refused because CCM needs the full payload
									// length when it starts.
									if (((TElSymmetricCrypto)(CurrentCrypto)).Mode == TSBSymmetricCryptoMode.cmCCM)
									{
										OperationStatus = 8;
										StatusMessage = "Multi-part encryption in CCM mode not supported";
									}
									else
									{

										// At init the crypto and IV are saved under the new
										// correlation value before encryption is initialized, so
										// later requests carrying that value can find them.
										if (FOnNewSavingEncrypt != null)
											FOnNewSavingEncrypt(TempCrV, TempIVCtrNonce, CurrentCrypto);
										else
											this.FSavingEncryptList.Add(TempCrV, TempIVCtrNonce, CurrentCrypto);
										((TElSymmetricCrypto)(CurrentCrypto)).InitializeEncryption();
									}
								}
								if (OperationStatus == 0)
								{
									if ((RequestOperation.Data !=  null ? RequestOperation.Data.Length : 0) > 0)
									{
										// An empty correlation value means single-shot Encrypt;
										// otherwise EncryptUpdate is used, and its output is
										// passed to ModifyData (or the modify handler) under the
										// correlation value.
										if ((TempCrV !=  null ? TempCrV.Length : 0) == 0)
										{
											// The first call passes OutSize 0 and an unsized
											// buffer only to learn the output size; Data is sized
											// from that and filled by the second call, then
											// trimmed to the size actually written.
											OutSize = 0;
											((TElSymmetricCrypto)(CurrentCrypto)).Encrypt(RequestOperation.Data, 0, (RequestOperation.Data !=  null ? RequestOperation.Data.Length : 0), ref OutBuffer, 0, ref OutSize);
											SBUtils.__Global.SetLength(ref Data, OutSize);
											((TElSymmetricCrypto)(CurrentCrypto)).Encrypt(RequestOperation.Data, 0, (RequestOperation.Data !=  null ? RequestOperation.Data.Length : 0), ref Data, 0, ref OutSize);
											if (OutSize > 0)
												SBUtils.__Global.SetLength(ref Data, OutSize);
											else
												SBUtils.__Global.SetLength(ref Data, 0);
										}
										else
										{
											OutSize = 0;
											((TElSymmetricCrypto)(CurrentCrypto)).EncryptUpdate(RequestOperation.Data, 0, (RequestOperation.Data !=  null ? RequestOperation.Data.Length : 0), ref OutBuffer, 0, ref OutSize);
											SBUtils.__Global.SetLength(ref Data, OutSize);
											((TElSymmetricCrypto)(CurrentCrypto)).EncryptUpdate(RequestOperation.Data, 0, (RequestOperation.Data !=  null ? RequestOperation.Data.Length : 0), ref Data, 0, ref OutSize);
											SBUtils.__Global.SetLength(ref Data, OutSize);
											if (FOnModifySavingEncrypt != null)
												FOnModifySavingEncrypt(TempCrV, Data);
											else
												this.FSavingEncryptList.ModifyData(TempCrV, Data);
										}
									}
									else
										Data = SBUtils.__Global.EmptyArray();
									// On the final request, any output from FinalizeEncryption is
									// appended after the data saved for the correlation value;
									// with no final output, the saved data is returned as it is
									// (cloned when it comes from the list).
									if (RequestOperation.FinalIndicator)
									{
										// FinalizeEncryption uses the same two-call sizing as
										// Encrypt: the first call only reports OutSize.
										OutSize = 0;
										((TElSymmetricCrypto)(CurrentCrypto)).FinalizeEncryption(ref OutBuffer, 0, ref OutSize);
										if (OutSize > 0)
										{
											SBUtils.__Global.SetLength(ref Data, OutSize);
											((TElSymmetricCrypto)(CurrentCrypto)).FinalizeEncryption(ref Data, 0, ref OutSize);
											SBUtils.__Global.SetLength(ref Data, OutSize);
											if (FOnGetSavingEncryptData != null)
											{
												FOnGetSavingEncryptData(TempCrV, ref OutBuffer);
												Data = SBBufferUtils.__Global.SBConcatArrays(OutBuffer, Data);
											}
											else
												Data = SBBufferUtils.__Global.SBConcatArrays(this.FSavingEncryptList.GetDataByCorrelationValue(TempCrV), Data);
										}
										else
											if (FOnGetSavingEncryptData != null)
												FOnGetSavingEncryptData(TempCrV, ref Data);
											else
												Data = SBBufferUtils.__Global.CloneArray(this.FSavingEncryptList.GetDataByCorrelationValue(TempCrV));
										// The sequence's saved entry is removed only on the final
										// request; after that, the correlation value no longer
										// resolves.
										if (FOnRemoveSavingEncrypt != null)
											FOnRemoveSavingEncrypt(TempCrV);
										else
											this.FSavingEncryptList.RemoveByCorrelationValue(TempCrV);
									}
								}
							}
							catch (Exception E)
							{
								// Encryption failures become status 10 with the exception text
								// rather than propagating, so the after-encrypt hook and the
								// response below still run.
								OperationStatus = 10;
								StatusMessage = E.Message;
							}
						}
						else
						{
							OperationStatus = 10;
							StatusMessage = "Object type does not match type of cryptographic object provided";
						}
						break;
					}
					case 3:
					{
						if (((object)FStorage[IDIndex]) is TElPublicKeyMaterial)
						{
							// Public-key encryption is single-shot only; an init request gets
							// status 8 and no encryption is done.
							if (!RequestOperation.InitIndicator)
							{
								try
								{
									((TElRSAPublicKeyCrypto)(CurrentCrypto)).KeyMaterial = ((TElPublicKeyMaterial)((object)FStorage[IDIndex]));
									// Data is still null here, so the first Encrypt call only
									// reports the needed size, and the second call fills the array
									// allocated from it.
									OutSize = 0;
									((TElRSAPublicKeyCrypto)(CurrentCrypto)).Encrypt(RequestOperation.Data, 0, (RequestOperation.Data !=  null ? RequestOperation.Data.Length : 0), ref Data, 0, ref OutSize);
									SBUtils.__Global.SetLength(ref Data, OutSize);
									((TElRSAPublicKeyCrypto)(CurrentCrypto)).Encrypt(RequestOperation.Data, 0, (RequestOperation.Data !=  null ? RequestOperation.Data.Length : 0), ref Data, 0, ref OutSize);
									SBUtils.__Global.SetLength(ref Data, OutSize);
								}
								catch (Exception E)
								{
									OperationStatus = 10;
									StatusMessage = E.Message;
								}
							}
							else
							{
								OperationStatus = 8;
								StatusMessage = "Multi-part encryption with public key not supported";
							}
						}
						else
						{
							OperationStatus = 10;
							StatusMessage = "Object type does not match type of cryptographic object provided";
						}
						break;
					}
					case 1:
					{
						if (!RequestOperation.InitIndicator)
						{
							try
							{
								((TElRSAPublicKeyCrypto)(CurrentCrypto)).KeyMaterial = FStorage[IDIndex].KeyMaterial;
								OutSize = 0;
								((TElRSAPublicKeyCrypto)(CurrentCrypto)).Encrypt(RequestOperation.Data, 0, (RequestOperation.Data !=  null ? RequestOperation.Data.Length : 0), ref Data, 0, ref OutSize);
								SBUtils.__Global.SetLength(ref Data, OutSize);
								((TElRSAPublicKeyCrypto)(CurrentCrypto)).Encrypt(RequestOperation.Data, 0, (RequestOperation.Data !=  null ? RequestOperation.Data.Length : 0), ref Data, 0, ref OutSize);
								SBUtils.__Global.SetLength(ref Data, OutSize);
							}
							catch (Exception E)
							{
								OperationStatus = 10;
								StatusMessage = E.Message;
							}
						}
						else
						{
							OperationStatus = 8;
							StatusMessage = "Multi-part encryption with public key not supported";
						}
						break;
					}
					default:
					{
						OperationStatus = 12;
						StatusMessage = "Object specified is not able to be used for encryption";
						break;
					}
				}
			}
			finally
			{
				// A single-shot crypto is freed here; when there is a correlation value it stays
				// allocated, because the saved list or the handlers still refer to it for later
				// requests.
				if ((TempCrV !=  null ? TempCrV.Length : 0) == 0)
				{
					TempObject = CurrentCrypto;
					SBUtils.__Global.FreeAndNil(ref TempObject);
					CurrentCrypto = (TElCustomCrypto)TempObject;
				}
			}

			// The after-encrypt hook can replace the output data and change the status before the
			// response is chosen.
			DoAfterEncrypt(UID, ref TempCrV, ref Data, ref OperationStatus);
			if (OperationStatus == 0)
			{
				// Ciphertext goes back only for single-shot or final requests, with an empty
				// correlation value; intermediate init and update requests return empty data and
				// the correlation value, so the client can keep the sequence going.
				if (((TempCrV !=  null ? TempCrV.Length : 0) == 0) || RequestOperation.FinalIndicator)
					this.Encrypt(0, UID, Data, TempData, SBUtils.__Global.EmptyArray(), RequestOperation.UniqueID, null, null);
				else
					this.Encrypt(0, UID, SBUtils.__Global.EmptyArray(), TempData, TempCrV, RequestOperation.UniqueID, null, null);
			}
			else
			{
				// A status set together with a message is reported with that message; a status
				// with no message (such as a nonzero status set only by the after-encrypt hook)
				// uses the base failure response.
				if (!SBStrUtils.__Global.StringIsEmpty(StatusMessage))
					this.FailureResponse(RequestOperation.Operation, OperationStatus, StatusMessage, RequestOperation.UniqueID, null);
				else
					this.BaseFailureResponse(RequestOperation.Operation, OperationStatus, RequestOperation.UniqueID);
			}
		}

	}



}
