using System;
using System.IO;
using System.Net;
using Core;
using nsoftware.SecureBlackbox;
using SBHTTPSClient;
using Xunit;

// HTTP Digest authentication (MD5, qop=auth): the HTTPServer engine on 127.0.0.1 with a user and AuthDigest, requested by
// the HTTPClient engine with UseDigestAuth (PerformRequest's loop after its refusing licence check: the 401 challenge, then
// the answered request) and by .NET's HttpWebRequest (right and wrong password).
public class HTTPDigestTests
{
    static string Get(HttpRequestClient engine, string url)
    {
        engine.BeginSession();
        Stream output = engine.GetOutputTarget();
        TElHTTPSClient client = engine.FClient;
        client.OutputStream = output;
        client.FRequestMethod = 1;
        client.ResetConnectionComplete();
        do
        {
            client.FActualCurrURL = string.IsNullOrEmpty(client.FRelocationURL) ? url : client.FRelocationURL;
            client.InitiateRequest(1, client.FActualCurrURL);
            client.InitBeforeSending();
            client.FDoReconnect = false;
            if (!client.Active)
                client.Open();
            client.FConnStage = TSBHTTPClientConnStage.csRequest;
            client.FPrevHost = client.FTargetHost;
            client.FPrevPort = (ushort)client.FTargetPort;
            Assert.Equal(0, client.PerformExchange());
            if (!client.FCurrentKeepAlive && client.Active)
                client.Close(false);
            else if (client.FDoReconnect)
                client.ResetConnectionPartial();
        } while (client.FDoReconnect);
        engine.ResponseBytes = StreamUtils.ReadAllBytes(output);
        engine.StartSession();
        client.Close(true);
        return engine.GetStatusCode() + " " + engine.GetResponseText();
    }

    [Fact]
    public void ServerAndClientEnginesDigest()
    {
        var component = new HTTPServer();
        var server = new HttpsServerComponent(component, new object());
        component.OnGetRequest += (s, e) =>
        {
            server.WriteResponseString(e.ConnectionID, "hi " + server.ReadRequestUsername(e.ConnectionID), "text/plain", "");
            e.Handled = true;
        };
        server.GetActiveList().Add(new UserAccount2("user", false, "secret", 0, 0, "", null));
        server.SetAuthDigest(true);
        server.SetHost("127.0.0.1");
        server.SetPort(0);
        server.Start();
        string url = "http://127.0.0.1:" + server.GetBoundPort() + "/doc";
        try
        {
            var engine = new HttpRequestClient(null, null);
            engine.SetAuthFlags(2);
            engine.FClient.RequestParameters.Username = "user";
            engine.FClient.RequestParameters.Password = "secret";
            Assert.Equal("200 hi user", Get(engine, url));

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Credentials = new NetworkCredential("user", "secret");
            using (var response = (HttpWebResponse)request.GetResponse())
                Assert.Equal("hi user", new StreamReader(response.GetResponseStream()).ReadToEnd());

            // Error path: a wrong password is refused with 401.
            request = (HttpWebRequest)WebRequest.Create(url);
            request.Credentials = new NetworkCredential("user", "wrong");
            var e = Assert.Throws<WebException>(() => request.GetResponse());
            Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)e.Response).StatusCode);
        }
        finally
        {
            server.Stop();
        }
    }
}
