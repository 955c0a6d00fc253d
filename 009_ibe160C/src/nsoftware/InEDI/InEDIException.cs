using System;
using System.Runtime.Serialization;

namespace nsoftware.InEDI {
  /// <summary>Error raised by the components; carries the engine error's code and text.</summary>
  [Serializable]
  public class InEDIException : Exception {
    private int code;

    public InEDIException() : base() { }
    public InEDIException(string msg) : base(msg) { }
    public InEDIException(string msg, Exception e) : base(msg, e) { }
    protected InEDIException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    internal InEDIException(ibe160C.EdiEngineException e) : base(e.Message, e) {
      code = e.U();
    }

    internal InEDIException(Exception cause, int code, string message) : base(message, cause) {
      this.code = code;
    }

    internal InEDIException(EngineInternal.EngineException e) : base(e.Message, e) {
      code = e.GetCode();
    }

    public int Code {
      get { return code; }
    }
  }
}
