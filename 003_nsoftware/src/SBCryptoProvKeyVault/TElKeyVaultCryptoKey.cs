/*
 * Represents an asymmetric key held in a remote key vault, reached through the owning
 * TElKeyVaultCryptoProvider by the key name in FName; the algorithm, size, exportability, curve
 * and public components are asked of the provider on demand rather than stored here. Private
 * material comes only from ExportSecret, which fetches the secret's content type and text, recodes
 * PEM or base64 PKCS#12 content into the library's own private-key encoding, caches it in FSecret
 * and releases it after a copy out. EC input is resolved through DetectCurve and FindMatchingCurve
 * to one of four curve constants, with 0 for unreadable input and -1 for anything else. Property
 * lookups try built-in cases first, then a per-instance store filled by SetKeyProp.
 */
using System;

namespace SBCryptoProvKeyVault
{
	#region TElKeyVaultCryptoKey
	/// <summary>
	/// Key object whose identity is the vault key name; most getters are thin calls into the
	/// provider keyed by FName, so the name must be set (through SetKeyProp with SB_KEYPROP_ID)
	/// before they are useful.
	/// </summary>
	internal class TElKeyVaultCryptoKey : SBCryptoProv.TElCustomCryptoKey
	{
		/// <summary>
		/// Algorithm constant; 32767 is the unset value used by the constructor and Reset.
		/// GetAlgorithm returns it only for temporary keys, but GetCurve, ExportSecret and the hash
		/// property read it directly.
		/// </summary>
		protected internal int FAlgorithm;
		/// <summary>
		/// Domain parameters, created lazily by SetECParameters and reused until Reset frees them;
		/// null means the curve has not been resolved yet.
		/// </summary>
		protected internal SBECCommon.TElECDomainParameters FECParams;
		/// <summary>
		/// Hash algorithm constant for EC keys; 32767 means not yet detected, which makes
		/// GetKeyProp run DetectHashAlgorithm on first request.
		/// </summary>
		protected internal int FHashAlgorithm;
		protected internal SBCryptoProv.TElCustomCryptoKeyContainer FKeyContainer;
		/// <summary>
		/// Vault key name; it doubles as the key handle and is the argument of every provider
		/// lookup in this class.
		/// </summary>
		protected internal string FName;
		/// <summary>
		/// Property identifiers and values kept as parallel lists: the value for FPropIds[i] is
		/// FPropValues[i], so both lists must be added to, cleared and assigned together.
		/// </summary>
		protected internal SBLists.TElByteArrayList FPropIds;
		protected internal SBLists.TElByteArrayList FPropValues;
		protected internal bool FPublicCleared;
		/// <summary>
		/// Cache of the recoded private key filled by ExportSecret; empty means the next export
		/// fetches it from the vault again.
		/// </summary>
		protected internal byte[] FSecret;
		/// <summary>
		/// Set by ClearSecret so GetIsSecret reports false even though the name still points at a
		/// vault key.
		/// </summary>
		protected internal bool FSecretCleared;
		protected internal bool FTempKey;

		/// <summary>
		/// Checks an explicitly specified curve against a known curve's parameters: P, N and
		/// cofactor must match exactly, A and B are first widened by ExtendECField to the known
		/// field length, then the base point is compared either as separate X/Y values or, when
		/// those are absent, from its encoded Base form. Any mismatch returns false straight away.
		/// </summary>
		protected internal bool CompareECParameters(SBAlgorithmIdentifier.TElECAlgorithmIdentifier Alg, SBECCommon.TElECDomainParameters Params)
		{
			byte[] Buf;
			int Len, Len1;
			bool CompareECParameters__ret = false;

			if (!SBBufferUtils.__Global.CompareContent(Alg.P, Params.P) || !SBBufferUtils.__Global.CompareContent(Alg.N, Params.N) || Alg.H != Params.H)
			{
				return CompareECParameters__ret;
			}

			// Widening lets a shorter encoding of the same coefficient match; for example a
			// one-byte A of 0x03 checked against a 32-byte Params.A is padded to 32 bytes before
			// the byte-by-byte comparison.
			Buf = __Global.ExtendECField(Alg.A, (Params.A != null ? ((Array) Params.A).Length : 0));

			if (!SBBufferUtils.__Global.CompareContent(Buf, Params.A))
			{
				return CompareECParameters__ret;
			}

			SBUtils.__Global.ReleaseArray(ref Buf);
			Buf = __Global.ExtendECField(Alg.B, (Params.B != null ? ((Array) Params.B).Length : 0));

			if (!SBBufferUtils.__Global.CompareContent(Buf, Params.B))
			{
				return CompareECParameters__ret;
			}

			SBUtils.__Global.ReleaseArray(ref Buf);
			// Explicit X or Y coordinates take priority; if neither is present an encoded Base is
			// required, otherwise the parameters cannot describe a generator and the method fails.
			if (((Alg.X != null ? ((Array) Alg.X).Length : 0) != 0 || (Alg.Y != null ? ((Array) Alg.Y).Length : 0) != 0))
			{
				if (!SBBufferUtils.__Global.CompareContent(Alg.X, Params.X) || !SBBufferUtils.__Global.CompareContent(Alg.Y, Params.Y))
				{
					return CompareECParameters__ret;
				}
			}
			else if ((Alg.Base != null ? ((Array) Alg.Base).Length : 0) == 0)
			{
				return CompareECParameters__ret;
			}

			// A leading 0x02 byte follows the SEC 1 compressed point form, holding only X, so Base
			// must be exactly X's length plus one and only X is compared.
			if (Alg.Base[0] == 2)
			{
				Len = (Params.X != null ? ((Array) Params.X).Length : 0);

				if ((Alg.Base != null ? ((Array) Alg.Base).Length : 0) != Len + 1)
				{
					return CompareECParameters__ret;
				}

				if (!SBBufferUtils.__Global.CompareContent(Alg.Base, 1, Len, Params.X, 0, Len))
				{
					return CompareECParameters__ret;
				}
			}
			else if (Alg.Base[0] == 4)
			{
				Len = (Params.X != null ? ((Array) Params.X).Length : 0);
				Len1 = (Params.Y != null ? ((Array) Params.Y).Length : 0);

				if ((Alg.Base != null ? ((Array) Alg.Base).Length : 0) != Len + Len1 + 1)
				{
					return CompareECParameters__ret;
				}

				if (!SBBufferUtils.__Global.CompareContent(Alg.Base, 1, Len, Params.X, 0, Len) || !SBBufferUtils.__Global.CompareContent(Alg.Base, 1 + Len, Len1, Params.Y, 0, Len1))
				{
					return CompareECParameters__ret;
				}
			}

			CompareECParameters__ret = true;
			return CompareECParameters__ret;
		}

		/// <summary>
		/// Finds a private-key PEM block in raw bytes, looking first for the EC-specific begin line
		/// and then for the generic one, and returns the decoded DER body, or an empty array when
		/// no block is found or decoding fails.
		/// </summary>
		protected internal byte[] DecodeECPrivateKeyFromPEM(byte[] PEM)
		{
			int P, PBase, PLen;
			string Code_ = SBStrUtils.__Global.EmptyString;
			byte[] Tmp;
			byte[] Result = SBUtils.__Global.EmptyArray();
			P = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_EC_PRIVATE_KEY_BEGIN_LINE, PEM, 0);

			if (P < 0)
			{
				P = SBStrUtils.__Global.SBPos(SBX509Ext.__Global.PEM_PRIVATE_KEY_BEGIN_LINE, PEM, 0);
			}

			if (P < 0)
			{
				return Result;
			}

			PBase = 0;
			// Decoding starts at the begin line so any leading text before the block is ignored.
			Tmp = SBStrUtils.__Global.SBCopy(PEM, P, (PEM != null ? ((Array) PEM).Length : 0) - P);
			// First pass with an empty output buffer; the code expects result 7427 here and takes
			// PBase as the size needed, and any other result is returned with Result as this call
			// left it.
			PLen = SBPEM.__Global.Decode(Tmp, ref Result, "", ref PBase, ref Code_);

			if (PLen != 7427)
			{
				return Result;
			}

			// Second pass into a buffer of the reported size, then trimmed to the length actually
			// written; a nonzero final result empties the output so callers see failure as a
			// zero-length array.
			SBUtils.__Global.SetLength(ref Result, PBase);
			PLen = SBPEM.__Global.Decode(Tmp, ref Result, "", ref PBase, ref Code_);
			SBUtils.__Global.SetLength(ref Result, PBase);
			SBUtils.__Global.ReleaseString(ref Code_);
			SBUtils.__Global.ReleaseArray(ref Tmp);

			if (PLen != 0)
			{
				SBUtils.__Global.ReleaseArray(ref Result);
			}

			return Result;
		}

		/// <summary>
		/// Parses a DER EC algorithm identifier and maps it to a curve constant: 0 when parsing
		/// throws, -1 for implicit curves, the FindMatchingCurve result for explicit parameters, or
		/// the lookup by named-curve OID.
		/// </summary>
		protected internal int DetectCurve(byte[] Buffer)
		{
			var Alg = new SBAlgorithmIdentifier.TElECAlgorithmIdentifier();
			int DetectCurve__ret = 0;

			try
			{
				try
				{
					Alg.LoadFromBuffer(Buffer);
				}
				catch (Exception)
				{
					// The finally block still frees Alg on this early return.
					return DetectCurve__ret;
				}

				if (Alg.SpecifiedCurve)
				{
					DetectCurve__ret = FindMatchingCurve(Alg);
				}
				else if (Alg.ImplicitCurve)
				{
					DetectCurve__ret = -1;
				}
				else
				{
					DetectCurve__ret = SBECCommon.__Global.GetCurveByOID(Alg.Curve);
				}
			}
			finally
			{
				var TempAlg = Alg; SBUtils.__Global.FreeAndNil(ref TempAlg); Alg = TempAlg;
			}

			// Only the four curves that the vault names are accepted; any other positive constant
			// becomes -1. For example an explicit curve that FindMatchingCurve cannot match yields
			// 25088, which is rewritten to -1 here. Zero and negative results pass through
			// unchanged.
			if (DetectCurve__ret > 0)
			{
				if (DetectCurve__ret != 25101 && DetectCurve__ret != 25100 && DetectCurve__ret != 25102 && DetectCurve__ret != 25103)
				{
					DetectCurve__ret = -1;
				}
			}

			return DetectCurve__ret;
		}

		/// <summary>
		/// Chooses the hash constant that goes with the key's curve, from the resolved FECParams
		/// when present, otherwise from the curve name the provider reports; P-256 and P-256K share
		/// one constant. An unrecognised curve leaves FHashAlgorithm at its previous value, usually
		/// the unset 32767.
		/// </summary>
		protected internal void DetectHashAlgorithm()
		{
			if (FECParams == null)
			{
				string Curve = ((SBCryptoProvKeyVault.TElKeyVaultCryptoProvider) FCryptoProvider).InternalGetKeyCurve(FName);

				if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, "P-256") || SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, "P-256K"))
				{
					FHashAlgorithm = 28932;
				}
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, "P-384"))
				{
					FHashAlgorithm = 28933;
				}
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, "P-521"))
				{
					FHashAlgorithm = 28934;
				}
			}
			else if (FECParams.Curve == 25101 || FECParams.Curve == 25100)
			{
				FHashAlgorithm = 28932;
			}
			else if (FECParams.Curve == 25102)
			{
				FHashAlgorithm = 28933;
			}
			else if (FECParams.Curve == 25103)
			{
				FHashAlgorithm = 28934;
			}
		}

		/// <summary>
		/// Converts vault secret content for an EC key into FSecret: PEM text goes through the
		/// PKCS#8 path, PKCS#12 content through the PFX path, and any other content type is
		/// rejected.
		/// </summary>
		protected internal void ExportECPrivateKey(string ContentType, string Data)
		{
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(ContentType, "application/x-pem-file"))
			{
				FSecret = RecodeECPrivateKeyFromPEM(Data);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(ContentType, "application/x-pkcs12"))
			{
				FSecret = RecodePrivateKeyFromPFX(Data);
			}
			else
			{
				throw new EElKeyVaultCryptoProviderError(88070, "Invalid key material type");
			}
		}

		/// <summary>
		/// Same content-type dispatch as ExportECPrivateKey, but PEM text is parsed as an RSA key.
		/// </summary>
		protected internal void ExportRSAPrivateKey(string ContentType, string Data)
		{
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(ContentType, "application/x-pem-file"))
			{
				FSecret = RecodeRSAPrivateKeyFromPEM(Data);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(ContentType, "application/x-pkcs12"))
			{
				FSecret = RecodePrivateKeyFromPFX(Data);
			}
			else
			{
				throw new EElKeyVaultCryptoProviderError(88070, "Invalid key material type");
			}
		}

		/// <summary>
		/// Loads an unencrypted PKCS#8 structure and returns its curve constant, with the inner key
		/// material in PrivateKey only when a supported curve is found. Returns 0 when the
		/// structure does not load, -1 when its algorithm is not the code's EC value 21, and
		/// otherwise the DetectCurve result.
		/// </summary>
		protected internal int ExtractECPrivateKeyFromPKCS8(byte[] Data, out byte[] PrivateKey)
		{
			var PK8 = new SBPKCS8.TElPKCS8PrivateKey();
			SBASN1Tree.TElASN1ConstrainedTag AlgID;
			int Result, Len;
			byte[] Tmp = null;
			PrivateKey = SBUtils.__Global.EmptyArray();
			int ExtractECPrivateKeyFromPKCS8__ret = 0;

			try
			{
				Result = PK8.LoadFromBuffer(Data, 0, (Data != null ? ((Array) Data).Length : 0), "");

				if (Result != 0)
				{
					return ExtractECPrivateKeyFromPKCS8__ret;
				}

				Result = SBConstants.__Global.GetPKAlgorithmByOID(PK8.KeyAlgorithm);

				if (Result != 21)
				{
					ExtractECPrivateKeyFromPKCS8__ret = -1;
					return ExtractECPrivateKeyFromPKCS8__ret;
				}

				// The algorithm OID and parameters are serialized back into a full
				// AlgorithmIdentifier so DetectCurve can parse named and explicit curves the same
				// way.
				AlgID = new SBASN1Tree.TElASN1ConstrainedTag();
				try
				{
					SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(AlgID, PK8.KeyAlgorithm, PK8.KeyAlgorithmParams, 0, true);
					// Size-query pattern: the first SaveToBuffer with Len 0 reports the required
					// length, the buffer is sized to it, and the second call writes the bytes.
					Len = 0;
					AlgID.SaveToBuffer(ref Tmp, 0, ref Len);
					SBUtils.__Global.SetLength(ref Tmp, Len);
					AlgID.SaveToBuffer(ref Tmp, 0, ref Len);
					SBUtils.__Global.SetLength(ref Tmp, Len);
				}
				finally
				{
					var TempAlgID = AlgID; SBUtils.__Global.FreeAndNil(ref TempAlgID); AlgID = TempAlgID;
				}

				ExtractECPrivateKeyFromPKCS8__ret = DetectCurve(Tmp);

				if (ExtractECPrivateKeyFromPKCS8__ret <= 0)
				{
					return ExtractECPrivateKeyFromPKCS8__ret;
				}

				PrivateKey = SBBufferUtils.__Global.CloneArray(PK8.KeyMaterial);
			}
			finally
			{
				var TempPK8 = PK8; SBUtils.__Global.FreeAndNil(ref TempPK8); PK8 = TempPK8;
			}

			return ExtractECPrivateKeyFromPKCS8__ret;
		}

		/// <summary>
		/// Temporary keys answer from the local field; vault-backed keys ask the provider by name
		/// on every call.
		/// </summary>
		protected internal override int GetAlgorithm()
		{
			int GetAlgorithm__ret;

			if (FTempKey)
			{
				GetAlgorithm__ret = FAlgorithm;
			}
			else
			{
				GetAlgorithm__ret = ((SBCryptoProvKeyVault.TElKeyVaultCryptoProvider) FCryptoProvider).InternalGetKeyAlgorithm(FName);
			}

			return GetAlgorithm__ret;
		}

		protected internal override int GetBits()
		{
			int GetBits__ret;
			GetBits__ret = ((SBCryptoProvKeyVault.TElKeyVaultCryptoProvider) FCryptoProvider).InternalGetKeyBits(FName);
			return GetBits__ret;
		}

		/// <summary>
		/// Returns the vault-style curve name for EC key algorithms (29701 or 29702) and an empty
		/// string otherwise. With no resolved FECParams the provider's name is returned unchanged;
		/// with FECParams, for example curve 25102 gives "P-384", and any curve outside the four
		/// gives empty.
		/// </summary>
		protected internal string GetCurve()
		{
			string GetCurve__ret;

			if (FAlgorithm != 29701 && FAlgorithm != 29702)
			{
				GetCurve__ret = SBStrUtils.__Global.EmptyString;
				return GetCurve__ret;
			}

			if (FECParams == null)
			{
				GetCurve__ret = ((SBCryptoProvKeyVault.TElKeyVaultCryptoProvider) FCryptoProvider).InternalGetKeyCurve(FName);
				return GetCurve__ret;
			}

			switch (FECParams.Curve)
			{
				case 25101:
					GetCurve__ret = "P-256";
					break;
				case 25100:
					GetCurve__ret = "P-256K";
					break;
				case 25102:
					GetCurve__ret = "P-384";
					break;
				case 25103:
					GetCurve__ret = "P-521";
					break;
				default:
					GetCurve__ret = SBStrUtils.__Global.EmptyString;
					break;
			}

			return GetCurve__ret;
		}

		protected internal override bool GetIsExportable()
		{
			bool GetIsExportable__ret;
			GetIsExportable__ret = ((SBCryptoProvKeyVault.TElKeyVaultCryptoProvider) FCryptoProvider).InternalIsKeyExportable(FName);
			return GetIsExportable__ret;
		}

		/// <summary>
		/// A key counts as public, and below as secret, simply when it has a vault name; nothing is
		/// fetched to check.
		/// </summary>
		protected internal override bool GetIsPublic()
		{
			bool GetIsPublic__ret;
			GetIsPublic__ret = !SBStrUtils.__Global.StringIsEmpty(FName);
			return GetIsPublic__ret;
		}

		protected internal override bool GetIsPersistent()
		{
			bool GetIsPersistent__ret = true;
			return GetIsPersistent__ret;
		}

		/// <summary>
		/// ClearSecret takes precedence, so a named key reports no secret once cleared; Reset
		/// clears the flag again.
		/// </summary>
		protected internal override bool GetIsSecret()
		{
			bool GetIsSecret__ret;

			if (FSecretCleared)
			{
				GetIsSecret__ret = false;
			}
			else
			{
				GetIsSecret__ret = !SBStrUtils.__Global.StringIsEmpty(FName);
			}

			return GetIsSecret__ret;
		}

		protected internal override bool GetIsValid()
		{
			bool GetIsValid__ret = true;
			return GetIsValid__ret;
		}

		protected internal override byte[] GetIV()
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Feature not available");
		}

		protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
		{
			SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer__ret;
			GetKeyContainer__ret = FKeyContainer;
			return GetKeyContainer__ret;
		}

		protected internal override string GetKeyHandle()
		{
			string GetKeyHandle__ret;
			GetKeyHandle__ret = FName;
			return GetKeyHandle__ret;
		}

		protected internal override int GetMode()
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Feature not available");
		}

		protected internal override byte[] GetValue()
		{
			throw new EElKeyVaultCryptoProviderError(88103, "Cannot access value for a non-symmetric key algorithm");
		}

		/// <summary>
		/// Turns PEM text into the library's EC private-key encoding: PEM to PKCS#8, PKCS#8 to
		/// curve and inner key, inner key into an EC key object, then D, X and Y re-encoded for
		/// that curve.
		/// </summary>
		protected internal byte[] RecodeECPrivateKeyFromPEM(string Data)
		{
			byte[] D;
			int PrivateKeyLen;
			byte[] PrivateKey = SBUtils.__Global.EmptyArray();
			byte[] PK8Key = SBUtils.__Global.BytesOfString(Data);
			byte[] PK8 = DecodeECPrivateKeyFromPEM(PK8Key);
			SBUtils.__Global.ReleaseArray(ref PK8Key);

			if ((PK8 != null ? ((Array) PK8).Length : 0) == 0)
			{
				throw new EElKeyVaultCryptoProviderError(88070, "Invalid key format");
			}

			int Curve = ExtractECPrivateKeyFromPKCS8(PK8, out PK8Key);
			SBUtils.__Global.ReleaseArray(ref PK8);

			// 0 from the extraction means the bytes were unreadable; -1 means readable but not an
			// EC key on one of the four curves, reported as a wrong material type.
			if (Curve == 0)
			{
				throw new EElKeyVaultCryptoProviderError(88070, "Invalid key format");
			}
			else if (Curve == -1)
			{
				throw new EElKeyVaultCryptoProviderError(88070, "Invalid key material type");
			}

			var Key = new SBPublicKeyCrypto.TElECKeyMaterial();
			try
			{
				// Curve is set before LoadSecret so the inner key bytes are interpreted on the
				// detected curve.
				Key.Curve = Curve;
				Key.LoadSecret(PK8Key, 0, (PK8Key != null ? ((Array) PK8Key).Length : 0));
				SBUtils.__Global.ReleaseArray(ref PK8Key);
				byte[] X;
				byte[] Y;
				X = Key.QX;
				Y = Key.QY;
				D = Key.D;

				// Same two-pass sizing as elsewhere: PrivateKeyLen 0 asks for the length, the
				// array is resized, then the encoding is written and trimmed.
				PrivateKeyLen = 0;
				Key.EncodePrivateKey(D, 0, (D != null ? ((Array) D).Length : 0), X, 0, (X != null ? ((Array) X).Length : 0), Y, 0, (Y != null ? ((Array) Y).Length : 0), Curve, ref PrivateKey, 0, ref PrivateKeyLen);
				SBUtils.__Global.SetLength(ref PrivateKey, PrivateKeyLen);
				Key.EncodePrivateKey(D, 0, (D != null ? ((Array) D).Length : 0), X, 0, (X != null ? ((Array) X).Length : 0), Y, 0, (Y != null ? ((Array) Y).Length : 0), Curve, ref PrivateKey, 0, ref PrivateKeyLen);
				SBUtils.__Global.SetLength(ref PrivateKey, PrivateKeyLen);
				SBUtils.__Global.ReleaseArray(ref X);
				SBUtils.__Global.ReleaseArray(ref Y);
				SBUtils.__Global.ReleaseArray(ref D);
			}
			finally
			{
				var TempKey = Key; SBUtils.__Global.FreeAndNil(ref TempKey); Key = TempKey;
			}
			return PrivateKey;
		}

		/// <summary>
		/// Handles PKCS#12 content, which the vault supplies as base64 text: it is decoded, loaded
		/// with an empty password, and the certificate's private key is returned in its
		/// saved-secret form. Load failure and a missing private key raise different errors.
		/// </summary>
		protected internal byte[] RecodePrivateKeyFromPFX(string Data)
		{
			byte[] TmpData = SBEncoding.__Global.Base64DecodeArray(Data);
			var Cert = new SBX509.TElX509Certificate();
			try
			{
				int ERes = Cert.LoadFromBufferPFX(TmpData, 0, (TmpData != null ? ((Array) TmpData).Length : 0), "");

				if (ERes != 0)
				{
					throw new EElKeyVaultCryptoProviderError(88070, "Invalid key material");
				}

				if (!Cert.PrivateKeyExists)
				{
					throw new EElKeyVaultCryptoProviderError(88098, "Secret key not found");
				}

				return Cert.KeyMaterial.SaveSecret();
			}
			finally
			{
				var TempCert = Cert; SBUtils.__Global.FreeAndNil(ref TempCert); Cert = TempCert;
			}
		}

		/// <summary>
		/// Loads PEM text directly into an RSA key object, then re-encodes modulus, public exponent
		/// and private exponent with the same two-pass sizing used for EC keys.
		/// </summary>
		protected internal byte[] RecodeRSAPrivateKeyFromPEM(string Data)
		{
			var Key = new SBPublicKeyCrypto.TElRSAKeyMaterial();
			byte[] SecretKey;
			byte[] Modulus;
			byte[] PublicExponent;
			byte[] PrivateExponent;
			byte[] PrivateKey = SBUtils.__Global.EmptyArray();
			int PrivateKeyLen;
			try
			{
				SecretKey = SBUtils.__Global.BytesOfString(Data);
				Key.LoadSecret(SecretKey, 0, (SecretKey != null ? ((Array) SecretKey).Length : 0));
				SBUtils.__Global.ReleaseArray(ref SecretKey);

				Modulus = Key.PublicModulus;
				PublicExponent = Key.PublicExponent;
				PrivateExponent = Key.PrivateExponent;
				PrivateKeyLen = 0;
				Key.EncodePrivateKey(Modulus, PublicExponent, PrivateExponent, ref PrivateKey, ref PrivateKeyLen);
				SBUtils.__Global.SetLength(ref PrivateKey, PrivateKeyLen);
				Key.EncodePrivateKey(Modulus, PublicExponent, PrivateExponent, ref PrivateKey, ref PrivateKeyLen);
				SBUtils.__Global.SetLength(ref PrivateKey, PrivateKeyLen);

				SBUtils.__Global.ReleaseArray(ref Modulus);
				SBUtils.__Global.ReleaseArray(ref PublicExponent);
				SBUtils.__Global.ReleaseArray(ref PrivateExponent);
			}
			finally
			{
				var TempKey = Key; SBUtils.__Global.FreeAndNil(ref TempKey); Key = TempKey;
			}
			return PrivateKey;
		}

		/// <summary>
		/// Resolves FECParams from the provider's curve name when not yet set; the four supported
		/// names map to their SEC curve OIDs and any other name throws, so every EC property lookup
		/// that calls this fails for unsupported curves.
		/// </summary>
		protected internal void SetECParameters()
		{
			byte[] CurveOID;
			if (FECParams != null)
			{
				return;
			}

			string Curve = ((SBCryptoProvKeyVault.TElKeyVaultCryptoProvider) FCryptoProvider).InternalGetKeyCurve(FName);

			if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, "P-256"))
			{
				CurveOID = (byte[])SBConstants.__Global.SB_OID_EC_SECP256R1;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, "P-256K"))
			{
				CurveOID = (byte[])SBConstants.__Global.SB_OID_EC_SECP256K1;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, "P-384"))
			{
				CurveOID = (byte[])SBConstants.__Global.SB_OID_EC_SECP384R1;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, "P-521"))
			{
				CurveOID = (byte[])SBConstants.__Global.SB_OID_EC_SECP521R1;
			}
			else
			{
				throw new EElKeyVaultCryptoProviderError(88066, "Curve {0} not supported", Curve);
			}

			SetECParameters(CurveOID);
		}

		/// <summary>
		/// Creates the parameters object on first use, otherwise resets it so no values from a
		/// previous curve survive; everything else in FECParams is left to what the CurveOID setter
		/// fills in.
		/// </summary>
		protected internal void SetECParameters(byte[] Value)
		{
			if (FECParams == null)
			{
				FECParams = new SBECCommon.TElECDomainParameters();
			}
			else
			{
				FECParams.Reset();
			}

			FECParams.CurveOID = Value;
		}

		protected internal override void SetIV(byte[] Value)
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Feature not available");
		}

		protected internal void SetKeyContainer(SBCryptoProv.TElCustomCryptoKeyContainer Container)
		{
			FKeyContainer = Container;
		}

		protected internal override void SetMode(int Value)
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Feature not available");
		}

		protected internal override void SetValue(byte[] Value)
		{
			throw new EElKeyVaultCryptoProviderError(88103, "Cannot access value for a non-symmetric key algorithm");
		}

		/// <summary>
		/// Starts with algorithm and hash unset (32767), no name, empty property store and empty
		/// secret cache.
		/// </summary>
		public TElKeyVaultCryptoKey(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FAlgorithm = 32767;
			FECParams = null;
			FHashAlgorithm = 32767;
			FName = "";
			FPropIds = new SBLists.TElByteArrayList();
			FPropValues = new SBLists.TElByteArrayList();
			FPublicCleared = false;
			FSecret = SBUtils.__Global.EmptyArray();
			FSecretCleared = false;
			FTempKey = false;
		}

		/// <summary>
		/// Releases the name, cached secret, curve parameters and both property lists before the
		/// base destructor runs.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseArray(ref FSecret);
			var TempFECParams = FECParams; SBUtils.__Global.FreeAndNil(ref TempFECParams); FECParams = TempFECParams;
			var TempFPropValues = FPropValues; SBUtils.__Global.FreeAndNil(ref TempFPropValues); FPropValues = TempFPropValues;
			var TempFPropIds = FPropIds; SBUtils.__Global.FreeAndNil(ref TempFPropIds); FPropIds = TempFPropIds;
			base.Destroy();
		}

		public override bool AsyncOperationFinished()
		{
			bool AsyncOperationFinished__ret = false;
			return AsyncOperationFinished__ret;
		}

		public override void CancelPreparation()
		{

		}

		public override void ChangeAlgorithm(int Algorithm)
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Feature not available");

		}

		public override void ClearPublic()
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");

		}

		/// <summary>
		/// Drops only the local cache and marks the key as having no secret; the key in the vault
		/// is not touched.
		/// </summary>
		public override void ClearSecret()
		{
			SBUtils.__Global.ReleaseArray(ref FSecret);
			FSecretCleared = true;

		}

		/// <summary>
		/// Copies the state into a new key of the same provider; the property lists are copied
		/// through Assign and FECParams gets its own object, so later Reset or Destroy on either
		/// key leaves the other's parameters intact.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKey Result = new SBCryptoProvKeyVault.TElKeyVaultCryptoKey(FCryptoProvider);
			((SBCryptoProvKeyVault.TElKeyVaultCryptoKey) Result).FAlgorithm = FAlgorithm;
			((SBCryptoProvKeyVault.TElKeyVaultCryptoKey) Result).FHashAlgorithm = FHashAlgorithm;
			((SBCryptoProvKeyVault.TElKeyVaultCryptoKey) Result).FKeyContainer = FKeyContainer;
			((SBCryptoProvKeyVault.TElKeyVaultCryptoKey) Result).FName = FName;
			((SBCryptoProvKeyVault.TElKeyVaultCryptoKey) Result).FPropIds.Assign(FPropIds);
			((SBCryptoProvKeyVault.TElKeyVaultCryptoKey) Result).FPropValues.Assign(FPropValues);
			((SBCryptoProvKeyVault.TElKeyVaultCryptoKey) Result).FPublicCleared = FPublicCleared;
			((SBCryptoProvKeyVault.TElKeyVaultCryptoKey) Result).FSecretCleared = FSecretCleared;
			// An empty cache is not copied, so the clone keeps the empty array from its
			// constructor.
			if ((FSecret != null ? ((Array) FSecret).Length : 0) != 0)
			{
				((SBCryptoProvKeyVault.TElKeyVaultCryptoKey) Result).FSecret = SBBufferUtils.__Global.CloneArray(FSecret);
			}
			((SBCryptoProvKeyVault.TElKeyVaultCryptoKey) Result).FTempKey = FTempKey;
			if (FECParams != null)
			{
				((SBCryptoProvKeyVault.TElKeyVaultCryptoKey) Result).FECParams = new SBECCommon.TElECDomainParameters();
				((SBCryptoProvKeyVault.TElKeyVaultCryptoKey) Result).FECParams.Assign(FECParams);
			}
			return Result;
		}

		/// <summary>
		/// Returns a full Clone, including any cached secret bytes.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKey Result = Clone(Params);
			return Result;
		}

		public override void Commit(SBCryptoProv.TElCPParameters Params = null)
		{

		}

		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");

		}

		/// <summary>
		/// Follows the usual two-call contract: with Size 0 or no Buffer it only reports the secret
		/// length, otherwise it copies the secret to Buffer at StartIndex. When the cache is empty
		/// the secret is fetched from the vault and recoded by algorithm; 29697 takes the RSA path
		/// and 29701 or 29702 the EC path.
		/// </summary>
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			string ContentType, Data;
			if ((FSecret != null ? ((Array) FSecret).Length : 0) == 0)
			{
				((SBCryptoProvKeyVault.TElKeyVaultCryptoProvider) FCryptoProvider).InternalGetSecret(FName, out ContentType, out Data);

				if (FAlgorithm == 29697)
				{
					ExportRSAPrivateKey(ContentType, Data);
				}
				else if (FAlgorithm == 29701 || FAlgorithm == 29702)
				{
					ExportECPrivateKey(ContentType, Data);
				}
				else
				{
					throw new EElKeyVaultCryptoProviderError(88103, "Wrong key type");
				}
			}

			// A size query keeps FSecret cached, so the following copy call does not fetch from
			// the vault again.
			if (Size == 0 || Buffer == null)
			{
				Size = (FSecret != null ? ((Array) FSecret).Length : 0);
			}
			else
			{
				if (Size < (FSecret != null ? ((Array) FSecret).Length : 0))
				{
					throw new EElKeyVaultCryptoProviderError(88080, "Buffer too small");
				}

				// Size is set to the exact secret length even when the caller's buffer was larger,
				// and the cache is released after copying, so a later export fetches a fresh copy.
				Size = (FSecret != null ? ((Array) FSecret).Length : 0);
				SBBufferUtils.__Global.SBMove(FSecret, 0, Buffer, StartIndex, Size);
				SBUtils.__Global.ReleaseArray(ref FSecret);
			}
		}

		public override void Generate(int Bits, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");

		}

		public override byte[] GetKeyAttribute(byte[] AttrID, ref bool AProtected, byte[] Default = null)
		{
			byte[] GetKeyAttribute__ret = Default;
			return GetKeyAttribute__ret;
		}

		/// <summary>
		/// Answers built-in properties from the name, the provider or the resolved curve
		/// parameters; when that gives an empty result, the value stored by SetKeyProp is returned,
		/// or Default when none is stored.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			int Index;
			byte[] Result = SBUtils.__Global.EmptyArray();

			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ID))
			{
				Result = SBUtils.__Global.BytesOfString(FName);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_M))
			{
				Result = ((SBCryptoProvKeyVault.TElKeyVaultCryptoProvider) FCryptoProvider).InternalGetKeyN(FName);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_RSA_E))
			{
				Result = ((SBCryptoProvKeyVault.TElKeyVaultCryptoProvider) FCryptoProvider).InternalGetKeyE(FName);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_A))
			{
				// EC domain values come from locally resolved parameters, which may query the
				// provider for the curve name on first use; empty components are left empty so the
				// lookup falls through to the stored properties.
				SetECParameters();

				if ((FECParams.A != null ? ((Array) FECParams.A).Length : 0) != 0)
				{
					Result = SBBufferUtils.__Global.CloneArray(FECParams.A);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_B))
			{
				SetECParameters();

				if ((FECParams.B != null ? ((Array) FECParams.B).Length : 0) != 0)
				{
					Result = SBBufferUtils.__Global.CloneArray(FECParams.B);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS))
			{
				// Point compression and hybrid points are always reported as off.
				Result = SBCryptoProvUtils.__Global.GetBufferFromBool(false);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
			{
				SetECParameters();
				Result = SBBufferUtils.__Global.CloneArray(FECParams.CurveOID);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT))
			{
				SetECParameters();
				Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FECParams.Curve);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT))
			{
				SetECParameters();
				Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FECParams.Field);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT))
			{
				SetECParameters();
				Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FECParams.FieldType);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_H))
			{
				SetECParameters();
				Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FECParams.H);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS))
			{
				Result = SBCryptoProvUtils.__Global.GetBufferFromBool(false);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_N))
			{
				SetECParameters();

				if ((FECParams.N != null ? ((Array) FECParams.N).Length : 0) != 0)
				{
					Result = SBBufferUtils.__Global.CloneArray(FECParams.N);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_P))
			{
				SetECParameters();

				if ((FECParams.P != null ? ((Array) FECParams.P).Length : 0) != 0)
				{
					Result = SBBufferUtils.__Global.CloneArray(FECParams.P);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_SEED))
			{
				SetECParameters();

				if ((FECParams.Seed != null ? ((Array) FECParams.Seed).Length : 0) != 0)
				{
					Result = SBBufferUtils.__Global.CloneArray(FECParams.Seed);
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_X))
			{
				// Public point coordinates are asked of the provider each time and are not cached.
				Result = ((SBCryptoProvKeyVault.TElKeyVaultCryptoProvider) FCryptoProvider).InternalGetKeyX(FName);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_Y))
			{
				Result = ((SBCryptoProvKeyVault.TElKeyVaultCryptoProvider) FCryptoProvider).InternalGetKeyY(FName);
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM) && FAlgorithm == 29701)
			{
				if (FHashAlgorithm == 32767)
				{
					DetectHashAlgorithm();
				}

				if (FHashAlgorithm != 32767)
				{
					Result = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
				}
			}

			// An empty built-in answer is treated as no answer, so a stored property can stand in
			// for any built-in one that came back empty.
			if ((Result != null ? ((Array) Result).Length : 0) == 0)
			{
				Index = FPropIds.IndexOf(PropID);

				if (Index >= 0)
				{
					Result = FPropValues[Index];
				}
				else
				{
					Result = Default;
				}
			}

			return Result;
		}

		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null)
		{

		}

		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");

		}

		public override void Persistentiate(SBCryptoProv.TElCPParameters Params = null)
		{

		}

		public override void PrepareForEncryption(bool MultiUse = false)
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Unsupported feature");

		}

		public override void PrepareForSigning(bool MultiUse = false)
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Unsupported feature");

		}

		/// <summary>
		/// Returns the key to an unnamed state with no cached secret or curve; FHashAlgorithm,
		/// FTempKey and the key container are left as they are.
		/// </summary>
		public override void Reset()
		{
			FAlgorithm = 32767;
			SBUtils.__Global.ReleaseString(ref FName);
			FPropIds.Clear();
			FPropValues.Clear();
			FPublicCleared = false;
			FSecretCleared = false;
			var TempFECParams = FECParams; SBUtils.__Global.FreeAndNil(ref TempFECParams); FECParams = TempFECParams;
			SBUtils.__Global.ReleaseArray(ref FSecret);
		}

		public override void SetKeyAttribute(byte[] AttrID, byte[] AttrValue, bool AProtected)
		{

		}

		/// <summary>
		/// The key ID sets the vault name and the EC curve sets domain parameters from an OID; any
		/// other identifier is stored, replacing an existing value at the same index so no
		/// identifier appears twice.
		/// </summary>
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			bool Processed = false;
			int Index;

			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_ID))
			{
				FName = SBUtils.__Global.StringOfBytes(Value);
				Processed = true;
			}
			else if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE))
			{
				SetECParameters(Value);
				Processed = true;
			}

			if (!Processed)
			{
				Index = FPropIds.IndexOf(PropID);

				if (Index < 0)
				{
					FPropIds.Add(PropID);
					FPropValues.Add(Value);
				}
				else
				{
					FPropValues[Index] = Value;
				}
			}

		}

		public override void Update(SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");

		}

		/// <summary>
		/// Returns the shared metaclass used to create keys of this type from a provider.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass() => TElKeyVaultCryptoKey.MetaClass.Instance;

		public new class MetaClass : SBCryptoProv.TElCustomCryptoKey.MetaClass
		{
			public new static readonly TElKeyVaultCryptoKey.MetaClass Instance;

			protected internal MetaClass() : base() { }

			static MetaClass()
			{
				Instance = new TElKeyVaultCryptoKey.MetaClass();
			}

			public override Type ActualType() => typeof(TElKeyVaultCryptoKey);

			public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) => new TElKeyVaultCryptoKey(CryptoProvider);
		}

		/// <summary>
		/// Tries each of the four supported curves in turn, loading its standard parameters and
		/// comparing them with the explicit ones from Alg; returns the first that matches, or 25088
		/// when none do.
		/// </summary>
		internal int FindMatchingCurve(SBAlgorithmIdentifier.TElECAlgorithmIdentifier Alg)
		{
			// Only these four curves are tried for explicitly specified parameters.
			var Curves = new int[]{25101, 25100, 25102, 25103};
			var Params = new SBECCommon.TElECDomainParameters();
			int Curve;
			int i;
			int FindMatchingCurve__ret;
			try
			{
				i = 0;
				while (i < Curves.Length)
				{
					// A curve the EC code cannot load is skipped rather than ending the search.
					try
					{
						Params.Curve = Curves[i];
					}
					catch (SBECMath.EElECError)
					{
						Params.Reset();
						i++;
						continue;
					}

					if (CompareECParameters(Alg, Params))
					{
						Curve = Curves[i];
						FindMatchingCurve__ret = Curve;
						return FindMatchingCurve__ret;
					}

					// Parameters are reset between attempts so nothing from one curve is carried
					// into the next comparison.
					Params.Reset();
					i++;
				}
				FindMatchingCurve__ret = 25088;
			}
			finally
			{
				var TempParams = Params; SBUtils.__Global.FreeAndNil(ref TempParams); Params = TempParams;
			}
			return FindMatchingCurve__ret;
		}
	}
	#endregion

}
