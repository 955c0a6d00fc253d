using System.IO;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous IPMonitor component's engine (PacketSniffer) reading a capture file the test writes: one Ethernet
// frame holding a UDP datagram from 127.0.0.1:5000 to 127.0.0.1:6000. (Live capture needs WinPcap or SIO_RCVALL.)
public class AsyncIPMonitorTests {
	class Sink : CaptureEventSink {
		public string Packet;
		public Task FireIPAddress(string ipAddress, CancellationToken t) { return Task.CompletedTask; }
		public Task FireError(int errorCode, string description, CancellationToken t) { return Task.CompletedTask; }
		public Task FireIPPacket(string source, int sourcePort, string dest, int destPort, int ipVersion, int tos, int id, int flags, int offset, int ttl, int checksum, int ipProtocol, byte[] payload, long timestamp, CancellationToken t) {
			Packet = source + ":" + sourcePort + " " + dest + ":" + destPort + " v" + ipVersion + " proto " + ipProtocol + " ttl " + ttl + " id " + id + " ts " + timestamp + " " + payload.Length;
			return Task.CompletedTask;
		}
	}

	static readonly byte[] PcapHeader = { 0xD4, 0xC3, 0xB2, 0xA1, 2, 0, 4, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0xFF, 0xFF, 0, 0, 1, 0, 0, 0 };
	static readonly byte[] Frame = {
		0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0x08, 0x00,
		0x45, 0, 0, 32, 0x12, 0x34, 0x40, 0, 64, 17, 0xAB, 0xCD, 127, 0, 0, 1, 127, 0, 0, 1,
		0x13, 0x88, 0x17, 0x70, 0, 12, 0, 0, (byte)'p', (byte)'i', (byte)'n', (byte)'g' };

	static async Task Read(byte[] header, Sink sink, int cut = 0) {
		string path = Path.GetTempFileName();
		using (BinaryWriter w = new BinaryWriter(File.Create(path))) {
			w.Write(header);
			w.Write(2); w.Write(500); w.Write(Frame.Length); w.Write(Frame.Length + cut);
			w.Write(Frame);
		}
		try { await new PacketSniffer(sink, new object()).ReadPcapFileAsync(path); } finally { File.Delete(path); }
	}

	[Fact]
	public async Task CapturedUdpPacketRaisesIPPacket() {
		Sink sink = new Sink();
		await Read(PcapHeader, sink);
		Assert.Equal("127.0.0.1:5000 127.0.0.1:6000 v4 proto 17 ttl 64 id 4660 ts 2000500 12", sink.Packet);
	}

	[Fact]
	public async Task RecordCutToSnapLengthStillRaisesIPPacket() {
		Sink sink = new Sink();
		await Read(PcapHeader, sink, 100);
		Assert.Equal("127.0.0.1:5000 127.0.0.1:6000 v4 proto 17 ttl 64 id 4660 ts 2000500 12", sink.Packet);
	}

	[Fact]
	public async Task UnknownFileMagicThrows() {
		byte[] header = (byte[])PcapHeader.Clone(); header[0] = 0;
		Assert.Equal(651, (await Assert.ThrowsAsync<MailException>(() => Read(header, new Sink()))).GetErrorCode());
	}
}
