using System;
using System.IO;
using System.Text;
using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// IPMonitor's engine (PcapLiveDevice), created as the component creates it, reading a capture file the test writes:
// one Ethernet frame holding a UDP datagram from 127.0.0.1:5000 to 127.0.0.1:6000. (Live capture needs SIO_RCVALL,
// a Windows raw-socket option.)
public class IPMonitorTests {
  static PcapLiveDevice Engine(IPMonitor monitor) {
    PcapLiveDevice e = new PcapLiveDevice(monitor, new object());
    LoopbackPeer.SetField(monitor, "obj", e);
    return e;
  }

  static string Capture(byte[] fileHeader, byte[] frame) {
    string path = Path.GetTempFileName();
    using (BinaryWriter w = new BinaryWriter(File.Create(path))) {
      w.Write(fileHeader);
      w.Write(2); w.Write(500); w.Write(frame.Length); w.Write(frame.Length); // ts 2 s 500 us, captured, original
      w.Write(frame);
    }
    return path;
  }

  static readonly byte[] PcapHeader = { 0xD4, 0xC3, 0xB2, 0xA1, 2, 0, 4, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0xFF, 0xFF, 0, 0, 1, 0, 0, 0 };
  static readonly byte[] Frame = {
    0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0x08, 0x00,                                      // Ethernet, IPv4
    0x45, 0, 0, 32, 0x12, 0x34, 0x40, 0, 64, 17, 0xAB, 0xCD, 127, 0, 0, 1, 127, 0, 0, 1,  // IPv4, DF, TTL 64, UDP
    0x13, 0x88, 0x17, 0x70, 0, 12, 0, 0, (byte)'p', (byte)'i', (byte)'n', (byte)'g' };    // UDP 5000 -> 6000

  [Fact]
  public void CapturedUdpPacketRaisesIPPacket() {
    IPMonitor monitor = LoopbackPeer.Component<IPMonitor>();
    IPMonitorIPPacketEventArgs got = null;
    monitor.OnIPPacket += (s, a) => got = a;
    string path = Capture(PcapHeader, Frame);
    try { Engine(monitor).ReadPcapFile(path); } finally { File.Delete(path); }
    Assert.NotNull(got);
    Assert.Equal("127.0.0.1:5000 127.0.0.1:6000 v4 proto 17 ttl 64 id 4660 flags 2 ts 2000500",
      got.SourceAddress + ":" + got.SourcePort + " " + got.DestinationAddress + ":" + got.DestinationPort + " v" + got.IPVersion +
      " proto " + got.IPProtocol + " ttl " + got.TTL + " id " + got.Id + " flags " + got.Flags + " ts " + got.Timestamp);
    Assert.Equal("\x13\x88\x17\x70\0\x0c\0\0ping", Encoding.GetEncoding(28591).GetString(got.PayloadB));
  }

  [Fact]
  public void UnknownFileMagicThrows() {
    byte[] header = (byte[])PcapHeader.Clone(); header[0] = 0;
    string path = Capture(header, Frame);
    try {
      Assert.Equal(651, Assert.Throws<NativeException>(() => Engine(LoopbackPeer.Component<IPMonitor>()).ReadPcapFile(path)).Code());
    } finally { File.Delete(path); }
  }
}
