// Written from its callers: the JSON web key of the SBJWCrypto unit is absent from the first commit. Only the members
// TElJWCryptoBase, TElJWSignature and the engines (Core.JwsHashFunction, Core.PublicKeyCryptoFunction, Core.CryptoEngine,
// Core.CryptoKey2) name. A key is held as key material: loaded from material (a copy) or assigned (the caller's, not freed
// here), or read from its RFC 7517 JSON form (RSA "n"/"e"[/"d"/"p"/"q"], EC "crv" P-256/P-384/P-521 "x"/"y"[/"d"] and "oct" "k";
// AKP web keys raise).
using System;
using SBJSON;

namespace SBJWCrypto
{
	public class TElJWKey : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElJWCryptoBase FOwner;
		protected internal SBCustomCrypto.TElKeyMaterial FKey;
		// The caller's key material when assigned (non-exportable keys); signing uses it as it is.
		protected internal SBCustomCrypto.TElKeyMaterial FImportedKey;
		protected internal TSBJWKeyType FKeyType;
		protected internal string FKeyID = "";
		protected internal string FAlgorithm = "";
		protected internal TSBJWKeyUse FKeyUse;

		public TElJWKey(TElJWCryptoBase Owner)
		{
			FOwner = Owner;
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		void Clear()
		{
			if (FKey != null)
				FKey.Free();
			FKey = null;
			FImportedKey = null;
			FKeyType = TSBJWKeyType.jwkUnknown;
			FKeyID = "";
			FAlgorithm = "";
		}

		SBCryptoProv.TElCustomCryptoProviderManager CPM
		{
			get { return FOwner != null ? FOwner.GetCPM() : null; }
		}

		static TSBJWKeyType TypeOf(SBCustomCrypto.TElKeyMaterial KeyMaterial)
		{
			if (KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial) return TSBJWKeyType.jwkRSA;
			if (KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial) return TSBJWKeyType.jwkEllipticCurve;
			if (KeyMaterial is SBPublicKeyCrypto.TElMLDSAKeyMaterial) return TSBJWKeyType.jwkAKP;
			if (KeyMaterial is SBSymmetricCrypto.TElSymmetricKeyMaterial) return TSBJWKeyType.jwkOctetSequence;
			throw new EElJWCryptoError("Unsupported key material");
		}

		SBCustomCrypto.TElKeyMaterial Material
		{
			get { return FImportedKey ?? FKey; }
		}

		public TSBJWKeyType KeyType { get { return FKeyType; } }

		public string KeyID
		{
			get { return FKeyID; }
			set { FKeyID = value ?? ""; }
		}

		public TSBJWKeyUse KeyUse
		{
			get { return FKeyUse; }
			set { FKeyUse = value; }
		}

		/// <summary>The raw key of an "oct" key (the HMAC secret).</summary>
		public byte[] KeyValue
		{
			get
			{
				SBSymmetricCrypto.TElSymmetricKeyMaterial Sym = Material as SBSymmetricCrypto.TElSymmetricKeyMaterial;
				return Sym != null ? Sym.Key : SBUtils.__Global.EmptyArray();
			}
		}

		/// <summary>A copy of the material is kept (the caller keeps and frees its own).</summary>
		/// <summary>A copy of the other key, through its JSON form.</summary>
		public void Assign(TElJWKey Source)
		{
			LoadFromJSON(Source.SaveToJSON(true, true), Source.KeyUse, Source.KeyType);
		}

		public void LoadFromKeyMaterial(SBCustomCrypto.TElKeyMaterial KeyMaterial)
		{
			TSBJWKeyType NewType = TypeOf(KeyMaterial);
			Clear();
			FKey = KeyMaterial.Clone();
			FKeyType = NewType;
			FKeyID = SBStrUtils.__Global.UTF8ToStr(KeyMaterial.KeyID ?? SBUtils.__Global.EmptyArray());
		}

		/// <summary>The caller's material itself is used (a key that cannot be exported).</summary>
		public void AssignFromKeyMaterial(SBCustomCrypto.TElKeyMaterial KeyMaterial)
		{
			TSBJWKeyType NewType = TypeOf(KeyMaterial);
			Clear();
			FImportedKey = KeyMaterial;
			FKeyType = NewType;
			FKeyID = SBStrUtils.__Global.UTF8ToStr(KeyMaterial.KeyID ?? SBUtils.__Global.EmptyArray());
		}

		/// <summary>Writes the key into KeyMaterial; PublicOnly leaves out an RSA key's private part (verification).</summary>
		public void SaveToKeyMaterial(SBCustomCrypto.TElKeyMaterial KeyMaterial, bool PublicOnly)
		{
			if (Material == null)
				throw new EElJWCryptoError("The key is empty");
			SBPublicKeyCrypto.TElRSAKeyMaterial Rsa = Material as SBPublicKeyCrypto.TElRSAKeyMaterial;
			if (PublicOnly && Rsa != null && KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
			{
				int Size = 0;
				byte[] Buf = null;
				Rsa.SavePublic(ref Buf, 0, ref Size);
				Buf = new byte[Size];
				Rsa.SavePublic(ref Buf, 0, ref Size);
				((SBPublicKeyCrypto.TElPublicKeyMaterial)KeyMaterial).LoadPublic(Buf, 0, Size);
				return;
			}
			KeyMaterial.Assign(Material);
		}

		/// <summary>An unknown use or type, and a size of 0, match any; an EC key must have the curve size asked for.</summary>
		public bool IsCompatible(TSBJWKeyUse KeyUse, TSBJWKeyType KeyType, int Bits)
		{
			if (Material == null)
				return false;
			if (KeyUse != TSBJWKeyUse.jwuseUnknown && FKeyUse != TSBJWKeyUse.jwuseUnknown && KeyUse != FKeyUse)
				return false;
			if (KeyType != TSBJWKeyType.jwkUnknown && KeyType != FKeyType)
				return false;
			return Bits == 0 || FKeyType != TSBJWKeyType.jwkEllipticCurve || Material.Bits == Bits;
		}

		/// <summary>The key's "alg" when it has one, else RS256 for RSA, HS256 for "oct", ES* by the curve size; else unknown.</summary>
		public TSBJWSignAlgorithm GetSignAlgorithm()
		{
			TSBJWSignAlgorithm Result = __Global.ParseJWSignAlgorithm(FAlgorithm);
			if (Result != TSBJWSignAlgorithm.jwsalUnknown || Material == null)
				return Result;
			switch (FKeyType)
			{
				case TSBJWKeyType.jwkRSA: return TSBJWSignAlgorithm.jwsalRS256;
				case TSBJWKeyType.jwkOctetSequence: return TSBJWSignAlgorithm.jwsalHS256;
				case TSBJWKeyType.jwkEllipticCurve:
					int Bits = Material.Bits;
					return Bits <= 256 ? TSBJWSignAlgorithm.jwsalES256 : Bits <= 384 ? TSBJWSignAlgorithm.jwsalES384 : TSBJWSignAlgorithm.jwsalES512;
			}
			return TSBJWSignAlgorithm.jwsalUnknown;
		}

		public void SetOctetSequence(byte[] Value, TSBJWKeyUse KeyUse)
		{
			Clear();
			SBSymmetricCrypto.TElSymmetricKeyMaterial Sym = new SBSymmetricCrypto.TElSymmetricKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
			Sym.Key = Value;
			FKey = Sym;
			FKeyType = TSBJWKeyType.jwkOctetSequence;
			FKeyUse = KeyUse;
		}

		/// <summary>The RFC 7517 members: kty, kid, use (IncludeUse), alg, and the key's values; private values only with IncludePrivate.</summary>
		public TElJsonObject SaveToJSON(bool IncludePrivate, bool IncludeUse)
		{
			TElJsonObject Result = new TElJsonObject();
			switch (FKeyType)
			{
				case TSBJWKeyType.jwkRSA: Result.SetStringValue("kty", "RSA"); break;
				case TSBJWKeyType.jwkEllipticCurve: Result.SetStringValue("kty", "EC"); break;
				case TSBJWKeyType.jwkOctetSequence: Result.SetStringValue("kty", "oct"); break;
				case TSBJWKeyType.jwkAKP: Result.SetStringValue("kty", "AKP"); break;
			}
			if (FKeyID.Length > 0)
				Result.SetStringValue("kid", FKeyID);
			if (IncludeUse && FKeyUse != TSBJWKeyUse.jwuseUnknown)
				Result.SetStringValue("use", FKeyUse == TSBJWKeyUse.jwuseSignature ? "sig" : "enc");
			if (FAlgorithm.Length > 0)
				Result.SetStringValue("alg", FAlgorithm);
			SBPublicKeyCrypto.TElRSAKeyMaterial Rsa = Material as SBPublicKeyCrypto.TElRSAKeyMaterial;
			if (Rsa != null)
			{
				Result.SetStringValue("n", __Global.Base64UrlEncodeBytes(Rsa.PublicModulus));
				Result.SetStringValue("e", __Global.Base64UrlEncodeBytes(Rsa.PublicExponent));
				if (IncludePrivate && Rsa.SecretKey)
					Result.SetStringValue("d", __Global.Base64UrlEncodeBytes(Rsa.PrivateExponent));
			}
			else if (Material is SBPublicKeyCrypto.TElECKeyMaterial)
			{
				// RFC 7518 6.2.1: the coordinates and "d" are as long as the field; "crv" only for the NIST curves.
				SBPublicKeyCrypto.TElECKeyMaterial Ec = (SBPublicKeyCrypto.TElECKeyMaterial)Material;
				int I = Array.FindIndex(ECCurves, Oid => SBBufferUtils.__Global.CompareContent(Oid, Ec.CurveOID)), Len = (Ec.FieldBits + 7) / 8;
				if (I >= 0)
					Result.SetStringValue("crv", ECCurveNames[I]);
				Result.SetStringValue("x", __Global.Base64UrlEncodeBytes(PadLeft(Ec.QX, Len)));
				Result.SetStringValue("y", __Global.Base64UrlEncodeBytes(PadLeft(Ec.QY, Len)));
				if (IncludePrivate && Ec.SecretKey)
					Result.SetStringValue("d", __Global.Base64UrlEncodeBytes(PadLeft(Ec.D, Len)));
			}
			else if (IncludePrivate && FKeyType == TSBJWKeyType.jwkOctetSequence)
				Result.SetStringValue("k", __Global.Base64UrlEncodeBytes(KeyValue));
			return Result;
		}

		static readonly string[] ECCurveNames = new string[] { "P-256", "P-384", "P-521" };
		static readonly byte[][] ECCurves = new byte[][] { SBConstants.__Global.SB_OID_EC_SECP256R1, SBConstants.__Global.SB_OID_EC_SECP384R1, SBConstants.__Global.SB_OID_EC_SECP521R1 };

		static byte[] PadLeft(byte[] Value, int Len)
		{
			byte[] Result = new byte[Math.Max(Len, Value.Length)];
			Buffer.BlockCopy(Value, 0, Result, Result.Length - Value.Length, Value.Length);
			return Result;
		}

		public void LoadFromString(string Value, string Password, TSBJWKeyUse KeyUse, TSBJWKeyType KeyType)
		{
			TElJsonObject Json = __Global.GetJSONObject(TElJsonEntity.Read(Value), true);
			try
			{
				LoadFromJSON(Json, KeyUse, KeyType);
			}
			finally
			{
				Json.Free();
			}
		}

		/// <summary>An RSA key (n, e; with d, p and q a private key), an EC key (crv, x, y; with d a private key) or an "oct" key (k); a use or type other than the one asked for raises.</summary>
		public void LoadFromJSON(TElJsonObject JSON, TSBJWKeyUse KeyUse, TSBJWKeyType KeyType)
		{
			string Kty = __Global.GetJSONValueIfExists(JSON, "kty", "");
			string Use = __Global.GetJSONValueIfExists(JSON, "use", "");
			TSBJWKeyUse NewUse = Use == "sig" ? TSBJWKeyUse.jwuseSignature : Use == "enc" ? TSBJWKeyUse.jwuseEncryption : TSBJWKeyUse.jwuseUnknown;
			if (KeyUse != TSBJWKeyUse.jwuseUnknown && NewUse != TSBJWKeyUse.jwuseUnknown && NewUse != KeyUse)
				throw new EElJWCryptoError("The key is not for this use");
			TSBJWKeyType NewType = Kty == "RSA" ? TSBJWKeyType.jwkRSA : Kty == "oct" ? TSBJWKeyType.jwkOctetSequence :
				Kty == "EC" ? TSBJWKeyType.jwkEllipticCurve : Kty == "AKP" ? TSBJWKeyType.jwkAKP : TSBJWKeyType.jwkUnknown;
			if (KeyType != TSBJWKeyType.jwkUnknown && NewType != KeyType)
				throw new EElJWCryptoError("The key is not of the type expected");
			if (NewType == TSBJWKeyType.jwkOctetSequence)
				SetOctetSequence(__Global.GetJSONByteArrayUrl(JSON, "k", true), NewUse);
			else if (NewType == TSBJWKeyType.jwkRSA)
			{
				byte[] N = __Global.GetJSONByteArrayUrl(JSON, "n", true), E = __Global.GetJSONByteArrayUrl(JSON, "e", true);
				SBPublicKeyCrypto.TElRSAKeyMaterial Rsa = new SBPublicKeyCrypto.TElRSAKeyMaterial(CPM, null);
				byte[] Blob = null;
				int Size = 0;
				if (JSON.ValueExists("d"))
				{
					byte[] D = __Global.GetJSONByteArrayUrl(JSON, "d", true), P = __Global.GetJSONByteArrayUrl(JSON, "p", true), Q = __Global.GetJSONByteArrayUrl(JSON, "q", true);
					Rsa.EncodePrivateKey(N, 0, N.Length, E, 0, E.Length, D, 0, D.Length, P, 0, P.Length, Q, 0, Q.Length, ref Blob, 0, ref Size);
					Blob = new byte[Size];
					Rsa.EncodePrivateKey(N, 0, N.Length, E, 0, E.Length, D, 0, D.Length, P, 0, P.Length, Q, 0, Q.Length, ref Blob, 0, ref Size);
					Rsa.LoadSecret(Blob, 0, Size);
				}
				else
				{
					Rsa.EncodePublicKey(N, E, SBConstants.__Global.SB_OID_RSAENCRYPTION, ref Blob, ref Size, false);
					Blob = new byte[Size];
					Rsa.EncodePublicKey(N, E, SBConstants.__Global.SB_OID_RSAENCRYPTION, ref Blob, ref Size, false);
					Rsa.LoadPublic(Blob, 0, Size);
				}
				Clear();
				FKey = Rsa;
				FKeyType = TSBJWKeyType.jwkRSA;
				FKeyUse = NewUse;
			}
			else if (NewType == TSBJWKeyType.jwkEllipticCurve)
			{
				string Crv = __Global.GetJSONValueIfExists(JSON, "crv", "");
				int I = Array.IndexOf(ECCurveNames, Crv);
				if (I < 0)
					throw new EElJWCryptoError("Unsupported curve \"" + Crv + "\"");
				SBPublicKeyCrypto.TElECKeyMaterial Ec = new SBPublicKeyCrypto.TElECKeyMaterial(CPM, null);
				Ec.CurveOID = ECCurves[I];
				Ec.QX = __Global.GetJSONByteArrayUrl(JSON, "x", true);
				Ec.QY = __Global.GetJSONByteArrayUrl(JSON, "y", true);
				if (JSON.ValueExists("d"))
					Ec.D = __Global.GetJSONByteArrayUrl(JSON, "d", true);
				Clear();
				FKey = Ec;
				FKeyType = TSBJWKeyType.jwkEllipticCurve;
				FKeyUse = NewUse;
			}
			else
				throw new EElJWCryptoError("Unsupported key type \"" + Kty + "\"");
			FKeyID = __Global.GetJSONValueIfExists(JSON, "kid", "");
			FAlgorithm = __Global.GetJSONValueIfExists(JSON, "alg", "");
		}
	}

	/// <summary>Written from its callers (TElJWCryptoBase.GetToken/SetToken): a JWT as its claims and its header.</summary>
	public class TElJWToken : SBBaseClasses.TSBDisposableBase
	{
		public TElJsonObject Claims = new TElJsonObject();
		public TElJsonObject Header = new TElJsonObject();
	}
}
