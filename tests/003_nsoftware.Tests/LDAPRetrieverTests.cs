using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.X509;
using SBCRL;
using SBLDAPCRL;
using SBLDAPCertRetriever;
using SBLDAPSClient;
using SBLDAPSCore;
using SBX509;
using SBX509Ext;
using Xunit;

// The LDAP CRL and CA-certificate retrievers (found through the factories the engines' RetrieverRegistrar registers, as the
// validator finds them) against a scripted LDAP peer on 127.0.0.1. Every request goes through TElLDAPSClient.SendRequest,
// which begins with the refusing CheckLicenseKey: GetCRL/RetrieveCertificate connect and end in that licence error. The test
// then takes the retriever's SearchURL steps on the client the retriever created, with SendRequest's steps after the check:
// bind, search for the URL's entry (its filter encoded as the peer expects), the value read from its attribute.
public class LDAPRetrieverTests
{
    // Serves connections one after the other; answers a bind with success and a search with the entry holding Value
    // under Attr (when Value is set) and a search done with DoneCode. Returns the messages received.
    static Task<List<byte[]>> Peer(TcpListener listener, int connections, string attr, byte[] value, int doneCode)
    {
        return Task.Run(() =>
        {
            var ops = new List<byte[]>();
            for (int n = 0; n < connections; n++)
                using (var c = listener.AcceptTcpClient())
                {
                    var s = c.GetStream();
                    s.ReadTimeout = 30000;
                    byte[] msg;
                    while ((msg = ReadTlv(s)) != null)
                    {
                        int h = msg[1] < 0x80 ? 2 : 2 + (msg[1] & 0x7F), idLen = msg[h + 1];
                        byte[] id = new byte[idLen];
                        Array.Copy(msg, h + 2, id, 0, idLen);
                        int op = msg[h + 2 + idLen];
                        ops.Add(msg);
                        byte[] done = Tlv(0x0A, (byte)doneCode).Cat(Tlv(4)).Cat(Tlv(4));
                        if (op == 0x60)
                            Write(s, id, Tlv(0x61, Tlv(0x0A, 0).Cat(Tlv(4)).Cat(Tlv(4))));
                        else if (op == 0x63)
                        {
                            if (value != null)
                                Write(s, id, Tlv(0x64, Tlv(4, Encoding.ASCII.GetBytes("cn=Test CA,o=Test")).Cat(
                                    Tlv(0x30, Tlv(0x30, Tlv(4, Encoding.ASCII.GetBytes(attr)).Cat(Tlv(0x31, Tlv(4, value))))))));
                            Write(s, id, Tlv(0x65, done));
                        }
                    }
                }
            return ops;
        });
    }

    static byte[] ReadTlv(Stream s)
    {
        int tag = s.ReadByte();
        if (tag < 0) return null;
        int len = s.ReadByte(), extra = len >= 0x80 ? len & 0x7F : 0;
        var head = new List<byte> { (byte)tag, (byte)len };
        if (extra > 0) len = 0;
        for (int i = 0; i < extra; i++) { int b = s.ReadByte(); head.Add((byte)b); len = (len << 8) | b; }
        var body = new byte[len];
        for (int got = 0; got < len; ) got += s.Read(body, got, len - got);
        return head.ToArray().Cat(body);
    }

    static void Write(Stream s, byte[] id, byte[] op)
    {
        byte[] m = Tlv(0x30, Tlv(2, id).Cat(op));
        s.Write(m, 0, m.Length);
    }

    static byte[] Tlv(int tag, params byte[] content)
    {
        var r = new List<byte> { (byte)tag };
        if (content.Length < 0x80) r.Add((byte)content.Length);
        else { r.Add(0x82); r.Add((byte)(content.Length >> 8)); r.Add((byte)content.Length); }
        r.AddRange(content);
        return r.ToArray();
    }

    // SendRequest's steps after the licence check: encode (two-pass), send, next message ID.
    static void Send(TElLDAPSClient client, TElLDAPMessage req)
    {
        byte[] buf = null;
        int len = 0;
        req.SaveToBuffer(ref buf, 0, ref len);
        buf = new byte[len];
        req.SaveToBuffer(ref buf, 0, ref len);
        client.SendData(buf, len);
        client.FCurrentMessageID++;
    }

    static TElLDAPResponse Exchange(TElLDAPSClient client, TElLDAPMessage req)
    {
        Send(client, req);
        var resp = new TElLDAPResponse();
        client.GetResponse(ref resp);
        return resp;
    }

    [Theory]
    [InlineData("certificateRevocationList;binary", true)]
    [InlineData("cACertificate;binary", true)]
    [InlineData("certificateRevocationList;binary", false)]
    public void ValueIsReadFromTheLdapEntry(string attr, bool entryExists)
    {
        var key = Tests003.X509CertificateTests.NewKey();
        byte[] der;
        if (attr.StartsWith("cACertificate"))
            der = Tests003.X509CertificateTests.MakeCert("CN=Test CA,O=Test", "CN=Test CA,O=Test", key, key.Private, DateTime.UtcNow);
        else
        {
            var g = new X509V2CrlGenerator();
            g.SetIssuerDN(new X509Name("CN=Test CA,O=Test"));
            g.SetThisUpdate(DateTime.UtcNow);
            der = g.Generate(new Asn1SignatureFactory("SHA256WithRSA", key.Private)).GetEncoded();
        }
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            string location = "ldap://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/cn=Test%20CA,o=Test?" + attr + "?base?(&(objectClass=pkiCA)(cn=Test*))";
            var peer = Peer(listener, 2, attr, entryExists ? der : null, entryExists ? 0 : 32);
            new Core.RetrieverRegistrar().RegisterFactories();
            TElLDAPSClient client;
            var uri = TSBGeneralName.gnUniformResourceIdentifier;
            if (attr.StartsWith("cACertificate"))
            {
                var r = Assert.IsType<TElLDAPCertificateRetriever>(SBCertRetriever.__Global.CertificateRetrieverManagerAddRef().FindCertificateRetrieverByLocation(uri, location, null));
                Assert.Throws<SBBaseClasses.EElLicenseError>(() => r.RetrieveCertificate(null, uri, location));
                client = r.LDAPSClient;
            }
            else
            {
                var r = Assert.IsType<TElLDAPCRLRetriever>(SBCRLStorage.__Global.CRLManagerAddRef().FindCRLRetriever(uri, location, null));
                Assert.Throws<SBBaseClasses.EElLicenseError>(() => r.GetCRL(null, null, uri, location));
                client = r.LDAPSClient;
            }

            // SearchURL's steps after the licence check, on the retriever's client.
            client.Close(false);
            var url = new TElLDAPURL(location);
            client.Address = url.Host;
            client.Port = url.Port;
            client.Open();
            Assert.True(((TElLDAPBindResponseMessage)Exchange(client, new TElLDAPSimpleBindMessage(client.FCurrentMessageID, "", ""))[0]).Success);
            var resp = Exchange(client, new TElLDAPSearchMessage(client.FCurrentMessageID, url.DN, url.Scope, url.Filter, new[] { url.Attributes[0] }, false));
            var done = (TElLDAPResultMessage)resp[resp.Count - 1];
            Send(client, new TElLDAPUnbindMessage(client.FCurrentMessageID));
            client.Close(false);
            Assert.True(peer.Wait(30000));
            Assert.Equal(3, peer.Result.Count);
            // The URL's filter as the search carries it: and [0] { equalityMatch [3], substrings [4] { initial [0] } }.
            byte[] filter = Tlv(0xA0, Tlv(0xA3, Tlv(4, Encoding.ASCII.GetBytes("objectClass")).Cat(Tlv(4, Encoding.ASCII.GetBytes("pkiCA")))).Cat(
                Tlv(0xA4, Tlv(4, Encoding.ASCII.GetBytes("cn")).Cat(Tlv(0x30, Tlv(0x80, Encoding.ASCII.GetBytes("Test")))))));
            Assert.Contains(BitConverter.ToString(filter), BitConverter.ToString(peer.Result[1]));
            Assert.Contains(BitConverter.ToString(Tlv(4, Encoding.ASCII.GetBytes("cn=Test CA,o=Test"))), BitConverter.ToString(peer.Result[1]));
            Assert.Contains(BitConverter.ToString(Tlv(0x30, Tlv(4, Encoding.ASCII.GetBytes(attr)))), BitConverter.ToString(peer.Result[1]));
            if (!entryExists)
            {
                Assert.Equal(1, resp.Count);
                Assert.False(done.Success);
                Assert.Equal(32, done.ResultCode);
                return;
            }
            Assert.True(done.Success);
            byte[] value = Assert.IsType<TElLDAPSearchEntryMessage>(resp[0]).get_ByType(attr)[0].Value;
            if (attr.StartsWith("cACertificate"))
            {
                var cert = new TElX509Certificate();
                Assert.Equal(0, cert.LoadFromBufferAuto(value, 0, value.Length, ""));
                Assert.Equal(der, cert.CertificateBinary);
            }
            else
            {
                var crl = new TElCertificateRevocationList();
                Assert.Equal(0, crl.LoadFromBuffer(value, 0, value.Length));
                Assert.Equal(der, crl.CRLBinary);
            }
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void SearchFilterGroupsEachChangeOfOperator()
    {
        // (a=1) and-ed, then or (b=2), then and (c=3): the last condition is and-ed with the whole or-group.
        var filter = new TElLDAPSSearchFilter(TSBLDAPSLogicalOperator.loAnd, "a", TSBLDAPSEquality.leEqual, "1");
        filter.AddCondition(TSBLDAPSLogicalOperator.loOr, "b", TSBLDAPSEquality.leEqual, "2");
        filter.AddCondition(TSBLDAPSLogicalOperator.loAnd, "c", TSBLDAPSEquality.leEqual, "3");
        Assert.Equal("(&(|(&(a=1))(b=2))(c=3))", filter.ToString());
    }

    [Fact]
    public void SearchFilterEscapesSpecialCharactersInValue()
    {
        var filter = new TElLDAPSSearchFilter(TSBLDAPSLogicalOperator.loAnd, "cn", TSBLDAPSEquality.leEqual, "a*b(c)\\d");
        filter.AddCondition(TSBLDAPSLogicalOperator.loAnd, "sn", TSBLDAPSEquality.leAny);
        Assert.Equal("(&(cn=a\\2ab\\28c\\29\\5cd)(sn=*))", filter.ToString());
    }

    [Fact]
    public void SearchFilterWithOneConditionHasNoOperator()
    {
        Assert.Equal("(cn=x)", new TElLDAPSSearchFilter(TSBLDAPSLogicalOperator.loAnd, "cn", TSBLDAPSEquality.leEqual, "x").ToString());
    }
}

static class LdapTestBytes
{
    public static byte[] Cat(this byte[] a, byte[] b)
    {
        var r = new byte[a.Length + b.Length];
        Buffer.BlockCopy(a, 0, r, 0, a.Length);
        Buffer.BlockCopy(b, 0, r, a.Length, b.Length);
        return r;
    }
}
