/*
 * Turns an authentication password and a privacy password into keys bound to an engine id, and
 * uses them for 12-byte message MACs and for encrypting and decrypting data. The setters store the
 * passwords, the hash code kv, the cipher code kw and the engine id kr, and they empty any derived
 * key that no longer matches. a() and d() then derive keys lazily. GetMasterKey either takes a
 * cached result from r or hashes a 1048576-byte stream that repeats the password, and LocalizeKey
 * hashes that result together with kr. Several methods overwrite kv for the length of one call to
 * pick a hash, then restore it. Subclasses supply the digest and cipher primitives a5 through bb.
 */
using System;
using System.Security.Cryptography;

namespace nsoftware.core
{

    internal abstract class ipn80a7
    {
        /// <summary>
        /// Shared empty array that marks "not set" or "not derived yet"; the code tests Length == 0
        /// for this, not null.
        /// </summary>
        private static byte[] emptyBytes = new byte[0];

        /// <summary>
        /// Authentication password bytes; while empty, a() returns an empty key without hashing.
        /// </summary>
        public  byte[] ks;

        /// <summary>
        /// Privacy password bytes; while empty, d() returns an empty key without hashing.
        /// </summary>
        public  byte[] kt;

        /// <summary>
        /// Hash code: 1 uses q[1] and keys k, m, o; 2 uses q[2] and keys l, n, p. A value of 0
        /// makes e(), a(data,salt) and b(data,salt) fall back to i, then to 1.
        /// </summary>
        public  int kv;

        /// <summary>
        /// Cipher code read by a(data,salt) and b(data,salt); 1, 2 and 3 follow the numbering of
        /// a(int). The constructor sets it to 1.
        /// </summary>
        public  int kw;

        /// <summary>
        /// Hash code used in place of kv while kv is 0.
        /// </summary>
        public  int i;

        /// <summary>
        /// Offset added to ipn80m.b() by h() and c(); boots sit in the high 32 bits and time in the
        /// low 32.
        /// </summary>
        public  long j;

        /// <summary>
        /// Engine id mixed into every localized key.
        /// </summary>
        public  byte[] kr = emptyBytes;

        public  byte[] ku = emptyBytes;

        /// <summary>
        /// Localized authentication key for kv 1.
        /// </summary>
        public  byte[] k;

        /// <summary>
        /// Localized authentication key for kv 2.
        /// </summary>
        public  byte[] l;

        /// <summary>
        /// Localized privacy key for kv 1, zero-padded to the digest's padded length.
        /// </summary>
        public  byte[] m;

        /// <summary>
        /// Localized privacy key for kv 2.
        /// </summary>
        public  byte[] n;

        /// <summary>
        /// Privacy key material for kv 1, extended to at least 32 bytes for kw 3.
        /// </summary>
        public  byte[] o;

        /// <summary>
        /// Privacy key material for kv 2, extended to at least 32 bytes for kw 3.
        /// </summary>
        public  byte[] p;

        /// <summary>
        /// Indexed by hash code: the constructor fills slots 1 and 2, and slot 0 stays null.
        /// </summary>
        protected internal HashAlgorithm[] q = new HashAlgorithm[3];

        private static String emptyName = "";

        /// <summary>
        /// Returns the full digest over message; e() keeps only its first 12 bytes.
        /// </summary>
        internal abstract byte[] a5(byte[] message);

        /// <summary>
        /// a6 and a7 encrypt and decrypt for kw 1, a8 and a9 do so for kw 2, and ba and bb for kw
        /// 3.
        /// </summary>
        internal abstract byte[] a6(byte[] data, byte[] salt,
                byte[] key);

        internal abstract byte[] a7(byte[] data, byte[] salt,
                byte[] key);

        internal abstract byte[] a8(byte[] data, byte[] salt,
                byte[] key);

        internal abstract byte[] a9(byte[] data, byte[] salt,
                byte[] key);

        internal abstract byte[] ba(byte[] data, byte[] salt,
                byte[] key);

        internal abstract byte[] bb(byte[] data, byte[] salt,
                byte[] key);

        /// <summary>
        /// Cache used by GetMasterKey. It must be set through a(ipn80j) before any key is derived,
        /// because GetMasterKey calls it without a check.
        /// </summary>
        internal ipn80j r;

        /// <summary>
        /// If a hash cannot be created, the exception is swallowed and its slot stays null.
        /// HashPassword then throws ipn80f code 202 once that code is used.
        /// </summary>
        internal ipn80a7()
        {
            try
            {
                q[1] = HashAlgorithm.Create("MD5");
            }
            catch (Exception)
            {
            }

            try
            {
                q[2] = HashAlgorithm.Create("SHA1");
            }
            catch (Exception)
            {
            }

            kv = 0;
            kw = 1;
            i = 0;
            r = null;
        }

        internal void a(ipn80j cache)
        {
            r = cache;
        }

        /// <summary>
        /// Takes every field except i and q from other; this instance keeps its own hash objects
        /// and shares other's cache r.
        /// </summary>
        internal void a(ipn80a7 other)
        {
            ku = ipn80m.d(other.ku);
            ks = ipn80m.d(other.ks);
            kt = ipn80m.d(other.kt);
            kv = other.kv;
            kw = other.kw;
            j = other.j;
            kr = ipn80m.d(other.kr);
            k = ipn80m.d(other.k);
            l = ipn80m.d(other.l);
            m = ipn80m.d(other.m);
            n = ipn80m.d(other.n);
            o = ipn80m.d(other.o);
            p = ipn80m.d(other.p);
            r = other.r;
        }

        /// <summary>
        /// Resets the passwords, the engine id, the time offset and all derived keys; kw, i and r
        /// keep their values.
        /// </summary>
        internal void g()
        {
            kv = 0;
            j = 0;
            kr = emptyBytes;
            ku = emptyBytes;
            ks = emptyBytes;
            kt = emptyBytes;
            k = emptyBytes;
            l = emptyBytes;
            m = emptyBytes;
            n = emptyBytes;
            o = emptyBytes;
            p = emptyBytes;
        }

        /// <summary>
        /// Any code other than 1 or 2, including 0, yields an empty name.
        /// </summary>
        public static String b(int algorithm)
        {
            if (algorithm == 1)
            {
                return "MD5";
            }
            else
            {
                if (algorithm == 2)
                {
                    return "SHA1";
                }
                else
                {
                    return emptyName;
                }

            }
        }

        /// <summary>
        /// Maps cipher codes in the same numbering that kw uses; unknown codes yield an empty name.
        /// </summary>
        public static String a(int algorithm)
        {
            if (algorithm == 1)
            {
                return "DES";
            }
            else
            {
                if (algorithm == 2)
                {
                    return "AES";
                }
                else
                {
                    if (algorithm == 3)
                    {
                        return "3DES";
                    }
                    else
                    {
                        return emptyName;
                    }

                }

            }

        }

        /// <summary>
        /// Comparison ignores case, so "sha1" gives 2 while "SHA-1" gives 0.
        /// </summary>
        public static int a(String name)
        {
            if (name.ToUpper().Equals("MD5"))
            {
                return 1;
            }
            else
            {
                if (name.ToUpper().Equals("SHA1"))
                {
                    return 2;
                }
                else
                {
                    return 0;
                }

            }

        }

        /// <summary>
        /// Returns the authentication key for kv, computing it on first use and keeping it in k or
        /// l until a setter empties it. Returns null when kv is neither 1 nor 2.
        /// </summary>
        public byte[] a()
        {
            if (ks.Length == 0)
            {
                return emptyBytes;
            }
            else
            {
                switch (kv)
                {
                    case 1:
                        if (k.Length == 0)
                        {
                            k = LocalizeKey(GetMasterKey(ks));
                        }

                        return k;
                    case 2:
                        if (l.Length == 0)
                        {
                            l = LocalizeKey(GetMasterKey(ks));
                        }

                        return l;
                }

                return null;
            }

        }

        /// <summary>
        /// Returns the privacy key for kv, computed once like a(). The same pass also fills o or p,
        /// which kw 3 reads directly.
        /// </summary>
        public byte[] d()
        {
            int length;
            ipn80bi builder;
            byte[] extra;
            if (kt.Length == 0)
            {
                return emptyBytes;
            }
            else
            {
                switch (kv)
                {
                    case 1:
                        if (m.Length == 0)
                        {
                            m = LocalizeKey(GetMasterKey(kt));
                            // Drops the zero padding that Localize adds, so a 16-byte digest
                            // padded to 64 bytes gives 16.
                            length = c(m);
                            o = new ipn80bi().b(m, 0, length).c();
                            if (m.Length > 0)
                            {
                                // Each round localizes a new key from the builder's first length
                                // bytes and appends its unpadded part. The 32-byte floor covers
                                // the 24 key bytes and 8 IV bytes that TransformCbc reads for kw
                                // 3.
                                while (o.Length < 32)
                                {
                                    builder = new ipn80bi();
                                    builder.b(o, 0, length);
                                    extra = LocalizeKey(GetMasterKey(builder.a(0,
                                            length)));
                                    builder.b(extra, 0, c(extra));
                                    o = builder.c();
                                    length = o.Length;
                                } 

                            }

                        }

                        // Returns m itself; the extended o is read by a(data,salt) and
                        // b(data,salt) only for kw 3.
                        return m;
                    case 2:
                        if (n.Length == 0)
                        {
                            n = LocalizeKey(GetMasterKey(kt));
                            length = c(n);
                            p = new ipn80bi().b(n, 0, length).c();
                            if (n.Length > 0)
                            {
                                while (p.Length < 32)
                                {
                                    builder = new ipn80bi();
                                    builder.b(p, 0, length);
                                    extra = LocalizeKey(GetMasterKey(builder.a(0,
                                            length)));
                                    builder.b(extra, 0, c(extra));
                                    p = builder.c();
                                    length = p.Length;
                                } 

                            }

                        }

                        return n;
                }

                return null;
            }

        }

        /// <summary>
        /// Hashes the password expanded to 1048576 bytes. Callers a() and d() return early on an
        /// empty password, so this method gets non-empty input from them.
        /// </summary>
        private static byte[] HashPassword(HashAlgorithm algorithm, byte[] password)
        {
            ipn80bi buffer;
            int length;
            byte[] block;
            if (algorithm == null)
            {
                throw new ipn80f(202, "Could not find the hash algorithm.");
            }

            buffer = new ipn80bi().a(password);
            // length doubles from password.Length up to the largest value not above 4096. For
            // example, 10 reaches 2560 after 8 rounds, and 8 reaches 4096.
            for (length = password.Length; length * 2 <= 4096;)
            {
                buffer.b(buffer.b(), 0, buffer.a());
                length *= 2;
            } 

            block = buffer.c();
            // ipn80bc replays block until 1048576 bytes have been read, so the digest covers
            // exactly that many bytes.
            return algorithm.ComputeHash(new ipn80bc(block));
        }

        /// <summary>
        /// Builds the hash input from masterKey, engineId and masterKey again, and returns a key of
        /// exactly 64 bytes.
        /// </summary>
        private static byte[] Localize(HashAlgorithm algorithm,
                byte[] masterKey, byte[] engineId)
        {
            byte[] input = new ipn80bi().c(masterKey).c(engineId).c(masterKey).c();
            byte[] key = algorithm.ComputeHash(input);
            // Only a digest longer than 64 bytes is hashed again; MD5 and SHA1 digests skip this
            // step.
            if (key.Length > 64)
            {
                key = algorithm.ComputeHash(key);
            }

            // Shorter keys go into a zeroed 64-byte array. A 20-byte SHA1 key, for example, is
            // followed by 44 zero bytes, which c() later strips.
            if (key.Length < 64)
            {
                input = key;
                key = new byte[64];
                j2cs.ipn80a.a(input, 0, key, 0, input.Length);
            }

            return key;
        }

        /// <summary>
        /// The one-element array is an output slot that r.ak may fill. A non-empty value is turned
        /// back into the key; otherwise the key is hashed and stored through r.ak under the same
        /// password and kv, so each hash code gets its own entry.
        /// </summary>
        private byte[] GetMasterKey(byte[] password)
        {
            byte[] key = null;
            String[] cached;
            String[] entry = new String[1];
            entry[0] = "";
            cached = entry;
            r.ak(ipn80m.b(password), kv, cached);
            if (cached[0].Length != 0)
            {
                key = ipn80m.b(8, ipn80m.d(cached[0]));
            }
            else
            {
                key = HashPassword(q[kv], password);
                r.ak(ipn80m.b(password), kv,
                        new String[] { ipn80m.b(ipn80m.a(8, key)) });
            }

            return key;
        }

        /// <summary>
        /// Uses kr as it stands at the moment of the call, so a setter must update kr before keys
        /// are derived.
        /// </summary>
        private byte[] LocalizeKey(byte[] masterKey)
        {
            byte[] key = Localize(q[kv], masterKey, kr);
            return key;
        }

        /// <summary>
        /// True while a password is set but its localized key for kv is still empty. Also true for
        /// any kv other than 1 or 2.
        /// </summary>
        internal bool b()
        {
            switch (kv)
            {
                case 1:
                    if (ks.Length > 0 && k.Length == 0)
                    {
                        return true;
                    }

                    if (kt.Length > 0 && m.Length == 0)
                    {
                        return true;
                    }

                    return false;
                case 2:
                    if (ks.Length > 0 && l.Length == 0)
                    {
                        return true;
                    }

                    if (kt.Length > 0 && n.Length == 0)
                    {
                        return true;
                    }

                    return false;
                default:
                    return true;
            }

        }

        internal int e()
        {
            return kv;
        }

        /// <summary>
        /// Stores boots and time relative to ipn80m.b(). For example, boots 3 and time 100 give
        /// 12884901988 minus the current value.
        /// </summary>
        internal void a(long boots, int time)
        {
            j = (boots << 32) + time - ipn80m.b();
            // Keeps j nonzero, since a(byte[],int,int) uses 0 when both boots and time are -1.
            if (j == 0)
            {
                j = j + 1;
            }

        }

        /// <summary>
        /// The high 32 bits of the shifted value are the boots count.
        /// </summary>
        internal long h()
        {
            long now = j + ipn80m.b();
            return now >> 32;
        }

        /// <summary>
        /// Keeps the low 32 bits; for example, a value of 12884901988 gives 100.
        /// </summary>
        internal long c()
        {
            long now = j + ipn80m.b();
            return now - ((now >> 32) << 32);
        }

        /// <summary>
        /// Empties the engine id and all derived keys but keeps the passwords, both codes and j.
        /// </summary>
        internal void f()
        {
            kr = emptyBytes;
            k = emptyBytes;
            l = emptyBytes;
            m = emptyBytes;
            n = emptyBytes;
            o = emptyBytes;
            p = emptyBytes;
        }

        internal void d(byte[] engineId)
        {
            this.a(engineId, -1, -1);
        }

        /// <summary>
        /// Passing -1 for both boots and time sets the offset to 0; any other pair goes through
        /// a(long,int).
        /// </summary>
        internal void a(byte[] engineId, int boots, int time)
        {
            f();
            kr = ipn80m.d(engineId);
            if (boots == -1 && time == -1)
            {
                j = 0;
            }
            else
            {
                this.a(boots, time);
            }

        }

        internal void a(String engineId, int authAlgorithm, String authPassword,
                int privAlgorithm, String privPassword)
        {
            this.a(ipn80m.d(engineId), authAlgorithm, ipn80m.d(authPassword), privAlgorithm,
                    ipn80m.d(privPassword));
        }

        /// <summary>
        /// Derives keys for both hash codes and restores kv afterwards. With reset true, every
        /// cached key is rebuilt first.
        /// </summary>
        internal void a(bool reset)
        {
            int saved = kv;
            if (reset)
            {
                k = emptyBytes;
                l = emptyBytes;
                m = emptyBytes;
                n = emptyBytes;
                o = emptyBytes;
                p = emptyBytes;
            }

            kv = 1;
            this.a();
            d();
            kv = 2;
            this.a();
            d();
            kv = saved;
        }

        /// <summary>
        /// Codes of 0 or less leave the current codes alone, and a null password leaves the stored
        /// one.
        /// </summary>
        internal void a(byte[] engineId, int authAlgorithm, byte[] authPassword, int privAlgorithm,
                byte[] privPassword)
        {
            if (authAlgorithm > 0)
            {
                kv = authAlgorithm;
            }

            if (privAlgorithm > 0)
            {
                kw = privAlgorithm;
            }

            // A new authentication password empties k and l so that a() rebuilds them.
            if (authPassword != null && !ipn80m.a(ks, authPassword))
            {
                k = emptyBytes;
                l = emptyBytes;
                ks = ipn80m.d(authPassword);
            }

            // A new privacy password empties m, n, o and p so that d() rebuilds them.
            if (privPassword != null && !ipn80m.a(kt, privPassword))
            {
                m = emptyBytes;
                n = emptyBytes;
                o = emptyBytes;
                p = emptyBytes;
                kt = ipn80m.d(privPassword);
            }

            // All keys are localized with kr, so a new engine id empties every derived key.
            if (!ipn80m.a(kr, engineId))
            {
                kr = ipn80m.d(engineId);
                k = emptyBytes;
                l = emptyBytes;
                m = emptyBytes;
                n = emptyBytes;
                o = emptyBytes;
                p = emptyBytes;
            }

            // With kv still 0, keys are derived for both hash codes.
            if (kv > 0)
            {
                this.a();
                d();
            }
            else
            {
                this.a(false);
            }

        }

        internal void g(byte[] authPassword)
        {
            // Passes 0 and the current kr so that only the authentication password changes;
            // f(byte[]) does the same for the privacy password.
            this.a(kr, 0, authPassword, kw, null);
        }

        internal void f(byte[] privPassword)
        {
            this.a(kr, 0, null, kw, privPassword);
        }

        /// <summary>
        /// Takes a 12-byte MAC from the a5 digest, choosing the hash with the kv, i, 1 fallback,
        /// and restores kv afterwards.
        /// </summary>
        internal byte[] e(byte[] message)
        {
            byte[] mac = new byte[12];
            int saved = kv;
            if (kv == 0)
            {
                kv = i;
            }

            if (kv == 0)
            {
                kv = 1;
            }

            byte[] digest = a5(message);
            kv = saved;
            j2cs.ipn80a.a(digest, 0, mac, 0, mac.Length);
            return mac;
        }

        internal bool c(byte[] message, byte[] expected)
        {
            // The 12 bytes at this offset are zeroed in message itself before the MAC is computed
            // again.
            int offset = new ipn80bi().a(message)
                    .b(expected);
            j2cs.ipn80a.a(new byte[12], 0, message, offset, 12);
            // With kv 0 it tries hash code 2, then 1, swallowing ipn80f. On a match it returns
            // with kv left at the matching code; if neither matches, kv ends at 0.
            if (kv == 0)
            {
                kv = 2;
                while (kv > 0)
                {
                    try
                    {
                        if (ipn80bi.a(e(message), expected))
                        {
                            return true;
                        }

                    }
                    catch (ipn80f)
                    {
                    }

                    kv--;
                } 

            }
            else
            {
                if (ipn80bi.a(e(message), expected))
                {
                    return true;
                }

            }

            return false;
        }

        /// <summary>
        /// Encrypts with the cipher chosen by kw. A kw outside 1 to 3 returns an empty array.
        /// </summary>
        internal byte[] a(byte[] data, byte[] salt)
        {
            byte[] result = emptyBytes;
            int saved = kv;
            if (kv == 0)
            {
                kv = i;
            }

            if (kv == 0)
            {
                kv = 1;
            }

            // d() also fills o or p, which the kw 3 branch then uses.
            byte[] key = d();
            switch (kw)
            {
                case 1:
                    result = a6(data, salt, key);
                    break;
                case 2:
                    result = a8(data, salt, key);
                    break;
                case 3:
                    if (kv == 0 || kv == 1)
                    {
                        result = ba(data, salt, o);
                    }
                    else
                    {
                        result = ba(data, salt, p);
                    }

                    break;
            }

            kv = saved;
            return result;
        }

        /// <summary>
        /// Decrypts with the cipher chosen by kw. The kw 3 branch reads o or p without calling d(),
        /// so they hold whatever an earlier derivation left there.
        /// </summary>
        internal byte[] b(byte[] data, byte[] salt)
        {
            byte[] result = emptyBytes;
            int saved = kv;
            if (kv == 0)
            {
                kv = i;
            }

            if (kv == 0)
            {
                kv = 1;
            }

            switch (kw)
            {
                case 1:
                    result = a7(data, salt, d());
                    break;
                case 2:
                    result = a9(data, salt, d());
                    break;
                case 3:
                    if (kv == 0 || kv == 1)
                    {
                        result = bb(data, salt, o);
                    }
                    else
                    {
                        result = bb(data, salt, p);
                    }

                    break;
            }

            kv = saved;
            return result;
        }

        /// <summary>
        /// Length up to and including the last nonzero byte. For example, [5,0,7,0,0] gives 3, and
        /// an empty or all-zero array gives 0.
        /// </summary>
        internal int c(byte[] key)
        {
            int length = key.Length;
            int index = key.Length - 1;
            while (index > -1)
            {
                if (key[index] != 0)
                {
                    break;
                }

                length--;
                index--;
            } 

            return length;
        }

    }

}
