/*
 * Loads a PKCS #12 store and decrypts its safe contents with the store password. Certificate bags
 * are collected into P and key bags into privateKeys, and both can then be looked up by subject,
 * encoded certificate or local key ID. pD must run first: it records the password in M, the input
 * in wwb and the store type in Q, and every later decryption reads M. Keys stay encrypted until
 * vD, vQ or Of asks for them; each goes through DecryptKeyInfo and DecryptWithPasswordFallback and
 * records the key's algorithm OID in the shared keyAlgorithmOid field. j rebuilds the store and
 * writes it back according to the store type.
 */
using System;

namespace ipw240P {
    internal sealed class MSe : MSd{
        /// <summary>
        /// Algorithm OID of the key most recently decoded by ExportPrivateKeyInfo, Of or vQ. vD
        /// reads it right after ExportPrivateKeyInfo sets it, so the two calls must stay in that
        /// order.
        /// </summary>
        private string keyAlgorithmOid = "";
        /// <summary>
        /// MSV entries from both encrypted (shrouded) and plain key bags, in store order; FindKey
        /// falls back to index 0 of this list.
        /// </summary>
        private eaa privateKeys = new eaa();
        /// <summary>
        /// When true, FindKey returns the first key if no local key ID matches, so even a lookup
        /// for an ID absent from the store yields privateKeys[0].
        /// </summary>
        public bool c = false;
        protected internal MSe() {
        }

        protected internal MSe(bool useFirstKey) {
            c = useFirstKey;
        }

        /// <summary>
        /// Returns wwb as pD or j last set it, not anything rebuilt from the parsed entries.
        /// </summary>
        public override byte[] OG() {
            return wwb;
        }

        public override void pD(int storeType, byte[] data, string password) {
            M = password;
            wwb = euT.V(data);
            this.Q = storeType;
            // For store type 2 the input bytes are turned into the store contents through euT.JH
            // and MQI.OO. A null or empty result, like empty input for other types, leaves the
            // store with no entries rather than failing.
            if (storeType == 2) {
                byte[] fileData = MQI.OO(euT.JH(data));
                if (fileData == null || fileData.Length == 0) return;
                data = fileData;
            } else if (data.Length == 0) {
                return;
            }
            // Input that euT.CY rejects is transformed by euT.V(1, ...), and that result is parsed
            // instead.
            if (!euT.CY(data)) {
                data = euT.V(1, data);
            }
            try {
                ParsePfx(data);
            } catch (euS ex) {
                // Code 9999 comes from the FIPS-mode refusal in Decrypt and keeps its own message.
                // Every other parse or decrypt failure is reported as a bad format or wrong
                // password.
                if (ex.b() == 9999) throw ex;
                throw new euS((System.Exception)ex, "Cannot open certificate store: Invalid format or the specified password is not correct.");
            }
        }

        /// <summary>
        /// Only authenticated-safe content of type Mzg is unwrapped; otherwise authSafe stays empty
        /// and nothing loads. Each content item carries either plain safe contents (f) or encrypted
        /// data (uxe), which is decrypted with the store password and then parsed the same way.
        /// </summary>
        private void ParsePfx(byte[] pfxData) {
            MLQ pfx = new MLQ();
            pfx.h(pfxData);
            MFW authSafe = new MFW();
            if ((object)pfx.O.b.B is Mzg) {
                MFg content = new MFg(((Mzg)(object)pfx.O.b.B).f);
                authSafe.WM(content);
            }
            for (int index = 0; index < authSafe.b.Count; index++) {
                MFk bag = authSafe.b[index];
                if (bag.f != null) {
                    this.ParseSafeContents(bag.f);
                } else if (bag.uxe != null) {
                    MaS encrypted = bag.uxe;
                    byte[] decrypted = this.DecryptWithPasswordFallback(encrypted.X.V.Y(), encrypted.X.Q);
                    this.ParseSafeContents(decrypted);
                }
            }
        }

        /// <summary>
        /// Certificate bags become MSM entries in P, and encrypted (MLW) or plain (MLk) key bags
        /// become MSV entries in privateKeys. Both kinds record the local key ID and friendly name,
        /// so certificates and keys can later be paired by ID. Bags of other types are skipped.
        /// </summary>
        private void ParseSafeContents(byte[] data) {
            MLN safeContents = new MLN();
            safeContents.h(data);
            for (int index = 0; index < safeContents.s(); index++) {
                MLo safeBag = (MLo)(object)safeContents.o(index);
                if ((object)safeBag.xgi.B is MLx) {
                    MLx certBag = (MLx)(object)safeBag.xgi.B;
                    // Only X.509 certificate bags are loaded; certificate bags of any other type
                    // are ignored.
                    if (certBag.g.U.Equals("1.2.840.113549.1.9.22.1")) {
                        eJo certificate = new eJo();
                        certificate.h(((MLI)(object)certBag.xgj.B).f);
                        MSM entry = new MSM();
                        entry.F = GetAttribute(safeBag.R.uvb, "1.2.840.113549.1.9.21");
                        entry.u = GetAttribute(safeBag.R.uvb, "1.2.840.113549.1.9.20");
                        entry.Q = certificate;
                        this.P.Add((object)entry);
                    }
                } else if ((object)safeBag.xgi.B is MLW) {
                    MSV encryptedKey = new MSV();
                    encryptedKey.F = GetAttribute(safeBag.R.uvb, "1.2.840.113549.1.9.21");
                    encryptedKey.u = GetAttribute(safeBag.R.uvb, "1.2.840.113549.1.9.20");
                    encryptedKey.Q = (MLW)(object)safeBag.xgi.B;
                    privateKeys.Add((object)encryptedKey);
                } else if ((object)safeBag.xgi.B is MLk) {
                    MSV plainKey = new MSV();
                    plainKey.F = GetAttribute(safeBag.R.uvb, "1.2.840.113549.1.9.21");
                    plainKey.u = GetAttribute(safeBag.R.uvb, "1.2.840.113549.1.9.20");
                    plainKey.wwi = (MLk)(object)safeBag.xgi.B;
                    privateKeys.Add((object)plainKey);
                }
            }
        }

        /// <summary>
        /// Returns the first value of an attribute with the given OID, provided its tag is the
        /// expected one: OCTET STRING (4) for the local key ID and BMPString (30) for the friendly
        /// name. An absent attribute, or one with another tag, gives "".
        /// </summary>
        private string GetAttribute(eaa attributes, string oid) {
            for (int index = 0; index < attributes.Count; index++) {
                MLy attribute = (MLy)attributes[index];
                if (attribute.U.U.Equals(oid)) {
                    MVB value = attribute.x.o(0);
                    byte[] valueBytes = value.f;
                    if (oid.Equals("1.2.840.113549.1.9.21") && value.uuu == 4) {
                        // The local key ID bytes are rendered as text through euT.d; FindKey
                        // compares that same text against its argument.
                        return euT.d(valueBytes, 0, valueBytes.Length).ToString() ?? "";
                    }
                    if (oid.Equals("1.2.840.113549.1.9.20") && value.uuu == 30) {
                        // The friendly name is decoded as UTF-16 big-endian, and trailing NUL
                        // characters are stripped one at a time, so "Key\0\0" becomes "Key".
                        string friendlyName = euT.JX(valueBytes, "UTF-16BE");
                        for (; friendlyName.Length > 0 && friendlyName[friendlyName.Length - 1] == 0; friendlyName = euT.Sy(friendlyName, 0, friendlyName.Length - 1)) {
                        }
                        return friendlyName;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Every entry is tested, and a later match replaces an earlier one, so the last matching
        /// certificate wins; "*" matches every entry and therefore gives the final one. The subject
        /// test is an ordinal substring search with MQI.SS applied to both sides. An entry whose
        /// encoding equals encoded matches whatever the subject, and no match returns "".
        /// </summary>
        public override string DO(string subject, byte[] encoded) {
            MSM match = null;
            for (int index = 0; index < this.P.Count; index++) {
                MSM entry = (MSM)this.P[index];
                if(subject.Equals("*")) {
                    match = entry;
                } else if (MQI.SS(MSd.gI(entry.Q)).IndexOf(MQI.SS(subject), System.StringComparison.Ordinal) > -1) {
                    match = entry;
                }
                if (euT.Cw(encoded, base.X(entry.Q))) {
                    match = entry;
                }
            }
            if (match == null) {
                return "";
            }
            return MSd.o(match.Q);
        }

        /// <summary>
        /// Decrypts with M; with an empty or single-NUL password, it also tries the other of those
        /// two forms.
        /// </summary>
        private byte[] DecryptWithPasswordFallback(byte[] data, Muu algorithm) {
            byte[] result = null;
            System.Exception firstError = null;
            try {
                result = Decrypt(data, algorithm);
            } catch (System.Exception ex) {
                firstError = ex;
                // With any other password, a failure is final and is rethrown as is.
                if (!M.Equals("") && !M.Equals("\0")) throw ex;
            }
            // A failed first attempt, or one whose result MFI.WK rejects, triggers one retry: M =
            // "" becomes "\0" and M = "\0" becomes "". The retry result replaces the first only if
            // WK accepts it; otherwise the first result, possibly null, is returned.
            if ((M.Equals("") || M.Equals("\0")) && (result == null || !MFI.WK(result))) {
                string savedPassword = M;
                try {
                    try {
                        M = M.Equals("") ? "\0" : "";
                        byte[] retry = Decrypt(data, algorithm);
                        if(MFI.WK(retry)) result = retry;
                    } catch (System.Exception ex) {
                        if(firstError==null) firstError = ex;
                        // If the retry throws, the first error is reported when there was one,
                        // always as a euS.
                        if((object)firstError is euS) throw (euS)(object)firstError;
                        throw new euS(firstError);
                    }
                } finally {
                    // M is restored in every case, so the swap never affects later decryptions.
                    M = savedPassword;
                }
            }
            return result;
        }

        /// <summary>
        /// Handles two families. PBES2 with HMAC-SHA256 and AES-256-CBC, AES-128-CBC or
        /// DES-EDE3-CBC is decrypted by MQI.O. PKCS #12 PBE schemes derive their key and IV with
        /// MJg over SHA-1. An unsupported PBES2 PRF or cipher throws code 271.
        /// </summary>
        private byte[] Decrypt(byte[] data, Muu algorithm) {
            string oid = algorithm.Q;
            int keyBits;
            MaP pbeParams;
            MJg keyGenerator;
            if (oid.Equals("1.2.840.113549.1.5.13")) {
                May pbes2 = (May)algorithm.uvh;
                byte[] salt = pbes2.f.R;
                int iterations = pbes2.f.S;
                string prf = pbes2.f.f.Q;
                string cipher = pbes2.t.Q;
                MFI ivReader = new MFI(pbes2.t.uvg);
                // The IV is read from the encryption scheme's parameters, not derived from the
                // password.
                byte[] iv = ivReader.Sy();
                if (prf.Equals("1.2.840.113549.2.9")) {
                    prf = "hmacsha256";
                } else {
                    throw new euS(271, "Cannot open certificate store: The specified hash algorithm is not supported for PBES2, oid=" + prf);
                }
                if (cipher.Equals("2.16.840.1.101.3.4.1.42")) {
                    cipher = "AES-256-CBC";
                } else if (cipher.Equals("2.16.840.1.101.3.4.1.2")) {
                    cipher = "AES-128-CBC";
                } else if (cipher.Equals("1.2.840.113549.3.7")) {
                    cipher = "DES-EDE3-CBC";
                } else {
                    throw new euS(271, "Cannot open certificate store: The specified encryption algorithm is not supported for PBES2, oid=" + cipher);
                }
                return MQI.O(data, M, cipher, salt, false, prf, iterations, iv);
            } else {
                // PKCS #12 PBE schemes are refused with code 9999 while euP.I is set; that code
                // passes untouched through the catches here and in pD.
                if (euP.I) {
                    throw new euS(9999, "PBES1 algorithm " + oid + " is not supported in FIPS mode.");
                }
                // Key length by OID: RC4 128 or 40 bits, three-key 3DES 192, two-key 3DES 128, RC2
                // 128 or 40. For example, OID ...12.1.3 gives 192 bits, so J is asked for 192 / 8
                // = 24 bytes. Unlisted OIDs keep 0.
                keyBits = 0;
                if (oid.Equals("1.2.840.113549.1.12.1.1")) {
                    keyBits = 128;
                } else if (oid.Equals("1.2.840.113549.1.12.1.2")) {
                    keyBits = 40;
                } else if (oid.Equals("1.2.840.113549.1.12.1.3")) {
                    keyBits = 192;
                } else if (oid.Equals("1.2.840.113549.1.12.1.4")) {
                    keyBits = 128;
                } else if (oid.Equals("1.2.840.113549.1.12.1.5")) {
                    keyBits = 128;
                } else if (oid.Equals("1.2.840.113549.1.12.1.6")) {
                    keyBits = 40;
                }
                pbeParams = (MaP)algorithm.uvh;
                // The generator takes salt pbeParams.U, SHA-1 and the current password M, so M
                // must already hold the password, or the fallback's swapped value.
                keyGenerator = new MJg();
                keyGenerator.e(pbeParams.U);
                keyGenerator.w("SHA1");
                keyGenerator.q(M);
                try {
                    byte[] key = keyGenerator.J(pbeParams.i, keyBits / 8);
                    // The IV is always 8 bytes, derived from the same salt, password and iteration
                    // count pbeParams.i as the key.
                    byte[] iv = keyGenerator.d(pbeParams.i, 8);
                    MJo decryptor = new MJo();
                    string cipherName = "";
                    if (oid.Equals("1.2.840.113549.1.12.1.1") || oid.Equals("1.2.840.113549.1.12.1.2")) {
                        cipherName = "rc4";
                    } else if (oid.Equals("1.2.840.113549.1.12.1.3") || oid.Equals("1.2.840.113549.1.12.1.4")) {
                        cipherName = "tripledes";
                    } else if (oid.Equals("1.2.840.113549.1.12.1.5") || oid.Equals("1.2.840.113549.1.12.1.6")) {
                        cipherName = "rc2";
                    } else {
                        // An OID outside the six listed returns euP.xtg without decrypting.
                        return euP.xtg;
                    }
                    decryptor.V(cipherName, key, iv, true, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.PKCS7);
                    return decryptor.V(data, 0, data.Length, true);
                } catch (System.Exception ex) {
                    // Any failure here other than code 9999 is reported as a wrong password (271).
                    if ((object)ex is euS && ((euS)(object)ex).b() == 9999) throw (euS)(object)ex;
                    throw new euS(ex, 271, "Cannot open certificate store: The specified password is not correct.");
                }
            }
        }

        public override void vE(string h) {
            throw new euS(702, "Not implemented.");
        }

        /// <summary>
        /// The ID must match F exactly, and the first match in store order is returned; otherwise
        /// the first-key fallback applies when c is set, else null.
        /// </summary>
        private MSV FindKey(string localKeyId) {
            for (int index = 0; index < privateKeys.Count; index++) {
                MSV key = (MSV) privateKeys[index];
                if(key.F.Equals(localKeyId)) {
                    return key;
                }
            }
            if (c &&  privateKeys.Count > 0) return (MSV) privateKeys[0]; else return null;
        }

        /// <summary>
        /// Exports the key from its encrypted bag Q as a PEM "PRIVATE KEY" block for RSA, DSA, EC,
        /// Ed25519 and Ed448; other algorithms give "". A missing key or any failure throws 289.
        /// </summary>
        public override string vD(string localKeyId) {
            MSV key = FindKey(localKeyId);
            if(key==null) {
                throw new euS(289, "Unable to parse private key");
            }
            try {
                byte[] keyInfo = ExportPrivateKeyInfo(key.Q.o());
                if (!(!keyAlgorithmOid.Equals("1.2.840.113549.1.1.1") && !keyAlgorithmOid.Equals("1.2.840.10040.4.1") && !keyAlgorithmOid.Equals("1.2.840.10045.2.1") && !keyAlgorithmOid.Equals("1.3.101.112")) || keyAlgorithmOid.Equals("1.3.101.113")) {
                    return euT.Jk(euT.Y(keyInfo, "PRIVATE KEY"));
                }
                return "";
            } catch (System.Exception) {
                throw new euS(289, "Unable to parse private key");
            }
        }

        /// <summary>
        /// Decrypts the bag into a PrivateKeyInfo, records its algorithm OID, and re-encodes it in
        /// a fresh structure without the original's other fields. RSA copies only the OID. DSA and
        /// EC copy the whole algorithm identifier, keeping parameters such as the curve. Edwards
        /// keys use version 1 so a public key can be included. Any other algorithm returns null.
        /// </summary>
        private byte[] ExportPrivateKeyInfo(byte[] encryptedKey) {
            byte[] decrypted = null;
            if (encryptedKey != null) {
                decrypted = DecryptKeyInfo(encryptedKey);
            }
            edy keyInfo = new edy();
            keyInfo.h(decrypted);
            keyAlgorithmOid = keyInfo.Q.R.U;
            if (keyAlgorithmOid.Equals("1.2.840.113549.1.1.1")) {
                byte[] rsaKey = euT.V(keyInfo.V.f);
                keyInfo = new edy();
                keyInfo.u.g = 0;
                keyInfo.Q.R.U = keyAlgorithmOid;
                keyInfo.V.f = rsaKey;
                return euT.V(keyInfo.o());
            } else if (keyAlgorithmOid.Equals("1.2.840.10040.4.1")) {
                byte[] dsaKey = euT.V(keyInfo.V.f);
                edy dsaInfo = new edy();
                dsaInfo.u.g = 0;
                dsaInfo.Q = keyInfo.Q;
                dsaInfo.V.f = dsaKey;
                return euT.V(dsaInfo.o());
            } else if (keyAlgorithmOid.Equals("1.2.840.10045.2.1")) {
                byte[] ecKey = euT.V(keyInfo.V.f);
                edy ecInfo = new edy();
                ecInfo.u.g = 0;
                ecInfo.Q = keyInfo.Q;
                ecInfo.V.f = ecKey;
                return euT.V(ecInfo.o());
            } else if (keyAlgorithmOid.Equals("1.3.101.112") || keyAlgorithmOid.Equals("1.3.101.113")) {
                byte[] edKey = euT.V(keyInfo.V.f);
                edy edInfo = new edy();
                edInfo.u.g = 1;
                edInfo.Q = keyInfo.Q;
                edInfo.V.f = edKey;
                // When an Edwards key has no public key, one is derived. dLH is set to the curve
                // named by the OID, given the private key read from the inner octet string, and
                // computes the pair in z(). The public key is then written with tag 129,
                // context-specific [1].
                if (keyInfo.xhj == null || keyInfo.xhj.Length == 0) {
                    dLH keyPair = new dLH();
                    keyPair.V(keyInfo.Q.R.U);
                    MFI keyReader = new MFI(edKey);
                    keyPair.uqh = keyReader.Sy();
                    keyPair.z();
                    MFI publicKeyWriter = new MFI();
                    publicKeyWriter.n(keyPair.uqg, 129);
                    keyInfo.xhj = publicKeyWriter.Sn();
                }
                edInfo.xhj = keyInfo.xhj;
                return euT.V(edInfo.o());
            } else {
                return null;
            }
        }

        /// <summary>
        /// Splits the encrypted key structure into its algorithm (U) and ciphertext (O), then
        /// decrypts with the store password and the empty-password fallback.
        /// </summary>
        private byte[] DecryptKeyInfo(byte[] data) {
            MFS encryptedInfo = new MFS();
            encryptedInfo.s(new MFg(data));
            return this.DecryptWithPasswordFallback(encryptedInfo.O, encryptedInfo.U);
        }

        /// <summary>
        /// True whenever FindKey finds a key, including the first-key fallback when c is set.
        /// </summary>
        public override bool vC(string localKeyId) {
            return FindKey(localKeyId) != null;
        }

        /// <summary>
        /// Friendly name of the matching key, or "" when none matches.
        /// </summary>
        public override string vT(string localKeyId) {
            MSV key = FindKey(localKeyId);
            return key == null ? "" : key.u;
        }

        /// <summary>
        /// Classifies the first key in the store: 1 RSA, 2 DSA, 3 EC, 4 Ed25519 or Ed448, and -1
        /// for any other algorithm or an empty key list. It decrypts that key's encrypted bag Q and
        /// overwrites keyAlgorithmOid.
        /// </summary>
        public override int Of() {
            if(privateKeys.Count > 0) {
                MLW encryptedKey = ((MSV) privateKeys[0]).Q;
                byte[] keyData = DecryptKeyInfo(encryptedKey.o());
                edy keyInfo = new edy();
                keyInfo.h(keyData);
                keyAlgorithmOid = keyInfo.Q.R.U;
                if (keyAlgorithmOid.Equals("1.2.840.113549.1.1.1")) {
                    return 1;
                }
                if (keyAlgorithmOid.Equals("1.2.840.10040.4.1")) {
                    return 2;
                }
                if (keyAlgorithmOid.Equals("1.2.840.10045.2.1")) {
                    return 3;
                }
                if (keyAlgorithmOid.Equals("1.3.101.112") || keyAlgorithmOid.Equals("1.3.101.113")) {
                    return 4;
                }
            }
            return -1;
        }

        /// <summary>
        /// Builds a key object for the matching key. Encrypted bags are decrypted and parsed; plain
        /// bags are used directly and re-encoded, so keyData exists for the EC and Edwards paths.
        /// An unknown OID returns null, and a missing key or any failure throws 289.
        /// </summary>
        public override MeH vQ(string localKeyId) {
            MSV key = FindKey(localKeyId);
            if (key == null) {
                throw new euS(289, "Unable to parse private key");
            }
            try {
                byte[] keyData = null;
                edy keyInfo = null;
                if (key.Q != null) {
                    keyData = DecryptKeyInfo(key.Q.o());
                } else if (key.wwi != null) {
                    keyInfo = key.wwi;
                    keyData = euT.V(keyInfo.o());
                }
                if (keyInfo == null) {
                    keyInfo = new edy();
                    keyInfo.h(keyData);
                }
                keyAlgorithmOid = keyInfo.Q.R.U;
                if (keyAlgorithmOid.Equals("1.2.840.113549.1.1.1")) {
                    // The eight components of the RSAPrivateKey inside the key octet string each
                    // become a dIy and are passed to MeT, which the RSA factory turns into the
                    // key.
                    edW rsaKey = new edW();
                    rsaKey.h(keyInfo.V.f);
                    dIy modulus = new dIy(1, rsaKey.b.f);
                    dIy publicExponent = new dIy(1, rsaKey.f.f);
                    dIy privateExponent = new dIy(1, rsaKey.X.f);
                    dIy prime1 = new dIy(1, rsaKey.v.f);
                    dIy prime2 = new dIy(1, rsaKey.D.f);
                    dIy exponent1 = new dIy(1, rsaKey.U.f);
                    dIy exponent2 = new dIy(1, rsaKey.O.f);
                    dIy coefficient = new dIy(1, rsaKey.h.f);
                    MeB rsaSpec = new MeT(modulus, publicExponent, privateExponent, prime1, prime2, exponent1, exponent2, coefficient);
                    MeN rsaFactory = MQI.Oy("RSA");
                    return rsaFactory.WU(rsaSpec);
                }
                if (keyAlgorithmOid.Equals("1.2.840.10040.4.1")) {
                    // The DSA p, q and g come from the algorithm identifier's parameters (S); the
                    // private value comes from the key octet string.
                    edI dsaParams = new edI();
                    dsaParams.h(keyInfo.Q.S.o());
                    edS dsaKey = new edS();
                    dsaKey.h(keyInfo.V.f);
                    dIy privateValue = new dIy(1, dsaKey.f);
                    dIy primeP = new dIy(1, dsaParams.J.f);
                    dIy subprimeQ = new dIy(1, dsaParams.d.f);
                    dIy baseG = new dIy(1, dsaParams.M.f);
                    MeB dsaSpec = new Mez(privateValue, primeP, subprimeQ, baseG);
                    MeN dsaFactory = MQI.Oy("DSA");
                    return dsaFactory.WU(dsaSpec);
                }
                if (keyAlgorithmOid.Equals("1.2.840.10045.2.1")) {
                    MHP ecKey = new MHP();
                    // EC passes the whole PrivateKeyInfo bytes to MQI.CX with type 3, and the
                    // Edwards and X25519/X448 branches use type 4; each result is converted with
                    // wwa through MQI.so.
                    MQI.CX(ecKey, 3, keyData);
                    return MQI.so(ecKey, wwa).V();
                }
                if (keyAlgorithmOid.Equals("1.3.101.112") || keyAlgorithmOid.Equals("1.3.101.113")) {
                    MHP edKey = new MHP();
                    MQI.CX(edKey, 4, keyData);
                    return MQI.so(edKey, wwa).V();
                }
                if (keyAlgorithmOid.Equals("1.3.101.110") || keyAlgorithmOid.Equals("1.3.101.111")) {
                    MHP xKey = new MHP();
                    MQI.CX(xKey, 4, keyData);
                    return MQI.so(xKey, wwa).V();
                }
                return null;
            } catch (System.Exception) {
                throw new euS(289, "Unable to parse private key");
            }
        }

        /// <summary>
        /// For each certificate, writes its PEM encoding, the values from MSd.gI, s and gf, and
        /// whether a key with the same local key ID exists.
        /// </summary>
        public override void vS(eMJ output) {
            for (int index = 0; index < this.P.Count; index++) {
                eJo certificate = ((MSM) this.P[index]).Q;
                output.w(euT.Y(base.X(certificate), "CERTIFICATE"), MSd.gI(certificate), s(certificate), gf(certificate), vC(((MSM) this.P[index]).F));
            }
        }

        /// <summary>
        /// Matches the same way as DO, with the last match winning, after MQI.xW runs over P.
        /// Returns the certificate object from gL, or null when nothing matches.
        /// </summary>
        public override MeQ DS(string subject, byte[] encoded) {
            MSM match = null;
            MQI.xW(this.P);
            for (int index = 0; index < this.P.Count; index++) {
                MSM entry = (MSM)this.P[index];
                if(subject.Equals("*")) {
                    match = entry;
                } else if (MQI.SS(MSd.gI(entry.Q)).IndexOf(MQI.SS(subject), System.StringComparison.Ordinal) > -1) {
                    match = entry;
                }
                if (euT.Cw(encoded, base.X(entry.Q))) {
                    match = entry;
                }
            }
            if(match==null) {
                return null;
            } else {
                return this.gL(match.Q);
            }
        }

        /// <summary>
        /// Builds new store bytes with MQI.R from the arguments and the current password M. Store
        /// type 2 writes them through an eaL opened from wwb; other types replace wwb, so OG then
        /// returns the new store. Any failure becomes code 291 carrying the underlying message.
        /// </summary>
        public override void j(string h, int i, int l, int p, MQT q, MIz r, eaa u, string v, int x, string af, string ai, string aj, string ap) {
            try {
                byte[] storeData = MQI.R(h, i, M, l, p, q, r, u, x, af, ai, aj, ap);
                if (this.Q == 2) {
                    eaL writer = new eaL(euT.JH(wwb));
                    writer.xj(storeData);
                    writer.WL();
                } else {
                    wwb = euT.V(storeData);
                }
            } catch (System.Exception ex) {
                throw new euS(291, euS.R(ex));
            }
        }
    }
}
