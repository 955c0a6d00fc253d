using System;
using System.ComponentModel;
using PaymentGateway;

namespace nsoftware.InPay {
  /// <summary>Gateways of Echeck (the engine's gateway numbers; the name shown is the one the component's default uses).</summary>
  public enum EcheckGateways { ecgwNoGateway = 0 }

  public enum EcheckPaymentTypes { ptWEB = 0 }

  /// <summary>The bank account of an eCheck (the engine's Account).</summary>
  public class EPBank {
    private readonly Account obj;
    public EPBank() : this(new Account()) {}
    internal EPBank(Account obj) { this.obj = obj; }
    internal Account Unwrap() { return obj; }
    public string RoutingNumber { get { return obj.GetRoutingNumber(); } set { obj.SetRoutingNumber(value); } }
    public string AccountNumber { get { return obj.GetAccountNumber(); } set { obj.SetAccountNumber(value); } }
    public string AccountHolderName { get { return obj.GetHolderName(); } set { obj.SetHolderName(value); } }
    public string Name { get { return obj.GetBankName(); } set { obj.SetBankName(value); } }
    /// <summary>0 personal, 1 business.</summary>
    public int AccountClass { get { return obj.GetAccountClass(); } set { obj.SetAccountClass(value); } }
    /// <summary>0 checking, 1 savings.</summary>
    public int AccountType { get { return obj.GetAccountType(); } set { obj.SetAccountType(value); } }
  }

  /// <summary>The customer of a transaction.</summary>
  public class EPCustomer {
    private readonly Customer obj;
    public EPCustomer() : this(new Customer()) {}
    internal EPCustomer(Customer obj) { this.obj = obj; }
    internal Customer Unwrap() { return obj; }
    public string Id { get { return obj.GetCustomerId(); } set { obj.SetCustomerId(value); } }
    public string FullName { get { return obj.GetFullName(); } set { obj.SetFullName(value); } }
    public string FirstName { get { return obj.GetFirstName(); } set { obj.SetFirstName(value); } }
    public string LastName { get { return obj.GetLastName(); } set { obj.SetLastName(value); } }
    public string Address { get { return obj.GetAddress(); } set { obj.SetAddress(value); } }
    public string Address2 { get { return obj.GetAddress2(); } set { obj.SetAddress2(value); } }
    public string City { get { return obj.GetCity(); } set { obj.SetCity(value); } }
    public string State { get { return obj.GetState(); } set { obj.SetState(value); } }
    public string Zip { get { return obj.GetZip(); } set { obj.SetZip(value); } }
    public string Country { get { return obj.GetCountry(); } set { obj.SetCountry(value); } }
    public string Email { get { return obj.GetEmail(); } set { obj.SetEmail(value); } }
    public string Phone { get { return obj.GetPhone(); } set { obj.SetPhone(value); } }
    public string Fax { get { return obj.GetFax(); } set { obj.SetFax(value); } }
  }

  /// <summary>The gateway's reply (the engine's Submission).</summary>
  public class EPResponse {
    private readonly Submission obj;
    internal EPResponse(Submission obj) { this.obj = obj; }
    public bool Approved { get { return obj.IsApproved(); } }
    public string Code { get { return obj.GetCode(); } }
    public string Text { get { return obj.GetText(); } }
    public string ApprovalCode { get { return obj.GetApprovalCode(); } }
    public string TransactionId { get { return obj.GetTransactionId(); } }
    public string CVVResult { get { return obj.GetCVVResult(); } }
    public string AVSResult { get { return obj.GetAVSResult(); } }
    public string InvoiceNumber { get { return obj.GetInvoiceNumber(); } }
    public string ProcessorCode { get { return obj.GetProcessorCode(); } }
    public string ErrorCode { get { return obj.GetErrorCode(); } }
    public string ErrorText { get { return obj.GetErrorText(); } }
    public string Data { get { return obj.GetPayload(); } }
  }

  public class EcheckErrorEventArgs : EventArgs {
    internal string Charset;
    internal int _ErrorCode;
    internal string _Description;
    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
  }

  public class EcheckSSLServerAuthenticationEventArgs : EventArgs {
    internal string Charset;
    internal byte[] _CertEncodedB;
    internal string _CertSubject, _CertIssuer, _Status;
    internal bool _Accept;
    public byte[] CertEncodedB { get { return _CertEncodedB; } }
    public string CertSubject { get { return _CertSubject; } }
    public string CertIssuer { get { return _CertIssuer; } }
    public string Status { get { return _Status; } }
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
  }

  public class EcheckSSLStatusEventArgs : EventArgs {
    internal string Charset;
    internal string _Message;
    public string Message { get { return _Message; } }
  }

  public class InPayEcheckException : Exception {
    private readonly int code;
    internal InPayEcheckException(GatewayException e) : base(e.GetDescription(), e) { code = e.GetCode(); }
    public int Code { get { return code; } }
  }

  /// <summary>Licence of Echeck: a saved runtime key, else the development key (which the helper refuses).</summary>
  internal sealed class EcheckExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      if (context == null) return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string saved = null;
        try { saved = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) {}
        if (saved != null) {
          ((Echeck)instance).RuntimeLicense = saved;
          return new ByteLicense(System.Text.Encoding.Default.GetBytes(saved + "\0"));
        }
      }
      string key = null;
      int result = 0;
      try { key = LicenseHelper.K(30, type, ref result); } catch (Exception) {}
      if (key != null) context.SetSavedLicenseKey(type, key);
      return new ByteLicense(null);
    }
  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutEcheckTypeEditor : TypeEditorBase {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      return h(30, context, provider, value);
    }
  }
}
