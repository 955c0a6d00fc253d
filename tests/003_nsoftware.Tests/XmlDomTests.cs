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
	internal static string SignWithFramework(string xml)
	{
		XmlDocument d = new XmlDocument { PreserveWhitespace = true };
		d.LoadXml(xml);
		System.Security.Cryptography.RSA rsa = new System.Security.Cryptography.RSACryptoServiceProvider(1024);
		SignedXml sx = new SignedXml(d) { SigningKey = rsa, KeyInfo = new KeyInfo() };
		sx.KeyInfo.AddClause(new RSAKeyValue(rsa));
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

public class XmlVerifierTests
{
	const string Order = "<order xmlns=\"urn:shop\"><item qty=\"2\">book</item></order>";

	// The verifier as the XML verifier engine drives it: Load, then (behind the licence check of ValidateSignature) the
	// signature value against the KeyInfo's RSA key, and the references.
	static bool Verify(string signed, out SBXMLSig.TElXMLVerifier v)
	{
		TElXMLDOMDocument doc = new TElXMLDOMDocument();
		doc.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(signed)), "", true);
		v = new SBXMLSig.TElXMLVerifier();
		v.Load(doc.DocumentElement);
		v.KeyData = (SBXMLSec.TElXMLKeyInfoData)v.Signature.KeyInfo.get_ItemsDefault(0);
		return v.InternalValidateSignature() && v.ValidateReferences();
	}

	[Fact]
	public void FrameworkSignatureVerifiesAndTamperingFails()
	{
		string signed = XmlReferenceTests.SignWithFramework(Order);
		SBXMLSig.TElXMLVerifier v;
		Assert.True(Verify(signed, out v));
		Assert.False(Verify(signed.Replace("qty=\"2\"", "qty=\"5\""), out v));
		// The unit's public ValidateSignature stops at its licence check, which refuses.
		Assert.Throws<SBBaseClasses.EElLicenseError>(() => v.ValidateSignature());
	}
}

public class XmlEncryptionTests
{
	const string Doc = "<order xmlns=\"urn:shop\"><card number=\"4111\">secret &amp; more</card><item>book</item></order>";

	static TElXMLDOMDocument Load(string xml)
	{
		TElXMLDOMDocument doc = new TElXMLDOMDocument();
		doc.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(xml)), "", true);
		return doc;
	}

	static SBXMLSec.TElXMLKeyInfoSymmetricData Key(byte[] key)
	{
		SBXMLSec.TElXMLKeyInfoSymmetricData k = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
		k.Key.Key = key;
		return k;
	}

	// The card element encrypted with AES-256-CBC as the XML encryptor engine drives the unit: Encrypt, Save, replace.
	static string EncryptCard(byte[] key)
	{
		TElXMLDOMDocument doc = Load(Doc);
		TElXMLDOMNode card = doc.DocumentElement.FindNode("card", false);
		SBXMLEnc.TElXMLEncryptor enc = new SBXMLEnc.TElXMLEncryptor(null);
		enc.EncryptionMethod = SBXMLEnc.TSBXMLEncryptionMethod.xemAES;
		enc.EncryptedDataType = SBXMLEnc.TSBXMLDataType.xdtElement;
		enc.KeyName = "k1";
		enc.KeyData = Key(key);
		enc.Encrypt(card);
		doc.DocumentElement.InsertBefore(enc.Save(doc), card);
		doc.DocumentElement.RemoveChild(card);
		MemoryStream ms = new MemoryStream();
		doc.SaveToStream(ms, 0, "");
		return Encoding.UTF8.GetString(ms.ToArray());
	}

	[Fact]
	public void AesRoundTripAndWrongKey()
	{
		byte[] key = new byte[32];
		new System.Random(7).NextBytes(key);
		string encrypted = EncryptCard(key);
		Assert.DoesNotContain("secret", encrypted);

		// The framework's EncryptedXml decrypts it with the same key.
		XmlDocument xd = new XmlDocument { PreserveWhitespace = true };
		xd.LoadXml(encrypted);
		XmlElement edEl = (XmlElement)xd.GetElementsByTagName("EncryptedData", EncryptedXml.XmlEncNamespaceUrl)[0];
		EncryptedData ed = new EncryptedData();
		ed.LoadXml(edEl);
		System.Security.Cryptography.RijndaelManaged aes = new System.Security.Cryptography.RijndaelManaged { Key = key };
		Assert.Contains("secret &amp; more", Encoding.UTF8.GetString(new EncryptedXml(xd).DecryptData(ed, aes)));

		// The unit's decryptor (behind Decrypt's licence check) gives the element back.
		TElXMLDOMDocument doc = Load(encrypted);
		SBXMLEnc.TElXMLDecryptor dec = new SBXMLEnc.TElXMLDecryptor();
		dec.KeyData = Key(key);
		dec.Load(doc.DocumentElement);
		Assert.Equal(0, dec.InternalDecrypt(doc));
		TElXMLDOMNode edNode = doc.DocumentElement.FindNode("EncryptedData", false);
		doc.DocumentElement.InsertBefore(dec.DecryptedNode, edNode);
		doc.DocumentElement.RemoveChild(edNode);
		Assert.Equal(Load(Doc).GetOuterXMLCanonical(1, ""), doc.GetOuterXMLCanonical(1, ""));

		// A wrong key does not decrypt.
		key[0] ^= 1;
		SBXMLEnc.TElXMLDecryptor bad = new SBXMLEnc.TElXMLDecryptor();
		bad.KeyData = Key(key);
		bad.Load(Load(encrypted).DocumentElement);
		// The IV is random: about one wrong key in 256 meets valid CBC padding, and then what comes out is not the element.
		Assert.True(bad.InternalDecrypt(doc) != 0 || bad.DecryptedNode == null || !bad.DecryptedNode.OuterXML.Contains("secret"));
	}
}

public class XmlEncryptorEngineTests
{
	[Fact]
	public void EngineEncryptsTargetElementAndDecryptorEngineStopsAtLicenceCheck()
	{
		byte[] key = new byte[32];
		new System.Random(3).NextBytes(key);
		// The engine XMLEncryptor creates in its constructor.
		Core.XmlEncryptor e = new Core.XmlEncryptor(null, null);
		e.SetInputData(Encoding.UTF8.GetBytes("<order xmlns=\"urn:shop\"><card Id=\"c1\">4111 1111</card><item>book</item></order>"));
		e.SetSymmetricKey(key);
		e.SetAlgorithmName("AES256");
		e.SetEncryptKey(false);
		e.SetEncryptedDataType(0);
		e.SetTargetElement("#c1");
		e.HandleConfig("EncryptedDataID=ed1");
		e.Encrypt();
		string encrypted = new StreamReader(new MemoryStream(e.GetOutputData())).ReadToEnd();
		Assert.DoesNotContain("4111", encrypted);

		XmlDocument xd = new XmlDocument { PreserveWhitespace = true };
		xd.LoadXml(encrypted);
		EncryptedData ed = new EncryptedData();
		ed.LoadXml((XmlElement)xd.GetElementsByTagName("EncryptedData", EncryptedXml.XmlEncNamespaceUrl)[0]);
		Assert.Equal("ed1", ed.Id);
		System.Security.Cryptography.RijndaelManaged aes = new System.Security.Cryptography.RijndaelManaged { Key = key };
		Assert.Contains("4111 1111", Encoding.UTF8.GetString(new EncryptedXml(xd).DecryptData(ed, aes)));

		// The decryptor engine reaches the unit's Decrypt, whose licence check refuses.
		Core.XmlDecryptor d = new Core.XmlDecryptor(null, null);
		d.SetInputBytes(e.GetOutputData());
		d.SetKeyData(key);
		d.SetNodeSelector("#ed1");
		Core.SecureBlackboxErrorBase ex = Assert.Throws<Core.SecureBlackboxErrorBase>(() => d.Decrypt());
		Assert.IsType<SBBaseClasses.EElLicenseError>(ex.InnerException);
	}
}
