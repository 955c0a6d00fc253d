using System.IO;
using CertificateTools;
using nsoftware.BribeNex;
using nsoftware.IPWorks;
using Xunit;

// WebForm and WebUpload: their engines FormRequest and FileUploadRequest with the component as listener.
public class FormUploadComponentTests {
	[Fact]
	public void FormAndUploadPostMultipartBodies() {
		using (var peer = new WebTestPeer((path, req) => WebTestPeer.Response("200 OK", "text/plain", "ok"))) {
			FormRequest form = WebWiring.Wire(out WebForm webForm, (c, sync) => new FormRequest(c, sync));
			int status = 0;
			webForm.OnStatus += (s, e) => status = e.StatusCode;
			form.SetEncodingType(1); form.AddFormVariable("a", "1"); form.AddFormVariable("b", "two words");
			form.SendToUrl(peer.Url + "/form");
			Assert.Equal(200, status);
			Assert.Contains("Content-Disposition: form-data; name=\"b\"\r\n\r\ntwo words\r\n", peer.LastRequest);
			string file = Path.GetTempFileName(); File.WriteAllText(file, "file content");
			FileUploadRequest upload = WebWiring.Wire(out WebUpload webUpload, (c, sync) => new FileUploadRequest(c, sync));
			upload.AddFormField("name", "val"); upload.AddFileVariable("upload", file);
			upload.SendRequestToUrl(peer.Url + "/up");
			Assert.Contains("name=\"upload\"; filename=\"" + Path.GetFileName(file) + "\"\r\n\r\nfile content\r\n", peer.LastRequest);
			File.Delete(file);
		}
	}

	[Fact]
	public void FormPostToRefusedPortFails() {
		FormRequest form = WebWiring.Wire(out WebForm webForm, (c, sync) => new FormRequest(c, sync));
		form.AddFormVariable("a", "1");
		Assert.Throws<NativeException>(() => form.SendToUrl("http://127.0.0.1:" + WebWiring.ClosedPort() + "/"));
	}
}
