using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using FtpClient;
using nsoftware.GardeLia;
using Xunit;

public class WebuploadTests {
	// The engine the Webupload component builds in its constructor (tests begin behind the licence check).
	static HttpPostClient EngineOf(Webupload w) => (HttpPostClient) typeof(Webupload).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(w);

	[Fact]
	public void Form_and_file_are_posted_as_multipart() {
		Webupload upload = new Webupload();
		HttpPostClient engine = EngineOf(upload);
		string file = Path.GetTempFileName();
		File.WriteAllText(file, "file body");
		int port = Peer.ClosedPort();
		using (HttpListener listener = new HttpListener()) {
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Task<string> served = Task.Run(() => {
				HttpListenerContext c = listener.GetContext();
				string body = new StreamReader(c.Request.InputStream, Encoding.ASCII).ReadToEnd();
				byte[] reply = Encoding.ASCII.GetBytes("stored");
				c.Response.ContentLength64 = reply.Length;
				c.Response.OutputStream.Write(reply, 0, reply.Length);
				c.Response.Close();
				return c.Request.HttpMethod + " " + c.Request.ContentType + "\n" + body;
			});
			engine.AddFormVar("title", "notes");
			engine.AddFileVar("doc", file);
			engine.Post("http://127.0.0.1:" + port + "/up");
			Assert.True(served.Wait(10000));
			string seen = served.Result;
			Assert.StartsWith("POST multipart/form-data", seen);
			Assert.Contains("name=\"title\"", seen);
			Assert.Contains("notes", seen);
			Assert.Contains("filename=\"", seen);
			Assert.Contains("file body", seen);
			Assert.Equal("stored", upload.TransferredData);
		}
		File.Delete(file);
	}

	// Reset (the engine's Abort) clears the form, files included.
	[Fact]
	public void Reset_drops_the_files_added_before() {
		Webupload upload = new Webupload();
		HttpPostClient engine = EngineOf(upload);
		engine.AddFormVar("title", "notes");
		engine.AddFileVar("doc", "a.txt");
		engine.Abort();
		Assert.Equal(0, engine.FormVarCount());
		Assert.Equal(0, engine.FileVarCount());
	}

	[Fact]
	public void An_absent_file_fails_and_leaves_the_engine_free_for_the_next_action() {
		HttpPostClient engine = EngineOf(new Webupload());
		engine.AddFileVar("doc", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".absent"));
		string url = "http://127.0.0.1:" + Peer.ClosedPort() + "/up";
		Assert.Throws<FileNotFoundException>(() => engine.Post(url));
		// Not "Busy performing current action" (532): the action was reset on the way out.
		Assert.Throws<FileNotFoundException>(() => engine.Post(url));
	}
}
