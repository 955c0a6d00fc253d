/*
 * Holds the protection settings of a key container element and applies them. The settings are a
 * mode that is read from and written to ASN.1 and, for password mode, the algorithms, derivation
 * parameters, salt and wrapped master key. F and m stretch a password through an iterated keyed
 * hash into a cipher key, IV and MAC key, which unwrap (s) or wrap (N) the master key. Once
 * unlocked, the master key feeds P, which derives per-element keys from a caller's salt. Mode 1
 * forwards unlock, lock and key requests up the fyy parent chain, and mode 0 yields empty keys.
 * Passwords, hints and retry decisions come from the fza handler, so without one every password
 * path fails.
 */
namespace sbx240k {

    using System;

    internal sealed class AEI : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Protection mode that every operation switches on. 0 means no protection, 1 defers to the
        /// parent in fyy, and 2 uses the password fields below. Any other value makes most calls
        /// throw 88126.
        /// </summary>
        protected internal int C;
        /// <summary>
        /// Derivation parameters used with the password in H and s, under the labels "masterkey"
        /// and "mastermdc". Written as the first field of the info sequence.
        /// </summary>
        protected internal AEl G;
        /// <summary>
        /// Derivation parameters used with the unlocked master key in P, under the labels
        /// "encryption" and "mdc". Written as the second field of the info sequence.
        /// </summary>
        protected internal AEl o;
        /// <summary>
        /// Cipher OID. It selects the key and block lengths and the CBC cipher instance, and an OID
        /// the factory does not support raises 88081.
        /// </summary>
        protected internal byte[] t;
        /// <summary>
        /// Cipher AlgorithmIdentifier parameters, read by T and written back unchanged by a.
        /// </summary>
        protected internal byte[] fyv;
        /// <summary>
        /// Hash OID for the element MAC. Its digest size in bytes sets both the MAC key length and
        /// the length of the MAC tail in s and N.
        /// </summary>
        protected internal byte[] fyw;
        /// <summary>
        /// Its n is passed as the salt for the password derivation, and its u holds the wrapped
        /// master key that H unwraps and s replaces.
        /// </summary>
        protected internal AES A;
        protected internal string p;
        /// <summary>
        /// Unwrapped master key. In mode 2, N treats a non-empty value as unlocked, and P empties
        /// it, so a freshly reset or parsed object starts locked.
        /// </summary>
        protected internal byte[] fyx;
        /// <summary>
        /// Parent whose protection is used in mode 1. It is shared, never copied or freed here.
        /// </summary>
        protected internal AEI fyy;
        /// <summary>
        /// Provider handed to every key object. The MAC paths cast it to TElBuiltInCryptoProvider
        /// to read its hardware policy, so another provider type ends in a NullReferenceException
        /// there.
        /// </summary>
        protected internal SBCryptoProv.TElCustomCryptoProvider fyz;
        /// <summary>
        /// Callback target for passwords, hints and retry decisions. Each wrapper below returns
        /// false when it is null.
        /// </summary>
        protected internal AEo fza;
        /// <summary>
        /// Passed unchanged as the first argument to each fza callback. Both constructors set it to
        /// null.
        /// </summary>
        protected internal AEM n;

        /// <summary>
        /// Adapter that only reorders arguments for F. Every key derivation in the class goes
        /// through it.
        /// </summary>
        protected internal byte[] y(AEl kdf, byte[] secret, int length, string label, byte[] salt)
        {
            return F(kdf, secret, label, salt, length);
        }

        /// <summary>
        /// Unlocks mode 2 by recovering the master key into fyx. Each attempt derives a key, IV and
        /// MAC key from a candidate password and tries to decrypt A.u with them. The first attempt
        /// uses the given password when passwordGiven is true; later attempts ask the handler. The
        /// call returns only on success and otherwise throws 88139.
        /// </summary>
        protected internal void H(string password, bool passwordGiven)
        {
            string current = null;
            int keyLength = 0;
            int blockLength = 0;
            SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory factory = new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory(SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto);
            try
            {
                // Lengths are resolved before the loop so that each attempt can split its derived
                // material into a key and an IV.
                if (!factory.GetDefaultKeyAndBlockLengths(SBConstants.__Global.GetAlgorithmByOID(this.t, false), ref keyLength, ref blockLength))
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(this.t)));
            }
            finally
            {
                object holder = factory;
                SBUtils.__Global.FreeAndNil(ref holder);
            }

            int digestSize = SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(fyw) >> 3;
            bool unlocked = false;
            byte[] passwordBytes = null, keyMaterial = null;
            do
            {
                // The supplied password is used only once. Clearing the flag makes every later
                // round ask the handler for a password instead.
                if (passwordGiven)
                {
                    current = password;
                    passwordGiven = false;
                }
                else if (!i(ref current))
                {
                    break;
                }

                try
                {
                    try
                    {
                        passwordBytes = SBStrUtils.__Global.StrToUTF8(current);
                        // Example: a 32-byte key with a 16-byte block asks for 48 bytes. Bytes 0
                        // to 31 become the key and bytes 32 to 47 the IV.
                        keyMaterial = y(this.G, passwordBytes, keyLength + blockLength, "masterkey", this.A.n);
                        byte[] key = SBBufferUtils.__Global.CloneArray(keyMaterial, 0, keyLength);
                        byte[] iv = SBBufferUtils.__Global.CloneArray(keyMaterial, keyLength, blockLength);
                        byte[] macKey = y(this.G, passwordBytes, digestSize, "mastermdc", this.A.n);
                        // A wrong password surfaces here as an exception from s, usually a MAC
                        // mismatch. The exception skips setting unlocked and lands in the catch.
                        fyx = UnwrapMasterKey(key, iv, macKey);
                        unlocked = true;
                    }
                    finally
                    {
                        // Password bytes and derived material are released whether the attempt
                        // succeeded or threw.
                        SBUtils.__Global.ReleaseArray(ref passwordBytes, true);
                        SBUtils.__Global.ReleaseArray(ref keyMaterial, true);
                    }
                }
                catch (Exception ex)
                {
                    // Logs only when a dumper is installed with a non-zero level; the exception is
                    // otherwise swallowed.
                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
                        SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFileProtectionInfo", "UnlockPassword", ex);
                    // The handler decides whether to retry. A false answer, or no handler at all,
                    // turns the failure into "Invalid password".
                    if (!H())
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88139, "Invalid password");
                }
            }
            while (!unlocked);
            // Reached only through the break, meaning no password could be obtained.
            if (!unlocked)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88139, "Invalid password");
        }

        /// <summary>
        /// Rewraps the current master key under a new password with a fresh random salt and stores
        /// the new hint. A.u, A.n and p are assigned only after wrapping succeeds, so a failure
        /// leaves the old protection intact. fyx must already hold the master key, which L checks
        /// before calling this.
        /// </summary>
        protected internal void s(string password, string hint)
        {
            int keyLength = 0;
            int blockLength = 0;
            byte[] salt = null;
            byte[] passwordBytes = null;
            byte[] keyMaterial = null;
            try
            {
                passwordBytes = SBStrUtils.__Global.StrToUTF8(password);
                SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory factory = new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory(SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto);
                try
                {
                    if (!factory.GetDefaultKeyAndBlockLengths(SBConstants.__Global.GetAlgorithmByOID(this.t, false), ref keyLength, ref blockLength))
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(this.t)));
                }
                finally
                {
                    object holder = factory;
                    SBUtils.__Global.FreeAndNil(ref holder);
                }

                int digestSize = SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(fyw) >> 3;
                // A new 16-byte salt on every password change means the same password still yields
                // different keys.
                SBUtils.__Global.SetLength(ref salt, 16);
                SBRandom.__Global.SBRndGenerate(salt, 0, salt != null ? salt.Length : 0);
                keyMaterial = y(this.G, passwordBytes, keyLength + blockLength, "masterkey", salt);
                byte[] key = SBBufferUtils.__Global.CloneArray(keyMaterial, 0, keyLength);
                byte[] iv = SBBufferUtils.__Global.CloneArray(keyMaterial, keyLength, blockLength);
                byte[] macKey = y(this.G, passwordBytes, digestSize, "mastermdc", salt);
                // H wraps fyx by passing it to N with the keys just derived.
                this.A.u = H(key, iv, macKey);
                this.A.n = salt;
                this.p = hint;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref passwordBytes, true);
                SBUtils.__Global.ReleaseArray(ref keyMaterial, true);
            }
        }

        /// <summary>
        /// Asks the handler for a new password and hint on behalf of L. Returns false when there is
        /// no handler.
        /// </summary>
        protected internal bool N(ref string password, ref string hint)
        {
            if (fza != null)
                return fza.u(n, this, ref password, ref hint);
            else
                return false;
        }

        /// <summary>
        /// Asks the handler for a password to try in the unlock loop. Returns false when there is
        /// no handler, which ends the loop.
        /// </summary>
        protected internal bool i(ref string password)
        {
            if (fza != null)
                return fza.m(n, this, ref password);
            else
                return false;
        }

        /// <summary>
        /// Asks the handler whether to retry after a failed unlock attempt. Returns false when
        /// there is no handler.
        /// </summary>
        protected internal bool H()
        {
            if (fza != null)
                return fza.s(n, this);
            else
                return false;
        }

        /// <summary>
        /// Wraps the master key with N, producing the value s stores in A.u.
        /// </summary>
        protected internal byte[] H(byte[] key, byte[] iv, byte[] macKey)
        {
            return N(fyx, key, iv, macKey);
        }

        /// <summary>
        /// Reverses N. It decrypts data with CBC and PKCS5 padding, checks the trailing keyed-hash
        /// MAC over everything before it, then parses prefix, zero byte, 8-byte length and content.
        /// It returns only the content. Every failure after cipher setup surfaces as 88130 "Element
        /// unprotection failed".
        /// </summary>
        protected internal byte[] s(byte[] data, byte[] key, byte[] iv, byte[] macKey)
        {
            byte[] plain = null;
            try
            {
                SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto crypto;
                SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory factory = new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory(SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto);
                try
                {
                    crypto = factory.CreateInstance(this.t, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC);
                    // This throw happens inside the outer try, so the catch below replaces 88081
                    // with 88130.
                    if (crypto == null)
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(this.t)));
                }
                finally
                {
                    object holder = factory;
                    SBUtils.__Global.FreeAndNil(ref holder);
                }

                try
                {
                    SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey cipherKey = new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey(fyz);
                    try
                    {
                        cipherKey.Value = key;
                        cipherKey.IV = iv;
                        crypto.KeyMaterial = cipherKey;
                        crypto.Padding = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCipherPadding.cpPKCS5;
                        int outSize = 0;
                        int dataLength = data != null ? data.Length : 0;
                        // The first call, with plain still null, reports the needed size in
                        // outSize. After sizing, the second call fills the buffer, and the buffer
                        // is then trimmed to the length it reports.
                        crypto.Decrypt(data, 0, dataLength, ref plain, 0, ref outSize);
                        SBUtils.__Global.SetLength(ref plain, outSize);
                        crypto.Decrypt(data, 0, dataLength, ref plain, 0, ref outSize);
                        SBUtils.__Global.SetLength(ref plain, outSize);
                    }
                    finally
                    {
                        object holder = cipherKey;
                        SBUtils.__Global.FreeAndNil(ref holder);
                    }
                }
                finally
                {
                    object holder = crypto;
                    SBUtils.__Global.FreeAndNil(ref holder);
                }
            }
            catch (Exception ex)
            {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
                    SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFileProtectionInfo", "DecryptContent", ex);
                // Any exception from cipher setup or decryption is collapsed into the same error,
                // after optional logging.
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
            }

            int digestSize = SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(fyw) >> 3;
            int plainLength = plain != null ? plain.Length : 0;
            // The plaintext must at least hold the MAC of digestSize bytes.
            if (digestSize > plainLength)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");

            byte[] body = SBBufferUtils.__Global.CloneArray(plain, 0, plainLength - digestSize);
            // The last digestSize bytes are the stored MAC, and everything before them is the body
            // the MAC covers.
            byte[] storedMac = SBBufferUtils.__Global.CloneArray(plain, plainLength - digestSize, digestSize);
            byte[] computedMac;
            SBCryptoProvBuiltInHash.TElBuiltInMACKey macKeyObject = new SBCryptoProvBuiltInHash.TElBuiltInMACKey(fyz);
            try
            {
                macKeyObject.Value = macKey;
                SBCryptoProvBuiltInHash.TElBuiltInHashFunction hash = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(fyw, ((object)((object)fyz as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, (SBCryptoProv.TElCPParameters)null, (SBCryptoProv.TElCustomCryptoKey)macKeyObject);
                try
                {
                    hash.Update(body, 0, body != null ? body.Length : 0);
                    computedMac = hash.Finish();
                }
                finally
                {
                    object holder = hash;
                    SBUtils.__Global.FreeAndNil(ref holder);
                }
            }
            finally
            {
                object holder = macKeyObject;
                SBUtils.__Global.FreeAndNil(ref holder);
            }

            // The MAC is checked before any layout parsing, so a mismatch rejects the element
            // outright.
            if (!SBBufferUtils.__Global.CompareContent(computedMac, storedMac))
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");

            int bodyLength = body != null ? body.Length : 0;
            int position = 0;
            // N fills the prefix with non-zero bytes, so the first zero byte marks where it ends.
            while (position < bodyLength && body[position] != 0)
                position++;

            // A body with no zero byte cannot contain the layout.
            if (position >= bodyLength)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");

            position++;
            // At least 9 bytes must follow the zero: the 8-byte big-endian length plus more.
            if (position >= bodyLength - 8)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");

            // Big-endian signed 64-bit content length, which N writes.
            long contentLength = SBBufferUtils.__Global.GetInt64FromByteArrayBE(body, position);
            if (contentLength > bodyLength - 8)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
            // 8388608 bytes, that is 8 MiB, is the largest content accepted.
            if (contentLength > 8388608L)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");

            byte[] result = null;
            SBUtils.__Global.SetLength(ref result, (int)contentLength);
            // The content starts right after the 8-byte length field. Trailing suffix bytes are
            // ignored.
            SBBufferUtils.__Global.SBMove(body, position + 8, result, 0, (int)contentLength);
            return result;
        }

        /// <summary>
        /// Protects content. The layout is random prefix, a zero byte, 64-bit big-endian length,
        /// content, random suffix, then a keyed-hash MAC; the whole is encrypted with CBC and
        /// PKCS5. Example: 100 bytes of content, a 20-byte prefix, a 15-byte suffix and a 32-byte
        /// digest give 143 bytes. The MAC makes 175, padded to 176 with 16-byte blocks.
        /// </summary>
        protected internal byte[] N(byte[] content, byte[] key, byte[] iv, byte[] macKey)
        {
            byte[] prefix = null;
            byte[] suffix = null;
            // Each length is 8 plus a value from SBRndGenerate(32U), so both lengths, and with
            // them the ciphertext length, vary between calls.
            int prefixLength = (int)(8U + SBRandom.__Global.SBRndGenerate(32U));
            int suffixLength = (int)(8U + SBRandom.__Global.SBRndGenerate(32U));
            SBUtils.__Global.SetLength(ref prefix, prefixLength);
            SBRandom.__Global.SBRndGenerate(prefix, 0, prefix != null ? prefix.Length : 0);
            int count = prefix != null ? prefix.Length : 0;
            for (int index = 0; index < count; index++)
            {
                // Zero bytes are raised to 1 so that the terminator set next is the only zero in
                // the prefix, which is what s searches for.
                if (prefix[index] == 0)
                    prefix[index] = 1;
            }

            prefix[count - 1] = 0;
            SBUtils.__Global.SetLength(ref suffix, suffixLength);
            // The suffix may contain any bytes, because s never parses past the content.
            SBRandom.__Global.SBRndGenerate(suffix, 0, suffix != null ? suffix.Length : 0);
            byte[] lengthBytes = SBBufferUtils.__Global.GetByteArrayFromInt64BE(content != null ? content.Length : 0);
            byte[] plain = SBBufferUtils.__Global.SBConcatArrays(SBBufferUtils.__Global.SBConcatArrays(prefix, lengthBytes, content), suffix);
            byte[] mac;
            SBCryptoProvBuiltInHash.TElBuiltInMACKey macKeyObject = new SBCryptoProvBuiltInHash.TElBuiltInMACKey(fyz);
            try
            {
                macKeyObject.Value = macKey;
                SBCryptoProvBuiltInHash.TElBuiltInHashFunction hash = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(fyw, ((object)((object)fyz as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, (SBCryptoProv.TElCPParameters)null, (SBCryptoProv.TElCustomCryptoKey)macKeyObject);
                try
                {
                    hash.Update(plain, 0, plain != null ? plain.Length : 0);
                    mac = hash.Finish();
                }
                finally
                {
                    object holder = hash;
                    SBUtils.__Global.FreeAndNil(ref holder);
                }
            }
            finally
            {
                object holder = macKeyObject;
                SBUtils.__Global.FreeAndNil(ref holder);
            }

            // The MAC covers prefix, length, content and suffix, which matches the body that s
            // checks.
            plain = SBBufferUtils.__Global.SBConcatArrays(plain, mac);
            SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto crypto;
            SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory factory = new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory(SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto);
            try
            {
                // Here an unsupported cipher raises 88081 directly, because there is no catch
                // around it as in s.
                crypto = factory.CreateInstance(this.t, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC);
                if (crypto == null)
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(this.t)));
            }
            finally
            {
                object holder = factory;
                SBUtils.__Global.FreeAndNil(ref holder);
            }

            byte[] encrypted = null;
            try
            {
                SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey cipherKey = new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey(fyz);
                try
                {
                    cipherKey.Value = key;
                    cipherKey.IV = iv;
                    crypto.KeyMaterial = cipherKey;
                    crypto.Padding = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCipherPadding.cpPKCS5;
                    int outSize = 0;
                    int plainLength = plain != null ? plain.Length : 0;
                    // Same two-pass pattern as decryption: query the size, size the buffer,
                    // encrypt into it, then trim.
                    crypto.Encrypt(plain, 0, plainLength, ref encrypted, 0, ref outSize);
                    SBUtils.__Global.SetLength(ref encrypted, outSize);
                    crypto.Encrypt(plain, 0, plainLength, ref encrypted, 0, ref outSize);
                    SBUtils.__Global.SetLength(ref encrypted, outSize);
                }
                finally
                {
                    object holder = cipherKey;
                    SBUtils.__Global.FreeAndNil(ref holder);
                }
            }
            finally
            {
                object holder = crypto;
                SBUtils.__Global.FreeAndNil(ref holder);
            }

            return encrypted;
        }

        /// <summary>
        /// Iterated keyed-hash derivation. Output block i starts from kdf.M, the UTF-8 label, the
        /// salt and i as a big-endian 32-bit number. The block runs kdf.n rounds of m with the
        /// secret as key and XORs every round's output together. Blocks are concatenated and cut to
        /// length. Example: 48 bytes with a 32-byte digest gives (47/32)+1 = 2 blocks, so 64 bytes
        /// are truncated to 48.
        /// </summary>
        protected internal byte[] F(AEl kdf, byte[] secret, string label, byte[] salt, int length)
        {
            byte[] chain = null;
            byte[] accumulator = null;
            byte[] result = null;
            try
            {
                int digestSize = SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(kdf.j) >> 3;
                int blockCount = (length - 1) / digestSize + 1;
                // The label separates the key, IV and MAC derivations that share the same secret
                // and salt.
                byte[] seed = SBBufferUtils.__Global.SBConcatArrays(kdf.M, SBStrUtils.__Global.StrToUTF8(label), salt);
                SBUtils.__Global.SetLength(ref result, 0);
                for (int blockIndex = 1; blockIndex <= blockCount; blockIndex++)
                {
                    // The accumulator is zeroed for each block, so blocks do not depend on one
                    // another.
                    SBUtils.__Global.SetLength(ref accumulator, digestSize);
                    SBBufferUtils.__Global.FillChar(accumulator, digestSize, (byte)0, 0);
                    // Block numbering starts at 1, and the index is appended to the seed to form
                    // the first round's input.
                    chain = SBBufferUtils.__Global.SBConcatArrays(seed, SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)blockIndex));
                    for (int round = 0; round < kdf.n; round++)
                    {
                        // Each round hashes the previous round's output, which chains the rounds.
                        chain = m(kdf, secret, chain);
                        int chainLength = chain != null ? chain.Length : 0;
                        for (int index = 0; index < chainLength; index++)
                            accumulator[index] = (byte)(accumulator[index] ^ chain[index]);
                    }

                    result = SBBufferUtils.__Global.SBConcatArrays(result, accumulator);
                }

                // Trimming to length drops the unused tail of the last block.
                SBUtils.__Global.SetLength(ref result, length);
            }
            finally
            {
                // Intermediate buffers are released even when a hash call throws.
                SBUtils.__Global.ReleaseArrays(ref chain, ref accumulator);
            }

            return result;
        }

        /// <summary>
        /// Computes one keyed hash of data under key, using kdf.j as the hash algorithm. The hash
        /// object and the key object are freed after Finish.
        /// </summary>
        protected internal byte[] m(AEl kdf, byte[] key, byte[] data)
        {
            SBCryptoProvBuiltInHash.TElBuiltInMACKey macKeyObject = new SBCryptoProvBuiltInHash.TElBuiltInMACKey(fyz);
            try
            {
                macKeyObject.Value = key;
                SBCryptoProvBuiltInHash.TElBuiltInHashFunction hash = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(kdf.j, ((object)((object)fyz as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, (SBCryptoProv.TElCPParameters)null, (SBCryptoProv.TElCustomCryptoKey)macKeyObject);
                try
                {
                    hash.Update(data, 0, data != null ? data.Length : 0);
                    return hash.Finish();
                }
                finally
                {
                    object holder = hash;
                    SBUtils.__Global.FreeAndNil(ref holder);
                }
            }
            finally
            {
                object holder = macKeyObject;
                SBUtils.__Global.FreeAndNil(ref holder);
            }
        }

        /// <summary>
        /// P needs A, G and o to exist because it resets them, so it runs after they are created.
        /// </summary>
        public AEI(SBCryptoProv.TElCustomCryptoProvider provider, AEo handler)
        {
            fyz = provider;
            fza = handler;
            n = null;
            this.A = new AES();
            this.G = new AEl();
            this.o = new AEl();
            P();
        }

        /// <summary>
        /// fyy is assigned after P because P clears it.
        /// </summary>
        public AEI(SBCryptoProv.TElCustomCryptoProvider provider, AEo handler, AEI parent)
        {
            fyz = provider;
            fza = handler;
            n = null;
            this.A = new AES();
            this.G = new AEl();
            this.o = new AEl();
            P();
            fyy = parent;
        }

        /// <summary>
        /// P runs while A, G and o still exist. FreeAndNil clears each holder, so the fields end up
        /// null before base.Destroy.
        /// </summary>
        public override void Destroy()
        {
            P();
            object holder = this.A;
            SBUtils.__Global.FreeAndNil(ref holder);
            this.A = (AES)(holder);
            holder = this.G;
            SBUtils.__Global.FreeAndNil(ref holder);
            this.G = (AEl)(holder);
            holder = this.o;
            SBUtils.__Global.FreeAndNil(ref holder);
            this.o = (AEl)(holder);
            base.Destroy();
        }

        /// <summary>
        /// Copies the settings from source. Byte arrays are cloned, the parent is shared by
        /// reference, and fyz, fza and n keep this object's own values. Cloning fyx means an
        /// unlocked source yields an unlocked copy.
        /// </summary>
        public void g(AEI source)
        {
            P();
            this.C = source.C;
            this.G.F(source.G);
            this.o.F(source.o);
            this.t = SBBufferUtils.__Global.CloneArray(source.t);
            fyv = SBBufferUtils.__Global.CloneArray(source.fyv);
            fyw = SBBufferUtils.__Global.CloneArray(source.fyw);
            this.p = source.p;
            this.A.P(source.A);
            fyx = SBBufferUtils.__Global.CloneArray(source.fyx);
            fyy = source.fyy;
        }

        /// <summary>
        /// Resets to mode 0 with empty algorithms, hint and master key, no parent, and A, G and o
        /// reset in place.
        /// </summary>
        public void P()
        {
            this.C = 0;
            this.G.F();
            this.o.F();
            this.t = SBUtils.__Global.EmptyArray();
            fyv = SBUtils.__Global.EmptyArray();
            fyw = SBUtils.__Global.EmptyArray();
            this.A.i();
            this.p = "";
            fyx = SBUtils.__Global.EmptyArray();
            fyy = null;
        }

        /// <summary>
        /// Loads settings from ASN.1. The tag must have exactly two fields, the first an INTEGER
        /// mode. Mode 2 needs a sequence of at least five sequences plus an optional UTF8String
        /// hint, and mode 0 needs a NULL. Mode 1 takes the supplied parent. P runs first, so the
        /// result is locked, but a failure partway leaves fields partly filled.
        /// </summary>
        public void T(SBASN1Tree.TElASN1ConstrainedTag tag, AEI parent)
        {
            byte[] algorithm = null;
            byte[] parameters = null;
            P();
            bool invalid;
            if (tag.Count != 2)
            {
                invalid = true;
            }
            else
            {
                // Tag 2 is the universal INTEGER that holds the mode.
                invalid = !tag.GetField(0).CheckType(2, false);
            }

            if (invalid)
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
            }

            this.C = SBASN1Tree.__Global.ASN1ReadInteger(SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(0)));
            if (this.C == 2)
            {
                if (!tag.GetField(1).CheckType(48, true))
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
                }

                SBASN1Tree.TElASN1ConstrainedTag info = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(1));
                // Fields, in order: G parameters, o parameters, cipher AlgorithmIdentifier, MAC
                // AlgorithmIdentifier, and the data passed to A.s.
                bool malformed = info.Count < 5
                    || !info.GetField(0).CheckType(48, true)
                    || !info.GetField(1).CheckType(48, true)
                    || !info.GetField(2).CheckType(48, true)
                    || !info.GetField(3).CheckType(48, true)
                    || !info.GetField(4).CheckType(48, true);
                if (malformed)
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
                }

                this.G.H(SBASN1Tree.TElASN1CustomTag.op_Implicit(info.GetField(0)));
                this.o.H(SBASN1Tree.TElASN1CustomTag.op_Implicit(info.GetField(1)));
                // A non-zero result from ProcessAlgorithmIdentifier means the identifier could not
                // be read.
                if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(info.GetField(2), ref algorithm, ref parameters, false) != 0)
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
                }

                this.t = algorithm;
                fyv = parameters;
                if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(info.GetField(3), ref algorithm, ref parameters, false) != 0)
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
                }

                // Only the MAC OID is kept. Its parameters are dropped, and a writes empty ones
                // back.
                fyw = algorithm;
                this.A.s(SBASN1Tree.TElASN1CustomTag.op_Implicit(info.GetField(4)));
                bool hasHint;
                if (info.Count >= 6)
                {
                    // Tag 12 is UTF8String. A sixth field of another type is ignored, leaving the
                    // hint empty.
                    hasHint = info.GetField(5).CheckType(12, false);
                }
                else
                {
                    hasHint = false;
                }

                if (hasHint)
                {
                    this.p = SBStrUtils.__Global.UTF8ToStr(SBASN1Tree.TElASN1CustomTag.op_Implicit(info.GetField(5)).Content);
                }
            }
            else if (this.C == 0)
            {
                // Mode 0 carries a NULL (tag 5) as its second field.
                if (!tag.GetField(1).CheckType(5, false))
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
                }
            }
            else
            {
                bool inherited;
                if (this.C == 1)
                {
                    // Mode 1 reads nothing of its own, so its second field is not checked. It only
                    // needs a parent, and without one, as with any other mode value, loading
                    // fails.
                    inherited = !(parent == null);
                }
                else
                {
                    inherited = false;
                }

                if (inherited)
                {
                    fyy = parent;
                }
                else
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
                }
            }
        }

        /// <summary>
        /// Writes the settings in the shape T reads. Mode 2 may first set a password through L, if
        /// the handler allows it.
        /// </summary>
        public void a(SBASN1Tree.TElASN1ConstrainedTag tag)
        {
            tag.Clear();
            tag.TagId = 48;
            SBASN1Tree.TElASN1SimpleTag simple = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(false)));
            SBASN1Tree.__Global.ASN1WriteInteger(simple, this.C);
            if (this.C == 2)
            {
                byte[] wrappedKey = this.A.u;
                int wrappedLength;
                if (wrappedKey != null)
                {
                    wrappedLength = wrappedKey.Length;
                }
                else
                {
                    wrappedLength = 0;
                }

                // A mode-2 object with no wrapped key cannot be written as it is. If fza.uu()
                // returns true, L wraps the master key under a new password first; otherwise
                // writing fails with 88135.
                if (wrappedLength == 0)
                {
                    if (fza.uu())
                    {
                        L();
                    }
                    else
                    {
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88135, "Protection not locked");
                    }
                }

                // The info sequence is written in the order T reads it: G, o, cipher identifier,
                // MAC identifier, A, then the optional hint.
                SBASN1Tree.TElASN1ConstrainedTag info = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(true)));
                info.TagId = 48;
                SBASN1Tree.TElASN1ConstrainedTag field = SBASN1Tree.TElASN1CustomTag.op_Implicit(info.GetField(info.AddField(true)));
                field.TagId = 48;
                this.G.m(field);
                field = SBASN1Tree.TElASN1CustomTag.op_Implicit(info.GetField(info.AddField(true)));
                field.TagId = 48;
                this.o.m(field);
                field = SBASN1Tree.TElASN1CustomTag.op_Implicit(info.GetField(info.AddField(true)));
                field.TagId = 48;
                SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(field, this.t, fyv, 0, true);
                field = SBASN1Tree.TElASN1CustomTag.op_Implicit(info.GetField(info.AddField(true)));
                field.TagId = 48;
                SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(field, fyw, SBUtils.__Global.EmptyArray(), 0, true);
                field = SBASN1Tree.TElASN1CustomTag.op_Implicit(info.GetField(info.AddField(true)));
                field.TagId = 48;
                this.A.N(field);
                string hint = this.p;
                int hintLength;
                if (hint != null)
                {
                    hintLength = hint.Length;
                }
                else
                {
                    hintLength = 0;
                }

                // The hint is written only when non-empty; when it is absent, T leaves p as the
                // empty string.
                if (hintLength > 0)
                {
                    simple = SBASN1Tree.TElASN1CustomTag.op_Implicit(info.GetField(info.AddField(false)));
                    simple.TagId = 12;
                    simple.Content = SBStrUtils.__Global.StrToUTF8(this.p);
                }
            }
            else
            {
                bool writeNull;
                if (this.C == 0)
                {
                    writeNull = true;
                }
                else
                {
                    writeNull = this.C == 1;
                }

                // Modes 0 and 1 write a NULL as the second field. Other mode values get only the
                // integer.
                if (writeNull)
                {
                    simple = SBASN1Tree.TElASN1CustomTag.op_Implicit(tag.GetField(tag.AddField(false)));
                    simple.TagId = 5;
                }
            }
        }

        /// <summary>
        /// Derives an element's cipher key, IV and MAC key for s and N. Mode 0 yields empty arrays,
        /// mode 1 asks the parent, and mode 2 derives them from the unlocked master key with o and
        /// the caller's salt. The same salt must be supplied again to get the same keys back.
        /// </summary>
        public void P(byte[] salt, ref byte[] key, ref byte[] iv, ref byte[] macKey)
        {
            int keyLength = 0;
            int blockLength = 0;
            // The outputs are reset first, so the early return in mode 0 hands back empty arrays.
            key = SBUtils.__Global.EmptyArray();
            iv = SBUtils.__Global.EmptyArray();
            macKey = SBUtils.__Global.EmptyArray();
            if (this.C == 0)
                return;

            if (this.C == 1)
            {
                AEI parent = fyy;
                if (parent != null)
                    parent.P(salt, ref key, ref iv, ref macKey);
                else
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
            }
            else if (this.C == 2)
            {
                // Mode 2 needs the master key in fyx; a locked object throws 88129.
                if (!N())
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88129, "Protection locked");
                }

                SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory factory = new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory(SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto);
                try
                {
                    if (!factory.GetDefaultKeyAndBlockLengths(SBConstants.__Global.GetAlgorithmByOID(this.t, false), ref keyLength, ref blockLength))
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(this.t)));
                }
                finally
                {
                    object holder = factory;
                    SBUtils.__Global.FreeAndNil(ref holder);
                }

                int digestSize = SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(fyw) >> 3;
                // Uses the "encryption" label for key and IV material, split at keyLength as in H.
                byte[] keyMaterial = y(this.o, fyx, keyLength + blockLength, "encryption", salt);
                key = SBBufferUtils.__Global.CloneArray(keyMaterial, 0, keyLength);
                iv = SBBufferUtils.__Global.CloneArray(keyMaterial, keyLength, blockLength);
                // A separate "mdc" derivation gives a MAC key of the MAC digest size.
                macKey = y(this.o, fyx, digestSize, "mdc", salt);
            }
            else
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
        }

        /// <summary>
        /// Sets a new password over the current master key; in mode 1 this is done on the parent.
        /// The object must be unlocked, and mode 0 has nothing to do. In mode 2 the handler
        /// supplies the password and hint, and having none throws 88131.
        /// </summary>
        public void L()
        {
            string password = null;
            string hint = null;
            // s rewraps fyx, so the master key must be present. In mode 1 this check follows the
            // parent chain.
            if (!N())
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88129, "Protection locked");
            }

            if (this.C == 0)
                return;

            if (this.C == 1)
            {
                AEI parent = fyy;
                if (parent != null)
                    parent.L();
                else
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
            }
            else if (this.C == 2)
            {
                if (N(ref password, ref hint))
                    s(password, hint);
                else
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88131, "No password");
            }
            else
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
        }

        /// <summary>
        /// Unlocks by asking the handler for passwords, unless already unlocked. Mode 1 unlocks the
        /// parent instead.
        /// </summary>
        public void a()
        {
            if (N())
                return;

            if (this.C == 1)
            {
                AEI parent = fyy;
                if (parent != null)
                    parent.a();
                else
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
            }
            else if (this.C == 2)
                H("", false);
            else
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
        }

        /// <summary>
        /// Unlocks with the given password, unless already unlocked. Mode 1 passes the password to
        /// the parent. If the password fails and the handler allows a retry, later attempts prompt
        /// through the handler.
        /// </summary>
        public void x(string password)
        {
            if (N())
                return;

            if (this.C == 1)
            {
                AEI parent = fyy;
                if (parent != null)
                    parent.x(password);
                else
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
            }
            else if (this.C == 2)
                H(password, true);
            else
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
        }

        /// <summary>
        /// Reports whether keys can be derived now. Mode 0 is always true, mode 1 follows the
        /// parent chain, and mode 2 is true when fyx is non-empty. A missing parent or an unknown
        /// mode throws rather than returning false.
        /// </summary>
        public bool N()
        {
            if (this.C == 0)
                return true;
            else if (this.C == 1)
            {
                AEI parent = fyy;
                if (parent != null)
                {
                    return parent.N();
                }
                else
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
                }
            }
            else if (this.C == 2)
            {
                byte[] masterKey = fyx;
                int length;
                if (masterKey != null)
                    length = masterKey.Length;
                else
                    length = 0;

                return length > 0;
            }
            else
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int y()
        {
            // Returns the protection mode stored in C.
            return this.C;
        }

        /// <summary>
        /// Decrypts the stored wrapped key A.u with keys derived from a password and returns the
        /// master key. It throws when the keys are wrong or the data is damaged.
        /// </summary>
        private byte[] UnwrapMasterKey(byte[] key, byte[] iv, byte[] macKey)
        {
            return s(this.A.u, key, iv, macKey);
        }
    }

}
