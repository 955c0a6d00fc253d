/*
 * Serves a KMIP Decrypt request on the built-in server. It first finds the target object, falling
 * back to the ID placeholder when allowed, and checks that the object is not archived, is in an
 * accepted state and carries the decryption usage bit. It then either resumes a saved multi-part
 * operation through the correlation value or builds a new crypto object from the object type and
 * the cryptographic parameters. The data is decrypted in one shot or as init/update/final steps.
 * Multi-part state (crypto object, IV, plaintext gathered so far) lives in FSavingEncryptList, or
 * in the FOn…SavingEncrypt handlers whenever those are assigned. DoBeforeDecrypt can veto the call
 * and DoAfterDecrypt can change the output and status before the response is sent.
 */
using System;

using SBDumper;
using SBKMIPServer;
using SBKMIPOperations;
using SBKMIPAttributes;
using SBSymmetricCrypto;
using SBPublicKeyCrypto;
using SBCustomCrypto;

namespace SBKMIPBuiltInServer
{
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{
		/// <summary>
		/// OperationStatus ends as 0 on success. The early checks assign it the value returned by
		/// FailureResponse and return at once. The later decryption steps only record a status and
		/// message here, and the reply for them is built at the end.
		/// </summary>
		protected internal override void DoDecrypt(TElKMIPDecryptRequest RequestOperation, ref int OperationStatus)
		{
			int objectIndex;
			int objectState;
			int objectType;
			int usageMask;
			int cryptoAlgorithm;
			int outSize;
			int blockCipherMode;
			int tagLength;
			int paddingMethod;
			int keyLength;
			int blockLength;
			string uniqueIdentifier;
			string errorMessage;
			// storageKind and archived are outputs of FindObject, which also uses them to locate
			// the object in storage.
			short storageKind = (short)0;
			bool archived = false;
			bool rejected;
			byte[] tempBuffer = null;
			byte[] correlationValue;
			byte[] iv;
			byte[] outputData = null;
			TElKMIPAttribute cryptoParamsAttr;
			TElSymmetricCryptoFactory cryptoFactory;
			TElCustomCrypto crypto = null;
			// Scratch object reference, needed because FreeAndNil takes its argument by ref as an
			// object.
			object freed;
			// Logging only: the request fields are dumped when a dumper is active, and nothing
			// here changes the result.
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				TElDumper dumper = SBDumper.__Global.Dumper();
				dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDecrypt", "Execution of the request to perform a decryption operation on the provided data using a Managed Cryptographic Object as the key for the decryption operation");
				dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDecrypt", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
				SBKMIPAttributes.__Global.DumperKMIPCryptographicParameters(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDecrypt", RequestOperation.CryptographicParameters);
				dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDecrypt", "Data:");
				byte[] data = RequestOperation.Data;
				dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDecrypt", data, 0, data == null ? 0 : data.Length);
				dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDecrypt", "IV/Counter/Nonce:");
				byte[] ivCounterNonce = RequestOperation.IVCounterNonce;
				dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDecrypt", ivCounterNonce, 0, ivCounterNonce == null ? 0 : ivCounterNonce.Length);
				dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDecrypt", "Correlation Value:");
				byte[] requestCorrelation = RequestOperation.CorrelationValue;
				dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDecrypt", requestCorrelation, 0, requestCorrelation == null ? 0 : requestCorrelation.Length);
				dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDecrypt", "Init Indicator: " + SBUtils.__Global.SBBoolToStr(RequestOperation.InitIndicator));
				dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDecrypt", "Final Indicator: " + SBUtils.__Global.SBBoolToStr(RequestOperation.FinalIndicator));
			}
			OperationStatus = 0;
			errorMessage = "";
			uniqueIdentifier = RequestOperation.UniqueIdentifier;
			// An empty identifier is replaced by FIDPlaceholder only when FCanUseIDPlaceholder is
			// set; if it is still empty afterwards the request fails.
			if (uniqueIdentifier == "" && FCanUseIDPlaceholder)
			{
				uniqueIdentifier = FIDPlaceholder;
			}
			if (uniqueIdentifier == "")
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 1, "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
				return;
			}
			// FindObject returns -1 for an unknown identifier and also reports whether the object
			// is archived.
			objectIndex = FindObject(uniqueIdentifier, ref storageKind, ref archived);
			if (objectIndex == -1)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 1, "Object not found", RequestOperation.UniqueID, null);
				return;
			}
			if (archived)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 13, "Object is archived", RequestOperation.UniqueID, null);
				return;
			}
			// A failed state lookup is treated as state 0, which the check below then rejects.
			try
			{
				objectState = GetObjectState(storageKind, objectIndex);
			}
			catch (Exception)
			{
				objectState = 0;
			}
			// Only the states 2, 3 and 4 allow decryption; every other value, including 0 from a
			// failed lookup, ends the request.
			if (objectState != 2 && objectState != 3 && objectState != 4)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object state is not suitable for performing the operation", RequestOperation.UniqueID, null);
				return;
			}
			try
			{
				// A missing or unreadable usage mask becomes 0, which fails the bit test below.
				usageMask = GetIntegerAttributeValue(storageKind, objectIndex, "Cryptographic Usage Mask", 0);
			}
			catch (Exception)
			{
				usageMask = 0;
			}
			// Bit 8 of the usage mask must be set; for example a mask of 12 passes and a mask of 4
			// fails.
			if ((usageMask & 8) == 0)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for decryption", RequestOperation.UniqueID, null);
				return;
			}
			try
			{
				// On failure objectType becomes 0, which reaches the default branches of both
				// switches and is refused there.
				objectType = GetIntegerAttributeValue(storageKind, objectIndex, "Object Type", 0);
			}
			catch (Exception)
			{
				objectType = 0;
			}
			byte[] requestCorrelationValue = RequestOperation.CorrelationValue;
			int requestCorrelationLength = requestCorrelationValue == null ? 0 : requestCorrelationValue.Length;
			bool incorrectParameters;
			// A correlation value together with InitIndicator is invalid, and FinalIndicator
			// without a correlation value is invalid. A valid multi-part run is: init with no
			// correlation value, then updates carrying the returned value, then a final request
			// carrying it. A one-shot call sets neither flag.
			if (requestCorrelationLength > 0 && RequestOperation.InitIndicator)
			{
				incorrectParameters = true;
			}
			else
			{
				incorrectParameters = requestCorrelationLength == 0 && RequestOperation.FinalIndicator;
			}
			if (incorrectParameters)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 4, "Incorrect parameters", RequestOperation.UniqueID, null);
				return;
			}
			// The IV starts empty; only the paths below that need one fill it.
			iv = SBUtils.__Global.EmptyArray();
			correlationValue = RequestOperation.CorrelationValue;
			// Continuation of a multi-part operation: the crypto object and IV saved at init time
			// are reused, so any cryptographic parameters in this request are not looked at.
			if ((correlationValue == null ? 0 : correlationValue.Length) > 0)
			{
				if (FOnGetSavingEncryptCrypto == null)
				{
					crypto = FSavingEncryptList.GetCryptoByCorrelationValue(correlationValue);
				}
				else
				{
					FOnGetSavingEncryptCrypto(correlationValue, ref crypto);
				}
				// crypto stays null when no saved entry matches, so a stale or unknown correlation
				// value fails here.
				if (crypto == null)
				{
					OperationStatus = FailureResponse(RequestOperation.Operation, 1, "No outstanding operation with the specified Correlation Value exists", RequestOperation.UniqueID, null);
					return;
				}
				if (FOnGetSavingEncryptIV == null)
				{
					iv = FSavingEncryptList.GetIVByCorrelationValue(correlationValue);
				}
				else
				{
					FOnGetSavingEncryptIV(correlationValue, ref iv);
				}
			}
			else
			{
				// Init creates a new correlation value. It becomes the key under which the crypto
				// object is saved and is returned to the client for later parts.
				if (RequestOperation.InitIndicator)
				{
					correlationValue = GenerateCorrelationValue();
				}
				// With no parameters in the request, the object's own Cryptographic Parameters
				// attribute is required; without it the request fails.
				if (RequestOperation.CryptographicParameters == null)
				{
					cryptoParamsAttr = GetKMIPAttribute(storageKind, objectIndex, "Cryptographic Parameters", 0);
					if (cryptoParamsAttr != null)
					{
						try
						{
							blockCipherMode = (cryptoParamsAttr as TElKMIPCryptographicParametersAttribute).BlockCipherMode;
							tagLength = (cryptoParamsAttr as TElKMIPCryptographicParametersAttribute).TagLength;
							paddingMethod = (cryptoParamsAttr as TElKMIPCryptographicParametersAttribute).PaddingMethod;
						}
						finally
						{
							// The attribute returned by GetKMIPAttribute is freed here once its
							// three values have been copied out.
							freed = cryptoParamsAttr;
							SBUtils.__Global.FreeAndNil(ref freed);
							cryptoParamsAttr = (TElKMIPAttribute)freed;
						}
					}
					else
					{
						OperationStatus = FailureResponse(RequestOperation.Operation, 7, "Cryptographic parameters not set", RequestOperation.UniqueID, null);
						return;
					}
				}
				else
				{
					// Request values take priority. Any of them that is zero or negative is filled
					// from the object's attribute when one exists; otherwise the request values
					// are kept as they are.
					blockCipherMode = RequestOperation.CryptographicParameters.BlockCipherMode;
					tagLength = RequestOperation.CryptographicParameters.TagLength;
					paddingMethod = RequestOperation.CryptographicParameters.PaddingMethod;
					cryptoParamsAttr = GetKMIPAttribute(storageKind, objectIndex, "Cryptographic Parameters", 0);
					if (cryptoParamsAttr != null)
					{
						try
						{
							if (blockCipherMode <= 0)
							{
								blockCipherMode = (cryptoParamsAttr as TElKMIPCryptographicParametersAttribute).BlockCipherMode;
							}
							if (tagLength <= 0)
							{
								tagLength = (cryptoParamsAttr as TElKMIPCryptographicParametersAttribute).TagLength;
							}
							if (paddingMethod <= 0)
							{
								paddingMethod = (cryptoParamsAttr as TElKMIPCryptographicParametersAttribute).PaddingMethod;
							}
						}
						finally
						{
							freed = cryptoParamsAttr;
							SBUtils.__Global.FreeAndNil(ref freed);
							cryptoParamsAttr = (TElKMIPAttribute)freed;
						}
					}
				}
				// The object type decides which crypto object is built. Only types 2, 4 and 1 can
				// decrypt.
				switch (objectType)
				{
					case 2:
					{
						cryptoFactory = new TElSymmetricCryptoFactory();
						try
						{
							try
							{
								// The algorithm comes from the stored object and the mode from the
								// KMIP block cipher mode after conversion.
								crypto = cryptoFactory.CreateInstance(FStorage[objectIndex].Algorithm, SBKMIPCommon.__Global.SymmetricCryptoModeFromKMIP(blockCipherMode));
								TSBSymmetricCryptoMode mode = (crypto as TElSymmetricCrypto).Mode;
								// For CCM and GCM the request nonce is used only when non-empty,
								// and the tag size comes from tagLength. CCM also needs the
								// plaintext size in advance: data length minus tag length, for
								// example 48 bytes of data with a 16-byte tag gives a payload of
								// 32.
								if (mode == TSBSymmetricCryptoMode.cmCCM || mode == TSBSymmetricCryptoMode.cmGCM)
								{
									byte[] nonce = RequestOperation.IVCounterNonce;
									if ((nonce == null ? 0 : nonce.Length) > 0)
									{
										(crypto as TElSymmetricCrypto).Nonce = RequestOperation.IVCounterNonce;
									}
									(crypto as TElSymmetricCrypto).TagSize = tagLength;
									(crypto as TElSymmetricCrypto).AssociatedData = false;
									if ((crypto as TElSymmetricCrypto).Mode == TSBSymmetricCryptoMode.cmCCM)
									{
										byte[] payload = RequestOperation.Data;
										(crypto as TElSymmetricCrypto).PayloadSize = (payload == null ? 0 : payload.Length) - tagLength;
									}
								}
								else
								{
									// For other modes the request IV is used if present. If not, a
									// zero IV of the algorithm's default block length is made, for
									// example 16 zero bytes for a 16-byte block. keyLength is only
									// an out value of the lookup.
									keyLength = 0;
									blockLength = 0;
									cryptoFactory.GetDefaultKeyAndBlockLengths(FStorage[objectIndex].Algorithm, ref keyLength, ref blockLength);
									byte[] ivCounterNonce = RequestOperation.IVCounterNonce;
									if ((ivCounterNonce == null ? 0 : ivCounterNonce.Length) > 0)
									{
										iv = RequestOperation.IVCounterNonce;
									}
									else
									{
										SBUtils.__Global.SetLength(ref iv, blockLength);
										SBBufferUtils.__Global.FillChar(iv, blockLength, (byte)0, 0);
									}
								}
								(crypto as TElSymmetricCrypto).Padding = SBKMIPCommon.__Global.SymmetricCipherPaddingFromKMIP(paddingMethod, (crypto as TElSymmetricCrypto).Padding);
							}
							catch (Exception exception)
							{
								// Any error while configuring the cipher, such as an unsupported
								// algorithm or mode, ends the request with status 10 and the
								// exception text.
								OperationStatus = FailureResponse(RequestOperation.Operation, 10, exception.Message, RequestOperation.UniqueID, null);
								return;
							}
						}
						finally
						{
							// The factory is freed whether or not configuration succeeded; crypto
							// is not created through it afterwards.
							freed = cryptoFactory;
							SBUtils.__Global.FreeAndNil(ref freed);
							cryptoFactory = (TElSymmetricCryptoFactory)freed;
						}
						break;
					}
					case 4:
					{
						try
						{
							// Type 4 is accepted only when its Cryptographic Algorithm attribute
							// is 4; an unreadable attribute counts as 0 and is refused.
							cryptoAlgorithm = GetIntegerAttributeValue(storageKind, objectIndex, "Cryptographic Algorithm", 0);
						}
						catch (Exception)
						{
							cryptoAlgorithm = 0;
						}
						if (cryptoAlgorithm != 4)
						{
							OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for decryption", RequestOperation.UniqueID, null);
							return;
						}
						// Only an RSA crypto object is created for this type; the key material is
						// attached later.
						crypto = new TElRSAPublicKeyCrypto();
						break;
					}
					case 1:
					{
						try
						{
							// Type 1 goes through the same algorithm check and RSA setup as type
							// 4.
							cryptoAlgorithm = GetIntegerAttributeValue(storageKind, objectIndex, "Cryptographic Algorithm", 0);
						}
						catch (Exception)
						{
							cryptoAlgorithm = 0;
						}
						if (cryptoAlgorithm != 4)
						{
							OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for decryption", RequestOperation.UniqueID, null);
							return;
						}
						crypto = new TElRSAPublicKeyCrypto();
						break;
					}
					// Any other object type, including 0 from a failed lookup, cannot decrypt.
					default:
					{
						OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for decryption", RequestOperation.UniqueID, null);
						return;
					}
				}
			}
			rejected = false;
			// The hook may reject the call and may replace correlationValue. The new value is the
			// one used for saving, the freeing decision and the response.
			DoBeforeDecrypt(uniqueIdentifier, ref correlationValue, ref rejected);
			if (rejected)
			{
				OperationStatus = FailureResponse(RequestOperation.Operation, 12, "Rejected by user", RequestOperation.UniqueID, null);
				return;
			}
			try
			{
				switch (objectType)
				{
					case 2:
					{
						// The stored object must hold symmetric key material. If it does not, the
						// status and message are recorded and the code falls through to the reply
						// instead of returning.
						if (!(FStorage[objectIndex] is TElSymmetricKeyMaterial))
						{
							OperationStatus = 10;
							errorMessage = "Object type does not match type of cryptographic object provided";
						}
						else
						{
							try
							{
								(crypto as TElSymmetricCrypto).KeyMaterial = FStorage[objectIndex] as TElSymmetricKeyMaterial;
								// The IV is applied only when non-empty. For CCM/GCM on a fresh
								// operation it stays empty and the nonce is used instead.
								if ((iv == null ? 0 : iv.Length) > 0)
								{
									(crypto as TElSymmetricCrypto).KeyMaterial.IV = iv;
								}
								// On init the crypto object is saved under the correlation value
								// before decryption is initialized, so later parts can find it.
								// CCM is refused with status 8 because its payload size is fixed
								// for the single call.
								if (RequestOperation.InitIndicator)
								{
									if ((crypto as TElSymmetricCrypto).Mode == TSBSymmetricCryptoMode.cmCCM)
									{
										OperationStatus = 8;
										errorMessage = "Multi-part decryption in CCM mode not supported";
									}
									else
									{
										if (FOnNewSavingEncrypt == null)
										{
											FSavingEncryptList.Add(correlationValue, iv, crypto);
										}
										else
										{
											FOnNewSavingEncrypt(correlationValue, iv, crypto);
										}
										(crypto as TElSymmetricCrypto).InitializeDecryption();
									}
								}
								// Nothing more runs if init already failed.
								if (OperationStatus == 0)
								{
									byte[] data = RequestOperation.Data;
									int dataLength = data == null ? 0 : data.Length;
									// Empty input gives empty output and skips the decrypt calls.
									if (dataLength <= 0)
									{
										outputData = SBUtils.__Global.EmptyArray();
									}
									else
									{
										// Multi-part path. The first DecryptUpdate call with a
										// null buffer only asks for the output size, and the
										// second fills the sized buffer. The plaintext is handed
										// to the saved entry by ModifyData or the handler, and is
										// not returned in the reply unless this is also the final
										// part.
										if ((correlationValue == null ? 0 : correlationValue.Length) != 0)
										{
											outSize = 0;
											(crypto as TElSymmetricCrypto).DecryptUpdate(RequestOperation.Data, 0, dataLength, ref tempBuffer, 0, ref outSize);
											SBUtils.__Global.SetLength(ref outputData, outSize);
											(crypto as TElSymmetricCrypto).DecryptUpdate(RequestOperation.Data, 0, dataLength, ref outputData, 0, ref outSize);
											SBUtils.__Global.SetLength(ref outputData, outSize);
											if (FOnModifySavingEncrypt == null)
											{
												FSavingEncryptList.ModifyData(correlationValue, outputData);
											}
											else
											{
												FOnModifySavingEncrypt(correlationValue, outputData);
											}
										}
										else
										{
											// One-shot path with the same two-call pattern: a size
											// query, then the actual decryption. A zero or
											// negative output size leaves an empty array.
											outSize = 0;
											(crypto as TElSymmetricCrypto).Decrypt(RequestOperation.Data, 0, dataLength, ref tempBuffer, 0, ref outSize);
											SBUtils.__Global.SetLength(ref outputData, outSize);
											(crypto as TElSymmetricCrypto).Decrypt(RequestOperation.Data, 0, dataLength, ref outputData, 0, ref outSize);
											if (outSize <= 0)
											{
												SBUtils.__Global.SetLength(ref outputData, 0);
											}
											else
											{
												SBUtils.__Global.SetLength(ref outputData, outSize);
											}
										}
									}
									// On final, the remaining bytes are taken from
									// FinalizeDecryption, again sized by a first call. The result
									// is the saved plaintext with those bytes appended; for
									// example 30 saved bytes plus 6 final bytes returns 36. With
									// nothing left over, the saved data alone is returned.
									if (RequestOperation.FinalIndicator)
									{
										outSize = 0;
										(crypto as TElSymmetricCrypto).FinalizeDecryption(ref tempBuffer, 0, ref outSize);
										if (outSize > 0)
										{
											SBUtils.__Global.SetLength(ref outputData, outSize);
											(crypto as TElSymmetricCrypto).FinalizeDecryption(ref outputData, 0, ref outSize);
											SBUtils.__Global.SetLength(ref outputData, outSize);
											if (FOnGetSavingEncryptData == null)
											{
												outputData = SBBufferUtils.__Global.SBConcatArrays(FSavingEncryptList.GetDataByCorrelationValue(correlationValue), outputData);
											}
											else
											{
												// The handler writes the saved plaintext into
												// tempBuffer, which is then placed before the final
												// bytes.
												FOnGetSavingEncryptData(correlationValue, ref tempBuffer);
												outputData = SBBufferUtils.__Global.SBConcatArrays(tempBuffer, outputData);
											}
										}
										else
										{
											if (FOnGetSavingEncryptData == null)
											{
												outputData = SBBufferUtils.__Global.CloneArray(FSavingEncryptList.GetDataByCorrelationValue(correlationValue));
											}
											else
											{
												FOnGetSavingEncryptData(correlationValue, ref outputData);
											}
										}
										// The saved entry is dropped after final, so the same
										// correlation value cannot be used again.
										if (FOnRemoveSavingEncrypt == null)
										{
											FSavingEncryptList.RemoveByCorrelationValue(correlationValue);
										}
										else
										{
											FOnRemoveSavingEncrypt(correlationValue);
										}
									}
								}
							}
							catch (Exception exception)
							{
								// Any exception during decryption is recorded as status 10 with
								// its message rather than thrown.
								OperationStatus = 10;
								errorMessage = exception.Message;
							}
						}
						break;
					}
					case 4:
					{
						// Type 4 requires public key material. Init is refused with status 8
						// because only single-call decryption is done with these keys.
						if (!(FStorage[objectIndex] is TElPublicKeyMaterial))
						{
							OperationStatus = 10;
							errorMessage = "Object type does not match type of cryptographic object provided";
						}
						else
						{
							if (!RequestOperation.InitIndicator)
							{
								try
								{
									(crypto as TElRSAPublicKeyCrypto).KeyMaterial = FStorage[objectIndex] as TElPublicKeyMaterial;
									// Same two-call sizing as above: the first Decrypt only
									// reports the size, and the second writes into the resized
									// array.
									outSize = 0;
									byte[] data = RequestOperation.Data;
									int dataLength = data == null ? 0 : data.Length;
									(crypto as TElRSAPublicKeyCrypto).Decrypt(RequestOperation.Data, 0, dataLength, ref outputData, 0, ref outSize);
									SBUtils.__Global.SetLength(ref outputData, outSize);
									(crypto as TElRSAPublicKeyCrypto).Decrypt(RequestOperation.Data, 0, dataLength, ref outputData, 0, ref outSize);
									SBUtils.__Global.SetLength(ref outputData, outSize);
								}
								catch (Exception exception)
								{
									OperationStatus = 10;
									errorMessage = exception.Message;
								}
							}
							else
							{
								OperationStatus = 8;
								errorMessage = "Multi-part decryption with private key not supported";
							}
						}
						break;
					}
					case 1:
					{
						// Type 1 uses the stored object's KeyMaterial without a class check, and
						// init is refused in the same way as for type 4.
						if (!RequestOperation.InitIndicator)
						{
							try
							{
								(crypto as TElRSAPublicKeyCrypto).KeyMaterial = FStorage[objectIndex].KeyMaterial;
								outSize = 0;
								byte[] data = RequestOperation.Data;
								int dataLength = data == null ? 0 : data.Length;
								(crypto as TElRSAPublicKeyCrypto).Decrypt(RequestOperation.Data, 0, dataLength, ref outputData, 0, ref outSize);
								SBUtils.__Global.SetLength(ref outputData, outSize);
								(crypto as TElRSAPublicKeyCrypto).Decrypt(RequestOperation.Data, 0, dataLength, ref outputData, 0, ref outSize);
								SBUtils.__Global.SetLength(ref outputData, outSize);
							}
							catch (Exception exception)
							{
								OperationStatus = 10;
								errorMessage = exception.Message;
							}
						}
						else
						{
							OperationStatus = 8;
							errorMessage = "Multi-part decryption with private key not supported";
						}
						break;
					}
					default:
					{
						// Reached when a continuation request names an object whose type is not 2,
						// 4 or 1.
						OperationStatus = 12;
						errorMessage = "Object specified is not able to be used for decryption";
						break;
					}
				}
			}
			finally
			{
				// The crypto object is freed only when there is no correlation value. In a
				// multi-part operation the saved entry keeps it for later parts.
				if ((correlationValue == null ? 0 : correlationValue.Length) == 0)
				{
					freed = crypto;
					SBUtils.__Global.FreeAndNil(ref freed);
					crypto = (TElCustomCrypto)freed;
				}
			}
			// The hook sees the final status and output and may change both before the reply is
			// chosen.
			DoAfterDecrypt(uniqueIdentifier, ref correlationValue, ref outputData, ref OperationStatus);
			if (OperationStatus != 0)
			{
				// A status set without a message, for example by DoAfterDecrypt, gets the base
				// failure response for that status.
				if (SBStrUtils.__Global.StringIsEmpty(errorMessage))
				{
					BaseFailureResponse(RequestOperation.Operation, OperationStatus, RequestOperation.UniqueID);
				}
				else
				{
					FailureResponse(RequestOperation.Operation, OperationStatus, errorMessage, RequestOperation.UniqueID, null);
				}
			}
			else
			{
				// Success reply: one-shot and final calls return the plaintext with no correlation
				// value. Init and update calls return empty data plus the correlation value the
				// client must send next.
				if ((correlationValue == null ? 0 : correlationValue.Length) == 0 || RequestOperation.FinalIndicator)
				{
					Decrypt(0, uniqueIdentifier, outputData, SBUtils.__Global.EmptyArray(), RequestOperation.UniqueID, null, null);
				}
				else
				{
					Decrypt(0, uniqueIdentifier, SBUtils.__Global.EmptyArray(), correlationValue, RequestOperation.UniqueID, null, null);
				}
			}
		}
	}
}
