using System;

namespace nsoftware.InEDI {
  /// <summary>
  /// Keeps the message as bytes so that text decoding can wait until a handler asks for it.
  /// </summary>
  public class As1receiverLogEventArgs : EventArgs {

    ///<summary>The type of log entry.</summary>
    public string LogType { 
      get {
        return _LogType;
      }
    }
    internal string _LogType = null;

    ///<summary>The body of the log message.</summary>
    public byte[] LogMessageB { 
      get {
        return _LogMessageB;
      }
    }
    internal byte[] _LogMessageB = null;

    ///<summary>The body of the log message.</summary>
    public string LogMessage { 
      get {
        // Decoded again on every read from the raw bytes using Charset, so keep LogMessageB as the
        // source when the encoding matters.
        return ibe160C.Kb.U(LogMessageB, this.Charset);
      }
    }

    public As1receiverLogEventArgs() {}
    internal string Charset = null;
  }
}
