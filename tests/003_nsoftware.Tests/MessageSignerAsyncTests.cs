using System.IO;
using System.Text;
using Org.BouncyCastle.Pkcs;
using Xunit;

namespace Tests003
{
    /// <summary>Remote (DC) signing through the MessageSigner engine (Core.SignerComponent): SignAsyncBegin makes a state with a
    /// PKCS #1 request signed with a pre-shared key, DCAuth's engine (Core.SigningService) answers it, SignAsyncEnd completes
    /// the CMS message, and the MessageVerifier engine finds it valid. SigningService.ProcessRequest stops at
    /// TElDCStandardServer.BeginProcess's refusing licence check and its X.509 sign handler begins with one, so the test takes
    /// the engine's steps after it with the first-commit base sign handler signing in its OnSignRequest event.</summary>
    public class MessageSignerAsyncTests
    {
        internal static Core.CertificateEntry Entry(Org.BouncyCastle.X509.X509Certificate cert, Org.BouncyCastle.Crypto.AsymmetricKeyParameter key)
        {
            byte[] der = cert.GetEncoded();
            var entry = new Core.CertificateEntry(der, 0, der.Length);
            if (key != null)
                entry.NativeCertificate.LoadKeyFromBuffer(PrivateKeyInfoFactory.CreatePrivateKeyInfo(key).ParsePrivateKey().GetEncoded());
            return entry;
        }

        // DCAuth's engine with the client's pre-shared key; the signing key is the server's.
        internal static string Answer(string request, SBPublicKeyCrypto.TElPublicKeyMaterial key)
        {
            var dc = new Core.SigningService(null, null);
            dc.SetPskKeyId("client1");
            dc.SetPskKeySecret("s3cret");
            dc.SetInputData(request);
            Assert.IsType<SBBaseClasses.EElLicenseError>(Assert.Throws<Core.SecureBlackboxErrorBase>(() => dc.ProcessRequest()).InnerException);

            var node = new SBDCEnc.TElDCNode();
            node.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(Core.AsyncStateReplyHelper.WrapAsyncStateCollection(request.Trim(), false))), 0, SBDCXMLEnc.__Global.DCXMLEncoding());
            var r = new SBDCServer.TElDCServerRequest(dc.FServer, node);
            r.BeginProcess();
            var h = new SBDCServer.TElDCSignOperationHandler();
            h.OnSignRequest += (object s, byte[] data, byte[] alg, Messaging.TSBDCRequestedCertificatesOption rc, SBRDN.TElRelativeDistinguishedName info,
                SBRDN.TElRelativeDistinguishedName inPars, SBRDN.TElRelativeDistinguishedName keys, SBRDN.TElRelativeDistinguishedName outPars, ref byte[] result) =>
            {
                var crypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto { KeyMaterial = key, InputIsHash = true, HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(alg) };
                int n = 0;
                crypto.SignDetached(data, 0, data.Length, ref result, 0, ref n);
                result = new byte[n];
                crypto.SignDetached(data, 0, data.Length, ref result, 0, ref n);
            };
            dc.FServer.ClearOperationHandlers();
            dc.FServer.AddOperationHandler(h);
            var response = new MemoryStream();
            dc.FServer.EndProcess(r, response, SBDCXMLEnc.__Global.DCXMLEncoding());
            dc.ReadResponse(response);
            return dc.GetOutputData();
        }

        [Fact]
        public void AsyncSignatureCompletedFromDCAuthReplyVerifies()
        {
            var (key, cert) = Pkcs7MessageTests.MakeCert(31);
            byte[] text = Encoding.ASCII.GetBytes("signed by a remote key");
            var signer = new Core.SignerComponent(null, new object());
            signer.SetSignerCertificate(Entry(cert, null));
            signer.SetHashAlgorithm("SHA256");
            signer.SetInputBytes(text);
            var settings = signer.GetAsyncSettings();
            settings.Title = "client1";
            settings.Url = "s3cret";
            settings.Notes = "doc-7";
            settings.Description = "note";
            string reply = Answer(signer.SignAsyncBegin(), Entry(cert, key.Private).NativeCertificate.KeyMaterial);

            signer.SignAsyncEnd(reply);
            Assert.Equal("note", signer.ExtractAsyncData(reply));
            byte[] der = signer.GetOutputBytes();
            var verifier = new Core.MessageVerifierComponent(null, new object());
            var v = verifier.FMessageVerifier;
            v.Reset();
            var msg = new SBPKCS7.TElPKCS7Message();
            Assert.Equal(0, msg.LoadFromBuffer(der));
            Assert.Equal(text, msg.SignedData.Content);
            v.FSignatureType = SBMessages.TSBMessageSignatureType.mstPublicKey;
            v.FCertificates.Add(msg.SignedData.Certificates[0], true);
            v.ExtractCertificateIDs(msg, false);
            var hashes = new SBLists.TElByteArrayList();
            hashes.Add(SBHashFunction.TElHashFunction.Hash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, text, 0, text.Length));
            Assert.Equal(0, v.VerifyAllSignatures(msg.SignedData, hashes));
            Assert.Equal(0, v.VerifyMessageDigests(msg, new MemoryStream(text), 0, text.Length));

            // The reply completes only the content it was asked for.
            signer.SetInputBytes(Encoding.ASCII.GetBytes("other content"));
            Assert.Equal(8205, Assert.Throws<Core.SecureBlackboxErrorBase>(() => signer.SignAsyncEnd(reply)).GetErrorCode());
        }
    }
}
