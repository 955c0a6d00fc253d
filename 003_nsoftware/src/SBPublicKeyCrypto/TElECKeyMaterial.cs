/*
 * Holds an elliptic-curve key as a wrapper around a provider key object, FCryptoKey, which stores
 * almost every curve and key value as a typed property reached through GetKeyProp and SetKeyProp,
 * with integers and booleans converted to and from byte buffers. Only the curve-form flags and the
 * PEM, passphrase and format options live in fields of this object. The load and save methods
 * accept or produce either PEM or raw encodings, and LoadSecret also tries a PKCS#8 container
 * first. Provider exports are called in two passes: the first call reports the needed length, then
 * the buffer is sized and the call repeated. LoadParameters and SaveParameters move curve data to
 * and from algorithm identifiers, while Assign, Clone, Copy and MergeFrom move key data between
 * instances.
 */
using System;

using SBCryptoProv;
using SBAlgorithmIdentifier;
using SBPKCS8;

namespace SBPublicKeyCrypto
{
    [SBTypes.PopulateAsyncMethods(true)]
    public partial class TElECKeyMaterial : TElPublicKeyMaterial
	{
		/// <summary>
		/// Marks curve parameters that are carried explicitly; held on this object rather than on
		/// FCryptoKey, set by LoadParameters, read by SaveParameters and copied by Assign.
		/// </summary>
		protected internal bool FSpecifiedCurve;
		/// <summary>
		/// Marks an implicit curve; when both flags are set, SaveParameters gives this one
		/// precedence over FSpecifiedCurve.
		/// </summary>
		protected internal bool FImplicitCurve;
		/// <summary>
		/// Used to decrypt PEM and PKCS#8 input in LoadSecret and LoadPublic, and to encrypt PEM
		/// output in SaveSecret when it is non-empty.
		/// </summary>
		protected internal string FPassphrase;
		/// <summary>
		/// PEM encryption algorithm for SaveSecret; it is ignored while the passphrase is null or
		/// empty.
		/// </summary>
		protected internal int FPEMAlgorithm;
		/// <summary>
		/// When true, load and save calls pass SB_KEYPROP_STD_FORMAT to the provider import and
		/// export.
		/// </summary>
		protected internal bool FUseStandardFormat;
		/// <summary>
		/// When true, SavePublic and SaveSecret pass SB_KEYPROP_SAVE_EC_PK_PARAMS to the provider
		/// export.
		/// </summary>
		protected internal bool FSaveKeyParams;

		protected internal override void InternalGenerate(int Bits)
		{
			// Bits is not passed on; the call gives no size, so the outcome depends on whatever
			// properties FCryptoKey already holds.
			FCryptoKey.Generate(0, null, null, null);
		}

		protected internal void SetPassphrase(string Value)
		{
			// Each Set method in this class returns without any change or error while FBusy is
			// set, so a write made during a busy state is silently dropped.
			if (FBusy)
				return;
			FPassphrase = Value;
		}

        protected internal void SetPEMAlgorithm(int Value)
		{
			if (FBusy)
				return;
			FPEMAlgorithm = Value;
		}

		protected internal void SetUseStandardFormat(bool Value)
		{
			if (FBusy)
				return;
			FUseStandardFormat = Value;
		}

		protected internal void SetSaveKeyParams(bool Value)
		{
			if (FBusy)
				return;
			FSaveKeyParams = Value;
		}

		protected internal void SetStrictKeyValidation(bool Value)
		{
			if (FBusy)
				return;
			// The flag is kept as a key property encoded in a buffer, so it travels with
			// FCryptoKey when that key is cloned.
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_STRICT_VALIDATION, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}

		protected internal bool GetStrictKeyValidation()
		{
			// A missing property reads as false.
			return SBCryptoProvUtils.__Global.GetBoolFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_STRICT_VALIDATION, null), false);
		}

		protected internal override bool GetValid()
		{
			return FCryptoKey.IsValid;
		}

		protected internal override int GetBits()
		{
			return FCryptoKey.Bits;
		}

		protected internal int GetFieldBits()
		{
			// Read-only value taken from the key; reads 0 when the property is absent.
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_BITS, null), 0);
		}

		protected internal int GetHashAlgorithm()
		{
			// The hash is stored on the key as an OID and mapped back to an algorithm constant
			// here, so SetHashAlgorithm followed by this getter round-trips through the OID
			// tables.
			return SBConstants.__Global.GetAlgorithmByOID(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, null), false);
		}

		protected internal int GetRecommendedHashAlgorithm()
		{
            TElECKeyMaterial self = this;

            // With no order N (no curve set yet), the method returns 32767 instead of picking from
            // the bit thresholds.
            byte[] n = self.N;
            if (n == null || n.Length == 0)
                return 32767;
            // The choice depends only on the bit length of N. For example, a 256-bit N fails the
            // tests for fewer than 224 and fewer than 256 bits and passes the test for fewer than
            // 384, giving 28932; an N of 521 bits reaches the final branch.
            int bits = SBBufferUtils.__Global.BufferBitCount(n, 0, n.Length);
			if (bits < 224)
				return 28929;
			else if (bits < 256)
				return 28935;
			else if (bits < 384)
				return 28932;
			else if (bits < 512)
				return 28933;
			else
				return 28934;
		}

		protected internal void SetHashAlgorithm(int Value)
		{
			if (FBusy)
				return;
			// Converted to an OID before storing, matching the decoding done in GetHashAlgorithm.
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByHashAlgorithm(Value));
		}

		protected internal byte[] GetA()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
		}

		protected internal void SetA(byte[] Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, Value);
		}

		protected internal byte[] GetB()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
		}

		protected internal void SetB(byte[] Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, Value);
		}

		protected internal byte[] GetP()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
		}

		protected internal void SetP(byte[] Value)
		{
			if (FBusy)
				return;
			// Setting P also writes field type 24577 before the modulus, so FieldType reports
			// 24577 afterwards; LoadParameters, SaveParameters and Equals take that field type as
			// the one that uses P.
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT, SBCryptoProvUtils.__Global.GetBufferFromInteger(24577));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, Value);
		}

		protected internal byte[] GetN()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
		}

		protected internal void SetN(byte[] Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, Value);
		}

		protected internal int GetH()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_H, null), 0);
		}

		protected internal void SetH(int Value)
		{
			if (FBusy)
				return;
			// Cofactor H is stored as an integer buffer; GetH reads 0 when it is absent.
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_H, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal byte[] GetX()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
		}

		protected internal void SetX(byte[] Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, Value);
		}

		protected internal byte[] GetY()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
		}

		protected internal void SetY(byte[] Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, Value);
		}

		protected internal byte[] GetQX()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
		}

		protected internal void SetQX(byte[] Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, Value);
		}

		protected internal byte[] GetQY()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
		}

		protected internal void SetQY(byte[] Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, Value);
		}

		protected internal byte[] GetQ()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, null);
		}

		protected internal void SetQ(byte[] Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Q, Value);
		}

		protected internal byte[] GetD()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
		}

		protected internal void SetD(byte[] Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, Value);
		}

		protected internal byte[] GetBase()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_BP, null);
		}

		protected internal void SetBase(byte[] Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_BP, Value);
		}

		protected internal int GetCurve()
		{
			// The curve number and the curve OID (GetCurveOID) are separate key properties;
			// setting one here does not update the other, which is why LoadSecret sets both.
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null), 0);
		}

		protected internal void SetCurve(int Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal byte[] GetCurveOID()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, null);
		}

		protected internal void SetCurveOID(byte[] Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, Value);
		}

		protected internal byte[] GetSeed()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_SEED, null);
		}

		protected internal void SetSeed(byte[] Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_SEED, Value);
		}

		protected internal int GetField()
		{
			// Field has only a getter; it reads 0 when the property is absent.
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT, null), 0);
		}

		protected internal int GetFieldType()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT, null), 0);
		}

		protected internal void SetFieldType(int Value)
		{
			if (FBusy)
				return;
			// Field type 24578 selects M and K1 to K4 in LoadParameters and SaveParameters; any
			// value other than 24577 or 24578 makes both methods throw.
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal int GetM()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_M, null), 0);
		}

		protected internal void SetM(int Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_M, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal int GetK1()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K1, null), 0);
		}

		protected internal void SetK1(int Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K1, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal int GetK2()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K2, null), 0);
		}

		protected internal void SetK2(int Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K2, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal int GetK3()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K3, null), 0);
		}

		protected internal void SetK3(int Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K3, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal int GetK4()
		{
			return SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K4, null), 0);
		}

		protected internal void SetK4(int Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_K4, SBCryptoProvUtils.__Global.GetBufferFromInteger(Value));
		}

		protected internal bool GetCompressPoints()
		{
			return SBCryptoProvUtils.__Global.GetBoolFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS, null), false);
		}

		protected internal void SetCompressPoints(bool Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_COMPRESS_POINTS, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}

		protected internal bool GetHybridPoints()
		{
			return SBCryptoProvUtils.__Global.GetBoolFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS, null), false);
		}

		protected internal void SetHybridPoints(bool Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_HYBRID_POINTS, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}

		protected internal bool GetRawPoints()
		{
			return SBCryptoProvUtils.__Global.GetBoolFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_RAW_POINT_FORMAT, null), false);
		}

		protected internal void SetRawPoints(bool Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_RAW_POINT_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}
		public TElECKeyMaterial(TElCustomCryptoProvider Prov = null) : base(Prov)
        {
			// Creates an empty key of type 29701 from the provider chosen by the base constructor;
			// the remaining assignments give every option its default, with PEM output off and an
			// empty passphrase.
			FCryptoKey = FProvider.CreateKey(29701, 0, null);
			FSpecifiedCurve = false;
			FImplicitCurve = false;
			FPEMEncode = false;
			FPEMAlgorithm = 28675;
			FUseStandardFormat = false;
			FSaveKeyParams = false;
			FPassphrase = "";

		}

		public TElECKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(Manager, Prov)
        {
			// Same defaults as the provider-only constructor, with the provider resolved through
			// the given manager by the base constructor.
			FCryptoKey = FProvider.CreateKey(29701, 0, null);
			FSpecifiedCurve = false;
			FImplicitCurve = false;
			FPEMEncode = false;
			FPEMAlgorithm = 28675;
			FUseStandardFormat = false;
			FSaveKeyParams = false;
			FPassphrase = "";
		}
		
        public TElECKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) : base()
		{
			// When no provider is given, the key's own provider is adopted. The key object itself
			// is used directly as FCryptoKey, not cloned.
			if (Prov == null)
				Prov = Key.CryptoProvider;
			FCryptoKey = Key;
			FProvider = Prov;
			FSpecifiedCurve = false;
			FImplicitCurve = false;
			FPEMEncode = false;
			FPEMAlgorithm = 28675;
			FUseStandardFormat = false;
			FSaveKeyParams = false;
			FPassphrase = "";
		}

		public override void Destroy()
		{
			base.Destroy();
		}

        public override void Assign(SBCustomCrypto.TElKeyMaterial Source)
		{
			// The type check comes before the release, so a wrong source leaves the current key
			// intact.
			if (!(Source is TElECKeyMaterial))
				throw new EElPublicKeyCryptoError("Invalid key material type");
			// The current key is released before it is replaced; the new key is a clone made by
			// the source key's own provider, so the two instances do not share a key object.
			FProvider.ReleaseKey(ref FCryptoKey);
			FCryptoKey = (Source as TElECKeyMaterial).FCryptoKey.CryptoProvider.CloneKey((Source as TElECKeyMaterial).FCryptoKey);
			FSpecifiedCurve = (Source as TElECKeyMaterial).SpecifiedCurve;
			FImplicitCurve = (Source as TElECKeyMaterial).ImplicitCurve;
			// Provider and manager are taken from the source, so later releases on this instance
			// go through the source's provider.
			FProvider = (Source as TElECKeyMaterial).FProvider;
			FProviderManager = (Source as TElECKeyMaterial).FProviderManager;
			FPEMEncode = (Source as TElECKeyMaterial).FPEMEncode;
			FPEMAlgorithm = (Source as TElECKeyMaterial).FPEMAlgorithm;
			FPassphrase = (Source as TElECKeyMaterial).FPassphrase;
			FUseStandardFormat = (Source as TElECKeyMaterial).FUseStandardFormat;
			FSaveKeyParams = (Source as TElECKeyMaterial).FSaveKeyParams;
		}

		public override SBCustomCrypto.TElKeyMaterial Copy(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			TElECKeyMaterial self = this;


            TElPublicKeyCryptoFactory factory;
            bool isSecret;
			int len = 0;
            byte[] Buffer = null;
            byte[] secret_key = null;

            TElCPParameters Params = new TElCPParameters();
            SBCustomCrypto.TElKeyMaterial new_self;
			try
			{
                // The data is moved through exported buffers, so the copy can live in a different
                // provider from this one.
                isSecret = self.SecretKey;
                Params.Add(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
                int length = 0;
                // First pass fills length with the size needed; the buffer is then sized and the
                // export repeated to fill it.
                FCryptoKey.ExportPublic(ref Buffer, 0, ref length, Params);
                SBUtils.__Global.SetLength(ref Buffer, length);
                FCryptoKey.ExportPublic(ref Buffer, 0, ref length, Params);
                SBUtils.__Global.SetLength(ref Buffer, length);
				if (isSecret)
				{
                len = 0;
				FCryptoKey.ExportSecret(ref secret_key, 0, ref len, Params);
                    SBUtils.__Global.SetLength(ref secret_key, len);
                FCryptoKey.ExportSecret(ref secret_key, 0, ref len, Params);
                    SBUtils.__Global.SetLength(ref secret_key, len);
				}
                factory = new TElPublicKeyCryptoFactory(CryptoProvider);
                try {
					// The factory builds an instance for the same algorithm number. If the result
					// is not a TElPublicKeyMaterial, it is returned without any key data imported.
					new_self = factory.CreateKeyInstance(self.Algorithm);
					if (new_self is TElPublicKeyMaterial)
					{
					// The secret part is imported before the public part, both with the
					// standard-format parameter used for the export.
					if (isSecret)
						(new_self as TElPublicKeyMaterial).CryptoKey.ImportSecret(secret_key, 0, len, Params);
					(new_self as TElPublicKeyMaterial).CryptoKey.ImportPublic(Buffer, 0, length, Params);
					}
				}
                finally
                {
					// The factory and Params are freed in finally blocks, so they are released
					// even when an export or import throws.
					object factoryObj = factory;
                    SBUtils.__Global.FreeAndNil(ref factoryObj);
                    factory = (TElPublicKeyCryptoFactory)factoryObj;
				}
			}
            finally
            {
                object paramsObj = Params;
                SBUtils.__Global.FreeAndNil(ref paramsObj);
                Params = (TElCPParameters)paramsObj;
            }
            return new_self;
        }

		public override void MergeFrom(TElPublicKeyMaterial Key)
		{
			TElECKeyMaterial self = this;


			// Only material with the same algorithm number can be merged; otherwise an exception
			// reports the source's algorithm number.
			if (Key.Algorithm != self.Algorithm)
				throw new EElPublicKeyCryptoError("Invalid key material type: " + SBStrUtils.__Global.IntToStr(Key.Algorithm));
            bool isPublic = false, isSecret = false;
            TElCPParameters Params = new TElCPParameters();
			int PubLen = 0;
			int SecLen = 0;
            byte[] PubBuf = null;
			byte[] SecBuf = null;
			try
			{
                Params.Add(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				// Both the standard format and the EC parameter flag are requested so that
				// exported parts carry enough data to be imported into this key.
				Params.Add(SBCryptoProv.__Global.SB_KEYPROP_SAVE_EC_PK_PARAMS, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
                // in the source key there is a public part.
                // lets merge it with internal object if we don't have it. 
                if (Key.PublicKey && !(self.PublicKey))
				{
                    // Only parts this key lacks are taken from Key, using the same two-pass
                    // export; an existing public or secret part here is never overwritten.
                    PubLen = 0;
					Key.FCryptoKey.ExportPublic(ref PubBuf, 0, ref PubLen, Params);
                    SBUtils.__Global.SetLength(ref PubBuf, PubLen);
					Key.FCryptoKey.ExportPublic(ref PubBuf, 0, ref PubLen, Params);
                    SBUtils.__Global.SetLength(ref PubBuf, PubLen);
					isPublic = true;
				}
                // do the same with the secret part:
                // lets merge it with internal object if internal object does not have private part
                if (Key.SecretKey && !(self.SecretKey))
                {
                    SecLen = 0;
                    Key.FCryptoKey.ExportSecret(ref SecBuf, 0, ref SecLen, Params);
                    SBUtils.__Global.SetLength(ref SecBuf, SecLen);
                    Key.FCryptoKey.ExportSecret(ref SecBuf, 0, ref SecLen, Params);
                    SBUtils.__Global.SetLength(ref SecBuf, SecLen);
                    isSecret = true;
                }

				if (isSecret)
				{
					// When only the secret part comes from Key, this key's own public part is
					// exported first and imported again after ImportSecret, so the public data
					// present before the merge is applied after the secret import as well.
					if (!(isPublic))
					{
						PubLen = 0;
						FCryptoKey.ExportPublic(ref PubBuf, 0, ref PubLen, Params);
						SBUtils.__Global.SetLength(ref PubBuf, PubLen);
						FCryptoKey.ExportPublic(ref PubBuf, 0, ref PubLen, Params);
                    SBUtils.__Global.SetLength(ref PubBuf, PubLen);
						isPublic = true;
				}
					// Secret is imported before public in every path of this method.
					self.CryptoKey.ImportSecret(SecBuf, 0, SecLen, Params);
				}
				// import public part
				if (isPublic)
					self.CryptoKey.ImportPublic(PubBuf, 0, PubLen, Params);
			}
            finally
            {
                object paramsObj = Params;
                SBUtils.__Global.FreeAndNil(ref paramsObj);
                Params = (TElCPParameters)paramsObj;
            }
        }

        public virtual void Generate()
		{
			// Silently does nothing while busy, like the setters.
			if (FBusy)
				return;
			InternalGenerate(0);
		}

        public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			TElECKeyMaterial Self = this;



			// An ECDSA identifier carries no curve data; only its hash algorithm is taken.
			if (AlgorithmIdentifier is TElECDSAAlgorithmIdentifier)
				Self.HashAlgorithm = (AlgorithmIdentifier as TElECDSAAlgorithmIdentifier).HashAlgorithm;
			else if (AlgorithmIdentifier is TElECAlgorithmIdentifier)
			{
				TElECAlgorithmIdentifier id = AlgorithmIdentifier as TElECAlgorithmIdentifier;
                // Both flags are cleared before one is set again, so a previous load cannot leave
                // the two flags set together.
                Self.ImplicitCurve = false;
                Self.SpecifiedCurve = false;
				Self.HashAlgorithm = id.HashAlgorithm;
				if (id.ImplicitCurve)
                    Self.ImplicitCurve = true;
				else if (id.SpecifiedCurve)
				{
                    Self.SpecifiedCurve = true;
					// Explicit curve data is copied field by field; the field type is written
					// first because the P setter writes field type 24577 as well.
					Self.CompressPoints = id.CompressPoints;
					Self.HybridPoints = id.HybridPoints;
					Self.FieldType = id.FieldType;
					// 24577 takes the modulus P; 24578 takes M and K1 to K4; any other field type
					// throws before N, H, A, B, Base and Seed are copied.
					if (id.FieldType == 24577)
						Self.P = id.P;
					else if (id.FieldType == 24578)
					{
						Self.M = id.M;
						Self.K1 = id.K1;
						Self.K2 = id.K2;
						Self.K3 = id.K3;
						Self.K4 = id.K4;
					}
					else
						throw new EElPublicKeyCryptoError("Invalid key parameters");
					Self.N = id.N;
					Self.H = id.H;
					Self.A = id.A;
					Self.B = id.B;
					Self.Base = id.Base;
					Self.Seed = id.Seed;
				}
				else
					Self.CurveOID = id.Curve;
			}
			else if (AlgorithmIdentifier.Algorithm == 24)
				Self.CurveOID = (AlgorithmIdentifier as TElGOST3410AlgorithmIdentifier).PublicKeyParamSet;
			else
				throw new EElPublicKeyCryptoError("Invalid key parameters");
		}

		public override void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			TElECKeyMaterial Self = this;


			if (AlgorithmIdentifier is TElECDSAAlgorithmIdentifier)
			{
				// Only an identifier whose Algorithm is 16 receives a hash, chosen from the size
				// of N by RecommendedHashAlgorithm; other ECDSA identifiers are left unchanged.
				if (AlgorithmIdentifier.Algorithm == 16)
					(AlgorithmIdentifier as TElECDSAAlgorithmIdentifier).HashAlgorithm = Self.RecommendedHashAlgorithm;
			}
			else if (AlgorithmIdentifier is TElECAlgorithmIdentifier)
			{
				TElECAlgorithmIdentifier id = AlgorithmIdentifier as TElECAlgorithmIdentifier;
				id.CompressPoints = Self.CompressPoints;
				id.HybridPoints = Self.HybridPoints;
				id.FieldType = Self.FieldType;
				// The same two field types as in LoadParameters are accepted; the throw comes
				// after CompressPoints, HybridPoints and FieldType have already been written to
				// id.
				if (Self.FieldType == 24577)
					id.P = Self.P;
				else if (Self.FieldType == 24578)
				{
					id.M = Self.M;
					id.K1 = Self.K1;
					id.K2 = Self.K2;
					id.K3 = Self.K3;
					id.K4 = Self.K4;
				}
				else
					throw new EElPublicKeyCryptoError("Invalid key parameters");
				// The curve OID and every explicit parameter are written whatever the flags say;
				// the flags below decide which form the identifier reports.
				id.Curve = Self.CurveOID;
				id.Base = Self.Base;
				id.X = Self.X;
				id.Y = Self.Y;
				id.A = Self.A;
				id.B = Self.B;
				id.N = Self.N;
				id.H = Self.H;
				id.Seed = Self.Seed;
				// Implicit wins over specified when both are set; with neither set, both are
				// cleared on id.
				if (Self.ImplicitCurve)
				{
					id.ImplicitCurve = true;
                    id.SpecifiedCurve = false;
				}
				else if (Self.SpecifiedCurve)
				{
                    id.SpecifiedCurve = true;
					id.ImplicitCurve = false;
				}
                else
                {
                    id.ImplicitCurve = false;
                    id.SpecifiedCurve = false;
                }

                id.HashAlgorithm = Self.HashAlgorithm;
			}
			else
				throw new EElPublicKeyCryptoError("Invalid key parameters");
		}

		public override void LoadSecret(byte[] Buffer, int Index, int Size)
		{
			TElECKeyMaterial Self = this;


            byte[] DERBuffer = null;
            byte[] Buf = null;
            string header = null;
			int len;
			int k;
			// PEM input is decoded in two passes: the first call reports the DER length in len,
			// the buffer is sized, and the second call returns the status code in k.
			if (Self.IsPEM(Buffer, Index, Size))
			{
                len = 0;
				SBUtils.__Global.SetLength(ref Buf, Size);
				SBBufferUtils.__Global.SBMove(Buffer, Index, Buf, 0, Size);
				SBPEM.__Global.Decode(Buf, ref DERBuffer, FPassphrase, ref len, ref header);
				SBUtils.__Global.SetLength(ref DERBuffer, len);
				k = SBPEM.__Global.Decode(Buf, ref DERBuffer, FPassphrase, ref len, ref header);
				SBUtils.__Global.ReleaseArray(ref Buf, true);
				// Status 7426 is reported as a wrong passphrase; any other non-zero status is
				// reported as bad PEM data.
				if (k == 7426)
					throw new EElPublicKeyCryptoError("Invalid passphrase");
				else if (k != 0)
					throw new EElPublicKeyCryptoError("Invalid PEM data");
				// The input form is remembered, so a later SavePublic or SaveSecret writes PEM
				// only if the last load was PEM.
				FPEMEncode = true;
			}
			else
			{
				SBUtils.__Global.SetLength(ref DERBuffer, Size);
				SBBufferUtils.__Global.SBMove(Buffer, Index, DERBuffer, 0, Size);
				len = Size;
				FPEMEncode = false;
			}

			TElPKCS8PrivateKey pkey = new TElPKCS8PrivateKey();
			try
			{
                // The DER data is tried as a PKCS#8 container first; a status that is neither 0
                // nor 8964 falls through to the raw import below with the same DER buffer.
                k = pkey.LoadFromBuffer(DERBuffer, 0, len, FPassphrase);
				if (k == 0)
				{
					// Inside PKCS#8, only algorithm 21 is accepted; anything else throws.
					k = SBConstants.__Global.GetPKAlgorithmByOID(pkey.KeyAlgorithm);
					if (k != 21)
						throw new EElPublicKeyCryptoError("Unsupported algorithm: {0}");
					// DERBuffer is reused to hold the inner key bytes, and len changes to their
					// size.
					len = (pkey.KeyMaterial == null ? 0 :((System.Array)pkey.KeyMaterial).Length);
					SBUtils.__Global.SetLength(ref DERBuffer, len);
 					SBBufferUtils.__Global.SBMove(pkey.KeyMaterial, 0, DERBuffer, 0, len);

					int num = 0;
                    // The curve OID comes from the PKCS#8 algorithm parameters, and the curve
                    // number is then derived from that OID, so both curve properties are set on
                    // the key.
                    Self.CurveOID = SBASN1Tree.__Global.UnformatAttributeValue(pkey.KeyAlgorithmParams, out num);
                    Self.Curve = SBECCommon.__Global.GetCurveByOID(Self.CurveOID);

					// The inner key is imported without parameters, so FUseStandardFormat has no
					// effect on this path; the return below still runs the finally that frees
					// pkey.
					FCryptoKey.ImportSecret(DERBuffer, 0, len, null);
					FStoreFormat = TSBKeyStoreFormat.ksfPKCS8;
					return;
				}
				else if (k == 8964)
				{
					// Status 8964 from the container is reported as a wrong passphrase rather than
					// falling back to a raw import.
					throw new EElPublicKeyCryptoError("Invalid passphrase");
				}
			}
			finally
			{
				object pkeyObj = pkey;
				SBUtils.__Global.FreeAndNil(ref pkeyObj);
				pkey = (TElPKCS8PrivateKey)pkeyObj;
			}

			TElCPParameters Params = new TElCPParameters();
			try
			{
				// Non-PKCS#8 input goes straight to the provider, with the standard-format flag
				// only when FUseStandardFormat is true.
				if (FUseStandardFormat)
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				FCryptoKey.ImportSecret(DERBuffer, 0, len, Params);
			}
            finally
            {
                object paramsObj = Params;
                SBUtils.__Global.FreeAndNil(ref paramsObj);
                Params = (TElCPParameters)paramsObj;
            }
        }

        public override void LoadPublic(byte[] Buffer, int Index, int Size)
		{
			TElECKeyMaterial Self = this;


            byte[] Buf = null, DERBuffer = null;
            string header = null;
            int len;
			int k;
			// Public loading uses the same PEM handling and error codes as LoadSecret but makes no
			// PKCS#8 attempt.
			if (Self.IsPEM(Buffer, Index, Size))
			{
                len = 0;
				SBUtils.__Global.SetLength(ref Buf, Size);
				SBBufferUtils.__Global.SBMove(Buffer, Index, Buf, 0, Size);
                SBPEM.__Global.Decode(Buf, ref DERBuffer, FPassphrase, ref len, ref header);
				SBUtils.__Global.SetLength(ref DERBuffer, len);
				k = SBPEM.__Global.Decode(Buf, ref DERBuffer, FPassphrase, ref len, ref header);
				SBUtils.__Global.ReleaseArray(ref Buf, true);
				if (k == 7426)
					throw new EElPublicKeyCryptoError("Invalid passphrase");
				else if (k != 0)
					throw new EElPublicKeyCryptoError("Invalid PEM data");
				FPEMEncode = true;
			}
			else
			{
				SBUtils.__Global.SetLength(ref DERBuffer, Size);
				SBBufferUtils.__Global.SBMove(Buffer, Index, DERBuffer, 0, Size);
				len = Size;
				FPEMEncode = false;
			}

			TElCPParameters Params = new TElCPParameters();
			try
			{
				if (FUseStandardFormat)
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				FCryptoKey.ImportPublic(DERBuffer, 0, len, Params);
			}
            finally
            {
                object paramsObj = Params;
                SBUtils.__Global.FreeAndNil(ref paramsObj);
                Params = (TElCPParameters)paramsObj;
            }
        }

        public void ImportPublicKey(byte[] QX, int QXIndex, int QXSize, byte[] QY, int QYIndex, int QYSize)
		{
			TElECKeyMaterial Self = this;


			byte[] LQX = null, LQY = null;
            // The coordinates are copied into arrays of exactly QXSize and QYSize bytes, so only
            // the requested slices reach the key, and the temporary copies are released once set.
            SBUtils.__Global.SetLength(ref LQX, QXSize);
            SBUtils.__Global.SetLength(ref LQY, QYSize);
            SBBufferUtils.__Global.SBMove(QX, QXIndex, LQX, 0, QXSize);
            SBBufferUtils.__Global.SBMove(QY, QYIndex, LQY, 0, QYSize);

			Self.FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, LQX);
			Self.FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, LQY);
			SBUtils.__Global.ReleaseArrays(ref LQX, ref LQY);
		}

        public void ExportPublicKey(ref byte[] QX, int QXIndex, ref int QXSize, ref byte[] QY, int QYIndex, ref int QYSize)
		{
			TElECKeyMaterial Self = this;


            // Works as a size query: if either output size is too small, both sizes are set to the
            // lengths needed and nothing is copied; a caller can pass sizes of 0 to learn them
            // first.
            byte[] LQX = Self.FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
            byte[] LQY = Self.FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
                if ((LQX == null ? 0 : LQX.Length) > QXSize || (LQY == null ? 0 : LQY.Length) > QYSize)
				{
                QXSize = (LQX == null ? 0 :((System.Array)LQX).Length);
                QYSize = (LQY == null ? 0 :((System.Array)LQY).Length);
                    return;
                }
                else
				{
                    // When both fit, the sizes are set to the exact lengths before copying, so on
                    // return they tell how many bytes were written.
                    QXSize = (LQX == null ? 0 :((System.Array)LQX).Length);
                    QYSize = (LQY == null ? 0 :((System.Array)LQY).Length);
					SBBufferUtils.__Global.SBMove(LQX, 0, QX, QXIndex, QXSize);
					SBBufferUtils.__Global.SBMove(LQY, 0, QY, QYIndex, QYSize);
					SBUtils.__Global.ReleaseArrays(ref LQX, ref LQY);
			}
		}

		public override void SavePublic(ref byte[] Buffer, int Index, ref int Size)
		{
			TElCPParameters Params = new TElCPParameters();
			byte[] DERBuffer = null, PemBuf = null;
            try
            {
                if (FUseStandardFormat)
                    Params.Add(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
                if (FSaveKeyParams)
                    Params.Add(SBCryptoProv.__Global.SB_KEYPROP_SAVE_EC_PK_PARAMS, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);

                // Without PEM, the caller's buffer and size go straight to the provider export.
                if (!(FPEMEncode))
                    FCryptoKey.ExportPublic(ref Buffer, Index, ref Size, Params);
                else if (Size == 0)
                {
					// With PEM and Size 0, only an estimate is returned: the raw export length
					// times 4/3 plus 256 in integer arithmetic. For a 91-byte export this gives
					// 364/3 = 121, plus 256, so Size becomes 377.
					FCryptoKey.ExportPublic(ref Buffer, Index, ref Size, Params);
			Size = Size * 4 / 3 + 256;
                }
                else
                {
					int DERSize = 0;
					// The raw data is exported into a private buffer in two passes before PEM
					// encoding.
					FCryptoKey.ExportPublic(ref DERBuffer, 0, ref DERSize, Params);
					SBUtils.__Global.SetLength(ref DERBuffer, DERSize);
					FCryptoKey.ExportPublic(ref DERBuffer, 0, ref DERSize, Params);
					int numBeforeEncoding = 0;
					SBUtils.__Global.SetLength(ref DERBuffer, DERSize);
                    // This call runs with a size of 0 so that numBeforeEncoding receives the PEM
                    // length needed, which is checked against the caller's Size.
                    SBPEM.__Global.Encode(DERBuffer, ref PemBuf, ref numBeforeEncoding, "EC PUBLIC KEY", false, "");
					if (numBeforeEncoding <= Size)
					{
						// The PEM buffer is sized to the caller's Size; Encode then sets Size to
						// the bytes written, and that many are copied to Buffer at Index.
						SBUtils.__Global.SetLength(ref PemBuf, Size);
						if (!SBPEM.__Global.Encode(DERBuffer, ref PemBuf, ref Size, "EC PUBLIC KEY", false, ""))
							throw new EElPublicKeyCryptoError("PEM write error");
						SBBufferUtils.__Global.SBMove(PemBuf, 0, Buffer, Index, Size);
						SBUtils.__Global.ReleaseArray(ref PemBuf);
                }
                else
					{
						throw new EElPublicKeyCryptoError("Output buffer is too small");
                    }
				}
			}
			finally
			{
				object paramsObj = Params;
				SBUtils.__Global.FreeAndNil(ref paramsObj);
				Params = (TElCPParameters)paramsObj;
			}
        }

		public override void SaveSecret(ref byte[] Buffer, int Index, ref int Size)
		{
			TElCPParameters Params = new TElCPParameters();
            byte[] DERBuffer = null;
            byte[] PemBuf = null;
			try
			{
				if (FUseStandardFormat)
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
				if (FSaveKeyParams)
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_SAVE_EC_PK_PARAMS, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);

                if (!(FPEMEncode))
					FCryptoKey.ExportSecret(ref Buffer, Index, ref Size, Params);
                else
				{
                    int PEMAlg;
					// A null or empty passphrase always selects 28682, whatever FPEMAlgorithm
					// holds; only with a passphrase does the configured algorithm apply.
					if ((FPassphrase == null ? 0 :FPassphrase.Length) == 0)
						PEMAlg = 28682;
					else
                        PEMAlg = FPEMAlgorithm;

					if (Size == 0)
					{
						FCryptoKey.ExportSecret(ref Buffer, Index, ref Size, Params);
						// Same estimate as in SavePublic: Size becomes the raw export length times
						// 4/3 plus 256.
						Size = Size * 4 / 3 + 256;
					}
					else
					{
						int DERSize = 0;
						FCryptoKey.ExportSecret(ref DERBuffer, 0, ref DERSize, Params);
						SBUtils.__Global.SetLength(ref DERBuffer, DERSize);
						FCryptoKey.ExportSecret(ref DERBuffer, 0, ref DERSize, Params);
						int numBeforeEncoding = 0;
						SBUtils.__Global.SetLength(ref DERBuffer, DERSize);
						// First encode with a size of 0 learns the PEM length; the second encode,
						// below, writes into a buffer sized to the caller's Size and sets Size to
						// the bytes produced.
						SBPEM.__Global.EncodeEx(DERBuffer, ref PemBuf, ref numBeforeEncoding, "EC PRIVATE KEY", PEMAlg, FPassphrase);

                        if (numBeforeEncoding <= Size)
                        {
							SBUtils.__Global.SetLength(ref PemBuf, Size);
                            if (!(SBPEM.__Global.EncodeEx(DERBuffer, ref PemBuf, ref Size, "EC PRIVATE KEY", PEMAlg, FPassphrase)))
								throw new EElPublicKeyCryptoError("PEM write error");
							SBBufferUtils.__Global.SBMove(PemBuf, 0, Buffer, Index, Size);
							SBUtils.__Global.ReleaseArray(ref PemBuf);
						}
						else
                        {
							throw new EElPublicKeyCryptoError("Output buffer is too small");
						}
					}
				}
			}
			finally
			{
				object paramsObj = Params;
				SBUtils.__Global.FreeAndNil(ref paramsObj);
				Params = (TElCPParameters)paramsObj;
			}
		}

        public override SBCustomCrypto.TElKeyMaterial Clone()
		{
            // The new instance's own key is replaced by Assign with a clone of this one, along
            // with the flags, PEM options and passphrase.
            SBCustomCrypto.TElKeyMaterial result = new TElECKeyMaterial(FProvider);
			result.Assign(this);
			return result;
		}

		public override bool Equals(SBCustomCrypto.TElKeyMaterial Source, bool PublicOnly)
		{
			TElECKeyMaterial self = this;


            byte[] Buf1 = null, Buf2 = null;
			bool result = false;
			SBUtils.__Global.SetLength(ref Buf1, 0);
			SBUtils.__Global.SetLength(ref Buf2, 0);
			// A non-EC source compares unequal without throwing.
			if (!(Source is TElECKeyMaterial))
				return result;
			// One key having a public part and the other not is enough for inequality.
			if (self.CryptoKey.IsPublic != Source.CryptoKey.IsPublic)
				return result;
			// When both keys hold secrets and a full comparison is asked for, the decision is
			// passed to the provider key and the curve checks below are skipped.
			if ((self.CryptoKey.IsSecret && Source.CryptoKey.IsSecret) && !(PublicOnly))
			{
				result = self.CryptoKey.Equals(Source.CryptoKey, true, null);
				return result;
			}
			// If this key has a named curve OID, the two OIDs are compared; otherwise explicit
			// domain values are compared. The choice looks only at this key's OID, not at the
			// source's.
			if ((self.CurveOID != null) && ((System.Array)self.CurveOID).Length > 0)
				result = SBBufferUtils.__Global.CompareContent(self.CurveOID, (Source as TElECKeyMaterial).CurveOID);
			else
			{
				// For field type 24577 the modulus P is compared: lengths first, then contents
				// over this key's length, so a length mismatch fails before any bytes are
				// compared.
				result = self.FieldType == (Source as TElECKeyMaterial).FieldType;
				if (self.FieldType == 24577)
				{
                    Buf1 = (Source as TElECKeyMaterial).P;
                    Buf2 = self.P;
					result = result && ((Buf1 == null ? 0 :((System.Array)Buf1).Length) == (Buf2 == null ? 0 :((System.Array)Buf2).Length));
					result = result && (SBBufferUtils.__Global.CompareMem(Buf2, 0, Buf1, 0, (Buf2 == null ? 0 :((System.Array)Buf2).Length)));
				}
				else
				{
					// For any other field type M and K1 are compared; K2 to K4 are checked only
					// when this key's K2 is above 0.
					result = result & (self.M == (Source as TElECKeyMaterial).M);
					result = result & (self.K1 == (Source as TElECKeyMaterial).K1);
					if (self.K2 > 0)
					{
						result = result & (self.K2 == (Source as TElECKeyMaterial).K2);
						result = result & (self.K3 == (Source as TElECKeyMaterial).K3);
						result = result & (self.K4 == (Source as TElECKeyMaterial).K4);
					}
				}
                Buf1 = (Source as TElECKeyMaterial).A;
                Buf2 = self.A;
				result = result && ((Buf1 == null ? 0 :((System.Array)Buf1).Length) == (Buf2 == null ? 0 :((System.Array)Buf2).Length));
				result = result && (SBBufferUtils.__Global.CompareMem(Buf2, 0, Buf1, 0, (Buf2 == null ? 0 :((System.Array)Buf2).Length)));
                Buf1 = (Source as TElECKeyMaterial).B;
                Buf2 = self.B;
				result = result && ((Buf1 == null ? 0 :((System.Array)Buf1).Length) == (Buf2 == null ? 0 :((System.Array)Buf2).Length));
				result = result && (SBBufferUtils.__Global.CompareMem(Buf2, 0, Buf1, 0, (Buf2 == null ? 0 :((System.Array)Buf2).Length)));
                Buf1 = (Source as TElECKeyMaterial).N;
                Buf2 = self.N;
				result = result && ((Buf1 == null ? 0 :((System.Array)Buf1).Length) == (Buf2 == null ? 0 :((System.Array)Buf2).Length));
				result = result && (SBBufferUtils.__Global.CompareMem(Buf2, 0, Buf1, 0, (Buf2 == null ? 0 :((System.Array)Buf2).Length)));
                Buf1 = (Source as TElECKeyMaterial).X;
                Buf2 = self.X;
				result = result && ((Buf1 == null ? 0 :((System.Array)Buf1).Length) == (Buf2 == null ? 0 :((System.Array)Buf2).Length));
				result = result && (SBBufferUtils.__Global.CompareMem(Buf2, 0, Buf1, 0, (Buf2 == null ? 0 :((System.Array)Buf2).Length)));
                Buf1 = (Source as TElECKeyMaterial).Y;
                Buf2 = self.Y;
				result = result && ((Buf1 == null ? 0 :((System.Array)Buf1).Length) == (Buf2 == null ? 0 :((System.Array)Buf2).Length));
				result = result && (SBBufferUtils.__Global.CompareMem(Buf2, 0, Buf1, 0, (Buf2 == null ? 0 :((System.Array)Buf2).Length)));
                result = result && (self.H == (Source as TElECKeyMaterial).H);
            }
            // The public point coordinates are compared in every path that reaches here, whether
            // the curve was matched by OID or by explicit values.
            Buf1 = (Source as TElECKeyMaterial).QX;
            Buf2 = self.QX;
            result = result && ((Buf1 == null ? 0 :((System.Array)Buf1).Length) == (Buf2 == null ? 0 :((System.Array)Buf2).Length));
            result = result && (SBBufferUtils.__Global.CompareMem(Buf2, 0, Buf1, 0, (Buf2 == null ? 0 :((System.Array)Buf2).Length)));
            Buf1 = (Source as TElECKeyMaterial).QY;
            Buf2 = self.QY;
            result = result && ((Buf1 == null ? 0 :((System.Array)Buf1).Length) == (Buf2 == null ? 0 :((System.Array)Buf2).Length));
            result = result && (SBBufferUtils.__Global.CompareMem(Buf2, 0, Buf1, 0, (Buf2 == null ? 0 :((System.Array)Buf2).Length)));

            SBUtils.__Global.ReleaseArrays(ref Buf1, ref Buf2);
            return result;
		}

		public override bool Matches(SBCustomCrypto.TElKeyMaterial Source)
		{
			TElECKeyMaterial self = this;


			// Pairing checks are passed to the provider key with no extra parameters; non-EC
			// material never matches.
			if (Source is TElECKeyMaterial)
                return self.CryptoKey.Matches(Source.CryptoKey, null);
			else
				return false;
		}

        public override void ClearSecret()
		{
			// Both clear methods pass straight to the provider key; the flags and options held in
			// fields are kept.
			FCryptoKey.ClearSecret();
		}

        public override void ClearPublic()
		{
			FCryptoKey.ClearPublic();
		}

		public bool EncodePrivateKey(byte[] D, int DIndex, int DSize, byte[] Qx, int QxIndex, int QxSize, byte[] Qy, int QyIndex, int QySize, int Curve, ref byte[] OutBuffer,
			int OutIndex, ref int OutSize)
		{
            // Inputs are cloned from their slices before encoding, and the clones are released at
            // the end whether or not encoding succeeds.
            byte[] Buf1 = SBBufferUtils.__Global.CloneArray(D, DIndex, DSize);
			byte[] Buf2 = SBBufferUtils.__Global.CloneArray(Qx, QxIndex, QxSize);
			byte[] Buf3 = SBBufferUtils.__Global.CloneArray(Qy, QyIndex, QySize);
            byte[] Buf = null;
            // The work buffer gets the caller's OutSize; the encoder updates OutSize, and only on
            // success are that many bytes copied to OutBuffer at OutIndex.
            SBUtils.__Global.SetLength(ref Buf, OutSize);
            bool result;
            if (SBECDSA.__Global.EncodePrivateKey(Buf1, Buf2, Buf3, Curve, ref Buf, ref OutSize))
            {
                SBBufferUtils.__Global.SBMove(Buf, 0, OutBuffer, OutIndex, OutSize);
                result = true;
            }
			else
				result = false;
			SBUtils.__Global.ReleaseArrays(ref Buf1, ref Buf2, ref Buf3, true);
			return result;
		}

        public bool DecodePrivateKey(byte[] Blob, int BlobIndex, int BlobSize, ref byte[] D, int DIndex, ref int DSize, ref byte[] Qx, int QxIndex, ref int QxSize,
			ref byte[] Qy, int QyIndex, ref int QySize, ref int Curve)
		{
            byte[] Bbuf = null, Qxbuf = null, Qybuf = null;
			// Output work buffers get the caller's sizes; the decoder updates each size and the
			// curve, and the three parts are copied out only on success.
			byte[] Buf = SBBufferUtils.__Global.CloneArray(Blob, BlobIndex, BlobSize);
            SBUtils.__Global.SetLength(ref Bbuf, DSize);
            SBUtils.__Global.SetLength(ref Qxbuf, QxSize);
            SBUtils.__Global.SetLength(ref Qybuf, QySize);
            bool result;
            if (SBECDSA.__Global.DecodePrivateKey(Buf, ref Bbuf, ref DSize, ref Qxbuf, ref QxSize, ref Qybuf, ref QySize, ref Curve))
            {
                SBBufferUtils.__Global.SBMove(Bbuf, 0, D, DIndex, DSize);
                SBBufferUtils.__Global.SBMove(Qxbuf, 0, Qx, QxIndex, QxSize);
                SBBufferUtils.__Global.SBMove(Qybuf, 0, Qy, QyIndex, QySize);
                result = true;
            }
			else
				result = false;
			SBUtils.__Global.ReleaseArrays(ref Bbuf, ref Qybuf, ref Qxbuf, true);
			return result;
		}

		/// <summary>
		/// The properties below wrap the Get and Set methods above, so most values live on
		/// FCryptoKey and every write goes through the FBusy guard.
		/// </summary>
		public bool CompressPoints
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetCompressPoints();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetCompressPoints(value);
			}
		}

		public bool HybridPoints
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetHybridPoints();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetHybridPoints(value);
			}
		}

		public bool RawPoints
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetRawPoints();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetRawPoints(value);
			}
		}

		public int FieldType
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetFieldType();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetFieldType(value);
			}
		}

		/// <summary>
		/// Field, FieldBits and RecommendedHashAlgorithm are read-only; RecommendedHashAlgorithm is
		/// derived from N on each read.
		/// </summary>
		public int Field
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetField();
			}
		}

		public int FieldBits
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetFieldBits();
			}
		}

		public int M
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetM();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetM(value);
			}
		}

		public int K1
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetK1();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetK1(value);
			}
		}

		public int K2
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetK2();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetK2(value);
			}
		}

		public int K3
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetK3();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetK3(value);
			}
		}

		public int K4
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetK4();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetK4(value);
			}
		}

		public int HashAlgorithm
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetHashAlgorithm();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetHashAlgorithm(value);
			}
		}

		public int RecommendedHashAlgorithm
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetRecommendedHashAlgorithm();
			}
		}

		public byte[] D
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetD();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetD(value);
			}
		}

		public byte[] N
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetN();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetN(value);
			}
		}

		public int H
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetH();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetH(value);
			}
		}

		public byte[] A
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetA();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetA(value);
			}
		}

		public byte[] B
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetB();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetB(value);
			}
		}

		public byte[] X
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetX();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetX(value);
			}
		}

		public byte[] Y
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetY();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetY(value);
			}
		}

		public byte[] Q
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetQ();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetQ(value);
			}
		}

		public byte[] QX
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetQX();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetQX(value);
			}
		}

		public byte[] QY
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetQY();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetQY(value);
			}
		}

		public byte[] Base
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetBase();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetBase(value);
			}
		}

		public byte[] P
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetP();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetP(value);
			}
		}

		public int Curve
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetCurve();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetCurve(value);
			}
		}

		public byte[] CurveOID
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetCurveOID();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetCurveOID(value);
			}
		}

		/// <summary>
		/// SpecifiedCurve and ImplicitCurve set their fields directly, so unlike the key-property
		/// setters they are not blocked by FBusy.
		/// </summary>
		public bool SpecifiedCurve
		{
			get
			{
				return FSpecifiedCurve;
			}
			set
			{
				FSpecifiedCurve = value;
			}
		}

		public bool ImplicitCurve
		{
			get
			{
				return FImplicitCurve;
			}
			set
			{
				FImplicitCurve = value;
			}
		}

		public byte[] Seed
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetSeed();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetSeed(value);
			}
		}

		/// <summary>
		/// Passphrase, PEMAlgorithm, UseStandardFormat and SaveKeyParams read their fields
		/// directly, while writes pass through the FBusy check.
		/// </summary>
		public string Passphrase
		{
			get
			{
				return FPassphrase;
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetPassphrase(value);
			}
		}

		public bool StrictKeyValidation
		{
			get
			{
				TElECKeyMaterial Self = this;

				return Self.GetStrictKeyValidation();
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetStrictKeyValidation(value);
			}
		}

        public int PEMAlgorithm
        {
            get
			{
				return FPEMAlgorithm;
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetPEMAlgorithm(value);
			}
		}

		public bool UseStandardFormat
		{
			get
			{
				return FUseStandardFormat;
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetUseStandardFormat(value);
			}
		}

		public bool SaveKeyParams
		{
			get
			{
				return FSaveKeyParams;
			}
			set
			{
				TElECKeyMaterial Self = this;

				Self.SetSaveKeyParams(value);
			}
		}

		/// <summary>
		/// The metaclass lets callers create this type without naming it; a single shared instance
		/// is built by the static constructor.
		/// </summary>
		public override TElPublicKeyMaterial.MetaClass GetMetaClass() { return MetaClass.Instance; }
			public class MetaClass : TElPublicKeyMaterial.MetaClass {
			public static readonly MetaClass Instance;
			static MetaClass() { Instance = new MetaClass(); }
			protected internal MetaClass() : base() { }
			public override Type ActualType() { return typeof(TElECKeyMaterial); }
			/// <summary>
			/// Each factory method forwards to the constructor with the matching arguments; Create
			/// uses the default provider argument of null.
			/// </summary>
			public override object CreateWithProvider(TElCustomCryptoProvider Prov) { return new TElECKeyMaterial(Prov); }
			public override object CreateWithManager(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) { return new TElECKeyMaterial(Manager, Prov); }
			/// <summary>
			/// Wraps an existing key object; as in that constructor, the key is adopted rather than
			/// cloned.
			/// </summary>
			public object @new(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) { return new TElECKeyMaterial(Key, Prov); }
			public override object Create() { return new TElECKeyMaterial(); }
}

	} // class TElECKeyMaterial
}
