using System;
using SBKMIPCommon;
using SBKMIPEncodingCommon;
using SBKMIPMessage;
using SBKMIPMessageEncoding;
using SBKMIPOperations;
using Xunit;

namespace Tests003
{
    /// <summary>
    /// KMIP: the client (TElKMIPClient over the TLS transport) and the server (TElKMIPServer.Process behind the TLS server
    /// transport) on 127.0.0.1, with the messages in the TTLV encoding.
    /// </summary>
    public class KMIPClientServerTests
    {
        static byte[] Wire(TElKMIPMessage m)
        {
            var n = new TElKMIPNode();
            m.SaveToNode(n);
            return new TElKMIPTTLVEncoder().Encode(n);
        }

        internal static T Read<T>(byte[] wire) where T : TElKMIPMessage, new()
        {
            var n = new TElKMIPNode();
            new TElKMIPTTLVEncoder().Decode(wire, n);
            var m = new T();
            m.LoadFromNode(n);
            return m;
        }

        internal static TElKMIPSymmetricKeyObject AesKey(byte[] material)
        {
            var key = new TElKMIPSymmetricKeyObject(1);
            key.KeyBlock.CryptographicAlgorithm = 3;
            key.KeyBlock.CryptographicLength = material.Length * 8;
            key.KeyBlock.KeyValue = new TElKMIPPlaintextKeyValue(material);
            return key;
        }

        /// <summary>A server over an in-memory key store, the way an owner wires TElKMIPServer's events.</summary>
        internal static SBKMIPServer.TElKMIPServer KeyServer(System.Collections.Generic.Dictionary<string, TElKMIPObject> store)
        {
            var server = new SBKMIPServer.TElKMIPServer();
            server.ResponseMessage.ProtocolVersion.Major = 1;
            server.ResponseMessage.ProtocolVersion.Minor = 4;
            server.ObribeMexationValidate += (object s, long c, TElKMIPCredentialList a, ref bool ok) => ok = a.Count == 1;
            server.OnRegisterObject += (object s, long c, TElKMIPRegisterRequest r, ref int st) =>
            {
                string id = (store.Count + 1).ToString();
                store[id] = r.RegisteredObject;
                server.RegisterObject(0, id, null, r.UniqueID);
            };
            server.OnGetObject += (object s, long c, TElKMIPGetRequest r, ref int st) =>
            {
                if (store.TryGetValue(r.UniqueIdentifier, out var o)) server.GetObject(0, 2, r.UniqueIdentifier, o, r.UniqueID);
                else st = server.BaseFailureResponse(r.Operation, (int)TElKMIPResultReason.mrrItemNotFound, r.UniqueID);
            };
            server.OnLocate += (object s, long c, TElKMIPLocateRequest r, ref int st) =>
            {
                var ids = new SBStringList.TElStringList();
                foreach (var k in store.Keys) ids.Add(k);
                server.Locate(0, ids, 0, r.UniqueID);
            };
            server.OnDestroyObject += (object s, long c, TElKMIPDestroyRequest r, ref int st) =>
            {
                if (store.Remove(r.UniqueIdentifier)) server.DestroyObject(0, r.UniqueIdentifier, r.UniqueID);
                else st = server.BaseFailureResponse(r.Operation, (int)TElKMIPResultReason.mrrItemNotFound, r.UniqueID);
            };
            return server;
        }

        [Fact]
        public void ServerRefusesRequestsWithoutCredentials()
        {
            var server = KeyServer(new System.Collections.Generic.Dictionary<string, TElKMIPObject>());
            var anon = new TElKMIPRequestMessage(1, 4);
            anon.AddBatchItem(8);
            var denied = Read<TElKMIPResponseMessage>(Wire(server.Process(anon)));
            Assert.Equal(1, denied.BatchCount);
            Assert.Equal(1, denied[0].ResultStatus);
            Assert.Equal(3, denied[0].ResultReason);
            Assert.Equal("Error checking authentication", denied[0].ResultMessage);
        }

        [Fact]
        public void ClientAndServerPairOverTls()
        {
            var store = new System.Collections.Generic.Dictionary<string, TElKMIPObject>();
            var server = KeyServer(store);
            var listener = new SBKMIPServerTransports.TElKMIPTLSServerTransport { Host = "127.0.0.1", UseTLS = true };
            var certs = new SBCustomCertStorage.TElMemoryCertStorage();
            certs.Add(TLSServerTests.ServerCertificate().NativeCertificate, true);
            listener.CertStorage = certs;
            // The owner's part of the simple server: decode, process, encode, submit.
            listener.OnRequestReceived += (id, type, data, reply) => reply.Submit(type, Wire(server.Process(Read<TElKMIPRequestMessage>(data))));
            listener.Start(0);
            try
            {
                // The client side as the client engine wires it: TElKMIPClient builds, the TLS transport carries.
                var client = new SBKMIPClient.TElKMIPClient();
                var transport = new SBKMIPTransports.TElKMIPTLSTransport { BaseURL = "127.0.0.1:" + listener.BoundPort };
                transport.Client.Enabled = true;
                transport.Client.OnCertificateValidate += (object s, SBX509.TElX509Certificate c, ref SBX509.TSBCertificateValidity v, ref int r) => v = SBX509.TSBCertificateValidity.cvOk;
                transport.OnGetResponse += (s, stream) => client.ProcessResponse(Read<TElKMIPResponseMessage>(SBStreams.__Global.StreamReadAll(stream)));
                var log = new System.Collections.Generic.List<string>();
                TElKMIPObject fetched = null;
                client.OnRegisterObjectCompleted += (s, r) => log.Add("registered " + r.UniqueIdentifier);
                client.OnGetObjectCompleted += (s, r) => { log.Add("get " + r.ResultStatus + " " + r.ResultMessage); fetched = r.ReturnedObject; };
                client.OnLocateCompleted += (s, r) => log.Add("located " + r.UniqueIdentifiersCount);
                client.OnDestroyObjectCompleted += (s, r) => log.Add("destroyed " + r.UniqueIdentifier);
                void Send()
                {
                    TElKMIPRequestMessage m = null;
                    client.CompleteRequest(ref m);
                    m.TimeStamp = DateTime.UtcNow;
                    Assert.Equal(200, transport.PerformRequest(new System.IO.MemoryStream(Wire(m))));
                }

                byte[] material = new byte[16];
                new Random(5).NextBytes(material);
                client.InitRequest(1, 4, false, false, 2, false);
                client.AddAuthentication(new TElKMIPPasswordCredential("user", "secret"));
                client.RegisterObject(2, AesKey(material), null, null);
                Send();
                client.InitRequest(1, 4, false, false, 2, false);
                client.AddAuthentication(new TElKMIPPasswordCredential("user", "secret"));
                client.GetObject("1", null, null);
                client.Locate(null, 10, 0, 1, 0, null);
                client.DestroyObject("1", null);
                Send();
                Assert.Equal(material, ((TElKMIPPlaintextKeyValue)((TElKMIPSymmetricKeyObject)fetched).KeyBlock.KeyValue).KeyMaterial);

                // An unknown object id: the server's Item Not Found reaches the Get completion as a failure.
                client.InitRequest(1, 4, false, false, 2, false);
                client.AddAuthentication(new TElKMIPPasswordCredential("user", "secret"));
                client.GetObject("1", null, null);
                Send();
                Assert.Equal(new[] { "registered 1", "get 0 ", "located 1", "destroyed 1", "get 1 Object not found" }, log);
                Assert.Empty(store);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}

