using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using nsoftware.core;
using nsoftware.InPay;
using Xunit;

namespace PaymentGateway.Tests {
  /// <summary>Stand-in 3-D Secure Directory Server on 127.0.0.1: card ranges, and enrollment of merchant 1234 only.</summary>
  sealed class StandInDirectory : IDisposable {
    readonly HttpListener listener = new HttpListener();
    public readonly string Url;
    public StandInDirectory() {
      var probe = new TcpListener(IPAddress.Loopback, 0); probe.Start();
      Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/ds/"; probe.Stop();
      listener.Prefixes.Add(Url); listener.Start();
      Task.Run(Serve);
    }
    async Task Serve() {
      while (listener.IsListening) {
        HttpListenerContext ctx;
        try { ctx = await listener.GetContextAsync(); } catch { return; }
        var req = new XmlDocument(); req.Load(ctx.Request.InputStream);
        string body;
        if (req.SelectSingleNode("//CRReq") != null)
          body = "<CRRes><version>1.0.2</version><CR><begin>4000000000000000</begin><end>4000000000009999</end><action>A</action></CR>"
            + "<CR><begin>4111110000000000</begin><end>4111119999999999</end><action>D</action></CR><serialNumber>17</serialNumber></CRRes>";
        else if (req.SelectSingleNode("//VEReq/Merchant/merID").InnerText != "1234")
          body = "<Error><version>1.0.2</version><errorCode>4</errorCode><errorMessage>Merchant not participating</errorMessage><errorDetail>merID</errorDetail><vendorCode>M1</vendorCode></Error>";
        else
          body = "<VERes><version>1.0.2</version><CH><enrolled>Y</enrolled><acctID>ACCT-" + req.SelectSingleNode("//pan").InnerText.Substring(12)
            + "</acctID></CH><url>https://acs.example/pa</url><protocol>ThreeDSecure</protocol></VERes>";
        byte[] b = Encoding.UTF8.GetBytes("<ThreeDSecure><Message id=\"r1\">" + body + "</Message></ThreeDSecure>");
        ctx.Response.OutputStream.Write(b, 0, b.Length);
        ctx.Response.Close();
      }
    }
    public void Dispose() { listener.Close(); }
  }

  public class ThreedsecureTests {
    static readonly X509Certificate2 Acs = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "acs.pfx"), "test");

    // The engine the component creates, set up through the component's properties.
    static ThreeDSecureEngine Engine(Threedsecure t, string dsUrl, string merchant) {
      t.DirectoryServerURL = dsUrl; t.MerchantBankId = "411111"; t.MerchantNumber = merchant; t.MerchantPassword = "pw";
      t.CardNumber = "4000000000001000"; t.CardExpMonth = "12"; t.CardExpYear = "30"; t.TransactionAmount = "1999";
      t.TransactionDisplayAmount = "$19.99"; t.MerchantName = "Shop"; t.RootCertificateB = Acs.RawData; t.Timeout = 10;
      return Engines.Of<ThreeDSecureEngine>(t);
    }

    // What the ACS does with the PAReq: a PARes for its xid, signed with the ACS certificate, deflated and base64-encoded.
    static string Pares(string pareq, string status, bool tamper) {
      var ms = new MemoryStream(Convert.FromBase64String(pareq), 2, Convert.FromBase64String(pareq).Length - 2);
      var req = new XmlDocument(); req.Load(new DeflateStream(ms, CompressionMode.Decompress));
      var doc = new XmlDocument { PreserveWhitespace = true };
      doc.LoadXml("<ThreeDSecure><Message id=\"m1\"><PARes id=\"p1\"><version>1.0.2</version><Purchase><xid>" + req.SelectSingleNode("//xid").InnerText
        + "</xid><purchAmount>" + req.SelectSingleNode("//purchAmount").InnerText + "</purchAmount></Purchase><pan>0000000000001000</pan><TX><time>20261213 12:00:00</time><status>"
        + status + "</status><cavv>AAABBBCCC=</cavv><eci>05</eci><cavvAlgorithm>2</cavvAlgorithm></TX></PARes></Message></ThreeDSecure>");
      var signed = new SignedXml(doc) { SigningKey = Acs.PrivateKey };
      signed.AddReference(new Reference("#p1"));
      signed.KeyInfo = new KeyInfo(); signed.KeyInfo.AddClause(new KeyInfoX509Data(Acs));
      signed.ComputeSignature();
      doc.SelectSingleNode("//Message").AppendChild(doc.ImportNode(signed.GetXml(), true));
      if (tamper) doc.SelectSingleNode("//purchAmount").InnerText = "1";
      var outMs = new MemoryStream(); outMs.WriteByte(0x78); outMs.WriteByte(0x9C);
      using (var d = new DeflateStream(outMs, CompressionMode.Compress, true)) { byte[] b = Encoding.UTF8.GetBytes(doc.OuterXml); d.Write(b, 0, b.Length); }
      return Convert.ToBase64String(outMs.ToArray());
    }

    [Fact]
    public void CardRangesEnrollmentAndSignedAuthentication() {
      using (var ds = new StandInDirectory()) {
        var t = new Threedsecure();
        var core = Engine(t, ds.Url, "1234");
        int ranges = 0; t.OnCardRange += (s, e) => ranges++;
        core.RequestCardRanges();
        Assert.Equal(2, ranges);
        Assert.Equal("D", t.CardRanges[1].RangeAction);
        Assert.Equal("17", t.SerialNumber);
        core.VerifyEnrollment();
        Assert.Equal("Y", t.CardEnrolled);
        Assert.Equal("https://acs.example/pa", t.ACSURL);
        string pareq = core.GetAuthenticationPacket();
        Assert.Contains("<acctID>ACCT-1000</acctID><expiry>3012</expiry>", t.DataPacketOut);
        core.CheckAuthenticationResponse(Pares(pareq, "Y", false));
        Assert.Equal("Y", t.AuthenticationStatus);
        Assert.Equal("AAABBBCCC=", t.AuthenticationCAVV);
        Assert.Equal("05", t.AuthenticationECI);
        Assert.Equal(Acs.RawData, t.AuthenticationCertificateB);
      }
    }

    [Fact]
    public void DirectoryErrorTamperedParesAndLicenceAreRefused() {
      using (var ds = new StandInDirectory()) {
        var t = new Threedsecure();
        var core = Engine(t, ds.Url, "999");
        var e = Assert.Throws<ibp50gv>(() => core.VerifyEnrollment());
        Assert.Equal(4, e.a());
        Assert.Equal("M1", t.VendorCode);
        string pareq = core.GetAuthenticationPacket();
        Assert.Equal(21, Assert.Throws<ibp50gv>(() => core.CheckAuthenticationResponse(Pares(pareq, "Y", true))).a());
        Assert.Equal("", t.AuthenticationStatus);
        Assert.Equal(-1, Assert.Throws<ibp50gv>(() => t.VerifyEnrollment()).a());
      }
    }
  }
}
