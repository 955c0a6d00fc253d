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
  /// <summary>Stand-in card-present gateway on 127.0.0.1 (the delimited reply of gateway 1): an amount up to 100.00 is
  /// approved (code 1), a larger one declined (code 2).</summary>
  sealed class StandInCardPresentGateway : IDisposable {
    readonly HttpListener listener = new HttpListener();
    public readonly string Url;
    public NameValueCollection LastRequest;
    public StandInCardPresentGateway() {
      var probe = new TcpListener(IPAddress.Loopback, 0); probe.Start();
      Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/cp/"; probe.Stop();
      listener.Prefixes.Add(Url); listener.Start();
      Task.Run(Serve);
    }
    async Task Serve() {
      while (listener.IsListening) {
        HttpListenerContext ctx;
        try { ctx = await listener.GetContextAsync(); } catch { return; }
        var q = LastRequest = HttpUtility.ParseQueryString(new StreamReader(ctx.Request.InputStream).ReadToEnd());
        bool ok = decimal.Parse(q["x_amount"], System.Globalization.CultureInfo.InvariantCulture) <= 100m;
        string[] f = { "1.0", ok ? "1" : "2", ok ? "1" : "2", ok ? "This transaction has been approved." : "This transaction has been declined.",
          ok ? "A55" : "", "Y", "M", "T-" + q["x_invoice_num"] };
        byte[] b = Encoding.ASCII.GetBytes("\"" + string.Join("\"|\"", f) + "\"");
        ctx.Response.OutputStream.Write(b, 0, b.Length);
        ctx.Response.Close();
      }
    }
    public void Dispose() { listener.Close(); }
  }

  public class RetailTests {
    // The component's properties, then the engine it created (the component's own methods stop at the licence check).
    static CardReaderGateway Engine(Retail retail, string url, string amount) {
      retail.Gateway = RetailGateways.rgwAuthorizeNet;
      retail.GatewayURL = url;
      retail.MerchantLogin = "login-1";
      retail.MerchantPassword = "key-1";
      retail.Card = new CCCard { MagneticStripe = "%B4111111111111111^DOE/JANE^3112101000000000?", EntryDataSource = 0 };
      retail.TransactionAmount = amount;
      retail.InvoiceNumber = "1001";
      return Engines.Of<CardReaderGateway>(retail);
    }

    [Fact]
    public void SwipedSaleIsApproved() {
      using (var gw = new StandInCardPresentGateway()) {
        var retail = new Retail();
        Engine(retail, gw.Url, "12.50").Sale();
        Assert.Equal("AUTH_CAPTURE", gw.LastRequest["x_type"]);
        Assert.Equal("%B4111111111111111^DOE/JANE^3112101000000000?", gw.LastRequest["x_track1"]);
        Assert.Null(gw.LastRequest["x_card_num"]);
        Assert.Equal("login-1", gw.LastRequest["x_login"]);
        Assert.Equal("1.0", gw.LastRequest["x_cpversion"]);
        Assert.True(retail.Response.Approved);
        Assert.Equal("A55", retail.Response.ApprovalCode);
        Assert.Equal("T-1001", retail.Response.TransactionId);
      }
    }

    [Theory]
    [InlineData(79)]
    [InlineData(63)]
    public void XmlGatewayDescriptionIsSentAsText(int gateway) {
      // XML gateways (not retail gateways) run on the engine Retail's engine derives from; no server answers.
      var core = new GatewayTransaction(null, null);
      core.SetGatewayId(gateway);
      core.SetGatewayURL("http://127.0.0.1:1/");
      core.SetMerchantLogin("merchant-1");
      core.sN("merchant-1");
      core.SetProcessorSettings(new EpCardRecord("4111111111111111", 12, 2031));
      core.SetTransactionAmount("1250");
      core.SetInvoiceNumber("1001");
      core.SetTransactionDesc("Fish & <b>Chips</b>");
      Assert.Throws<GatewayException>(() => core.Sale());
      var xml = new System.Xml.XmlDocument();
      xml.LoadXml(Encoding.GetEncoding(28591).GetString(core.Dg()));
      Assert.NotNull(xml.SelectSingleNode("//*[text()='Fish & <b>Chips</b>'] | //@*[.='Fish & <b>Chips</b>']"));
    }

    [Fact]
    public void DeclineAndRefusedRequests() {
      using (var gw = new StandInCardPresentGateway()) {
        var retail = new Retail();
        var core = Engine(retail, gw.Url, "250.00");
        core.Sale();
        Assert.False(retail.Response.Approved);
        Assert.Equal("This transaction has been declined.", retail.Response.Text);
        Assert.Equal(593, Assert.Throws<InPayRetailException>(() => retail.Gateway = (RetailGateways)3).Code);
        retail.Gateway = RetailGateways.rgwNoGateway;
        Assert.Equal(510, Assert.Throws<GatewayException>(() => core.Sale()).GetCode());
        Assert.Throws<GatewayException>(() => retail.Sale());
      }
    }
  }
}
