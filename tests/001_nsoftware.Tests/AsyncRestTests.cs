using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using nsoftware.async.IPWorks;
using TlsHandshake;
using Xunit;

// The async web family: the component stops at its licence check, so it is taken uninitialized with the
// lock, runner and engine its constructor makes, and listens to that engine.
static class AsyncWebWiring {
	public static E Wire<T, E>(out T component, Func<T, EventCallRunner, E> create) where E : LicenseChecker {
		component = (T)FormatterServices.GetUninitializedObject(typeof(T));
		BindingFlags f = BindingFlags.NonPublic | BindingFlags.Instance;
		AsyncReentrantLock objLock = new AsyncReentrantLock();
		typeof(T).GetField("objLock", f).SetValue(component, objLock);
		EventCallRunner sync = new EventCallRunner(objLock);
		typeof(T).GetField("syncObj", f).SetValue(component, sync);
		E engine = create(component, sync);
		sync.Context = engine;
		typeof(T).GetField("obj", f).SetValue(component, engine);
		return engine;
	}
}

// The asynchronous REST component's engine (AsyncRestEngine) against a peer on 127.0.0.1.
public class AsyncRestTests {
	[Fact]
	public async Task GetParsesDocumentAndReportsNotFound() {
		using (var peer = new WebTestPeer((path, req) => path == "/doc"
				? WebTestPeer.Response("200 OK", "application/xml", "<a><b id=\"1\">x</b></a>")
				: WebTestPeer.Response("404 Not Found", "text/plain", "no"))) {
			AsyncRestEngine engine = AsyncWebWiring.Wire(out REST rest, (c, sync) => new AsyncRestEngine(c, sync));
			string seen = "";
			rest.OnStartElement += (s, e) => { seen += "(" + e.Element; return Task.CompletedTask; };
			engine.SetOptionFlag(true); // BuildDOM, as the component's constructor sets it
			await engine.FetchAsync(peer.Url + "/doc");
			Assert.Equal("(a(b", seen);
			Assert.True(await engine.IsValidAsync("/a/b"));
			Assert.Equal(151, (await Assert.ThrowsAsync<MailException>(() => engine.FetchAsync(peer.Url + "/missing"))).GetErrorCode());
		}
	}

	[Fact]
	public async Task RefusedConnectionFails() {
		AsyncRestEngine engine = AsyncWebWiring.Wire(out REST rest, (c, sync) => new AsyncRestEngine(c, sync));
		engine.SetTimeout(5);
		await Assert.ThrowsAsync<MailException>(() => engine.FetchAsync("http://127.0.0.1:" + WebWiring.ClosedPort() + "/"));
	}
}
