using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Xunit;

namespace PaymentGateway.Tests {
  /// <summary>Stand-in NVP gateway on 127.0.0.1: approves a DoDirectPayment sale or an express checkout payment up to 100.00, declines above.</summary>
  sealed class StandInGateway : IDisposable {
    readonly HttpListener listener = new HttpListener();
    public readonly string Url;
    public NameValueCollection LastRequest;
    readonly System.Collections.Generic.List<string> tokens = new System.Collections.Generic.List<string>();
    string Issue() { lock (tokens) { tokens.Add("EC-" + (tokens.Count + 1)); return tokens[tokens.Count - 1]; } }

    public StandInGateway() {
      var probe = new TcpListener(IPAddress.Loopback, 0); probe.Start();
      int port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
      Url = "http://127.0.0.1:" + port + "/nvp/";
      listener.Prefixes.Add(Url); listener.Start();
      Task.Run(Serve);
    }

    async Task Serve() {
      while (listener.IsListening) {
        HttpListenerContext ctx;
        try { ctx = await listener.GetContextAsync(); } catch { return; }
        var q = HttpUtility.ParseQueryString(new StreamReader(ctx.Request.InputStream).ReadToEnd());
        LastRequest = q;
        const string invalid = "ACK=Failure&L_ERRORCODE0=10004&L_LONGMESSAGE0=Invalid+request", badToken = "ACK=Failure&L_ERRORCODE0=10410&L_LONGMESSAGE0=Invalid+token";
        bool tooMuch = q["AMT"] != null && decimal.Parse(q["AMT"], System.Globalization.CultureInfo.InvariantCulture) > 100m;
        string reply;
        if (q["METHOD"] == "DoDirectPayment")
          reply = q["ACCT"] == "" || q["EXPDATE"] == null ? invalid
            : tooMuch ? "ACK=Failure&L_ERRORCODE0=10417&L_LONGMESSAGE0=Transaction+declined"
            : "ACK=Success&TRANSACTIONID=TX" + q["INVNUM"] + "&AMT=" + q["AMT"] + "&AVSCODE=Y&CVV2MATCH=M";
        // Express checkout: a token per SetExpressCheckout; the buyer of every token is PAYER7.
        else if (q["METHOD"] == "SetExpressCheckout")
          reply = q["RETURNURL"] == null || q["CANCELURL"] == null ? invalid : "ACK=Success&TOKEN=" + Issue();
        else if (q["METHOD"] == "GetExpressCheckoutDetails")
          reply = !tokens.Contains(q["TOKEN"]) ? badToken
            : "ACK=Success&EMAIL=jane%40example.com&PAYERID=PAYER7&PAYERSTATUS=verified&FIRSTNAME=Jane&LASTNAME=Doe&COUNTRYCODE=US&PHONENUM=555-0100";
        else if (q["METHOD"] == "DoExpressCheckoutPayment")
          reply = !tokens.Contains(q["TOKEN"]) || q["PAYERID"] != "PAYER7" ? badToken
            : tooMuch ? "ACK=Failure&L_ERRORCODE0=10417&L_LONGMESSAGE0=Transaction+declined"
            : "ACK=Success&TRANSACTIONID=TX-" + q["TOKEN"] + "&PAYMENTSTATUS=Completed&AMT=" + q["AMT"];
        else reply = invalid;
        byte[] b = Encoding.ASCII.GetBytes(reply);
        ctx.Response.OutputStream.Write(b, 0, b.Length);
        ctx.Response.Close();
      }
    }

    public void Dispose() { listener.Close(); }
  }

  public class DirectpaymentTests {
    // Built and set up the way the Directpayment component does it, then pointed at the stand-in.
    static CreditCardRequest Sale(string url, string amount) {
      var req = Engines.Of<CreditCardRequest>(new nsoftware.InPay.Directpayment());
      req.SetTimeout(10); req.SetUrl(url); req.SetUser("merchant"); req.SetPassword("secret");
      var card = new CreditCard();
      card.SetCardNumber("4111-1111 1111-1111"); card.SetExpirationMonth(3); card.SetExpirationYear(2030); card.SetSecurityCode("123");
      req.SetCreditCard(card);
      req.SetAmount(amount); req.SetInvoiceNumber("42");
      req.Sale();
      return req;
    }

    [Fact]
    public void SaleIsApproved() {
      using (var gw = new StandInGateway()) {
        var req = Sale(gw.Url, "25.00");
        Assert.Equal("Sale", gw.LastRequest["PAYMENTACTION"]);
        Assert.Equal("4111111111111111", gw.LastRequest["ACCT"]);
        Assert.Equal("032030", gw.LastRequest["EXPDATE"]);
        Assert.Equal("Visa", gw.LastRequest["CREDITCARDTYPE"]);
        Assert.Equal("TX42", req.GetAvsCvvResult().GetTransactionId());
        Assert.Equal("Y", req.GetAvsCvvResult().GetAVS());
        Assert.Equal("Success", req.GetResponseVar("ACK"));
      }
    }

    [Fact]
    public void SaleIsDeclined() {
      using (var gw = new StandInGateway()) {
        var ex = Assert.Throws<GatewayException>(() => Sale(gw.Url, "250.00"));
        Assert.Equal(10417, ex.T());
        Assert.Equal("Transaction declined", ex.W());
      }
    }

    [Fact]
    public void ItemTotalUnderTenCentsIsSent() {
      using (var gw = new StandInGateway()) {
        var req = Engines.Of<CreditCardRequest>(new nsoftware.InPay.Directpayment());
        req.SetTimeout(10); req.SetUrl(gw.Url); req.SetUser("merchant"); req.SetPassword("secret");
        var card = new CreditCard();
        card.SetCardNumber("4111111111111111"); card.SetExpirationMonth(3); card.SetExpirationYear(2030);
        req.SetCreditCard(card);
        req.SetAmount("0.05"); req.SetInvoiceNumber("43");
        req.GetItems().Add(new TransactionRecord("Pin", "P1", "0.05", 1));
        req.Sale();
        Assert.Equal("0.05", gw.LastRequest["ITEMAMT"]);
      }
    }

    [Fact]
    public void ClonedPaymentItemLeavesTheOriginal() {
      var item = new nsoftware.InPay.PayPalPaymentItem { Name = "Pen", Amount = "1.50" };
      var copy = (nsoftware.InPay.PayPalPaymentItem)item.Clone();
      copy.Name = "Ink"; copy.Amount = "2.00";
      Assert.Equal("Pen", item.Name);
      Assert.Equal("1.50", item.Amount);
    }

    [Fact]
    public void SaleWithoutAmountIsRefusedBeforeSending() {
      var ex = Assert.Throws<GatewayException>(() => Sale("http://127.0.0.1:9/", ""));
      Assert.Equal(2203, ex.T());
    }
  }
}
