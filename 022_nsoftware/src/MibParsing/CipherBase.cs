/*
 * Derives, caches and applies keys for a keyed hash and a cipher chosen by number: Algorithm picks
 * the hash (1 MD5, 2 SHA1, 3 SHA256) and CipherKind the cipher (1 DES, 2 AES, 3 3DES, 4 AES192, 5
 * AES256). DeriveKey hashes a secret with HashPassword and mixes in Salt with LocalizeKey;
 * GetDerivedKey applies it to Password and GetEncryptedKey to KeyMaterial. Each result is cached
 * in a per-hash field where an empty array means not yet computed, and Configure, Initialize and
 * Refresh clear and refill them. ComputeKeyed, VerifyHash, Encrypt and Decrypt pick the key and
 * call the abstract primitives a subclass supplies.
 */
using System;
using System.IO;
using System.Security.Cryptography;
namespace MibParsing {
    internal abstract class CipherBase {
        /// <summary>
        /// Shared zero-length array used as the unset marker; the code tests Length == 0 rather
        /// than identity, so any empty array counts as unset.
        /// </summary>
        private static byte[] EmptyBytes = new byte[0];
        public int Algorithm = 0;
        public int CipherKind = 1;
        /// <summary>
        /// Hash that ComputeKeyed, Encrypt and Decrypt use when Algorithm is 0; if this is also 0
        /// they use 1, MD5.
        /// </summary>
        public int DefaultAlgorithm = 0;
        /// <summary>
        /// Per-hash caches: the three Derived fields come from Password, the Encrypted, Salt, Key24
        /// and Key32 fields from KeyMaterial. They start null while the getters read their Length,
        /// so Reset or ClearDerived has to run before the first derivation.
        /// </summary>
        public byte[] Md5Derived;
        public byte[] Sha1Derived;
        public byte[] Sha256Derived;
        public byte[] Md5Encrypted;
        public byte[] Sha1Encrypted;
        public byte[] Sha256Encrypted;
        public byte[] Md5Salt;
        public byte[] Sha1Salt;
        public byte[] Sha256Salt;
        public byte[] Md5Key24;
        public byte[] Sha1Key24;
        public byte[] Sha256Key24;
        public byte[] Md5Key32;
        public byte[] Sha1Key32;
        public byte[] Sha256Key32;
        public byte[] Salt = EmptyBytes;
        public byte[] Password = EmptyBytes;
        public byte[] KeyMaterial = EmptyBytes;
        /// <summary>
        /// The value from SetCounter less EngineIdBuilder.v(); 0 means no counter, a value
        /// SetCounter never leaves.
        /// </summary>
        public long PackedCounter = 0;
        public byte[] Iv = EmptyBytes;
        /// <summary>
        /// When present with a non-empty lv or lw, those arrays replace Password or KeyMaterial in
        /// the key getters. DeriveKey calls Provider.N on every derivation, so it must be set
        /// before any key is derived.
        /// </summary>
        internal IKeyProvider Provider = null;
        /// <summary>
        /// Indexed by Algorithm: slot 0 stays null and slots 1 to 3 hold MD5, SHA1 and SHA-256, so
        /// Algorithm 0 can never be hashed with directly.
        /// </summary>
        protected internal System.Security.Cryptography.HashAlgorithm[] HashProviders = new System.Security.Cryptography.HashAlgorithm[4];
        internal CipherBase() {
            // Each hash is created in its own try, so one the platform refuses, such as MD5 under
            // an enforced FIPS policy, leaves only its own slot null; DeriveKey later turns a null
            // slot into an SnmpException.
            try {
                HashProviders[1] = System.Security.Cryptography.HashAlgorithm.Create("MD5");
            } catch (System.Exception) {
            }
            try {
                HashProviders[2] = System.Security.Cryptography.HashAlgorithm.Create("SHA1");
            } catch (System.Exception) {
            }
            try {
                HashProviders[3] = System.Security.Cryptography.HashAlgorithm.Create("SHA-256");
            } catch (System.Exception) {
            }
            Algorithm = 0;
            CipherKind = 1;
            DefaultAlgorithm = 0;
            Provider = null;
        }
        internal void SetProvider(IKeyProvider b) {
            Provider = b;
        }
        /// <summary>
        /// Takes every key field and cache from newObj through EngineIdBuilder.J; Provider is
        /// shared by reference, while DefaultAlgorithm and HashProviders stay this object's own.
        /// </summary>
        internal void CopyFrom(CipherBase newObj) {
            Iv = EngineIdBuilder.J(newObj.Iv);
            Password = EngineIdBuilder.J(newObj.Password);
            KeyMaterial = EngineIdBuilder.J(newObj.KeyMaterial);
            Algorithm = newObj.Algorithm;
            CipherKind = newObj.CipherKind;
            PackedCounter = newObj.PackedCounter;
            Salt = EngineIdBuilder.J(newObj.Salt);
            Md5Derived = EngineIdBuilder.J(newObj.Md5Derived);
            Sha1Derived = EngineIdBuilder.J(newObj.Sha1Derived);
            Sha256Derived = EngineIdBuilder.J(newObj.Sha256Derived);
            Md5Encrypted = EngineIdBuilder.J(newObj.Md5Encrypted);
            Sha1Encrypted = EngineIdBuilder.J(newObj.Sha1Encrypted);
            Sha256Encrypted = EngineIdBuilder.J(newObj.Sha256Encrypted);
            Md5Salt = EngineIdBuilder.J(newObj.Md5Salt);
            Sha1Salt = EngineIdBuilder.J(newObj.Sha1Salt);
            Sha256Salt = EngineIdBuilder.J(newObj.Sha256Salt);
            Md5Key24 = EngineIdBuilder.J(newObj.Md5Key24);
            Sha1Key24 = EngineIdBuilder.J(newObj.Sha1Key24);
            Sha256Key24 = EngineIdBuilder.J(newObj.Sha256Key24);
            Md5Key32 = EngineIdBuilder.J(newObj.Md5Key32);
            Sha1Key32 = EngineIdBuilder.J(newObj.Sha1Key32);
            Sha256Key32 = EngineIdBuilder.J(newObj.Sha256Key32);
            Provider = newObj.Provider;
        }
        /// <summary>
        /// Blanks the secrets, Salt, Iv, the counter, Algorithm and every cache; CipherKind,
        /// DefaultAlgorithm and Provider survive.
        /// </summary>
        internal void Reset() {
            Algorithm = 0;
            PackedCounter = 0;
            Salt = EmptyBytes;
            Iv = EmptyBytes;
            Password = EmptyBytes;
            KeyMaterial = EmptyBytes;
            Md5Derived = EmptyBytes;
            Sha1Derived = EmptyBytes;
            Sha256Derived = EmptyBytes;
            Md5Encrypted = EmptyBytes;
            Sha1Encrypted = EmptyBytes;
            Sha256Encrypted = EmptyBytes;
            Md5Salt = EmptyBytes;
            Sha1Salt = EmptyBytes;
            Sha256Salt = EmptyBytes;
            Md5Key24 = EmptyBytes;
            Sha1Key24 = EmptyBytes;
            Sha256Key24 = EmptyBytes;
            Md5Key32 = EmptyBytes;
            Sha1Key32 = EmptyBytes;
            Sha256Key32 = EmptyBytes;
        }
        public int GetBlockLength() {
            // Byte length of the truncated keyed hash from ComputeKeyed: 24 when Algorithm is 3,
            // otherwise 12, including Algorithm 0.
            return (Algorithm == 3 ? 24 : 12);
        }
        public static string HashName(int i) {
            if (i == 1) {
                return "MD5";
            } else if (i == 2) {
                return "SHA1";
            } else if (i == 3) {
                return "SHA256";
            }
            // Numbers outside the known range, including 0, give an empty string.
            return "";
        }
        public static string CipherName(int i) {
            if (i == 1) {
                return "DES";
            } else if (i == 2) {
                return "AES";
            } else if (i == 3) {
                return "3DES";
            } else if (i == 4) {
                return "AES192";
            } else if (i == 5) {
                return "AES256";
            }
            return "";
        }
        public static int HashIdFromName(string name) {
            // Case-insensitive through ToUpper; an unknown name gives 0, the same value as an
            // unset Algorithm, and a null name throws.
            if (name.ToUpper().Equals("MD5")) {
                return 1;
            } else if (name.ToUpper().Equals("SHA1")) {
                return 2;
            } else if (name.ToUpper().Equals("SHA256")) {
                return 3;
            }
            return 0;
        }
        public byte[] GetDerivedKey() {
            // A Provider with a non-empty lv takes the place of Password and bypasses the cache:
            // the value is worked out again on each call and is null for an Algorithm outside 1 to
            // 3.
            if (Provider != null && Provider.lv.Length > 0) {
                if ((Algorithm > 0) && (Algorithm <= 3)) return CryptoUtil.O(HashProviders[Algorithm], Provider.lv); else return null;
            } else if (Password.Length == 0) {
                return EmptyBytes;
            }
            switch (Algorithm) {
                case 1:
                    // Computed once per hash and reused until Configure, Refresh, ClearDerived or
                    // Reset empties the field; true asks LocalizeKey to also pass the digest
                    // through CryptoUtil.O.
                    if (Md5Derived.Length == 0) Md5Derived = this.DeriveKey(Password, Salt, true);
                    return Md5Derived;
                case 2:
                    if (Sha1Derived.Length == 0) Sha1Derived = this.DeriveKey(Password, Salt, true);
                    return Sha1Derived;
                case 3:
                    if (Sha256Derived.Length == 0) Sha256Derived = this.DeriveKey(Password, Salt, true);
                    return Sha256Derived;
            }
            return null;
        }
        public byte[] GetEncryptedKey() {
            if (Provider != null && Provider.lw.Length > 0) {
                if ((Algorithm > 0) && (Algorithm <= 3)) return CryptoUtil.O(HashProviders[Algorithm], Provider.lw); else return null;
            } else if (KeyMaterial.Length == 0) {
                return EmptyBytes;
            }
            switch (Algorithm) {
                case 1:
                    // Only the Encrypted field is tested, but all four fields for this hash are
                    // filled together from one tempkey, so the 3DES, AES192 and AES256 getters
                    // return keys only after this branch has run for the current Algorithm.
                    if (Md5Encrypted.Length == 0) {
                        byte[] tempkey = this.DeriveKey(KeyMaterial, Salt, false);
                        Md5Encrypted = CryptoUtil.O(HashProviders[Algorithm], tempkey);
                        Md5Salt = ExpandKey(tempkey);
                        Md5Key24 = ExtendKey(tempkey, 24);
                        Md5Key32 = ExtendKey(tempkey, 32);
                    }
                    return Md5Encrypted;
                case 2:
                    if (Sha1Encrypted.Length == 0) {
                        byte[] tempkey = this.DeriveKey(KeyMaterial, Salt, false);
                        Sha1Encrypted = CryptoUtil.O(HashProviders[Algorithm], tempkey);
                        Sha1Salt = ExpandKey(tempkey);
                        Sha1Key24 = ExtendKey(tempkey, 24);
                        Sha1Key32 = ExtendKey(tempkey, 32);
                    }
                    return Sha1Encrypted;
                case 3:
                    if (Sha256Encrypted.Length == 0) {
                        byte[] tempkey = this.DeriveKey(KeyMaterial, Salt, false);
                        Sha256Encrypted = CryptoUtil.O(HashProviders[Algorithm], tempkey);
                        Sha256Salt = ExpandKey(tempkey);
                        Sha256Key24 = ExtendKey(tempkey, 24);
                        Sha256Key32 = ExtendKey(tempkey, 32);
                    }
                    return Sha256Encrypted;
            }
            return null;
        }
        /// <summary>
        /// Loops until aTempHash.Q() reaches length, each round deriving a key from aTempHash.f()
        /// and passing it to aTempHash.i, so each round depends on the ones before. An empty key
        /// skips the loop; each round calls DeriveKey and so needs Provider.
        /// </summary>
        private byte[] ExtendKey(byte[] key, int length) {
            ByteBuffer aTempHash = new ByteBuffer();
            if (key.Length > 0) {
                aTempHash.i(key);
                while (aTempHash.Q() < length) {
                    byte[] key_enc = this.DeriveKey(aTempHash.f(), Salt, false);
                    aTempHash.i(key_enc);
                }
            }
            return aTempHash.f();
        }
        /// <summary>
        /// Unlike ExtendKey, the loop target is fixed at 32 and each round derives from the
        /// original key rather than from aTempHash.f().
        /// </summary>
        private byte[] ExpandKey(byte[] key) {
            ByteBuffer aTempHash = new ByteBuffer();
            if (key.Length > 0) {
                aTempHash.i(key);
                while (aTempHash.Q() < 32) {
                    byte[] key_enc = this.DeriveKey(key, Salt, false);
                    aTempHash.i(key_enc);
                }
            }
            return aTempHash.f();
        }
        /// <summary>
        /// Without a Provider key, Algorithm 0 reads the MD5 field and any value other than 1 or 2
        /// reads the SHA256 field; these hold keys only after GetEncryptedKey has filled them.
        /// </summary>
        private byte[] GetTripleDesKey() {
            // A Provider lw takes the place of the cached key; Algorithm 0 is switched to 1 just
            // for this call because DeriveKey indexes HashProviders with it, and the finally puts
            // 0 back even if derivation throws.
            if (Provider != null && Provider.lw.Length > 0) {
                bool tempNo = Algorithm == 0;
                try {
                    if (tempNo) Algorithm = 1;
                    if ((Algorithm > 0) && (Algorithm <= 3)) return ExpandKey(Provider.lw); else return null;
                } finally {
                    if (tempNo) Algorithm = 0;
                }
            } else if (Algorithm == 0 || Algorithm == 1) return Md5Salt; else if (Algorithm == 2) return Sha1Salt; else return Sha256Salt;
        }
        /// <summary>
        /// Same pattern as GetTripleDesKey, but the Provider case extends lw to 24 bytes and the
        /// cached case reads the Key24 fields.
        /// </summary>
        private byte[] GetAes192Key() {
            if (Provider != null && Provider.lw.Length > 0) {
                bool tempNo = Algorithm == 0;
                try {
                    if (tempNo) Algorithm = 1;
                    if ((Algorithm > 0) && (Algorithm <= 3)) return ExtendKey(Provider.lw, 24); else return null;
                } finally {
                    if (tempNo) Algorithm = 0;
                }
            } else if (Algorithm == 0 || Algorithm == 1) return Md5Key24; else if (Algorithm == 2) return Sha1Key24; else return Sha256Key24;
        }
        /// <summary>
        /// Same again with 32 bytes and the Key32 fields.
        /// </summary>
        private byte[] GetAes256Key() {
            if (Provider != null && Provider.lw.Length > 0) {
                bool tempNo = Algorithm == 0;
                try {
                    if (tempNo) Algorithm = 1;
                    if ((Algorithm > 0) && (Algorithm <= 3)) return ExtendKey(Provider.lw, 32); else return null;
                } finally {
                    if (tempNo) Algorithm = 0;
                }
            } else if (Algorithm == 0 || Algorithm == 1) return Md5Key32; else if (Algorithm == 2) return Sha1Key32; else return Sha256Key32;
        }
        private static byte[] HashPassword(System.Security.Cryptography.HashAlgorithm ha, byte[] b) {
            if (ha == null) {
                throw new SnmpException(202, "Could not find the hash algorithm.");
            }
            ByteBuffer aTempHash = new ByteBuffer().X(b);
            int additional = b.Length;
            // additional starts at b.Length and doubles while the doubled value stays within 4096:
            // an 8-byte b loops 9 times, ending at 4096, and a 10-byte b loops 8 times, ending at
            // 2560.
            while (additional * 2 <= 4096) {
                aTempHash.P(aTempHash.a(), 0, aTempHash.Q());
                additional *= 2;
            }
            byte[] hashMaterial = aTempHash.f();
            // ByteArrayStream2 replays hashMaterial end to end until exactly 1048576 bytes have
            // been read, so the digest covers 1 MB of input without allocating it.
            return ha.ComputeHash(new ByteArrayStream2(hashMaterial));
        }
        private static byte[] LocalizeKey(HashAlgorithm ha, byte[] key, byte[] msgEngineId, bool encryptKey) {
            // The hash input is built from key, msgEngineId and key again, in that order; with
            // encryptKey true the digest also goes through CryptoUtil.O.
            byte[] localizedKey = new ByteBuffer().i(key).i(msgEngineId).i(key).f();
            byte[] mdLocKey = ha.ComputeHash(localizedKey);
            if (encryptKey) mdLocKey = CryptoUtil.O(ha, mdLocKey);
            return mdLocKey;
        }
        private byte[] DeriveKey(byte[] password, byte[] msgEngineId, bool encryptKey) {
            byte[] mdKey = null;
            // One-element array handed to Provider.N; if its element is non-empty after the call,
            // mdKey is rebuilt from it with EngineIdBuilder.D and v and the password is not
            // hashed.
            string[] keyCacheKey = new string[1] { "" };
            Provider.N(EngineIdBuilder.i(password), Algorithm, keyCacheKey);
            if (keyCacheKey[0].Length != 0) {
                mdKey = EngineIdBuilder.v(8, EngineIdBuilder.D(keyCacheKey[0]));
            } else {
                // && binds tighter than ||, so a null hash slot throws whatever FipsSettings.g
                // holds, and Algorithm 1 throws when FipsSettings.g is true.
                if (FipsSettings.g && Algorithm == 1 || HashProviders[Algorithm] == null) throw new SnmpException("Hash algorithm \"MD5\" is not supported in FIPS compliance mode.");
                mdKey = HashPassword(HashProviders[Algorithm], password);
                Provider.N(EngineIdBuilder.i(password), Algorithm, new string[1] { EngineIdBuilder.i(EngineIdBuilder.o(8, mdKey)) });
            }
            byte[] result;
            // Whether mdKey came from Provider or was freshly hashed, it is localized with
            // msgEngineId every time; only the password hashing can be skipped.
            result = LocalizeKey(HashProviders[Algorithm], mdKey, msgEngineId, encryptKey);
            return result;
        }
        /// <summary>
        /// True when the current Algorithm still has a key to compute, meaning a Password without
        /// its Derived value or KeyMaterial without its Encrypted value; an Algorithm outside 1 to
        /// 3 always gives true.
        /// </summary>
        internal bool HasRequiredData() {
            switch (Algorithm) {
                case 1:
                    if (Password.Length > 0 && Md5Derived.Length == 0) {
                        return true;
                    }
                    if (KeyMaterial.Length > 0 && Md5Encrypted.Length == 0) {
                        return true;
                    }
                    return false;
                case 2:
                    if (Password.Length > 0 && Sha1Derived.Length == 0) {
                        return true;
                    }
                    if (KeyMaterial.Length > 0 && Sha1Encrypted.Length == 0) {
                        return true;
                    }
                    return false;
                case 3:
                    if (Password.Length > 0 && Sha256Derived.Length == 0) {
                        return true;
                    }
                    if (KeyMaterial.Length > 0 && Sha256Encrypted.Length == 0) {
                        return true;
                    }
                    return false;
            }
            return true;
        }
        internal int GetAlgorithm() {
            return Algorithm;
        }
        internal void SetCounter(long tv_sec, int tv_usec) {
            // Packs tv_sec into the high 32 bits and tv_usec into the low bits, less
            // EngineIdBuilder.v(); the two getters add v() back. With tv_sec 5 and tv_usec 7 the
            // packed value is 5 * 4294967296 + 7, so they give 5 and 7 as long as v() returns the
            // same value both times.
            PackedCounter = (tv_sec << 32) + tv_usec - EngineIdBuilder.v();
            // 0 marks no counter, so an exact 0 is moved to 1, which makes GetCounterLow read one
            // higher.
            if (PackedCounter == 0) PackedCounter++;
        }
        internal long GetCounterHigh() {
            long current_time_ms = PackedCounter + EngineIdBuilder.v();
            return current_time_ms >> 32;
        }
        internal long GetCounterLow() {
            long current_time_ms = PackedCounter + EngineIdBuilder.v();
            return (current_time_ms & 0x00000000FFFFFFFFL);
        }
        /// <summary>
        /// Like Reset but keeps Password, KeyMaterial, Algorithm, Iv and the counter, so keys can
        /// be derived again for a new Salt.
        /// </summary>
        internal void ClearDerived() {
            Salt = EmptyBytes;
            Md5Derived = EmptyBytes;
            Sha1Derived = EmptyBytes;
            Sha256Derived = EmptyBytes;
            Md5Encrypted = EmptyBytes;
            Sha1Encrypted = EmptyBytes;
            Sha256Encrypted = EmptyBytes;
            Md5Salt = EmptyBytes;
            Sha1Salt = EmptyBytes;
            Sha256Salt = EmptyBytes;
            Md5Key24 = EmptyBytes;
            Sha1Key24 = EmptyBytes;
            Sha256Key24 = EmptyBytes;
            Md5Key32 = EmptyBytes;
            Sha1Key32 = EmptyBytes;
            Sha256Key32 = EmptyBytes;
        }
        internal void SetSalt(byte[] newEngID) {
            Initialize(newEngID, -1, -1);
        }
        internal void Initialize(byte[] newEngID, int engBoots, int engTime) {
            ClearDerived();
            Salt = EngineIdBuilder.J(newEngID);
            // -1 for both means no time values and clears the counter instead of packing -1 and
            // -1; SetSalt always takes this path.
            if ((engBoots == -1) && (engTime == -1)) {
                PackedCounter = 0;
            } else {
                SetCounter(engBoots, engTime);
            }
        }
        internal void SetParameters(string userText, int authAlg, string privText, int privAlg, string engineID) {
            this.Configure(EngineIdBuilder.D(userText), authAlg, EngineIdBuilder.D(privText), privAlg, EngineIdBuilder.D(engineID));
        }
        /// <summary>
        /// With current true every cache is emptied first, so all keys are derived anew; with false
        /// only empty caches are filled. MD5 is skipped when its provider is missing or
        /// FipsSettings.g is true, and Algorithm is put back at the end.
        /// </summary>
        internal void Refresh(bool current) {
            int origAlgAuth = Algorithm;
            if (current) {
                Md5Derived = EmptyBytes;
                Sha1Derived = EmptyBytes;
                Sha256Derived = EmptyBytes;
                Md5Encrypted = EmptyBytes;
                Sha1Encrypted = EmptyBytes;
                Sha256Encrypted = EmptyBytes;
                Md5Salt = EmptyBytes;
                Sha1Salt = EmptyBytes;
                Sha256Salt = EmptyBytes;
                Md5Key24 = EmptyBytes;
                Sha1Key24 = EmptyBytes;
                Sha256Key24 = EmptyBytes;
                Md5Key32 = EmptyBytes;
                Sha1Key32 = EmptyBytes;
                Sha256Key32 = EmptyBytes;
            }
            if (HashProviders[1] != null && (FipsSettings.g == false)) {
                Algorithm = 1;
                this.GetDerivedKey();
                this.GetEncryptedKey();
            }
            Algorithm = 2;
            this.GetDerivedKey();
            this.GetEncryptedKey();
            Algorithm = 3;
            this.GetDerivedKey();
            this.GetEncryptedKey();
            Algorithm = origAlgAuth;
        }
        internal void Configure(byte[] aUserText, int aAuthAlg, byte[] aPrivText, int aPrivAlg, byte[] aMsgEngineId) {
            // 0 or less leaves Algorithm and CipherKind as they are, which SetPassword and
            // SetPassphrase rely on.
            if (aAuthAlg > 0) Algorithm = aAuthAlg;
            if (aPrivAlg > 0) CipherKind = aPrivAlg;
            // Each non-null argument for which EngineIdBuilder.b with the current value is false
            // replaces that value and empties the caches built from it: aPrivText goes to Password
            // and the Derived fields, aMsgEngineId to KeyMaterial and the cipher-key fields, and
            // aUserText to Salt and every cache, since both kinds of key are localized with Salt.
            if (aPrivText != null && (!EngineIdBuilder.b(Password, aPrivText))) {
                Md5Derived = EmptyBytes;
                Sha1Derived = EmptyBytes;
                Sha256Derived = EmptyBytes;
                Password = EngineIdBuilder.J(aPrivText);
            }
            if (aMsgEngineId != null && (!EngineIdBuilder.b(KeyMaterial, aMsgEngineId))) {
                Md5Encrypted = EmptyBytes;
                Sha1Encrypted = EmptyBytes;
                Sha256Encrypted = EmptyBytes;
                Md5Salt = EmptyBytes;
                Sha1Salt = EmptyBytes;
                Sha256Salt = EmptyBytes;
                Md5Key24 = EmptyBytes;
                Sha1Key24 = EmptyBytes;
                Sha256Key24 = EmptyBytes;
                Md5Key32 = EmptyBytes;
                Sha1Key32 = EmptyBytes;
                Sha256Key32 = EmptyBytes;
                KeyMaterial = EngineIdBuilder.J(aMsgEngineId);
            }
            if (aUserText != null && (!EngineIdBuilder.b(Salt, aUserText))) {
                Salt = EngineIdBuilder.J(aUserText);
                Md5Derived = EmptyBytes;
                Sha1Derived = EmptyBytes;
                Sha256Derived = EmptyBytes;
                Md5Encrypted = EmptyBytes;
                Sha1Encrypted = EmptyBytes;
                Sha256Encrypted = EmptyBytes;
                Md5Salt = EmptyBytes;
                Sha1Salt = EmptyBytes;
                Sha256Salt = EmptyBytes;
                Md5Key24 = EmptyBytes;
                Sha1Key24 = EmptyBytes;
                Sha256Key24 = EmptyBytes;
                Md5Key32 = EmptyBytes;
                Sha1Key32 = EmptyBytes;
                Sha256Key32 = EmptyBytes;
            }
            // A chosen Algorithm derives only its own keys; Algorithm 0 fills the caches for each
            // available hash through Refresh.
            if (Algorithm > 0) {
                this.GetDerivedKey();
                this.GetEncryptedKey();
            } else {
                this.Refresh(false);
            }
            // When Provider.Di() is false, each set secret is swapped for a single zero byte:
            // Length stays above 0, so the getters still go on to the filled caches instead of
            // returning empty, but the secret bytes are not kept here.
            if (Provider != null && !Provider.Di()) {
                if (Password.Length > 0) {
                    Password = new byte[1];
                }
                if (KeyMaterial.Length > 0) {
                    KeyMaterial = new byte[1];
                }
            }
        }
        /// <summary>
        /// Changes only Password: the current Salt is passed back, 0 keeps Algorithm and null keeps
        /// KeyMaterial.
        /// </summary>
        internal void SetPassword(byte[] b) {
            this.Configure(Salt, 0, b, CipherKind, null);
        }
        internal void SetPassphrase(byte[] b) {
            this.Configure(Salt, 0, null, CipherKind, b);
        }
        internal byte[] ComputeKeyed(byte[] d) {
            // The length is taken before Algorithm is defaulted, so with Algorithm 0 and
            // DefaultAlgorithm 3 the SHA256 hash is cut to 12 bytes, not 24.
            byte[] result = new byte[GetBlockLength()];
            int origAlg = Algorithm;
            if (Algorithm == 0) Algorithm = DefaultAlgorithm;
            // Algorithm is changed only for the ComputeKeyedHash call, which reads it, and is
            // restored before returning.
            if (Algorithm == 0) Algorithm = 1;
            byte[] hmac = ComputeKeyedHash(d);
            Algorithm = origAlg;
            MemoryUtil.p(hmac, 0, result, 0, result.Length);
            return result;
        }
        internal bool VerifyHash(byte[] hmac, byte[] data) {
            int index = new ByteBuffer().X(hmac).h(data);
            int dataLen = data.Length;
            MemoryUtil.p(new byte[dataLen], 0, hmac, index, dataLen);
            if (Algorithm == 0) {
                // With no Algorithm set, tries 3, 2 and then 1, treating an SnmpException, such as
                // from a missing hash, as no match. A match returns at once and leaves Algorithm
                // at the hash that matched, fixing it for later calls; with no match the loop ends
                // with Algorithm back at 0.
                for (Algorithm = 3; Algorithm > 0; Algorithm--) {
                    try {
                        if (ByteBuffer.A(this.ComputeKeyed(hmac), data)) return true;
                    } catch (SnmpException) {
                    }
                }
            } else if (ByteBuffer.A(this.ComputeKeyed(hmac), data)) return true;
            return false;
        }
        internal byte[] Encrypt(byte[] data, byte[] msgAuthPar) {
            byte[] result = EmptyBytes;
            int origAlg = Algorithm;
            if (Algorithm == 0) Algorithm = DefaultAlgorithm;
            if (Algorithm == 0) Algorithm = 1;
            // Fetched before the switch for every CipherKind, which also fills the Salt, Key24 and
            // Key32 caches that the 3DES and AES192/256 getters read; an unknown CipherKind leaves
            // result empty.
            byte[] privkey = GetEncryptedKey();
            switch (CipherKind) {
                case 1:
                    result = EncryptDes(data, msgAuthPar, privkey);
                    break;
                case 2:
                    result = EncryptAes(data, msgAuthPar, privkey, 128);
                    break;
                case 4:
                    result = EncryptAes(data, msgAuthPar, GetAes192Key(), 192);
                    break;
                case 5:
                    result = EncryptAes(data, msgAuthPar, GetAes256Key(), 256);
                    break;
                case 3:
                    if (Algorithm == 0 || Algorithm == 1) result = EncryptTripleDes(data, msgAuthPar, GetTripleDesKey()); else result = EncryptTripleDes(data, msgAuthPar, GetTripleDesKey());
                    break;
            }
            Algorithm = origAlg;
            return result;
        }
        internal byte[] Decrypt(byte[] data, byte[] msgAuthPar) {
            byte[] result = EmptyBytes;
            int origAlg = Algorithm;
            if (Algorithm == 0) Algorithm = DefaultAlgorithm;
            if (Algorithm == 0) Algorithm = 1;
            // Cases 3 to 5 do not call GetEncryptedKey, so unless a Provider lw is set their keys
            // come from caches filled earlier by Configure, Refresh or Encrypt for the same
            // Algorithm.
            switch (CipherKind) {
                case 1:
                    result = DecryptDes(data, msgAuthPar, GetEncryptedKey());
                    break;
                case 2:
                    result = DecryptAes(data, msgAuthPar, GetEncryptedKey(), 128);
                    break;
                case 4:
                    result = DecryptAes(data, msgAuthPar, GetAes192Key(), 192);
                    break;
                case 5:
                    result = DecryptAes(data, msgAuthPar, GetAes256Key(), 256);
                    break;
                case 3:
                    if (Algorithm == 0 || Algorithm == 1) result = DecryptTripleDes(data, msgAuthPar, GetTripleDesKey()); else result = DecryptTripleDes(data, msgAuthPar, GetTripleDesKey());
                    break;
            }
            Algorithm = origAlg;
            return result;
        }
        /// <summary>
        /// Supplied by a subclass: p0 is the data, p1 the msgAuthPar given to Encrypt or Decrypt,
        /// p2 the key and p3 the AES key size in bits; ComputeKeyed cuts the ComputeKeyedHash
        /// output to GetBlockLength bytes.
        /// </summary>
        internal abstract byte[] ComputeKeyedHash(byte[] p0);
        internal abstract byte[] EncryptDes(byte[] p0, byte[] p1, byte[] p2);
        internal abstract byte[] DecryptDes(byte[] p0, byte[] p1, byte[] p2);
        internal abstract byte[] EncryptAes(byte[] p0, byte[] p1, byte[] p2, int p3);
        internal abstract byte[] DecryptAes(byte[] p0, byte[] p1, byte[] p2, int p3);
        internal abstract byte[] EncryptTripleDes(byte[] p0, byte[] p1, byte[] p2);
        internal abstract byte[] DecryptTripleDes(byte[] p0, byte[] p1, byte[] p2);
    }
}
