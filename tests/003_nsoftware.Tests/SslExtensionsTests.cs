using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading.Tasks;
using SBSSLCommon;
using Xunit;

// The TLS engine (TElSSLClass/TElSSLClient, the simple SSL client/server, sockets) is absent from the first commit, so
// the SBSSLCommon hello extensions are tested at the unit level against the ClientHello of a real TLS client (SslStream).
public class SslExtensionsTests
{
    static Dictionary<int, byte[]> ClientHelloExtensions()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        using (var client = new TcpClient())
        {
            client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            var ssl = new SslStream(client.GetStream(), false, (s, c, ch, e) => true);
            Task.Run(() => { try { ssl.AuthenticateAsClient("localhost"); } catch { } });
            using (var peer = listener.AcceptTcpClient())
            {
                var stream = peer.GetStream();
                stream.ReadTimeout = 10000;
                byte[] head = Read(stream, 5), hello = Read(stream, head[3] << 8 | head[4]);
                listener.Stop();
                // ClientHello: type, length(3), version(2), random(32), session id, cipher suites, compression, extensions.
                int p = 38;
                p += 1 + hello[p];
                p += 2 + (hello[p] << 8 | hello[p + 1]);
                p += 1 + hello[p];
                int end = p + 2 + (hello[p] << 8 | hello[p + 1]);
                var result = new Dictionary<int, byte[]>();
                for (p += 2; p < end; )
                {
                    int type = hello[p] << 8 | hello[p + 1], len = hello[p + 2] << 8 | hello[p + 3];
                    var data = new byte[len];
                    System.Array.Copy(hello, p + 4, data, 0, len);
                    result[type] = data;
                    p += 4 + len;
                }
                return result;
            }
        }
    }

    static byte[] Read(NetworkStream s, int n)
    {
        var b = new byte[n];
        for (int got = 0; got < n; )
            got += s.Read(b, got, n - got);
        return b;
    }

    [Fact]
    public void ExtensionsEncodeAndReadAsARealClientHelloHasThem()
    {
        var ext = ClientHelloExtensions();

        var sni = new TElServerNameSSLExtension();
        sni[sni.Add()].Name = "localhost";
        Assert.Equal(ext[0], sni.ExtensionData);

        var points = new TElECPointsSSLExtension();
        points.ExtensionData = ext[11];
        Assert.True(points.GetPointType(0));
        Assert.Equal(ext[11], points.ExtensionData);

        var reneg = new TElRenegotiationInfoSSLExtension();
        reneg.ExtensionData = ext[0xff01];
        Assert.Empty(reneg.Info);
        Assert.Equal(ext[0xff01], reneg.ExtensionData);
    }

    [Fact]
    public void StoredSessionTicketIsSentAsTheExtensionDataItself()
    {
        // A client resuming with a ticket sends it as the extension's whole body (RFC 5077 3.2): the extension length
        // is the ticket's length, with no length field of its own.
        var ticket = new byte[300];
        for (int i = 0; i < ticket.Length; i++)
            ticket[i] = (byte)(i * 7 + 1);
        var ext = new TElSessionTicketSSLExtension { Ticket = ticket };
        Assert.Equal(35, ext.ExtensionType);
        Assert.Equal(ticket, ext.ExtensionData);
    }

    [Fact]
    public void SupportedVersionsRejectsAMalformedListAndReadsTheServerChoice()
    {
        var versions = new TElSupportedVersionsSSLExtension();
        versions.ExtensionData = new byte[] { 3, 3, 4, 3 };
        Assert.Equal(0, versions.Versions);

        versions.ExtensionData = new byte[] { 4, 3, 4, 3, 3 };
        Assert.Equal(32 | 16, versions.Versions);
        Assert.Equal(32, versions.PreferredVersion);
    }
}
