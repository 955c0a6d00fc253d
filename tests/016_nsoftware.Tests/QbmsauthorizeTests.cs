using System.IO;
using System.Net;
using System.Threading;
using System.Xml;
using nsoftware.core;
using nsoftware.core.j2cs;
using Xunit;

namespace IBizQB.Tests {
	// Qbmsauthorize: the engine the control creates (ibq42gt), its URL setting pointed at a small
	// gateway on 127.0.0.1 that approves an amount up to 100.00 and declines more.
	public class QbmsauthorizeTests {
		[Fact]
		public void AuthorizesThenDeclinesOverTheLimit() {
			int port;
			System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint) probe.LocalEndpoint).Port;
			probe.Stop();
			HttpListener gateway = new HttpListener();
			gateway.Prefixes.Add("http://127.0.0.1:" + port + "/");
			gateway.Start();
			Thread peer = new Thread(() => {
				for (int i = 0; i < 2; i++) {
					HttpListenerContext context = gateway.GetContext();
					XmlDocument rq = new XmlDocument();
					rq.Load(context.Request.InputStream);
					decimal amount = decimal.Parse(rq.SelectSingleNode("//Amount").InnerText, System.Globalization.CultureInfo.InvariantCulture);
					string answer = amount <= 100 ? "<CustomerCreditCardAuthRs statusCode=\"0\" statusMessage=\"Status OK\"><CreditCardTransID>T"
						+ rq.SelectSingleNode("//TransRequestID").InnerText.Substring(0, 6) + "</CreditCardTransID><AuthorizationCode>A1</AuthorizationCode></CustomerCreditCardAuthRs>"
						: "<CustomerCreditCardAuthRs statusCode=\"10401\" statusMessage=\"Declined\" />";
					byte[] data = System.Text.Encoding.UTF8.GetBytes("<QBMSXML><QBMSXMLMsgsRs>" + answer + "</QBMSXMLMsgsRs></QBMSXML>");
					context.Response.OutputStream.Write(data, 0, data.Length);
					context.Response.Close();
				}
			});
			peer.IsBackground = true;
			peer.Start();
			try {
				ibq42gt card = new nsoftware.IBizQB.Qbmsauthorize().obj;
				card.by(ibq42d.a("URL=http://127.0.0.1:" + port + "/"));
				card.ky = 10;
				card.SetCardNumber(ibq42d.a("4111111111111111"));
				card.SetCardExpMonth(ibq42d.a("12"));
				card.SetCardExpYear(ibq42d.a("2030"));
				card.SetTransactionAmount(ibq42d.a("25.00"));
				card.AuthorizeCard();
				Assert.Equal("A1", ibq42d.a(card.GetResponseAuthCode()));
				Assert.StartsWith("T", ibq42d.a(card.GetResponseTransactionId()));
				Assert.Contains("<CreditCardNumber>4111111111111111</CreditCardNumber>", ibq42d.a(card.GetXMLAggregate()));

				card.SetTransactionAmount(ibq42d.a("250.00"));
				ibq42ez declined = Assert.ThrowsAny<ibq42ez>(() => card.AuthorizeCard());
				Assert.Equal(10401, declined.a4());
				Assert.Equal("Declined", ibq42d.a(card.GetResponseMessage()));
			}
			finally {
				gateway.Close();
			}
		}
	}
}
