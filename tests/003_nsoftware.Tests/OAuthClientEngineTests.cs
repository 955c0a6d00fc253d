using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SBHTTPSClient;
using Xunit;

namespace Tests003
{
    // The OAuthClient component's engine (Core.OAuthClient2 over TElSimpleOAuth2Client and TElHTTPSClient): a client-credentials
    // grant against a token endpoint on 127.0.0.1. The HTTPS client's Post refuses at the licence check.
    public class OAuthClientEngineTests
    {
        // Serves one request with the given answer; returns what it received.
        static Task<string> Peer(TcpListener listener, string status, string json)
        {
            return Task.Run(() =>
            {
                using (var c = listener.AcceptTcpClient())
                {
                    c.ReceiveTimeout = 10000;
                    var s = c.GetStream();
                    var got = new StringBuilder();
                    var buf = new byte[8192];
                    while (true)
                    {
                        string t = got.ToString();
                        int end = t.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                        if (end >= 0 && t.Length >= end + 4 + int.Parse(System.Text.RegularExpressions.Regex.Match(t, @"Content-Length: (\d+)").Groups[1].Value)) break;
                        int n = s.Read(buf, 0, buf.Length);
                        if (n == 0) break;
                        got.Append(Encoding.ASCII.GetString(buf, 0, n));
                    }
                    var back = Encoding.ASCII.GetBytes(status + "\r\nContent-Type: application/json\r\nContent-Length: " + json.Length + "\r\nConnection: close\r\n\r\n" + json);
                    s.Write(back, 0, back.Length);
                    return got.ToString();
                }
            });
        }

        static Core.OAuthClient2 NewEngine(int port)
        {
            var engine = new Core.OAuthClient2(null, null);
            engine.SetGrantType(3);
            engine.SetClientId("app");
            engine.SetClientSecret("s3cret");
            engine.SetScope("read");
            engine.SetTokenUrl("http://127.0.0.1:" + port + "/token");
            return engine;
        }

        [Fact]
        public void ClientCredentialsGrantOverLoopback()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                var engine = NewEngine(port);
                var peer = Peer(listener, "HTTP/1.1 200 OK", "{\"access_token\":\"tok-9\",\"token_type\":\"Bearer\",\"expires_in\":600}");
                // Authorize's steps: PrepareClient, then TElSimpleOAuth2Client.PerformSimpleFlow up to the refusing Post,
                // Post's own steps after its licence check (as TElHTTPSClient's tests drive them), and the answer to Process.
                engine.PrepareClient();
                var client = engine.FClient;
                TElHTTPSClient http = engine.FTransport;
                client.CloseSession();
                client.CheckHttpClient();
                var oauth = client.CreateOAuthClient();
                var request = oauth.Start();
                http.RequestParameters.CustomHeaders.Assign(request.Header);
                http.FDataStreams.Clear();
                http.FDataStreams.Add(new SBStreams.TElDataStream(new MemoryStream(request.Body), true));
                http.RequestParameters.ContentLength = -1;
                http.FRequestMethod = 2;
                http.ResetConnectionComplete();
                http.InitiateRequest(2, request.URL);
                http.InitBeforeSending();
                http.Open();
                http.FConnStage = TSBHTTPClientConnStage.csRequest;
                Assert.Equal(0, http.PerformExchange());
                http.Close(false);
                Assert.Equal(200, http.ServerStatusCode);
                Assert.Null(oauth.Process(http.ResponseHeaders, ((MemoryStream)client.FHttpOutput).ToArray()));

                Assert.StartsWith("POST /token HTTP/1.1\r\n", peer.Result);
                Assert.Contains("Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("app:s3cret")) + "\r\n", peer.Result);
                Assert.EndsWith("\r\n\r\ngrant_type=client_credentials&scope=read", peer.Result);
                Assert.Equal("tok-9", oauth.AccessToken);
                Assert.Equal("Bearer", oauth.TokenType);
                Assert.Equal(600, oauth.ExpiresIn);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void AuthorizeStopsAtLicenceCheck()
        {
            var engine = NewEngine(1);
            // The engine wraps the HTTPS client's licence error (EElLicenseError) in its own error.
            var e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => engine.Authorize());
            Assert.IsType<SBBaseClasses.EElLicenseError>(e.InnerException);
            Assert.Equal("", engine.FClient.FAccessToken);
        }
    }
}
