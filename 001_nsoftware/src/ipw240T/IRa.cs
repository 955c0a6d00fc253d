/*
 * Builds a DER TimeStampReq as in RFC 3161, sends it through the transport that subclasses supply
 * in b, and parses the reply into timeStampToken. E drives the sequence: clear the old token,
 * build the request, post it, then parse. The request carries either the caller's signingSerial
 * bytes or a hash of hashValue as the message imprint. It also carries an optional policy and
 * nonce and a flag asking for certificates.
 */
using nsoftware.IPWorks;
using System;
using System.Threading.Tasks;

namespace ipw240T {


    internal abstract class IRa {

        private string serverUrl = "http://time.certum.pl/";

        private string hashAlgorithm = "sha256";

        private byte[] hashValue = null;

        /// <summary>
        /// When non-empty, these bytes become the message imprint unchanged and hashValue is
        /// ignored.
        /// </summary>
        private byte[] signingSerial = null;

        private string requestPolicy = "";

        /// <summary>
        /// Zero means no nonce is written into the request.
        /// </summary>
        private long requestNonce = 0;

        private bool requestIncludesCertificates = true;

        private IwN timeStampToken = null;

        protected IRa() {
        }

        /// <summary>
        /// PKIStatus values from the time-stamp reply; parseResponse rejects only on REJECTION or a
        /// missing token.
        /// </summary>
        private static readonly int TSP_STATUS_GRANTED_WITH_MODS = 1;
        private static readonly int TSP_STATUS_GRANTED = 0;
        private static readonly int TSP_STATUS_REJECTION = 2;
        private static readonly int TSP_STATUS_WAITING = 3;
        private static readonly int TSP_STATUS_REVOCATION_WARNING = 4;
        private static readonly int TSP_STATUS_REVOCATION_NOTIFICATION = 5;

        private static readonly string HTTP_CONTENT_TYPE_TIMESTAMP_QUERY = "application/timestamp-query";

        private static readonly string HTTP_CONTENT_TYPE_TIMESTAMP_REPLY = "application/timestamp-reply";

        /// <summary>
        /// Hashes hashValue with hashAlgorithm. IKZ errors pass through unchanged and any other
        /// exception is wrapped as IKZ code 0.
        /// </summary>
        private byte[] buildMessageImprint() {
            if (hashValue == null) throw new IKZ(202, "Input data can not be empty.");

            try {
                vX hash = new vX();
                hash.y(hashAlgorithm);
                hash.J(hashValue, true);
                return hash.p();
            } catch (IKZ e) {
                throw e;
            } catch (Exception e) {
                throw new IKZ(0, "Failed to calculate hash value: " + IKZ.N(e));
            }
        }

        /// <summary>
        /// Fields are written in the order the DER SEQUENCE requires: version, messageImprint
        /// (algorithm then digest), optional policy, optional nonce, certReq.
        /// </summary>
        private byte[] buildRequest() {
            ss request = new ss();
            request.iO(); // TimeStampReq (start)
            request.V(1); // version - v1
            request.iO(); // MessageImprint (start)
            request.iO(); // HashAlgorithm (start)
            request.z(IFq.i(hashAlgorithm));
            request.iE(); // HashAlgorithm (end)
            if (signingSerial != null && signingSerial.Length > 0) {
                request.C(signingSerial);
            } else {
                request.C(buildMessageImprint());
            }
            request.iE(); // MessageImprint (end)
            // Policy is omitted when IKq.CV reports it as empty, and the nonce is omitted when it
            // is zero.
            if (!IKq.CV(requestPolicy)) {
                request.z(requestPolicy);
            }
            if (requestNonce != 0) {
                request.K(requestNonce);
            }
            request.A(requestIncludesCertificates);
            request.iE(); // TimeStampReq (end)
            return request.iP();
        }

        /// <summary>
        /// Subclasses post data to url with the given content type and return the raw reply body.
        /// </summary>
        public abstract Task<byte[]> b(string url, string contentType, byte[] data);

        private void parseResponse(byte[] response) {
            timeStampToken = new IwN();
            timeStampToken.n(response, 0);
            int status = timeStampToken.a.w.I;
            // A missing token counts as failure even when the status is GRANTED or
            // GRANTED_WITH_MODS.
            if (status == TSP_STATUS_REJECTION || timeStampToken.d == null) {
                string msg = "Time-Stamp token is not available. Status code: " + status + ".";
                if (timeStampToken.a.o != null) {
                    msg += " Status message: " + timeStampToken.a.o;
                }
                throw new IKZ(msg);
            }
            timeStampToken.d.dcs =
                             timeStampToken.d.b(response);
        }

        public async Task E() {
            // Cleared first so that a failed send or parse leaves no token from an earlier call.
            timeStampToken = null;
            byte[] response0 = await b(serverUrl, HTTP_CONTENT_TYPE_TIMESTAMP_QUERY, buildRequest());
            byte[] response = response0;
            parseResponse(response);
        }
    }
}
