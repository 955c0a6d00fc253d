using System;
using System.ComponentModel;
using PaymentGateway;

namespace nsoftware.InPay {
  /// <summary>The card of a direct payment.</summary>
  public class PayPalCard {
    private readonly CreditCard obj;
    public PayPalCard() : this(new CreditCard()) {}
    internal PayPalCard(CreditCard obj) { this.obj = obj; }
    internal CreditCard Unwrap() { return obj; }
    public string Number { get { return obj.GetCardNumber(); } set { obj.SetCardNumber(value); } }
    public int ExpMonth { get { return obj.GetExpirationMonth(); } set { obj.SetExpirationMonth(value); } }
    public int ExpYear { get { return obj.GetExpirationYear(); } set { obj.SetExpirationYear(value); } }
    public string CVV { get { return obj.GetSecurityCode(); } set { obj.SetSecurityCode(value); } }
    public int CardType { get { return obj.GetCardType(); } set { obj.SetCardType(value); } }
  }

  /// <summary>The person billed (the values CreditCardRequest.WriteParameters sends).</summary>
  public class DirectPaymentPayer {
    private readonly IpContext obj;
    public DirectPaymentPayer() : this(new IpContext()) {}
    internal DirectPaymentPayer(IpContext obj) { this.obj = obj; }
    internal IpContext Unwrap() { return obj; }
    public string IPAddress { get { return obj.GetIpAddress(); } set { obj.SetIpAddress(value); } }
    public string Email { get { return obj.GetEmail(); } set { obj.SetEmail(value); } }
    public string Id { get { return obj.GetId(); } }
    public string PayerStatus { get { return obj.GetPayerStatus(); } set { obj.SetPayerStatus(value); } }
    public string CountryCode { get { return obj.GetCountryCode(); } set { obj.SetCountryCode(value); } }
    public string Business { get { return obj.GetBusiness(); } set { obj.SetBusiness(value); } }
    public string Salutation { get { return obj.GetSalutation(); } set { obj.SetSalutation(value); } }
    public string FirstName { get { return obj.GetFirstName(); } set { obj.SetFirstName(value); } }
    public string MiddleName { get { return obj.GetMiddleName(); } set { obj.SetMiddleName(value); } }
    public string LastName { get { return obj.GetLastName(); } set { obj.SetLastName(value); } }
    public string Street { get { return obj.GetStreet(); } set { obj.SetStreet(value); } }
    public string Street2 { get { return obj.GetStreet2(); } set { obj.SetStreet2(value); } }
    public string City { get { return obj.GetCity(); } set { obj.SetCity(value); } }
    public string State { get { return obj.GetState(); } set { obj.SetState(value); } }
    public string Zip { get { return obj.GetZip(); } set { obj.SetZip(value); } }
  }

  /// <summary>The reply of a direct payment (as CreditCardRequest.ReadParameters fills it).</summary>
  public class PayPalResponse {
    private readonly MerchantCredentials obj;
    internal PayPalResponse(MerchantCredentials obj) { this.obj = obj; }
    public string Amount { get { return obj.GetAmount(); } }
    public string AVS { get { return obj.GetAVS(); } }
    public string CVV2Match { get { return obj.GetCVV2Match(); } }
    public string TransactionId { get { return obj.GetTransactionId(); } }
  }

  public class DirectpaymentErrorEventArgs : EventArgs {
    internal int _ErrorCode;
    internal string _Description;
    internal string Charset;
    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
  }

  public class DirectpaymentSSLStatusEventArgs : EventArgs {
    internal string Charset;
    internal string _Message;
    public string Message { get { return _Message; } }
  }

  public class InPayDirectpaymentException : Exception {
    private readonly int code;
    internal InPayDirectpaymentException(GatewayException e) : base(e.GetDescription(), e) { code = e.GetCode(); }
    public int Code { get { return code; } }
  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutDirectpaymentTypeEditor : TypeEditorBase {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      return h(18, context, provider, value);
    }
  }
}
