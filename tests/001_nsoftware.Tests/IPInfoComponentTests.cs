using System.Collections.Generic;
using CertificateTools;
using nsoftware.IPWorks;
using Xunit;
using static NetworkComponentTests;

// IPInfo (its args live in IMAPExtraValues.cs) behind its licence check, as NetworkComponentTests.
public class IPInfoComponentTests {
  [Fact]
  public void IPInfoResolvesAndReportsEachRequestThroughTheComponent() {
    IPInfo info = Component<IPInfo>((c, s) => new IPWorksEngine(c, s));
    IPWorksEngine e = Engine<IPWorksEngine>(info);
    List<string> done = new List<string>();
    info.OnRequestComplete += (o, a) => { lock (done) done.Add(a.RequestId + ":" + a.StatusCode); };
    Assert.Equal("127.0.0.1", e.ResolveName("localhost"));
    Assert.Equal(102, Assert.Throws<NativeException>(() => e.ResolveName("no-such-host.invalid")).GetCode());
    lock (done) Assert.Equal(new[] { "1:0", "2:102" }, done);
  }
}
