using System;

namespace SBX509 
{
    public partial class TElX509Certificate {

        /// <summary>
        /// This method loads RSA key from a buffer formatted as described in PKCS#15 specification.
        ///             
        /// This method loads RSA key encoded in API-specific format and protected
        /// with a password. Password is used to derive the key that decrypts the key data.
        /// </summary>
        /// <param name="Buffer">
        /// Buffer, containing the key.
        /// </param>
        /// <param name="Password">
        /// Password for the key.
        /// </param>
        public void LoadKeyFromBufferPKCS15(byte[] Buffer, string Password) {
            int Pos = 0;
            bool Found = false;
            byte[] Key = null;
            byte[] Data = null;
            byte[] EncryptedPrivateKey = null;
            byte[] EncryptionSalt = null;
            byte[] EncryptionIV = null;
            byte[] DigestSalt = null;
            int DigestIterations = 0;
            byte[] Digest = null;
            byte[] DigestData = null;
            byte[] MAC = null;
            byte[] ComputedMAC = null;
            byte[] PrivateKey = null;
            byte[] PrivateKeyIV = null;
            byte[] PrimeP = null;
            byte[] PrimeQ = null;
            byte[] EncodedKey = null;
            SBUtils.__Global.SetLength(ref MAC, 0);
            SBUtils.__Global.SetLength(ref EncryptedPrivateKey, 0);
            SBUtils.__Global.SetLength(ref DigestSalt, 0);
            SBUtils.__Global.SetLength(ref EncryptionIV, 0);
            SBUtils.__Global.SetLength(ref PrivateKeyIV, 0);
            // The certificate must already hold RSA key material, because the modulus and public
            // exponent are taken from it when the private key is rebuilt.
            if (FKeyMaterial == default(SBPublicKeyCrypto.TElPublicKeyMaterial) || !(FKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)) {
                throw new EElX509Error(20495, "Invalid key material");
            }
            SBASN1Tree.TElASN1ConstrainedTag ASN1 = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try {
                // A result of -1 signals a parse failure; the returned position is not used
                // otherwise.
                Pos = ASN1.LoadFromBufferSingle(Buffer);
                if (Pos == -1) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                if (ASN1.Count != 1 || !ASN1.GetField(0).CheckType(0x30, true)) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                SBASN1Tree.TElASN1ConstrainedTag a2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(ASN1.GetField(0));
                // The outer layout is SEQUENCE { OID equal to SB_OID_PKCS15, [0] constructed }.
                if (a2.Count != 2 || !a2.GetField(0).CheckType(0x06, false) || !SBBufferUtils.__Global.CompareContent(SBConstants.__Global.SB_OID_PKCS15, SBASN1Tree.TElASN1CustomTag.op_Implicit(a2.GetField(0)).Content) || !a2.GetField(1).CheckType(0xA0, true)) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                a2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(a2.GetField(1));
                if (a2.Count != 1 || !a2.GetField(0).CheckType(0x30, true)) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                a2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(a2.GetField(0));
                // The layout here is SEQUENCE { INTEGER, SEQUENCE, ... }. Extra trailing fields
                // are allowed, and only the second field is entered.
                if (a2.Count < 2 || !a2.GetField(0).CheckType(0x02, false) || !a2.GetField(1).CheckType(0x30, true)) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                a2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(a2.GetField(1));
                Found = false;
                // The first constructed [0] in that sequence is taken and any other elements are
                // skipped. If it is absent, this is reported as a missing private key (20483)
                // rather than as malformed data.
                for (int i = 0, ending = a2.Count - 1; i <= ending; i++) {
                    if (a2.GetField(i).CheckType(0xA0, true)) {
                        a2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(a2.GetField(i));
                        Found = true;
                        break;
                    }
                }
                if (!Found) {
                    throw new EElX509Error(20483, "Private key not found");
                }
                Found = false;
                // The next levels are searched the same way: first [0], then its leading SEQUENCE,
                // then first [1], its leading SEQUENCE, and then first [2]. Each miss is reported
                // as invalid data.
                for (int i = 0, ending1 = a2.Count - 1; i <= ending1; i++) {
                    if (a2.GetField(i).CheckType(0xA0, true)) {
                        a2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(a2.GetField(i));
                        Found = true;
                        break;
                    }
                }
                if (!Found) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                if (a2.Count < 1 || !a2.GetField(0).CheckType(0x30, true)) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                a2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(a2.GetField(0));
                Found = false;
                for (int i = 0, ending2 = a2.Count - 1; i <= ending2; i++) {
                    if (a2.GetField(i).CheckType(0xA1, true)) {
                        a2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(a2.GetField(i));
                        Found = true;
                        break;
                    }
                }
                if (!Found) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                if (a2.Count < 1 || !a2.GetField(0).CheckType(0x30, true)) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                a2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(a2.GetField(0));
                Found = false;
                for (int i = 0, ending3 = a2.Count - 1; i <= ending3; i++) {
                    if (a2.GetField(i).CheckType(0xA2, true)) {
                        a2 = SBASN1Tree.TElASN1CustomTag.op_Implicit(a2.GetField(i));
                        Found = true;
                        break;
                    }
                }
                if (!Found) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                // The [2] element must begin with INTEGER, SET, SEQUENCE. The SET carries the
                // wrapped-key blob with its parameters, and the SEQUENCE carries the encrypted
                // private key.
                if (a2.Count < 3 || !a2.GetField(0).CheckType(0x02, false) || !a2.GetField(1).CheckType(0x31, true) || !a2.GetField(2).CheckType(0x30, true)) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                SBASN1Tree.TElASN1ConstrainedTag BlobSeq = SBASN1Tree.TElASN1CustomTag.op_Implicit(a2.GetField(1));
                SBASN1Tree.TElASN1ConstrainedTag DataSeq = SBASN1Tree.TElASN1CustomTag.op_Implicit(a2.GetField(2));
                if (!BlobSeq.GetField(0).CheckType(0xA3, true)) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                BlobSeq = SBASN1Tree.TElASN1CustomTag.op_Implicit(BlobSeq.GetField(0));
                // The [3] element must hold exactly four fields: INTEGER, [0] key-derivation
                // parameters, a SEQUENCE of key-encryption parameters, and the OCTET STRING with
                // the wrapped key.
                if (BlobSeq.Count != 4) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                if (!BlobSeq.GetField(0).CheckType(0x02, false) || !BlobSeq.GetField(1).CheckType(0xA0, true) || !BlobSeq.GetField(2).CheckType(0x30, true) || !BlobSeq.GetField(3).CheckType(0x04, false)) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                SBASN1Tree.TElASN1ConstrainedTag DigestSeq = SBASN1Tree.TElASN1CustomTag.op_Implicit(BlobSeq.GetField(1));
                SBASN1Tree.TElASN1ConstrainedTag EncryptionSeq = SBASN1Tree.TElASN1CustomTag.op_Implicit(BlobSeq.GetField(2));
                MAC = SBASN1Tree.TElASN1CustomTag.op_Implicit(BlobSeq.GetField(3)).Content;
                // The unwrap reads the last two 8-byte blocks, so at least 16 bytes are required.
                if ((MAC == null ? 0 : MAC.Length) < 16) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                // Key derivation must be PBKDF2 with parameters SEQUENCE { OCTET STRING salt,
                // INTEGER iterations }. Exactly these two fields are accepted.
                if (DigestSeq.Count != 2 || !DigestSeq.GetField(0).CheckType(0x06, false) || !SBBufferUtils.__Global.CompareContent(SBASN1Tree.TElASN1CustomTag.op_Implicit(DigestSeq.GetField(0)).Content, SBConstants.__Global.SB_OID_PBKDF2) || !DigestSeq.GetField(1).CheckType(0x30, true)) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                DigestSeq = SBASN1Tree.TElASN1CustomTag.op_Implicit(DigestSeq.GetField(1));
                if (DigestSeq.Count != 2 || !DigestSeq.GetField(0).CheckType(0x04, false) || !DigestSeq.GetField(1).CheckType(0x02, false)) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                DigestSalt = SBASN1Tree.TElASN1CustomTag.op_Implicit(DigestSeq.GetField(0)).Content;
                DigestIterations = SBASN1Tree.__Global.ASN1ReadInteger(SBASN1Tree.TElASN1CustomTag.op_Implicit(DigestSeq.GetField(1)));
                // Key encryption must be SB_OID_PWRI_KEK, whose parameter names DES-EDE3-CBC with
                // an OCTET STRING IV. That IV is used for the outer unwrap pass.
                if (EncryptionSeq.Count != 2 || !EncryptionSeq.GetField(0).CheckType(0x06, false) || !SBBufferUtils.__Global.CompareContent(SBASN1Tree.TElASN1CustomTag.op_Implicit(EncryptionSeq.GetField(0)).Content, SBConstants.__Global.SB_OID_PWRI_KEK)) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                if (!EncryptionSeq.GetField(1).CheckType(0x30, true)) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                EncryptionSeq = SBASN1Tree.TElASN1CustomTag.op_Implicit(EncryptionSeq.GetField(1));
                if (EncryptionSeq.Count != 2 || !EncryptionSeq.GetField(0).CheckType(0x06, false) || !SBBufferUtils.__Global.CompareContent(SBASN1Tree.TElASN1CustomTag.op_Implicit(EncryptionSeq.GetField(0)).Content, SBConstants.__Global.SB_OID_DES_EDE3_CBC)) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                if (!EncryptionSeq.GetField(1).CheckType(0x04, false)) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                EncryptionIV = SBASN1Tree.TElASN1CustomTag.op_Implicit(EncryptionSeq.GetField(1)).Content;
                // The encrypted data is SEQUENCE { OID SB_OID_DATA, algorithm SEQUENCE, [0]
                // primitive ciphertext }. The ciphertext is taken before DataSeq is replaced by
                // the algorithm sequence.
                if (DataSeq.Count != 3 || !DataSeq.GetField(0).CheckType(0x06, false) || !SBBufferUtils.__Global.CompareContent(SBASN1Tree.TElASN1CustomTag.op_Implicit(DataSeq.GetField(0)).Content, SBConstants.__Global.SB_OID_DATA) || !DataSeq.GetField(1).CheckType(0x30, true) || !DataSeq.GetField(2).CheckType(0x80, false)) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                EncryptedPrivateKey = SBASN1Tree.TElASN1CustomTag.op_Implicit(DataSeq.GetField(2)).Content;
                DataSeq = SBASN1Tree.TElASN1CustomTag.op_Implicit(DataSeq.GetField(1));
                // The private key itself must also be DES-EDE3-CBC, and its IV is kept for the
                // final decryption.
                if (DataSeq.Count != 2 || !DataSeq.GetField(0).CheckType(0x06, false) || !SBBufferUtils.__Global.CompareContent(SBASN1Tree.TElASN1CustomTag.op_Implicit(DataSeq.GetField(0)).Content, SBConstants.__Global.SB_OID_DES_EDE3_CBC) || !DataSeq.GetField(1).CheckType(0x04, false)) {
                    throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
                }
                PrivateKeyIV = SBASN1Tree.TElASN1CustomTag.op_Implicit(DataSeq.GetField(1)).Content;
            } finally {
                // FreeAndNil takes a ref object, so the tree goes through an object temporary and
                // is copied back afterwards.
                object tmp_ASN1 = ASN1;
                SBUtils.__Global.FreeAndNil(ref tmp_ASN1);
                ASN1 = (SBASN1Tree.TElASN1ConstrainedTag) tmp_ASN1;
            }
            // The 24-byte key derived here is only the key-encryption key. It unwraps the blob
            // held in MAC, not the private key itself. A wrong password still yields 24 bytes, and
            // the mistake only shows in the length-byte check after unwrapping.
            DeriveKeyPbkdf2(Password, DigestSalt, DigestIterations, 24, ref Key);
            SBUtils.__Global.SetLength(ref DigestData, 8);
            SBUtils.__Global.SetLength(ref Digest, 8);
            SBUtils.__Global.SetLength(ref ComputedMAC, 8);
            SBUtils.__Global.SetLength(ref Data, (MAC == null ? 0 : MAC.Length));
            // The blob is unwrapped in two 3DES-CBC passes. First the last two 8-byte blocks are
            // copied out, and the second-to-last serves as IV for decrypting the last block. This
            // is why the blob must be at least 16 bytes long.
            SBBufferUtils.__Global.SBMove(MAC, (MAC == null ? 0 : MAC.Length) - 16, DigestData, 0, 8);
            SBBufferUtils.__Global.SBMove(MAC, (MAC == null ? 0 : MAC.Length) - 8, Digest, 0, 8);
            // Decrypting the last block on its own gives the IV for the inner pass over every
            // block except the last.
            DecryptTripleDes(Key, DigestData, Digest, 0, 8, ref ComputedMAC, 0, false);
            // This is the inner pass over all blocks but the last, with ComputedMAC as IV, written
            // into Data from offset 0. For a 40-byte blob that is 32 bytes, which leaves
            // Data[32..39] to be filled next.
            DecryptTripleDes(Key, ComputedMAC, MAC, 0, (MAC == null ? 0 : MAC.Length) - 8, ref Data, 0, false);
            // The block already decrypted goes into the last 8 bytes, so Data now holds the whole
            // inner-layer plaintext at the blob's length.
            SBBufferUtils.__Global.SBMove(ComputedMAC, 0, Data, (MAC == null ? 0 : MAC.Length) - 8, 8);
            // This is the outer pass over all of Data, using the IV from the key-encryption
            // parameters. The result replaces MAC, whose length becomes that of Data.
            DecryptTripleDes(Key, EncryptionIV, Data, 0, (Data == null ? 0 : Data.Length), ref MAC, 0, false);
            // The unwrapped layout is a length byte, three check bytes, then a 24-byte key
            // starting at offset 4. Anything shorter than 4 + 24 = 28 bytes cannot hold it.
            if ((MAC == null ? 0 : MAC.Length) < 28) {
                throw new EElX509Error(513, "Invalid PKCS#15 ASN.1 data");
            }
            // The length byte must equal the 24-byte 3DES key size. Any other value is reported as
            // a wrong password, since a wrong key-encryption key leaves unpredictable bytes here.
            if (MAC[0] != 24) {
                throw new EElX509Error(20482, "Invalid password");
            }
            // Bytes 1 to 3 are tested against bytes 4 to 6, the first key bytes, and each pair
            // must OR to 0xFF. For example, key byte 0x3C passes with check byte 0xC3.
            if ((MAC[1] | MAC[4]) != 0xFF || (MAC[2] | MAC[5]) != 0xFF || (MAC[3] | MAC[6]) != 0xFF) {
                throw new EElX509Error(20485, "No private key found");
            }
            SBUtils.__Global.SetLength(ref EncryptionSalt, 24);
            // Bytes 4 to 27 of the unwrapped blob are the key that decrypts the private key, used
            // together with the IV from the content algorithm parameters.
            SBBufferUtils.__Global.SBMove(MAC, 4, EncryptionSalt, 0, 24);
            SBUtils.__Global.SetLength(ref PrivateKey, (EncryptedPrivateKey == null ? 0 : EncryptedPrivateKey.Length));
            // The return value is the number of plaintext bytes written, which can be less than
            // the ciphertext length. The buffer is trimmed to it so the ASN.1 parser sees no
            // trailing bytes.
            Pos = DecryptTripleDes(EncryptionSalt, PrivateKeyIV, EncryptedPrivateKey, 0, (EncryptedPrivateKey == null ? 0 : EncryptedPrivateKey.Length), ref PrivateKey, 0, true);
            SBUtils.__Global.SetLength(ref PrivateKey, Pos);
            ASN1 = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try {
                if (!ASN1.LoadFromBuffer(PrivateKey)) {
                    throw new EElX509Error(20485, "No private key found");
                }
                if (ASN1.Count != 1 || !ASN1.GetField(0).CheckType(0x30, true)) {
                    throw new EElX509Error(20485, "No private key found");
                }
                SBASN1Tree.TElASN1ConstrainedTag tmp = SBASN1Tree.TElASN1CustomTag.op_Implicit(ASN1.GetField(0));
                // The decrypted key must be a SEQUENCE of exactly five primitive fields. Only the
                // first two are used, as primes P and Q.
                if (tmp.Count != 5 || tmp.GetField(0).IsConstrained || tmp.GetField(1).IsConstrained || tmp.GetField(2).IsConstrained || tmp.GetField(3).IsConstrained || tmp.GetField(4).IsConstrained) {
                    throw new EElX509Error(20485, "No private key found");
                }
                PrimeP = SBASN1Tree.TElASN1CustomTag.op_Implicit(tmp.GetField(0)).Content;
                PrimeQ = SBASN1Tree.TElASN1CustomTag.op_Implicit(tmp.GetField(1)).Content;
            } finally {
                object tmp_ASN1 = ASN1;
                SBUtils.__Global.FreeAndNil(ref tmp_ASN1);
                ASN1 = (SBASN1Tree.TElASN1ConstrainedTag) tmp_ASN1;
            }
            // Key and Data are reused to hold the modulus and public exponent of the key material
            // already in the certificate. The container itself yields only the primes.
            Key = ((SBPublicKeyCrypto.TElRSAKeyMaterial)FKeyMaterial).PublicModulus;
            Data = ((SBPublicKeyCrypto.TElRSAKeyMaterial)FKeyMaterial).PublicExponent;
            if ((PrimeP == null ? 0 : PrimeP.Length) == 0 || (PrimeQ == null ? 0 : PrimeQ.Length) == 0) {
                throw new EElX509Error(20485, "No private key found");
            }
            if ((Key == null ? 0 : Key.Length) == 0 || (Data == null ? 0 : Data.Length) == 0) {
                throw new EElX509Error(20495, "Invalid key material");
            }
            // EncodePrivateKey is called twice. The first call has an unallocated output and Pos
            // 0, and Pos afterwards gives the size the next line allocates. The second call fills
            // that buffer. The private exponent argument is passed with length 0, so only modulus,
            // public exponent, P and Q carry data.
            Pos = 0;
            ((SBPublicKeyCrypto.TElRSAKeyMaterial)FKeyMaterial).EncodePrivateKey(Key, 0, (Key == null ? 0 : Key.Length), Data, 0, (Data == null ? 0 : Data.Length), Data, 0, 0, PrimeP, 0, (PrimeP == null ? 0 : PrimeP.Length), PrimeQ, 0, (PrimeQ == null ? 0 : PrimeQ.Length), ref EncodedKey, 0, ref Pos);
            SBUtils.__Global.SetLength(ref EncodedKey, Pos);
            ((SBPublicKeyCrypto.TElRSAKeyMaterial)FKeyMaterial).EncodePrivateKey(Key, 0, (Key == null ? 0 : Key.Length), Data, 0, (Data == null ? 0 : Data.Length), Data, 0, 0, PrimeP, 0, (PrimeP == null ? 0 : PrimeP.Length), PrimeQ, 0, (PrimeQ == null ? 0 : PrimeQ.Length), ref EncodedKey, 0, ref Pos);
            // The assembled key goes through the normal key loader. The check after it rejects the
            // result unless a private key is present and the key material reports itself valid.
            LoadKeyFromBuffer(EncodedKey, 0, Pos);
            if (!PrivateKeyExists || !FKeyMaterial.Valid) {
                throw new EElX509Error(20485, "No private key found");
            }

        }

        /// <summary>
        /// This method loads RSA key in PKCS#15 format from a stream.
        /// </summary>
        /// <param name="Stream">
        /// Stream, containing the key.
        /// </param>
        /// <param name="Password">
        /// Password for the key.
        /// </param>
        /// <param name="Count">
        /// The number of bytes to read. If it's equal to 0, the method reads all available data from the stream.
        /// </param>
        public void LoadKeyFromStreamPKCS15(System.IO.Stream Stream, string Password, int Count = 0) {
            // A Count of 0 means all remaining bytes, and a nonzero Count is capped at what
            // remains. The whole input is held in one array.
            byte[] Buf = null;
            if (Count == 0) {
                Count = (int) SBStreams.__Global.StreamBytesRemaining(Stream);
            } else {
                Count = (int) SBUtils.__Global.Min(SBStreams.__Global.StreamBytesRemaining(Stream), Count);
            }
            SBUtils.__Global.SetLength(ref Buf, Count);
            try {
                SBStreams.__Global.StreamRead(Stream, Buf, 0, (Buf == null ? 0 : Buf.Length));
                LoadKeyFromBufferPKCS15(Buf, Password);
            }
            finally {
                SBUtils.__Global.ReleaseArray(ref Buf);
            }
        }

        /// <summary>
        /// This method loads an X.509 certificate from a stream.
        ///             
        /// This method loads an X.509 certificate encoded in DER encoding from a stream.
        /// </summary>
        /// <param name="Stream">
        /// The stream to read from.
        /// </param>
        /// <param name="Count">
        /// The number of bytes to read. If it's equal to 0, the method reads all available data from the stream.
        /// </param>
        public void LoadFromStream(System.IO.Stream Stream, int Count = 0) {
            byte[] Buf = null;
            if (Count == 0) {
                Count = (int) SBStreams.__Global.StreamBytesRemaining(Stream);
            } else {
                Count = (int) SBUtils.__Global.Min(SBStreams.__Global.StreamBytesRemaining(Stream), Count);
            }
            SBUtils.__Global.SetLength(ref Buf, Count);
            try {
                SBStreams.__Global.StreamRead(Stream, Buf, 0, (Buf == null ? 0 : Buf.Length));
                LoadFromBuffer(Buf);
            }
            finally {
                SBUtils.__Global.ReleaseArray(ref Buf);
            }
        }

        /// <summary>
        /// This method loads a private key from a stream.
        ///             
        /// This method loads a private key in API specific format and protected
        /// with a password (API format protects each individual key component with a
        /// password, and then packages both encrypted and cleartext components in a
        /// structure).
        /// </summary>
        /// <param name="Stream">
        /// Stream containing the key.
        /// </param>
        /// <param name="Count">
        /// The number of bytes to read. If it's equal to 0, the method reads all available data from the stream.
        /// </param>
        public void LoadKeyFromStream(System.IO.Stream Stream, int Count = 0) {
            byte[] Buf = null;
            if (Count == 0) {
                Count = (int) SBStreams.__Global.StreamBytesRemaining(Stream);
            } else {
                Count = (int) SBUtils.__Global.Min(Count, SBStreams.__Global.StreamBytesRemaining(Stream));
            }
            // An empty or exhausted stream returns without loading anything and without an error.
            if (Count <= 0) {
                return;
            }
            SBUtils.__Global.SetLength(ref Buf, Count);
            try {
                SBStreams.__Global.StreamRead(Stream, Buf, 0, Count);
                LoadKeyFromBuffer(Buf);
            }
            finally {
                SBUtils.__Global.ReleaseArray(ref Buf);
            }
        }

        /// <summary>
        /// This method loads a private key from a stream.
        ///             
        /// This method reads a private key encoded in PEM encoding from the stream
        /// and decrypts it with the given passphrase. If the private key was successfully
        /// read and decrypted, the method loads it, otherwise a not-zero code is
        /// returned and means the operation failed.
        /// </summary>
        /// <param name="Stream">
        /// Stream, containing the key.
        /// </param>
        /// <param name="PassPhrase">
        /// Passphrase to decrypt the data.
        /// </param>
        /// <param name="Count">
        /// The number of bytes to read. If it's 0, the method reads all the data available from the stream.
        /// </param>
        public int LoadKeyFromStreamPEM(System.IO.Stream Stream, string PassPhrase, int Count = 0) {
            int Result = 0;

            byte[] Buf = null;
            if (Count == 0) {
                Count = (int) SBStreams.__Global.StreamBytesRemaining(Stream);
            } else {
                Count = (int) SBUtils.__Global.Min(Count, SBStreams.__Global.StreamBytesRemaining(Stream));
            }
            SBUtils.__Global.SetLength(ref Buf, Count);
            try {
                // When there are no bytes to read, error code 7427 is returned and the PEM parser
                // is never called.
                if (Count <= 0) {
                    Result = 7427;
                    return Result;
                }
                SBStreams.__Global.StreamRead(Stream, Buf, 0, (Buf == null ? 0 : Buf.Length));
                Result = LoadKeyFromBufferPEM(Buf, PassPhrase);

                return Result;

            }
            finally {
                SBUtils.__Global.ReleaseArray(ref Buf);
            }
        }

        /// <summary>
        /// This method loads an X.509 certificate from a stream.
        ///             
        /// This method reads an X.509 certificate first from DER encoding and, if that attempt fails,
        /// from PEM encoding from the stream and decrypts it with the given passphrase.If the private key was successfully
        /// read and decrypted, the method loads it, otherwise a not-zero code is
        /// returned and means the operation failed. If the certificate is loaded successfully, the method returns "0".
        /// </summary>
        /// <param name="Stream">
        /// Stream, containing the key.
        /// </param>
        /// <param name="PassPhrase">
        /// Passphrase to decrypt the data.
        /// </param>
        /// <param name="Count">
        /// The number of bytes to read. If it's 0, the method reads all the data available from the stream.
        /// </param>
        public int LoadFromStreamPEM(System.IO.Stream Stream, string PassPhrase, int Count = 0) {
            int Result = 0;

            byte[] Buf = null;
            if (Count == 0) {
                Count = (int) SBStreams.__Global.StreamBytesRemaining(Stream);
            } else {
                Count = (int) SBUtils.__Global.Min(Count, SBStreams.__Global.StreamBytesRemaining(Stream));
            }
            SBUtils.__Global.SetLength(ref Buf, Count);
            try {
                // When there are no bytes to read, error code 7425 is returned and the PEM parser
                // is never called.
                if (Count <= 0) {
                    Result = 7425;
                    return Result;
                }
                SBStreams.__Global.StreamRead(Stream, Buf, 0, (Buf == null ? 0 : Buf.Length));
                Result = LoadFromBufferPEM(Buf, PassPhrase);

                return Result;
            }
            finally {
                SBUtils.__Global.ReleaseArray(ref Buf);
            }
        }

        /// <summary>
        /// Loads a certificate and, optionally, its private key from a stream.
        ///             
        /// This method reads a certificate and, optionally, its private key
        /// from a stream and loads it to the component. The stream must contain
        /// the data in PKCS#12 format. Certificate and private key stores are
        /// protected with the same password.
        /// </summary>
        /// <param name="Stream">
        /// Stream to read the data from.
        /// </param>
        /// <param name="Password">
        /// Password for certificate and key stores.
        /// </param>
        /// <param name="Count">
        /// The number of bytes to read. If it's 0, the method reads all the data available from the stream.
        /// </param>
        public int LoadFromStreamPFX(System.IO.Stream Stream, string Password, int Count = 0) {
            byte[] Buf = null;
            if (Count == 0) {
                Count = (int) SBStreams.__Global.StreamBytesRemaining(Stream);
            } else {
                Count = (int) SBUtils.__Global.Min(Count, SBStreams.__Global.StreamBytesRemaining(Stream));
            }
            SBUtils.__Global.SetLength(ref Buf, Count);
            SBStreams.__Global.StreamRead(Stream, Buf, 0, (Buf == null ? 0 : Buf.Length));
            int Result = LoadFromBufferPFX(Buf, Password);
            SBUtils.__Global.ReleaseArray(ref Buf);
            return Result;
        }

        /// <summary>
        /// Loads a certificate from a stream.
        ///             
        /// This method loads a certificate from a stream containing the object in
        /// any supported format. Currently supported formats are DER, PEM, SPC,
        /// PFX / P12 and PVK. 
        /// </summary>
        /// <param name="Stream">
        /// The stream to read from.
        /// </param>
        /// <param name="Password">
        /// The password to a PFX or private key.
        /// </param>
        /// <param name="Count">
        /// Length of data to read.
        /// </param>
        public int LoadFromStreamAuto(System.IO.Stream Stream, string Password, int Count) {
            byte[] Buf = null;
            // Count has no default here, but 0 still means all remaining bytes.
            if (Count == 0) {
                Count = (int) SBStreams.__Global.StreamBytesRemaining(Stream);
            } else {
                Count = (int) SBUtils.__Global.Min(Count, SBStreams.__Global.StreamBytesRemaining(Stream));
            }
            SBUtils.__Global.SetLength(ref Buf, Count);
            SBStreams.__Global.StreamRead(Stream, Buf, 0, (Buf == null ? 0 : Buf.Length));
            int Result = LoadFromBufferAuto(Buf, 0, (Buf == null ? 0 : Buf.Length), Password);
            SBUtils.__Global.ReleaseArray(ref Buf);
            return Result;
        }

        /// <summary>
        /// Loads a key from a stream.
        ///             
        /// This method loads a key from a stream containing the object in
        /// any supported format. Currently supported formats are DER, PEM, PFX,
        /// PVK and PKCS8 
        /// </summary>
        /// <param name="Stream">
        /// The stream to read from.
        /// </param>
        /// <param name="Password">
        /// The password to a PFX or private key.
        /// </param>
        /// <param name="Count">
        /// Length of data to read.
        /// </param>
        public int LoadKeyFromStreamAuto(System.IO.Stream Stream, string Password, int Count) {
            byte[] Buf = null;
            if (Count == 0) {
                Count = (int) SBStreams.__Global.StreamBytesRemaining(Stream);
            } else {
                Count = (int) SBUtils.__Global.Min(Count, SBStreams.__Global.StreamBytesRemaining(Stream));
            }
            SBUtils.__Global.SetLength(ref Buf, Count);
            SBStreams.__Global.StreamRead(Stream, Buf, 0, (Buf == null ? 0 : Buf.Length));
            int Result = LoadKeyFromBufferAuto(Buf, 0, (Buf == null ? 0 : Buf.Length), Password);
            SBUtils.__Global.ReleaseArray(ref Buf);
            return Result;
        }

        /// <summary>
        /// This method loads a private key from a stream.
        ///             
        /// This method loads a PVK-formatted key from a stream. You can use this method for
        /// keys created with the MS command-line tool pvk.exe. 
        /// </summary>
        /// <param name="Stream">
        /// Stream, containing the key.
        /// </param>
        /// <param name="Password">
        /// Password for the key.
        /// </param>
        /// <param name="Count">
        /// The number of bytes to read. If it's equal to 0, the method reads all available data from the stream.
        /// </param>
        public int LoadKeyFromStreamPVK(System.IO.Stream Stream, string Password, int Count = 0) {
            byte[] Buf = null;
            if (Count == 0) {
                Count = (int) SBStreams.__Global.StreamBytesRemaining(Stream);
            } else {
                Count = (int) SBUtils.__Global.Min(Count, SBStreams.__Global.StreamBytesRemaining(Stream));
            }
            SBUtils.__Global.SetLength(ref Buf, Count);
            SBStreams.__Global.StreamRead(Stream, Buf, 0, (Buf == null ? 0 : Buf.Length));
            int Result = LoadKeyFromBufferPVK(Buf, Password);
            SBUtils.__Global.ReleaseArray(ref Buf);
            return Result;
        }

        /// <summary>
        /// Loads a PKCS#7 SPC (certificates-only) structure from a stream.
        ///             
        /// Loads a PKCS#7 SPC (certificates-only) structure from a stream.
        /// </summary>
        /// <param name="Stream">
        /// A stream to read from.
        /// </param>
        /// <param name="Count">
        /// The number of bytes to read. If it's 0, all the data available from the stream is read.
        /// </param>
        public int LoadFromStreamSPC(System.IO.Stream Stream, int Count = 0) {
            int Result = 0;

            byte[] Buf = null;
            if (Count == 0) {
                Count = (int) SBStreams.__Global.StreamBytesRemaining(Stream);
            } else {
                Count = (int) SBUtils.__Global.Min(Count, SBStreams.__Global.StreamBytesRemaining(Stream));
            }
            SBUtils.__Global.SetLength(ref Buf, Count);
            try {
                SBStreams.__Global.StreamRead(Stream, Buf, 0, (Buf == null ? 0 : Buf.Length));
                Result = LoadFromBufferSPC(Buf);

                return Result;
            }
            finally {
                SBUtils.__Global.ReleaseArray(ref Buf);
            }
        }

        /// <summary>
        /// This method loads a private key from a stream.
        ///             
        /// This method is specific to Microsoft certificate stores (WinNT/WinXP/2003 etc.)
        /// </summary>
        /// <param name="Stream">
        /// Stream containing the key.
        /// </param>
        /// <param name="Count">
        /// The number of bytes to read. If it's equal to 0, the method reads all available data from the stream.
        /// </param>
        public int LoadKeyFromStreamMS(System.IO.Stream Stream, int Count = 0) {
            byte[] Buf = null;
			// Unlike the other stream loaders, a zero Count here takes the full stream size rather
			// than the bytes left after the current position. A nonzero Count is used as given,
			// not capped.
			if (Count == 0)
			{
				Count = (int)SBStreams.__Global.StreamSize(Stream);
			}
			SBUtils.__Global.SetLength(ref Buf, Count);
			SBStreams.__Global.StreamRead(Stream, Buf, 0, (Buf == null ? 0 : Buf.Length));

            int Result = LoadKeyFromBufferMS(Buf);
            SBUtils.__Global.ReleaseArray(ref Buf);
            return Result;
        }

        /// <summary>
        /// This method loads a private key in PKCS#8 format from a stream.
        ///             
        /// This method loads a private key in PKCS#8 format, either plain or encrypted
        /// from a stream.
        /// </summary>
        /// <param name="Stream">
        /// Stream, containing the key.
        /// </param>
        /// <param name="Password">
        /// Passphrase to decrypt the data.
        /// </param>
        /// <param name="Count">
        /// The number of bytes to read. If it's 0, the method reads all the data available from the stream.
        /// </param>
        public int LoadKeyFromStreamPKCS8(System.IO.Stream Stream, string Password, int Count = 0) {
            SBPKCS8.TElPKCS8PrivateKey Key = new SBPKCS8.TElPKCS8PrivateKey();
            try {
                // Count is forwarded as given. A nonzero result from the PKCS#8 loader is returned
                // unchanged and nothing is loaded, though the key object is still freed in the
                // finally block.
                int result = Key.LoadFromStream(Stream, Password, Count);
                if (result != 0) {
                    return result;
                }
                // Only the decoded key material is passed on; the PKCS#8 wrapper object is freed.
                LoadKeyFromBuffer(Key.KeyMaterial, 0, (Key.KeyMaterial == null ? 0 : Key.KeyMaterial.Length));
            }
            finally {
                object tmp_Key = Key;
                SBUtils.__Global.FreeAndNil(ref tmp_Key);
                Key = (SBPKCS8.TElPKCS8PrivateKey) tmp_Key;
            }

            return 0;
        }

        /// <summary>
        /// Always returns -1.
        /// </summary>
        public int LoadKeyFromStreamNET(System.IO.Stream Stream, string Password, int Count = 0) {
            // The stream is not read and its position does not change.
            int Result = -1;
            return Result;
        }
    }
}
