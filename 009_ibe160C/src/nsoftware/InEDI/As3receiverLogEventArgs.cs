/*
 * Log event data: a log type plus the message, which is stored only as bytes.
 */
namespace nsoftware.InEDI {
  using System;

  public class As3receiverLogEventArgs : System.EventArgs {
    internal string Charset = null;

    public string LogType {get {return _LogType;}}
    internal string _LogType = null;

    public byte[] LogMessageB {get {return _LogMessageB;}}
    /// <summary>
    /// Recomputed from the bytes and Charset on every read.
    /// </summary>
    public string LogMessage {get {return ibe160C.Kb.U(LogMessageB, Charset);}}
    internal byte[] _LogMessageB = null;

  }
}
