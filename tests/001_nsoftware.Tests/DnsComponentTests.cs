using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// DNS behind its licence check: the component is the listener of the DnsResolver it would create; a peer on
// 127.0.0.1 answers each UDP query by echoing the question with the given rcode (and an A record when asked).
public class DnsComponentTests {
  static void Answer(UdpClient server, int rcode, bool withA) {
    new Thread(() => {
      try {
        IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
        List<byte> r = new List<byte>(server.Receive(ref from));
        r[2] = 0x81; r[3] = (byte)(0x80 | rcode);
        if (withA) { r[7] = 1; r.AddRange(new byte[] { 0xC0, 12, 0, 1, 0, 1, 0, 0, 0, 60, 0, 4, 127, 0, 0, 5 }); }
        server.Send(r.ToArray(), r.Count, from);
      } catch (Exception) { }
    }) { IsBackground = true }.Start();
  }

  [Fact]
  public void DnsQueryGetsAnAddressAndNameErrorGivesNoRecords() {
    using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
      DNS dns = NetworkComponentTests.Component<DNS>((c, s) => new DnsResolver(c, s));
      DnsResolver e = NetworkComponentTests.Engine<DnsResolver>(dns);
      List<string> got = new List<string>();
      dns.OnResponse += (o, a) => got.Add(a.Domain + " " + a.StatusCode + " " + a.Description);
      e.SetServer("127.0.0.1"); e.SetPort(((IPEndPoint)server.Client.LocalEndPoint).Port);
      Answer(server, 0, true);
      e.Query("host.test");
      Assert.Equal("host.test 0 OK", got[0]);
      Assert.Equal("127.0.0.5", dns.Records[0].FieldValue);
      Answer(server, 3, false); // NXDOMAIN
      e.Query("missing.test");
      Assert.Equal("missing.test 100 No records were found.", got[1]);
      Assert.Equal(0, dns.Records.Count);
    }
  }

  [Fact]
  public void RecordDataIsTheRecordsOwnBytes() {
    using (UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
      DNS dns = NetworkComponentTests.Component<DNS>((c, s) => new DnsResolver(c, s));
      DnsResolver e = NetworkComponentTests.Engine<DnsResolver>(dns);
      e.SetServer("127.0.0.1"); e.SetPort(((IPEndPoint)server.Client.LocalEndPoint).Port);
      Answer(server, 0, true);
      e.Query("host.test");
      Assert.Equal(new byte[] { 127, 0, 0, 5 }, dns.Records[0].RecordDataB);
      Assert.Equal(60, dns.Records[0].TTL);
    }
  }
}
