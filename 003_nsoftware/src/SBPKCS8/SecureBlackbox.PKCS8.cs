/*
 * Loads and saves a private key in PKCS#8 form, either as a plain key-info structure or as an
 * encrypted one, with or without a PEM envelope. Loading strips an optional PEM wrapper and tries
 * the plain structure first, then the encrypted one. The encrypted one is decrypted into FKeyInfo
 * by ProcessEncryptedInfo, using either a PKCS#5 PBE scheme or an RC4 path keyed by the password's
 * MD5 digest. Saving runs the other way: it serializes FKeyInfo, encrypts it into
 * FEncryptedKeyInfo when a passphrase is given, and optionally PEM-encodes it. FAlgorithm and
 * FUseNewFeatures link the two directions, so a load records the scheme it found and a later save
 * reuses it unless the properties change.
 */
using System;
using SBConstants;
using SBUtils;
using SBRSA;
using SBX509;
using SBSHA;
using SBMD;
using SBPKCS5;
using SBRC4;
using SBHashFunction;
using SBStrUtils;
using SBASN1;
using SBASN1Tree;
using SBCustomCertStorage;
using SBPEM;
using SBCRL;
using SBBaseClasses;
using SBBufferUtils;
using SBCustomCrypto;
using System.IO;
using SBStreams;
using SBStringList;
using SBPKCS8;
using SBCryptoProv;
using System.Runtime.CompilerServices;
#nullable disable
namespace SBPKCS8
{
	/// <summary>
	/// Owns one plain and one encrypted key-info object, both created in the constructor and freed
	/// in Destroy; every method returns an integer status, 0 meaning success.
	/// </summary>
	public class TElPKCS8PrivateKey : TSBDisposableBase
	{
		/// <summary>
		/// Holds the decrypted key; KeyMaterial, KeyAlgorithm and KeyAlgorithmParams read and write
		/// its fields directly.
		/// </summary>
		internal TElPKCS8PrivateKeyInfo FKeyInfo;

		/// <summary>
		/// Working object for encrypted loads and saves; SaveToBuffer overwrites its algorithm,
		/// params and data on each encrypted save.
		/// </summary>
		internal TElPKCS8EncryptedPrivateKeyInfo FEncryptedKeyInfo;

		/// <summary>
		/// Scheme identifier, set by loading; SaveToBuffer reads it to choose between RC4 and PBE
		/// and passes it to the PBE constructor.
		/// </summary>
		internal int FAlgorithm;

		internal bool FUseNewFeatures;

		/// <summary>
		/// Decrypts FEncryptedKeyInfo with Password and parses the plaintext into FKeyInfo. PBE
		/// exceptions are turned into status codes, so no exception escapes unless
		/// DefaultExceptionHandler asks for a rethrow.
		/// </summary>
		internal int ProcessEncryptedInfo(string Password)
		{
			byte[] encryptedKey = null;
			SBRC4.TRC4Context rC4Context = default(SBRC4.TRC4Context);
			byte[] rC4Key = null;
			TElPKCS5PBE pBEParser = null;
			byte[] encryptedKey2 = SBUtils.__Global.EmptyArray();
			int result = 0;
			if (SBPKCS5.TElPKCS5PBE.IsAlgorithmSupported(FEncryptedKeyInfo.FEncryptionAlgorithm))
			{
				try
				{
					pBEParser = new SBPKCS5.TElPKCS5PBE(FEncryptedKeyInfo.FEncryptionAlgorithm, FEncryptedKeyInfo.FEncryptionAlgorithmParams);
					try
					{
						// Two-pass decrypt: the first call, with a null output and size 0, only
						// reports the needed length, and the second fills the resized buffer; the
						// final SetLength trims to the length the second call reports.
						int size = 0;
						pBEParser.Decrypt(FEncryptedKeyInfo.FEncryptedData, 0, (FEncryptedKeyInfo.FEncryptedData != null) ? ((FEncryptedKeyInfo.FEncryptedData).Length) : (0), encryptedKey, 0, ref size, Password);
						SBUtils.__Global.SetLength(ref encryptedKey, size);
						pBEParser.Decrypt(FEncryptedKeyInfo.FEncryptedData, 0, (FEncryptedKeyInfo.FEncryptedData != null) ? ((FEncryptedKeyInfo.FEncryptedData).Length) : (0), encryptedKey, 0, ref size, Password);
						SBUtils.__Global.SetLength(ref encryptedKey, size);
						FAlgorithm = pBEParser.Algorithm;
						// Recording the scheme here lets a later SaveToBuffer re-encrypt the same
						// way.
						FUseNewFeatures = pBEParser.Version == TSBPKCS5Version.sbP5v2;
					}
					finally
					{
						object o = pBEParser;
						SBUtils.__Global.FreeAndNil(ref o);
						pBEParser = (TElPKCS5PBE)o;
					}
				}
				catch (EElPKCS5UnsupportedError)
				{
					result = 8963;
				}
				catch (EElPKCS5InvalidParameterError)
				{
					result = 8966;
				}
				catch (EElPKCS5InvalidPasswordError)
				{
					result = 8964;
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					{
						throw;
					}
					result = 8967;
				}
			}
			else
			{
				// Outside PBE, only an OID that maps to 28673 is handled, and 28673 is the value
				// SaveToBuffer pairs with the RC4 OID; any other OID returns 8963 and leaves
				// FKeyInfo untouched.
				int algorithmByOID = SBConstants.__Global.GetAlgorithmByOID(FEncryptedKeyInfo.FEncryptionAlgorithm, false);
				if (algorithmByOID == 28673)
				{
					// The RC4 key is the 16-byte MD5 digest of the password bytes, with no salt;
					// SaveToBuffer derives it identically, so the two must stay in step.
					encryptedKey2 = SBBufferUtils.__Global.DigestToBinary128(SBMD.__Global.HashMD5(SBUtils.__Global.BytesOfString(Password)));
					SBUtils.__Global.SetLength(ref rC4Key, 16);
					SBBufferUtils.__Global.SBMove(encryptedKey2, 0, rC4Key, 0, 16);
					SBRC4.__Global.Initialize(ref rC4Context, rC4Key);
					// RC4 works on a stream, so the plaintext buffer has exactly the ciphertext's
					// length.
					SBUtils.__Global.SetLength(ref encryptedKey, (FEncryptedKeyInfo.FEncryptedData != null) ? ((FEncryptedKeyInfo.FEncryptedData).Length) : (0));
					uint size = (uint)((FEncryptedKeyInfo.FEncryptedData != null) ? ((FEncryptedKeyInfo.FEncryptedData).Length) : (0));
					SBRC4.__Global.Decrypt(ref rC4Context, FEncryptedKeyInfo.FEncryptedData, ref encryptedKey, size);
					FAlgorithm = 28673;
				}
				else
				{
					result = 8963;
				}
			}
			if (result == 0)
			{
				// A parse failure of the decrypted bytes (8961) is reported as 8964, the same code
				// the PBE password error gets above.
				result = FKeyInfo.LoadFromBuffer(encryptedKey, 0, (encryptedKey != null) ? ((encryptedKey).Length) : (0));
				if (result == 8961)
				{
					result = 8964;
				}
			}
			// The decrypted key bytes are released here on every path, whether parsing succeeded
			// or not.
			SBUtils.__Global.ReleaseArray(ref encryptedKey);
			return result;
		}

		internal void SetSymmetricAlgorithm(int Value)
		{
			FAlgorithm = Value;
		}

		internal int GetSymmetricAlgorithm()
		{
			int result = FAlgorithm;
			return result;
		}

		internal void SetUseNewFeatures(bool Value)
		{
			FUseNewFeatures = Value;
		}

		internal bool GetUseNewFeatures()
		{
			bool result = FUseNewFeatures;
			return result;
		}

		internal byte[] GetKeyMaterial()
		{
			// The getters return the stored arrays themselves, so changing the returned array
			// changes the key held in FKeyInfo.
			byte[] result = FKeyInfo.FPrivateKey;
			return result;
		}

		internal void SetKeyMaterial(byte[] Value)
		{
			FKeyInfo.FPrivateKey = SBBufferUtils.__Global.CloneArray(Value);
		}

		internal byte[] GetKeyAlgorithm()
		{
			byte[] result = FKeyInfo.FPrivateKeyAlgorithm;
			return result;
		}

		internal void SetKeyAlgorithm(byte[] Value)
		{
			FKeyInfo.FPrivateKeyAlgorithm = SBBufferUtils.__Global.CloneArray(Value);
		}

		internal byte[] GetKeyAlgorithmParams()
		{
			byte[] result = FKeyInfo.FPrivateKeyAlgorithmParams;
			return result;
		}

		internal void SetKeyAlgorithmParams(byte[] Value)
		{
			FKeyInfo.FPrivateKeyAlgorithmParams = SBBufferUtils.__Global.CloneArray(Value);
		}

		public TElPKCS8PrivateKey()
		{
			FKeyInfo = new TElPKCS8PrivateKeyInfo();
			FEncryptedKeyInfo = new TElPKCS8EncryptedPrivateKeyInfo();
			FUseNewFeatures = false;
		}

		public override void Destroy()
		{
			object o = FKeyInfo;
			SBUtils.__Global.FreeAndNil(ref o);
			FKeyInfo = (TElPKCS8PrivateKeyInfo)o;
			o = FEncryptedKeyInfo;
			SBUtils.__Global.FreeAndNil(ref o);
			FEncryptedKeyInfo = (TElPKCS8EncryptedPrivateKeyInfo)o;
			base.Destroy();
		}

		/// <summary>
		/// Accepts PEM or raw input in Buffer from StartIndex for Count bytes, plain or encrypted;
		/// Passphrase goes both to the PEM decoder and to the PKCS#8 decryption.
		/// </summary>
		public int LoadFromBuffer(byte[] Buffer, int StartIndex, int Count, string Passphrase = "")
		{
			byte[] blob = null;
			// Reset first, so a load that fails before any scheme is found leaves 65535 rather
			// than the previous key's value.
			FAlgorithm = 65535;
			int outSize = Count;
			SBUtils.__Global.SetLength(ref blob, Count);
			byte[] Data = SBBufferUtils.__Global.CloneArray(Buffer, StartIndex, Count);
			outSize = 0;
			byte[] nullResult = null;
			string type = null;
			// Two-pass PEM decode: the first call only measures into outSize, and the second fills
			// the resized buffer, whose bytes are then copied into blob.
			SBPEM.__Global.Decode(Data, ref nullResult, Passphrase, ref outSize, ref type);
			SBUtils.__Global.SetLength(ref nullResult, outSize);
			int result = SBPEM.__Global.Decode(Data, ref nullResult, Passphrase, ref outSize, ref type);
			SBBufferUtils.__Global.SBMove(nullResult, 0, blob, 0, outSize);
			SBUtils.__Global.ReleaseArrays(ref Data, ref nullResult);
			switch (result)
			{
			// With PEM result 7425 the input bytes are taken unchanged as the key blob; any other
			// nonzero code ends the load at once.
			case 7425:
				outSize = Count;
				SBUtils.__Global.SetLength(ref blob, outSize);
				SBBufferUtils.__Global.SBMove(Buffer, StartIndex, blob, 0, (blob != null) ? ((blob).Length) : (0));
				break;
			default:
				return result;
			case 0:
				break;
			}
			try
			{
				// The plain structure is tried first and the encrypted one only if that fails;
				// when both fail, the encrypted parser's error is returned.
				result = FKeyInfo.LoadFromBuffer(blob, 0, outSize);
				if (result != 0)
				{
					result = FEncryptedKeyInfo.LoadFromBuffer(blob, 0, outSize);
					if (result != 0)
					{
						return result;
					}
					result = ProcessEncryptedInfo(Passphrase);
				}
				else
				{
					FAlgorithm = 28682;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref blob);
			}
			return result;
		}

		/// <summary>
		/// Count is in/out: on entry the space free at StartIndex, on exit the size needed or
		/// written. If the output does not fit, 8968 comes back with Count set to the required
		/// size, so a call with a null Buffer and Count 0 measures the output.
		/// </summary>
		public int SaveToBuffer(byte[] Buffer, int StartIndex, ref int Count, string Passphrase = "", bool UsePEMEnvelope = true)
		{
			int size = 0;
			int result;
			TElPKCS5PBE pBEProcessor = null;
			byte[] rawKey = null;
			byte[] encKey = null;
			string blobtype;
			byte[] key = SBUtils.__Global.EmptyArray();
			SBRC4.TRC4Context context = default(SBRC4.TRC4Context);
			// A key with no algorithm OID cannot be encoded, so saving fails with 8963 before
			// anything is written.
			if (((FKeyInfo.FPrivateKeyAlgorithm != null) ? ((FKeyInfo.FPrivateKeyAlgorithm).Length) : (0)) == 0)
			{
				return 8963;
			}
			// A null or empty passphrase always selects the unencrypted "PRIVATE KEY" form,
			// whatever FAlgorithm holds.
			bool usePKCS5 = ((Passphrase != null) ? ((Passphrase).Length) : (0)) != 0;
			if (usePKCS5)
			{
				// Mirrors the RC4 branch of ProcessEncryptedInfo: the key-info is serialized with
				// the two-pass size query, then encrypted with the MD5-derived RC4 key to the same
				// length.
				if (FAlgorithm == 28673)
				{
					size = 0;
					FKeyInfo.SaveToBuffer(rawKey, 0, ref size);
					SBUtils.__Global.SetLength(ref rawKey, size);
					FKeyInfo.SaveToBuffer(rawKey, 0, ref size);
					SBUtils.__Global.SetLength(ref rawKey, size);
					key = SBBufferUtils.__Global.DigestToBinary128(SBMD.__Global.HashMD5(SBUtils.__Global.BytesOfString(Passphrase)));
					SBRC4.__Global.Initialize(ref context, key);
					SBUtils.__Global.SetLength(ref FEncryptedKeyInfo.FEncryptedData, size);
					SBUtils.__Global.SetLength(ref encKey, size);
					SBRC4.__Global.Encrypt(ref context, rawKey, ref encKey, (uint)size);
					SBBufferUtils.__Global.SBMove(encKey, 0, FEncryptedKeyInfo.FEncryptedData, 0, size);
					SBUtils.__Global.ReleaseArray(ref encKey, true);
					// RC4 takes no parameters, so they are emptied and only the OID is stored.
					FEncryptedKeyInfo.FEncryptionAlgorithmParams = SBUtils.__Global.EmptyArray();
					FEncryptedKeyInfo.FEncryptionAlgorithm = (byte[])SBConstants.__Global.SB_OID_RC4;
				}
				else
				{
					size = 0;
					FKeyInfo.SaveToBuffer(rawKey, 0, ref size);
					SBUtils.__Global.SetLength(ref rawKey, size);
					FKeyInfo.SaveToBuffer(rawKey, 0, ref size);
					SBUtils.__Global.SetLength(ref rawKey, size);
					// The PBE object is built from FAlgorithm, the fixed value 28929 and
					// FUseNewFeatures; a null from CreatePbeCipher makes saving return 8963.
					pBEProcessor = CreatePbeCipher();
					if (pBEProcessor == null)
					{
						return 8963;
					}
					try
					{
						try
						{
							int outSize = 0;
							pBEProcessor.Encrypt(rawKey, 0, size, encKey, 0, ref outSize, Passphrase);
							SBUtils.__Global.SetLength(ref encKey, outSize);
							pBEProcessor.Encrypt(rawKey, 0, size, encKey, 0, ref outSize, Passphrase);
							SBUtils.__Global.SetLength(ref encKey, outSize);
							// The OID and params are read from the processor after encryption, so
							// whatever parameters it used are stored with the ciphertext.
							FEncryptedKeyInfo.FEncryptionAlgorithm = SBBufferUtils.__Global.CloneArray(pBEProcessor.EncryptionAlgorithmOID);
							FEncryptedKeyInfo.FEncryptionAlgorithmParams = SBBufferUtils.__Global.CloneArray(pBEProcessor.EncryptionAlgorithmParams);
							FEncryptedKeyInfo.FEncryptedData = SBBufferUtils.__Global.CloneArray(encKey);
						}
						finally
						{
							object o = pBEProcessor;
							SBUtils.__Global.FreeAndNil(ref o);
							pBEProcessor = (TElPKCS5PBE)o;
						}
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						{
							throw;
						}
						return 8963;
					}
				}
				// Two-pass encoding of the encrypted structure into encKey, which then replaces
				// the raw encrypted bytes as the output.
				size = 0;
				FEncryptedKeyInfo.SaveToBuffer(encKey, 0, ref size);
				SBUtils.__Global.SetLength(ref encKey, size);
				FEncryptedKeyInfo.SaveToBuffer(encKey, 0, ref size);
				blobtype = "ENCRYPTED PRIVATE KEY";
			}
			else
			{
				size = 0;
				FKeyInfo.SaveToBuffer(encKey, 0, ref size);
				SBUtils.__Global.SetLength(ref encKey, size);
				FKeyInfo.SaveToBuffer(encKey, 0, ref size);
				SBUtils.__Global.SetLength(ref encKey, size);
				blobtype = "PRIVATE KEY";
			}
			if (UsePEMEnvelope)
			{
				size = 0;
				// Two-pass PEM encode into rawKey, labelled with blobtype so the envelope says
				// whether the key is encrypted.
				SBPEM.__Global.Encode(encKey, ref rawKey, ref size, blobtype, false, "");
				SBUtils.__Global.SetLength(ref rawKey, size);
				SBPEM.__Global.Encode(encKey, ref rawKey, ref size, blobtype, false, "");
				if (size > Count)
				{
					result = 8968;
				}
				else
				{
					SBBufferUtils.__Global.SBMove(rawKey, 0, Buffer, StartIndex, size);
					SBUtils.__Global.ReleaseArray(ref rawKey);
					result = 0;
				}
				// Count is set even on failure, which is what the size query of a call with Count
				// 0 relies on.
				Count = size;
			}
			else
			{
				if (size > Count)
				{
					result = 8968;
				}
				else
				{
					SBBufferUtils.__Global.SBMove(encKey, 0, Buffer, StartIndex, size);
					SBUtils.__Global.ReleaseArray(ref encKey);
					result = 0;
				}
				Count = size;
			}
			return result;
		}

		/// <summary>
		/// Count 0 means read everything left in the stream; if nothing remains, 8962 is returned
		/// without reading.
		/// </summary>
		public int LoadFromStream(Stream Stream, string Passphrase = "", int Count = 0)
		{
			byte[] buffer = null;
			if (Count == 0)
			{
				Count = (int)SBStreams.__Global.StreamBytesRemaining(Stream);
			}
			SBUtils.__Global.SetLength(ref buffer, Count);
			int result;
			if (Count > 0)
			{
				SBStreams.__Global.StreamRead(Stream, buffer, 0, Count);
				result = LoadFromBuffer(buffer, 0, Count, Passphrase);
				SBUtils.__Global.ReleaseArray(ref buffer);
			}
			else
			{
				result = 8962;
			}
			return result;
		}

		/// <summary>
		/// The first SaveToBuffer, with a null buffer and size 0, only measures and its result is
		/// ignored; the second fills the buffer, and outSize bytes are written to the stream.
		/// </summary>
		public int SaveToStream(Stream Stream, string Passphrase = "", bool UsePEMEnvelope = true)
		{
			byte[] buffer = null;
			int outSize = 0;
			SaveToBuffer(buffer, 0, ref outSize, Passphrase, UsePEMEnvelope);
			SBUtils.__Global.SetLength(ref buffer, outSize);
			int result = SaveToBuffer(buffer, 0, ref outSize, Passphrase, UsePEMEnvelope);
			SBStreams.__Global.StreamWrite(Stream, buffer, 0, outSize);
			SBUtils.__Global.ReleaseArray(ref buffer);
			return result;
		}

		/// <summary>
		/// Change before saving to pick the encryption scheme; SaveToBuffer takes the RC4 path only
		/// for 28673 and hands every other value to the PBE constructor.
		/// </summary>
		public int SymmetricAlgorithm
		{
			get
			{
				return GetSymmetricAlgorithm();
			}
			set
			{
				SetSymmetricAlgorithm(value);
			}
		}

		/// <summary>
		/// Passed to the PBE constructor on save; a PBE load sets it true only when the scheme
		/// found is PKCS#5 version 2.
		/// </summary>
		public bool UseNewFeatures
		{
			get
			{
				return GetUseNewFeatures();
			}
			set
			{
				SetUseNewFeatures(value);
			}
		}

		public byte[] KeyMaterial
		{
			get
			{
				return GetKeyMaterial();
			}
			set
			{
				SetKeyMaterial(value);
			}
		}

		public byte[] KeyAlgorithm
		{
			get
			{
				return GetKeyAlgorithm();
			}
			set
			{
				SetKeyAlgorithm(value);
			}
		}

		public byte[] KeyAlgorithmParams
		{
			get
			{
				return GetKeyAlgorithmParams();
			}
			set
			{
				SetKeyAlgorithmParams(value);
			}
		}

		/// <summary>
		/// Returns null instead of throwing when construction fails and DefaultExceptionHandler
		/// does not ask for a rethrow; SaveToBuffer checks for that null.
		/// </summary>
		internal TElPKCS5PBE CreatePbeCipher()
		{
			try
			{
				return new TElPKCS5PBE(FAlgorithm, 28929, FUseNewFeatures);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				return null;
			}
		}
	}
}
