// Stands in for SecureBlackbox's OCSP client units (SBOCSPClient.TElOCSPClient, SBHTTPOCSPClient.TElHTTPOCSPClient),
// which 003 does not build yet (its SBHTTPSClient.TElHTTPSClient holds settings only; the request goes out over HttpClient): an RFC 6960 request over HTTP POST (BouncyCastle), for
// each certificate of CertStorage whose issuer is in it too; get_CertStatus gives 0 good, 1 revoked, 2 unknown.
// The response's signature is not checked here.
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.X509;

namespace SBOCSPClient
{
    public abstract class TElOCSPClient
    {
        protected readonly List<int> FCertStatus = new List<int>();
        public SBCustomCertStorage.TElMemoryCertStorage CertStorage { get; set; }
        public int get_CertStatus(int Index) => FCertStatus[Index];
        /// <summary>0 when a response came; ServerResult is the responder's status (0 successful).</summary>
        public abstract int PerformRequest(ref short ServerResult, ref byte[] Reply);
    }
}

namespace SBHTTPOCSPClient
{
    public class TElHTTPOCSPClient : SBOCSPClient.TElOCSPClient
    {
        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public SBHTTPSClient.TElHTTPSClient HTTPClient { get; set; }
        public string URL { get; set; }

        public override int PerformRequest(ref short ServerResult, ref byte[] Reply)
        {
            var parser = new X509CertificateParser();
            var certs = Enumerable.Range(0, CertStorage.Count).Select(i => parser.ReadCertificate(CertStorage[i].CertificateBinary)).ToList();
            var gen = new OcspReqGenerator();
            var ids = new List<CertificateID>();
            foreach (var cert in certs)
            {
                var issuer = certs.FirstOrDefault(c => !c.Equals(cert) && c.SubjectDN.Equivalent(cert.IssuerDN));
                if (issuer == null) continue;
                var id = new CertificateID(CertificateID.HashSha1, issuer, cert.SerialNumber);
                gen.AddRequest(id);
                ids.Add(id);
            }
            FCertStatus.Clear();
            var content = new ByteArrayContent(gen.Generate().GetEncoded());
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/ocsp-request");
            Reply = Http.PostAsync(URL, content).Result.EnsureSuccessStatusCode().Content.ReadAsByteArrayAsync().Result;
            var resp = new OcspResp(Reply);
            ServerResult = (short)resp.Status;
            if (resp.Status != OcspRespStatus.Successful) return 0;
            var single = ((BasicOcspResp)resp.GetResponseObject()).Responses;
            foreach (var id in ids)
            {
                var answer = single.FirstOrDefault(r => r.GetCertID().Equals(id));
                FCertStatus.Add(answer == null ? 2 : answer.GetCertStatus() == CertificateStatus.Good ? 0 : answer.GetCertStatus() is RevokedStatus ? 1 : 2);
            }
            return 0;
        }
    }
}
