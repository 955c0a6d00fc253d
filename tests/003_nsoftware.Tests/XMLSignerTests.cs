using System.Text;
using Xunit;

// The XMLSigner job through its engine Core.XmlSignerComponent, made as the component makes it. The engine loads the
// document and prepares the signer (the default enveloped reference over the whole document); the signing itself,
// TElXMLSigner.GenerateSignature, begins with the unit's licence check, which refuses: nothing is signed.
public class XMLSignerEngineTests
{
	class Sink : Core.IXmlReferenceEvents, Core.ISupercoreEvents
	{
		public SBXMLSig.TElXMLSigner Prepared;
		public int ReferenceCount = -1;
		public string ReferenceUri;
		public void FireSupercoreIntercept(int OpId, string Id, object Obj)
		{
			if (Id == "XMLSigner.PrepareSignature.XMLSigner")
			{
				Prepared = (SBXMLSig.TElXMLSigner)Obj;
				ReferenceCount = Prepared.References.Count;
				ReferenceUri = Prepared.References[0].URI;
			}
		}
		public void FireError(int ErrorCode, string Description) { }
		public void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData) { }
		public void FireResolveReference(int ReferenceIndex, string URI) { }
		public void FireFormatText(string[] Text, int TextType, int Level, string Path) { }
		public void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements) { }
		public void FireNotification(string EventID, string EventParam) { }
	}

	[Fact]
	public void SigningStopsAtTheSignerLicenceCheck()
	{
		Sink sink = new Sink();
		Core.XmlSignerComponent engine = new Core.XmlSignerComponent(sink, new object());
		engine.SetHashAlgorithm("SHA256");
		// HMAC signing, so the test needs no certificate with a private key.
		engine.HandleConfig("NewSignature.UseHMACSigning=true");
		engine.HandleConfig("HMACKey=00112233445566778899AABBCCDDEEFF");
		engine.SetRawCertificate(Encoding.UTF8.GetBytes("<order xmlns=\"urn:shop\"><item>book</item></order>"));
		System.Exception e = Assert.ThrowsAny<System.Exception>(() => engine.Sign());
		Assert.IsType<SBBaseClasses.EElLicenseError>(e.InnerException ?? e);
		Assert.Equal(1, sink.ReferenceCount);
		Assert.Equal("", sink.ReferenceUri);
		Assert.Null(sink.Prepared.Signature.XMLElement);
	}
}
