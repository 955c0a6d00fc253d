/*
 * Wraps a key that lives in Windows CryptoAPI or CNG as a library crypto key. It keeps exported
 * key blobs and decoded values (RSA modulus and exponent, DSA p/q/g/y, EC curve and point, GOST
 * parameter sets, symmetric value and IV) next to native handles for a certificate context, a
 * provider context, a key and a CNG key. Imports decode the input, take the first provider in the
 * owning provider's list that supports the algorithm, create a key container and import an MS key
 * blob into it. Exports copy the stored blobs, and the private blob is loaded from the
 * certificate's provider when first needed. Provider contexts may be cached per key, and each
 * cached or copied handle holds its own reference through CryptContextAddRef or the CNG handle
 * manager, so every add-ref must be paired with a release in Reset or the load paths.
 */
using System;
using System.Runtime.InteropServices;
using SBCryptoProv;
using SBWinCrypt;
using SBECCommon;
using SBASN1Tree;
using SBTypes;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBWinCrypt.__Global;
using static SBCryptoProv.__Global;

namespace SBCryptoProvWin32
{
	internal partial class TElWin32CryptoKey : TElCustomCryptoKey
	{
		
		/// <summary>
		/// Certificate context pointer set through SetKeyProp; Reset frees it with
		/// CertFreeCertificateContext and Clone gives the copy its own duplicate.
		/// </summary>
		protected internal nint FCertContext;
		
		/// <summary>
		/// Private key data. It is either parsed out of an exported PRIVATEKEYBLOB or copied raw by
		/// ImportSecret; a non-empty value makes GetIsExportable return true without asking the
		/// provider.
		/// </summary>
		protected internal byte[] FPrivateKeyBlob;
		
		/// <summary>
		/// Public key bytes exactly as passed to ImportPublic; RefreshPublicKeyValues decodes them
		/// into FRSAM/FRSAE or FDSAY, and SaveCNGPublicKeyBlobRSA rewrites them as an MS blob.
		/// </summary>
		protected internal byte[] FPublicKeyBlob;
		
		/// <summary>
		/// Passed as the last argument of DecodePublicKey in RefreshPublicKeyValues; set from
		/// SB_KEYPROP_RSA_RAWKEY.
		/// </summary>
		protected internal bool FRawPublicKey;
		
		/// <summary>
		/// RSA modulus and, on the next field, public exponent, filled by the RSA imports and by
		/// RefreshPublicKeyValues and compared byte by byte in Equals.
		/// </summary>
		protected internal byte[] FRSAM;
		
		protected internal byte[] FRSAE;
		
		/// <summary>
		/// DSA domain values; with FDSAY they feed UpdateDSAPublicKey, which builds a native public
		/// key only once all four are non-empty.
		/// </summary>
		protected internal byte[] FDSAP;
		
		protected internal byte[] FDSAQ;
		
		protected internal byte[] FDSAG;
		
		protected internal byte[] FDSAY;
		
		/// <summary>
		/// Library algorithm identifier; Reset sets it to SB_ALGORITHM_UNKNOWN, and Generate saves
		/// and restores it around its own Reset.
		/// </summary>
		protected internal int FAlgorithm;
		
		/// <summary>
		/// CryptoAPI key handle inside FProv; every import destroys the old handle before storing a
		/// new one.
		/// </summary>
		protected internal nint FHandle;
		
		/// <summary>
		/// Provider context that FHandle or FCNGKeyHandle belongs to; it is a CryptoAPI context
		/// unless FCNGKeyHandle is set, in which case it is released through the CNG handle
		/// manager.
		/// </summary>
		protected internal nint FProv;
		
		/// <summary>
		/// CNG key handle; together with a non-zero FProv it makes IsCNGKey true, and Reset frees
		/// it with NCryptFreeObject.
		/// </summary>
		protected internal nint FCNGKeyHandle;
		
		/// <summary>
		/// Provider context kept between calls when context caching is on; it holds its own
		/// reference, so ObtainCertificateContext adds one more for each caller.
		/// </summary>
		protected internal nint FCachedProv;
		
		/// <summary>
		/// Second cached context; it receives PIN updates from SetKeyProp, shares a reference with
		/// clones and is released by Reset and DestroyPrivateKeyContainer.
		/// </summary>
		protected internal nint FCachedAESProv;
		
		/// <summary>
		/// Key spec that was recorded together with FCachedProv and is handed back on a cache hit.
		/// </summary>
		protected internal uint FCachedKeySpec;
		
		/// <summary>
		/// CNG key handle paired with FCachedProv; LoadPrivateKeyFromContext skips freeing a handle
		/// equal to it because the cache still owns it.
		/// </summary>
		protected internal nint FCachedCNGKeyHandle;
		
		/// <summary>
		/// Raw symmetric key bytes; Generate fills them with random data and AcquireKeyObject wraps
		/// them in a plaintext key blob.
		/// </summary>
		protected internal byte[] FValue;
		
		/// <summary>
		/// IV for symmetric keys; AcquireKeyObject sets it on the native key only for modes other
		/// than ECB and block.
		/// </summary>
		protected internal byte[] FIV;
		
		/// <summary>
		/// String label value; it is only stored, cloned and cleared here.
		/// </summary>
		protected internal byte[] FStrLabel;
		
		/// <summary>
		/// Salt size property, set back to 20 by Reset.
		/// </summary>
		protected internal int FSaltSize;
		
		/// <summary>
		/// True when this object owns a reference to FProv; AcquireKeyObject clears it because the
		/// context it receives belongs to the caller.
		/// </summary>
		protected internal bool FReleaseProv;
		
		/// <summary>
		/// Provider type and, on the next field, provider name used to create the container;
		/// DestroyPrivateKeyContainer reuses both to delete the keyset.
		/// </summary>
		protected internal int FProvType;
		
		protected internal string FProvName;
		
		/// <summary>
		/// Name of the key container in use; it is empty for in-memory containers, which stops
		/// DestroyPrivateKeyContainer from trying to delete anything.
		/// </summary>
		protected internal string FContName;
		
		/// <summary>
		/// Provider and container names given through SetKeyProp; when empty, the names stored in
		/// the certificate's key-provider property are used instead.
		/// </summary>
		protected internal string FUserProvName;
		
		protected internal string FUserContName;
		
		/// <summary>
		/// PINs applied to each provider context this key acquires or holds; a PIN is applied only
		/// when it is non-empty.
		/// </summary>
		protected internal byte[] FKeyExchangePIN;
		
		protected internal byte[] FSignaturePIN;
		
		/// <summary>
		/// Set when a private key was imported (and, on the next field, generated) into this key's
		/// container; GetIsSecret relies on them for container keys without a certificate.
		/// </summary>
		protected internal bool FImportedPrivateKey;
		
		protected internal bool FGeneratedPrivateKey;
		
		/// <summary>
		/// Set by CreatePrivateKeyContainer so that Reset and the imports delete the container;
		/// Clone clears it on the copy so only the original deletes.
		/// </summary>
		protected internal bool FReleaseContainer;
		
		/// <summary>
		/// Set by Persistentiate; while true, DestroyPrivateKeyContainer releases handles but keeps
		/// the keyset.
		/// </summary>
		protected internal bool FDoPersistentiate;
		
		/// <summary>
		/// Key spec read from the certificate property during the last private-key acquisition;
		/// ObtainCertificateContext returns it to callers and caches it.
		/// </summary>
		protected internal uint FLastKeySpec;
		
		/// <summary>
		/// Key spec recorded by AcquireCertificateContextPub, kept apart from FLastKeySpec.
		/// </summary>
		protected internal uint FLastPubKeySpec;
		
		/// <summary>
		/// Guards SecurityCriticalDispose so it runs once, whether reached from Dispose or from the
		/// finalizer.
		/// </summary>
		protected internal bool FSecCriticalDisposed;

		// ECC parameters
		
		protected internal TElECDomainParameters FECDomainParameters;
		
		/// <summary>
		/// True once both public point coordinates are non-empty, or after a GOST point is set.
		/// </summary>
		protected internal bool FECPublicKey;
		
		/// <summary>
		/// True when FECD holds a non-empty private scalar.
		/// </summary>
		protected internal bool FECSecretKey;
		
		/// <summary>
		/// Public point coordinates; for GOST keys each half of the 64-byte point is stored with
		/// its bytes reversed.
		/// </summary>
		protected internal byte[] FECQX;
		
		protected internal byte[] FECQY;
		
		/// <summary>
		/// Encoded public point bytes exactly as given to SB_KEYPROP_EC_Q.
		/// </summary>
		protected internal byte[] FECQ;
		
		/// <summary>
		/// EC private scalar; ClonePublic empties it on the public copy.
		/// </summary>
		protected internal byte[] FECD;
		
		/// <summary>
		/// Point-format flags; SetKeyProp derives them from the first byte of an encoded point or
		/// sets them directly.
		/// </summary>
		protected internal bool FECCompressPoints;
		
		protected internal bool FECHybridPoints;
		
		/// <summary>
		/// Only copied by Clone in this class.
		/// </summary>
		protected internal bool FECStrictKeyValidation;
		
		/// <summary>
		/// Hash algorithm looked up from an OID through GetHashAlgorithmByOID.
		/// </summary>
		protected internal int FHashAlgorithm;

		// GOST parameters
		
		protected internal byte[] FGOSTParamSet;
		
		/// <summary>
		/// GOST digest and, on the next field, encryption parameter set OIDs, stored and cloned as
		/// given.
		/// </summary>
		protected internal byte[] FGOSTDigestParamSet;
		
		protected internal byte[] FGOSTEncryptionParamSet;

		/// <summary>
		/// Local copies of library algorithm identifiers compared with FAlgorithm.
		/// </summary>
		private const int SB_ALGORITHM_ASYMMETRIC_RSA = 29697;
		private const int SB_ALGORITHM_ASYMMETRIC_DSS = 29698;
		private const int SB_ALGORITHM_PBE_EXPORT = 29700;
		private const int SB_ALGORITHM_ASYMMETRIC_GOST_R_34_10_2001 = 29706;
		private const int SB_ALGORITHM_UNKNOWN = 32767;

		/// <summary>
		/// Curve and field identifiers; Clone uses them to decide whether full custom curve
		/// parameters must be copied.
		/// </summary>
		private const int SB_CURVE_CUSTOM = 25088;
		private const int SB_EC_FIELD_PRIME = 24577;
		private const int SB_EC_FIELD_BINARY = 24578;
		private const int SB_EC_FIELD_CUSTOM = 24832;

		/// <summary>
		/// First byte of an encoded EC point: 2 or 3 marks a compressed point and 6 or 7 a hybrid
		/// one, as in the SEC 1 encoding.
		/// </summary>
		private const byte SB_EC_POINT_COMPRESSED_Y0 = 2;
		private const byte SB_EC_POINT_COMPRESSED_Y1 = 3;
		private const byte SB_EC_POINT_HYBRID_Y0 = 6;
		private const byte SB_EC_POINT_HYBRID_Y1 = 7;

		/// <summary>
		/// ASN.1 tag number of INTEGER, used to check the DSA public key encoding.
		/// </summary>
		private const int SB_ASN1_INTEGER = 2;

		/// <summary>
		/// Library symmetric mode identifiers that MapModeToWin32Flag translates.
		/// </summary>
		private const int SB_SYMENC_MODE_DEFAULT = 0;
		private const int SB_SYMENC_MODE_BLOCK = 1;
		private const int SB_SYMENC_MODE_CBC = 2;
		private const int SB_SYMENC_MODE_CFB8 = 3;
		private const int SB_SYMENC_MODE_ECB = 5;

		/// <summary>
		/// Key kind argument for WriteMSKeyBlob and WriteMSPublicKeyBlob.
		/// </summary>
		private const int SB_KEY_BLOB_RSA = 1;
		private const int SB_KEY_BLOB_DSS = 2;

		/// <summary>
		/// CryptoAPI cipher mode values written as the KP_MODE key parameter.
		/// </summary>
		private const uint CRYPT_MODE_CBC = 1u;
		private const uint CRYPT_MODE_ECB = 2u;
		private const uint CRYPT_MODE_CFB = 4u;

		/// <summary>
		/// CryptoAPI blob types, blob version and key parameter id used when building and exporting
		/// key blobs.
		/// </summary>
		private const byte PLAINTEXTKEYBLOB = 8;
		private const byte CURRENT_KEY_BLOB_VERSION = 2;
		private const uint PUBLICKEYBLOB = 6u;
		private const uint PRIVATEKEYBLOB = 7u;
		private const uint KP_ALGID = 7u;

		/// <summary>
		/// CryptoAPI key specs for the two key pairs a container can hold.
		/// </summary>
		private const uint AT_KEYEXCHANGE = 1u;
		private const uint AT_SIGNATURE = 2u;

		/// <summary>
		/// CryptoAPI provider types used when acquiring contexts and matching providers.
		/// </summary>
		private const int PROV_RSA_FULL = 1;
		private const uint PROV_RSA_AES = 24u;

		/// <summary>
		/// Certificate property that stores the CRYPT_KEY_PROV_INFO structure naming the key's
		/// container and provider.
		/// </summary>
		private const uint CERT_KEY_PROV_INFO_PROP_ID = 2u;

		/// <summary>
		/// CryptAcquireContext flags for creating, deleting, machine-wide and ephemeral keysets.
		/// </summary>
		private const uint CRYPT_NEWKEYSET = 8u;
		private const uint CRYPT_DELETEKEYSET = 16u;
		private const uint CRYPT_MACHINE_KEYSET = 32u;
		private const uint CRYPT_VERIFYCONTEXT = 0xF0000000u;

		/// <summary>
		/// CryptImportKey flags that mark an imported key exportable or user-protected.
		/// </summary>
		private const uint CRYPT_EXPORTABLE = 1u;
		private const uint CRYPT_USER_PROTECTED = 2u;

		/// <summary>
		/// Provider parameters that take a key exchange or signature PIN.
		/// </summary>
		private const uint PP_KEYEXCHANGE_PIN = 32u;
		private const uint PP_SIGNATURE_PIN = 33u;

		/// <summary>
		/// Bits of the CNG Key Usage property that GetIsSecret tests.
		/// </summary>
		private const uint NCRYPT_ALLOW_DECRYPT_FLAG = 1u;
		private const uint NCRYPT_ALLOW_SIGNING_FLAG = 2u;

		/// <summary>
		/// Hash and key algorithm identifiers for the PBE export path of LoadPrivateKeyFromKey.
		/// </summary>
		private const uint PBEHashAlgorithm = 32798u;
		private const uint PBEKeyAlgorithm = 26143u;

		/// <summary>
		/// Error codes passed to EElWin32CryptoProviderError.
		/// </summary>
		private const int ecSCPW32NotSupported = 88066;
		private const int ecSCPW32UnknownECField = 88069;
		private const int ecSCPWInvalidKeyMaterial = 88070;
		private const int ecSCPW32IncorrectPropValue = 88077;
		private const int ecSCPW32BufferTooSmall = 88080;
		private const int ecSCPWIncompatibleAlgorithm = 88081;
		private const int ecSCPWInvalidKeyFormat = 88085;
		private const int ecSCPW32CloneFailed = 88093;
		private const int ecSCPW32ExportFailed = 88107;
		private const int ecSCPW32Failed = 88265;
		private const int ecSCPW32AcquireFailed = 88266;
		
		/// <summary>
		/// Loads the private key behind the certificate context into FPrivateKeyBlob, or with
		/// CheckPresenseOnly only reports whether it could be exported; with no certificate context
		/// the result is false.
		/// </summary>
		protected internal bool LoadPrivateKeyFromWin32(bool CheckPresenseOnly = false)
		{
			nint CertStore;
			bool result = false;
			CertStore = 0;
			var Context = GetContextAndStore(ref CertStore);
			if (Context == IntPtr.Zero) return result;
			result = LoadPrivateKeyFromContext(Context, CheckPresenseOnly);
			return result;
		}

		/// <summary>
		/// Returns FCertContext and, when it is set, reads the CERT_CONTEXT structure to hand back
		/// its store handle; CertStore stays as passed when there is no context.
		/// </summary>
		protected internal nint GetContextAndStore(ref nint CertStore)
		{
			CERT_CONTEXT CertContext;
			var Context = FCertContext;
			if (Context != IntPtr.Zero)
			{
				CertContext = new CERT_CONTEXT();
				Marshal.PtrToStructure(Context, CertContext);
				CertStore = CertContext.hCertStore;
			}
			return Context;
		}

		/// <summary>
		/// Gets a provider through ObtainCertificateContext, which may reuse the cache, opens the
		/// user key under the recorded spec with the other spec as fallback, exports it through
		/// LoadPrivateKeyFromKey and then gives back every handle it took.
		/// </summary>
		protected internal bool LoadPrivateKeyFromContext(nint Context, bool CheckPresenseOnly = false)
		{
			nint Prov;
			nint CNGKeyHandle;
			nint Key;
			uint ByPass;
			uint NCKeyType;
			bool result = false;
			ByPass = 0;
			Prov = 0;
			CNGKeyHandle = 0;
			Key = 0;
			if (ObtainCertificateContext(ref Prov, ref ByPass, ref CNGKeyHandle, false, IsContextCachingEnabled()))
			{
				// Chooses the fallback spec: a recorded 2 (signature) falls back to 1 (key
				// exchange), and any other value, 1 or 0, falls back to 2.
				if (ByPass == 2) NCKeyType = 1; else NCKeyType = 2;
				try
				{
					// CryptGetUserKey returns non-zero on success, so the second call runs only
					// when the first one fails, and Key then holds whichever key was found.
					if (!(CryptGetUserKey(Prov, ByPass, ref Key) == 0) || !(CryptGetUserKey(Prov, NCKeyType, ref Key) == 0))
					{
						try
						{
							result = LoadPrivateKeyFromKey(Prov, Key, CheckPresenseOnly);
						}
						finally
						{
							// Only the key handle is destroyed here; the provider is released by
							// the outer finally.
							CryptDestroyKey(Key);
						}
					}
				}
				finally
				{
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "LoadPrivateKeyFromContext", "Releasing context (9)");
					// Balances the reference ObtainCertificateContext handed out: CNG providers go
					// back through the handle manager and CryptoAPI contexts through
					// CryptReleaseContext, while a CNG key handle that is also the cached one is
					// left for Reset to free.
					if (Prov != 0)
					{
						if (CNGKeyHandle != 0)
						{
							if (CNGKeyHandle != FCachedCNGKeyHandle)
								NCryptFreeObject(CNGKeyHandle);
							__Global.CNGCryptoProviderHandleManager().FreeCNGStorageProvider(Prov);
						}
						else
							CryptReleaseContext(Prov, 0);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Exports Key as a PRIVATEKEYBLOB in two calls (size, then data), parses it with
		/// ParseMSKeyBlob and stores the key data in FPrivateKeyBlob; returns false when export or
		/// parsing fails.
		/// </summary>
		protected internal bool LoadPrivateKeyFromKey(nint Prov, nint Key, bool CheckPresenseOnly = false)
		{
			uint ByteLen;
			nint Buffer;
			byte[] TmpKey = null;
			byte[] TmpIV = null;
			byte[] BlobData = null;
			int Index;
			nint PBESessionKey;
			byte[] KeyBlob;
			uint AlgIDValue;
			GCHandle AH;
			nint HashKey;
			bool result = true;
			ByteLen = 0;
			PBESessionKey = 0;
			HashKey = 0;
			SetLength(ref TmpKey, 0);
			// PBE export path: hashes a fixed string and writes the key algorithm id as four
			// little-endian bytes; 26143 is 0x661F, so TmpIV becomes 1F 66 00 00.
			if (FAlgorithm == SB_ALGORITHM_PBE_EXPORT)
			{
				CryptCreateHash(Prov, PBEHashAlgorithm, 0, 0, ref HashKey);
				TmpKey = BytesOfString("password");
				AH = GCHandle.Alloc(TmpKey, GCHandleType.Pinned);
				try
				{
					CryptHashData(HashKey, Marshal.UnsafeAddrOfPinnedArrayElement(TmpKey, 0), (uint)(((TmpKey == null) ? 0L : TmpKey.LongLength)), 0);
				}
				finally
				{
					AH.Free();
				}

				AlgIDValue = PBEKeyAlgorithm;
				SetLength(ref TmpIV, 4);
				TmpIV[0] = (byte)(AlgIDValue & 255);
				TmpIV[1] = (byte)((AlgIDValue >> 8) & 255);
				TmpIV[2] = (byte)((AlgIDValue >> 16) & 255);
				TmpIV[3] = (byte)((AlgIDValue >> 24));

				AH = GCHandle.Alloc(TmpIV, GCHandleType.Pinned);
				try
				{
					CryptSetKeyParam(PBESessionKey, KP_ALGID, Marshal.UnsafeAddrOfPinnedArrayElement(TmpIV, 0), 0);
				}
				finally
				{
					AH.Free();
				}
			}
			// With a null buffer, CryptExportKey only reports the size it needs in ByteLen; a zero
			// return means the provider refused the export, for example for a key that is not
			// exportable.
			if (CryptExportKey(Key, PBESessionKey, PRIVATEKEYBLOB, 0, IntPtr.Zero, ref ByteLen) == 0)
			{
				result = false;
				return result;
			}
			// A presence check stops after the size query: a non-zero size counts as an exportable
			// private key.
			if (CheckPresenseOnly)
			{
				result = (ByteLen != 0);
				return result;
			}
			SetLength(ref BlobData, (int)ByteLen);

			// Unmanaged buffer for the export; it is freed in the finally block whatever happens.
			Buffer = Marshal.AllocCoTaskMem((int)ByteLen);
			try
			{
				if (CryptExportKey(Key, PBESessionKey, PRIVATEKEYBLOB, 0, Buffer, ref ByteLen) != 0)
				{
					Index = 0;
					// The second export call may report a smaller length, so the managed copy is
					// sized again before Marshal.Copy.
					SetLength(ref BlobData, (int)ByteLen);
					Marshal.Copy(Buffer, BlobData, 0, (int)ByteLen);
					int AlgID;
					KeyBlob = null;
					// First ParseMSKeyBlob call runs with an empty output and leaves the needed
					// length in Index; KeyBlob is sized from it and parsed again, with 0 meaning
					// success.
					SBMSKeyBlob.__Global.ParseMSKeyBlob(BlobData, ref KeyBlob, ref Index, out AlgID);
					SetLength(ref KeyBlob, Index);
					try
					{
						if (SBMSKeyBlob.__Global.ParseMSKeyBlob(BlobData, ref KeyBlob, ref Index, out AlgID) == 0)
						{
							// Stores a separate copy of the parsed key data.
							FPrivateKeyBlob = SBBufferUtils.__Global.CloneArray(KeyBlob);
						}
						else
							result = false;
					}
					finally
					{
                    }
                }
				else
					result = false;
			}
			finally
			{
				// Empties the intermediate copy of the exported blob before the unmanaged buffer
				// is freed.
				SetLength(ref BlobData, 0);
				Marshal.FreeCoTaskMem(Buffer);
			}
			return result;
		}

		/// <summary>
		/// Same two-step export and parse as LoadPrivateKeyFromKey, but for a PUBLICKEYBLOB with no
		/// session key, storing the result in FPublicKeyBlob.
		/// </summary>
		protected internal bool LoadPublicKeyFromKey(nint Prov, nint Key)
		{
			uint NBytes;
			nint PubKeyBuf;
			byte[] BlobData = null;
			byte[] KeyBlob;
			int Index;
			bool result = true;
			NBytes = 0;
			// A zero return from the size query means the public key cannot be exported, and the
			// method reports false.
			if (CryptExportKey(Key, 0, PUBLICKEYBLOB, 0, IntPtr.Zero, ref NBytes) == 0)
			{
				result = false;
				return result;
			}
			SetLength(ref BlobData, (int)NBytes);

			PubKeyBuf = Marshal.AllocCoTaskMem((int)NBytes);
			try
			{
				if (CryptExportKey(Key, 0, PUBLICKEYBLOB, 0, PubKeyBuf, ref NBytes) != 0)
				{
					Index = 0;
					// The length may change between the two export calls, so the array is sized to
					// the final value.
					SetLength(ref BlobData, (int)NBytes);
					Marshal.Copy(PubKeyBuf, BlobData, 0, (int)NBytes);
					KeyBlob = null;
					int tmpAlgorithm;
					// First parse reports the needed size through Index; the second parse fills
					// KeyBlob and returns 0 on success.
					SBMSKeyBlob.__Global.ParseMSKeyBlob(BlobData, ref KeyBlob, ref Index, out tmpAlgorithm);
					SetLength(ref KeyBlob, Index);
					try
					{
						if (SBMSKeyBlob.__Global.ParseMSKeyBlob(BlobData, ref KeyBlob, ref Index, out tmpAlgorithm) == 0)
						{
							FPublicKeyBlob = SBBufferUtils.__Global.CloneArray(KeyBlob);
						}
						else
							result = false;
					}
					finally
					{
                    }
                }
				else
					result = false;
			}
			finally
			{
				SetLength(ref BlobData, 0);
				Marshal.FreeCoTaskMem(PubKeyBuf);
			}
			return result;
		}

		/// <summary>
		/// Reads the key-provider property of the certificate and opens its container as a
		/// PROV_RSA_AES context with the default provider and the stored flags; the user container
		/// name wins over the stored one.
		/// </summary>
		protected internal bool AcquireCertificateContextAES(ref nint Prov)
		{
			nint PropInfo;
			uint PropSize;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextAES", "Start");
			bool result = false;
			if (FCertContext == IntPtr.Zero) return result;
			PropSize = 0;
			// First property call with a null buffer only fills PropSize; the buffer is then
			// allocated to that size.
			CertGetCertificateContextProperty(FCertContext, CERT_KEY_PROV_INFO_PROP_ID, IntPtr.Zero, ref PropSize);
			PropInfo = Marshal.AllocCoTaskMem((int)PropSize);
			try
			{
				if (CertGetCertificateContextProperty(FCertContext, CERT_KEY_PROV_INFO_PROP_ID, PropInfo, ref PropSize) != 0)
				{
					var KeyProvInfo = new _CRYPT_KEY_PROV_INFO();
					Marshal.PtrToStructure(PropInfo, KeyProvInfo);
					string PreferredContainer;
					// A null or empty user container name falls back to the name stored in the
					// certificate property.
					if ((FUserContName != null ? FUserContName.Length : 0) == 0)
						PreferredContainer = Marshal.PtrToStringUni(KeyProvInfo.pwszContainerName);
					else
						PreferredContainer = FUserContName;
					string PreferredPrivider;
					if ((FUserProvName != null ? FUserProvName.Length : 0) == 0)
						PreferredPrivider = Marshal.PtrToStringUni(KeyProvInfo.pwszProvName);
					else
						PreferredPrivider = FUserProvName;
					try
					{
						result = CryptAcquireContext(ref Prov, PreferredContainer, null, PROV_RSA_AES, KeyProvInfo.dwFlags) != 0;
					}
					finally
					{
                    }

                    // The key spec is recorded even when acquisition failed, but PINs are only set
                    // on a context that was opened.
                    FLastKeySpec = KeyProvInfo.dwKeySpec;
					if (result)
						SetProvPINs(Prov);
				}
			}
			finally
			{
				Marshal.FreeCoTaskMem(PropInfo);
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (result)
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextAES", "Result=true");
				else
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextAES", "Result=false");
			}
			return result;
		}

		/// <summary>
		/// Opens the FContName container with the default PROV_RSA_AES provider and flags 0,
		/// recording AT_SIGNATURE as the key spec and applying PINs on success.
		/// </summary>
		protected internal bool AcquireKeyContextAES(ref nint Prov)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireKeyContextAES", "Start");
			var result = CryptAcquireContext(ref Prov, FContName, null, PROV_RSA_AES, 0) != 0;
			FLastKeySpec = AT_SIGNATURE;
			if (result)
				SetProvPINs(Prov);
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (result)
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireKeyContextAES", "Result=true");
				else
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireKeyContextAES", "Result=false");
			}
			return result;
		}

		/// <summary>
		/// Like AcquireCertificateContextAES, but passes the provider name and type from the
		/// certificate property, uses no acquisition flags and records the spec in FLastPubKeySpec.
		/// </summary>
		protected internal bool AcquireCertificateContextPub(ref nint Prov, bool AESCtx = false)
		{
			nint PropInfo;
			uint PropSize;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextPub", "Start");
			bool result = false;
			if (FCertContext == IntPtr.Zero) return result;
			PropSize = 0;
			CertGetCertificateContextProperty(FCertContext, CERT_KEY_PROV_INFO_PROP_ID, IntPtr.Zero, ref PropSize);
			PropInfo = Marshal.AllocCoTaskMem((int)PropSize);
			try
			{
				if (CertGetCertificateContextProperty(FCertContext, CERT_KEY_PROV_INFO_PROP_ID, PropInfo, ref PropSize) != 0)
				{
					var KeyProvInfo = new _CRYPT_KEY_PROV_INFO();
					Marshal.PtrToStructure(PropInfo, KeyProvInfo);

					string PreferredContainer;
					// User-supplied names override the container and provider stored in the
					// certificate property; an empty override counts as none.
					if ((FUserContName != null ? FUserContName.Length : 0) == 0)
						PreferredContainer = Marshal.PtrToStringUni(KeyProvInfo.pwszContainerName);
					else
						PreferredContainer = FUserContName;

					string PreferredPrivider;
					if ((FUserProvName != null ? FUserProvName.Length : 0) == 0)
						PreferredPrivider = Marshal.PtrToStringUni(KeyProvInfo.pwszProvName);
					else
						PreferredPrivider = FUserProvName;
					try
					{
						result = CryptAcquireContext(ref Prov, PreferredContainer, PreferredPrivider, KeyProvInfo.dwProvType, 0) != 0;
					}
					finally
					{
                    }

                    FLastPubKeySpec = KeyProvInfo.dwKeySpec;
					if (result)
						SetProvPINs(Prov);
				}
			}
			finally
			{
				Marshal.FreeCoTaskMem(PropInfo);
			}
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (result)
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextPub", "Result=true");
				else
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "AcquireCertificateContextPub", "Result=false");
			}
			return result;
		}

		/// <summary>
		/// Returns a provider for the certificate key and its key spec. With caching off or in a
		/// presence check the caller gets the only reference; on a cache hit or a cache fill the
		/// cache keeps one reference and the caller gets an extra one, which the caller must
		/// release.
		/// </summary>
		protected internal bool ObtainCertificateContext(ref nint Prov, ref uint KeySpec, ref nint CNGKeyHandle, bool CheckPresenseOnly, bool UseCache)
		{
			CNGKeyHandle = 0;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "ObtainCertificateContext", "Obtaining the certificate context");
			bool result;
			if (CheckPresenseOnly || !UseCache)
			{
				result = AcquireCertificateContext(ref Prov, ref CNGKeyHandle, CheckPresenseOnly);
				if (result)
					KeySpec = FLastKeySpec;
			}
			else
			{
				// Cache hit: reuses FCachedProv and adds a reference through CryptoAPI or the CNG
				// manager, depending on whether the cached key is a CNG key.
				if (FCachedProv != IntPtr.Zero)
				{
					Prov = FCachedProv;
					KeySpec = FCachedKeySpec;
					if (!CachedIsCNGKey())
						CryptContextAddRef(Prov, 0, 0);
					else
					{
						CNGKeyHandle = FCachedCNGKeyHandle;
						__Global.CNGCryptoProviderHandleManager().CNGStorageProviderAddRef(Prov);
					}
					result = true;
				}
				else
				{
					result = AcquireCertificateContext(ref Prov, ref CNGKeyHandle, CheckPresenseOnly);
					// A success with a zero provider is not cached, since there is no handle to
					// keep.
					if (result && Prov != IntPtr.Zero)
					{
						KeySpec = FLastKeySpec;
						// FCachedCNGKeyHandle is stored before CachedIsCNGKey runs, so the check
						// sees the new handle and picks the right reference counter.
						FCachedProv = Prov;
						FCachedCNGKeyHandle = CNGKeyHandle;
						if (!CachedIsCNGKey())
							CryptContextAddRef(Prov, 0, 0);
						else
							__Global.CNGCryptoProviderHandleManager().CNGStorageProviderAddRef(Prov);
						FCachedKeySpec = FLastKeySpec;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Decodes FPublicKeyBlob into the stored values: RSA fills modulus and exponent, and DSA
		/// expects one ASN.1 INTEGER holding Y. Other algorithms and an empty blob leave everything
		/// unchanged.
		/// </summary>
		protected internal void RefreshPublicKeyValues()
		{
			int ModulusBits;
			int ExponentBits;
			byte[] Random = null;
			byte[] EmptyBuffer = null;
			if ((FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0) > 0)
			{
				if (Algorithm == SB_ALGORITHM_ASYMMETRIC_RSA)
				{
					// First DecodePublicKey call with empty buffers only reports the sizes; a size
					// of zero or less means the blob cannot be decoded, so both values are
					// cleared.
					ModulusBits = 0;
					ExponentBits = 0;
					SBRSA.__Global.DecodePublicKey(FPublicKeyBlob, ref EmptyBuffer, ref ModulusBits, ref EmptyBuffer, ref ExponentBits, ref Random, FRawPublicKey);
					if (ModulusBits <= 0 || ExponentBits <= 0)
					{
						SetLength(ref FRSAM, 0);
						SetLength(ref FRSAE, 0);
						return;
					}
					SetLength(ref FRSAM, ModulusBits);
					SetLength(ref FRSAE, ExponentBits);
					// Second call fills the sized buffers and may lower the lengths, which are
					// applied again before TrimParams.
					if (SBRSA.__Global.DecodePublicKey(FPublicKeyBlob, ref FRSAM, ref ModulusBits, ref FRSAE, ref ExponentBits, ref Random, FRawPublicKey))
					{
						SetLength(ref FRSAM, ModulusBits);
						SetLength(ref FRSAE, ExponentBits);
						// TrimParams passes all six RSA and DSA fields through TrimParam, not only
						// the two just decoded.
						TrimParams();
					}
					else
					{
						SetLength(ref FRSAM, 0);
						SetLength(ref FRSAE, 0);
					}
				}
				else if (Algorithm == SB_ALGORITHM_ASYMMETRIC_DSS)
				{
					var DecodedSeq = TElASN1ConstrainedTag.CreateInstance();
					try
					{
						var Success = false;
						if (DecodedSeq.LoadFromBuffer(FPublicKeyBlob, 0, FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0))
						{
							// Only a sequence with exactly one field of INTEGER type is accepted;
							// any other shape leaves FDSAY empty.
							if (DecodedSeq.Count == 1 && DecodedSeq.GetField(0).CheckType(SB_ASN1_INTEGER, false))
							{
								FDSAY = ((TElASN1CustomTag)DecodedSeq.GetField(0)).Content;
								Success = true;
							}
						}
						if (!Success)
							SetLength(ref FDSAY, 0);
					}
					finally
					{
						// FreeAndNil takes an object reference, so the tag goes through a local
						// object variable and is cast back.
						object copy = DecodedSeq; 
						FreeAndNil(ref copy);
						DecodedSeq = (TElASN1ConstrainedTag)copy;
					}
				}
			}
		}

		/// <summary>
		/// Passes each stored RSA and DSA value through TrimParam and stores the result back in the
		/// same field.
		/// </summary>
		protected internal void TrimParams()
		{
			FRSAM = __Global.TrimParam(FRSAM);
			FRSAE = __Global.TrimParam(FRSAE);
			FDSAP = __Global.TrimParam(FDSAP);
			FDSAQ = __Global.TrimParam(FDSAQ);
			FDSAG = __Global.TrimParam(FDSAG);
			FDSAY = __Global.TrimParam(FDSAY);
		}

		/// <summary>
		/// For symmetric algorithms, replaces FHandle with a key imported from FValue into the
		/// given provider and sets its IV and cipher mode; for other algorithms nothing is done.
		/// </summary>
		protected internal void AcquireKeyObject(TElWin32AlgorithmInfo AlgInfo, int Mode, nint Prov)
		{
			byte[] Key = null;
			nint Handle;
			int Ret;
			int ValueLen;
			uint ModeC;
			GCHandle AH;
			byte[] BytePart = null;
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(AlgInfo.FAlgorithm))
			{
				if (FHandle != IntPtr.Zero)
					CryptDestroyKey(FHandle);
				FHandle = 0;
				ValueLen = (FValue != null ? FValue.Length : 0);
				// Builds a plaintext key blob: 8-byte header (blob type, version, two reserved
				// zero bytes, algorithm id little-endian), a 4-byte little-endian key length, then
				// the key. A 16-byte key gives a 28-byte blob with Key[8] = 16 and Key[9..11] = 0.
				SetLength(ref Key, 12 + ValueLen);
				Key[0] = PLAINTEXTKEYBLOB;
				Key[1] = CURRENT_KEY_BLOB_VERSION;
				Key[2] = 0;
				Key[3] = 0;
				Key[4] = (byte)(AlgInfo.FWin32Algorithm & 255);
				Key[5] = (byte)((AlgInfo.FWin32Algorithm >> 8) & 255);
				Key[6] = (byte)((AlgInfo.FWin32Algorithm >> 16) & 255);
				Key[7] = (byte)((AlgInfo.FWin32Algorithm >> 24) & 255);
				Key[8] = (byte)(ValueLen & 255);
				Key[9] = (byte)((ValueLen >> 8) & 255);
				Key[10] = (byte)((ValueLen >> 16) & 255);
				Key[11] = (byte)((ValueLen >> 24) & 255);

				SBBufferUtils.__Global.SBMove(FValue, 0, Key, 12, ValueLen);

				Handle = 0;
				AH = GCHandle.Alloc(Key, GCHandleType.Pinned);
				try
				{
					// CryptImportKey returns 0 on failure; the last Win32 error is read at once
					// and placed in the exception.
					if (CryptImportKey(Prov, Marshal.UnsafeAddrOfPinnedArrayElement(Key, 0), (uint)(((Key == null) ? 0L : Key.LongLength)), 0, 0, ref Handle) == 0)
					{
						Ret = Marshal.GetLastWin32Error();
						throw new EElWin32CryptoProviderError(ecSCPW32Failed, Ret, "Win32 error: {0}", Ret);
					}
				}
				finally
				{
					AH.Free();
				}
				// IV and mode are set only for modes other than ECB and block and only when an IV
				// is present; all other cases get ECB mode.
				if (Mode != SB_SYMENC_MODE_ECB && Mode != SB_SYMENC_MODE_BLOCK && (FIV != null ? FIV.Length : 0) > 0)
				{
					AH = GCHandle.Alloc(FIV, GCHandleType.Pinned);
					try
					{
						CryptSetKeyParam(Handle, __Global.KP_IV, Marshal.UnsafeAddrOfPinnedArrayElement(FIV, 0), 0);
					}
					finally
					{
						AH.Free();
					}

					// Maps the library mode; for example CFB8 (3) becomes CRYPT_MODE_CFB (4), and
					// the four little-endian bytes are 04 00 00 00.
					ModeC = MapModeToWin32Flag(Mode);
					SetLength(ref BytePart, 4);
					BytePart[0] = (byte)(ModeC % 256);
					BytePart[1] = (byte)((ModeC >> 8) % 256);
					BytePart[2] = (byte)((ModeC >> 16) % 256);
					BytePart[3] = (byte)((ModeC >> 24) % 256);
					AH = GCHandle.Alloc(BytePart, GCHandleType.Pinned);
					try
					{
						CryptSetKeyParam(Handle, __Global.KP_MODE, Marshal.UnsafeAddrOfPinnedArrayElement(BytePart, 0), 0);
					}
					finally
					{
						AH.Free();
					}
				}
				else
				{
					ModeC = CRYPT_MODE_ECB;
					SetLength(ref BytePart, 4);
					BytePart[0] = (byte)(ModeC % 256);
					BytePart[1] = (byte)((ModeC >> 8) % 256);
					BytePart[2] = (byte)((ModeC >> 16) % 256);
					BytePart[3] = (byte)((ModeC >> 24) % 256);
					AH = GCHandle.Alloc(BytePart, GCHandleType.Pinned);
					try
					{
						CryptSetKeyParam(Handle, __Global.KP_MODE, Marshal.UnsafeAddrOfPinnedArrayElement(BytePart, 0), 0);
					}
					finally
					{
						AH.Free();
					}
				}
				// The provider belongs to the caller, so FReleaseProv is cleared to stop Reset
				// from releasing it.
				FHandle = Handle;
				FProv = Prov;
				FReleaseProv = false;
			}
		}

		/// <summary>
		/// Opens a new keyset and makes it this key's provider context: releases any context it
		/// owns, picks or generates a container name, acquires with CRYPT_NEWKEYSET plus optional
		/// ephemeral and machine flags, applies PINs and records type and name for later deletion.
		/// </summary>
		protected internal void CreatePrivateKeyContainer(int ProvType, string ProvName, string ContainerName = "", bool InMemoryContainer = false)
		{
			byte[] TempName = null;
			uint CryptOptions;
			if (FProv != IntPtr.Zero && FReleaseProv)
			{
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "CreatePrivateKeyContainer", "Releasing context (10)");
				CryptReleaseContext(FProv, 0);
			}
			if ((ContainerName != null ? ContainerName.Length : 0) == 0)
			{
				// A missing name is replaced by "SBB" followed by the string form of 16 random
				// bytes, so each generated container gets a new name.
				SetLength(ref TempName, 16);
				SBRandom.__Global.SBRndGenerate(TempName, 0, TempName != null ? TempName.Length : 0);
				FContName = "SBB" + SBBufferUtils.__Global.BinaryToString(TempName);
			}
			else
				FContName = ContainerName;
			CryptOptions = CRYPT_NEWKEYSET;
			if (InMemoryContainer)
			{
				// An in-memory container gets an empty name, which also makes
				// DestroyPrivateKeyContainer skip the delete call later.
				CryptOptions = CryptOptions | CRYPT_VERIFYCONTEXT; // do not persist the key to registry
				FContName = "";
			}

			// The machine keyset flag follows the provider option, so containers are created in
			// the machine store when it is set.
			if (((TElWin32CryptoProviderOptions)FCryptoProvider.Options).FUseLocalMachineAccount)
				CryptOptions = CryptOptions | CRYPT_MACHINE_KEYSET;

			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "CreatePrivateKeyContainer", "Acquiring context (4), provider=" + ProvName + ", container=" + FContName);
			string AProvName;
			// An empty provider name is passed as null, which makes CryptoAPI use the default
			// provider of ProvType.
			if ((ProvName != null ? ProvName.Length : 0) == 0)
				AProvName = null;
			else
				AProvName = ProvName;
			// Failure throws after any earlier context was already released, so FProv is not
			// usable after the exception.
			if (CryptAcquireContext(ref FProv, FContName, AProvName, (uint)ProvType, CryptOptions) == 0)
				throw new EElWin32CryptoProviderError(ecSCPW32AcquireFailed, "Failed to acquire provider context. Provider type: {0}, name: {1}.", ProvType, ProvName);
			SetProvPINs(FProv);

			FProvType = ProvType;
			FProvName = ProvName;
			// The new container is owned and not marked persistent until Persistentiate is called.
			FReleaseContainer = true;
			FDoPersistentiate = false;
		}

		/// <summary>
		/// Releases the owned, cached and AES contexts, then deletes the keyset named by FContName
		/// unless Persistentiate was called, and clears the container bookkeeping.
		/// </summary>
		protected internal void DestroyPrivateKeyContainer()
		{
			nint Prov;
			uint CryptOptions;
			Prov = 0;
			if (FProv != IntPtr.Zero && FReleaseProv)
			{
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "DestroyPrivateKeyContainer", "Releasing context (11)");
				CryptReleaseContext(FProv, 0);
				FProv = 0;
			}
			// Cached contexts are released and zeroed before the delete call and before the names
			// are cleared.
			if (FCachedProv != IntPtr.Zero)
			{
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "DestroyPrivateKeyContainer", "Releasing context (12)");
				CryptReleaseContext(FCachedProv, 0);
				FCachedProv = 0;
			}
			if (FCachedAESProv != IntPtr.Zero)
			{
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "DestroyPrivateKeyContainer", "Releasing context (13)");
				CryptReleaseContext(FCachedAESProv, 0);
				FCachedAESProv = 0;
			}
			FCachedKeySpec = 0;
			// Deletion must target the same store the container was created in, so the machine
			// keyset flag is chosen from the same option.
			if (((TElWin32CryptoProviderOptions)FCryptoProvider.Options).UseLocalMachineAccount)
				CryptOptions = CRYPT_MACHINE_KEYSET;
			else
				CryptOptions = 0;
			if ((FContName != null ? FContName.Length : 0) != 0)
			{
				if (!FDoPersistentiate)
					CryptAcquireContext(ref Prov, FContName, FProvName, (uint)FProvType, CRYPT_DELETEKEYSET | CryptOptions);
				FContName = "";
				FProvName = "";
				FReleaseContainer = false;
			}
		}

		/// <summary>
		/// Rebuilds the native DSA public key from the stored P, Q, G and Y. It does nothing until
		/// all four are non-empty; then it drops the current key, context and container, picks a
		/// DSS provider, builds an MS DSS public blob and imports it into a new container.
		/// </summary>
		protected internal void UpdateDSAPublicKey()
		{
			bool SuitableProvFound;
			TElWin32ProviderInfo ProviderInfo;
			int I;
			int Ret;
			byte[] PubKeyBlob = null;
			nint NewKey;
			GCHandle AH;
			uint Status;
			string ProvName;
			NewKey = 0;
			try
			{
				if ((FDSAP != null ? FDSAP.Length : 0) > 0 && (FDSAQ != null ? FDSAQ.Length : 0) > 0 && (FDSAG != null ? FDSAG.Length : 0) > 0 && (FDSAY != null ? FDSAY.Length : 0) > 0)
				{
					if (FHandle != IntPtr.Zero)
					{
						CryptDestroyKey(FHandle);
						FHandle = 0;
					}
					// The old context is released only if this object owns it, but FProv is
					// cleared in both cases.
					if (FProv != IntPtr.Zero && FReleaseProv)
					{
						CryptReleaseContext(FProv, 0);
						if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "UpdateDSAPublicKey", "Releasing context (8)");
					}
					FProv = 0;
					if (FReleaseContainer && (FContName != null ? FContName.Length : 0) > 0)
						DestroyPrivateKeyContainer();
					SuitableProvFound = false;
					ProviderInfo = null;
					// Takes the first provider supporting DSS; in FIPS mode providers not marked
					// FIPS-compliant are skipped.
					for (I = 0; I <= ((TElWin32CryptoProvider)FCryptoProvider).FProviderInfos.Count - 1; I++)
					{
						ProviderInfo = ((TElWin32ProviderInfo)((TElWin32CryptoProvider)FCryptoProvider).FProviderInfos[I]);
						if (((TElWin32CryptoProviderOptions)FCryptoProvider.Options).FFIPSMode && !ProviderInfo.FFIPSCompliant)
							continue;
						if (ProviderInfo.IsAlgorithmSupported(SB_ALGORITHM_ASYMMETRIC_DSS, 0, 0, ((TElWin32CryptoProviderOptions)FCryptoProvider.Options).FFIPSMode))
						{
							SuitableProvFound = true;
							break;
						}
					}
					if (!SuitableProvFound)
						throw new EElWin32CryptoProviderError(ecSCPWIncompatibleAlgorithm, "Unsupported algorithm ({0})", SB_ALGORITHM_ASYMMETRIC_DSS);
					Ret = 0;
					SetLength(ref PubKeyBlob, 0);
					// Two-pass blob write: the first call leaves the needed size in Ret, the array
					// is sized, and the second call fills it and reports success.
					SBMSKeyBlob.__Global.WriteMSDSSPublicKeyBlob(FDSAP, FDSAQ, FDSAG, FDSAY, ref PubKeyBlob, 0, ref Ret);
					SetLength(ref PubKeyBlob, Ret);
					if (!SBMSKeyBlob.__Global.WriteMSDSSPublicKeyBlob(FDSAP, FDSAQ, FDSAG, FDSAY, ref PubKeyBlob, 0, ref Ret))
						throw new EElWin32CryptoProviderError(ecSCPWInvalidKeyFormat, "Invalid key format");
					SetLength(ref PubKeyBlob, Ret);
					if ((FUserProvName != null ? FUserProvName.Length : 0) > 0)
						ProvName = FUserProvName;
					else
						ProvName = ProviderInfo.FProviderName;
					// The user container name is used when set; when empty,
					// CreatePrivateKeyContainer generates one, and the in-memory option can make
					// the container ephemeral.
					CreatePrivateKeyContainer(ProviderInfo.FProviderType, ProvName, FUserContName, ((TElWin32CryptoProviderOptions)FCryptoProvider.Options).FStorePublicKeysInMemoryContainers);
					AH = GCHandle.Alloc(PubKeyBlob, GCHandleType.Pinned);
					try
					{
						Status = CryptImportKey(FProv, Marshal.UnsafeAddrOfPinnedArrayElement(PubKeyBlob, 0), (uint)(((PubKeyBlob == null) ? 0L : PubKeyBlob.LongLength)), 0, 0, ref NewKey);
					}
					finally
					{
						AH.Free();
					}
					if (Status == 0)
					{
						Ret = Marshal.GetLastWin32Error();
						throw new EElWin32CryptoProviderError(ecSCPW32Failed, Ret, "Win32 error: {0}", Ret);
					}
					// The imported key is public only, so both private-key flags are cleared.
					FHandle = NewKey;
					FReleaseProv = true;
					FImportedPrivateKey = false;
					FGeneratedPrivateKey = false;
				}
			}
			finally
			{
				ReleaseArray(ref PubKeyBlob);
			}
		}

		/// <summary>
		/// Context caching depends on the Win32 provider's options; keys owned by any other
		/// provider type never cache.
		/// </summary>
		protected internal bool IsContextCachingEnabled()
		{
			bool result;
			if (FCryptoProvider is TElWin32CryptoProvider)
				result = ((TElWin32CryptoProviderOptions)((TElWin32CryptoProvider)FCryptoProvider).Options).FCacheKeyContexts;
			else
				result = false;
			return result;
		}

		/// <summary>
		/// Returns the enhanced RSA provider from the provider list in place of the base provider
		/// for keys longer than 1024 bits, when enhanced providers are allowed and either forcing
		/// or auto-selection is on; otherwise Info comes back unchanged.
		/// </summary>
		protected internal TElWin32ProviderInfo SubstituteRSAProviderIfNeeded(TElWin32ProviderInfo Info, int KeyBits)
		{
			bool AutoSelect;
			int I;
			TElWin32ProviderInfo TempProvInfo;
			TElWin32ProviderInfo result = Info;
			// The test is strictly greater: a 1024-bit key keeps the base provider, while a
			// 2048-bit key is moved to the enhanced one.
			if ((KeyBits > 1024 && (((TElWin32CryptoProviderOptions)FCryptoProvider.Options).FForceEnhancedCSPForLongKeys || ((TElWin32CryptoProviderOptions)FCryptoProvider.Options).FAutoSelectEnhancedCSP)) && ((TElWin32CryptoProviderOptions)FCryptoProvider.Options).FUseEnhancedCSP)
			{
				if (Info.FProviderType == PROV_RSA_FULL && Info.FProviderName == "Microsoft Base Cryptographic Provider v1.0")
				{
					// The outer test already requires one of the two options, so AutoSelect is
					// true whenever this point is reached.
					AutoSelect = false;
					if (((TElWin32CryptoProviderOptions)FCryptoProvider.Options).FAutoSelectEnhancedCSP)
						AutoSelect = true;
					else
					if (((TElWin32CryptoProviderOptions)FCryptoProvider.Options).FForceEnhancedCSPForLongKeys)
						AutoSelect = true;
					if (AutoSelect)
					{
						// If the enhanced provider is not in the list, the base provider is kept.
						for (I = 0; I <= ((TElWin32CryptoProvider)FCryptoProvider).FProviderInfos.Count - 1; I++)
						{
							TempProvInfo = ((TElWin32ProviderInfo)((TElWin32CryptoProvider)FCryptoProvider).FProviderInfos[I]);
							if (TempProvInfo.FProviderType == PROV_RSA_FULL && TempProvInfo.FProviderName == "Microsoft Enhanced Cryptographic Provider v1.0")
							{
								result = TempProvInfo;
								break;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Releases all native state through Reset and frees the EC domain parameters; the flag is
		/// set in finally, so a second call does nothing even if Reset threw.
		/// </summary>
		protected internal void SecurityCriticalDispose()
		{
			if (!FSecCriticalDisposed)
			{
				try
				{
					Reset();
					object TempVar = FECDomainParameters;
					FreeAndNil(ref TempVar); FECDomainParameters = (TElECDomainParameters)TempVar;
				}
				finally
				{
					FSecCriticalDisposed = true;
				}
			}
		}

		/// <summary>
		/// Applies the stored PINs to Prov. The key exchange PIN needs a provider; the signature
		/// PIN goes to the provider and also to this object's own CNG key, whatever provider was
		/// passed.
		/// </summary>
		protected internal void SetProvPINs(nint Prov)
		{
			if ((FKeyExchangePIN != null ? FKeyExchangePIN.Length : 0) > 0 && Prov != IntPtr.Zero)
				SetProvPIN(Prov, PP_KEYEXCHANGE_PIN, FKeyExchangePIN);
			if ((FSignaturePIN != null ? FSignaturePIN.Length : 0) > 0)
			{
				if (Prov != IntPtr.Zero)
					SetProvPIN(Prov, PP_SIGNATURE_PIN, FSignaturePIN);
				if (FCNGKeyHandle != IntPtr.Zero)
					SetCNGProvPIN(Prov, FCNGKeyHandle, FSignaturePIN);
			}
		}

		/// <summary>
		/// A key counts as CNG only when both a provider and a CNG key handle are present.
		/// </summary>
		protected internal bool IsCNGKey()
		{
			bool result = FProv != IntPtr.Zero && FCNGKeyHandle != IntPtr.Zero;
			return result;
		}

		protected internal bool CachedIsCNGKey()
		{
			bool result = FCachedProv != IntPtr.Zero && FCachedCNGKeyHandle != IntPtr.Zero;
			return result;
		}

		/// <summary>
		/// Non-EC keys always count as public; EC keys need a decoded public point or a CNG key
		/// handle.
		/// </summary>
		protected internal override bool GetIsPublic()
		{
			bool result;
			if (__Global.IsECAlgorithm(FAlgorithm))
				result = FECPublicKey || FCNGKeyHandle != IntPtr.Zero; // EC public key properties are empty for CNG keys
			else
				result = true;
			return result;
		}

		/// <summary>
		/// Decides whether a private key is available. With a certificate it probes the provider;
		/// otherwise a container key depends on whether a private key was imported or generated,
		/// and a bare CNG key on its Key Usage property.
		/// </summary>
		protected internal override bool GetIsSecret()
		{
			nint Prov;
			nint Key;
			nint CNGKeyHandle;
			bool result;
			bool ByPass;
			uint KeyUsage;
			uint ResultSize;
			byte[] Data;
			int Ret;
			GCHandle AH;
			nint pData;
			Key = 0;
			ResultSize = 0;
			Data = null;
			if (FCertContext != IntPtr.Zero)
			{
				Prov = 0;
				CNGKeyHandle = 0;
				// The presence-only acquisition returns a context that this method owns, so it is
				// released or freed below rather than cached.
				if (AcquireCertificateContext(ref Prov, ref CNGKeyHandle, true))
				{
					if (Prov != IntPtr.Zero)
					{
						if (CNGKeyHandle == IntPtr.Zero) // CAPI key
						{
							try
							{
								// Tries the signature key first and then the key exchange key; the
								// result is false only when both CryptGetUserKey calls fail.
								if ((CryptGetUserKey(Prov, AT_SIGNATURE, ref Key) == 0) && (CryptGetUserKey(Prov, AT_KEYEXCHANGE, ref Key) == 0))
									ByPass = false;
								else
									ByPass = true;
								result = ByPass;
								if (result)
									CryptDestroyKey(Key);
							}
							finally
							{
								if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
									SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "GetIsSecret", "Releasing context (1)");
								// Released in finally so the probe leaves no context open, even if
								// destroying the key throws.
								CryptReleaseContext(Prov, 0);
							}
						}
						else // CNG key
						{
							// A CNG key obtained from the certificate counts as secret; its handle
							// and provider reference are given back at once.
							result = true;
							NCryptFreeObject(CNGKeyHandle);
							__Global.CNGCryptoProviderHandleManager().FreeCNGStorageProvider(Prov);
						}
					}
					else
						result = true;
				}
				else
					result = false;
			}
			else
			if (FHandle != IntPtr.Zero && (FContName != null ? FContName.Length : 0) > 0)
			{
				result = FImportedPrivateKey || FGeneratedPrivateKey;
			}
			else
			if (FCNGKeyHandle != IntPtr.Zero)
			{
				result = false;
				KeyUsage = 0;
				SetLength(ref Data, 4);
				AH = GCHandle.Alloc(Data, GCHandleType.Pinned);
				try
				{
					pData = Marshal.UnsafeAddrOfPinnedArrayElement(Data, 0);
					// Reads the 4-byte Key Usage property into a pinned buffer; a non-zero status
					// leaves the result false.
					Ret = (int)NCryptGetProperty(FCNGKeyHandle, "Key Usage", pData, 4u, ref ResultSize, 0);
				}
				finally
				{
					AH.Free();
				}
				KeyUsage = GetDWordFromByteArrayLE(Data, 0);
				if (Ret == 0)
				{
					// Either bit is enough: a usage of 3 or 2 gives true, and 0 gives false.
					if (((NCRYPT_ALLOW_SIGNING_FLAG & KeyUsage) == NCRYPT_ALLOW_SIGNING_FLAG) || ((NCRYPT_ALLOW_DECRYPT_FLAG & KeyUsage) == NCRYPT_ALLOW_DECRYPT_FLAG))
						result = true;
				}
			}
			else
				result = false;
			return result;
		}

		/// <summary>
		/// A loaded private blob means exportable; otherwise asks the certificate's provider
		/// through a presence-only load, which is false without a certificate.
		/// </summary>
		protected internal override bool GetIsExportable()
		{
			bool result;
			if ((FPrivateKeyBlob != null ? FPrivateKeyBlob.Length : 0) > 0)
				result = true;
			else
				result = LoadPrivateKeyFromWin32(true);
			return result;
		}

		protected internal override bool GetIsPersistent()
		{
			bool result = true;
			return result;
		}

		protected internal override bool GetIsValid()
		{
			bool result = true;
			return result;
		}

		protected internal override int GetAlgorithm()
		{
			int result = FAlgorithm;
			return result;
		}

		protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			TElCustomCryptoKeyContainer result = null;
			return result;
		}

		/// <summary>
		/// Cipher mode cannot be read or set on this key type; both accessors throw.
		/// </summary>
		protected internal override int GetMode()
		{
			throw new EElWin32CryptoProviderError(ecSCPW32NotSupported, "Feature not available");
		}

		protected internal override void SetMode(int Value)
		{
			throw new EElWin32CryptoProviderError(ecSCPW32NotSupported, "Feature not available");
		}

		protected internal override byte[] GetIV()
		{
			byte[] result = FIV;
			return result;
		}

		/// <summary>
		/// Pushes the IV to the native key only when a key handle exists and the IV is at least 8
		/// bytes; any IV, including a shorter one, is still stored for later use.
		/// </summary>
		protected internal override void SetIV(byte[] Value)
		{
			GCHandle AH;
			if (FHandle != IntPtr.Zero && (Value != null ? Value.Length : 0) >= 8)
			{
				AH = GCHandle.Alloc(Value, GCHandleType.Pinned);
				try
				{
					CryptSetKeyParam(FHandle, __Global.KP_IV, Marshal.UnsafeAddrOfPinnedArrayElement(Value, 0), 0);
				}
				finally
				{
					AH.Free();
				}
			}
			FIV = SBBufferUtils.__Global.CloneArray(Value);
		}

		protected internal override byte[] GetValue()
		{
			byte[] result = FValue;
			return result;
		}

		/// <summary>
		/// Only the stored bytes change; an existing native key keeps its old value until
		/// AcquireKeyObject is called again.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			FValue = SBBufferUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Sets a PIN as a provider parameter. The PIN is copied into a buffer one byte longer
		/// whose last byte is zero, so a 4-byte PIN becomes 5 bytes and a null PIN a single zero
		/// byte.
		/// </summary>
		protected internal void SetProvPIN(nint Prov, uint PinParamConst, byte[] Value)
		{
			byte[] StrBuff = null;
			SetLength(ref StrBuff, (Value != null ? Value.Length : 0) + 1);
			SBBufferUtils.__Global.SBMove(Value, 0, StrBuff, 0, Value != null ? Value.Length : 0);
			StrBuff[(StrBuff != null ? StrBuff.Length : 0) - 1] = 0;
			GCHandle AH = GCHandle.Alloc(StrBuff, GCHandleType.Pinned);
			try
			{
				CryptSetProvParam(Prov, PinParamConst, Marshal.UnsafeAddrOfPinnedArrayElement(StrBuff, 0), 0);
			}
			finally
			{
				AH.Free();
			}
		}

		/// <summary>
		/// Sets the smart card PIN on a CNG key, only when the provider option to assign PINs is
		/// on; the PIN bytes are read as UTF-8, turned into a wide string and given two trailing
		/// zero bytes.
		/// </summary>
		protected internal void SetCNGProvPIN(nint Prov, IntPtr CNGKeyHandle, byte[] Value)
		{
			if (CNGKeyHandle == IntPtr.Zero) return;
			if (FCryptoProvider == null || !((TElWin32CryptoProviderOptions)FCryptoProvider.Options).FAssignSmartCardPins)
				return;
			string PINString = SBStrUtils.__Global.UTF8ToStr(Value);
			byte[] pinBuffer = SBBufferUtils.__Global.SBConcatArrays(SBStrUtils.__Global.StrToWideStr(PINString), (byte)0, (byte)0);
			GCHandle AH = GCHandle.Alloc(pinBuffer, GCHandleType.Pinned);
			try
			{
				NCryptSetProperty(CNGKeyHandle, "SmartCardPin", Marshal.UnsafeAddrOfPinnedArrayElement(pinBuffer, 0), (uint)(pinBuffer != null ? pinBuffer.Length : 0), 0);
            }
			finally
			{
				AH.Free();
			}
		}

		/// <summary>
		/// Native cleanup runs only for explicit disposal and only once; base disposal runs in
		/// finally even if the cleanup throws.
		/// </summary>
		protected internal override void Dispose(bool Disposing)
		{
			if (Disposing)
			{
				try
				{
					if (!FDisposed && !FSecCriticalDisposed)
						SecurityCriticalDispose();
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}

		protected internal override string GetKeyHandle()
		{
			string result = default(string);
			return result;
		}

		/// <summary>
		/// Handles are zeroed before Reset so it finds nothing to release, and FECDomainParameters
		/// must exist first because Reset calls its Reset.
		/// </summary>
		public TElWin32CryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FCertContext = 0;
			FHandle = 0;
			FProv = 0;
			FReleaseProv = true;
			FReleaseContainer = false;
			FCachedProv = 0;
			FCachedAESProv = 0;
			FCachedKeySpec = 0;
			FCachedCNGKeyHandle = 0;
			FCNGKeyHandle = 0;
			FSecCriticalDisposed = false;
			FECDomainParameters = new TElECDomainParameters();
			Reset();
		}

		/// <summary>
		/// Finalizer cleanup; an exception is passed to DefaultExceptionHandler and rethrown only
		/// when that handler returns true.
		/// </summary>
		~TElWin32CryptoKey()
		{
			try
			{
				if (!FDisposed && !FSecCriticalDisposed)
					SecurityCriticalDispose();
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
			}
		}

		/// <summary>
		/// Releases every native handle and returns the key to an empty state with an unknown
		/// algorithm. Keys are destroyed before their providers, and contexts before the container
		/// is deleted.
		/// </summary>
		public override void Reset()
		{
			if (FCertContext != IntPtr.Zero)
			{
				CertFreeCertificateContext(FCertContext);
				FCertContext = 0;
			}
			if (FHandle != IntPtr.Zero)
			{
				CryptDestroyKey(FHandle);
				FHandle = 0;
			}
			if (FProv != IntPtr.Zero)
			{
				if (FReleaseProv)
				{
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "Reset", "Releasing context (3)");
					// IsCNGKey reads FCNGKeyHandle, so that handle must still be set here; it is
					// freed only afterwards.
					if (IsCNGKey())
						__Global.CNGCryptoProviderHandleManager().FreeCNGStorageProvider(FProv);
					else
						CryptReleaseContext(FProv, 0);
				}
				FProv = 0;
			}
			if (FCNGKeyHandle != IntPtr.Zero)
			{
				NCryptFreeObject(FCNGKeyHandle);
				FCNGKeyHandle = 0;
			}
			if (FCachedProv != IntPtr.Zero)
			{
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "Reset", "Releasing context (4)");
				// Same ordering for the cache: CachedIsCNGKey needs FCachedCNGKeyHandle, which is
				// freed next.
				if (CachedIsCNGKey())
					__Global.CNGCryptoProviderHandleManager().FreeCNGStorageProvider(FCachedProv);
				else
					CryptReleaseContext(FCachedProv, 0);
				FCachedProv = 0;
			}
			if (FCachedCNGKeyHandle != IntPtr.Zero)
			{
				NCryptFreeObject(FCachedCNGKeyHandle);
				FCachedCNGKeyHandle = 0;
			}
			if (FCachedAESProv != IntPtr.Zero)
			{
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "Reset", "Releasing context (5)");
				CryptReleaseContext(FCachedAESProv, 0);
				FCachedAESProv = 0;
			}
			FCachedKeySpec = 0;
			// The container is deleted only after all contexts on it are released, and only when
			// this object created it.
			if (FReleaseContainer && (FContName != null ? FContName.Length : 0) > 0)
				DestroyPrivateKeyContainer();
			FContName = "";
			FUserContName = "";
			FUserProvName = "";
			SetLength(ref FPrivateKeyBlob, 0);
			SetLength(ref FPublicKeyBlob, 0);
			FRawPublicKey = false;
			FAlgorithm = SB_ALGORITHM_UNKNOWN;
			FCertContext = 0;
			FHandle = 0;
			FProv = 0;
			FImportedPrivateKey = false;
			FGeneratedPrivateKey = false;
			FDoPersistentiate = false;
			SetLength(ref FKeyExchangePIN, 0);
			SetLength(ref FSignaturePIN, 0);
			FECDomainParameters.Reset();
			FECPublicKey = false;
			FECSecretKey = false;
			SetLength(ref FECQX, 0);
			SetLength(ref FECQY, 0);
			SetLength(ref FECD, 0);
			SetLength(ref FGOSTParamSet, 0);
			SetLength(ref FGOSTDigestParamSet, 0);
			SetLength(ref FGOSTEncryptionParamSet, 0);
			SetLength(ref FStrLabel, 0);
			// Default salt size after a reset.
			FSaltSize = 20;
		}

		/// <summary>
		/// Symmetric keys get Bits &gt;&gt; 3 random bytes (128 gives 16; 130 also gives 16, since
		/// leftover bits are dropped) after a Reset that keeps the algorithm. RSA is passed to
		/// GenerateRSAKeyPair, and other algorithms throw.
		/// </summary>
		public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			int Algorithm;
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
			{
				Algorithm = FAlgorithm;
				Reset();
				FAlgorithm = Algorithm;

				SetLength(ref FValue, (int)(Bits >> 3));
				SBRandom.__Global.SBRndGenerate(FValue, 0, FValue != null ? FValue.Length : 0);
			}
			else
			if (FAlgorithm == SB_ALGORITHM_ASYMMETRIC_RSA)
				GenerateRSAKeyPair(Bits, Params);
			else
				throw new EElWin32CryptoProviderError(ecSCPW32NotSupported, "Feature not available");
		}

		public override void ChangeAlgorithm(int Algorithm)
		{
			// cannot dynamically change algoritm for this CP
			throw new EElWin32CryptoProviderError(ecSCPW32NotSupported, "Feature not available");
		}

		/// <summary>
		/// Stores the raw public bytes first, drops the native key, the owned context and the owned
		/// container, then imports by algorithm: RSA natively, EC as the point property, and DSA
		/// only through the Y extracted by RefreshPublicKeyValues.
		/// </summary>
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			SetLength(ref FPublicKeyBlob, (int)(Size));
			SBBufferUtils.__Global.SBMove(Buffer, StartIndex, FPublicKeyBlob, 0, FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0);

			if (FHandle != 0)
				CryptDestroyKey(FHandle);
			FHandle = 0;
			if (FProv != 0 && FReleaseProv)
			{
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "ImportPublic", "Releasing context (6)");
				CryptReleaseContext(FProv, 0);
			}
			FProv = 0;
			if (FReleaseContainer && (FContName != null ? FContName.Length : 0) > 0)
				DestroyPrivateKeyContainer();
			FImportedPrivateKey = false;
			FGeneratedPrivateKey = false;
			// Both RSA and EC receive the same bytes that were just stored in FPublicKeyBlob.
			if (FAlgorithm == SB_ALGORITHM_ASYMMETRIC_RSA)
				ImportRSAPublicKey(Buffer, (int)(StartIndex), (int)(Size));
			else
			if (__Global.IsECAlgorithm(FAlgorithm))
				SetKeyProp(SB_KEYPROP_EC_Q, FPublicKeyBlob);
			RefreshPublicKeyValues();
		}

		/// <summary>
		/// Symmetric input is unpacked by InternalImportPublic into algorithm id, value and IV.
		/// Asymmetric input is stored raw, the native state is dropped and RSA or DSA is imported
		/// into a new container; the key is then marked as imported even for other algorithms.
		/// </summary>
		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			int AlgID = 0;
			byte[] TempValue = null;
			byte[] TempIV = null;
			try
			{
				if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
				{
					InternalImportPublic(Buffer, (int)(StartIndex), (int)(Size), ref AlgID, ref TempValue, ref TempIV);
					FAlgorithm = AlgID;
					SetValue(TempValue);
					SetIV(TempIV);
				}
				else
				{
					SetLength(ref FPrivateKeyBlob, (int)(Size));
					SBBufferUtils.__Global.SBMove(Buffer, StartIndex, FPrivateKeyBlob, 0, FPrivateKeyBlob != null ? FPrivateKeyBlob.Length : 0);

					if (FHandle != 0)
						CryptDestroyKey(FHandle);
					FHandle = 0;
					if (FProv != 0 && FReleaseProv)
					{
						if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvWin32", "TEdHrp22ZjcjdnDcn", "ImportSecret", "Releasing context (7)");
						CryptReleaseContext(FProv, 0);
					}
					FProv = 0;
					if (FReleaseContainer && (FContName != null ? FContName.Length : 0) > 0)
						DestroyPrivateKeyContainer();
					if (FAlgorithm == SB_ALGORITHM_ASYMMETRIC_RSA)
						ImportRSAPrivateKey(Buffer, (int)(StartIndex), (int)(Size));
					else
					if (FAlgorithm == SB_ALGORITHM_ASYMMETRIC_DSS)
						ImportDSAPrivateKey(Buffer, (int)(StartIndex), (int)(Size));
					FImportedPrivateKey = true;
				}
			}
			finally
			{
				// The unpacked symmetric value and IV are released here; SetValue and SetIV keep
				// their own copies.
				ReleaseArrays(ref TempValue, ref TempIV);
			}
		}

		/// <summary>
		/// Size handshake: a zero Size or null buffer only reports the length; a large enough Size
		/// copies the blob and sets Size to its length; a smaller one throws. With a 140-byte blob,
		/// Size 0 gives 140 and Size 100 throws.
		/// </summary>
		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
			{
				InternalExportPublic(FAlgorithm, FValue, FIV, ref Buffer, (int)(StartIndex), ref Size);
			}
			else
			if (Size == 0 || Buffer == null)
				Size = FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0;
			else
			if ((Size) >= (FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0))
			{
				Size = FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0;
				SBBufferUtils.__Global.SBMove(FPublicKeyBlob, 0, Buffer, (int)(StartIndex), (int)(Size));
			}
			else
				throw new EElWin32CryptoProviderError(ecSCPW32BufferTooSmall, "Buffer too small");
		}

		/// <summary>
		/// Keys that are not exportable report Size 0 without an error; exportable ones load the
		/// private blob from the certificate if needed and then follow the same size handshake as
		/// ExportPublic.
		/// </summary>
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			if (IsExportable)
			{
				if ((FPrivateKeyBlob != null ? FPrivateKeyBlob.Length : 0) == 0)
					LoadPrivateKeyFromWin32();
				if (Size == 0 || Buffer == null)
					Size = FPrivateKeyBlob != null ? FPrivateKeyBlob.Length : 0;
				else
				if ((Size) >= (FPrivateKeyBlob != null ? FPrivateKeyBlob.Length : 0))
				{
					Size = FPrivateKeyBlob != null ? FPrivateKeyBlob.Length : 0;
					SBBufferUtils.__Global.SBMove(FPrivateKeyBlob, 0, Buffer, (int)(StartIndex), (int)(Size));
				}
				else
					throw new EElWin32CryptoProviderError(ecSCPW32BufferTooSmall, "Buffer too small");
			}
			else
				Size = 0;
		}

		/// <summary>
		/// Decodes an RSA private key in two passes, finds an RSA provider and a new container
		/// unless IntoCurrentContainer is set, converts the input to an MS key blob and imports it
		/// with optional exportable and user-protected flags.
		/// </summary>
		public void ImportRSAPrivateKey(byte[] Buffer, int StartIndex, int Size, bool IntoCurrentContainer = false, bool Prot = false, bool Exportable = false)
		{
			byte[] Modulus = null;
			byte[] PublicExponent = null;
			byte[] PrivateExponent = null;
			byte[] Prime1 = null;
			byte[] Prime2 = null;
			byte[] Exponent1 = null;
			byte[] Exponent2 = null;
			byte[] Coefficient = null;
			int ModulusLength;
			int PublicExponentLength = 0;
			int PrivateExponentLength = 0;
			int Prime1Length = 0;
			int Prime2Length = 0;
			int Exponent1Length = 0;
			int Exponent2Length = 0;
			int CoefficientLength = 0;
			int I;
			TElWin32ProviderInfo ProviderInfo;
			bool SuitableProvFound;
			int Ret;
			byte[] TempKeyBlob = null;
			nint NewKey = 0;
			int Bits;
			GCHandle AH;
			uint Options;
			uint Status;
			try
			{
				ModulusLength = 0;
				// First decode with empty buffers reports each part's length; the arrays are sized
				// and decoded again, and a failed second decode throws.
				SBRSA.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(Buffer, (int)(StartIndex), (int)(Size)), ref Modulus, ref ModulusLength, ref PublicExponent, ref PublicExponentLength, ref PrivateExponent, ref PrivateExponentLength, ref Prime1, ref Prime1Length, ref Prime2, ref Prime2Length, ref Exponent1, ref Exponent1Length, ref Exponent2, ref Exponent2Length, ref Coefficient, ref CoefficientLength);

				SetLength(ref Modulus, ModulusLength);
				SetLength(ref PublicExponent, PublicExponentLength);
				SetLength(ref PrivateExponent, PrivateExponentLength);
				SetLength(ref Prime1, Prime1Length);
				SetLength(ref Prime2, Prime2Length);
				SetLength(ref Exponent1, Exponent1Length);
				SetLength(ref Exponent2, Exponent2Length);
				SetLength(ref Coefficient, CoefficientLength);

				if (!SBRSA.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(Buffer, (int)(StartIndex), (int)(Size)), ref Modulus, ref ModulusLength, ref PublicExponent, ref PublicExponentLength, ref PrivateExponent, ref PrivateExponentLength, ref Prime1, ref Prime1Length, ref Prime2, ref Prime2Length, ref Exponent1, ref Exponent1Length, ref Exponent2, ref Exponent2Length, ref Coefficient, ref CoefficientLength))
					throw new EElWin32CryptoProviderError(ecSCPWInvalidKeyFormat, "Invalid key format");
				SetLength(ref Modulus, ModulusLength);
				SetLength(ref PublicExponent, PublicExponentLength);
				// The modulus bit count drives SubstituteRSAProviderIfNeeded; a 256-byte modulus
				// with its top bit set counts 2048 bits.
				Bits = SBBufferUtils.__Global.BufferBitCount(Modulus, 0, Modulus != null ? Modulus.Length : 0);
				if (!IntoCurrentContainer)
				{
					SuitableProvFound = false;
					ProviderInfo = null;
					for (I = 0; I <= ((TElWin32CryptoProvider)FCryptoProvider).FProviderInfos.Count - 1; I++)
					{
						ProviderInfo = ((TElWin32ProviderInfo)((TElWin32CryptoProvider)FCryptoProvider).FProviderInfos[I]);
						if (((TElWin32CryptoProviderOptions)FCryptoProvider.Options).FFIPSMode && !ProviderInfo.FFIPSCompliant)
							continue;
						if (ProviderInfo.IsAlgorithmSupported(SB_ALGORITHM_ASYMMETRIC_RSA, 0, 0, ((TElWin32CryptoProviderOptions)FCryptoProvider.Options).FFIPSMode))
						{
							SuitableProvFound = true;
							break;
						}
					}
					if (!SuitableProvFound)
						throw new EElWin32CryptoProviderError(ecSCPWIncompatibleAlgorithm, "Unsupported algorithm ({0})", SB_ALGORITHM_ASYMMETRIC_RSA);

					ProviderInfo = SubstituteRSAProviderIfNeeded(ProviderInfo, Bits);

					// Called without a name or the in-memory option, so the import lands in a new
					// persistent container with a random name that Reset deletes unless
					// Persistentiate was called.
					CreatePrivateKeyContainer(ProviderInfo.FProviderType, ProviderInfo.FProviderName);
				}

				Ret = 0;

				SetLength(ref TempKeyBlob, 0);
				// Same two-pass write as elsewhere: Ret receives the size first, then the blob is
				// filled and a failure throws.
				SBMSKeyBlob.__Global.WriteMSKeyBlob(SBBufferUtils.__Global.CloneArray(Buffer, (int)(StartIndex), (int)(Size)), ref TempKeyBlob, ref Ret, SB_KEY_BLOB_RSA);
				SetLength(ref TempKeyBlob, Ret);
				if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(SBBufferUtils.__Global.CloneArray(Buffer, (int)(StartIndex), (int)(Size)), ref TempKeyBlob, ref Ret, SB_KEY_BLOB_RSA))
					throw new EElWin32CryptoProviderError(ecSCPWInvalidKeyFormat, "Invalid key format");
				SetLength(ref TempKeyBlob, Ret);

				Options = 0;

				if (Exportable)
					Options = Options | CRYPT_EXPORTABLE;

				if (Prot)
					Options = Options | CRYPT_USER_PROTECTED;
				AH = GCHandle.Alloc(TempKeyBlob, GCHandleType.Pinned);
				try
				{
					Status = CryptImportKey(FProv, Marshal.UnsafeAddrOfPinnedArrayElement(TempKeyBlob, 0), (uint)(((TempKeyBlob == null) ? 0L : TempKeyBlob.LongLength)), 0, Options, ref NewKey);
				}
				finally
				{
					AH.Free();
				}
				if (Status == 0)
				{
					Ret = Marshal.GetLastWin32Error();
					throw new EElWin32CryptoProviderError(ecSCPW32Failed, Ret, "Win32 error: {0}", Ret);
				}
				FHandle = NewKey;
				// When importing into the current container the ownership flag is left as the
				// caller set it.
				if (!IntoCurrentContainer)
					FReleaseProv = true;
				// Only modulus and public exponent are kept; all private parts are released in the
				// finally block.
				FRSAM = SBBufferUtils.__Global.CloneArray(Modulus);
				FRSAE = SBBufferUtils.__Global.CloneArray(PublicExponent);
			}
			finally
			{
				ReleaseArrays(ref TempKeyBlob, ref Modulus, ref PublicExponent, ref PrivateExponent, ref Prime1, ref Prime2, ref Exponent1, ref Exponent2, ref Coefficient);
			}
		}

		/// <summary>
		/// DSA counterpart of ImportRSAPrivateKey: two-pass decode, first DSS-capable provider, a
		/// new container, an MS key blob imported without flags; P, Q, G and Y are kept and X is
		/// released.
		/// </summary>
		public void ImportDSAPrivateKey(byte[] Buffer, int StartIndex, int Size)
		{
			byte[] P = null;
			byte[] Q = null;
			byte[] G = null;
			byte[] Y = null;
			byte[] X = null;
			int PLen;
			int QLen = 0;
			int GLen = 0;
			int YLen = 0;
			int XLen = 0;
			int I;
			TElWin32ProviderInfo ProviderInfo;
			bool SuitableProvFound;
			int Ret;
			byte[] TempKeyBlob = null;
			nint NewKey = 0;
			GCHandle AH;
			uint Status;
			ProviderInfo = null;
			try
			{
				PLen = 0;
				// First pass reports the lengths of the parts; the second decodes into the sized
				// arrays and throws on failure.
				SBDSA.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(Buffer, (int)(StartIndex), (int)(Size)), P, ref PLen, ref Q, ref QLen, ref G, ref GLen, ref Y, ref YLen, ref X, ref XLen);
				SetLength(ref P, PLen);
				SetLength(ref Q, QLen);
				SetLength(ref G, GLen);
				SetLength(ref Y, YLen);
				SetLength(ref X, XLen);
				if (!SBDSA.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(Buffer, (int)(StartIndex), (int)(Size)), P, ref PLen, ref Q, ref QLen, ref G, ref GLen, ref Y, ref YLen, ref X, ref XLen))
					throw new EElWin32CryptoProviderError(ecSCPWInvalidKeyFormat, "Invalid key format");
				SetLength(ref P, PLen);
				SetLength(ref Q, QLen);
				SetLength(ref G, GLen);
				SetLength(ref Y, YLen);
				SetLength(ref X, XLen);

				SuitableProvFound = false;
				ProviderInfo = null;
				for (I = 0; I <= ((TElWin32CryptoProvider)FCryptoProvider).FProviderInfos.Count - 1; I++)
				{
					ProviderInfo = ((TElWin32ProviderInfo)((TElWin32CryptoProvider)FCryptoProvider).FProviderInfos[I]);
					if (((TElWin32CryptoProviderOptions)FCryptoProvider.Options).FFIPSMode && !ProviderInfo.FFIPSCompliant)
						continue;
					if (ProviderInfo.IsAlgorithmSupported(SB_ALGORITHM_ASYMMETRIC_DSS, 0, 0, ((TElWin32CryptoProviderOptions)FCryptoProvider.Options).FFIPSMode))
					{
						SuitableProvFound = true;
						break;
					}
				}
				if (!SuitableProvFound)
					throw new EElWin32CryptoProviderError(ecSCPWIncompatibleAlgorithm, "Unsupported algorithm ({0})", SB_ALGORITHM_ASYMMETRIC_DSS);

				// DSA keys are not moved to another provider by size, and no user names apply
				// here.
				CreatePrivateKeyContainer(ProviderInfo.FProviderType, ProviderInfo.FProviderName);

				Ret = 0;
				SetLength(ref TempKeyBlob, 0);
				SBMSKeyBlob.__Global.WriteMSKeyBlob(SBBufferUtils.__Global.CloneArray(Buffer, (int)(StartIndex), (int)(Size)), ref TempKeyBlob, ref Ret, SB_KEY_BLOB_DSS);
				SetLength(ref TempKeyBlob, Ret);
				if (!SBMSKeyBlob.__Global.WriteMSKeyBlob(SBBufferUtils.__Global.CloneArray(Buffer, (int)(StartIndex), (int)(Size)), ref TempKeyBlob, ref Ret, SB_KEY_BLOB_DSS))
					throw new EElWin32CryptoProviderError(ecSCPWInvalidKeyFormat, "Invalid key format");
				SetLength(ref TempKeyBlob, Ret);
				AH = GCHandle.Alloc(TempKeyBlob, GCHandleType.Pinned);
				try
				{
					Status = CryptImportKey(FProv, Marshal.UnsafeAddrOfPinnedArrayElement(TempKeyBlob, 0), (uint)(((TempKeyBlob == null) ? 0L : TempKeyBlob.LongLength)), 0, 0, ref NewKey);
				}
				finally
				{
					AH.Free();
				}
				if (Status == 0)
				{
					Ret = Marshal.GetLastWin32Error();
					throw new EElWin32CryptoProviderError(ecSCPW32Failed, Ret, "Win32 error: {0}", Ret);
				}
				FHandle = NewKey;
				FReleaseProv = true;
				FDSAP = SBBufferUtils.__Global.CloneArray(P);
				FDSAQ = SBBufferUtils.__Global.CloneArray(Q);
				FDSAG = SBBufferUtils.__Global.CloneArray(G);
				FDSAY = SBBufferUtils.__Global.CloneArray(Y);
			}
			finally
			{
				ReleaseArrays(ref TempKeyBlob, ref P, ref Q, ref G, ref Y, ref X);
			}
		}

		/// <summary>
		/// Imports an RSA public key into a new container. The input is decoded with the raw flag
		/// set first; if that fails it is decoded without it and re-encoded with the flag, so
		/// WriteMSPublicKeyBlob gets a uniform form.
		/// </summary>
		public void ImportRSAPublicKey(byte[] Buffer, int StartIndex, int Size)
		{
			byte[] Modulus = null;
			byte[] PublicExponent = null;
			int ModulusLength;
			int PublicExponentLength;
			int I;
			TElWin32ProviderInfo ProviderInfo;
			bool SuitableProvFound;
			int Ret;
			byte[] TempKeyBlob = null;
			nint NewKey = 0;
			int Bits;
			GCHandle AH;
			uint Status;
			byte[] KeyBlobHeader = null;
			byte[] TempPublicKeyBlob = null;
			string ProvName;
			try
			{
				ModulusLength = 0;
				PublicExponentLength = 0;
				SBRSA.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(Buffer, (int)(StartIndex), (int)(Size)), ref Modulus, ref ModulusLength, ref PublicExponent, ref PublicExponentLength, ref KeyBlobHeader, true);
				SetLength(ref Modulus, ModulusLength);
				SetLength(ref PublicExponent, PublicExponentLength);
				if (!SBRSA.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(Buffer, (int)(StartIndex), (int)(Size)), ref Modulus, ref ModulusLength, ref PublicExponent, ref PublicExponentLength, ref KeyBlobHeader, true))
				{

					ModulusLength = 0;
					PublicExponentLength = 0;
					SBRSA.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(Buffer, (int)(StartIndex), (int)(Size)), ref Modulus, ref ModulusLength, ref PublicExponent, ref PublicExponentLength, ref KeyBlobHeader, false);
					SetLength(ref Modulus, ModulusLength);
					SetLength(ref PublicExponent, PublicExponentLength);
					if (!SBRSA.__Global.DecodePublicKey(SBBufferUtils.__Global.CloneArray(Buffer, (int)(StartIndex), (int)(Size)), ref Modulus, ref ModulusLength, ref PublicExponent, ref PublicExponentLength, ref KeyBlobHeader, false))
						throw new EElWin32CryptoProviderError(ecSCPWInvalidKeyFormat, "Invalid key format");
					SetLength(ref Modulus, ModulusLength);
					SetLength(ref PublicExponent, PublicExponentLength);

					Ret = 0;
					// Two-pass encode of the decoded modulus and exponent into TempPublicKeyBlob.
					SBRSA.__Global.EncodePublicKey(Modulus, PublicExponent, SBUtils.__Global.EmptyArray(), ref TempPublicKeyBlob, ref Ret, true);
					SetLength(ref TempPublicKeyBlob, Ret);
					SBRSA.__Global.EncodePublicKey(Modulus, PublicExponent, SBUtils.__Global.EmptyArray(), ref TempPublicKeyBlob, ref Ret, true);
					SetLength(ref TempPublicKeyBlob, Ret);
				}
				else
				{
					// Input that decoded with the raw flag is used as it is.
					TempPublicKeyBlob = SBBufferUtils.__Global.CloneArrayPtr(Buffer, (int)(StartIndex), (int)(Size));
				}
				SetLength(ref Modulus, ModulusLength);
				SetLength(ref PublicExponent, PublicExponentLength);
				Bits = SBBufferUtils.__Global.BufferBitCount(Modulus, 0, Modulus != null ? Modulus.Length : 0);
				SuitableProvFound = false;
				ProviderInfo = null;
				for (I = 0; I <= ((TElWin32CryptoProvider)FCryptoProvider).FProviderInfos.Count - 1; I++)
				{
					ProviderInfo = ((TElWin32ProviderInfo)((TElWin32CryptoProvider)FCryptoProvider).FProviderInfos[I]);
					if (((TElWin32CryptoProviderOptions)FCryptoProvider.Options).FFIPSMode && !ProviderInfo.FFIPSCompliant)
						continue;
					if (ProviderInfo.IsAlgorithmSupported(SB_ALGORITHM_ASYMMETRIC_RSA, 0, 0, ((TElWin32CryptoProviderOptions)FCryptoProvider.Options).FFIPSMode))
					{
						SuitableProvFound = true;
						break;
					}
				}
				if (!SuitableProvFound)
					throw new EElWin32CryptoProviderError(ecSCPWIncompatibleAlgorithm, "Unsupported algorithm ({0})", SB_ALGORITHM_ASYMMETRIC_RSA);
				// Key length may replace the base provider with the enhanced one, as for private
				// keys.
				ProviderInfo = SubstituteRSAProviderIfNeeded(ProviderInfo, Bits);

				Ret = 0;

				SetLength(ref TempKeyBlob, 0);
				SBMSKeyBlob.__Global.WriteMSPublicKeyBlob(TempPublicKeyBlob, 0, TempPublicKeyBlob != null ? TempPublicKeyBlob.Length : 0, ref TempKeyBlob, 0, ref Ret, SB_KEY_BLOB_RSA);
				SetLength(ref TempKeyBlob, Ret);
				if (!SBMSKeyBlob.__Global.WriteMSPublicKeyBlob(TempPublicKeyBlob, 0, TempPublicKeyBlob != null ? TempPublicKeyBlob.Length : 0, ref TempKeyBlob, 0, ref Ret, SB_KEY_BLOB_RSA))
					throw new EElWin32CryptoProviderError(ecSCPWInvalidKeyFormat, "Invalid key format");
				SetLength(ref TempKeyBlob, Ret);
				if ((FUserProvName != null ? FUserProvName.Length : 0) > 0)
					ProvName = FUserProvName;
				else
					ProvName = ProviderInfo.FProviderName;
				// User container and provider names and the in-memory option apply, as in
				// UpdateDSAPublicKey.
				CreatePrivateKeyContainer(ProviderInfo.FProviderType, ProvName, FUserContName, ((TElWin32CryptoProviderOptions)FCryptoProvider.Options).FStorePublicKeysInMemoryContainers);
				AH = GCHandle.Alloc(TempKeyBlob, GCHandleType.Pinned);
				try
				{
					Status = CryptImportKey(FProv, Marshal.UnsafeAddrOfPinnedArrayElement(TempKeyBlob, 0), (uint)(((TempKeyBlob == null) ? 0L : TempKeyBlob.LongLength)), 0, 0, ref NewKey);
				}
				finally
				{
					AH.Free();
				}

				if (Status == 0)
				{
					Ret = Marshal.GetLastWin32Error();
					throw new EElWin32CryptoProviderError(ecSCPW32Failed, Ret, "Win32 error: {0}", Ret);
				}

				FHandle = NewKey;
				FReleaseProv = true;
				FRSAM = SBBufferUtils.__Global.CloneArray(Modulus);
				FRSAE = SBBufferUtils.__Global.CloneArray(PublicExponent);
			}
			finally
			{
				ReleaseArrays(ref TempKeyBlob, ref Modulus, ref PublicExponent);
			}
		}

		/// <summary>
		/// Builds a new key of the same algorithm through the provider and copies all state. Arrays
		/// are deep-copied; the certificate context, key and CNG keys are duplicated; shared
		/// provider contexts get an extra reference. The copy never owns the container.
		/// </summary>
		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			nint CertContext;
			TElWin32CryptoKey TempClonedKey;
			nint Key;
			Key = 0;
			var ClonedKey = CryptoProvider.CreateKey(FAlgorithm, 0, Params);
			TempClonedKey = (TElWin32CryptoKey)ClonedKey;
			TempClonedKey.FPrivateKeyBlob = SBBufferUtils.__Global.CloneArray(FPrivateKeyBlob);
			TempClonedKey.FPublicKeyBlob = SBBufferUtils.__Global.CloneArray(FPublicKeyBlob);
			TempClonedKey.FRawPublicKey = FRawPublicKey;
			TempClonedKey.FRSAM = SBBufferUtils.__Global.CloneArray(FRSAM);
			TempClonedKey.FRSAE = SBBufferUtils.__Global.CloneArray(FRSAE);
			TempClonedKey.FDSAP = SBBufferUtils.__Global.CloneArray(FDSAP);
			TempClonedKey.FDSAQ = SBBufferUtils.__Global.CloneArray(FDSAQ);
			TempClonedKey.FDSAG = SBBufferUtils.__Global.CloneArray(FDSAG);
			TempClonedKey.FDSAY = SBBufferUtils.__Global.CloneArray(FDSAY);
			TempClonedKey.FGOSTParamSet = SBBufferUtils.__Global.CloneArray(FGOSTParamSet);
			TempClonedKey.FGOSTDigestParamSet = SBBufferUtils.__Global.CloneArray(FGOSTDigestParamSet);
			TempClonedKey.FGOSTEncryptionParamSet = SBBufferUtils.__Global.CloneArray(FGOSTEncryptionParamSet);
			if (__Global.IsECAlgorithm(FAlgorithm))
			{
				// A named curve is copied by its OID; the full parameters are copied only for a
				// custom curve with no OID.
				if ((FECDomainParameters.CurveOID != null ? FECDomainParameters.CurveOID.Length : 0) > 0)
				{
					((TElWin32CryptoKey)ClonedKey).FECDomainParameters.CurveOID = SBBufferUtils.__Global.CloneArray(FECDomainParameters.CurveOID);
				}
				if (FECDomainParameters.Curve == SB_CURVE_CUSTOM && (FECDomainParameters.CurveOID != null ? FECDomainParameters.CurveOID.Length : 0) == 0)
				{
					((TElWin32CryptoKey)ClonedKey).FECDomainParameters.Field = FECDomainParameters.Field;
					((TElWin32CryptoKey)ClonedKey).FECDomainParameters.FieldType = FECDomainParameters.FieldType;
					// Prime fields carry P, and other field types carry M and K1 to K3.
					if (FECDomainParameters.FieldType == SB_EC_FIELD_PRIME)
						((TElWin32CryptoKey)ClonedKey).FECDomainParameters.P = SBBufferUtils.__Global.CloneArray(FECDomainParameters.P);
					else
					{
						((TElWin32CryptoKey)ClonedKey).FECDomainParameters.M = FECDomainParameters.M;
						((TElWin32CryptoKey)ClonedKey).FECDomainParameters.K1 = FECDomainParameters.K1;
						((TElWin32CryptoKey)ClonedKey).FECDomainParameters.K2 = FECDomainParameters.K2;
						((TElWin32CryptoKey)ClonedKey).FECDomainParameters.K3 = FECDomainParameters.K3;
					}
					((TElWin32CryptoKey)ClonedKey).FECDomainParameters.A = SBBufferUtils.__Global.CloneArray(FECDomainParameters.A);
					((TElWin32CryptoKey)ClonedKey).FECDomainParameters.B = SBBufferUtils.__Global.CloneArray(FECDomainParameters.B);
					((TElWin32CryptoKey)ClonedKey).FECDomainParameters.N = SBBufferUtils.__Global.CloneArray(FECDomainParameters.N);
					((TElWin32CryptoKey)ClonedKey).FECDomainParameters.X = SBBufferUtils.__Global.CloneArray(FECDomainParameters.X);
					((TElWin32CryptoKey)ClonedKey).FECDomainParameters.Y = SBBufferUtils.__Global.CloneArray(FECDomainParameters.Y);
					((TElWin32CryptoKey)ClonedKey).FECDomainParameters.H = FECDomainParameters.H;
					((TElWin32CryptoKey)ClonedKey).FECDomainParameters.Seed = SBBufferUtils.__Global.CloneArray(FECDomainParameters.Seed);
				}
				TempClonedKey.FECPublicKey = FECPublicKey;
				TempClonedKey.FECSecretKey = FECSecretKey;
				TempClonedKey.FECQX = SBBufferUtils.__Global.CloneArray(FECQX);
				TempClonedKey.FECQY = SBBufferUtils.__Global.CloneArray(FECQY);
				TempClonedKey.FECQ = SBBufferUtils.__Global.CloneArray(FECQ);
				TempClonedKey.FECD = SBBufferUtils.__Global.CloneArray(FECD);
				TempClonedKey.FECCompressPoints = FECCompressPoints;
				TempClonedKey.FECHybridPoints = FECHybridPoints;
				TempClonedKey.FECStrictKeyValidation = FECStrictKeyValidation;
			}
			if (FCertContext != IntPtr.Zero)
			{
				CertContext = CertDuplicateCertificateContext(FCertContext);
				// The duplicated context is handed over through SetKeyProp, so the copy frees its
				// own reference in Reset.
				ClonedKey.SetKeyProp(SB_KEYPROP_WIN32_CERTCONTEXT, SBCryptoProvUtils.__Global.GetBufferFromPointer(CertContext));
			}
			if (FHandle != IntPtr.Zero)
			{
				CryptDuplicateKey(FHandle, 0, 0, ref Key);
				TempClonedKey.FHandle = Key;
			}
			if (FProv != IntPtr.Zero)
			{
				// The provider is shared; a reference is added only when the source owns one, and
				// an owned CNG key gets a duplicated key handle, with failure thrown.
				TempClonedKey.FProv = FProv;
				TempClonedKey.FReleaseProv = FReleaseProv;
				TempClonedKey.FCNGKeyHandle = FCNGKeyHandle;
				if (FReleaseProv)
				{
					if (IsCNGKey())
					{
						__Global.CNGCryptoProviderHandleManager().CNGStorageProviderAddRef(FProv);
						TempClonedKey.FCNGKeyHandle = __Global.DuplicateCNGKeyHandle(FCNGKeyHandle);
						if (TempClonedKey.FCNGKeyHandle == IntPtr.Zero)
							throw new EElWin32CryptoProviderError(ecSCPW32CloneFailed, "Failed to clone CNG key handle");
					}
					else
						CryptContextAddRef(FProv, 0, 0);
				}
			}
			if (FCachedProv != IntPtr.Zero)
			{
				// The cached provider is counted through the CNG manager or through CryptoAPI,
				// depending on whether the source's cached key is a CNG key.
				if (CachedIsCNGKey())
				{
					TempClonedKey.FCachedProv = FCachedProv;
					__Global.CNGCryptoProviderHandleManager().CNGStorageProviderAddRef(FCachedProv);
				}
				else
				{
					TempClonedKey.FCachedProv = FCachedProv;
					CryptContextAddRef(FCachedProv, 0, 0);
				}
				TempClonedKey.FCachedKeySpec = FCachedKeySpec;
			}
			// The AES cached context is shared with an added CryptoAPI reference.
			if (FCachedAESProv != IntPtr.Zero)
			{
				TempClonedKey.FCachedAESProv = FCachedAESProv;
				CryptContextAddRef(FCachedAESProv, 0, 0);
			}
			// The cached CNG key is duplicated so each object frees its own handle.
			if (FCachedCNGKeyHandle != IntPtr.Zero)
			{
				TempClonedKey.FCachedCNGKeyHandle = __Global.DuplicateCNGKeyHandle(FCachedCNGKeyHandle);
				if (TempClonedKey.FCachedCNGKeyHandle == IntPtr.Zero)
					throw new EElWin32CryptoProviderError(ecSCPW32CloneFailed, "Failed to clone CNG key handle");
			}
			TempClonedKey.FValue = SBBufferUtils.__Global.CloneArray(FValue);
			TempClonedKey.FIV = SBBufferUtils.__Global.CloneArray(FIV);
			TempClonedKey.FProvType = FProvType;
			TempClonedKey.FProvName = FProvName;
			TempClonedKey.FContName = FContName;
			TempClonedKey.FUserContName = FUserContName;
			TempClonedKey.FUserProvName = FUserProvName;
			// Only the source deletes the container, so Reset on the copy leaves it alone.
			TempClonedKey.FReleaseContainer = false;
			TempClonedKey.FImportedPrivateKey = FImportedPrivateKey;
			TempClonedKey.FGeneratedPrivateKey = FGeneratedPrivateKey;
			TempClonedKey.FDoPersistentiate = FDoPersistentiate;
			TempClonedKey.FKeyExchangePIN = SBBufferUtils.__Global.CloneArray(FKeyExchangePIN);
			TempClonedKey.FSignaturePIN = SBBufferUtils.__Global.CloneArray(FSignaturePIN);
			TempClonedKey.FStrLabel = SBBufferUtils.__Global.CloneArray(FStrLabel);
			TempClonedKey.FSaltSize = FSaltSize;
			return ClonedKey;
		}

		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			// The public copy keeps no private part: ClearSecret drops its key handle and private
			// blob, and the private scalar, secret flags and PINs go with them.
			TElWin32CryptoKey Temp = (TElWin32CryptoKey)Clone(Params);
			Temp.ClearSecret();
			SetLength(ref Temp.FECD, 0);
			Temp.FECSecretKey = false;
			Temp.FImportedPrivateKey = false;
			Temp.FGeneratedPrivateKey = false;
			SetLength(ref Temp.FKeyExchangePIN, 0);
			SetLength(ref Temp.FSignaturePIN, 0);
			return Temp;
		}

		/// <summary>
		/// Clearing the public part resets the whole key, private data included.
		/// </summary>
		public override void ClearPublic()
		{
			Reset();
		}

		/// <summary>
		/// Drops the native key and the private blob; the provider context, container and
		/// certificate context stay, so GetIsSecret still probes the certificate's provider when
		/// one is set.
		/// </summary>
		public override void ClearSecret()
		{
			if (FHandle != IntPtr.Zero)
			{
				CryptDestroyKey(FHandle);
				FHandle = 0;
			}
			SetLength(ref FPrivateKeyBlob, 0);
		}

		/// <summary>
		/// Sets one property chosen by comparing PropID with each known id in turn; an unknown id
		/// is ignored without error.
		/// </summary>
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			int XSize;
			int YSize;
			byte[] x = null;
			byte[] y = null;
			// Takes ownership of the context pointer; Reset frees it with
			// CertFreeCertificateContext.
			if (CompareContent(PropID, SB_KEYPROP_WIN32_CERTCONTEXT))
				FCertContext = SBCryptoProvUtils.__Global.GetPointerFromBuffer(Value);
			else
			if (CompareContent(PropID, SB_KEYPROP_RSA_RAWKEY))
				FRawPublicKey = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else
			if (CompareContent(PropID, SB_KEYPROP_WIN32_CONTAINERNAME))
				FUserContName = SBStrUtils.__Global.UTF8ToStr(Value);
			else
			if (CompareContent(PropID, SB_KEYPROP_WIN32_PROVIDERNAME))
				FUserProvName = SBStrUtils.__Global.UTF8ToStr(Value);
			else
			if (CompareContent(PropID, SB_KEYPROP_WIN32_KEYEXCHANGEPIN))
			{
				// A changed PIN is pushed to each open context; setting the same value again does
				// nothing.
				if (!CompareContent(FKeyExchangePIN, Value))
				{
					FKeyExchangePIN = SBBufferUtils.__Global.CloneArray(Value);
					if (FProv != IntPtr.Zero)
						SetProvPIN(FProv, PP_KEYEXCHANGE_PIN, Value);
					if (FCachedProv != IntPtr.Zero)
						SetProvPIN(FCachedProv, PP_KEYEXCHANGE_PIN, Value);
					if (FCachedAESProv != IntPtr.Zero)
						SetProvPIN(FCachedAESProv, PP_KEYEXCHANGE_PIN, Value);
				}
			}
			else
			if (CompareContent(PropID, SB_KEYPROP_WIN32_SIGNATUREPIN))
			{
				if (!CompareContent(FSignaturePIN, Value))
				{
					FSignaturePIN = SBBufferUtils.__Global.CloneArray(Value);
					// The signature PIN also reaches the CNG key paired with each context, if any.
					if (FProv != IntPtr.Zero)
					{
						SetProvPIN(FProv, PP_SIGNATURE_PIN, Value);
						if (FCNGKeyHandle != IntPtr.Zero)
							SetCNGProvPIN(FProv, FCNGKeyHandle, Value);
					}
					if (FCachedProv != IntPtr.Zero)
					{
						SetProvPIN(FCachedProv, PP_SIGNATURE_PIN, Value);
						if (FCachedCNGKeyHandle != IntPtr.Zero)
							SetCNGProvPIN(FCachedProv, FCachedCNGKeyHandle, Value);
					}
					if (FCachedAESProv != IntPtr.Zero)
						SetProvPIN(FCachedAESProv, PP_SIGNATURE_PIN, Value);
				}
			}
			else
			if (CompareContent(PropID, SB_KEYPROP_WIN32_CNG_KEY_HANDLE))
			{
				// The CNG key handle is stored as the raw pointer; Reset frees it.
				FCNGKeyHandle = SBCryptoProvUtils.__Global.GetPointerFromBuffer(Value);
			}
			else
			if (CompareContent(PropID, SB_KEYPROP_WIN32_CNG_PROV_HANDLE))
			{
				// The provider handle is read as a big-endian 64-bit value; eight bytes 00 .. 00
				// 01 give handle 1.
				FProv = (nint)SBBufferUtils.__Global.GetInt64FromByteArrayBE(Value, 0);
			}
			else
			if (CompareContent(PropID, SB_KEYPROP_DSA_P))
			{
				// Each DSA part is trimmed and triggers UpdateDSAPublicKey, which acts only once
				// all four parts are present and rebuilds the key on later changes.
				FDSAP = __Global.TrimParam(SBBufferUtils.__Global.CloneArray(Value));
				UpdateDSAPublicKey();
			}
			else
			if (CompareContent(PropID, SB_KEYPROP_DSA_Q))
			{
				FDSAQ = __Global.TrimParam(SBBufferUtils.__Global.CloneArray(Value));
				UpdateDSAPublicKey();
			}
			else
			if (CompareContent(PropID, SB_KEYPROP_DSA_G))
			{
				FDSAG = __Global.TrimParam(SBBufferUtils.__Global.CloneArray(Value));
				UpdateDSAPublicKey();
			}
			else
			if (CompareContent(PropID, SB_KEYPROP_DSA_Y))
			{
				FDSAY = __Global.TrimParam(SBBufferUtils.__Global.CloneArray(Value));
				UpdateDSAPublicKey();
			}
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_CURVE))
				FECDomainParameters.CurveOID = Value;
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_CURVE_INT))
				FECDomainParameters.Curve = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_FIELD))
			{
				// Only the custom field OID is accepted; any other field OID throws.
				if (CompareContent(Value, SBConstants.__Global.SB_OID_FLD_CUSTOM))
					FECDomainParameters.Field = SB_EC_FIELD_CUSTOM;
				else
					throw new EElWin32CryptoProviderError(ecSCPW32UnknownECField, "Unknown elliptic curve field");
			}
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_FIELD_INT))
				FECDomainParameters.Field = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_FIELD_TYPE))
			{
				// Field type OIDs map to prime or binary; anything else throws.
				if (CompareContent(Value, SBConstants.__Global.SB_OID_FLD_TYPE_FP))
					FECDomainParameters.FieldType = SB_EC_FIELD_PRIME;
				else
				if (CompareContent(Value, SBConstants.__Global.SB_OID_FLD_TYPE_F2M))
					FECDomainParameters.FieldType = SB_EC_FIELD_BINARY;
				else
					throw new EElWin32CryptoProviderError(ecSCPW32UnknownECField, "Unknown elliptic curve field");
			}
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_FIELD_TYPE_INT))
				FECDomainParameters.FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_P))
				FECDomainParameters.P = SBBufferUtils.__Global.CloneArray(Value);
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_M))
				FECDomainParameters.M = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_K1))
				FECDomainParameters.K1 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_K2))
				FECDomainParameters.K2 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_K3))
				FECDomainParameters.K3 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_A))
				FECDomainParameters.A = SBBufferUtils.__Global.CloneArray(Value);
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_B))
				FECDomainParameters.B = SBBufferUtils.__Global.CloneArray(Value);
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_N))
				FECDomainParameters.N = SBBufferUtils.__Global.CloneArray(Value);
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_H))
				FECDomainParameters.H = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_X))
				FECDomainParameters.X = SBBufferUtils.__Global.CloneArray(Value);
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_Y))
				FECDomainParameters.Y = SBBufferUtils.__Global.CloneArray(Value);
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_SEED))
				FECDomainParameters.Seed = SBBufferUtils.__Global.CloneArray(Value);
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_BP))
			{
				// Decodes the base point in two passes; a zero size for either coordinate means
				// the point could not be parsed and throws.
				XSize = 0;
				YSize = 0;
				SBECCommon.__Global.BufferToPoint(Value, FECDomainParameters, ref x, ref XSize, ref y, ref YSize);
				if (XSize == 0 || YSize == 0)
					throw new EElWin32CryptoProviderError(ecSCPW32UnknownECField, "Unsupported property value ({0})", "EC point");
				SetLength(ref x, (int)(XSize));
				SetLength(ref y, (int)(YSize));
				SBECCommon.__Global.BufferToPoint(Value, FECDomainParameters, ref x, ref XSize, ref y, ref YSize);
				SetLength(ref x, (int)(XSize));
				SetLength(ref y, (int)(YSize));
				FECDomainParameters.X = x;
				FECDomainParameters.Y = y;
			}
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_QX))
			{
				FECQX = SBBufferUtils.__Global.CloneArray(Value);
				FECPublicKey = ((FECQX != null ? FECQX.Length : 0) > 0) && ((FECQY != null ? FECQY.Length : 0) > 0);
			}
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_QY))
			{
				FECQY = SBBufferUtils.__Global.CloneArray(Value);
				FECPublicKey = ((FECQX != null ? FECQX.Length : 0) > 0) && ((FECQY != null ? FECQY.Length : 0) > 0);
			}
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_Q))
			{
				// GOST points must be exactly 64 bytes: the first 32 bytes become X and the next
				// 32 Y, each with its byte order reversed, and the full value is kept in FECQ.
				if (FAlgorithm == SB_ALGORITHM_ASYMMETRIC_GOST_R_34_10_2001)
				{
					if ((Value != null ? Value.Length : 0) != 64)
						throw new EElWin32CryptoProviderError(ecSCPW32IncorrectPropValue, "Invalid property value");
					SetLength(ref FECQ, Value != null ? Value.Length : 0);
					SetLength(ref FECQX, (Value != null ? Value.Length : 0) >> 1);
					SetLength(ref FECQY, (Value != null ? Value.Length : 0) >> 1);
					SBBufferUtils.__Global.SBMove(Value, 0, FECQ, 0, Value != null ? Value.Length : 0);
					SBBufferUtils.__Global.SBMove(Value, 0, FECQX, 0, FECQX != null ? FECQX.Length : 0);
					SBBufferUtils.__Global.SBMove(Value, FECQX != null ? FECQX.Length : 0, FECQY, 0, FECQY != null ? FECQY.Length : 0);
					FECQX = SBBufferUtils.__Global.GetReverseByteArray(FECQX);
					FECQY = SBBufferUtils.__Global.GetReverseByteArray(FECQY);
					FECPublicKey = true;
				}
				else
				{
					XSize = 0;
					YSize = 0;
					// An empty value returns without changing the key.
					if ((Value != null ? Value.Length : 0) < 1)
						return;
					byte SymbolCode = Value[0];
					// Two-pass decode of the point against the current domain parameters; the
					// curve must be set first, because a zero coordinate size throws.
					SBECCommon.__Global.BufferToPoint(Value, FECDomainParameters, ref FECQX, ref XSize, ref FECQY, ref YSize);
					if (XSize == 0 || YSize == 0)
						throw new EElWin32CryptoProviderError(ecSCPW32UnknownECField, "Unsupported property value ({0})", "EC point");
					SetLength(ref FECQX, (int)(XSize));
					SetLength(ref FECQY, (int)(YSize));
					SBECCommon.__Global.BufferToPoint(Value, FECDomainParameters, ref FECQX, ref XSize, ref FECQY, ref YSize);
					SetLength(ref FECQX, (int)(XSize));
					SetLength(ref FECQY, (int)(YSize));
					FECPublicKey = ((FECQX != null ? FECQX.Length : 0) > 0) && ((FECQY != null ? FECQY.Length : 0) > 0);
					SetLength(ref FECQ, Value != null ? Value.Length : 0);
					SBBufferUtils.__Global.SBMove(Value, 0, FECQ, 0, Value != null ? Value.Length : 0);
					// The first byte sets the point format: 2 or 3 turns on compression, 6 or 7
					// compression and hybrid, and any other value, such as 4, clears both.
					if (SymbolCode == SB_EC_POINT_COMPRESSED_Y0 || SymbolCode == SB_EC_POINT_COMPRESSED_Y1)
						FECCompressPoints = true;
					else
					if (SymbolCode == SB_EC_POINT_HYBRID_Y0 || SymbolCode == SB_EC_POINT_HYBRID_Y1)
					{
						FECCompressPoints = true;
						FECHybridPoints = true;
					}
					else
					{
						FECCompressPoints = false;
						FECHybridPoints = false;
					}
				}
			}
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_D))
			{
				// The secret flag follows whether the scalar is non-empty.
				FECD = SBBufferUtils.__Global.CloneArray(Value);
				FECSecretKey = (FECD != null ? FECD.Length : 0) > 0;
			}
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_COMPRESS_POINTS))
				FECCompressPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else
			if (CompareContent(PropID, SB_KEYPROP_EC_HYBRID_POINTS))
				FECHybridPoints = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else
			if (CompareContent(PropID, SB_KEYPROP_HASH_ALGORITHM))
				FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
			else
			if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_PARAMSET))
			{
				// The GOST parameter set also becomes the curve OID.
				FGOSTParamSet = SBBufferUtils.__Global.CloneArray(Value);
				FECDomainParameters.CurveOID = Value;
			}
			else
			if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET))
				FGOSTDigestParamSet = SBBufferUtils.__Global.CloneArray(Value);
			else
			if (CompareContent(PropID, SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET))
				FGOSTEncryptionParamSet = SBBufferUtils.__Global.CloneArray(Value);
			else
			if (CompareContent(PropID, SB_KEYPROP_STRLABEL))
				FStrLabel = SBBufferUtils.__Global.CloneArray(Value);
			else
			if (CompareContent(PropID, SB_KEYPROP_SALT_SIZE))
				FSaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
		}

		/// <summary>
		/// Key attributes are not supported: reading returns null and setting is ignored.
		/// </summary>
		public override byte[] GetKeyAttribute(byte[] AttrID, ref bool AProtected, byte[] Default = null)
		{
			byte[] result = default(byte[]);
			return result;
		}

		public override void SetKeyAttribute(byte[] AttrID, byte[] AttrValue, bool AProtected)
		{
		}

		/// <summary>
		/// Preparation for encryption or signing is not available on this key type and throws.
		/// </summary>
		public override void PrepareForEncryption(bool MultiUse = false)
		{
			throw new EElWin32CryptoProviderError(ecSCPW32NotSupported, "Unsupported feature");
		}

		public override void PrepareForSigning(bool MultiUse = false)
		{
			throw new EElWin32CryptoProviderError(ecSCPW32NotSupported, "Unsupported feature");
		}

		public override void CancelPreparation()
		{
		}

		public override bool AsyncOperationFinished()
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Returns false for different algorithms. Otherwise it compares public values and, unless
		/// PublicOnly, private ones for RSA, DSA and EC; any other algorithm is false. Each value's
		/// length is checked before CompareMem, so the memory comparison always covers equal
		/// lengths.
		/// </summary>
		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			bool result = false;
			if (Algorithm != Source.Algorithm)
				return result;
			result = true;
			// Comparing private values requires reading them, so unless only public parts are
			// compared, a secret key that cannot be exported raises an error instead.
			if (!PublicOnly && ((Source.IsSecret && !Source.IsExportable) || (IsSecret && !IsExportable)))
				throw new EElWin32CryptoProviderError(ecSCPW32ExportFailed, "Failed to export secret key");
			if (Algorithm == SB_ALGORITHM_ASYMMETRIC_RSA)
			{
				// RSA also requires the MGF algorithm and key format property results to compare
				// equal.
				result = result && (GetKeyProp(SB_KEYPROP_MGF_ALGORITHM, null) == Source.GetKeyProp(SB_KEYPROP_MGF_ALGORITHM, null)) && (GetKeyProp(SB_KEYPROP_KEYFORMAT, null) == Source.GetKeyProp(SB_KEYPROP_KEYFORMAT, null));
				byte[] TempM;
				TempM = Source.GetKeyProp(SB_KEYPROP_RSA_M, null);
				result = result && ((TempM != null ? TempM.Length : 0) == (FRSAM != null ? FRSAM.Length : 0));
				result = result && SBBufferUtils.__Global.CompareMem(FRSAM, 0, TempM, 0, FRSAM != null ? FRSAM.Length : 0);
				byte[] TempE;
				TempE = Source.GetKeyProp(SB_KEYPROP_RSA_E, null);
				result = result && ((TempE != null ? TempE.Length : 0) == (FRSAE != null ? FRSAE.Length : 0));
				result = result && SBBufferUtils.__Global.CompareMem(FRSAE, 0, TempE, 0, FRSAE != null ? FRSAE.Length : 0);
				byte[] TempD;
				// Private exponents are fetched only when private parts are compared; PublicOnly
				// skips both fetch and check.
				TempD = PublicOnly ? null : Source.GetKeyProp(SB_KEYPROP_RSA_D, null);
				byte[] LocalD;
				LocalD = PublicOnly ? null : GetKeyProp(SB_KEYPROP_RSA_D, null);
				result = result && (PublicOnly || ((TempD != null ? TempD.Length : 0) == (LocalD != null ? LocalD.Length : 0)));
				result = result && (PublicOnly || SBBufferUtils.__Global.CompareMem(LocalD, 0, TempD, 0, LocalD != null ? LocalD.Length : 0));
			}
			else
			if (Algorithm == SB_ALGORITHM_ASYMMETRIC_DSS)
			{
				byte[] TempP;
				TempP = Source.GetKeyProp(SB_KEYPROP_DSA_P, null);
				result = result && ((TempP != null ? TempP.Length : 0) == (FDSAP != null ? FDSAP.Length : 0));
				result = result && SBBufferUtils.__Global.CompareMem(FDSAP, 0, TempP, 0, FDSAP != null ? FDSAP.Length : 0);
				byte[] TempQ;
				TempQ = Source.GetKeyProp(SB_KEYPROP_DSA_Q, null);
				result = result && ((TempQ != null ? TempQ.Length : 0) == (FDSAQ != null ? FDSAQ.Length : 0));
				result = result && SBBufferUtils.__Global.CompareMem(FDSAQ, 0, TempQ, 0, FDSAQ != null ? FDSAQ.Length : 0);
				byte[] TempG;
				TempG = Source.GetKeyProp(SB_KEYPROP_DSA_G, null);
				result = result && ((TempG != null ? TempG.Length : 0) == (FDSAG != null ? FDSAG.Length : 0));
				result = result && SBBufferUtils.__Global.CompareMem(FDSAG, 0, TempG, 0, FDSAG != null ? FDSAG.Length : 0);
				byte[] TempX;
				TempX = PublicOnly ? null : Source.GetKeyProp(SB_KEYPROP_DSA_X, null);
				byte[] LocalX;
				LocalX = PublicOnly ? null : GetKeyProp(SB_KEYPROP_DSA_X, null);
				result = result && (PublicOnly || ((TempX != null ? TempX.Length : 0) == (LocalX != null ? LocalX.Length : 0)));
				result = result && (PublicOnly || SBBufferUtils.__Global.CompareMem(LocalX, 0, TempX, 0, LocalX != null ? LocalX.Length : 0));
				byte[] TempY;
				TempY = Source.GetKeyProp(SB_KEYPROP_DSA_Y, null);
				result = result && ((TempY != null ? TempY.Length : 0) == (FDSAY != null ? FDSAY.Length : 0));
				result = result && SBBufferUtils.__Global.CompareMem(FDSAY, 0, TempY, 0, FDSAY != null ? FDSAY.Length : 0);
			}
			else
			if (__Global.IsECAlgorithm(FAlgorithm))
			{
				// Starts the EC comparison from the curve id; P, A, B, N, base point, private
				// scalar and public point follow.
				result = CompareContent(GetKeyProp(SB_KEYPROP_EC_CURVE_INT, null), Source.GetKeyProp(SB_KEYPROP_EC_CURVE_INT, null));
				byte[] TempP;
				TempP = Source.GetKeyProp(SB_KEYPROP_EC_P, null);
				result = result && (FECDomainParameters.P != null ? FECDomainParameters.P.Length : 0) == (TempP != null ? TempP.Length : 0);
				result = result && SBBufferUtils.__Global.CompareMem(FECDomainParameters.P, 0, TempP, 0, FECDomainParameters.P != null ? FECDomainParameters.P.Length : 0);
				byte[] TempA;
				TempA = Source.GetKeyProp(SB_KEYPROP_EC_A, null);
				result = result && (FECDomainParameters.A != null ? FECDomainParameters.A.Length : 0) == (TempA != null ? TempA.Length : 0);
				result = result && SBBufferUtils.__Global.CompareMem(FECDomainParameters.A, 0, TempA, 0, FECDomainParameters.A != null ? FECDomainParameters.A.Length : 0);
				byte[] TempB;
				TempB = Source.GetKeyProp(SB_KEYPROP_EC_B, null);
				result = result && (FECDomainParameters.B != null ? FECDomainParameters.B.Length : 0) == (TempB != null ? TempB.Length : 0);
				result = result && SBBufferUtils.__Global.CompareMem(FECDomainParameters.B, 0, TempB, 0, FECDomainParameters.B != null ? FECDomainParameters.B.Length : 0);
				byte[] TempN;
				TempN = Source.GetKeyProp(SB_KEYPROP_EC_N, null);
				result = result && (FECDomainParameters.N != null ? FECDomainParameters.N.Length : 0) == (TempN != null ? TempN.Length : 0);
				result = result && SBBufferUtils.__Global.CompareMem(FECDomainParameters.N, 0, TempN, 0, FECDomainParameters.N != null ? FECDomainParameters.N.Length : 0);
				byte[] TempX;
				TempX = Source.GetKeyProp(SB_KEYPROP_EC_X, null);
				result = result && (FECDomainParameters.X != null ? FECDomainParameters.X.Length : 0) == (TempX != null ? TempX.Length : 0);
				result = result && SBBufferUtils.__Global.CompareMem(FECDomainParameters.X, 0, TempX, 0, FECDomainParameters.X != null ? FECDomainParameters.X.Length : 0);
				byte[] TempY;
				TempY = Source.GetKeyProp(SB_KEYPROP_EC_Y, null);
				result = result && (FECDomainParameters.Y != null ? FECDomainParameters.Y.Length : 0) == (TempY != null ? TempY.Length : 0);
				result = result && SBBufferUtils.__Global.CompareMem(FECDomainParameters.Y, 0, TempY, 0, FECDomainParameters.Y != null ? FECDomainParameters.Y.Length : 0);
				byte[] TempD;
				TempD = PublicOnly ? null : Source.GetKeyProp(SB_KEYPROP_EC_D, null);
				result = result && (PublicOnly || (FECD != null ? FECD.Length : 0) == (TempD != null ? TempD.Length : 0));
				result = result && (PublicOnly || SBBufferUtils.__Global.CompareMem(FECD, 0, TempD, 0, FECD != null ? FECD.Length : 0));
				byte[] TempQX;
				TempQX = Source.GetKeyProp(SB_KEYPROP_EC_QX, null);
				result = result && (FECQX != null ? FECQX.Length : 0) == (TempQX != null ? TempQX.Length : 0);
				result = result && SBBufferUtils.__Global.CompareMem(FECQX, 0, TempQX, 0, FECQX != null ? FECQX.Length : 0);
				byte[] TempQY;
				TempQY = Source.GetKeyProp(SB_KEYPROP_EC_QY, null);
				result = result && (FECQY != null ? FECQY.Length : 0) == (TempQY != null ? TempQY.Length : 0);
				result = result && SBBufferUtils.__Global.CompareMem(FECQY, 0, TempQY, 0, FECQY != null ? FECQY.Length : 0);
			}
			else
				result = false;
			return result;
		}

		/// <summary>
		/// Only sets the flag; its effect is that DestroyPrivateKeyContainer keeps the keyset.
		/// </summary>
		public override void Persistentiate(TElCPParameters Params = null)
		{
			FDoPersistentiate = true;
		}

		public override void Update(TElCPParameters Params = null)
		{
		}

		public override void Commit(TElCPParameters Params = null)
		{
		}

		/// <summary>
		/// Picks the CNG public blob writer by algorithm; other algorithms throw.
		/// </summary>
		public byte[] SaveCNGPublicKeyBlob()
		{
			byte[] result;
			if (__Global.IsECAlgorithm(FAlgorithm))
				result = SaveCNGPublicKeyBlobEC();
			else
			if (FAlgorithm == SB_ALGORITHM_ASYMMETRIC_RSA)
				result = SaveCNGPublicKeyBlobRSA();
			else
				throw new EElWin32CryptoProviderError(ecSCPW32NotSupported, "Feature not available");
			return result;
		}

		public byte[] SaveCNGPublicKeyBlobEC()
		{
			if (!__Global.IsECAlgorithm(FAlgorithm))
				throw new EElWin32CryptoProviderError(ecSCPW32NotSupported, "Feature not available");
			// Both coordinates of the public point are needed; a key with only a private scalar
			// throws.
			if ((FECQX != null ? FECQX.Length : 0) == 0 || (FECQY != null ? FECQY.Length : 0) == 0)
				throw new EElWin32CryptoProviderError(ecSCPWInvalidKeyMaterial, "Invalid key material");
			// Written as a public blob for the stored curve id, with no private part.
			var Result = SBMSKeyBlob.__Global.WriteCNGECCKeyBlob(FECDomainParameters.Curve, false, FECQX, FECQY, SBUtils.__Global.EmptyArray());
			return Result;
		}

		/// <summary>
		/// Rewrites FPublicKeyBlob as an RSA public blob in two passes; a failed write returns an
		/// empty array instead of throwing.
		/// </summary>
		public byte[] SaveCNGPublicKeyBlobRSA()
		{
			int BlobLength = 0;
			byte[] Result = default(byte[]);
			SBMSKeyBlob.__Global.WriteMSPublicKeyBlob(FPublicKeyBlob, 0, FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0, ref Result, 0, ref BlobLength, SB_KEY_BLOB_RSA);
			SetLength(ref Result, BlobLength);
			if (SBMSKeyBlob.__Global.WriteMSPublicKeyBlob(FPublicKeyBlob, 0, FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0, ref Result, 0, ref BlobLength, SB_KEY_BLOB_RSA))
				SetLength(ref Result, BlobLength);
			else
				SetLength(ref Result, 0);
			return Result;
		}

		public new class MetaClass : TElCustomCryptoKey.MetaClass
		{
			public static readonly MetaClass Instance;
			protected internal MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElWin32CryptoKey);
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElWin32CryptoKey(CryptoProvider);
			}
		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		/// <summary>
		/// Maps library modes to CryptoAPI modes: default and CBC to CBC, CFB8 to CFB, ECB to ECB,
		/// and any other mode to 0.
		/// </summary>
		internal static uint MapModeToWin32Flag(int SBBMode)
		{
			uint Result;
			switch (SBBMode)
			{
				case SB_SYMENC_MODE_DEFAULT:
				case SB_SYMENC_MODE_CBC:
					Result = CRYPT_MODE_CBC;
					break;
				case SB_SYMENC_MODE_CFB8:
					Result = CRYPT_MODE_CFB;
					break;
				case SB_SYMENC_MODE_ECB:
					Result = CRYPT_MODE_ECB;
					break;
				default:
					Result = 0;
					break;
			}
			return Result;
		}
	}
}
