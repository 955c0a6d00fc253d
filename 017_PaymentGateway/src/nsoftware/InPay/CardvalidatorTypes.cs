using System;
using PaymentGateway;

namespace nsoftware.InPay {
  public enum CardvalidatorCardTypes { vctUnknown, vctVisa, vctMasterCard, vctAmex, vctDiscover, vctDiners, vctJCB, vctVisaElectron, vctMaestro, vctLaser }

  public enum CardvalidatorTrackTypes { ttUnknown, ttTrack1, ttTrack2 }

  /// <summary>The arguments passed to the Cardvalidator.OnError event.</summary>
  public class CardvalidatorErrorEventArgs : EventArgs {
    public int _ErrorCode;
    public string _Description;
    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
    public string Charset = "iso-8859-1";
  }

  /// <summary>The exception that is thrown when a Cardvalidator operation fails.</summary>
  public class InPayCardvalidatorException : Exception {
    private int _code;
    internal InPayCardvalidatorException(GatewayException ne) : base(ne.W()) { _code = ne.T(); }
    public int Code { get { return _code; } }
  }
}
