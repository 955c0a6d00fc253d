using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// SOAP and REST: their engines SoapEngine and DocumentParser with the component as listener, against a peer on 127.0.0.1.
public class SoapRestComponentTests {
	static string Envelope(string body) =>
		"<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" + body + "</s:Body></s:Envelope>";

	[Fact]
	public void SoapSendsRequestReadsResultAndFault() {
		using (var peer = new WebTestPeer((path, req) => path == "/calc"
				? WebTestPeer.Response("200 OK", "text/xml", Envelope("<m:AddResponse xmlns:m=\"urn:calc\"><sum>5</sum></m:AddResponse>"))
				: WebTestPeer.Response("500 Error", "text/xml", Envelope("<s:Fault><faultcode>s:Client</faultcode><faultstring>bad x</faultstring></s:Fault>")))) {
			SoapEngine engine = WebWiring.Wire(out SOAP soap, (c, sync) => new SoapEngine(c, sync));
			int status = 0;
			soap.OnStatus += (s, e) => status = e.StatusCode;
			engine._daG(peer.Url + "/calc"); engine._Cvh("Add"); engine._yMI("urn:calc"); engine._Usd("x", "2"); engine._Usd("y", "3");
			engine._jLi();
			Assert.Equal(200, status);
			Assert.Contains("SOAPAction", peer.LastRequest);
			Assert.Equal("5", engine._oKC());
			engine._daG(peer.Url + "/fault");
			Assert.Equal(173, Assert.Throws<NativeException>(() => engine._jLi()).GetCode());
			Assert.Equal("bad x", engine._WZB());
		}
	}

	[Fact]
	public void RestGetParsesDocumentAndReportsServerError() {
		using (var peer = new WebTestPeer((path, req) => path == "/doc"
				? WebTestPeer.Response("200 OK", "application/xml", "<a><b id=\"1\">x</b></a>")
				: WebTestPeer.Response("404 Not Found", "text/plain", "no"))) {
			DocumentParser engine = WebWiring.Wire(out REST rest, (c, sync) => new DocumentParser(c, sync));
			string seen = "";
			rest.OnStartElement += (s, e) => seen += "(" + e.Element;
			engine.SetNamespaceAware(true); // BuildDOM, as the component's constructor sets it
			engine.Get(peer.Url + "/doc");
			Assert.Equal("(a(b", seen);
			Assert.True(engine.HasElement("/a/b"));
			Assert.Equal(151, Assert.Throws<NativeException>(() => engine.Get(peer.Url + "/missing")).GetCode());
		}
	}
}
