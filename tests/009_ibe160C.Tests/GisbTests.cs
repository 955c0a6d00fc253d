using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ibe160C;
using Org.BouncyCastle.Bcpg;
using Org.BouncyCastle.Bcpg.OpenPgp;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Xunit;

// Drives Gisbsender's engine GisbSenderEngine and Gisbreceiver's engine GisbReceiverEngine (what the components create) with
// the PGP parameters the components pass on: the sender posts to an HTTP peer on 127.0.0.1 that
// hands the request to the receiver engine and answers with the receiver's receipt. Each side
// has a GnuPG-style home directory (secring.gpg with its own key, pubring.gpg with both).
public class GisbTests : IDisposable {
    private readonly System.Collections.Generic.List<string> homes = new System.Collections.Generic.List<string>();

    public void Dispose() { homes.ForEach(d => Directory.Delete(d, true)); }

    private static readonly byte[] Edi = Encoding.ASCII.GetBytes("ISA*00*GISB~GS*IN~ST*810*0001~SE*2*0001~GE*1*1~IEA*1*1~");

    private static PgpKeyRingGenerator Keys(string user) {
        var rsa = new RsaKeyPairGenerator();
        rsa.Init(new RsaKeyGenerationParameters(BigInteger.ValueOf(65537), new Org.BouncyCastle.Security.SecureRandom(), 1024, 12));
        var pair = new PgpKeyPair(PublicKeyAlgorithmTag.RsaGeneral, rsa.GenerateKeyPair(), DateTime.UtcNow);
        return new PgpKeyRingGenerator(PgpSignature.PositiveCertification, pair, user, SymmetricKeyAlgorithmTag.Aes128, "pw".ToCharArray(), true, null, null, new Org.BouncyCastle.Security.SecureRandom());
    }

    private string Home(PgpKeyRingGenerator own, PgpKeyRingGenerator other) {
        string dir = Path.Combine(Path.GetTempPath(), "gisb" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        homes.Add(dir);
        File.WriteAllBytes(Path.Combine(dir, "secring.gpg"), own.GenerateSecretKeyRing().GetEncoded());
        File.WriteAllBytes(Path.Combine(dir, "pubring.gpg"), own.GeneratePublicKeyRing().GetEncoded().Concat(other.GeneratePublicKeyRing().GetEncoded()).ToArray());
        return dir;
    }

    // Serves one POST: the receiver engine reads it (To: parse, unwrap, receipt) and its receipt is the answer.
    private static (int, Task<EdiEngineException>) Peer(GisbReceiverEngine receiver) {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var peer = Task.Run(() => {
            using (var c = listener.AcceptTcpClient()) {
                c.ReceiveTimeout = 10000;
                var s = c.GetStream();
                var head = new StringBuilder();
                while (!head.ToString().EndsWith("\r\n\r\n")) head.Append((char)s.ReadByte());
                string headers = head.ToString().Substring(head.ToString().IndexOf("\r\n") + 2);
                int length = int.Parse(headers.Split('\n').First(l => l.StartsWith("Content-Length:")).Substring(15).Trim());
                var body = new byte[length];
                for (int read = 0; read < length;) read += s.Read(body, read, length - read);
                receiver.SetRequestHeaders(headers);
                receiver.SetRequestB(body);
                EdiEngineException error = null;
                try { receiver.ProcessRequest(); } catch (EdiEngineException e) { error = e; }
                byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\n" + receiver.GetResponseHeaders().TrimEnd('\r', '\n') + "\r\nContent-Length: " + receiver.GetResponseB().Length + "\r\n\r\n").Concat(receiver.GetResponseB()).ToArray();
                s.Write(answer, 0, answer.Length);
                listener.Stop();
                return error;
            }
        });
        return (((IPEndPoint)listener.LocalEndpoint).Port, peer);
    }

    private (GisbSenderEngine, GisbReceiverEngine) Engines(bool encrypt) {
        PgpKeyRingGenerator a = Keys("Sender <a@partnera.test>"), b = Keys("Receiver <b@partnerb.test>");
        var sender = new GisbSenderEngine(null, new object());
        sender.SetDataFrom("PARTNERA");
        sender.SetDataTo("PARTNERB");
        sender.SetReceiptTo("http://127.0.0.1/receipts");
        sender.SetSignData(true);
        sender.SetEncryptData(encrypt);
        sender.GetGISBData().C("X12");
        sender.GetGISBData().v(Edi);
        foreach (var p in new[] { "homedir=" + Home(a, b), "userid=a@partnera", "passphrase=pw", "recipient-userid=b@partnerb" }) sender.SetPGPParam(p.Split('=')[0], p.Split('=')[1]);
        var receiver = new GisbReceiverEngine(null, new object());
        foreach (var p in new[] { "homedir=" + Home(b, a), "userid=b@partnerb", "passphrase=pw", "recipient-userid=a@partnera" }) receiver.SetPGPParam(p.Split('=')[0], p.Split('=')[1]);
        return (sender, receiver);
    }

    [Fact]
    public void SignedEncryptedPostIsReadAndItsSignedReceiptVerified() {
        var (sender, receiver) = Engines(true);
        receiver.A(true);
        receiver.j(true);
        var (port, peer) = Peer(receiver);
        sender.SetURL("http://127.0.0.1:" + port + "/gisb");
        sender.Post();
        Assert.Null(peer.Result);
        Assert.Equal(Edi, receiver.GetGISBData().K());
        Assert.Equal("PARTNERA", receiver.GetDataFrom());
        Assert.Equal("X12", receiver.GetGISBData().T());
        Assert.Equal("pgp-signature", receiver.GetReceiptSigningProtocol());
        Assert.Equal("ok", sender.GetRequestStatus());
        Assert.Equal(receiver.GetTransactionId(), sender.GetTransactionId());
        Assert.Contains("multipart/signed", sender.GetReplyHeaders());
    }

    [Fact]
    public void UnencryptedPostIsRefusedWhereEncryptionIsRequiredAndTheSenderSeesTheStatus() {
        var (sender, receiver) = Engines(false);
        receiver.A(true);
        var (port, peer) = Peer(receiver);
        sender.SetURL("http://127.0.0.1:" + port + "/gisb");
        var error = Assert.Throws<EdiEngineException>(() => sender.Post());
        Assert.Equal(666, peer.Result.U());
        Assert.Equal(662, error.U());
        Assert.Equal("EEDM602: File Not Encrypted.", sender.GetRequestStatus());
    }
}
