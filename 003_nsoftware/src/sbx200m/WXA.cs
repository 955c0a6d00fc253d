/*
 * Configures TLS clients from the SB libraries (HTTPS, a plain SSL client over its own socket, and
 * FTPS) with shared settings, certificate storages and event handlers, and routes their callbacks
 * to two abstract hooks: u decides whether a server certificate is accepted, and A produces remote
 * signatures. Before a connection, one of b, c or L applies settings and resets per-connection
 * state, and one of o, v or K attaches the handlers. m pairs each backing collection with its
 * storage through RD calls, d hands those storages to the validator, and J() empties them. During
 * the handshake, E resolves the host, J or j settles validity through u, P hands out client
 * certificates from deu one by one, and n builds the request passed to A.
 */
using System;

namespace sbx200m
{
    public abstract class WXA : lA
    {
        /// <summary>
        /// ddy, dea, dec, dee, deg and der are owned backing objects made in the constructor. The
        /// setters keep ddz, deb, ded, def, deh and des either pointing at their backing object or
        /// null, so a getter can report "none" without the backing object being released.
        /// </summary>
        protected kk ddy;
        protected kk ddz;
        protected kk dea;
        protected kk deb;
        protected kk dec;
        protected kk ded;
        protected kR dee;
        protected kR def;
        protected ku deg;
        protected ku deh;
        /// <summary>
        /// dei, dej and dek are paired with ddy, dea and dec in m, and handed to Zk.W in d together
        /// with del (paired with dee) and dem (paired with deg).
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage dei;
        protected SBCustomCertStorage.TElMemoryCertStorage dej;
        protected SBCustomCertStorage.TElMemoryCertStorage dek;
        protected SBCRLStorage.TElMemoryCRLStorage del;
        protected SBOCSPStorage.TElOCSPResponseStorage dem;
        protected eD den;
        protected VZ deo;
        protected eY dep;
        protected ZQ deq;
        /// <summary>
        /// det holds every certificate that J and j pass to RD.g during the current connection, and
        /// is cleared by b, c and L.
        /// </summary>
        protected kk der;
        protected kk des;
        protected kk det;
        /// <summary>
        /// Client certificate storage assigned to every configured client and served by P. m pairs
        /// it with der, and J and j refill it from des once a server certificate is accepted.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage deu;
        protected Zl dev;
        protected Zp dew;
        /// <summary>
        /// Cursor into deu for P. It is reset to 0 by b, c and L, and again when P runs past the
        /// end.
        /// </summary>
        protected int dex;
        /// <summary>
        /// TLSExtensions setting passed to jB in b, c and L; empty by default.
        /// </summary>
        protected string dey;
        /// <summary>
        /// dez, dfa, dfb and dfc back the TolerateMinorChainIssues, UseSystemCertificates,
        /// IgnoreSystemTrust and UseMicrosoftCTL settings and are passed to Zk.W in d; they default
        /// to false, true, false and false.
        /// </summary>
        protected bool dez;
        protected bool dfa;
        protected bool dfb;
        protected bool dfc;
        /// <summary>
        /// Receives the host from E and the array lj.Mu built from the validator's verdict. The
        /// caller then reads the same array with lj.MV, so an implementation reports its decision
        /// by changing that array.
        /// </summary>
        protected abstract void u(string host, bool[] accept);
        /// <summary>
        /// Called by n with keyId always "", the hash name, the parameter string and the encoded
        /// data. The implementation writes its answer into the array created by lj.Me(""), which n
        /// then decodes.
        /// </summary>
        protected abstract void A(string keyId, string hashAlgorithm, string parameters, string data, string[] signature);
        /// <summary>
        /// Runs from the validator-prepared event, before deq.c sees the validator. The storages go
        /// in positionally as dei, dek, del, dem and finally dej, so their order must match what
        /// Zk.W expects.
        /// </summary>
        protected void d(SBCertValidator.TElX509CertificateValidator validator)
        {
            Zk.W(validator, dep.VI(), false, dez, 0, dfa, dfb, dfc, dei, dek, del, dem, dej);
        }
        /// <summary>
        /// Applies b first, then Wj, to the same HTTPS client.
        /// </summary>
        protected void x(SBHTTPSClient.TElHTTPSClient client)
        {
            WXA self = this;
            self.b(client);
            this.Wj(client);
        }
        protected void b(SBSimpleSSL.TElCustomSimpleSSLClient client)
        {
            WXA self = this;
            // HTTPS clients are set up through tR.m and their inner Client gets the extensions
            // string. Any other simple SSL client gets everything in one jB.q call.
            if (client is SBHTTPSClient.TElHTTPSClient)
            {
                tR.m((SBHTTPSClient.TElHTTPSClient)client, deo, den, dep);
                jB.L(client.Client, dey);
            }
            else jB.q(client, deo, den, dep, dey);
            // Mode 2 from Dm().s() turns remote signing on. Removing n before adding it leaves
            // exactly one subscription, even when b runs again on a client it already configured.
            if (self.Dm().s() == 2)
            {
                client.RemoteSigningParams.CertificateIndex = 0;
                client.OnRemoteSign -= new SBSSLCommon.TSBSSLRemoteSignEvent(n);
                client.OnRemoteSign += new SBSSLCommon.TSBSSLRemoteSignEvent(n);
            }
            else
            {
                // With remote signing off, index -1 and removing n undo a previous mode-2 setup;
                // removing a handler that was never added does nothing.
                client.RemoteSigningParams.CertificateIndex = -1;
                client.OnRemoteSign -= new SBSSLCommon.TSBSSLRemoteSignEvent(n);
            }
            // Per-connection reset: P starts again from deu's first certificate, and det will hold
            // only the certificates from this connection.
            dex = 0;
            det.Clear();
            client.ClientCertStorage = deu;
        }
        /// <summary>
        /// Same flow as b for the plain SSL client, except that the deo settings go onto the
        /// separate socket instead of the client.
        /// </summary>
        protected void c(SBSSLClient.TElSSLClient client, SBSocket.TElSocket socket)
        {
            WXA self = this;
            jB.V(client, dep, dey);
            jB.b(socket, deo);
            if (self.Dm().s() == 2)
            {
                client.RemoteSigningParams.CertificateIndex = 0;
                client.OnRemoteSign -= new SBSSLCommon.TSBSSLRemoteSignEvent(n);
                client.OnRemoteSign += new SBSSLCommon.TSBSSLRemoteSignEvent(n);
            }
            else
            {
                client.RemoteSigningParams.CertificateIndex = -1;
                client.OnRemoteSign -= new SBSSLCommon.TSBSSLRemoteSignEvent(n);
            }
            dex = 0;
            det.Clear();
            client.ClientCertStorage = deu;
        }
        /// <summary>
        /// FTPS variant of b. The data-connection socket is also bound to deo.GT(), and remote
        /// signing uses N, because the FTPS event has a different signature.
        /// </summary>
        protected void L(SBSimpleFTPS.TElSimpleFTPSClient client)
        {
            WXA self = this;
            jB.c(client, dep, dey);
            jB.r(client, deo, den);
            client.DataSocketBinding.LocalIntfAddress = deo.GT();
            if (self.Dm().s() == 2)
            {
                client.RemoteSigningParams.CertificateIndex = 0;
                client.OnRemoteSign -= new SBSimpleFTPS.TSBFTPSRemoteSignEvent(N);
                client.OnRemoteSign += new SBSimpleFTPS.TSBFTPSRemoteSignEvent(N);
            }
            else
            {
                client.RemoteSigningParams.CertificateIndex = -1;
                client.OnRemoteSign -= new SBSimpleFTPS.TSBFTPSRemoteSignEvent(N);
            }
            dex = 0;
            det.Clear();
            client.ClientCertStorage = deu;
        }
        protected void a(SBHTTPSClient.TElHTTPSClient client)
        {
            WXA self = this;
            self.o(client);
        }
        /// <summary>
        /// Each call adds one subscription per event: J validates the certificate, the two d/j
        /// handlers wrap the validator run, h supplies PSK data and P supplies client certificates.
        /// </summary>
        protected void o(SBSimpleSSL.TElCustomSimpleSSLClient client)
        {
            client.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(J);
            client.OnCertValidatorPrepared += new SBSSLClient.TSBSSLCertValidatorPreparedEvent(d);
            client.OnCertValidatorFinished += new SBSSLClient.TSBSSLCertValidatorFinishedEvent(j);
            client.OnKeyNeeded += new SBSSLClient.TSBClientKeyNeededEvent(this.h);
            client.OnCertificateNeededEx += new SBSSLClient.TSBCertificateNeededExEvent(P);
        }
        protected void v(SBSSLClient.TElSSLClient client)
        {
            client.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(J);
            client.OnCertValidatorPrepared += new SBSSLClient.TSBSSLCertValidatorPreparedEvent(d);
            client.OnCertValidatorFinished += new SBSSLClient.TSBSSLCertValidatorFinishedEvent(j);
            client.OnKeyNeeded += new SBSSLClient.TSBClientKeyNeededEvent(this.h);
            client.OnCertificateNeededEx += new SBSSLClient.TSBCertificateNeededExEvent(P);
            // Only the plain SSL client forwards received extensions, through d to the virtual
            // hook e.
            client.OnExtensionsReceived += new SBSSLCommon.TSBExtensionsReceivedEvent(d);
        }
        protected void K(SBSimpleFTPS.TElSimpleFTPSClient client)
        {
            client.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(J);
            client.OnCertValidatorPrepared += new SBSSLClient.TSBSSLCertValidatorPreparedEvent(d);
            client.OnCertValidatorFinished += new SBSSLClient.TSBSSLCertValidatorFinishedEvent(j);
            client.OnKeyNeeded += new SBSSLClient.TSBClientKeyNeededEvent(this.h);
            client.OnCertificateNeededEx += new SBSSLClient.TSBCertificateNeededExEvent(P);
        }
        /// <summary>
        /// Works out the host name that is given to u. As a side effect it records into dev.ddc
        /// whether the server asked for a client certificate, and gives a client with no storage
        /// the shared deu.
        /// </summary>
        protected string E(object sender)
        {
            string host;
            if (sender is SBSimpleSSL.TElCustomSimpleSSLClient)
            {
                var simpleClient = sender as SBSimpleSSL.TElCustomSimpleSSLClient;
                dev.ddc = simpleClient.ConnectionInfo.ClientAuthRequested;
                host = simpleClient.RemoteHost;
                // When lj.MA is true for the host name, the remote IP is used instead.
                if (lj.MA(host))
                    host = simpleClient.RemoteIP;
                if (simpleClient.ClientCertStorage == null)
                    simpleClient.ClientCertStorage = deu;
            }
            else if (sender is SBSSLClient.TElSSLClient)
            {
                SBSSLClient.TElSSLClient sslClient = sender as SBSSLClient.TElSSLClient;
                dev.ddc = sslClient.ConnectionInfo.ClientAuthRequested;
                host = sslClient.RemoteHost;
                if (lj.MA(host))
                    host = sslClient.RemoteIP;
                if (sslClient.ClientCertStorage == null)
                    sslClient.ClientCertStorage = deu;
            }
            else if (sender is SBSimpleFTPS.TElSimpleFTPSClient)
            {
                SBSimpleFTPS.TElSimpleFTPSClient ftpsClient = sender as SBSimpleFTPS.TElSimpleFTPSClient;
                dev.ddc = ftpsClient.ControlConnectionInfo.ClientAuthRequested;
                host = ftpsClient.RemoteHost;
                if (lj.MA(host))
                    host = ftpsClient.RemoteIP;
                if (ftpsClient.ClientCertStorage == null)
                    ftpsClient.ClientCertStorage = deu;
            }
            else host = "";
            return host;
        }
        /// <summary>
        /// Empties all six storages, including the CRL and OCSP ones, so the next m or acceptance
        /// starts from nothing.
        /// </summary>
        protected void J()
        {
            dei.Clear();
            dej.Clear();
            dek.Clear();
            del.Clear();
            dem.Clear();
            deu.Clear();
        }
        /// <summary>
        /// The pairs here match those given to Zk.W in d: ddy→dei, dea→dej, dec→dek, dee→del,
        /// deg→dem, plus der→deu for client certificates.
        /// </summary>
        protected void m()
        {
            RD.a(ddy, dei, true);
            RD.a(dea, dej, true);
            RD.a(dec, dek, true);
            RD.H(dee, del, true);
            RD.j(deg, dem, true);
            RD.a(der, deu, true);
        }
        /// <summary>
        /// Empty hooks for subclasses. e receives extension dispositions from v's handler, and V
        /// receives name/value reports such as the PSK identity hint from h.
        /// </summary>
        protected virtual void e(object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition)
        {
        }
        protected virtual void V(string name, string value)
        {
        }
        /// <summary>
        /// Only the leaf certificate is decided here: one with no chain, or the first element of
        /// its chain. Every other certificate is forced to cvOk, so the verdict rests on the leaf
        /// alone.
        /// </summary>
        protected void J(object sender, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason)
        {
            WXA self = this;
            string host = self.E(sender);
            if ((certificate.Chain != null ? certificate.Chain[0].Equals(certificate) : true))
            {
                RD.g(certificate, det, true);
                // Validity 0 counts as valid. For example, a library verdict of 0 gives isValid
                // true, yet u can still reject it through the array, which ends as cvInvalid.
                bool isValid = (int)validity == 0;
                bool[] accept = lj.Mu(isValid);
                this.u(host, accept);
                if (lj.MV(accept))
                {
                    validity = SBX509.TSBCertificateValidity.cvOk;
                    // After acceptance the client certificates come from des when one is set;
                    // otherwise deu is emptied and P returns null at once.
                    if (des != null)
                        RD.a(des, deu, true);
                    else
                        deu.Clear();
                }
                else validity = SBX509.TSBCertificateValidity.cvInvalid;
            }
            else validity = SBX509.TSBCertificateValidity.cvOk;
        }
        protected void d(object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition)
        {
            e(sender, disposition);
        }
        protected void d(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
        {
            WXA self = this;
            self.d(validator);
            deq.c(validator);
        }
        /// <summary>
        /// Runs after the validator finishes. It appends the validator's log text to dev's existing
        /// text, records the validity and reason, and always adds the certificate to det.
        /// </summary>
        protected void j(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason)
        {
            WXA self = this;
            string host = self.E(sender);
            dev.TT(dev.TS() + validator.InternalLogger.Log.Text);
            dev.Th(Zk.Mt(validity));
            dev.TD(Zk.Mk(reason));
            RD.g(certificate, det, true);
            // u is consulted only when DJ().Ve() is true; otherwise the validator's verdict stands
            // unchanged.
            if (self.DJ().Ve())
            {
                bool isValid = (int)validity == 0;
                bool[] accept = lj.Mu(isValid);
                this.u(host, accept);
                if (lj.MV(accept))
                {
                    validity = SBX509.TSBCertificateValidity.cvOk;
                    if (des != null)
                        RD.a(des, deu, true);
                    else
                        deu.Clear();
                }
                else validity = SBX509.TSBCertificateValidity.cvInvalid;
            }
            // Runs on every path, matching the deq.c call made when the validator was prepared.
            deq.U(validator);
        }
        /// <summary>
        /// Supplies PSK data from dep: the identity as UTF-8 bytes, a fresh copy of the key array
        /// so the library never holds dep's own array, and a cipher suite mapped through jB.K.
        /// </summary>
        protected void h(object sender, string identityHint, ref byte[] identity, ref byte[] key, ref int cipherSuite)
        {
            dev.Tg(identityHint);
            this.V("TLSExtensions.PreSharedIdentityHint", identityHint);
            identity = SBStrUtils.__Global.StrToUTF8(dep.Vw());
            key = SBUtils.__Global.CloneArray(dep.Vp());
            cipherSuite = jB.K(dep.VA());
        }
        /// <summary>
        /// Hands out deu's certificates in order, then returns null and resets the cursor. With two
        /// certificates, successive calls give cert0, cert1, null, then cert0 again.
        /// </summary>
        protected void P(object sender, ref SBX509.TElX509Certificate certificate)
        {
            if (deu != null ? dex < deu.Count : false)
            {
                certificate = deu[dex];
                dex++;
            }
            else
            {
                certificate = null;
                dex = 0;
            }
        }
        /// <summary>
        /// Builds a text request for A from the crypto settings and hash, and turns A's answer into
        /// the signature bytes.
        /// </summary>
        protected void n(object sender, SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto crypto, byte[] hash, ref byte[] signature)
        {
            try
            {
                string parameters = "";
                string hashAlgorithm = "";
                // With no crypto object, the hash name and parameters stay empty.
                if (crypto != null)
                {
                    hashAlgorithm = Zk.Dp(crypto.HashAlgorithm);
                    // Example: an RSA object with InputIsHash true and CryptoType 1 ends up as
                    // "InputIsHash=1;Scheme=PKCS1". CryptoType 3 appends SSL3 instead, and 2
                    // appends PSS with its salt size, trailer, MGF and label.
                    if (crypto.InputIsHash) parameters = "InputIsHash=1";
                    else parameters = "InputIsHash=0";
                    if (crypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
                        if ((int)((SBPublicKeyCrypto.TElRSAPublicKeyCrypto)crypto).CryptoType == 3)
                            parameters += ";Scheme=SSL3";
                        else if ((int)((SBPublicKeyCrypto.TElRSAPublicKeyCrypto)crypto).CryptoType == 2)
                            parameters = parameters + ";Scheme=PSS;SaltSize=" + lj.DD(((SBPublicKeyCrypto.TElRSAPublicKeyCrypto)crypto).SaltSize) + ";TrailerField=" + lj.DD(((SBPublicKeyCrypto.TElRSAPublicKeyCrypto)crypto).TrailerField) + ";MGFAlgorithm=" + lj.DD(((SBPublicKeyCrypto.TElRSAPublicKeyCrypto)crypto).MGFAlgorithm) + ";StrLabel=" + ((SBPublicKeyCrypto.TElRSAPublicKeyCrypto)crypto).StrLabel;
                        else
                            parameters += ";Scheme=PKCS1";
                }
                string data;
                // When dew.RR() is 3 or 4, the hex-like text from lj.n over the whole hash is
                // wrapped by Zk.J together with dew, an empty key id, the hash name and the
                // parameters. Any other mode sends the lj.n output alone. A null hash is treated
                // as length 0.
                if (dew.RR() == 3 ? true : dew.RR() == 4)
                {
                    Zp signing = dew;
                    string keyId = "";
                    string hashName = hashAlgorithm;
                    string signParameters = parameters;
                    byte[] hashBytes = hash;
                    int offset = 0;
                    byte[] lengthSource = hash;
                    int length;
                    if (hash != null)
                        length = ((Array)lengthSource).Length;
                    else
                    {
                        length = 0;
                    }
                    data = Zk.J(signing, keyId, hashName, signParameters, lj.n(hashBytes, offset, length));
                }
                else
                {
                    byte[] rawBytes = hash;
                    int rawOffset = 0;
                    byte[] rawSource = hash;
                    int rawLength;
                    if (hash != null)
                        rawLength = ((Array)rawSource).Length;
                    else
                    {
                        rawLength = 0;
                    }
                    data = lj.n(rawBytes, rawOffset, rawLength);
                }
                // The answer is read back with lj.Ml and converted by lj.DQ. Modes 3 and 4 first
                // pass it through Zk.c with dew, mirroring the wrapping applied to the request.
                string[] result = lj.Me("");
                this.A("", hashAlgorithm, parameters, data, result);
                if (dew.RR() == 3 ? true : dew.RR() == 4) 
                    signature = lj.DQ(Zk.c(dew, lj.Ml(result)));
                else
                    signature = lj.DQ(lj.Ml(result));
            }
            catch (System.Exception) 
            {
                // Any exception, including one thrown by A, becomes an empty signature instead of
                // leaving the library's event handler.
                signature = SBUtils.__Global.EmptyArray();
            }
        }
        /// <summary>
        /// Adapter from the FTPS remote-sign event to n; the extra bool is ignored.
        /// </summary>
        protected void N(object sender, bool flag, SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto crypto, byte[] hash, ref byte[] signature)
        {
            WXA self = this;
            self.n(sender, keyMaterial, crypto, hash, ref signature);
        }
        /// <summary>
        /// Returns ddz, which is either the owned ddy or null, never the object a caller passed to
        /// s.
        /// </summary>
        public kk N()
        {
            return ddz;
        }
        /// <summary>
        /// Setting the value already held does nothing. A non-null value goes through ddy.Wn and
        /// ddz then points at ddy; null clears ddy and reports null. For example, after s(x), N()
        /// returns ddy rather than x, and s(N()) is a no-op.
        /// </summary>
        public void s(kk value)
        {
            if (value != ddz)
            {
                if (value != null)
                {
                    ddy.Wn(value);
                    ddz = ddy;
                }
                else
                {
                    ddy.Clear();
                    ddz = null;
                }
            }
        }
        public kk P()
        {
            return ded;
        }
        /// <summary>
        /// Same pattern as s, for dec and ded.
        /// </summary>
        public void z(kk value)
        {
            if (value != ded)
            {
                if (value != null)
                {
                    dec.Wn(value);
                    ded = dec;
                }
                else
                {
                    dec.Clear();
                    ded = null;
                }
            }
        }
        public kk c()
        {
            return deb;
        }
        /// <summary>
        /// Same pattern as s, for dea and deb.
        /// </summary>
        public void jF(kk value)
        {
            if (value != deb)
            {
                if (value != null)
                {
                    dea.Wn(value);
                    deb = dea;
                }
                else
                {
                    dea.Clear();
                    deb = null;
                }
            }
        }
        public kR E()
        {
            return def;
        }
        /// <summary>
        /// Same pattern as s, for dee and def.
        /// </summary>
        public void jj(kR value)
        {
            if (value != def)
            {
                if (value != null)
                {
                    dee.Wn(value);
                    def = dee;
                }
                else
                {
                    dee.Clear();
                    def = null;
                }
            }
        }
        public ku q()
        {
            return deh;
        }
        /// <summary>
        /// Same pattern as s, for deg and deh.
        /// </summary>
        public void jh(ku value)
        {
            if (value != deh)
            {
                if (value != null)
                {
                    deg.Wn(value);
                    deh = deg;
                }
                else
                {
                    deg.Clear();
                    deh = null;
                }
            }
        }
        public kk K()
        {
            return des;
        }
        /// <summary>
        /// Same pattern as s, for der and des; des is what J and j read on acceptance.
        /// </summary>
        public void jn(kk value)
        {
            if (value != des)
            {
                if (value != null)
                {
                    der.Wn(value);
                    des = der;
                }
                else
                {
                    der.Clear();
                    des = null;
                }
            }
        }
        /// <summary>
        /// Certificates gathered by J and j since the last b, c or L.
        /// </summary>
        public kk U()
        {
            return det;
        }
        public eD s()
        {
            return den;
        }
        public VZ v()
        {
            return deo;
        }
        public eY y()
        {
            return dep;
        }
        public Zl f()
        {
            return dev;
        }
        public Zp z()
        {
            return dew;
        }
        /// <summary>
        /// Names are compared with StringEquals with its flag set, and values are formatted by the
        /// descriptor from MG. Any other name falls through to the base class.
        /// </summary>
        protected override string Wh(string name)
        {
            if (SBStrUtils.__Global.StringEquals(name, "TolerateMinorChainIssues", true))
                return this.MG().WZ(dez);
            else if (SBStrUtils.__Global.StringEquals(name, "UseSystemCertificates", true))
                return this.MG().WZ(dfa);
            else if (SBStrUtils.__Global.StringEquals(name, "IgnoreSystemTrust", true))
                return this.MG().WZ(dfb);
            else if (SBStrUtils.__Global.StringEquals(name, "UseMicrosoftCTL", true))
                return this.MG().WZ(dfc);
            else if (SBStrUtils.__Global.StringEquals(name, "TLSExtensions", true))
                return this.MG().WZ(dey);
            else return base.Wh(name);
        }
        /// <summary>
        /// Each flag is parsed by MG().J with the current value as its fallback, and TLSExtensions
        /// by MG().d. Any other name goes to the base class.
        /// </summary>
        protected override void R(string name, string value)
        {
            if (SBStrUtils.__Global.StringEquals(name, "TolerateMinorChainIssues", true))
                dez = this.MG().J(value, dez);
            else if (SBStrUtils.__Global.StringEquals(name, "UseSystemCertificates", true))
                dfa = this.MG().J(value, dfa);
            else if (SBStrUtils.__Global.StringEquals(name, "IgnoreSystemTrust", true))
                dfb = this.MG().J(value, dfb);
            else if (SBStrUtils.__Global.StringEquals(name, "UseMicrosoftCTL", true))
                dfc = this.MG().J(value, dfc);
            else if (SBStrUtils.__Global.StringEquals(name, "TLSExtensions", true))
                dey = this.MG().d(value);
            else base.R(name, value);
        }
        /// <summary>
        /// Every current-view field starts out pointing at its backing object, so the getters
        /// return non-null until a setter is given null. deq is built over deo, den and dep, so it
        /// shares those objects with the getters and with jB.
        /// </summary>
        public WXA(object owner, object context) : base(owner, context)
        {
            ddy = new kk();
            dea = new kk();
            dec = new kk();
            dee = new kR();
            deg = new ku();
            ddz = ddy;
            deb = dea;
            ded = dec;
            def = dee;
            deh = deg;
            dei = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
            dej = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
            dek = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
            del = new SBCRLStorage.TElMemoryCRLStorage();
            dem = new SBOCSPStorage.TElOCSPResponseStorage();
            den = new eD();
            deo = new VZ();
            dep = new eY();
            deq = new ZQ(deo, den, dep);
            der = new kk();
            des = der;
            det = new kk();
            deu = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
            dev = new Zl();
            dew = new Zp();
            dey = "";
            dex = 0;
            dez = false;
            dfa = true;
            dfb = false;
            dfc = false;
            Zh.d().K();
        }
        /// <summary>
        /// Each owned object is passed by reference to lj.MY and the result is stored back. Views
        /// and deq are handled before the objects they refer to, and base.MS runs last.
        /// </summary>
        public override void MS()
        {
            des = null;
            object item = der;
            lj.MY(ref item);
            der = (kk)item;
            item = det;
            lj.MY(ref item);
            det = (kk)item;
            item = deu;
            lj.MY(ref item);
            deu = (SBCustomCertStorage.TElMemoryCertStorage)item;
            item = dew;
            lj.MY(ref item);
            dew = (Zp)item;
            item = dev;
            lj.MY(ref item);
            dev = (Zl)item;
            item = deq;
            lj.MY(ref item);
            deq = (ZQ)item;
            item = dei;
            lj.MY(ref item);
            dei = (SBCustomCertStorage.TElMemoryCertStorage)item;
            item = dej;
            lj.MY(ref item);
            dej = (SBCustomCertStorage.TElMemoryCertStorage)item;
            item = dek;
            lj.MY(ref item);
            dek = (SBCustomCertStorage.TElMemoryCertStorage)item;
            item = del;
            lj.MY(ref item);
            del = (SBCRLStorage.TElMemoryCRLStorage)item;
            item = dem;
            lj.MY(ref item);
            dem = (SBOCSPStorage.TElOCSPResponseStorage)item;
            ddz = null;
            deb = null;
            ded = null;
            def = null;
            deh = null;
            item = ddy;
            lj.MY(ref item);
            ddy = (kk)item;
            item = dea;
            lj.MY(ref item);
            dea = (kk)item;
            item = dec;
            lj.MY(ref item);
            dec = (kk)item;
            item = dee;
            lj.MY(ref item);
            dee = (kR)item;
            item = deg;
            lj.MY(ref item);
            deg = (ku)item;
            item = den;
            lj.MY(ref item);
            den = (eD)item;
            item = deo;
            lj.MY(ref item);
            deo = (VZ)item;
            item = dep;
            lj.MY(ref item);
            dep = (eY)item;
            base.MS();
        }
        /// <summary>
        /// Every WXA instance shares the one dx.D descriptor.
        /// </summary>
        public override lV.IW MG()
        {
            return WXA.dx.D;
        }
        /// <summary>
        /// DJ and Dm only forward to y and z; J, j, b, c and L reach dep and dew through them.
        /// </summary>
        public eY DJ()
        {
            WXA self = this;
            return self.y();
        }
        public Zp Dm()
        {
            WXA self = this;
            return self.z();
        }
        /// <summary>
        /// Type descriptor for WXA, created once in the static constructor and exposed as D.
        /// </summary>
        public class dx : lA.Ib
        {
            internal static readonly dx D;
            public dx() : base()
            {
            }
            public override Type MO()
            {
                return typeof(WXA);
            }
            static dx()
            {
                D = new dx();
            }
            /// <summary>
            /// WXA is abstract, so the descriptor refuses to create an instance and always throws.
            /// </summary>
            public override object i(object owner, object context)
            {
                throw new System.Exception("abstract method");
            }
            public override void MY()
            {
                base.MY();
            }
            public override void MB()
            {
                base.MB();
            }
        }
    }
}
