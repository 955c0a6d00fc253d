using System;
using nsoftware.InPay;
using Xunit;

namespace PaymentGateway.Tests {
  public class CardvalidatorTests {
    static ValidatorCore Validate(string number, int month, int year) {
      var core = Engines.Of<ValidatorCore>(new Cardvalidator());
      core.R(number); core.P(month); core.u(year);
      core.W();
      return core;
    }

    [Fact]
    public void AcceptsValidNumber() {
      var core = Validate("4111 1111 1111 1111", 12, DateTime.Now.Year + 2);
      Assert.True(core.P());
      Assert.True(core.G());
      Assert.Equal((int)CardvalidatorCardTypes.vctVisa, core.J());
    }

    [Fact]
    public void RejectsBadCheckDigitAndExpiredDate() {
      var core = Validate("4111111111111112", 1, 2001);
      Assert.False(core.P());
      Assert.False(core.G());
    }

    [Fact]
    public void ReadsTrack2Data() {
      var core = Engines.Of<ValidatorCore>(new Cardvalidator());
      core.q(";5555555555554444=3012101?");
      core.W();
      Assert.Equal(2, core.q());
      Assert.Equal("5555555555554444", core.u());
      Assert.True(core.P() && core.G());
      Assert.Equal((int)CardvalidatorCardTypes.vctMasterCard, core.J());
    }

    [Fact]
    public void ComponentRefusesWithoutLicence() {
      Assert.ThrowsAny<Exception>(() => new Cardvalidator().ValidateCard());
    }
  }
}
