using System.IO;
using System.Threading.Tasks;
using nsoftware.async.IPWorks;
using TlsHandshake;
using Xunit;

// The asynchronous WebUpload component's engine (AsyncWebUploadEngine) against a peer on 127.0.0.1: a file
// upload with its progress, and a refused connection.
public class AsyncWebUploadTests {
	[Fact]
	public async Task UploadsFileAndFailsOnRefusedPort() {
		using (var peer = new WebTestPeer((path, req) => WebTestPeer.Response("200 OK", "text/plain", "ok"))) {
			AsyncWebUploadEngine upload = AsyncWebWiring.Wire(out WebUpload webUpload, (c, sync) => new AsyncWebUploadEngine(c, sync));
			int progress = -1;
			webUpload.OnUploadProgress += (s, e) => { progress = e.PercentDone; return Task.CompletedTask; };
			string file = Path.GetTempFileName(); File.WriteAllText(file, "file content");
			await upload.AddFormVarAsync("name", "val"); await upload.AddFileAsync("upload", file);
			await upload.SendToAsync(peer.Url + "/up");
			File.Delete(file);
			Assert.Contains("name=\"upload\"; filename=\"" + Path.GetFileName(file) + "\"\r\n\r\nfile content\r\n", peer.LastRequest);
			Assert.Equal(100, progress);
			await Assert.ThrowsAsync<MailException>(() => upload.SendToAsync("http://127.0.0.1:" + WebWiring.ClosedPort() + "/"));
		}
	}
}
