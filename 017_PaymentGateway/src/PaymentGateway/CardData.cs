using System;

namespace PaymentGateway {
  /// <summary>
  /// A payment card of the gateway engines: number, expiry, CVV data and presence, card type, magnetic stripe
  /// data and entry data source. Setters and getters share a name and differ in their arguments.
  /// </summary>
  internal partial class CardData : StringHelper {
    protected internal TextBuffer L = new TextBuffer();
    protected internal TextBuffer bph = new TextBuffer();
    protected internal int bpk = -1, bpl = -1;
    private int cvvPresence, cardType, entryDataSource = 4;
    private string magneticStripe = "";

    public CardData() {}
    public CardData(string number, int expMonth, int expYear) {
      a(number);
      if (expMonth == -1) bpk = -1; else X(expMonth);
      if (expYear == -1) bpl = -1; else i(expYear);
    }

    public string X() { return L.K(); }
    public void a(string number) { L.P(number ?? ""); }
    public int i() { return bpk; }
    public void X(int month) {
      if (month < 1 || month > 12) throw new GatewayException(505, "Invalid expiration month. (Must be between 1 and 12).");
      bpk = month;
    }
    public int R() { return bpl; }
    public void i(int year) {
      if (year >= 2000 && year <= 2099) year -= 2000;
      if (year < 0 || year > 99) throw new GatewayException(505, "Invalid expiration year (must be between 2000 and 2099).");
      bpl = year;
    }
    public string W() { return bph.K(); }
    /// <summary>CVV data; setting it also sets the presence to 1 (given) or 0 (none).</summary>
    public void v(string cvv) { bph.P(cvv ?? ""); cvvPresence = bph.o() > 0 ? 1 : 0; }
    public int u() { return cvvPresence; }
    public void R(int presence) { cvvPresence = presence; }
    public int m() { return cardType; }
    public void h(int type) { cardType = type; }
    public string S() { return magneticStripe; }
    public void B(string value) { magneticStripe = value ?? ""; }
    public int d() { return entryDataSource; }
    public void q(int value) { entryDataSource = value; }
    /// <summary>Clears the card (number, CVV, stripe).</summary>
    public void tg(bool keepType) { L.a(); bph.a(); cvvPresence = 0; magneticStripe = ""; if (!keepType) cardType = 0; }
  }
}
