using System;

namespace nsoftware.IPWorks {

  /// <summary>The event arguments for Status.</summary>
  public class HttpStatusEventArgs : EventArgs {
    /// <summary>The HTTP version returned by the server.</summary>
    public string HTTPVersion { 
      // Kept as a string, so any version text the server sends passes through unchanged.
      get { return _HTTPVersion; }
    }

    /// <summary>The HTTP status code returned by the remote host.</summary>
    public int StatusCode { 
      get { return _StatusCode; }
    }

    /// <summary>The HTTP status description returned by the remote host.</summary>
    public string Description { 
      get { return _Description; }
    }

    internal string Charset = null;
    internal string _HTTPVersion = null;
    /// <summary>
    /// Defaults to 0 when no status code is assigned.
    /// </summary>
    internal int _StatusCode = 0;
    /// <summary>
    /// Null unless the component stores a description, so handlers should allow for null.
    /// </summary>
    internal string _Description = null;
  }

}
