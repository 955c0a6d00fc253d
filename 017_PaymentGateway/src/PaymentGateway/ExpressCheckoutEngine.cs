namespace PaymentGateway {
  /// <summary>The buyer details that GetExpressCheckoutDetails returns.</summary>
  internal sealed class PayerInfo {
    public string Email = "", PayerId = "", Status = "", FirstName = "", LastName = "", Business = "", CountryCode = "";
  }

  /// <summary>
  /// Express checkout over the name-value-pair API: SetExpressCheckout (SetCheckout) returns a token for the buyer's
  /// approval, GetExpressCheckoutDetails (GetCheckoutDetails) reads the buyer back, DoExpressCheckoutPayment (CheckoutPayment) takes the payment.
  /// </summary>
  internal sealed class ExpressCheckoutEngine : TransactionRequest {
    private static readonly string[] Actions = { "Sale", "Authorization", "Order" };
    private readonly ErrorListener errorListener;
    private string buyerEmail, cancelUrl, returnUrl, contactPhone, payerId, token, responseToken;
    private int paymentAction;
    private PayerInfo payer;

    public ExpressCheckoutEngine(object owner, object context) : base(owner, context) {
      errorListener = owner as ErrorListener;
      Reset();
    }

    public override void FireError(int code, string message) {
      if (errorListener != null) errorListener.FireError(code, message);
    }

    public string GetBuyerEmail() { return buyerEmail; }
    public void SetBuyerEmail(string value) { buyerEmail = value; }
    public string GetCancelURL() { return cancelUrl; }
    public void h(string note) { SetNote(note); }
    public void SetCancelURL(string value) { cancelUrl = value; }
    public string GetReturnURL() { return returnUrl; }
    public void SetReturnURL(string value) { returnUrl = value; }
    public string GetContactPhone() { return contactPhone; }
    public string GetPayerId() { return payerId; }
    public void SetPayerId(string value) { payerId = value; }
    public int GetPaymentAction() { return paymentAction; }
    public void SetPaymentAction(int value) {
      if (value < 0 || value >= Actions.Length) throw new GatewayException(2201, "Invalid payment action.");
      paymentAction = value;
    }
    public string GetToken() { return token; }
    public void SetToken(string value) { token = value; }
    public string GetResponseToken() { return responseToken; }
    public PayerInfo GetPayer() { return payer; }

    /// <summary>SetExpressCheckout: the order and the return/cancel URLs; the reply carries the token.</summary>
    public void SetCheckout() {
      if (N(returnUrl) == 0 || N(cancelUrl) == 0) throw new GatewayException(2204, "ReturnURL and CancelURL are required.");
      if (N(GetAmount()) == 0) throw new GatewayException(2205, "OrderTotal is required.");
      TransactionKind = 7;
      eW("SetExpressCheckout");
      responseToken = ey("TOKEN");
    }

    /// <summary>GetExpressCheckoutDetails: the buyer and the order for the token.</summary>
    public void GetCheckoutDetails() {
      RequireToken();
      TransactionKind = 8;
      eW("GetExpressCheckoutDetails");
      payer = new PayerInfo {
        Email = ey("EMAIL"), PayerId = ey("PAYERID"), Status = ey("PAYERSTATUS"), FirstName = ey("FIRSTNAME"),
        LastName = ey("LASTNAME"), Business = ey("BUSINESS"), CountryCode = ey("COUNTRYCODE")
      };
      payerId = payer.PayerId;
      contactPhone = ey("PHONENUM");
    }

    /// <summary>DoExpressCheckoutPayment: takes the payment the buyer approved.</summary>
    public void CheckoutPayment() {
      RequireToken();
      if (N(payerId) == 0) throw new GatewayException(2206, "PayerId is required.");
      TransactionKind = 9;
      eW("DoExpressCheckoutPayment");
    }

    private void RequireToken() {
      if (N(token) == 0) throw new GatewayException(2207, "A Token is required for this transaction.");
    }

    protected internal override int WriteParameters() {
      if (TransactionKind == 8) {
        S("TOKEN", token);
        return base.WriteParameters();
      }
      if (TransactionKind == 7) {
        S("RETURNURL", returnUrl);
        S("CANCELURL", cancelUrl);
        if (N(token) > 0) S("TOKEN", token);
        if (N(buyerEmail) > 0) S("EMAIL", buyerEmail);
      } else if (TransactionKind == 9) {
        S("TOKEN", token);
        S("PAYERID", payerId);
      }
      if (TransactionKind == 7 || TransactionKind == 9) S("PAYMENTACTION", Actions[paymentAction]);
      return base.WriteParameters();
    }

    public override void Reset() {
      buyerEmail = cancelUrl = returnUrl = contactPhone = payerId = token = responseToken = "";
      paymentAction = 0;
      payer = null;
      base.Reset();
    }
  }
}
