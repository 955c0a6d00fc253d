/*
 * Serves OCSP responses over HTTPS, and can also build a response offline from a request buffer.
 * The status of a certificate comes from two in-memory entry lists, revoked and good. q and m fill
 * these lists from the certificate list, one entry per certificate, stamped with the current UTC
 * time, the update period and the CA key hash set through H. Each OCSP request gets its own
 * TElOCSPServer, whether it comes from a POST in g or from F. That server's certificate-check
 * callback, HandleCertificateCheck, searches the lists and lets the event sink change the answer.
 * Cy checks the CA and signing certificates before start and rebuilds the signing storage that g
 * uses.
 */
using SBASN1Tree;
using SBBaseClasses;
using SBCryptoProv;
using SBCustomCertStorage;
using SBHashFunction;
using SBHTTPSServer;
using SBOCSPServer;
using SBSocket;
using SBSSLServer;
using SBTCPServer;
using SBUtils;
using SBX509;
using System;
namespace sbx240J
{
    public class dBV : Nc
    {
        // Properties and internal variables
        protected dBi events; // TSBSimpleSSLOCSPSServerEvents
        /// <summary>
        /// Kept as a separate object from the caller's. Cy and F copy it into signingCertStorage,
        /// which is what a TElOCSPServer is given.
        /// </summary>
        protected dYm signingCert;
        protected TElMemoryCertStorage signingCertStorage;
        protected dYm caCert;
        /// <summary>
        /// Taken from the CA certificate in H and written into every entry by CreateEntry, so
        /// entries made before H is called carry the earlier value.
        /// </summary>
        protected byte[] caKeyHash;
        /// <summary>
        /// Backing list for the certificates property. It stays the same object while the property
        /// is set, and it is the list that q and m read.
        /// </summary>
        protected dYj certificatesList;
        protected dYj certificates;
        protected TElMemoryCertStorage internalCertStorage;
        /// <summary>
        /// Backing list that HandleCertificateCheck searches. goodEntries points at it, or is null
        /// after p(null).
        /// </summary>
        protected LV goodEntriesList;
        protected LV goodEntries;
        protected LV revokedEntriesList;
        protected LV revokedEntries;
        protected string requestPath;
        /// <summary>
        /// Seconds added to the current time to get each new entry's next-update time.
        /// </summary>
        protected int updatePeriod;

        /// <summary>
        /// Called by the constructor and by fj. U(null) and H(null) drop both certificates, and the
        /// default update period is 86400 seconds, one day.
        /// </summary>
        private void ResetSettings()
        {
            U(null);
            H((dYm)null);
            certificatesList.Clear();
            internalCertStorage.Clear();
            signingCertStorage.Clear();
            revokedEntriesList.Clear();
            goodEntriesList.Clear();
            requestPath = "/";
            updatePeriod = 24 * 60 * 60;
        }

        /// <summary>
        /// Any sink that is not a dBi is ignored, so events keeps its earlier value and every Fire
        /// call below is skipped while it is null.
        /// </summary>
        protected override void LQ(object eventSink, object context)
        {
            if (eventSink is dBi)
            {
                this.events = (dBi)eventSink;
            }
        }

        /// <summary>
        /// Keeps the created server in the inherited field a, which the request handler g uses for
        /// headers, status and bodies.
        /// </summary>
        protected override TElSimpleSSLServer CP()
        {
            TElSimpleSSLServer server = new TElSimpleHTTPSServer();
            this.a = server as TElSimpleHTTPSServer;
            a.HomePage = "/";
            return server;
        }

        /// <summary>
        /// With updatePeriod 86400 and now at 12:00 UTC, the next-update value is 12:00 on the
        /// following day. The current time is written twice, through n and through e.
        /// </summary>
        protected Li CreateEntry(dYm cert)
        {
            Li entry = new Li();
            var now = SBDateUtils.__Global.DateTimeUtcNow();
            var nextUpdate = SBDateUtils.__Global.DateTimeAddSeconds(now, updatePeriod);
            entry.n(ap.fN(now));
            entry.G(ap.fN(nextUpdate));
            entry.D(1);
            entry.q(cert.uc());
            entry.t(caKeyHash);
            entry.m(EncodeIssuerName(cert));
            entry.e(ap.fN(now));
            return entry;
        }

        /// <summary>
        /// DER-style encoding of the certificate's issuer RDN. The first SaveToBuffer call starts
        /// from a null buffer and size 0, and the buffer is passed through ap.LR with the returned
        /// size before the second call writes it. The tag is handed to ap.fQ even when saving
        /// throws.
        /// </summary>
        protected byte[] EncodeIssuerName(dYm cert)
        {
            TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
            int size;
            byte[] buffer = null;
            try
            {
                cert.sA().IssuerRDN.SaveToTag(tag);
                size = 0;
                tag.SaveToBuffer(ref buffer, ref size);
                buffer = ap.LR(buffer, size);
                tag.SaveToBuffer(ref buffer, ref size);
                buffer = ap.LR(buffer, size);
            }

            finally
            {
                object tagObject = tag;
                ap.fQ(ref tagObject);
                tag = (TElASN1ConstrainedTag)tagObject;
            }

            return buffer;
        }

        /// <summary>
        /// A null data array is hashed with length 0 instead of failing on Length. The hash object
        /// goes through ap.fQ in finally, after Finish has produced the result.
        /// </summary>
        protected byte[] ComputeHash(byte[] data, byte[] algorithmOid)
        {
            var hash = new TElHashFunction(algorithmOid, (TElCustomCryptoProvider)null);
            try
            {
                {
                    var withBlock = hash;
                    withBlock.Update(data, 0, data == null ? 0 : ((Array)data).Length);
                    return withBlock.Finish();
                }
            }

            finally
            {
                object hashObject = hash;
                ap.fQ(ref hashObject);
                hash = (TElHashFunction)hashObject;
            }
        }

        /// <summary>
        /// Linear search that returns the first match, or null for an empty list or no match. Only
        /// entries whose serial number matches are hashed, using the algorithm OID from the
        /// request, and their name and key hashes are then compared with the requested ones.
        /// </summary>
        protected Li FindEntry(LV entries, byte[] hashAlgorithm, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] serialNumber)
        {
            Li result = null;
            int last = entries.CW() - 1;
            int index = 0;
            if (index <= last)
            {
                // The bound is raised by one so that the do-while visits 0 to count-1. For a count
                // of 3, last becomes 3 and indexes 0, 1 and 2 are checked.
                last += 1;
                do
                {
                    Li entry = entries.fj(index) as Li;
                    if (SBBufferUtils.__Global.CompareContent(serialNumber, entry.U()))
                    {
                        byte[] nameHash = ComputeHash(entry.v(), hashAlgorithm);
                        byte[] keyHash = ComputeHash(entry.x(), hashAlgorithm);
                        if (SBBufferUtils.__Global.CompareContent(nameHash, issuerNameHash) && SBBufferUtils.__Global.CompareContent(keyHash, issuerKeyHash))
                        {
                            result = entry;
                            return result;
                        }
                    }

                    index += 1;
                }
                while (!(index == last));
            }

            return result;
        }

        public dYm k()
        {
            return this.signingCert;
        }

        /// <summary>
        /// The old certificate is passed to ap.fQ first. A non-null value is cloned, with Clone's
        /// flag set to true, into a new dYm, so the caller's object is never stored here.
        /// </summary>
        public void U(dYm value)
        {
            object current = signingCert;
            ap.fQ(ref current);
            signingCert = (dYm)current;
            if (value != null)
            {
                signingCert = new dYm();
                value.sA().Clone((TElX509Certificate)signingCert.sA(), true);
            }
        }

        public dYm l()
        {
            return caCert;
        }

        /// <summary>
        /// Same pattern as U. caKeyHash is only recomputed when a non-null certificate is given.
        /// </summary>
        public void H(dYm value)
        {
            object current = caCert;
            ap.fQ(ref current);
            caCert = (dYm)current;
            if (value != null)
            {
                caCert = new dYm();
                value.sA().Clone((TElX509Certificate)caCert.sA(), true);
                caKeyHash = caCert.uH();
            }
        }

        public dYj H()
        {
            return certificates;
        }

        /// <summary>
        /// Passing the current list or its backing list changes nothing. Any other non-null value
        /// is handed to Lh on the backing list, and null clears the list and makes the getter
        /// return null. p and F follow the same rules for the good and revoked lists.
        /// </summary>
        public void o(dYj value)
        {
            if (ReferenceEquals(value, certificates) || ReferenceEquals(value, certificatesList))
                ;
            else if (value != null)
            {
                certificatesList.Lh(value);
                certificates = certificatesList;
            }
            else
            {
                certificatesList.Clear();
                certificates = null;
            }
        }

        public LV D()
        {
            return goodEntries;
        }

        public void p(LV value)
        {
            if (ReferenceEquals(value, goodEntries) || ReferenceEquals(value, goodEntriesList))
                ;
            else if (value != null)
            {
                goodEntriesList.Lh(value);
                goodEntries = goodEntriesList;
            }
            else
            {
                goodEntriesList.Clear();
                goodEntries = null;
            }
        }

        public LV F()
        {
            return revokedEntries;
        }

        public void F(LV value)
        {
            if (ReferenceEquals(value, revokedEntries) || ReferenceEquals(value, revokedEntriesList))
                ;
            else if (value != null)
            {
                revokedEntriesList.Lh(value);
                revokedEntries = revokedEntriesList;
            }
            else
            {
                revokedEntriesList.Clear();
                revokedEntries = null;
            }
        }

        public string t()
        {
            return requestPath;
        }

        public void n(string value)
        {
            requestPath = value;
        }

        public int r()
        {
            return updatePeriod;
        }

        public void c(int value)
        {
            updatePeriod = value;
        }

        /// <summary>
        /// Revoked entries are checked before good ones, so a certificate in both lists is reported
        /// with status 2 and that entry's reason. A match only in the good list gives 1. No match
        /// leaves 0 and empty time strings.
        /// </summary>
        protected void HandleCertificateCheck(object sender, byte[] hashAlgorithm, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] serialNumber, ref short certStatus, ref int reason, ref DateTime revocationTime, ref DateTime thisUpdate, ref DateTime nextUpdate)
        {
            int status = 0;
            int revocationReason = 0;
            Li entry = FindEntry(revokedEntriesList, hashAlgorithm, issuerNameHash, issuerKeyHash, serialNumber);
            if (entry != null)
            {
                status = 2;
                revocationReason = entry.G();
            }
            else
            {
                entry = FindEntry(goodEntriesList, hashAlgorithm, issuerNameHash, issuerKeyHash, serialNumber);
                if (entry != null)
                    status = 1;
            }

            // String-array holders let the event handler replace the time texts before they are
            // turned into DateTime values at the end.
            string[] revocationTimeRef, thisUpdateRef, nextUpdateRef;
            if (entry != null)
            {
                revocationTimeRef = ap.Cf(entry.e());
                thisUpdateRef = ap.Cf(entry.A());
                nextUpdateRef = ap.Cf(entry.i());
            }
            else
            {
                revocationTimeRef = ap.Cf("");
                thisUpdateRef = ap.Cf("");
                nextUpdateRef = ap.Cf("");
            }

            // Without a sink, the status, reason and times found in the lists are returned
            // unchanged.
            if (events != null)
            {
                var statusRef = ap.fK(status);
                var reasonRef = ap.fK(revocationReason);
                // A recognised algorithm id is named through dYz.ka. For any other result the OID
                // is passed as dotted text from OIDToStr.
                int hashAlgorithmId = SBConstants.__Global.GetHashAlgorithmByOID(hashAlgorithm);
                string hashAlgorithmName;
                if (hashAlgorithmId != 32767)
                    hashAlgorithmName = dYz.ka(hashAlgorithmId);
                else
                    hashAlgorithmName = SBStrUtils.__Global.OIDToStr(hashAlgorithm);
                // ConnectionId is the value g or F stored on the per-request TElOCSPServer: the
                // HTTP connection id, or 0 for F.
                events.FireStatusRequest((sender as TElOCSPServer).ConnectionId, hashAlgorithmName, issuerNameHash, issuerKeyHash, serialNumber, statusRef, reasonRef, revocationTimeRef, thisUpdateRef, nextUpdateRef);
                status = ap.fW(statusRef);
                revocationReason = ap.fW(reasonRef);
            }

            // The integer status and reason, possibly changed by the handler, are mapped through
            // dYz before they are written to the out parameters.
            certStatus = dYz.Y(status);
            reason = dYz.l(revocationReason);
            revocationTime = ap.fy(ap.CC(revocationTimeRef));
            thisUpdate = ap.fy(ap.CC(thisUpdateRef));
            nextUpdate = ap.fy(ap.CC(nextUpdateRef));
        }

        protected override void fu(object connection)
        {
            if (events != null)
                events.FireTLSEstablished(fR(connection));
        }

        protected override void Lj(object connection, TSBCloseReason reason)
        {
            if (events != null)
                events.FireTLSShutdown(fR(connection));
        }

        /// <summary>
        /// With no sink, accept keeps whatever value the caller passed in.
        /// </summary>
        protected override void Q(object sender, TElSocket socket, ref bool accept)
        {
            if (events != null)
            {
                bool[] acceptRef = ap.Ca(accept);
                events.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
                accept = ap.CL(acceptRef);
            }
        }

        protected override void h(object sender, long connectionId, TElSocket socket)
        {
            if (events != null)
                events.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
        }

        protected override void fX(object connection)
        {
            if (events != null)
                events.FireDisconnect(fR(connection));
        }

        protected override void E(object connection, int errorCode, bool fatal, bool remote)
        {
            if (events != null)
                events.FireError(fR(connection), errorCode, fatal, remote, "");
        }

        protected override void E(object sender, long connectionId, byte[] data)
        {
        }

        /// <summary>
        /// With no chain, or when the certificate is itself the first element of its chain, the
        /// event decides. The flag starts false, so with no sink, or a handler that leaves it
        /// unchanged, the certificate is marked invalid.
        /// </summary>
        protected override void j(object connection, TElX509Certificate certificate, ref TSBCertificateValidity validity, ref int reason)
        {
            if (certificate.Chain == null || certificate.Chain[0].Equals(certificate))
            {
                bool[] acceptRef = ap.Ca(false);
                if (events != null)
                    events.FireTLSCertValidate(fR(connection), acceptRef);
                if (ap.CL(acceptRef))
                    validity = TSBCertificateValidity.cvOk;
                else
                    validity = TSBCertificateValidity.cvInvalid;
            }
            else
                validity = TSBCertificateValidity.cvOk;
        }

        protected override void h(object sender, long connectionId, string text, int value)
        {
        }

        /// <summary>
        /// The caller's allow value is used as the starting answer, so without a sink the decision
        /// is left as it was.
        /// </summary>
        protected override void L(object sender, long connectionId, string httpMethod, string uri, string authMethod, string username, string password, ref bool allow)
        {
            bool[] allowRef = ap.Ca(allow);
            if (events != null)
                events.FireAuthAttempt(connectionId, httpMethod, uri, authMethod, username, password, allowRef);
            allow = ap.CL(allowRef);
        }

        /// <summary>
        /// Only a POST whose URL equals requestPath exactly is treated as OCSP. Everything else
        /// gets status 405 and then goes to the base handler.
        /// </summary>
        protected override void g(object sender, long connectionId, TElHTTPServerRequestParams request, TElHTTPServerResponseParams response, ref bool handled)
        {
            byte[] reply = null;
            if (request.Method == HTTPServerHttpMethod.htmPost && SBStrUtils.__Global.StringEquals(request.URL, requestPath))
            {
                // Set before the content-type check, so a 415 reply also counts as handled.
                handled = true;
                var contentType = a.GetRequestHeader(connectionId, "Content-Type");
                if (!SBStrUtils.__Global.StringEquals(contentType, "application/ocsp-request"))
                {
                    a.SetResponseStatus(connectionId, 415);
                    return;
                }

                // A fresh OCSP server per request. Its callback reaches the shared entry lists,
                // and it is passed to ap.fQ in finally even after an early return.
                var ocspServer = new TElOCSPServer();
                try
                {
                    {
                        var withBlock = ocspServer;
                        withBlock.OnCertificateCheck += HandleCertificateCheck;
                        withBlock.ConnectionId = connectionId;
                        // The storage is filled in Cy at start, so requests served after a
                        // successful start use the signing certificate checked there. An empty
                        // storage is not assigned.
                        if (signingCertStorage.Count > 0)
                            withBlock.SigningCertStorage = signingCertStorage;
                        var requestBytes = a.GetRequestBytes(connectionId);
                        int result = withBlock.ProcessRequest(requestBytes, ref reply);
                        // A nonzero result from ProcessRequest becomes an HTTP 500 whose text
                        // carries the numeric result, and no OCSP body is sent.
                        if (result != 0)
                        {
                            a.SetResponseStatus(connectionId, 500);
                            a.SetResponseString(connectionId, "Internal server error: " + ap.CV(result));
                            return;
                        }

                        a.SetResponseStatus(connectionId, 200);
                        a.SetResponseHeader(connectionId, "Content-Type", "application/ocsp-response");
                        a.SetResponseBytes(connectionId, reply);
                    }
                }

                finally
                {
                    object serverObject = ocspServer;
                    ap.fQ(ref serverObject);
                    ocspServer = (TElOCSPServer)serverObject;
                }
            }
            else
            {
                a.SetResponseStatus(connectionId, 405);
                base.g(sender, connectionId, request, response, ref handled);
            }
        }

        protected override void LS(string address, int port)
        {
            if (events != null)
                events.FireNotification("ListeningStarted", address + ":" + ap.CV(port));
        }

        protected override void Lu(string address, int port)
        {
            if (events != null)
                events.FireNotification("ListeningStopped", address + ":" + ap.CV(port));
        }

        /// <summary>
        /// The error code is taken from TCP-server or library errors, with a fixed code for any
        /// other exception. The error is reported as fatal on connection -1 because no connection
        /// is involved.
        /// </summary>
        protected override void fK(Exception exception)
        {
            if (events != null)
            {
                int errorCode;
                if (exception is EElTCPServerError)
                    errorCode = (exception as EElTCPServerError).ErrorCode;
                else if (exception is ESecureBlackboxError)
                    errorCode = (exception as ESecureBlackboxError).ErrorCode;
                else
                    errorCode = 425721857;
                events.FireError(-1L, errorCode, true, false, exception.Message);
            }
        }

        /// <summary>
        /// base.fj runs before the local reset, so the defaults set here are what remain.
        /// </summary>
        protected override void fj()
        {
            base.fj();
            ResetSettings();
        }

        /// <summary>
        /// The lists and storages must exist before ResetSettings, which calls Clear on each of
        /// them. Each public property starts out pointing at its own backing list.
        /// </summary>
        public dBV(object owner, object context) : base(owner, context)
        {
            signingCert = null;
            caCert = null;
            certificatesList = new dYj();
            certificates = certificatesList;
            internalCertStorage = new TElMemoryCertStorage((TSBComponentBase)null);
            signingCertStorage = new TElMemoryCertStorage((TSBComponentBase)null);
            revokedEntriesList = new LV();
            revokedEntries = revokedEntriesList;
            goodEntriesList = new LV();
            goodEntries = goodEntriesList;
            ResetSettings();
        }

        /// <summary>
        /// Each owned object goes through ap.fQ, the same call used on temporaries after use,
        /// before the base class gets its turn.
        /// </summary>
        public override void fy()
        {
            object item = signingCert;
            ap.fQ(ref item);
            signingCert = (dYm)item;
            item = caCert;
            ap.fQ(ref item);
            caCert = (dYm)item;
            item = certificatesList;
            ap.fQ(ref item);
            certificatesList = (dYj)item;
            item = internalCertStorage;
            ap.fQ(ref item);
            internalCertStorage = (TElMemoryCertStorage)item;
            item = signingCertStorage;
            ap.fQ(ref item);
            signingCertStorage = (TElMemoryCertStorage)item;
            item = revokedEntriesList;
            ap.fQ(ref item);
            revokedEntriesList = (LV)item;
            item = goodEntriesList;
            ap.fQ(ref item);
            goodEntriesList = (LV)item;
            base.fy();
        }

        /// <summary>
        /// Fails through ap.LS without a CA certificate, or when a signing certificate has no
        /// private key. The signing storage is then rebuilt to hold only the current signing
        /// certificate, which g relies on for every request.
        /// </summary>
        public override void Cy()
        {
            if (caCert == null)
                ap.LS(1048578, "No CA certificate provided");
            if (signingCert != null && !signingCert.sA().PrivateKeyExists)
                ap.LS(1048581, "The certificate does not have an associated private key");
            signingCertStorage.Clear();
            if (signingCert != null)
                signingCertStorage.Add((TElX509Certificate)signingCert.sA(), true);
            this.Y(0, "COCSPServer.BeforeStartServer.OCSPServer", exp);
            base.Cy();
        }

        public override void CQ()
        {
            this.Y(0, "COCSPServer.BeforeStopServer.OCSPServer", exp);
            base.CQ();
        }

        /// <summary>
        /// Replaces the revoked list with one new entry per certificate in certificatesList, all
        /// with the same update window. Exceptions of type ao pass through unchanged; any other
        /// exception goes to EV.l.
        /// </summary>
        public void q()
        {
            try
            {
                revokedEntriesList.Clear();
                int last = certificatesList.CW() - 1;
                int index = 0;
                if (index <= last)
                {
                    last += 1;
                    do
                    {
                        revokedEntriesList.Add(CreateEntry(certificatesList.w(index)));
                        index += 1;
                    }
                    while (!(index == last));
                }
            }

            catch (ao)
            {
                throw;
            }
            catch (Exception exception)
            {
                EV.l(exception, "Operation failed");
            }
        }

        /// <summary>
        /// Same as q but for the good list. If both are run on the same certificates,
        /// HandleCertificateCheck reports them as revoked, because that list is searched first.
        /// </summary>
        public void m()
        {
            try
            {
                goodEntriesList.Clear();
                int last = certificatesList.CW() - 1;
                int index = 0;
                if (index <= last)
                {
                    last += 1;
                    do
                    {
                        goodEntriesList.Add(CreateEntry(certificatesList.w(index)));
                        index += 1;
                    }
                    while (!(index == last));
                }
            }

            catch (ao)
            {
                throw;
            }
            catch (Exception exception)
            {
                EV.l(exception, "Operation failed");
            }
        }

        /// <summary>
        /// Runs the same checks as Cy. It refills the signing storage itself, so it does not depend
        /// on the server having been started. Connection id 0 is what HandleCertificateCheck passes
        /// to the status event.
        /// </summary>
        public byte[] F(byte[] request, bool basicResponseOnly)
        {
            if (caCert == null)
                ap.LS(1048578, "No CA certificate provided");
            if (signingCert != null && !signingCert.sA().PrivateKeyExists)
                ap.LS(1048581, "The certificate does not have an associated private key");
            var reply = ap.CK();
            try
            {
                var ocspServer = new TElOCSPServer();
                try
                {
                    {
                        var withBlock = ocspServer;
                        withBlock.OnCertificateCheck += HandleCertificateCheck;
                        withBlock.ConnectionId = 0L;
                        signingCertStorage.Clear();
                        if (signingCert != null)
                            signingCertStorage.Add((TElX509Certificate)signingCert.sA(), true);
                        if (signingCertStorage.Count > 0)
                            withBlock.SigningCertStorage = signingCertStorage;
                        withBlock.ProduceBasicRespOnly = basicResponseOnly;
                        // A nonzero result is thrown as ao, which the catch below rethrows instead
                        // of passing to EV.l.
                        int result = withBlock.ProcessRequest(request, ref reply);
                        if (result != 0)
                            throw new ao(result, "Failed to create a response");
                    }
                }

                finally
                {
                    object serverObject = ocspServer;
                    ap.fQ(ref serverObject);
                    ocspServer = (TElOCSPServer)serverObject;
                }
            }

            catch (ao)
            {
                throw;
            }
            catch (Exception exception)
            {
                EV.l(exception, "Operation failed");
            }

            return reply;
        }

        public byte[] Y(long connectionId)
        {
            return this.s(connectionId, "");
        }

        public string t(long connectionId)
        {
            return this.q(connectionId, "");
        }

        /// <summary>
        /// Returns one shared Wo instance. Wo reports dBV as its type, and its X builds a new dBV
        /// from owner and context.
        /// </summary>
        public override aS.XY fS()
        {
            return Wo.Instance;
        }

        public class Wo : Nc.XF
        {
            internal static readonly Wo Instance = new Wo();

            public Wo()
            {
            }

            public override Type fu()
            {
                return typeof(dBV);
            }

            public override object X(object owner, object context)
            {
                return new dBV(owner, context);
            }

            public override void fX()
            {
                base.fX();
            }

            public override void fK()
            {
                base.fK();
            }
        }
    }
}
