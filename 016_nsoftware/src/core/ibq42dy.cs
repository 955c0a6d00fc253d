// Absent runtime class, written from its callers: the HTTP client used to post qbXML to a remote
// connector or a URL (over System.Net).
using System.IO;
using System.Net;
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42dy {
		private readonly object mother;
		private ibq42d user = ibq42d.a("");
		private ibq42d password = ibq42d.a("");
		private ibq42d headers = ibq42d.a("");
		private ibq42d contentType = ibq42d.a("");
		private ibq42d acceptedServerCert = ibq42d.a("");
		private ibq42d firewallHost = ibq42d.a(""), firewallPassword = ibq42d.a(""), firewallUser = ibq42d.a("");
		private int firewallPort, firewallType;
		private ibq42d proxyAuthorization = ibq42d.a(""), proxyPassword = ibq42d.a(""), proxyServer = ibq42d.a(""), proxyUser = ibq42d.a("");
		private int proxyPort, proxySsl;
		private int timeout = 60;
		private int followRedirects;
		private byte[] postData;
		private byte[] response = new byte[0];

		public ibq42dy(object mother, object parent) {
			this.mother = mother;
		}

		public void w(ibq42d value) { acceptedServerCert = value; }
		public void a6(ibq42d value) { user = value; }
		public void a9(ibq42d value) { password = value; }
		public void a6(int seconds) { timeout = seconds; }
		public void a8(ibq42d value) { headers = value; }
		public void az(ibq42d value) { contentType = value; }
		public void bs(ibq42d value) { firewallHost = value; }
		public void bp(ibq42d value) { firewallPassword = value; }
		public void w(int value) { firewallPort = value; }
		public void u(int value) { firewallType = value; }
		public void bq(ibq42d value) { firewallUser = value; }
		public void a2(ibq42d value) { proxyAuthorization = value; }
		public void au(ibq42d value) { proxyPassword = value; }
		public void n(int value) { proxyPort = value; }
		public void f(int value) { proxySsl = value; }
		public void a0(ibq42d value) { proxyServer = value; }
		public void a1(ibq42d value) { proxyUser = value; }
		public void b(byte[] data) { postData = data; }
		public void k(int value) { followRedirects = value; }

		public byte[] cq() {
			return response;
		}

		public void bj(ibq42d url) {
			Send(url, "POST");
		}

		public void be(ibq42d url) {
			Send(url, "GET");
		}

		private void Send(ibq42d url, string method) {
			try {
				HttpWebRequest request = (HttpWebRequest) WebRequest.Create(ibq42d.a(url));
				request.Method = method;
				request.Timeout = timeout * 1000;
				request.AllowAutoRedirect = followRedirects != 0;
				if (!user.c("")) {
					request.Credentials = new NetworkCredential(ibq42d.a(user), ibq42d.a(password));
				}
				if (!proxyServer.c("")) {
					WebProxy proxy = new WebProxy(ibq42d.a(proxyServer), proxyPort == 0 ? 80 : proxyPort);
					if (!proxyUser.c("")) {
						proxy.Credentials = new NetworkCredential(ibq42d.a(proxyUser), ibq42d.a(proxyPassword));
					}
					request.Proxy = proxy;
				}
				if (!proxyAuthorization.c("")) {
					request.Headers["Proxy-Authorization"] = ibq42d.a(proxyAuthorization);
				}
				foreach (string line in ibq42d.a(headers).Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries)) {
					int colon = line.IndexOf(':');
					if (colon > 0) {
						request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
					}
				}
				if (!contentType.c("")) {
					request.ContentType = ibq42d.a(contentType);
				}
				if (method == "POST") {
					byte[] data = postData ?? new byte[0];
					request.ContentLength = data.Length;
					using (Stream body = request.GetRequestStream()) {
						body.Write(data, 0, data.Length);
					}
				}
				using (WebResponse reply = request.GetResponse())
				using (MemoryStream copy = new MemoryStream()) {
					reply.GetResponseStream().CopyTo(copy);
					response = copy.ToArray();
				}
			}
			catch (WebException ex) {
				response = new byte[0];
				if (ex.Response != null) {
					using (MemoryStream copy = new MemoryStream()) {
						ex.Response.GetResponseStream().CopyTo(copy);
						response = copy.ToArray();
					}
				}
				throw new ibq42cx(517, ibq42d.a(ex.Message));
			}
		}
	}
}
