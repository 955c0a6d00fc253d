using System;
using System.Collections;
using System.ComponentModel;
using PaymentGateway;

namespace nsoftware.InPay {
  /// <summary>Firewall settings of a component's connections.</summary>
  public class Firewall {
    private readonly FirewallSettings obj;
    public Firewall() : this(new FirewallSettings()) {}
    internal Firewall(FirewallSettings obj) { this.obj = obj; }
    internal FirewallSettings Unwrap() { return obj; }
  }

  /// <summary>Proxy settings of a component's connections.</summary>
  public class Proxy {
    private readonly ProxyData obj;
    public Proxy() : this(new ProxyData()) {}
    internal Proxy(ProxyData obj) { this.obj = obj; }
    internal Proxy(nsoftware.core.ibp50u obj) : this((ProxyData)obj) {}
    internal ProxyData Unwrap() { return obj; }
  }

  /// <summary>A certificate (encoded form).</summary>
  public class Certificate {
    private readonly CertificateData obj;
    public Certificate(byte[] encoded) : this(new CertificateData(encoded)) {}
    internal Certificate(CertificateData obj) { this.obj = obj; }
    internal Certificate(nsoftware.core.ibp50jz obj) : this((CertificateData)obj) {}
    internal CertificateData Unwrap() { return obj; }
    public byte[] EncodedB { get { return obj.GetEncoded(); } }
  }

  /// <summary>Designer editor of the certificate properties.</summary>
  public class CertificateUITypeEditor : System.Drawing.Design.UITypeEditor {}

  /// <summary>The payment a transaction reply reports (as TransactionRequest.ReadParameters fills it).</summary>
  public class PayPalPayment {
    private readonly BillingInfo obj;
    internal PayPalPayment(BillingInfo obj) { this.obj = obj; }
    public string OrderTime { get { return obj.GetOrderTime(); } }
    public string GrossAmount { get { return obj.GetGrossAmount(); } }
    public string FeeAmount { get { return obj.GetFeeAmount(); } }
    public string SettleAmount { get { return obj.GetSettleAmount(); } }
    public string TaxAmount { get { return obj.GetTaxAmount(); } }
    public string ExchangeRate { get { return obj.GetExchangeRate(); } }
    public string PaymentStatus { get { return obj.GetPaymentStatus(); } }
    public string PendingReason { get { return obj.GetPendingReason(); } }
    public string TransactionId { get { return obj.GetTransactionId(); } }
    public string TransactionType { get { return obj.GetTransactionType(); } }
    public string PaymentType { get { return obj.GetPaymentType(); } }
  }

  /// <summary>One order line (read through TransactionRequest's line item getters).</summary>
  public class PayPalPaymentItem : ICloneable {
    private readonly TransactionRecord obj;
    public PayPalPaymentItem() : this(new TransactionRecord()) {}
    internal PayPalPaymentItem(TransactionRecord obj) { this.obj = obj; }
    internal TransactionRecord Unwrap() { return obj; }
    public string Name { get { return obj.GetName(); } set { obj.SetName(value); } }
    public string Number { get { return obj.GetNumber(); } set { obj.SetNumber(value); } }
    public string Amount { get { return obj.GetAmount(); } set { obj.SetAmount(value); } }
    public int Quantity { get { return obj.GetQuantity(); } set { obj.SetQuantity(value); } }
    public string Description { get { return obj.GetDescription(); } set { obj.SetDescription(value); } }
    public string TaxAmount { get { return obj.GetTaxAmount(); } set { obj.SetTaxAmount(value); } }
    public object Clone() { return new PayPalPaymentItem((TransactionRecord)obj.Clone()); }
  }

  public sealed class PayPalPaymentItemList : EPList<PayPalPaymentItem> {
    internal PayPalPaymentItemList(IList list, bool readOnly) : base(list, readOnly, o => new PayPalPaymentItem((TransactionRecord)o), w => w.Unwrap()) {}
  }
}
