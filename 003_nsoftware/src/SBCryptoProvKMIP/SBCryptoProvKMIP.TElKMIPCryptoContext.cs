/*
 * Holds the settings for one cryptographic operation done with a KMIP key: the algorithm, the key,
 * the kind of operation, and options such as hash algorithm, padding, signature scheme, AEAD nonce
 * and tag size. Both constructors store their arguments and defaults, then call Init. Init sorts
 * the algorithm into a context type, applies each supplied parameter through SetContextProp, and
 * picks which key identifier the operation will target. The mode, padding, nonce and tag-size
 * setters check the context type, and the nonce and tag-size ones also check the mode, so they
 * rely on Init having sorted the algorithm first. Block size, digest size, key-size changes and
 * cloning raise an error instead of working.
 */
using System;
using SBCryptoProv;
using SBCustomCertStorage;
using SBX509;
using SBUtils;
using SBTypes;
using SBMessages;

namespace SBCryptoProvKMIP
{
	internal class TElKMIPCryptoContext : TElCustomCryptoContext
	{
		protected internal int FAlgorithm;
		
		/// <summary>
		/// Identifier of the key object the operation targets, chosen by Init from the operation.
		/// Public-key encryption and verification use the public identifier, and decryption,
		/// signing, other encryption and MAC-algorithm HMAC use the key's own identifier. HMAC with
		/// a non-MAC algorithm gets an empty string, and any other operation leaves it unset.
		/// </summary>
		protected internal string FActualUniqueIdentifier;
		
		protected internal TElCustomCryptoKey FKey;
		
		protected internal byte[] FSpool;
		
		protected internal byte[] FCorrelationValue;
		
		protected internal byte[] FData;
		
		/// <summary>
		/// Set only by Init; the mode and padding setters, and the padding, nonce and tag-size
		/// properties, throw unless this is the symmetric type.
		/// </summary>
		protected internal TSBKMIPCryptoContextType FContextType;
		
		protected internal int FHashAlgorithm;
		
		protected internal bool FInputIsHash;
		
		/// <summary>
		/// Following the mapping in SetContextProp: 0 is no padding, 1 is PKCS#5 and 2 is ANSI
		/// X9.23. The constructors start it at 1.
		/// </summary>
		protected internal int FPadding;
		
		protected internal TSBKMIPCryptoContextOperation FOperation;
		
		protected internal bool FUseAlgorithmPrefix;
		
		/// <summary>
		/// At most one of FUseOAEP and FUsePSS is true after SetContextProp; both false means the
		/// PKCS#1 scheme.
		/// </summary>
		protected internal bool FUseOAEP;
		
		protected internal bool FUsePSS;
		
		protected internal int FMode;
		
		protected internal byte[] FSignature;
		
		protected internal bool FOperationDone;
		
		/// <summary>
		/// Starts at -1 with FOperationDone false.
		/// </summary>
		protected internal int FOperationResult;
		
		protected internal byte[] FHashFuncOID;
		
		/// <summary>
		/// Read and written through the AEAD nonce property only in a symmetric context whose mode
		/// is 6 or 7; starts as an empty array.
		/// </summary>
		protected internal byte[] FNonce;
		
		/// <summary>
		/// Same mode and context checks as FNonce; starts at 0.
		/// </summary>
		protected internal int FTagSize;
		
		protected internal override int GetAlgorithm()
		{
			int result;
			result = this.FAlgorithm;
			return result;
		}
		
		protected internal override int GetAlgorithmClass()
		{
			int result;
			result = FProvider.GetAlgorithmClass(FAlgorithm);
			return result;
		}
		
		/// <summary>
		/// Reports the attached key's bit length, or 0 with no key; EstimateOutputSize is built on
		/// this value.
		/// </summary>
		protected internal override int GetKeySize()
		{
			int result;
			if (FKey != null)
			{
				result = FKey.Bits;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		
		/// <summary>
		/// Key size follows the key itself, so setting it always throws.
		/// </summary>
		protected internal override void SetKeySize(int Value)
		{
			throw new EElKMIPCryptoProviderError(88091, "Cannot modify read-only property");
		}
		
		protected internal override int GetBlockSize()
		{
			throw new EElKMIPCryptoProviderError(88066, "Unsupported feature");
		}
		
		protected internal override void SetBlockSize(int Value)
		{
			throw new EElKMIPCryptoProviderError(88066, "Unsupported feature");
		}
		
		protected internal override int GetDigestSize()
		{
			throw new EElKMIPCryptoProviderError(88066, "Unsupported feature");
		}
		
		protected internal override void SetDigestSize(int Value)
		{
			throw new EElKMIPCryptoProviderError(88066, "Unsupported feature");
		}
		
		protected internal override int GetMode()
		{
			int result;
			result = this.FMode;
			return result;
		}
		
		/// <summary>
		/// Only a symmetric context accepts a new mode; any other context type throws and keeps the
		/// old mode.
		/// </summary>
		protected internal override void SetMode(int Value)
		{
			if (FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
			{
				this.FMode = Value;
			}
			else
			{
				throw new EElKMIPCryptoProviderError("Not a symmetric cipher context");
			}
		}
		
		protected internal override int GetPadding()
		{
			int result;
			result = this.FPadding;
			return result;
		}
		
		protected internal override void SetPadding(int Value)
		{
			if (FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
			{
				this.FPadding = Value;
			}
			else
			{
				throw new EElKMIPCryptoProviderError("Not a symmetric cipher context");
			}
		}
		
		/// <summary>
		/// The context type must be known before the parameters are applied, because SetContextProp
		/// checks it for padding, nonce and tag size.
		/// </summary>
		protected internal void Init(TElCPParameters Params)
		{
			if (SBConstants.__Global.IsPublicKeyAlgorithm(this.FAlgorithm))
			{
				FContextType = TSBKMIPCryptoContextType.cctPKICrypto;
			}
			else if (SBConstants.__Global.IsSymmetricKeyAlgorithm(this.FAlgorithm))
			{
				FContextType = TSBKMIPCryptoContextType.cctSymCrypto;
			}
			else if (SBConstants.__Global.IsHashAlgorithm(this.FAlgorithm))
			{
				FContextType = TSBKMIPCryptoContextType.cctHash;
			}
			else if (SBConstants.__Global.IsMACAlgorithm(this.FAlgorithm))
			{
				FContextType = TSBKMIPCryptoContextType.cctHMAC;
			}
			else
			{
				FContextType = TSBKMIPCryptoContextType.cctUndefined;
			}
			// Each OID/value pair goes to SetContextProp in index order, so a later entry for the
			// same stored setting overwrites an earlier one; a null or empty list applies nothing.
			if (Params != null)
			{
				int i = 0;
				int LastIndex = Params.Count - 1;
				if (i <= LastIndex)
				{
					do
					{
						SetContextProp(Params.get_OIDs(i), Params[i]);
						i++;
					} while(i != LastIndex + 1);
				}
			}
			if (this.FOperation == TSBKMIPCryptoContextOperation.coEncrypt)
			{
				if (FContextType == TSBKMIPCryptoContextType.cctPKICrypto)
				{
					FActualUniqueIdentifier = (FKey as TElKMIPCryptoKey).FPublicUniqueIdentifier;
				}
				else
				{
					FActualUniqueIdentifier = (FKey as TElKMIPCryptoKey).FUniqueIdentifier;
				}
			}
			else if (this.FOperation == TSBKMIPCryptoContextOperation.coDecrypt)
			{
				FActualUniqueIdentifier = (FKey as TElKMIPCryptoKey).FUniqueIdentifier;
			}
			else if ((this.FOperation == TSBKMIPCryptoContextOperation.coSign) || (this.FOperation == TSBKMIPCryptoContextOperation.coSignHash))
			{
				FActualUniqueIdentifier = (FKey as TElKMIPCryptoKey).FUniqueIdentifier;
			}
			else if ((this.FOperation == TSBKMIPCryptoContextOperation.coVerify) || (this.FOperation == TSBKMIPCryptoContextOperation.coVerifyHash))
			{
				FActualUniqueIdentifier = (FKey as TElKMIPCryptoKey).FPublicUniqueIdentifier;
			}
			else if (this.FOperation == TSBKMIPCryptoContextOperation.coHMAC)
			{
				// A stored key is only used for HMAC when the algorithm is a MAC algorithm.
				if (FContextType == TSBKMIPCryptoContextType.cctHMAC)
				{
					FActualUniqueIdentifier = (FKey as TElKMIPCryptoKey).FUniqueIdentifier;
				}
				else
				{
					FActualUniqueIdentifier = "";
				}
			}
		}
		
		/// <summary>
		/// Key and mode are stored before Init runs, since Init reads FKey to choose the identifier
		/// and SetContextProp checks FMode for nonce and tag-size parameters.
		/// </summary>
		public TElKMIPCryptoContext(int Algorithm, int Mode, TElCustomCryptoKey Key, TSBKMIPCryptoContextOperation Operation, TElCustomCryptoProvider Prov, TElCPParameters Params) : base ()
		{
			FKey = Key;
			FAlgorithm = Algorithm;
			FOperation = Operation;
			FMode = Mode;
			// Default hash algorithm and padding value 1, kept until a parameter changes them.
			FHashAlgorithm = 28929;
			FPadding = 1;
			FProvider = Prov;
			FUseAlgorithmPrefix = true;
			FOperationDone = false;
			FOperationResult = -1;
			SBUtils.__Global.SetLength(ref FCorrelationValue, 0);
			SBUtils.__Global.SetLength(ref FData, 0);
			SBUtils.__Global.SetLength(ref FNonce, 0);
			FTagSize = 0;
			this.Init(Params);
		}
		
		/// <summary>
		/// Same setup as the other constructor, except the algorithm is looked up from its OID;
		/// AlgParams is not read.
		/// </summary>
		public TElKMIPCryptoContext(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TSBKMIPCryptoContextOperation Operation, TElCustomCryptoProvider Prov, TElCPParameters Params) : base ()
		{
			FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
			FKey = Key;
			FAlgorithm = this.Algorithm;
			FOperation = Operation;
			FMode = Mode;
			FHashAlgorithm = 28929;
			FPadding = 1;
			FProvider = Prov;
			FUseAlgorithmPrefix = true;
			FOperationDone = false;
			FOperationResult = -1;
			SBUtils.__Global.SetLength(ref FCorrelationValue, 0);
			SBUtils.__Global.SetLength(ref FData, 0);
			SBUtils.__Global.SetLength(ref FNonce, 0);
			FTagSize = 0;
			this.Init(Params);
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		/// <summary>
		/// Uses only the key size, one byte per 8 key bits plus one, and never reads InSize. A
		/// 2048-bit key gives 2048 &gt;&gt; 3 = 256, plus 1 = 257; with no key the result is 1.
		/// </summary>
		public override long EstimateOutputSize(long InSize)
		{
			long result;
			result = ((long) (GetKeySize() >> 3)) + 1;
			return result;
		}
		
		public override TElCustomCryptoContext Clone(TElCPParameters Params = null)
		{
			throw new EElKMIPCryptoProviderError(88093, "Cannot clone a context");
		}
		
		/// <summary>
		/// Property IDs not matched here return Default as passed.
		/// </summary>
		public override byte[] GetContextProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result;
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FUseAlgorithmPrefix);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
			{
				result = SBConstants.__Global.GetOIDByAlgorithm(FHashAlgorithm);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FInputIsHash);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
			{
				result = SBBufferUtils.__Global.CloneArray(FHashFuncOID);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
			{
				// Nonce and tag size exist only for a symmetric context in mode 6 or 7; any other
				// mode, or any other context type, throws.
				if (FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
				{
					if ((this.FMode == 6) || (this.FMode == 7))
					{
						result = SBBufferUtils.__Global.CloneArray(FNonce);
					}
					else
					{
						throw new EElKMIPCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
				}
				else
				{
					throw new EElKMIPCryptoProviderError(88092, "Not a symmetric cipher context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
			{
				if (FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
				{
					if ((this.FMode == 6) || (this.FMode == 7))
					{
						result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FTagSize);
					}
					else
					{
						throw new EElKMIPCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
				}
				else
				{
					throw new EElKMIPCryptoProviderError(88092, "Not a symmetric cipher context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
			{
				// OAEP is checked first, then PSS; with neither flag set the PKCS#1 scheme is
				// reported.
				if (FUseOAEP)
				{
					result = (byte[])SBCryptoProv.__Global.SB_ALGSCHEME_OAEP;
				}
				else if (FUsePSS)
				{
					result = (byte[])SBCryptoProv.__Global.SB_ALGSCHEME_PSS;
				}
				else
				{
					result = (byte[])SBCryptoProv.__Global.SB_ALGSCHEME_PKCS1;
				}
			}
			else
			{
				result = Default;
			}
			return result;
		}
		
		/// <summary>
		/// Property IDs not matched by any branch are ignored without error.
		/// </summary>
		public override void SetContextProp(byte[] PropID, byte[] Value)
		{
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
			{
				var ValueArray = (System.Array)Value;
				int ValueLength;
				if (Value != null)
				{
					ValueLength = ((System.Array) ValueArray).Length;
				}
				else
				{
					ValueLength = 0;
				}
				// A null or empty value leaves the current hash algorithm unchanged.
				if (ValueLength > 0)
				{
					FHashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Value, false);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
			{
				bool InputIsHash;
				InputIsHash = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
				// Only false is accepted; true throws, so FInputIsHash always stays false.
				if (InputIsHash)
				{
					throw new EElKMIPCryptoProviderError(88083, "Unsupported InputIsHash value ({0})", SBBufferUtils.__Global.BinaryToString(Value));
				}
				FInputIsHash = false;
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
			{
				FHashFuncOID = SBBufferUtils.__Global.CloneArray(Value);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
			{
				bool UseAlgPrefix;
				UseAlgPrefix = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
				// Only true is accepted; false throws, so FUseAlgorithmPrefix always stays true.
				if (!UseAlgPrefix)
				{
					throw new EElKMIPCryptoProviderError(88083, "Unsupported UseAlgorithmPrefix value ({0})", SBBufferUtils.__Global.BinaryToString(Value));
				}
				FUseAlgorithmPrefix = true;
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE))
			{
				if (FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
				{
					// PKCS#5 maps to 1, ANSI X9.23 to 2, and a null or empty value to 0; for
					// example an empty array selects no padding, while any other non-empty value
					// throws.
					if (SBBufferUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_PKCS5))
					{
						Padding = 1;
					}
					else if (SBBufferUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_ANSIX923))
					{
						Padding = 2;
					}
					else
					{
						var PaddingArray = (System.Array)Value;
						int PaddingLength;
						if (Value != null)
						{
							PaddingLength = ((System.Array) PaddingArray).Length;
						}
						else
						{
							PaddingLength = 0;
						}
						if (PaddingLength == 0)
						{
							Padding = 0;
						}
						else
						{
							throw new EElKMIPCryptoProviderError(88083, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(Value));
						}
					}
				}
				else
				{
					throw new EElKMIPCryptoProviderError("Not a symmetric cipher context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
			{
				if (FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
				{
					if ((this.FMode == 6) || (this.FMode == 7))
					{
						FNonce = SBBufferUtils.__Global.CloneArray(Value);
					}
					else
					{
						throw new EElKMIPCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
				}
				else
				{
					throw new EElKMIPCryptoProviderError(88092, "Not a symmetric cipher context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
			{
				if (FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
				{
					if ((this.FMode == 6) || (this.FMode == 7))
					{
						// The tag size is read as an integer from the buffer, with 0 passed as the
						// fallback value.
						FTagSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
					}
					else
					{
						throw new EElKMIPCryptoProviderError(88076, "Invalid cipher mode of operation");
					}
				}
				else
				{
					throw new EElKMIPCryptoProviderError(88092, "Not a symmetric cipher context");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
			{
				// Each accepted scheme sets both flags, so OAEP and PSS are never on together; an
				// unknown value throws and leaves both flags as they were.
				if (SBBufferUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_PKCS1))
				{
					FUseOAEP = false;
					FUsePSS = false;
				}
				else if (SBBufferUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_OAEP))
				{
					FUseOAEP = true;
					FUsePSS = false;
				}
				else if (SBBufferUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_PSS))
				{
					FUseOAEP = false;
					FUsePSS = true;
				}
				else
				{
					throw new EElKMIPCryptoProviderError(88083, "Unsupported property value ({0})", SBBufferUtils.__Global.BinaryToString(Value));
				}
			}
		}
	}
}
