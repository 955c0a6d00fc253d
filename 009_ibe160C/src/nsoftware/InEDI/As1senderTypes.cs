namespace nsoftware.InEDI {
  /// <summary>Compression formats of As1sender (the component sets cfNone = 0 by default).</summary>
  public enum As1senderCompressionFormats {
    cfNone = 0
  }

  /// <summary>SSL start modes of As1sender (the component's default raw value is 3).</summary>
  public enum As1senderSSLStartModes {
    sslNone = 3
  }

  /// <summary>Error raised by As1sender.</summary>
  public class InEDIAs1senderException : InEDIException {
    internal InEDIAs1senderException(ibe160C.EdiEngineException e) : base(e) {
    }
  }
}
