/*
 * Prepares three kinds of TLS client (simple SSL/HTTPS, raw SSL over a socket, and FTPS) from
 * settings this object holds, and turns their handshake events into abstract hooks that a subclass
 * implements. The setup methods (LN, K, LD) pass each client and the settings objects fcb, fcc and
 * fcd to helper routines and reset per-handshake state, while LL, Lp and Lu subscribe this
 * object's handlers to the client's events. During a handshake, B fills the library's validator
 * from the certificate, CRL and OCSP storages, the two O overloads record results and let S accept
 * or reject the peer, i supplies client certificates one per call, and Q routes remote signing
 * through c. Named string settings are read and written through Dk and I, including static DNS
 * entries. aO restores defaults through Reset, and av releases the owned objects.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace talvilin
{
    public abstract class IIp : yZ
    {
        /// <summary>
        /// fbm, fbo, fbq, fbs and fbu are owned buffers. fbn, fbp, fbr, fbt and fbv are the views
        /// the public getters return: each one points at its buffer, or is null after its setter
        /// was given a value that yW.Oi rejects.
        /// </summary>
        protected INj fbm;
        protected INj fbn;
        protected INj fbo;
        protected INj fbp;
        protected INj fbq;
        protected INj fbr;
        protected INk fbs;
        protected INk fbt;
        protected IND fbu;
        protected IND fbv;
        /// <summary>
        /// These library storages are filled from fbm, fbo, fbq, fbs and fbu by pw and handed to
        /// every validator in am(validator).
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage fbw;
        protected SBCustomCertStorage.TElMemoryCertStorage fbx;
        protected SBCustomCertStorage.TElMemoryCertStorage fby;
        protected SBCRLStorage.TElMemoryCRLStorage fbz;
        protected SBOCSPStorage.TElOCSPResponseStorage fca;
        protected sp fcb;
        protected yI fcc;
        protected sO fcd;
        /// <summary>
        /// Built again in each Reset from fcc, fcb and fcd. Its j method gets each prepared
        /// validator and its P method gets each finished one.
        /// </summary>
        protected INO fce;
        protected INj fcf;
        protected INj fcg;
        /// <summary>
        /// Collects every certificate the validation handlers see. Each client setup clears it, so
        /// it covers one handshake.
        /// </summary>
        protected INj fch;
        /// <summary>
        /// This storage is set as the client's ClientCertStorage. It is refilled from fcg when the
        /// peer is accepted, or cleared when fcg is null.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage fci;
        protected Zk fcj;
        protected IIN fck;
        /// <summary>
        /// Index of the next client certificate that i returns. A value of -1 means the server's CA
        /// names have not yet been reported for this handshake.
        /// </summary>
        protected int fcl;
        protected string fcm;
        /// <summary>
        /// fcn through fcr back the settings TolerateMinorChainIssues, UseSystemCertificates,
        /// IgnoreSystemTrust, UseMicrosoftCTL and UseEnvStorages, in that order.
        /// </summary>
        protected bool fcn;
        protected bool fco;
        protected bool fcp;
        protected bool fcq;
        protected bool fcr;
        /// <summary>
        /// Hooks the subclass implements. Where a bool[] is passed, it comes from Ol.Ia, and S may
        /// change it to give its decision, which the caller reads back with Ol.IC.
        /// </summary>
        protected abstract void c(string operation, string hashAlgorithm, string pars, string data, string[] signedData);
        protected abstract void S(string host, string address, bool[] accept);
        protected abstract void O(string host, string caNames);
        protected abstract void m(string host, string identityHint);
        protected abstract void z(string host, bool[] abort);
        protected abstract void t(string host, string version, string cipherSuite, byte[] sessionId, bool[] abort);
        protected abstract void DO(string host);
        protected abstract void DN(string host, string ocspResponses);

        /// <summary>
        /// Passes the value by reference to Ol.f and returns whatever Ol.f leaves there, cast back
        /// to T. Callers assign the result to the field they released, so the field takes on that
        /// value.
        /// </summary>
        private static T Release<T>(T value) where T : class
        {
            object obj = value;
            Ol.f(ref obj);
            return (T)obj;
        }

        /// <summary>
        /// Casts the metadata object from am() to BC, whose helpers read the host, CA names and
        /// session details from a sender.
        /// </summary>
        private BC Meta() => (BC)(object)am();

        /// <summary>
        /// Restores every setting and buffer to its default. The constructor and aO both call it.
        /// The view fields such as fbn are left as they are, so a view that points at its buffer
        /// now sees an empty buffer.
        /// </summary>
        private void Reset()
        {
            fcb.x();
            fcc.BP();
            fcd.gi();
            if (fce != null)
            {
                fce = Release(fce);
            }
            // Created only after fcb, fcc and fcd have been reset, so it is built from their
            // default state. Any previous instance is released first.
            fce = new INO(fcc, fcb, fcd, null);
            fbm.Clear();
            fbo.Clear();
            fbq.Clear();
            fbs.Clear();
            fbu.Clear();
            fbw.Clear();
            fbx.Clear();
            fby.Clear();
            fbz.Clear();
            fca.Clear();
            fcf.Clear();
            fch.Clear();
            fci.Clear();
            fcj.Oa();
            fck.P();
            fcm = "";
            // Set to -1 so that the first certificate request in the next handshake reports the CA
            // names through O(host, caNames).
            fcl = -1;
            fcn = false;
            // UseSystemCertificates is the only flag whose default is true.
            fco = true;
            fcp = false;
            fcq = false;
            fcr = false;
        }
        /// <summary>
        /// Passes the chain flags, the trust and known-certificate storages, the CRL and OCSP
        /// storages, and the session settings from fcd to IIh.P. UseEnvStorages is then set
        /// directly from fcr. B calls this before handing the validator to fce.j.
        /// </summary>
        protected void am(SBCertValidator.TElX509CertificateValidator validator)
        {
            IIh.P(validator, fcd.gk(), false, fcn, 0, fco, fcp, fcq, (SBCustomCertStorage.TElCustomCertStorage
            )fbw, (SBCustomCertStorage.TElCustomCertStorage)fby, (SBCRLStorage.TElCustomCRLStorage)fbz
            , fca, (SBCustomCertStorage.TElCustomCertStorage)fbx, fcd.gt(), fcd.PP(
            ), fcd.Pm());
            validator.UseEnvStorages = fcr;
        }
        /// <summary>
        /// Prepares an HTTPS client by running LN, then at.
        /// </summary>
        protected void az(SBHTTPSClient.TElHTTPSClient client)
        {
            LN(client);
            at(client);
        }
        /// <summary>
        /// HTTPS clients are passed to fm.O, and their inner Client also gets fcd.Pg(), the value
        /// returned for the TLSExtensions setting by default. Other simple SSL clients are passed
        /// to IIf.O.
        /// </summary>
        protected void LN(SBSimpleSSL.TElCustomSimpleSSLClient client)
        {
            if (client is SBHTTPSClient.TElHTTPSClient)
            {
                fm.O(client as SBHTTPSClient.TElHTTPSClient, fcc, fcb, fcd);
                IIf.o(client.Client, fcd.Pg());
            }
            else
            {
                IIf.O(client, fcc, fcb, fcd);
            }
            // E() == 2 switches on remote signing. Index 0 points the library at the first client
            // certificate and hooks Q to produce the signature, removing it first so a repeated
            // setup hooks it once. Otherwise the index is -1 and the handler is removed. Removing
            // a handler that was never added does nothing, so either branch can run more than once.
            if (ua().E() == 2)
            {
                client.RemoteSigningParams.CertificateIndex = 0;
                client.OnRemoteSign -= new SBSSLCommon.TSBSSLRemoteSignEvent(this.Q);
                client.OnRemoteSign += new SBSSLCommon.TSBSSLRemoteSignEvent(this.Q);
            }
            else
            {
                client.RemoteSigningParams.CertificateIndex = -1;
                client.OnRemoteSign -= new SBSSLCommon.TSBSSLRemoteSignEvent(this.Q);
            }
            // Clearing fcl and fch and assigning fci starts a fresh handshake state: CA names are
            // reported again, the list of seen certificates starts empty, and the client takes its
            // certificates from fci.
            fcl = -1;
            fch.Clear();
            client.ClientCertStorage = fci;
        }
        /// <summary>
        /// Same sequence as LN for a raw SSL client. Its socket is given the settings in fcc
        /// through IIf.U.
        /// </summary>
        protected void K(SBSSLClient.TElSSLClient client, SBSocket.TElSocket socket)
        {
            IIf.x(client, fcd);
            IIf.U(socket, fcc);
            if (ua().E() == 2)
            {
                client.RemoteSigningParams.CertificateIndex = 0;
                client.OnRemoteSign -= new SBSSLCommon.TSBSSLRemoteSignEvent(this.Q);
                client.OnRemoteSign += new SBSSLCommon.TSBSSLRemoteSignEvent(this.Q);
            }
            else
            {
                client.RemoteSigningParams.CertificateIndex = -1;
                client.OnRemoteSign -= new SBSSLCommon.TSBSSLRemoteSignEvent(this.Q);
            }
            fcl = -1;
            fch.Clear();
            client.ClientCertStorage = fci;
        }
        /// <summary>
        /// FTPS clients use their own remote-sign event type, so they hook the six-argument O
        /// overload, which forwards to Q. The data connection is bound to the local interface
        /// address taken from fcc.Bm().
        /// </summary>
        protected void LD(SBSimpleFTPS.TElSimpleFTPSClient client)
        {
            IIf.i(client, fcd);
            IIf.R(client, fcc, fcb);
            client.DataSocketBinding.LocalIntfAddress = fcc.Bm();
            if (ua().E() == 2)
            {
                client.RemoteSigningParams.CertificateIndex = 0;
                client.OnRemoteSign -= new SBSimpleFTPS.TSBFTPSRemoteSignEvent(this.O);
                client.OnRemoteSign += new SBSimpleFTPS.TSBFTPSRemoteSignEvent(this.O);
            }
            else
            {
                client.RemoteSigningParams.CertificateIndex = -1;
                client.OnRemoteSign -= new SBSimpleFTPS.TSBFTPSRemoteSignEvent(this.O);
            }
            fcl = -1;
            fch.Clear();
            client.ClientCertStorage = fci;
        }
        /// <summary>
        /// Subscribes an HTTPS client's events through LL.
        /// </summary>
        protected void La(SBHTTPSClient.TElHTTPSClient client)
        {
            LL(client);
        }
        /// <summary>
        /// Only adds subscriptions. A second call on the same client subscribes every handler
        /// again, so each event would then reach these handlers twice.
        /// </summary>
        protected void LL(SBSimpleSSL.TElCustomSimpleSSLClient client)
        {
            client.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(this.O);
            client.OnCertValidatorPrepared += new SBSSLClient.TSBSSLCertValidatorPreparedEvent(B);
            client.OnCertValidatorFinished += new SBSSLClient.TSBSSLCertValidatorFinishedEvent(this.O);
            client.OnKeyNeeded += new SBSSLClient.TSBClientKeyNeededEvent(K);
            client.OnCertificateNeededEx += new SBSSLClient.TSBCertificateNeededExEvent(i);
            client.OnTLSPrepare += new SBSSLClient.TSBTLSPrepareEvent(Lt);
            client.OnTLSEstablished += new SBSSLClient.TSBTLSEstablishedEvent(LX);
            client.OnTLSShutdown += new SBSSLClient.TSBTLSShutdownEvent(LJ);
            client.OnCiphersNegotiated += new SBSSLCommon.TSBCiphersNegotiatedEvent(Lc);
            client.OnCertificateStatus += new SBSSLClient.TSBCertificateStatusEvent(this.v);
            client.OnExtensionsReceived += new SBSSLCommon.TSBExtensionsReceivedEvent(x);
        }
        /// <summary>
        /// Raw SSL clients get no TLSPrepare, Established or Shutdown handlers here. Their session
        /// events go to U, o and C instead, which call z, t and DO only when the step succeeded.
        /// </summary>
        protected void Lp(SBSSLClient.TElSSLClient client)
        {
            client.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(this.O);
            client.OnCertValidatorPrepared += new SBSSLClient.TSBSSLCertValidatorPreparedEvent(B);
            client.OnCertValidatorFinished += new SBSSLClient.TSBSSLCertValidatorFinishedEvent(this.O);
            client.OnKeyNeeded += new SBSSLClient.TSBClientKeyNeededEvent(K);
            client.OnCertificateNeededEx += new SBSSLClient.TSBCertificateNeededExEvent(i);
            client.OnExtensionsReceived += new SBSSLCommon.TSBExtensionsReceivedEvent(x);
            client.OnInitSession += new SBSSLClient.TSBSSLInitSessionEvent(U);
            client.OnOpenSession += new SBSSLClient.TSBSSLOpenSessionEvent(o);
            client.OnCloseSession += new SBSSLClient.TSBSSLCloseSessionEvent(this.C);
            client.OnCiphersNegotiated += new SBSSLCommon.TSBCiphersNegotiatedEvent(Lc);
            client.OnCertificateStatus += new SBSSLClient.TSBCertificateStatusEvent(this.v);
        }
        /// <summary>
        /// Same set as LL, except that OnExtensionsReceived is not subscribed for FTPS clients.
        /// </summary>
        protected void Lu(SBSimpleFTPS.TElSimpleFTPSClient client)
        {
            client.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(this.O);
            client.OnCertValidatorPrepared += new SBSSLClient.TSBSSLCertValidatorPreparedEvent(B);
            client.OnCertValidatorFinished += new SBSSLClient.TSBSSLCertValidatorFinishedEvent(this.O);
            client.OnKeyNeeded += new SBSSLClient.TSBClientKeyNeededEvent(K);
            client.OnCertificateNeededEx += new SBSSLClient.TSBCertificateNeededExEvent(i);
            client.OnTLSPrepare += new SBSSLClient.TSBTLSPrepareEvent(Lt);
            client.OnTLSEstablished += new SBSSLClient.TSBTLSEstablishedEvent(LX);
            client.OnTLSShutdown += new SBSSLClient.TSBTLSShutdownEvent(LJ);
            client.OnCiphersNegotiated += new SBSSLCommon.TSBCiphersNegotiatedEvent(Lc);
            client.OnCertificateStatus += new SBSSLClient.TSBCertificateStatusEvent(this.v);
        }
        /// <summary>
        /// Returns a two-element array holding the host and the IP address, or two empty strings
        /// for an unknown sender. When prepareClientAuth is set, it also stores in fcj.Y whether
        /// the server asked for a client certificate, and puts fci back as the client storage when
        /// yW.Oi rejects the current one.
        /// </summary>
        protected string[] q(object sender, bool prepareClientAuth)
        {
            var result = new string[0];
            // The array starts empty and is resized to two elements, so both indexes can be
            // written.
            SBUtils.__Global.SetLength(ref result, 2);
            if (sender is SBSimpleSSL.TElCustomSimpleSSLClient)
            {
                var simpleClient = sender as SBSimpleSSL.TElCustomSimpleSSLClient;
                result[0] = simpleClient.RemoteHost;
                result[1] = simpleClient.RemoteIP;
                if (prepareClientAuth)
                {
                    fcj.Y = simpleClient.ConnectionInfo.ClientAuthRequested;
                    if (!yW.Oi(simpleClient.ClientCertStorage)) simpleClient.ClientCertStorage = fci;
                }
            }
            else if (sender is SBSSLClient.TElSSLClient)
            {
                var sslClient = sender as SBSSLClient.TElSSLClient;
                result[0] = sslClient.RemoteHost;
                result[1] = sslClient.RemoteIP;
                if (prepareClientAuth)
                {
                    fcj.Y = sslClient.ConnectionInfo.ClientAuthRequested;
                    if (!yW.Oi(sslClient.ClientCertStorage)) sslClient.ClientCertStorage = fci;
                }
            }
            else if (sender is SBSimpleFTPS.TElSimpleFTPSClient)
            {
                var ftpsClient = sender as SBSimpleFTPS.TElSimpleFTPSClient;
                result[0] = ftpsClient.RemoteHost;
                result[1] = ftpsClient.RemoteIP;
                if (prepareClientAuth)
                {
                    fcj.Y = ftpsClient.ControlConnectionInfo.ClientAuthRequested;
                    if (!yW.Oi(ftpsClient.ClientCertStorage)) ftpsClient.ClientCertStorage = fci;
                }
            }
            else
            {
                result[0] = "";
                result[1] = "";
            }
            return result;
        }
        /// <summary>
        /// Always asks q to prepare client authentication, so every validation callback also
        /// refreshes fcj.Y and the client storage.
        /// </summary>
        protected string[] LH(object sender)
        {
            return q(sender, true);
        }
        protected void pJ()
        {
            fbw.Clear();
            fbx.Clear();
            fby.Clear();
            fbz.Clear();
            fca.Clear();
            fci.Clear();
        }
        /// <summary>
        /// Copies each owned buffer into its library storage through IIb. The trust,
        /// known-certificate and CA buffers go into fbw, fbx and fby, CRLs go into fbz, OCSP
        /// responses go into fca, and the client certificates in fcf go into fci.
        /// </summary>
        protected void pw()
        {
            IIb.R(fbm, fbw, true);
            IIb.R(fbo, fbx, true);
            IIb.R(fbq, fby, true);
            IIb.V(fbs, fbz, true);
            IIb.E(fbu, fca, true);
            IIb.R(fcf, fci, true);
        }
        /// <summary>
        /// Empty hooks that subclasses may override: DL for received extensions, Dm for negotiated
        /// ciphers, and Da for name-value pairs raised during PSK negotiation.
        /// </summary>
        protected virtual void DL(object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition)
        {
        }
        protected virtual void Dm(object sender)
        {
        }
        protected virtual void Da(string name, string value)
        {
        }
        /// <summary>
        /// Handles OnCertificateValidate. Only the leaf certificate gets a decision from S, that
        /// is, a certificate with no chain or one that equals the first element of its chain. Every
        /// other certificate is marked cvOk here.
        /// </summary>
        protected void O(object sender, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason)
        {
            var hostInfo = LH(sender);
            var host = "";
            var address = "";
            // LH returns two elements, but the count checks also cover a null or shorter array,
            // leaving empty strings in that case.
            var count = hostInfo != null ? hostInfo.Length : 0;
            if (count >= 1)
            {
                host = hostInfo[0];
                if (count >= 2) address = hostInfo[1];
            }
            // Example: for a chain of leaf and intermediate, the intermediate sees that Chain[0]
            // is the leaf, not itself, so it takes the else branch and becomes cvOk without
            // calling S.
            if (certificate.Chain != null ? certificate.Chain[0].Equals(certificate) : true)
            {
                IIb.Q(certificate, fch, true);
                // S starts with true when the library found the certificate valid, and may change
                // that in either direction. Its answer overrides the library's validity.
                var accept = Ol.Ia(validity == SBX509.TSBCertificateValidity.cvOk);
                S(host, address, accept);
                if (Ol.IC(accept))
                {
                    validity = SBX509.TSBCertificateValidity.cvOk;
                    // After acceptance, the client storage fci is rebuilt from the current
                    // client-certificate view, or emptied when that view is null.
                    if (fcg != null) IIb.R(fcg, fci, true);
                    else fci.Clear();
                }
                else validity = SBX509.TSBCertificateValidity.cvInvalid;
            }
            else validity = SBX509.TSBCertificateValidity.cvOk;
        }
        /// <summary>
        /// Forwards the received-extensions event to the overridable DL.
        /// </summary>
        protected void x(object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition) => DL(sender, disposition);
        /// <summary>
        /// Runs when the client has built its validator: am fills it from this object's storages
        /// and flags, then fce.j also gets it.
        /// </summary>
        protected void B(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
        {
            am(validator);
            fce.j(validator);
        }
        /// <summary>
        /// Handles OnCertValidatorFinished. It always records the log, validity and reason in fcj
        /// and adds the certificate to fch. S is consulted only when uD().Pc() is true. Either way,
        /// fce.P receives the validator at the end.
        /// </summary>
        protected void O(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity,
        ref int reason)
        {
            var hostInfo = LH(sender);
            var host = "";
            var address = "";
            var count = hostInfo != null ? hostInfo.Length : 0;
            if (count >= 1)
            {
                host = hostInfo[0];
                if (count >= 2) address = hostInfo[1];
            }
            // Appends this validator's log text to the text already held in fcj, rather than
            // replacing it.
            fcj.Oz(fcj.OC() + validator.InternalLogger.Log.Text);
            fcj.Ku(IIh.h(validity));
            fcj.KO(IIh.l(reason));
            IIb.Q(certificate, fch, true);
            if (uD().Pc())
            {
                var accept = Ol.Ia(validity == SBX509.TSBCertificateValidity.cvOk);
                S(host, address, accept);
                if (Ol.IC(accept))
                {
                    validity = SBX509.TSBCertificateValidity.cvOk;
                    if (fcg != null) IIb.R(fcg, fci, true);
                    else fci.Clear();
                }
                else validity = SBX509.TSBCertificateValidity.cvInvalid;
            }
            fce.P(validator);
        }
        protected void Lc(object sender) => Dm(sender);
        /// <summary>
        /// Joins every OCSP response in the list into one string with ':' between them, skipping
        /// entries of any other type, then passes it to DN. An empty or non-OCSP list gives DN an
        /// empty string.
        /// </summary>
        protected void v(object sender, SBSSLCommon.TSBCertificateStatusType statusType, ArrayList responses)
        {
            byte[] buffer = null;
            var host = Meta().A(sender);
            var joined = "";
            var count = responses.Count;
            for (var index = 0; index < count; index++)
            {
                var response = responses[index] as SBOCSPClient.TElOCSPResponse;
                if (response != null)
                {
                    var size = 0;
                    // SaveFull is called twice: the first call yields the required size, the
                    // buffer is resized to it, and the second call writes the data. The buffer is
                    // reused and resized for each response.
                    response.SaveFull(ref buffer, 0, ref size);
                    SBUtils.__Global.SetLength(ref buffer, size);
                    response.SaveFull(ref buffer, 0, ref size);
                    string encoded = SBBufferUtils.__Global.BinaryToString(buffer, 0, size);
                    // The first non-empty piece has no separator. Example: pieces X and Y give
                    // "X:Y".
                    if (string.IsNullOrEmpty(joined)) joined += encoded;
                    else joined = joined + ":" + encoded;
                }
            }
            DN(host, joined);
        }
        /// <summary>
        /// Handles the PSK key request. The identity hint goes to fcj, to Da and to m. The identity
        /// is returned as the UTF-8 bytes of fcd.gv(), the key as a copy of fcd.gL(), and the key
        /// type as the value IIf.LN converts from fcd.gx().
        /// </summary>
        protected void K(object sender, string identityHint, ref byte[] identity, ref byte[] key, ref int keyType)
        {
            fcj.KK(identityHint);
            Da("TLSExtensions.PreSharedIdentityHint", identityHint);
            m(Meta().A(sender), identityHint);
            identity = SBStrUtils.__Global.StrToUTF8(fcd.gv());
            key = SBBufferUtils.__Global.CloneArray(fcd.gL());
            keyType = IIf.LN(fcd.gx());
        }
        /// <summary>
        /// The client calls this repeatedly and stops when it gets null. On the first call of a
        /// handshake, the host and CA names are passed to O, and counting starts at 0. Each later
        /// call returns the next certificate in uN(), which is fcg. Example: with two certificates,
        /// the calls return certificate 0, certificate 1, then null.
        /// </summary>
        protected void i(object sender, ref SBX509.TElX509Certificate certificate)
        {
            certificate = null;
            if (fcl < 0)
            {
                var host = Meta().A(sender);
                var caNames = Meta().o(sender);
                O(host, caNames);
                fcl = 0;
            }
            if (uN() != null ? fcl < uN().get_Count() : false)
            {
                certificate = uN().W(fcl).mI();
                fcl++;
            }
        }
        /// <summary>
        /// Builds a hash-algorithm name and a parameter string describing the signing operation,
        /// passes the hash to c, and turns c's reply into the signature bytes. Any exception
        /// produces an empty signature instead of propagating.
        /// </summary>
        protected void Q(object sender, SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto crypto, byte[] hash, ref byte[] signature)
        {
            try
            {
                var pars = "";
                var hashAlgorithm = "";
                if (crypto != null)
                {
                    hashAlgorithm = IIh.BX(crypto.HashAlgorithm);
                    if (crypto.InputIsHash) pars = "InputIsHash=1";
                    else pars = "InputIsHash=0";
                    var rsa = crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto;
                    if (rsa != null)
                    {
                        // Example: an RSA PKCS#1 signer whose input is a hash gives
                        // "InputIsHash=1;Scheme=PKCS1". A non-RSA signer gives only the
                        // InputIsHash part, and a null crypto object leaves both strings empty.
                        if (rsa.CryptoType == SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktSSL3)
                            pars += ";Scheme=SSL3";
                        else if (rsa.CryptoType == SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS)
                            pars = pars + ";Scheme=PSS;SaltSize=" + Ol.ID(rsa.SaltSize) + ";TrailerField=" + Ol.ID(rsa.TrailerField) + ";MGFAlgorithm=" + Ol.ID(rsa.MGFAlgorithm) + ";StrLabel=" + rsa.StrLabel;
                        else pars += ";Scheme=PKCS1";
                    }
                }
                // A null hash is treated as zero bytes.
                var hashLength = hash != null ? hash.Length : 0;
                string data;
                // When fck.BN() is 3 or 4, the encoded hash is wrapped by IIh.P before reaching c,
                // and c's reply is unwrapped by IIh.l. Otherwise both are encoded and decoded
                // directly with Ol.
                if (fck.BN() == 3 || fck.BN() == 4)
                    data = IIh.P(fck, "", hashAlgorithm, pars, Ol.V(hash, 0, hashLength));
                else
                    data = Ol.V(hash, 0, hashLength);
                // Ol.Ib("") gives c a string[] box. c fills it, and Ol.Iv reads the value back.
                string[] signedData = Ol.Ib("");
                c("", hashAlgorithm, pars, data, signedData);
                if (fck.BN() == 3 || fck.BN() == 4) signature = Ol.Is(IIh.l(fck, Ol.Iv(signedData)));
                else signature = Ol.Is(Ol.Iv(signedData));
            }
            catch (Exception)
            {
                signature = SBUtils.__Global.EmptyArray();
            }
        }
        /// <summary>
        /// FTPS remote-sign handler. It ignores the last flag and signs exactly as Q does.
        /// </summary>
        protected void O(object sender, bool last, SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto crypto, byte[] hash, ref byte[] signature)
        {
            Q(sender, keyMaterial, crypto, hash, ref signature);
        }
        /// <summary>
        /// Before the TLS handshake starts, reports the host to z, which is the host name or, if
        /// that is empty, the IP address.
        /// </summary>
        protected void Lt(object sender)
        {
            var host = Meta().A(sender);
            var abort = Ol.Ia(false);
            z(host, abort);
        }
        /// <summary>
        /// After the handshake, BC.M collects the host, protocol name, cipher suite name and
        /// session ID into an IIR, which is passed to t. The IIR is released in finally, even if t
        /// throws.
        /// </summary>
        protected void LX(object sender)
        {
            var info = new IIR();
            try
            {
                Meta().M(sender, info);
                var abort = Ol.Ia(false);
                t(info.u, info.O, info.K, info.fbl, abort);
            }
            finally
            {
                info = Release(info);
            }
        }
        /// <summary>
        /// Reports the TLS shutdown for the host through DO.
        /// </summary>
        protected void LJ(object sender)
        {
            var host = Meta().A(sender);
            DO(host);
        }
        /// <summary>
        /// Raw SSL session start. On success it calls z, the same hook that Lt uses for the other
        /// clients.
        /// </summary>
        protected void U(object sender, bool success)
        {
            if (success)
            {
                var host = Meta().A(sender);
                var abort = Ol.Ia(false);
                z(host, abort);
            }
        }
        /// <summary>
        /// Raw SSL session open. On success it calls t with the version, cipher and session ID
        /// taken from fcj rather than from the client.
        /// </summary>
        protected void o(object sender, bool success)
        {
            if (success)
            {
                var host = Meta().A(sender);
                var abort = Ol.Ia(false);
                t(host, fcj.Or(), fcj.Ox(), fcj.Oy(), abort);
            }
        }
        /// <summary>
        /// Raw SSL session close. On success it calls DO, the same hook that LJ uses.
        /// </summary>
        protected void C(object sender, bool success)
        {
            if (success)
            {
                var host = Meta().A(sender);
                DO(host);
            }
        }
        /// <summary>
        /// Maps the static DNS mode in fcc to text: 0 is "none", 1 is "local" (this component's
        /// manager), 2 is "global" (the process-wide manager). Any other value returns Ol.h().
        /// </summary>
        protected string pG()
        {
            switch (fcc.Bc())
            {
                case 0:
                    return am().aX("none");
                case 1:
                    return am().aX("local");
                case 2:
                    return am().aX("global");
                default:
                    return Ol.h();
            }
        }
        /// <summary>
        /// Reverse of pG. Any text other than the three names raises error 1048580 through Ol.C,
        /// and the mode is left unchanged.
        /// </summary>
        protected void Lw(string value)
        {
            var mode = am().aJ(Ol.T(value));
            if (Ol.E(mode, "none")) fcc.eY(0);
            else if (Ol.E(mode, "local")) fcc.eY(1);
            else if (Ol.E(mode, "global")) fcc.eY(2);
            else Ol.C(1048580, "Unsupported static DNS mode");
        }
        /// <summary>
        /// Reads one "StaticIPAddress[...]" entry. Ol.l must split the name into exactly two parts,
        /// and the second, trimmed by Ol.T, is used as the domain key. Mode 0 or a malformed name
        /// returns Ol.h().
        /// </summary>
        protected string LG(string name)
        {
            var result = Ol.h();
            SBSocket.TElStaticDNSManager manager;
            switch (fcc.Bc())
            {
                case 1:
                    manager = fcc.Bs();
                    break;
                case 2:
                    manager = SBSocket.__Global.StaticDNSManager();
                    break;
                default:
                    return result;
            }
            var parts = Ol.l(name);
            var count = parts != null ? parts.Length : 0;
            if (count != 2) return result;
            var domain = Ol.T(parts[1]);
            return am().aX(manager[domain]);
        }
        /// <summary>
        /// Writes one static DNS entry into the manager chosen by the mode. Errors 1048578 and
        /// 1048577 are raised through Ol.C for mode 0 and for a malformed name. A failure inside
        /// the manager is passed to yW.O with code 1048580.
        /// </summary>
        protected void M(string name, string value)
        {
            SBSocket.TElStaticDNSManager manager = null;
            switch (fcc.Bc())
            {
                case 1:
                    manager = fcc.Bs();
                    break;
                case 2:
                    manager = SBSocket.__Global.StaticDNSManager();
                    break;
                default:
                    Ol.C(1048578, "Static DNS is disabled for this component");
                    break;
            }
            var parts = Ol.l(name);
            var count = parts != null ? parts.Length : 0;
            if (count != 2) Ol.C(1048577, "No domain name specified");
            var domain = Ol.T(parts[1]);
            var addresses = am().aJ(Ol.T(value));
            try
            {
                // In mode 2 this changes the process-wide manager, so every component that uses
                // global static DNS sees the entry.
                manager[domain] = addresses;
            }
            catch (Exception ex)
            {
                yW.O(ex, 1048580, "Invalid static IP addresses format");
            }
        }
        /// <summary>
        /// Returns the whole address table of the active manager as text, or Ol.h() in mode 0.
        /// </summary>
        protected string pS()
        {
            switch (fcc.Bc())
            {
                case 1:
                    return am().aX(fcc.Bs().Text);
                case 2:
                    return am().aX(SBSocket.__Global.StaticDNSManager().Text);
            }
            return Ol.h();
        }
        /// <summary>
        /// Replaces the whole address table of the active manager. This follows the same mode rules
        /// and error codes as M.
        /// </summary>
        protected void LS(string value)
        {
            SBSocket.TElStaticDNSManager manager = null;
            switch (fcc.Bc())
            {
                case 1:
                    manager = fcc.Bs();
                    break;
                case 2:
                    manager = SBSocket.__Global.StaticDNSManager();
                    break;
                default:
                    Ol.C(1048578, "Static DNS is disabled for this component");
                    break;
            }
            var text = am().aJ(value);
            try
            {
                manager.Text = text;
            }
            catch (Exception ex)
            {
                yW.O(ex, 1048580, "Invalid static IP addresses format");
            }
        }
        /// <summary>
        /// Default for TLSPeerExtensions. pt and aO(string) read and write the TLSExtensions value
        /// held in fcd.
        /// </summary>
        protected virtual string pc() => "";
        protected virtual string pt() => fcd.Pg();
        protected virtual void aO(string value) => fcd.Gy(value);
        public INj pb() => fbn;
        /// <summary>
        /// Setter pattern shared by the five properties below. Passing back the object the getter
        /// returned does nothing, which avoids copying fbm into itself. Otherwise an accepted value
        /// is copied into the owned buffer, and a rejected one empties the buffer and nulls the
        /// view.
        /// </summary>
        public void Lb(INj a)
        {
            if (a != fbn)
                if (yW.Oi(a))
                {
                    fbm.DI(a);
                    fbn = fbm;
                }
                else
                {
                    fbm.Clear();
                    fbn = null;
                }
        }
        public INj pF() => fbr;
        public void LF(INj a)
        {
            if (a != fbr)
                if (yW.Oi(a))
                {
                    fbq.DI(a);
                    fbr = fbq;
                }
                else
                {
                    fbq.Clear();
                    fbr = null;
                }
        }
        public INj pR() => fbp;
        public void LR(INj a)
        {
            if (a != fbp)
                if (yW.Oi(a))
                {
                    fbo.DI(a);
                    fbp = fbo;
                }
                else
                {
                    fbo.Clear();
                    fbp = null;
                }
        }
        public INk pe() => fbt;
        public void Le(INk a)
        {
            if (a != fbt)
                if (yW.Oi(a))
                {
                    fbs.DI(a);
                    fbt = fbs;
                }
                else
                {
                    fbs.Clear();
                    fbt = null;
                }
        }
        public IND pQ() => fbv;
        public void LQ(IND a)
        {
            if (a != fbv)
                if (yW.Oi(a))
                {
                    fbu.DI(a);
                    fbv = fbu;
                }
                else
                {
                    fbu.Clear();
                    fbv = null;
                }
        }
        public INj pv() => fcg;
        /// <summary>
        /// fcg is the client-certificate list that i serves and that the validation handlers copy
        /// into fci. Setting it to a rejected value makes i return no certificates.
        /// </summary>
        public void Lv(INj a)
        {
            if (a != fcg)
                if (yW.Oi(a))
                {
                    fcf.DI(a);
                    fcg = fcf;
                }
                else
                {
                    fcf.Clear();
                    fcg = null;
                }
        }
        /// <summary>
        /// Read-only access to the certificates collected during the last validation, and to the
        /// settings objects.
        /// </summary>
        public INj pI() => fch;
        public sp py() => fcb;
        public yI pk() => fcc;
        public sO pO() => fcd;
        public Zk pm() => fcj;
        public IIN pz() => fck;
        /// <summary>
        /// Returns the named setting as text. Flags and numbers are formatted by am().aX, while
        /// TLSExtensions comes straight from pt(). Names that no branch matches fall through to the
        /// base class.
        /// </summary>
        protected override string Dk(string name)
        {
            if (Ol.E(name, "TolerateMinorChainIssues")) return am().aX(fcn);
            else if (Ol.E(name, "UseSystemCertificates")) return am().aX(fco);
            else if (Ol.E(name, "IgnoreSystemTrust")) return am().aX(fcp);
            else if (Ol.E(name, "UseMicrosoftCTL")) return am().aX(fcq);
            else if (Ol.E(name, "UseEnvStorages")) return am().aX(fcr);
            else if (Ol.E(name, "TLSExtensions")) return pt();
            else if (Ol.E(name, "TLSPeerExtensions")) return am().aX(pc());
            else if (Ol.E(name, "TLSSessionGroup")) return am().aX(fcd.PP());
            else if (Ol.E(name, "TLSSessionLifetime")) return am().aX((long)fcd.Pm());
            else if (Ol.E(name, "TLSSessionPurgeInterval")) return am().aX((long)SBSSLSessionCache.__Global.SSLSessionCache().
            PurgeInterval);
            else if (Ol.E(name, "StaticDNS")) return pG();
            else if (Ol.E(name, "StaticIPAddresses")) return pS();
            else if (SBStrUtils.__Global.StringStartsWith(name, "StaticIPAddress[", true)) return LG(name);
            else return base.Dk(name);
        }
        /// <summary>
        /// Parses and stores the named setting. TLSPeerExtensions has no branch here, so writing it
        /// reaches base.I.
        /// </summary>
        protected override void I(string name, string value)
        {
            if (Ol.E(name, "TolerateMinorChainIssues")) fcn = am().aw(value);
            else if (Ol.E(name, "UseSystemCertificates")) fco = am().aw(value);
            else if (Ol.E(name, "IgnoreSystemTrust")) fcp = am().aw(value);
            else if (Ol.E(name, "UseMicrosoftCTL")) fcq = am().aw(value);
            else if (Ol.E(name, "UseEnvStorages")) fcr = am().aw(value);
            else if (Ol.E(name, "TLSExtensions")) aO(am().aJ(value));
            else if (Ol.E(name, "TLSSessionGroup")) fcd.GO(am().aJ(value));
            else if (Ol.E(name, "TLSSessionLifetime")) fcd.GW(am().aF(value));
            else if (Ol.E(name, "TLSSessionPurgeInterval")) SBSSLSessionCache.__Global.SSLSessionCache().PurgeInterval =
            am().aF(value);
            else if (Ol.E(name, "StaticDNS")) Lw(value);
            else if (Ol.E(name, "StaticIPAddresses")) LS(value);
            else if (SBStrUtils.__Global.StringStartsWith(name, "StaticIPAddress[", true)) M(name, value);
            else base.I(name, value);
        }
        /// <summary>
        /// Resets the base state first, then this class's state.
        /// </summary>
        protected override void aO()
        {
            base.aO();
            Reset();
        }
        /// <summary>
        /// Each view starts out pointing at its owned buffer. fce starts as null so that the first
        /// Reset has nothing to release and simply creates it.
        /// </summary>
        public IIp(object a, object d)
            : base(a, d)
        {
            fbm = new INj();
            fbo = new INj();
            fbq = new INj();
            fbs = new INk();
            fbu = new IND();
            fbn = fbm;
            fbp = fbo;
            fbr = fbq;
            fbt = fbs;
            fbv = fbu;
            fbw = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            fbx = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            fby = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            fbz = new SBCRLStorage.TElMemoryCRLStorage();
            fca = new SBOCSPStorage.TElOCSPResponseStorage();
            fcf = new INj();
            fcg = fcf;
            fch = new INj();
            fci = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            fcj = new Zk();
            fck = new IIN();
            fcb = new sp();
            fcc = new yI();
            fcd = new sO();
            fce = null;
            Reset();
            // INZ.pN().Lz() runs only after every field is set and Reset has run.
            INZ.pN().Lz();
        }
        /// <summary>
        /// Views are cleared before or alongside releasing the buffers they point to. fce is
        /// released before fcb, fcc and fcd, the objects it was built from, and base.av runs last.
        /// </summary>
        public override void av()
        {
            fcg = null;
            fcf = Release(fcf);
            fch = Release(fch);
            fci = Release(fci);
            fck = Release(fck);
            fcj = Release(fcj);
            fce = Release(fce);
            fbw = Release(fbw);
            fbx = Release(fbx);
            fby = Release(fby);
            fbz = Release(fbz);
            fca = Release(fca);
            fbn = null;
            fbp = null;
            fbr = null;
            fbt = null;
            fbv = null;
            fbm = Release(fbm);
            fbo = Release(fbo);
            fbq = Release(fbq);
            fbs = Release(fbs);
            fbu = Release(fbu);
            fcb = Release(fcb);
            fcc = Release(fcc);
            fcd = Release(fcd);
            base.av();
        }
        /// <summary>
        /// Every instance returns the same BC object, the one created in BC's static constructor.
        /// </summary>
        public override Of.BM am() => IIp.BC.fcs;
        /// <summary>
        /// uN, uD and ua expose the client-certificate view, the TLS settings and the signing
        /// settings to the handshake handlers.
        /// </summary>
        [SpecialName]
        public INj uN()
        {
            return pv();
        }
        [SpecialName]
        public sO uD()
        {
            return pO();
        }
        [SpecialName]
        public IIN ua()
        {
            return pz();
        }
        /// <summary>
        /// Metadata for IIp. It holds a single shared instance and provides per-sender lookups that
        /// the event handlers use.
        /// </summary>
        public class BC : yZ.By
        {
            internal static readonly BC fcs;
            public BC()
            {
            }
            [SpecialName]
            public static BC P() => fcs;
            [SpecialName]
            public override Type az() => typeof(IIp);
            static BC() => fcs = new BC();
            /// <summary>
            /// Returns the host, falling back to the address when the host is empty. Example: a
            /// sender with an empty RemoteHost and a RemoteIP of A gives A, and an unknown sender
            /// gives "".
            /// </summary>
            public virtual string A(object sender)
            {
                var result = "";
                var parts = d(sender);
                var count = parts != null ? parts.Length : 0;
                if (count >= 1) result = parts[0];
                if (string.IsNullOrEmpty(result) && count >= 2) result = parts[1];
                return result;
            }
            /// <summary>
            /// Lists the server's acceptable CA names as DN strings, each followed by CRLF. An
            /// unknown sender gives "".
            /// </summary>
            public virtual string o(object sender)
            {
                var names = "";
                if (sender is SBSimpleSSL.TElCustomSimpleSSLClient)
                {
                    var client = sender as SBSimpleSSL.TElCustomSimpleSSLClient;
                    var count = client.Extensions.AcceptableCACount;
                    for (var index = 0; index < count; index++)
                        names = names + client.Extensions[index].SaveToDNString() + "\r\n";
                }
                else if (sender is SBSSLClient.TElSSLClient)
                {
                    var client = sender as SBSSLClient.TElSSLClient;
                    var count = client.Extensions.AcceptableCACount;
                    for (var index = 0; index < count; index++)
                        names = names + client.Extensions[index].SaveToDNString() + "\r\n";
                }
                else if (sender is SBSimpleFTPS.TElSimpleFTPSClient)
                {
                    var client = sender as SBSimpleFTPS.TElSimpleFTPSClient;
                    var count = client.Extensions.AcceptableCACount;
                    for (var index = 0; index < count; index++)
                        names = names + client.Extensions[index].SaveToDNString() + "\r\n";
                }
                return names;
            }
            /// <summary>
            /// Same host and address pair as q, without touching fcj or the client storage.
            /// </summary>
            public virtual string[] d(object sender)
            {
                var result = new string[0];
                SBUtils.__Global.SetLength(ref result, 2);
                if (sender is SBSimpleSSL.TElCustomSimpleSSLClient)
                {
                    result[0] = (sender as SBSimpleSSL.TElCustomSimpleSSLClient).RemoteHost;
                    result[1] = (sender as SBSimpleSSL.TElCustomSimpleSSLClient).RemoteIP;
                }
                else if (sender is SBSSLClient.TElSSLClient)
                {
                    result[0] = (sender as SBSSLClient.TElSSLClient).RemoteHost;
                    result[1] = (sender as SBSSLClient.TElSSLClient).RemoteIP;
                }
                else if (sender is SBSimpleFTPS.TElSimpleFTPSClient)
                {
                    result[0] = (sender as SBSimpleFTPS.TElSimpleFTPSClient).RemoteHost;
                    result[1] = (sender as SBSimpleFTPS.TElSimpleFTPSClient).RemoteIP;
                }
                else
                {
                    result[0] = "";
                    result[1] = "";
                }
                return result;
            }
            /// <summary>
            /// Fills info from the sender and returns true, or returns false only when info is
            /// null. The host field falls back to the address when the host is empty.
            /// </summary>
            public virtual bool M(object sender, IIR info)
            {
                if (info == null) return false;
                info.u = "";
                info.O = "";
                info.K = "";
                info.fbl = Ol.V();
                string host = "", address = "";
                var version = (short)1;
                if (sender is SBSimpleSSL.TElCustomSimpleSSLClient)
                {
                    var client = sender as SBSimpleSSL.TElCustomSimpleSSLClient;
                    host = client.RemoteHost;
                    address = client.RemoteIP;
                    version = client.CurrentVersion;
                    // The cipher suite name is looked up by using the suite's integer value as an
                    // index into the library's name table.
                    info.K = SBSSLConstants.__Global.SSLCipherSuiteNames[(int)client.CipherSuite];
                    info.fbl = client.SessionID;
                }
                else if (sender is SBSSLClient.TElSSLClient)
                {
                    var client = sender as SBSSLClient.TElSSLClient;
                    host = client.RemoteHost;
                    address = client.RemoteIP;
                    version = client.CurrentVersion;
                    info.K = SBSSLConstants.__Global.SSLCipherSuiteNames[(int)client.CipherSuite];
                    info.fbl = client.SessionID;
                }
                else if (sender is SBSimpleFTPS.TElSimpleFTPSClient)
                {
                    var client = sender as SBSimpleFTPS.TElSimpleFTPSClient;
                    host = client.RemoteHost;
                    address = client.RemoteIP;
                    version = client.Version;
                    info.K = SBSSLConstants.__Global.SSLCipherSuiteNames[(int)client.SSLClient.CipherSuite];
                    info.fbl = client.SSLClient.SessionID;
                }
                if (!string.IsNullOrEmpty(host)) info.u = host;
                else info.u = address;
                // Maps the version code to a name: 1 is SSL 2, 2 is SSL 3, 4 is TLS 1, 8 is TLS
                // 1.1, and 32 is TLS 1.3. Any other code, 16 for instance, is reported as TLS 1.2.
                switch (version)
                {
                    case 1:
                        info.O = "SSL 2";
                        break;
                    case 2:
                        info.O = "SSL 3";
                        break;
                    case 4:
                        info.O = "TLS 1";
                        break;
                    case 8:
                        info.O = "TLS 1.1";
                        break;
                    case 32:
                        info.O = "TLS 1.3";
                        break;
                    default:
                        info.O = "TLS 1.2";
                        break;
                }
                return true;
            }
            /// <summary>
            /// Always throws. This metadata does not create instances through y.
            /// </summary>
            public override object y(object a, object e) => throw new Exception("abstract method");
            public override void LN() => base.LN();
            public override void LD() => base.LD();
        }
    }
}
