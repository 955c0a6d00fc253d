using System.Threading;
using CertificateTools;
using Xunit;

// The datagram engine base the UDP/multicast/ICMP engines run on, over 127.0.0.1.
public class DatagramTests {
	class Receiver : DataChannelBase {
		public string Got; public ManualResetEvent Done = new ManualResetEvent(false);
		public Receiver() : base(null) { }
		public override void OnDataIn(byte[] data, string host, int port) { Got = host + ":" + System.Text.Encoding.UTF8.GetString(data); Done.Set(); }
	}

	[Fact]
	public void DatagramReachesPeerHookAndInactiveSendFails() {
		var rx = new Receiver();
		var tx = new DataChannelBase(null);
		try {
			rx.SetLocalHost("127.0.0.1");
			rx.SetActive(true);
			var ex = Assert.Throws<NativeException>(() => tx.SendText("x"));
			Assert.Equal(109, ex.GetCode());
			tx.SetRemoteHost("127.0.0.1");
			tx.SetRemotePort(rx.GetLocalPort());
			tx.SetActive(true);
			tx.SendText("hello");
			Assert.True(rx.Done.WaitOne(5000));
			Assert.Equal("127.0.0.1:hello", rx.Got);
		} finally { rx.SetActive(false); tx.SetActive(false); }
	}
}
