using System.IO;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using SBXMLCore;
using Xunit;

public class XmlDomTests
{
	const string Source = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<!-- head -->\n<r:root xmlns:r=\"urn:r\" xmlns=\"urn:d\" xml:lang=\"en\">\n"
		+ "  <r:item b='2' a=\"x&amp;y&#x9;z\" xmlns:u=\"urn:u\" u:c=\"1\"><empty/><u:v>t &lt; 3 &#233; &gt;</u:v><![CDATA[<c>]]><!-- c --></r:item>\n"
		+ "  <plain xmlns=\"\">text</plain>\n</r:root>";

	static TElXMLDOMDocument Load(string xml)
	{
		TElXMLDOMDocument doc = new TElXMLDOMDocument();
		doc.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(xml)), "", true);
		return doc;
	}

	static string NetCanonical(string xml, Transform t)
	{
		XmlDocument d = new XmlDocument { PreserveWhitespace = true };
		d.LoadXml(xml);
		t.LoadInput(d);
		return new StreamReader((Stream)t.GetOutput(typeof(Stream)), Encoding.UTF8).ReadToEnd();
	}

	[Fact]
	public void LoadedDocumentCanonicalizesAsTheFrameworkDoes()
	{
		TElXMLDOMDocument doc = Load(Source);
		Assert.Equal("item", doc.DocumentElement.FindNode("item", false).LocalName);
		Assert.Equal("urn:u", ((TElXMLDOMElement)doc.DocumentElement.FindNode("v", true)).NamespaceURI);
		Assert.Equal(NetCanonical(Source, new XmlDsigC14NTransform(false)), doc.GetOuterXMLCanonical(1, ""));
		Assert.Equal(NetCanonical(Source, new XmlDsigC14NWithCommentsTransform()), doc.GetOuterXMLCanonical(2, ""));
		Assert.Equal(NetCanonical(Source, new XmlDsigExcC14NTransform()), doc.GetOuterXMLCanonical(3, ""));

		// Saved and loaded again, the document keeps its canonical form.
		MemoryStream saved = new MemoryStream();
		doc.SaveToStream(saved, 0, "");
		Assert.Equal(doc.GetOuterXMLCanonical(2, ""), Load(Encoding.UTF8.GetString(saved.ToArray())).GetOuterXMLCanonical(2, ""));
	}

	[Fact]
	public void MismatchedEndTagIsAParseError()
	{
		SBXMLDefs.EElXMLError e = Assert.ThrowsAny<SBXMLDefs.EElXMLError>(() => Load("<a><b></a></b>"));
		Assert.Equal(SBXMLDefs.__Global.SB_XML_ERROR_PARSE_FAILED_AT_POSITION, e.ErrorCode);
	}
}

public class XmlReferenceTests
{
	// An enveloped signature over the whole document, made by the framework's SignedXml.
	static string SignWithFramework(string xml)
	{
		XmlDocument d = new XmlDocument { PreserveWhitespace = true };
		d.LoadXml(xml);
		SignedXml sx = new SignedXml(d) { SigningKey = new System.Security.Cryptography.RSACryptoServiceProvider(1024) };
		Reference r = new Reference("");
		r.AddTransform(new XmlDsigEnvelopedSignatureTransform());
		sx.AddReference(r);
		sx.ComputeSignature();
		d.DocumentElement.AppendChild(d.ImportNode(sx.GetXml(), true));
		return d.OuterXml;
	}

	static bool ReferenceHolds(string signed)
	{
		TElXMLDOMDocument doc = new TElXMLDOMDocument();
		doc.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(signed)), "", true);
		SBXMLSec.TElXMLReference reference = new SBXMLSec.TElXMLReference();
		reference.LoadFromXML((TElXMLDOMElement)doc.DocumentElement.FindNode("Reference", true));
		byte[] stored = reference.DigestValue;
		reference.URINode = doc.DocumentElement;
		reference.UpdateDigestValue();
		return System.Linq.Enumerable.SequenceEqual(stored, reference.DigestValue);
	}

	[Fact]
	public void EnvelopedReferenceDigestMatchesAndTamperingBreaksIt()
	{
		string signed = SignWithFramework("<order xmlns=\"urn:shop\" xmlns:p=\"urn:p\">\n  <p:item qty=\"2\">book &amp; pen</p:item>\n  <note/>\n</order>");
		Assert.True(ReferenceHolds(signed));
		Assert.False(ReferenceHolds(signed.Replace("qty=\"2\"", "qty=\"3\"")));
	}
}
