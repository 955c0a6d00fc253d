using System.IO;
using System.Text;
using Org.BouncyCastle.Security;
using SBDC;
using SBDCEnc;
using SBDCServer;
using Xunit;

namespace Tests003
{
    /// <summary>
    /// DCAuth's DC (remote signing) path: a signing request made by the DC request factory, signed with a pre-shared key,
    /// processed by the DC server (DCAuth's engine Core.SigningService holds one) behind TElDCStandardServer.BeginProcess's
    /// refusing licence check; the engine's own X.509 sign handler begins with the refusing licence check too.
    /// </summary>
    public class DCAuthTests
    {
        // The client side: SBDCDef's request factory (as the signer units call it for remote signing) with a pre-shared key
        // request signature by the first-commit TElDCClientPSKRequestSignatureHandler; the state saved as JSON (the reply is XML).
        private static byte[] Request(byte[] hash, string secret)
        {
            return Request(hash, new SBDCSec.TElDCClientPSKRequestSignatureHandler { KeyID = "client1", KeySecret = secret }, null);
        }

        // A null handler leaves the default PKCS #1 request signature, made with the certificate in the storage.
        private static byte[] Request(byte[] hash, SBDCSec.TElDCClientRequestSignatureHandler handler, SBCustomCertStorage.TElMemoryCertStorage certs)
        {
            var pars = new SBDCSec.TElDCParameters();
            pars.SecurityParameters.UseAuthenticatedRequests = true;
            pars.SecurityParameters.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
            pars.SecurityParameters.SignatureHandler = handler;
            pars.SecurityParameters.CertStorage = certs;
            string none = "";
            var state = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS1SignRequest("MainOperation", hash, SBConstants.__Global.SB_ALGORITHM_DGST_SHA256,
                new SBDCDef.TElDCX509SignParameters(), true, Encoding.ASCII.GetBytes("doc-42"), pars, ref none);
            var ms = new MemoryStream();
            state.SaveToStream(ms, SBDCJSONEnc.__Global.DCJSONEncoding());
            return ms.ToArray();
        }

        private static TElDCServerRequest Begin(TElDCStandardServer server, byte[] request)
        {
            var node = new TElDCNode();
            node.LoadFromStream(new MemoryStream(request), 0, SBDCJSONEnc.__Global.DCJSONEncoding());
            var r = new TElDCServerRequest(server, node);
            r.BeginProcess();
            return r;
        }

        [Fact]
        public void AuthenticatedRequestIsSignedAndSignatureVerifies()
        {
            var km = new SBPublicKeyCrypto.TElRSAKeyMaterial();
            km.Generate(1024);
            byte[] pub = null; int size = 0;
            km.SavePublic(ref pub, 0, ref size);
            pub = new byte[size];
            km.SavePublic(ref pub, 0, ref size);

            var server = new TElDCStandardServer();
            server.SecurityParameters.RequireSignature = true;
            server.AddRequestSignatureHandler(new TElDCServerPSKRequestSignatureHandler { KeyID = "client1", KeySecret = "s3cret" });
            var signer = new TElDCSignOperationHandler();
            signer.OnSignRequest += (object s, byte[] data, byte[] alg, Messaging.TSBDCRequestedCertificatesOption rc, SBRDN.TElRelativeDistinguishedName info,
                SBRDN.TElRelativeDistinguishedName inPars, SBRDN.TElRelativeDistinguishedName keys, SBRDN.TElRelativeDistinguishedName outPars, ref byte[] result) =>
            {
                var crypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto { KeyMaterial = km, InputIsHash = true, HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(alg) };
                int n = 0;
                crypto.SignDetached(data, 0, data.Length, ref result, 0, ref n);
                result = new byte[n];
                crypto.SignDetached(data, 0, data.Length, ref result, 0, ref n);
            };
            server.AddOperationHandler(signer);

            byte[] doc = Encoding.ASCII.GetBytes("document to sign remotely");
            byte[] hash = System.Security.Cryptography.SHA256.Create().ComputeHash(doc);
            var response = new MemoryStream();
            server.EndProcess(Begin(server, Request(hash, "s3cret")), response, SBDCXMLEnc.__Global.DCXMLEncoding());

            response.Position = 0;
            var state = new TElDCAsyncState();
            state.LoadFromStream(response, SBDCXMLEnc.__Global.DCXMLEncoding());
            var reply = (TElDCOperationResponseMessage)state.FindMessageByType(TElDCOperationResponseMessage.MetaClass.Instance);
            Assert.IsType<TElDCOperationRequestMessage>(reply.OriginalMessage);
            Assert.Equal("doc-42", Encoding.ASCII.GetString(SBDCDef.__Global.DefaultDCRequestFactory().ExtractAdditionalData(state)));
            var v = SignerUtilities.GetSigner("SHA256withRSA");
            v.Init(false, PublicKeyFactory.CreateKey(pub));
            v.BlockUpdate(doc, 0, doc.Length);
            Assert.True(v.VerifySignature(reply.OperationResult));
        }

        [Fact]
        public void EngineRejectsRequestSignedWithAnotherKey()
        {
            var engine = new Core.SigningService(null, null);
            engine.SetPskKeyId("client1");
            engine.SetPskKeySecret("s3cret");
            byte[] hash = new byte[32];
            var e = Assert.Throws<EElDCServerError>(() => Begin(engine.FServer, Request(hash, "guessed")));
            Assert.Equal("Invalid originator's signature", e.Message);
        }

        [Fact]
        public void EngineRejectsRequestSignedWithUntrustedCertificate()
        {
            var engine = new Core.SigningService(null, null);
            var certs = new SBCustomCertStorage.TElMemoryCertStorage(null);
            certs.Add(CAdESTests.Signer(true).NativeCertificate, true);
            var e = Assert.Throws<EElDCServerError>(() => Begin(engine.FServer, Request(new byte[32], null, certs)));
            Assert.Equal("Originator's certificate is not valid", e.Message);
        }
    }
}
