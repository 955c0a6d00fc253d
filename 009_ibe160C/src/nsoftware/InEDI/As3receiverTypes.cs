namespace nsoftware.InEDI {
  /// <summary>Compression of the incoming message (engine value 0: none).</summary>
  public enum As3receiverCompressionFormats { cfNone = 0 }

  /// <summary>SSL start modes of As3receiver (the component's default raw value is 3).</summary>
  public enum As3receiverSSLStartModes { sslNone = 3 }

  /// <summary>Error raised by As3receiver.</summary>
  public class InEDIAs3receiverException : InEDIException {
    internal InEDIAs3receiverException(ibe160C.EdiEngineException e) : base(e) {
    }
  }
}
