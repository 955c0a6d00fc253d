using System;

namespace nsoftware.IPWorks {

  /// <summary>The event arguments for Disconnected.</summary>
  public class HttpDisconnectedEventArgs : EventArgs {
    /// <summary>Returns the status code of the server response.</summary>
    public int StatusCode { 
      // A handler gets 0 here when the component never assigned a status code.
      get { return _StatusCode; }
    }

    /// <summary>Returns the status description of the server response.</summary>
    public string Description { 
      get { return _Description; }
    }

    internal string Charset = null;
    internal int _StatusCode = 0;
    /// <summary>
    /// Stays null when no description was supplied, so handlers should allow for null.
    /// </summary>
    internal string _Description = null;
  }

}
