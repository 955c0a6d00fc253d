using System;
using PaymentGateway;

namespace nsoftware.InPay {
  /// <summary>vmValidateTotals checks the control records, vmCalculateTotals rewrites them, vmNone leaves them alone.</summary>
  public enum AchconverterVerifyModes { vmValidateTotals, vmCalculateTotals, vmNone }

  /// <summary>The arguments passed to the Achconverter.OnError event.</summary>
  public class AchconverterErrorEventArgs : EventArgs {
    public int _ErrorCode;
    public string _Description;
    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
    public string Charset = "iso-8859-1";
  }

  /// <summary>The exception that is thrown when an Achconverter operation fails.</summary>
  public class InPayAchconverterException : Exception {
    private int _code;
    internal InPayAchconverterException(GatewayException ne) : base(ne.W()) { _code = ne.T(); }
    public int Code { get { return _code; } }
  }
}

namespace PaymentGateway {
  /// <summary>The owner of a ConverterCore: it receives the engine's error events.</summary>
  internal interface IAchConverter {
    void FireError(int code, string description);
  }
}
