using System;

namespace nsoftware.IPWorks {
	/// <summary>
	/// Fields are internal, so only the component can populate them; handlers see read-only values.
	/// </summary>
	public class CertmgrLogEventArgs : EventArgs {
    internal string Charset = null;

    /// <summary>
    /// Defaults to zero until the component assigns the level.
    /// </summary>
    internal int _LogLevel = 0;
    /// <summary>
    /// The current logging level.
    /// </summary>
    public int LogLevel { get {
      return _LogLevel;
    } }

    internal string _Message = null;
    /// <summary>
    /// The contents of the log message.
    /// </summary>
    public string Message { get {
      return _Message;
    } }

    internal string _LogType = null;
    /// <summary>
    /// The log message type.
    /// </summary>
    public string LogType { get {
      return _LogType;
    } }

  }
}
