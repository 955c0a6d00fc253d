using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using ibe160C;
using Xunit;

// Drives As2receiver's engine As2ReceiverEngine the way the component wires it (request headers and body, the
// partner's signer certificate, our certificate; ParseRequest, CreateMDNReceipt), and the receipt
// it makes back through As2sender's engine As2SenderEngine.
public class As2ReceiverTests {
    private static readonly byte[] Part = Encoding.ASCII.GetBytes("Content-Type: application/edi-x12\r\n\r\nISA*00*...~");

    private static X509Certificate2 SelfSigned(string name) {
        var rsa = new RSACryptoServiceProvider(2048);
        var builder = new Mono.Security.X509.X509CertificateBuilder(3);
        builder.SerialNumber = new byte[] { 5, 6, 7 };
        builder.IssuerName = builder.SubjectName = "CN=" + name;
        builder.NotBefore = DateTime.UtcNow.AddDays(-1);
        builder.NotAfter = DateTime.UtcNow.AddYears(1);
        builder.SubjectPublicKey = rsa;
        builder.Hash = "SHA256";
        var pfx = new Mono.Security.X509.PKCS12 { Password = "pw" };
        pfx.AddCertificate(new Mono.Security.X509.X509Certificate(builder.Sign(rsa)));
        pfx.AddPkcs8ShroudedKeyBag(rsa);
        var cert = new X509Certificate2(pfx.GetBytes(), "pw", X509KeyStorageFlags.Exportable);
        // Mono now and then (about 1 in 40) loads such a PKCS#12 without its key: make another then.
        return cert.HasPrivateKey ? cert : SelfSigned(name);
    }

    private static As2ReceiverEngine Receive(X509Certificate2 signer, X509Certificate2 partner, X509Certificate2 receiver) {
        var cms = new SignedCms(new ContentInfo(Part), true);
        cms.ComputeSignature(new CmsSigner(signer), true);
        string body = "--sig\r\n" + Encoding.ASCII.GetString(Part) + "\r\n--sig\r\nContent-Type: application/pkcs7-signature\r\nContent-Transfer-Encoding: base64\r\n\r\n" +
            Convert.ToBase64String(cms.Encode(), Base64FormattingOptions.InsertLineBreaks) + "\r\n--sig--\r\n";
        var engine = new As2ReceiverEngine(null, new object());
        engine.SetRequestHeadersString("AS2-From: PartnerA\r\nAS2-To: PartnerB\r\nAS2-Version: 1.2\r\nMessage-ID: <m1@partnera>\r\n" +
            "Content-Type: multipart/signed; protocol=\"application/pkcs7-signature\"; micalg=sha1; boundary=\"sig\"\r\nDisposition-Notification-To: a@partnera\r\n" +
            "Disposition-Notification-Options: signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha1\r\n");
        engine.SetRequestB(Encoding.ASCII.GetBytes(body));
        engine.SetSignerCert(new CertificateObject(partner.RawData));
        engine.SetCertificate(new CertificateObject(3, receiver.Export(X509ContentType.Pfx, "pw"), "pw", "*"));
        engine.ParseRequest();
        return engine;
    }

    private static As2SenderEngine ReceiptSender(X509Certificate2 receiver, X509Certificate2 receiptSigner) {
        X509Certificate2 partner = SelfSigned("PartnerA");
        As2ReceiverEngine engine = Receive(partner, partner, receiver);
        Assert.Equal("ISA*00*...~", Encoding.ASCII.GetString(engine.GetEDIData().K()));
        engine.CreateMDNReceipt("", "", "");
        var sender = new As2SenderEngine(null, new object());
        if (receiptSigner != null) sender.SetReceiptSignerCert(new CertificateObject(receiptSigner.RawData));
        sender.SetMDNReceipt(new Ilx(engine.GetMDNReceipt().A(), engine.GetMDNReceipt().w()));
        sender.SetOriginalContentMIC(Convert.ToBase64String(SHA1.Create().ComputeHash(Part)) + ", sha1");
        return sender;
    }

    [Fact]
    public void SignedMessageGetsASignedReceiptTheSenderVerifies() {
        X509Certificate2 receiver = SelfSigned("PartnerB");
        As2SenderEngine sender = ReceiptSender(receiver, receiver);
        sender.VerifyReceipt();
        Assert.Equal("CN=PartnerB", sender.GetReceiptSignerCert().pT());
    }

    [Fact]
    public void ReceiptSignedByAnUnconfiguredCertificateIsNotTrusted() {
        As2SenderEngine sender = ReceiptSender(SelfSigned("PartnerB"), null);
        var error = Assert.ThrowsAny<EdiEngineException>(() => sender.VerifyReceipt());
        Assert.Equal(532, error.U());
    }

    [Fact]
    public void GzipBodyWithACommentIsDecoded() {
        var packed = new System.IO.MemoryStream();
        using (var gz = new System.IO.Compression.GZipStream(packed, System.IO.Compression.CompressionMode.Compress))
            gz.Write(Part, 0, Part.Length);
        byte[] plain = packed.ToArray(), note = Encoding.ASCII.GetBytes("note\0");
        byte[] body = new byte[plain.Length + note.Length];
        Array.Copy(plain, body, 10);
        body[3] |= 0x10; // FCOMMENT: a zero-ended comment follows the 10-byte header
        Array.Copy(note, 0, body, 10, note.Length);
        Array.Copy(plain, 10, body, 10 + note.Length, plain.Length - 10);
        var message = new Ilx("Content-Type: application/edi-x12\r\nContent-Encoding: gzip\r\n", body);
        Assert.Equal(Encoding.ASCII.GetString(Part), Encoding.ASCII.GetString(message.w()));
    }

    [Fact]
    public void MessageSignedByAnotherKeyIsRefused() {
        var error = Assert.ThrowsAny<EdiEngineException>(() => Receive(SelfSigned("Mallory"), SelfSigned("PartnerA"), SelfSigned("PartnerB")));
        Assert.Equal(731, error.U());
    }
}
