using System;
using System.Collections.Generic;
using System.Formats.Asn1;
using System.Numerics;
using System.Security.Cryptography.X509Certificates;

namespace nsoftware.SecureBlackbox {
    /// <summary>A certificate revocation list (DER or PEM).</summary>
    public partial class CRL {
        private readonly X500DistinguishedName issuer;
        private readonly Dictionary<BigInteger, DateTime> revoked = new Dictionary<BigInteger, DateTime>();
        private ReadOnlyMemory<byte> tbs;
        private string sigAlgorithm;
        private byte[] signature;

        internal CRL(byte[] bytes, string location) {
            bytes = Pem(bytes);
            Location = location;
            try {
                Core.DerReader.SplitSigned(bytes, out tbs, out sigAlgorithm, out signature);
                // TBSCertList ::= SEQUENCE { version INTEGER OPTIONAL, signature AlgorithmIdentifier,
                //   issuer Name, thisUpdate Time, nextUpdate Time OPTIONAL,
                //   revokedCertificates SEQUENCE OF SEQUENCE { userCertificate, revocationDate, ... } OPTIONAL, [0] extensions }
                var t = new AsnReader(tbs, AsnEncodingRules.DER).ReadSequence();
                if (t.PeekTag().HasSameClassAndValue(Asn1Tag.Integer)) {
                    t.ReadInteger();
                }
                t.ReadSequence();
                issuer = new X500DistinguishedName(t.ReadEncodedValue().ToArray());
                ThisUpdate = Core.DerReader.ReadTime(t);
                if (Core.DerReader.NextIsTime(t)) {
                    NextUpdate = Core.DerReader.ReadTime(t);
                }
                if (t.HasData && t.PeekTag().HasSameClassAndValue(Asn1Tag.Sequence)) {
                    var list = t.ReadSequence();
                    while (list.HasData) {
                        var entry = list.ReadSequence();
                        BigInteger serial = Core.DerReader.Serial(entry.ReadIntegerBytes().Span);
                        revoked[serial] = Core.DerReader.ReadTime(entry);
                    }
                }
            } catch (AsnContentException e) {
                throw new SecureBlackboxException(new Core.SecureBlackboxErrorBase(e, 0x200, "Malformed CRL: " + e.Message));
            }
        }

        private static byte[] Pem(byte[] data) {
            string text = System.Text.Encoding.ASCII.GetString(data);
            int start = text.IndexOf("-----BEGIN X509 CRL-----", StringComparison.Ordinal);
            if (start < 0) {
                return data;
            }
            start += "-----BEGIN X509 CRL-----".Length;
            int end = text.IndexOf("-----END X509 CRL-----", start, StringComparison.Ordinal);
            return Convert.FromBase64String(text.Substring(start, end - start));
        }

        /// <summary>The issuer's friendly name (common name, else the whole name).</summary>
        public string Issuer {
            get {
                foreach (string part in issuer.Decode(X500DistinguishedNameFlags.UseNewLines).Split('\n')) {
                    string p = part.Trim();
                    if (p.StartsWith("CN=", StringComparison.OrdinalIgnoreCase)) {
                        return p.Substring(3);
                    }
                }
                return issuer.Name;
            }
        }

        public string Location { get; private set; }

        internal DateTime ThisUpdate { get; private set; }

        internal DateTime NextUpdate { get; private set; }

        internal bool IsIssuedBy(X509Certificate2 ca) {
            return Core.DerReader.SameName(issuer, ca.SubjectName)
                && Core.DerReader.VerifySignature(ca, sigAlgorithm, tbs.ToArray(), signature);
        }

        internal bool Contains(X509Certificate2 cert, out DateTime revocationDate) {
            return revoked.TryGetValue(Core.DerReader.Serial(cert), out revocationDate);
        }
    }
}
