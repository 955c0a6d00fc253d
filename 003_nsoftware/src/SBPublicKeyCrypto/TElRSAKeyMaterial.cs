// Written from its callers (TElPublicKeyCryptoFactory, TElRSAPublicKeyCrypto, and the X.509 unit's use of RSA keys): the RSA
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
		}
	}
}
