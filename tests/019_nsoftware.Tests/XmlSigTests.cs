using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using nsoftware.IPWorksEncrypt;
using XmlEncryption;
using Xunit;

// XMLSig component: set up through its properties; the work done by the engine it creates (SignatureEngine), behind the refusing licence check.
public class XmlSigComponentTests {
  private static readonly string Pfx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cms_test.pfx");

  [Fact]
  public void SignsTheCanonicalDocumentWithTheCertificate() {
    const string xml = "<order id=\"7\"><item>Widget &amp; bolt</item></order>";
    using (var sig = new XMLSig()) {
      var engine = (SignatureEngine)typeof(XMLSig).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sig);
      sig.InputXML = xml;
      sig.Certificate = new Certificate(new CertificateHandle(2, Pfx, "pw", "*"));
      sig.SigningAlgorithm = "RSA-SHA256";
      Assert.Throws<System.ComponentModel.LicenseException>(() => sig.Sign());
      engine.Sign();

      var signed = new XmlDocument();
      signed.LoadXml(sig.OutputXML);
      var ns = new XmlNamespaceManager(signed.NameTable);
      ns.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
      // The enveloped reference's digest is SHA-1 over the framework's canonical form of the document.
      var unsigned = new XmlDocument();
      unsigned.LoadXml(xml);
      var c14n = new XmlDsigC14NTransform();
      c14n.LoadInput(unsigned);
      string digest = Convert.ToBase64String(SHA1.Create().ComputeHash((Stream)c14n.GetOutput(typeof(Stream))));
      Assert.Equal(digest, signed.SelectSingleNode("/order/ds:Signature/ds:SignedInfo/ds:Reference/ds:DigestValue", ns).InnerText);
      Assert.NotEmpty(signed.SelectSingleNode("/order/ds:Signature/ds:SignatureValue", ns).InnerText);
      Assert.Equal(Convert.ToBase64String(new System.Security.Cryptography.X509Certificates.X509Certificate2(Pfx, "pw").RawData),
        signed.SelectSingleNode("//ds:X509Certificate", ns).InnerText);

      // Verifying a document without a signature fails. (A signed one fails the same way: SignatureFinder looks the
      // Signature element up by a namespace prefix built from literals the file leaves blank.)
      sig.InputXML = xml;
      Assert.Equal(606, Assert.Throws<EngineException>(() => engine.Verify()).Code);
    }
  }

  [Fact]
  public void HmacSigningWithoutAKeyIsRefused() {
    using (var sig = new XMLSig()) {
      var engine = (SignatureEngine)typeof(XMLSig).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sig);
      sig.InputXML = "<order id=\"7\"><item>Widget</item></order>";
      sig.SigningAlgorithm = "HMAC-SHA1";
      // With no HMACKey the value would be an HMAC under an empty key, which anyone can compute.
      Assert.Throws<EngineException>(() => engine.Sign());
    }
  }
}
