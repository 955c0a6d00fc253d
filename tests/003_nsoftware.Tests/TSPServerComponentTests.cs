using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using nsoftware.SecureBlackbox;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;
using Xunit;

namespace Tests003
{
    /// <summary>TSPServer's engine Core.TimestampServer (made as the component makes it, the component its event sink) on
    /// 127.0.0.1: timestamp queries POSTed to its service path. Each query goes to a TElFileTSPServer whose request handling
    /// begins with the refusing licence check; behind it, the engine's CreateResponse signs the reply and BouncyCastle checks
    /// the token.</summary>
    public class TSPServerComponentTests
    {
        static string Post(int port, string path, string contentType, byte[] body)
        {
            using (var client = new TcpClient("127.0.0.1", port))
            {
                client.ReceiveTimeout = 10000;
                NetworkStream stream = client.GetStream();
                byte[] head = Encoding.ASCII.GetBytes("POST " + path + " HTTP/1.1\r\nHost: x\r\nContent-Type: " + contentType +
                    "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
                var answer = new MemoryStream();
                try { stream.CopyTo(answer); } catch (IOException) { }
                return Encoding.ASCII.GetString(answer.ToArray());
            }
        }

        [Fact]
        public void PostedQueryIsRefusedAtTheLicenceAndTheEngineSignsTheReply()
        {
            var kpg = new RsaKeyPairGenerator();
            kpg.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            AsymmetricCipherKeyPair key = kpg.GenerateKeyPair();
            var g = new X509V3CertificateGenerator();
            g.SetSerialNumber(BigInteger.ValueOf(11));
            g.SetIssuerDN(new X509Name("CN=Engine TSA"));
            g.SetSubjectDN(new X509Name("CN=Engine TSA"));
            g.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            g.SetNotAfter(DateTime.UtcNow.AddDays(1));
            g.SetPublicKey(key.Public);
            g.AddExtension(X509Extensions.ExtendedKeyUsage, true, new ExtendedKeyUsage(KeyPurposeID.id_kp_timeStamping));
            X509Certificate cert = g.Generate(new Asn1SignatureFactory("SHA256WithRSA", key.Private));
            var entry = new Core.CertificateEntry(cert.GetEncoded(), 0, cert.GetEncoded().Length);
            entry.NativeCertificate.LoadKeyFromBuffer(PrivateKeyInfoFactory.CreatePrivateKeyInfo(key.Private).ParsePrivateKey().GetEncoded());

            var component = new TSPServer();
            var engine = new Core.TimestampServer(component, new object());
            string seenAlgorithm = null, error = null;
            component.OnTimestampRequest += (s, e) => seenAlgorithm = e.HashAlgorithm;
            component.OnError += (s, e) => error = e.Description;
            engine.SetSigningCertificate(entry);
            engine.SetDefaultPolicy("1.2.3.4");
            engine.SetServiceUrl("/tsa");
            engine.SetTsaName("CN=Engine TSA");
            engine.SetHost("127.0.0.1");
            engine.SetPort(0);
            engine.Start();
            int port = engine.GetBoundPort();

            byte[] digest = TspClientTests.Sha256("stamped over HTTP");
            var generator = new TimeStampRequestGenerator();
            generator.SetCertReq(true);
            TimeStampRequest query = generator.Generate(TspAlgorithms.Sha256, digest, BigInteger.ValueOf(77));
            // Error paths: a body that is not a timestamp query is 415, another path 405.
            Assert.StartsWith("HTTP/1.1 415 ", Post(port, "/tsa", "text/plain", query.GetEncoded()));
            Assert.StartsWith("HTTP/1.1 405 ", Post(port, "/other", "application/timestamp-query", query.GetEncoded()));
            // The query itself: the licence refusal ends the connection unanswered and reaches the component's Error event.
            Assert.Equal("", Post(port, "/tsa", "application/timestamp-query", query.GetEncoded()));
            Assert.Contains("licence", error);
            engine.Stop();

            // Behind the check: the query's imprint, nonce and certReq as ProcessRequest keeps them, then the engine's reply.
            var server = new SBTSPServer.TElFileTSPServer();
            server.Certificates = engine.FNativeCertificates;
            server.DefaultPolicy = SBStrUtils.__Global.StrToOID("1.2.3.4");
            server.FMessageImprint = Org.BouncyCastle.Asn1.Tsp.TimeStampReq.GetInstance(query.GetEncoded()).MessageImprint.GetEncoded();
            server.TSPInfo.FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
            server.TSPInfo.Nonce = query.Nonce.ToByteArrayUnsigned();
            server.FIncludeNonce = server.FCertReq = true;
            var reply = new TimeStampResponse(new BinaryReader(engine.CreateResponse(1, server, 0, 0, false)).ReadBytes(100000));
            reply.Validate(query);
            reply.TimeStampToken.Validate(cert);
            Assert.Equal(digest, reply.TimeStampToken.TimeStampInfo.GetMessageImprintDigest());
            Assert.Equal("1.2.3.4", reply.TimeStampToken.TimeStampInfo.Policy);
            Assert.Equal("SHA256", seenAlgorithm);
        }
    }
}
