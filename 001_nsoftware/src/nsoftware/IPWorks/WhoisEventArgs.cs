/*
 * Defines the argument classes for the Whois Connected, ConnectionStatus, Disconnected and Error
 * events. Each one exposes read-only properties backed by internal fields, which the Fire methods
 * and ReportEventError assign after construction. The Fire methods also set Charset from obj;
 * ReportEventError leaves it null.
 */
using System;

namespace nsoftware.IPWorks {
  public class WhoisConnectedEventArgs : EventArgs {
    internal string Charset = null;


  #region Properties

    public int StatusCode {
      get { return _StatusCode; }
    }
    /// <summary>
    /// Stays 0, and Description stays null, until the raising method assigns them.
    /// </summary>
    internal int _StatusCode = 0;

    public string Description {
      get { return _Description; }
    }
    internal string _Description = null;


  #endregion
}

  public class WhoisConnectionStatusEventArgs : EventArgs {
    internal string Charset = null;


  #region Properties

    public string ConnectionEvent {
      get { return _ConnectionEvent; }
    }
    internal string _ConnectionEvent = null;

    public int StatusCode {
      get { return _StatusCode; }
    }
    internal int _StatusCode = 0;

    public string Description {
      get { return _Description; }
    }
    internal string _Description = null;


  #endregion
}

  public class WhoisDisconnectedEventArgs : EventArgs {
    internal string Charset = null;


  #region Properties

    public int StatusCode {
      get { return _StatusCode; }
    }
    internal int _StatusCode = 0;

    public string Description {
      get { return _Description; }
    }
    internal string _Description = null;


  #endregion
}

  public class WhoisErrorEventArgs : EventArgs {
    internal string Charset = null;


  #region Properties

    public int ErrorCode {
      get { return _ErrorCode; }
    }
    internal int _ErrorCode = 0;

    public string Description {
      get { return _Description; }
    }
    internal string _Description = null;


  #endregion
}
}
