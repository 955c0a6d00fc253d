using System;
using nsoftware.InPay;
using Xunit;

namespace PaymentGateway.Tests {
  public class CardvalidatorTests {
    static ValidatorCore Validate(string number, int month, int year) {
      var core = Engines.Of<ValidatorCore>(new Cardvalidator());
      core.SetCardNumber(number); core.SetCardExpMonth(month); core.SetCardExpYear(year);
      core.ValidateCard();
      return core;
    }

    [Fact]
    public void AcceptsValidNumber() {
      var core = Validate("4111 1111 1111 1111", 12, DateTime.Now.Year + 2);
      Assert.True(core.GetDigitCheckPassed());
      Assert.True(core.GetDateCheckPassed());
      Assert.Equal((int)CardvalidatorCardTypes.vctVisa, core.GetCardType());
    }

    [Fact]
    public void RejectsBadCheckDigitAndExpiredDate() {
      var core = Validate("4111111111111112", 1, 2001);
      Assert.False(core.GetDigitCheckPassed());
      Assert.False(core.GetDateCheckPassed());
    }

    [Fact]
    public void ReadsTrack2Data() {
      var core = Engines.Of<ValidatorCore>(new Cardvalidator());
      core.SetTrackData(";5555555555554444=3012101?");
      core.ValidateCard();
      Assert.Equal(2, core.GetTrackType());
      Assert.Equal("5555555555554444", core.GetCardNumber());
      Assert.True(core.GetDigitCheckPassed() && core.GetDateCheckPassed());
      Assert.Equal((int)CardvalidatorCardTypes.vctMasterCard, core.GetCardType());
    }

    [Fact]
    public void ComponentRefusesWithoutLicence() {
      Assert.ThrowsAny<Exception>(() => new Cardvalidator().ValidateCard());
    }
  }
}
