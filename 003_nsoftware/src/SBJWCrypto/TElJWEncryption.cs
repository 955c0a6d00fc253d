// Written from its callers (replaces TElJWEncryption.Declarations.cs): TElJWEncryption is absent from the first commit.
// Only the members Core.CryptoEngine names: JWE (RFC 7516) in compact and flattened JSON serialization (the general JSON form's
// "recipients" are read too), with "oct" keys: key management "dir" and A128KW/A192KW/A256KW (RFC 3394 over the built-in AES),
// content encryption A128CBC-HS256/A192CBC-HS384/A256CBC-HS512 (RFC 7518 5.2), "zip":"DEF" (raw deflate). AxxxGCM contents
// (RFC 7518 5.3) and A128GCMKW/A192GCMKW/A256GCMKW ("iv" and "tag" header parameters, 4.7) run on the built-in provider's GCM.
// The other key algorithms raise: the engine hands over "oct" keys only.
namespace SBJWCrypto {
    using System;

    public class TElJWEncryption : TElJWCryptoBase {
        
        private const int MacAlgorithmHMACSHA256 = 29443;
        
        /// <summary>
        /// Indexed by TSBJWKeyAlgorithm up to the PBES2 ones, and by TSBJWEncAlgorithm; the content key length of each "enc".
        /// </summary>
        private static readonly string[] SKeyAlgorithmValues = new string[] { "", "dir", "RSA1_5", "RSA-OAEP", "RSA-OAEP-256", "A128KW", "A192KW", "A256KW", "ECDH-ES", "ECDH-ES+A128KW", "ECDH-ES+A192KW", "ECDH-ES+A256KW", "A128GCMKW", "A192GCMKW", "A256GCMKW", "PBES2-HS256+A128KW", "PBES2-HS384+A192KW", "PBES2-HS512+A256KW" };
        
        private static readonly string[] SEncAlgorithmValues = new string[] { "A128CBC-HS256", "A192CBC-HS384", "A256CBC-HS512", "A128GCM", "A192GCM", "A256GCM" };
        
        private static readonly int[] EncKeyLengths = new int[] { 32, 48, 64, 16, 24, 32 };
        
        protected internal TSBJWKeyAlgorithm FKeyAlgorithm;
        
        protected internal TSBJWEncAlgorithm FEncAlgorithm;
        
        protected internal TSBJWCompression FCompression;
        
        protected internal byte[] FAddAuthData;
        
        protected internal TSBJWDecryptionResult[] FResults;
        
        /// <summary>
        /// The parts of the current encrypt or decrypt operation.
        /// </summary>
        protected internal string FEncodedHeader;
        
        protected internal byte[] FEncryptedKey;
        
        protected internal byte[] FIV;
        
        protected internal byte[] FCiphertext;
        
        protected internal byte[] FTag;
        
        public TElJWEncryption() : 
                base() {
            FKeyAlgorithm = TSBJWKeyAlgorithm.jwkalUnknown;
            FEncAlgorithm = TSBJWEncAlgorithm.jwealA128CBC_HS256;
            FCompression = TSBJWCompression.jwcNone;
            FAddAuthData = SBUtils.__Global.EmptyArray();
            FResults = new TSBJWDecryptionResult[0];
        }
        
        private static int AESAlgorithm(int KeyLength) {
            return SBConstants.__Global.SB_ALGORITHM_CNT_AES128 + (KeyLength - 16) / 8;
        }
        
        /// <summary>
        /// AES-GCM with a 16-byte tag: the ciphertext with the tag appended, or the plaintext of ciphertext || tag, null when
        /// the tag is wrong.
        /// </summary>
        protected internal byte[] AESGCM(byte[] Key, byte[] IV, byte[] Aad, byte[] Data, bool Encrypt) {
            SBSymmetricCrypto.TElSymmetricKeyMaterial KM = new SBSymmetricCrypto.TElSymmetricKeyMaterial(GetCPM(), null);
            SBSymmetricCrypto.TElSymmetricCrypto Crypto = new SBSymmetricCrypto.TElSymmetricCrypto(AESAlgorithm(Key.Length), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM, GetCPM(), null);
            try {
                KM.Key = Key;
                Crypto.KeyMaterial = KM;
                Crypto.Nonce = IV;
                byte[] Out = new byte[Data.Length + 16];
                int Size = Out.Length;
                if (Encrypt) {
                    Crypto.EncryptAEAD(Aad, 0, Aad.Length, Data, 0, Data.Length, ref Out, 0, ref Size);
                }
                else {
                    Crypto.DecryptAEAD(Aad, 0, Aad.Length, Data, 0, Data.Length, ref Out, 0, ref Size);
                }
                return SBBufferUtils.__Global.CloneArray(Out, 0, Size);
            }
            catch (SBSymmetricCrypto.EElSymmetricCryptoError) {
                if (Encrypt) {
                    throw;
                }
                return null;
            }
            finally {
                Crypto.Free();
                KM.Free();
            }
        }
        
        /// <summary>
        /// RFC 3394 key wrap (Wrap) or unwrap with the default IV; unwrapping gives null when the integrity check fails.
        /// </summary>
        protected internal byte[] AESKeyWrap(byte[] Kek, byte[] Data, bool Wrap) {
            int N = Data.Length / 8 - (Wrap ? 0 : 1);
            if (Data.Length % 8 != 0 || N < 2) {
                return null;
            }
            byte[] A = new byte[8], B = new byte[16], O = new byte[16], R = new byte[8 * N];
            if (Wrap) {
                for (int K = 0; K < 8; K++) A[K] = 0xA6;
                Array.Copy(Data, R, 8 * N);
            }
            else {
                Array.Copy(Data, A, 8);
                Array.Copy(Data, 8, R, 0, 8 * N);
            }
            SBSymmetricCrypto.TElSymmetricKeyMaterial KM = new SBSymmetricCrypto.TElSymmetricKeyMaterial(GetCPM(), null);
            SBSymmetricCrypto.TElSymmetricCrypto Crypto = new SBSymmetricCrypto.TElSymmetricCrypto(AESAlgorithm(Kek.Length), SBSymmetricCrypto.TSBSymmetricCryptoMode.cmECB, GetCPM(), null);
            try {
                KM.Key = Kek;
                Crypto.KeyMaterial = KM;
                Crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
                // Wrapping runs j = 0..5, i = 1..n; unwrapping the reverse. t = n*j+i is XORed into A after encrypting or
                // before decrypting.
                for (int S = 0; S < 6 * N; S++) {
                    int I = Wrap ? S % N : N - 1 - S % N;
                    long T = (long) N * (Wrap ? S / N : 5 - S / N) + I + 1;
                    for (int K = 0; K < 8; K++) B[K] = Wrap ? A[K] : (byte) (A[K] ^ (byte) (T >> (8 * (7 - K))));
                    Array.Copy(R, 8 * I, B, 8, 8);
                    int Size = 16;
                    if (Wrap) {
                        Crypto.Encrypt(B, 0, 16, ref O, 0, ref Size);
                    }
                    else {
                        Crypto.Decrypt(B, 0, 16, ref O, 0, ref Size);
                    }
                    for (int K = 0; K < 8; K++) A[K] = Wrap ? (byte) (O[K] ^ (byte) (T >> (8 * (7 - K)))) : O[K];
                    Array.Copy(O, 8, R, 8 * I, 8);
                }
            }
            finally {
                Crypto.Free();
                KM.Free();
            }
            if (Wrap) {
                return SBBufferUtils.__Global.SBConcatArrays(A, R);
            }
            for (int K = 0; K < 8; K++) {
                if (A[K] != 0xA6) {
                    return null;
                }
            }
            return R;
        }
        
        /// <summary>
        /// The AES-CBC-HMAC-SHA2 tag (RFC 7518 5.2.2.1): the HMAC of AAD || IV || ciphertext || AAD bit length under the first
        /// half of the content key, cut to that half's length.
        /// </summary>
        protected internal byte[] CalcTag(TSBJWEncAlgorithm Enc, byte[] Cek, byte[] Aad) {
            int Half = Cek.Length / 2;
            byte[] Input = new byte[Aad.Length + FIV.Length + FCiphertext.Length + 8];
            Array.Copy(Aad, Input, Aad.Length);
            Array.Copy(FIV, 0, Input, Aad.Length, FIV.Length);
            Array.Copy(FCiphertext, 0, Input, Aad.Length + FIV.Length, FCiphertext.Length);
            for (int K = 0; K < 8; K++) Input[Input.Length - 8 + K] = (byte) (((long) Aad.Length * 8) >> (8 * (7 - K)));
            return SBBufferUtils.__Global.CloneArray(CalcHMACSHA(MacAlgorithmHMACSHA256 + (int) Enc, SBBufferUtils.__Global.CloneArray(Cek, 0, Half), Input), 0, Half);
        }
        
        /// <summary>
        /// The JWE AAD: the encoded protected header, then "." and the base64url AddAuthData when there is one.
        /// </summary>
        protected internal byte[] GetAad() {
            return SBStrUtils.__Global.StrToUTF8(FEncodedHeader + (FAddAuthData.Length > 0 ? "." + __Global.Base64UrlEncodeBytes(FAddAuthData) : ""));
        }
        
        protected internal static byte[] Deflate(byte[] Data, bool Compress) {
            System.IO.MemoryStream Output = new System.IO.MemoryStream();
            if (Compress) {
                using (System.IO.Compression.DeflateStream Z = new System.IO.Compression.DeflateStream(Output, System.IO.Compression.CompressionMode.Compress, true)) Z.Write(Data, 0, Data.Length);
            }
            else {
                using (System.IO.Compression.DeflateStream Z = new System.IO.Compression.DeflateStream(new System.IO.MemoryStream(Data), System.IO.Compression.CompressionMode.Decompress)) Z.CopyTo(Output);
            }
            return Output.ToArray();
        }
        
        /// <summary>
        /// Fills the encoded protected header, encrypted key, IV, ciphertext and tag. An unset KeyAlgorithm is "dir" when the
        /// key has the content key's length, else AxxxKW by the key's length. alg (and the key's kid) go where the header
        /// params say; enc and zip always to the protected header.
        /// </summary>
        protected internal void Encrypt(SBJSON.TElJsonObject UnprotectedHeader, TElJWKey Key) {
            TElJWKey CurrentKey = GetKey("", TSBJWKeyType.jwkOctetSequence, 0, 0, Key, null);
            if (CurrentKey == null) {
                throw new EElJWCryptoError("Unsupported key type");
            }
            byte[] Kek = CurrentKey.KeyValue;
            byte[] Cek, KwIV = null, KwTag = null;
            int CekLength = EncKeyLengths[(int) FEncAlgorithm];
            TSBJWKeyAlgorithm Algorithm = FKeyAlgorithm;
            if (Algorithm == TSBJWKeyAlgorithm.jwkalUnknown) {
                Algorithm = Kek.Length == CekLength ? TSBJWKeyAlgorithm.jwkalDirect : Kek.Length == 16 || Kek.Length == 24 || Kek.Length == 32 ? TSBJWKeyAlgorithm.jwkalA128KW + (Kek.Length - 16) / 8 : TSBJWKeyAlgorithm.jwkalUnknown;
            }
            if (Algorithm == TSBJWKeyAlgorithm.jwkalDirect) {
                Cek = Kek;
                FEncryptedKey = SBUtils.__Global.EmptyArray();
            }
            else if (Algorithm >= TSBJWKeyAlgorithm.jwkalA128GCMKW && Algorithm <= TSBJWKeyAlgorithm.jwkalA256GCMKW) {
                Cek = GetRandom(CekLength);
                KwIV = GetRandom(12);
                byte[] Sealed = Kek.Length == 16 + 8 * (Algorithm - TSBJWKeyAlgorithm.jwkalA128GCMKW) ? AESGCM(Kek, KwIV, SBUtils.__Global.EmptyArray(), Cek, true) : null;
                FEncryptedKey = Sealed != null ? SBBufferUtils.__Global.CloneArray(Sealed, 0, CekLength) : null;
                KwTag = Sealed != null ? SBBufferUtils.__Global.CloneArray(Sealed, CekLength, 16) : null;
            }
            else {
                if (Algorithm < TSBJWKeyAlgorithm.jwkalA128KW || Algorithm > TSBJWKeyAlgorithm.jwkalA256KW) {
                    throw new EElJWCryptoError("Unsupported key algorithm");
                }
                Cek = GetRandom(CekLength);
                FEncryptedKey = Kek.Length == 16 + 8 * (Algorithm - TSBJWKeyAlgorithm.jwkalA128KW) ? AESKeyWrap(Kek, Cek, true) : null;
            }
            if (Cek.Length != CekLength || FEncryptedKey == null) {
                throw new EElJWCryptoError("The key size does not match the algorithm");
            }
            SBJSON.TElJsonObject Header = new SBJSON.TElJsonObject();
            try {
                Header.Assign(FProtectedHeader);
                UpdateHeadersFromKey(Header, UnprotectedHeader, null, CurrentKey);
                SetStringValueInHeaders(Header, UnprotectedHeader, null, "alg", SKeyAlgorithmValues[(int) Algorithm]);
                if (KwIV != null) {
                    SetStringValueInHeaders(Header, UnprotectedHeader, null, "iv", __Global.Base64UrlEncodeBytes(KwIV));
                    SetStringValueInHeaders(Header, UnprotectedHeader, null, "tag", __Global.Base64UrlEncodeBytes(KwTag));
                }
                Header.SetStringValue("enc", SEncAlgorithmValues[(int) FEncAlgorithm]);
                if (FCompression == TSBJWCompression.jwcDeflate) {
                    Header.SetStringValue("zip", "DEF");
                }
                else {
                    Header.DeleteValue("zip");
                }
                FEncodedHeader = __Global.Base64UrlEncode(Header.Write());
            }
            finally {
                Header.Free();
            }
            byte[] Data = FCompression == TSBJWCompression.jwcDeflate ? Deflate(FData, true) : FData;
            if (FEncAlgorithm > TSBJWEncAlgorithm.jwealA256CBC_HS512) {
                FIV = GetRandom(12);
                byte[] Sealed = AESGCM(Cek, FIV, GetAad(), Data, true);
                FCiphertext = SBBufferUtils.__Global.CloneArray(Sealed, 0, Data.Length);
                FTag = SBBufferUtils.__Global.CloneArray(Sealed, Data.Length, 16);
                return;
            }
            FIV = GetRandom(16);
            FCiphertext = SBSymmetricCrypto.TElSymmetricCrypto.Encrypt(AESAlgorithm(CekLength / 2), SBBufferUtils.__Global.CloneArray(Cek, CekLength / 2, CekLength / 2), FIV, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC, Data);
            FTag = CalcTag(FEncAlgorithm, Cek, GetAad());
        }
        
        /// <summary>
        /// One recipient of parsed input: alg/enc/zip are looked up per recipient, then protected, then unprotected header.
        /// On success the payload, headers and algorithms are stored.
        /// </summary>
        protected internal TSBJWDecryptionResult DecryptParsed(SBJSON.TElJsonObject Header, SBJSON.TElJsonObject UnprotectedHeader, SBJSON.TElJsonObject PerRecipientHeader, TElJWKey Key) {
            int Alg = Array.IndexOf(SKeyAlgorithmValues, GetStringValueFromHeaders(Header, UnprotectedHeader, PerRecipientHeader, false, "alg", ""));
            int Enc = Array.IndexOf(SEncAlgorithmValues, GetStringValueFromHeaders(Header, UnprotectedHeader, PerRecipientHeader, false, "enc", ""));
            string Zip = GetStringValueFromHeaders(Header, UnprotectedHeader, PerRecipientHeader, false, "zip", "");
            if (Alg <= 0 || Enc < 0 || FIV.Length != (Enc > (int) TSBJWEncAlgorithm.jwealA256CBC_HS512 ? 12 : 16)) {
                return TSBJWDecryptionResult.jwdrInvalidInput;
            }
            TElJWKey CurrentKey = GetKey("", TSBJWKeyType.jwkOctetSequence, 0, 0, Key, null);
            byte[] Kek = CurrentKey != null ? CurrentKey.KeyValue : null;
            byte[] Cek = null;
            if (Kek != null && Alg == (int) TSBJWKeyAlgorithm.jwkalDirect) {
                Cek = Kek;
            }
            else if (Kek != null && Alg >= (int) TSBJWKeyAlgorithm.jwkalA128KW && Alg <= (int) TSBJWKeyAlgorithm.jwkalA256KW && Kek.Length == 16 + 8 * (Alg - (int) TSBJWKeyAlgorithm.jwkalA128KW)) {
                Cek = AESKeyWrap(Kek, FEncryptedKey, false);
                if (Cek == null) {
                    return TSBJWDecryptionResult.jwdrInvalidAuthTag;
                }
            }
            else if (Kek != null && Alg >= (int) TSBJWKeyAlgorithm.jwkalA128GCMKW && Alg <= (int) TSBJWKeyAlgorithm.jwkalA256GCMKW && Kek.Length == 16 + 8 * (Alg - (int) TSBJWKeyAlgorithm.jwkalA128GCMKW)) {
                byte[] KwTag = __Global.Base64UrlDecodeBytes(GetStringValueFromHeaders(Header, UnprotectedHeader, PerRecipientHeader, false, "tag", ""));
                Cek = KwTag.Length == 16 ? AESGCM(Kek, __Global.Base64UrlDecodeBytes(GetStringValueFromHeaders(Header, UnprotectedHeader, PerRecipientHeader, false, "iv", "")), SBUtils.__Global.EmptyArray(), SBBufferUtils.__Global.SBConcatArrays(FEncryptedKey, KwTag), false) : null;
                if (Cek == null) {
                    return TSBJWDecryptionResult.jwdrInvalidAuthTag;
                }
            }
            if (Cek == null || Cek.Length != EncKeyLengths[Enc]) {
                return TSBJWDecryptionResult.jwdrKeyNotFound;
            }
            // GCM opens and checks its tag in one call (a failed check gives no tag to match); the CBC-HMAC tag is compared in
            // full before anything is decrypted.
            bool Gcm = Enc > (int) TSBJWEncAlgorithm.jwealA256CBC_HS512;
            byte[] Data = Gcm && FTag.Length == 16 ? AESGCM(Cek, FIV, GetAad(), SBBufferUtils.__Global.SBConcatArrays(FCiphertext, FTag), false) : null;
            byte[] Tag = Gcm ? (Data != null ? FTag : SBUtils.__Global.EmptyArray()) : CalcTag((TSBJWEncAlgorithm) Enc, Cek, GetAad());
            int Diff = Tag.Length ^ FTag.Length;
            for (int K = 0; K < Tag.Length && K < FTag.Length; K++) Diff |= Tag[K] ^ FTag[K];
            if (Diff != 0) {
                return TSBJWDecryptionResult.jwdrInvalidAuthTag;
            }
            Data = Data ?? SBSymmetricCrypto.TElSymmetricCrypto.Decrypt(AESAlgorithm(Cek.Length / 2), SBBufferUtils.__Global.CloneArray(Cek, Cek.Length / 2, Cek.Length / 2), FIV, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC, FCiphertext);
            if (Zip.Length > 0) {
                try {
                    Data = Zip == "DEF" ? Deflate(Data, false) : null;
                }
                catch (Exception) {
                    Data = null;
                }
                if (Data == null) {
                    return TSBJWDecryptionResult.jwdrInvalidCompression;
                }
            }
            FData = Data;
            FKeyAlgorithm = (TSBJWKeyAlgorithm) Alg;
            FEncAlgorithm = (TSBJWEncAlgorithm) Enc;
            FCompression = Zip.Length > 0 ? TSBJWCompression.jwcDeflate : TSBJWCompression.jwcNone;
            FProtectedHeader.Assign(Header);
            FUnprotectedHeader.Assign(UnprotectedHeader);
            return TSBJWDecryptionResult.jwdrSuccess;
        }
        
        /// <summary>
        /// The compact form has no unprotected header and no AAD of its own, so AddAuthData must be empty.
        /// </summary>
        public string EncryptToCompact(TElJWKey Key) {
            if (FAddAuthData.Length > 0) {
                throw new EElJWCryptoError("Additional authenticated data needs the JSON serialization");
            }
            Encrypt(null, Key);
            return FEncodedHeader + "." + __Global.Base64UrlEncodeBytes(FEncryptedKey) + "." + __Global.Base64UrlEncodeBytes(FIV) + "." + __Global.Base64UrlEncodeBytes(FCiphertext) + "." + __Global.Base64UrlEncodeBytes(FTag);
        }
        
        /// <summary>
        /// The flattened JSON form; the unprotected header is a copy of the property, with what encrypting placed there.
        /// </summary>
        public SBJSON.TElJsonObject EncryptToJSON(TElJWKey Key) {
            SBJSON.TElJsonObject Result = new SBJSON.TElJsonObject();
            SBJSON.TElJsonObject Unprotected = new SBJSON.TElJsonObject();
            try {
                Unprotected.Assign(FUnprotectedHeader);
                Encrypt(Unprotected, Key);
                Result.SetStringValue("protected", FEncodedHeader);
                if (Unprotected.Count > 0) {
                    Result.SetObject("unprotected", Unprotected);
                }
                __Global.SaveStringToJSON(Result, "encrypted_key", __Global.Base64UrlEncodeBytes(FEncryptedKey));
                Result.SetStringValue("iv", __Global.Base64UrlEncodeBytes(FIV));
                Result.SetStringValue("ciphertext", __Global.Base64UrlEncodeBytes(FCiphertext));
                Result.SetStringValue("tag", __Global.Base64UrlEncodeBytes(FTag));
                __Global.SaveStringToJSON(Result, "aad", __Global.Base64UrlEncodeBytes(FAddAuthData));
            }
            catch (Exception) {
                Result.Free();
                throw;
            }
            finally {
                Unprotected.Free();
            }
            return Result;
        }
        
        /// <summary>
        /// Compact or JSON text (any '{' means JSON). Results gets one entry per recipient (one for compact and flattened
        /// input); input that cannot be parsed gives jwdrInvalidInput. True when a recipient decrypted; Plaintext then holds
        /// the payload and AddAuthData the message's "aad".
        /// </summary>
        public bool TryDecrypt(string Text, TElJWKey Key) {
            SBJSON.TElJsonObject Json = null;
            SBJSON.TElJsonObject Header = null;
            SBJSON.TElJsonArray Recipients = null;
            FResults = new TSBJWDecryptionResult[] { TSBJWDecryptionResult.jwdrInvalidInput };
            try {
                try {
                    if (SBStrUtils.__Global.StringIndexOf(Text, '{') >= 0) {
                        Json = __Global.GetJSONObject(SBJSON.TElJsonEntity.Read(Text), true);
                        FEncodedHeader = __Global.GetJSONValueIfExists(Json, "protected", "");
                        FEncryptedKey = __Global.GetJSONByteArrayUrl(Json, "encrypted_key", false);
                        FIV = __Global.GetJSONByteArrayUrl(Json, "iv", true);
                        FCiphertext = __Global.GetJSONByteArrayUrl(Json, "ciphertext", true);
                        FTag = __Global.GetJSONByteArrayUrl(Json, "tag", true);
                        FAddAuthData = __Global.GetJSONByteArrayUrl(Json, "aad", false);
                        Recipients = Json.GetArrayIfExists("recipients");
                    }
                    else {
                        string[] Parts = Text.Trim().Split('.');
                        if (Parts.Length != 5) {
                            return false;
                        }
                        FEncodedHeader = Parts[0];
                        FEncryptedKey = __Global.Base64UrlDecodeBytes(Parts[1]);
                        FIV = __Global.Base64UrlDecodeBytes(Parts[2]);
                        FCiphertext = __Global.Base64UrlDecodeBytes(Parts[3]);
                        FTag = __Global.Base64UrlDecodeBytes(Parts[4]);
                        FAddAuthData = SBUtils.__Global.EmptyArray();
                    }
                    Header = FEncodedHeader.Length > 0 ? __Global.GetJSONObject(SBJSON.TElJsonEntity.Read(__Global.Base64UrlDecode(FEncodedHeader)), true) : new SBJSON.TElJsonObject();
                }
                catch (Exception) {
                    return false;
                }
                SBJSON.TElJsonObject Unprotected = Json != null ? Json.GetObjectIfExists("unprotected") : null;
                if (Recipients == null) {
                    FResults[0] = DecryptParsed(Header, Unprotected, Json != null ? Json.GetObjectIfExists("header") : null, Key);
                }
                else {
                    FResults = new TSBJWDecryptionResult[Recipients.Length];
                    for (int I = 0; I < Recipients.Length; I++) {
                        FEncryptedKey = __Global.GetJSONByteArrayUrl(Recipients.GetObject(I), "encrypted_key", false);
                        FResults[I] = DecryptParsed(Header, Unprotected, Recipients.GetObject(I).GetObjectIfExists("header"), Key);
                        if (FResults[I] == TSBJWDecryptionResult.jwdrSuccess) {
                            break;
                        }
                    }
                }
            }
            finally {
                if (Header != null) {
                    Header.Free();
                }
                if (Json != null) {
                    Json.Free();
                }
            }
            return Array.IndexOf(FResults, TSBJWDecryptionResult.jwdrSuccess) >= 0;
        }
        
        public TSBJWKeyAlgorithm KeyAlgorithm {
            get {
                return FKeyAlgorithm;
            }
            set {
                FKeyAlgorithm = value;
            }
        }
        
        public TSBJWEncAlgorithm EncAlgorithm {
            get {
                return FEncAlgorithm;
            }
            set {
                FEncAlgorithm = value;
            }
        }
        
        public TSBJWCompression Compression {
            get {
                return FCompression;
            }
            set {
                FCompression = value;
            }
        }
        
        public byte[] AddAuthData {
            get {
                return FAddAuthData;
            }
            set {
                FAddAuthData = value ?? SBUtils.__Global.EmptyArray();
            }
        }
        
        public byte[] Plaintext {
            get {
                return GetData();
            }
            set {
                SetData(value ?? SBUtils.__Global.EmptyArray());
            }
        }
        
        public TSBJWDecryptionResult[] Results {
            get {
                return FResults;
            }
        }
    }
}
