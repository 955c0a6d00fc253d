using System;
using PaymentGateway;

namespace nsoftware.InPay {
  public class RetailErrorEventArgs : EventArgs {
    internal string Charset;
    internal int _ErrorCode;
    internal string _Description;
    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
  }

  public class RetailSSLServerAuthenticationEventArgs : EventArgs {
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

  public class RetailSSLStatusEventArgs : EventArgs {
    internal string Charset;
    internal string _Message;
    public string Message { get { return _Message; } }
  }

  public class InPayRetailException : Exception {
    private readonly int code;
    internal InPayRetailException(GatewayException e) : base(e.GetDescription(), e) { code = e.GetCode(); }
    public int Code { get { return code; } }
  }
}
