using System;
using System.Text;
using SBKMIPEncodingCommon;
using Xunit;

namespace Tests003
{
    /// <summary>The KMIP JSON encoder through the client engine, and the engine's http:// transport to KMIPServer's engine over
    /// its HTTP server transport on 127.0.0.1 (TElHTTPSClient.Post stops at the refusing licence check: the steps after it).</summary>
    public class KMIPJSONTests
    {
        static Core.KMIPClient2 Engine(string url)
        {
            var engine = new Core.KMIPClient2(new nsoftware.SecureBlackbox.KMIPClient(), new object());
            engine.SetServerUrl(url);
            engine.SetUserName("user");
            engine.SetPassword("secret");
            engine.EncodingType = 2;
            return engine;
        }

        [Fact]
        public void RequestRoundTripsThroughJson()
        {
            var engine = Engine("http://127.0.0.1/");
            engine.PrepareClientRequest();
            var template = new SBKMIPAttributes.TElKMIPTemplateAttribute();
            template.AddCryptographicUsageMask(12);
            template.AddCryptographicAlgorithm(3);
            template.AddCryptographicLength(128);
            engine.FClient.CreateObject(2, template, null);
            byte[] json = engine.EncodeRequest();
            string text = Encoding.UTF8.GetString(json);
            Assert.Contains("{\"tag\":\"AttributeValue\",\"type\":\"Enumeration\",\"value\":\"AES\"}", text);
            Assert.Contains("\"value\":\"Encrypt|Decrypt\"", text);
            var node = new TElKMIPNode();
            engine.CurrentEncoder().Decode(json, node);
            Assert.Equal(text, Encoding.UTF8.GetString(engine.CurrentEncoder().Encode(node)));
            // Malformed JSON is refused.
            Assert.ThrowsAny<Exception>(() => engine.CurrentEncoder().Decode(Encoding.UTF8.GetBytes("{\"tag\":\"RequestMessage\",\"value\":["), new TElKMIPNode()));
        }

        [Fact]
        public void ClientEngineOverHttpToServerEngine()
        {
            var component = new nsoftware.SecureBlackbox.KMIPServer();
            component.OnKMIPAuthAttempt += (s, e) => e.Accept = e.Username == "user" && e.Password == "secret";
            string activated = null;
            component.OnActivateObject += (s, e) => { activated = e.ObjectId; e.OperationStatus = 1; };
            var server = new Core.KmipServerComponent(component, new object());
            server.WriteUseHttp(true);
            server.WriteHost("127.0.0.1");
            server.WriteListenPort(0);
            server.Start();
            try
            {
                string url = "http://127.0.0.1:" + server.ReadBoundPort() + "/kmip";
                var engine = Engine(url);
                engine.PrepareClientRequest();
                engine.FClient.ActivateObject("key-1", null);
                // The engine's SendRequest for http: its transport (Post refuses at the licence check), then the steps after it.
                var transport = new SBKMIPTransports.TElKMIPHTTPTransport();
                transport.OnGetResponse += engine.OnGetResponse;
                var client = transport.Client;
                client.RequestParameters.ContentType = SBKMIPUtils.TElKMIPUtils.GetEncoderContentType(engine.CurrentEncoder());
                client.FDataStreams.Add(new SBStreams.TElDataStream(engine.EncodeRequest()));
                client.OutputStream = transport.FResponseStream;
                client.FRequestMethod = 2;
                client.ResetConnectionComplete();
                client.InitiateRequest(2, url);
                client.InitBeforeSending();
                client.Open();
                client.FConnStage = SBHTTPSClient.TSBHTTPClientConnStage.csRequest;
                Assert.Equal(0, client.PerformExchange());
                client.Close(false);
                Assert.Equal(200, transport.RequestDone(client.ServerStatusCode));
                Assert.Equal("", engine.LastError2);
                Assert.Equal("key-1", activated);
                Assert.Throws<SBBaseClasses.EElLicenseError>(() => transport.PerformRequest(new System.IO.MemoryStream()));
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
