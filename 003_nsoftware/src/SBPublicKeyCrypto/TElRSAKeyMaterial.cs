// Written from its callers (TElPublicKeyCryptoFactory, TElRSAPublicKeyCrypto, and the X.509 unit's use of RSA keys: raw key form, key values, private-key assembly): the RSA
// key material is absent from the first commit. It follows its first-commit siblings (TElEdDSAKeyMaterial): the provider's
// RSA key (algorithm 29697) holds the key; PEM input is decoded first (with Passphrase for encrypted blocks), then the DER
// goes to the key's ImportPublic (SubjectPublicKeyInfo or RSAPublicKey) / ImportSecret (RSAPrivateKey).
using System;
using SBCryptoProv;
using SBCustomCrypto;

namespace SBPublicKeyCrypto
{
	public partial class TElRSAKeyMaterial : TElPublicKeyMaterial
	{
		internal const int RSAAlgorithm = 29697;

		protected internal string FPassphrase = "";

		public TElRSAKeyMaterial(TElCustomCryptoProvider Prov = null) : base(Prov)
		{
			FCryptoKey = FProvider.CreateKey(RSAAlgorithm, 0, null);
		}

		public TElRSAKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(Manager, Prov)
		{
			FCryptoKey = FProvider.CreateKey(RSAAlgorithm, 0, null);
		}

		/// <summary>Wraps an existing key object (not a copy); a null provider means the key's own.</summary>
		public TElRSAKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) : base(Prov == null ? Key.CryptoProvider : Prov)
		{
			FCryptoKey = Key;
		}

		protected internal override bool GetValid()
		{
			return FCryptoKey.IsValid;
		}

		protected internal override int GetBits()
		{
			return FCryptoKey.Bits;
		}

		public string Passphrase
		{
			get { return FPassphrase; }
			set { FPassphrase = value; }
		}

		/// <summary>The public key is read and written as a bare RSAPublicKey (not a SubjectPublicKeyInfo): the provider key's property.</summary>
		public bool RawPublicKey
		{
			get { return SBCryptoProvUtils.__Global.GetBoolFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY), false); }
			set { FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_RAWKEY, SBCryptoProvUtils.__Global.GetBufferFromBool(value)); }
		}

		public byte[] PublicModulus
		{
			get { return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_M); }
		}

		public byte[] PublicExponent
		{
			get { return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_E); }
		}

		public byte[] PrivateExponent
		{
			get { return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_RSA_D); }
		}

		/// <summary>The RSAPrivateKey DER of the given values (SBRSA's encoder; two-pass).</summary>
		public bool EncodePrivateKey(byte[] Modulus, int ModulusIndex, int ModulusSize, byte[] PublicExponent, int PublicExponentIndex, int PublicExponentSize,
			byte[] PrivateExponent, int PrivateExponentIndex, int PrivateExponentSize, byte[] P, int PIndex, int PSize, byte[] Q, int QIndex, int QSize,
			ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			return SBRSA.__Global.EncodePrivateKey(Modulus, ModulusIndex, ModulusSize, PublicExponent, PublicExponentIndex, PublicExponentSize,
				PrivateExponent, PrivateExponentIndex, PrivateExponentSize, P, PIndex, PSize, Q, QIndex, QSize, ref OutBuffer, OutIndex, ref OutSize);
		}

		/// <summary>An RSA, RSA-PSS or RSA-OAEP key identifier carries nothing the key needs (the certificate's key parsing passes it);
		/// any other identifier is refused, as by the sibling key materials.</summary>
		public override void LoadParameters(SBAlgorithmIdentifier.TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (!(AlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier || AlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier
				|| AlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAOAEPAlgorithmIdentifier))
				throw new EElPublicKeyCryptoError("Invalid key parameters");
		}

		/// <summary>As the sibling key materials: the source's key is cloned by its own provider (SBX509's certificate Clone).</summary>
		public override void Assign(TElKeyMaterial Source)
		{
			if ((Source as TElRSAKeyMaterial) == null)
				throw new EElPublicKeyCryptoError("Invalid key material type");
			FProvider.ReleaseKey(ref FCryptoKey);
			FCryptoKey = (Source as TElRSAKeyMaterial).FCryptoKey.CryptoProvider.CloneKey((Source as TElRSAKeyMaterial).FCryptoKey);
			FProvider = (Source as TElRSAKeyMaterial).FProvider;
			FProviderManager = (Source as TElRSAKeyMaterial).FProviderManager;
			FPassphrase = (Source as TElRSAKeyMaterial).FPassphrase;
			FPEMEncode = (Source as TElRSAKeyMaterial).FPEMEncode;
		}

		public override TElKeyMaterial Clone()
		{
			TElKeyMaterial Result = new TElRSAKeyMaterial(FProvider);
			Result.Assign(this);
			return Result;
		}

		/// <summary>The PEM body when the input is PEM, else the input itself.</summary>
		byte[] Unwrap(byte[] Buffer, int Index, int Size)
		{
			byte[] Content = null;
			int ContentSize = 0;
			string Header = null;
			byte[] TempBuf = SBBufferUtils.__Global.CloneArray(Buffer, Index, Size);
			if (!IsPEM(Buffer, Index, Size))
				return TempBuf;
			SBPEM.__Global.Decode(TempBuf, ref Content, FPassphrase, ref ContentSize, ref Header);
			SBUtils.__Global.SetLength(ref Content, ContentSize);
			if (SBPEM.__Global.Decode(TempBuf, ref Content, FPassphrase, ref ContentSize, ref Header) != 0)
				throw new EElPublicKeyCryptoError("Invalid PEM data");
			return Content;
		}

		public override void LoadPublic(byte[] Buffer, int Index, int Size)
		{
			byte[] Content = Unwrap(Buffer, Index, Size);
			FCryptoKey.ImportPublic(Content, 0, Content.Length, null);
		}

		public override void LoadSecret(byte[] Buffer, int Index, int Size)
		{
			byte[] Content = Unwrap(Buffer, Index, Size);
			// PKCS#8 is tried first, as TElECKeyMaterial does: an rsaEncryption PrivateKeyInfo gives its inner RSAPrivateKey.
			SBPKCS8.TElPKCS8PrivateKey Pkcs8 = new SBPKCS8.TElPKCS8PrivateKey();
			if (Pkcs8.LoadFromBuffer(Content, 0, Content.Length, FPassphrase) == 0 && SBConstants.__Global.GetPKAlgorithmByOID(Pkcs8.KeyAlgorithm) == SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_RSAENCRYPTION)
				Content = Pkcs8.KeyMaterial;
			FCryptoKey.ImportSecret(Content, 0, Content.Length, null);
		}

		/// <summary>Two-pass: with Size too small, Size is set to the length needed. PEMEncode writes a PUBLIC KEY block.</summary>
		public override void SavePublic(ref byte[] Buffer, int Index, ref int Size)
		{
			int KeySize = 0;
			byte[] Key = null;
			FCryptoKey.ExportPublic(ref Key, 0, ref KeySize, null);
			SBUtils.__Global.SetLength(ref Key, KeySize);
			FCryptoKey.ExportPublic(ref Key, 0, ref KeySize, null);
			if (FPEMEncode)
			{
				int PemSize = 0;
				byte[] Pem = null;
				SBPEM.__Global.Encode(Key, ref Pem, ref PemSize, "PUBLIC KEY", false, "");
				SBUtils.__Global.SetLength(ref Pem, PemSize);
				SBPEM.__Global.Encode(Key, ref Pem, ref PemSize, "PUBLIC KEY", false, "");
				Key = Pem;
				KeySize = PemSize;
			}
			if (Size < KeySize)
			{
				Size = KeySize;
				return;
			}
			SBBufferUtils.__Global.SBMove(Key, 0, Buffer, Index, KeySize);
			Size = KeySize;
		}

		/// <summary>Written from its caller (TElX509Certificate.SaveKeyToBuffer, reached by SBMessages' key transport):
		/// the provider key's RSAPrivateKey blob, two-pass as SavePublic.</summary>
		public override void SaveSecret(ref byte[] Buffer, int Index, ref int Size)
		{
			int KeySize = 0;
			byte[] Key = null;
			FCryptoKey.ExportSecret(ref Key, 0, ref KeySize, null);
			SBUtils.__Global.SetLength(ref Key, KeySize);
			FCryptoKey.ExportSecret(ref Key, 0, ref KeySize, null);
			if (Size < KeySize)
			{
				Size = KeySize;
				return;
			}
			SBBufferUtils.__Global.SBMove(Key, 0, Buffer, Index, KeySize);
			Size = KeySize;
		}

		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			return TElRSAKeyMaterial.MetaClass.Instance;
		}

		public new class MetaClass : TElPublicKeyMaterial.MetaClass
		{
			public static new readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass() : base()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElRSAKeyMaterial);
			}

			public override object CreateWithProvider(TElCustomCryptoProvider Prov)
			{
				return new TElRSAKeyMaterial(Prov);
			}

			public override object CreateWithManager(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElRSAKeyMaterial(Manager, Prov);
			}

			public override object Create()
			{
				return new TElRSAKeyMaterial();
			}

			/// <summary>Written from its caller (SBMessages' verifier): RSASSA-PSS-params (RFC 4055): the hash, the MGF1
			/// hash, the salt length and the trailer field, with their defaults (SHA-1, SHA-1, 20, 1). Padding mode: 0. False when
			/// the parameters are not a SEQUENCE.</summary>
			public bool ReadPSSParams(byte[] Params, int Index, int Size, ref int HashAlgorithm, ref int PaddingMode, ref int MGFHashAlgorithm, ref int SaltSize, ref int TrailerField)
			{
				HashAlgorithm = MGFHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
				SaltSize = 20;
				TrailerField = 1;
				PaddingMode = 0;
				if (Params == null || Size == 0)
					return true;
				SBASN1Tree.TElASN1ConstrainedTag root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				if (!root.LoadFromBuffer(Params, Index, Size) || root.Count != 1)
					return Size == 2 && Params[Index] == 5;
				if (!root.GetField(0).CheckType(0x30, true))
					return false;
				SBASN1Tree.TElASN1CustomTag seq = root.GetField(0);
				for (int i = 0; i < seq.Count; i++)
				{
					SBASN1Tree.TElASN1CustomTag f = seq.GetField(i);
					if (f.Count != 1)
						continue;
					SBASN1Tree.TElASN1CustomTag v = f.GetField(0);
					if (f.TagId == 0xA0 && v.Count > 0)
						HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(v.GetField(0).Content);
					else if (f.TagId == 0xA1 && v.Count > 1 && v.GetField(1).Count > 0)
						MGFHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(v.GetField(1).GetField(0).Content);
					else if (f.TagId == 0xA2)
						SaltSize = SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)v);
					else if (f.TagId == 0xA3)
						TrailerField = SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)v);
				}
				return true;
			}
		}
	}
}
