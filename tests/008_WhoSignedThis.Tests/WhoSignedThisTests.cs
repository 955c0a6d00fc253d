using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using ibe160C;
using nsoftware.InEDI;
using Xunit;

// Behind the licence check: drives As2sender's engine As2SenderEngine the way Program.cs uses the component
// (MDNReceipt from the first *.mdn file, OriginalContentMIC, AcceptAnySignerCert, VerifyReceipt,
// then ReceiptSignerCert and AS2To).
public class WhoSignedThisTests {
    private const string Report =
        "Content-Type: multipart/report; report-type=disposition-notification; boundary=\"rep\"\r\n\r\n" +
        "--rep\r\nContent-Type: text/plain\r\n\r\nThe message was received.\r\n" +
        "--rep\r\nContent-Type: message/disposition-notification\r\n\r\n" +
        "Original-Recipient: rfc822; PartnerB\r\nFinal-Recipient: rfc822; PartnerB\r\nOriginal-Message-ID: <m1@partnera>\r\n" +
        "Disposition: automatic-action/MDN-sent-automatically; processed\r\nReceived-Content-MIC: 7v7F++Fq0fG8UqDyZ4bxHUXm3q4=, sha1\r\n" +
        "--rep--\r\n";
    private const string Parties = "AS2-From: PartnerB\r\nAS2-To: PartnerA\r\nMessage-ID: <mdn1@partnerb>\r\n";

    private static X509Certificate2 SelfSigned() {
        var rsa = new RSACryptoServiceProvider(2048);
        var builder = new Mono.Security.X509.X509CertificateBuilder(3);
        builder.SerialNumber = new byte[] { 1, 2, 3, 4 };
        builder.IssuerName = builder.SubjectName = "CN=PartnerB";
        builder.NotBefore = DateTime.UtcNow.AddDays(-1);
        builder.NotAfter = DateTime.UtcNow.AddYears(1);
        builder.SubjectPublicKey = rsa;
        builder.Hash = "SHA256";
        var pfx = new Mono.Security.X509.PKCS12 { Password = "pw" };
        pfx.AddCertificate(new Mono.Security.X509.X509Certificate(builder.Sign(rsa)));
        pfx.AddPkcs8ShroudedKeyBag(rsa);
        var cert = new X509Certificate2(pfx.GetBytes(), "pw", X509KeyStorageFlags.Exportable);
        return cert.HasPrivateKey ? cert : SelfSigned(); // Mono now and then loads the PKCS#12 without its key
    }

    private static string Folder(string name, byte[] mdn) {
        string dir = Path.Combine(Path.GetTempPath(), "who-signed-" + name + "-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        if (mdn != null) File.WriteAllBytes(Path.Combine(dir, "receipt.mdn"), mdn);
        return dir;
    }

    // Program.cs: new MDNReceipt("", File.ReadAllBytes(first *.mdn)), OriginalContentMIC, Config, VerifyReceipt.
    private static As2SenderEngine Verify(string dir, out EdiEngineException error) {
        var engine = new As2SenderEngine(null, new object());
        string[] files = Directory.GetFiles(dir, "*.mdn");
        if (files.Length > 0) engine.SetMDNReceipt(new MDNReceipt("", File.ReadAllBytes(files[0])).Unwrap());
        engine.SetOriginalContentMIC("whatever, sha1");
        ((um)engine).Config("AcceptAnySignerCert=true");
        error = Record.Exception(() => engine.VerifyReceipt()) as EdiEngineException;
        return engine;
    }

    private static string Signed(X509Certificate2 cert, string report) {
        byte[] signed = Encoding.ASCII.GetBytes(Report);
        var cms = new SignedCms(new ContentInfo(signed), true);
        cms.ComputeSignature(new CmsSigner(cert), true);
        return Parties + "Content-Type: multipart/signed; protocol=\"application/pkcs7-signature\"; micalg=sha1; boundary=\"sig\"\r\n\r\n" +
            "--sig\r\n" + report + "\r\n--sig\r\nContent-Type: application/pkcs7-signature; name=smime.p7s\r\nContent-Transfer-Encoding: base64\r\n\r\n" +
            Convert.ToBase64String(cms.Encode(), Base64FormattingOptions.InsertLineBreaks) + "\r\n--sig--\r\n";
    }

    [Fact]
    public void SignedReceiptReportsItsSigner() {
        X509Certificate2 cert = SelfSigned();
        EdiEngineException error;
        As2SenderEngine engine = Verify(Folder("signed", Encoding.ASCII.GetBytes(Signed(cert, Report))), out error);
        // The signature checks out; the MIC the program passes does not, so VerifyReceipt fails
        // and the program writes the signer's certificate to <AS2To>.cer.
        Assert.NotNull(error);
        Assert.Equal(522, error.U());
        Assert.Equal(Convert.ToBase64String(cert.RawData), new Certificate(engine.GetReceiptSignerCert()).Encoded);
        Assert.Equal("PartnerB", engine.GetAS2To());
    }

    [Fact]
    public void AlteredReceiptFailsTheSignatureCheck() {
        EdiEngineException error;
        As2SenderEngine engine = Verify(Folder("altered", Encoding.ASCII.GetBytes(Signed(SelfSigned(), Report.Replace("processed", "processed ")))), out error);
        Assert.Equal(532, error.U());
        Assert.Null(engine.GetReceiptSignerCert());
    }

    [Fact]
    public void UnsignedReceiptHasNoSigner() {
        EdiEngineException error;
        As2SenderEngine engine = Verify(Folder("unsigned", Encoding.ASCII.GetBytes(Parties + Report)), out error);
        Assert.Equal(531, error.U());
        Assert.Null(engine.GetReceiptSignerCert());
    }

    [Fact]
    public void FolderWithoutReceipt() {
        EdiEngineException error;
        Verify(Folder("none", null), out error);
        Assert.Equal(533, error.U());
    }
}
