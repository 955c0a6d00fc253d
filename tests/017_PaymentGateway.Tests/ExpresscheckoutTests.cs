using nsoftware.InPay;
using Xunit;

namespace PaymentGateway.Tests {
  public class ExpresscheckoutTests {
    // The engine the component creates and seeds, pointed at the stand-in gateway.
    static ExpressCheckoutEngine Engine(Expresscheckout component, StandInGateway gw, string total) {
      component.URL = gw.Url; component.User = "merchant"; component.Password = "secret"; component.Timeout = 10;
      component.ReturnURL = "https://shop.example/ok"; component.CancelURL = "https://shop.example/cancel";
      component.OrderTotal = total;
      return Engines.Of<ExpressCheckoutEngine>(component);
    }

    [Fact]
    public void CheckoutRunsThroughTokenPayerAndPayment() {
      using (var gw = new StandInGateway()) {
        var component = new Expresscheckout();
        var core = Engine(component, gw, "40.00");
        core.SetCheckout();
        Assert.Equal("https://shop.example/ok", gw.LastRequest["RETURNURL"]);
        Assert.Equal("Sale", gw.LastRequest["PAYMENTACTION"]);
        component.Token = component.ResponseToken;
        core.GetCheckoutDetails();
        Assert.Equal("jane@example.com", component.Payer.Email);
        Assert.Equal("PAYER7", component.PayerId);
        core.CheckoutPayment();
        Assert.Equal("PAYER7", gw.LastRequest["PAYERID"]);
        Assert.Equal("TX-EC-1", component.Payment.TransactionId);
        Assert.Equal("Completed", component.Payment.PaymentStatus);
      }
    }

    [Fact]
    public void PaymentOverLimitIsDeclinedAndUnknownTokenRefused() {
      using (var gw = new StandInGateway()) {
        var component = new Expresscheckout();
        var core = Engine(component, gw, "400.00");
        component.Token = "EC-99";
        Assert.Equal(10410, Assert.Throws<GatewayException>(() => core.GetCheckoutDetails()).GetCode());
        core.SetCheckout();
        component.Token = component.ResponseToken; component.PayerId = "PAYER7";
        Assert.Equal(10417, Assert.Throws<GatewayException>(() => core.CheckoutPayment()).GetCode());
        // The component itself refuses: no runtime licence.
        Assert.Contains("license", Assert.Throws<GatewayException>(() => component.CheckoutPayment()).Message);
      }
    }
  }
}
