using System;

namespace nsoftware.IPWorks {

  /// <summary>The event arguments for ConnectionStatus.</summary>
  public class HttpConnectionStatusEventArgs : EventArgs {
    /// <summary>What the component is doing.</summary>
    public string ConnectionEvent { 
      // Read-only to handlers, since only this assembly can assign the backing field.
      get { return _ConnectionEvent; }
    }

    /// <summary>The status code.</summary>
    public int StatusCode { 
      get { return _StatusCode; }
    }

    /// <summary>The description of the status.</summary>
    public string Description { 
      get { return _Description; }
    }

    /// <summary>
    /// Internal and not exposed, so handlers cannot see which charset was recorded.
    /// </summary>
    internal string Charset = null;
    internal string _ConnectionEvent = null;
    /// <summary>
    /// Defaults to 0 and null when the component leaves them unset.
    /// </summary>
    internal int _StatusCode = 0;
    internal string _Description = null;
  }

}
