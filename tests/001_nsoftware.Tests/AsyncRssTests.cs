using System.Threading.Tasks;
using nsoftware.async.IPWorks;
using TlsHandshake;
using Xunit;

// The asynchronous RSS component's engine (AsyncRssEngine) against a peer on 127.0.0.1: a feed read into
// the component's Channel and Items, and a 404.
public class AsyncRssTests {
	const string Feed = "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>News</title><link>http://example.invalid/</link>"
		+ "<description>d</description><item><title>First</title><link>http://example.invalid/1</link><description>one</description></item></channel></rss>";

	[Fact]
	public async Task GetFeedFillsChannelAndItemsAndReportsNotFound() {
		using (var peer = new WebTestPeer((path, req) => path == "/feed"
				? WebTestPeer.Response("200 OK", "application/rss+xml", Feed)
				: WebTestPeer.Response("404 Not Found", "text/plain", "no"))) {
			AsyncRssEngine engine = AsyncWebWiring.Wire(out RSS rss, (c, sync) => new AsyncRssEngine(c, sync));
			await engine.LoadFeedAsync(peer.Url + "/feed");
			Assert.Equal("News", rss.Channel.Title);
			var items = (System.Collections.IList)rss.Items;
			Assert.Equal("First", ((nsoftware.IPWorks.RSSItem)Assert.Single(items)).Title);
			Assert.Equal(151, (await Assert.ThrowsAsync<MailException>(() => engine.LoadFeedAsync(peer.Url + "/missing"))).GetErrorCode());
		}
	}

	[Fact]
	public async Task SetPropertyOnItemShowsInContent() {
		AsyncRssEngine engine = AsyncWebWiring.Wire(out RSS rss, (c, sync) => new AsyncRssEngine(c, sync));
		engine.SetContent(Feed);
		await engine.SetPropertyAsync("item[1]/title", "Second");
		Assert.Contains("<title>Second</title>", engine.GetContentText());
	}
}
