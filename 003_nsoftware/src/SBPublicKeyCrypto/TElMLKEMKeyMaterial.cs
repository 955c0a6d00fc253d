/*
 * Wraps an ML-KEM key held by a provider key object (FCryptoKey) and exposes its public key,
 * secret key, seed, algorithm OID, strict-validation flag and secret-key format as key properties
 * read and written through that object. Loading takes raw bytes or PEM, unwraps an ASN.1 container
 * when the layout matches, records the OID found there, and imports the inner key bytes. Saving
 * exports the raw key, can wrap it in the same ASN.1 layout and then PEM, and follows a size-query
 * convention where Size 0 returns the needed length. Setters drop writes while FBusy is set. A
 * nested MetaClass singleton lets generic factory code create instances.
 */
using System;
using SBASN1Tree;
using SBCryptoProv;
using SBCryptoProvBuiltInPKI;
using SBAlgorithmIdentifier;
using SBCustomCrypto;
using SBTypes;
using SBUtils;

namespace SBPublicKeyCrypto
{
    #pragma warning disable 1591

    [PopulateAsyncMethods(true)]
    
    public partial class TElMLKEMKeyMaterial : TElPublicKeyMaterial
    {
        
        /// <summary>
        /// Handed to PEM decoding in LoadSecret and LoadPublic; it starts empty, and the PEM
        /// encoding in the save methods passes an empty string instead.
        /// </summary>
        protected internal string FPassphrase;

        /// <summary>
        /// When true, SavePublic and SaveSecret wrap the exported key in an ASN.1 structure before
        /// any PEM step. Both load methods reset it to false first, so loading wrapped input does
        /// not turn wrapping on for later saves.
        /// </summary>
        protected internal bool FASN1Encode;
  
        /// <summary>
        /// Bits is handed unchanged to the provider key, which does the generation.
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


        /// <summary>
        /// Reads the public key bytes straight from the provider key's property store each time, so
        /// the result reflects the current key state.
        /// </summary>
        protected internal byte[] GetPublicShare()
        {
            byte[] result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_PUBLIC_KEY, null);
            return result;
        }

        /// <summary>
        /// Like every setter here, this returns silently without an error while FBusy is set, so
        /// the value is simply not stored.
        /// </summary>
        protected internal void SetPublicShare(byte[] Value)
        {
            if (FBusy)
                return;
            FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_PUBLIC_KEY, Value);
        }
  
        protected internal byte[] GetSecretShare()
        {
            byte[] result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_SECRET_KEY, null);
            return result;
        }

        protected internal void SetSecretShare(byte[] Value)
        {
            if (FBusy)
                return;
            FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_SECRET_KEY, Value);
        }

        protected internal byte[] GetSeed()
        {
            byte[] result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_SEED, null);
            return result;
        }

        protected internal void SetSeed(byte[] Value)
        {
            if (FBusy)
                return;
            FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_SEED, Value);
        }

        protected internal void SetPassphrase(string Value)
        {
            if (FBusy)
                return;
            FPassphrase = Value;
        }

        protected internal byte[] GetAlgorithmOID()
        {
            byte[] result = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_ALGORITHM_OID, null);
            return result;
        }

        protected internal void SetAlgorithmOID(byte[] Value)
        {
            if (FBusy)
                return;
            FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_ALGORITHM_OID, Value);
        }

        protected internal void SetASN1Encode(bool Value)
        {
            if (FBusy)
                return;
            FASN1Encode = Value;
        }

        /// <summary>
        /// The bool is stored as a buffer in the provider key, so the key itself carries the
        /// setting.
        /// </summary>
        protected internal void SetStrictKeyValidation(bool Value)
        {
            if (FBusy)
                return;
            FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_STRICT_VALIDATION, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
        }

        /// <summary>
        /// False is passed as the default to the conversion, so a key that never had this property
        /// set reads as false.
        /// </summary>
        protected internal bool GetStrictKeyValidation()
        {
            bool result = SBCryptoProvUtils.__Global.GetBoolFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_STRICT_VALIDATION, null), false);
            return result;
        }

        /// <summary>
        /// The stored integer maps 0 to Plain, 1 to Seed, 2 to ExpandedKey and 3 to Both. Any other
        /// stored value also yields Seed, matching the default of 1 passed to the integer
        /// conversion; a stored 7, for example, reads back as mkskfSeed.
        /// </summary>
        protected internal TSBMLKEMSecretKeyFormat GetSecretKeyFormat()
        {
            int t = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_SECRET_KEY_FORMAT, null), 1);

            TSBMLKEMSecretKeyFormat result;
            switch (t)
            {
                case 0:
                    result = TSBMLKEMSecretKeyFormat.mkskfPlain;
                    break;
                case 1:
                    result = TSBMLKEMSecretKeyFormat.mkskfSeed;
                    break;
                case 2:
                    result = TSBMLKEMSecretKeyFormat.mkskfExpandedKey;
                    break;
                case 3:
                    result = TSBMLKEMSecretKeyFormat.mkskfBoth;
                    break;
                default:
                    result = TSBMLKEMSecretKeyFormat.mkskfSeed;
                    break;
            }
            
            return result;
        }

        /// <summary>
        /// Maps the enum to its ordinal. A value cast from an out-of-range integer throws
        /// EElCryptoKeyError before the key is touched, unless FBusy has already caused the call to
        /// return.
        /// </summary>
        protected internal void SetSecretKeyFormat(TSBMLKEMSecretKeyFormat Value)
        {
            if (FBusy)
                return;
            int V;
            switch ((int)(Value))
            {
                case 0:
                    V = 0;
                    break;
                case 1:
                    V = 1;
                    break;
                case 2:
                    V = 2;
                    break;
                case 3:
                    V = 3;
                    break;
                default:
                    throw new SBCryptoProv.EElCryptoKeyError("Invalid property value");
            }
            FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_MLKEM_SECRET_KEY_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromInteger(V));
        }

        /// <summary>
        /// Relies on the base constructor having set FProvider, from which the underlying key is
        /// created. The defaults are an empty passphrase and neither ASN.1 nor PEM output.
        /// </summary>
        public TElMLKEMKeyMaterial(TElCustomCryptoProvider Prov = null) : base(Prov)
        {
            FCryptoKey = FProvider.CreateKey(29709, 0, null);
            FPassphrase = "";
            FASN1Encode = false;
            FPEMEncode = false;
        }

        /// <summary>
        /// Same setup as the provider-only constructor, with the manager also handed to the base.
        /// </summary>
        public TElMLKEMKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(Manager, Prov)
        {
            FCryptoKey = FProvider.CreateKey(29709, 0, null);
            FPassphrase = "";
            FASN1Encode = false;
            FPEMEncode = false;
        }

        /// <summary>
        /// Wraps the given key object as it is, without cloning it. When Prov is null the key's own
        /// provider is used, so Key must not be null in that case.
        /// </summary>
        public TElMLKEMKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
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

        /// <summary>
        /// Accepts only ML-KEM material and throws otherwise. The current key is released through
        /// the current provider, then the source key is cloned by the source key's own provider, so
        /// both objects end up with separate keys. The provider, manager, PEM and ASN.1 flags are
        /// copied, and FPassphrase keeps its existing value.
        /// </summary>
        public override void Assign(TElKeyMaterial Source)
        {
            if (!(Source is TElMLKEMKeyMaterial))
                throw new EElPublicKeyCryptoError("Invalid key material type");
            FProvider.ReleaseKey(ref FCryptoKey);
            FCryptoKey = (Source as TElMLKEMKeyMaterial).FCryptoKey.CryptoProvider.CloneKey((Source as TElMLKEMKeyMaterial).FCryptoKey);
            FProvider = (Source as TElMLKEMKeyMaterial).FProvider;
            FProviderManager = (Source as TElMLKEMKeyMaterial).FProviderManager;
            FPEMEncode = (Source as TElMLKEMKeyMaterial).FPEMEncode;
            FASN1Encode = (Source as TElMLKEMKeyMaterial).FASN1Encode;
        }

        /// <summary>
        /// Goes through the AlgorithmOID property, so the OID lands in the provider key and is
        /// dropped while FBusy is set.
        /// </summary>
        public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
        {
            if (AlgorithmIdentifier is TElMLKEMAlgorithmIdentifier)
            {
                AlgorithmOID = (AlgorithmIdentifier as TElMLKEMAlgorithmIdentifier).AlgorithmOID;
            }
            else
                throw new EElPublicKeyCryptoError("Invalid key parameters");
        }

        /// <summary>
        /// Mirror of LoadParameters: copies the key's OID into the identifier and rejects any other
        /// identifier type.
        /// </summary>
        public override void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
        {
            if (AlgorithmIdentifier is TElMLKEMAlgorithmIdentifier)
            {
                (AlgorithmIdentifier as TElMLKEMAlgorithmIdentifier).AlgorithmOID = AlgorithmOID;
            }
            else
                throw new EElPublicKeyCryptoError("Invalid key parameters");
        }

        /// <summary>
        /// Gets plain bytes (PEM-decoded if needed), strips an optional ASN.1 wrapper of the form
        /// SEQUENCE { INTEGER, SEQUENCE { OID }, OCTET STRING }, and imports what remains as the
        /// secret key.
        /// </summary>
        public override void LoadSecret(byte[] Buffer, int Index, int Size)
        {
            byte[] data = null;
            int DataSize;
            byte[] Encoded = null;
            string Header = null;

            // Reset before parsing, whatever the input turns out to be.
            FASN1Encode = false;

            if (IsPEM(Buffer, Index, Size))
            {
                DataSize = 0;
                SBUtils.__Global.SetLength(ref Encoded, Size);
                SBBufferUtils.__Global.SBMove(Buffer, Index, Encoded, 0, Size);
                // The first decode runs with DataSize 0 to learn the decoded length. The buffer is
                // then sized and the second decode fills it.
                SBPEM.__Global.Decode(Encoded, ref data, FPassphrase, ref DataSize, ref Header);
                SBUtils.__Global.SetLength(ref data, DataSize);
                int PEMDecoded = SBPEM.__Global.Decode(Encoded, ref data, FPassphrase, ref DataSize, ref Header);
                SBUtils.__Global.ReleaseArray(ref Encoded);
                // A nonzero result from the second decode means the PEM could not be decoded, for
                // example because of a wrong passphrase or bad armour.
                if (PEMDecoded != 0)
                    throw new EElPublicKeyCryptoError("Invalid PEM data");
            }
            else
            {
                // Non-PEM input is copied so that the slice Buffer[Index..Index+Size) becomes a
                // standalone array.
                SBUtils.__Global.SetLength(ref data, Size);
                SBBufferUtils.__Global.SBMove(Buffer, Index, data, 0, Size);
                DataSize = Size;
            }

            TElASN1ConstrainedTag PKI = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (PKI.LoadFromBufferSingle(data, 0, DataSize) != -1)
                {
                    TElASN1ConstrainedTag SuitableTag;
                    // The parsed data must be exactly one constructed SEQUENCE (0x30) to be
                    // treated as a wrapper.
                    if ((PKI.Count == 1) && (PKI.GetField(0).CheckType((byte)(0x30), true)))
                        SuitableTag = TElASN1CustomTag.op_Implicit(PKI.GetField(0));
                    else
                        SuitableTag = null;
                    // The wrapper needs exactly three fields: INTEGER (0x02), a SEQUENCE holding a
                    // single OID (0x06), and an OCTET STRING (0x04). The INTEGER's value is not
                    // checked. If anything differs, data is left untouched and the whole input is
                    // imported as a raw secret key.
                    if ((SuitableTag != null) && (SuitableTag.Count == 3) && (SuitableTag.GetField(0).CheckType((byte)(0x02), false)) && (SuitableTag.GetField(1).CheckType((byte)(0x30), true)) && (SuitableTag.GetField(2).CheckType((byte)(0x04), false)) &&
                        (TElASN1CustomTag.op_Implicit(SuitableTag.GetField(1)).Count == 1) && (TElASN1CustomTag.op_Implicit(SuitableTag.GetField(1)).GetField(0).CheckType((byte)(0x06), false))
                        )
                    {
                        // The OCTET STRING content becomes the key bytes, and DataSize follows the
                        // new array.
                        data = SBBufferUtils.__Global.CloneArray(TElASN1CustomTag.op_Implicit(SuitableTag.GetField(2)).Content);
                        DataSize = (data != null) ? data.Length : 0;
                        // Stores the wrapper's OID on the key through the AlgorithmOID property.
                        AlgorithmOID = SBBufferUtils.__Global.CloneArray(TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(SuitableTag.GetField(1)).GetField(0)).Content);
                    }
                }
            }
            finally
            {
                // Frees the ASN.1 tree on every path, including when parsing throws.
                object tempObject = PKI;
                SBUtils.__Global.FreeAndNil(ref tempObject);
                PKI = (TElASN1ConstrainedTag)(tempObject);
            }

            // Imports whatever data holds after the steps above: unwrapped content, or the full
            // decoded or raw input.
            FCryptoKey.ImportSecret(data, 0, DataSize, null);
        }

        /// <summary>
        /// Like LoadSecret, except the optional wrapper is SEQUENCE { SEQUENCE { OID }, BIT STRING
        /// }, and the key bytes are the BIT STRING content minus its first byte.
        /// </summary>
        public override void LoadPublic(byte[] Buffer, int Index, int Size)
        {
            byte[] data = null;
            int DataSize;
            string Header = null;
            int Decoded;
            byte[] Encoded = null;

            FASN1Encode = false;

            // PEM handling is the same two-pass decode as in LoadSecret.
            if (IsPEM(Buffer, Index, Size))
            {
                DataSize = 0;
                SBUtils.__Global.SetLength(ref Encoded, Size);
                SBBufferUtils.__Global.SBMove(Buffer, Index, Encoded, 0, Size);
                SBPEM.__Global.Decode(Encoded, ref data, FPassphrase, ref DataSize, ref Header);
                SBUtils.__Global.SetLength(ref data, DataSize);
                Decoded = SBPEM.__Global.Decode(Encoded, ref data, FPassphrase, ref DataSize, ref Header);
                SBUtils.__Global.ReleaseArray(ref Encoded);
                if (Decoded != 0)
                    throw new EElPublicKeyCryptoError("Invalid PEM data");
            }
            else
            {
                SBUtils.__Global.SetLength(ref data, Size);
                SBBufferUtils.__Global.SBMove(Buffer, Index, data, 0, Size);
                DataSize = Size;
            }

            // An ASN.1 parse is tried only when the first byte is 0x30. Any other input goes to
            // ImportPublic unchanged.
            if ((DataSize > 0) && (data[0] == 0x30))
            {
                byte[] KeyData;

                TElASN1ConstrainedTag PKI = TElASN1ConstrainedTag.CreateInstance();
                try
                {
                    if (PKI.LoadFromBufferSingle(data, 0, DataSize) != -1)
                    {
                        // Requires one SEQUENCE holding exactly two fields: a SEQUENCE with a
                        // single OID, then a BIT STRING (0x03). A mismatch leaves data as the raw
                        // input.
                        if ((PKI.Count == 1) && (PKI.GetField(0).CheckType((byte)(0x30), true)) &&
                            (TElASN1CustomTag.op_Implicit(PKI.GetField(0)).Count == 2) && (TElASN1CustomTag.op_Implicit(PKI.GetField(0)).GetField(0).CheckType((byte)(0x30), true)) &&
                            (TElASN1CustomTag.op_Implicit(PKI.GetField(0)).GetField(1).CheckType((byte)(0x03), false)) &&
                            (TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(PKI.GetField(0)).GetField(0)).Count == 1) && (TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(PKI.GetField(0)).GetField(0)).GetField(0).CheckType((byte)(0x06), false))
                            )
                        {
                            KeyData = TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(PKI.GetField(0)).GetField(1)).Content;
                            if ((KeyData != null ? KeyData.Length : 0) > 0)
                            {
                                // Drops the leading byte of the BIT STRING content, which is where
                                // SavePublic puts the unused-bits count. A 5-byte content, for
                                // example, yields 4 key bytes.
                                data = SBBufferUtils.__Global.CloneArray(KeyData, 1, (KeyData != null ? KeyData.Length : 0) - 1);
                                DataSize = (data != null) ? data.Length : 0;
                            }
                            else
                            {
                                // An empty BIT STRING gives an empty key buffer rather than a
                                // negative-length copy.
                                data = SBUtils.__Global.EmptyArray();
                                DataSize = 0;
                            }
                            // Stores the OID from the inner SEQUENCE on the key, as LoadSecret
                            // does.
                            AlgorithmOID = SBBufferUtils.__Global.CloneArray(TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(TElASN1CustomTag.op_Implicit(PKI.GetField(0)).GetField(0)).GetField(0)).Content);
                        }
                    }
                }
                finally
                {
                    object tempObject = PKI;
                    SBUtils.__Global.FreeAndNil(ref tempObject);
                    PKI = (TElASN1ConstrainedTag)(tempObject);
                }
            }

            FCryptoKey.ImportPublic(data, 0, DataSize, null);
        }

        /// <summary>
        /// Exports the public key, optionally wraps it in ASN.1 and then PEM, and copies the result
        /// into Buffer at Index under the Size convention described below.
        /// </summary>
        public override void SavePublic(ref byte[] Buffer, int Index, ref int Size)
        {
            int GenSz;
            byte[] Encoded = null;
            byte[] GenBuf = null;
            GenSz = 0;
            // The first export, with a null buffer and size 0, only reports the needed length in
            // GenSz. The second fills GenBuf, which is then trimmed to the length actually
            // written.
            FCryptoKey.ExportPublic(ref Encoded, 0, ref GenSz, null);
            SBUtils.__Global.SetLength(ref GenBuf, GenSz);
            FCryptoKey.ExportPublic(ref GenBuf, 0, ref GenSz, null);
            SBUtils.__Global.SetLength(ref GenBuf, GenSz);

            // Builds SEQUENCE { SEQUENCE { OID }, BIT STRING }, the same layout LoadPublic
            // unwraps, so a save followed by a load gives back the key and OID.
            if (FASN1Encode)
            {
                TElASN1ConstrainedTag PKI = TElASN1ConstrainedTag.CreateInstance();
                try
                {
                    PKI.TagId = (byte)(0x30);

                    TElASN1ConstrainedTag AID = TElASN1CustomTag.op_Implicit(PKI.GetField(PKI.AddField(true)));
                    AID.TagId = (byte)(0x30);
                    TElASN1SimpleTag Element = TElASN1CustomTag.op_Implicit(AID.GetField(AID.AddField(false)));
                    Element.TagId = (byte)(0x06);
                    Element.Content = SBBufferUtils.__Global.CloneArray(AlgorithmOID);

                    Element = TElASN1CustomTag.op_Implicit(PKI.GetField(PKI.AddField(false)));
                    Element.TagId = (byte)(0x03);
                    // The 0 byte is the BIT STRING's unused-bits count. LoadPublic strips it off
                    // again.
                    Element.Content = SBBufferUtils.__Global.SBConcatArrays((byte)0, GenBuf);

                    // Two-pass save, as with the export: measure the encoding with size 0, then
                    // size GenBuf and write it, so GenBuf now holds the DER bytes instead of the
                    // bare key.
                    GenSz = 0;
                    PKI.SaveToBuffer(ref Encoded, ref GenSz);
                    SBUtils.__Global.SetLength(ref GenBuf, GenSz);
                    PKI.SaveToBuffer(ref GenBuf, ref GenSz);
                    SBUtils.__Global.SetLength(ref GenBuf, GenSz);
                }
                finally
                {
                    object tempObject2 = PKI;
                    SBUtils.__Global.FreeAndNil(ref tempObject2);
                    PKI = (TElASN1ConstrainedTag)(tempObject2);
                }
            }

            // The first Encode measures the PEM length into GenSz. If it fits in Size, the text is
            // encoded, Size becomes the actual length, and the bytes are copied to Buffer at
            // Index. Otherwise Size 0 is a length query answered with GenSz, and any other
            // too-small Size throws.
            if (FPEMEncode)
            {
                GenSz = 0;
                SBPEM.__Global.Encode(GenBuf, ref Encoded, ref GenSz, "PUBLIC KEY", false, "");
                if (GenSz <= Size)
                {
                    SBUtils.__Global.SetLength(ref Encoded, Size);
                    if (!SBPEM.__Global.Encode(GenBuf, ref Encoded, ref Size, "PUBLIC KEY", false, ""))
                        throw new EElPublicKeyCryptoError("PEM write error");
                    SBBufferUtils.__Global.SBMove(Encoded, 0, Buffer, Index, Size);
                    SBUtils.__Global.ReleaseArray(ref Encoded);
                }
                else
                {
                    if (Size == 0)
                        Size = GenSz;
                    else
                        throw new EElPublicKeyCryptoError("Output buffer is too small");
                }
            }
            else
            {
                // Without PEM: Size 0 only reports the length. A smaller Size throws. Otherwise
                // the bytes are copied and Size is set to the actual length. For a 1000-byte key,
                // Size 0 gives 1000 with no copy, Size 1200 copies 1000 bytes and sets Size to
                // 1000, and Size 900 throws.
                if (Size == 0)
                    Size = (GenBuf != null ? GenBuf.Length : 0);
                else
                {
                    if (Size < (GenBuf != null ? GenBuf.Length : 0))
                        throw new EElPublicKeyCryptoError("Output buffer is too small");
                    else
                    {
                        Size = (GenBuf != null ? GenBuf.Length : 0);
                        SBBufferUtils.__Global.SBMove(GenBuf, 0, Buffer, Index, Size);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as SavePublic for the secret key, using an OCTET STRING wrapper and a PRIVATE
        /// KEY PEM label.
        /// </summary>
        public override void SaveSecret(ref byte[] Buffer, int Index, ref int Size)
        {
            int GenSz;
            byte[] Encoded = null;
            byte[] GenBuf = null;
            GenSz = 0;
            // The same two-pass export: the first call measures and the second fills GenBuf, which
            // is trimmed afterwards.
            FCryptoKey.ExportSecret(ref Encoded, 0, ref GenSz, null);
            SBUtils.__Global.SetLength(ref GenBuf, GenSz);
            FCryptoKey.ExportSecret(ref GenBuf, 0, ref GenSz, null);
            SBUtils.__Global.SetLength(ref GenBuf, GenSz);

            if (FASN1Encode)
            {
                TElASN1ConstrainedTag PKI = TElASN1ConstrainedTag.CreateInstance();
                try
                {
                    // Builds SEQUENCE { INTEGER 0, SEQUENCE { OID }, OCTET STRING }, the exact
                    // three-field layout LoadSecret looks for, so saved wrapped secrets load back
                    // with their OID.
                    PKI.TagId = (byte)(0x30);

                    TElASN1SimpleTag Element = TElASN1CustomTag.op_Implicit(PKI.GetField(PKI.AddField(false)));
                    TElASN1ConstrainedTag AID;
                    Element.TagId = (byte)(0x02);
                    Element.Content = SBBufferUtils.__Global.GetByteArrayFromByte(0);

                    AID = TElASN1CustomTag.op_Implicit(PKI.GetField(PKI.AddField(true)));
                    AID.TagId = (byte)(0x30);
                    Element = TElASN1CustomTag.op_Implicit(AID.GetField(AID.AddField(false)));
                    Element.TagId = (byte)(0x06);
                    Element.Content = SBBufferUtils.__Global.CloneArray(AlgorithmOID);

                    Element = TElASN1CustomTag.op_Implicit(PKI.GetField(PKI.AddField(false)));
                    Element.TagId = (byte)(0x04);
                    Element.Content = GenBuf;

                    GenSz = 0;
                    PKI.SaveToBuffer(ref Encoded, ref GenSz);
                    SBUtils.__Global.SetLength(ref GenBuf, GenSz);
                    PKI.SaveToBuffer(ref GenBuf, ref GenSz);
                    SBUtils.__Global.SetLength(ref GenBuf, GenSz);
                }
                finally
                {
                    object tempObject2 = PKI;
                    SBUtils.__Global.FreeAndNil(ref tempObject2);
                    PKI = (TElASN1ConstrainedTag)(tempObject2);
                }
            }

            if (FPEMEncode)
            {
                GenSz = 0;
                // Measures first. The fit, length-query and error handling that follow match
                // SavePublic's PEM branch.
                SBPEM.__Global.Encode(GenBuf, ref Encoded, ref GenSz, "PRIVATE KEY", false, "");
                if (GenSz <= Size)
                {
                    SBUtils.__Global.SetLength(ref Encoded, Size);
                    if (!SBPEM.__Global.Encode(GenBuf, ref Encoded, ref Size, "PRIVATE KEY", false, ""))
                        throw new EElPublicKeyCryptoError("PEM write error");
                    SBBufferUtils.__Global.SBMove(Encoded, 0, Buffer, Index, Size);
                    SBUtils.__Global.ReleaseArray(ref Encoded);
                }
                else
                {
                    if (Size == 0)
                        Size = GenSz;
                    else
                        throw new EElPublicKeyCryptoError("Output buffer is too small");
                }
            }
            else
            {
                // Same Size rules as the non-PEM branch of SavePublic.
                if (Size == 0)
                    Size = (GenBuf != null ? GenBuf.Length : 0);
                else
                {
                    if (Size < (GenBuf != null ? GenBuf.Length : 0))
                        throw new EElPublicKeyCryptoError("Output buffer is too small");
                    else
                    {
                        Size = (GenBuf != null ? GenBuf.Length : 0);
                        SBBufferUtils.__Global.SBMove(GenBuf, 0, Buffer, Index, Size);
                    }
                }
            }
        }

        /// <summary>
        /// The constructor first creates a fresh key on FProvider. Assign then releases it and puts
        /// in a clone of this object's key, along with the provider, manager and output flags.
        /// </summary>
        public override TElKeyMaterial Clone()
        {
            TElKeyMaterial result = new TElMLKEMKeyMaterial(FProvider);
            result.Assign(this);
            return result;
        }

        /// <summary>
        /// Returns false for other types or when only one side holds a public key. When both sides
        /// are secret and PublicOnly is false, the provider key's own comparison decides. Otherwise
        /// the result depends only on the public key bytes matching in length and content, so two
        /// keys that both lack public bytes compare equal.
        /// </summary>
        public override bool Equals(TElKeyMaterial Source, bool PublicOnly)
        {
            byte[] b1 = null;
            byte[] b2 = null;
            bool result = false;

            SBUtils.__Global.SetLength(ref b1, 0);
            SBUtils.__Global.SetLength(ref b2, 0);
            if (!(Source is TElMLKEMKeyMaterial))
                return result;

            // Compares only whether each side holds a public part, not the values, which lets
            // mismatched key kinds return early.
            if (FCryptoKey.IsPublic != Source.CryptoKey.IsPublic)
                return result;

            if (((FCryptoKey.IsSecret) && (Source.CryptoKey.IsSecret)) && (!PublicOnly))
            {
                result = FCryptoKey.Equals(Source.CryptoKey, PublicOnly, null);
                return result;
            }

            result = true;

            b1 = (Source as TElMLKEMKeyMaterial).PublicShare;
            b2 = PublicShare;

            // The length check comes first, so CompareMem never reads past the shorter array.
            result = (result) && ((b1 != null ? b1.Length : 0) == (b2 != null ? b2.Length : 0)) && (SBBufferUtils.__Global.CompareMem(b2, 0, b1, 0, (b2 != null ? b2.Length : 0)));

            // Both copies are released once the result is known.
            SBUtils.__Global.ReleaseArrays(ref b1, ref b2);
            return result;
        }

        /// <summary>
        /// Any non-ML-KEM source yields false. Otherwise the provider key's Matches decides.
        /// </summary>
        public override bool Matches(TElKeyMaterial Source)
        {
            bool result = false;
            if (!(Source is TElMLKEMKeyMaterial))
                result = false;
            else
                result = FCryptoKey.Matches(Source.CryptoKey, null);
            return result;
        }

        /// <summary>
        /// Both clear methods act on the provider key directly and ignore FBusy.
        /// </summary>
        public override void ClearSecret()
        {
            FCryptoKey.ClearSecret();
        }

        public override void ClearPublic()
        {
            FCryptoKey.ClearPublic();
        }
    /// <summary>
    /// All setters go through the FBusy-guarded methods. Passphrase and ASN1Encode live in fields
    /// of this object, while the other values are key properties of FCryptoKey and so follow the
    /// key through Assign and Clone.
    /// </summary>
    public byte[] PublicShare { get {return GetPublicShare(); } set { SetPublicShare(value); } }
    public byte[] SecretShare { get {return GetSecretShare(); } set { SetSecretShare(value); } }
    public byte[] Seed { get {return GetSeed(); } set { SetSeed(value); } }
    public string Passphrase { get {return FPassphrase; } set { SetPassphrase(value); } }
    public bool ASN1Encode { get {return FASN1Encode; } set { SetASN1Encode(value); } }
    public byte[] AlgorithmOID { get {return GetAlgorithmOID(); } set { SetAlgorithmOID(value); } }
    public bool StrictKeyValidation { get {return GetStrictKeyValidation(); } set { SetStrictKeyValidation(value); } }
    public TSBMLKEMSecretKeyFormat SecretKeyFormat { get {return GetSecretKeyFormat(); } set { SetSecretKeyFormat(value); } }
        /// <summary>
        /// Returns the shared singleton, so every instance reports the same metaclass object.
        /// </summary>
        public override TElPublicKeyMaterial.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        /// <summary>
        /// The static constructor creates the single Instance. The factory methods map to the
        /// constructors: a provider, a manager and provider, an existing key, or the default
        /// provider.
        /// </summary>
        new public class MetaClass : TElPublicKeyMaterial.MetaClass
        {
            public static readonly MetaClass Instance;

            protected internal MetaClass() : base()
            {
            }

            static MetaClass()
            {
                Instance = new  MetaClass();
            }

            public override System.Type ActualType()
            {
                return typeof(TElMLKEMKeyMaterial);
            }


            public override Object CreateWithProvider(TElCustomCryptoProvider Prov)
            {
                return new TElMLKEMKeyMaterial(Prov);
            }

            public override Object CreateWithManager(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
            {
                return new TElMLKEMKeyMaterial(Manager, Prov);
            }

            /// <summary>
            /// Not an override. It wraps the given key without cloning it, falling back to the
            /// key's provider when Prov is null.
            /// </summary>
            public Object CreateFromKey(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
            {
                return new TElMLKEMKeyMaterial(Key, Prov);
            }

            public override Object Create()
            {
                // Passes no provider, so the null-provider default of the first constructor
                // applies.
                return new TElMLKEMKeyMaterial();
            }
        }
    }

    #pragma warning restore 1591
}
