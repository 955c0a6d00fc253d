using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading;
using FtpClient;
using nsoftware.GardeLia;
using Xunit;

// The engine the Telnet component builds in its constructor (its methods stop at the refusing licence
// check), with the component's events, against a telnet peer on 127.0.0.1.
public class TelnetTests {
	static ProtocolEngine EngineOf(Telnet t) => (ProtocolEngine) typeof(Telnet).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(t);

	[Fact]
	public void Negotiation_reaches_the_option_events_and_the_answer_goes_back() {
		Telnet telnet = new Telnet();
		ProtocolEngine engine = EngineOf(telnet);
		List<string> seen = new List<string>();
		StringBuilder data = new StringBuilder();
		ManualResetEventSlim done = new ManualResetEventSlim();
		telnet.OnDo += (s, e) => { seen.Add("DO " + e.OptionCode); engine.SendWillOption(e.OptionCode); };
		telnet.OnWill += (s, e) => seen.Add("WILL " + e.OptionCode);
		telnet.OnSubOption += (s, e) => seen.Add("SB " + string.Join(",", e.SubOptionB));
		telnet.OnDataIn += (s, e) => { data.Append(e.Text); if (data.ToString().EndsWith("ok")) done.Set(); };
		byte[] answer = new byte[3];
		using (Peer peer = new Peer((p, r, s) => {
			Peer.Write(s, new byte[] { 255, 253, 24, 255, 251, 1 });
			for (int n = 0; n < 3; ) n += s.Read(answer, n, 3 - n);
			Peer.Write(s, new byte[] { 255, 250, 24, 1, 255, 240 });
			Peer.Send(s, "login ok");
			s.Read(new byte[1], 0, 1);
		})) {
			engine.GP(peer.Port);
			engine.ConnectTo("127.0.0.1");
			Assert.True(done.Wait(5000));
			engine.DoDisconnect();
		}
		Assert.Equal(new byte[] { 255, 251, 24 }, answer);
		Assert.Equal(new[] { "DO 24", "WILL 1", "SB 24,1" }, seen);
		Assert.Equal("login ok", data.ToString());
	}

	// A subnegotiation that arrives in two reads is one suboption, not data.
	[Fact]
	public void A_subnegotiation_split_across_reads_is_one_suboption() {
		Telnet telnet = new Telnet();
		ProtocolEngine engine = EngineOf(telnet);
		List<string> seen = new List<string>();
		StringBuilder data = new StringBuilder();
		ManualResetEventSlim done = new ManualResetEventSlim();
		telnet.OnSubOption += (s, e) => seen.Add("SB " + string.Join(",", e.SubOptionB));
		telnet.OnDataIn += (s, e) => { data.Append(e.Text); if (data.ToString().EndsWith("ok")) done.Set(); };
		using (Peer peer = new Peer((p, r, s) => {
			Peer.Write(s, new byte[] { 255, 250, 24, 1 });
			Thread.Sleep(500);
			Peer.Write(s, new byte[] { 255, 240 });
			Peer.Send(s, "ok");
			s.Read(new byte[1], 0, 1);
		})) {
			engine.GP(peer.Port);
			engine.ConnectTo("127.0.0.1");
			Assert.True(done.Wait(5000));
			engine.DoDisconnect();
		}
		Assert.Equal(new[] { "SB 24,1" }, seen);
		Assert.Equal("ok", data.ToString());
	}

	[Fact]
	public void A_broken_subnegotiation_is_reported_as_error_4001() {
		Telnet telnet = new Telnet();
		ProtocolEngine engine = EngineOf(telnet);
		int code = 0;
		ManualResetEventSlim got = new ManualResetEventSlim();
		telnet.OnError += (s, e) => { code = e.ErrorCode; got.Set(); };
		using (Peer peer = new Peer((p, r, s) => { Peer.Write(s, new byte[] { 255, 250, 24, 255, 1 }); s.Read(new byte[1], 0, 1); })) {
			engine.GP(peer.Port);
			engine.ConnectTo("127.0.0.1");
			Assert.True(got.Wait(5000));
			engine.DoDisconnect();
		}
		Assert.Equal(4001, code);
	}
}
