using System;
using System.Collections.Generic;
using Asn1Support;

namespace CertificateTools
{
    /// <summary>Hash names (as CryptoFacade takes them) to OIDs and back.</summary>
    internal static class OidUtil
    {
        private static readonly string[][] Hashes = {
            new[] { "SHA1", "1.3.14.3.2.26" }, new[] { "SHA256", "2.16.840.1.101.3.4.2.1" }, new[] { "SHA384", "2.16.840.1.101.3.4.2.2" },
            new[] { "SHA512", "2.16.840.1.101.3.4.2.3" }, new[] { "SHA224", "2.16.840.1.101.3.4.2.4" }, new[] { "MD5", "1.2.840.113549.2.5" }
        };
        public static string GetHashOid(string name)
        {
            string n = name.ToUpperInvariant().Replace("-", "");
            foreach (string[] h in Hashes) if (h[0].Equals(n)) return h[1];
            throw new NativeException(280, "Unsupported hash algorithm: " + name);
        }
        public static string GetHashName(string oid)
        {
            foreach (string[] h in Hashes) if (h[1].Equals(oid)) return h[0];
            throw new NativeException(280, "Unsupported hash algorithm: " + oid);
        }
    }

    /// <summary>Time element text as yyyyMMddHHmmss (UTCTime years 50–99 are 19xx).</summary>
    internal static class Asn1TimeText
    {
        public static string Of(int tag, byte[] content)
        {
            string s = System.Text.Encoding.ASCII.GetString(content).TrimEnd('Z');
            if (tag == 23) s = (int.Parse(s.Substring(0, 2)) >= 50 ? "19" : "20") + s;
            int dot = s.IndexOf('.');
            return dot > 0 ? s.Substring(0, dot) : s;
        }
    }

    /// <summary>CertID: hashAlgorithm, issuerNameHash, issuerKeyHash, serialNumber (content octets).</summary>
    internal partial class CertificateId : Asn1StringElement
    {
        public CertificateId() : base(48) { }
        public AlgorithmIdentifier2 HashAlgorithm = new AlgorithmIdentifier2 { ParameterBytes = new byte[] { 5, 0 } };
        public byte[] IssuerNameHash;
        public byte[] IssuerKeyHash;
        public byte[] SerialNumber;
        protected override byte[] GetContent()
        {
            return Asn1Der.Concat(new byte[][] { HashAlgorithm.Encode(), Asn1Der.Tlv(4, IssuerNameHash), Asn1Der.Tlv(4, IssuerKeyHash), Asn1Der.Tlv(2, SerialNumber) });
        }
        protected override void SetContent(byte[] value)
        {
            List<KeyValuePair<int, byte[][]>> c = Asn1Der.Children(value);
            if (c.Count != 4) throw new NativeException(280, "Invalid CertID.");
            HashAlgorithm = new AlgorithmIdentifier2();
            HashAlgorithm.Decode(c[0].Value[1]);
            IssuerNameHash = c[1].Value[0];
            IssuerKeyHash = c[2].Value[0];
            SerialNumber = c[3].Value[0];
        }
    }

    /// <summary>An extension of an OCSP request/response: Oid, Value (the extnValue octets), Critical.</summary>
    internal partial class ResponseExtension
    {
        public string Oid;
        public byte[] Value;
        public bool Critical;
        internal static List<ResponseExtension> ReadList(byte[] extensionsTlv)
        {
            List<ResponseExtension> list = new List<ResponseExtension>();
            ExtensionBuilder extensions = new ExtensionBuilder();
            extensions.Decode(extensionsTlv);
            for (int i = 0; i < extensions.GetCount(); i++)
            {
                ExtensionEntry e = (ExtensionEntry)extensions.GetItem(i);
                list.Add(new ResponseExtension { Oid = e.ExtensionId.Oid, Value = e.ExtensionValue.Data, Critical = e.Critical.Value });
            }
            return list;
        }
    }

    /// <summary>RevokedInfo: revocation time (_3XI, yyyyMMddHHmmss) and reason code (_BtE, -1 when absent).</summary>
    internal partial class OcspRevokedInfo
    {
        public string _3XI = "";
        public int _BtE = -1;
    }

    /// <summary>
    /// SingleResponse: CertId, status (_COh: 0 good, 1 revoked, 2 unknown; CertStatus as text), revocation
    /// (_FMB; RevocationInfo as text), thisUpdate/nextUpdate.
    /// </summary>
    internal partial class OcspSingleResponse
    {
        public CertificateId CertId = new CertificateId();
        public int _COh;
        public OcspRevokedInfo _FMB = new OcspRevokedInfo();
        public string ThisUpdate = "";
        public string NextUpdate = "";
        public string CertStatus { get { return _COh == 0 ? "good" : _COh == 1 ? "revoked" : "unknown"; } }
        public string RevocationInfo
        {
            get { return _COh != 1 ? "" : _FMB._3XI + (_FMB._BtE >= 0 ? "; reason " + _FMB._BtE : ""); }
        }
        internal void Read(byte[] content)
        {
            List<KeyValuePair<int, byte[][]>> c = Asn1Der.Children(content);
            if (c.Count < 3) throw new NativeException(280, "Invalid SingleResponse.");
            CertId.Decode(c[0].Value[1]);
            _COh = c[1].Key & 0x1F;
            if (_COh == 1)
            {
                List<KeyValuePair<int, byte[][]>> r = Asn1Der.Children(c[1].Value[0]);
                _FMB._3XI = Asn1TimeText.Of(r[0].Key, r[0].Value[0]);
                if (r.Count > 1 && r[1].Key == 160)
                    _FMB._BtE = (int)Asn1Der.IntegerValue(Asn1Der.Children(r[1].Value[0])[0].Value[0]);
            }
            ThisUpdate = Asn1TimeText.Of(c[2].Key, c[2].Value[0]);
            for (int i = 3; i < c.Count; i++)
                if (c[i].Key == 160) { KeyValuePair<int, byte[][]> t = Asn1Der.Children(c[i].Value[0])[0]; NextUpdate = Asn1TimeText.Of(t.Key, t.Value[0]); }
        }
    }

    /// <summary>ResponseData: responder (ResponderName or ResponderKeyHash), ProducedAt, Responses, Extensions.</summary>
    internal partial class OcspTbsResponseData
    {
        public DistinguishedNameElement ResponderName;
        public byte[] ResponderKeyHash;
        public string ProducedAt = "";
        public List<OcspSingleResponse> Responses = new List<OcspSingleResponse>();
        public List<ResponseExtension> Extensions = new List<ResponseExtension>();
    }

    /// <summary>
    /// BasicOCSPResponse: TbsResponseData (and its encoding TbsBytes), SignatureAlgorithm, Signature (without the
    /// unused-bits octet), Certificates.
    /// </summary>
    internal partial class ResponseData
    {
        public OcspTbsResponseData TbsResponseData = new OcspTbsResponseData();
        public byte[] TbsBytes;
        public AlgorithmIdentifier2 SignatureAlgorithm = new AlgorithmIdentifier2();
        public byte[] Signature;
        public List<CertificateInfo> Certificates;
        internal void Read(byte[] der)
        {
            List<KeyValuePair<int, byte[][]>> top = Asn1Der.Children(Asn1Der.Content(der));
            if (top.Count < 3) throw new NativeException(280, "Invalid BasicOCSPResponse.");
            TbsBytes = top[0].Value[1];
            ReadTbs(top[0].Value[0]);
            SignatureAlgorithm.Decode(top[1].Value[1]);
            Signature = Asn1Der.Slice(top[2].Value[0], 1, top[2].Value[0].Length - 1);
            if (top.Count > 3 && top[3].Key == 160)
            {
                Certificates = new List<CertificateInfo>();
                foreach (KeyValuePair<int, byte[][]> c in Asn1Der.Children(Asn1Der.Children(top[3].Value[0])[0].Value[0]))
                {
                    CertificateInfo info = new CertificateInfo();
                    info.Decode(c.Value[1]);
                    Certificates.Add(info);
                }
            }
        }
        private void ReadTbs(byte[] content)
        {
            // The response extensions ([1] after producedAt/responses) are told from the responder name ([1] first).
            List<KeyValuePair<int, byte[][]>> c = Asn1Der.Children(content);
            int i = 0;
            if (i < c.Count && c[i].Key == 160) i++;
            if (i < c.Count && c[i].Key == 161) { TbsResponseData.ResponderName = new DistinguishedNameElement(); TbsResponseData.ResponderName.Decode(c[i].Value[0]); i++; }
            else if (i < c.Count && c[i].Key == 162) { TbsResponseData.ResponderKeyHash = Asn1Der.Children(c[i].Value[0])[0].Value[0]; i++; }
            else throw new NativeException(280, "Invalid ResponseData: no responder id.");
            if (i >= c.Count || c[i].Key != 24) throw new NativeException(280, "Invalid ResponseData: no producedAt.");
            TbsResponseData.ProducedAt = Asn1TimeText.Of(24, c[i++].Value[0]);
            if (i >= c.Count || c[i].Key != 48) throw new NativeException(280, "Invalid ResponseData: no responses.");
            foreach (KeyValuePair<int, byte[][]> s in Asn1Der.Children(c[i++].Value[0]))
            {
                OcspSingleResponse single = new OcspSingleResponse();
                single.Read(s.Value[0]);
                TbsResponseData.Responses.Add(single);
            }
            if (i < c.Count && c[i].Key == 161) TbsResponseData.Extensions = ResponseExtension.ReadList(c[i].Value[0]);
        }
    }

    /// <summary>ResponseBytes: ResponseType (OID) and the basic response it carries.</summary>
    internal partial class OcspResponseBytes
    {
        public string ResponseType = "";
        public ResponseData BasicResponse;
    }

    /// <summary>OCSPResponse: Status (responseStatus), ResponseBytes (null when absent).</summary>
    internal partial class OcspResponse
    {
        public int Status;
        public OcspResponseBytes ResponseBytes;
        internal void Read(byte[] der)
        {
            List<KeyValuePair<int, byte[][]>> c = Asn1Der.Children(Asn1Der.Content(der));
            if (c.Count == 0 || c[0].Key != 10) throw new NativeException(280, "Invalid OCSP response.");
            Status = (int)Asn1Der.IntegerValue(c[0].Value[0]);
            ResponseBytes = null;
            if (c.Count > 1 && c[1].Key == 160)
            {
                List<KeyValuePair<int, byte[][]>> rb = Asn1Der.Children(Asn1Der.Children(c[1].Value[0])[0].Value[0]);
                ResponseBytes = new OcspResponseBytes { ResponseType = Asn1Der.OidString(rb[0].Value[0]) };
                if (ResponseBytes.ResponseType.Equals("1.3.6.1.5.5.7.48.1.1"))
                {
                    ResponseBytes.BasicResponse = new ResponseData();
                    ResponseBytes.BasicResponse.Read(rb[1].Value[0]);
                }
            }
        }
        public string GetStatusText()
        {
            switch (Status)
            {
                case 0: return "Successful";
                case 1: return "Malformed request";
                case 2: return "Internal error";
                case 3: return "Try later";
                case 5: return "Signature required";
                case 6: return "Unauthorized";
                default: return "Unknown OCSP response status: " + Status;
            }
        }
    }

    /// <summary>
    /// A CRL (DER or PEM) as the chain check reads it: _TDE signature (without the unused-bits octet), _jBA the
    /// signed TBSCertList bytes, _tJi its algorithm, _jbf revoked serials (INTEGER content) and _kNi their
    /// revocation dates (yyyyMMddHHmmss).
    /// </summary>
    internal partial class CrlResponse
    {
        public byte[] _TDE;
        public byte[] _jBA;
        public AlgorithmIdentifier2 _tJi = new AlgorithmIdentifier2();
        public ObjectList _jbf = new ObjectList();
        public ObjectList _kNi = new ObjectList();
        public void _O1b(byte[] data)
        {
            if (data.Length > 0 && data[0] != 48)
            {
                byte[] pem = StringUtil.DecodePem(data, "X509 CRL");
                if (pem != null && pem.Length > 0) data = pem;
            }
            List<KeyValuePair<int, byte[][]>> top = Asn1Der.Children(Asn1Der.Content(data));
            if (top.Count != 3) throw new NativeException(280, "Invalid CRL.");
            _jBA = top[0].Value[1];
            _tJi.Decode(top[1].Value[1]);
            _TDE = Asn1Der.Slice(top[2].Value[0], 1, top[2].Value[0].Length - 1);
            _jbf.Clear();
            _kNi.Clear();
            List<KeyValuePair<int, byte[][]>> tbs = Asn1Der.Children(top[0].Value[0]);
            int i = tbs.Count > 0 && tbs[0].Key == 2 ? 1 : 0;
            i += 3; // signature, issuer, thisUpdate
            if (i < tbs.Count && (tbs[i].Key == 23 || tbs[i].Key == 24)) i++;
            if (i < tbs.Count && tbs[i].Key == 48)
            {
                foreach (KeyValuePair<int, byte[][]> entry in Asn1Der.Children(tbs[i].Value[0]))
                {
                    List<KeyValuePair<int, byte[][]>> e = Asn1Der.Children(entry.Value[0]);
                    _jbf.Add(e[0].Value[0]);
                    _kNi.Add(Asn1TimeText.Of(e[1].Key, e[1].Value[0]));
                }
            }
        }
    }
}
