/*
 * Loads a certificate store from raw bytes and a password, keeping each parsed certificate in P
 * and any key in S and wwc, then answers lookups against them. pD must run first: it records the
 * store type and password and calls Load, which parses through an MQc reader and adds a generated
 * self-signed certificate when only a key is present. jL finds a certificate by thumbprint, by
 * issuer and serial, or by subject and fills an MIz; DS, DO, vD and vC expose public or private
 * key material, and vW builds an issuer chain. Unsupported operations throw code 702.
 */
namespace ipw240P {
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;

    internal class MSd : euP, MgP, IDisposable {
        /// <summary>
        /// Key parsed from the store, or null when there is none; rebuilt from the reader when jL
        /// matches a certificate.
        /// </summary>
        protected internal MHu S = null;
        /// <summary>
        /// Passed to MQI.so alongside the reader's key each time S is built.
        /// </summary>
        protected internal string wwa = "";
        /// <summary>
        /// One MSM per parsed certificate, in reader order; a generated entry is added only when
        /// the store held a key and no certificates.
        /// </summary>
        protected internal eaa P = new eaa();
        /// <summary>
        /// Subject of the certificate most recently matched by jL, used to select that
        /// certificate's key in the reader.
        /// </summary>
        protected internal string d = "";
        /// <summary>
        /// Store type given to pD; it also blocks private key export for types 20 and 23.
        /// </summary>
        protected internal int Q = 0;
        /// <summary>
        /// Raw store bytes as passed to pD, returned by OG.
        /// </summary>
        protected internal byte[] wwb = euP.xtg;
        protected internal string M = "";
        /// <summary>
        /// Public key bytes from the reader; when non-empty, jL describes this key instead of any
        /// certificate.
        /// </summary>
        protected internal byte[] wwc = euP.xtg;
        /// <summary>
        /// Serialized form of the last MIz built by jL.
        /// </summary>
        protected internal byte[] R = euP.xtg;
        /// <summary>
        /// Attribute table of the reader's key entry, searched for JWK dates and a PKCS11 handle.
        /// </summary>
        protected internal Hashtable wwd = new Hashtable();
        /// <summary>
        /// Kept after Load so jL can switch the active key to a matched certificate.
        /// </summary>
        private MQc pemReader = null;

        protected internal MSd() : base(new Object()) {
        }

        public virtual byte[] OG() {
            return this.wwb;
        }

        /// <summary>
        /// Password and type are stored before Load runs because Load reads M when it opens the
        /// reader.
        /// </summary>
        public virtual void pD(int storeType, byte[] data, string password) {
            this.M = password;
            this.Q = storeType;
            this.wwb = euT.V(data);
            this.Load(storeType, data);
        }

        public virtual void Or() {
        }

        private void Load(int storeType, byte[] data) {
            // For these store types the input is first transformed through euT.JH and then MQI.Sj
            // before parsing; other types are parsed as given.
            if (storeType == 6 || storeType == 8 || storeType == 13 || storeType == 14 || storeType == 16 || storeType == 18 || storeType == 21) {
                data = MQI.Sj(euT.JH(data));
            }
            // Null or empty data, including a null result of that transformation, leaves the store
            // empty without error.
            if (data != null && data.Length != 0) {
                String error = "";
                try {
                    this.pemReader = new MQc();
                    // Parses with a format chosen from the store type and with the password kept
                    // in M.
                    this.pemReader.V(data, MQI.WO(storeType), this.M);
                    // A null key entry counts as failure: the reader's error text is saved so the
                    // catch below can map it to a specific code.
                    if (this.pemReader.Jb() == null) {
                        error = this.pemReader.Jw();
                        throw new euS("Invalid certificate data");
                    }
                    eaa entries = this.pemReader.JJ();
                    // Each parsed entry becomes an MSM whose subject text is computed once here
                    // and compared later by vW.
                    for (int index = 0; index < entries.Count; index++) {
                        MHM entry = (MHM)entries[index];
                        MSM cert = new MSM();
                        cert.Q = entry.vbm;
                        cert.F = MSd.gI(entry.vbm);
                        this.P.Add(cert);
                    }
                    if (this.pemReader.Jb() != null) {
                        this.S = MQI.so(this.pemReader.Jb(), this.wwa);
                        this.wwd = this.pemReader.Jb().vbr;
                        // Raw public key bytes are taken only when TO() is false and the reader
                        // reports Cb(); otherwise wwc stays empty and lookups use certificates.
                        if (!this.pemReader.Jb().TO() && this.pemReader.Cb()) {
                            this.wwc = this.pemReader.Jb().WB();
                            // When the entry gives no raw public key, it is rebuilt by exporting
                            // the key as PEM, removing the CRLF-terminated header and footer lines
                            // and decoding the remaining text.
                            if (this.wwc.Length == 0) {
                                String publicKeyPem = MQI.Of(this.pemReader.Jb());
                                publicKeyPem = publicKeyPem.Replace("-----BEGIN PUBLIC KEY-----\r\n", "").Replace("-----END PUBLIC KEY-----\r\n", "");
                                this.wwc = euT.JP(publicKeyPem);
                            }
                        }
                    }
                }
                catch (euS ex) {
                    // The reader's error text decides the code: text containing MQI.U becomes 280,
                    // and text containing MQI.j becomes 9999.
                    if (error.Contains(MQI.U)) {
                        throw new euS(280, MQI.U);
                    }
                    if (error.Contains(MQI.j)) {
                        throw new euS(9999, MQI.j);
                    }
                    // Exceptions already carrying 9999 pass through; all others are reported as
                    // 271 with the original message appended.
                    if (ex.b() == 9999) {
#pragma warning disable CA2200
                        throw ex;
#pragma warning restore CA2200
                    }
                    String message = "The certificate store could not be opened: " + euS.R(ex);
                    throw new euS(271, message);
                }
                // A key loaded without any certificate gets a generated self-signed certificate
                // marked with wwg, so subject lookups and chain building still find an entry.
                if (this.P.Count == 0 && this.S != null && this.S.V() != null) {
                    MSM keyCert = new MSM();
                    keyCert.Q = MSd.CreateSelfSignedCertificate(this.S);
                    String encoded = euT.u(this.X(keyCert.Q));
                    keyCert.F = MSd.gI(keyCert.Q);
                    keyCert.wwg = true;
                    this.P.Add(keyCert);
                }
            }
        }

        /// <summary>
        /// Builds a certificate for the key with a subject of "CN=pem_key_" followed by euT.vx().
        /// It is signed with SHA1 when MJo.SV() is true and with SHA256 otherwise, and
        /// cryptographic failures are rethrown as euS.
        /// </summary>
        private static eJo CreateSelfSignedCertificate(MHu key) {
            eJo cert = new eJo();
            MHP keyInfo = new MHP();
            MQI.sV(keyInfo, key);
            try {
                cert.xgv = MQI.k(keyInfo, "CN=pem_key_" + euT.vx(), 1, 0, 365, null, null, MJo.SV() ? "SHA1" : "SHA256");
            }
            catch (CryptographicException ex) {
                throw new euS(ex);
            }
            return cert;
        }

        public Hashtable Oa() {
            return this.wwd;
        }

        /// <summary>
        /// A non-empty thumbprint always takes the first branch in jL, so the empty issuer and
        /// subject are never consulted.
        /// </summary>
        public virtual MIz vp(string thumbprint) {
            return this.jL("", "", "", null, thumbprint);
        }

        /// <summary>
        /// When either string is empty, jL falls through to subject matching with an empty subject.
        /// </summary>
        public virtual MIz DW(string issuer, string serialNumber) {
            return this.jL(issuer, serialNumber, "", null, null);
        }

        public virtual MIz DW(string subject, byte[] encoded) {
            return this.jL("", "", subject, encoded, null);
        }

        /// <summary>
        /// Scans P in one of three match modes, then builds the result either from the public key
        /// bytes in wwc or from the matched certificate; with neither available, code 272 is
        /// thrown.
        /// </summary>
        protected internal virtual MIz jL(string issuer, string serialNumber, string subject, byte[] encoded, string thumbprint) {
            MSM match = null;
            // Lowercased so it can be compared directly with the digest strings cached in MSM.
            if(thumbprint != null) { thumbprint = thumbprint.ToLower(System.Globalization.CultureInfo.InvariantCulture); }
            for (int index = 0; index < this.P.Count; index++) {
                MSM cert = (MSM)this.P[index];
                if (thumbprint != null && thumbprint.Length > 0) {
                    String hash = "";
                    // The thumbprint length picks the digest: 32 selects MD5, 40 SHA1 and 64
                    // SHA256, so a 40-character value is compared with cert.J(). Any other length
                    // throws 272 on the first entry examined.
                    if (thumbprint.Length == 32) {
                        hash = cert.b();
                    } else if (thumbprint.Length == 40) {
                        hash = cert.J();
                    } else if (thumbprint.Length == 64) {
                        hash = cert.w();
                    } else { 
                        throw new euS(272, "Unsupported thumbprint hash algorithm.");
                    }
                    if(hash.Equals(thumbprint)) {
                        match = cert;
                        break;
                    }
                }
                else if (issuer.Length > 0 && serialNumber.Length > 0) {
                    string certIssuer = this.s(cert.Q);
                    string certSerial = this.gf(cert.Q);
                    if (certIssuer.Equals(issuer) && certSerial.ToUpper(CultureInfo.InvariantCulture).Equals(serialNumber.ToUpper(CultureInfo.InvariantCulture))) {
                        match = cert;
                    }
                } else {
                    // In subject mode, "*" or a generated entry matches at once, followed by an
                    // exact match on either the raw or the MQI.SS-normalized text.
                    String certSubject = MSd.gI(cert.Q);
                    if (subject.Equals("*") || cert.wwg) {
                        match = cert;
                        break;
                    }
                    if (euT.JJ(certSubject, subject) || euT.JJ(MQI.SS(certSubject), MQI.SS(subject))) {
                        match = cert;
                        break;
                    }
                    // A case-insensitive substring match is kept only if nothing matched earlier,
                    // and it does not stop the scan, so a later exact match still replaces it.
                    if (match == null) {
                        if (certSubject.ToLower(CultureInfo.InvariantCulture).IndexOf(subject.ToLower(CultureInfo.InvariantCulture), System.StringComparison.Ordinal) > -1 || MQI.SS(certSubject).ToLower(CultureInfo.InvariantCulture).IndexOf(MQI.SS(subject.ToLower(CultureInfo.InvariantCulture)), System.StringComparison.Ordinal) > -1) {
                            match = cert;
                        }
                    }
                    // Equal encoded bytes override any earlier choice, and the scan then
                    // continues.
                    if (euT.Cw(MQI.SM(encoded), this.X(cert.Q))) {
                        match = cert;
                    }
                }
            }
            MIz result = new MIz();
            // When the store yielded raw public key bytes, they describe the result even if a
            // certificate matched, and the digests cover MQI.SN of those bytes rather than
            // certificate bytes.
            if (this.wwc != null && this.wwc.Length != 0) {
                result.V(this.wwc);
                // Key kinds 1 to 4 map to algorithm names; any other value leaves the algorithm
                // unset.
                if (this.S.k() == 1) {
                    result.q("RSA_RSA");
                } else if (this.S.k() == 2) {
                    result.q("X957_DSA");
                } else if (this.S.k() == 3) {
                    result.q("IdEcPublicKey");
                } else if (this.S.k() == 4) {
                    result.q("EdDSA");
                }
                byte[] keyData = MQI.SN(this.wwc);
                result.LW(MQI.z("MD5", keyData));
                result.Lf(MQI.z("SHA1", keyData));
                result.Lm(MQI.z("SHA256", keyData));
                if (this.S != null) {
                    result.t(this.S.TS());
                }
                // For a bare key, validity text comes only from JWK attributes, and only when they
                // are present.
                if (euI.P(this.wwd, "JWK-NotBefore")) result.s((string)euI.q(this.wwd, "JWK-NotBefore"));
                if (euI.P(this.wwd, "JWK-NotAfter")) result.i((string)euI.q(this.wwd, "JWK-NotAfter"));
            } else if (match != null) {
                this.d = MSd.gI(match.Q);
                // Selecting the matched subject in the reader makes S and wwd follow that
                // certificate's key for later calls such as vQ and vD.
                if (this.pemReader != null) {
                    this.pemReader.R(this.d);
                    this.S = MQI.so(this.pemReader.Jb(), this.wwa);
                    this.wwd = this.pemReader.Jb().vbr;
                }
                byte[] certData = this.X(match.Q);
                result.V(certData);
                result.s(this.Y(match.Q));
                result.i(this.m(match.Q));
                result.n(this.V(match.Q));
                result.c(this.s(match.Q));
                result.m(this.t(match.Q));
                result.o(match.F);
                result.q(this.A(match.Q));
                result.t(this.z(match.Q));
                result.z(this.gf(match.Q));
                result.LR(this.gg(match.Q));
                result.LL(this.d);
                result.R(MSd.gU(match.Q));
                result.LW(MQI.z("MD5", certData));
                result.Lf(MQI.z("SHA1", certData));
                result.Lm(MQI.z("SHA256", certData));
                result.LK(this.gj(match.Q));
                result.LG(match.u);
                result.LV(match.wwg);
            } else {
                throw new euS(272, "Cannot find specified certificate.");
            }
            // Stored after every successful lookup.
            this.R = result.Y();
            return result;
        }

        public virtual void vE(string value) {
            throw new euS(702, "Not implemented.");
        }

        protected internal byte[] X(eJo cert) {
            return euT.V(cert.V());
        }

        protected internal string Y(eJo cert) {
            MHL time = MQI.s(cert.xgv.V.n.U.uuu, cert.xgv.V.n.U.f);
            return time.g().d("dd-MMM-yyyy HH:mm:ss");
        }

        protected internal string m(eJo cert) {
            MHL time = MQI.s(cert.xgv.V.n.j.uuu, cert.xgv.V.n.j.f);
            return time.g().d("dd-MMM-yyyy HH:mm:ss");
        }

        protected internal eaa V(eJo cert) {
            // Extensions are decoded only when flag A is set; otherwise an empty list is returned,
            // never null.
            if (cert.xgv.V.R.A) {
                ede extensions = new ede();
                extensions.h(cert.xgv.V.R.f);
                return MQI.OQ(extensions);
            } else {
                return new eaa();
            }
        }

        /// <summary>
        /// Issuer text used both for issuer-and-serial lookups and for chain building, where it is
        /// compared with subjects from gI.
        /// </summary>
        protected internal string s(eJo cert) {
            return MQI.Wv(cert.xgv.V.S.f);
        }

        protected internal string t(eJo cert) {
            return MQI.c(cert.xgv.V.S.f, true);
        }

        protected internal static string o(eJo cert) {
            return MQI.Op(cert.xgv.V.xgo);
        }

        protected internal string A(eJo cert) {
            return MQI.ON(cert.xgv.V.xgo);
        }

        protected internal int z(eJo cert) {
            return MQI.OM(cert.xgv.V.xgo);
        }

        protected internal string gf(eJo cert) {
            byte[] serialBytes = cert.xgv.V.C.f;
            // Padding to two characters per byte keeps leading zero bytes, so a two-byte serial
            // whose hex comes out as "A" is returned as "000A".
            string hex = new dIy(1, serialBytes).gY(16).ToUpper(CultureInfo.InvariantCulture);
            for (int index = hex.Length; index < serialBytes.Length * 2; index++) {
                hex = "0" + hex;
            }
            return hex;
        }

        protected internal string gg(eJo cert) {
            // Maps the signature algorithm OID to a name through MQI.SG.
            string algorithmOid = cert.xgv.Q.R.U;
            return MQI.SG(algorithmOid);
        }

        protected internal static string gI(eJo cert) {
            return MQI.Wv(cert.xgv.V.N.f);
        }

        protected internal static string gU(eJo cert) {
            return MQI.c(cert.xgv.V.N.f, true);
        }

        protected internal string gj(eJo cert) {
            // Version field values 0, 1 and 2 map to V1, V2 and V3; any other value gives an empty
            // string.
            switch (((Mzy)(object)cert.xgv.V.V.B).g) {
                case 0:
                    return "V1";
                case 1:
                    return "V2";
                case 2:
                    return "V3";
                default:
                    return "";
            }
        }

        public virtual MeH vQ(string subject) {
            // The private key comes from S alone, and the subject argument is not checked.
            if (this.S != null) {
                return this.S.V();
            }
            return null;
        }

        /// <summary>
        /// With a loaded key, its public part is returned without searching; otherwise the
        /// certificate search below runs.
        /// </summary>
        public virtual MeQ DS(string subject, byte[] encoded) {
            if (this.S != null) {
                return this.S.X();
            } else {
                MSM match = null;
                for (int index = 0; index < this.P.Count; index++) {
                    MSM cert = (MSM)this.P[index];
                    // Because "*" matches every entry in turn, the last entry is kept. An exact
                    // subject replaces any earlier choice, while a substring match is taken only
                    // while nothing has matched yet.
                    if (subject.Equals("*")) {
                        match = cert;
                    } else if (MSd.gI(cert.Q).Equals(subject)) {
                        match = cert;
                    } else if (match == null && MSd.gI(cert.Q).IndexOf(subject, System.StringComparison.Ordinal) > -1) {
                        match = cert;
                    }
                    // Equal encoded bytes win over any subject rule for that entry.
                    if (euT.Cw(MQI.SM(encoded), this.X(cert.Q))) {
                        match = cert;
                    }
                }
                // Returns null when no entry matched.
                return this.gL(match != null ? match.Q : null);
            }
        }

        protected internal MeQ gL(eJo cert) {
            if (cert == null) {
                return null;
            } else {
                return MQI.OB(cert.xgv.V.xgo);
            }
        }

        /// <summary>
        /// Runs the same search as DS but prefers a matched certificate's key over S, then wraps
        /// the key bytes as PEM PUBLIC KEY text.
        /// </summary>
        public virtual string DO(string subject, byte[] encoded) {
            MSM match = null;
            for (int index = 0; index < this.P.Count; index++) {
                MSM cert = (MSM)this.P[index];
                if (subject.Equals("*")) {
                    match = cert;
                } else if (MSd.gI(cert.Q).Equals(subject)) {
                    match = cert;
                } else if (match == null && MSd.gI(cert.Q).IndexOf(subject, System.StringComparison.Ordinal) > -1) {
                    match = cert;
                }
                if (euT.Cw(MQI.SM(encoded), this.X(cert.Q))) {
                    match = cert;
                }
            }
            byte[] keyBytes = euP.xtg;
            MeQ publicKey = null;
            string algorithm = "";
            if (match != null && match.Q != null) {
                publicKey = this.gL(match.Q);
                algorithm = this.A(match.Q);
            } else if (this.S != null) {
                publicKey = this.S.X();
                if (this.S.k() == 1) {
                    algorithm = "RSA_RSA";
                } else if (this.S.k() == 2) {
                    algorithm = "X957_DSA";
                } else if (this.S.k() == 3) {
                    algorithm = "IdEcPublicKey";
                } else if (this.S.k() == 4) {
                    algorithm = "EdDSA";
                }
            }
            if (publicKey != null) {
                keyBytes = publicKey.CM();
            }
            return euT.Jk(euT.Y(keyBytes, "PUBLIC KEY"));
        }

        public virtual string vD(string subject) {
            // Store types 20 and 23 refuse export with code 288 before any other check.
            if (this.Q == 20 || this.Q == 23) {
                throw new euS(288, "PKCS#11 private key cannot be exported");
            }

            // Any failure while exporting yields null, the same result as having no key at all.
            try {
                if(this.S == null) { return null; }
                MeH privateKey = this.S.V();
                byte[] keyBytes = euP.xtg;
                if (privateKey != null) {
                    keyBytes = privateKey.CM();
                }
                return euT.Jk(euT.Y(keyBytes, "PRIVATE KEY"));
            }
            catch (Exception) {
            }

            return null;
        }

        public virtual bool vC(string subject) {
            try {
                if (this.Q == 20 || this.Q == 23) {
                    // For types 20 and 23, the key counts as present when the handle stored under
                    // PKCS11_PRIVATE_KEY_HANDLE is non-zero. If the cast throws, the catch returns
                    // false.
                    return (ulong)euI.q(this.wwd, "PKCS11_PRIVATE_KEY_HANDLE") != 0;
                }
                if (this.S == null) { return false; }
                return this.S.V() != null;
            }
            catch (Exception) {
            }
            return false;
        }

        public virtual string vT(string subject) {
            return "";
        }

        /// <summary>
        /// Reports the key kind from S; without a key, -1 means the store holds certificates only
        /// and 0 means it is empty.
        /// </summary>
        public virtual int Of() {
            if (this.S == null) {
                if (this.P.Count > 0) {
                    return -1;
                } else {
                    return 0;
                }
            } else {
                return this.S.k();
            }
        }

        /// <summary>
        /// The chain starts with the last entry whose stored subject equals the argument, or with
        /// the first entry when none does; an empty store gives an empty array.
        /// </summary>
        public virtual MQT[] vW(string subject) {
            eaa chain = new eaa();
            eJo cert = null;
            for (int index = 0; index < this.P.Count; index++) {
                MSM entry = (MSM)this.P[index];
                if (entry.F.Equals(subject)) {
                    cert = entry.Q;
                }
            }
            if (cert == null && this.P.Count > 0) {
                cert = ((MSM)this.P[0]).Q;
            }
            if (cert != null) {
                chain.Add(new MQT(euT.Y(this.X(cert), "CERTIFICATE")));
                this.AppendIssuerChain(cert, chain);
            }
            return (MQT[])chain.ToArray(typeof(MQT));
        }

        /// <summary>
        /// Stops at a self-issued certificate. Otherwise it appends the first entry whose subject
        /// equals this issuer and whose check through MQI.sR passes, then continues the chain from
        /// that entry.
        /// </summary>
        private void AppendIssuerChain(eJo cert, eaa chain) {
            String subject = MSd.gI(cert);
            String issuer = this.s(cert);
            if (subject.Equals(issuer)) {
                return;
            }
            for (int index = 0; index < this.P.Count; index++) {
                MSM entry = (MSM)this.P[index];
                String entrySubject = MSd.gI(entry.Q);
                if (issuer.Equals(entrySubject)) {
                    MQT issuerCert = new MQT(euT.Y(this.X(entry.Q), "CERTIFICATE"));
                    try {
                        // A CryptographicException rejects only this candidate, and the loop goes
                        // on to other entries with the same subject.
                        if (MQI.sR(cert.xgv, issuerCert)){
                            chain.Add(issuerCert);
                            this.AppendIssuerChain(entry.Q, chain);
                            return;
                        }
                    }
                    catch (CryptographicException) {
                        //ignore
                    }
                }
            }
        }

        /// <summary>
        /// Passes every certificate to target as PEM, together with its subject, issuer and serial,
        /// and false for the last argument.
        /// </summary>
        public virtual void vS(eMJ target) {
            for (int index = 0; index < this.P.Count; index++) {
                eJo cert = ((MSM)this.P[index]).Q;
                target.w(euT.Y(this.X(cert), "CERTIFICATE"), MSd.gI(cert), this.s(cert), this.gf(cert), false);
            }
        }
        /// <summary>
        /// Not supported by this store; it always throws code 702, as do the overloads and methods
        /// that follow.
        /// </summary>
        public virtual void j(string c, int h, int i, int l, MQT p, MIz q, eaa r, string u, int v, string x, string af, string ai, string aj) {
            throw new euS(702, "Functionality not available");
        }
        public virtual byte[] vO(string subject) {
            throw new euS(702, "Functionality not available");
        }
        public virtual void NT(byte[] c, string h, string i, int l) {
            throw new euS(702, "Functionality not available");
        }
        public virtual void j(string c, int h, int i, int l, MQT p, MIz q, eaa r, string u, int v, string x, string af, string ai) {
            throw new euS(702, "Functionality not available");
        }
        public virtual string jZ(byte[] c, int h, int i, int l, string p) {
            throw new euS(702, "Functionality not available");
        }

        /// <summary>
        /// No native handle exists for this store, so IntPtr.Zero is returned.
        /// </summary>
        public virtual System.IntPtr OI() {
            return IntPtr.Zero;
        }

        public virtual void vx(System.IntPtr handle) {
            throw new euS(702, "Functionality not available");
        }
    }
}
