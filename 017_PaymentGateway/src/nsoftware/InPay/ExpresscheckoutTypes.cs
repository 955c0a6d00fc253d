using System;
using System.ComponentModel;
using PaymentGateway;

namespace nsoftware.InPay {
  public enum ExpresscheckoutPaymentActions { aSale, aAuthorization, aOrder }

  /// <summary>The buyer that GetCheckoutDetails returns.</summary>
  public class ExpressCheckoutPayer {
    private readonly PayerInfo obj;
    internal ExpressCheckoutPayer(PayerInfo obj) { this.obj = obj; }
    public string Email { get { return obj.Email; } }
    public string Id { get { return obj.PayerId; } }
    public string Status { get { return obj.Status; } }
    public string FirstName { get { return obj.FirstName; } }
    public string LastName { get { return obj.LastName; } }
    public string Business { get { return obj.Business; } }
    public string CountryCode { get { return obj.CountryCode; } }
  }

  public class ExpresscheckoutErrorEventArgs : EventArgs {
    internal int _ErrorCode;
    internal string _Description;
    internal string Charset;
    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
  }

  public class ExpresscheckoutSSLServerAuthenticationEventArgs : EventArgs {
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

  public class ExpresscheckoutSSLStatusEventArgs : EventArgs {
    internal string Charset;
    internal string _Message;
    public string Message { get { return _Message; } }
  }

  public class InPayExpresscheckoutException : Exception {
    private readonly int code;
    internal InPayExpresscheckoutException(GatewayException e) : base(e.GetDescription(), e) { code = e.GetCode(); }
    public int Code { get { return code; } }
  }

  /// <summary>Licence of Expresscheckout: a saved runtime key, else the development key (which the helper refuses).</summary>
  internal sealed class ExpresscheckoutExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      if (context == null) return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string saved = null;
        try { saved = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) {}
        if (saved != null) {
          ((Expresscheckout)instance).RuntimeLicense = saved;
          return new ByteLicense(System.Text.Encoding.Default.GetBytes(saved + "\0"));
        }
      }
      string key = null;
      int result = 0;
      try { key = LicenseHelper.K(20, type, ref result); } catch (Exception) {}
      if (key != null) context.SetSavedLicenseKey(type, key);
      return new ByteLicense(null);
    }
  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutExpresscheckoutTypeEditor : TypeEditorBase {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      return h(20, context, provider, value);
    }
  }
}
