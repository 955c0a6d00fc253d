using System.IO;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using SBXMLAdES;
using SBXMLCore;
using Xunit;

// The XAdES model (SBXMLAdES): XAdES-BES qualifying properties (SigningTime, SigningCertificate) written by the model's
// save side into a document signed by the framework's SignedXml (which signs the SignedProperties by Id), then read
// back from the signed document.
public class XAdESModelTests
{
	static SBX509.TElX509Certificate Load(string path)
	{
		byte[] der = File.ReadAllBytes(path);
		SBX509.TElX509Certificate c = new SBX509.TElX509Certificate();
		c.LoadFromBuffer(der, 0, der.Length);
		return c;
	}

	static TElXMLDOMElement Parse(string xml, string name)
	{
		TElXMLDOMDocument doc = new TElXMLDOMDocument();
		doc.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(xml)), "", true);
		return (TElXMLDOMElement)doc.DocumentElement.FindNode(name, true);
	}

	[Fact]
	public void BesPropertiesWrittenIntoASignatureAreReadBack()
	{
		using (Tests003.TestPki pki = new Tests003.TestPki())
		{
			SBX509.TElX509Certificate cert = Load(pki.Leaf), other = Load(pki.Root);
			TElXMLQualifyingProperties qp = new TElXMLQualifyingProperties(3) { Target = "#sig" };
			qp.SignedProperties.ID = "sp";
			qp.SignedProperties.SignedSignatureProperties.SignedTime = "2026-12-13T21:00:00Z";
			qp.SignedProperties.SignedSignatureProperties.SigningCertificate.AddCertificate(cert, 3);
			TElXMLDOMDocument model = new TElXMLDOMDocument();
			model.AppendChild(qp.SaveToXML(model, null));
			MemoryStream ms = new MemoryStream();
			model.SaveToStream(ms, 0, "utf-8");

			XmlDocument d = new XmlDocument { PreserveWhitespace = true };
			d.LoadXml("<order><item>book</item></order>");
			XmlDocument props = new XmlDocument { PreserveWhitespace = true };
			props.LoadXml(Encoding.UTF8.GetString(ms.ToArray()));
			System.Security.Cryptography.RSA rsa = new System.Security.Cryptography.RSACryptoServiceProvider(1024);
			SignedXml sx = new SignedXml(d) { SigningKey = rsa };
			sx.Signature.Id = "sig";
			// Mono's SignedXml resolves "#sp" in the document only, so the properties go beside the content.
			d.DocumentElement.AppendChild(d.ImportNode(props.DocumentElement, true));
			Reference r = new Reference("");
			r.AddTransform(new XmlDsigEnvelopedSignatureTransform());
			sx.AddReference(r);
			sx.AddReference(new Reference("#sp") { Type = "http://uri.etsi.org/01903#SignedProperties" });
			sx.ComputeSignature();
			d.DocumentElement.AppendChild(d.ImportNode(sx.GetXml(), true));
			string signed = d.OuterXml;

			TElXMLQualifyingProperties read = new TElXMLQualifyingProperties(3);
			read.LoadFromXML(Parse(signed, "QualifyingProperties"));
			Assert.Equal("#sig", read.Target);
			Assert.Equal("sp", read.SignedProperties.ID);
			TElXMLSignedSignatureProperties ssp = read.SignedProperties.SignedSignatureProperties;
			Assert.Equal(new System.DateTime(2026, 12, 13, 21, 0, 0), ssp.SignedTimeUTC);
			Assert.Equal(1, ssp.SigningCertificate.Count);
			Assert.True(ssp.SigningCertificate[0].IsMatch(cert));
			Assert.False(ssp.SigningCertificate[0].IsMatch(other));
			// The framework resolves and checks the SignedProperties reference over the element the model wrote.
			XmlDocument check = new XmlDocument { PreserveWhitespace = true };
			check.LoadXml(signed);
			SignedXml sv = new SignedXml(check);
			sv.LoadXml((XmlElement)check.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
			Assert.True(sv.CheckSignature(rsa));
		}
	}

	[Fact]
	public void WrongElementAndMissingCertDigestAreRefused()
	{
		TElXMLQualifyingProperties qp = new TElXMLQualifyingProperties(3);
		const string ns = "xmlns:x=\"http://uri.etsi.org/01903/v1.3.2#\"";
		Assert.Throws<SBXMLDefs.EElXMLAdESError>(() => qp.LoadFromXML(Parse("<r " + ns + "><x:SignedProperties/></r>", "SignedProperties")));
		Assert.Throws<SBXMLDefs.EElXMLAdESError>(() => new TElXMLCertID(3).LoadFromXML(Parse("<r " + ns + "><x:Cert><x:IssuerSerial/></x:Cert></r>", "Cert")));
	}
}
