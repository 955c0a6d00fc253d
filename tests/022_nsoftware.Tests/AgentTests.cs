using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using MibParsing;
using nsoftware.IPWorksSSNMP;
using Xunit;

public class AgentTests
{
    static readonly Dictionary<string, string> Table = new Dictionary<string, string>
    {
        { "1.3.6.1.2.1.1.5.0", "sensor-1" },
        { "1.3.6.1.4.1.27297.1.2", "21.5" },
    };

    /// <summary>The agent component, listening on 127.0.0.1, answering GETs from Table.</summary>
    static Snmpagent StartAgent()
    {
        var agent = new Snmpagent();
        agent.LocalHost = "127.0.0.1";
        agent.LocalPort = 0;
        agent.OnGetRequest += (s, e) =>
        {
            for (int i = 0; i < agent.Objects.Count; i++)
            {
                string value;
                if (Table.TryGetValue(agent.Objects[i].Oid, out value))
                {
                    agent.Objects[i].ObjectType = SNMPObjectTypes.otOctetString;
                    agent.Objects[i].Value = value;
                }
                else if (e.ErrorStatus == 0) { e.ErrorStatus = 2; e.ErrorIndex = i + 1; } // noSuchName
            }
            e.Respond = true;
        };
        agent.Active = true;
        return agent;
    }

    /// <summary>A v2c GET for the OIDs, encoded and decoded by the part's own message codec.</summary>
    static SnmpEngine Get(int port, params string[] oids)
    {
        var manager = new SnmpEngine(null, new object());
        var m = manager.msg;
        foreach (string oid in oids) manager.D().Add(new SnmpObjectCore(oid));
        m.Community = Encoding.ASCII.GetBytes("public");
        m.SetRequestId(77);
        byte[] request = m.EncodeMessage(1);
        using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        {
            udp.Client.ReceiveTimeout = 5000;
            udp.Send(request, request.Length, new IPEndPoint(IPAddress.Loopback, port));
            IPEndPoint from = null;
            m.ParseMessage(udp.Receive(ref from));
        }
        m.DecodeMessage();
        return manager;
    }

    [Fact]
    public void AgentAnswersGetForTwoObjects()
    {
        using (var agent = StartAgent())
        {
            SnmpEngine manager = Get(agent.LocalPort, "1.3.6.1.2.1.1.5.0", "1.3.6.1.4.1.27297.1.2");
            Assert.Equal(0xa2, manager.msg.PduType);
            Assert.Equal(77, manager.msg.RequestId);
            Assert.Equal(0, manager.msg.ErrorStatus);
            Assert.Equal("sensor-1", manager.E("1.3.6.1.2.1.1.5.0", false));
            Assert.Equal("21.5", manager.E("1.3.6.1.4.1.27297.1.2", false));
        }
    }

    [Fact]
    public void AgentAnswersUnknownOidWithNoSuchName()
    {
        using (var agent = StartAgent())
        {
            SnmpMessage r = Get(agent.LocalPort, "1.3.6.1.2.1.1.5.0", "1.3.6.1.9.9.9.0").msg;
            Assert.Equal(2, r.ErrorStatus);
            Assert.Equal(2, r.ErrorIndex);
        }
    }

    [Fact]
    public void TrapManagerReceivesV2cTrapFromAgentEngine()
    {
        var got = new ManualResetEvent(false);
        string trapOid = null, value = null; int version = 0;
        using (var trapmgr = new Snmptrapmgr())
        using (var agent = new Snmpagent())
        {
            trapmgr.LocalHost = "127.0.0.1";
            trapmgr.LocalPort = 0;
            trapmgr.OnTrap += (s, e) =>
            {
                trapOid = e.TrapOID; version = e.SNMPVersion;
                value = trapmgr.Objects[2].Value;
                got.Set();
            };
            trapmgr.Active = true;
            // SendTrap/Config check the licence; the engine the agent created is driven directly.
            var engine = (SnmpEngine)typeof(Snmpagent).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(agent);
            engine.SetLocalHost("127.0.0.1");
            engine.SetLocalPort(0);
            engine.DoConfig("TrapPort=" + trapmgr.LocalPort);
            agent.Objects.Add(new SNMPObject("1.3.6.1.2.1.1.3.0", null, SNMPObjectTypes.otTimeTicks) { Value = "1234" });
            agent.Objects.Add(new SNMPObject("1.3.6.1.6.3.1.1.4.1.0", null, SNMPObjectTypes.otObjectId) { Value = "1.3.6.1.4.1.27297.0.1" });
            agent.Objects.Add(new SNMPObject("1.3.6.1.4.1.27297.1.2", null, SNMPObjectTypes.otOctetString) { Value = "21.5" });
            engine.DoSendTrap("127.0.0.1", "1.3.6.1.4.1.27297.0.1");
            Assert.True(got.WaitOne(5000));
            Assert.Equal(2, version);
            Assert.Equal("1.3.6.1.4.1.27297.0.1", trapOid);
            Assert.Equal("21.5", value);
        }
    }

    [Theory]
    [InlineData("auth-secret", 0)]     // right password: the trap arrives decrypted, level 2 (auth+priv)
    [InlineData("wrong-secret", 308)]  // wrong password: the digest fails, a bad packet 308
    public void TrapManagerChecksV3TrapFromAgentEngine(string password, int expectedError)
    {
        var done = new ManualResetEvent(false);
        int level = -1, error = 0; string value = null;
        using (var trapmgr = new Snmptrapmgr())
        using (var agent = new Snmpagent())
        {
            trapmgr.LocalHost = "127.0.0.1";
            trapmgr.LocalPort = 0;
            trapmgr.OnGetUserPassword += (s, e) =>
            {
                e.Password = e.PasswordType == 1 ? password : "priv-secret";
                e.EncryptionAlgorithm = 2; // SHA1 for the digest, AES for privacy
            };
            trapmgr.OnTrap += (s, e) => { level = e.SecurityLevel; value = trapmgr.Objects[2].Value; done.Set(); };
            trapmgr.OnBadPacket += (s, e) => { error = e.ErrorCode; done.Set(); };
            trapmgr.Active = true;
            var engine = (SnmpEngine)typeof(Snmpagent).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(agent);
            engine.SetLocalHost("127.0.0.1");
            engine.SetLocalPort(0);
            engine.DoConfig("TrapPort=" + trapmgr.LocalPort);
            engine.D().Add(new SnmpObjectCore("1.3.6.1.2.1.1.3.0", Encoding.ASCII.GetBytes("1234"), 0x43));
            engine.D().Add(new SnmpObjectCore("1.3.6.1.6.3.1.1.4.1.0", Encoding.ASCII.GetBytes("1.3.6.1.4.1.27297.0.1"), 0x06));
            engine.D().Add(new SnmpObjectCore("1.3.6.1.4.1.27297.1.2", Encoding.ASCII.GetBytes("21.5"), 0x04));
            engine.SendSecureTrap("127.0.0.1", "1.3.6.1.4.1.27297.0.1", "sensor", 2, "auth-secret", 2, "priv-secret");
            Assert.True(done.WaitOne(10000));
            Assert.Equal(expectedError, error);
            if (expectedError == 0) { Assert.Equal(2, level); Assert.Equal("21.5", value); }
        }
    }
}
