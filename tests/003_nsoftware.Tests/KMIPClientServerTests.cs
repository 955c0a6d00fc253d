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
    /// KMIP: the client engine (TElKMIPClient over the TLS transport) and the server (TElKMIPServer.Process behind the TLS server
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
            var attributes = new System.Collections.Generic.Dictionary<string, SBKMIPAttributes.TElKMIPAttributesList>();
            server.ResponseMessage.ProtocolVersion.Major = 1;
            server.ResponseMessage.ProtocolVersion.Minor = 4;
            server.ObribeMexationValidate += (object s, long c, TElKMIPCredentialList a, ref bool ok) => ok = a.Count == 1;
            server.OnRegisterObject += (object s, long c, TElKMIPRegisterRequest r, ref int st) =>
            {
                string id = (store.Count + 1).ToString();
                store[id] = r.RegisteredObject;
                attributes[id] = new SBKMIPAttributes.TElKMIPAttributesList();
                attributes[id].AddState(1);
                server.RegisterObject(0, id, null, r.UniqueID);
            };
            server.OnCreateObject += (object s, long c, TElKMIPCreateRequest r, ref int st) =>
            {
                var bits = (SBKMIPAttributes.TElKMIPCryptographicLengthAttribute)r.TemplateAttribute.GetItemByName("Cryptographic Length");
                var material = new byte[bits.Value / 8];
                new Random(1).NextBytes(material);
                string id = (store.Count + 1).ToString();
                store[id] = AesKey(material);
                attributes[id] = new SBKMIPAttributes.TElKMIPAttributesList();
                attributes[id].AddState(1);
                server.CreateObject(0, r.ObjectType, id, null, r.UniqueID);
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
            server.OnGetAttributes += (object s, long c, TElKMIPGetAttributesRequest r, ref int st) =>
            {
                if (!attributes.TryGetValue(r.UniqueIdentifier, out var all)) { st = server.BaseFailureResponse(r.Operation, (int)TElKMIPResultReason.mrrItemNotFound, r.UniqueID); return; }
                var named = new SBKMIPAttributes.TElKMIPAttributesList();
                for (int i = 0; i < all.Count; i++)
                    for (int j = 0; j < r.AttributeNamesCount; j++)
                        if (all[i].Name == r[j]) named.Add(all[i]);
                server.GetAttributes(0, r.UniqueIdentifier, named, r.UniqueID);
            };
            server.OnAddAttribute += (object s, long c, TElKMIPAddAttributeRequest r, ref int st) =>
            {
                attributes[r.UniqueIdentifier].Add(r.Attribute);
                server.AddAttribute(0, r.UniqueIdentifier, r.Attribute, r.UniqueID);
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

        /// <summary>TElKMIPServer behind the TLS server transport on 127.0.0.1 (the owner's part of the simple server: decode, process, encode, submit).</summary>
        internal static SBKMIPServerTransports.TElKMIPTLSServerTransport Listen(SBKMIPServer.TElKMIPServer server)
        {
            var listener = new SBKMIPServerTransports.TElKMIPTLSServerTransport { Host = "127.0.0.1", UseTLS = true };
            var certs = new SBCustomCertStorage.TElMemoryCertStorage();
            certs.Add(TLSServerTests.ServerCertificate().NativeCertificate, true);
            listener.CertStorage = certs;
            listener.OnRequestReceived += (id, type, data, reply) => reply.Submit(type, Wire(server.Process(Read<TElKMIPRequestMessage>(data))));
            listener.Start(0);
            return listener;
        }

        [Fact]
        public void ClientEngineAddsListsReadsAndRemovesKeys()
        {
            var store = new System.Collections.Generic.Dictionary<string, TElKMIPObject>();
            var listener = Listen(KeyServer(store));
            try
            {
                // The engine as the KMIPClient component makes it, the component as its event sink.
                var component = new nsoftware.SecureBlackbox.KMIPClient();
                component.OnTLSCertValidate += (s, e) => e.Accept = true;
                var engine = new Core.KMIPClient2(component, new object());
                engine.SetServerUrl("kmips://127.0.0.1:" + listener.BoundPort);
                engine.SetUserName("user");
                engine.SetPassword("secret");
                byte[] material = new byte[32];
                new Random(9).NextBytes(material);
                var key = new SBSymmetricCrypto.TElSymmetricKeyMaterial(SBConstants.__Global.SB_ALGORITHM_CNT_AES256) { Key = material };
                var pinned = new Core.CryptoKey2();
                pinned.AssignKey(key);
                engine.SetPinnedKey(pinned);

                string id = engine.AddKey("", false);
                Assert.Equal("1", id);
                Assert.Equal("2", engine.GenerateKey("AES", "", "", 128, "", false));
                engine.List(0, "objectid", 0, 0, false);
                Assert.Equal(2, engine.GetObjectCache().Count);
                engine.SetPinnedKey(null);
                engine.ReadKey(id);
                Assert.Equal(material, ((SBSymmetricCrypto.TElSymmetricKeyMaterial)engine.GetPinnedKey().NativeKey).Key);
                engine.SetAttribute(id, "Object Group", "keys", false);
                Assert.Equal("keys", engine.ReadAttribute(id, "Object Group"));
                engine.Remove(id);
                Assert.Equal(new[] { "2" }, store.Keys);
                // An unknown object id: the server's Item Not Found comes back as the engine's error.
                var e = Assert.ThrowsAny<Exception>(() => engine.ReadKey(id));
                Assert.Contains("Object not found", e.Message);
                // The component's own methods stop at the refusing licence check.
                Assert.Throws<System.ComponentModel.LicenseException>(() => component.ReadKey(id));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void StreamedEncryptOutputsEveryPiece()
        {
            var server = KeyServer(new System.Collections.Generic.Dictionary<string, TElKMIPObject>());
            var pieces = new System.Collections.Generic.List<int>();
            // The server "encrypts" each piece by inverting its bytes.
            server.OnEncrypt += (object s, long c, TElKMIPEncryptRequest r, ref int st) =>
            {
                pieces.Add(r.Data.Length);
                var output = new byte[r.Data.Length];
                for (int i = 0; i < output.Length; i++) output[i] = (byte)~r.Data[i];
                server.Encrypt(0, r.UniqueIdentifier, output, null, new byte[] { 7 }, r.UniqueID);
            };
            var listener = Listen(server);
            try
            {
                var component = new nsoftware.SecureBlackbox.KMIPClient();
                component.OnTLSCertValidate += (s, e) => e.Accept = true;
                var engine = new Core.KMIPClient2(component, new object());
                engine.SetServerUrl("kmips://127.0.0.1:" + listener.BoundPort);
                engine.SetUserName("user");
                engine.SetPassword("secret");
                engine.SetConfig("BlockSize", "16");
                byte[] data = new byte[40];
                new Random(5).NextBytes(data);
                engine.SetInputBuffer(data);
                engine.Encrypt("1", "AES", new byte[16], "CBC", "", 0);
                Assert.Equal(new[] { 16, 16, 8 }, pieces);
                var expected = new byte[data.Length];
                for (int i = 0; i < data.Length; i++) expected[i] = (byte)~data[i];
                Assert.Equal(expected, engine.GetOutputBuffer());
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
