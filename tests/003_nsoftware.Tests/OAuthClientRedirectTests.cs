using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SBStringList;
using Xunit;

namespace Tests003
{
    // OAuthClient's authorization-code grant through its engine (Core.OAuthClient2, with the component as its event sink):
    // the redirect receiver listens on 127.0.0.1 and the test plays the browser by requesting the redirect URL. The code
    // exchange stops at the HTTPS client's refusing licence check; the token answer goes to the client's step after it.
    public class OAuthClientRedirectTests
    {
        static Core.OAuthClient2 Grant(string state, out Exception error, out string page)
        {
            // Below the system's ephemeral range: no port-0 listener of a test running alongside can take it meanwhile.
            int port = new Random().Next(20000, 30000);
            var component = new nsoftware.SecureBlackbox.OAuthClient();
            Task<string> browser = null;
            component.OnLaunchBrowser += (s, e) =>
            {
                e.Handled = true;
                browser = Task.Factory.StartNew(() =>
                {
                    using (var c = new TcpClient("127.0.0.1", port))
                    {
                        c.ReceiveTimeout = 10000;
                        var get = Encoding.ASCII.GetBytes("GET /?code=c0de&state=" + state + " HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n");
                        c.GetStream().Write(get, 0, get.Length);
                        c.Client.Shutdown(SocketShutdown.Send); // the receiver reads on past the request to the close
                        return new StreamReader(c.GetStream()).ReadToEnd();
                    }
                }, TaskCreationOptions.LongRunning); // its own thread: the pool is busy with the tests running alongside
            };
            var engine = new Core.OAuthClient2(component, null);
            engine.SetGrantType(0);
            engine.SetAuthUrl("https://127.0.0.1/authorize");
            engine.SetClientId("app");
            engine.SetRedirectUrl("http://127.0.0.1:" + port + "/");
            engine.SetState("st8");
            engine.SetTokenUrl("https://127.0.0.1/token");
            engine.SetTimeout(10000);
            error = Record.Exception(() => engine.Authorize());
            page = browser.Result;
            return engine;
        }

        [Fact]
        public void AuthorizationCodeGrantOverLoopbackRedirect()
        {
            var engine = Grant("st8", out Exception error, out string page);
            Assert.Contains("Authorization succeeded", page);
            // The redirect's code is taken; the code-for-token request stops at TElHTTPSClient.Post's licence check.
            Assert.IsType<SBBaseClasses.EElLicenseError>(error.InnerException);
            var oauth = engine.FClient.FOAuthClient;
            Assert.Equal("c0de", oauth.FCode);
            var header = new TElStringList();
            header.Add("Content-Type: application/json");
            Assert.Null(oauth.Process(header, Encoding.ASCII.GetBytes("{\"access_token\":\"tok-7\",\"token_type\":\"Bearer\",\"state\":\"st8\"}")));
            Assert.Equal("tok-7", oauth.AccessToken);
        }

        [Fact]
        public void RedirectWithWrongStateRefused()
        {
            var engine = Grant("other", out Exception error, out string page);
            Assert.Equal(174083, Assert.IsType<SBOAuth2.EElOAuth2Error>(error.InnerException).ErrorCode);
            Assert.Equal("", engine.FClient.FOAuthClient.FCode);
        }
    }
}
