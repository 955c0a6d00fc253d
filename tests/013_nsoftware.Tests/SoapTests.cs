using System.Reflection;
using FtpClient;
using nsoftware.GardeLia;
using Xunit;

public class SoapTests {
	// The engine the Soap component builds in its constructor (tests begin behind the licence check).
	static SoapClient EngineOf(Soap soap) => (SoapClient) typeof(Soap).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(soap);

	const string Envelope = "<?xml version=\"1.0\"?><SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\"><SOAP-ENV:Body>{0}</SOAP-ENV:Body></SOAP-ENV:Envelope>";

	static Peer Replying(string body) => new Peer((p, r, s) => {
		p.ReadRequest(r);
		Peer.Send(s, "HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nContent-Length: " + body.Length + "\r\n\r\n" + body);
	});

	static SoapClient AddCall(int port, Soap soap = null) {
		SoapClient engine = EngineOf(soap ?? new Soap());
		engine.SetURL("http://127.0.0.1:" + port + "/calc");
		engine.SetMethodName("Add");
		engine.SetMethodNamespace("urn:calc");
		engine.SetSoapAction("urn:calc#Add");
		engine.AddParameter("a", "1");
		return engine;
	}

	[Fact]
	public void A_call_is_posted_as_an_envelope_and_its_result_read() {
		using (Peer peer = Replying(string.Format(Envelope, "<m:AddResponse xmlns:m=\"urn:calc\"><result>3</result></m:AddResponse>"))) {
			Soap soap = new Soap();
			string type = "";
			soap.OnHeader += (s, e) => { if (e.Field == "Content-Type") type = e.Value; };
			SoapClient engine = AddCall(peer.Port, soap);
			engine.Execute();
			Assert.Equal("3", engine.GetParameter("result"));
			Assert.Equal("text/xml", type);
			peer.Dispose();
			string seen = peer.Seen.ToString();
			Assert.Contains("POST /calc HTTP/1.1", seen);
			Assert.Contains("SOAPAction: urn:calc#Add", seen);
			Assert.Contains("<m:Add xmlns:m=\"urn:calc\"><a>1</a></m:Add>", seen);
		}
	}

	[Fact]
	public void A_fault_reply_is_raised_with_its_fault_string() {
		using (Peer peer = Replying(string.Format(Envelope, "<SOAP-ENV:Fault><faultcode>Client</faultcode><faultstring>bad input</faultstring></SOAP-ENV:Fault>"))) {
			SoapClient engine = AddCall(peer.Port);
			EngineException2 e = Assert.Throws<EngineException2>(() => engine.Execute());
			Assert.Equal(173, e.getCode());
			Assert.Equal("bad input", engine.GetFaultString());
		}
	}
}
