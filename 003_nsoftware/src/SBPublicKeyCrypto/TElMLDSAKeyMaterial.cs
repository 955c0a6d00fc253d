/*
 * Keeps all key data in one provider-created key object (FCryptoKey) and exposes its public key,
 * secret key, seed, algorithm OID, validation flag and secret-key format as key properties read
 * and written through that object. Keys load from and save to raw bytes, to an ASN.1 wrapper in
 * the SubjectPublicKeyInfo or PKCS#8 shape, or to PEM around either form. Loading always clears
 * ASN1Encode, so a save after a load emits raw bytes unless the caller sets the flag again. Saving
 * follows a size-query convention: passing Size 0 returns the needed length without writing. The
 * nested MetaClass singleton supplies factories and the parameter-set lookups.
 */
using System;

using SBCryptoProv;
using SBCryptoProvBuiltInPKI;
using SBCustomCrypto;
using SBAlgorithmIdentifier;
using SBASN1Tree;

namespace SBPublicKeyCrypto
{
	/// <summary>
	/// The MLDSA asymmetric public key and public key material implementation.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElMLDSAKeyMaterial : TElPublicKeyMaterial
	{
		/// <summary>
		/// Class-level factory whose single Instance lets generic code create this key material and
		/// reach its parameter-set lookups without holding an object.
		/// </summary>
		public new class MetaClass : TElPublicKeyMaterial.MetaClass
		{
			public new static readonly TElMLDSAKeyMaterial.MetaClass Instance;
			#region Constructors and destructors
			protected internal MetaClass()
				: base()
			{
			}


			/// <summary>
			/// Builds the singleton once, before any static member of MetaClass is first used.
			/// </summary>
			static MetaClass()
			{
				Instance = new TElMLDSAKeyMaterial.MetaClass();
			}
			#endregion

			public override System.Type ActualType()
			{
				return typeof(TElMLDSAKeyMaterial);
			}

			public override System.Object CreateWithProvider(SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElMLDSAKeyMaterial(Prov);
			}

			public override System.Object CreateWithManager(
				TElCustomCryptoProviderManager Manager,
				TElCustomCryptoProvider Prov)
			{
				return new TElMLDSAKeyMaterial(Manager, Prov);
			}

			/// <summary>
			/// Wraps an existing provider key rather than creating a new one; see the matching
			/// constructor for how a null provider is handled.
			/// </summary>
			public System.Object @new(
				TElCustomCryptoKey Key,
				TElCustomCryptoProvider Prov)
			{
				return new TElMLDSAKeyMaterial(Key, Prov);
			}

			public override System.Object Create()
			{
				return new TElMLDSAKeyMaterial();
			}

			public virtual int GetParamSetByKeyBits(int Bits)
			{
				return TElMLDSAKeyMaterial.ParamSetFromKeyBits(this, Bits);
			}

			public virtual int GetKeyBitsByParamSet(int ParamSet)
			{
				return TElMLDSAKeyMaterial.KeyBitsFromParamSet(this, ParamSet);
			}

			public virtual int GetDefHashAlgByParamSet(int ParamSet)
			{
				return TElMLDSAKeyMaterial.DefHashAlgFromParamSet(this, ParamSet);
			}
		}

		#region Fields
		/// <summary>
		/// Used only as the PEM passphrase when LoadSecret or LoadPublic decodes PEM input; saving
		/// never encrypts the PEM output.
		/// </summary>
		protected internal string FPassphrase;
		/// <summary>
		/// When true, SavePublic and SaveSecret wrap the exported bytes in an ASN.1 structure
		/// before any PEM step.
		/// </summary>
		protected internal bool FASN1Encode;
		#endregion

		#region Protected methods
		/// <summary>
		/// Only the bit count is passed; the other generation arguments are left null, so the
		/// provider decides everything else.
		/// </summary>
		protected internal override void InternalGenerate(int Bits)
		{
			FCryptoKey.Generate(Bits, null, null, null);
		}

		protected internal override bool GetValid()
		{
			bool result = FCryptoKey.IsValid;
			return result;
		}

		protected internal override int GetBits()
		{
			int result = FCryptoKey.Bits;
			return result;
		}

		protected internal byte[] GetPublicShare()
		{
			byte[] result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLDSA_PUBLIC_KEY, null);
			return result;
		}

		/// <summary>
		/// Each setter in this region returns without error while FBusy is set, so writes made
		/// during that time are silently dropped.
		/// </summary>
		protected internal void SetPublicShare(byte[] Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLDSA_PUBLIC_KEY, Value);
		}

		protected internal byte[] GetSecretShare()
		{
			byte[] result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLDSA_SECRET_KEY, null);
			return result;
		}

		protected internal void SetSecretShare(byte[] Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLDSA_SECRET_KEY, Value);
		}

		protected internal byte[] GetSeed()
		{
			byte[] result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLDSA_SEED, null);
			return result;
		}

		protected internal void SetSeed(byte[] Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLDSA_SEED, Value);
		}

		protected internal void SetPassphrase(string Value)
		{
			if (FBusy)
				return;
			FPassphrase = Value;
		}

		protected internal byte[] GetAlgorithmOID()
		{
			byte[] result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLDSA_ALGORITHM_OID, null);
			return result;
		}

		protected internal void SetAlgorithmOID(byte[] Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLDSA_ALGORITHM_OID, Value);
		}

		protected internal void SetASN1Encode(bool Value)
		{
			if (FBusy)
				return;
			FASN1Encode = Value;
		}

		protected internal void SetStrictKeyValidation(bool Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLDSA_STRICT_VALIDATION, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}

		/// <summary>
		/// An absent or unreadable property is read as false, the default passed to
		/// GetBoolFromBuffer.
		/// </summary>
		protected internal bool GetStrictKeyValidation()
		{
			bool result = SBCryptoProvUtils.__Global.GetBoolFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLDSA_STRICT_VALIDATION, null), false);
			return result;
		}

		/// <summary>
		/// The format is stored as an integer key property. A missing property falls back to 1, and
		/// any integer outside 0..3 also maps to mdskfSeed, so this getter never fails. For
		/// example, a stored 7 reads back as mdskfSeed.
		/// </summary>
		protected internal TSBMLDSASecretKeyFormat GetSecretKeyFormat()
		{
			int intValue = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLDSA_SECRET_KEY_FORMAT, null), 1);
			TSBMLDSASecretKeyFormat result;
			switch (intValue)
			{
				case 0:
					result = TSBMLDSASecretKeyFormat.mdskfPlain;
					break;
				case 1:
					result = TSBMLDSASecretKeyFormat.mdskfSeed;
					break;
				case 2:
					result = TSBMLDSASecretKeyFormat.mdskfExpandedKey;
					break;
				case 3:
					result = TSBMLDSASecretKeyFormat.mdskfBoth;
					break;
				default:
					result = TSBMLDSASecretKeyFormat.mdskfSeed;
					break;
			}

			return result;
		}

		/// <summary>
		/// This is the inverse of GetSecretKeyFormat. Unlike the getter, it throws for any enum
		/// value outside the four known ones.
		/// </summary>
		protected internal void SetSecretKeyFormat(TSBMLDSASecretKeyFormat Value)
		{
			if (FBusy)
				return;
			int intValue = 0;
			switch (Value)
			{
				case TSBMLDSASecretKeyFormat.mdskfPlain:
					intValue = 0;
					break;
				case TSBMLDSASecretKeyFormat.mdskfSeed:
					intValue = 1;
					break;
				case TSBMLDSASecretKeyFormat.mdskfExpandedKey:
					intValue = 2;
					break;
				case TSBMLDSASecretKeyFormat.mdskfBoth:
					intValue = 3;
					break;
				default:
					throw new EElCryptoKeyError("Invalid property value");
			}

			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLDSA_SECRET_KEY_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromInteger(intValue));
		}
		#endregion

		#region Construction and destruction
		/// <summary>
		/// Each constructor leaves the passphrase empty and both encoding flags off, so output is
		/// raw bytes until ASN1Encode or PEMEncode is set.
		/// </summary>
		public TElMLDSAKeyMaterial(TElCustomCryptoProvider Prov = null) : base(Prov)
		{
			FCryptoKey = FProvider.CreateKey(29708, 0, null);
			FPassphrase = "";
			FASN1Encode = false;
			FPEMEncode = false;
		}

		public TElMLDSAKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(Manager, Prov)
		{
			FCryptoKey = FProvider.CreateKey(29708, 0, null);
			FPassphrase = "";
			FASN1Encode = false;
			FPEMEncode = false;
		}

		/// <summary>
		/// Takes over the supplied key object instead of creating one. When Prov is null, the key's
		/// own provider is used, so later ReleaseKey and CloneKey calls go to the provider that
		/// owns the key.
		/// </summary>
		public TElMLDSAKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) : base()
		{
			if (Prov == null)
				Prov = Key.CryptoProvider;

			FCryptoKey = Key;
			FProvider = Prov;
			FPassphrase = "";
			FASN1Encode = false;
			FPEMEncode = false;
		}

		public override void Destroy()
		{
			base.Destroy();
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Releases this object's key through its current provider before replacing it with a clone
		/// made by the source key's provider. The provider, manager and both encoding flags are
		/// then copied. The passphrase keeps this object's value.
		/// </summary>
		public override void Assign(TElKeyMaterial Source)
		{
			if (!(Source is TElMLDSAKeyMaterial))
				throw new EElPublicKeyCryptoError("Invalid key material type");
			FProvider.ReleaseKey(ref FCryptoKey);
			FCryptoKey = ((TElMLDSAKeyMaterial)Source).FCryptoKey.CryptoProvider.CloneKey(((TElMLDSAKeyMaterial)Source).FCryptoKey);
			FProvider = ((TElMLDSAKeyMaterial)Source).FProvider;
			FProviderManager = ((TElMLDSAKeyMaterial)Source).FProviderManager;
			FPEMEncode = ((TElMLDSAKeyMaterial)Source).FPEMEncode;
			FASN1Encode = ((TElMLDSAKeyMaterial)Source).FASN1Encode;
		}

		/// <summary>
		/// Only an ML-DSA algorithm identifier is accepted; its OID is written into the key
		/// property through the AlgorithmOID setter.
		/// </summary>
		public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is TElMLDSAAlgorithmIdentifier)
			{
				AlgorithmOID = ((TElMLDSAAlgorithmIdentifier)AlgorithmIdentifier).AlgorithmOID;
			}
			else
			{
				throw new EElPublicKeyCryptoError("Invalid key parameters");
			}
		}

		public override void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is TElMLDSAAlgorithmIdentifier)
			{
				((TElMLDSAAlgorithmIdentifier)AlgorithmIdentifier).AlgorithmOID = AlgorithmOID;
			}
			else
			{
				throw new EElPublicKeyCryptoError("Invalid key parameters");
			}
		}

		/// <summary>
		/// Accepts PEM or binary input. After PEM is decoded, the bytes are checked for the PKCS#8
		/// shape: SEQUENCE { INTEGER, SEQUENCE { OID }, OCTET STRING }. On a match, the OCTET
		/// STRING content becomes the secret and the OID is stored. Any other shape is imported
		/// unchanged as a raw secret key.
		/// </summary>
		public override void LoadSecret(byte[] Buffer, int Index, int Size)
		{
			byte[] C = null;
			int I;
			byte[] B = null;
			string T = null;
			FASN1Encode = false;
			if (IsPEM(Buffer, Index, Size))
			{
				I = 0;
				SBUtils.__Global.SetLength(ref B, Size);
				SBBufferUtils.__Global.SBMove(Buffer, Index, B, 0, Size);
				// The first decode runs with an empty output buffer only to learn the decoded
				// length in I. Its result is ignored; the second call, into a buffer of that
				// length, is the one checked.
				SBPEM.__Global.Decode(B, ref C, FPassphrase, ref I, ref T);
				SBUtils.__Global.SetLength(ref C, I);
				int R = SBPEM.__Global.Decode(B, ref C, FPassphrase, ref I, ref T);
				SBUtils.__Global.ReleaseArray(ref B);
				if (R != 0)
				{
					throw new EElPublicKeyCryptoError("Invalid PEM data");
				}
			}
			else
			{
				SBUtils.__Global.SetLength(ref C, Size);
				SBBufferUtils.__Global.SBMove(Buffer, Index, C, 0, Size);
				I = Size;
			}

			TElASN1ConstrainedTag PKInfo = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (PKInfo.LoadFromBufferSingle(C, 0, I) != -1)
				{
					TElASN1ConstrainedTag OAS;
					if ((PKInfo.Count == 1) && (PKInfo.GetField(0).CheckType(48, true)))
					{
						OAS = (TElASN1ConstrainedTag)PKInfo.GetField(0);
					}
					else
					{
						OAS = null;
					}
					// Tag numbers follow ASN.1: 48 is SEQUENCE, 2 is INTEGER, 4 is OCTET STRING
					// and 6 is OBJECT IDENTIFIER. The version value itself is not checked.
					if ((OAS != null) && (OAS.Count == 3) &&
					    (OAS.GetField(0).CheckType(2, false)) &&
					    (OAS.GetField(1).CheckType(48, true)) &&
					    (OAS.GetField(2).CheckType(4, false)) &&
					    (((TElASN1ConstrainedTag)OAS.GetField(1)).Count == 1) &&
					    (((TElASN1ConstrainedTag)OAS.GetField(1)).GetField(0).CheckType(6, false)))
					{
						C = SBBufferUtils.__Global.CloneArray(((TElASN1SimpleTag)OAS.GetField(2)).Content);
						int L;
						if (C != null)
							L = C.Length;
						else
							L = 0;
						I = L;
						AlgorithmOID = SBBufferUtils.__Global.CloneArray(((TElASN1SimpleTag)((TElASN1ConstrainedTag)OAS.GetField(1)).GetField(0)).Content);
					}
				}
			}
			finally
			{
				object tempObj = PKInfo;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				PKInfo = (TElASN1ConstrainedTag)tempObj;
			}

			FCryptoKey.ImportSecret(C, 0, I, null);
		}

		/// <summary>
		/// Accepts PEM or binary input. ASN.1 parsing is tried only when the first byte is 48
		/// (SEQUENCE), and the data must match SEQUENCE { SEQUENCE { OID }, BIT STRING }. Otherwise
		/// the bytes are imported as a raw public key.
		/// </summary>
		public override void LoadPublic(byte[] Buffer, int Index, int Size)
		{
			byte[] B = null;
			int I;
			string T = null;
			int R;
			byte[] E = null;
			FASN1Encode = false;
			if (IsPEM(Buffer, Index, Size))
			{
				I = 0;
				SBUtils.__Global.SetLength(ref E, Size);
				SBBufferUtils.__Global.SBMove(Buffer, Index, E, 0, Size);
				SBPEM.__Global.Decode(E, ref B, FPassphrase, ref I, ref T);
				SBUtils.__Global.SetLength(ref B, I);
				R = SBPEM.__Global.Decode(E, ref B, FPassphrase, ref I, ref T);
				SBUtils.__Global.ReleaseArray(ref E);
				if (R != 0)
				{
					throw new EElPublicKeyCryptoError("Invalid PEM data");
				}
			}
			else
			{
				SBUtils.__Global.SetLength(ref B, Size);
				SBBufferUtils.__Global.SBMove(Buffer, Index, B, 0, Size);
				I = Size;
			}

			// A raw key whose first byte happens to be 48 is still tried as ASN.1; if the
			// structure does not match, B is kept and imported unchanged.
			if ((I > 0) && (B[0] == 48))
			{
				byte[] A;
				TElASN1ConstrainedTag Pk = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					if (Pk.LoadFromBufferSingle(B, 0, I) != -1)
					{
						if ((Pk.Count == 1) && (Pk.GetField(0).CheckType(48, true)) && (((TElASN1ConstrainedTag)Pk.GetField(0)).Count == 2) && (((TElASN1ConstrainedTag)Pk.GetField(0)).GetField(0).CheckType(48, true)) && (((TElASN1ConstrainedTag)Pk.GetField(0)).GetField(1).CheckType(3, false)) && (((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Pk.GetField(0)).GetField(0)).Count == 1) && (((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Pk.GetField(0)).GetField(0)).GetField(0).CheckType(6, false)))
						{
							A = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)Pk.GetField(0)).GetField(1)).Content;
							int L;
							if (A != null)
								L = A.Length;
							else
								L = 0;
							// The first byte of BIT STRING content is the unused-bits count, so it
							// is dropped. For example, 1313 content bytes yield a 1312-byte key.
							// Empty content imports an empty key.
							if (L > 0)
							{
								B = SBBufferUtils.__Global.CloneArray(A, 1, L - 1);
								if (B != null)
									I = B.Length;
								else
									I = 0;
							}
							else
							{
								B = SBUtils.__Global.EmptyArray();
								I = 0;
							}
							AlgorithmOID = SBBufferUtils.__Global.CloneArray(((TElASN1SimpleTag)((TElASN1ConstrainedTag)((TElASN1ConstrainedTag)Pk.GetField(0)).GetField(0)).GetField(0)).Content);
						}
					}
				}
				finally
				{
					object tempObj = Pk;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					Pk = (TElASN1ConstrainedTag)tempObj;
				}
			}

			FCryptoKey.ImportPublic(B, 0, I, null);
		}

		/// <summary>
		/// Exports the public key in two passes: a size query into an empty buffer, then a real
		/// export into a buffer of that size. The result is optionally wrapped as SEQUENCE {
		/// SEQUENCE { OID }, BIT STRING } and then optionally PEM-encoded.
		/// </summary>
		public override void SavePublic(ref byte[] Buffer, int Index, ref int Size)
		{
			int I;
			byte[] D = null;
			byte[] T = null;
			I = 0;
			FCryptoKey.ExportPublic(ref D, 0, ref I, null);
			SBUtils.__Global.SetLength(ref T, I);
			FCryptoKey.ExportPublic(ref T, 0, ref I, null);
			SBUtils.__Global.SetLength(ref T, I);
			if (FASN1Encode)
			{
				TElASN1ConstrainedTag pk = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					pk.TagId = 48;
					TElASN1SimpleTag Oid;
					TElASN1SimpleTag AlgId;
					TElASN1ConstrainedTag OAS = (TElASN1ConstrainedTag)pk.GetField(pk.AddField(true));
					OAS.TagId = 48;
					Oid = (TElASN1SimpleTag)OAS.GetField(OAS.AddField(false));
					Oid.TagId = 6;
					Oid.Content = SBBufferUtils.__Global.CloneArray(AlgorithmOID);
					AlgId = (TElASN1SimpleTag)pk.GetField(pk.AddField(false));
					AlgId.TagId = 3;
					// The leading 0 is the BIT STRING unused-bits count, which LoadPublic strips
					// again on import.
					AlgId.Content = SBBufferUtils.__Global.SBConcatArrays((byte)0, T);
					I = 0;
					// Same two-pass pattern: the first SaveToBuffer call only reports the encoded
					// length in I.
					pk.SaveToBuffer(ref D, ref I);
					SBUtils.__Global.SetLength(ref T, I);
					pk.SaveToBuffer(ref T, ref I);
					SBUtils.__Global.SetLength(ref T, I);
				}
				finally
				{
					object tempObj = pk;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					pk = (TElASN1ConstrainedTag)tempObj;
				}
			}

			if (FPEMEncode)
			{
				I = 0;
				// A size-only pass that puts the PEM length in I. The caller's Size decides what
				// follows: if it is large enough, the PEM is written; if it is 0, only the needed
				// length is returned; otherwise an error is thrown.
				SBPEM.__Global.Encode(T, ref D, ref I, "PUBLIC KEY", false, "");

				if (I <= Size)
				{
					// D is sized to the caller's capacity, not to I. Encode then lowers Size to
					// the bytes actually written before they are copied to Buffer at Index.
					SBUtils.__Global.SetLength(ref D, Size);
					if (!SBPEM.__Global.Encode(T, ref D, ref Size, "PUBLIC KEY", false, ""))
					{
						throw new EElPublicKeyCryptoError("PEM write error");
					}
					SBBufferUtils.__Global.SBMove(D, 0, Buffer, Index, Size);

					SBUtils.__Global.ReleaseArray(ref D);
				}
				else if (Size == 0)
				{
					Size = I;
				}
				else
				{
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}
			}
			else if (Size == 0)
			{
				int J;
				if (T != null)
					J = T.Length;
				else
					J = 0;
				Size = J;
			}
			else
			{
				int J;
				if (T != null)
					J = T.Length;
				else
					J = 0;
				// A buffer larger than needed is accepted, and Size is reduced to the bytes
				// written.
				if (Size < J)
				{
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}
				if (T != null)
					J = T.Length;
				else
					J = 0;
				Size = J;
				SBBufferUtils.__Global.SBMove(T, 0, Buffer, Index, Size);
			}
		}

		/// <summary>
		/// Mirrors SavePublic for the secret key. The ASN.1 wrapper is PKCS#8-shaped: SEQUENCE {
		/// INTEGER 0, SEQUENCE { OID }, OCTET STRING holding the exported secret }. The PEM label
		/// is "PRIVATE KEY", and the size rules match SavePublic.
		/// </summary>
		public override void SaveSecret(ref byte[] Buffer, int Index, ref int Size)
		{
			int I;
			byte[] D = null;
			byte[] T = null;
			I = 0;
			FCryptoKey.ExportSecret(ref D, 0, ref I, null);
			SBUtils.__Global.SetLength(ref T, I);
			FCryptoKey.ExportSecret(ref T, 0, ref I, null);
			SBUtils.__Global.SetLength(ref T, I);
			if (FASN1Encode)
			{
				TElASN1ConstrainedTag pPI = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					pPI.TagId = 48;
					TElASN1SimpleTag F;
					F = (TElASN1SimpleTag)pPI.GetField(pPI.AddField(false));
					F.TagId = 2;
					F.Content = SBBufferUtils.__Global.GetByteArrayFromByte(0);
					TElASN1SimpleTag Q;
					TElASN1ConstrainedTag oas = (TElASN1ConstrainedTag)pPI.GetField(pPI.AddField(true));
					oas.TagId = 48;
					Q = (TElASN1SimpleTag)oas.GetField(oas.AddField(false));
					Q.TagId = 6;
					Q.Content = SBBufferUtils.__Global.CloneArray(AlgorithmOID);
					F = (TElASN1SimpleTag)pPI.GetField(pPI.AddField(false));
					F.TagId = 4;
					// The OCTET STRING takes T itself. T is reassigned only by the following
					// SetLength and SaveToBuffer calls, after which it holds the full structure.
					F.Content = T;
					I = 0;
					pPI.SaveToBuffer(ref D, ref I);
					SBUtils.__Global.SetLength(ref T, I);
					pPI.SaveToBuffer(ref T, ref I);
					SBUtils.__Global.SetLength(ref T, I);
				}
				finally
				{
					object tempObj = pPI;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					pPI = (TElASN1ConstrainedTag)tempObj;
				}
			}

			if (FPEMEncode)
			{
				I = 0;
				SBPEM.__Global.Encode(T, ref D, ref I, "PRIVATE KEY", false, "");

				if (I <= Size)
				{
					SBUtils.__Global.SetLength(ref D, Size);
					if (!SBPEM.__Global.Encode(T, ref D, ref Size, "PRIVATE KEY", false, ""))
					{
						throw new EElPublicKeyCryptoError("PEM write error");
					}
					SBBufferUtils.__Global.SBMove(D, 0, Buffer, Index, Size);

					SBUtils.__Global.ReleaseArray(ref D);
				}
				else if (Size == 0)
				{
					Size = I;
				}
				else
				{
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}
			}
			else if (Size == 0)
			{
				int J;
				if (T != null)
					J = T.Length;
				else
					J = 0;
				Size = J;
			}
			else
			{
				int J;
				if (T != null)
					J = T.Length;
				else
					J = 0;
				if (Size < J)
				{
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}
				if (T != null)
					J = T.Length;
				else
					J = 0;
				Size = J;
				SBBufferUtils.__Global.SBMove(T, 0, Buffer, Index, Size);
			}
		}

		/// <summary>
		/// Creates a new object on the same provider and relies on Assign to clone the key, so the
		/// copy does not share this object's key object.
		/// </summary>
		public override TElKeyMaterial Clone()
		{
			TElKeyMaterial _obj = new TElMLDSAKeyMaterial(FProvider);
			_obj.Assign(this);
			TElKeyMaterial result = _obj;
			return result;
		}

		/// <summary>
		/// Objects of another type, or objects whose IsPublic flags differ, compare unequal. When
		/// both hold secret parts and PublicOnly is false, comparison is left to the provider key.
		/// In every other case, equality means public shares of the same length with the same
		/// bytes.
		/// </summary>
		public override bool Equals(TElKeyMaterial Source, bool PublicOnly)
		{
			byte[] B1 = null;
			byte[] B2 = null;
			bool R = false;
			SBUtils.__Global.SetLength(ref B1, 0);
			SBUtils.__Global.SetLength(ref B2, 0);
			if (!(Source is TElMLDSAKeyMaterial))
				return R;
			if (CryptoKey.IsPublic != Source.CryptoKey.IsPublic)
				return R;

			if ((CryptoKey.IsSecret && Source.CryptoKey.IsSecret) && (!PublicOnly))
			{
				R = CryptoKey.Equals(Source.CryptoKey, true, null);
				return R;
			}

			R = true;
			B1 = ((TElMLDSAKeyMaterial)Source).PublicShare;
			B2 = PublicShare;
			bool S;
			if (R)
			{
				int T;
				if (B1 != null)
					T = B1.Length;
				else
					T = 0;
				int U;
				if (B2 != null)
					U = B2.Length;
				else
					U = 0;
				S = T == U;
			}
			else
				S = false;
			int L;
			if (B2 != null)
				L = B2.Length;
			else
				L = 0;
			R = (S) && (SBBufferUtils.__Global.CompareMem(B2, 0, B1, 0, L));
			SBUtils.__Global.ReleaseArrays(ref B1, ref B2);
			return R;
		}

		/// <summary>
		/// Matching is left entirely to the provider key's Matches once the type check passes.
		/// </summary>
		public override bool Matches(TElKeyMaterial Source)
		{
			bool result = (Source is TElMLDSAKeyMaterial) && (CryptoKey.Matches(Source.CryptoKey, null));
			return result;
		}

		public override void ClearSecret()
		{
			FCryptoKey.ClearSecret();
		}

		public override void ClearPublic()
		{
			FCryptoKey.ClearPublic();
		}

		/// <summary>
		/// The static helpers pass the singleton MetaClass, so they return the same results as the
		/// MetaClass instance methods.
		/// </summary>
		public static int GetParamSetByKeyBits(int Bits)
		{
			return ParamSetFromKeyBits(TElMLDSAKeyMaterial.MetaClass.Instance, Bits);
		}

		public static int GetKeyBitsByParamSet(int ParamSet)
		{
			return KeyBitsFromParamSet(TElMLDSAKeyMaterial.MetaClass.Instance, ParamSet);
		}

		public static int GetDefHashAlgByParamSet(int ParamSet)
		{
			return DefHashAlgFromParamSet(TElMLDSAKeyMaterial.MetaClass.Instance, ParamSet);
		}

		/// <summary>
		/// Two bit sizes map to each parameter-set number; for example, both 15616 and 32256 give
		/// 65. Any other size gives 0.
		/// </summary>
		public static int ParamSetFromKeyBits(TElMLDSAKeyMaterial.MetaClass Meta, int Bits)
		{
			int result;
			switch (Bits)
			{
				case 10496:
				case 20480:
					result = 44;
					break;
				case 15616:
				case 32256:
					result = 65;
					break;
				case 20736:
				case 39168:
					result = 87;
					break;
				default:
					result = 0;
					break;
			}

			return result;
		}

		/// <summary>
		/// Only the first bit size of each pair in ParamSetFromKeyBits is returned: 65 gives 15616,
		/// never 32256. Any unknown set gives 0.
		/// </summary>
		public static int KeyBitsFromParamSet(TElMLDSAKeyMaterial.MetaClass Meta, int ParamSet)
		{
			int result;
			switch (ParamSet)
			{
				case 44:
					result = 10496;
					break;
				case 65:
					result = 15616;
					break;
				case 87:
					result = 20736;
					break;
				default:
					result = 0;
					break;
			}

			return result;
		}

		/// <summary>
		/// 65 and 87 share one hash algorithm constant. Any other value, including an unknown set,
		/// gets the same constant as 44.
		/// </summary>
		public static int DefHashAlgFromParamSet(TElMLDSAKeyMaterial.MetaClass Meta, int ParamSet)
		{
			int result;
			switch (ParamSet)
			{
				case 44:
					result = 28955;
					break;
				case 65:
					result = 28956;
					break;
				case 87:
					result = 28956;
					break;
				default:
					result = 28955;
					break;
			}

			return result;
		}
		#endregion

		#region Public properties
		public byte[] PublicShare
		{
			get
			{
				return this.GetPublicShare();
			}
			set
			{
				this.SetPublicShare(value);
			}
		}

		public byte[] SecretShare
		{
			get
			{
				return this.GetSecretShare();
			}
			set
			{
				this.SetSecretShare(value);
			}
		}

		public byte[] Seed
		{
			get
			{
				return this.GetSeed();
			}
			set
			{
				this.SetSeed(value);
			}
		}

		/// <summary>
		/// The getter reads the field directly, while the setter goes through SetPassphrase and so
		/// is ignored while FBusy is set.
		/// </summary>
		public string Passphrase
		{
			get
			{
				return FPassphrase;
			}
			set
			{
				this.SetPassphrase(value);
			}
		}

		public bool ASN1Encode
		{
			get
			{
				return FASN1Encode;
			}
			set
			{
				this.SetASN1Encode(value);
			}
		}

		public byte[] AlgorithmOID
		{
			get
			{
				return this.GetAlgorithmOID();
			}
			set
			{
				this.SetAlgorithmOID(value);
			}
		}

		public bool StrictKeyValidation
		{
			get
			{
				return this.GetStrictKeyValidation();
			}
			set
			{
				this.SetStrictKeyValidation(value);
			}
		}

		public TSBMLDSASecretKeyFormat SecretKeyFormat
		{
			get
			{
				return this.GetSecretKeyFormat();
			}
			set
			{
				this.SetSecretKeyFormat(value);
			}
		}
		#endregion

		/// <summary>
		/// Returns the shared singleton, so every instance reports the same MetaClass.
		/// </summary>
		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			return TElMLDSAKeyMaterial.MetaClass.Instance;
		}
	}
}
