/*
 * Handles a KMIP Derive Key request on the built-in server. When a dumper is active it first logs
 * the request. It then checks the requested object type and every listed source object, and reads
 * the template attributes. DoBeforeDeriveKey may veto the request. The new key is built from the
 * first source by PBKDF2, hashing or HMAC and added to FStorage before DoAfterDeriveKey sees the
 * status. If the hook or the attribute saving fails, the stored key is removed again, and the
 * finally block frees the two working lists on every exit, including the early returns.
 */
using System;
using SBCustomCrypto;
using SBKMIPCommon;
using SBKMIPOperations;
using SBKMIPAttributes;
using SBKMIPUtils;
using SBKMIPServer;
using SBStrUtils;
using SBStringList;
using SBLists;
using SBSymmetricCrypto;
using SBHashFunction;
using SBUtils;
using SBBufferUtils;
using SBDumper;
using SBDateUtils;

namespace SBKMIPBuiltInServer
{
	#region TElKMIPBuiltInServer
	public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
	{
		protected internal override void DoDeriveKey(TElKMIPDeriveKeyRequest RequestOperation, ref int OperationStatus)
		{
			TElKMIPBuiltInServer self = this;
			int CryptoAlgo = 0;
			int KeySize = 0;
			int Usage = 0;
			int Algo = 0;
			// -1 means no key has been stored yet; the cleanup after a failed attribute save
			// checks KeyIndex >= 0 before removing anything, so this start value must stay
			// negative.
			int KeyIndex = -1;
			int AfterStatus = 0;
			string sic = "";
			long i = 0;
			long n = 0;
			bool Archive = false;
			DateTime actDate = default(DateTime), deactDate = default(DateTime);
			string ogrout = "";
			string nmrout = "";
			bool acpt = false;
			TElKMIPAttribute TAttrW = null;
			TElKMIPTemplateAttribute tattr = null;
			DateTime curdate = default(DateTime);
			SBSymmetricCrypto.TElSymmetricKeyMaterial keyptr = null;
			SBHashFunction.TElHMACKeyMaterial mac = null;
			byte[] ms = null;
			byte[] hashres = null;
			ArrayList Objects = null;
			TElStringList ObjArr = null;
			TElKMIPStorageObject Ptr;
			short Ok = 0;
			object FreeObj;

			try
			{
				// Logging is skipped entirely when no dumper exists or its level is ddlNone, so
				// none of these reads of the request happen in that case.
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDeriveKey", "Execution of the request to derive a Symmetric Key or Secret Data object from keys or Secret Data objects that are already known to the key management system");
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDeriveKey", "Object Type: "+SBStrUtils.__Global.IntToStr(RequestOperation.ObjectType));
					if (RequestOperation.UniqueIdentifiersCount > 0)
					{
						nmrout = "UniqueIdentifiers: ";
						// Joins the identifiers with ", " and no trailing separator: the loop
						// covers indexes 0 to count-2 and the last one is appended afterwards.
						// With 3 ids, i becomes 1, then 2, so n runs 0 and 1 and id 2 is added at
						// the end. With 1 id the loop body never runs.
						i = RequestOperation.UniqueIdentifiersCount - 2;
						n = 0;
						if (n <= i)
						{
							i++;
							do
							{
								nmrout = nmrout + RequestOperation[(int)(n)].ToString() + ", ";
								n++;
							} while (n != i);
						}
						nmrout = nmrout + RequestOperation[RequestOperation.UniqueIdentifiersCount - 1];
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDeriveKey", nmrout);
					}
					else
					{
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDeriveKey", "UniqueIdentifiers: empty");
					}
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDeriveKey", "Derivation Method: "+SBStrUtils.__Global.IntToStr(RequestOperation.DerivationMethod));
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDeriveKey", "Derivation Initialization Vector:");
					// The IV and salt are written as raw bytes, while the derivation data below is
					// logged only by its length.
					SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDeriveKey", RequestOperation.DerivationParameters.InitializationVector, 0, (RequestOperation.DerivationParameters.InitializationVector != null) ? (RequestOperation.DerivationParameters.InitializationVector.Length) : (0));
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDeriveKey", "Derivation Data: " + SBStrUtils.__Global.IntToStr((RequestOperation.DerivationParameters.DerivationData != null) ? (RequestOperation.DerivationParameters.DerivationData.Length) : (0)) + " bytes");
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDeriveKey", "Derivation Salt:");
					SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDeriveKey", RequestOperation.DerivationParameters.Salt, 0, (RequestOperation.DerivationParameters.Salt != null) ? (RequestOperation.DerivationParameters.Salt.Length) : (0));
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDeriveKey", "Derivation Iteration Count"+SBStrUtils.__Global.IntToStr(RequestOperation.DerivationParameters.IterationCount));
					if (RequestOperation.TemplateAttribute.Count > 0)
					{
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDeriveKey", "Template Attributes:");
						// Pascal-style counted loop: i is the last index, raised by one to act as
						// the stop value. For 4 attributes n takes 0, 1, 2, 3 and each attribute
						// is dumped.
						i = RequestOperation.TemplateAttribute.Count - 1;
						n = 0;
						if (n <= i)
						{
							i++;
							do
							{
								SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDeriveKey", RequestOperation.TemplateAttribute[(int)(n)]);
								n++;
							} while (n != i);
						}
					}
					else
					{
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoDeriveKey", "Template Attributes: empty");
					}
				}

				// Clears the outputs that later steps test or store, so every path below starts
				// from status 0, an empty message and no stored key.
				OperationStatus = 0;
				sic = "";
				ogrout = "";
				Usage = 0;
				KeyIndex = -1;

				// Only Symmetric Key and Secret Data may be requested; any other type is refused
				// before any source object is looked up.
				switch (RequestOperation.ObjectType)
				{
					case 2 /* TYPE_SYMMETRIC_KEY */: 
					case 7 /* TYPE_SECRET_DATA */: 
						break;
					default: 
						OperationStatus = self.FailureResponse(RequestOperation.Operation, 7, "Incorrect object type", RequestOperation.UniqueID, null);
						return;
				}

				// ObjArr collects the raw identifiers for the before-hook. Objects holds a
				// parallel TElKMIPStorageObject per identifier, recording where FindObject located
				// it and what type it has.
				Objects = new ArrayList();
				ObjArr = new TElStringList();
				if (RequestOperation.UniqueIdentifiersCount > 0)
				{
					i = RequestOperation.UniqueIdentifiersCount - 1;
					n = 0;
					if (n <= i)
					{
						i++;
						do
						{
							ObjArr.Add(RequestOperation[(int)(n)]);
							Objects.Add(new TElKMIPStorageObject());
							Ptr = Objects[(int)(n)] as TElKMIPStorageObject;
							// FindObject reports the storage kind through Ok and the archive state
							// through Archive. An index of -1 means the id is unknown, and the
							// whole request fails on the first such id.
							Ptr.ObjectIndex = self.FindObject(RequestOperation[(int)(n)], ref Ok, ref Archive);
							Ptr.ObjectKind = Ok;
							if (Ptr.ObjectIndex == -1)
							{
								OperationStatus = self.FailureResponse(RequestOperation.Operation, 1, "Object not found", RequestOperation.UniqueID, null);
								return;
							}

							if (Archive)
							{
								OperationStatus = self.FailureResponse(RequestOperation.Operation, 13, "Object is archived", RequestOperation.UniqueID, null);
								return;
							}

							try
							{
								// A failure to read the type is turned into 0, which the switch
								// below then rejects as an incorrect object type.
								Ptr.ObjectType = self.GetIntegerAttributeValue(Ptr.ObjectKind, Ptr.ObjectIndex, "Object Type", 0);
							}
							catch (Exception)
							{
								Ptr.ObjectType = 0;
							}

							switch (Ptr.ObjectType)
							{
								case 2 /* TYPE_SYMMETRIC_KEY */: 
								case 7 /* TYPE_SECRET_DATA */: 
									break;
								default: 
									OperationStatus = self.FailureResponse(RequestOperation.Operation, 7, "Incorrect object type", RequestOperation.UniqueID, null);
									return;
							}

							// A Secret Data source already supplies the derivation input, so a
							// request that also carries non-empty Derivation Data is refused as
							// ambiguous.
							if ((Ptr.ObjectType == 7) && ((RequestOperation.DerivationParameters.DerivationData != null) ? (RequestOperation.DerivationParameters.DerivationData.Length) : (0)) > 0)
							{
								OperationStatus = self.FailureResponse(RequestOperation.Operation, 4, "Ambiguous derivation data provided both with Derivation Data and Secret Data object", RequestOperation.UniqueID, null);
								return;
							}

							if (Ptr.ObjectType == 2 /* TYPE_SYMMETRIC_KEY */)
							{
								try
								{
									// A missing or unreadable usage mask becomes 0, which lacks
									// the 512 bit and so fails the check below. A mask of 512 or
									// 516 passes, while 4 alone does not.
									Usage = self.GetIntegerAttributeValue(Ptr.ObjectKind, Ptr.ObjectIndex, "Cryptographic Usage Mask", 0);
								}
								catch (Exception)
								{
									Usage = 0;
								}

								if ((512 /* derive key */ & Usage) == 0)
								{
									OperationStatus = self.FailureResponse(RequestOperation.Operation, 4, "Object not found", RequestOperation.UniqueID, null);
									return;
								}
							}
							n++;
						} while (n != i);
					}
				}
				else
				{
					OperationStatus = self.FailureResponse(RequestOperation.Operation, 7, "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
					return;
				}

				// The algorithm for the new key comes first from the derivation parameters. Only
				// when that is absent or 0 does the template's Cryptographic Algorithm attribute
				// supply it.
				if (RequestOperation.DerivationParameters.CryptographicParameters != null)
				{
					CryptoAlgo = RequestOperation.DerivationParameters.CryptographicParameters.CryptographicAlgorithm;
				}
				else
				{
					CryptoAlgo = 0;
				}

				if (CryptoAlgo == 0)
				{
					TAttrW = RequestOperation.TemplateAttribute.GetItemByName("Cryptographic Algorithm", 0);
					if (TAttrW != null)
					{
						CryptoAlgo = ((TElKMIPCryptographicAlgorithmAttribute)(((TAttrW as TElKMIPCryptographicAlgorithmAttribute) != null) ? (TAttrW as TElKMIPCryptographicAlgorithmAttribute) : null)).Value;
					}

				}

				if ((CryptoAlgo == 0) && RequestOperation.UniqueIdentifiersCount == 0)
				{
					OperationStatus = self.FailureResponse(RequestOperation.Operation, 1, "Cryptographic algorithm is not set", RequestOperation.UniqueID, null);
					return;
				}

				// The template's usage mask is what gets stored for the new object. It is
				// mandatory for a symmetric key result. For a Secret Data result without it, Usage
				// keeps the value the source loop last read, or 0.
				TAttrW = RequestOperation.TemplateAttribute.GetItemByName("Cryptographic Usage Mask", 0);
				if (TAttrW != null)
				{
					Usage = ((TElKMIPCryptographicUsageMaskAttribute)(((TAttrW as TElKMIPCryptographicUsageMaskAttribute) != null) ? (TAttrW as TElKMIPCryptographicUsageMaskAttribute) : null)).Value;
				}
				else if (RequestOperation.ObjectType == 2 /* TYPE_SYMMETRIC_KEY */)
				{
					OperationStatus = self.FailureResponse(RequestOperation.Operation, 1, "Cryptographic usage mask is not set", RequestOperation.UniqueID, null);
					return;
				}

				// Missing activation or deactivation dates are stored as the library's empty date
				// value.
				TAttrW = RequestOperation.TemplateAttribute.GetItemByName("Activation Date", 0);
				if (TAttrW != null)
				{
					actDate = ((TElKMIPActivationDateAttribute)(((TAttrW as TElKMIPActivationDateAttribute) != null) ? (TAttrW as TElKMIPActivationDateAttribute) : null)).Value;
				}
				else
				{
					actDate = SBDateUtils.__Global.EmptyDateTime();
				}

				TAttrW = RequestOperation.TemplateAttribute.GetItemByName("Deactivation Date", 0);
				if (TAttrW != null)
				{
					deactDate = ((TElKMIPDeactivationDateAttribute)(((TAttrW as TElKMIPDeactivationDateAttribute) != null) ? (TAttrW as TElKMIPDeactivationDateAttribute) : null)).Value;
				}
				else
				{
					deactDate = SBDateUtils.__Global.EmptyDateTime();
				}

				// Without an Object Group attribute a fresh group is generated. After a successful
				// AddKey this value is replaced by the stored KeyID.
				TAttrW = RequestOperation.TemplateAttribute.GetItemByName("Object Group", 0);
				if (TAttrW != null)
				{
					ogrout = ((TElKMIPObjectGroupAttribute)(((TAttrW as TElKMIPObjectGroupAttribute) != null) ? (TAttrW as TElKMIPObjectGroupAttribute) : null)).Value;
				}
				else
				{
					ogrout = self.GenerateObjectGroup();
				}

				// A KeySize of 0 lets the algorithm mapper or the source key's bit count choose
				// the length later.
				TAttrW = RequestOperation.TemplateAttribute.GetItemByName("Cryptographic Length", 0);
				if (TAttrW != null)
				{
					KeySize = ((TElKMIPCryptographicLengthAttribute)(((TAttrW as TElKMIPCryptographicLengthAttribute) != null) ? (TAttrW as TElKMIPCryptographicLengthAttribute) : null)).Value;
				}
				else
				{
					KeySize = 0;
				}

				// The identifier and timestamp are fixed before the hooks run. The after-hook
				// receives nmrout by reference and may change the identifier that gets saved.
				nmrout = self.GenerateUniqueIdentifier("");
				curdate = SBDateUtils.__Global.DateTimeNow();

				acpt = false;
				// The hook signals rejection by setting the flag to true. Nothing has been stored
				// yet, so a rejection needs no cleanup.
				self.DoBeforeDeriveKey(SBKMIPUtils.TElKMIPUtils.GetObjectType(RequestOperation.ObjectType), ObjArr, RequestOperation.DerivationMethod, ref acpt);
				if (acpt)
				{
					OperationStatus = self.FailureResponse(RequestOperation.Operation, 12, "Rejected by user", RequestOperation.UniqueID, null);
					return;
				}

				switch (RequestOperation.DerivationMethod)
				{
					case 1 /* KMIP_DM_PBKDF2 */: 
						// Every derivation method reads only the first listed source object. Any
						// further identifiers are validated above but not used for the key
						// material.
						Ptr = Objects[0] as TElKMIPStorageObject;
						// PBKDF2 is supported only when both the source and the requested result
						// are symmetric keys.
						if (Ptr.ObjectType == 2 /* TYPE_SYMMETRIC_KEY */ && RequestOperation.ObjectType == 2 /* TYPE_SYMMETRIC_KEY */)
						{
							if (CryptoAlgo == 0)
							{
								// Without an explicit algorithm, the new key reuses the source
								// key's stored algorithm. Otherwise the KMIP value is mapped, and
								// 32767 from the mapper is treated as an unsupported algorithm.
								Algo = self.FStorage[Ptr.ObjectIndex].Algorithm;
							}
							else
							{
								// KeySize is passed by reference, so the mapper can set or adjust
								// the length for the chosen algorithm.
								Algo = SBKMIPCommon.__Global.SymmetricKeyAlgorithmFromKMIP(CryptoAlgo, ref KeySize);
								if (Algo == 32767)
								{
									OperationStatus = self.FailureResponse(RequestOperation.Operation, 7, "Illegal algorithm for symmetric key", RequestOperation.UniqueID, null);
									return;
								}
							}

							if (KeySize == 0)
							{
								// With no length from the template or the mapper, the derived key
								// takes the source key's bit length.
								KeySize = self.FStorage[Ptr.ObjectIndex].Bits;
							}

							keyptr = new SBSymmetricCrypto.TElSymmetricKeyMaterial(Algo, null);
							try
							{
								// The derivation data is passed as the password string, together
								// with the request's salt and iteration count. The IV is copied
								// from the request as given.
								keyptr.DeriveKey(KeySize, SBUtils.__Global.StringOfBytes(RequestOperation.DerivationParameters.DerivationData), RequestOperation.DerivationParameters.Salt, RequestOperation.DerivationParameters.IterationCount);
								keyptr.IV = RequestOperation.DerivationParameters.InitializationVector;
								try
								{
									// A storage failure does not return here. It records status 10
									// and a message, so the after-hook still runs and the failure
									// is reported below.
									KeyIndex = self.FStorage.AddKey(keyptr, true, SBUtils.__Global.BytesOfString(ogrout));
									if (KeyIndex >= 0)
									{
										ogrout = SBUtils.__Global.StringOfBytes(self.FStorage[KeyIndex].KeyID);
									}
									else
									{
										OperationStatus = 10;
										sic = "Error saving data";
									}

								}
								catch (Exception ex)
								{
									OperationStatus = 10;
									sic = ex.Message;
								}

							}
							finally
							{
								// The local key material is freed whether or not AddKey succeeded
								// or threw.
								FreeObj = keyptr;
								SBUtils.__Global.FreeAndNil(ref FreeObj);
								keyptr = FreeObj as SBSymmetricCrypto.TElSymmetricKeyMaterial;
							}

						}
						else
						{
							OperationStatus = self.FailureResponse(RequestOperation.Operation, 5, "Operation not supported", RequestOperation.UniqueID, null);
							return;
						}

						break;
					case 2 /* KMIP_DM_HASH */: 
						Ptr = Objects[0] as TElKMIPStorageObject;
						if (Ptr.ObjectType == 2 /* TYPE_SYMMETRIC_KEY */ && RequestOperation.ObjectType == 2 /* TYPE_SYMMETRIC_KEY */)
						{
							if (CryptoAlgo == 0)
							{
								// With no explicit algorithm, the source's stored algorithm is
								// converted back to its KMIP value so that the mapper below can
								// use it.
								CryptoAlgo = SBKMIPCommon.__Global.KMIPSymmetricKeyAlgorithm(self.FStorage[Ptr.ObjectIndex].Algorithm);
							}

							// The hash input is the source key bytes followed by the request's
							// Derivation Data.
							ms = SBBufferUtils.__Global.SBConcatArrays((self.FStorage[Ptr.ObjectIndex] as SBSymmetricCrypto.TElSymmetricKeyMaterial).Key, RequestOperation.DerivationParameters.DerivationData);

							if (RequestOperation.DerivationParameters.CryptographicParameters != null)
							{
								// The digest algorithm comes only from the derivation parameters'
								// Hash Algorithm. Without cryptographic parameters the request is
								// refused.
								Algo = SBKMIPCommon.__Global.HashAlgorithmFromKMIP(RequestOperation.DerivationParameters.CryptographicParameters.HashAlgorithm);

							}
							else
							{
								Algo = 32767;
							}

							if (Algo != 32767)
							{
								hashres = SBHashFunction.TElHashFunction.Hash(Algo, ms, 0, (ms != null) ? (ms.Length) : (0));
							}
							else
							{
								OperationStatus = self.FailureResponse(RequestOperation.Operation, 7, "Illegal hash algorithm", RequestOperation.UniqueID, null);
								return;
							}

							// The algorithm mapping happens after hashing and may fail even though
							// a digest was already computed; in that case nothing is stored.
							Algo = SBKMIPCommon.__Global.SymmetricKeyAlgorithmFromKMIP(CryptoAlgo, ref KeySize);
							if (Algo != 32767)
							{
								keyptr = new SBSymmetricCrypto.TElSymmetricKeyMaterial(Algo, null);
								try
								{
									// The whole digest becomes the key, so its length is the
									// digest length and not KeySize.
									keyptr.Key = SBBufferUtils.__Global.CloneArray(hashres);
									keyptr.IV = RequestOperation.DerivationParameters.InitializationVector;
									try
									{
										KeyIndex = self.FStorage.AddKey(keyptr, true, SBUtils.__Global.BytesOfString(ogrout));
										if (KeyIndex >= 0)
										{
											ogrout = SBUtils.__Global.StringOfBytes(self.FStorage[KeyIndex].KeyID);
										}
										else
										{
											OperationStatus = 10;
											sic = "Error saving data";
										}

									}
									catch (Exception ex)
									{
										OperationStatus = 10;
										sic = ex.Message;
									}

								}
								finally
								{
									FreeObj = keyptr;
									SBUtils.__Global.FreeAndNil(ref FreeObj);
									keyptr = FreeObj as SBSymmetricCrypto.TElSymmetricKeyMaterial;
								}

							}
							else
							{
								OperationStatus = self.FailureResponse(RequestOperation.Operation, 7, "Illegal algorithm for symmetric key", RequestOperation.UniqueID, null);
								return;
							}

						}
						else
						{
							OperationStatus = self.FailureResponse(RequestOperation.Operation, 5, "Operation not supported", RequestOperation.UniqueID, null);
							return;
						}

						break;
					case 3 /* KMIP_DM_HMAC */: 
						Ptr = Objects[0] as TElKMIPStorageObject;
						if (Ptr.ObjectType == 2 /* TYPE_SYMMETRIC_KEY */ && RequestOperation.ObjectType == 2 /* TYPE_SYMMETRIC_KEY */)
						{
							// The HMAC is keyed with a copy of the source key and computed over
							// the Derivation Data.
							mac = new SBHashFunction.TElHMACKeyMaterial(null);
							try
							{
								if (CryptoAlgo == 0)
								{
									CryptoAlgo = SBKMIPCommon.__Global.KMIPSymmetricKeyAlgorithm(self.FStorage[Ptr.ObjectIndex].Algorithm);
								}

								mac.Key = SBBufferUtils.__Global.CloneArray((self.FStorage[Ptr.ObjectIndex] as SBSymmetricCrypto.TElSymmetricKeyMaterial).Key);

								if (RequestOperation.DerivationParameters.CryptographicParameters != null)
								{
									// The HMAC variant is taken from the derivation parameters'
									// Cryptographic Algorithm field. A missing parameter block or
									// an unmapped value refuses the request.
									Algo = SBKMIPCommon.__Global.HMACAlgorithmFromKMIP(RequestOperation.DerivationParameters.CryptographicParameters.CryptographicAlgorithm);
								}
								else
								{
									Algo = 32767;
								}

								if (Algo != 32767)
								{
									hashres = HashMAC(Algo, mac, RequestOperation.DerivationParameters.DerivationData, 0, (RequestOperation.DerivationParameters.DerivationData != null) ? (RequestOperation.DerivationParameters.DerivationData.Length) : (0));
								}
								else
								{
									OperationStatus = self.FailureResponse(RequestOperation.Operation, 7, "Illegal hash algorithm", RequestOperation.UniqueID, null);
									return;
								}
							}
							finally
							{
								// This finally also runs on the early return for an illegal hash
								// algorithm, so the HMAC key material is freed on that path too.
								FreeObj = mac;
								SBUtils.__Global.FreeAndNil(ref FreeObj);
								mac = FreeObj as SBHashFunction.TElHMACKeyMaterial;
							}

							Algo = SBKMIPCommon.__Global.SymmetricKeyAlgorithmFromKMIP(CryptoAlgo, ref KeySize);
							if (Algo != 32767)
							{
								keyptr = new SBSymmetricCrypto.TElSymmetricKeyMaterial(Algo, null);
								try
								{
									// As with hashing, the full MAC output becomes the new key's
									// bytes.
									keyptr.Key = SBBufferUtils.__Global.CloneArray(hashres);
									keyptr.IV = RequestOperation.DerivationParameters.InitializationVector;
									try
									{
										KeyIndex = self.FStorage.AddKey(keyptr, true, SBUtils.__Global.BytesOfString(ogrout));
										if (KeyIndex >= 0)
										{
											ogrout = SBUtils.__Global.StringOfBytes(self.FStorage[KeyIndex].KeyID);
										}
										else
										{
											OperationStatus = 10;
											sic = "Error saving data";
										}

									}
									catch (Exception ex)
									{
										OperationStatus = 10;
										sic = ex.Message;
									}

								}
								finally
								{
									FreeObj = keyptr;
									SBUtils.__Global.FreeAndNil(ref FreeObj);
									keyptr = FreeObj as SBSymmetricCrypto.TElSymmetricKeyMaterial;
								}

							}
							else
							{
								OperationStatus = self.FailureResponse(RequestOperation.Operation, 7, "Illegal algorithm for symmetric key", RequestOperation.UniqueID, null);
								return;
							}

						}
						else
						{
							OperationStatus = self.FailureResponse(RequestOperation.Operation, 5, "Operation not supported", RequestOperation.UniqueID, null);
							return;
						}

						break;
					// The encrypt and the SP 800-108 methods are recognised but answered as
					// unsupported. Any other method value is refused as invalid.
					case 4 /* KMIP_DM_ENCRYPT */: 
						OperationStatus = self.FailureResponse(RequestOperation.Operation, 5, "Operation not supported", RequestOperation.UniqueID, null);
						return;
					case 5 /* KMIP_DM_NIST_SP800_108_C */: 
						OperationStatus = self.FailureResponse(RequestOperation.Operation, 5, "Operation not supported", RequestOperation.UniqueID, null);
						return;
					case 6 /* KMIP_DM_NIST_SP800_108_F */: 
						OperationStatus = self.FailureResponse(RequestOperation.Operation, 5, "Operation not supported", RequestOperation.UniqueID, null);
						return;
					case 7 /* KMIP_DM_NIST_SP800_108_DPI */: 
						OperationStatus = self.FailureResponse(RequestOperation.Operation, 5, "Operation not supported", RequestOperation.UniqueID, null);
						return;
					default: 
						OperationStatus = self.FailureResponse(RequestOperation.Operation, 7, "Invalid derivation method", RequestOperation.UniqueID, null);
						return;
				}

				// The after-hook sees the derivation status and may replace it. When derivation
				// failed and the hook returns 0, the original status and message are reported.
				// When both fail, the hook's status wins, with the message from the derivation
				// step.
				AfterStatus = OperationStatus;
				self.DoAfterDeriveKey(ref nmrout, ref AfterStatus);

				if (OperationStatus != 0)
				{
					if (AfterStatus != 0)
					{
						OperationStatus = self.FailureResponse(RequestOperation.Operation, AfterStatus, sic, RequestOperation.UniqueID, null);
					}
					else
					{
						self.FailureResponse(RequestOperation.Operation, OperationStatus, sic, RequestOperation.UniqueID, null);
					}

				}
				else if (AfterStatus != 0)
				{
					// The hook may fail a derivation that succeeded. The key already stored is
					// removed on this path.
					self.FStorage.RemoveKey(KeyIndex);
					OperationStatus = self.BaseFailureResponse(RequestOperation.Operation, AfterStatus, RequestOperation.UniqueID);

				}

				// On success the template attributes and the base attributes are saved for the new
				// key. A snapshot of all its attributes is then passed with the new identifier to
				// DeriveKey.
				if (OperationStatus == 0)
				{
					try
					{
						self.SaveRequestAtributes(1, KeyIndex, RequestOperation.TemplateAttribute);
						self.SaveBaseObjectAttributes(1, KeyIndex, nmrout, ogrout, Usage, curdate, actDate, deactDate);
						tattr = self.GetAllObjectAttributes(1, KeyIndex, null);
						try
						{
							self.DeriveKey(0, nmrout, tattr, RequestOperation.UniqueID, null, null);
						}
						finally
						{
							// The attribute snapshot is freed even if DeriveKey throws.
							FreeObj = tattr;
							SBUtils.__Global.FreeAndNil(ref FreeObj);
							tattr = FreeObj as TElKMIPTemplateAttribute;
						}

					}
					catch (Exception)
					{
						// Any failure while saving removes the just-stored key and answers with
						// status 256.
						if (KeyIndex >= 0)
						{
							self.FStorage.RemoveKey(KeyIndex);
						}

						OperationStatus = self.FailureResponse(RequestOperation.Operation, 256, "Error saving data", RequestOperation.UniqueID, null);
					}
				}
			}
			finally
			{
				// Runs on every exit, including each early return, so the identifier list and the
				// source-object list are always freed.
				FreeObj = ObjArr;
				SBUtils.__Global.FreeAndNil(ref FreeObj);
				ObjArr = FreeObj as TElStringList;
				FreeObj = Objects;
				SBUtils.__Global.FreeAndNil(ref FreeObj);
				Objects = FreeObj as ArrayList;
			}
		}
	}
	#endregion
}
