/*
 * Loads an SSH key stored in the PuTTY private-key text format into this key object, and
 * separately normalizes loaded big-integer parameters. ParsePuttyPrivateKey reads the header
 * fields in a fixed order, moving Index forward and Size down by what each read consumed. It fills
 * the algorithm's parameter fields and a public key blob from the public section, then optionally
 * derives a key and decrypts the private section, parses it, and checks the stored MAC over the
 * rebuilt field data. It returns 0 on success or one of the private error codes; FIsPublic is set
 * before the private section is read and FIsPrivate only after the MAC matches. TrimParams passes
 * RSA and DSA parameters to trim and drops one leading zero byte from an over-long EC private
 * scalar.
 */
using System;
using SBTypes;
using SBBaseClasses;
using SBStringList;
using SBX509;
using SBRDN;
using SBPublicKeyCrypto;
using SBCryptoProv;
using SBASN1Tree;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBBufferUtils.__Global;
using static SBEncoding.__Global;
using static SBSSHUtils.__Global;
using static SBSSHConstants.__Global;

using TBytes = System.Byte[];
using PBytes = System.Byte[];

namespace SBSSHKeyStorage
{
	[PopulateAsyncMethods(true)]
	public partial class TElSSHKey : TSBDisposableBase
	{
		/// <summary>
		/// Algorithm codes stored in FAlgorithm; ParsePuttyPrivateKey and TrimParams branch on
		/// them.
		/// </summary>
		private const Int32 KeyAlgorithmRsa = 0;
		private const Int32 KeyAlgorithmDsa = 1;
		private const Int32 KeyAlgorithmEc = 2;
		private const Int32 KeyAlgorithmEd25519 = 3;
		private const Int32 KeyAlgorithmMLDsa = 4;
		/// <summary>
		/// Curve index for Ed25519 in the curve tables; CurveIdMax is the inclusive upper index, so
		/// curve lookups cover indices 0 to 13.
		/// </summary>
		private const Int32 CurveIdEd25519 = 12;
		private const Int32 CurveIdMax = 13;
		/// <summary>
		/// ML-DSA parameter-set codes held in FMLParamSet; the unknown code goes with the generic
		/// algorithm name that names no set.
		/// </summary>
		private const Int32 MLDsaParamSetUnknown = 0;
		private const Int32 MLDsaParamSet44 = 44;
		private const Int32 MLDsaParamSet65 = 65;
		private const Int32 MLDsaParamSet87 = 87;
		/// <summary>
		/// Nonzero results returned by ParsePuttyPrivateKey; 0 means success.
		/// </summary>
		private const Int32 ErrorInvalidKeyData = 3330;
		private const Int32 ErrorUnsupportedKeyFormat = 3333;
		private const Int32 ErrorInvalidPassphrase = 3337;
		/// <summary>
		/// Argon2 variant codes handed to PuTTYDeriveKeyV3, chosen from the key-derivation field's
		/// name.
		/// </summary>
		private const UInt32 Argon2dType = 0;
		private const UInt32 Argon2iType = 1;
		private const UInt32 Argon2idType = 2;
		/// <summary>
		/// ASN.1 INTEGER tag, used to wrap the DSA public value Y into the public key blob.
		/// </summary>
		private const Int32 Asn1IntegerTag = 2;
		/// <summary>
		/// Leading byte of an uncompressed elliptic-curve point, placed before the X and Y
		/// coordinates.
		/// </summary>
		private const Byte UncompressedPointTag = 4;

		/// <summary>
		/// Holds one of the KeyAlgorithm codes; FCurveID refines it for EC and Ed25519 keys and
		/// FMLParamSet for ML-DSA keys.
		/// </summary>
		protected internal Int32 FAlgorithm;
		protected internal TBytes FKeyBlob;
		/// <summary>
		/// Public key encoding built by ParsePuttyPrivateKey: an encoded RSA public key, Y as an
		/// ASN.1 INTEGER for DSA, raw Ed25519 or ML-DSA public bytes, or an uncompressed EC point.
		/// </summary>
		protected internal TBytes FPublicKeyBlob;
		/// <summary>
		/// FIsPublic is set once the public section parses; FIsPrivate only when the whole PuTTY
		/// load, MAC check included, succeeds.
		/// </summary>
		protected internal Boolean FIsPrivate;
		protected internal Boolean FIsPublic;
		protected internal TBytes FComment;
		protected internal TBytes FSubject;
		protected internal TElStringList FHeaders;
		protected internal TSBSSHKeyFormat FKeyFormat;
		protected internal TBytes FRSAPublicExponent;
		protected internal TBytes FRSAPrivateExponent;
		protected internal TBytes FRSAPublicModulus;
		protected internal TBytes FRSAIQMP;
		protected internal TBytes FRSAP;
		protected internal TBytes FRSAQ;
		protected internal TBytes DsaP;
		protected internal TBytes DsaQ;
		protected internal TBytes DsaG;
		protected internal TBytes FDSSY;
		protected internal TBytes DsaX;
		/// <summary>
		/// Index into the SSH2 curve tables; -1 after a failed ECDSA curve-name match.
		/// </summary>
		protected internal Int32 FCurveID;
		protected internal TBytes FECCD;
		protected internal TBytes FECCQX;
		protected internal TBytes FECCQY;
		protected internal TBytes FECEdPublic;
		protected internal TBytes FECEdPrivate;
		protected internal TBytes FMLPublic;
		protected internal TBytes FMLPrivate;
		protected internal Int32 FMLParamSet;
		protected internal Int32 FSKFlags;
		protected internal TBytes FSKHandle;
		protected internal TElX509Certificate FCert;
		protected internal TBytes FSSHKeyBlob;
		protected internal TElPublicKeyMaterial FKeyMaterial;
		protected internal Int32 FKeyProtectionAlgorithm;
		protected internal Boolean FUsePlatformKeyGeneration;
		protected internal TElCustomCryptoProviderManager FCryptoProviderManager;
		protected internal Int32 FKDFRounds;
		protected internal Int32 FPrivKeyOffset;
		protected internal Boolean FPreserveLoadedKeyParams;
		protected internal TBytes FKDFSalt;
		protected internal UInt32 FEncryptionCheckInt;
		protected internal Int32 FHashAlgorithm;
		protected internal Boolean FUseDraftCertAlgorithmIDs;
		protected internal TBytes FCertBody;
		protected internal TBytes FCertKeyAlg;
		protected internal UInt64 FCertSerialNumber;
		protected internal Int32 FCertRole;
		protected internal TBytes FCertIdentifier;
		protected internal TElStringList FCertPrincipals;
		protected internal DateTime FCertValidFrom;
		protected internal DateTime FCertValidTo;
		protected internal TElRelativeDistinguishedName FCertCriticalOptions;
		protected internal TElRelativeDistinguishedName FCertExtensions;
		protected internal TElSSHKey FCertSignatureKey;
		protected internal Boolean FCertSignatureValid;
		/// <summary>
		/// Passes the stored RSA and DSA integers to trim, and for EC keys shortens the private
		/// scalar by one leading zero byte when it is longer than the curve's table length.
		/// </summary>
		protected internal void TrimParams()
		{
			trim(ref FRSAPublicExponent);
			trim(ref FRSAPrivateExponent);
			trim(ref FRSAPublicModulus);
			trim(ref DsaP);
			trim(ref DsaQ);
			trim(ref DsaG);
			trim(ref FDSSY);
			trim(ref DsaX);
			// The range check guards the table lookup; Ed25519 keys carry a different FAlgorithm
			// code, so their private data is left as is.
			if ((FAlgorithm == KeyAlgorithmEc) && (FCurveID >= 0) && (FCurveID <= CurveIdMax))
			{
				Int32 MaxLen = SSH2EllipticCurvesKeyLengthsTable[FCurveID];
				// A table value of 0 disables the check. Example: a 33-byte scalar starting with
				// 00 on a curve whose length is 32 becomes 32 bytes. A null scalar reads as length
				// 0, so the short-circuit keeps FECCD[0] from being read.
				if ((MaxLen > 0) && ((FECCD != null ? FECCD.Length : 0) > MaxLen) && (FECCD[0] == 0))
				{
					FECCD = CloneArray(FECCD, 1, (FECCD != null ? FECCD.Length : 0) - 1);
				}
			}
		}

		/// <summary>
		/// Parses a PuTTY key whose text starts at Buffer[Index] with Size bytes left; IDFieldName
		/// is the expected first field name, and equality with PUTTYKEY_ID_V3 selects the version 3
		/// rules (Argon2 derivation, 256-bit MAC). ReadPacket and ReadBin64 return the bytes
		/// consumed, with 0 meaning the expected field was not found, so each successful read
		/// advances Index and shrinks Size before the next field.
		/// </summary>
		protected internal Int32 ParsePuttyPrivateKey(TBytes Buffer, Int32 Index, Int32 Size, string Passphrase, TBytes IDFieldName)
		{
			Int32 FuncResult = 0;
			TBytes Tag = null;
			TBytes Tag1 = null;
			TBytes MasterKey = null;
			TBytes IV = null;
			PBytes PKeyDataBuffer = null;
			TBytes HMACKey = null;
			TBytes Key = null;
			Int32 OutLen = 0;
			Int32 I = 0;
			Int32 PublicLines = 0;
			Int32 PrivateLines = 0;
			TBytes DecodedData = null;
			Boolean Encrypted = false;
			TMessageDigest160 Digest160 = new TMessageDigest160();
			TMessageDigest256 MAC256 = new TMessageDigest256();
			String KDFName = default(String);
			UInt32 Arg1 = 0;
			Int32 Arg2 = 0;
			Int32 Arg3 = 0;
			Int32 Arg4 = 0;
			TBytes ArgonSalt = null;
			TElRSAKeyMaterial tmpKeyMatItm = null;
			TElASN1SimpleTag Tag2 = null;
			Boolean LegacyV3 = false;
			if (CompareArrays(IDFieldName, PUTTYKEY_ID_V3) == 0)
			{
				LegacyV3 = true;
			}
			try
			{
				FuncResult = ReadPacket(Buffer, Index, Size, IDFieldName, ref Key);
				if (FuncResult == 0)
				{
					return ErrorInvalidKeyData;
				}
				// Fixed algorithm names need an exact length and byte match; ECDSA names are
				// matched as a prefix followed by a curve identifier.
				if (((Key != null ? Key.Length : 0) == ConstLength(PUTTYKEY_ALG_RSA)) && (CompareMem(Key, BytesOfString(PUTTYKEY_ALG_RSA))))
				{
					this.FAlgorithm = KeyAlgorithmRsa;
				}
				else
				{
					if (((Key != null ? Key.Length : 0) == ConstLength(PUTTYKEY_ALG_DSS)) && (CompareMem(Key, BytesOfString(PUTTYKEY_ALG_DSS))))
					{
						this.FAlgorithm = KeyAlgorithmDsa;
					}
					else
					{
						if (((Key != null ? Key.Length : 0) == ConstLength(PUTTYKEY_ALG_ED25519)) && (CompareMem(Key, BytesOfString(PUTTYKEY_ALG_ED25519))))
						{
							this.FAlgorithm = KeyAlgorithmEd25519;
							FCurveID = CurveIdEd25519;
						}
						else
						{
							// The name must be strictly longer than the ECDSA prefix; the loop
							// picks the first curve whose identifier bytes equal the bytes right
							// after the prefix, and no match leaves FCurveID at -1 and rejects the
							// key.
							if (((Key != null ? Key.Length : 0) > ConstLength(PUTTYKEY_ALG_ECDSA)) && (CompareMem(Key, 0, PUTTYKEY_ALG_ECDSA, 0, ConstLength(PUTTYKEY_ALG_ECDSA))))
							{
								this.FAlgorithm = KeyAlgorithmEc;
								FCurveID = -1;
								for (I = 0; I <= CurveIdMax; I++)
								{
									Tag = BytesOfString(SSH2CurveIdentifierStrings[I]);
									if (CompareMem(Key, ConstLength(PUTTYKEY_ALG_ECDSA), Tag, 0, (Tag != null ? Tag.Length : 0)))
									{
										FCurveID = I;
										break;
									}
								}
								if (FCurveID == -1)
								{
									return ErrorUnsupportedKeyFormat;
								}
							}
							else
							{
								if (((Key != null ? Key.Length : 0) == ConstLength(PUTTYKEY_ALG_MLDSA_44)) && (CompareMem(Key, BytesOfString(PUTTYKEY_ALG_MLDSA_44))))
								{
									this.FAlgorithm = KeyAlgorithmMLDsa;
									FMLParamSet = MLDsaParamSet44;
								}
								else
								{
									if (((Key != null ? Key.Length : 0) == ConstLength(PUTTYKEY_ALG_MLDSA_65)) && (CompareMem(Key, BytesOfString(PUTTYKEY_ALG_MLDSA_65))))
									{
										this.FAlgorithm = KeyAlgorithmMLDsa;
										FMLParamSet = MLDsaParamSet65;
									}
									else
									{
										if (((Key != null ? Key.Length : 0) == ConstLength(PUTTYKEY_ALG_MLDSA_87)) && (CompareMem(Key, BytesOfString(PUTTYKEY_ALG_MLDSA_87))))
										{
											this.FAlgorithm = KeyAlgorithmMLDsa;
											FMLParamSet = MLDsaParamSet87;
										}
										else
										{
											// The generic ML-DSA name carries no parameter set, so
											// FMLParamSet is marked unknown.
											if (((Key != null ? Key.Length : 0) == ConstLength(PUTTYKEY_ALG_MLDSA_GENERIC_NONSTANDARD)) && (CompareMem(Key, BytesOfString(PUTTYKEY_ALG_MLDSA_GENERIC_NONSTANDARD))))
											{
												this.FAlgorithm = KeyAlgorithmMLDsa;
												FMLParamSet = MLDsaParamSetUnknown;
											}
											else
											{
												return ErrorUnsupportedKeyFormat;
											}
										}
									}
								}
							}
						}
					}
				}
				Index += FuncResult;
				Size -= FuncResult;
				FuncResult = ReadPacket(Buffer, Index, Size, PUTTYKEY_FIELD_ENCRYPTION, ref Key);
				if (FuncResult == 0)
				{
					return ErrorInvalidKeyData;
				}
				// Only the AES and none encryption names are accepted; anything else is an
				// unsupported format.
				if (((Key != null ? Key.Length : 0) == ConstLength(PUTTYKEY_ENCRYPTION_AES)) && (CompareMem(Key, BytesOfString(PUTTYKEY_ENCRYPTION_AES))))
				{
					Encrypted = true;
				}
				else
				{
					if (((Key != null ? Key.Length : 0) == ConstLength(PUTTYKEY_ENCRYPTION_NONE)) && (CompareMem(Key, BytesOfString(PUTTYKEY_ENCRYPTION_NONE))))
					{
						Encrypted = false;
					}
					else
					{
						return ErrorUnsupportedKeyFormat;
					}
				}
				Index += FuncResult;
				Size -= FuncResult;
				FuncResult = ReadPacket(Buffer, Index, Size, PUTTYKEY_FIELD_COMMENT, ref Key);
				if (FuncResult == 0)
				{
					return ErrorInvalidKeyData;
				}
				// Copied because Key is reused for every later field and released at the end.
				FComment = SBCopy(Key);
				Index += FuncResult;
				Size -= FuncResult;
				FuncResult = ReadPacket(Buffer, Index, Size, PUTTYKEY_FIELD_PUBLICLINES, ref Key);
				if (FuncResult == 0)
				{
					return ErrorInvalidKeyData;
				}
				Index += FuncResult;
				Size -= FuncResult;
				// Val reports a conversion error through FuncResult, so a non-numeric line count
				// fails here; FuncResult is then reused for the byte count from ReadBin64.
				Val(StringOfBytes(Key), ref PublicLines, ref FuncResult);
				if (FuncResult != 0)
				{
					return ErrorInvalidKeyData;
				}
				// Reads PublicLines lines of base64 text as one block.
				FuncResult = ReadBin64(Buffer, Index, Size, PublicLines, ref Key);
				if (FuncResult == 0)
				{
					return ErrorInvalidKeyData;
				}
				Index += FuncResult;
				Size -= FuncResult;
				// Two-pass decode: the first call with no buffer and size 0 reports the needed
				// length, the buffer is sized, only the second call's result is checked, and the
				// final SetLength trims to the bytes actually written.
				FuncResult = 0;
				Base64Decode(Key, ref DecodedData, ref FuncResult);
				SetLength(ref DecodedData, FuncResult);
				if (Base64Decode(Key, ref DecodedData, ref FuncResult) != 0)
				{
					return ErrorInvalidKeyData;
				}
				SetLength(ref DecodedData, FuncResult);
				// Fills the algorithm's parameter fields from the decoded public blob and builds
				// FPublicKeyBlob from them.
				switch (FAlgorithm)
				{
					case KeyAlgorithmRsa:
					{
						if (!ParsePublicKeyRSA(DecodedData, DecodedData != null ? DecodedData.Length : 0))
						{
							return ErrorInvalidKeyData;
						}
						// EncodePublicKey uses the same pattern: the first call sizes the blob,
						// the second writes it.
						Int32 TempKeyBlobSize = 0;
						tmpKeyMatItm = new TElRSAKeyMaterial();
						try
						{
							tmpKeyMatItm.EncodePublicKey(FRSAPublicModulus, FRSAPublicExponent, EmptyArray(), ref FPublicKeyBlob, ref TempKeyBlobSize, true);
							SetLength(ref FPublicKeyBlob, TempKeyBlobSize);
							tmpKeyMatItm.EncodePublicKey(FRSAPublicModulus, FRSAPublicExponent, EmptyArray(), ref FPublicKeyBlob, ref TempKeyBlobSize, true);
							SetLength(ref FPublicKeyBlob, TempKeyBlobSize);
						}
						finally
						{
							if (tmpKeyMatItm != null)
								tmpKeyMatItm.Dispose();
							tmpKeyMatItm = null;
						}
						break;
					}
					case KeyAlgorithmDsa:
					{
						if (!ParsePublicKeyDSS(DecodedData, DecodedData != null ? DecodedData.Length : 0))
						{
							return ErrorInvalidKeyData;
						}
						// The DSA public blob is Y alone wrapped as an ASN.1 INTEGER, serialized
						// in two passes like the other buffers.
						Tag2 = TElASN1SimpleTag.CreateInstance();
						try
						{
							Tag2.TagId = Asn1IntegerTag;
							Tag2.Content = FDSSY;
							int TempKeyBlobSize = 0;
							Tag2.SaveToBuffer(ref FPublicKeyBlob, ref TempKeyBlobSize);
							SetLength(ref FPublicKeyBlob, TempKeyBlobSize);
							Tag2.SaveToBuffer(ref FPublicKeyBlob, ref TempKeyBlobSize);
						}
						finally
						{
							if (Tag2 != null)
								Tag2.Dispose();
							Tag2 = null;
						}
						break;
					}
					case KeyAlgorithmEd25519:
					case KeyAlgorithmEc:
					{
						if (!ParsePublicKeyECDSA(DecodedData, DecodedData != null ? DecodedData.Length : 0))
						{
							return ErrorInvalidKeyData;
						}
						// Ed25519 and ECDSA share one parser; only the blob layout differs.
						if (FAlgorithm == KeyAlgorithmEd25519)
						{
							FPublicKeyBlob = SBCopy(FECEdPublic);
						}
						else
						{
							if (FAlgorithm == KeyAlgorithmEc)
							{
								// Blob is 0x04, X, Y; with 32-byte coordinates that is 1 + 32 + 32
								// = 65 bytes.
								FPublicKeyBlob = SBConcatArrays(UncompressedPointTag, FECCQX, FECCQY);
							}
						}
						break;
					}
					case KeyAlgorithmMLDsa:
					{
						if (!ParsePublicKeyMLDSA(DecodedData, DecodedData != null ? DecodedData.Length : 0))
						{
							return ErrorInvalidKeyData;
						}
						FPublicKeyBlob = SBCopy(FMLPublic);
						break;
					}
				}
				// Format and public flag are recorded before the private section, so a later
				// failure still leaves the public data and FIsPublic set.
				if (LegacyV3)
				{
					FKeyFormat = TSBSSHKeyFormat.kfPuTTY3;
				}
				else
				{
					FKeyFormat = TSBSSHKeyFormat.kfPuTTY;
				}
				FIsPublic = true;
				// Version 3 encrypted keys carry Argon2 parameters between the public and private
				// sections; unencrypted or older keys go straight to the private line count.
				if (Encrypted && LegacyV3)
				{
					FuncResult = ReadPacket(Buffer, Index, Size, PUTTYKEY_FIELD_KEYDERIVE, ref Key);
					if (FuncResult == 0)
					{
						return ErrorInvalidKeyData;
					}
					Index += FuncResult;
					Size -= FuncResult;
					KDFName = StringOfBytes(Key);
					// Variant names compare case-insensitively; an unknown variant counts as
					// invalid data, not an unsupported format.
					if (StringEqualsIgnoreCase(KDFName, "Argon2id"))
					{
						Arg1 = Argon2idType;
					}
					else if (StringEqualsIgnoreCase(KDFName, "Argon2i"))
					{
						Arg1 = Argon2iType;
					}
					else if (StringEqualsIgnoreCase(KDFName, "Argon2d"))
					{
						Arg1 = Argon2dType;
					}
					else
					{
						return ErrorInvalidKeyData;
					}
					FuncResult = ReadPacket(Buffer, Index, Size, PUTTYKEY_FIELD_ARGON2MEMORY, ref Key);
					if (FuncResult == 0)
					{
						return ErrorInvalidKeyData;
					}
					Index += FuncResult;
					Size -= FuncResult;
					// Memory goes to Arg2, passes to Arg3 and parallelism to Arg4; each must parse
					// as an integer.
					Val(StringOfBytes(Key), ref Arg2, ref FuncResult);
					if (FuncResult != 0)
					{
						return ErrorInvalidKeyData;
					}
					FuncResult = ReadPacket(Buffer, Index, Size, PUTTYKEY_FIELD_ARGON2PASSES, ref Key);
					if (FuncResult == 0)
					{
						return ErrorInvalidKeyData;
					}
					Index += FuncResult;
					Size -= FuncResult;
					Val(StringOfBytes(Key), ref Arg3, ref FuncResult);
					if (FuncResult != 0)
					{
						return ErrorInvalidKeyData;
					}
					FuncResult = ReadPacket(Buffer, Index, Size, PUTTYKEY_FIELD_ARGON2PARALLELISM, ref Key);
					if (FuncResult == 0)
					{
						return ErrorInvalidKeyData;
					}
					Index += FuncResult;
					Size -= FuncResult;
					Val(StringOfBytes(Key), ref Arg4, ref FuncResult);
					if (FuncResult != 0)
					{
						return ErrorInvalidKeyData;
					}
					FuncResult = ReadPacket(Buffer, Index, Size, PUTTYKEY_FIELD_ARGON2SALT, ref Key);
					if (FuncResult == 0)
					{
						return ErrorInvalidKeyData;
					}
					Index += FuncResult;
					Size -= FuncResult;
					// The salt text is turned into bytes by StringToBinary, sized in two passes.
					FuncResult = 0;
					StringToBinary(StringOfBytes(Key), ref ArgonSalt, ref FuncResult);
					SetLength(ref ArgonSalt, FuncResult);
					StringToBinary(StringOfBytes(Key), ref ArgonSalt, ref FuncResult);
					SetLength(ref ArgonSalt, FuncResult);
				}
				FuncResult = ReadPacket(Buffer, Index, Size, PUTTYKEY_FIELD_PRIVATELINES, ref Key);
				if (FuncResult == 0)
				{
					return ErrorInvalidKeyData;
				}
				Index += FuncResult;
				Size -= FuncResult;
				Val(StringOfBytes(Key), ref PrivateLines, ref FuncResult);
				if (FuncResult != 0)
				{
					return ErrorInvalidKeyData;
				}
				FuncResult = ReadBin64(Buffer, Index, Size, PrivateLines, ref Key);
				if (FuncResult == 0)
				{
					return ErrorInvalidKeyData;
				}
				Index += FuncResult;
				Size -= FuncResult;
				FuncResult = 0;
				Base64Decode(Key, ref PKeyDataBuffer, ref FuncResult);
				SetLength(ref PKeyDataBuffer, FuncResult);
				if (Base64Decode(Key, ref PKeyDataBuffer, ref FuncResult) != 0)
				{
					return ErrorInvalidKeyData;
				}
				SetLength(ref PKeyDataBuffer, FuncResult);
				// Decoded ciphertext must be whole 16-byte AES blocks: 48 bytes passes, 50 bytes
				// fails before any key derivation.
				if (Encrypted)
				{
					if (FuncResult % 16 > 0)
					{
						return ErrorInvalidKeyData;
					}
					// An empty or null passphrase cannot open an encrypted key.
					if ((Passphrase != null ? Passphrase.Length : 0) == 0)
					{
						return ErrorInvalidPassphrase;
					}
					if (LegacyV3)
					{
						// Arguments go in the order variant, passes, memory, parallelism, salt.
						// The output is split into a 32-byte cipher key, a 16-byte IV at offset 32
						// and a 32-byte MAC key at offset 48, so it must be at least 80 bytes.
						Key = __Global.PuTTYDeriveKeyV3(Passphrase, Arg1, Arg3, Arg2, Arg4, ArgonSalt);
						MasterKey = CloneArray(Key, 0, 32);
						IV = CloneArray(Key, 32, 16);
						HMACKey = CloneArray(Key, 48, 32);
					}
					else
					{
						// Older keys derive only the cipher key here and use a new 16-byte IV
						// array; their MAC is keyed with the passphrase further down.
						MasterKey = __Global.PuTTYDeriveKey(Passphrase);
						IV = NewByteArray(16);
					}
					// Only a DecryptData failure is caught here; a wrong passphrase that decrypts
					// without error is caught by the MAC comparison below.
					if (!DecryptData(PKeyDataBuffer, 0, FuncResult, MasterKey, IV))
					{
						return ErrorInvalidPassphrase;
					}
				}
				// Reads the private parameter fields from the same buffer that was passed to
				// DecryptData.
				ParsePrivateKeyData(PKeyDataBuffer, 0, FuncResult);
				// The MAC is the last field read, so Index and Size are not advanced after it.
				FuncResult = ReadPacket(Buffer, Index, Size, PUTTYKEY_FIELD_PRIVATEMAC, ref Key);
				if (FuncResult == 0)
				{
					return ErrorInvalidKeyData;
				}
				// Version 3 stores the MAC as text turned into bytes by StringToBinary and loaded
				// as a 256-bit digest; older keys hold a 160-bit digest parsed by StrToDigest160.
				if (LegacyV3)
				{
					FuncResult = 0;
					StringToBinary(StringOfBytes(Key), ref Tag1, ref FuncResult);
					SetLength(ref Tag1, FuncResult);
					StringToBinary(StringOfBytes(Key), ref Tag1, ref FuncResult);
					SetLength(ref Tag1, FuncResult);
					if (!ByteArrayToDigest256(Tag1, 0, ref MAC256))
					{
						return ErrorInvalidKeyData;
					}
				}
				else
				{
					if ((!StrToDigest160((StringOfBytes(Key)), ref Digest160)))
					{
						return ErrorInvalidKeyData;
					}
				}
				// Rebuilds the MAC input from parsed values: algorithm name, encryption name and
				// comment through WriteString, then the public blob and the private blob, each
				// preceded by its length as 4 big-endian bytes; a 279-byte public blob gets the
				// prefix 00 00 01 17.
				Key = EmptyArray();
				switch (FAlgorithm)
				{
					case KeyAlgorithmRsa:
					{
						Key = WriteString(PUTTYKEY_ALG_RSA, false);
						break;
					}
					case KeyAlgorithmDsa:
					{
						Key = WriteString(PUTTYKEY_ALG_DSS, false);
						break;
					}
					case KeyAlgorithmEd25519:
					{
						Key = WriteString(PUTTYKEY_ALG_ED25519, false);
						break;
					}
					case KeyAlgorithmEc:
					{
						// The ECDSA name is rebuilt from the prefix and the matched curve
						// identifier.
						Key = WriteString(SBConcatArrays((byte[])PUTTYKEY_ALG_ECDSA, BytesOfString(SSH2CurveIdentifierStrings[FCurveID])), false);
						break;
					}
					case KeyAlgorithmMLDsa:
					{
						if (FMLParamSet == MLDsaParamSet44)
						{
							Key = WriteString(PUTTYKEY_ALG_MLDSA_44, false);
						}
						else if (FMLParamSet == MLDsaParamSet65)
						{
							Key = WriteString(PUTTYKEY_ALG_MLDSA_65, false);
						}
						else if (FMLParamSet == MLDsaParamSet87)
						{
							Key = WriteString(PUTTYKEY_ALG_MLDSA_87, false);
						}
						else if (FMLParamSet == MLDsaParamSetUnknown)
						{
							Key = WriteString(PUTTYKEY_ALG_MLDSA_GENERIC_NONSTANDARD, false);
						}
						break;
					}
				}
				if (Encrypted)
				{
					Key = SBConcatArrays(Key, WriteString(PUTTYKEY_ENCRYPTION_AES, false));
				}
				else
				{
					Key = SBConcatArrays(Key, WriteString(PUTTYKEY_ENCRYPTION_NONE, false));
				}
				Key = SBConcatArrays(Key, WriteString(FComment, false));
				Key = SBConcatArrays(Key, GetByteArrayFromDWordBE((uint)(DecodedData != null ? DecodedData.Length : 0)));
				OutLen = (Key != null ? Key.Length : 0);
				SetLength(ref Key, OutLen + (DecodedData != null ? DecodedData.Length : 0));
				SBMove(DecodedData, 0, Key, (int)(OutLen), DecodedData != null ? DecodedData.Length : 0);
				// The private blob is the same buffer that went through DecryptData and
				// ParsePrivateKeyData.
				Key = SBConcatArrays(Key, GetByteArrayFromDWordBE((uint)(PKeyDataBuffer != null ? PKeyDataBuffer.Length : 0)));
				OutLen = (Key != null ? Key.Length : 0);
				SetLength(ref Key, OutLen + (PKeyDataBuffer != null ? PKeyDataBuffer.Length : 0));
				SBMove(PKeyDataBuffer, 0, Key, (int)(OutLen), PKeyDataBuffer != null ? PKeyDataBuffer.Length : 0);
				// Tag1 is reused for the MAC input; the parsed MAC bytes it held are already
				// stored in MAC256.
				SetLength(ref Tag1, Key != null ? Key.Length : 0);
				SBMove(Key, 0, Tag1, 0, Key != null ? Key.Length : 0);
				// The recomputed 256-bit MAC, keyed with HMACKey from the derived bytes, must
				// equal the stored one; a mismatch is reported as a wrong passphrase.
				if (LegacyV3)
				{
					var TempDigest256 = __Global.PuTTYHMACSimpleV3(HMACKey, Tag1);
					if (!CompareMD256(TempDigest256, MAC256))
					{
						return ErrorInvalidPassphrase;
					}
				}
				else
				{
					TMessageDigest160 TempDigest160;
					// Unencrypted older keys use the empty passphrase as MAC key, encrypted ones
					// the supplied passphrase; a mismatch in either case returns
					// ErrorInvalidPassphrase.
					if (!Encrypted)
					{
						TempDigest160 = __Global.PuTTYHMACSimple("", Tag1);
					}
					else
					{
						TempDigest160 = __Global.PuTTYHMACSimple(Passphrase, Tag1);
					}
					if (!CompareMD160(TempDigest160, Digest160))
					{
						return ErrorInvalidPassphrase;
					}
				}
			}
			finally
			{
				// Runs on every exit from the try block, early error returns included, releasing
				// the working buffers.
				ReleaseArray(ref Key);
				ReleaseArrays(ref DecodedData, ref PKeyDataBuffer, ref Tag1, ref ArgonSalt, ref MasterKey, ref IV);
			}
			// Reached only when every step, the MAC check included, passed.
			FIsPrivate = true;
			return 0;
		}
	}
}
