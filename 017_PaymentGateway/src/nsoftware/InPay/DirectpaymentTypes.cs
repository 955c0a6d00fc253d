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

  /// <summary>The person billed (the slots CreditCardRequest.WriteParameters sends).</summary>
  public class DirectPaymentPayer {
    private readonly IpContext obj;
    public DirectPaymentPayer() : this(new IpContext()) {}
    internal DirectPaymentPayer(IpContext obj) { this.obj = obj; }
    internal IpContext Unwrap() { return obj; }
    public string IPAddress { get { return obj.GetIpAddress(); } set { obj.SetIpAddress(value); } }
    public string Email { get { return obj.Status(); } set { obj.FindStatus(value); } }
    public string Id { get { return obj.Owner(); } }
    public string PayerStatus { get { return obj.Tag(); } set { obj.FindTag(value); } }
    public string CountryCode { get { return obj.Category(); } set { obj.FindCategory(value); } }
    public string Business { get { return obj.Title(); } set { obj.FindName(value); } }
    public string Salutation { get { return obj.Language(); } set { obj.FindLanguage(value); } }
    public string FirstName { get { return obj.Version(); } set { obj.FindVersion(value); } }
    public string MiddleName { get { return obj.Region(); } set { obj.FindRegion(value); } }
    public string LastName { get { return obj.Location(); } set { obj.FindLocation(value); } }
    public string Street { get { return obj.Mime(); } set { obj.FindMime(value); } }
    public string Street2 { get { return obj.Source(); } set { obj.FindSource(value); } }
    public string City { get { return obj.Author(); } set { obj.FindAuthor(value); } }
    public string State { get { return obj.Code(); } set { obj.FindCode(value); } }
    public string Zip { get { return obj.Comment(); } set { obj.FindComment(value); } }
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
