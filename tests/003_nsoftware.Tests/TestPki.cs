using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Tests003
{
    /// <summary>
    /// A test CA with a good leaf, a revoked leaf and a leaf whose CRL/OCSP locations answer nothing;
    /// its CRL and OCSP responder are served on 127.0.0.1 where the leaves point.
    /// </summary>
    public sealed class TestPki : IDisposable
    {
        public readonly string Root, Leaf, RevokedLeaf, UnreachableLeaf;
        private readonly string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pki003-" + Guid.NewGuid().ToString("N"));
        private readonly AsymmetricCipherKeyPair caKey;
        private readonly X509Certificate caCert;
        private readonly BigInteger revokedSerial = BigInteger.ValueOf(3);
        private readonly HttpListener listener = new HttpListener();
        private readonly string baseUrl;

        public TestPki()
        {
            var gen = new RsaKeyPairGenerator();
            gen.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            caKey = gen.GenerateKeyPair();
            int port = FreePort();
            baseUrl = "http://127.0.0.1:" + port + "/";
            System.IO.Directory.CreateDirectory(dir);
            caCert = Issue(new X509Name("CN=Test Root CA"), caKey.Public, 1, true, null);
            Root = Save("root.cer", caCert);
            Leaf = Save("leaf.cer", Issue(new X509Name("CN=Leaf"), gen.GenerateKeyPair().Public, 2, false, baseUrl));
            RevokedLeaf = Save("revoked.cer", Issue(new X509Name("CN=Revoked Leaf"), gen.GenerateKeyPair().Public, 3, false, baseUrl));
            UnreachableLeaf = Save("unreachable.cer", Issue(new X509Name("CN=Unreachable Leaf"), gen.GenerateKeyPair().Public, 4, false, "http://127.0.0.1:" + FreePort() + "/"));
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private string Save(string name, X509Certificate cert)
        {
            string path = System.IO.Path.Combine(dir, name);
            System.IO.File.WriteAllBytes(path, cert.GetEncoded());
            return path;
        }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private X509Certificate Issue(X509Name subject, AsymmetricKeyParameter key, long serial, bool ca, string url)
        {
            var g = new X509V3CertificateGenerator();
            g.SetSerialNumber(BigInteger.ValueOf(serial));
            g.SetIssuerDN(new X509Name("CN=Test Root CA"));
            g.SetSubjectDN(subject);
            g.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            g.SetNotAfter(DateTime.UtcNow.AddDays(30));
            g.SetPublicKey(key);
            g.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(ca));
            if (url != null)
            {
                var crlName = new GeneralNames(new GeneralName(GeneralName.UniformResourceIdentifier, url + "ca.crl"));
                g.AddExtension(X509Extensions.CrlDistributionPoints, false,
                    new CrlDistPoint(new[] { new DistributionPoint(new DistributionPointName(crlName), null, null) }));
                g.AddExtension(X509Extensions.AuthorityInfoAccess, false,
                    new AuthorityInformationAccess(new AccessDescription(AccessDescription.IdADOcsp, new GeneralName(GeneralName.UniformResourceIdentifier, url + "ocsp"))));
            }
            return g.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey.Private));
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (HttpListenerException) { return; } catch (ObjectDisposedException) { return; }
                byte[] body = ctx.Request.Url.AbsolutePath.EndsWith("/ca.crl") ? Crl() : Ocsp(ctx.Request.InputStream);
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        private byte[] Crl()
        {
            var g = new X509V2CrlGenerator();
            g.SetIssuerDN(caCert.SubjectDN);
            g.SetThisUpdate(DateTime.UtcNow.AddMinutes(-5));
            g.SetNextUpdate(DateTime.UtcNow.AddDays(1));
            g.AddCrlEntry(revokedSerial, DateTime.UtcNow.AddMinutes(-10), CrlReason.KeyCompromise);
            return g.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey.Private)).GetEncoded();
        }

        private byte[] Ocsp(System.IO.Stream request)
        {
            var req = new OcspReq(request);
            var g = new BasicOcspRespGenerator(new RespID(caCert.SubjectDN));
            foreach (Req r in req.GetRequestList())
            {
                CertificateID id = r.GetCertID();
                g.AddResponse(id, id.SerialNumber.Equals(revokedSerial)
                    ? new RevokedStatus(DateTime.UtcNow.AddMinutes(-10), CrlReason.KeyCompromise) : CertificateStatus.Good);
            }
            BasicOcspResp basic = g.Generate(new Asn1SignatureFactory("SHA256WithRSA", caKey.Private), null, DateTime.UtcNow);
            return new OCSPRespGenerator().Generate(OCSPRespGenerator.Successful, basic).GetEncoded();
        }

        public void Dispose()
        {
            listener.Close();
            System.IO.Directory.Delete(dir, true);
        }
    }
}
