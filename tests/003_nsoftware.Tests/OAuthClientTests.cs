using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SBOAuth2;
using SBStringList;
using Xunit;

namespace Tests003
{
    // The OAuth 2.0 client unit (TElOAuth2Client) against a token endpoint on 127.0.0.1: Start builds the client-credentials
    // request, the test carries it over a socket, Process reads the answer.
    public class OAuthClientTests
    {
        // Serves one request; returns what it received. The answer is given as status line and JSON body.
        static Task<string> Serve(TcpListener listener, string status, string json)
        {
            return Task.Run(() =>
            {
                using (var c = listener.AcceptTcpClient())
                {
                    c.ReceiveTimeout = 10000;
                    var s = c.GetStream();
                    var buf = new byte[8192];
                    var got = new StringBuilder();
                    while (true)
                    {
                        string t = got.ToString();
                        int end = t.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                        if (end >= 0)
                        {
                            int len = int.Parse(System.Text.RegularExpressions.Regex.Match(t, @"Content-Length: (\d+)").Groups[1].Value);
                            if (t.Length >= end + 4 + len) break;
                        }
                        int n = s.Read(buf, 0, buf.Length);
                        if (n == 0) break;
                        got.Append(Encoding.ASCII.GetString(buf, 0, n));
                    }
                    var body = Encoding.UTF8.GetBytes(json);
                    var head = Encoding.ASCII.GetBytes(status + "\r\nContent-Type: application/json;charset=UTF-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    s.Write(head, 0, head.Length);
                    s.Write(body, 0, body.Length);
                    return got.ToString();
                }
            });
        }

        // Sends the unit's request and hands its answer (status line, header lines, body) back to Process.
        static string Exchange(TElOAuth2Client client, int port, string status, string json)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            try
            {
                var server = Serve(listener, status, json);
                TElOAuth2Request req = client.Start();
                var uri = new Uri(req.URL);
                var sb = new StringBuilder("POST " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Authority + "\r\n");
                for (int i = 0; i < req.Header.Count; i++) sb.Append(req.Header[i]).Append("\r\n");
                sb.Append("\r\n");
                byte[] answer;
                using (var c = new TcpClient("127.0.0.1", port))
                {
                    var s = c.GetStream();
                    var head = Encoding.ASCII.GetBytes(sb.ToString());
                    s.Write(head, 0, head.Length);
                    s.Write(req.Body, 0, req.Body.Length);
                    var ms = new System.IO.MemoryStream();
                    s.CopyTo(ms);
                    answer = ms.ToArray();
                }
                string text = Encoding.UTF8.GetString(answer);
                int split = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                var header = new TElStringList();
                foreach (var line in text.Substring(0, split).Split(new[] { "\r\n" }, StringSplitOptions.None)) header.Add(line);
                Assert.True(server.Wait(10000));
                try { client.Process(header, Encoding.UTF8.GetBytes(text.Substring(split + 4))); }
                finally { header.Dispose(); }
                return server.Result;
            }
            finally { listener.Stop(); }
        }

        static TElOAuth2Client NewClient(int port, string secret)
        {
            return new TElOAuth2Client { GrantType = TSBOAuth2GrantType.oauthClientCredentials, ClientID = "app", ClientSecret = secret, Scope = "read write", TokenURL = "http://127.0.0.1:" + port + "/token" };
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0); l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop(); return p;
        }

        [Fact]
        public void ClientCredentialsGrantReadsToken()
        {
            int port = FreePort();
            var client = NewClient(port, "s3cret");
            DateTime before = DateTime.UtcNow;
            string request = Exchange(client, port, "HTTP/1.1 200 OK", "{\"access_token\":\"tok-123\",\"token_type\":\"Bearer\",\"expires_in\":3600}");

            Assert.StartsWith("POST /token HTTP/1.1\r\n", request);
            Assert.Contains("Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("app:s3cret")) + "\r\n", request);
            Assert.Contains("Content-Type: application/x-www-form-urlencoded", request);
            Assert.EndsWith("\r\n\r\ngrant_type=client_credentials&scope=read%20write", request);
            Assert.True(client.Complete);
            Assert.Equal("tok-123", client.AccessToken);
            Assert.Equal("Bearer", client.TokenType);
            Assert.Equal(3600, client.ExpiresIn);
            Assert.InRange((client.ExpiresAt - before).TotalSeconds, 3599, 3700);
        }

        [Fact]
        public void TokenAnswerWithoutStateIsTakenWhenStateIsSet()
        {
            // A token endpoint's JSON answer carries no state member (RFC 6749 5.1), whatever State the client set.
            int port = FreePort();
            var client = NewClient(port, "s3cret");
            client.State = "st-42";
            Exchange(client, port, "HTTP/1.1 200 OK", "{\"access_token\":\"tok-9\",\"token_type\":\"Bearer\"}");
            Assert.True(client.Complete);
            Assert.Equal("tok-9", client.AccessToken);
        }

        [Fact]
        public void InvalidClientAnswerRaisesServerError()
        {
            int port = FreePort();
            var client = NewClient(port, "wrong");
            var e = Assert.Throws<EElOAuth2ServerError>(() => Exchange(client, port, "HTTP/1.1 400 Bad Request", "{\"error\":\"invalid_client\",\"error_description\":\"bad secret\"}"));
            Assert.Equal("invalid_client", e.Error);
            Assert.Equal("bad secret", e.Description);
            Assert.Equal("", client.AccessToken);
        }
    }
}
