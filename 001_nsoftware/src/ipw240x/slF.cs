/*
 * Loads a PKCS #12 certificate store and answers certificate and private key lookups from it. bl
 * records the store type, the raw input and the password in inherited fields, then ParseStore
 * walks each content block, decrypting password-protected ones through Decrypt. ParseSafeContents
 * files X.509 certificate bags into cik and key bags into privateKeys. Key lookups go through
 * FindPrivateKey, which matches the bag's local key id and, when the fallback flag O is set,
 * returns the first key instead. hU, ii and @is decrypt and decode a key only when asked, and
 * record its algorithm OID in the shared keyAlgorithm field before branching on it. s builds new
 * store bytes and, depending on the type bl saved, either hands them to an sT or replaces the held
 * input.
 */
namespace ipw240x
{
    using System;

    internal sealed class slF : slN
    {
        private string keyAlgorithm = "";
        /// <summary>
        /// Key bags in store order, one slE each. FindPrivateKey returns the first entry whose X
        /// matches, so a later duplicate id is never reached.
        /// </summary>
        private d privateKeys = new d();
        /// <summary>
        /// When true, FindPrivateKey falls back to the first key if no local key id matches.
        /// </summary>
        public bool O = false;

        protected internal slF() { }

        protected internal slF(bool fallbackToFirstKey) { this.O = fallbackToFirstKey; }

        /// <summary>
        /// a is kept in cil and later decides how s delivers its output. l keeps the input as
        /// passed, even when a is 2 and the bytes to parse are loaded through it instead. Empty
        /// input, or nothing loaded for type 2, leaves the store empty without an error.
        /// </summary>
        public override void bl(int a, byte[] b, string c)
        {
            l = saE.a(b); cil = a; o = c;
            // For type 2, b is not parsed directly: the bytes to parse come from yd.Pu applied to
            // saE.sw(b).
            if (a == 2)
            {
                byte[] c2 = yd.Pu(saE.sw(b));
                if (c2 == null || c2.Length == 0)
                    return;
                b = c2;
            }
            else if (!(b.Length > 0))
                return;
            // Input that saE.sa rejects is first converted with saE.w(1, ...), and the converted
            // bytes are what gets parsed.
            if (!saE.sa(b))
                b = saE.w(1, b);
            try
            {
                ParseStore(b);
            }
            catch (sMu e1)
            {
                // Code 9999 is the FIPS-mode refusal raised in DecryptWithPassword. It passes
                // through unchanged, while every other parse error is rewrapped with the
                // format-or-password message.
                if (e1.O() == 9999)
                    throw e1;
                throw new sMu(e1, "Cannot open certificate store: Invalid format or the specified password is not correct.");
            }
        }

        /// <summary>
        /// Only when the outer structure's content is an shb are its bytes decoded into the list of
        /// content blocks; otherwise o2 stays empty and nothing is loaded.
        /// </summary>
        private void ParseStore(byte[] a)
        {
            sRa c2 = new sRa();
            c2.c(a);
            NR o2 = new NR();
            if (c2.r.csk.w is shb)
                o2.r(new Na(((shb)c2.r.csk.w).s));
            for (int i = 0; i < o2.O.Count; i++)
            {
                NP ci = (NP)o2.O[i];
                // aeb holds safe contents stored in the clear. aec holds encrypted data, whose
                // algorithm identifier adk.n selects how Decrypt derives the key.
                if (ci.aeb != null)
                    ParseSafeContents(ci.aeb);
                else if (ci.aec != null)
                {
                    Qj s2 = (Qj)ci.aec;
                    byte[] b = Decrypt((byte[])s2.adk.l.j(), (aE)s2.adk.n);
                    ParseSafeContents(b);
                }
            }
        }

        /// <summary>
        /// Sorts each bag by type. Certificate bags with cert type OID 1.2.840.113549.1.9.22.1
        /// (X.509) go to cik, and the two key bag forms go to privateKeys with l or y set. Other
        /// bags, and certificate bags of other types, are skipped.
        /// </summary>
        private void ParseSafeContents(byte[] a)
        {
            sRN c3 = new sRN();
            c3.c(a);
            for (int i = 0; i < c3.K(); i++)
            {
                sRy ci = (sRy)c3.N(i);
                if (ci.r.w is sRz)
                {
                    sRz cl = (sRz)ci.r.w;
                    if (cl.O.D.Equals("1.2.840.113549.1.9.22.1"))
                    {
                        shF cp = new shF();
                        cp.c(((sus)cl.D.w).s);
                        slT ct = new slT();
                        // f and X both take the PKCS #9 localKeyId, and V and Q take the
                        // friendlyName. hW later links a certificate to its key by passing f to
                        // hX, which compares it with X.
                        ct.f = this.GetBagAttribute(ci.cse.d, "1.2.840.113549.1.9.21");
                        ct.V = this.GetBagAttribute(ci.cse.d, "1.2.840.113549.1.9.20");
                        ct.d = cp;
                        cik.Add(ct);
                    }
                }
                else if (ci.r.w is sRw)
                {
                    slE s0 = new slE();
                    s0.X = this.GetBagAttribute(ci.cse.d, "1.2.840.113549.1.9.21");
                    s0.Q = this.GetBagAttribute(ci.cse.d, "1.2.840.113549.1.9.20");
                    s0.l = (sRw)ci.r.w;
                    privateKeys.Add(s0);
                }
                else if (ci.r.w is sRo)
                {
                    slE s1 = new slE();
                    s1.X = this.GetBagAttribute(ci.cse.d, "1.2.840.113549.1.9.21");
                    s1.Q = this.GetBagAttribute(ci.cse.d, "1.2.840.113549.1.9.20");
                    s1.y = (sRo)ci.r.w;
                    privateKeys.Add(s1);
                }
            }
        }

        /// <summary>
        /// Returns the text of the first attribute with OID b whose value has the expected tag, or
        /// "" when none does. A value with another tag is skipped and the search continues.
        /// </summary>
        private string GetBagAttribute(d a, string b)
        {
            for (int i = 0; i < a.Count; i++)
            {
                sRE c = (sRE)a[i];
                if (!c.O.D.Equals(b))
                    continue;
                if (b.Equals("1.2.840.113549.1.9.21"))
                {
                    // localKeyId must be an OCTET STRING (tag 4). Its bytes are turned into text
                    // pieces by saE.y and concatenated.
                    iw j = (iw)c.n.N(0);
                    if (j.D == 4)
                    {
                        byte[] k = (byte[])j.s;
                        return string.Concat(saE.y(k, 0, k.Length));
                    }
                }
                else if (b.Equals("1.2.840.113549.1.9.20"))
                {
                    iw l = (iw)c.n.N(0);
                    // friendlyName must be a BMPString (tag 30) and is decoded as UTF-16BE.
                    // Trailing NUL characters are stripped, so "Key\0" becomes "Key".
                    if (l.D == 30)
                    {
                        string str = (string)saE.aM((byte[])l.s, "UTF-16BE");
                        while (str.Length > 0 && str[str.Length - 1] == 0)
                            str = (string)saE.sR(str, 0, str.Length - 1);
                        return str;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// The last match in list order wins. "*" matches every certificate, and a byte-equal b
        /// overrides a subject match. If nothing matches, "" is returned.
        /// </summary>
        public override string bE(string sIssuer, byte[] b)
        {
            slT f = null;
            // sIssuer must not be null, since Equals is called on it. Example: entries A (subject
            // matches), B (bytes equal b) and C (subject matches) yield C, because each later
            // match replaces f.
            for (int i = 0; i < this.cik.Count; i++)
            {
                slT ci = (slT)this.cik[i];
                if (sIssuer.Equals("*"))
                    f = ci;
                else if (((string)yd.sy((string)slN.x(ci.d))).IndexOf(yd.sy(sIssuer), StringComparison.Ordinal) > -1)
                    f = ci;
                if (saE.r(b, this.f(ci.d)))
                    f = ci;
            }
            if (f == null)
                return "";
            return (string)slN.u(f.d);
        }

        #region PKCS

        /// <summary>
        /// Covers both forms of an empty password. When o is "" or "\0" and NM.WH returns false for
        /// the result, the other form is tried, and its result is kept only if NM.WH accepts it.
        /// The retry runs only if the first attempt returned rather than threw. Errors in the retry
        /// are ignored, and o is restored in finally, so later decrypts use the caller's password.
        /// </summary>
        private byte[] Decrypt(byte[] b, aE enc)
        {
            byte[] c = this.DecryptWithPassword(b, enc);
            if ((this.o.Equals("") || this.o.Equals("\0")) && NM.WH(c) == false)
            {
                string o2 = o;
                try
                {
                    this.o = this.o.Equals("") ? (string)"\0" : (string)"";
                    byte[] tmp = this.DecryptWithPassword(b, enc);
                    if (NM.WH(tmp))
                        c = tmp;
                }
                catch (Exception)
                {
                }
                finally
                {
                    this.o = o2;
                }
            }
            return c;
        }

        private byte[] DecryptWithPassword(byte[] b, aE enc)
        {
            string oID = (string)enc.X;
            // Salt, iteration count, PRF OID, cipher OID and IV all come from the PBES2
            // parameters. Only HMAC-SHA256 as the PRF and the three listed ciphers are accepted;
            // anything else throws code 271.
            if (oID.Equals("1.2.840.113549.1.5.13")) // PBES2
            {
                Qs c2 = (Qs)enc.w;
                byte[] salt = c2.s.O;
                int itr = c2.s.w;
                string hash = c2.s.n.X;
                string enc2 = c2.X.X;
                NM nmItv = new NM(c2.X.t);
                byte[] iVector = nmItv.ay();
                if (hash.Equals("1.2.840.113549.2.9")) // hmacsha256
                    hash = "hmacsha256";
                else
                    throw new sMu(271, "Cannot open certificate store: The specified hash algorithm is not supported for PBES2, oid=" + hash);
                if (enc2.Equals("2.16.840.1.101.3.4.1.42")) // AES256-CBC
                    enc2 = "AES-256-CBC";
                else if (enc2.Equals("2.16.840.1.101.3.4.1.2")) // AES128-CBC
                    enc2 = "AES-128-CBC";
                else if (enc2.Equals("1.2.840.113549.3.7")) // 3DES
                    enc2 = "DES-EDE3-CBC";
                else
                    throw new sMu(271, "Cannot open certificate store: The specified encryption algorithm is not supported for PBES2, oid=" + enc2);
                return yd.s(b, o, enc2, salt, false, hash, itr, iVector);
            }
            else
            {
                // In FIPS mode (NN.O) every PBES1 scheme is refused with code 9999. This throw
                // sits outside the try below, and bl rethrows it without rewrapping.
                if (NN.O)
                    throw new sMu(9999, "PBES1 algorithm " + oID + " is not supported in FIPS mode.");
                // Key length in bits per PBES1 OID. For example, ...1.12.1.3 gives 192, so 24 key
                // bytes are requested below. An unlisted OID leaves 0 and later returns NN.aet
                // without decrypting.
                int keyLength = 0;
                if (oID.Equals("1.2.840.113549.1.12.1.1"))
                    keyLength = 128;
                else if (oID.Equals("1.2.840.113549.1.12.1.2"))
                    keyLength = 40;
                else if (oID.Equals("1.2.840.113549.1.12.1.3"))
                    keyLength = 192;
                else if (oID.Equals("1.2.840.113549.1.12.1.4"))
                    keyLength = 128;
                else if (oID.Equals("1.2.840.113549.1.12.1.5"))
                    keyLength = 128;
                else if (oID.Equals("1.2.840.113549.1.12.1.6"))
                    keyLength = 40;
                // outKey is set up with c1.d, "SHA1" and the password o. The key and 8 IV bytes
                // are then both requested from it using c1.adj. 8 bytes matches the 64-bit block
                // of 3DES and RC2.
                Qb c1 = (Qb)enc.w;
                jN outKey = new jN();
                outKey.j((byte[])c1.d);
                outKey.P("SHA1");
                outKey.u(this.o);
                try
                {
                    byte[] key = outKey.d((byte[])c1.adj, keyLength / 8);
                    byte[] iVector = outKey.y((byte[])c1.adj, 8);
                    jR ooDes = new jR();
                    string des = "";
                    if (oID.Equals("1.2.840.113549.1.12.1.1") || oID.Equals("1.2.840.113549.1.12.1.2")) // RC4
                        des = "rc4";
                    else if (oID.Equals("1.2.840.113549.1.12.1.3") || oID.Equals("1.2.840.113549.1.12.1.4")) // 3DES
                        des = "tripledes";
                    else if (oID.Equals("1.2.840.113549.1.12.1.5") || oID.Equals("1.2.840.113549.1.12.1.6")) // RC2
                        des = "rc2";
                    else
                        return NN.aet;
                    ooDes.J(des, key, iVector, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
                    return ooDes.f(b, 0, b.Length, true);
                }
                catch (Exception e2)
                {
                    // Any failure other than code 9999 becomes code 271 with the password message,
                    // so a wrong password and a damaged block are reported alike.
                    if (e2 is sMu && ((sMu)e2).O() == 9999) throw (sMu)e2;
                    throw new sMu(e2, 271, "Cannot open certificate store: The specified password is not correct.");
                }
            }
        }

        #endregion

        public override void hG(string a)
        {
            throw new sMu(702, "Not implemented.");
        }

        #region Private Key

        /// <summary>
        /// Matching is exact and ordinal, and an empty b matches any key whose id attribute was
        /// missing. Example: with keys "a" and "b" and lookup "c", the "a" entry is returned when O
        /// is true, and null when it is false.
        /// </summary>
        private slE FindPrivateKey(string b)
        {
            for (int i = 0; i < this.privateKeys.Count; i++)
            {
                slE c = (slE)privateKeys[i];
                if (c.X.Equals(b))
                {
                    return c;
                }
            }
            if (O && privateKeys.Count > 0) return (slE)privateKeys[0];

            return null;
        }

        /// <summary>
        /// Returns the key as PEM "PRIVATE KEY" text, and turns any failure, including a missing
        /// key, into code 289. Keys from an encrypted bag (l) are decrypted and rebuilt by
        /// ExportPrivateKeyInfo, which sets keyAlgorithm. Plain keys (y) are encoded as they are,
        /// and their OID is read from their own algorithm identifier.
        /// </summary>
        public override string hU(string b)
        {
            slE c = FindPrivateKey(b);
            if (c == null)
                throw new sMu(289, "Unable to parse private key");
            try
            {
                byte[] k;
                if (c.l != null)
                    k = ExportPrivateKeyInfo((byte[])c.l.x());
                else
                {
                    k = (byte[])saE.a(c.y.x());
                    this.keyAlgorithm = c.y.r.l.D;
                }
                // Only RSA, DSA, EC, Ed25519 and Ed448 keys are exported. For anything else,
                // including a null from ExportPrivateKeyInfo, "" is returned.
                if (keyAlgorithm.Equals("1.2.840.113549.1.1.1") || keyAlgorithm.Equals("1.2.840.10040.4.1") || keyAlgorithm.Equals("1.2.840.10045.2.1") || keyAlgorithm.Equals("1.3.101.112") || keyAlgorithm.Equals("1.3.101.113"))
                {
                    return (string)saE.so(saE.j(k, "PRIVATE KEY"));
                }
            }
            catch (Exception)
            {
                throw new sMu(289, "Unable to parse private key");
            }
            return "";
        }

        /// <summary>
        /// Decrypts the bag and rebuilds its private key info. Only version, algorithm identifier
        /// and key bytes are set, plus a public key for Edwards keys. Null is returned for other
        /// algorithms.
        /// </summary>
        private byte[] ExportPrivateKeyInfo(byte[] a)
        {
            byte[] keyAttribute = null;
            // handle PKCS8EncryptedPrivateKeyInfo
            if (a != null)
                keyAttribute = this.DecryptPrivateKeyInfo(a);
            sRd tp8 = new sRd();
            tp8.c(keyAttribute);
            this.keyAlgorithm = tp8.r.l.D;
            if (this.keyAlgorithm.Equals("1.2.840.113549.1.1.1"))
            {
                // For RSA only the OID is copied into the new structure, not the rest of the
                // algorithm identifier.
                byte[] c = (byte[])saE.a(tp8.D.s);
                tp8 = new sRd ();
                tp8.s.n = 0;
                tp8.r.l.D = this.keyAlgorithm;
                tp8.D.s = c;
                return (byte[])saE.a(tp8.x());
            }
            else if (this.keyAlgorithm.Equals("1.2.840.10040.4.1"))
            {
                // DSA and EC keep the whole algorithm identifier r, because its parameters carry
                // the domain parameters or curve; @is reads them from there for DSA.
                byte[] c = (byte[])saE.a(tp8.D.s);
                return (byte[])saE.a(new sRd ()
                {
                    s = { n = 0 },
                    r = tp8.r,
                    D = { s = c }
                }.x());
            }
            else if (this.keyAlgorithm.Equals("1.2.840.10045.2.1"))
            {
                byte[] c = (byte[])saE.a(tp8.D.s);
                sRd tp = new sRd ();
                tp.s.n = 0;
                tp.r = tp8.r;
                tp.D.s = c;
                return (byte[])saE.a(tp.x());
            }
            else if (this.keyAlgorithm.Equals("1.3.101.112") || this.keyAlgorithm.Equals("1.3.101.113"))
            {
                byte[] c = (byte[])saE.a(tp8.D.s);
                sRd tp = new sRd ();
                // Version 1 is the form that carries a public key, which is set below in csf.
                tp.s.n = 1;
                tp.r = tp8.r;
                tp.D.s = c;
                // When the decrypted info has no public key in csf, one is produced from the
                // private key bytes through prkInfo and wrapped by pubInfo under tag 129. It is
                // then stored back, so tp receives it either way.
                if (tp8.csf == null || tp8.csf.Length == 0)
                {
                    uR prkInfo = new uR();
                    prkInfo.P(tp8.r.l.D);
                    NM pub = new NM(c);
                    prkInfo.m = pub.ay();
                    prkInfo.z();
                    NM pubInfo = new NM();
                    pubInfo.j((byte[])prkInfo.i, 129);
                    tp8.csf = pubInfo.ax();
                }
                tp.csf = tp8.csf;
                return (byte[])saE.a(tp.x());
            }
            else
                return null;
        }

        /// <summary>
        /// Splits the encrypted key info into its ciphertext C and algorithm identifier P, then
        /// goes through Decrypt, so the empty-password retry applies to keys too.
        /// </summary>
        private byte[] DecryptPrivateKeyInfo(byte[] b)
        {
            Nh c = new Nh();
            c.r(new Na(b));
            return (byte[])Decrypt(c.C, c.P);
        }

        /// <summary>
        /// With O set, this is true for any id as soon as the store holds a key, because of the
        /// fallback.
        /// </summary>
        public override bool hX(string b)
        {
            return (FindPrivateKey(b) == null) ? false : true;
        }

        /// <summary>
        /// Returns the key's friendlyName, or "" when no key is found or the bag had none.
        /// </summary>
        public override string hZ(string b)
        {
            slE c = FindPrivateKey(b);
            return (c == null) ? "" : c.Q;
        }

        /// <summary>
        /// Classifies only the first key bag, regardless of any id: 1 for RSA, 2 for DSA, 3 for EC,
        /// 4 for Ed25519 or Ed448. It returns -1 for an empty store or any other algorithm, X25519
        /// and X448 included.
        /// </summary>
        public override int ii()
        {
            if (this.privateKeys.Count > 0)
            {
                sRw k = ((slE)privateKeys[0]).l;
                byte[] info = this.DecryptPrivateKeyInfo(k.x());
                sRd pki = new sRd();
                pki.c(info);
                this.keyAlgorithm = pki.r.l.D;
                if (keyAlgorithm.Equals("1.2.840.113549.1.1.1"))
                    return 1;
                if (keyAlgorithm.Equals("1.2.840.10040.4.1"))
                    return 2;
                if (keyAlgorithm.Equals("1.2.840.10045.2.1"))
                    return 3;
                if (keyAlgorithm.Equals("1.3.101.112") || keyAlgorithm.Equals("1.3.101.113"))
                    return 4;
            }
            return -1;
        }

        /// <summary>
        /// Builds the Mw result for key id b. Any failure, including no matching key, becomes code
        /// 289, and an unlisted algorithm yields null.
        /// </summary>
        public override Mw @is(string b)
        {
            slE c = FindPrivateKey(b);
            if (c == null)
                throw new sMu(289, "Unable to parse private key");
            try
            {
                byte[] k = null;
                sRd pki = null;
                if (c.l != null)
                    k = (byte[])this.DecryptPrivateKeyInfo(c.l.x());
                else if (c.y != null)
                {
                    pki = c.y;
                    k = (byte[])saE.a(pki.x());
                }
                // Encrypted bags yield only bytes here, so pki is parsed from k. Plain bags
                // already supply pki, and k is then its encoding.
                if (pki == null)
                {
                    pki = new sRd();
                    pki.c(k);
                }
                this.keyAlgorithm = pki.r.l.D;
                if (keyAlgorithm.Equals("1.2.840.113549.1.1.1"))
                {
                    sjd o1 = new sjd();
                    o1.c((byte[])pki.D.s);
                    // The eight integers are taken from the parsed RSA private key in its field
                    // order and passed in that same order to the ih constructor.
                    bR pn1 = new bR(1, o1.s.s);
                    bR pn2 = new bR(1, o1.u.s);
                    bR pn3 = new bR(1, o1.J.s);
                    bR pn4 = new bR(1, o1.E.s);
                    bR pn5 = new bR(1, o1.g.s);
                    bR pn6 = new bR(1, o1.Q.s);
                    bR pn7 = new bR(1, o1.F.s);
                    bR pn8 = new bR(1, o1.H.s);
                    MC a0 = new ih(pn1, pn2, pn3, pn4, pn5, pn6, pn7, pn8);
                    Mz a1 = (Mz)yd.bN("RSA");
                    return a1.bn(a0);
                }
                else if (keyAlgorithm.Equals("1.2.840.10040.4.1"))
                {
                    // Three values come from the algorithm identifier's parameters (o2), and the
                    // private value comes from the key bytes (o3).
                    sjz o2 = new sjz();
                    o2.c((byte[])pki.r.O.x());
                    sjw o3 = new sjw();
                    o3.c(pki.D.s);
                    bR pn1 = new bR(1, o3.s);
                    bR pn2 = new bR(1, o2.B.s);
                    bR pn3 = new bR(1, o2.g.s);
                    bR pn4 = new bR(1, o2.m.s);
                    MC a0 = new iQ(pn1, pn2, pn3, pn4);
                    Mz a1 = (Mz)yd.bN("DSA");
                    return a1.bn(a0);
                }
                else if (this.keyAlgorithm.Equals("1.2.840.10045.2.1"))
                {
                    TN enc = new TN();
                    // The EC and Edwards branches pass the encoded key info k to xV.
                    yd.xV(enc, 3, (byte[])k);
                    return ((Mz)yd.RC(enc, this.cij)).tJ();
                }
                else if (this.keyAlgorithm.Equals("1.3.101.112") || this.keyAlgorithm.Equals("1.3.101.113"))
                {
                    TN enc = new TN();
                    // Type 4 serves both this branch and the X25519/X448 one below, while EC uses
                    // 3.
                    yd.xV(enc, 4, (byte[])k);
                    return ((Mz)yd.RC(enc, this.cij)).tJ();
                }
                else if (this.keyAlgorithm.Equals("1.3.101.110") || this.keyAlgorithm.Equals("1.3.101.111"))
                {
                    TN enc = new TN();
                    yd.xV(enc, 4, (byte[])k);
                    return ((Mz)yd.RC(enc, this.cij)).tJ();
                }
            }
            catch (Exception)
            {
                throw new sMu(289, "Unable to parse private key");
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Reports each certificate to a in store order, with its PEM text and whether a key with
        /// its localKeyId exists. With O set, that flag is true whenever the store holds any key.
        /// </summary>
        public override void hW(sku a)
        {
            for (int i = 0; i < this.cik.Count; i++)
            {
                shF j = (shF)((slT)cik[i]).d;
                a.q(saE.j((byte[])this.f(j), "CERTIFICATE"), (string)slN.x(j), this.H(j), this.T(j), this.hX(((slT)cik[i]).f));
            }
        }

        /// <summary>
        /// Uses the same matching as bE, where the last match wins. Here cik is first passed to
        /// yd.Rb, the match goes through Rk, and no match gives null instead of "".
        /// </summary>
        public override MV bJ(string sIssuer, byte[] b)
        {
            slT f = null;
            yd.Rb(cik);
            for (int i = 0; i < this.cik.Count; i++)
            {
                slT ci = (slT)this.cik[i];
                if (sIssuer.Equals("*"))
                    f = ci;
                else if (((string)yd.sy((string)slN.x(ci.d))).IndexOf(yd.sy(sIssuer), StringComparison.Ordinal) > -1)
                    f = ci;
                if (saE.r(b, this.f(ci.d)))
                    f = ci;
            }
            if (f == null)
                return null;
            else
                return this.Rk(f.d);
        }

        /// <summary>
        /// Builds new store bytes with yd.s using the stored password o. For a store opened as type
        /// 2, they are handed to an sT built from the input kept in l; otherwise they replace l.
        /// Any error becomes code 291, carrying the message that sMu.e takes from it.
        /// </summary>
        public override void s(string a, int n, int b, int c, yF d, sba e, d f, string g, int h, string i, string j, string k, string l)
        {
            try
            {
                byte[] keyAttribute = yd.s(a, n, this.o, b, c, d, e, f, h, i, j, k, l);
                if (cil == 2)
                {
                    sT o1 = new sT(saE.sw(this.l));
                    o1.Y(keyAttribute);
                    o1.h();
                }
                else
                    this.l = saE.a(keyAttribute);
            }
            catch (Exception e2)
            {
                throw new sMu(291, sMu.e(e2));
            }
        }
    }
}
