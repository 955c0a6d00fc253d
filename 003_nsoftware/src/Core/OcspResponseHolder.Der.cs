using System;
using System.Collections.Generic;
using System.Formats.Asn1;
using System.IO;
using System.Numerics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Core {
    /// <summary>
    /// The OCSP response behind the public OCSPResponse: a DER-parsed OCSPResponse / BasicOCSPResponse
    /// (RFC 6960), with the members the public class calls and the lookups the validator needs.
    /// </summary>
    public partial class OcspResponseHolder : IDisposable {
        internal const int StatusGood = 0, StatusRevoked = 1, StatusUnknown = 2;

        internal sealed class SingleResponse {
            internal string HashOid;
            internal byte[] IssuerNameHash;
            internal byte[] IssuerKeyHash;
            internal BigInteger Serial;
            internal int Status;
            internal DateTime RevocationTime;
            internal DateTime ThisUpdate;
        }

        private byte[] bytes;
        private string location;
        private string signatureAlgorithmOverride = "";
        private int source;
        internal int ResponseStatus;
        internal X500DistinguishedName ResponderName;
        internal byte[] ResponderKeyHash;
        internal DateTime ProducedAt;
        internal readonly List<SingleResponse> Responses = new List<SingleResponse>();
        internal readonly List<X509Certificate2> Certificates = new List<X509Certificate2>();
        private byte[] tbsResponseData;
        private string sigAlgorithm = "";
        private byte[] signature;

        public OcspResponseHolder() {
        }

        public OcspResponseHolder(byte[] buffer, int startIndex, int count) {
            byte[] data = new byte[count];
            Buffer.BlockCopy(buffer, startIndex, data, 0, count);
            Load(data);
        }

        public OcspResponseHolder(string path) {
            Load(File.ReadAllBytes(path));
            location = path;
        }

        public OcspResponseHolder(Stream stream) {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            Load(ms.ToArray());
        }

        /// <summary>A response fetched from location (the validator's online check).</summary>
        internal OcspResponseHolder(byte[] data, string location, int source) {
            Load(data);
            this.location = location;
            this.source = source;
        }

        private void Load(byte[] data) {
            bytes = data;
            try {
                var resp = new AsnReader(data, AsnEncodingRules.DER).ReadSequence();
                ResponseStatus = (int)new BigInteger(resp.ReadEnumeratedBytes().ToArray());
                if (!resp.HasData) {
                    return;
                }
                var rb = resp.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0)).ReadSequence();
                if (rb.ReadObjectIdentifier() != DerReader.OidOcspBasic) {
                    throw new SecureBlackboxErrorBase(null, 0x300, "Unsupported OCSP response type");
                }
                var basic = new AsnReader(rb.ReadOctetString(), AsnEncodingRules.DER).ReadSequence();
                tbsResponseData = basic.ReadEncodedValue().ToArray();
                sigAlgorithm = basic.ReadSequence().ReadObjectIdentifier();
                signature = basic.ReadBitString(out _);
                if (basic.HasData) {
                    var certs = basic.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0)).ReadSequence();
                    while (certs.HasData) {
                        Certificates.Add(new X509Certificate2(certs.ReadEncodedValue().ToArray()));
                    }
                }
                ReadResponseData(new AsnReader(tbsResponseData, AsnEncodingRules.DER).ReadSequence());
            } catch (AsnContentException e) {
                throw new SecureBlackboxErrorBase(e, 0x300, "Malformed OCSP response: " + e.Message);
            }
        }

        private void ReadResponseData(AsnReader rd) {
            if (rd.PeekTag().HasSameClassAndValue(new Asn1Tag(TagClass.ContextSpecific, 0))) {
                rd.ReadEncodedValue();
            }
            Asn1Tag rid = rd.PeekTag();
            if (rid.HasSameClassAndValue(new Asn1Tag(TagClass.ContextSpecific, 1))) {
                ResponderName = new X500DistinguishedName(rd.ReadSequence(rid).ReadEncodedValue().ToArray());
            } else {
                ResponderKeyHash = rd.ReadSequence(rid).ReadOctetString();
            }
            ProducedAt = rd.ReadGeneralizedTime().UtcDateTime;
            var list = rd.ReadSequence();
            while (list.HasData) {
                var sr = list.ReadSequence();
                var id = sr.ReadSequence();
                var item = new SingleResponse();
                item.HashOid = id.ReadSequence().ReadObjectIdentifier();
                item.IssuerNameHash = id.ReadOctetString();
                item.IssuerKeyHash = id.ReadOctetString();
                item.Serial = DerReader.Serial(id.ReadIntegerBytes().Span);
                Asn1Tag st = sr.PeekTag();
                item.Status = st.TagValue;
                if (st.TagValue == StatusRevoked) {
                    item.RevocationTime = sr.ReadSequence(st).ReadGeneralizedTime().UtcDateTime;
                } else {
                    sr.ReadEncodedValue();
                }
                item.ThisUpdate = sr.ReadGeneralizedTime().UtcDateTime;
                Responses.Add(item);
            }
        }

        /// <summary>The single response about cert (issued by issuer), or null.</summary>
        internal SingleResponse Find(X509Certificate2 cert, X509Certificate2 issuer) {
            BigInteger serial = DerReader.Serial(cert);
            foreach (SingleResponse r in Responses) {
                if (r.Serial != serial) {
                    continue;
                }
                using (HashAlgorithm h = r.HashOid == "2.16.840.1.101.3.4.2.1" ? (HashAlgorithm)SHA256.Create() : SHA1.Create()) {
                    byte[] keyHash = h.ComputeHash(issuer.PublicKey.EncodedKeyValue.RawData);
                    if (keyHash.AsSpan().SequenceEqual(r.IssuerKeyHash)) {
                        return r;
                    }
                }
            }
            return null;
        }

        /// <summary>True when the response is signed by issuer itself, or by a responder certificate
        /// it carries that issuer signed.</summary>
        internal bool IsSignedFor(X509Certificate2 issuer) {
            if (signature == null) {
                return false;
            }
            if (DerReader.VerifySignature(issuer, sigAlgorithm, tbsResponseData, signature)) {
                return true;
            }
            foreach (X509Certificate2 responder in Certificates) {
                if (DerReader.IsSignedBy(responder, issuer) && DerReader.VerifySignature(responder, sigAlgorithm, tbsResponseData, signature)) {
                    return true;
                }
            }
            return false;
        }

        public byte[] GetBytes() {
            return bytes == null ? new byte[0] : (byte[])bytes.Clone();
        }

        public int GetResponseCount() {
            return Responses.Count;
        }

        public string GetIssuer() {
            if (ResponderName != null) {
                foreach (string part in ResponderName.Decode(X500DistinguishedNameFlags.UseNewLines).Split('\n')) {
                    if (part.Trim().StartsWith("CN=", StringComparison.OrdinalIgnoreCase)) {
                        return part.Trim().Substring(3);
                    }
                }
                return ResponderName.Name;
            }
            if (ResponderKeyHash != null && ResponderKeyHash.Length > 0) {
                return "SHA1KeyHash:" + BitConverter.ToString(ResponderKeyHash).Replace("-", "");
            }
            return "";
        }

        public string GetIssuerRdn() {
            return ResponderName != null ? ResponderName.Name : "";
        }

        public string GetProducedAt() {
            return DerReader.FormatDate(ProducedAt);
        }

        public void SetProducedAt(string value) {
            ProducedAt = DateTime.Parse(value);
        }

        public string GetSigAlgorithm() {
            if (!string.IsNullOrEmpty(signatureAlgorithmOverride)) {
                return signatureAlgorithmOverride;
            }
            return sigAlgorithm;
        }

        public void SetSigAlgorithm(string value) {
            signatureAlgorithmOverride = value;
        }

        public string GetLocation() {
            return location;
        }

        public int GetSource() {
            return source;
        }

        public object CloneObject() {
            var copy = bytes == null ? new OcspResponseHolder() : new OcspResponseHolder(bytes, location, source);
            copy.signatureAlgorithmOverride = signatureAlgorithmOverride;
            return copy;
        }

        public void Dispose() {
        }
    }
}
