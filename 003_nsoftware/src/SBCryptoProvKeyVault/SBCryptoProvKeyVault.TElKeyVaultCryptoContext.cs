/*
 * Holds the state of one operation on a vault-held key. The constructor reads the key and the
 * parameters once and fixes the algorithm choice. Sign and verify operations get a signature
 * algorithm from DetermineSignatureAlgorithm, and every other operation code gets an encryption
 * algorithm from DetermineEncryptionAlgorithm. No method here sends a request. Input builds up in
 * FData through AppendData, and output is given to StoreResult and read back through GetResult and
 * IsFinished. The block size, digest size, mode and padding accessors, the context properties and
 * cloning all raise errors.
 */
using SBCryptoProv;
using SBBufferUtils;
using SBConstants;
using SBKeyVault;
using SBSymbols;
using SBUtils;

namespace SBCryptoProvKeyVault
{
	internal class TElKeyVaultCryptoContext : TElCustomCryptoContext
	{
		/// <summary>
		/// Algorithm codes compared with Key.Algorithm, with the hash code taken from the
		/// parameters, and with the MGF code resolved from an OID.
		/// </summary>
		private const int KeyAlgorithmRsa = 29697;

		private const int KeyAlgorithmEc = 29701;

		private const int HashAlgorithmSha256 = 28932;

		private const int HashAlgorithmSha384 = 28933;

		private const int HashAlgorithmSha512 = 28934;

		private const int MgfSha256 = 516;

		private const int MgfSha384 = 517;

		private const int MgfSha512 = 518;

		/// <summary>
		/// Operation codes that select the signature path in the constructor; any other operation
		/// value takes the encryption path.
		/// </summary>
		private const int OperationSign = 4;

		private const int OperationVerify = 6;

		/// <summary>
		/// Input gathered by AppendData in call order; it starts as an empty array.
		/// </summary>
		protected internal byte[] FData;

		protected internal TSBKeyVaultEncryptionAlgorithm FEncryptionAlgorithm;

		protected internal int FHashAlgorithm;

		protected internal int FKeyAlgorithm;

		protected internal int FKeyBits;

		protected internal string FKeyName;

		protected internal int FOperation;

		/// <summary>
		/// Stays empty until StoreResult is called; IsFinished tests its length.
		/// </summary>
		protected internal byte[] FResult;

		protected internal TSBKeyVaultSignatureAlgorithm FSignatureAlgorithm;

		/// <summary>
		/// Starts from vaultRSA1_5 and changes only when the algorithm-scheme parameter equals the
		/// OAEP scheme. In that case a hash parameter equal to the SHA-1 OID gives vaultRSA_OAEP,
		/// and any other or absent hash gives vaultRSA_OAEP_256. Null parameters, or a missing or
		/// different scheme, keep vaultRSA1_5.
		/// </summary>
		protected internal TSBKeyVaultEncryptionAlgorithm DetermineEncryptionAlgorithm(int KeyAlgorithm, TElCPParameters Params)
		{
			byte[] value;
			TSBKeyVaultEncryptionAlgorithm result = TSBKeyVaultEncryptionAlgorithm.vaultRSA1_5;
			if (Params == null)
			{
				return result;
			}
			value = Params.GetFirstValueByOID((byte[])SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME);
			if ((value == null ? 0 : value.Length) != 0 && SBBufferUtils.__Global.CompareContent(value, SBCryptoProv.__Global.SB_ALGSCHEME_OAEP))
			{
				value = Params.GetFirstValueByOID((byte[])SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM);
				if ((value == null ? 0 : value.Length) != 0 && SBBufferUtils.__Global.CompareContent(value, SBConstants.__Global.SB_OID_SHA1))
				{
					result = TSBKeyVaultEncryptionAlgorithm.vaultRSA_OAEP;
				}
				else
				{
					result = TSBKeyVaultEncryptionAlgorithm.vaultRSA_OAEP_256;
				}
			}
			return result;
		}

		/// <summary>
		/// The default depends only on the key type: vaultRS256 for KeyAlgorithmRsa and vaultES256
		/// for anything else. It is returned unchanged when Params is null, so without parameters
		/// even an EC key on a P-384 curve gets vaultES256.
		/// </summary>
		protected internal TSBKeyVaultSignatureAlgorithm DetermineSignatureAlgorithm(int KeyAlgorithm, int HashAlgorithm, string Curve, TElCPParameters Params)
		{
			byte[] value;
			int mgfAlgorithm;
			TSBKeyVaultSignatureAlgorithm result;
			if (KeyAlgorithm == KeyAlgorithmRsa)
			{
				result = TSBKeyVaultSignatureAlgorithm.vaultRS256;
			}
			else
			{
				result = TSBKeyVaultSignatureAlgorithm.vaultES256;
			}
			if (Params == null)
			{
				return result;
			}
			// For RSA, an absent scheme parameter keeps vaultRS256. A PKCS#1 scheme picks the
			// algorithm by HashAlgorithm, while a PSS scheme picks it by the MGF algorithm, so the
			// hash argument plays no part for PSS.
			if (KeyAlgorithm == KeyAlgorithmRsa)
			{
				value = Params.GetFirstValueByOID((byte[])SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME);
				if ((value == null ? 0 : value.Length) != 0)
				{
					if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProv.__Global.SB_ALGSCHEME_PKCS1))
					{
						// Hash codes other than the three listed leave vaultRS256 in place.
						switch (HashAlgorithm)
						{
							case HashAlgorithmSha256:
								result = TSBKeyVaultSignatureAlgorithm.vaultRS256;
								break;
							case HashAlgorithmSha384:
								result = TSBKeyVaultSignatureAlgorithm.vaultRS384;
								break;
							case HashAlgorithmSha512:
								result = TSBKeyVaultSignatureAlgorithm.vaultRS512;
								break;
						}
					}
					else if (SBBufferUtils.__Global.CompareContent(value, SBCryptoProv.__Global.SB_ALGSCHEME_PSS))
					{
						value = Params.GetFirstValueByOID((byte[])SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM);
						if ((value == null ? 0 : value.Length) != 0)
						{
							// The MGF OID is turned into an algorithm code and compared with the
							// three MGF constants; an empty or unmatched value leaves vaultRS256.
							mgfAlgorithm = SBConstants.__Global.GetAlgorithmByOID(value, false);
							switch (mgfAlgorithm)
							{
								case MgfSha256:
									result = TSBKeyVaultSignatureAlgorithm.vaultPS256;
									break;
								case MgfSha384:
									result = TSBKeyVaultSignatureAlgorithm.vaultPS384;
									break;
								case MgfSha512:
									result = TSBKeyVaultSignatureAlgorithm.vaultPS512;
									break;
							}
						}
					}
				}
			}
			else if (KeyAlgorithm == KeyAlgorithmEc)
			{
				// EC keys are matched by curve name ignoring case, so "p-384" gives vaultES384; an
				// unknown curve keeps vaultES256.
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, "P-256"))
				{
					result = TSBKeyVaultSignatureAlgorithm.vaultES256;
				}
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, "P-256K"))
				{
					result = TSBKeyVaultSignatureAlgorithm.vaultES256K;
				}
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, "P-384"))
				{
					result = TSBKeyVaultSignatureAlgorithm.vaultES384;
				}
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, "P-521"))
				{
					result = TSBKeyVaultSignatureAlgorithm.vaultES512;
				}
			}
			return result;
		}

		protected internal override int GetAlgorithm()
		{
			int result = FKeyAlgorithm;
			return result;
		}

		protected internal override int GetAlgorithmClass()
		{
			int result = FProvider.GetAlgorithmClass(FKeyAlgorithm);
			return result;
		}

		protected internal override int GetBlockSize()
		{
			// Block size, digest size, mode and padding are not supported by this context: both
			// their getters and their setters raise the unsupported-feature error.
			throw new EElKeyVaultCryptoProviderError(88066, "Unsupported feature");
		}

		protected internal override int GetDigestSize()
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Unsupported feature");
		}

		protected internal override int GetKeySize()
		{
			// FKeyBits is filled only for sign and verify contexts; encryption contexts report 0.
			int result = FKeyBits;
			return result;
		}

		protected internal override int GetMode()
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Unsupported feature");
		}

		protected internal override int GetPadding()
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Unsupported feature");
		}

		protected internal override void SetBlockSize(int Value)
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Unsupported feature");
		}

		protected internal override void SetDigestSize(int Value)
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Unsupported feature");
		}

		protected internal override void SetKeySize(int Value)
		{
			// The key size comes from the key at construction and cannot be set.
			throw new EElKeyVaultCryptoProviderError(88091, "Cannot modify read-only property");
		}

		protected internal override void SetMode(int Value)
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Unsupported feature");
		}

		protected internal override void SetPadding(int Value)
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Unsupported feature");
		}

		/// <summary>
		/// Key.CryptoProvider becomes the provider that GetAlgorithmClass asks, and the key handle
		/// is kept as KeyName.
		/// </summary>
		public TElKeyVaultCryptoContext(int Operation, TElKeyVaultCryptoKey Key, TElCPParameters Params)
		{
			TElKeyVaultCryptoContext self = this;
			FProvider = Key.CryptoProvider;
			FOperation = Operation;
			FData = SBUtils.__Global.EmptyArray();
			FResult = SBUtils.__Global.EmptyArray();
			FKeyAlgorithm = Key.Algorithm;
			FKeyName = Key.GetKeyHandle();
			if (Operation == OperationSign || Operation == OperationVerify)
			{
				// The hash algorithm, key size and signature algorithm are filled only on the sign
				// and verify path.
				FHashAlgorithm = __Global.GetHashAlgorithmFromECParams(Params);
				FKeyBits = Key.Bits;
				FSignatureAlgorithm = self.DetermineSignatureAlgorithm(FKeyAlgorithm, FHashAlgorithm, Key.GetCurve(), Params);
			}
			else
			{
				// Every other operation code stores a zero hash and zero key bits, which
				// GetKeySize and EstimateOutputSize then report.
				FHashAlgorithm = 0;
				FKeyAlgorithm = Key.Algorithm;
				FKeyBits = 0;
				FEncryptionAlgorithm = self.DetermineEncryptionAlgorithm(FKeyAlgorithm, Params);
			}
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FData);
			SBUtils.__Global.ReleaseString(ref FKeyName);
			SBUtils.__Global.ReleaseArray(ref FResult);
			base.Destroy();
		}

		public void AppendData(byte[] Data)
		{
			// Each call appends to what is already held, so data given in chunks ends up as one
			// array in call order.
			FData = SBBufferUtils.__Global.SBConcatArrays(FData, Data);
		}

		public override TElCustomCryptoContext Clone(TElCPParameters Params = null)
		{
			throw new EElKeyVaultCryptoProviderError(88093, "Cannot clone a context");
		}

		public override long EstimateOutputSize(long InSize)
		{
			// The estimate is one byte more than the key size in bytes, and InSize is not used. A
			// 2048-bit signing key gives 2048 >> 3 + 1 = 257, and an encryption context, having
			// zero key bits, gives 1.
			long result = (GetKeySize() >> 3) + 1;
			return result;
		}

		public override byte[] GetContextProp(byte[] PropID, byte[] Default = null)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		public byte[] GetResult()
		{
			byte[] result = FResult;
			return result;
		}

		public bool IsFinished()
		{
			byte[] stored = FResult;
			// A stored result of length zero also counts as unfinished.
			bool result = !((stored == null ? 0 : stored.Length) == 0);
			return result;
		}

		public void ResetResult()
		{
			// Puts an empty array back, so IsFinished reports false again.
			SBUtils.__Global.ReleaseArray(ref FResult);
			FResult = SBUtils.__Global.EmptyArray();
		}

		public override void SetContextProp(byte[] PropID, byte[] Value)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		public void StoreResult(byte[] Data)
		{
			FResult = SBBufferUtils.__Global.CloneArray(Data);
		}

		public byte[] Data
		{
			get
			{
				return FData;
			}
		}

		public TSBKeyVaultEncryptionAlgorithm EncryptionAlgorithm
		{
			get
			{
				return FEncryptionAlgorithm;
			}
		}

		public string KeyName
		{
			get
			{
				return FKeyName;
			}
		}

		public TSBKeyVaultSignatureAlgorithm SignatureAlgorithm
		{
			get
			{
				return FSignatureAlgorithm;
			}
		}
	}
}
