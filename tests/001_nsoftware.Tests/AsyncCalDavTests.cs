using System.Threading.Tasks;
using nsoftware.async.IPWorks;
using TlsHandshake;
using Xunit;

// The asynchronous CalDAV component's engine (CalDAVEngine over CalendarClient) against a peer on 127.0.0.1:
// an event PUT, a calendar REPORT with one VEVENT, a 404.
public class AsyncCalDavTests {
	const string Report = "<?xml version=\"1.0\"?><D:multistatus xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\"><D:response>"
		+ "<D:href>/cal/e1.ics</D:href><D:propstat><D:prop><D:getetag>\"7\"</D:getetag><C:calendar-data>BEGIN:VCALENDAR\r\nVERSION:2.0\r\n"
		+ "BEGIN:VEVENT\r\nUID:e1\r\nSUMMARY:Review\r\nLOCATION:Room 2\r\nDTSTART:20260101T100000Z\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n"
		+ "</C:calendar-data></D:prop><D:status>HTTP/1.1 200 OK</D:status></D:propstat></D:response></D:multistatus>";

	[Fact]
	public async Task PutThenReportParsesEventAndReportsNotFound() {
		using (var peer = new WebTestPeer((path, req) => req.StartsWith("PUT") ? WebTestPeer.Response("201 Created", "text/plain", "")
				: req.StartsWith("REPORT") ? WebTestPeer.Response("207 Multi-Status", "text/xml", Report)
				: WebTestPeer.Response("404 Not Found", "text/plain", "no"))) {
			CalDAVEngine engine = AsyncWebWiring.Wire(out CalDAV cal, (c, sync) => new CalDAVEngine(c, sync));
			string details = "";
			cal.OnEventDetails += (s, e) => { details += e.ResourceURI + "|" + e.ETag + ";"; return Task.CompletedTask; };
			engine.SetUID("e0"); engine.SetSummary("Plan"); engine.SetStartDate("20260101T090000Z");
			await engine.CreateEventA(peer.Url + "/cal/e0.ics");
			Assert.Contains("SUMMARY:Plan", peer.LastRequest);
			Assert.Contains("UID:e0", peer.LastRequest);
			await engine.GetCalendarReportA(peer.Url + "/cal/");
			Assert.Equal(peer.Url + "/cal/e1.ics|\"7\";", details);
			Assert.Equal("Review", engine.GetSummary());
			Assert.Equal("Room 2", engine.GetLocation());
			Assert.Equal(151, (await Assert.ThrowsAsync<MailException>(() => engine.GetEventA(peer.Url + "/missing.ics"))).GetErrorCode());
		}
	}

	[Fact]
	public async Task CreateCalendarEscapesNameAndDescription() {
		using (var peer = new WebTestPeer((path, req) => WebTestPeer.Response("201 Created", "text/plain", ""))) {
			CalDAVEngine engine = AsyncWebWiring.Wire(out CalDAV cal, (c, sync) => new CalDAVEngine(c, sync));
			await engine.CreateCalendarA(peer.Url + "/cal/rd/", "R&D", "<team>");
			Assert.Contains(">R&amp;D</", peer.LastRequest);
			Assert.Contains(">&lt;team&gt;</", peer.LastRequest);
		}
	}
}
