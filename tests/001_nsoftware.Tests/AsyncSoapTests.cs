using System.Threading.Tasks;
using nsoftware.async.IPWorks;
using TlsHandshake;
using Xunit;

// The asynchronous SOAP component's engine (AsyncSoapEngine) against a peer on 127.0.0.1: a call and a fault.
public class AsyncSoapTests {
	static string Envelope(string body) =>
		"<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" + body + "</s:Body></s:Envelope>";

	[Fact]
	public async Task SendsRequestReadsResultAndFault() {
		using (var peer = new WebTestPeer((path, req) => path == "/calc"
				? WebTestPeer.Response("200 OK", "text/xml", Envelope("<m:AddResponse xmlns:m=\"urn:calc\"><sum>5</sum></m:AddResponse>"))
				: WebTestPeer.Response("500 Error", "text/xml", Envelope("<s:Fault><faultcode>s:Client</faultcode><faultstring>bad x</faultstring></s:Fault>")))) {
			AsyncSoapEngine engine = AsyncWebWiring.Wire(out SOAP soap, (c, sync) => new AsyncSoapEngine(c, sync));
			int status = 0;
			soap.OnStatus += (s, e) => { status = e.StatusCode; return Task.CompletedTask; };
			engine.NavigateTo(peer.Url + "/calc"); engine.SetMethodName("Add"); engine.SetMethodNamespace("urn:calc");
			await engine.AddParameterAsync("x", "2"); await engine.AddParameterAsync("y", "3");
			await engine.PrepareAsync();
			Assert.Equal(200, status);
			Assert.Contains("SOAPAction", peer.LastRequest);
			Assert.Equal("5", engine.GetFirstParameterValue());
			engine.NavigateTo(peer.Url + "/fault");
			Assert.Equal(173, (await Assert.ThrowsAsync<MailException>(() => engine.PrepareAsync())).GetErrorCode());
			Assert.Equal("bad x", engine.GetFaultString());
		}
	}
}
