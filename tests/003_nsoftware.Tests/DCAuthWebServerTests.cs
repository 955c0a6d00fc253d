using System.IO;
using System.Net.Sockets;
using System.Text;
using nsoftware.SecureBlackbox;
using Xunit;

// DCAuthWebServer's engine Core.SigningWebServer made as the component makes it (the component as its event sink; the
// component's Start stops at the refusing licence check), started on 127.0.0.1 over its REST server; a raw socket client
// sends the requests. Signing itself stops at TElDCStandardServer's refusing licence check, so only the endpoints'
// own answers are checked.
public class DCAuthWebServerTests
{
    static string Exchange(int port, string request)
    {
        using (var client = new TcpClient("127.0.0.1", port))
        {
            client.ReceiveTimeout = 10000;
            NetworkStream stream = client.GetStream();
            byte[] data = Encoding.ASCII.GetBytes(request);
            stream.Write(data, 0, data.Length);
            var answer = new MemoryStream();
            stream.CopyTo(answer);
            return Encoding.UTF8.GetString(answer.ToArray());
        }
    }

    [Fact]
    public void EngineServesStatusPageAndRefusesMalformedSignRequest()
    {
        var component = new DCAuthWebServer();
        var engine = new Core.SigningWebServer(component, new object());
        engine.SetHost("127.0.0.1");
        engine.Port = 0;
        engine.StartServer2();
        Assert.True(engine.IsRunning());
        int port = engine.GetListenPort();
        try
        {
            string page = Exchange(port, "GET /status HTTP/1.1\r\nHost: x\r\nConnection: close\r\n\r\n");
            Assert.StartsWith("HTTP/1.1 200 OK\r\n", page);
            Assert.Contains("\r\n\r\n<html>", page);
            Assert.Contains("The server is running on port " + port + " (TLS mode: false)", page);

            // Error paths: a sign request whose body is not a JSON object with "data" is 400; an unknown path is 404.
            string body = "{\"params\": \"\"}";
            string refused = Exchange(port, "POST /sign HTTP/1.1\r\nHost: x\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
            Assert.StartsWith("HTTP/1.1 400 Bad Request\r\n", refused);
            Assert.Contains("Invalid request JSON format", refused);
            Assert.StartsWith("HTTP/1.1 404 Not Found\r\n", Exchange(port, "GET /nothing HTTP/1.1\r\nHost: x\r\nConnection: close\r\n\r\n"));
        }
        finally
        {
            engine.StopServer2();
        }
        Assert.False(engine.IsRunning());
        Assert.Throws<System.ComponentModel.LicenseException>(() => component.Start());
    }

    static Core.SigningWebServer Start(DCAuthWebServer component, string dir)
    {
        var engine = new Core.SigningWebServer(component, new object());
        engine.SetHost("127.0.0.1");
        engine.Port = 0;
        engine.ReadOnlyMode = false;
        engine.CertStoragePath = Path.Combine(dir, "certstorage.p7m");
        engine.KeyStoragePath = Path.Combine(dir, "keystorage.pfx");
        engine.Password = "master";
        engine.StartServer2();
        Assert.True(engine.IsRunning());
        return engine;
    }

    // The key endpoints over the engine's file storages (TElFileCertStorage): a PFX posted is kept with its key in the
    // password-protected key storage and listed from the certificate storage, also by a second engine reading the files.
    [Fact]
    public void EngineKeepsPostedKeysInItsFileStorages()
    {
        var (key, cert) = Tests003.Pkcs7MessageTests.MakeCert(77);
        var store = new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder().Build();
        store.SetKeyEntry("k", new Org.BouncyCastle.Pkcs.AsymmetricKeyEntry(key.Private), new[] { new Org.BouncyCastle.Pkcs.X509CertificateEntry(cert) });
        var pfx = new MemoryStream();
        store.Save(pfx, "p".ToCharArray(), new Org.BouncyCastle.Security.SecureRandom());
        string body = "{\"format\": \"pfx\", \"key\": \"" + System.Convert.ToBase64String(pfx.ToArray()) + "\", \"password\": \"p\"}";
        string post = "POST /keys HTTP/1.1\r\nHost: x\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body;
        string id = System.BitConverter.ToString(System.Security.Cryptography.SHA256.Create().ComputeHash(cert.GetEncoded())).Replace("-", "");
        string dir = Path.Combine(Path.GetTempPath(), "dcws" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        var component = new DCAuthWebServer();
        try
        {
            var engine = Start(component, dir);
            string created = Exchange(engine.GetListenPort(), post);
            Assert.StartsWith("HTTP/1.1 201 ", created);
            Assert.Contains("/keys/" + id, created, System.StringComparison.OrdinalIgnoreCase);
            // Error path: the same certificate again is a conflict.
            Assert.StartsWith("HTTP/1.1 409 ", Exchange(engine.GetListenPort(), post));
            engine.StopServer2();

            engine = Start(component, dir);
            string list = Exchange(engine.GetListenPort(), "GET /keys?file=true HTTP/1.1\r\nHost: x\r\nConnection: close\r\n\r\n");
            Assert.StartsWith("HTTP/1.1 200 OK\r\n", list);
            Assert.Contains("\"id\": \"" + id + "\"", list, System.StringComparison.OrdinalIgnoreCase);
            Assert.Contains("\"store\": \"file\"", list);
            Assert.StartsWith("HTTP/1.1 200 OK\r\n", Exchange(engine.GetListenPort(), "DELETE /keys/" + id + " HTTP/1.1\r\nHost: x\r\nConnection: close\r\n\r\n"));
            engine.StopServer2();

            var keys = new SBCustomCertStorage.TElFileCertStorage { FileName = engine.KeyStoragePath, Password = "master" };
            keys.Reload();
            Assert.Equal(0, keys.Count);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
