namespace nsoftware.InEDI {
  /// <summary>Error raised by As2sender.</summary>
  public class InEDIAs2senderException : InEDIException {
    internal InEDIAs2senderException(ibe160C.EdiEngineException e) : base(e) {
    }
  }
}
