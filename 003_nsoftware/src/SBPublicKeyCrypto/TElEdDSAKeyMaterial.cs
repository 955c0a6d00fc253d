/*
 * Wraps an EdDSA key held in a provider key object (FCryptoKey) and moves it between raw bytes,
 * DER structures and PEM text. The constructors create or adopt the provider key and set defaults,
 * and the property setters pass values through SetKeyProp or into fields; each setter does nothing
 * while FBusy is set. LoadSecret and LoadPublic strip PEM if present and unwrap an ASN.1 SEQUENCE
 * when the first byte is 0x30, taking FVariant from its OID, then import the remaining bytes.
 * SaveSecret and SavePublic go the other way: they export, wrap in ASN.1 when FASN1Encode is set,
 * PEM-encode when PEMEncode is set, and let Size 0 ask for the needed length. Both load methods
 * clear FASN1Encode, so a later save skips the ASN.1 wrapper unless the flag is set again.
 */
using System;
using SBUtils;
using SBConstants;
using SBAlgorithmIdentifier;
using SBMath;
using SBASN1;
using SBASN1Tree;
using SBCryptoProv;
using SBCustomCrypto;
using SBTypes;

namespace SBPublicKeyCrypto
{
	[PopulateAsyncMethods(true)]
	public partial class TElEdDSAKeyMaterial : TElPublicKeyMaterial
	{
		/// <summary>
		/// Selects Ed25519, Ed448 or their "ph" forms. It picks the OID written by the save methods
		/// and the default size in InternalGenerate. Loads, LoadParameters and the Variant property
		/// overwrite it.
		/// </summary>
		protected internal TSBEdDSAAlgorithmVariant FVariant;
		/// <summary>
		/// Used to decode PEM in both load methods and to encode PEM in SaveSecret. When it is
		/// empty, SaveSecret ignores FPEMAlgorithm and uses the fixed value 28682.
		/// </summary>
		protected internal string FPassphrase;
		/// <summary>
		/// Read only by SaveSecret, and only when FPassphrase is non-empty.
		/// </summary>
		protected internal int FPEMAlgorithm;
		/// <summary>
		/// When true, the save methods wrap the exported key in a DER structure before any PEM
		/// step. Both load methods reset it to false.
		/// </summary>
		protected internal bool FASN1Encode;
		
		protected internal override void InternalGenerate(int Bits)
		{
			// A Bits value of 0 means "choose from the variant": 256 for the Ed25519 forms and 456
			// for the Ed448 forms. A nonzero Bits is passed on unchanged, and a variant outside
			// the four cases leaves it at 0.
			if (Bits == 0) {
				switch (FVariant) {
					case TSBEdDSAAlgorithmVariant.edvEd25519:
					case TSBEdDSAAlgorithmVariant.edvEd25519ph:
						Bits = 256;
						break;
					case TSBEdDSAAlgorithmVariant.edvEd448: 
					case TSBEdDSAAlgorithmVariant.edvEd448ph:
						Bits = 456;
						break;
				}
			}
			FCryptoKey.Generate(Bits, null, null, null);
		}
		
		protected internal override Boolean GetValid()
		{
			var r = FCryptoKey.IsValid;
			return r;
		}
		
		protected internal override int GetBits()
		{
			var r = FCryptoKey.Bits;
			return r;
		}
		
		protected internal Byte[] GetPublicShare()
		{
 			var r = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY, null);
			return r;
		}
		
		protected internal void SetPublicShare(byte[] Value)
		{
			// While FBusy is set the new value is dropped without an error; the other guarded
			// setters below behave the same way.
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY, Value);
		}
		
		protected internal Byte[] GetSecretShare()
		{
			var r = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY, null);
			return r;
		}
		
		protected internal void SetSecretShare(byte[] Value)
		{
			if (FBusy)
				return;
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY, Value);
		}
		
		protected internal void SetPassphrase(string Value)
		{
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
			// The flag is stored as a key property in buffer form, so it lives in the provider key
			// rather than in this object.
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_STRICT_VALIDATION, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}
		
		protected internal bool GetStrictKeyValidation()
		{
			// Mirrors the setter by turning the stored property buffer back into a bool.
			var r = SBCryptoProvUtils.__Global.GetBoolFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_STRICT_VALIDATION, null), false);
			return r;
		}

		public TElEdDSAKeyMaterial(TElCustomCryptoProvider Prov = null) : base(Prov)
		{
			// Creates a fresh provider key from the fixed value 29707, as the next constructor
			// also does. Defaults are Ed25519, an empty passphrase, no ASN.1 or PEM wrapping, and
			// PEM algorithm 28675.
			FCryptoKey = FProvider.CreateKey(29707, 0, null);
			FPassphrase = "";
			FVariant = TSBEdDSAAlgorithmVariant.edvEd25519;
			FASN1Encode = false;
			FPEMEncode = false;
			FPEMAlgorithm = 28675;
		}

		public TElEdDSAKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(Manager, Prov)
		{
			FCryptoKey = FProvider.CreateKey(29707, 0, null);
			FPassphrase = "";
			FVariant = TSBEdDSAAlgorithmVariant.edvEd25519;
			FASN1Encode = false;
			FPEMEncode = false;
			FPEMAlgorithm = 28675;
		}

		/// <summary>
		/// Adopts an existing key object as it is, without cloning it. When Prov is null the key's
		/// own provider is used, so Key must then be non-null.
		/// </summary>
		public TElEdDSAKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) : base()
		{
			if (Prov == null)
				Prov = Key.CryptoProvider;
			
			FCryptoKey = Key;
			FProvider = Prov;
			FPassphrase = "";
			FVariant = TSBEdDSAAlgorithmVariant.edvEd25519;
			FASN1Encode = false;
			FPEMEncode = false;
			FPEMAlgorithm = 28675;
		}

		/// <summary>
		/// Adds nothing to the base teardown.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}

		public override void Assign(TElKeyMaterial Source)
		{
			// Throws for any other material type; a null Source also fails this check.
			if ((Source as TElEdDSAKeyMaterial) == null)
				throw new EElPublicKeyCryptoError("Invalid key material type");
			
			// Releases the current key before replacing it. The replacement is cloned by the
			// source key's own provider, so the two instances never share a key object.
			// FPassphrase is not among the copied fields, so the target keeps its own.
			FProvider.ReleaseKey(ref FCryptoKey);
			FCryptoKey = (Source as TElEdDSAKeyMaterial).FCryptoKey.CryptoProvider.CloneKey((Source as TElEdDSAKeyMaterial).FCryptoKey);
			FProvider = (Source as TElEdDSAKeyMaterial).FProvider;
			FProviderManager = (Source as TElEdDSAKeyMaterial).FProviderManager;
			FVariant = (Source as TElEdDSAKeyMaterial).FVariant;
			FPEMEncode = (Source as TElEdDSAKeyMaterial).FPEMEncode;
			FPEMAlgorithm = (Source as TElEdDSAKeyMaterial).FPEMAlgorithm;
			FASN1Encode = (Source as TElEdDSAKeyMaterial).FASN1Encode;
		}

		/// <summary>
		/// Reads only the variant. Any identifier that is not EdDSA throws.
		/// </summary>
		public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier as TElEdDSAAlgorithmIdentifier != null) 
				FVariant = (AlgorithmIdentifier as TElEdDSAAlgorithmIdentifier).Variant;
			else throw new EElPublicKeyCryptoError("Invalid key parameters");
		}

		public override void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier as TElEdDSAAlgorithmIdentifier != null) 
				(AlgorithmIdentifier as TElEdDSAAlgorithmIdentifier).Variant = FVariant;
			else throw new EElPublicKeyCryptoError("Invalid key parameters");
		}

		/// <summary>
		/// Accepts PEM, a DER private-key structure or raw secret bytes, and sets FVariant when a
		/// known OID is found.
		/// </summary>
		public override void LoadSecret(Byte[] Buffer, int Index, int Size)
		{
			Byte[] Content = null;
			int ContentSize = 0;
			string Header = null;
			int I = 0;
			Byte[] TempBuf = null;
			
			FASN1Encode = false;

			if (IsPEM(Buffer, Index, Size))
			{
				ContentSize = 0;
				SBUtils.__Global.SetLength(ref TempBuf, Size);
				SBBufferUtils.__Global.SBMove(Buffer, Index, TempBuf, 0, Size);
				// Decodes in two passes. The first call, with ContentSize 0, learns the length;
				// Content is then sized and decoded again, using FPassphrase. Only the second
				// call's result is checked, and a nonzero result throws.
				SBPEM.__Global.Decode(TempBuf, ref Content, FPassphrase, ref ContentSize, ref Header);
				SBUtils.__Global.SetLength(ref Content, ContentSize);
				I = SBPEM.__Global.Decode(TempBuf, ref Content, FPassphrase, ref ContentSize, ref Header);
				SBUtils.__Global.ReleaseArray(ref TempBuf);
				if ( I != 0 )
					throw new EElPublicKeyCryptoError("Invalid PEM data");
			}
			else
			{
				// Non-PEM input is copied whole as the candidate content.
				SBUtils.__Global.SetLength(ref Content, Size);
				SBBufferUtils.__Global.SBMove(Buffer, Index, Content, 0, Size);
				ContentSize = Size;
			}
			
			// 0x30 is the DER tag byte of a SEQUENCE. Any other first byte, or empty content, is
			// imported as raw key bytes.
			if (ContentSize > 0 && Content[0] == 0x30)
			{
				TElASN1ConstrainedTag PrKeyInfo = TElASN1ConstrainedTag.CreateInstance();
				try {
					// Requires a single SEQUENCE of exactly three fields: an INTEGER, a SEQUENCE
					// holding one OBJECT IDENTIFIER (tag 6), and an OCTET STRING. If the shape
					// differs, Content keeps the whole DER buffer and is imported as is.
					if (PrKeyInfo.LoadFromBufferSingle(Content, 0, ContentSize) != -1)
						if (PrKeyInfo.Count == 1 && PrKeyInfo.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true) && (PrKeyInfo.GetField(0) as TElASN1ConstrainedTag).Count == 3 && (PrKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(0).CheckType(SBASN1.__Global.SB_ASN1_INTEGER, false) && (PrKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(1).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true) && (PrKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(2).CheckType(SBASN1.__Global.SB_ASN1_OCTETSTRING, false) && ((PrKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag).Count == 1 && ((PrKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag).GetField(0).CheckType(6, false))
						{
							// The OCTET STRING's bytes become the key content. An OID that matches
							// none of the four constants leaves FVariant unchanged.
							Content = SBBufferUtils.__Global.CloneArray(((PrKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(2) as TElASN1SimpleTag).Content);
							ContentSize = Content != null ? Content.Length : 0;
							if (SBBufferUtils.__Global.CompareContent((((PrKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content, SBConstants.__Global.SB_OID_EDDSA_ED25519))
								FVariant = TSBEdDSAAlgorithmVariant.edvEd25519;
							else if (SBBufferUtils.__Global.CompareContent((((PrKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content, SBConstants.__Global.SB_OID_EDDSA_ED25519_PH))
								FVariant = TSBEdDSAAlgorithmVariant.edvEd25519ph;
							else if (SBBufferUtils.__Global.CompareContent((((PrKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content, SBConstants.__Global.SB_OID_EDDSA_ED448))
								FVariant = TSBEdDSAAlgorithmVariant.edvEd448;
							else if (SBBufferUtils.__Global.CompareContent((((PrKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content, SBConstants.__Global.SB_OID_EDDSA_ED448_PH))
								FVariant = TSBEdDSAAlgorithmVariant.edvEd448ph;
						}
				} finally {
					// FreeAndNil takes an object by ref, so the tag goes through a local object
					// variable and the nulled result is cast back.
					object Obj = PrKeyInfo;
					SBUtils.__Global.FreeAndNil(ref Obj);
					PrKeyInfo = (TElASN1ConstrainedTag) Obj;
				}
			}
			
			// Imports whatever bytes remain after unwrapping: the inner octets, the DER buffer, or
			// the raw input.
			FCryptoKey.ImportSecret(Content, 0, ContentSize, null);
		}
		
		/// <summary>
		/// Same flow as LoadSecret, but expects the public-key layout and calls ImportPublic.
		/// </summary>
		public override void LoadPublic(Byte[] Buffer, int Index, int Size)
		{
			Byte[] Content = null;
			int ContentSize = 0;
			string Header = null;
			int I = 0;
			Byte[] TempBuf = null;
			
			FASN1Encode = false;

			if (IsPEM(Buffer, Index, Size))
			{
				ContentSize = 0;
				SBUtils.__Global.SetLength(ref TempBuf, Size);
				SBBufferUtils.__Global.SBMove(Buffer, Index, TempBuf, 0, Size);
				SBPEM.__Global.Decode(TempBuf, ref Content, FPassphrase, ref ContentSize, ref Header);
				SBUtils.__Global.SetLength(ref Content, ContentSize);
				// Uses the same two-pass PEM decode as LoadSecret; only the second result decides
				// whether to throw.
				I = SBPEM.__Global.Decode(TempBuf, ref Content, FPassphrase, ref ContentSize, ref Header);
				SBUtils.__Global.ReleaseArray(ref TempBuf);
				if ( I != 0 )
					throw new EElPublicKeyCryptoError("Invalid PEM data");
			}
			else
			{
				SBUtils.__Global.SetLength(ref Content, Size);
				SBBufferUtils.__Global.SBMove(Buffer, Index, Content, 0, Size);
				ContentSize = Size;
			}
			
			if (ContentSize > 0 && Content[0] == 0x30)
			{
				TElASN1ConstrainedTag PubKeyInfo = TElASN1ConstrainedTag.CreateInstance();
				try {
					// Requires a single SEQUENCE of two fields: a SEQUENCE holding one OBJECT
					// IDENTIFIER (tag 6), then a BIT STRING (tag 3). Any other shape imports the
					// full buffer.
					if (PubKeyInfo.LoadFromBufferSingle(Content, 0, ContentSize) != -1 && PubKeyInfo.Count == 1 && PubKeyInfo.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true) && (PubKeyInfo.GetField(0) as TElASN1ConstrainedTag).Count == 2 && (PubKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(0).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true) && (PubKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(1).CheckType(3, false) && ((PubKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(0) as TElASN1ConstrainedTag).Count == 1 && ((PubKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(0) as TElASN1ConstrainedTag).GetField(0).CheckType(6, false))
					{
						Byte[] BitString = ((PubKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(1) as TElASN1SimpleTag).Content;
						// The first BIT STRING content byte is the unused-bits count and is
						// dropped. For example, 33 content bytes leave 32 key bytes.
						Content = SBBufferUtils.__Global.CloneArray(BitString, 1, (BitString != null ? BitString.Length : 0) - 1);
						ContentSize = Content != null ? Content.Length : 0;
						
						if (SBBufferUtils.__Global.CompareContent((((PubKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(0) as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content, SBConstants.__Global.SB_OID_EDDSA_ED25519))
							FVariant = TSBEdDSAAlgorithmVariant.edvEd25519;
						else if (SBBufferUtils.__Global.CompareContent((((PubKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(0) as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content, SBConstants.__Global.SB_OID_EDDSA_ED25519_PH))
							FVariant = TSBEdDSAAlgorithmVariant.edvEd25519ph;
						else if (SBBufferUtils.__Global.CompareContent((((PubKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(0) as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content, SBConstants.__Global.SB_OID_EDDSA_ED448))
							FVariant = TSBEdDSAAlgorithmVariant.edvEd448;
						else if (SBBufferUtils.__Global.CompareContent((((PubKeyInfo.GetField(0) as TElASN1ConstrainedTag).GetField(0) as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content, SBConstants.__Global.SB_OID_EDDSA_ED448_PH))
							FVariant = TSBEdDSAAlgorithmVariant.edvEd448ph;
					}
				} finally {
					object Obj = PubKeyInfo;
					SBUtils.__Global.FreeAndNil(ref Obj);
					PubKeyInfo = (TElASN1ConstrainedTag) Obj;
				}
			}
			// Imports the public bytes chosen above.
			FCryptoKey.ImportPublic(Content, 0, ContentSize, null);
		}

		/// <summary>
		/// Exports the public key as raw bytes, a DER structure, or PEM text with the "PUBLIC KEY"
		/// label.
		/// </summary>
		public override void SavePublic(ref byte[] Buffer, int Index, ref int Size)
		{
			int CSize = 0;
			Byte[] TempBuf = null, PubBuf = null;
			
			CSize = 0;
			// The first call, with CSize 0 and no buffer, only asks for the length. The second
			// call fills a buffer of that size, which is then trimmed to the final CSize.
			FCryptoKey.ExportPublic(ref TempBuf, 0, ref CSize, null);
			SBUtils.__Global.SetLength(ref PubBuf, CSize);
			FCryptoKey.ExportPublic(ref PubBuf, 0, ref CSize, null);
			SBUtils.__Global.SetLength(ref PubBuf, CSize);
			if (FASN1Encode)
			{
				// Convert to DER format
				TElASN1ConstrainedTag PubKeyInfo = TElASN1ConstrainedTag.CreateInstance();
				try {
					PubKeyInfo.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
					// Builds SEQUENCE { SEQUENCE { OID }, BIT STRING }. An unmatched variant falls
					// back to the Ed25519 OID, as SaveSecret does.
					TElASN1ConstrainedTag CTag = ((PubKeyInfo.GetField(PubKeyInfo.AddField(true))) as TElASN1ConstrainedTag);
					{
						CTag.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
						TElASN1SimpleTag STag = ((CTag.GetField(CTag.AddField(false))) as TElASN1SimpleTag);
						{
							STag.TagId = 6;
							if (FVariant == SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519)
								STag.Content = SBConstants.__Global.SB_OID_EDDSA_ED25519;
							else if (FVariant == SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519ph)
								STag.Content = SBConstants.__Global.SB_OID_EDDSA_ED25519_PH;
							else if (FVariant == SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448)
								STag.Content = SBConstants.__Global.SB_OID_EDDSA_ED448;
							else if (FVariant == SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448ph)
								STag.Content = SBConstants.__Global.SB_OID_EDDSA_ED448_PH;
							else
								STag.Content = SBConstants.__Global.SB_OID_EDDSA_ED25519;
						}
						STag = ((PubKeyInfo.GetField(PubKeyInfo.AddField(false))) as TElASN1SimpleTag);
						{
							STag.TagId = 3;
							// Prepends a 0 unused-bits byte, the reverse of the byte LoadPublic
							// drops.
							STag.Content = SBBufferUtils.__Global.SBConcatArrays(0, PubBuf);
						}
						CSize = 0;
						// Serializes in two passes (size query, then fill), and PubBuf is replaced
						// by the DER bytes.
						PubKeyInfo.SaveToBuffer(ref TempBuf, ref CSize);
						SBUtils.__Global.SetLength(ref PubBuf, CSize);
						PubKeyInfo.SaveToBuffer(ref PubBuf, ref CSize);
						SBUtils.__Global.SetLength(ref PubBuf, CSize);
					}
				} finally {
					object Obj = PubKeyInfo;
					SBUtils.__Global.FreeAndNil(ref Obj);
					PubKeyInfo = (TElASN1ConstrainedTag) Obj;
				}
			}

			if (PEMEncode)
			{
				CSize = 0;
				// This first encode, with CSize 0, only measures the PEM output.
				SBPEM.__Global.Encode(PubBuf, ref TempBuf, ref CSize, "PUBLIC KEY", false, "");
				// If the caller's Size is large enough, the PEM is encoded at that size, copied to
				// Buffer at Index, and Size is set to the real length. A Size of 0 only reports
				// the needed length. Any other short Size throws. For example, if the PEM needs
				// 120 bytes, Size 0 returns 120, and a second call with Size 120 writes the text.
				if (CSize <= Size)
				{
					SBUtils.__Global.SetLength(ref TempBuf, Size);
					if (!SBPEM.__Global.Encode(PubBuf, ref TempBuf, ref Size, "PUBLIC KEY", false, ""))
						throw new EElPublicKeyCryptoError("PEM write error");
					SBBufferUtils.__Global.SBMove(TempBuf, 0, Buffer, Index, Size);
					SBUtils.__Global.ReleaseArray(ref TempBuf);
				}
				else if (Size == 0)
				{
					Size = CSize;
				}
				else
				{
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}
			}
			else if (Size == 0)
			{
				// Without PEM, Size 0 is a length query and writes nothing to Buffer.
				Size = PubBuf != null ? PubBuf.Length : 0;
			}
			else if (Size < (PubBuf != null ? PubBuf.Length : 0))
			{
				throw new EElPublicKeyCryptoError("Output buffer is too small");
			}
			else
			{
				// Size is set to the exact key length even when the caller offered more room.
				Size = PubBuf != null ? PubBuf.Length : 0;
				SBBufferUtils.__Global.SBMove(PubBuf, 0, Buffer, Index, Size);
			}
		}

		/// <summary>
		/// Exports the secret key as raw bytes, a DER private-key structure, or PEM text with the
		/// "PRIVATE KEY" label.
		/// </summary>
		public override void SaveSecret(ref byte[] Buffer, int Index, ref int Size)
		{
			int CSize = 0, Alg = 0;
			TElASN1ConstrainedTag PrKeyInfo = null, Info = null;
			TElASN1SimpleTag Tag = null;
			Byte[] TempBuf = null, PrBuf = null;
			
			CSize = 0;
			// Uses the same two-pass export as SavePublic: query the length, fill, then trim.
			FCryptoKey.ExportSecret(ref TempBuf, 0, ref CSize, null);
			SBUtils.__Global.SetLength(ref PrBuf, CSize);
			FCryptoKey.ExportSecret(ref PrBuf, 0, ref CSize, null);
			SBUtils.__Global.SetLength(ref PrBuf, CSize);
			if (FASN1Encode)
			{
				// Convert to DER format
				PrKeyInfo = TElASN1ConstrainedTag.CreateInstance();
				try {
					// Builds SEQUENCE { INTEGER 0, SEQUENCE { OID }, OCTET STRING }, the
					// three-field shape LoadSecret checks for.
					PrKeyInfo.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
					Tag = ((PrKeyInfo.GetField(PrKeyInfo.AddField(false))) as TElASN1SimpleTag);
					{
						Tag.TagId = SBASN1.__Global.SB_ASN1_INTEGER;
						Tag.Content = SBBufferUtils.__Global.GetByteArrayFromByte(0);
					}
					Info = ((PrKeyInfo.GetField(PrKeyInfo.AddField(true))) as TElASN1ConstrainedTag);
					{
						Info.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
						Tag = ((Info.GetField(Info.AddField(false))) as TElASN1SimpleTag);
						{
							Tag.TagId = 6;
							if (FVariant == SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519)
								Tag.Content = SBConstants.__Global.SB_OID_EDDSA_ED25519;
							else if (FVariant == SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519ph)
								Tag.Content = SBConstants.__Global.SB_OID_EDDSA_ED25519_PH;
							else if (FVariant == SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448)
								Tag.Content = SBConstants.__Global.SB_OID_EDDSA_ED448;
							else if (FVariant == SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448ph)
								Tag.Content = SBConstants.__Global.SB_OID_EDDSA_ED448_PH;
							else
								Tag.Content = SBConstants.__Global.SB_OID_EDDSA_ED25519;
						}
						// This OCTET STRING is added to PrKeyInfo, not to Info, so it becomes the
						// third top-level field.
						Tag = ((PrKeyInfo.GetField(PrKeyInfo.AddField(false))) as TElASN1SimpleTag);
						{
							Tag.TagId = SBASN1.__Global.SB_ASN1_OCTETSTRING;
							Tag.Content = PrBuf;
						}
						CSize = 0;
						// Serializes in two passes, and PrBuf is replaced by the DER bytes.
						PrKeyInfo.SaveToBuffer(ref TempBuf, ref CSize);
						SBUtils.__Global.SetLength(ref PrBuf, CSize);
						PrKeyInfo.SaveToBuffer(ref PrBuf, ref CSize);
						SBUtils.__Global.SetLength(ref PrBuf, CSize);
					}
				} finally {
					object Obj = PrKeyInfo;
					SBUtils.__Global.FreeAndNil(ref Obj);
					PrKeyInfo = (TElASN1ConstrainedTag) Obj;
				}
			}

			if (PEMEncode)
			{
				// A null or empty passphrase chooses the fixed value 28682; otherwise
				// FPEMAlgorithm is passed with the passphrase to EncodeEx.
				Alg = (FPassphrase?.Length ?? 0) == 0 ? 28682 : FPEMAlgorithm;
				CSize = 0;
				SBPEM.__Global.EncodeEx(PrBuf, ref TempBuf, ref CSize, "PRIVATE KEY", Alg, FPassphrase);
				// Follows the same Size rules as SavePublic: encode when the output fits, report
				// the length when Size is 0, otherwise throw.
				if (CSize <= Size)
				{
					SBUtils.__Global.SetLength(ref TempBuf, Size);
					if (!SBPEM.__Global.EncodeEx(PrBuf, ref TempBuf, ref Size, "PRIVATE KEY", Alg, FPassphrase))
						throw new EElPublicKeyCryptoError("PEM write error");
					SBBufferUtils.__Global.SBMove(TempBuf, 0, Buffer, Index, Size);
					SBUtils.__Global.ReleaseArray(ref TempBuf);
				}
				else if (Size == 0)
				{
					Size = CSize;
				}
				else
				{
					throw new EElPublicKeyCryptoError("Output buffer is too small");
				}
			}
			else if (Size == 0)
			{
				// Without PEM, Size 0 reports the length and leaves Buffer untouched.
				Size = PrBuf != null ? PrBuf.Length : 0;
			}
			else if (Size < (PrBuf != null ? PrBuf.Length : 0))
			{
				throw new EElPublicKeyCryptoError("Output buffer is too small");
			}
			else
			{
				Size = PrBuf != null ? PrBuf.Length : 0;
				SBBufferUtils.__Global.SBMove(PrBuf, 0, Buffer, Index, Size);
			}
		}
		
		/// <summary>
		/// Builds a new instance on the same provider and lets Assign clone the key and settings.
		/// The passphrase is not copied, so the clone's passphrase is empty.
		/// </summary>
		public override TElKeyMaterial Clone()
		{
			TElKeyMaterial _temp0 = new TElEdDSAKeyMaterial(FProvider);
			_temp0.Assign(this);
			TElKeyMaterial Result = _temp0;
			return Result;
		}
		
		/// <summary>
		/// Returns false for other material types and when only one side holds a public part.
		/// </summary>
		public override bool Equals(TElKeyMaterial Source, bool PublicOnly)
		{
			Byte[] P1 = null, P2 = null;
			bool Result = false;
			
			SBUtils.__Global.SetLength(ref P1, 0);
			SBUtils.__Global.SetLength(ref P2, 0);
			
			if (!(Source is TElEdDSAKeyMaterial))
				return Result;
				
			if (CryptoKey.IsPublic != Source.CryptoKey.IsPublic)
				return Result;
				
			// When both sides hold a secret part and PublicOnly is false, the provider's own key
			// comparison decides the result.
			if (CryptoKey.IsSecret && Source.CryptoKey.IsSecret && !PublicOnly)
			{
				Result = CryptoKey.Equals(Source.CryptoKey, true, null);
				return Result;
			}

			Result = true;
			// Otherwise the public shares decide: they must have the same length and the same
			// bytes.
			P1 = (Source as TElEdDSAKeyMaterial).PublicShare;
			P2 = PublicShare;
			if (Result && ((P1 != null ? P1.Length : 0) == (P2 != null ? P2.Length : 0)))
			{
				Result = SBBufferUtils.__Global.CompareMem(P2, 0, P1, 0, P2 != null ? P2.Length : 0);
			}
			else
				Result = false;

			// Releases the temporary share arrays before returning.
			SBUtils.__Global.ReleaseArrays(ref P1, ref P2);
			return Result;
		}

		public override bool Matches(TElKeyMaterial Source)
		{
			if (!(Source is TElEdDSAKeyMaterial))
				return false;
			// Leaves the matching rule entirely to the provider key.
			return CryptoKey.Matches(Source.CryptoKey, null);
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
		/// Returns the public share of the key.
		///</summary>
		public Byte[] PublicShare
		{
			get { return GetPublicShare(); }
			set { SetPublicShare(value); }
		}
			
		/// <summary>
		/// Returns the secret share of the key.
		///</summary>
		public Byte[] SecretShare
		{
			get { return GetSecretShare(); }
			set { SetSecretShare(value); }
		}
			
		/// <summary>
		/// Determines the passphrase for the PEM encoding.
		///</summary>
		public string Passphrase
		{
			// Returns the field directly. The setter goes through SetPassphrase and its FBusy
			// guard.
			get { return FPassphrase; }
			set { SetPassphrase(value); }
		}
			
		/// <summary>
		/// Determines the encoding algorithm for PEM-encoded keys.
		///</summary>
		public int PEMAlgorithm
		{
			get { return FPEMAlgorithm; }
			set { SetPEMAlgorithm(value); }
		}
			
		/// <summary>
		/// Enables or disables encoding the key in ASN.1.
		///</summary>
		public bool ASN1Encode
		{
			get { return FASN1Encode; }
			set { SetASN1Encode(value); }
		}
		
		/// <summary>
		/// Enables strict key validation.
		///</summary>
		public bool StrictKeyValidation
		{
			// Reads and writes a property of the provider key, so the value follows the key
			// object, for example after Assign.
			get { return GetStrictKeyValidation(); }
			set { SetStrictKeyValidation(value); }
		}

		public TSBEdDSAAlgorithmVariant Variant
		{
			get { return FVariant; }
			// Unlike the other setters, this one writes the field without checking FBusy.
			set { FVariant = value; }
		}

		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			return TElEdDSAKeyMaterial.MetaClass.Instance;
		}

		/// <summary>
		/// A singleton factory for creating instances through the meta-class. Each Create method
		/// maps to one constructor, and Instance is built once in the static constructor.
		/// </summary>
		public new class MetaClass : TElPublicKeyMaterial.MetaClass
		{
			public static readonly MetaClass Instance;
			
			protected internal MetaClass() : base()
			{
				
			}
			
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			
			public override Type ActualType()
			{
				return typeof(TElEdDSAKeyMaterial);
			}
			
			public override Object CreateWithProvider(TElCustomCryptoProvider Prov)
			{
				return new TElEdDSAKeyMaterial(Prov);
			}
			
			public override Object CreateWithManager(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElEdDSAKeyMaterial(Manager, Prov);
			}
			
			/// <summary>
			/// Creates material around an existing key object, as the key-adopting constructor
			/// does.
			/// </summary>
			public Object @new(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
			{
				return new TElEdDSAKeyMaterial(Key, Prov);
			}

			public override Object Create()
			{
				// Calls the provider constructor with Prov null, so the provider comes from the
				// base constructor.
				return new TElEdDSAKeyMaterial();
			}
		}
	}
}
