using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using App.Transactions;
using Xunit;

namespace ZenviRio.Tests {
	/// <summary>Answers the Web Connector's calls, as the Qbwcserver component's event handlers do.</summary>
	internal sealed class ConnectorSink : IConnectorEvents {
		internal const string Request = "<?xml version=\"1.0\"?><?qbxml version=\"13.0\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\"><CustomerQueryRq/></QBXMLMsgsRq></QBXML>";
		internal readonly List<string> Calls = new List<string>();
		internal string Response;
		public void FireError(int errorCode, string description) { Calls.Add("error " + errorCode); }
		public void FireAuthenticate(string user, string password, bool[] cancel, bool[] busy, bool[] none, string[] ticket, string[] webPage, int[] percentageCompleted, int[] warningCode) {
			Calls.Add("authenticate " + user);
			cancel[0] = password == "secret";
		}
		public void FireClientVersion(string lowestSupportedVersion, string[] currentVersion, string[] suggestedURL, string[] supportedVersions) { }
		public void FireCloseConnection(string ticket, string[] result) { Calls.Add("close " + ticket); result[0] = "OK"; }
		public void FireConnectionError(string ticket, string hresult, string message, string[] retVal) { }
		public void FireGetInteractiveURL(string ticket, string[] retVal) { }
		public void FireGetLastError(string ticket, bool[] noOp, bool[] interactiveMode, string[] lastError) { }
		public void FireInteractiveDone(string ticket, string[] retVal) { }
		public void FireInteractiveRejected(string ticket, string reason, string[] retVal) { }
		public void FireReceiveResponse(string ticket, string response, string hresult, string message, bool noError, int[] percentageCompleted) {
			Calls.Add("response " + ticket);
			Response = response;
		}
		public void FireSendRequest(string ticket, string hostRet, string compRet, string prefRet, string companyFile, string country, int major, int minor, string[] requestXML) {
			Calls.Add("request " + ticket + " " + companyFile + " " + major + "." + minor);
			requestXML[0] = Request;
		}
		public void FireServerVersion(string[] version) { }
	}

	public class WebConnectorTests {
		private const string Soap = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>{0}</soap:Body></soap:Envelope>";
		private static readonly XNamespace Intuit = "http://developer.intuit.com/";

		/// <summary>A web host on 127.0.0.1 that hands each POST body to the engine and sends back its answer.</summary>
		private static HttpListener Serve(QbwcSoapHandler engine, out string url) {
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			url = "http://127.0.0.1:" + ((IPEndPoint) probe.LocalEndpoint).Port + "/qbwc/";
			probe.Stop();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(url);
			listener.Start();
			new Thread(() => {
				try {
					while (listener.IsListening) {
						HttpListenerContext context = listener.GetContext();
						context.Response.ContentType = "text/xml";
						engine.SetInputStream(new HttpStream(context.Request.InputStream));
						engine.SetOutputStream(new HttpStream(context.Response.OutputStream));
						try {
							engine.ReadRequestStream();
						}
						catch (NativeException) {
							context.Response.StatusCode = 500;
						}
						context.Response.Close();
					}
				}
				catch (HttpListenerException) { }
				catch (ObjectDisposedException) { }
			}) { IsBackground = true }.Start();
			return listener;
		}

		/// <summary>The Web Connector's side: one SOAP call, the strings of its result.</summary>
		private static List<string> Call(string url, string operation, string body) {
			using (WebClient client = new WebClient()) {
				client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
				client.Headers["SOAPAction"] = "\"http://developer.intuit.com/" + operation + "\"";
				string answer = client.UploadString(url, string.Format(Soap, "<" + operation + " xmlns=\"http://developer.intuit.com/\">" + body + "</" + operation + ">"));
				XElement result = XDocument.Parse(answer).Descendants(Intuit + operation + "Result").Single();
				List<string> values = new List<string>();
				if (result.HasElements) {
					foreach (XElement s in result.Elements()) values.Add(s.Value);
				}
				else {
					values.Add(result.Value);
				}
				return values;
			}
		}

		[Fact]
		public void RunsASession() {
			ConnectorSink sink = new ConnectorSink();
			QbwcSoapHandler engine = new QbwcSoapHandler(sink, new object());
			string url;
			HttpListener listener = Serve(engine, out url);
			try {
				List<string> auth = Call(url, "authenticate", "<strUserName>clerk</strUserName><strPassword>secret</strPassword>");
				string ticket = auth[0];
				Assert.Equal(4, auth.Count);
				Assert.Equal("", auth[1]);
				Assert.Equal("nvu", Call(url, "authenticate", "<strUserName>clerk</strUserName><strPassword>wrong</strPassword>")[1]);

				List<string> request = Call(url, "sendRequestXML", "<ticket>" + ticket + "</ticket><strHCPResponse></strHCPResponse>" +
					"<strCompanyFileName>shop.qbw</strCompanyFileName><qbXMLCountry>US</qbXMLCountry><qbXMLMajorVers>13</qbXMLMajorVers><qbXMLMinorVers>0</qbXMLMinorVers>");
				Assert.Equal(ConnectorSink.Request, request[0]);

				string response = "<QBXML><QBXMLMsgsRs><CustomerQueryRs statusCode=\"0\"/></QBXMLMsgsRs></QBXML>";
				Assert.Equal("100", Call(url, "receiveResponseXML", "<ticket>" + ticket + "</ticket><response>" + System.Security.SecurityElement.Escape(response) +
					"</response><hresult></hresult><message></message>")[0]);
				Assert.Equal(response, sink.Response);

				Assert.Equal("OK", Call(url, "closeConnection", "<ticket>" + ticket + "</ticket>")[0]);
				Assert.Equal(new[] { "authenticate clerk", "authenticate clerk", "request " + ticket + " shop.qbw 13.0", "response " + ticket, "close " + ticket }, sink.Calls);
			}
			finally {
				listener.Close();
			}
		}

		[Fact]
		public void WritesAQwcFileWhoseUrlHasSeveralParameters() {
			QbwcSoapHandler engine = new QbwcSoapHandler(new ConnectorSink(), new object());
			QwcFileInfo info = engine.GetQwcInfo();
			info.SetAppName("Shop Sync");
			info.SetAppUrl("https://shop.example/qbwc?store=1&mode=full");
			info.SetAppDescription("Orders & stock");
			info.SetAppSupportUrl("https://shop.example/help");
			info.SetOwnerId("{57F3B9B1-86F1-4fcc-B1EE-566DE1813D20}");
			info.SetFileId("{90A44FB5-33D9-4815-AC85-BC87A7E7D1EB}");
			info.SetUser("clerk");
			string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "shop-" + Guid.NewGuid().ToString("N") + ".qwc");
			try {
				engine.WriteQwcFile(file);
				XDocument qwc = XDocument.Load(file);
				Assert.Equal("https://shop.example/qbwc?store=1&mode=full", qwc.Root.Element("AppURL").Value);
				Assert.Equal("Orders & stock", qwc.Root.Element("AppDescription").Value);
			}
			finally {
				System.IO.File.Delete(file);
			}
		}

		[Fact]
		public void UnknownOperationIsRejected() {
			QbwcSoapHandler engine = new QbwcSoapHandler(new ConnectorSink(), new object());
			engine.SetRequestXml(string.Format(Soap, "<updateEverything xmlns=\"http://developer.intuit.com/\"/>"));
			NativeException error = Assert.ThrowsAny<NativeException>(() => engine.ReadRequestStream());
			Assert.Equal(827, error.GetCode());
		}

		[Fact]
		public void ComponentsRefuseWithoutLicence() {
			// No licence is installed and no runtime key passes, so the components cannot be created.
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Qbwcserver());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Qbwcserver("ANY-RUNTIME-KEY"));
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Qbobject());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Check());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Timetracking());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Vendor());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Company());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Account());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Cccredit());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Cccharge());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Salesorder());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Journalentry());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Itemreceipt());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Qblists());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Vendorcredit());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Statementcharge());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Invoice());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Estimate());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Employee());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Deposit());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Objsearch());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Item());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Purchaseorder());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Pricelevel());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Adjustinventory());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Bill());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Salesreceipt());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Lineitemgroups("ANY-RUNTIME-KEY"));
			// Its provider reads the key from a RuntimeLicense resource, which the assembly does not carry.
			Assert.Throws<System.Resources.MissingManifestResourceException>(() => new nsoftware.ZenviRio.Billpayment());
			Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.ZenviRio.Qbobject("ANY-RUNTIME-KEY"));
		}
	}
}
