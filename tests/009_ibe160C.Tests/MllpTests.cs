using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ibe160C;
using Xunit;

// Drives the MLLP engine MllpClientEngine (what Mllpclient creates) against an MLLP peer on 127.0.0.1.
public class MllpTests
{
    static readonly byte[] Ack = { 0x0B, 0x06, 0x1C, 0x0D }, Nak = { 0x0B, 0x15, 0x1C, 0x0D };

    static byte[] ReadFrame(Stream s)
    {
        var frame = new MemoryStream();
        int b, prev = -1;
        while ((b = s.ReadByte()) != -1) { frame.WriteByte((byte)b); if (prev == 0x1C && b == 0x0D) break; prev = b; }
        return frame.ToArray();
    }

    static (MllpClientEngine, Task<byte[]>) Start(byte[] reply, byte[] push)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var peer = Task.Run(() =>
        {
            using (var c = listener.AcceptTcpClient())
            {
                var s = c.GetStream();
                var got = ReadFrame(s);
                s.Write(reply, 0, reply.Length);
                if (push != null) { s.Write(push, 0, push.Length); got = ReadFrame(s); }
                listener.Stop();
                return got;
            }
        });
        var engine = new MllpClientEngine(null, new object());
        engine.SetTimeout(10);
        engine.K("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        return (engine, peer);
    }

    [Fact]
    public void SendsAFramedMessageAndReceivesOneWithCommitAcknowledgements()
    {
        var message = Encoding.ASCII.GetBytes("MSH|^~\\&|A|B|C|D|20240101||ADT^A01|1|P|2.5\r");
        var push = Encoding.ASCII.GetBytes("\x0bMSH|^~\\&|C|D|A|B|20240101||ACK|2|P|2.5\r\x1c\r");
        var (engine, peer) = Start(Ack, push);
        engine.SetInputDataB(message);
        engine.Send();
        for (int i = 0; i < 50 && engine.GetOutputDataB().Length == 0; i++) engine.fp();
        Assert.Equal(Ack, peer.Result);
        Assert.Equal("MSH|^~\\&|C|D|A|B|20240101||ACK|2|P|2.5\r", Encoding.ASCII.GetString(engine.GetOutputDataB()));
        engine.ov();
    }

    [Fact]
    public void NegativeAcknowledgementFailsTheSend()
    {
        var (engine, peer) = Start(Nak, null);
        engine.SetInputDataB(Encoding.ASCII.GetBytes("MSH|x\r"));
        var e = Assert.Throws<EdiEngineException>(() => engine.Send());
        Assert.Equal(670, e.U());
        Assert.Equal(Encoding.ASCII.GetBytes("\x0bMSH|x\r\x1c\r"), peer.Result);
        engine.ov();
    }
}
