using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using nsoftware.InPay;
using Xunit;

namespace PaymentGateway.Tests {
  /// <summary>Stand-in eCheck gateway on 127.0.0.1 (the name=value form of gateway 86): a sale up to 100.00 is approved (response=1), above it declined (response=2).</summary>
  sealed class StandInCheckGateway : IDisposable {
    readonly HttpListener listener = new HttpListener();
    public readonly string Url;
    public NameValueCollection LastRequest;
    public StandInCheckGateway() {
      var probe = new TcpListener(IPAddress.Loopback, 0); probe.Start();
      Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/api/"; probe.Stop();
      listener.Prefixes.Add(Url); listener.Start();
      Task.Run(Serve);
    }
    async Task Serve() {
      while (listener.IsListening) {
        HttpListenerContext ctx;
        try { ctx = await listener.GetContextAsync(); } catch { return; }
        var q = LastRequest = HttpUtility.ParseQueryString(new StreamReader(ctx.Request.InputStream).ReadToEnd());
        bool ok = decimal.Parse(q["amount"] ?? "0", System.Globalization.CultureInfo.InvariantCulture) <= 100m;
        string reply = "response=" + (ok ? "1" : "2") + "&textresponse=" + (ok ? "SUCCESS" : "DECLINE") + "&authcode=" + (ok ? "A55" : "")
          + "&transid=T-" + q["orderid"] + "&orderid=" + q["orderid"] + "&response_code=" + (ok ? "100" : "200");
        byte[] b = Encoding.ASCII.GetBytes(reply);
        ctx.Response.OutputStream.Write(b, 0, b.Length);
        ctx.Response.Close();
      }
    }
    public void Dispose() { listener.Close(); }
  }

  public class EcheckTests {
    // The engine the component creates, set up through the component's properties.
    static GatewayClient Engine(Echeck echeck, string url, string amount) {
      echeck.Gateway = (EcheckGateways)86;
      echeck.GatewayURL = url;
      echeck.MerchantLogin = "key-1";
      echeck.Bank = new EPBank { RoutingNumber = "111000025", AccountNumber = "123456789", AccountType = 0 };
      echeck.Customer = new EPCustomer { FirstName = "Jane", LastName = "Doe", Zip = "27709" };
      echeck.TransactionAmount = amount;
      echeck.InvoiceNumber = "1001";
      echeck.Timeout = 10;
      return Engines.Of<GatewayClient>(echeck);
    }

    [Fact]
    public void DebitIsPostedAndApproved() {
      using (var gw = new StandInCheckGateway()) {
        var echeck = new Echeck();
        Engine(echeck, gw.Url, "12.50").IC();
        Assert.Equal("check", gw.LastRequest["paytype"]);
        Assert.Equal("sale", gw.LastRequest["transtype"]);
        Assert.Equal("111000025", gw.LastRequest["routing"]);
        Assert.Equal("123456789", gw.LastRequest["account"]);
        Assert.Equal("key-1", gw.LastRequest["mkey"]);
        Assert.True(echeck.Response.Approved);
        Assert.Equal("A55", echeck.Response.ApprovalCode);
        Assert.Equal("T-1001", echeck.Response.TransactionId);
        Assert.StartsWith("response=1&", ((StringHelper)Engines.Of<GatewayClient>(echeck)).m("RawResponse"));
      }
    }

    [Fact]
    public void AchGatewayDefaultUrlIsHttps() {
      var echeck = new Echeck();
      echeck.Gateway = (EcheckGateways)62;
      Assert.Equal("https://www.transmodus.net/jcx/soa1/services/ACHWebService", echeck.GatewayURL);
    }

    [Fact]
    public void LitleDescriptionIsSentAsText() {
      // Litle's request is built, then sent to a closed local port.
      var echeck = new Echeck();
      var core = Engine(echeck, "http://127.0.0.1:1/", "1250");
      echeck.Gateway = (EcheckGateways)63;
      echeck.GatewayURL = "http://127.0.0.1:1/";
      ((StringHelper)core).m("MerchantCode=M-1");
      echeck.TransactionDesc = "Fish & <b>Chips</b>";
      Assert.Throws<GatewayException>(() => core.IC());
      var xml = new System.Xml.XmlDocument();
      xml.LoadXml(Encoding.GetEncoding(28591).GetString(core.Dg()));
      Assert.NotNull(xml.SelectSingleNode("//@reportGroup[.='Fish & <b>Chips</b>']"));
    }

    [Fact]
    public void DeclineAndRefusedRequests() {
      using (var gw = new StandInCheckGateway()) {
        var echeck = new Echeck();
        var core = Engine(echeck, gw.Url, "250.00");
        core.IC();
        Assert.False(echeck.Response.Approved);
        Assert.Equal("DECLINE", echeck.Response.Text);
        echeck.TransactionAmount = "1250";
        Assert.Equal(511, Assert.Throws<GatewayException>(() => core.IC()).GetCode());
        echeck.Gateway = EcheckGateways.ecgwNoGateway;
        Assert.Equal(510, Assert.Throws<GatewayException>(() => core.IC()).GetCode());
        Assert.Throws<GatewayException>(() => echeck.Authorize());
      }
    }
  }
}
