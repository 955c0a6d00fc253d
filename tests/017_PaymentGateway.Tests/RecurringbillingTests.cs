using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using nsoftware.InPay;
using Xunit;

namespace PaymentGateway.Tests {
  /// <summary>Stand-in subscription gateway on 127.0.0.1 (the XML API of gateway 1): a create with an amount up to 100.00
  /// gets subscription id "S-" + the name, a larger one an error reply.</summary>
  sealed class StandInSubscriptionGateway : IDisposable {
    readonly HttpListener listener = new HttpListener();
    public readonly string Url;
    public XmlDocument LastRequest;
    public StandInSubscriptionGateway() {
      var probe = new TcpListener(IPAddress.Loopback, 0); probe.Start();
      Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/xml/"; probe.Stop();
      listener.Prefixes.Add(Url); listener.Start();
      Task.Run(Serve);
    }
    async Task Serve() {
      while (listener.IsListening) {
        HttpListenerContext ctx;
        try { ctx = await listener.GetContextAsync(); } catch { return; }
        var req = LastRequest = new XmlDocument(); req.Load(ctx.Request.InputStream);
        var ns = new XmlNamespaceManager(req.NameTable); ns.AddNamespace("a", "AnetApi/xml/v1/schema/AnetApiSchema.xsd");
        bool ok = decimal.Parse(req.SelectSingleNode("//a:amount", ns).InnerText, System.Globalization.CultureInfo.InvariantCulture) <= 100m;
        string reply = "<?xml version=\"1.0\" encoding=\"utf-8\"?><ARBCreateSubscriptionResponse xmlns=\"AnetApi/xml/v1/schema/AnetApiSchema.xsd\">"
          + "<refId>" + req.SelectSingleNode("//a:refId", ns).InnerText + "</refId><messages><resultCode>" + (ok ? "Ok" : "Error") + "</resultCode>"
          + "<message><code>" + (ok ? "I00001" : "E00024") + "</code><text>" + (ok ? "Successful." : "Amount is too large.") + "</text></message></messages>"
          + (ok ? "<subscriptionId>S-" + req.SelectSingleNode("//a:subscription/a:name", ns).InnerText + "</subscriptionId>" : "")
          + "</ARBCreateSubscriptionResponse>";
        byte[] b = Encoding.UTF8.GetBytes(reply);
        ctx.Response.OutputStream.Write(b, 0, b.Length);
        ctx.Response.Close();
      }
    }
    public void Dispose() { listener.Close(); }
  }

  public class RecurringbillingTests {
    // The component's properties, then the engine it created (the component's own methods stop at the licence check).
    static CardFieldResolver Engine(Recurringbilling rb, string url, string amount) {
      rb.Gateway = RecurringbillingGateways.rbgwAuthorizeNet;
      rb.GatewayURL = url;
      rb.MerchantLogin = "login-1";
      rb.MerchantPassword = "key-1";
      rb.Card = new CCCard { Number = "4111111111111111", ExpMonth = 12, ExpYear = 2031 };
      rb.Customer = new EPCustomer { FirstName = "Jane", LastName = "Doe", Zip = "27709" };
      rb.PaymentSchedule = new EPPaymentSchedule { Frequency = "1", FrequencyUnit = "Months", RecurringAmount = amount, TotalPayments = 12, StartDate = "01/15/2031" };
      rb.SubscriptionName = "Gold";
      rb.TransactionId = "R-7";
      return Engines.Of<CardFieldResolver>(rb);
    }

    [Fact]
    public void SubscriptionIsCreated() {
      using (var gw = new StandInSubscriptionGateway()) {
        var rb = new Recurringbilling();
        Engine(rb, gw.Url, "10.00").CreateSubscription();
        var ns = new XmlNamespaceManager(gw.LastRequest.NameTable); ns.AddNamespace("a", "AnetApi/xml/v1/schema/AnetApiSchema.xsd");
        Assert.Equal("ARBCreateSubscriptionRequest", gw.LastRequest.DocumentElement.LocalName);
        Assert.Equal("login-1", gw.LastRequest.SelectSingleNode("//a:merchantAuthentication/a:name", ns).InnerText);
        Assert.Equal("4111111111111111", gw.LastRequest.SelectSingleNode("//a:creditCard/a:cardNumber", ns).InnerText);
        Assert.Equal("months", gw.LastRequest.SelectSingleNode("//a:interval/a:unit", ns).InnerText);
        Assert.Equal("12", gw.LastRequest.SelectSingleNode("//a:totalOccurrences", ns).InnerText);
        Assert.True(rb.Response.Approved);
        Assert.Equal("S-Gold", rb.Response.SubscriptionId);
        Assert.Equal("R-7", rb.Response.TransactionId);
      }
    }

    [Fact]
    public void LitleSubscriptionDescIsSentAsText() {
      // Litle's subscription request is built, then sent to a closed local port.
      var rb = new Recurringbilling();
      var core = Engine(rb, "http://127.0.0.1:1/", "1000");
      rb.Gateway = RecurringbillingGateways.rbgwLitle;
      rb.GatewayURL = "http://127.0.0.1:1/";
      ((StringHelper)core).m("MerchantCode=M-1");
      ((StringHelper)core).m("LitleTransactionType=1");
      rb.SubscriptionDesc = "Fish & <b>Chips</b>";
      rb.InvoiceNumber = "1001";
      Assert.Throws<GatewayException>(() => core.CreateSubscription());
      var xml = new XmlDocument();
      xml.LoadXml(Encoding.GetEncoding(28591).GetString(core.Dg()));
      Assert.NotNull(xml.SelectSingleNode("//@reportGroup[.='Fish & <b>Chips</b>']"));
    }

    [Fact]
    public void ErrorReplyAndRefusedRequests() {
      using (var gw = new StandInSubscriptionGateway()) {
        var rb = new Recurringbilling();
        var core = Engine(rb, gw.Url, "250.00");
        core.CreateSubscription();
        Assert.False(rb.Response.Approved);
        Assert.Equal("Amount is too large.", rb.Response.Text);
        rb.Gateway = RecurringbillingGateways.rbgwNoGateway;
        Assert.Equal(510, Assert.Throws<GatewayException>(() => core.CreateSubscription()).GetCode());
        Assert.Throws<GatewayException>(() => rb.CreateSubscription());
      }
    }
  }
}
