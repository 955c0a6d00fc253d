/*
 * Computes an XML signature value. E canonicalizes the SignedInfo element at the given XPath with
 * the requested method and picks a signer from the signature method name. It then signs the bytes
 * of the canonical text with the certificate or the HMAC key and stores the converted result in
 * signatureValue.
 */
namespace ipc220B {
    internal sealed class QHo : QUz {
        public void E(string xpath, string canonicalizationMethod, bool includeComments, bool exclusive, string signatureMethod, jGH cert, jEY hmacKey, jEW signatureValue) {
            jEW signedInfo = new jEW();
            QUE rsa = new QUE(null, new object());
            QiA dsa = new QiA(null, new object());
            QiY hmac = new QiY(null, new object());
            QHT canonicalizer = new QHT();
            int algorithmKind = -1;
            W("Starting to calculate signature value.");
            W(QQ("Signature method: {0}", signatureMethod));
            canonicalizer.Y(Q());
            canonicalizer.W(canonicalizationMethod, "SignedInfo", includeComments, exclusive, "");
            canonicalizer.Q(xpath, true);
            signedInfo.W(canonicalizer.L());
            // Only RSA-SHA256, RSA-SHA1, DSA-SHA1 and HMAC-SHA1 are accepted, and anything else
            // fails with error 602 before any signing happens. The two RSA variants differ only in
            // the value passed to rsa.p.
            if (QUz.V(signatureMethod, "RSA-SHA256")) {
                rsa.p(2);
                algorithmKind = 0;
            } else if (QUz.V(signatureMethod, "RSA-SHA1")) {
                rsa.p(0);
                algorithmKind = 0;
            } else if (QUz.V(signatureMethod, "DSA-SHA1")) {
                dsa.p(0);
                algorithmKind = 1;
            } else if (QUz.V(signatureMethod, "HMAC-SHA1")) {
                algorithmKind = 2;
            } else {
                throw new jAv(602, QQ("Signature algorithm '{0}' is not supported.", signatureMethod));
            }
            byte[] data = jAU.vA(signedInfo.Q());
            if (algorithmKind == 0) {
                rsa.OG(cert);
                rsa.I(data);
                rsa.QD();
                signatureValue.W(jAU.ou(jAU.Q(rsa.r(), false)));
            } else if (algorithmKind == 1) {
                dsa.r(cert);
                dsa.M(data);
                dsa.p();
                signatureValue.W(jAU.ou(jAU.Q(dsa.r(), false)));
            } else if (algorithmKind == 2) {
                hmac.L(false);
                hmac.N(11);
                hmac.Q(data);
                // HMAC needs a non-empty key. An empty key fails with error 602 after the data has
                // been set but before e is called.
                if (hmacKey.U() > 0) {
                    hmac.B(hmacKey.p());
                } else {
                    throw new jAv(602, "HMAC key is not set.");
                }
                hmac.e();
                signatureValue.W(jAU.ou(jAU.Q(hmac.p(), false)));
            }
            W(QQ("Signature value: {0}", signatureValue.Q()));
        }
    }
}
