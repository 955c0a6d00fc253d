using System.Text;
using Xunit;

// The XMLVerifier job through its engine Core.XmlVerifier, made as the component makes it (the component's own methods
// begin with its refusing licence check). Input: an enveloped signature made by the framework's SignedXml.
public class XMLVerifierEngineTests
{
	class Sink : Core.IXmlSignatureEvents
	{
		public int Found, ValidatedResult = -1;
		public void FireError(int ErrorCode, string Description) { }
		public void FireDocumentLoaded(bool[] Cancel) { }
		public void FireReferenceValidated(int ReferenceIndex, string ID, string URI, string RefType, bool DigestValid) { }
		public void FireResolveReference(int ReferenceIndex, string URI) { }
		public void FireSignatureFound(int SigIndex, string EntityLabel, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain) { Found++; }
		public void FireSignatureValidated(int SigIndex, string EntityLabel, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult, bool[] Cancel) { ValidatedResult = ValidationResult; }
		public void FireNotification(string EventID, string EventParam) { }
	}

	// Open loads the document and finds the signature (XPath search); then Verify's steps for that signature, with the
	// unit's check behind ValidateSignature's licence check (InternalValidateSignature). Validating on Open is off: it
	// also validates the chain (CertValidatorTests' job).
	static bool OpenAndVerify(string signed, out Sink sink, out Core.XmlVerifier engine)
	{
		sink = new Sink();
		engine = new Core.XmlVerifier(sink, new object());
		engine.SetRawCertificate(Encoding.UTF8.GetBytes(signed));
		engine.SetIsClosing(false);
		engine.Open();
		Assert.True(engine.GetSettings().Count == 1);
		SBXMLSig.TElXMLVerifier v = (SBXMLSig.TElXMLVerifier)engine.FVerifiers[0];
		engine.InternalResolveReferences(v, false);
		v.KeyData = (SBXMLSec.TElXMLKeyInfoData)v.Signature.KeyInfo.get_ItemsDefault(0);
		return v.InternalValidateSignature() && v.ValidateReferences();
	}

	[Fact]
	public void FrameworkSignatureVerifiesThroughTheEngineAndTamperingFails()
	{
		string signed = XmlReferenceTests.SignWithFramework("<order xmlns=\"urn:shop\"><item qty=\"2\">book</item></order>");
		Sink sink;
		Core.XmlVerifier engine;
		Assert.True(OpenAndVerify(signed, out sink, out engine));
		Assert.False(OpenAndVerify(signed.Replace("qty=\"2\"", "qty=\"9\""), out sink, out engine));
	}

	[Fact]
	public void PublicValidationStopsAtTheLicenceCheck()
	{
		string signed = XmlReferenceTests.SignWithFramework("<a><b>1</b></a>");
		Sink sink;
		Core.XmlVerifier engine;
		Assert.True(OpenAndVerify(signed, out sink, out engine));
		// The engine's own Verify calls TElXMLVerifier.ValidateSignature, whose licence check refuses: the signature is
		// reported as failed to validate (4), not as valid (0).
		engine.Verify();
		Assert.Equal(1, sink.Found);
		Assert.Equal(4, sink.ValidatedResult);
		using (nsoftware.SecureBlackbox.XMLVerifier c = new nsoftware.SecureBlackbox.XMLVerifier())
		{
			c.InputBytes = Encoding.UTF8.GetBytes(signed);
			Assert.Throws<System.ComponentModel.LicenseException>(() => c.Open());
		}
	}

	[Fact]
	public void SignatureThatFailsClearsAllSignaturesValid()
	{
		// A signature that fails to verify leaves the all-signatures-valid flag false.
		string signed = XmlReferenceTests.SignWithFramework("<a><b>1</b></a>");
		Sink sink;
		Core.XmlVerifier engine;
		Assert.False(OpenAndVerify(signed.Replace("<b>1</b>", "<b>2</b>"), out sink, out engine));
		engine.Verify();
		Assert.NotEqual(0, sink.ValidatedResult);
		Assert.False(engine.GetClientAuthRequested());
	}
}
