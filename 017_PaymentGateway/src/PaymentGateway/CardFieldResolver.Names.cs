namespace PaymentGateway {
  // CardFieldResolver's members under the names the Recurringbilling component calls them.
  internal sealed partial class CardFieldResolver {
    public int J(int value) { return SetECheckPaymentType(value); }
    public int C(bool value) { return SetTestMode(value); }
  }
}
