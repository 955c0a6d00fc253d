/*
 * Wraps Elgamal encryption, decryption, signing and verification behind the provider's init,
 * update and final calls. Each Init method checks that key material is present and of the right
 * kind, clears FSpool and, for sign and verify on raw input, builds a digest object. Encrypt and
 * decrypt Update calls always append to FSpool; sign and verify Update calls append to FSpool only
 * when FInputIsHash is set, and otherwise feed the digest. The Final methods turn the spooled
 * bytes and key properties into big integers, run the SBElgamal routine or, when the key carries a
 * computation token, the global async calculator, and encode or decode the (R, S) pair. Results
 * leave through WriteToOutput, VerifyFinal returns 0 or 1, and the nested MetaClass singleton
 * answers algorithm queries and creates instances.
 */
using System;

using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInHash;
using SBMath;
using SBUtils;
using SBBufferUtils;

namespace SBCryptoProvBuiltInPKI
{
    /// <summary>
    /// Elgamal provider that collects input in FSpool and does all the big-number work in the Final
    /// methods. Encrypt and verify need a public key, and decrypt and sign need a secret
    /// one.
    /// </summary>
    public class TElBuiltInElgamalPublicKeyCrypto : TElBuiltInPublicKeyCrypto
    {
        /// <summary>
        /// The only algorithm id that CheckAlgorithmId accepts. SetKeyMaterial requires this id on
        /// key material, and the parameterless constructor passes it on.
        /// </summary>
        private const int SB_ALGORITHM_PKA_ELGAMAL = 0x7403;
        /// <summary>
        /// Default digest id, stored in FHashAlgorithm by the constructors and by Reset.
        /// </summary>
        private const int SB_ALGORITHM_DGST_SHA1 = 0x7101;

        /// <summary>
        /// Holds the input gathered by Update calls since the last Init. This is the plaintext for
        /// encryption, the encoded (R, S) pair for decryption, or the ready-made hash for sign and
        /// verify when FInputIsHash is set. Each Init method resets it to empty.
        /// </summary>
        internal byte[] FSpool;
        /// <summary>
        /// Digest object that is built by SignInit or VerifyInit only when FInputIsHash is false.
        /// The matching Final method finishes it and frees it.
        /// </summary>
        internal TElBuiltInHashFunction FHashFunction;
        /// <summary>
        /// Copy of the signature bytes passed to VerifyInit, so that VerifyFinal decodes its own
        /// copy rather than the caller's buffer.
        /// </summary>
        internal byte[] FSignature;
        /// <summary>
        /// Digest id used when the provider hashes the input itself. It is read only when SignInit
        /// or VerifyInit builds FHashFunction.
        /// </summary>
        internal int FHashAlgorithm;

        /// <summary>
        /// Treats a null array as empty, so FSpool can be appended to before anything has been
        /// allocated. For example, Len(null) gives 0, and the first Update then grows the spool to
        /// exactly Size bytes.
        /// </summary>
        private static int Len(byte[] Value)
        {
            return Value == null ? 0 : Value.Length;
        }

        /// <summary>
        /// Goes through a local object because FreeAndNil takes an object by reference; the cast
        /// then writes whatever FreeAndNil leaves back into the typed field.
        /// </summary>
        private void FreeHashFunction()
        {
            object HashFunction = FHashFunction;
            SBUtils.__Global.FreeAndNil(ref HashFunction);
            FHashFunction = (TElBuiltInHashFunction)HashFunction;
        }

        /// <summary>
        /// This provider offers both encryption and signing, so each of the two capability queries
        /// answers true.
        /// </summary>
        protected internal override bool GetSupportsEncryption()
        {
            bool result = true;
            return result;
        }

        protected internal override bool GetSupportsSigning()
        {
            bool result = true;
            return result;
        }

        /// <summary>
        /// A null Material is accepted and simply stored, while a non-null key must carry the
        /// Elgamal id or error 88070 is raised. Whether the key is public or secret is checked
        /// later, by the Init method of each operation.
        /// </summary>
        protected internal override void SetKeyMaterial(TElCustomCryptoKey Material)
        {
            if (Material != null && Material.Algorithm != SB_ALGORITHM_PKA_ELGAMAL)
            {
                throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            FKeyMaterial = Material;
        }

        /// <summary>
        /// These static entry points defer to the MetaClass singleton, so they give the same
        /// answers as the MetaClass overrides, which call the Check and Get methods near the end of
        /// the class.
        /// </summary>
        protected internal static bool IsAlgorithmSupported(int Alg)
        {
            return CheckAlgorithmId(MetaClass.Instance, Alg);
        }

        protected internal static bool IsAlgorithmSupported(byte[] OID)
        {
            return CheckAlgorithmOid(MetaClass.Instance, OID);
        }

        protected internal static string GetName()
        {
            return GetAlgorithmName(MetaClass.Instance);
        }

        protected internal static string GetDescription()
        {
            return GetAlgorithmDescription(MetaClass.Instance);
        }

        /// <summary>
        /// Adds no behaviour of its own; FOutput and FOutputIsStream are handled by the base class.
        /// </summary>
        protected internal override void WriteToOutput(byte[] Buffer, int Index, int Size)
        {
            base.WriteToOutput(Buffer, Index, Size);
        }

        /// <summary>
        /// After the base reset, sign and verify expect ready-made hashes as input, and the digest
        /// id returns to its default, so a HashAlgorithm value set earlier is dropped.
        /// </summary>
        protected internal override void Reset()
        {
            base.Reset();
            FInputIsHash = true;
            FHashAlgorithm = SB_ALGORITHM_DGST_SHA1;
        }

        /// <summary>
        /// Support is decided through the meta class, whose OID check ends in CheckAlgorithmOid.
        /// That method returns false for every OID, so this constructor raises error 88081 with the
        /// OID shown as text.
        /// </summary>
        public TElBuiltInElgamalPublicKeyCrypto(byte[] OID)
        {
            if (!this.GetMetaClass().IsAlgorithmSupported(OID))
            {
                throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID));
            }
            FHashAlgorithm = SB_ALGORITHM_DGST_SHA1;
        }

        /// <summary>
        /// Only the Elgamal id passes CheckAlgorithmId; any other value raises error 88081 with the
        /// number in the message.
        /// </summary>
        public TElBuiltInElgamalPublicKeyCrypto(int Alg)
        {
            if (!this.GetMetaClass().IsAlgorithmSupported(Alg))
            {
                throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Alg);
            }
            FHashAlgorithm = SB_ALGORITHM_DGST_SHA1;
        }

        /// <summary>
        /// Chains to the integer constructor with the Elgamal id, which passes its support check.
        /// </summary>
        public TElBuiltInElgamalPublicKeyCrypto() : this(SB_ALGORITHM_PKA_ELGAMAL)
        {
        }

        /// <summary>
        /// Releases the spooled input and the saved signature, and frees any hash object left by an
        /// Init that was not followed by its Final, before the base class tears down.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FSpool);
            SBUtils.__Global.ReleaseArray(ref FSignature);
            if (FHashFunction != null)
            {
                FreeHashFunction();
            }
            base.Destroy();
        }

        /// <summary>
        /// Signing needs the secret key: a missing key and a key without a secret part give the
        /// same error, 88070. The Detached flag is not read here.
        /// </summary>
        public override void SignInit(bool Detached)
        {
            if (FKeyMaterial == null)
            {
                throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            if (!FKeyMaterial.IsSecret)
            {
                throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            // Empties any input left over from an earlier operation.
            SBUtils.__Global.SetLength(ref FSpool, 0);
            // For raw input, the digest is computed with FHashAlgorithm as data arrives. When
            // input is already a hash, SignUpdate spools it unchanged.
            if (!FInputIsHash)
            {
                FHashFunction = new TElBuiltInHashFunction(FHashAlgorithm, FHardwareCryptoUsePolicy, (TElCPParameters)null, (TElCustomCryptoKey)null);
            }
        }

        /// <summary>
        /// Must follow SignInit, which decides through FInputIsHash whether FHashFunction exists.
        /// As a spooling example, if FSpool holds 10 bytes and Size is 5, it grows to 15 bytes and
        /// the new bytes land at offsets 10 to 14.
        /// </summary>
        public override void SignUpdate(byte[] Buffer, int Index, int Size)
        {
            if (FInputIsHash)
            {
                int ti_2 = Len(FSpool);
                SBUtils.__Global.SetLength(ref FSpool, ti_2 + Size);
                SBBufferUtils.__Global.SBMove(Buffer, Index, FSpool, ti_2, Size);
            }
            else
            {
                FHashFunction.Update(Buffer, Index, Size);
            }
        }

        /// <summary>
        /// Computes the signature once and keeps it in FOutput, guarded by FFinished, so later
        /// calls only copy it out. For buffer output, a call with Buffer null sets Size to the
        /// signature length, say 46. A second call with Size of at least 46 copies the signature to
        /// StartIndex and sets Size to 46, while Size 40 raises error 88080.
        /// </summary>
        public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            byte[] Hash = null;
            int B_Len;
            byte[] RBuf = null;
            byte[] SBuf = null;
            byte[] Res = null;
            TLInt P = default(TLInt);
            TLInt G = default(TLInt);
            TLInt X = default(TLInt);
            TLInt R = default(TLInt);
            TLInt S = default(TLInt);
            TLInt V = default(TLInt);
            byte[] KeyValue = null;
            byte[] KeyValueG = null;
            byte[] KeyValueX = null;
            try
            {
                if (!FFinished)
                {
                    // Either the spooled bytes are taken as the hash, or the digest is finished
                    // and its object is freed at once.
                    if (FInputIsHash)
                    {
                        SBUtils.__Global.SetLength(ref Hash, Len(FSpool));
                        SBBufferUtils.__Global.SBMove(FSpool, 0, Hash, 0, Len(FSpool));
                    }
                    else
                    {
                        Hash = FHashFunction.Finish();
                        FreeHashFunction();
                    }
                    SBMath.__Global.LCreate(out G);
                    SBMath.__Global.LCreate(out X);
                    SBMath.__Global.LCreate(out P);
                    SBMath.__Global.LCreate(out R);
					SBMath.__Global.LCreate(out S);
                    SBMath.__Global.LCreate(out V);
                    try
                    {
                        // A key without a computation token is signed directly from its P, G and X
                        // properties; each property read passes an empty array as its default.
                        if (((FKeyMaterial as TElBuiltInElgamalCryptoKey)?.FToken) == null)
                        {
                            KeyValue = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.EmptyArray());
                            KeyValueX = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, SBUtils.__Global.EmptyArray());
                            KeyValueG = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.EmptyArray());
                            SBMath.__Global.PointerToLInt(ref V, Hash);
                            SBMath.__Global.PointerToLInt(ref P, KeyValue);
                            SBMath.__Global.PointerToLInt(ref G, KeyValueG);
                            SBMath.__Global.PointerToLInt(ref X, KeyValueX);
                            SBElgamal.__Global.Sign(V, P, G, X, R, S);
                        }
                        else
                        {
                            // With a token, only X and the hash are loaded here. P and G are not
                            // read, and the async calculator completes the signature into R and S.
                            KeyValueX = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, SBUtils.__Global.EmptyArray());
                            SBMath.__Global.PointerToLInt(ref X, KeyValueX);
                            SBMath.__Global.PointerToLInt(ref V, Hash, 0, Len(Hash));
                            try
                            {
                                SBPKIAsync.__Global.GetGlobalAsyncCalculator().EndElgamalSigning(((FKeyMaterial as TElBuiltInElgamalCryptoKey)).FToken, X, V, R, S);
                            }
                            finally
                            {
                                // Runs even when the async call throws, so a token marked
                                // FReleaseToken is freed and the key's field is written back on
                                // every exit.
                                TElBuiltInElgamalCryptoKey Key = (FKeyMaterial as TElBuiltInElgamalCryptoKey);
                                if (Key.FReleaseToken)
                                {
                                    object Token = Key.FToken;
                                    SBUtils.__Global.FreeAndNil(ref Token);
                                    Key.FToken = (SBPKIAsync.TElPublicKeyComputationToken)Token;
                                }
                            }
                        }

                        // Each buffer is sized at four bytes per unit of its number's Length
                        // before LIntToPointer fills it.
                        SBUtils.__Global.SetLength(ref RBuf, R.Length * 4);
                        SBUtils.__Global.SetLength(ref SBuf, S.Length * 4);
                        SBMath.__Global.LIntToPointer(R, ref RBuf);
                        SBMath.__Global.LIntToPointer(S, ref SBuf);
                        // EncodeResult runs twice. The first call, with Res still null and B_Len
                        // at 0, leaves the required size in B_Len; Res is then sized to that and
                        // the second call writes the encoded pair.
                        B_Len = 0;
                        SBElgamal.__Global.EncodeResult(RBuf, SBuf, ref Res, ref B_Len);
                        SBUtils.__Global.SetLength(ref Res, B_Len);
                        SBElgamal.__Global.EncodeResult(RBuf, SBuf, ref Res, ref B_Len);
                        WriteToOutput(Res, 0, B_Len);
                    }
                    finally
                    {
                        SBMath.__Global.LDestroy(ref G);
                        SBMath.__Global.LDestroy(ref X);
                        SBMath.__Global.LDestroy(ref P);
                        SBMath.__Global.LDestroy(ref R);
                        SBMath.__Global.LDestroy(ref S);
                        SBMath.__Global.LDestroy(ref V);
                    }
                    // FFinished is set only after the signature has been computed and written, so
                    // an exception before this point leaves it false.
                    FFinished = true;
                }
                // Stream output needs no copying here; for buffer output, the caller's buffer
                // receives the contents of FOutput.
                if (!FOutputIsStream)
                {
                    if (Buffer == null)
                    {
                        Size = Len(FOutput);
                    }
                    else
                    {
                        if (Size >= Len(FOutput))
                        {
                            Size = Len(FOutput);
                            SBBufferUtils.__Global.SBMove(FOutput, 0, Buffer, StartIndex, Size);
                        }
                        else
                        {
                            throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
                        }
                    }
                }
            }
            finally
            {
                // Temporary copies of the key values, the hash and the encoded pair are released
                // on every exit path, including errors.
                SBUtils.__Global.ReleaseArray(ref Hash);
                SBUtils.__Global.ReleaseArray(ref RBuf);
                SBUtils.__Global.ReleaseArray(ref SBuf);
                SBUtils.__Global.ReleaseArray(ref Res);
                SBUtils.__Global.ReleaseArray(ref KeyValue);
                SBUtils.__Global.ReleaseArray(ref KeyValueG);
                SBUtils.__Global.ReleaseArray(ref KeyValueX);
            }
        }

        /// <summary>
        /// Encryption needs a public key; missing key material, or key material without a public
        /// part, raises error 88070.
        /// </summary>
        public override void EncryptInit()
        {
            if (FKeyMaterial == null)
            {
                throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            if (!FKeyMaterial.IsPublic)
            {
                throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            SBUtils.__Global.SetLength(ref FSpool, 0);
        }

        /// <summary>
        /// The whole plaintext is spooled because EncryptFinal turns it into a single big integer.
        /// The spool grows the same way as in SignUpdate.
        /// </summary>
        public override void EncryptUpdate(byte[] Buffer, int Index, int Size)
        {
            int ti_3 = Len(FSpool);
            SBUtils.__Global.SetLength(ref FSpool, ti_3 + Size);
            SBBufferUtils.__Global.SBMove(Buffer, Index, FSpool, ti_3, Size);
        }

        /// <summary>
        /// Turns all spooled bytes into one number V, encrypts it to the pair R and S, and encodes
        /// and writes that pair. Unlike SignFinal, it has no FFinished guard, so each call encrypts
        /// again and calls WriteToOutput again.
        /// </summary>
        public override void EncryptFinal()
        {
            int B_Len;
            byte[] RBuf = null;
            byte[] SBuf = null;
            byte[] Res = null;
            TLInt P = default(TLInt);
            TLInt G = default(TLInt);
            TLInt Y = default(TLInt);
            TLInt R = default(TLInt);
            TLInt S = default(TLInt);
            TLInt V = default(TLInt);
            byte[] KeyValue = null;
            byte[] KeyValueG = null;
            byte[] KeyValueY = null;
            try
            {
                SBMath.__Global.LCreate(out V);
                SBMath.__Global.LCreate(out P);
                SBMath.__Global.LCreate(out G);
                SBMath.__Global.LCreate(out Y);
                SBMath.__Global.LCreate(out R);
	            SBMath.__Global.LCreate(out S);
                try
                {
                    // Without a computation token, the public values P, G and Y come from the key
                    // properties.
                    if (((FKeyMaterial as TElBuiltInElgamalCryptoKey)?.FToken) == null)
                    {
                        KeyValue = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.EmptyArray());
                        KeyValueG = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.EmptyArray());
                        KeyValueY = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y, SBUtils.__Global.EmptyArray());
                        SBMath.__Global.PointerToLInt(ref V, FSpool);
                        SBMath.__Global.PointerToLInt(ref P, KeyValue);
                        SBMath.__Global.PointerToLInt(ref G, KeyValueG);
                        SBMath.__Global.PointerToLInt(ref Y, KeyValueY);
                        SBElgamal.__Global.Encrypt(V, P, G, Y, R, S);
                    }
                    else
                    {
                        // With a token, only the message is converted here and the async
                        // calculator supplies the rest. The finally block releases the token just
                        // as in SignFinal.
                        try
                        {
                            SBMath.__Global.PointerToLInt(ref V, FSpool);
                            SBPKIAsync.__Global.GetGlobalAsyncCalculator().EndElgamalEncryption(((FKeyMaterial as TElBuiltInElgamalCryptoKey)).FToken, V, R, S);
                        }
                        finally
                        {
                            TElBuiltInElgamalCryptoKey Key = (FKeyMaterial as TElBuiltInElgamalCryptoKey);
                            if (Key.FReleaseToken)
                            {
                                object Token = Key.FToken;
                                SBUtils.__Global.FreeAndNil(ref Token);
                                Key.FToken = (SBPKIAsync.TElPublicKeyComputationToken)Token;
                            }
                        }
                    }

                    SBUtils.__Global.SetLength(ref RBuf, R.Length * 4);
                    SBUtils.__Global.SetLength(ref SBuf, S.Length * 4);
                    SBMath.__Global.LIntToPointer(R, ref RBuf);
                    SBMath.__Global.LIntToPointer(S, ref SBuf);
                    // Uses the same two-pass sizing of Res as SignFinal.
                    B_Len = 0;
                    SBElgamal.__Global.EncodeResult(RBuf, SBuf, ref Res, ref B_Len);
                    SBUtils.__Global.SetLength(ref Res, B_Len);
                    SBElgamal.__Global.EncodeResult(RBuf, SBuf, ref Res, ref B_Len);
                    WriteToOutput(Res, 0, B_Len);
                }
                finally
                {
                    SBMath.__Global.LDestroy(ref V);
                    SBMath.__Global.LDestroy(ref P);
                    SBMath.__Global.LDestroy(ref G);
                    SBMath.__Global.LDestroy(ref Y);
                    SBMath.__Global.LDestroy(ref R);
                    SBMath.__Global.LDestroy(ref S);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref RBuf);
                SBUtils.__Global.ReleaseArray(ref SBuf);
                SBUtils.__Global.ReleaseArray(ref Res);
                SBUtils.__Global.ReleaseArray(ref KeyValue);
                SBUtils.__Global.ReleaseArray(ref KeyValueG);
                SBUtils.__Global.ReleaseArray(ref KeyValueY);
            }
        }

        /// <summary>
        /// Decryption needs the secret key, checked the same way as for signing.
        /// </summary>
        public override void DecryptInit()
        {
            if (FKeyMaterial == null)
            {
                throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            if (!FKeyMaterial.IsSecret)
            {
                throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            SBUtils.__Global.SetLength(ref FSpool, 0);
        }

        /// <summary>
        /// Collects the encoded (R, S) pair in the form that EncryptFinal writes.
        /// </summary>
        public override void DecryptUpdate(byte[] Buffer, int Index, int Size)
        {
            int ti_4 = Len(FSpool);
            SBUtils.__Global.SetLength(ref FSpool, ti_4 + Size);
            SBBufferUtils.__Global.SBMove(Buffer, Index, FSpool, ti_4, Size);
        }

        /// <summary>
        /// Splits the spooled encoding into R and S, decrypts with P, G and X, and writes out the
        /// bytes of V. There is no computation token path here, so the key properties are always
        /// read.
        /// </summary>
        public override void DecryptFinal()
        {
            int RPos;
            int SPos;
            int OutLen;
            byte[] RBuf = null;
            byte[] SBuf = null;
            byte[] DecOut = null;
            TLInt P = default(TLInt);
            TLInt G = default(TLInt);
            TLInt X = default(TLInt);
            TLInt R = default(TLInt);
            TLInt S = default(TLInt);
            TLInt V = default(TLInt);
            byte[] KeyValue=null, KeyValueG=null, KeyValueX=null;
            try
            {
                SBMath.__Global.LCreate(out P);
                SBMath.__Global.LCreate(out G);
                SBMath.__Global.LCreate(out X);
                SBMath.__Global.LCreate(out R);
                SBMath.__Global.LCreate(out S);
                SBMath.__Global.LCreate(out V);
                try
                {
                    KeyValue = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.EmptyArray());
                    KeyValueG = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.EmptyArray());
                    KeyValueX = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, SBUtils.__Global.EmptyArray());
                    // V is loaded from the spool here, and after Decrypt it is also the value
                    // whose bytes are written out.
                    SBMath.__Global.PointerToLInt(ref V, FSpool);
                    SBMath.__Global.PointerToLInt(ref P, KeyValue);
                    SBMath.__Global.PointerToLInt(ref G, KeyValueG);
                    SBMath.__Global.PointerToLInt(ref X, KeyValueX);
                    // DecodeResult runs twice. The first pass, with RBuf and SBuf null, learns the
                    // sizes into RPos and SPos; once the buffers are sized, the second pass fills
                    // them. R and S are then built from exactly RPos and SPos bytes.
                    RPos = 0;
                    SPos = 0;
                    SBElgamal.__Global.DecodeResult(FSpool, ref RBuf, ref RPos, ref SBuf, ref SPos);
                    SBUtils.__Global.SetLength(ref RBuf, RPos);
                    SBUtils.__Global.SetLength(ref SBuf, SPos);
                    SBElgamal.__Global.DecodeResult(FSpool, ref RBuf, ref RPos, ref SBuf, ref SPos);
                    SBMath.__Global.PointerToLInt(ref R, RBuf, RPos);
                    SBMath.__Global.PointerToLInt(ref S, SBuf, SPos);
                    SBElgamal.__Global.Decrypt(P, G, X, R, S, V);
                    // The capacity is four bytes per unit of V's Length. OutLen is passed by
                    // reference, and its value after the call is the count handed to
                    // WriteToOutput.
                    OutLen = V.Length * 4;
                    SBUtils.__Global.SetLength(ref DecOut, OutLen);
                    SBMath.__Global.LIntToPointer(V, ref DecOut, ref OutLen);
                    WriteToOutput(DecOut, 0, OutLen);
                }
                finally
                {
                    SBMath.__Global.LDestroy(ref P);
                    SBMath.__Global.LDestroy(ref G);
                    SBMath.__Global.LDestroy(ref X);
                    SBMath.__Global.LDestroy(ref R);
                    SBMath.__Global.LDestroy(ref S);
                    SBMath.__Global.LDestroy(ref V);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref RBuf);
                SBUtils.__Global.ReleaseArray(ref SBuf);
                SBUtils.__Global.ReleaseArray(ref DecOut);
                SBUtils.__Global.ReleaseArray(ref KeyValue);
                SBUtils.__Global.ReleaseArray(ref KeyValueG);
                SBUtils.__Global.ReleaseArray(ref KeyValueX);
            }
        }

        /// <summary>
        /// Verification needs a public key. SigSize bytes of the signature, starting at Index, are
        /// copied into FSignature right away; the Detached flag is not read.
        /// </summary>
        public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
        {
            if (FKeyMaterial == null)
            {
                throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            if (!FKeyMaterial.IsPublic)
            {
                throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            SBUtils.__Global.SetLength(ref FSpool, 0);
            SBUtils.__Global.SetLength(ref FSignature, SigSize);
            SBBufferUtils.__Global.SBMove(Signature, Index, FSignature, 0, SigSize);
            if (!FInputIsHash)
            {
                FHashFunction = new TElBuiltInHashFunction(FHashAlgorithm, FHardwareCryptoUsePolicy, (TElCPParameters)null, (TElCustomCryptoKey)null);
            }
        }

        /// <summary>
        /// Mirrors SignUpdate: raw data goes to the digest, and a ready-made hash is spooled.
        /// </summary>
        public override void VerifyUpdate(byte[] Buffer, int Index, int Size)
        {
            if (FInputIsHash)
            {
                int ti_5 = Len(FSpool);
                SBUtils.__Global.SetLength(ref FSpool, ti_5 + Size);
                SBBufferUtils.__Global.SBMove(Buffer, Index, FSpool, ti_5, Size);
            }
            else
            {
                FHashFunction.Update(Buffer, Index, Size);
            }
        }

        /// <summary>
        /// Returns 0 when the signature matches the hash, and 1 when it cannot be decoded or does
        /// not match. There is no FFinished guard here.
        /// </summary>
        public override int VerifyFinal()
        {
            int result;
            int RPos;
            int SPos;
            byte[] Hash = null;
            byte[] RBuf = null;
            byte[] SBuf = null;
            TLInt P = default(TLInt);
            TLInt G = default(TLInt);
            TLInt X = default(TLInt);
            TLInt R = default(TLInt);
            TLInt S = default(TLInt);
            TLInt V = default(TLInt);
            byte[] KeyValue=null, KeyValueG=null, KeyValueX=null;
            try
            {
                // The digest is finished and its object freed, so hashing new data needs a fresh
                // VerifyInit.
                if(!FInputIsHash)
                {
                    Hash = FHashFunction.Finish();
                    FreeHashFunction();
                }
                else
                {
                    SBUtils.__Global.SetLength(ref Hash, Len(FSpool));
                    SBBufferUtils.__Global.SBMove(FSpool, 0, Hash, 0, Len(FSpool));
                }

                SBMath.__Global.LCreate(out P);
                SBMath.__Global.LCreate(out G);
                SBMath.__Global.LCreate(out X);
                SBMath.__Global.LCreate(out R);
                SBMath.__Global.LCreate(out S);
                SBMath.__Global.LCreate(out V);
                try
                {
                    // Only public values are read here; the variables named KeyValueX and X
                    // receive the key's Y property.
                    KeyValue = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.EmptyArray());
                    KeyValueG = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.EmptyArray());
                    KeyValueX = FKeyMaterial.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y, SBUtils.__Global.EmptyArray());
                    SBMath.__Global.PointerToLInt(ref P, KeyValue);
                    SBMath.__Global.PointerToLInt(ref G, KeyValueG);
                    SBMath.__Global.PointerToLInt(ref X, KeyValueX);
                    // Applies the same two-pass decode as DecryptFinal to the saved signature.
                    // Here the second call's result is checked, and a decode failure returns 1
                    // without running Verify.
                    RPos = 0;
                    SPos = 0;
                    SBElgamal.__Global.DecodeResult(FSignature, ref RBuf, ref RPos, ref SBuf, ref SPos);
                    SBUtils.__Global.SetLength(ref RBuf, RPos);
                    SBUtils.__Global.SetLength(ref SBuf, SPos);
                    if (!SBElgamal.__Global.DecodeResult(FSignature, ref RBuf, ref RPos, ref SBuf, ref SPos))
                    {
                        result = 1;
						return result;
                    }
                    SBMath.__Global.PointerToLInt(ref R, RBuf, RPos);
                    SBMath.__Global.PointerToLInt(ref S, SBuf, SPos);
                    SBMath.__Global.PointerToLInt(ref V, Hash);
                    // Checks the hash V against R and S using P, G and the public value held in X.
                    if (SBElgamal.__Global.Verify(V, P, G, X, R, S))
                    {
                        result = 0;
						return result;
                    }
                    else
                    {
                        result = 1;
						return result;
                    }
                }
                finally
                {
                    // The big numbers are destroyed even on the early returns above, since those
                    // returns pass through this finally block.
                    SBMath.__Global.LDestroy(ref P);
                    SBMath.__Global.LDestroy(ref G);
                    SBMath.__Global.LDestroy(ref X);
                    SBMath.__Global.LDestroy(ref R);
                    SBMath.__Global.LDestroy(ref S);
                    SBMath.__Global.LDestroy(ref V);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Hash);
                SBUtils.__Global.ReleaseArray(ref RBuf);
                SBUtils.__Global.ReleaseArray(ref SBuf);
                SBUtils.__Global.ReleaseArray(ref KeyValue);
                SBUtils.__Global.ReleaseArray(ref KeyValueG);
                SBUtils.__Global.ReleaseArray(ref KeyValueX);
            }
        }

        /// <summary>
        /// Takes effect only when FInputIsHash is false, and only at the next SignInit or
        /// VerifyInit. Reset sets it back to SB_ALGORITHM_DGST_SHA1.
        /// </summary>
        public int HashAlgorithm
        {
            get { return FHashAlgorithm;  }
            set { FHashAlgorithm = value; }
        }

        /// <summary>
        /// Returns the shared singleton, which the constructors consult to decide which ids and
        /// OIDs are allowed.
        /// </summary>
        public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
        {
            return TElBuiltInElgamalPublicKeyCrypto.MetaClass.Instance;
        }

        /// <summary>
        /// Meta is not read; the result is true only for the Elgamal id.
        /// </summary>
        protected internal static bool CheckAlgorithmId(TElBuiltInPublicKeyCrypto.MetaClass Meta, int Alg)
        {
            bool result = Alg == SB_ALGORITHM_PKA_ELGAMAL;
            return result;
        }

        /// <summary>
        /// Returns false for every OID, so no OID-based lookup matches this provider.
        /// </summary>
        protected internal static bool CheckAlgorithmOid(TElBuiltInPublicKeyCrypto.MetaClass Meta, byte[] OID)
        {
            bool result = false;
            return result;
        }

        protected internal static string GetAlgorithmName(TElBuiltInPublicKeyCrypto.MetaClass Meta)
        {
            string result = "Elgamal";
            return result;
        }

        protected internal static string GetAlgorithmDescription(TElBuiltInPublicKeyCrypto.MetaClass Meta)
        {
            string result = "Implements Elgamal encryption and signing functions";
            return result;
        }

        /// <summary>
        /// Singleton descriptor whose query overrides pass the instance itself to the static Check
        /// and Get methods of the outer class. CreateInstance builds providers through the matching
        /// constructors, which repeat the support check.
        /// </summary>
        public new class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
        {
            public static readonly TElBuiltInElgamalPublicKeyCrypto.MetaClass Instance;
            /// <summary>
            /// The single Instance is built by the static constructor, and the protected
            /// constructor limits who can create further descriptors.
            /// </summary>
            static MetaClass()
            {
                Instance = new TElBuiltInElgamalPublicKeyCrypto.MetaClass();
            }

            protected internal MetaClass()
			{
			}

            public override Type ActualType()
            {
                return typeof(TElBuiltInElgamalPublicKeyCrypto);
            }

            // override
            protected internal override bool IsAlgorithmSupported(int Alg)
            {
                return TElBuiltInElgamalPublicKeyCrypto.CheckAlgorithmId(this, Alg);
            }

            // override
            protected internal override bool IsAlgorithmSupported(byte[] OID)
            {
                return TElBuiltInElgamalPublicKeyCrypto.CheckAlgorithmOid(this, OID);
            }

            // override
            protected internal override string GetName()
            {
                return TElBuiltInElgamalPublicKeyCrypto.GetAlgorithmName(this);
            }

            // override
            protected internal override string GetDescription()
            {
                return TElBuiltInElgamalPublicKeyCrypto.GetAlgorithmDescription(this);
            }

            /// <summary>
            /// Goes through the OID constructor, so the same support check and error 88081 apply.
            /// </summary>
            public override object CreateInstance(byte[] OID)
            {
                return new TElBuiltInElgamalPublicKeyCrypto(OID);
            }

            public override object CreateInstance(int Alg)
            {
                return new TElBuiltInElgamalPublicKeyCrypto(Alg);
            }

            public override object CreateInstance()
            {
                return new TElBuiltInElgamalPublicKeyCrypto();
            }
        } // TElBuiltInElgamalPublicKeyCrypto.MetaClass

    } // TElBuiltInElgamalPublicKeyCrypto
} // namespace SBCryptoProvBuiltInPKI
