using System;
using AeadCipher;

namespace nsoftware.RalsaZa {
  // The exception the RalsaZa components throw; carries the engine's error code.
  [Serializable]
  public class RalsaZaException : System.SystemException {
    private int code = -1;

    public RalsaZaException(string msg, Exception e, string ctl) : base(msg, e) {
      if (e is ServiceException) {
        code = ((ServiceException)e).GetErrorCode();
      }
      Source = ctl;
    }
    internal RalsaZaException(ServiceException e) : this(e.BuildMessage(), e, "") { }
    internal RalsaZaException(ServiceException e, string ctl) : this(e.BuildMessage(), e, ctl) { }

    public int Code { get { return code; } }
  }
}
