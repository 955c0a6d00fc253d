using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using FtpClient;
using nsoftware.GardeLia;
using XWData;
using Xunit;

public class XWDataTests {
	[Fact]
	public void Download_urls_join_base_and_file() {
		Assert.Equal("https://www.x-ways.net/xwb/xwb.zip", new Byod().ProductionFullURL);
		Assert.Equal("https://www.x-ways.net/xwf/xw_forensics.zip", new Forensics().ProductionFullURL);
	}

	[Fact]
	public void ProxyInfo_Test_ends_at_the_components_licence_check() {
		Assert.Throws<LicenseException>(() => new ProxyInfo("127.0.0.1", 1, "u", "p").Test());
	}

	// Behind the check: the engine of an Http set up with ProxyInfo's settings, as Test() sets them.
	static HttpEngine EngineWith(ProxyInfo info) {
		Http http = new Http() { Proxy = { AutoDetect = true, User = info.Username, Password = info.Password, Port = info.Port, Server = info.Server, SSL = ProxySSLTypes.psAutomatic } };
		return (HttpEngine) typeof(Http).GetField("m_iImpl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(http);
	}

	[Fact]
	public void Request_goes_through_the_proxy_as_a_tunnel_with_credentials() {
		TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
		proxy.Start();
		Task<string> seen = Task.Run(() => {
			using (TcpClient c = proxy.AcceptTcpClient()) {
				c.ReceiveTimeout = 10000;
				StreamReader r = new StreamReader(c.GetStream(), Encoding.ASCII);
				StringBuilder request = new StringBuilder();
				for (string l = r.ReadLine(); !string.IsNullOrEmpty(l); l = r.ReadLine()) request.Append(l).Append('\n');
				byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 403 Forbidden\r\n\r\n");
				c.GetStream().Write(reply, 0, reply.Length);
				return request.ToString();
			}
		});
		HttpEngine engine = EngineWith(new ProxyInfo("127.0.0.1", ((IPEndPoint) proxy.LocalEndpoint).Port, "u", "p"));
		EngineException2 ex = Assert.Throws<EngineException2>(() => engine.get("https://www.google.com"));
		Assert.Equal(403, ex.getCode());
		Assert.True(seen.Wait(10000));
		proxy.Stop();
		Assert.StartsWith("CONNECT www.google.com:443 HTTP/1.1", seen.Result);
		Assert.Contains("Proxy-Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("u:p")), seen.Result);
	}

	[Fact]
	public void A_refusing_proxy_fails_with_the_socket_error() {
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint) l.LocalEndpoint).Port;
		l.Stop();
		EngineException2 ex = Assert.Throws<EngineException2>(() => EngineWith(new ProxyInfo("127.0.0.1", port, "u", "p")).get("https://www.google.com"));
		Assert.Equal(10061, ex.getCode());
	}

	[Fact]
	public void CreateShortCut_writes_a_run_as_administrator_link_on_the_desktop() {
		string desktop = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(desktop);
		Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);
		string lnk = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\XWTest.lnk";
		try {
			ShortCut.CreateShortCut("/opt/xw/xwforensics.exe", "X-Ways", "XWTest", true);
			byte[] bytes = File.ReadAllBytes(lnk);
			Assert.Equal(0x4C, bytes[0]);
			Assert.Equal(0x20, bytes[0x15]);
			Assert.Contains("/opt/xw/xwforensics.exe", Encoding.Unicode.GetString(bytes));
		} finally {
			File.Delete(lnk);
			Directory.Delete(desktop, true);
		}
	}
}
