using System;

namespace PaymentGateway {
  /// <summary>Engine of Cardvalidator: Luhn digit check, expiry check, card type and track data.</summary>
  internal sealed class ValidatorCore : StringHelper {
    private readonly IValidator owner;
    private int expMonth = 1, expYear, cardType, trackType;
    private string cardNumber = "", trackData = "";
    private bool digitOk, dateOk;

    public ValidatorCore(object owner, object syncRoot) : base(syncRoot) { this.owner = owner as IValidator; }

    public int GetCardExpMonth() { return expMonth; }
    public int SetCardExpMonth(int month) {
      if (month < 1 || month > 12) throw new GatewayException(-1, "Invalid expiration month.");
      expMonth = month; return 0;
    }
    public int GetCardExpYear() { return expYear; }
    public int SetCardExpYear(int year) { expYear = year; return 0; }
    public string GetCardNumber() { return cardNumber; }
    public int SetCardNumber(string number) { cardNumber = number ?? ""; return 0; }
    public string GetTrackData() { return trackData; }
    public int SetTrackData(string track) { trackData = track ?? ""; return 0; }
    public int GetCardType() { return cardType; }
    public int GetTrackType() { return trackType; }
    public bool GetDateCheckPassed() { return dateOk; }
    public bool GetDigitCheckPassed() { return digitOk; }
    public string GetCardTypeDescription() { return ((nsoftware.InPay.CardvalidatorCardTypes)cardType).ToString().Substring(3); }

    public void Reset() {
      expMonth = 1; expYear = 0; cardNumber = ""; trackData = "";
      cardType = trackType = 0; digitOk = dateOk = false;
    }

    /// <summary>Takes number and date from the track data when given, then runs the checks.</summary>
    public void ValidateCard() {
      trackType = 0;
      string number = cardNumber, expiry = null;
      string track = trackData.Trim();
      if (track.StartsWith("%B") || track.StartsWith("B")) {
        string[] f = track.TrimStart('%', 'B').Split('^');
        if (f.Length < 3 || f[2].Length < 4) throw new GatewayException(-1, "Invalid track 1 data.");
        trackType = 1; number = f[0]; expiry = f[2].Substring(0, 4);
      } else if (track.Length > 0) {
        string[] f = track.TrimStart(';').Split('=');
        if (f.Length < 2 || f[1].Length < 4) throw new GatewayException(-1, "Invalid track 2 data.");
        trackType = 2; number = f[0]; expiry = f[1].Substring(0, 4);
      }
      if (expiry != null) {
        cardNumber = number;
        expYear = 2000 + int.Parse(expiry.Substring(0, 2));
        expMonth = int.Parse(expiry.Substring(2, 2));
      }
      string digits = number.Replace(" ", "").Replace("-", "");
      foreach (char c in digits)
        if (c < '0' || c > '9') throw new GatewayException(-1, "The card number contains invalid characters.");
      digitOk = digits.Length >= 12 && LuhnSum(digits) % 10 == 0;
      cardType = TypeOf(digits);
      int year = expYear < 100 ? expYear + 2000 : expYear;
      DateTime now = DateTime.Now;
      dateOk = year > now.Year || (year == now.Year && expMonth >= now.Month);
    }

    private static int LuhnSum(string digits) {
      int sum = 0;
      for (int i = 0; i < digits.Length; i++) {
        int d = digits[digits.Length - 1 - i] - '0';
        if (i % 2 == 1) { d *= 2; if (d > 9) d -= 9; }
        sum += d;
      }
      return sum;
    }

    internal static int TypeOf(string n) {
      int p2 = n.Length >= 2 ? int.Parse(n.Substring(0, 2)) : -1;
      int p4 = n.Length >= 4 ? int.Parse(n.Substring(0, 4)) : -1;
      if (p4 == 4026 || p4 == 4508 || p4 == 4844 || p4 == 4913 || p4 == 4917) return 7;
      if (n.StartsWith("4")) return 1;
      if ((p2 >= 51 && p2 <= 55) || (p4 >= 2221 && p4 <= 2720)) return 2;
      if (p2 == 34 || p2 == 37) return 3;
      if (p4 == 6011 || p2 == 65) return 4;
      if (p2 == 36 || p2 == 38 || (p4 >= 3000 && p4 <= 3059)) return 5;
      if (p4 >= 3528 && p4 <= 3589) return 6;
      if (p2 == 50 || (p2 >= 56 && p2 <= 58) || p2 == 63 || p2 == 67) return p4 == 6304 || p4 == 6706 || p4 == 6771 ? 9 : 8;
      return 0;
    }
  }
}
